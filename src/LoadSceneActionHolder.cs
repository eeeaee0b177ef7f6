using UnityEngine;

// Loads a scene through the game's scene manager (the outgoing scene's PreUnload runs, e.g. its music stops).
public class LoadSceneActionHolder : BaseActionHolder
{
	[SerializeField] private string mSceneName;

	public override void ExecuteAction()
	{
		base.ExecuteAction();

		Managers.Scene.LoadScene(mSceneName, new SS.SceneLoadConfig() { TransitionType = SS.SceneTransitionType.LoadedScene });
	}
}
