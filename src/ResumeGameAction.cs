/*
 * Runs the base action, then resumes game time through TimeManager.
 */
using UnityEngine;

public class ResumeGameAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.TimeManager.ResumeTime();
    }
}
