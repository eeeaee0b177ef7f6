/*
 * Pulls a robot standing in line in front of a magnet, within mRange cells, to the cell just ahead
 * of the magnet. Every magnet registers for the commands-run event and joins a static list; when
 * one finds a robot it starts a chain coroutine, and a static flag keeps a second chain from
 * starting while one runs. The chain repeatedly lets the first active magnet that sees a robot
 * drag it, awaits the drag and drops that magnet, so each magnet pulls at most once per chain and
 * one pull can set up the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityLib;

public class Magnet : Obstacle {
  [SerializeField]
  CompubotPlayer mTargetRobot;

  [SerializeField]
  GameObject mParticleOn = null;
  
  [SerializeField]
  GameObject mParticleSystemToSpawnOnPlayerObj;

  [SerializeField]
  PlayAudioClipActionHolder mAudioAction;

  [SerializeField]
  int mRange = 2;

  /// <summary>
  /// Shared by all magnets: the registry of live magnets, the flag for a chain in progress, and the
  /// magnet whose coroutine owns that chain.
  /// </summary>
  static List<Magnet> mMasterMagnetList = new List<Magnet>();
  static bool mCheckingMasterList = false;
  static Magnet mMasterListChecker;

  protected override void Start() {
    base.Start();

    gameMaster.RegisterCommandsRunListener(CheckForMagnet);
    mMasterMagnetList.Add(this);

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }
  }

  public override void CompleteLevelReset() {
    base.CompleteLevelReset();

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }

    if (mTargetRobot == null) {
      return;
    }
  }

  public override void ToggleObstacle() {
    base.ToggleObstacle();

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }

    if (mTargetRobot == null) {
      return;
    }
  }

  void OnDestroy() {
    gameMaster.UnregisterCommandsRunListener(CheckForMagnet);

    if (mMasterMagnetList.Contains(this)) {
      mMasterMagnetList.Remove(this);
    }

    // A destroyed owner's coroutine no longer runs, so the flag is cleared here or no later chain
    // could start.
    if (mMasterListChecker == this) {
      mCheckingMasterList = false;
    }

    if (mAudioAction != null) {
      Managers.AudioSource.Stop(mAudioAction.ClipToPlay.name);
    }
  }

  public void CheckForMagnet() {
    if (mIsActivated == false) {
      return;
    }

    mTargetRobot = FoundPlayer();


    if (mTargetRobot != null) {
      CheckFollowUpMagnets();
    }

  }

  private void CheckFollowUpMagnets() {
    if (mCheckingMasterList == true) {
      return;
    } else {
      // The coroutine sets mCheckingMasterList before its first yield, so by the time
      // StartCoroutine returns, other magnets answering the same event already see the flag.
      StartCoroutine(CheckForAllMagnetsCoroutine());
    }
  }

  IEnumerator CheckForAllMagnetsCoroutine() {
    mCheckingMasterList = true;
    mMasterListChecker = this;

    List<Magnet> remainingMagnets = new List<Magnet>();
    // Works on a copy, so magnets leaving the static list during the chain don't disturb the
    // iteration.
    foreach (Magnet magnet in mMasterMagnetList) {
      remainingMagnets.Add(magnet);
    }
    while (remainingMagnets.Count != 0) {
      Magnet magnetToRemove = null;
      foreach (Magnet magnet in remainingMagnets) {

        if (magnet.mIsActivated == false) {
          continue;
        }

        mTargetRobot = magnet.FoundPlayer();
        if (mTargetRobot != null) {
          magnetToRemove = magnet;
          yield return StartCoroutine(magnet.DragPlayerToMagnetCoroutine(mTargetRobot));
          break;
        }
      }

      // No active magnet in the remaining set sees a robot, so the chain ends.
      if (magnetToRemove == null) {
        Debug.Log("No more magnets to check");

        foreach (Magnet magnet in remainingMagnets) {
          mTargetRobot = magnet.FoundPlayer();
        }

        mCheckingMasterList = false;
        yield break;
      }
      remainingMagnets.Remove(magnetToRemove);

    }

    mCheckingMasterList = false;
  }

  IEnumerator DragPlayerToMagnetCoroutine(CompubotPlayer robot) {
    if (mAudioAction != null) {
      mAudioAction.ExecuteAction();
    }

    GameObject particleSystemObj = SceneUtil.InstantiatePrefabAtTransform(
        mParticleSystemToSpawnOnPlayerObj.gameObject, robot.transform, false);
    particleSystemObj.transform.localPosition = Vector3.zero + new Vector3(0f, 0.5f, 0f);

    // The robot's grid position becomes the cell ahead of the magnet at once, before the movement
    // animation runs.
    robot.mCurrentPosition = this.mCurrentPosition + transform.forward;
    Vector3 originalPos = robot.transform.position;

    Vector3 targetPos = this.transform.position + new Vector3(0, 1, 0) + transform.forward;
    float distance = (targetPos - originalPos).magnitude;

    // Half a second per unit of distance; a 2 unit pull takes 1 second, and the game is delayed
    // 0.5 seconds longer than that.
    float duration = 0.5f * distance;

    float timer = 0f;

    bool continueCoroutine = true;
        gameMaster.DelayGame(duration + 0.5f);
    while (timer < duration) {
      timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();

      // Stopping command playback ends the pull early, removing the particle and stopping the
      // clip.
      if (continueCoroutine == false || gameMaster.IsPlayingCommands == false) {
        if (particleSystemObj != null) {
          Destroy(particleSystemObj);
          particleSystemObj = null;
        }

        if (mAudioAction != null) {
          Managers.AudioSource.Stop(mAudioAction.ClipToPlay.name);
        }

        yield break;
      }

      Vector3 lerpVector = Vector3.Lerp(originalPos, targetPos, timer / duration);
      robot.transform.position = lerpVector;

      yield return new WaitForEndOfFrame();
    }


    //by the end make sure it is in correct position
    robot.transform.position = targetPos;
    // After the final snap, the robot's new column is highlighted and the win condition is checked
    // at its new cell.
    mSnapToGrid.myGrid.HighlightLevelBlocksInColumn(robot.mCurrentPosition);
    gameMaster.CheckWinCondition(robot.mCurrentPosition);
    if (particleSystemObj != null) {
      Destroy(particleSystemObj);
      particleSystemObj = null;
    }


    if (mAudioAction != null) {
      Managers.AudioSource.Stop(mAudioAction.ClipToPlay.name);
    }

  }

  public CompubotPlayer FoundPlayer() {
    Vector3 forwardVector = transform.forward;
    float forwardVectorSign = 0;
    forwardVectorSign += forwardVector.x;
    forwardVectorSign += forwardVector.y;
    forwardVectorSign += forwardVector.z;

    Vector3 currentPosition = mCurrentPosition;

    Vector3 variablesToCheckVector = transform.forward;

    variablesToCheckVector = new Vector3(
        1 - Mathf.Abs(variablesToCheckVector.x),
        1 - Mathf.Abs(variablesToCheckVector.y),
        1 - Mathf.Abs(variablesToCheckVector.z));

    Vector3 firstCheckVector = new Vector3(
        currentPosition.x * variablesToCheckVector.x,
        currentPosition.y * variablesToCheckVector.y,
        currentPosition.z * variablesToCheckVector.z);

    Vector3 prevDistanceVector = new Vector3(
        currentPosition.x * Mathf.Abs(transform.forward.x),
        currentPosition.y * Mathf.Abs(transform.forward.y),
        currentPosition.z * Mathf.Abs(transform.forward.z));


    List<CompubotPlayer> allRobots = gameMaster.PlayerList;

    // Returns the first robot in the list that passes; a robot on the magnet's own cell fails both
    // the greater and the less comparison.
    foreach (CompubotPlayer robot in allRobots) {
      Vector3 robotVector = robot.mCurrentPosition;
      Vector3 secondCheckVector = new Vector3(
              robotVector.x * variablesToCheckVector.x,
              robotVector.y * variablesToCheckVector.y,
          robotVector.z * variablesToCheckVector.z);
      Vector3 distanceVector = new Vector3(
        robotVector.x * Mathf.Abs(transform.forward.x),
        robotVector.y * Mathf.Abs(transform.forward.y),
        robotVector.z * Mathf.Abs(transform.forward.z));
      bool hasFoundRobot = false;
      // Equal masked coordinates put the robot on the magnet's line; the sign of forward's
      // component sum decides whether ahead means a larger or a smaller coordinate.
      if (secondCheckVector == firstCheckVector) {
        if (forwardVectorSign > 0) {
          if (Vector3.Dot(prevDistanceVector, Vector3.one) < Vector3.Dot(distanceVector, Vector3.one)) {
            Vector3 vectorDistVector = robot.mCurrentPosition - mCurrentPosition;

            // The 0.05 allowance absorbs float error; with mRange 2 a robot 2 cells ahead is found
            // and one 3 cells ahead is not.
            if (vectorDistVector.magnitude <= mRange + 0.05f) {
              hasFoundRobot = true;
            }
          }
        } else if (Vector3.Dot(prevDistanceVector, Vector3.one) > Vector3.Dot(distanceVector, Vector3.one)) {
          Vector3 vectorDistVector = robot.mCurrentPosition - mCurrentPosition;

          if (vectorDistVector.magnitude <= mRange + 0.05f) {
            hasFoundRobot = true;
          }
        }

      }

      if (hasFoundRobot == true) {
        return robot;
      }
    }

    return null;
  }

  void ActivateParticleOn() {

    mParticleOn.gameObject.SetActive(true);
  }

  void ActivateParticleOff() {

    mParticleOn.gameObject.SetActive(false);
  }
}
