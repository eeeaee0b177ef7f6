/*
 * Loads scenes and coordinates each scene's view controllers. A full load first runs RunPreUnload
 * on every known controller, one after another through callbacks, and then asks the engine to
 * load; an overlay load skips that step and loads additively. A PendingLoad waits for the engine's
 * sceneLoaded event for that name. The controller that was absent from the snapshot taken before
 * loading then gets RunPreLoad, and one frame later LoadCompleteCallback receives it. Separately,
 * Start waits until Managers is initialized and fires InitCheckEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityLib;

namespace SS
{
    public class SceneManager : MonoBehaviour, IManager
    {
        // Raised once, when the managers are set up (one-shot: handlers are dropped after it fires).
        public static event Action InitCheckEvent;

        /// <summary>
        /// Static, so registrations outlive scene loads and are shared by any instance; destroyed
        /// entries are pruned on lookup.
        /// </summary>
        private static List<SceneViewController> mSceneControllers = new List<SceneViewController>();

        /// <summary>
        /// Updated when a load starts, not when it finishes, so during a load it already names the
        /// target scene, overlays included.
        /// </summary>
        private string mCurrentSceneName = string.Empty;

        public string CurrentSceneName
        {
            get { return mCurrentSceneName; }
        }

        public bool IsInitialized { get; protected set; }

        #region MonoBehaviour
        private void Awake()
        {
            mCurrentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Polls once per frame; InitCheckEvent never fires if Managers never initializes.
        /// </summary>
        private IEnumerator Start()
        {
            while (Managers.Instance == null || !Managers.Instance.IsInitialized)
            {
                yield return null;
            }
            DispatchInitCheck();
        }
        #endregion

        #region IManager
        public void Initialize()
        {
            // Only raises the flag that IsInitialized reports.
            IsInitialized = true;
        }
        #endregion

        #region Scene Controllers
        public static void RegisterSceneController(SceneViewController controller)
        {
            mSceneControllers.Add(controller);
        }

        public static void UnregisterSceneController(SceneViewController controller)
        {
            mSceneControllers.Remove(controller);
        }

        private static List<SceneViewController> GetSceneControllers()
        {
            // Unity's == null is true for destroyed objects, so controllers destroyed without
            // unregistering are dropped here.
            mSceneControllers.RemoveAll(controller => controller == null);
            // Returns a copy, so a snapshot kept by a load stays fixed while the registry changes.
            List<SceneViewController> controllers = new List<SceneViewController>(mSceneControllers);
            // Controllers in the scene that never registered are appended after the registered
            // ones.
            foreach (SceneViewController controller in FindObjectsOfType<SceneViewController>())
            {
                if (!controllers.Contains(controller))
                {
                    controllers.Add(controller);
                }
            }
            return controllers;
        }

        // The newest controller that was not there when the load was asked for (the new scene's).
        private static SceneViewController FindNewSceneController(List<SceneViewController> previousControllers)
        {
            List<SceneViewController> controllers = GetSceneControllers();
            // Searched from the end, so the newest entry wins: with previous [A, B] and current
            // [A, B, C, D], it returns D.
            for (int i = controllers.Count - 1; i >= 0; i--)
            {
                if (!previousControllers.Contains(controllers[i]))
                {
                    return controllers[i];
                }
            }
            return null;
        }
        #endregion

        #region Loading
        public void LoadScene(string name, SceneLoadConfig loadConfig = null, SceneConfig sceneConfig = null)
        {
            if (loadConfig == null)
            {
                loadConfig = new SceneLoadConfig();
            }
            if (sceneConfig == null)
            {
                sceneConfig = new SceneConfig();
            }
            Debugger.Log("Loading scene: " + name + " (" + loadConfig.TransitionType + (sceneConfig.IsOverlay ? ", overlay)" : ")"));

            // An overlay keeps the current scene, so that scene's controllers are not
            // pre-unloaded.
            if (sceneConfig.IsOverlay)
            {
                StartLoad(name, loadConfig, sceneConfig);
                return;
            }
            PreUnloadControllers(GetSceneControllers(), 0, () => StartLoad(name, loadConfig, sceneConfig));
        }

        private void PreUnloadControllers(List<SceneViewController> controllers, int index, Action preUnloadCompleteCallback)
        {
            // An empty list goes straight to the callback. Otherwise, a controller that never
            // calls back stops the load at that point.
            if (index >= controllers.Count)
            {
                preUnloadCompleteCallback();
                return;
            }
            controllers[index].RunPreUnload(() => PreUnloadControllers(controllers, index + 1, preUnloadCompleteCallback));
        }

        private void StartLoad(string name, SceneLoadConfig loadConfig, SceneConfig sceneConfig)
        {
            mCurrentSceneName = name;
            // The snapshot is taken before loading, so the new scene's controllers are absent from
            // it.
            PendingLoad pendingLoad = new PendingLoad(this, name, loadConfig, sceneConfig, GetSceneControllers());
            // Subscribed before LoadScene so the loaded event cannot be missed.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += pendingLoad.OnSceneLoaded;
            // Single replaces the open scenes, while Additive keeps them.
            UnityEngine.SceneManagement.SceneManager.LoadScene(name, sceneConfig.IsOverlay ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        private void CompleteLoad(SceneLoadConfig loadConfig, SceneConfig sceneConfig, List<SceneViewController> previousControllers)
        {
            SceneViewController controller = FindNewSceneController(previousControllers);
            // With no new controller, the callback still runs one frame later, with null.
            if (controller == null)
            {
                StartCoroutine(LoadCompleteCoroutine(null, loadConfig));
                return;
            }
            controller.RunPreLoad(sceneConfig, () => StartCoroutine(LoadCompleteCoroutine(controller, loadConfig)));
        }

        // Waits a frame so the new scene's Start has run.
        private IEnumerator LoadCompleteCoroutine(SceneViewController controller, SceneLoadConfig loadConfig)
        {
            yield return null;
            if (loadConfig.LoadCompleteCallback != null)
            {
                loadConfig.LoadCompleteCallback(controller);
            }
        }

        // A load asked for and not yet done: handles the engine's sceneLoaded for its scene once.
        private class PendingLoad
        {
            private SceneManager mSceneManager;
            private string mName;
            private SceneLoadConfig mLoadConfig;
            private SceneConfig mSceneConfig;
            private List<SceneViewController> mPreviousControllers;

            public PendingLoad(SceneManager sceneManager, string name, SceneLoadConfig loadConfig, SceneConfig sceneConfig, List<SceneViewController> previousControllers)
            {
                mSceneManager = sceneManager;
                mName = name;
                mLoadConfig = loadConfig;
                mSceneConfig = sceneConfig;
                mPreviousControllers = previousControllers;
            }

            public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
            {
                // Events for other scenes are ignored, and the handler stays subscribed.
                if (scene.name != mName)
                {
                    return;
                }
                // Removed on the first match, so each PendingLoad completes only once.
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
                mSceneManager.CompleteLoad(mLoadConfig, mSceneConfig, mPreviousControllers);
            }
        }
        #endregion

        private static void DispatchInitCheck()
        {
            // Cleared before invoking, so a handler added during the call waits for a later
            // dispatch instead of running now.
            Action initCheck = InitCheckEvent;
            InitCheckEvent = null;
            if (initCheck != null)
            {
                initCheck();
            }
        }
    }
}
