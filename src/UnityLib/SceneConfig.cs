namespace UnityLib
{
	// What a scene is loaded with: data handed to its controller's PreLoad, and whether it is laid over the open scene.
	public class SceneConfig
	{
		public object Data;
		public bool IsOverlay;
	}
}
