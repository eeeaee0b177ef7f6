/*
 * Looks up the scene's CompubotGameMaster when the scene starts and gives it this scene's end
 * action.
 */
using UnityEngine;

public class FinalLevelScene : MonoBehaviour {
    [SerializeField]
    private BaseActionHolder mEndAction;

    private CompubotGameMaster gameMaster;
	// Use this for initialization
	void Start () 
	{
        gameMaster = FindObjectOfType<CompubotGameMaster>();
        gameMaster.mEndAction = mEndAction;
	}
}
