using UnityEngine;

namespace Vuforia
{
    // Sits on the stage image target. In AR mode the level grid is carried by ChildObject, which
    // is shown while tracking is on (the stage counts as found) and hidden when tracking is off.
    public class StageTrackableEventHandler : MonoBehaviour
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

        public void EnableTracking(bool enableTracking)
        {
            mChildObject.SetActive(enableTracking);
        }
    }
}
