/*
 * Remembers the emitter aiming at it and, whenever the receiver's block moves, asks that emitter
 * to recompute its beam.
 */
using UnityEngine;

public class LaserReceiver : Obstacle {
  LaserEmitter mLaserEmitter;

  public void SetLaserEmitter(LaserEmitter emitter) {
    mLaserEmitter = emitter;
  }

  public override void ChangeLevelBlockPosition(Vector3 positionChange, float duration = 0.0f) {
    base.ChangeLevelBlockPosition(positionChange, duration);
    if (mLaserEmitter != null) {
      mLaserEmitter.CheckForLaserConnection();
    }
  }

}
