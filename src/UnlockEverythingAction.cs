/*
 * Runs the base action, then unlocks every section and level through LevelManager.
 */
using UnityEngine;

public class UnlockEverythingAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.UnlockEverything();
    }
}
