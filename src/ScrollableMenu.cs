/*
 * Shows a scrollable grid of menu items through a second orthographic camera whose viewport is
 * fitted to where this object's renderer appears on screen. Item prefabs are instantiated into a
 * separate container, placed at ItemContainerLocation, and laid out column by column (Horizontal),
 * row by row (Vertical) or along a diagonal (HorizontalSlant). Scrolling moves the camera, which
 * is parented to that container, within clamped bounds; the items themselves stay in place. Each
 * change to the item list goes through HandleMenuItemListChanged or HandleExtractItemListChanged,
 * which lay the items out again and then recompute camera size, viewport and scroll limits.
 * Initialize must run before the scroll and item methods, because it creates the item list, the
 * containers and the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityLib;

public class ScrollableMenu : TouchableComponent
{
	#region CONSTANTS
	/// <summary>
	/// Fallback layer name, used when ScrollMenuLayerName is left empty.
	/// </summary>
	private const string SCROLL_MENU_LAYER_NAME = "ScrollMenu";
	#endregion

	#region PUBLIC_VARIABLES
	public Camera MenuTouchCamera;
	public string ScrollMenuLayerName;
	public float CameraDrawDepth;
	public List<GameObject> DefaultMenuItems;
	public int NumHorizontalItems;
	public int NumVerticalItems;
	/// <summary>
	/// World position given to the created container; SetupMenuItems copies it into
	/// mItemLocationStart, which later turns world points into item-local points.
	/// </summary>
	public Vector3 ItemContainerLocation = new Vector3(500, 0, 0);
	/// <summary>
	/// When true, the camera's unscrolled x moves left by half an item width.
	/// </summary>
	public bool halfWidthPadding = false;
	public float ItemWidth;
	public float ItemHeight;
	public float MaxItemDisplayWidth;
	public float MaxItemDisplayHeight;
	/// <summary>
	/// Vertical rise per item in HorizontalSlant layout; its ratio to ItemWidth is the slope that
	/// both the items and the camera follow.
	/// </summary>
	public float ItemStepOffsetVert;
	public bool TweenItemRemoval = true;
	public Orientation ScrollOrientation = Orientation.Horizontal;
	public GameObject MenuBackground;
	public Camera MenuCamera;
	public GameObject ScrollableMenuContainer;
	public GameObject ItemContainer;
	#endregion

	#region PRIVATE_VARIABLES
	/// <summary>
	/// Local z given to the camera, so that it sits 50 units behind items placed at local z 0.
	/// </summary>
	protected float cameraZDepth = -50;
	protected List<GameObject> mMenuItems;
	private Vector3 mItemLocationStart;
	/// <summary>
	/// Unscrolled camera position; scroll amounts are offsets from it.
	/// </summary>
	private Vector3 mCameraLocalOrigin;
	private float mCameraAspectRatio;
	/// <summary>
	/// Allowed range of camera local positions; a zero width or height locks that axis.
	/// </summary>
	private Rect mCameraBounds;
	/// <summary>
	/// World rectangle covering the laid-out items, used to hit test screen points.
	/// </summary>
	private Rect mMenuWorldBounds;
	protected bool mIsShowing = true;
	private Vector3 mPreviousPosition;
	/// <summary>
	/// Stored as origin minus camera position, so it reflects the clamped position rather than the
	/// requested one.
	/// </summary>
	private Vector3 mCurrentScroll;
	#endregion

	#region PROPERTIES
	public bool IsMenuShowing
	{
		get { return mIsShowing; }
	}

	public Vector3 CurrentScroll
	{
		get { return mCurrentScroll; }
	}

	/// <summary>
	/// Horizontal scrolling ends at the largest x and vertical scrolling at the smallest y,
	/// matching mCameraBounds; with no camera, both this and IsScrolledToStart report true.
	/// </summary>
	public bool IsScrolledToEnd
	{
		get 
		{
			if( MenuCamera )
			{
				if( ScrollOrientation == Orientation.Horizontal )
				{
					return MenuCamera.transform.localPosition.x >= mCameraBounds.xMax;
				}
				else if( ScrollOrientation == Orientation.Vertical )
				{
					return MenuCamera.transform.localPosition.y <= mCameraBounds.yMin;
				}
				else if( ScrollOrientation == Orientation.HorizontalSlant )
				{
					return MenuCamera.transform.localPosition.x >= mCameraBounds.xMax;
				}
			}
			return true; 
		}
	}

	public bool IsScrolledToStart
	{
		get 
		{
			if( MenuCamera )
			{
				if( ScrollOrientation == Orientation.Horizontal )
				{
					return MenuCamera.transform.localPosition.x <= mCameraBounds.xMin;
				}
				else if( ScrollOrientation == Orientation.Vertical )
				{
					return MenuCamera.transform.localPosition.y >= mCameraBounds.yMax;
				}
				else if( ScrollOrientation == Orientation.HorizontalSlant )
				{
					return MenuCamera.transform.localPosition.x <= mCameraBounds.xMin;
				}
			}
			return true; 
		}
	}
	#endregion

	#region UNITY_FUNCTIONS
	protected virtual void Awake()
	{
		mCurrentScroll = Vector3.zero;
		mCameraBounds = new Rect(0,0,0,0);
		mMenuWorldBounds = new Rect(0,0,0,0);
		mIsShowing = true;
		if (string.IsNullOrEmpty(ScrollMenuLayerName))
		{
			ScrollMenuLayerName = SCROLL_MENU_LAYER_NAME;
		}
		if (MenuTouchCamera == null)
		{
			MenuTouchCamera = Camera.main;
		}
		// Initialize is called after the layer name and touch camera defaults are set, because
		// container, item and camera setup read them.
		Initialize();
	}

	protected virtual void Start()
	{
		mPreviousPosition = transform.position;
		UpdateCameraAndViewport();
	}

	void Update()
	{
		// The viewport comes from this object's screen projection, so any move of the object
		// requires it to be recomputed.
		if (mPreviousPosition != transform.position)
		{
			UpdateCameraAndViewport();
		}
		mPreviousPosition = transform.position;
	}

	private void OnEnable()
	{
		UpdateCameraAndViewport();
	}

	private void OnDestroy()
	{
		// The camera and the container are separate objects outside this object's hierarchy, so
		// they are destroyed explicitly here.
		if (MenuCamera != null && MenuCamera.gameObject != null)
		{
			Destroy(MenuCamera.gameObject);
		}
		if (ScrollableMenuContainer != null && ScrollableMenuContainer.gameObject != null)
		{
			Destroy(ScrollableMenuContainer.gameObject);
		}	
	}
	#endregion
	#region PUBLIC_FUNCTIONS
	/// <summary>
	/// Order matters: items need the containers made in SetupMenuItems, and the camera is parented
	/// to that container.
	/// </summary>
	public virtual void Initialize()
	{
		if (DefaultMenuItems == null)
		{
			DefaultMenuItems = new List<GameObject>();
		}
		SetupMenuItems();
		MenuCamera = CreateMenuCamera();
		// Runs once more after the camera exists, since relayouts triggered while items were being
		// added may have returned early when MenuCamera was null.
		HandleMenuItemListChanged();
	}

	/// <summary>
	/// Compares counts only; null entries in DefaultMenuItems are skipped during setup, so such a
	/// list never matches.
	/// </summary>
	public bool CheckItemCountMatchesDefault()
	{
		return (mMenuItems.Count == DefaultMenuItems.Count);
	}

	public virtual void SetupMenuItems()
	{
		mItemLocationStart = ItemContainerLocation;
		// Containers are created only once, so repeated setup calls reuse them.
		if (ScrollableMenuContainer == null)
		{
			ScrollableMenuContainer = new GameObject("ScrollableMenuContainer");
			ScrollableMenuContainer.layer = LayerMask.NameToLayer(ScrollMenuLayerName);
			ScrollableMenuContainer.transform.position = mItemLocationStart;
			// we need a separate container for menu items
			// because the camera itself is a part of the hierarchy
			// and the menu items can't be inside the camera
			ItemContainer = new GameObject("ItemContainer");
			ItemContainer.transform.parent = ScrollableMenuContainer.transform;
			ItemContainer.layer = LayerMask.NameToLayer(ScrollMenuLayerName);
			ItemContainer.transform.localPosition = Vector3.zero;
		}
		// Instances from a previous setup are destroyed before new ones are made, so repeated
		// calls do not pile up items.
		ClearMenuItems();
		for (int i = 0; i < DefaultMenuItems.Count; ++i)
		{
			if (DefaultMenuItems[i] != null)
			{
				GameObject newItem = (GameObject)Instantiate(DefaultMenuItems[i]);
				AddMenuItem(newItem);
			}
		}
	}

	private Camera CreateMenuCamera()
	{
		// A camera assigned in the inspector is reused and reconfigured instead of a new one being
		// created.
		Camera newCamera = MenuCamera;
		if (newCamera == null)
		{
			GameObject newMenuCameraGameObject = new GameObject();
			newCamera = newMenuCameraGameObject.AddComponent<Camera>();
			newMenuCameraGameObject.layer = LayerMask.NameToLayer(ScrollMenuLayerName);
		}
		if (ScrollableMenuContainer != null)
		{
			newCamera.transform.parent = ScrollableMenuContainer.transform;
		}
		newCamera.orthographic = true;
		newCamera.name = "ScrollMenuCamera";
		// Clearing only depth lets this camera draw its items over whatever cameras with lower
		// depth have already rendered.
		newCamera.clearFlags = CameraClearFlags.Depth;
		return newCamera;
	}

	private void TweenItemToPosition(GameObject itemObject, Vector3 newLocalPosition)
	{
		// Half-second local move with cubic ease in and out, used when items slide to new slots.
		Hashtable itemTweenHash = new Hashtable();
		itemTweenHash["position"] = newLocalPosition;
		itemTweenHash["islocal"] = true;
		itemTweenHash["easetype"] = iTween.EaseType.easeInOutCubic;
		itemTweenHash["time"] = 0.5f;
		iTween.MoveTo(itemObject, itemTweenHash);
	}

	/// <summary>
	/// Every item is placed at its slot for its current index, and the hit-test rectangle is
	/// rebuilt to match.
	/// </summary>
	public void UpdateItemPositions(bool tween = false)
	{
		int currentItemCount = mMenuItems.Count;
		// Set up positioning and bounds variables
		for (int i = 0; i < currentItemCount; ++i)
		{
			Vector3 newPosition = GetTargetItemPosition(i);
			if (tween)
			{
				TweenItemToPosition(mMenuItems[i], newPosition);
			}
			else
			{
				mMenuItems[i].transform.localPosition = newPosition;
			}
		}
		CalculateMenuWorldBounds(ref mMenuWorldBounds);
	}

	public Vector3 GetTargetItemPosition(int itemIndex)
	{
		switch (ScrollOrientation)
		{
		case Orientation.Horizontal:
			// Fills columns top to bottom using integer division; with NumVerticalItems 2,
			// ItemWidth 100 and ItemHeight 50, index 3 gives column 1 and row 1, so the position
			// is (100, -50). NumVerticalItems must be nonzero.
			return new Vector3(itemIndex / NumVerticalItems * ItemWidth, -(itemIndex % NumVerticalItems) * ItemHeight);
		case Orientation.Vertical:
			// Fills rows left to right; NumHorizontalItems must be nonzero.
			return new Vector3(itemIndex % NumHorizontalItems * ItemWidth, -(itemIndex / NumHorizontalItems) * ItemHeight);
		case Orientation.HorizontalSlant:
			// Each item rises ItemStepOffsetVert above the one before it, so with one item per
			// column the items lie on a line of slope ItemStepOffsetVert / ItemWidth.
			return new Vector3(itemIndex / NumVerticalItems * ItemWidth, itemIndex * ItemStepOffsetVert);
		default://horizontal is the default
			return new Vector3(itemIndex / NumVerticalItems * ItemWidth, -(itemIndex % NumVerticalItems) * ItemHeight);
		}
	}

	public bool IsWorldPointOnMenu(Vector3 point)
	{
		// Needs a Renderer on this object, as does UpdateCameraAndViewport.
		return gameObject.GetComponent<Renderer>().bounds.Contains( point);
	}

	public void UpdateCameraAndViewport()
	{
		Bounds menuBounds = gameObject.GetComponent<Renderer>().bounds;
		// Width-to-height ratio of the menu's renderer; the camera uses it to fit a whole number
		// of columns.
		mCameraAspectRatio = (menuBounds.extents.x / menuBounds.extents.y);
		if (MenuCamera == null)
		{
			return;
		}
		else if (ScrollOrientation == Orientation.Horizontal || ScrollOrientation == Orientation.HorizontalSlant)
		{
			// Visible width equals twice the size times the aspect, so exactly NumHorizontalItems
			// columns fit; for example, 3 items of width 100 at aspect 2 give size 75 and a width
			// of 300.
			MenuCamera.orthographicSize = NumHorizontalItems * ItemWidth / (mCameraAspectRatio * 2);
		}
		else // vertical scroll
		{
			MenuCamera.orthographicSize = NumVerticalItems * ItemHeight / 2;
		}
		Vector3 newLocalPosition = Vector3.zero;
		newLocalPosition.z = cameraZDepth;
		// Centres the camera over the first NumHorizontalItems columns, whose centres run from 0
		// to (N-1)*ItemWidth; for N 3 and width 100, x is 100, or 50 with padding.
		if (halfWidthPadding)
			newLocalPosition.x = (((NumHorizontalItems - 1) * ItemWidth) / 2) - (ItemWidth / 2);
		else
			newLocalPosition.x = (((NumHorizontalItems - 1) * ItemWidth) / 2);
		if (ScrollOrientation == Orientation.Horizontal || ScrollOrientation == Orientation.HorizontalSlant)
		{
			// Puts the unscrolled slant camera on the same slope line as the items.
			newLocalPosition.y = ItemStepOffsetVert / ItemWidth * newLocalPosition.x;
		}
		else
		{
			// Lowers the camera so the top of its view lines up with the top edge of the first
			// row.
			newLocalPosition.y = -(MenuCamera.orthographicSize - (ItemHeight / 2));
		}
		mCameraLocalOrigin = newLocalPosition;
		float scrollEndX = mCameraLocalOrigin.x;
		float scrollEndY = mCameraLocalOrigin.y;
		// The menu renderer's corners, projected by the touch camera and divided by the screen
		// size, become the normalized viewport, so the menu camera draws only inside the menu's
		// screen area.
		Vector3 newMin = MenuTouchCamera.WorldToScreenPoint(menuBounds.min);
		Vector3 newMax = MenuTouchCamera.WorldToScreenPoint(menuBounds.max);
		newMax -= newMin;
		Vector2 newMinPercent = new Vector2(newMin.x / Screen.width, newMin.y / Screen.height);
		Vector2 newMaxPercent = new Vector2(newMax.x / Screen.width, newMax.y / Screen.height);
		MenuCamera.rect = new Rect(newMinPercent.x, newMinPercent.y, newMaxPercent.x, newMaxPercent.y);
		MenuCamera.depth = CameraDrawDepth;
		
		if (ScrollOrientation == Orientation.Horizontal)
		{	
			float comparisonInterval;
			// Guards against dividing by a zero-height viewport.
			if (newMaxPercent.y == 0)
			{
				comparisonInterval = 0;
			}
			else
			{
				comparisonInterval = newMaxPercent.x / newMaxPercent.y * MenuCamera.orthographicSize;
			}
			// Last reachable x; for example, 10 items with 2 per column make 5 columns, so with
			// width 100 and an interval of 150 this gives 4*100 - 150 + 50 = 300.
			scrollEndX = (Mathf.Ceil((float)mMenuItems.Count / (float)NumVerticalItems) - 1) * ItemWidth - comparisonInterval + (ItemWidth / 2);
			// Lists too short to fill the view do not scroll.
			if (scrollEndX < mCameraLocalOrigin.x)
			{
				scrollEndX = mCameraLocalOrigin.x;
			}
			// Zero height locks y at the origin while x ranges from the origin to the scroll end.
			mCameraBounds = new Rect(mCameraLocalOrigin.x, scrollEndY, scrollEndX - mCameraLocalOrigin.x, 0);
		}
		else if (ScrollOrientation == Orientation.Vertical)
		{
			// Mirrors the horizontal case downward; the end y is at or below the origin y, and the
			// rectangle spans from it up to the origin with zero width.
			scrollEndY = -((Mathf.Ceil((float)mMenuItems.Count / (float)NumHorizontalItems) - 1) * ItemHeight - MenuCamera.orthographicSize + (ItemHeight / 2));
			if (scrollEndY > mCameraLocalOrigin.y)
			{
				scrollEndY = mCameraLocalOrigin.y;
			}
			mCameraBounds = new Rect(scrollEndX, scrollEndY, 0, mCameraLocalOrigin.y - scrollEndY);
		}
		else if (ScrollOrientation == Orientation.HorizontalSlant)
		{	
			float comparisonInterval;
			if (newMaxPercent.y == 0)
			{
				comparisonInterval = 0;
			}
			else
			{
				comparisonInterval = newMaxPercent.x / newMaxPercent.y * MenuCamera.orthographicSize;
			}
			scrollEndX = (Mathf.Ceil((float)mMenuItems.Count / (float)NumVerticalItems) - 1) * ItemWidth - comparisonInterval + (ItemWidth / 2);
			if (scrollEndX < mCameraLocalOrigin.x)
			{
				scrollEndX = mCameraLocalOrigin.x;
			}
			mCameraBounds = new Rect(mCameraLocalOrigin.x, scrollEndY, scrollEndX - mCameraLocalOrigin.x, 0);
		}
		MenuCamera.transform.localPosition = newLocalPosition;
		// Re-applies the stored scroll so that a resize or relayout keeps the view where it was,
		// clamped to the new limits.
		SetMenuScroll(mCurrentScroll.x, mCurrentScroll.y);
	}

	/// <summary>
	/// The camera goes to the origin minus the given scroll, clamped to mCameraBounds.
	/// Horizontally, forward scrolling needs negative values: with origin 100 and end 300, -150
	/// puts the camera at 250, and -500 clamps it to 300, leaving a stored scroll of -200.
	/// Vertically, positive values move toward the end.
	/// </summary>
	public virtual void SetMenuScroll(float scrollX, float scrollY)
	{
		Vector3 newCameraPosition = mCameraLocalOrigin;
		newCameraPosition.x -= (scrollX);
		newCameraPosition.y -= (scrollY);
		if (newCameraPosition.x > mCameraBounds.xMax)
		{
			newCameraPosition.x = mCameraBounds.xMax;
		}
		if (newCameraPosition.x < mCameraBounds.xMin)
		{
			newCameraPosition.x = mCameraBounds.xMin;
		}
		if (newCameraPosition.y > mCameraBounds.yMax)
		{
			newCameraPosition.y = mCameraBounds.yMax;
		}
		if (newCameraPosition.y < mCameraBounds.yMin)
		{
			newCameraPosition.y = mCameraBounds.yMin;
		}
		// In slant mode y is recomputed from the clamped x, so the camera stays on the items'
		// slope line whatever y was requested.
		if (ScrollOrientation == Orientation.HorizontalSlant)
		{
			newCameraPosition.y = ItemStepOffsetVert / ItemWidth * newCameraPosition.x;
		}
		MenuCamera.transform.localPosition = newCameraPosition;
		mCurrentScroll.x = (mCameraLocalOrigin.x - newCameraPosition.x);
		mCurrentScroll.y = (mCameraLocalOrigin.y - newCameraPosition.y);
	}
	
	/// <summary>
	/// Same as SetMenuScroll, except that slideForce times slideMultiplier is subtracted from both
	/// scroll values before clamping.
	/// </summary>
	public virtual void SetMenuSlide(float scrollX, float scrollY, float slideForce, float slideMultiplier = 1f)
	{
		Vector3 newCameraPosition = mCameraLocalOrigin;
		newCameraPosition.x -= (scrollX - slideForce * slideMultiplier);
		newCameraPosition.y -= (scrollY - slideForce * slideMultiplier);
		if (newCameraPosition.x > mCameraBounds.xMax)
		{
			newCameraPosition.x = mCameraBounds.xMax;
		}
		if (newCameraPosition.x < mCameraBounds.xMin)
		{
			newCameraPosition.x = mCameraBounds.xMin;
		}
		if (newCameraPosition.y > mCameraBounds.yMax)
		{
			newCameraPosition.y = mCameraBounds.yMax;
		}
		if (newCameraPosition.y < mCameraBounds.yMin)
		{
			newCameraPosition.y = mCameraBounds.yMin;
		}
		if (ScrollOrientation == Orientation.HorizontalSlant)
		{
			newCameraPosition.y = ItemStepOffsetVert / ItemWidth * newCameraPosition.x;
		}
		MenuCamera.transform.localPosition = newCameraPosition;
		mCurrentScroll.x = (mCameraLocalOrigin.x - newCameraPosition.x);
		mCurrentScroll.y = (mCameraLocalOrigin.y - newCameraPosition.y);
	}

	/// <summary>
	/// Moves the camera, not clamped to mCameraBounds, so that the chosen item's near edge meets
	/// the view's near edge; an index outside the list leaves the target at the current position.
	/// </summary>
	public void ScrollToMenuItem(int index)
	{
		Vector3 newCameraPosition = MenuCamera.transform.localPosition;
		if (index >= 0 && index < mMenuItems.Count)
		{
			if (ScrollOrientation == Orientation.Horizontal || ScrollOrientation == Orientation.HorizontalSlant)
			{
				// orthographicSize times the aspect is half the visible width, so subtracting half
				// an item width puts the item's left edge at the view's left edge.
				newCameraPosition.x = (mMenuItems[index].transform.localPosition.x) + (MenuCamera.orthographicSize * mCameraAspectRatio) - (ItemWidth/2);
			}
			else
			{
				newCameraPosition.y = (mMenuItems[index].transform.localPosition.y) + (MenuCamera.orthographicSize) - (ItemHeight/2);
			}
			if (ScrollOrientation == Orientation.HorizontalSlant)
			{
				newCameraPosition.y = ItemStepOffsetVert / ItemWidth * newCameraPosition.x;
			}
		}
		iTween.MoveTo(MenuCamera.gameObject, iTween.Hash("position", newCameraPosition, "isLocal", true, 
		                                                 "oncompletetarget", gameObject, "oncomplete", "Test"));
		// The stored scroll is set to the target right away, before the tween finishes.
		mCurrentScroll.x = (mCameraLocalOrigin.x - newCameraPosition.x);
		mCurrentScroll.y = (mCameraLocalOrigin.y - newCameraPosition.y);
	}
	
	public void ScrollToEnd()
	{
		// With an empty list the index is -1, which ScrollToMenuItem ignores.
		ScrollToMenuItem(mMenuItems.Count - 1);
	}

	/// <summary>
	/// Adds the amount along the scroll axis; in slant mode y is recomputed from x anyway.
	/// </summary>
	public void ScrollMenuByAmount(float amount)
	{
		if (ScrollOrientation == Orientation.Horizontal)
		{
			SetMenuScroll(mCurrentScroll.x + amount, mCurrentScroll.y);
		}
		else if (ScrollOrientation == Orientation.Vertical)
		{
			SetMenuScroll(mCurrentScroll.x, mCurrentScroll.y + amount);
		}
		else if (ScrollOrientation == Orientation.HorizontalSlant)
		{
			SetMenuScroll(mCurrentScroll.x + amount, mCurrentScroll.y + amount);
		}
	}

	/// <summary>
	/// Picks the axis the menu scrolls along: x for both horizontal modes, y for vertical.
	/// </summary>
	public float GetScrollComponent(ref Vector3 vector)
	{
		if (ScrollOrientation == Orientation.Horizontal ||
		    ScrollOrientation == Orientation.HorizontalSlant)
		{
			return vector.x;
		}
		else
		{
			return vector.y;
		}
	}

	public float GetScrollPerpendicularComponent(ref Vector3 vector)
	{
		if (ScrollOrientation == Orientation.Horizontal ||
		    ScrollOrientation == Orientation.HorizontalSlant)
		{
			return vector.y;
		}
		else
		{
			return vector.x;
		}
	}

	public List<GameObject> GetMenuItems()
	{
		return mMenuItems;
	}

	/// <summary>
	/// Each add reparents the item under ItemContainer, sets its layer, formats it and triggers a
	/// full relayout.
	/// </summary>
	public virtual void AddMenuItem(GameObject newItem)
	{
		mMenuItems.Add(newItem);
		newItem.transform.parent = ItemContainer.transform;
		newItem.layer = LayerMask.NameToLayer(ScrollMenuLayerName);
		FormatMenuItem(newItem, MaxItemDisplayWidth, MaxItemDisplayHeight);
		HandleMenuItemListChanged();
	}

	public virtual void AddMenuItemAtIndex(GameObject newItem, int index)
	{
		// Out-of-range indices, including the -1 that GetMenuIndexAtScreenPoint returns for
		// misses, append to the end.
		if (index >= mMenuItems.Count || index < 0)
		{
			mMenuItems.Add(newItem);
		}
		else
		{
			mMenuItems.Insert(index, newItem);
		}
		newItem.transform.parent = ItemContainer.transform;
		newItem.layer = LayerMask.NameToLayer(ScrollMenuLayerName);
		FormatMenuItem(newItem, MaxItemDisplayWidth, MaxItemDisplayHeight);
		HandleMenuItemListChanged();
	}

	public void RemoveMenuItem(GameObject remItem)
	{
		// Throws if the item is not in this menu; otherwise destroys it and closes the gap.
		if (!mMenuItems.Remove(remItem))
		{
			throw new System.Exception("Attempted to remove an item from this menu which is not in this menu");
		}
		Destroy(remItem.gameObject);
		HandleExtractItemListChanged();
	}

	/// <summary>
	/// Unlike RemoveMenuItem, the item survives; it is moved to the given parent and layer, and the
	/// remaining items close the gap.
	/// </summary>
	public virtual GameObject ExtractMenuItem(GameObject extractItem, Transform newParent, int newLayer)
	{
		if (!mMenuItems.Remove(extractItem))
		{
			throw new System.Exception("Attempted to remove an item from this menu which is not in this menu");
		}
		extractItem.transform.parent = newParent;
		extractItem.layer = newLayer;
		HandleExtractItemListChanged();
		return extractItem;
	}

	public void InsertItemAtScreenPoint(GameObject item, float screenX, float screenY)
	{
		// The item is placed at the drop point first, so that with tweening enabled it slides from
		// there into its slot.
		Vector3 worldPoint = MenuCamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0));
		item.transform.position = worldPoint;
		int indexToInsert = GetMenuIndexAtScreenPoint(screenX, screenY);
		AddMenuItemAtIndex(item, indexToInsert);
	}

	public int GetMenuIndexAtScreenPoint(float screenX, float screenY)
	{
		Vector3 worldPoint = MenuCamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0));
		if (!IsPointInMenuBounds(worldPoint.x, worldPoint.y))
		{
			return -1;
		}
		// Converts to item-local coordinates by subtracting the container start taken at setup.
		Vector3 newLocalPoint = new Vector3(
			worldPoint.x - mItemLocationStart.x, 
			worldPoint.y - mItemLocationStart.y, 
			mItemLocationStart.z);
		int retIndex = -1;
		if (ScrollOrientation == Orientation.Horizontal)
		{
			// Column and row are rounded to the nearest item centre; with NumVerticalItems 2,
			// width 100 and height 50, the point (110, -40) gives column 1 and row 1, which is
			// index 3. The result can exceed the item count, so callers range check it.
			retIndex = (int)(Mathf.Floor((newLocalPoint.x + (ItemWidth / 2)) / ItemWidth)) * NumVerticalItems +
				(int)Mathf.Floor((-newLocalPoint.y + (ItemHeight / 2)) / ItemHeight);
		}
		else if (ScrollOrientation == Orientation.Vertical)
		{
			retIndex = (int)(Mathf.Floor((-newLocalPoint.y + (ItemHeight / 2)) / ItemHeight)) * NumHorizontalItems +
				(int)Mathf.Floor((newLocalPoint.x + (ItemWidth / 2)) / ItemWidth);
		}
		else if (ScrollOrientation == Orientation.HorizontalSlant)
		{
			// Rotating by minus the slope angle turns the item line into the x axis; items are
			// then tileSize apart along it.
			float angle = Mathf.Atan2(ItemStepOffsetVert, ItemWidth);
			Debug.Log("Menu Angle: " + angle);
			float tileSize = Mathf.Sqrt(ItemWidth * ItemWidth + ItemStepOffsetVert * ItemStepOffsetVert);
			Vector2 newPoint = new Vector2(
				newLocalPoint.x,
				newLocalPoint.y);
			newPoint = MathHelper.RotateVector2Radians(ref newPoint, -angle);
			retIndex = (int)(Mathf.Floor((newPoint.x + (tileSize / 2)) / tileSize));
			// Points more than half an item height off the line count as misses.
			if (newPoint.y < (-ItemHeight / 2d) || newPoint.y > (ItemHeight / 2d))
			{
				return -1;
			}
		}
		return retIndex;
	}
	
	public GameObject GetMenuObjectAtScreenPoint(float screenX, float screenY)
	{
		int index = GetMenuIndexAtScreenPoint(screenX, screenY);
		// Screens out both the -1 miss and indices past the last item.
		if (index < 0 || index >= mMenuItems.Count)
		{
			return null;
		}
		else
		{
			return mMenuItems[index];
		}
	}

	public void ClearMenuItems()
	{
		// On the first call only the list is created; there is nothing to destroy or lay out.
		if (mMenuItems == null)
		{
			mMenuItems = new List<GameObject>();
			return;
		}
		int currentCount = mMenuItems.Count;
		// Runs backwards so that RemoveAt never shifts entries not yet visited; DestroyImmediate
		// removes each item at once rather than at the end of the frame.
		for (int i = currentCount - 1; i >= 0; --i)
		{
			DestroyImmediate(mMenuItems[i]);
			mMenuItems.RemoveAt(i);
		}
		HandleMenuItemListChanged();
	}

	/// <summary>
	/// Both list-change handlers lay the items out before recomputing the camera, since scroll
	/// limits depend on the item count.
	/// </summary>
	protected virtual void HandleExtractItemListChanged()
	{
		UpdateItemPositions(TweenItemRemoval);
		UpdateCameraAndViewport();
	}

	// The item container that menu items are children of was moved, or menu items were added/removed from the list
	protected virtual void HandleMenuItemListChanged()
	{
		UpdateItemPositions(TweenItemRemoval);
		UpdateCameraAndViewport();
	}

	public virtual void HideMenu()
	{
		// The camera is disabled separately because it lives under the container rather than under
		// this object.
		gameObject.SetActive(false);
		MenuCamera.enabled = false;
		if (MenuBackground != null)
		{
			MenuBackground.SetActive(false);
		}
		mIsShowing = false;
	}

	public virtual void ShowMenu()
	{
		gameObject.SetActive(true);
		MenuCamera.enabled = true;
		if (MenuBackground != null)
		{
			MenuBackground.SetActive(true);
		}
		mIsShowing = true;
	}

	/// <summary>
	/// Empty hook that subclasses override to size an added item within the given maximum width and
	/// height.
	/// </summary>
	protected virtual void FormatMenuItem(GameObject item, float maxWidth, float maxHeight)
	{
	}

	// Checks if the passed in point's x and y are in the menu's bounds
	// Assumes that worldX and worldY have already been transformed into 
	// positions in the same space as the menu container's portion
	private bool IsPointInMenuBounds(float worldX, float worldY)
	{
		return (worldX >= mMenuWorldBounds.x && worldX <= mMenuWorldBounds.xMax) &&
			(worldY >= mMenuWorldBounds.y && worldY <= mMenuWorldBounds.yMax);
	}

	private void CalculateMenuWorldBounds(ref Rect boundRect)
	{
		// Starts from the container's world position, which matches item 0's centre, and extends
		// half an item outward to cover item edges.
		boundRect.x = ScrollableMenuContainer.transform.position.x;
		boundRect.y = ScrollableMenuContainer.transform.position.y;
		if (ScrollOrientation == Orientation.Horizontal)
		{
			boundRect.x -= ItemWidth / 2;// this is the half width padding amount
			boundRect.width = Mathf.Ceil((float)mMenuItems.Count / (float)NumVerticalItems) * ItemWidth;
			// The rectangle's bottom lies NumVerticalItems rows below the top edge; for 2 rows of
			// height 50 at container y 0, y spans from -75 to 25.
			boundRect.y -= (float)NumVerticalItems * ItemHeight - ItemHeight / 2;
			boundRect.height = (float)NumVerticalItems * ItemHeight;
		}
		else if (ScrollOrientation == Orientation.Vertical)
		{
			boundRect.x -= ItemWidth / 2;// this is the half width padding amount
			boundRect.width = (float)NumHorizontalItems * ItemWidth;
			boundRect.y -= Mathf.Ceil((float)mMenuItems.Count / (float)NumHorizontalItems) * ItemHeight - ItemHeight / 2;
			boundRect.height = Mathf.Ceil((float)mMenuItems.Count / (float)NumHorizontalItems) * ItemHeight;
		}
		else if (ScrollOrientation == Orientation.HorizontalSlant)
		{
			boundRect.x -= ItemWidth / 2;
			boundRect.width = Mathf.Ceil((float)mMenuItems.Count / (float)NumVerticalItems) * ItemWidth;
			// When the slope goes down, the bottom is set by the last item; height covers the
			// total rise plus one item height.
			boundRect.y += (ItemStepOffsetVert < 0 ? (mMenuItems.Count - 1) * ItemStepOffsetVert : 0) - ItemHeight / 2;
			boundRect.height = (mMenuItems.Count - 1) * Mathf.Abs(ItemStepOffsetVert) + ItemHeight;
		}
	}

	/// <summary>
	/// Touch handling is left to the base class; the other touch overrides do nothing.
	/// </summary>
	public override void HandleTouchDown(TouchData tData)
	{
		base.HandleTouchDown(tData);
	}

	public override void HandleTouchUp(TouchData tData)
	{
		base.HandleTouchUp(tData);
	}

	public override void HandleTouchesUpdated(ITouchDataProvider touchDataProvider)
	{

	}

	public override void HandleTouchOut(TouchData tData)
	{

	}

	public override void HandleTouchReturned(TouchData tData)
	{

	}
	#endregion
}
