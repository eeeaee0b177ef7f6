/*
 * Drives the world-selection screen. On start it plays music and shows each campaign stage as
 * locked or unlocked, based on the level manager's unlocked section and level. After one second it
 * reveals a just-unlocked world with particles and sound. Each left click raycasts from the camera
 * into the stage layer. Hitting an unlocked CampaignStage zooms the camera, waits four seconds and
 * loads that stage's level. mSelectingLevel blocks a second selection once one has begun, and the
 * music stops when the scene pre-unloads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityLib;
using System;
using UnityEngine.UI;

public class CampaignSelectScene : SceneViewController {

    [SerializeField]
    List<CampaignStage> mCampaignStages;

    [SerializeField]
    Camera mCamera;

    [SerializeField]
    PlayAudioClipActionHolder mAudioAction;

    [SerializeField]
    PlayAudioClipActionHolder mMusicAudioAction;

    /// <summary>
    /// Set once a stage has been chosen and never cleared in this class, so later clicks are
    /// ignored until the scene is replaced.
    /// </summary>
    bool mSelectingLevel;
    [SerializeField]
    LayerMask mLevelProbeLayerMask;
    /// <summary>
    /// Shared raycast result, overwritten on every click.
    /// </summary>
    RaycastHit hit;

    [SerializeField]
    Button mHomeButton;

	void Start () {

        mMusicAudioAction.ExecuteAction();

        int unlockedSection = Managers.LevelManager.CurrentUnlockedSection;

        // Stages are indexed from zero while sections count from one. With CurrentUnlockedSection
        // 3, stages 0 and 1 are open and stage 2 is that section's own world.
        for (int i = 0; i < mCampaignStages.Count; ++i) {
            //this worlds/sections is unlocked or being unlocked
            if (i <= unlockedSection - 1) {
                if (i == unlockedSection - 1 && Managers.LevelManager.CurrentUnlockedLevel == 1) {//if this section is being unlocked, we should be showing the locked world
                    mCampaignStages[i].ModelLocked.SetActive(true);
                    mCampaignStages[i].ModelUnlocked.SetActive(false);
                    mCampaignStages[i].mIsUnlocked = false;
                }
                else {
                    mCampaignStages[i].ModelLocked.SetActive(false);
                    mCampaignStages[i].ModelUnlocked.SetActive(true);
                    mCampaignStages[i].mIsUnlocked = true;
                }
            }
            else {
                mCampaignStages[i].ModelLocked.SetActive(true);
                mCampaignStages[i].ModelUnlocked.SetActive(false);
                mCampaignStages[i].mIsUnlocked = false;
            }
        }

        // Started after the loop, so the locked model set above is what shows during the
        // one-second wait before the reveal.
        StartCoroutine(ShowUnlockedNewWorldCoroutine());
    }

    /// <summary>
    /// Stops the clip that Start began with mMusicAudioAction, after the base pre-unload has been
    /// started.
    /// </summary>
    protected override void PreUnload(Action preUnloadCompleteCallback) {
        base.PreUnload(preUnloadCompleteCallback);
        Managers.AudioSource.Stop(mMusicAudioAction.ClipToPlay);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// Reveals only when the player is on level 1 of a section no higher than the stage count. For
    /// example, section 3 with level 1 flips stage index 2 from locked to unlocked and plays its
    /// effects. A section below 1 is clamped to 1, so the index used is 0.
    /// </summary>
    IEnumerator ShowUnlockedNewWorldCoroutine() {
        yield return new WaitForSeconds(1.0f);

        if (Managers.LevelManager.CurrentUnlockedSection > mCampaignStages.Count)//if we have reached this point, we have unlocked the last world
            yield break;

        if (Managers.LevelManager.CurrentUnlockedLevel != 1)//if we are not on the first level of the section, this means we have not unlocked a world yet
            yield break;

        int justUnlockedWorldIndex = Managers.LevelManager.CurrentUnlockedSection;
        if (justUnlockedWorldIndex < 1) {
            justUnlockedWorldIndex = 1;
        }

        mCampaignStages[justUnlockedWorldIndex - 1].ModelLocked.SetActive(false);
        mCampaignStages[justUnlockedWorldIndex - 1].ModelUnlocked.SetActive(true);
        mCampaignStages[justUnlockedWorldIndex - 1].mIsUnlocked = true;
        mCampaignStages[justUnlockedWorldIndex - 1].VictoryParticle.Play();
        mCampaignStages[justUnlockedWorldIndex - 1].UnlockedAudio.ExecuteAction();
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButtonDown(0)) {// 0 left, 1 right, 2 middle
            SelectLevel();
        }
    }

    /// <summary>
    /// Ignores clicks once a selection is under way; the coroutine itself decides whether the click
    /// hit anything usable.
    /// </summary>
    void SelectLevel() {
        if (mSelectingLevel)
            return;

        StartCoroutine(SelectLevelCoroutine());
    }

    /// <summary>
    /// The ray must hit a collider on a layer in mLevelProbeLayerMask within 10000 units. The
    /// CampaignStage must sit on that hit object itself.
    /// </summary>
    IEnumerator SelectLevelCoroutine() {
        CampaignStage stageToLoad = null;

        Ray ray = mCamera.ScreenPointToRay(Input.mousePosition);
        
        if (Physics.Raycast(ray, out hit, 10000, mLevelProbeLayerMask.value)) {
            if (hit.transform != null) {

                CampaignStage stage = hit.transform.GetComponent<CampaignStage>();

                if (stage != null && stage.mIsUnlocked) {
                    stageToLoad = stage;
                }
            }
        }

        // A click on nothing or on a locked stage ends here without setting the guard, so the
        // player can click again.
        if (stageToLoad == null)
            yield break;

        mSelectingLevel = true;

        if (mHomeButton != null) {
            // Disabling the Button component stops the home button responding while the level is
            // being loaded.
            mHomeButton.enabled = false;
        }

        mAudioAction.ExecuteAction();

        stageToLoad.ZoomCamera();
        
        // The two waits add up to four seconds between the camera zoom starting and the level
        // load.
        yield return new WaitForSeconds(3);

        yield return new WaitForSeconds(1);

        stageToLoad.LoadLevel();
    }
}
