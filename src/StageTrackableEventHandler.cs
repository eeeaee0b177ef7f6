/*
 * Shows or hides one child object according to two things: whether tracking has been switched on,
 * and whether the sibling TrackableBehaviour reports the target as detected, tracked or extended
 * tracked. Awake registers this handler with that behaviour, so every status change and every
 * EnableTracking call rerun the same check. The level grid is looked up lazily by its LevelGrid
 * component and cached once found.
 */
using UnityEngine;

namespace Vuforia
{
    public class StageTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
    {
        [SerializeField]
        private GameObject mLevelGridObject;
        [SerializeField]
        private GameObject mChildObject;

        // The level grid is in the level scene, loaded after the stage: found when first needed
        public GameObject LevelGridObject
        {
            get
            {
                if (mLevelGridObject == null)
                {
                    // FindObjectOfType runs again on each get until a LevelGrid exists; after that
                    // the cached object is returned.
                    LevelGrid levelGrid = FindObjectOfType<LevelGrid>();
                    if (levelGrid != null)
                    {
                        mLevelGridObject = levelGrid.gameObject;
                    }
                }
                return mLevelGridObject;
            }
        }

        public GameObject ChildObject
        {
            get { return mChildObject; }
        }

        private TrackableBehaviour mTrackableBehaviour;
        private bool mTrackingEnabled;

        void Awake()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour != null)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        public void EnableTracking(bool enableTracking)
        {
            mTrackingEnabled = enableTracking;
            ShowChildIfFound();
        }

        public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
        {
            ShowChildIfFound();
        }

        private void ShowChildIfFound()
        {
            // Example: tracking enabled and status TRACKED shows the child, while enabled with
            // NOT_FOUND, or TRACKED with tracking off, hides it.
            mChildObject.SetActive(mTrackingEnabled && mTrackableBehaviour != null && (mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.DETECTED
                || mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED || mTrackableBehaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED));
        }
    }
}
