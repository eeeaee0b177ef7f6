using UnityEngine;

public class ARInstructionsAction : BaseActionHolder
{
    [SerializeField]
    private bool mForceInformationScreen;
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        //Check if Mipp victory was activated, if it was do not let user go back
        CompubotGameMaster gameMaster = CompubotGameMaster.instance;
        // After victory the screen is never shown; with no game master it always is.
        if (gameMaster != null)
        {
            if (!gameMaster.Victory)
            {
                Managers.ARManager.ShowARInformationScreen(mForceInformationScreen);
            }
        }
        else
        {
            //no mipp controller
            Managers.ARManager.ShowARInformationScreen(mForceInformationScreen);
        }
    }
}
