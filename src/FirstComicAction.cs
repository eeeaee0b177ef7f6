/*
 * An action that runs the base action first and then the linked comic scene's end action.
 */
using UnityEngine;

public class FirstComicAction : BaseActionHolder
{
    [SerializeField]
    private FirstComicScene mFirstComicScene;
	
    public override void ExecuteAction()
    {
        base.ExecuteAction();

        mFirstComicScene.DoEndAction();
    }
}
