// Stand-in for UnityEngine (Unity 5.4): Object (null semantics, MissingReferenceException, Destroy, Instantiate with serialized-field cloning), ScriptableObject. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

	public class Object
	{
		static int sNextId;
		internal int mId;
		internal bool mDestroyed;
		string mName = "";

		public Object() { mId = ++sNextId; Engine.sObjects.Add(this); }

		public virtual string name { get => mName; set => mName = value; }
		public int GetInstanceID() => mId;
		public override string ToString() => mDestroyed ? "null" : name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o == null ? this == null : o is Object ob && this == ob;
		public override int GetHashCode() => mId;

		static bool IsNull(Object o) => (object)o == null || o.mDestroyed;
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.sDestroyQueue.Add((obj, Time.time + Math.Max(0f, t))); }
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			GameObject root = go.transform.root.gameObject;
			if (root.mScene != null) root.mScene = SceneManager.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) { foreach (Object o in Engine.FindObjects(type)) return o; return null; }
		public static T[] FindObjectsOfType<T>() where T : Object { var l = new List<T>(); foreach (Object o in Engine.FindObjects(typeof(T))) l.Add((T)o); return l.ToArray(); }

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
		public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) => Clone(original, parent, worldPositionStays, null, null);

		#region Cloning
		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy;
				if (original is ScriptableObject)
				{
					copy = (Object)New(original.GetType());
					CopySerialized(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
				}
				else { copy = (Object)original.MemberwiseClone(); copy.mId = ++sNextId; Engine.sObjects.Add(copy); }
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { Engine.Message(copy, "Awake"); Engine.Message(copy, "OnEnable"); }
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Transform src = srcGo.transform;
			Transform root = CloneTree(src, map);
			foreach (var kv in map)
				if (kv.Key is Component c && !(c is Transform)) CopySerialized(c, kv.Value, map);
			root.gameObject.name = srcGo.name + "(Clone)";
			root.gameObject.mScene = Engine.sBuildingPrefabs > 0 ? null : SceneManager.sActive;
			if (pos.HasValue)
			{
				if (parent != null) root.Reparent(parent, false);
				root.position = pos.Value;
				root.rotation = rot.Value;
			}
			else if (parent != null && !worldStays) root.Reparent(parent, false);
			else
			{
				root.mLocalPosition = src.position;
				root.mLocalRotation = src.rotation;
				if (parent != null) root.Reparent(parent, true);
			}
			GameObject.RefreshTree(root);
			return map[original];
		}

		static Transform CloneTree(Transform src, Dictionary<Object, Object> map)
		{
			GameObject s = src.gameObject;
			var go = new GameObject(null, s.name, src.GetType()) { tag = s.tag, layer = s.layer };
			go.mActiveSelf = s.mActiveSelf;
			Transform t = go.transform;
			t.CopyPose(src);
			map[s] = go;
			map[src] = t;
			foreach (Component c in s.mComponents.ToArray())
			{
				if (c is Transform) continue;
				Component n = (Component)New(c.GetType());
				go.Attach(n);
				if (c is Behaviour b) ((Behaviour)n).mEnabled = b.mEnabled;
				map[c] = n;
			}
			foreach (Transform child in src.mChildren.ToArray())
			{
				Transform ct = CloneTree(child, map);
				ct.mParent = t;
				t.mChildren.Add(ct);
			}
			return t;
		}

		internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
			? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] SerializedFields(Type type)
		{
			lock (sFields)
			{
				if (sFields.TryGetValue(type, out var fs)) return fs;
				var l = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					bool engineType = t.Assembly == typeof(Object).Assembly;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized && (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)) l.Add(f);
				}
				return sFields[type] = l.ToArray();
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		// As Unity's serializer does for a new object: no serialized string, array, list or [Serializable] class is left null.
		internal static void FillSerialized(object o)
		{
			if (o.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in SerializedFields(o.GetType()))
				if (f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(o, CopyValue(null, f.FieldType, null, 0));
		}

		static void CopySerialized(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (t.IsPrimitive || t.IsEnum) return v;
			if (t == typeof(string)) return v ?? "";
			if (typeof(Object).IsAssignableFrom(t)) return v is Object o && map.TryGetValue(o, out Object m) ? m : v;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
			if (depth > 7) return null;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				Array a = (Array)v, r = Array.CreateInstance(et, a?.Length ?? 0);
				for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType)
			{
				Type et = t.GetGenericArguments()[0];
				var r = (IList)Activator.CreateInstance(t);
				if (v != null) foreach (object e in (IList)v) r.Add(CopyValue(e, et, map, depth + 1));
				return r;
			}
			// A [Serializable] class value is rebuilt as its runtime type, so a derived instance
			// keeps its own type and fields. Unity 5.4 serializes such a field by its declared
			// type, so a Unity clone gets the base type and loses the derived fields.
			object n = New(v?.GetType() ?? t);
			if (v != null) CopySerialized(v, n, map, depth + 1);
			return n;
		}
		#endregion
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			FillSerialized(so);
			Engine.Message(so, "Awake");
			Engine.Message(so, "OnEnable");
			return so;
		}
	}
}
