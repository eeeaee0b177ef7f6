using UnityEngine;

public class OpenURLAction : BaseActionHolder {

    public string URLtoVisit;

    public override void ExecuteAction()
    {
        // #include perform an action block at the start of every action holder
        base.ExecuteAction();

        // The string is handed to the platform as it is, unchecked.
        Application.OpenURL(URLtoVisit);
    }
}
