using UnityEngine;
using UnityLib;

/// <summary>
/// Used for receiving mouse and touch input.
/// </summary>
public class ScreenTouchManager : MonoBehaviour, IInputHandler, IPriorityHandler 
{
	#region Constants
	/// <summary>
	/// Only HandleTouchUp enforces this bound.
	/// </summary>
	private const int MAX_WORLD_TOUCHES = 10;
	#endregion

	#region Private Members
	[SerializeField]
	private float touchPriority;

	/// <summary>
	/// Each event is null with no subscribers, hence the null checks before invoking.
	/// </summary>
	private event System.Action<TouchData> TouchDownListeners;
	private event System.Action<TouchData> TouchUpListeners;
	private event System.Action<TouchData> TouchDragListeners;

    /// <summary>
    /// One flag for all touches: any touch up clears it, even while another finger is still down.
    /// </summary>
    private bool isTouchDown = false;
    #endregion

    #region Public Members
    public Rect TouchableArea = new Rect(0, 0, 1, 1);

    public InputManagerProvider InputProvider { get; set; }
    #endregion

    #region Inherited Methods
    private void Start()
	{
		if (InputProvider == null)
		{
			Debug.LogWarning ("No InputProvider was set for this touch manager, creating a default one.");
			InputProvider = gameObject.AddComponent<InputManagerProvider> ();
		}

		InputProvider.InputManager.RegisterInputHandler (this);
	}

	private void OnDestroy()
	{
	}
	#endregion

	#region Public Methods 

	public void RegisterTouchDownListener(System.Action<TouchData> listener)
	{
		TouchDownListeners += listener;
	}

	public void RemoveTouchDownListener (System.Action<TouchData> listener)
	{
		TouchDownListeners -= listener;
	}

	public void RegisterTouchUpListener(System.Action<TouchData> listener)
	{
		TouchUpListeners += listener;
	}

	public void RemoveTouchUpListener (System.Action<TouchData> listener)
	{
		TouchUpListeners -= listener;
	}

	public void RegisterTouchDragListener(System.Action<TouchData> listener)
	{
		TouchDragListeners += listener;
	}

	public void RemoveTouchDragListener (System.Action<TouchData> listener)
	{
		TouchDragListeners -= listener;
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
        // Depth 1 with touchPriority 0.5 gives 1.5; without a main camera only touchPriority
        // counts.
        if (Camera.main == null)
        {
            return touchPriority;
        }

        return Camera.main.depth + touchPriority;
    }
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Handles a mouse up event.
	/// </summary>
	/// <param name="touchData">A TouchData object containing information about source touch</param>
	public void HandleTouchUp(TouchData touchData)
	{
        // Cleared before the range check, so even an ignored touch ID ends dragging.
        isTouchDown = false;
		if (touchData.TouchId >= MAX_WORLD_TOUCHES)
		{
			Debug.LogWarning ("WARNING: Touch ID " + touchData.TouchId + " is beyond maximum " + (MAX_WORLD_TOUCHES - 1) + ". This touch will be ignored");
			return;
		}

		if (TouchUpListeners == null)
		{
			return;
		}
			
		TouchUpListeners (touchData);
	}

	/// <summary>
	/// Handles a touch down event.
	/// </summary>
	/// <param name="touchData">A TouchData object containing information about source touch</param>
	/// <returns>False</returns>
	public bool HandleTouchDown(TouchData touchData)
	{
        isTouchDown = true;
		// With no down listeners the flag stays true, so drag listeners still receive moves.
		if (TouchDownListeners == null)
		{
			return false;
		}

        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        Vector2 touchOrigin = (Vector2)touchData.TouchOrigin;
        // Origin as a fraction of the screen: (960, 270) on 1920x1080 gives (0.5, 0.25). Strict
        // comparisons exclude the rect's edges.
        Vector2 touchRatioPosition = new Vector2(touchOrigin.x / screenSize.x, touchOrigin.y / screenSize.y);

        if (touchRatioPosition.x > TouchableArea.xMin &&
            touchRatioPosition.x < TouchableArea.xMax &&
            touchRatioPosition.y > TouchableArea.yMin &&
            touchRatioPosition.y < TouchableArea.yMax)
        {
            TouchDownListeners(touchData);
        }
        else
        {
            // A touch starting outside TouchableArea never produces drag events.
            isTouchDown = false;
        }

		// Always false, so the touch is never consumed and lower-priority handlers still get it.
		return false;
	}

	/// <summary>
	/// Handles multiple touch positions updating.
	/// </summary>
	public void HandleTouchesUpdated()
	{
     
	}

	/// <summary>
	/// Handles a mouse move event.
	/// </summary>
	/// <returns>
	/// Returns false, since this manager is not responsible for handling any mouse or touch interactions
	/// that have been given an [...]ValidTouch [...] variant method that returns true.
	/// </returns>
    public bool HandleMouseMove(TouchData tData)
    {
        if (TouchDragListeners == null)
        {
            return false;
        }

        if (isTouchDown)
        {
            TouchDragListeners(tData);
        }
        return false;
    }

	/// <summary>
	/// Handles a touch moving from one surface to another.
	/// </summary>
	/// <returns></returns>
	/// <param name="touchData"></param>
	/// <param name="touchable"></param>
	public bool HandleTouchTransfer(TouchData touchData, TouchableComponent touchable)
	{
        return false;
	}

	#endregion
}
