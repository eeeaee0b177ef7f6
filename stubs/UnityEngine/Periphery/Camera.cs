// Stand-in for UnityEngine (Unity 5.4): Camera with a plain perspective/orthographic projection, draws nothing. Not Unity's code.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only two clear flags exist here, while Unity's enum also has SolidColor (2) and Nothing (4).
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, Depth = 3 }

	public sealed class Camera : Behaviour
	{
		[SerializeField] float mFieldOfView = 60f;
		[SerializeField] bool mOrthographic;
		[SerializeField] float mOrthographicSize = 5f;
		[SerializeField] float mNearClipPlane = 0.3f;
		[SerializeField] float mFarClipPlane = 1000f;
		[SerializeField] float mDepth;
		[SerializeField] int mCullingMask = -1;
		[SerializeField] CameraClearFlags mClearFlags = CameraClearFlags.Skybox;
		[SerializeField] Rect mRect = new Rect(0, 0, 1, 1);
		[SerializeField] RenderTexture mTargetTexture;

		public float fieldOfView { get { return mFieldOfView; } set { mFieldOfView = value; } }
		public bool orthographic { get { return mOrthographic; } set { mOrthographic = value; } }
		public float orthographicSize { get { return mOrthographicSize; } set { mOrthographicSize = value; } }
		public float farClipPlane { get { return mFarClipPlane; } set { mFarClipPlane = value; } }
		public float depth { get { return mDepth; } set { mDepth = value; } }
		public int cullingMask { get { return mCullingMask; } set { mCullingMask = value; } }
		public CameraClearFlags clearFlags { get { return mClearFlags; } set { mClearFlags = value; } }
		public Rect rect { get { return mRect; } set { mRect = value; } }
		public RenderTexture targetTexture { get { return mTargetTexture; } set { mTargetTexture = value; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = mTargetTexture != null ? mTargetTexture.width : Screen.width, h = mTargetTexture != null ? mTargetTexture.height : Screen.height;
				float x0 = Mathf.Clamp(mRect.xMin, 0, 1), x1 = Mathf.Clamp(mRect.xMax, 0, 1), y0 = Mathf.Clamp(mRect.yMin, 0, 1), y1 = Mathf.Clamp(mRect.yMax, 0, 1);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}
		public int pixelWidth { get { return (int)Math.Round(pixelRect.width); } }
		public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0 ? r.width / r.height : 1f; } }

		/// <summary>
		/// Render does nothing in this stub, unlike Unity, where it draws the camera's view.
		/// </summary>
		public void Render() { }

		float HalfHeight(float z) { return mOrthographic ? mOrthographicSize : z * (float)Math.Tan(mFieldOfView * Math.PI / 360.0); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(l.z), w = h * aspect;
			return new Vector3(l.x / w * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z), w = h * aspect;
			return transform.position + transform.rotation * new Vector3((position.x * 2 - 1) * w, (position.y * 2 - 1) * h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 o = ViewportToWorldPoint(new Vector3(position.x, position.y, mNearClipPlane));
			return new Ray(o, mOrthographic ? transform.forward : o - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
