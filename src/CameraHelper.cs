/*
 * Static camera helpers: a culling-mask test for one layer, moving a point from one camera's view
 * to another's through screen coordinates, and the world rectangle spanning the screen.
 */
using UnityEngine;

public class CameraHelper 
{
	public static bool DoesCameraDrawLayer(Camera cam, int layer)
	{
	    // For layer 3, this tests bit 1 << 3, which is 8, in the mask.
	    return (cam.cullingMask & (1 << layer)) != 0;    
	}

    public static Vector3 ShiftPointBetweenCameras(Vector3 point, Camera oldCam, Camera newCam)
    {
        return newCam.ScreenToWorldPoint(oldCam.WorldToScreenPoint(point));
    }
    
    public static Rect GetCameraWorldRect(Camera cam)
    {
        Vector3 min = cam.ScreenToWorldPoint(Vector3.zero);
        Vector3 max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        Rect camRect = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        return camRect;
    }
}
