/*
 * Hands this scene's own tutorial list to the TutorialManager during Awake, finding the manager by
 * type if none is assigned. Awake runs before the manager's Start, so the manager then uses this
 * list instead of loading tutorials from JSON.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManagerFinder : MonoBehaviour {
    [SerializeField]
    TutorialManager mTutorialManager;

    [SerializeField]
    List<TutorialType> mTutorialList;

    void Awake() {
        if (mTutorialManager == null) {
            mTutorialManager = FindObjectOfType<TutorialManager>();
        }

        if (mTutorialManager == null) {
            Debug.LogError("Could not find Tutorial Manager");
            return;
        }

        if (mTutorialList.Count == 0) {
            Debug.LogError("Could not transfer tutorial list as tutorial list has no tutorials in it");
            return;
        }

        mTutorialManager.SetupFreshTutorials(mTutorialList);
    }
}
