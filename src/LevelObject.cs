/*
 * Base component for objects placed on a LevelGrid through the SnapToGrid it requires. It holds a
 * current and a saved grid coordinate, plus the world position captured in Awake, and
 * CompleteLevelReset restores these. ChangeLevelBlockPosition animates a move by a number of
 * tiles, carrying along a player that stands on the same grid coordinate, then hands the new
 * position to SnapToGrid. Whether a shadow is shown is gated by an approval flag that LevelGrid
 * sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SnapToGrid))]
public class LevelObject : MonoBehaviour {
    protected SnapToGrid mSnapToGrid;
    [SerializeField]
    protected GameObject mMeshObject;
    [SerializeField]
    protected GameObject mShadowObject;
    protected Vector3 mShadowOriginalScale;
    protected Vector3 mShadowOriginalLocalPos;
    /// <summary>
    /// Starts true, so EnableShadow works until a grid calls ApproveShadow(false).
    /// </summary>
    protected bool mIsShadowApproved = true;

    public Vector3 mCurrentPosition = Vector3.zero;

    public Vector3 mSavedPosition = Vector3.zero;
    public Vector3 mSavedRealWorldPosition = Vector3.zero;

    protected virtual void Awake() {
        mSnapToGrid = GetComponent<SnapToGrid>();
        if(mMeshObject == null) {
            Debug.LogError("Mesh Object is not set for Object: " + name);
        }

        // The placed world position that CompleteLevelReset and the obstacle drop-in return to.
        mSavedRealWorldPosition = transform.position;
    }

    /// <summary>
    /// Records the shadow's original local position and scale before it is hidden, for use by
    /// MoveShadow overrides.
    /// </summary>
    protected virtual void Start() {
        if (mShadowObject != null) {
            mShadowOriginalLocalPos = mShadowObject.transform.localPosition;
            mShadowOriginalScale = mShadowObject.transform.localScale;

            MoveShadow();

            EnableShadow(false);
        }
    }

    public virtual void CompleteLevelReset() {
        mCurrentPosition = mSavedPosition;
        transform.position = mSavedRealWorldPosition;
        MoveShadow();
    }

    public virtual void ChangeLevelBlockPosition(Vector3 positionChange, float duration = 0f) {
        StartCoroutine(ChangeLevelBlockPositionCoroutine(positionChange, duration));
    }

    /// <summary>
    /// positionChange is counted in tiles and scaled by the grid's tile size, so (1,0,0) with
    /// tileWidth 2 moves 2 units along x. A player counts as riding only when its mCurrentPosition
    /// equals this object's exactly, and the last such player wins. The animation stops without
    /// realigning if the game master stops playing commands.
    /// </summary>
    private IEnumerator ChangeLevelBlockPositionCoroutine(Vector3 positionChange, float duration = 0f) {
        if (duration != 0f && CompubotGameMaster.instance != null) {
            CompubotGameMaster.instance.DelayGame(duration);
        }

        CompubotPlayer flaggedPlayer = null;
        if (CompubotGameMaster.instance != null) {
            foreach (CompubotPlayer player in CompubotGameMaster.instance.PlayerList) {
                if (player.mCurrentPosition == mCurrentPosition) {
                    flaggedPlayer = player;
                }
            }
        }

        LevelGrid myGrid = mSnapToGrid.myGrid;

        Vector3 deltaChange = new Vector3(positionChange.x * myGrid.tileWidth, positionChange.y * myGrid.tileHeight, positionChange.z * myGrid.tileDepth);
        Vector3 realignedPosition = transform.localPosition - mSnapToGrid.myGrid.transform.localPosition + deltaChange;

        float timer = 0f;
        Vector3 originalPos = transform.localPosition;
        Vector3 targetPos = originalPos + deltaChange;
        Vector3 playerOriginalPos = Vector3.zero;
        Vector3 playerTargetPos = Vector3.zero;
        if (flaggedPlayer != null) {
            playerOriginalPos = flaggedPlayer.transform.localPosition;
            playerTargetPos = playerOriginalPos + deltaChange;
        } 

        // A zero duration skips the animation and goes straight to realignment.
        if(duration != 0f) { 
            while (timer < duration) {
                if (CompubotGameMaster.instance != null && !CompubotGameMaster.instance.IsPlayingCommands) {
                    yield break;
                }
                timer += Time.deltaTime * Managers.TimeManager.GetTimeRatio();
                Vector3 targetLerpPos = Vector3.Lerp(originalPos, targetPos, timer / duration);
                transform.localPosition = targetLerpPos;

                if (flaggedPlayer != null) {
                    Vector3 targetPlayerLerpPos = Vector3.Lerp(playerOriginalPos, playerTargetPos, timer / duration);
                    flaggedPlayer.transform.localPosition = targetPlayerLerpPos;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        mSnapToGrid.AdjustPosition(realignedPosition, false, positionChange);

        if (flaggedPlayer != null) {
            flaggedPlayer.SetToPosition(this, true, 0.5f);
        }
        MoveShadow();
    }

    /// <summary>
    /// The new mesh is created under the old mesh's parent, and the old one is destroyed. Returns
    /// null with a warning when there is no mesh to replace.
    /// </summary>
    public virtual GameObject ReplaceBlockMesh(GameObject meshPrefab) {
        if (mMeshObject == null) {
            Debug.LogWarning("Mesh Object was null and shouldn't be. Cannot replace block's mesh: " + name);
            return null;
        }

        GameObject newMesh = UnityLib.SceneUtil.InstantiatePrefabAtTransform(
            meshPrefab,
            mMeshObject.transform.parent,
            true
        );

        Destroy(mMeshObject);

        mMeshObject = newMesh;
        
        return mMeshObject;
    }

    public void EnableShadow(bool enabled) {
        if(!mIsShadowApproved) { 
            return;
        }

        if (mShadowObject != null) {
            mShadowObject.gameObject.SetActive(enabled);
        }
    }

    public void ApproveShadow(bool approve) {
        mIsShadowApproved = approve;
    }

    protected virtual void MoveShadow() {

    }
}
