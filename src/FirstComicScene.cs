/*
 * Picks and runs one of two end actions, immediately on Awake when mSkipComic is set, or later
 * when DoEndAction is called.
 */
using UnityEngine;
using UnityLib;

public class FirstComicScene : SceneViewController 
{
    [SerializeField]
    private BaseActionHolder mEndAction;
    [SerializeField]
    private BaseActionHolder mAlterateEndAction;
    [SerializeField]
    private bool mSkipComic = true;
    
    protected override void Awake()
    {
        base.Awake();
        if(mSkipComic)
        {
            DoEndAction();
        }
    }

    public void DoEndAction()
    {
        // The alternate action runs whenever a "CreationTutorial" key exists in PlayerPrefs,
        // whatever its stored value.
        if(PlayerPrefs.HasKey("CreationTutorial"))
        {
            mAlterateEndAction.ExecuteAction();
        }
        else
        {
            mEndAction.ExecuteAction();
        }
    }
}
