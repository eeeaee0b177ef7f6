/*
 * Runs the level-select map. Start picks the probe the player begins on from saved progress, shows
 * each probe as locked or unlocked, moves the camera there, teleports the player in, and
 * subscribes to ScrollCamera pointer and drag events. A pointer down raycasts for a probe to
 * highlight and a pointer up restores it. A drag end that did not scroll the camera selects what
 * was hit: an unlocked probe starts a teleport followed by a level load, and a comic probe starts
 * its comic. The mProbeSelected and mComicPlaying flags block further selection while either is in
 * progress.
 */
using UnityEngine;
using System.Collections;
using UnityLib;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class LevelSelectScene : SceneViewController
{
    [SerializeField]
    private List<LevelSelectProbe> mLevelSelectProbes;
    [SerializeField]
    private GameObject mPlayerObject;
    [SerializeField]
    private LevelSelectPlayer mLevelPlayer;
    [SerializeField]
    private int mCurrentLevelNum;
    /// <summary>
    /// Passed to the level manager in Start; every progress lookup in this scene uses this section.
    /// </summary>
    [SerializeField]
    private int mCurrentSection = 1;
    [SerializeField]
    private Camera mCamera;
    [SerializeField]
    private ScrollCamera mScrollCamera;

    /// <summary>
    /// One shared target for every camera move: MoveCamera repositions it and hands it to
    /// mCameraMoveAction.
    /// </summary>
    [SerializeField]
    private Transform mDummyCameraPosition;
    [SerializeField]
    private GameObject mTeleportBeamPrefab;

    [SerializeField]
    private PlayAudioClipActionHolder mAudioAction;
    [SerializeField]
    private MoveGameObjectToTransformAction mCameraMoveAction;

    /// <summary>
    /// The probe the player stands on. Chosen in Start; TeleportToProbeCoroutine compares against
    /// it but does not change it.
    /// </summary>
    private LevelSelectProbe mSavedLevelProbe;
    private int mSavedLevelProbeNumber;

    [SerializeField]
    private LayerMask mLevelProbeLayerMask;
    /// <summary>
    /// Shared by both raycast methods; each overwrites it on every cast.
    /// </summary>
    private RaycastHit hit;

    [SerializeField]
    private PlayAudioClipActionHolder mMusicAudioAction;

    [SerializeField]
    private Button mMenuButton;

    private LevelSelectProbe mLastHighlightedProbe;

    /// <summary>
    /// Set once a probe is chosen. Nothing in this class clears it, so after one selection every
    /// later click and highlight is ignored.
    /// </summary>
    private bool mProbeSelected = false;
    private bool mComicPlaying = false;

    protected override void Start()
    {
        base.Start();

        if (mMusicAudioAction != null)
        {
            mMusicAudioAction.ExecuteAction();
        }

        // Resets the time ratio to normal speed when the map opens.
        Managers.TimeManager.SetTimeRatio(TimeManager.NormalSpeed);

        // Must run before the progress queries below, which read data for this section.
        Managers.LevelManager.SetCurrentSection(mCurrentSection);


        int lastPlayedSection = Managers.LevelManager.GetLastPlayedLevelSectionNumber();

        // Coming from another section, the player starts at the highest unlocked probe. For
        // example, 3 unlocked uses mLevelSelectProbes[2]. If more levels are unlocked than there
        // are probes (11 with 10 probes), it falls back to the first probe.
        if(lastPlayedSection != mCurrentSection)
        {
            if(Managers.LevelManager.UnlockedLevel(mCurrentSection) > mLevelSelectProbes.Count)
            {
                mSavedLevelProbe = mLevelSelectProbes.First();
            }
            else
            {
                mSavedLevelProbe = mLevelSelectProbes[Managers.LevelManager.UnlockedLevel(mCurrentSection) - 1];
            }
        }
        else
        {
            int lastPlayedLvl = Managers.LevelManager.GetLastPlayedLevelNumber(mCurrentSection);
            // Coming back to the same section, the last played level is used, capped at the probe
            // count: level 12 with 10 probes selects index 9.
            if(lastPlayedLvl > mLevelSelectProbes.Count)
            {
                lastPlayedLvl = mLevelSelectProbes.Count;
            }
            // Set all default values to last played level and last played chapter
            mSavedLevelProbe = mLevelSelectProbes[lastPlayedLvl - 1];  
        }

        for (int i = 0; i < mLevelSelectProbes.Count; i++)
        {
            // Probe i is unlocked when the unlocked count is greater than i. For example, with 3
            // unlocked, indices 0 to 2 show the unlocked model and the rest show the locked one.
            if (Managers.LevelManager.UnlockedLevel(mCurrentSection) > i)
            {
                mLevelSelectProbes[i].ModelLocked.gameObject.SetActive(false);
                mLevelSelectProbes[i].ModelUnlocked.gameObject.SetActive(true);
            }
            else
            {
                mLevelSelectProbes[i].ModelLocked.gameObject.SetActive(true);
                mLevelSelectProbes[i].ModelUnlocked.gameObject.SetActive(false);
            }
        }

        // Both coroutines run side by side: the camera pans while the player is lifted away and
        // teleported in.
        StartCoroutine(MoveCameraToStartPositionCoroutine());
        StartCoroutine(SpawnPlayerAtStartCoroutine());

        // Selection happens on drag end and highlighting on pointer down. OnDestroy removes these
        // same three handlers.
        mScrollCamera.RegisterDragEndListener(CheckForLevelProbe);
        mScrollCamera.RegisterPointerDownListener(CheckToHighlightLevelProbe);
        mScrollCamera.RegisterPointerUpListener(ReturnProbeToNormalColor);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mScrollCamera.UnregisterDragEndListener(CheckForLevelProbe);
        mScrollCamera.UnregisterPointerDownListener(CheckToHighlightLevelProbe);
        mScrollCamera.UnregisterPointerUpListener(ReturnProbeToNormalColor);
    }

    protected override void PreUnload(System.Action preUnloadCompleteCallback)
    {
        base.PreUnload(preUnloadCompleteCallback);

        // Stops the map music before the scene unloads.
        if(mMusicAudioAction != null)
        {
            Managers.AudioSource.Stop(mMusicAudioAction.ClipToPlay);
        }
    }

    IEnumerator MoveCameraToStartPositionCoroutine()
    {
        // No zoom is passed, so the camera x is clamped to the scroll bounds.
        MoveCamera(mSavedLevelProbe.transform.position);

        yield return new WaitForSeconds(mCameraMoveAction.time);
    }

    IEnumerator SpawnPlayerAtStartCoroutine()
    {
        // Lifts the player 100 units while the half-second wait passes, then drops a teleport beam
        // 1.1 units below the start probe and places the player on it.
        mPlayerObject.transform.position += Vector3.up * 100f;
        yield return new WaitForSeconds(.5f);
        GameObject teleport = SceneUtil.InstantiatePrefabAtTransform(mTeleportBeamPrefab, transform, false);
        teleport.transform.position = mSavedLevelProbe.transform.position + Vector3.up * -1.1f;
        mPlayerObject.transform.position = mSavedLevelProbe.transform.position;
    }

    public void TeleportToProbe(LevelSelectProbe levelProbe)
    {
        if(mProbeSelected)
        {
            return;
        }

        StartCoroutine(TeleportToProbeCoroutine(levelProbe));
    }

    IEnumerator TeleportToProbeCoroutine(LevelSelectProbe levelProbe)
    {
        // Set before anything else, so the guard in TeleportToProbe and the input handlers turn
        // away further clicks while this routine runs.
        mProbeSelected = true;
        
        if (mMenuButton != null)
        {
            mMenuButton.enabled = false;
        }

        mAudioAction.ExecuteAction();

        // Zooms in by 3 units toward the chosen probe.
        MoveCamera(levelProbe.transform.position, 3f);

        // Teleporting to a different probe puts a beam at the old spot, lifts the player, waits
        // for the camera move, then places the player and a second beam at the new probe. For
        // example, with a 1.5 s camera move the level loads after about 3.5 s (1.5 + 1 here + 1 in
        // LoadLevel); tapping the current probe takes about 2 s.
        if (mSavedLevelProbe != levelProbe)
        {
            GameObject teleport = SceneUtil.InstantiatePrefabAtTransform(mTeleportBeamPrefab, transform, false);
            teleport.transform.position = mPlayerObject.transform.position + Vector3.up * -1.1f;
            mPlayerObject.transform.position += Vector3.up * 100f;

            yield return new WaitForSeconds(mCameraMoveAction.time);

            mPlayerObject.transform.position = levelProbe.transform.position;
            GameObject teleport2 = SceneUtil.InstantiatePrefabAtTransform(mTeleportBeamPrefab, transform, false);
            teleport2.transform.position = levelProbe.transform.position + Vector3.up * -1.1f;
        }

        yield return new WaitForSeconds(1f);

        levelProbe.LoadLevel();
    }

    /// <summary>
    /// Does nothing when there is no camera move action. Without zoom, the target x is pos.x
    /// clamped to the scroll bounds, and y and z stay the same; for example, pos.x 25 with a right
    /// bound at 20 gives x 20. With zoom 3, the target is at pos.x, camera y minus 3, and pos.z
    /// minus 2, with no clamping.
    /// </summary>
    private void MoveCamera(Vector3 pos, float yZoomIn = 0)
    {
        if (mCameraMoveAction != null)
        {
            if (yZoomIn <= 0)
            {
                if(pos.x > mScrollCamera.RightBounds.transform.position.x)
                {
                    mDummyCameraPosition.transform.position = new Vector3(mScrollCamera.RightBounds.transform.position.x, mCamera.transform.position.y - yZoomIn, mCamera.transform.position.z);
                }
                else if(pos.x < mScrollCamera.LeftBounds.transform.position.x)
                {
                    mDummyCameraPosition.transform.position = new Vector3(mScrollCamera.LeftBounds.transform.position.x, mCamera.transform.position.y - yZoomIn, mCamera.transform.position.z);
                }
                else
                {
                    mDummyCameraPosition.transform.position = new Vector3(pos.x, mCamera.transform.position.y - yZoomIn, mCamera.transform.position.z);
                }                
            }
            else
            {
                mDummyCameraPosition.transform.position = new Vector3(pos.x, mCamera.transform.position.y - yZoomIn, pos.z - 2f);
            }
            mCameraMoveAction.targetTransform = mDummyCameraPosition;
            mCameraMoveAction.ExecuteAction();
        }
    }

    private void CheckToHighlightLevelProbe()
    {
        // Highlighting is off after a probe is chosen, while a comic plays, or with no camera.
        if (mProbeSelected || mCamera == null || mComicPlaying)
        {
            return;
        }

        // A press that has already scrolled the camera should not light up a probe.
        if (mScrollCamera.TriggeredCameraChange)
        {
            return;
        }

        // Cleared before the cast, so a miss leaves nothing for the pointer-up handler to restore.
        mLastHighlightedProbe = null;

        Ray ray = mCamera.ScreenPointToRay(Input.mousePosition);
        // Casts up to 10000 units, only against the probe layer mask.
        if (Physics.Raycast(ray, out hit, 10000, mLevelProbeLayerMask) && hit.transform != null)
        {
            LevelSelectProbe levelProbe = hit.transform.GetComponent<LevelSelectProbe>();
            if(levelProbe != null)
            {
                levelProbe.HighlightProbe();
                mLastHighlightedProbe = levelProbe;
            }
        }
    }

    private void ReturnProbeToNormalColor()
    {
        if(mLastHighlightedProbe != null)
        {
            mLastHighlightedProbe.ReturnProbeToNormalColor();
            mLastHighlightedProbe = null;
        }
    }

    private void CheckForLevelProbe()
    {
        // Uses the same guards as highlighting, so a drag that moved the camera never selects
        // anything.
        if (mProbeSelected || mCamera == null || mComicPlaying)
        {
            return;
        }

        if (mScrollCamera.TriggeredCameraChange)
        {
            return;
        }

        Ray ray = mCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit, 10000, mLevelProbeLayerMask) && hit.transform != null)
        {
            LevelSelectProbe levelProbe = hit.transform.GetComponent<LevelSelectProbe>();
            // Only unlocked probes can be selected. The scroll camera is disabled, which also
            // makes ScrollCameraUIInputHandler drop all further input.
            if(levelProbe != null && levelProbe.ModelUnlocked.activeInHierarchy)
            {
                TeleportToProbe(levelProbe);
                mScrollCamera.enabled = false;
            }

            // Runs when the comic finishes: clears the comic flag and turns scrolling back on.
            System.Action onComicFinished = () =>
                {
                    Debug.Log("WE DONE");
                    mComicPlaying = false;
                    mScrollCamera.enabled = true;
                };

            ComicProbe comicProbe = hit.transform.GetComponent<ComicProbe>();

            if(comicProbe != null)
            {
                // Input is only locked when StartComic reports that a comic actually began.
                if(comicProbe.StartComic(onComicFinished))
                {
                    mComicPlaying = true;
                    mScrollCamera.enabled = false;
                }

                
            }
        }
    }

    private void WalkToLevelProbe(LevelSelectProbe levelProbe)
    {
        int probeNumber = 0;
        for (int i = 0; i < mLevelSelectProbes.Count; i++)
        {
            if (levelProbe == mLevelSelectProbes[i])
            {
                probeNumber = i;
            }
        }

        mSavedLevelProbe = levelProbe;
        mSavedLevelProbeNumber = probeNumber;

        if (mCurrentLevelNum < probeNumber)
        {
            iTween.MoveTo(mPlayerObject.gameObject, iTween.Hash("path", iTweenPath.GetPath(mLevelSelectProbes[mCurrentLevelNum].ITweenPathNameUp), "time", 1, "oncomplete", "OnComplete"));
            mCurrentLevelNum++;
        }
        else if (mCurrentLevelNum > probeNumber)
        {
            iTween.MoveTo(mPlayerObject.gameObject, iTween.Hash("path", iTweenPath.GetPath(mLevelSelectProbes[mCurrentLevelNum].ITweenPathNameDown), "time", 1, "oncomplete", "OnComplete", "easetype", "linear"));
            mCurrentLevelNum--;                
        }
        else
        {
            OnLevelProbeTweenFinished();
        }
    }

    private void OnLevelProbeTweenFinished()
    {
        if (mSavedLevelProbeNumber == mCurrentLevelNum)
        {
            mLevelSelectProbes[mCurrentLevelNum].LoadLevel();
        }
        else
        {
            WalkToLevelProbe(mSavedLevelProbe);
        }
    }
}
