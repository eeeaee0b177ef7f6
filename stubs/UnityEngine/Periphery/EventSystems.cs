// Stand-in for UnityEngine.EventSystems (Unity 5.4): event system with a hit test of UI graphics by their screen rects, pointer data and handler interfaces. Not Unity's code.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public int index;
		public int depth;
		public Vector2 screenPosition;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static List<EventSystem> sEnabled = new List<EventSystem>();
		/// <summary>
		/// The most recently enabled system is current here, while Unity's getter returns the first
		/// system in its list of enabled ones.
		/// </summary>
		public static EventSystem current { get { return sEnabled.Count > 0 ? sEnabled[sEnabled.Count - 1] : null; } }
		internal static void ResetCurrent() { sEnabled.Clear(); }

		void OnEnable() { sEnabled.Add(this); }
		void OnDisable() { sEnabled.Remove(this); }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var hits = new List<KeyValuePair<List<int>, Graphic>>();
			Vector2 p = eventData.position;
			foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
			{
				if (!g.IsActive() || !g.raycastTarget) continue;
				Rect r = g.rectTransform.GetScreenRect();
				if (p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax) hits.Add(new KeyValuePair<List<int>, Graphic>(DrawOrder(g.transform), g));
			}
			hits.Sort((a, b) => Compare(b.Key, a.Key));
			for (int i = 0; i < hits.Count; i++)
				raycastResults.Add(new RaycastResult { gameObject = hits[i].Value.gameObject, index = i, depth = hits.Count - i, screenPosition = p });
		}

		static List<int> DrawOrder(Transform t)
		{
			var path = new List<int>();
			for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
			path.InsertRange(0, new[] { t.GetSiblingIndex(), t.GetInstanceID() });
			return path;
		}

		static int Compare(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}
	}
}
