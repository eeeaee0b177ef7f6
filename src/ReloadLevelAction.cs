/*
 * Runs the base action, then reloads the current background and level scenes.
 */
using UnityEngine;

public class ReloadLevelAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.ReloadLevel();
    }
}
