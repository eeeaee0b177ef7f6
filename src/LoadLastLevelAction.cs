/*
 * Runs the base action, then resumes the furthest unlocked campaign level.
 */
using UnityEngine;

public class LoadLastLevelAction : BaseActionHolder
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.LoadLastLevel();
    }
}
