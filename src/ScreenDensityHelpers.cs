/*
 * Converts between screen pixels and physical centimetres using Screen.dpi, with DPI_DEFAULT used
 * when it reports 0. These conversions are chained with a camera's world-to-screen mapping, so
 * world points can be expressed in screen centimetres and back.
 */
using UnityEngine;

public static class ScreenDensityHelpers
{
	public const float CENTIMETRES_PER_INCH = 2.54f;
	private const float DPI_DEFAULT = 91;
	
	public static float GetPPIWithFallback()
	{
		float ppi = Screen.dpi;

		if(ppi == 0)
		{
			ppi = DPI_DEFAULT;
		}

		return ppi;
	}

	public static float GetPPCMWithFallback()
	{
		// At 254 dpi, this gives 100 pixels per centimetre.
		return GetPPIWithFallback() / CENTIMETRES_PER_INCH;
	}
	
	public static float pixelsToCM(float pixels)
	{	
		return pixels / ScreenDensityHelpers.GetPPCMWithFallback();
	}
	
	public static float cmToPixels(float pointInCM)
	{
		return ScreenDensityHelpers.GetPPCMWithFallback() * pointInCM;
	}
	
	public static float getScreenWidthInCM()
	{
		return pixelsToCM(Screen.width);
	}
	
	public static float getScreenHeightInCM()
	{
		return pixelsToCM(Screen.height);
	}
	
	public static Vector3 pixelPointToCM(Vector3 pixelPoint)
	{
		float xInCM = pixelsToCM(pixelPoint.x);
		float yInCM = pixelsToCM(pixelPoint.y);
		// z, the depth returned by WorldToScreenPoint, is scaled by the same factor, so
		// cmPointToPixels restores it on the way back.
		float zInCM = pixelsToCM(pixelPoint.z);
		
		return new Vector3(xInCM, yInCM, zInCM);
	}
	
	public static Vector3 cmPointToPixels(Vector3 cmPoint)
	{
		float xInPixels = cmToPixels(cmPoint.x);
		float yInPixels = cmToPixels(cmPoint.y);
		float zInPixels = cmToPixels(cmPoint.z);
		
		return new Vector3(xInPixels, yInPixels, zInPixels);
	}
	
	public static Vector3 worldCoordinateToScreenCM(Vector3 worldCoordinate)
	{
		// The overloads without a camera use Camera.main.
		return worldCoordinateToScreenCM(worldCoordinate, Camera.main);	
	}
	
	public static Vector3 worldCoordinateToScreenCM(Vector3 worldCoordinate, Camera camera)
	{
		Vector3 screenCoordinate = camera.WorldToScreenPoint(worldCoordinate);
		return pixelPointToCM(screenCoordinate);	
	}
	
	public static Vector3 screenCMToWorldCoordinate(Vector3 screenCoordinateCM)
	{
		return screenCMToWorldCoordinate(screenCoordinateCM, Camera.main);
	}
	
	public static Vector3 screenCMToWorldCoordinate(Vector3 screenCoordinateCM, Camera camera)
	{
		Vector3 pointInPixels = cmPointToPixels(screenCoordinateCM);	
		return camera.ScreenToWorldPoint(pointInPixels);	
	}
}
