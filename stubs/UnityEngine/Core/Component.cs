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
		/// <summary>
		/// In this stub an undefined tag just compares false, whereas Unity logs an error for a tag
		/// that is not defined.
		/// </summary>
		public bool CompareTag(string t) => mGameObject.tag == t;

		public T GetComponent<T>() => mGameObject.GetComponent<T>();
		public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => mGameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => mGameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => mGameObject.GetComponentInParent<T>();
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
		public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) c.Stop(); }
	}
}
