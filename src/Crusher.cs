/*
 * Drives a crusher that counts command runs and drops onto its grid cell every few runs, showing
 * how close the next drop is through a ground sprite. Each commands-run event enters RunCrusher,
 * which starts either a beep-and-wait coroutine or, when the counter reaches
 * mCommandWaitIntervals, a crush followed by a rise. The coroutines share mPerformingAction, which
 * refuses overlapping runs, and mInterrupted, which a level reset raises so a running coroutine
 * stops at its next frame check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityLib;

public class Crusher : Obstacle {

  /// <summary>
  /// Counts command runs since the last crush; it runs from 0 to mCommandWaitIntervals and then
  /// wraps to 0.
  /// </summary>
  int mCurrentState = 0;

  [SerializeField]
  int mCommandWaitIntervals = 4;

  [SerializeField]
  ParticleSystem mParticleSystem;

  [SerializeField]
  GameObject mCrusherParticleMesh;

  [SerializeField]
  SpriteRenderer mGroundImage;
  
  [SerializeField]
  List<Sprite> mGroundSprites;

  [SerializeField]
  PlayAudioClipActionHolder mCrushAudioAction;

  [SerializeField]
  PlayAudioClipActionHolder mBeepAudioAction;

  float mDelayTime = 0.0f;
  bool mInterrupted = false;

  /// <summary>
  /// Bottom of the crush; it follows ChangeLevelBlockPosition moves, while mMeshPosition keeps the
  /// spawn position that resets return to.
  /// </summary>
  Vector3 mCurrentRealPosition;
  Vector3 mMeshPosition;
  /// <summary>
  /// Offset the mesh hovers at above mCurrentRealPosition while waiting, and so the distance a
  /// crush travels.
  /// </summary>
  Vector3 startPosition = new Vector3(0f, 2f, 0f);

  bool mPerformingAction = false;

  List<CompubotPlayer> mRobotList;

  protected override void Start() {
    base.Start();

    mRobotList = new List<CompubotPlayer>();
    // Robots are gathered only here, so only robots present at Start can be crushed.
    CompubotPlayer[] robots = FindObjectsOfType<CompubotPlayer>();
    foreach (CompubotPlayer robot in robots) {
      mRobotList.Add(robot);
    }

    mMeshPosition = mMeshObject.transform.position;
    mCurrentRealPosition = mMeshObject.transform.position;
    mMeshObject.transform.position = mCurrentRealPosition + startPosition;

    gameMaster.RegisterCommandsRunListener(RunCrusher);
    gameMaster.RegisterRunGameListener(RunGame);

    mGroundImage.sprite = mGroundSprites[0];
  }

  void OnDestroy() {
    gameMaster.UnregisterCommandsRunListener(RunCrusher);
    gameMaster.UnregisterRunGameListener(RunGame);

  }

  public override void CompleteLevelReset() {
    base.CompleteLevelReset();

    mCurrentRealPosition = mMeshPosition;
    mMeshObject.transform.position = mCurrentRealPosition + startPosition;
    // Raising the flag makes a running crush, rise or wait coroutine stop at its next check and
    // clear the flag itself.
    mInterrupted = true;

    mDelayTime = 0.0f;
    mCurrentState = 0;
    mGroundImage.sprite = mGroundSprites[0];
  }

  public override void DelayObstacle(float delayTime) {
    base.DelayObstacle(delayTime);

    mDelayTime = delayTime;
  }

  public override void ChangeLevelBlockPosition(Vector3 positionChange, float duration = 0) {
    base.ChangeLevelBlockPosition(positionChange, duration);

    mCurrentRealPosition += positionChange;
  }

  public override void ToggleObstacle() {
    base.ToggleObstacle();

    ResetPosition();
  }

  void ResetPosition() {
    mCurrentRealPosition = mMeshPosition;
    mMeshObject.transform.position = mCurrentRealPosition + startPosition;
    // Unlike CompleteLevelReset, a toggle clears the flag, so a coroutine already running is not
    // stopped by it.
    mInterrupted = false;

    mDelayTime = 0.0f;
    mCurrentState = 0;
    mGroundImage.sprite = mGroundSprites[0];
  }

  IEnumerator PerformCrusherAction() {
    yield return StartCoroutine(PerformCrushCoroutine());
    StartCoroutine(ResetCrusherCoroutine());
  }

  IEnumerator PerformCrushCoroutine() {
    float time = 0;
    float crushLength = 0.125f;

    CompubotPlayer targetRobot = null;
    // The victim is picked before the drop, as the last listed robot sharing this cell; a robot
    // that arrives during the drop is not crushed.
    foreach (CompubotPlayer robot in mRobotList) {
      if (mCurrentPosition == robot.mCurrentPosition) {
        targetRobot = robot;
      }
    }

    while (time < crushLength) {
      // Scaling by the time manager's ratio makes the 0.125 second drop stretch or shrink with
      // game speed.
      time += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

      if (mInterrupted == true) {
        mInterrupted = false;
        mDelayTime = 0.0f;
        yield break;
      }

      Vector3 lerpVector = Vector3.Lerp(
              mCurrentRealPosition + startPosition, mCurrentRealPosition, time / crushLength);
      mMeshObject.transform.position = lerpVector;

      float particleLerpScale = Mathf.Lerp(1.0f, 0.0f, time / crushLength);
      mCrusherParticleMesh.transform.localScale = new Vector3(1, particleLerpScale, 1);

      yield return new WaitForEndOfFrame();
    }

    if (targetRobot != null) {
      targetRobot.DestroyPlayer(0f);
    }

    if (mCrushAudioAction != null) {
      mCrushAudioAction.ExecuteAction();
    }

    mMeshObject.transform.position = mCurrentRealPosition;
    mDelayTime = 0.0f;
    // Cleared before the rise, so RunCrusher can accept the next command while the crusher is
    // still going back up.
    mPerformingAction = false;
    mParticleSystem.Play();
    // The mesh stays hidden during the rise and reappears at the top only when
    // ResetCrusherCoroutine completes.
    mMeshObject.gameObject.SetActive(false);
  }

  IEnumerator ResetCrusherCoroutine() {
    float time = 0;
    float riseLength = 0.5f;

    while (time < riseLength) {
      if (mInterrupted == true) {
        mInterrupted = false;
        mDelayTime = 0.0f;
        yield break;
      }

      time += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

      Vector3 lerpVector = Vector3.Lerp(
              mCurrentRealPosition, mCurrentRealPosition + startPosition, time / riseLength);
      mMeshObject.transform.position = lerpVector;

      yield return new WaitForEndOfFrame();
    }

    mMeshObject.transform.position = mCurrentRealPosition + startPosition;
    mPerformingAction = false;
    mMeshObject.gameObject.SetActive(true);
    mCrusherParticleMesh.transform.localScale = new Vector3(1, 1, 1);
  }

  IEnumerator WaitActionCoroutine() {
    if (mBeepAudioAction != null) {
      mBeepAudioAction.ExecuteAction();
    }

    float timer = 0.0f;

    // Keeps mPerformingAction set for 0.95 scaled seconds, so command runs arriving in that window
    // are refused by RunCrusher.
    while (timer < 0.95f) {
      timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

      if (mInterrupted == true) {
        mInterrupted = false;
        mDelayTime = 0.0f;
        yield break;
      }

      yield return new WaitForEndOfFrame();
    }
    mPerformingAction = false;
  }

  void RunGame() {
    // A new game counts from zero and handles its first step at once instead of waiting for a
    // commands-run event.
    mCurrentState = 0;
    mInterrupted = false;
    mPerformingAction = false;

    RunCrusher();
  }

  void RunCrusher() {
    if (mIsActivated == false) {
      return;
    }

    if (mPerformingAction == true) {
      Debugger.Log("Already running a pushing action");
      return;
    }
    
    mPerformingAction = true;

    // With the default of 4 intervals, states 0 to 3 beep and state 4 crushes, so every fifth run
    // crushes.
    if (mCurrentState == mCommandWaitIntervals) {
      StartCoroutine(PerformCrusherAction());
    } else {
      StartCoroutine(WaitActionCoroutine());
    }

    mCurrentState++;

    if (mCurrentState > mCommandWaitIntervals) {
      mCurrentState = 0;
    }

    // With 4 intervals, the post-increment states 1, 2, 3, 4 give sprite indices 0, 1, 2, 3, and
    // the wrap to 0 after a crush gives -1, shown as sprite 0; an index past the list end leaves
    // the sprite unchanged.
    int groundSpriteIndex = mCurrentState - mCommandWaitIntervals + 3;
    if (groundSpriteIndex < 0) {
      mGroundImage.sprite = mGroundSprites[0];
    } else {
      if (groundSpriteIndex < mGroundSprites.Count) {
        mGroundImage.sprite = mGroundSprites[groundSpriteIndex];
      }
    }
  }
}
