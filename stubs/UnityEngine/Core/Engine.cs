// Stand-in for UnityEngine (Unity 5.4): the host side of the engine (reset, frame loop, message dispatch, destruction). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Frame() adds this fixed amount to Time.sTime. Unity's frame time instead follows
		/// the real elapsed time.
		/// </summary>
		public static float DeltaTime = 1 / 30f;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool EchoLogs = true;
		public static readonly HashSet<string> BuildScenes = new HashSet<string>();
		public static bool IsEditor;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static float ScreenDpi = 96;
		public static bool QuitRequested;
		/// <summary>
		/// Layer names are a fixed 32-entry array here, not read from project settings as Unity's
		/// are.
		/// </summary>
		public static string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		internal static event Action AfterFixedUpdate;
		internal static event Action OnReset;

		internal static readonly HashSet<Object> sObjects = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		internal static readonly List<GameObject> sGameObjects = new List<GameObject>();
		internal static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<(Object obj, double time)> sDestroyQueue = new List<(Object, double)>();
		internal static int sBuildingPrefabs;
		internal static bool sInFrame;
		static bool sInstalled;
		static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();

		static Engine() { Reset(); }

		public static void Reset(string firstSceneName = "Main", string persistentDataPath = null)
		{
			if (!sInstalled)
			{
				sInstalled = true;
				typeof(Engine).Assembly.GetType("UnityEngine.PeripheryHooks")?.GetMethod("Install", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(null, null);
			}
			foreach (Object o in sObjects) o.mDestroyed = true;
			sObjects.Clear(); sGameObjects.Clear(); sBehaviours.Clear(); sCoroutines.Clear(); sDestroyQueue.Clear();
			sBuildingPrefabs = 0;
			sInFrame = false;
			Logs.Clear(); Exceptions.Clear(); OpenedUrls.Clear();
			QuitRequested = false;
			Input.Clear();
			Time.Reset();
			Resources.Clear();
			SceneManager.Reset(firstSceneName);
			Application.SetPaths(persistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"), "Persistent"));
			PlayerPrefs.Load();
			OnReset?.Invoke();
		}

		public static IDisposable BuildingPrefabs() { sBuildingPrefabs++; return new PrefabScope(); }
		sealed class PrefabScope : IDisposable { bool mDone; public void Dispose() { if (!mDone) sBuildingPrefabs--; mDone = true; } }

		#region Frame loop
		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
		public static void RunSeconds(float seconds) => Step((int)Math.Ceiling(seconds / DeltaTime - 1e-4));
		public static bool StepUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Step(); }
			return condition();
		}

		static void Frame()
		{
			sInFrame = true;
			sGameObjects.RemoveAll(g => g.mDestroyed);
			sBehaviours.RemoveAll(b => b.mDestroyed);
			sCoroutines.RemoveAll(c => c.mDone);
			SceneManager.ProcessLoads();
			for (List<Behaviour> todo; (todo = sBehaviours.FindAll(b => !b.mStarted && b.mOnEnabled && !b.mDestroyed)).Count > 0;)
				foreach (Behaviour b in todo)
					if (!b.mStarted && b.mOnEnabled && !b.mDestroyed) { b.mStarted = true; Message(b, "Start"); }
			Broadcast("FixedUpdate");
			try { AfterFixedUpdate?.Invoke(); } catch (Exception e) { Report(e); }
			Coroutine.Resume(1);
			Broadcast("Update");
			Coroutine.Resume(0);
			Broadcast("LateUpdate");
			ProcessDestroys();
			Coroutine.Resume(2);
			ProcessDestroys();
			Input.EndFrame();
			Time.sFrame++;
			Time.sTime += DeltaTime;
			sInFrame = false;
		}

		static void Broadcast(string message)
		{
			// Behaviours get each message in the order they entered sBehaviours. Unity instead
			// follows its Script Execution Order settings and otherwise gives no ordering
			// guarantee.
			foreach (Behaviour b in sBehaviours.ToArray()) if (b.mStarted && b.mOnEnabled && !b.mDestroyed) Message(b, message);
		}

		static void ProcessDestroys()
		{
			List<(Object obj, double time)> due;
			while ((due = sDestroyQueue.FindAll(d => d.time <= Time.sTime + 1e-5)).Count > 0)
			{
				sDestroyQueue.RemoveAll(d => d.time <= Time.sTime + 1e-5);
				foreach (var d in due) DestroyNow(d.obj);
			}
		}
		#endregion

		#region Messages
		static MethodInfo FindMessage(Type type, string name)
		{
			lock (sMessages)
			{
				if (sMessages.TryGetValue((type, name), out MethodInfo m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
				return sMessages[(type, name)] = m;
			}
		}

		// Calls the named method on target if it has one (any access, most derived first); true when found.
		internal static bool Message(Object target, string name, object arg = null)
		{
			MethodInfo m = FindMessage(target.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				// Here any message method that returns IEnumerator is started as a coroutine,
				// Update included. Unity does this only for Start and certain event messages, and
				// it reports an error for an IEnumerator Update.
				if (m.Invoke(target, args) is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex) { Report(ex.InnerException); }
			catch (ArgumentException ex) { Report(ex); }
			return true;
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}
		#endregion

		#region Objects
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in sGameObjects.ToArray())
			{
				if (!go.IsRunning) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.mComponents.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void DestroyNow(Object o, bool replacing = false)
		{
			if (o == null) return;
			if (o is GameObject go)
			{
				var all = new List<Behaviour>();
				var gos = new List<GameObject>();
				Collect(go.mTransform, gos, all);
				foreach (Behaviour b in all) if (b.mOnEnabled) { b.mOnEnabled = false; Message(b, "OnDisable"); }
				foreach (Behaviour b in all)
				{
					(b as MonoBehaviour)?.StopAllCoroutines();
					if (b.mAwoken && !b.mDestroyed) Message(b, "OnDestroy");
				}
				go.mTransform.mParent?.mChildren.Remove(go.mTransform);
				foreach (GameObject g in gos) { foreach (Component c in g.mComponents) Kill(c); Kill(g); }
			}
			else if (o is Component c)
			{
				if (c is Transform && !replacing) { Debug.LogError("Destroying the transform component is not permitted. Instead destroy the game object."); return; }
				if (c is Behaviour b)
				{
					if (b.mOnEnabled) { b.mOnEnabled = false; Message(b, "OnDisable"); }
					(b as MonoBehaviour)?.StopAllCoroutines();
					if (b.mAwoken) Message(b, "OnDestroy");
				}
				if (!replacing) c.mGameObject.mComponents.Remove(c);
				Kill(c);
			}
			else
			{
				if (o is ScriptableObject) { Message(o, "OnDisable"); Message(o, "OnDestroy"); }
				Kill(o);
			}
		}
		static void Collect(Transform t, List<GameObject> gos, List<Behaviour> bs)
		{
			if (t.gameObject.mDestroyed) return;
			gos.Add(t.gameObject);
			foreach (Component c in t.gameObject.mComponents) if (c is Behaviour b) bs.Add(b);
			foreach (Transform ch in t.mChildren) Collect(ch, gos, bs);
		}
		static void Kill(Object o) { o.mDestroyed = true; sObjects.Remove(o); }
		#endregion
	}
}
