/*
 * A base component for scene controllers. Awake passes the instance to
 * SS.SceneManager.RegisterSceneController, and OnDestroy passes it to UnregisterSceneController.
 * The internal RunPreLoad and RunPreUnload forward to overridable hooks. The default hooks invoke
 * their completion callback at once, so an override decides when completion is signalled by when
 * it calls that callback.
 */
using System;
using UnityEngine;

namespace UnityLib
{
	public class SceneViewController : MonoBehaviour
	{
		#region MonoBehaviour
		protected virtual void Awake()
		{
			SS.SceneManager.RegisterSceneController(this);
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDestroy()
		{
			SS.SceneManager.UnregisterSceneController(this);
		}
		#endregion

		#region Scene Loading
		protected virtual void PreLoad(SceneConfig config, Action preLoadCompleteCallback)
		{
			if (preLoadCompleteCallback != null)
			{
				preLoadCompleteCallback();
			}
		}

		protected virtual void PreUnload(Action preUnloadCompleteCallback)
		{
			if (preUnloadCompleteCallback != null)
			{
				preUnloadCompleteCallback();
			}
		}

		internal void RunPreLoad(SceneConfig config, Action preLoadCompleteCallback)
		{
			PreLoad(config, preLoadCompleteCallback);
		}

		internal void RunPreUnload(Action preUnloadCompleteCallback)
		{
			PreUnload(preUnloadCompleteCallback);
		}
		#endregion
	}
}
