/*
 * Runs the base action, then loads the level recorded as last played.
 */
using UnityEngine;

public class LoadLastPlayedLevelAction : BaseActionHolder
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.LoadLastPlayedLevel();
    }
}
