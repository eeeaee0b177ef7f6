/*
 * Switches a level between its normal on-screen view and a Vuforia AR view that tracks an image
 * target. On each level load it finds the scene's tagged stage object, the Vuforia camera and the
 * stage tracking handler. It then forces the non-AR state and creates a hidden information image
 * under the tagged UI canvas. SetARFunctionality does the actual switch: it toggles the camera,
 * tracking, stage and block shadows, reparents the level grid onto the tracked target, notifies
 * registered listeners and pauses the tutorial. ShowARInformationScreen decides whether a press
 * shows that image first or toggles AR directly.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// Use this class to manage making things appear and disappear in our gameplay for the Compubot Plus + AR functionality 
/// </summary>
public class ARManager : MonoBehaviour
{
    #region Serialized Fields

    /// <summary>
    /// Looked up again by the "Stage" tag on each level load, so any inspector value is replaced.
    /// It is hidden while AR is on and shown while AR is off.
    /// </summary>
    [SerializeField]
    private GameObject mCurrentLevelSceneStageObject;

    [SerializeField]
    private GameObject mARCamera;

    /// <summary>
    /// Replaced on every level load by the instance found in the scene and may end up null; every
    /// use checks for that.
    /// </summary>
    [SerializeField]
    private Vuforia.StageTrackableEventHandler mStageTrackableEventHandler;

    [SerializeField]
    private GameObject mARInformationImagePrefab;

    #endregion

    #region Event Dispatching

    /// <summary>
    /// Raised when SetARFunctionality turns AR on; listeners are added through
    /// RegisterAREnableListener.
    /// </summary>
    protected event Action OnARActivate;

    protected event Action OnARDisable;

    #endregion

    #region Private and Protected Fields

    /// <summary>
    /// Created per level under the CompubotUI canvas and kept inactive until
    /// ShowARInformationScreen shows it.
    /// </summary>
    private GameObject mARInformation;

    private bool mARActivated;

    /// <summary>
    /// Starts false and becomes true the first time AR is turned on. Level loads never reset it, so
    /// after one activation later presses skip the information image.
    /// </summary>
    private bool mARFirstActivation;

    private LevelGrid mLevelGrid;

    void Start()
    {
        // Registering in Start means EnteredLevelScene runs only for level loads that happen after
        // this object starts.
        Managers.LevelManager.RegisterLevelLoadedListener(EnteredLevelScene);
    }

    void OnDestroy()
    {
        Managers.LevelManager.UnregisterLevelLoadedListener(EnteredLevelScene);
    }

    private void EnteredLevelScene()
    {
        //reset all of our objects since we are potentially in a new scene or probably did not load scene correctly
        mCurrentLevelSceneStageObject = null;

        mARCamera = null;

        // Non-level scenes keep the stage and camera references null, so later AR calls skip those
        // steps.
        if (!Managers.LevelManager.IsCurrentSceneALevel())
        {
            return;
        }
        //find our stage object, we will need this to disable the game when we go into AR mode for the first time
        mCurrentLevelSceneStageObject = GameObject.FindGameObjectWithTag("Stage");

        if (mCurrentLevelSceneStageObject == null)
        {
            Debug.LogWarning("Could not find a stage object in this scene");
        }
        Vuforia.VuforiaBehaviour vuforiaBehaviour = FindObjectOfType<Vuforia.VuforiaBehaviour>();

        if (vuforiaBehaviour == null)
        {
            Debug.LogWarning("Could not find VuforiaBehavior");
        }

        // Only the GameObject is kept; SetARFunctionality turns it on and off as the AR camera.
        mARCamera = vuforiaBehaviour != null ? vuforiaBehaviour.gameObject : null;

        Vuforia.StageTrackableEventHandler stageTrackableEventHandler = FindObjectOfType<Vuforia.StageTrackableEventHandler>();

        if (stageTrackableEventHandler == null)
        {
            Debug.LogWarning("Image Target Behaviour could not be found");
        }

        mStageTrackableEventHandler = stageTrackableEventHandler;

        // Puts each level into the non-AR state without raising events or sending analytics,
        // because it bypasses SetARFunctionality.
        DeactivateAR();

        GameObject compubotUICanvas = GameObject.FindGameObjectWithTag("CompubotUI");

        if (compubotUICanvas == null)
        {
            Debug.LogError("Could not find object with tag: CompubotUI");
            return;
        }
    
        // The created image replaces any reference left from a previous level.
        mARInformation = UnityLib.SceneUtil.InstantiatePrefabAtTransform(mARInformationImagePrefab, compubotUICanvas.transform, true);

        mARInformation.SetActive(false);

    }

    public GameObject ARInformation
    {
        get
        {
            return mARInformation;
        }
    }

    public bool ARActivated
    {
        get
        {
            return mARActivated;
        }
    }

    public bool ARFirstActivation
    {
        get
        {
            return mARFirstActivation;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Flips the stored state and applies it, so a call while AR is on turns it off and the
    /// reverse.
    /// </summary>
    public void ToggleARFunctionality()
    {
        mARActivated = !mARActivated;

        SetARFunctionality(mARActivated);
    }

    public void SetARFunctionality(bool activateAR)
    {
        // Hiding the info image first means any switch, on or off, closes it.
        HideARInfo();

        mARActivated = activateAR;

        if (mARActivated)
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "AR_Mode_Enabled", string.Empty, -1, false);
            if (OnARActivate != null)
            {
                OnARActivate();
            }
        }
        else
        {
            SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "AR_Mode_Disabled", string.Empty, -1, false);
            if (OnARDisable != null)
            {
                OnARDisable();
            }
        }

        // Block shadows are turned off in AR and back on outside it.
        if (CompubotGameMaster.instance != null)
        {
            CompubotGameMaster.instance.LevelGrid.EnableBlockShadows(!mARActivated);
        }

        if (mARCamera != null)
        {
            mARCamera.gameObject.SetActive(activateAR);
        }

        if (mStageTrackableEventHandler != null)
        {
            if (mStageTrackableEventHandler.LevelGridObject != null)
            {
                // In AR the level grid becomes a child of the tracked target's child object so it
                // moves with the image. Otherwise it is detached to the scene root, where a
                // localPosition of zero is the world origin.
                if (activateAR)
                {
                    mStageTrackableEventHandler.LevelGridObject.transform.parent = mStageTrackableEventHandler.ChildObject.transform;
                }
                else
                {
                    mStageTrackableEventHandler.LevelGridObject.transform.parent = null;
                    mStageTrackableEventHandler.LevelGridObject.transform.localPosition = Vector3.zero;
                }
            }

            mStageTrackableEventHandler.EnableTracking(activateAR);
        }

        if (mCurrentLevelSceneStageObject != null)
        {
            mCurrentLevelSceneStageObject.gameObject.SetActive(!activateAR);
        }

        //don't let the users play with the game until they're done looking at the AR tutorial
        if (activateAR)
        {
            // On the very first activation the flag is still false, so the tutorial is not paused
            // here; ShowARInformationScreen pauses it when it shows the image that first time.
            if (mARFirstActivation)
            {
                TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();

                if (tutorialManager != null)
                {
                    tutorialManager.PauseTutorial();
                }
            }

            mARFirstActivation = true;
        }
        else
        {
            // When leaving AR, PauseTutorial is called again only if a tutorial is current and
            // reports itself paused.
            TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();

            if (tutorialManager != null && (tutorialManager.CurrentTutorial != null && tutorialManager.IsCurrentTutorialPaused()))
            {
                tutorialManager.PauseTutorial();
            }
        }
    }

    /// <summary>
    /// Unlike SetARFunctionality(false), leaves the level grid parent, block shadows and tutorial
    /// untouched.
    /// </summary>
    private void DeactivateAR()
    {
        mARActivated = false;

        if (mARCamera != null)
        {
            mARCamera.gameObject.SetActive(false);
        }

        if (mStageTrackableEventHandler != null)
        {
            mStageTrackableEventHandler.EnableTracking(false);
        }

        if (mCurrentLevelSceneStageObject != null)
        {
            mCurrentLevelSceneStageObject.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Show the information image on how to connect to Vuforia Image Target.
    /// Will toggle AR functionality if user has alraedy seen this information once.
    /// </summary>
    /// <param name="overrideFirstActivation">If set to <c>true</c> overrides first activation.</param>
    public void ShowARInformationScreen(bool overrideFirstActivation = false)
    {
        // There are three cases with no override. If AR is on, the image is hidden and AR is
        // turned off. If AR is off but was activated before, AR is turned on straight away. If AR
        // was never activated, the image is shown and the tutorial is paused. With
        // overrideFirstActivation true the image is always shown, with an analytics event if AR
        // was activated before.
        if (mARInformation != null)
        {
            if (mARActivated && !overrideFirstActivation)
            {
                mARInformation.gameObject.SetActive(false);
                ToggleARFunctionality();
            }
            else if (mARFirstActivation && !overrideFirstActivation)
            {
                ToggleARFunctionality();
            }
            else
            {
                mARInformation.gameObject.SetActive(true);

                if (mARFirstActivation)
                {
                    SA.Analytics.Google.Manager.Client.SendEventHit("CompubotPlus", "Show_AR_Tutorial", string.Empty, -1, false);
                }
                else
                {
                    TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();

                    if (tutorialManager != null)
                    {
                        tutorialManager.PauseTutorial();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the information image.
    /// </summary>
    public void HideARInfo()
    {
        if (mARInformation != null)
        {
            mARInformation.gameObject.SetActive(false);
        }
    }

    public void RegisterAREnableListener(Action listener)
    {
        OnARActivate += listener;
    }

    public void UnregisterAREnableListener(Action listener)
    {
        OnARActivate -= listener;
    }

    /// <summary>
    /// Performs the same invocation SetARFunctionality makes, reachable from derived classes;
    /// returns early when no listener is registered.
    /// </summary>
    protected void DispatchAREnable()
    {
        if (OnARActivate == null)
        {
            return;
        }

        OnARActivate();
    }

    public void RegisterARDisableListener(Action listener)
    {
        OnARDisable += listener;
    }

    public void UnregisterARDisableListener(Action listener)
    {
        OnARDisable -= listener;
    }

    protected void DispatchARDisable()
    {
        if (OnARDisable == null)
        {
            return;
        }

        OnARDisable();
    }
    #endregion
}
