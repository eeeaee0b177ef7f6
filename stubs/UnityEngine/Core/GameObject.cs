// Stand-in for UnityEngine (Unity 5.4): GameObject (components, activation, messages, Find). Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal Transform mTransform;
		internal bool mActiveSelf = true;
		internal SceneData mScene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(Engine.sBuildingPrefabs > 0 ? null : SceneManager.sActive, name, typeof(Transform)) { }
		internal GameObject(SceneData scene, string name, Type transformType)
		{
			this.name = name;
			mScene = scene;
			Attach((Component)Activator.CreateInstance(transformType, true));
			Engine.sGameObjects.Add(this);
		}

		/// <summary>
		/// Here any string is accepted as a tag and any int as a layer. Unity rejects tags that are
		/// not defined in the tag manager and layers outside 0 to 31.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform => mTransform;
		public GameObject gameObject => this;
		public bool activeSelf => mActiveSelf;
		public bool activeInHierarchy => mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy);
		internal SceneData RootScene => mTransform.root.gameObject.mScene;
		internal bool IsLive => !mDestroyed && RootScene != null && RootScene.loaded;
		internal bool IsRunning => IsLive && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			RefreshTree(mTransform);
		}

		#region Activation
		internal static void RefreshTree(Transform t)
		{
			var all = new List<GameObject>();
			Collect(t, all);
			foreach (GameObject go in all) go.Refresh();
		}
		static void Collect(Transform t, List<GameObject> into) { into.Add(t.gameObject); foreach (Transform c in t.mChildren) Collect(c, into); }

		internal void Refresh()
		{
			if (mDestroyed) return;
			foreach (Component c in mComponents.ToArray()) if (c is Behaviour b) b.Refresh();
			if (!IsRunning) foreach (Component c in mComponents.ToArray()) if (c is MonoBehaviour m) m.StopAllCoroutines();
		}
		#endregion

		#region Components
		internal void Attach(Component c)
		{
			c.mGameObject = this;
			if (c is Transform t) { mTransform = t; mComponents.Insert(0, t); return; }
			mComponents.Add(c);
			if (c is Behaviour b) Engine.sBehaviours.Add(b);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(mTransform is RectTransform)) mTransform.ReplaceWith(new RectTransform());
				return mTransform;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && !req.IsAbstract && !req.IsInterface && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			FillSerialized(c);
			Attach(c);
			if (c is Behaviour b) b.Refresh();
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) { foreach (Component c in mComponents) if (type.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() => Cast<T>(Search(typeof(T), 0, true));
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive) { foreach (Component c in Search(type, 1, includeInactive)) return c; return null; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Cast<T>(Search(typeof(T), 1, includeInactive));
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component GetComponentInParent(Type type) { foreach (Component c in Search(type, 2, false)) return c; return null; }

		static T[] Cast<T>(IEnumerable<Component> cs) { var l = new List<T>(); foreach (Component c in cs) l.Add((T)(object)c); return l.ToArray(); }

		// scope 0: this object, 1: this and its children depth first, 2: this and its parents
		IEnumerable<Component> Search(Type type, int scope, bool includeInactive)
		{
			if (scope == 0 || includeInactive || activeInHierarchy)
				foreach (Component c in mComponents.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
			if (scope == 1)
				foreach (Transform ch in mTransform.mChildren.ToArray())
					foreach (Component c in ch.gameObject.Search(type, 1, includeInactive)) yield return c;
			if (scope == 2 && mTransform.mParent != null)
				foreach (Component c in mTransform.mParent.gameObject.Search(type, 2, includeInactive)) yield return c;
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (Component c in mComponents.ToArray()) if (c is Behaviour && Engine.Message(c, methodName, value)) found = true;
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		static IEnumerable<GameObject> Running() { foreach (GameObject go in Engine.sGameObjects.ToArray()) if (go.IsRunning) yield return go; }

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (GameObject go in Running())
			{
				Transform t = go.mTransform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.mParent; i--; }
				if (i < 0 || (i == 0 && parts[0] == "" && t == null)) return go;
			}
			return null;
		}
		/// <summary>
		/// In this stub an undefined tag just yields null, unlike Unity, which throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { foreach (GameObject go in Running()) if (go.tag == tag) return go; return null; }
		#endregion
	}
}
