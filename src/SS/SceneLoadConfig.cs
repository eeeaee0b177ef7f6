using System;

namespace SS
{
    public enum SceneTransitionType
    {
        None,
        LoadedScene
    }

    // How SS.SceneManager loads a scene; LoadCompleteCallback gets the new scene's controller (null if it has none).
    public class SceneLoadConfig
    {
        public SceneTransitionType TransitionType = SceneTransitionType.LoadedScene;
        public Action<UnityLib.SceneViewController> LoadCompleteCallback;
    }
}
