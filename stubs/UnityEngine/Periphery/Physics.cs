// Stand-in for UnityEngine (Unity 5.4): colliders, raycasts and trigger enter, no dynamics. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Collide = 2 }

	public struct RaycastHit
	{
		internal Collider mCollider;
		public Collider collider { get { return mCollider; } }
		public Transform transform { get { return mCollider != null ? mCollider.transform : null; } }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public sealed class Rigidbody : Component
	{
		[SerializeField] float mMass = 1f;
		[SerializeField] float mDrag;
		[SerializeField] bool mUseGravity = true;
		public float drag { get { return mDrag; } set { mDrag = value; } }
		public bool useGravity { get { return mUseGravity; } set { mUseGravity = value; } }
		public Vector3 velocity { get; set; }
		/// <summary>
		/// Velocity changes at once here, while Unity's default force mode applies force *
		/// fixedDeltaTime / mass at the next physics step, so a velocity read just after the call
		/// is still unchanged there.
		/// </summary>
		public void AddForce(Vector3 force) { velocity += force * (Time.fixedDeltaTime / mMass); }
	}

	public abstract class Collider : Component
	{
		[SerializeField] bool mEnabled = true;
		[SerializeField] bool mIsTrigger;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool isTrigger { get { return mIsTrigger; } set { mIsTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public abstract Bounds bounds { get; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d; Vector3 n;
			if (!mEnabled || !gameObject.activeInHierarchy || !Intersect(ray, out d, out n) || d > maxDistance) return false;
			hitInfo.mCollider = this; hitInfo.distance = d; hitInfo.point = ray.origin + ray.direction * d; hitInfo.normal = n;
			return true;
		}

		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);

		internal static bool RayBox(Transform t, Vector3 center, Vector3 size, Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Vector3 lo = t.InverseTransformPoint(ray.origin), ld = t.InverseTransformPoint(ray.origin + ray.direction) - lo;
			float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, c = { center.x, center.y, center.z }, s = { size.x, size.y, size.z };
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity; int axis = -1; float sign = 0;
			for (int i = 0; i < 3; i++)
			{
				float min = c[i] - Math.Abs(s[i]) / 2, max = c[i] + Math.Abs(s[i]) / 2;
				if (Math.Abs(d[i]) < 1e-9) { if (o[i] < min || o[i] > max) return false; continue; }
				float t1 = (min - o[i]) / d[i], t2 = (max - o[i]) / d[i], sg = -1;
				if (t1 > t2) { float k = t1; t1 = t2; t2 = k; sg = 1; }
				if (t1 > tNear) { tNear = t1; axis = i; sign = sg; }
				tFar = Math.Min(tFar, t2);
			}
			if (axis < 0 || tNear > tFar || tNear <= 0) return false;
			distance = tNear;
			normal = t.TransformDirection(new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0));
			return true;
		}

		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) == 0 ? -size.x / 2 : size.x / 2, (i & 2) == 0 ? -size.y / 2 : size.y / 2, (i & 4) == 0 ? -size.z / 2 : size.z / 2)));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 mCenter;
		[SerializeField] Vector3 mSize = new Vector3(1, 1, 1);
		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 size { get { return mSize; } set { mSize = value; } }
		internal virtual void LocalBox(out Vector3 c, out Vector3 s) { c = mCenter; s = mSize; }
		public override Bounds bounds { get { Vector3 c, s; LocalBox(out c, out s); return BoxBounds(transform, c, s); } }
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c, s; LocalBox(out c, out s);
			return RayBox(transform, c, s, ray, out distance, out normal);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] float mRadius = 0.5f;
		internal Vector3 WorldCenter { get { return transform.position; } }
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return mRadius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
		}
		public override Bounds bounds { get { float r = WorldRadius * 2; return new Bounds(WorldCenter, new Vector3(r, r, r)); } }
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Vector3 m = ray.origin - WorldCenter;
			float r = WorldRadius, b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - r * r;
			if (c <= 0) return false;
			float disc = b * b - c;
			if (b > 0 || disc < 0) return false;
			distance = -b - (float)Math.Sqrt(disc);
			normal = (m + ray.direction * distance) / r;
			return true;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static bool queriesHitTriggers = true;
		static HashSet<long> sOverlaps = new HashSet<long>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			bool triggers = queryTriggerInteraction == QueryTriggerInteraction.UseGlobal ? queriesHitTriggers : queryTriggerInteraction == QueryTriggerInteraction.Collide;
			var hits = new List<RaycastHit>();
			foreach (Collider c in Live())
			{
				RaycastHit h;
				if (((1 << c.gameObject.layer) & layerMask) != 0 && (triggers || !c.isTrigger) && c.Raycast(ray, out h, maxDistance)) hits.Add(h);
			}
			// Hits are sorted nearest first here, while Unity's RaycastAll promises no order for
			// its hits.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static List<Collider> Live()
		{
			var list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled) list.Add(c);
			return list;
		}

		internal static void SimulateTriggers()
		{
			List<Collider> all = Live();
			var bodies = new Rigidbody[all.Count];
			var boxes = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) { bodies[i] = all[i].attachedRigidbody; boxes[i] = all[i].bounds; }
			var now = new HashSet<long>();
			var entered = new List<Collider[]>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if ((!a.isTrigger && !b.isTrigger) || (ra == null && rb == null) || (ra != null && ra == rb) || !Overlap(a, b, boxes[i], boxes[j])) continue;
					int ia = a.GetInstanceID(), ib = b.GetInstanceID();
					long key = ((long)Math.Min(ia, ib) << 32) ^ (uint)Math.Max(ia, ib);
					now.Add(key);
					if (!sOverlaps.Contains(key)) entered.Add(new[] { a, b });
				}
			sOverlaps = now;
			foreach (Collider[] p in entered) { Send(p[0], p[1]); Send(p[1], p[0]); }
		}

		static void Send(Collider self, Collider other)
		{
			if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
			self.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
		}

		static bool Overlap(Collider a, Collider b, Bounds x, Bounds y)
		{
			// Only sphere pairs test true distance here, and every other pair compares world-space
			// axis-aligned bounds, so rotated boxes and box-sphere pairs can count as overlapping
			// where Unity's exact shapes would not touch.
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null) return (sa.WorldCenter - sb.WorldCenter).magnitude < sa.WorldRadius + sb.WorldRadius;
			const float e = 1e-4f;
			return x.min.x < y.max.x - e && y.min.x < x.max.x - e && x.min.y < y.max.y - e && y.min.y < x.max.y - e
				&& x.min.z < y.max.z - e && y.min.z < x.max.z - e;
		}

		internal static void ResetState() { sOverlaps.Clear(); }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool OverlapPoint(Vector2 point)
		{
			Vector3 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
			return Contains(p);
		}
		internal abstract bool Contains(Vector2 local);
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 mSize = new Vector2(1, 1);
		public Vector2 size { get { return mSize; } set { mSize = value; } }
		internal override bool Contains(Vector2 p) { return Math.Abs(p.x) <= Math.Abs(mSize.x) / 2 && Math.Abs(p.y) <= Math.Abs(mSize.y) / 2; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = Physics.DefaultRaycastLayers;

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapPointAll(point, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.OverlapPoint(point)) hits.Add(c);
			hits.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
			return hits.ToArray();
		}
	}
}
