// Stand-in for UnityEngine (Unity 5.4): UnityEngine.SceneManagement (scenes are empty until sceneLoaded handlers fill them). Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		static int sNextHandle;
		internal readonly string name;
		internal readonly int handle = ++sNextHandle, buildIndex;
		internal bool loaded = true;
		internal SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal readonly SceneData mData;
		internal Scene(SceneData data) { mData = data; }
		public string name => mData?.name;
		public int handle => mData?.handle ?? 0;
		public GameObject[] GetRootGameObjects() { SceneData d = mData; return Engine.sGameObjects.FindAll(g => d != null && !g.mDestroyed && g.mTransform.mParent == null && g.mScene == d).ToArray(); }
		public override bool Equals(object o) => o is Scene s && s.mData == mData;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		internal static readonly List<SceneData> sScenes = new List<SceneData>();
		internal static SceneData sActive, sDontDestroy;
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> sPending = new List<(string, LoadSceneMode, AsyncOperation)>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		internal static SceneData DontDestroyScene => sDontDestroy ??= new SceneData("DontDestroyOnLoad", -1);

		internal static void Reset(string firstScene)
		{
			sceneLoaded = null; sceneUnloaded = null;
			sScenes.Clear(); sPending.Clear();
			sDontDestroy = null;
			sActive = new SceneData(firstScene, BuildIndex(firstScene));
			sScenes.Add(sActive);
		}

		static int BuildIndex(string name) { int i = 0; foreach (string s in Engine.BuildScenes) { if (s == name) return i; i++; } return -1; }

		public static int sceneCount => sScenes.Count;
		public static Scene GetActiveScene() => new Scene(sActive);
		static void SetActive(SceneData s) => sActive = s;

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode);

		static AsyncOperation Queue(string name, LoadSceneMode mode)
		{
			// With an empty build scene list, any non-empty name loads, while Unity rejects every
			// scene missing from the build settings.
			if (string.IsNullOrEmpty(name) || (Engine.BuildScenes.Count > 0 && !Engine.BuildScenes.Contains(name)))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			var op = new AsyncOperation();
			sPending.Add((name, mode, op));
			return op;
		}

		static void Unload(SceneData s)
		{
			foreach (GameObject go in new Scene(s).GetRootGameObjects()) Engine.DestroyNow(go);
			s.loaded = false;
			sScenes.Remove(s);
			Invoke(() => sceneUnloaded?.Invoke(new Scene(s)));
		}

		// Frame step 1: performs the loads queued since the last frame.
		internal static void ProcessLoads()
		{
			foreach (var p in sPending.ToArray())
			{
				if (!p.op.allowSceneActivation) continue;
				sPending.Remove(p);
				if (p.mode == LoadSceneMode.Single) foreach (SceneData s in sScenes.ToArray()) Unload(s);
				var scene = new SceneData(p.name, BuildIndex(p.name));
				sScenes.Add(scene);
				if (p.mode == LoadSceneMode.Single) { SetActive(scene); Time.sLevelLoad = Time.sTime; }
				p.op.mDone = true;
				Invoke(() => sceneLoaded?.Invoke(new Scene(scene), p.mode));
			}
		}

		static void Invoke(Action a) { try { a(); } catch (Exception e) { Engine.Report(e); } }
	}
}
