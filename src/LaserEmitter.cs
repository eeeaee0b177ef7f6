/*
 * Draws a lightning beam and a box collider from an emitter to the nearest laser receiver straight
 * ahead along its forward axis. CheckForLaserConnection is called on start, after grid position
 * adjustments, block moves, toggles, a deferred level reset, and by a receiver that moves. It
 * searches the grid's obstacles for a receiver, then either stretches the collider and bolt
 * between the two or hides both, starting or stopping the particle and audio to match.
 */
using UnityEngine;
using System.Collections;

using DigitalRuby.LightningBolt;

public class LaserEmitter : Obstacle {

  [SerializeField]
  LaserReceiver mLaserReceiver;

  [SerializeField]
  LightningBoltScript mLightningObject;

  [SerializeField]
  BoxCollider mCollider;

  [SerializeField]
  ParticleSystem mExtraLaserParticle;

  [SerializeField]
  PlayAudioClipActionHolder mAudioAction;

  protected override void Start() {
    base.Start();
    mSnapToGrid.RegisterOnPositionAdjustListener(CheckForLaserConnection);
    if (mLaserReceiver != null) {
      mLaserReceiver.SetLaserEmitter(this);
    }

    CheckForLaserConnection();
  }

  void OnDestroy() {
    if (mAudioAction != null) {
      Managers.AudioSource.Stop(mAudioAction.ClipToPlay.name);
    }
  }

  public override void ChangeLevelBlockPosition(Vector3 positionChange, float duration = 0.0f) {
    base.ChangeLevelBlockPosition(positionChange, duration);
    CheckForLaserConnection();
  }

  public override void CompleteLevelReset() {
    base.CompleteLevelReset();
    StartCoroutine(DelayedReset());
  }

  IEnumerator DelayedReset() {
    // Defers the check to the end of the frame, after CompleteLevelReset has returned.
    yield return new WaitForEndOfFrame();
    CheckForLaserConnection();

  }

  public override void ToggleObstacle() {
    base.ToggleObstacle();
    CheckForLaserConnection();
  }


  public void CheckForLaserConnection() {
    if (mAudioAction != null) {
      // The clip is stopped on every check, so a failed check leaves it silent and a successful
      // one starts it again.
      Managers.AudioSource.Stop(mAudioAction.ClipToPlay.name);
    }
    // The line-of-sight search runs first even when deactivated, and it reassigns mLaserReceiver,
    // clearing it when none is found.
    if (IsReceiverInLineOfSight() == false || mIsActivated == false) {
      mLightningObject.gameObject.SetActive(false);
      mCollider.gameObject.SetActive(false);
      mExtraLaserParticle.Stop();
      return;
    }
    GenerateLaser();
    mExtraLaserParticle.Play();
    if (mAudioAction != null) {
      mAudioAction.ExecuteAction();
    }
  }

  void GenerateLaser() {
    Vector3 distanceVector = transform.position - mLaserReceiver.transform.position;

    float laserDistance = distanceVector.magnitude;
    // The box spans the beam along local Z from 0.5 to 0.5 plus the distance; for a distance of 3
    // the center is at 2.0 and the size is 3.
    mCollider.center = new Vector3(mCollider.center.x, mCollider.center.y, 0.50f + (laserDistance / 2));
    mCollider.size = new Vector3(mCollider.size.x, mCollider.size.y, distanceVector.magnitude);
    mCollider.gameObject.SetActive(true);

    mLightningObject.gameObject.SetActive(true);
    mLightningObject.StartObject.transform.position = transform.position;
    mLightningObject.EndObject.transform.position = mLaserReceiver.transform.position;

  }

  private bool IsReceiverInLineOfSight() {


    Vector3 forwardVector = transform.forward;
    float forwardVectorSign = 0;
    forwardVectorSign += forwardVector.x;
    forwardVectorSign += forwardVector.y;
    forwardVectorSign += forwardVector.z;

    Vector3 currentPosition = mCurrentPosition;

    Vector3 variablesToCheckVector = transform.forward;

    // Mask of the axes perpendicular to forward; for forward (0,0,1) it is (1,1,0). It acts as a
    // 0/1 selector only when forward lies along one grid axis.
    variablesToCheckVector = new Vector3(
        1 - Mathf.Abs(variablesToCheckVector.x),
        1 - Mathf.Abs(variablesToCheckVector.y),
        1 - Mathf.Abs(variablesToCheckVector.z));

    Debug.Log("VariablesToCheckVector: " + variablesToCheckVector);


    Vector3 firstCheckVector = new Vector3(
        currentPosition.x * variablesToCheckVector.x,
        currentPosition.y * variablesToCheckVector.y,
        currentPosition.z * variablesToCheckVector.z);

    // Keeps only the coordinate along forward, used to tell whether a receiver is ahead of or
    // behind the emitter.
    Vector3 prevDistanceVector = new Vector3(
        currentPosition.x * Mathf.Abs(transform.forward.x),
        currentPosition.y * Mathf.Abs(transform.forward.y),
        currentPosition.z * Mathf.Abs(transform.forward.z));

    mLaserReceiver = null;
    bool hasFoundReceiver = false;
    foreach (Obstacle ob in mSnapToGrid.myGrid.ObstacleList) {


      LaserReceiver receiver = ob.gameObject.GetComponent<LaserReceiver>();
      if (receiver != null) {
        Vector3 obstacleVector = ob.mCurrentPosition;
        Vector3 secondCheckVector = new Vector3(
                obstacleVector.x * variablesToCheckVector.x,
                obstacleVector.y * variablesToCheckVector.y,
            obstacleVector.z * variablesToCheckVector.z);
        Vector3 distanceVector = new Vector3(
          obstacleVector.x * Mathf.Abs(transform.forward.x),
          obstacleVector.y * Mathf.Abs(transform.forward.y),
          obstacleVector.z * Mathf.Abs(transform.forward.z));
        // Equal masked coordinates put the receiver on the emitter's line; a positive component
        // sum means forward points along a positive axis, so the receiver's coordinate must be
        // larger, otherwise smaller.
        if (secondCheckVector == firstCheckVector) {
          if (forwardVectorSign > 0) {
            if (Vector3.Dot(prevDistanceVector, Vector3.one) < Vector3.Dot(distanceVector, Vector3.one)) {

              if (mLaserReceiver != null) {
                // Keeps the nearest candidate: an emitter at (2,0,1) facing +z with receivers at
                // (2,0,5) and (2,0,3) ends with (2,0,3) in either iteration order.
                if ((mLaserReceiver.mCurrentPosition - mCurrentPosition).magnitude > (receiver.mCurrentPosition - mCurrentPosition).magnitude) {
                  mLaserReceiver = receiver;
                  continue;
                }
              }
              if (hasFoundReceiver == false) {
                hasFoundReceiver = true;
                mLaserReceiver = receiver;
              }
            }
            continue;
          } else if (Vector3.Dot(prevDistanceVector, Vector3.one) > Vector3.Dot(distanceVector, Vector3.one)) {

            if (mLaserReceiver != null) {
              if ((mLaserReceiver.mCurrentPosition - mCurrentPosition).magnitude > (receiver.mCurrentPosition - mCurrentPosition).magnitude) {
                mLaserReceiver = receiver;
                continue;
              }
            }
            if (hasFoundReceiver == false) {
              hasFoundReceiver = true;
              mLaserReceiver = receiver;
            }
          }
        }
      }
    }
    if (hasFoundReceiver == true) {
      // The chosen receiver learns its emitter so that its own moves trigger a recheck.
      mLaserReceiver.SetLaserEmitter(this);
      return true;
    }
    return false;
  }
}
