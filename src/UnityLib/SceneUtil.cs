using UnityEngine;

namespace UnityLib
{
	public static class SceneUtil
	{
		// Destroys the object (a component's whole GameObject), immediately when not playing.
		public static void DestroyInEditMode(Object obj)
		{
			if (obj is Component)
			{
				obj = (obj as Component).gameObject;
			}
			if (Application.isPlaying)
			{
				Object.Destroy(obj);
			}
			else
			{
				Object.DestroyImmediate(obj);
			}
		}

		// Clones a prefab (a GameObject or a component of one) under the parent and returns the clone's GameObject.
		// keepLocalTransform: the prefab's pose is taken relative to the parent; otherwise the clone keeps the prefab's world pose.
		public static GameObject InstantiatePrefabAtTransform(Object prefab, Transform parent, bool keepLocalTransform)
		{
			Object clone = Object.Instantiate(prefab, parent, !keepLocalTransform);
			if (clone is Component)
			{
				return (clone as Component).gameObject;
			}
			return clone as GameObject;
		}

		public static T CreateGameObjectAtTransform<T>(string name, Transform parent) where T : Component
		{
			GameObject gameObject = new GameObject(name);
			gameObject.transform.SetParent(parent, false);
			return gameObject.AddComponent<T>();
		}
	}
}
