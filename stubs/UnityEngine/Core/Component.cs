// Stand-in for UnityEngine (Unity 5.4): Component, Behaviour, MonoBehaviour. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		public GameObject gameObject => mGameObject;
		public Transform transform => mGameObject?.mTransform;
		public override string name { get => mGameObject.name; set => mGameObject.name = value; }
		public string tag { get => mGameObject.tag; set => mGameObject.tag = value; }
		public bool CompareTag(string t) => mGameObject.tag == t;

		public T GetComponent<T>() => mGameObject.GetComponent<T>();
		public Component GetComponent(Type type) => mGameObject.GetComponent(type);
		public Component GetComponent(string type) => mGameObject.GetComponent(type);
		public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
		public Component[] GetComponents(Type type) => mGameObject.GetComponents(type);
		public void GetComponents<T>(List<T> results) => mGameObject.GetComponents(results);
		public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => mGameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => mGameObject.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>() => mGameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => mGameObject.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => mGameObject.GetComponentsInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => mGameObject.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => mGameObject.GetComponentInParent(type);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => mGameObject.GetComponentsInParent<T>(includeInactive);

		public void SendMessage(string methodName, SendMessageOptions options) => mGameObject.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => mGameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => mGameObject.BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => mGameObject.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true, mAwoken, mOnEnabled, mStarted;

		public bool enabled
		{
			get => mEnabled;
			set { if (mEnabled == value) return; mEnabled = value; Refresh(); }
		}
		public bool isActiveAndEnabled => mEnabled && mGameObject != null && mGameObject.activeInHierarchy;

		// Sends Awake / OnEnable / OnDisable as this behaviour's state requires.
		internal void Refresh()
		{
			if (mDestroyed) return;
			if (mGameObject.IsRunning && !mAwoken)
			{
				mAwoken = true;
				Engine.Message(this, "Awake");
			}
			bool want = !mDestroyed && mEnabled && mGameObject.IsRunning;
			if (want && !mOnEnabled) { mOnEnabled = true; Engine.Message(this, "OnEnable"); }
			else if (!want && mOnEnabled) { mOnEnabled = false; Engine.Message(this, "OnDisable"); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!mGameObject.IsRunning)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			mCoroutines.Add(co);
			Engine.sCoroutines.Add(co);
			co.Advance();
			return co;
		}
		public void StopCoroutine(Coroutine routine) => routine?.Stop();
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in mCoroutines.ToArray()) if (c.mRoutine == routine) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) c.Stop(); }
		public static void print(object message) => Debug.Log(message);
	}
}
