/*
 * Runs the base action, then loads the current section's campaign scene.
 */
using UnityEngine;

public class ReturnToCampaignSectionAction : BaseActionHolder 
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        Managers.LevelManager.LoadCurrentCampaignSection();
    }
}
