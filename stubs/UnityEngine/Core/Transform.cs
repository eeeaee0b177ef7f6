// Stand-in for UnityEngine (Unity 5.4): Transform hierarchy and pose math, RectTransform (screen-space overlay UI). Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();

		protected Transform() { }

		#region Hierarchy
		public Transform parent { get => mParent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, mParent)) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make '" + name + "' a child of its own descendant."); return; }
			Reparent(p, worldPositionStays);
			GameObject.RefreshTree(this);
		}
		internal void Reparent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			SceneData scene = gameObject.RootScene;
			mParent?.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this); else gameObject.mScene = scene;
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount => mChildren.Count;
		public Transform GetChild(int index) => mChildren[index];
		public IEnumerator GetEnumerator() { for (int i = 0; i < mChildren.Count; i++) yield return mChildren[i]; }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.mChildren) if (c.gameObject.name == part) { next = c; break; }
				if ((t = next) == null) return null;
			}
			return t;
		}
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.mParent) if (ReferenceEquals(t, p)) return true; return false; }

		List<Transform> Siblings()
		{
			if (mParent != null) return mParent.mChildren;
			SceneData s = gameObject.mScene;
			return Engine.sGameObjects.FindAll(g => !g.mDestroyed && g.mTransform.mParent == null && g.mScene == s).ConvertAll(g => g.mTransform);
		}
		public int GetSiblingIndex() => Siblings().IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			// Root transforms keep their place here, unlike Unity, where SetSiblingIndex also
			// reorders root objects within their scene.
			if (mParent == null) return;
			List<Transform> l = mParent.mChildren;
			l.Remove(this);
			l.Insert(Mathf.Clamp(index, 0, l.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		#endregion

		#region Pose
		public Vector3 localPosition { get => mLocalPosition; set => mLocalPosition = value; }
		public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value.normalized; }
		public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
		public Vector3 localEulerAngles { get => mLocalRotation.eulerAngles; set => mLocalRotation = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
			set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
			set => mLocalRotation = (mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value).normalized;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

		internal void CopyPose(Transform src)
		{
			mLocalPosition = src.mLocalPosition;
			mLocalRotation = src.mLocalRotation;
			mLocalScale = src.mLocalScale;
			if (this is RectTransform r && src is RectTransform s) { r.sizeDelta = s.sizeDelta; r.pivot = s.pivot; r.anchorMin = s.anchorMin; r.anchorMax = s.anchorMax; }
		}

		// Swaps this transform for another one (RectTransform), keeping hierarchy and pose.
		internal void ReplaceWith(Transform n)
		{
			GameObject go = gameObject;
			n.CopyPose(this);
			n.mParent = mParent;
			if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = n;
			foreach (Transform c in mChildren) { c.mParent = n; n.mChildren.Add(c); }
			mChildren.Clear();
			mParent = null;
			go.mComponents.Remove(this);
			go.Attach(n);
			Engine.DestroyNow(this, true);
		}

		public Vector3 TransformPoint(Vector3 p) { p = mLocalRotation * Vector3.Scale(mLocalScale, p) + mLocalPosition; return mParent == null ? p : mParent.TransformPoint(p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (mParent != null) p = mParent.InverseTransformPoint(p);
			p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
			return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		#endregion
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Maps straight to local position and ignores the anchors. In Unity it is measured from
		/// the anchor reference point, so the two agree only when that point coincides with the
		/// parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition { get => mLocalPosition; set => mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
		Vector2 Size { get { Vector2 s = sizeDelta; if (mParent is RectTransform p) s += Vector2.Scale(p.Size, anchorMax - anchorMin); return s; } }
		public Rect rect { get { Vector2 s = Size; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 s = sizeDelta;
			s[(int)axis] = size - (mParent is RectTransform p ? p.Size[(int)axis] * (anchorMax[(int)axis] - anchorMin[(int)axis]) : 0);
			sizeDelta = s;
		}
		public Rect GetScreenRect()
		{
			Vector3 p = position, k = lossyScale;
			Vector2 s = Vector2.Scale(Size, k);
			return new Rect(p.x - pivot.x * s.x, p.y - pivot.y * s.y, s.x, s.y);
		}
	}
}
