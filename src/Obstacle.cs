/*
 * Base for grid obstacles that ties a level object to the game master, a color and an on/off
 * activation state. Awake tints the color objects, and Start finds the game master if none is
 * assigned and records the starting activation, which CompleteLevelReset restores. ToggleObstacle
 * flips activation, and subclasses build on these and on the empty delay and pause hooks.
 * MoveShadow drops the shadow onto the topmost block below and scales it with height.
 */
using UnityEngine;
using ExtensionMethods;
using System.Collections.Generic;

[RequireComponent(typeof(SnapToGrid))]
public class Obstacle : LevelObject {
  [SerializeField]
  protected CompubotGameMaster gameMaster;

  [SerializeField]
  Colors.Names mColorName;
  [SerializeField]
  List<GameObject> mColorObjects;

  protected bool mStartingActivation;
  [SerializeField]
  protected bool mIsActivated = true;

  protected override void Awake() {
    base.Awake();

    ChangeObjectColor(Colors.GetColorFromEnum(mColorName));
  }

  protected override void Start() {
    base.Start();

    if (gameMaster == null) {
      gameMaster = FindObjectOfType<CompubotGameMaster>();
    }

    mStartingActivation = mIsActivated;
  }

  void OnDrawGizmos() {
    Gizmos.color = Colors.GetColorFromEnum(mColorName);
    if (mColorObjects.Count == 0) {
      return;
    }
    if (mColorObjects[0] == null) {
      return;
    }
    Gizmos.DrawWireSphere(mColorObjects[0].transform.position, 0.25f);
  }

  public override void CompleteLevelReset() {
    base.CompleteLevelReset();

    mIsActivated = mStartingActivation;
  }

  protected override void MoveShadow() {
    base.MoveShadow();

    if (Managers.ARManager.ARActivated == true) {
      return;
    }

    if (mShadowObject == null) {
      return;
    }

    // Objects at grid height -0.5 or lower get no shadow.
    if (mCurrentPosition.y <= -0.5f) {
      mIsShadowApproved = false;
      mShadowObject.gameObject.SetActive(false);
      return;
    }

    float originalY = mCurrentPosition.y;
    float Ytop = transform.position.y;

    if (mShadowObject == null) {
      return;
    }

    LevelBlock levelBlockBelow
      = mSnapToGrid.myGrid.GetTopMostLevelBlockFromPosition(mCurrentPosition, true);

    if (levelBlockBelow != null) {
      // Height in grid levels above the block; at y 3 over a block at y 1, diff is 2, so the
      // shadow sinks 2 tile heights and grows to 1.25 times its size.
      float diff = mCurrentPosition.y - levelBlockBelow.mCurrentPosition.y;
      mShadowObject.transform.SetLocalPositionY(mShadowOriginalLocalPos.y - (diff * mSnapToGrid.myGrid.tileHeight));
      mShadowObject.gameObject.SetActive(true);
      mIsShadowApproved = true;
      mShadowObject.transform.localScale = mShadowOriginalScale + mShadowOriginalScale * 0.125f * diff;
    } else {
      mShadowObject.gameObject.SetActive(true);
      mIsShadowApproved = true;
      Vector3 newScale = mShadowOriginalScale;
      newScale += newScale * 0.125f * originalY * mSnapToGrid.myGrid.tileHeight;
      mShadowObject.transform.SetLocalPositionY(mShadowOriginalLocalPos.y - Ytop + 0.5f);
      mShadowObject.transform.localScale = newScale;
    }


  }

  public virtual void DelayObstacle(float delayTime) { }
  public virtual void PauseObstacle(bool paused) { }

  public virtual void ToggleObstacle() {
    mIsActivated = !mIsActivated;
  }

  public virtual void ChangeObjectColor(Color color) {
    foreach (GameObject obj in mColorObjects) {
      Renderer mesh = obj.GetComponent<Renderer>();
      if (mesh != null) {
        // Renderer.material gives this renderer its own material instance, so recoloring one
        // object leaves others that share the material untouched.
        mesh.material.color = color;
      }
    }
  }
}
