/*
 * Renders one or more cameras into a PNG file and optionally hands the texture to a callback. The
 * static TakeScreenshot overloads fill in the default size and file name, then store the request
 * in static fields and create a helper GameObject carrying this component. On the next LateUpdate,
 * the helper renders each camera into a shared render texture, reads the pixels back and writes
 * the file. Cleanup then clears the static state and destroys the helper. Only one request is held
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace UnityLib 
{
    public class CameraScreenshot : MonoBehaviour
    {
        private static CameraScreenshot instance;
        private static Action<Texture2D> screenshotCallback;

        private class Configuration
        {
            public List<Camera> ScreenshotCameras;
            public int Width;
            public int Height;
            public string FilePath = string.Empty;
        }

        static Configuration configuration = null;
    
	    public static void TakeScreenshot(List<Camera> cameras, string filePath = null, int width = 0, int height = 0, Action<Texture2D> callback = null)
	    {
	        if(instance != null)
			{
	            // Any pending request is dropped: its helper is destroyed and its configuration
	            // and callback are cleared before the new request is set up.
	            instance.Cleanup();
			}
	            
	        if (width <= 0)
	        {
	            width = Screen.width;
			}
	            
	        if (height <= 0)
	        {
	            height = Screen.height;
			}
	        
	        if(string.IsNullOrEmpty(filePath))
	        {
	            filePath = FormattedScreenShotName(width, height);
			}
	        
	        // Callbacks are combined with +=, but Cleanup resets them after each capture, so only
	        // callbacks added since the last capture run.
	        screenshotCallback += callback;

            var newScreenShot = new GameObject("CameraScreenshot");
		    instance = newScreenShot.AddComponent<CameraScreenshot>();
	        
	        configuration = new Configuration
	        {
	            ScreenshotCameras = cameras,
	            Width = width,
	            Height = height,
	            FilePath = filePath
	        };
	    }
	    
	    public static void TakeScreenshot(List<Camera> cameras, int width = 0, int height = 0, Action<Texture2D> callback = null)
	    {
	        TakeScreenshot(cameras, null, width, height, callback);
	    }
	
	    public static void TakeScreenshot(Camera camera, string filePath, int width = 0, int height = 0, Action<Texture2D> callback = null)
	    {
	        var cameraList = new List<Camera>();
	        cameraList.Add(camera);
	        TakeScreenshot(cameraList, filePath, width, height, callback);
	    }
	    
	    public static void TakeScreenshot(Camera camera, int width = 0, int height = 0, Action<Texture2D> callback = null)
	    {
	        var cameraList = new List<Camera>();
	        cameraList.Add(camera);
	        TakeScreenshot(cameraList, null, width, height, callback);
	    }
	
	    public static void TakeScreenshot(string filePath, int width = 0, int height = 0, Action<Texture2D> callback = null)
	    {
	        TakeScreenshot(Camera.main, filePath, width, height, callback);
	    }
	    
	    public static void TakeScreenshot(int width, int height, Action<Texture2D> callback = null)
	    {
	        TakeScreenshot(Camera.main, null, width, height, callback);
	    }
	    
	    public static void TakeScreenshot(Action<Texture2D> callback = null)
	    {
	        TakeScreenshot(Camera.main, 0, 0, callback);
	    }
	    

	
	    private void LateUpdate() 
	    {
	        if (configuration == null)
	            return;
	    
	        int resWidth = configuration.Width; 
	        int resHeight = configuration.Height;
	        
	        // TakeScreenshot has already filled FilePath, so this fallback applies only when the
	        // path is empty.
	        string filename = string.IsNullOrEmpty(configuration.FilePath) ? FormattedScreenShotName(resWidth, resHeight) : configuration.FilePath; 

			var screenshot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

			var rt = new RenderTexture(resWidth, resHeight, 24); 
	        
	        // Every camera renders into the same texture in list order, so later cameras draw over
	        // earlier ones according to their clear settings. Each camera's own target texture is
	        // put back afterwards.
	        foreach (Camera cam in configuration.ScreenshotCameras)
	        {
	            var oldTargetTexture = cam.targetTexture;
	            cam.targetTexture = rt; 
	            cam.Render();
	            cam.targetTexture = oldTargetTexture;
	        }
	        
	        // ReadPixels copies from the active render texture, so rt is made active first and
	        // released afterwards.
	        RenderTexture.active = rt; 
	        screenshot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0); 
	        screenshot.Apply();
	        
	        RenderTexture.active = null; 
	        Destroy(rt); 
	        rt = null; 
	
	        // Directory.GetParent returns null for a root path, and in that case the capture is
	        // abandoned.
	        DirectoryInfo dirPath = Directory.GetParent(filename);
	        
	        if(dirPath == null)
	        {
	            Debug.LogError("Invalid path provided. Cannot take screenshot.");
	            Destroy(screenshot);
	            Cleanup();
	            return;
	        }
	        
	        string path = dirPath.FullName;
	        
	        if(!Directory.Exists(path))
	        {
	            Directory.CreateDirectory(path);
	            
	        }
	        
	        var bytes = screenshot.EncodeToPNG(); 

	        try
	        {
	            File.WriteAllBytes(filename, bytes);

	        }
	        catch(Exception e)
	        {
	            Debug.LogError("Failed to take screenshot: " + e.ToString());
	            Destroy(screenshot);
	            Cleanup();
	            return;
            }
	        
	        Debug.Log(string.Format("Saved screenshot to: {0}", filename));

            // The callback receives the texture when there is one. Otherwise the texture is
            // destroyed here.
            if (screenshotCallback != null)
            {
                screenshotCallback(screenshot);
            }
            else
            {
                Destroy(screenshot);
            }
	        
	        Cleanup();
	    }

        /// <summary>
        /// For example, 1920 by 1080 gives a file under Application.dataPath named
        /// screen_1920x1080_, followed by the local time and .png.
        /// </summary>
        public static string FormattedScreenShotName(int width, int height)
        {
            var basePath = Application.dataPath + "/";

            return string.Format("{0}screen_{1}x{2}_{3}.png",
                                 basePath,
			                     width,
			                     height,
                                 DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));

        }

        /// <summary>
        /// Resets the shared static request so a new one can start, and destroys this helper
        /// object.
        /// </summary>
        private void Cleanup()
        {
	        instance = null;
	        configuration = null;
	        screenshotCallback = null;
			Destroy(gameObject);
        }
    }
}
