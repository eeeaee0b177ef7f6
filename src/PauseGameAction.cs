/*
 * Runs the base action, then pauses game time through TimeManager.
 */
using UnityEngine;

public class PauseGameAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.TimeManager.PauseTime();
    }
}
