/*
 * Moves a camera along the world Z axis while zoom flags are set. UI callbacks turn each flag on
 * or off, and Update shifts the camera by zoomRate units per second; at 2 and 60 fps that is about
 * 0.033 units a frame. With both flags on, the two moves cancel.
 */
using UnityEngine;
using ExtensionMethods;

public class ZoomControls : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField]
    private Camera zoomCamera;

    private bool zoomingIn;
    
	private bool zoomingOut;

    [SerializeField]
    private float zoomRate = 2f;

	#endregion

    #region MonoBehavior
    void Update()
    {
        if (zoomingIn)
        {
			zoomCamera.transform.SetPositionZ(zoomCamera.transform.position.z + (zoomRate * Time.deltaTime));
        }

        if (zoomingOut) {
			zoomCamera.transform.SetPositionZ(zoomCamera.transform.position.z - (zoomRate * Time.deltaTime));
        }
    }

    #endregion

    #region Public Methods

    public void ZoomInOn()
    {
        zoomingIn = true;
    }

    public void ZoomOutOn()
    {
        zoomingOut = true;
    }

    public void ZoomInOff()
    {
        zoomingIn = false;
    }

    public void ZoomOutOff()
    {
        zoomingOut = false;
    }

    #endregion
}
