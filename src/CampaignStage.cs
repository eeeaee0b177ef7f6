/*
 * Holds one world's locked and unlocked models, its reveal particle and sound, and the actions
 * that zoom the camera and load its scene. CampaignSelectScene sets mIsUnlocked, plays the reveal
 * effects, and calls ZoomCamera before LoadLevel.
 */
using UnityEngine;

public class CampaignStage : MonoBehaviour {

    #region Accessors

    public GameObject ModelUnlocked { get { return mModelUnlocked; } }
    public GameObject ModelLocked { get { return mModelLocked; } }
    public ParticleSystem VictoryParticle { get { return mVictoryParticle; } }
    public PlayAudioClipActionHolder UnlockedAudio { get { return mUnlockedAudio; } }

    #endregion

    #region Private Valriables

    [SerializeField]
    GameObject mModelUnlocked;
    [SerializeField]
    GameObject mModelLocked;
    [SerializeField]
    ParticleSystem mVictoryParticle;
    [SerializeField]
    PlayAudioClipActionHolder mUnlockedAudio;
    [SerializeField]
    LoadSceneActionHolder mLoadSceneActionHolder;
    [SerializeField]
    MoveGameObjectToTransformAction mCameraZoomAction;

    /// <summary>
    /// Written by the select scene; only stages with this set can be loaded by clicking them.
    /// </summary>
    public bool mIsUnlocked;

    #endregion

    #region Public Functions

    public void LoadLevel() {
        mLoadSceneActionHolder.ExecuteAction();
    }

    public void ZoomCamera() {
        mCameraZoomAction.ExecuteAction();
    }

    #endregion

}
