/*
 * Relays EventSystem drag callbacks on this object to a CameraController: drag start, each drag
 * update and drag end map to mouse down, hold and up, in that order.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraUIInputInterface : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private CameraController mCameraController;
    // Use this for initialization
    void Start()
    {
        // Uses the inspector reference if present, otherwise the first CameraController found in
        // the scene; if none exists, the handlers below do nothing.
        if (mCameraController == null)
        {
            mCameraController = FindObjectOfType<CameraController>();
        }

        if (mCameraController == null)
        {
            Debug.Log("Could not Find Camera Controller");
        }
    }

    #region Implemented Interfaces
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (mCameraController == null)
            return;
        mCameraController.ControlCameraMouseDown();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (mCameraController == null)
            return;
        mCameraController.ControlCameraMouseHold();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (mCameraController == null)
            return;
        mCameraController.ControlCameraMouseUp();
    }
    #endregion


}
