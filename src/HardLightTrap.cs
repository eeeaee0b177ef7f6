/*
 * Freezes a robot that stands on the trap's cell during a commands run and marks the connected
 * level block unwalkable while it is held. CheckForHardLight runs on each commands-run event,
 * compares the robot now on the cell with the one held before, plays the trap effects on any
 * change and freezes the current one. ToggleObstacle releases the held robot and restores
 * walkability, and CompleteLevelReset restores walkability and the particle state.
 */
using UnityEngine;
using System.Collections.Generic;

public class HardLightTrap : Obstacle {
  [SerializeField]
  LevelBlock mConnectedBlock;

  [SerializeField]
  GameObject mParticleOn = null;

  [SerializeField]
  GameObject mTrappedPlayerParticle = null;

  [SerializeField]
  ParticleSystem mTrapExplosion;

  [SerializeField]
  PlayAudioClipActionHolder mTrappingAudio;

  CompubotPlayer mTargetPlayer;

  protected override void Start() {
    base.Start();

    gameMaster.RegisterCommandsRunListener(CheckForHardLight);

    if (mConnectedBlock == null) {
      // Without an assigned block, the block at the trap's own grid position is used.
      mConnectedBlock = mSnapToGrid.myGrid.GetLevelBlockFromPosition(mCurrentPosition);
    }

    if (mConnectedBlock == null) {
      Debug.LogError("Could not find a connected block for Hard Light Trap: " + gameObject.name);
    }

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }

    mTargetPlayer = null;
  }

  public override void CompleteLevelReset() {
    base.CompleteLevelReset();
    if (mConnectedBlock != null) {
      mConnectedBlock.SetWalkable(true);
    }

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }

    mTargetPlayer = null;
  }

  public override void ToggleObstacle() {
    base.ToggleObstacle();

    if (mIsActivated == true) {
      ActivateParticleOn();
    } else {
      ActivateParticleOff();
    }

    if (mTargetPlayer == null) {
      return;
    }

    gameMaster.FreezePlayer(mTargetPlayer, false);
    if (mConnectedBlock != null) {
      mConnectedBlock.SetWalkable(true);
    }
    mTargetPlayer = null;
  }

  void CheckForHardLight() {
    if (mIsActivated == false) {
      return;
    }

    CompubotPlayer robotFoundOnTrap = FindRobotOnTrap();


    // Also true when a robot was held and none is found now, so the effects play when the cell
    // empties as well as on capture.
    if (mTargetPlayer != robotFoundOnTrap) {//robot is now on trap!
      if (mTrappingAudio != null) {
        mTrappingAudio.ExecuteAction();
      }
      ActivateTrapParticle();
    }

    mTargetPlayer = FindRobotOnTrap();
    if (mTargetPlayer != null) {
      gameMaster.FreezePlayer(mTargetPlayer, true);
      if (mConnectedBlock != null) {
        mConnectedBlock.SetWalkable(false);
      }
    }
  }

  private CompubotPlayer FindRobotOnTrap() {
    List<CompubotPlayer> allPlayers = gameMaster.PlayerList;

    foreach (CompubotPlayer player in allPlayers) {
      // Returns the first robot in the game master's list on this cell; others on the same cell
      // are ignored.
      if (player.mCurrentPosition == mCurrentPosition) {
        return player;
      }
    }

    return null;
  }

  void ActivateTrapParticle() {
    mTrappedPlayerParticle.gameObject.SetActive(true);
    mParticleOn.gameObject.SetActive(false);
    if (mTrapExplosion != null) {
      mTrapExplosion.Play();
    }
  }

  void ActivateParticleOn() {
    mTrappedPlayerParticle.gameObject.SetActive(false);
    mParticleOn.gameObject.SetActive(true);
  }

  void ActivateParticleOff() {
    mTrappedPlayerParticle.gameObject.SetActive(false);
    mParticleOn.gameObject.SetActive(false);
  }
}
