/*
 * Scrolls a camera sideways between two bound transforms, with momentum. Input arrives through the
 * Control methods, which ScrollCameraUIInputHandler calls. Beginning a drag starts a hold, and
 * each drag step turns pointer movement into a per-frame velocity. Update then applies that
 * velocity, slows it down, and clamps the camera to the bounds. Pointer down, pointer up, drag
 * begin and drag end are passed on as events to other components. TriggeredCameraChange tells
 * drag-end listeners whether the gesture moved the camera; it is cleared right after they run.
 */
using UnityEngine;
using System;

public class ScrollCamera : MonoBehaviour
{
    [SerializeField]
    private Camera mCamera;
    [SerializeField]
    private Transform mLeftBounds;
    [SerializeField]
    private Transform mRightBounds;

    [SerializeField]
    private float mMoveThreshold = 2.5f;
    [SerializeField]
    private float mSpeed = 5f;

    private bool mHoldingMouse;
    private Vector2 mLastTouchedPosition = Vector2.zero;
    /// <summary>
    /// Movement applied per frame. It already includes the deltaTime of the drag step that set it,
    /// so Update adds it without scaling.
    /// </summary>
    private Vector3 mCurrentTotalSpeed = Vector3.zero;
    /// <summary>
    /// Fraction of the x velocity removed per second.
    /// </summary>
    private float mDecelerationRate = 2f;

    /// <summary>
    /// Set by any drag step over the threshold; cleared in ControlCameraOnPointerClick.
    /// </summary>
    private bool mTriggeredCameraChange;

    protected event System.Action pointerDown;
    protected event System.Action pointerUp;
    protected event System.Action dragBegin;
    protected event System.Action dragEnd;

    #region Properties

    public Transform LeftBounds
    {
        get
        {
            return mLeftBounds;
        }
    }

    public Transform RightBounds
    {
        get
        {
            return mRightBounds;
        }
    }


    public bool TriggeredCameraChange
    {
        get
        {
            return mTriggeredCameraChange;
        }
    }
    #endregion

    #region Monobehaviour Functions
    // Use this for initialization
    void Start () 
	{
        // Falls back to Camera.main when no camera is assigned in the inspector.
        if (mCamera == null)
        {
            Debug.Log("Camera was not defined, camera defaulting to main camera");
            mCamera = Camera.main;
        }

        mHoldingMouse = false;
	}

    void Update()
    {
        if (!this.enabled)
        {
            return;
        }

        if(mCurrentTotalSpeed.x != 0)
        {
            if(mCurrentTotalSpeed.x > 0)
            {
                // Each frame the x speed is multiplied by (1 - deltaTime * rate). For example, at
                // deltaTime 0.02 and rate 2 it keeps 96% per frame, and it snaps to zero once it
                // reaches 0.01 or less.
                mCurrentTotalSpeed = new Vector3(mCurrentTotalSpeed.x - Time.deltaTime * mDecelerationRate * mCurrentTotalSpeed.x, mCurrentTotalSpeed.y, mCurrentTotalSpeed.z);
                if(mCurrentTotalSpeed.x <= 0.01f)
                {
                    mCurrentTotalSpeed = Vector3.zero;
                }
            }
            else if (mCurrentTotalSpeed.x < 0)
            {
                mCurrentTotalSpeed = new Vector3(mCurrentTotalSpeed.x - Time.deltaTime * mDecelerationRate * mCurrentTotalSpeed.x, mCurrentTotalSpeed.y, mCurrentTotalSpeed.z);
                if (mCurrentTotalSpeed.x >= -0.01f)
                {
                    mCurrentTotalSpeed = Vector3.zero;
                }
            }
           
            // The camera keeps gliding after release and is clamped to the bounds every frame.
            mCamera.transform.position += mCurrentTotalSpeed;

            SnapPosition();
        }
    }
    #endregion

    public void SnapPosition()
    {
        // Copies the whole bound position, so the camera's y and z also jump to the bound's
        // values. The velocity is not reset, so momentum keeps pushing against the bound until it
        // decays.
        if (mCamera.transform.position.x <= mLeftBounds.transform.position.x)
            mCamera.transform.position = mLeftBounds.transform.position;

        if (mCamera.transform.position.x >= mRightBounds.transform.position.x)
            mCamera.transform.position = mRightBounds.transform.position;
    }

    #region Camera Control
    public void ControlCameraBeginDrag()
    {
        // Only the first begin-drag of a hold records the start point and notifies listeners.
        if(!mHoldingMouse)
        {
            mLastTouchedPosition = Input.mousePosition;
            mHoldingMouse = true;
            DispatchDragBeginFinished();
        }
    }
    public void ControlCameraOnDrag()
    {
        if(!mHoldingMouse)
        {
            return;
        }

        Vector2 currentTouchedPosition = Input.mousePosition;

        Vector3 direction= Vector3.zero;

        float xDiffNormalized = Mathf.Abs(mLastTouchedPosition.x - currentTouchedPosition.x);
        float yDiffNormalized = Mathf.Abs(mLastTouchedPosition.y - currentTouchedPosition.y);

        // Scales the pixel change to a 1024-wide reference: a 100 px move on a 2048 px wide screen
        // counts as 50.
        xDiffNormalized *= 1024f/ Screen.width;
        yDiffNormalized *= 768f / Screen.height;


        // The camera moves opposite to the finger: dragging right more than the threshold moves it
        // along -right. For example, with mSpeed 5, deltaTime 0.016 and a scaled change of 50, it
        // moves 4 units per frame. Steps within the threshold keep the previous velocity.
        if (mLastTouchedPosition.x - currentTouchedPosition.x < -mMoveThreshold)
        {
            direction -= mCamera.transform.right;
            mCurrentTotalSpeed = direction * mSpeed * Time.deltaTime * xDiffNormalized;
            mTriggeredCameraChange = true;
        }
        else if (mLastTouchedPosition.x - currentTouchedPosition.x > mMoveThreshold)
        {
            direction += mCamera.transform.right;
            mCurrentTotalSpeed = direction * mSpeed * Time.deltaTime * xDiffNormalized;
            mTriggeredCameraChange = true;
        }
        
        SnapPosition();
        direction = Vector3.zero;

        // Each step measures from the previous step, not from the start of the drag.
        mLastTouchedPosition = currentTouchedPosition;
    }
	/// <summary>
	/// Order matters: drag-end listeners such as LevelSelectScene.CheckForLevelProbe read
	/// TriggeredCameraChange before it is cleared here.
	/// </summary>
	public void ControlCameraOnPointerClick()
    {
        mHoldingMouse = false;
        DispatchDragEndFinished();
        mTriggeredCameraChange = false;
    }

    public void ControlCameraDown()
    {
        DispatchPointerDownFinished();
    }
    public void ControlCameraUp()
    {
        DispatchPointerUpFinished();
    }


    public void RegisterPointerDownListener(System.Action listener)
    {
        pointerDown += listener;
    }

    public void UnregisterPointerDownListener(System.Action listener)
    {
        pointerDown -= listener;
    }

    /// <summary>
    /// Raises pointer down only if a listener is registered; the other three raise methods follow
    /// the same pattern.
    /// </summary>
    protected void DispatchPointerDownFinished()
    {
        if (pointerDown == null)
        {
            return;
        }

        pointerDown();
    }

    public void RegisterPointerUpListener(System.Action listener)
    {
        pointerUp += listener;
    }

    public void UnregisterPointerUpListener(System.Action listener)
    {
        pointerUp -= listener;
    }

    protected void DispatchPointerUpFinished()
    {
        if (pointerUp == null)
        {
            return;
        }

        pointerUp();
    }


    public void RegisterDragBeginListener(System.Action listener)
    {
        dragBegin += listener;
    }

    public void UnregisterDragBeginListener(System.Action listener)
    {
        dragBegin -= listener;
    }

    protected void DispatchDragBeginFinished()
    {
        if (dragBegin == null)
        {
            return;
        }

        dragBegin();
    }

    public void RegisterDragEndListener(System.Action listener)
    {
        dragEnd += listener;
    }

    public void UnregisterDragEndListener(System.Action listener)
    {
        dragEnd -= listener;
    }

    protected void DispatchDragEndFinished()
    {
        if (dragEnd == null)
        {
            return;
        }

        dragEnd();
    }
    #endregion
}
