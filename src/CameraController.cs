/*
 * Lets the player swing a camera rig around a pivot by dragging horizontally and zoom by pinching
 * (or, in the editor, by holding mouse buttons), then eases everything back to its starting pose.
 * Start records the pivot's and camera's initial angles, rotations and field of view, and every
 * later step measures or clamps against those values, so Start must run before any drag call. Drag
 * handling is driven from outside through ControlCameraMouseDown, ControlCameraMouseHold and
 * ControlCameraMouseUp, in that order, while zoom is polled each frame in Update. mIsActive gates
 * both paths, and DisableCameraController turns it off while coroutines restore rotation and zoom.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
    [SerializeField]
    private Transform mPivot;

    [SerializeField]
    private Camera mCamera;

    const float mCameraAutoSnapAmount = 20f;

    [SerializeField]
    private float mRotationDegreesPerSecondHorizontal = 360f;

    [SerializeField]
    private float mRotationDegreesPerSecondVertical = 120f;

    [SerializeField]
    private float mDownAngleVertical = 5f;

    [SerializeField]
    private float mUpAngleVertical = 10f;

    [SerializeField]
    private float mLeftAngleHorizontal = 0f;

    [SerializeField]
    private float mRightAngleHorizontal = 60f;

    /// <summary>
    /// Minimum horizontal movement in pixels between two consecutive hold calls before the pivot
    /// turns; smaller moves are consumed without rotating.
    /// </summary>
    [SerializeField]
    private float mMoveThreshold = 5f;

    /// <summary>
    /// Screen position from the previous down or hold call; each hold call measures its movement
    /// from here and then overwrites it.
    /// </summary>
    private Vector2 mLastTouchedPosition = Vector2.zero;

    /// <summary>
    /// Local Euler angles of the pivot captured in Start; the y component is the centre of the
    /// horizontal clamp range.
    /// </summary>
    private Vector3 mPivotOriginalAngle = Vector3.zero;
    private Vector3 mCameraOriginalAngle = Vector3.zero;

    /// <summary>
    /// World rotations captured in Start that the return coroutine eases back to.
    /// </summary>
    private Quaternion mOriginalCameraRotation = Quaternion.identity;
    private Quaternion mOriginalPivotRotation = Quaternion.identity;
    /// <summary>
    /// True between a drag start and its end; the return coroutine checks it every frame and
    /// abandons its easing as soon as a new drag begins.
    /// </summary>
    private bool mHoldingMouse = false;

    private float perspectiveZoomSpeed = 0.35f;        // The rate of change of the field of view in perspective mode.
    private float orthoZoomSpeed = 0.35f;        // The rate of change of the orthographic size in orthographic mode.

    /// <summary>
    /// Field of view at Start; it is the widest zoom allowed and the target of ReturnToNormalZoom.
    /// </summary>
    private float originalFOV;

    /// <summary>
    /// When false, Update skips zoom and all three drag handlers return immediately; only Start
    /// sets it back to true.
    /// </summary>
    private bool mIsActive = true;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Falls back to the scene's main camera when none is assigned; mPivot has no such fallback
        // and must be assigned.
        if (mCamera == null)
        {
            Debug.Log("Camera was not defined, camera defaulting to main camera");
            mCamera = Camera.main;
        }
        originalFOV = mCamera.fieldOfView;
        mPivotOriginalAngle = mPivot.transform.localEulerAngles;
        mCameraOriginalAngle = mCamera.transform.localEulerAngles;
        mOriginalCameraRotation = mCamera.transform.rotation;
        mOriginalPivotRotation = mPivot.transform.rotation;

        mHoldingMouse = false;
        mIsActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!mIsActive)
            return;

        UpdateZoomControls();
    }

    /// <summary>
    /// Triggers when zooming in an out of the camera
    /// </summary>
    private void UpdateZoomControls()
    {
        // In the editor, held mouse buttons stand in for the pinch: the middle button widens the
        // view and the right button narrows it by 0.35 degrees per frame, so the rate depends on
        // frame rate. Both clamp between 12 degrees and the starting field of view, so zooming
        // never goes wider than the scene began.
        if (Application.isEditor)
        {
            if (Input.GetMouseButton(2))
            {
                mCamera.fieldOfView += 1 * perspectiveZoomSpeed;
                mCamera.fieldOfView = Mathf.Clamp(mCamera.fieldOfView, 12, originalFOV);
            }
            if (Input.GetMouseButton(1))
            {
                mCamera.fieldOfView -= 1 * perspectiveZoomSpeed;
                mCamera.fieldOfView = Mathf.Clamp(mCamera.fieldOfView, 12, originalFOV);
            }
        }
        else
        {
            // Exactly two touches form a pinch; the change is the previous finger distance minus
            // the current one, so fingers moving together give a positive value and widen the
            // view.
            if (Input.touchCount == 2)
            {
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
                // Normalises the pixel change to a 768-pixel-tall screen: on a 1536-pixel screen a
                // 100-pixel pinch counts as 50, giving 50 × 0.35 = 17.5 degrees of field-of-view
                // change.
                deltaMagnitudeDiff *= (768f / Screen.height);

                // If the camera is orthographic...
                if (mCamera.orthographic)
                {
                    // ... change the orthographic size based on the change in distance between the touches.
                    mCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                    // Make sure the orthographic size never drops below zero.
                    mCamera.orthographicSize = Mathf.Max(mCamera.orthographicSize, 0.1f);
                }
                else
                {
                    mCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;
                    mCamera.fieldOfView = Mathf.Clamp(mCamera.fieldOfView, 12, originalFOV);
                }
            }
        }

    }

    /// <summary>
    /// Blocks further input, clears the held flag so the rotation easing is not cut short, and
    /// starts the rotation and zoom restore coroutines, which run side by side.
    /// </summary>
    public void DisableCameraController()
    {
        mIsActive = false;
        mHoldingMouse = false;
        StartCoroutine(LerpRotationBackToOriginalPosition());
        ReturnToNormalZoom();
    }


    /// <summary>
    /// Function to set up the pivot point with the original rotation
    /// Sets up mass memory to be used during tracking movement
    /// </summary>
    public void ControlCameraMouseDown()
    {
        if (!mIsActive)
            return;

        // On devices only single-finger drags rotate, so a two-finger pinch zooms without also
        // turning the pivot.
        if (!Application.isEditor)
        {
            if (Input.touchCount != 1)
                return;
        }

        // Only the first down call of a drag records the anchor; repeated calls while held keep
        // the original one.
        if (!mHoldingMouse)
        {
            mLastTouchedPosition = Input.mousePosition;
            mHoldingMouse = true;
        }
        
    }

    /// <summary>
    /// IF the mouse is being held this function will control the camera rotation based on the mouse movement.
    /// </summary>
    public void ControlCameraMouseHold()
    {

        if (!mIsActive)
            return;
        if (!Application.isEditor)
        {
            if (Input.touchCount != 1)
                return;
        }

        Vector2 currentMousePos = Input.mousePosition;
        Vector3 rotationAxis = Vector3.zero;

        float distX = Mathf.Abs(mLastTouchedPosition.x - currentMousePos.x);
        float distY = Mathf.Abs(mLastTouchedPosition.y - currentMousePos.y);

        // Movement is taken as a fraction of screen size so the same swipe turns the same amount
        // at any resolution.
        float relDistX = distX / Screen.width;
        float relDistY = distY / Screen.height;

        //Delta Time isnt neccessary for this, touch input is already done so too many function calls
        float smoothTime = 0.5f;

        // Pointer moved left by more than the threshold: turn the pivot about its negative up axis
        // by 360 × fraction × 0.5 degrees, so a move of 10% of the screen width turns it 18
        // degrees.
        if (mLastTouchedPosition.x - currentMousePos.x > mMoveThreshold)
        {
            rotationAxis -= mPivot.transform.up;
            mPivot.transform.RotateAround(mPivot.transform.position, rotationAxis, mRotationDegreesPerSecondHorizontal * relDistX * smoothTime);
            float minimumPivotAngle = mPivotOriginalAngle.y - mRightAngleHorizontal;
            Vector3 newEuler = mPivot.transform.localEulerAngles;

            // The pivot may not turn past its starting yaw minus mRightAngleHorizontal; once the
            // wrapped difference shows the new yaw has reached or crossed that bound, the yaw is
            // set exactly to it. With the default of 60 and a starting yaw of 90, the floor is 30.
            if (DistanceBetweenAnglesInDegrees(minimumPivotAngle, newEuler.y) >= 0)
            {
                newEuler.y = minimumPivotAngle;
                mPivot.transform.localEulerAngles = newEuler;
            }

        }
        else if (mLastTouchedPosition.x - currentMousePos.x < -mMoveThreshold)
        {
            // Pointer moved right: the mirror case, clamped at the starting yaw plus
            // mLeftAngleHorizontal, which by default is the starting yaw itself, so from rest the
            // pivot can only swing one way.
            rotationAxis += mPivot.transform.up;
            mPivot.transform.RotateAround(mPivot.transform.position, rotationAxis, mRotationDegreesPerSecondHorizontal * relDistX * smoothTime);
            float maximumPivotAngle = mPivotOriginalAngle.y + mLeftAngleHorizontal;
            Vector3 newEuler = mPivot.transform.localEulerAngles;

            if (DistanceBetweenAnglesInDegrees(maximumPivotAngle, newEuler.y) <= 0)
            {
                newEuler.y = maximumPivotAngle;
                mPivot.transform.localEulerAngles = newEuler;
            }
        }

        rotationAxis = Vector3.zero;
        // Updating the anchor every call makes each hold measure only its own increment; if every
        // increment stays under the threshold the pivot does not turn at all.
        mLastTouchedPosition = currentMousePos;
    }

    /// <summary>
    /// Snaps the pivot to its original rotation
    /// </summary>
    public void ControlCameraMouseUp()
    {

        if (!mIsActive)
            return;

        mHoldingMouse = false;
        // Eases back to the starting pose; a drag that begins meanwhile sets mHoldingMouse and
        // stops the easing midway.
        StartCoroutine(LerpRotationBackToOriginalPosition());
    }

    /// <summary>
    /// Will wrap-around an angle over 360 to a 0 to 360 scale, for mathematics sake.
    /// </summary>
    private float DistanceBetweenAnglesInDegrees(float angleA, float angleB)
    {
        // Returns angleA minus angleB wrapped into (-180, 180], so the sign tells which side of
        // angleB angleA lies on even across the 0/360 seam: A = 350, B = 10 gives 340, wrapped to
        // -20; A = 10, B = 350 gives -340, wrapped to 20.
        float angle = angleA - angleB;

        if (angle > 180f)
            angle -= 360f;

        if (angle <= -180f)
            angle += 360f;

        return angle;
    }

    /// <summary>
    /// Responsible for lerping the moving pivot and camera with their original rotations
    /// </summary>
    private IEnumerator LerpRotationBackToOriginalPosition()
    {
        // Eases over half a second of game time, interpolating from wherever the pivot and camera
        // are now to the rotations recorded in Start.
        float length = 0.5f;
        float timer = 0;


        Quaternion startPivotRot = mPivot.transform.rotation;
        Quaternion startCameraRot = mCamera.transform.rotation;

        while (timer < length)
        {
            timer += Time.deltaTime;
            // A drag that begins during the easing takes over immediately, leaving the rig where
            // it is.
            if (mHoldingMouse)
                break;

            Quaternion lerpPivot = Quaternion.Lerp(startPivotRot, mOriginalPivotRotation, timer / length);
            Quaternion lerpCamera = Quaternion.Lerp(startCameraRot, mOriginalCameraRotation, timer / length);

            mPivot.transform.rotation = lerpPivot;
            mCamera.transform.rotation = lerpCamera;

            yield return new WaitForEndOfFrame();
        }
        // Sets the original rotations exactly at the end unless a drag interrupted the easing.
        if (!mHoldingMouse)
        {
            mPivot.transform.rotation = this.mOriginalPivotRotation;
            mCamera.transform.rotation = this.mOriginalCameraRotation;
        }
    }




    private void ReturnToNormalZoom()
    {
        StartCoroutine(ReturnToNormalZoomCoroutine());
    }

    /// <summary>
    /// Restores the field of view over one second of game time and checks no flags; Mathf.Lerp
    /// clamps its factor, so the last frame lands on the original value.
    /// </summary>
    private IEnumerator ReturnToNormalZoomCoroutine()
    {
        float startFOV = mCamera.fieldOfView;
        float timer = 0f;
        while (timer < 1)
        {
            timer += Time.deltaTime;
            float lerpZoom = Mathf.Lerp(startFOV, originalFOV, timer);
            mCamera.fieldOfView = lerpZoom;

            yield return new WaitForEndOfFrame();
        }
    }
}
