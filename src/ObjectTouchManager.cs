using System.Collections.Generic;
using UnityEngine;
using UnityLib;

/// <summary>
/// Used for receiving mouse and touch input.
/// </summary>
public class ObjectTouchManager : MonoBehaviour, IInputHandler, IPriorityHandler, ITouchDataProvider 
{
	#region Constants
	/// <summary>
	/// Touch IDs index every per-touch list directly, so an ID of 10 or more is rejected instead of
	/// growing the lists.
	/// </summary>
	private const int MAX_WORLD_TOUCHES = 10;
	/// <summary>
	/// Markers are placed at camera z plus this offset; a camera at z = -10 puts markers at z = -9.
	/// </summary>
	private const float TOUCH_MARKER_OFFSET_Z = 1.0f;
	#endregion

	#region Private Members
	/// <summary>
	/// The touchable component currently under the mouse cursor, if any.
	/// </summary>
	private TouchableComponent mCurrentTouchableMousedOver = null;

	[SerializeField]
	private Camera touchViewCamera;
	#endregion

	#region Public Members

	public InputManagerProvider InputProvider;

	/// <summary>
	/// Flag used for determining whether or not to restrict raycast-based touch detection
	/// to certain cameras (easiest method of separating 2D and 3D scenes)
	/// </summary>
	public bool ConsiderOnlyCameraObjects = false;

	/// <summary>
	/// Flag used for determining whether or not to restrict
	/// raycast-based touch detection to ITouchable objects.
	/// </summary>
	public bool ConsiderOnlyTouchables = false;

	/// <summary>
	/// If this is true, hit objects will consume touches that hit them and
	/// not allow touches to be passed to cameras with lower depth values.
	/// If false, a hit on this object will allow a touch to be passed to
	/// cameras with lower depth values.
	/// </summary>
	public bool ConsumeTouches = false;

	/// <summary>
	/// Flag used for drawing the actual raycast hit for debug purposes.
	/// </summary>
	public bool ShowDebugHitRay = false;

	/// <summary>
	/// Prefab to use for marking touch points (if enabled).
	/// </summary>
	public GameObject TouchMarker;

	/// <summary>
	/// Flag to determine if this object should spawn markers at touch points.
	/// </summary>
	public bool DisplayTouchMarker = false;
	#endregion

	#region Private Members
	/// <summary>
	/// The input manager that this object should receive its input from.
	/// </summary>
	private IInputManager mInputManager;

	/// <summary>
	/// List of touches in world coordinates 
	/// (or what vuforia would consider 3D coordinates, essentially
	///  a coordinate that reflects the space in front of the ground plane).
	/// In index i of this array corresponds to source touch ID i, since vuforia
	/// documentation states that source touch IDs are incremented by one in order, starting with zero.
	/// </summary>
	private List<TouchData> mWorldTouchData;

	/// <summary>
	/// List of objects that can be interacted with by touches.
	/// An object at index i corresponds to a touch at index i in mWorldTouchData.
	/// </summary>
	private List<TouchableComponent> mTouchObjectMapping;

	/// <summary>
	/// List of bools indicating whether touch at index i has assigned touchable 
	/// at index i.
	/// </summary>
	private List<bool> mTouchOnObjectList;

	/// <summary>
	/// List of game objects representing touch marker locations.
	/// Set by using touch data via touchOutput list.
	/// To create the game object, instantiate TouchMarkerPrefab.
	/// See markTouches methods for destroying game objects at common touch index.
	/// </summary>
	private List<GameObject> mTouchMarkers;
	#endregion

	#region Properties

    /// <summary>
    /// If neither field nor Camera.main is set, a camera is created and not stored; tagging it
    /// MainCamera lets the Camera.main branch find it on later calls.
    /// </summary>
    public Camera TouchViewCamera
    {
        get
        {
            if (touchViewCamera != null)
            {
                return touchViewCamera;
            }
            else if (Camera.main != null)
            {
                return Camera.main;
            }

            Debug.LogWarning("Could not find camera in scene to set TouchViewCamera to. Creating a new camera.");
            Camera camCreated = SceneUtil.CreateGameObjectAtTransform<Camera>("MainCamera", null);
            camCreated.tag = "MainCamera";
            return camCreated;
        }
    }
    #endregion

	#region Inherited Methods
    /// <summary>
    /// Initializes the instance.
    /// </summary>
    private void Start()
	{
        if (InputProvider == null)
        {
            Debug.LogWarning("No InputProvider was set for this touch manager, creating a default one.");
            InputProvider = gameObject.AddComponent(typeof(InputManagerProvider)) as InputManagerProvider;
        }

        // Only this shared manager supplies the screen data read back in HandleTouchUp and
        // HandleTouchesUpdated.
        this.mInputManager = InputProvider.InputManager;
		mInputManager.RegisterInputHandler (this);

		// Lists are filled to MAX_WORLD_TOUCHES entries because the constructor only sets
		// capacity; with Count 0, indexing by touch ID would throw ArgumentOutOfRangeException.
		mWorldTouchData = new List<TouchData> (MAX_WORLD_TOUCHES);
		for (int i = 0; i < MAX_WORLD_TOUCHES; i++)
		{
			mWorldTouchData.Add (null);
		}

		mTouchObjectMapping = new List<TouchableComponent> (MAX_WORLD_TOUCHES);
		mTouchOnObjectList = new List<bool> (MAX_WORLD_TOUCHES);
		for (int i = 0; i < MAX_WORLD_TOUCHES; i++)
		{
			mTouchObjectMapping.Add (null);
			mTouchOnObjectList.Add (false);
		}

		mTouchMarkers = new List<GameObject> (MAX_WORLD_TOUCHES);
		for (int i = 0; i < MAX_WORLD_TOUCHES; i++)
		{
			mTouchMarkers.Add (null);
		}
	}


	/// <summary>
	/// Gets the priority associated with touches occurring on this touch 
	/// manager.  This method returns the depth of the camera 
	/// (relative to the camera from which this object was instantiated, 
	/// and is used to determine whether or not to pass input to lower-depth
	/// cameras.
	/// </summary>
	/// <returns>The depth of this camera.</returns>
	public float GetPriority()
	{
        // Higher camera depth means higher priority for this manager.
        if (TouchViewCamera == null)
        {
            return 0;
        }

        return TouchViewCamera.depth;
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Handles an initial finger touch.
	/// </summary>
	/// <param name="tData">A TouchData object containing information about source touch</param>
	/// <returns>
	/// True if a touch collided with another object and the camera that received the touch has a
	/// higher depth value than other cameras.  Returns false if the camera is assigned to a lower depth than
	/// other cameras.
	/// </returns>
	public bool HandleTouchDown(TouchData tData)
	{
        if (TouchViewCamera == null)
        {
            return false;
        }

        if (tData.TouchId >= MAX_WORLD_TOUCHES)
		{
			Debug.LogWarning ("WARNING: Touch ID " + tData.TouchId + " is beyond maximum " + (MAX_WORLD_TOUCHES - 1) + ". This touch will be ignored");
			return false;
		}

		RaycastHit rayHit;
		// A 3D ray hit and a 2D overlap are both gathered; an empty RaycastHit has a null
		// collider, which is read as no hit.
		GetRaycastFromScreenPoint (tData.CurLocation, out rayHit);

		Collider2D xyCollider;
		GetClosest2DColliderFromScreenPoint (new Vector2 (tData.CurLocation.x, tData.CurLocation.y), out xyCollider);

		Vector3 touchWorld;
		TouchableComponent closestTouchObjHit = null;

		// If neither a 2D nor 3D ray hit occurred, set touch world
		// to where the touch would have hit without respect to any 3D or 2D objects.
		if (rayHit.collider == null && xyCollider == null)
		{
            touchWorld = TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
		}
		else
		{
			// Find the closest TouchableComponent hit
			if (xyCollider == null)
			{
				closestTouchObjHit = rayHit.collider.gameObject.GetComponent<TouchableComponent>();
			}
			else if (rayHit.collider == null)
			{
				closestTouchObjHit = xyCollider.gameObject.GetComponent<TouchableComponent>();
			}
			else
			{
				GameObject rayHitObj = rayHit.collider.gameObject;
				GameObject xyObj = xyCollider.gameObject;

				Vector3 camPos = TouchViewCamera.transform.position;
				Vector3 rayObjPos = rayHitObj.transform.position;
				Vector3 xyObjPos = xyObj.transform.position;

				float distToRayObj = Vector3.Distance (camPos, rayObjPos);
				float distToXyObj = Vector3.Distance (camPos, xyObjPos);

				// Distances go to object transform positions, not hit points; on a tie the 3D
				// object wins.
				if (distToRayObj <= distToXyObj)
				{
					closestTouchObjHit = rayHitObj.GetComponent<TouchableComponent>();
				}
				else
				{
					closestTouchObjHit = xyObj.GetComponent<TouchableComponent>();
				}
			}

			// If the nearer object has no TouchableComponent, the touch stays unassigned and the
			// other hit is not tried.
			if (closestTouchObjHit == null)
			{
                touchWorld = TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
			}
			else
			{
				// rayHit.point is used only when the chosen touchable owns the 3D collider; a 2D
				// hit falls back to the screen position's own z, which TouchscreenInputManager
				// sets to 0.
				touchWorld = rayHit.collider != null && rayHit.collider.gameObject == closestTouchObjHit.gameObject ? rayHit.point : TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
			}
		}

        // A new world-space TouchData is kept here; the screen-space tData stays owned by the
        // input manager.
        TouchData worldTouch = new TouchData(tData.TouchId, touchWorld);

		// Called even with a null touchable so mWorldTouchData holds the touch and
		// HandleTouchesUpdated keeps tracking it.
		AssignTouchToTouchable(worldTouch, closestTouchObjHit);

		if (DisplayTouchMarker && TouchMarker != null)
		{
			Vector3 markerLoc = worldTouch.CurLocation;
			markerLoc.z = TouchViewCamera.transform.position.z + TOUCH_MARKER_OFFSET_Z;
			// One marker per touch ID; any previous marker for this ID is destroyed before its
			// replacement.
			Destroy(mTouchMarkers[tData.TouchId]);
			mTouchMarkers[tData.TouchId] = Instantiate(TouchMarker, markerLoc, TouchMarker.transform.rotation) as GameObject;
		}

		// True only when a touchable was hit and ConsumeTouches is set; a miss always returns
		// false.
		if (closestTouchObjHit != null && ConsumeTouches)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gets the ClosestTouchableObj from the screen point (RayHit closest component to camera > closest 2D collider).
	/// </summary>
	/// <returns>The ClosestTouchableObj.</returns>
	/// <param name="tData">Screen point.</param>
	/// <param name="touchWorld">Touch world.</param>
	private TouchableComponent GetTouchableComponent(TouchData tData, out Vector3 touchWorld)
	{
		RaycastHit rayHit;
		GetRaycastFromScreenPoint (tData.CurLocation, out rayHit);

		Collider2D xyCollider;
		GetClosest2DColliderFromScreenPoint (new Vector2 (tData.CurLocation.x, tData.CurLocation.y), out xyCollider);

		TouchableComponent closestTouchObjHit = null;

		// If neither a 2D nor 3D ray hit occurred, set touch world
		// to where the touch would have hit without respect to any 3D or 2D objects.
		if (rayHit.collider == null && xyCollider == null)
		{
            touchWorld = TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
		}
		else
		{
			// Find the closest TouchableComponent hit
			if (xyCollider == null)
			{
				closestTouchObjHit = rayHit.collider.gameObject.GetComponent<TouchableComponent>();
			}
			else if (rayHit.collider == null)
			{
				closestTouchObjHit = xyCollider.gameObject.GetComponent<TouchableComponent>();
			}
			else
			{
				GameObject rayHitObj = rayHit.collider.gameObject;
				GameObject xyObj = xyCollider.gameObject;

                Vector3 camPos = TouchViewCamera.transform.position;
                Vector3 rayObjPos = rayHitObj.transform.position;
				Vector3 xyObjPos = xyObj.transform.position;

				float distToRayObj = Vector3.Distance (camPos, rayObjPos);
				float distToXyObj = Vector3.Distance (camPos, xyObjPos);

				if (distToRayObj <= distToXyObj)
				{
					closestTouchObjHit = rayHitObj.GetComponent<TouchableComponent>();
				}
				else
				{
					closestTouchObjHit = xyObj.GetComponent<TouchableComponent>();
				}
			}

			if (closestTouchObjHit == null)
			{
                touchWorld = TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
			}
			else
			{
				touchWorld = rayHit.collider != null && rayHit.collider.gameObject == closestTouchObjHit.gameObject ? rayHit.point : TouchViewCamera.ScreenToWorldPoint(tData.CurLocation);
			}
        }
		return closestTouchObjHit;
    }

	/// <summary>
	/// Handles a mouse move event.
	/// </summary>
	/// <param name="tData">A TouchData object containing information about source touch</param>
	/// <returns>
	/// True if a touch collided with another object and the camera that received the touch has a
	/// higher depth value than other cameras.  Returns false if the camera is assigned to a lower depth than
	/// other cameras.  Every call to HandleMouseMove with a touch that collides with another object will return true
	/// if this camera has the highest depth.
	/// </returns>
	public bool HandleMouseMove(TouchData tData)
	{
		Vector3 touchWorld = Vector3.zero;
        TouchableComponent closestTouchComponent = GetTouchableComponent(tData, out touchWorld);

        TouchData worldTouch = new TouchData(tData.TouchId, touchWorld);

		// Only update mouse/touch over events and mousing-over objects if the mouse/touch cursor
		// is on the screen.
		if (closestTouchComponent == null)
		{
			if (mCurrentTouchableMousedOver != null)
			{
				mCurrentTouchableMousedOver.HandleMouseOut (tData);
				mCurrentTouchableMousedOver = null;
			}
		}
		// Else if we did hit a touchable component
		else
		{
			// Handle mouse over and mouse out events
			if (closestTouchComponent != mCurrentTouchableMousedOver)
			{
				if (mCurrentTouchableMousedOver != null)
				{
					mCurrentTouchableMousedOver.HandleMouseOut (tData);
				}

				mCurrentTouchableMousedOver = closestTouchComponent;
				mCurrentTouchableMousedOver.HandleMouseOver (tData);
			}
		}

		// Fires on every move while an object is moused over, including the move that started it.
		if (mCurrentTouchableMousedOver != null)
		{
			mCurrentTouchableMousedOver.HandleMouseOverUpdated (tData);
		}

		if (DisplayTouchMarker && TouchMarker != null)
		{
			Vector3 markerLoc = worldTouch.CurLocation;
            markerLoc.z = TouchViewCamera.transform.position.z + TOUCH_MARKER_OFFSET_Z;
            Destroy(mTouchMarkers[tData.TouchId]);
			mTouchMarkers[tData.TouchId] = Instantiate(TouchMarker, markerLoc, TouchMarker.transform.rotation) as GameObject;
		}

		if (closestTouchComponent != null && ConsumeTouches)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Assigns the touch to touchable in this manager's touch assignment collections.
	/// </summary>
	/// <param name="tData">TouchData for assigned touch</param>
	/// <param name="touchObj">Touchable object to assign the touch to</param>
	private void AssignTouchToTouchable(TouchData tData, TouchableComponent touchObj)
	{
		// mWorldTouchData and the mapping are written together, so a non-null mapping entry always
		// has world data.
		mTouchObjectMapping[tData.TouchId] = touchObj;
		mWorldTouchData [tData.TouchId] = tData;

		if (touchObj != null)
		{
			mTouchOnObjectList[tData.TouchId] = true;

			// Checked before touchObj.HandleTouchDown raises NumTouches: the first touch (0 to 1)
			// adds the handler, a second finger (1 to 2) does not, so it is registered once per
			// object.
			if (touchObj.NumTouches == 0)
			{
				touchObj.AddTouchForfeitHandler (HandleTouchForfeit);
			}

			touchObj.HandleTouchDown (tData);
		}
	}

	/// <summary>
	/// Handles a touch up event..
	/// </summary>
	/// <param name="tData">A TouchData object containing information about the touch</param>
	public void HandleTouchUp(TouchData tData)
	{
		if (tData.TouchId >= MAX_WORLD_TOUCHES)
		{
			Debug.LogWarning ("WARNING: Touch ID " + tData.TouchId + " is beyond maximum " + (MAX_WORLD_TOUCHES - 1) + ". This touch will be ignored");
			return;
		}
			
		int touchId = tData.TouchId;
		TouchableComponent touchObj = mTouchObjectMapping [touchId];

		if (touchObj != null)
		{
			// Project the touch into the object's two-dimensional plane
			TouchData touchData = mInputManager.GetTouchData (touchId);
			var objScreenPos = TouchViewCamera.WorldToScreenPoint (touchObj.transform.position);
            var worldPos = TouchViewCamera.ScreenToWorldPoint(new Vector3(touchData.CurLocation.x, touchData.CurLocation.y, objScreenPos.z));
			mWorldTouchData[touchId].UpdateCurrentLocation (worldPos);

			touchObj.HandleTouchUp (mWorldTouchData[touchId]);

			// Runs after HandleTouchUp lowers the count, so the handler leaves only when the last
			// touch on the object lifts.
			if (touchObj.NumTouches == 0)
			{
				touchObj.RemoveTouchForfeitHandler (HandleTouchForfeit);
			}
		}

		// Slots are reset even for unassigned touches so the ID starts clean on its next touch
		// down.
		mTouchObjectMapping [touchId] = null;
		mTouchOnObjectList [touchId] = false;
		mWorldTouchData [touchId] = null;

		if (DisplayTouchMarker && TouchMarker != null)
		{
			Destroy (mTouchMarkers[touchId]);
			mTouchMarkers [touchId] = null;
		}
	}

	/// <summary>
	/// Handles multiple touch positions updating.
	/// </summary>
	public void HandleTouchesUpdated()
	{
		for (int i = 0; i < MAX_WORLD_TOUCHES; i++)
		{	
			// Forfeited touches keep their world data with a null mapping, so they follow the
			// plain conversion here until their touch up.
			if (mWorldTouchData[i] != null)
			{
				// Get touch data directly from the mouse manager so world data is consistent
				TouchData touchData = mInputManager.GetTouchData (i);

				// Only touchables with a 3D Collider in their children get plane projection and
				// out/returned tracking.
				if (mTouchObjectMapping[i] == null || mTouchObjectMapping[i].GetComponentInChildren<Collider>() == null)
				{
                    // Z does not matter for a 2D raycast-hit in world space
                    mWorldTouchData[i].UpdateCurrentLocation(TouchViewCamera.ScreenToWorldPoint (touchData.CurLocation));
				}
				else
				{
					// Project the touch into the object's two-dimensional plane
                    var objScreenPos = TouchViewCamera.WorldToScreenPoint (mTouchObjectMapping[i].transform.position);
                    var worldPos = TouchViewCamera.ScreenToWorldPoint(new Vector3(touchData.CurLocation.x, touchData.CurLocation.y, objScreenPos.z));
					mWorldTouchData[i].UpdateCurrentLocation (worldPos);

					// Create a ray from the touch point for occlusion testing
                    Ray rayTouch = TouchViewCamera.ScreenPointToRay (touchData.CurLocation);
					RaycastHit rayTouchHit;
                    // Only the first Collider found in children is tested, up to 1000 units along
                    // the ray.
                    bool objectHit = mTouchObjectMapping[i].GetComponentInChildren<Collider>().Raycast(rayTouch, out rayTouchHit, 1000f);

                    // mTouchOnObjectList carries state between frames, so HandleTouchOut and
                    // HandleTouchReturned fire once per crossing, not every frame.
                    if (mTouchOnObjectList[i])
					{

						if (!objectHit)
						{
							mTouchOnObjectList[i] = false;

							mTouchObjectMapping[i].HandleTouchOut(mWorldTouchData[i]);
						}
					}
					else
					{
						if (objectHit)
						{
							mTouchOnObjectList[i] = true;

							mTouchObjectMapping[i].HandleTouchReturned (mWorldTouchData[i]);
						}
					}
				}
			}

			// Update the touch marker if the touch is currently active
			if (mTouchMarkers[i] != null && mWorldTouchData[i] != null)
			{
				// Get new position by setting z-value to be equal to touch marker offset
				// from camera
				Vector3 touchMarkerPos = mWorldTouchData[i].CurLocation;
                touchMarkerPos.z = TouchViewCamera.transform.position.z + TOUCH_MARKER_OFFSET_Z;
                mTouchMarkers[i].transform.position = touchMarkerPos;
			}

		}

		// Runs after every position is updated so touchables reading other touches through
		// GetTouchDataById see this frame's values. An object holding two touches is called twice
		// per frame.
		for (int i = 0; i < MAX_WORLD_TOUCHES; i++)
		{
			if (mTouchObjectMapping[i] != null)
			{
				mTouchObjectMapping[i].HandleTouchesUpdated (this);
			}	
		}
	}

	/// <summary>
	/// Handles a touch moving from one surface to another.
	/// </summary>
	/// <returns></returns>
	/// <param name="screenTouch"></param>
	/// <param name="touchable"></param>
	public bool HandleTouchTransfer(TouchData screenTouch, TouchableComponent touchable)
	{
		// A null touchable is treated as a fresh touch down with full hit testing.
		if (touchable == null)
		{
			return HandleTouchDown (screenTouch);
		}
		else
		{
			// A touchable that fails the layer test gets nothing and false is returned.
			if (isTouchableValid(touchable))
			{
				// Only attempt to do a projection (which is necessary in the case of a scrub tool being handed a new touch)
				// if the touchable has a 3D collider and does not need to transfer a non-accurate touch to this touch manager.
				Vector3 touchPlaneTouchWorld;
                Ray touchRay = TouchViewCamera.ScreenPointToRay (screenTouch.CurLocation);
				RaycastHit hit;
				Collider touchableCollider = touchable.GetComponent<Collider>();

				// Only a collider on the touchable's own object is tried here, not its children,
				// with unlimited range.
				if (touchableCollider != null && touchableCollider.Raycast (touchRay, out hit, float.MaxValue))
				{
					touchPlaneTouchWorld = hit.point;
				}
				else
				{
					Debug.Log ("ELSE!");
					// In the event that the object this method is trying to assign a touch to is 2D, 
					// set the position of the touch to be inside the 2d object rather than on its plane
					Vector3 nontransformedTouch = new Vector3 (screenTouch.CurLocation.x, screenTouch.CurLocation.y, touchable.gameObject.transform.position.z - TouchViewCamera.transform.position.z);
                    touchPlaneTouchWorld = TouchViewCamera.ScreenToWorldPoint(nontransformedTouch);
				}

                TouchData touchDataGlassPlane = new TouchData(screenTouch.TouchId, touchPlaneTouchWorld);

				AssignTouchToTouchable (touchDataGlassPlane, touchable);
				
				return true;
			}
		}
		return false;
	}

	private bool isTouchableValid(TouchableComponent touchable)
	{
        if (ConsiderOnlyCameraObjects)
        {
            // Layer 8 gives mask 256; the touchable is valid when that bit is set in cullingMask.
            var objLayerMask = (1 << touchable.gameObject.layer);
            return ((objLayerMask & TouchViewCamera.cullingMask) != 0);
        }
        return true;
	}
		
	#endregion

	#region Private Methods & Helpers
	/// <summary>
	/// Gets a RaycastHit from a screen point.
	/// Depending on flags ConsiderOnlyCameraObjects and ConsiderOnlyTouchables, this
	/// method will use different raycast methods.
	/// </summary>
	/// <param name="screenPoint">Screen point to raycast from</param>
	/// <param name="rayHit">RaycastHit object to populate - if no hit occurs the output will be invalid</param>
	private void GetRaycastFromScreenPoint(Vector3 screenPoint, out RaycastHit rayHit)
	{
        Ray screenRay = TouchViewCamera.ScreenPointToRay (screenPoint);

		// Enable debug rays
		if (ShowDebugHitRay)
		{
			Debug.DrawRay (screenRay.origin, screenRay.direction * 1000f, Color.yellow);
		}

		// Case 1: not considering only camera objects and considering only touchables
		if (!ConsiderOnlyCameraObjects)
		{
			if (ConsiderOnlyTouchables)
			{
				// Assigned first because TryGetTouchableRayHit leaves it unchanged when no
				// touchable is found, and an out parameter must be set.
				rayHit = new RaycastHit ();
				// RaycastAll returns hits in no defined order, so the nearest touchable is picked
				// by distance.
				TryGetTouchableRayHit(Physics.RaycastAll (screenRay), ref rayHit);
			}
			else
			{
				Physics.Raycast (screenRay, out rayHit);
			}
		}
		else
		{
			if (ConsiderOnlyTouchables)
			{
                rayHit = new RaycastHit ();
                TryGetTouchableRayHit(Physics.RaycastAll (screenRay, TouchViewCamera.farClipPlane, TouchViewCamera.cullingMask), ref rayHit);
			}
			else
			{
                Physics.Raycast (screenRay, out rayHit, TouchViewCamera.farClipPlane, TouchViewCamera.cullingMask);
			}
		}
	}

	/// <summary>
	/// Tries the get touchable 2D collider from a collider list, and optionally output the touchable collider with 
	/// the shortest distance to its world position from the current camera.
	/// </summary>
	/// <returns><c>true</c>, if get touchable 2D collider was found from a list, <c>false</c> otherwise.</returns>
	/// <param name="allHits">All colliders to be checked for touchability.</param>
	/// <param name="collider">Out parameter - set to be the closest collider that contains a touchable, null if no colliders yield touchables.</param>
	private bool TryGetTouchableColliderFromColliderList(Collider2D[] allHits, out Collider2D collider)
	{
        // An empty array returns false with a null collider; ties keep the first collider found.
        float minDist = float.MaxValue;
		bool hitTouchable = false;
		collider = null;

		foreach (Collider2D col in allHits)
		{
			// Only consider implementations of TouchableComponent that also have 2D 
			// colliders - if these exist in the list of objects, it is the closest one
			if (col.gameObject.GetComponent<TouchableComponent>() == null)
			{
				continue;
			}

			Vector3 colObjPos = col.gameObject.transform.position;
            Vector3 camPos = TouchViewCamera.transform.position;
            float dist = Vector3.Distance(colObjPos, camPos);

			if (dist < minDist)
			{
				minDist = dist;
				collider = col;
				hitTouchable = true;
			}
		}
		return hitTouchable;
	}

	/// <summary>
	/// Uses screen input location to determine if a 2d collider exists at the location of the 
	/// touch.
	/// </summary>
	/// <param name="screenPoint">Screen point to do 2d raycast from.</param>
	/// <param name="collider">Set to the closest 2d collider if one exists, else null.</param>
	private void GetClosest2DColliderFromScreenPoint(Vector2 screenPoint, out Collider2D collider)
	{
        // ScreenToWorldPoint gets z = 0 here: x and y follow the touch for an orthographic camera,
        // while a perspective camera maps every point to its own position.
        Vector3 xyPoint = TouchViewCamera.ScreenToWorldPoint (screenPoint);
		Vector2 xyCoords = new Vector2 (xyPoint.x, xyPoint.y);

		if (ConsiderOnlyCameraObjects)
		{
			if (ConsiderOnlyTouchables)
			{
                Collider2D[] colList = Physics2D.OverlapPointAll(xyCoords, TouchViewCamera.cullingMask);
				TryGetTouchableColliderFromColliderList(colList, out collider);
			}
			else
			{
                collider = Physics2D.OverlapPoint(xyCoords, TouchViewCamera.cullingMask);
			}
		}
		else
		{
			if (ConsiderOnlyTouchables)
			{
				Collider2D[] colList = Physics2D.OverlapPointAll(xyCoords);
				TryGetTouchableColliderFromColliderList(colList, out collider);
			}
			else
			{
				collider = Physics2D.OverlapPoint(xyCoords);
			}
		}
	}

	/// <summary>
	/// Attempts to get one touchable RaycastHit that is closest to the camera.
	/// </summary>
	/// <returns><c>true</c>, if get touchable ray hit was found, <c>false</c> otherwise.</returns>
	/// <param name="rayHits">List of RaycastHits to look for touchables in.</param>
	/// <param name="touchableHit">RaycastHit object that is set if a touchable is found.</param>
	private bool TryGetTouchableRayHit(RaycastHit[] rayHits, ref RaycastHit touchableHit)
	{
        // float.MaxValue is the not-found sentinel checked below.
        float minDist = float.MaxValue;

		foreach (RaycastHit rayHit in rayHits)
		{
			var component = rayHit.collider.gameObject.GetComponent<TouchableComponent>();

			// Only pay attention to TouchableComponents
			if (component == null)
			{
				continue;
			}

			if (rayHit.distance < minDist)
			{
				minDist = rayHit.distance;
				touchableHit = rayHit;
			}
		}

		if (minDist < float.MaxValue)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A negative touchId means all touches on touchObj; TouchableComponent.ForfeitTouches sends -1
	/// and sets NumTouches to 0 beforehand.
	/// </summary>
	private void HandleTouchForfeit(TouchableComponent touchObj, TouchableComponent recipient, int touchId)
	{
		// Forfeit all touches on this object to the recipient
		if (touchId < 0)
		{
			// Removed before the loop, since the count is already 0 and no touch up will remove
			// it.
			touchObj.RemoveTouchForfeitHandler (HandleTouchForfeit);

			for (int i = 0; i < mTouchObjectMapping.Count; i++)
			{
				if (mTouchObjectMapping[i] == touchObj)
				{
					// The slot is cleared before TransferTouch so any assignment the transfer
					// makes for this ID is not wiped afterwards.
					ClearTouchId(i);

					mInputManager.TransferTouch (i, recipient);
				}
			}
		}
		// Forfeit the touch at touchId
		else
		{
			// A mismatch is only logged; the slot is cleared and the touch transferred regardless.
			if (mTouchObjectMapping[touchId] != touchObj)
			{
				Debug.LogWarning ("Handling Touch Forfeit, but Touch ID '"+ touchId + "' is not associated with object '" + touchObj + "'");
			}

			ClearTouchId (touchId);

			// ForfeitTouches has already decremented the count, so this removes the handler only
			// after the object's last touch.
			if (touchObj.NumTouches == 0)
			{
				touchObj.RemoveTouchForfeitHandler (HandleTouchForfeit);
			}

			mInputManager.TransferTouch (touchId, recipient);
		}
	}

	/// <summary>
	/// World data and marker are kept, so the touch is still tracked and cleaned up at its touch
	/// up.
	/// </summary>
	private void ClearTouchId(int touchId)
	{
		mTouchOnObjectList [touchId] = false;
		mTouchObjectMapping [touchId] = null;
	}
	#endregion

	#region IInputHandler Methods
	/// <summary>
	/// This method allows a touchable to ask this touch manager for updated touchdata.
	/// For instance, if code that lives in UpdateTouches wants to get the touch data for a tool,
	/// there is no way around asking this touch manager for an updated instance since it has its own
	/// vuforia-determined values "and" OnGUI/mouse values to get data from.  All methods that respond
	/// to touches and mouse position get passed data from this touch manager as their arguments, so only
	/// UpdateTouches needs to know about this method.
	/// </summary>
	/// <param name="id">ID of the touch to get data from.</param>
	/// <returns>TouchData object containing information about the updated touch.</returns>
	public TouchData GetTouchDataById(int id)
	{
		// In-range IDs with no active touch return null.
		if (id < 0 || id >= MAX_WORLD_TOUCHES)
		{
			throw new System.ArgumentException ("ID is outside of valid range", "id");
		}
		return mWorldTouchData [id];
	}
	#endregion
}
