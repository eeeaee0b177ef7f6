/*
 * Runs the base action, then unlocks and loads the next level or menu.
 */
using UnityEngine;

public class LoadNextLevelAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.LoadNextLevel();
    }
}
