/*
 * Receives EventSystem pointer and drag events on this UI object and forwards them to a
 * ScrollCamera. If none is assigned, it uses the first ScrollCamera found in the scene. Every
 * forwarded handler drops the event while the camera is missing or disabled. LevelSelectScene
 * relies on this by disabling the scroll camera during teleports and comics, which freezes all map
 * input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollCameraUIInputHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
    private ScrollCamera mCameraController;
    // Use this for initialization
    void Start()
    {
        if (mCameraController == null)
        {
            // Only the first ScrollCamera found is used when several exist.
            mCameraController = FindObjectOfType<ScrollCamera>();
        }

        if (mCameraController == null)
        {
            Debug.Log("Could not Find Camera Controller");
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (mCameraController == null || !mCameraController.enabled)
            return;

        mCameraController.ControlCameraDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mCameraController == null || !mCameraController.enabled)
            return;

        mCameraController.ControlCameraUp();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (mCameraController == null || !mCameraController.enabled)
            return;

        mCameraController.ControlCameraBeginDrag();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (mCameraController == null || !mCameraController.enabled)
            return;

        mCameraController.ControlCameraOnDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    /// <summary>
    /// A click ends the hold and fires the drag-end event, which is where LevelSelectScene selects
    /// probes.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (mCameraController == null || !mCameraController.enabled)
            return;

        mCameraController.ControlCameraOnPointerClick();
    }
}
