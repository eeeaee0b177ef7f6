/*
 * Whenever the action runs, loads the scene named in mSceneName through Managers.Scene with the
 * LoadedScene transition.
 */
using UnityEngine;

public class LoadSceneActionHolder : BaseActionHolder
{
    [SerializeField] private string mSceneName;

    public override void ExecuteAction()
    {
        base.ExecuteAction();

        Managers.Scene.LoadScene(mSceneName, new SS.SceneLoadConfig() { TransitionType = SS.SceneTransitionType.LoadedScene });
    }
}
