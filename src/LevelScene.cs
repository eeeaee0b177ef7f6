/*
 * Sets up a gameplay level scene. Awake records the scene as the level manager's real level and
 * hides the default camera. Start then runs a delayed routine that fills in section and level
 * data, shows the level label on the HUD and plays the starting sound. While a level is loaded,
 * the component also reports app pauses and resumes to analytics.
 */
using UnityEngine;
using System.Collections;
using UnityLib;

public class LevelScene : SceneViewController
{
	[SerializeField]
	private Camera mDefaultStartingCamera;
    [SerializeField]
    private PlayAudioClipActionHolder mLevelStartingSound;

    protected override void Awake()
    {
        base.Awake();

        // Set the Current Real level name in the level manager to be the current scene
        Managers.LevelManager.mRealLevelName = Managers.Scene.CurrentSceneName;

        if (mDefaultStartingCamera != null)
        {
            mDefaultStartingCamera.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart()
    {
        // Resumes only after the current frame finishes, so other objects' Start methods from this
        // frame have already run.
        yield return new WaitForEndOfFrame();

        // With no level loaded through the level manager, the section, level and background are
        // taken from the current scene instead.
        if (!Managers.LevelManager.LoadedALevel)
        {
            Managers.LevelManager.SetSectionAndLevelNumberToCurrentScene();
            Managers.LevelManager.LoadLevelBG();
        }

        // For example, the label shows the scene name, a blank line, then the world and level
        // number.
        Managers.HUD.LevelDisplayText.text = Managers.Scene.CurrentSceneName + "\n \n " + Managers.LevelManager.GetWorldAndLevelNumber();

        yield return new WaitForSeconds(1f);

        if (mLevelStartingSound != null)
        {
            mLevelStartingSound.ExecuteAction();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!Managers.LevelManager.LoadedALevel)
        {
            return;
        }

        // For section 2, level 5 the event text is "Exit_To_Device_Home_On_World: 2_Level_5"; the
        // same text is logged and sent as an analytics event hit.
        if (pauseStatus)
        {
            Debug.Log("Exit_To_Device_Home_On_World: " +
                    Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
            SA.Analytics.Google.Manager.Client.SendEventHit(
                    "CompubotPlus", "Exit_To_Device_Home_On_World: " +
                    Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty);
        }
        else
        {
            Debug.Log("Return_From_Device_Home_On_World: " +
                    Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel);
            SA.Analytics.Google.Manager.Client.SendEventHit(
                    "CompubotPlus", "Return_From_Device_Home_On_World: " +
                    Managers.LevelManager.CurrentSection + "_Level_" + Managers.LevelManager.CurrentLevel, string.Empty);
        }
    }
 }
