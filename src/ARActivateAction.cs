using UnityEngine;

public class ARActivateAction : BaseActionHolder
{
    public override void ExecuteAction()
    {
        base.ExecuteAction();
        //Check if Mipp victory was activated, if it was do not let user go back
        CompubotGameMaster gameMaster = CompubotGameMaster.instance;
        // Without a game master there is no victory to block, so the AR info is always hidden.
        if (gameMaster != null)
        {
            if (!gameMaster.Victory)
            {
                Managers.ARManager.HideARInfo();
                // On the first activation only the info is hidden; AR functionality is left
                // unchanged.
                if (!Managers.ARManager.ARFirstActivation)
                {
                    Managers.ARManager.SetARFunctionality(true);
                }
            }
        }
        else
        {
            //No Mipp Controller
            Managers.ARManager.HideARInfo();
            if (!Managers.ARManager.ARFirstActivation)
            {
                Managers.ARManager.SetARFunctionality(true);
            }
        }
    }
}
