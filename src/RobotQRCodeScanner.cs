/*
 * Turns scanned QR text into a robot the player can preview and save. The QR controller's
 * scan-finished event feeds OnScanFinished, which accepts text only while canScan is true and only
 * if it contains '|'. The coroutine then stops the device camera, switches to the robot camera,
 * makes the robot name unique among saved robots and builds the text to save. Valid text spawns
 * the robot and opens the save popup. SaveRobot restores the scanning camera, writes the file and
 * renders a PNG icon, and Reset must run before another scan is accepted.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityLib;
using System.IO;

public class RobotQRCodeScanner : MonoBehaviour
{
    #region Public Fields

    public QRController qrController;
    public DeviceCameraController deviceCameraController;

    #endregion

    #region Serialized Fields

    [SerializeField]
    private Image scanImage;

    /// <summary>
    /// Shows the last scanned text or the invalid-format message; Reset clears it.
    /// </summary>
    public Text testText;

    [SerializeField]
    private Transform robotSpawnPosition;

    /// <summary>
    /// Captured in Start and restored before each spawn, so every robot appears at the same pose.
    /// </summary>
    private Vector3 robotSpawnOriginalPos;

    private Quaternion robotSpawnOriginalRot;

    [SerializeField]
    private RobotPartReplacer robotPartReplacer;

    [SerializeField]
    private GameObject savePopUp;

    [SerializeField]
    private Button resetButton;

    [SerializeField]
    private Camera qrCamera;

    [SerializeField]
    private Camera photoCamera;

    [SerializeField]
    private Camera robotCamera;
    #endregion

    #region Private Fields

    private string curSaveFileData;

    #endregion


    /// <summary>
    /// Cleared at the end of each scan, valid or not, and set again only by Reset, so one scan is
    /// handled per reset.
    /// </summary>
    private bool canScan = true;

    #region MonoBehavior

    private void VerifySerialization()
    {
        if (savePopUp == null)
        {
            Debug.LogError("Save Pop Up is not set");
        }

        if (scanImage == null)
        {
            Debug.LogError("Scan Image is not set");
        }

        if (resetButton == null)
        {
            Debug.LogError("Scan Another Robot Object is not set");
        }

        if (qrCamera == null)
        {
            Debug.LogError("QR Camera is not set");
        }

        if (photoCamera == null)
        {
            Debug.LogError("Photo Camera is not set");
        }

        if (robotCamera == null)
        {
            Debug.LogError("Robot Camera is not set");
        }


        if (robotPartReplacer == null)
        {
            Debug.LogError("Robot Part Replacer is not set");
        }
    }

    private void Awake()
    {
        VerifySerialization();
    }

    void Start()
    {
        robotSpawnPosition.gameObject.SetActive(false);
        robotSpawnOriginalPos = robotSpawnPosition.transform.position;
        robotSpawnOriginalRot = robotSpawnPosition.transform.rotation;

        qrController.e_QRScanFinished += OnScanFinished;
        resetButton.gameObject.SetActive(false);
    }

    void Update()
    {
        //test
        if (Input.GetKeyDown(KeyCode.B))
        {
            // Pressing B feeds the fixed sample string through the same path as a real scan.
            StartCoroutine(TestScanCoroutine());
        }
    }

    private IEnumerator TestScanCoroutine()
    {
        yield return new WaitForEndOfFrame();
        OnScanFinished("TestRobot|A04|L03|B03|H04");
    }

    //Called after scanning is done, main function for createting robots.
    void OnScanFinished(string scannedText)
    {
        if (!canScan)
            return;

        // Text without '|' has no name part and is dropped before the camera is stopped.
        if (scannedText.IndexOf('|') == -1)
        {
            Debug.Log("Could not find '|' in Robot text, ending string parsing");
            return;
        }

        StartCoroutine(OnScanCoroutine(scannedText));
    }

    private IEnumerator OnScanCoroutine(string scannedText)
    {
        testText.text = scannedText;

        //spawn the robot in front of the scanner
        robotSpawnPosition.transform.rotation = robotSpawnOriginalRot;
        robotSpawnPosition.transform.position = robotSpawnOriginalPos;

        robotCamera.gameObject.SetActive(true);

        if (deviceCameraController.cameraTexture != null)
        {
            deviceCameraController.cameraTexture.Stop();
        }
        
        qrCamera.gameObject.SetActive(false);


        //Get the text until the first '|' symbol, this is the robots name.
        string robotName = scannedText.Substring(0, scannedText.IndexOf('|'));
        //The remaining portion of the string is the robot data.
        string robotData = scannedText.Substring(scannedText.IndexOf("|"), scannedText.Length - scannedText.IndexOf("|"));

        //If there's already a robot named that, change it to something unique until its unique...
        while (Managers.RobotFileLoader.CheckIfRobotExists(robotName))
        {
            // Appends "0" until the name is free; for example, if "TestRobot" exists it becomes
            // "TestRobot0", and if that exists too, "TestRobot00".
            robotName = robotName + "0";
        }

        // The data part still starts with '|'. For example, "TestRobot|A04|L03|B03|H04" splits
        // into "TestRobot" and "|A04|L03|B03|H04", so joining them gives "name|…" again.
        curSaveFileData = robotName + robotData;

        // Validation and part replacement use the original scanned text, not the renamed save
        // string.
        if (robotPartReplacer.IsValidTextFormat(scannedText))
        {
            robotSpawnPosition.gameObject.SetActive(true);
            // Waits a frame after activating the spawn point before the parts are replaced.
            yield return new WaitForEndOfFrame();
            robotPartReplacer.ReplacePartsFromText(scannedText, true);
            savePopUp.gameObject.SetActive(true);
            resetButton.gameObject.SetActive(false);
        }
        //Was not a robot or had more robot parts than we have!
        else
        {
            Debug.Log("WE IN THERE");
            testText.text = "QR Code was not in a valid format: " + scannedText;
            // Invalid text goes through the no-save path, which restores the scanning camera and
            // shows the reset button.
            SaveRobot(false);
        }
        //Scanning is done.
        canScan = false;
        scanImage.gameObject.SetActive(false);
    }

    public void Reset()
    {
        qrController.Reset();
        testText.text = string.Empty;
        canScan = true;
        scanImage.gameObject.SetActive(true);
        resetButton.gameObject.SetActive(false);
        robotCamera.gameObject.SetActive(false);
        robotSpawnPosition.gameObject.SetActive(false);
    }

    public void SaveRobot(bool saveRobot)
    {
        //save the robot first
        savePopUp.gameObject.SetActive(false);
        // Whether or not the robot is saved, this returns to scanning mode: popup hidden, reset
        // button shown, QR camera on.
        resetButton.gameObject.SetActive(true);
        robotCamera.gameObject.SetActive(false);
        qrCamera.gameObject.SetActive(true);

        // Resumes the existing camera texture, or initializes the camera when there is none.
        if (deviceCameraController.cameraTexture != null)
        {
            deviceCameraController.cameraTexture.Play();
        }
        else
        {
            deviceCameraController.InitCam();
        }

        if (!saveRobot)
        {
            // Declining the save calls ReplacePartsCurrentRobot instead of writing anything.
            robotPartReplacer.ReplacePartsCurrentRobot(true);
        }
        else if (string.IsNullOrEmpty(curSaveFileData))
        {
            Debug.LogError("Robot saved data is not set");
        }
        else
        {
            Managers.RobotFileLoader.SaveRobotFile(curSaveFileData, false, true);
            SaveRobotIcon();
        }
    }

    private void SaveRobotIcon()
    {

        StartCoroutine(SaveRobotIconCoroutine());
    }

    private IEnumerator SaveRobotIconCoroutine()
    {
        photoCamera.gameObject.SetActive(true);
        // The photo camera is switched on and given a frame before it renders.
        yield return new WaitForEndOfFrame();
        TakePhotoOfRobot();
    }

    private void TakePhotoOfRobot()
    {
        int width = Screen.width;
        int height = Screen.height;

        // Renders the photo camera once into a screen-sized render texture with a 24-bit depth
        // buffer, then copies those pixels into an RGB texture for PNG encoding.
        RenderTexture renderTexture = new RenderTexture(width, height, 24);
        photoCamera.targetTexture = renderTexture;

        Texture2D screenShotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

        photoCamera.Render();

        RenderTexture.active = renderTexture;
        screenShotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        photoCamera.targetTexture = null;
        RenderTexture.active = null;

        Object.Destroy(renderTexture);

        photoCamera.gameObject.SetActive(false);

        //reversing the logic from how we save the robot data
        //getting the robot name by splitting the strings
        string robotName = "";
        // Reads the name back out of the save string; the fallback name applies only when no '|'
        // is present.
        int robotDataIndex = curSaveFileData.IndexOf("|");

        if (robotDataIndex == -1)
        {
            robotName = "DefaultRobot";
        }
        else
        {
            robotName = curSaveFileData.Substring(0, robotDataIndex);
        }

        string fileName = robotName + ".png";
        string iconsFolderPath = FileIOConstants.GetRobotIconsFolderPath();
        string filePath = string.Format("{0}/{1}", iconsFolderPath, fileName);

        // Rejects names that resolve outside the icons folder; for example, a name "../x" turns
        // "icons/../x.png" into a path beside the folder.
        if (!IsPathInsideFolder(filePath, iconsFolderPath))
        {
            Debug.LogError("Invalid path provided. Cannot take screenshot.");
            return;
        }

        var dir = Directory.GetParent(filePath);

        if (dir == null)
        {
            Debug.LogError("Invalid path provided. Cannot take screenshot.");
            return;
        }

        string directoryName = dir.FullName;

        if (!Directory.Exists(directoryName))
            Directory.CreateDirectory(directoryName);

        byte[] bytes = screenShotTexture.EncodeToPNG();
        Object.Destroy(screenShotTexture);

        //file could get too big and crash the app so make sure we catch exceptions
        try {
            // Write failures are logged and end the method before the success log.
            File.WriteAllBytes(filePath, bytes);
        } catch(System.OutOfMemoryException ex) {
            Debug.LogError("Failure for Robot Icon, ran out of memory: " + ex.ToString());
            return;
        }  
        catch(System.Exception ex) {
            Debug.LogError("Failed to take Robot Icon: " + ex.ToString());
            return;
        }
       

        Debug.Log(string.Format("Saved Robot Icon to: {0}", filePath));
    }

    private static bool IsPathInsideFolder(string filePath, string folderPath)
    {
        try
        {
            // The folder gets exactly one trailing separator, so "/a/icons" does not also match
            // "/a/icons2/…". An empty folder path becomes the root, and any path error returns
            // false.
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "/" : folderPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullFile = Path.GetFullPath(filePath);
            return fullFile.StartsWith(fullFolder, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    #endregion
}
