/*
 * Base for the tutorial steps. It holds the step's text, audio, arrows and highlighted commands.
 * BeginTutorial picks a random text and audio pair, notifies start listeners, plays the audio,
 * marks the step active and highlights commands. Subclasses decide when to call EndTutorial.
 * EndTutorial notifies finish listeners only while the step is active, and always removes the
 * highlights and hides the arrows. Setup adds text and audio in matching order through SetText and
 * LoadAudioClip, adds arrows with CreateArrow, and turns highlight names into commands in
 * InSceneSetup. PauseTutorial toggles mIsPaused, which the timer subclasses read, and pauses the
 * step's clip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityLib;

public class TutorialType : MonoBehaviour
{
  public enum TutorialTypes
  {
    TUTORIAL_TRIGGER_TIME,
    TUTORIAL_TRIGGER_COMMANDS,
    TUTORIAL_TRIGGER_RUN_BUTTON,
    TUTORIAL_TRIGGER_WIN,
    TUTORIAL_TRIGGER_LOSE,
  }

  public enum PositionFlags
  {
    NORMAL,
    BOTTOM_LEFT,
    TOP_RIGHT_UPSIDE_DOWN,
  }

  [System.Serializable]
  public class TutorialArrow
  {
    [SerializeField]
    public PositionFlags mArrowPositionFlag;
    [SerializeField]
    public Image mArrowObj;
    [SerializeField]
    private Transform mTargetObjectPosition;
    [SerializeField]
    public Vector2 mArrowPosition = new Vector2();
    
    /// <summary>
    /// Returns a position in a space 768 units high, with width scaled by the screen's aspect and
    /// the origin at the centre. Without a target, mArrowPosition is read as a point in a 1024 by
    /// 768 layout, with y measured from the top. Example at 1920x1080: width is about 1365.33 and
    /// the scale is 1.333. The point (512, 384) gives x 682.67 and y 384. Subtracting half the size
    /// gives (0, 0), the centre.
    /// </summary>
    public Vector2 GetAnchoredArrowPosition()
    {
      Vector2 resultVec = new Vector2();

      const float k_HalfHeight = 384.0f;
      float width = 768.0f * ((float)Screen.width / (float)Screen.height);
      float halfWidth = width / 2.0f;

      if (mTargetObjectPosition == null)
      {
        resultVec = mArrowPosition;

        // A zero position means none was set. The arrow is sent to (-1000, -1000), far outside the
        // 768-high area.
        if (resultVec == Vector2.zero)
        {
          return new Vector2(-1000, -1000);
        }

        if (mArrowPositionFlag == PositionFlags.BOTTOM_LEFT)
        {
          // This cancels the width scaling applied next, so x keeps a fixed distance from the left
          // edge. Example: 100 becomes 75 here and 100 again after the next step.
          resultVec.x = (resultVec.x * 1024.0f) / (768.0f * ((float)Screen.width / (float)Screen.height));
        }

        resultVec.x = resultVec.x * (width / 1024.0f);
        resultVec.y = 768.0f - resultVec.y;
        return resultVec - new Vector2(halfWidth, k_HalfHeight);
      }

      // Viewport coordinates run 0 to 1. They are scaled to the same width by 768 space and
      // recentred, and depth is dropped.
      Vector3 screenPos = Camera.main.WorldToViewportPoint(mTargetObjectPosition.position);
      screenPos.x = screenPos.x * width;
      screenPos.y = screenPos.y * 768.0f;
      resultVec = new Vector2(screenPos.x, screenPos.y) - new Vector2(halfWidth, k_HalfHeight);
      return resultVec;
    }

    public void SetArrowPositionFlag(string positionFlagName)
    {
      // An unknown name leaves the flag as it was, which is NORMAL for an arrow just created.
      if (positionFlagName == PositionFlags.NORMAL.ToString())
      {
        mArrowPositionFlag = PositionFlags.NORMAL;
      }
      else if (positionFlagName == PositionFlags.BOTTOM_LEFT.ToString())
      {
        mArrowPositionFlag = PositionFlags.BOTTOM_LEFT;
      }
      else if (positionFlagName == PositionFlags.TOP_RIGHT_UPSIDE_DOWN.ToString())
      {
        mArrowPositionFlag = PositionFlags.TOP_RIGHT_UPSIDE_DOWN;
      }
    }
  }

  public TutorialTypes mTutorialType;
  protected bool mIsPaused = false;

  [SerializeField]
  PlayAudioClipActionHolder mAudioClipActionHolder = null;

  [SerializeField]
  protected CompubotGameMaster mGameMaster;

  /// <summary>
  /// Set by BeginTutorial and ActivateTutorialEarly, and cleared by CancelTutorial and by
  /// subclasses after success. It gates finish notification and the subclass triggers.
  /// </summary>
  protected bool mActivated = false;

  [SerializeField]
  protected string mText = string.Empty;
  /// <summary>
  /// Filled in parallel by SetText and LoadAudioClip. An index into one is meant to match the same
  /// index in the other.
  /// </summary>
  List<string> mRandomText = new List<string>();
  List<PlayAudioClipActionHolder> mRandomAudio = new List<PlayAudioClipActionHolder>();

  [SerializeField]
  public List<TutorialArrow> mTutorialArrows = new List<TutorialArrow>();
  [SerializeField]
  protected Vector2 mTextPosition = Vector2.zero;

  [SerializeField]
  List<string> mRobotCommandsToHighlightStringList = new List<string>();
  [SerializeField]
  List<RobotCommand> mCommandsToHighlight = new List<RobotCommand>();

  protected event System.Action finishTutorial;
  protected event System.Action<TutorialType> startTutorial;

  public bool IsPaused { get { return mIsPaused; } }

  public string Text
  {
    get { return this.mText; }
  }

  public Vector2 TextPosition
  {
    get { return this.mTextPosition; }
  }

  public PlayAudioClipActionHolder AudioClipActionHolder
  {
    get { return mAudioClipActionHolder; }
  }

  protected virtual void Awake()
  {
    mGameMaster = FindObjectOfType<CompubotGameMaster>();
  }

  virtual protected void OnDestroy()
  {
    if (mAudioClipActionHolder != null
      && mAudioClipActionHolder.ClipToPlay != null)
    {
      if (Managers.AudioSource.ContainsAudioClip(mAudioClipActionHolder.ClipToPlay.name))
      {
        Managers.AudioSource.Stop(mAudioClipActionHolder.ClipToPlay.name);
      }
    }
  }

  public virtual void BeginTutorial()
  {
    // The pair is chosen before listeners are notified, so Text and AudioClipActionHolder already
    // hold the chosen values when they read them.
    SelectRandomAudioAndText();
    this.DispatchStartTutorial(this);
    
    if (mAudioClipActionHolder != null)
    {
      mAudioClipActionHolder.ExecuteAction();
    }

    // Subclasses start their timers after this base method returns, so the mActivated check in
    // their loops sees true.
    mActivated = true;

    foreach (var command in mCommandsToHighlight)
    {
      command.TurnHighlightOn(true, true);
    }
  }

  public virtual void ActivateTutorialEarly()
  {
    mActivated = true;
  }

  public virtual void EndTutorial()
  { 
    // Ending an inactive step notifies no one, but it still clears the highlights and arrows.
    if (mActivated == true)
    {
      this.DispatchFinishTutorial();
    }

    foreach (var command in mCommandsToHighlight)
    {
      command.TurnHighlightOn(false, false);
    }

    foreach (var arrow in mTutorialArrows)
    {
      arrow.mArrowObj.gameObject.SetActive(false);
    }
  }

  public virtual void InterruptTutorial()
  {
    if (mAudioClipActionHolder != null
      && mAudioClipActionHolder.ClipToPlay != null)
    {
      if (Managers.AudioSource.ContainsAudioClip(mAudioClipActionHolder.ClipToPlay.name))
      {
        Managers.AudioSource.Stop(mAudioClipActionHolder.ClipToPlay.name);
      }
    }
  }

  public virtual void CancelTutorial()
  {
    mActivated = false;
    InterruptTutorial();

    foreach (var command in mCommandsToHighlight)
    {
      command.TurnHighlightOn(false, false);
    }

    foreach (var arrow in mTutorialArrows)
    {
      if (arrow.mArrowObj != null)
      {
        arrow.mArrowObj.gameObject.SetActive(false);
      }
    }
  }

  public bool PauseTutorial()
  {
    // This toggles rather than sets, and returns the new state; a second call resumes.
    mIsPaused = !mIsPaused;
    if (mAudioClipActionHolder != null
      && mAudioClipActionHolder.ClipToPlay != null)
    {
      Managers.AudioSource.PauseClip(mAudioClipActionHolder.ClipToPlay.name, mIsPaused);
    }

    return mIsPaused;
  }

  public virtual void InSceneSetup()
  {
    for (var i = 0; i < mRobotCommandsToHighlightStringList.Count; ++i)
    {
      this.SetHighlightCommand(mRobotCommandsToHighlightStringList[i]);
    }
  }

  public void SetText(string text)
  {
    mText = text;
    mRandomText.Add(text);
  }

  public void SetTextPosition(Vector2 pos)
  {
    mTextPosition = pos;
  }

  public void CreateArrow(Vector2 pos, string posFlag, GameObject arrowPrefab, Transform parent)
  {
    // The arrow starts at (-2000, -2000), out of view, until it is positioned or shown.
    var arrowObj = SceneUtil.InstantiatePrefabAtTransform(arrowPrefab, parent, true);
    var arrowImage = arrowObj.GetComponent<Image>();
    arrowObj.transform.position = new Vector3(-2000, -2000, 0);

    var tutorialArrow = new TutorialArrow();
    tutorialArrow.mArrowPosition = pos;
    tutorialArrow.SetArrowPositionFlag(posFlag);
    if (arrowImage != null)
    {
      tutorialArrow.mArrowObj = arrowImage;
    }
    else
    {
      Debugger.LogError("Could not find arrow image");
    }

    this.mTutorialArrows.Add(tutorialArrow);
  }

  public void LoadAudioClip(string audioClipName)
  {
    // A failed load still adds the holder, with a null clip. The stop and pause paths check for a
    // null clip.
    AudioClip clip = Resources.Load(audioClipName) as AudioClip;
    if (clip == null)
    {
      Debug.LogError("Could not load audio clip");
    }
    // Each call adds a new component and makes it the current holder, paired by order with the
    // text from SetText.
    mAudioClipActionHolder = this.gameObject.AddComponent<PlayAudioClipActionHolder>();
    mAudioClipActionHolder.ClipToPlay = clip;
    mAudioClipActionHolder.PoolId = AudioPools.SFX;
    mRandomAudio.Add(this.mAudioClipActionHolder);
  }

  public void SetHighlightCommand(string commandName)
  {
    // Only the first command queue is searched, so mGameMaster must be set and hold at least one
    // queue. Names that are not found are skipped.
    RobotCommand command = this.mGameMaster.CommandQueueList[0].FindRegisteredCommand(commandName);
    if (command != null)
    {
      this.mCommandsToHighlight.Add(command);
    }
  }

  public void SelectRandomAudioAndText()
  {
    if (mRandomAudio.Count == mRandomText.Count && mRandomText.Count > 0)
    {
      // The upper bound is exclusive, so 3 pairs give 0, 1 or 2. The same index keeps text and
      // audio matched. When the counts differ, the last text and holder that were set stay in use.
      int usedIndex = UnityEngine.Random.Range(0, mRandomText.Count);
      mAudioClipActionHolder = mRandomAudio[usedIndex];
      mText = mRandomText[usedIndex];
    }
  }

  public void ShowArrows(bool enabled)
  {
    foreach (var arrow in mTutorialArrows)
    {
      arrow.mArrowObj.gameObject.SetActive(enabled);
    }
  }

  public void RegisterFinishTutorialListener(System.Action listener)
  {
    this.finishTutorial += listener;
  }

  public void UnregisterFinishTutorialListener(System.Action listener)
  {
    this.finishTutorial -= listener;
  }

  protected void DispatchFinishTutorial()
  {
    // A C# event with no subscribers is null, so calling it without this check would throw.
    if (this.finishTutorial == null)
      return;

    this.finishTutorial();
  }

  public void RegisterStartTutorialListener(System.Action<TutorialType> listener)
  {
    this.startTutorial += listener;
  }

  public void UnregisterStartTutorialListener(System.Action<TutorialType> listener)
  {
    this.startTutorial -= listener;
  }

  protected void DispatchStartTutorial(TutorialType tutorial)
  {
    if (this.startTutorial == null)
      return;

    this.startTutorial(tutorial);
  }
}
