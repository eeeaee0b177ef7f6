/*
 * Runs the base action, then loads the section and level set in the inspector. The getters let
 * LoadLevelImageSettings check whether that level is locked.
 */
using UnityEngine;

public class LoadLevelAction : BaseActionHolder 
{
    [SerializeField]
    private int mSectionToLoad;
    [SerializeField]
    private int mLevelToLoad;
    public int SectionToLoad { get { return mSectionToLoad; } }
    public int LevelToLoad { get { return mLevelToLoad; } }
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.LoadLevel(mSectionToLoad, mLevelToLoad);
    }
}
