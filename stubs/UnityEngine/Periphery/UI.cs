// Stand-in for UnityEngine.UI (Unity 5.4): graphics, button and grid layout on a screen-space overlay canvas; draws nothing. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	/// <summary>
	/// Keeps UI state as plain fields. Canvas here has an empty body, and the grid places its
	/// children in its own LateUpdate rather than through Unity's layout rebuild.
	/// </summary>
	public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color mColor = Color.white;
		[SerializeField] bool mRaycastTarget = true;
		public Color color { get { return mColor; } set { mColor = value; } }
		public bool raycastTarget { get { return mRaycastTarget; } set { mRaycastTarget = value; } }
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite mSprite;
		public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] string mText = "";
		public string text { get { return mText; } set { mText = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool mInteractable = true;
		public bool interactable { get { return mInteractable; } set { mInteractable = value; } }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[SerializeField] UnityEvent mOnClick = new UnityEvent();
		public UnityEvent onClick { get { return mOnClick; } set { mOnClick = value; } }
		/// <summary>
		/// Ignores eventData, so any pointer button clicks; Unity's Button reacts only to the left
		/// button.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { if (IsActive() && interactable) mOnClick.Invoke(); }
	}

	public sealed class LayoutElement : UIBehaviour
	{
		[SerializeField] float mPreferredWidth = -1;
		[SerializeField] float mPreferredHeight = -1;
		public float preferredWidth { get { return mPreferredWidth; } set { mPreferredWidth = value; } }
		public float preferredHeight { get { return mPreferredHeight; } set { mPreferredHeight = value; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		internal List<RectTransform> Children()
		{
			var list = new List<RectTransform>();
			foreach (Transform t in transform)
			{
				RectTransform r = t as RectTransform;
				if (r != null && t.gameObject.activeSelf) list.Add(r);
			}
			return list;
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Axis { Horizontal, Vertical }
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		[SerializeField] Vector2 mCellSize = new Vector2(100, 100);
		[SerializeField] Vector2 mSpacing;
		[SerializeField] Axis mStartAxis;
		[SerializeField] Constraint mConstraint;
		[SerializeField] int mConstraintCount = 2;

		public Vector2 cellSize { get { return mCellSize; } set { mCellSize = value; } }
		public Vector2 spacing { get { return mSpacing; } set { mSpacing = value; } }
		public Axis startAxis { get { return mStartAxis; } set { mStartAxis = value; } }
		public Constraint constraint { get { return mConstraint; } set { mConstraint = value; } }
		public int constraintCount { get { return mConstraintCount; } set { mConstraintCount = Math.Max(1, value); } }

		void LateUpdate()
		{
			List<RectTransform> children = Children();
			int n = children.Count;
			if (n == 0) return;
			Rect area = ((RectTransform)transform).rect;
			float cw = mCellSize.x + mSpacing.x, ch = mCellSize.y + mSpacing.y;
			int cols, rows;
			if (mConstraint == Constraint.FixedColumnCount) { cols = mConstraintCount; rows = (n + cols - 1) / cols; }
			else if (mConstraint == Constraint.FixedRowCount) { rows = mConstraintCount; cols = (n + rows - 1) / rows; }
			else
			{
				cols = Math.Max(1, (int)((area.width + mSpacing.x + 0.001f) / cw));
				rows = Math.Max(1, (int)((area.height + mSpacing.y + 0.001f) / ch));
				if (mStartAxis == Axis.Horizontal) rows = (n + cols - 1) / cols; else cols = (n + rows - 1) / rows;
			}
			for (int i = 0; i < n; i++)
			{
				int col = mStartAxis == Axis.Horizontal ? i % cols : i / rows, row = mStartAxis == Axis.Horizontal ? i / cols : i % rows;
				RectTransform c = children[i];
				c.anchorMin = c.anchorMax = new Vector2(0, 1);
				c.sizeDelta = mCellSize;
				c.localPosition = new Vector3(area.xMin + col * cw + mCellSize.x * c.pivot.x, area.yMax - row * ch - mCellSize.y * (1 - c.pivot.y), c.localPosition.z);
			}
		}
	}
}
