/*
 * Lays out a rectangle relative to a parent ResponsiveUIRect, or to the whole camera view when
 * there is none, and returns it in world coordinates. Each position and size field has a unit:
 * pixels, centimetres, or a fraction of the parent. getWorldRect takes the parent's world
 * rectangle and picks an origin on it. It converts the fields to screen pixels, shifts the corner
 * according to the anchor, and can keep a sprite's aspect ratio. It then converts the result back
 * to world space at worldDepth. Parent rectangles are recomputed recursively on every call.
 */
using UnityEngine;

/// <summary>
/// A number paired with its unit, read by convertFieldToPixels. A null field counts as 0 pixels.
/// </summary>
[System.Serializable]
public class FieldWithUnit
{
	public ResponsiveUnit unit;
	public float value;
}

public class ResponsiveUIRect : MonoBehaviour
{

	[SerializeField]
	private Camera myCamera;

	public Camera MyCamera
	{
		get
		{
			// Whenever no camera is set, Camera.main is used and stored in the field.
			if (myCamera == null)
			{
				myCamera = Camera.main;
			}

			return myCamera;
		}
		
		set {
			myCamera = value;
		}
	}

	public FieldWithUnit x;
	public FieldWithUnit y;
	public FieldWithUnit width;
	public FieldWithUnit height;
	
	public AnchorPosition anchor;
	public AnchorPosition originAlignment;
	
	public float worldDepth;
	
	public bool maintainAspectRatioWidth = false;
	public bool maintainAspectRatioHeight = false;
	
	public Color myGizmoColor = Color.blue;
	
	// worldRect and parentRect and in world coordinates
	private Rect convertWorldRectToPixels(Rect rectToConvert)
	{
		Vector3 botLeft = MyCamera.WorldToScreenPoint(new Vector3(rectToConvert.xMin, rectToConvert.yMin, worldDepth));
		Vector3 topRight = MyCamera.WorldToScreenPoint(new Vector3(rectToConvert.xMax, rectToConvert.yMax, worldDepth));
		
		return new Rect(botLeft.x, botLeft.y, topRight.x - botLeft.x, topRight.y - botLeft.y);
	}
	
	// conversions in the current unit will be based on this rect in world coordinates
	private Rect convertPixelRectToWorld(Rect rectToConvert)
	{
		Vector3 botLeft = MyCamera.ScreenToWorldPoint(new Vector3(rectToConvert.xMin, rectToConvert.yMin, worldDepth));
		Vector3 topRight = MyCamera.ScreenToWorldPoint(new Vector3(rectToConvert.xMax, rectToConvert.yMax, worldDepth));
		
		return new Rect(botLeft.x, botLeft.y, topRight.x - botLeft.x, topRight.y - botLeft.y);
	}

	private Rect getParentWorldRect()
	{
		Transform parent = transform.parent;
		ResponsiveUIRect parentRect = null;
		
		if(parent != null)
		{
			parentRect = parent.gameObject.GetComponent<ResponsiveUIRect>();
		}
		
		float left, bottom, right, top;
		
		if(parentRect != null)
		{
			// Each of these four lines calls the parent's getWorldRect, and each call recurses up
			// the whole parent chain.
			left = parentRect.getWorldRect().x;
			bottom = parentRect.getWorldRect().y;
			right = parentRect.getWorldRect().xMax;
			top = parentRect.getWorldRect().yMax;
		}
		else
		{
			//no parent, use whole screen
			Vector3 botLeft = MyCamera.ScreenToWorldPoint(new Vector3(0, 0, worldDepth));
			Vector3 topRight = MyCamera.ScreenToWorldPoint(new Vector3(MyCamera.pixelWidth, MyCamera.pixelHeight, worldDepth));
			
			left = botLeft.x;
			bottom = botLeft.y;
			right = topRight.x;
			top = topRight.y;
		}
		
		return new Rect(left,
		                bottom,
		                right - left,
		                top - bottom);
	}
	
	public Vector3 getOriginInWorldCoordinates()
	{
		float xOrigin = 0;
		float yOrigin = 0;
		
		Rect worldRect = getParentWorldRect();
		
		float left = worldRect.xMin;
		float bottom = worldRect.yMin;
		float xMid = (worldRect.xMin + worldRect.xMax)/2;
		float yMid = (worldRect.yMin + worldRect.yMax)/2;
		float right = worldRect.xMax;
		float top = worldRect.yMax;
		
		// Any alignment not handled here leaves the origin's x and y at 0.
		switch(originAlignment)
		{
		case AnchorPosition.bottom:
			xOrigin = xMid;
			yOrigin = bottom;
			break;
		case AnchorPosition.bottomLeft:
			xOrigin = left;
			yOrigin = bottom;
			break;
		case AnchorPosition.bottomRight:
			xOrigin = right;
			yOrigin = bottom;
			break;
		case AnchorPosition.center:
			xOrigin = xMid;
			yOrigin = yMid;
			break;
		case AnchorPosition.left:
			xOrigin = left;
			yOrigin = yMid;
			break;
		case AnchorPosition.right:
			xOrigin = right;
			yOrigin = yMid;
			break;
		case AnchorPosition.top:
			xOrigin = xMid;
			yOrigin = top;
			break;
		case AnchorPosition.topLeft:
			xOrigin = left;
			yOrigin = top;
			break;
		case AnchorPosition.topRight:
			xOrigin = right;
			yOrigin = top;
			break;
		}
		
		return new Vector3(xOrigin, yOrigin, worldDepth);
	}
	
	private float convertFieldToPixels(FieldWithUnit field, bool isVertical)
	{
		if(field == null)
		{
			return 0;
		}

		switch(field.unit)
		{
			case ResponsiveUnit.Pixels:
				return field.value;
			case ResponsiveUnit.Cm:
				return ScreenDensityHelpers.cmToPixels(field.value);
			// Percent values are fractions of the parent's size in pixels: 0.5 of an
			// 800-pixel-wide parent gives 400.
			case ResponsiveUnit.Percent:
				Rect parentRect = convertWorldRectToPixels(getParentWorldRect());
				if(isVertical)
				{
					return parentRect.height * field.value;
				}
				else
				{
					return parentRect.width * field.value;
				}
			default:
				Debug.LogWarning("Could not convert " + field.unit + " to pixels.");
				return field.value;
		}
	}
	
	public Rect getWorldRect()
	{
		// The layout is done in screen pixels. The origin is projected to the screen, the x and y
		// offsets are added, and then the anchor decides which point of the width by height box
		// lies there.
		Vector3 originOnScreen = MyCamera.WorldToScreenPoint(getOriginInWorldCoordinates());
		
		Vector3 botLeftRelativeToOrigin = new Vector3(convertFieldToPixels(x, false), convertFieldToPixels(y, true), worldDepth);
		Vector3 botLeftRelativeToScreen = originOnScreen + botLeftRelativeToOrigin;
		
		float widthInPixels = convertFieldToPixels(width, false);
		float heightInPixels = convertFieldToPixels(height, true);
		
		float left = botLeftRelativeToScreen.x;
		float bottom = botLeftRelativeToScreen.y;
		
		// For example, a center anchor with a 200 by 100 box at (500,300) gives a bottom-left
		// corner of (400,250).
		switch(anchor)
		{
		case AnchorPosition.bottom:
			left -= (widthInPixels / 2);
			break;
		case AnchorPosition.bottomLeft:
			break;
		case AnchorPosition.bottomRight:
			left -= widthInPixels;
			break;
		case AnchorPosition.center:
			left -= (widthInPixels / 2);
			bottom -= (heightInPixels / 2);
			break;
		case AnchorPosition.left:
			bottom -= (heightInPixels / 2);
			break;
		case AnchorPosition.right:
			left -= widthInPixels;
			bottom -= (heightInPixels / 2);
			break;
		case AnchorPosition.top:
			bottom -= heightInPixels;
			left -= (widthInPixels / 2);
			break;
		case AnchorPosition.topLeft:
			bottom -= heightInPixels;
			break;
		case AnchorPosition.topRight:
			bottom -= heightInPixels;
			left -= widthInPixels;
			break;
		}
		
		// This needs a SpriteRenderer with a sprite on this object. Height is recomputed from the
		// width and the sprite's aspect ratio: a sprite 2 wide and 1 high with width 200 gets
		// height 100. Unless anchor is the enum's default value, bottom also moves up by half the
		// height removed.
		if (maintainAspectRatioHeight)
		{
			Sprite sprite = GetComponent<SpriteRenderer> ().sprite;
			float ar = sprite.bounds.size.y / sprite.bounds.size.x;
			float ah = widthInPixels * ar;
			
			bottom += anchor == default(AnchorPosition) ? 0 : (heightInPixels - ah) / 2;
			
			heightInPixels = ah; 
		}
		
		// This runs after the height step, so when both flags are set it uses the already adjusted
		// height.
		if (maintainAspectRatioWidth)
		{
			Sprite sprite = GetComponent<SpriteRenderer> ().sprite;
			float ar = sprite.bounds.size.x / sprite.bounds.size.y;
			float aw = heightInPixels * ar;
			
			left += anchor == default(AnchorPosition) ? 0 : (widthInPixels - aw) / 2;
			
			widthInPixels = aw; 
		}

		// The pixel rectangle is converted back to world units, at worldDepth, through the camera.
		return convertPixelRectToWorld(new Rect(left, bottom, widthInPixels, heightInPixels));
		
	}
	
	void OnDrawGizmosSelected()
	{
	}
}
