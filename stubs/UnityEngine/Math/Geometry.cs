// Stand-in for UnityEngine (Unity 5.4): Rect, Bounds, Ray, LayerMask, Random, Space, SendMessageOptions. Not Unity's code.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public struct Rect : IEquatable<Rect>
	{
		float mX, mY, mW, mH;
		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public static Rect zero => new Rect(0, 0, 0, 0);
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		public float x { get => mX; set => mX = value; }
		public float y { get => mY; set => mY = value; }
		public float width { get => mW; set => mW = value; }
		public float height { get => mH; set => mH = value; }
		public Vector2 position { get => new Vector2(mX, mY); set { mX = value.x; mY = value.y; } }
		public Vector2 size { get => new Vector2(mW, mH); set { mW = value.x; mH = value.y; } }
		public Vector2 center { get => new Vector2(mX + mW / 2f, mY + mH / 2f); set { mX = value.x - mW / 2f; mY = value.y - mH / 2f; } }
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
		public float xMin { get => Math.Min(mX, mX + mW); set { float m = xMax; mX = value; mW = m - mX; } }
		public float yMin { get => Math.Min(mY, mY + mH); set { float m = yMax; mY = value; mH = m - mY; } }
		public float xMax { get => Math.Max(mX, mX + mW); set => mW = value - mX; }
		public float yMax { get => Math.Max(mY, mY + mH); set => mH = value - mY; }
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
		public static bool operator ==(Rect a, Rect b) => a.mX == b.mX && a.mY == b.mY && a.mW == b.mW && a.mH == b.mH;
		public static bool operator !=(Rect a, Rect b) => !(a == b);
		public bool Equals(Rect o) => this == o;
		public override bool Equals(object o) => o is Rect r && this == r;
		public override int GetHashCode() => mX.GetHashCode() ^ (mW.GetHashCode() << 2) ^ (mY.GetHashCode() >> 2) ^ (mH.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mW, mH);
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 mCenter, mExtents;
		public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }
		public Vector3 center { get => mCenter; set => mCenter = value; }
		public Vector3 extents { get => mExtents; set => mExtents = value; }
		public Vector3 size { get => mExtents * 2f; set => mExtents = value * 0.5f; }
		public Vector3 min { get => mCenter - mExtents; set => SetMinMax(value, max); }
		public Vector3 max { get => mCenter + mExtents; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 mn, Vector3 mx) { mExtents = (mx - mn) * 0.5f; mCenter = mn + mExtents; }
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
		public void Expand(float amount) => mExtents += new Vector3(amount, amount, amount) * 0.5f;
		public void Expand(Vector3 amount) => mExtents += amount * 0.5f;
		public bool Intersects(Bounds b) { Vector3 a0 = min, a1 = max, b0 = b.min, b1 = b.max; return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z; }
		public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
		public float SqrDistance(Vector3 p) => (ClosestPoint(p) - p).sqrMagnitude;
		public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
		public bool IntersectRay(Ray ray, out float distance)
		{
			double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
			Vector3 o = ray.origin, d = ray.direction, mn = min, mx = max;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12) { if (o[i] < mn[i] || o[i] > mx[i]) { distance = 0; return false; } continue; }
				double t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
			}
			if (tmax < tmin || tmax < 0) { distance = 0; return false; }
			distance = (float)Math.Max(tmin, 0);
			return true;
		}
		public static bool operator ==(Bounds a, Bounds b) => a.mCenter == b.mCenter && a.mExtents == b.mExtents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);
		public bool Equals(Bounds o) => mCenter.Equals(o.mCenter) && mExtents.Equals(o.mExtents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2);
		public override string ToString() => "Center: " + mCenter + ", Extents: " + mExtents;
	}

	public struct Ray
	{
		Vector3 mOrigin, mDirection;
		public Ray(Vector3 origin, Vector3 direction) { mOrigin = origin; mDirection = direction.normalized; }
		public Vector3 origin { get => mOrigin; set => mOrigin = value; }
		public Vector3 direction { get => mDirection; set => mDirection = value.normalized; }
		public Vector3 GetPoint(float distance) => mOrigin + mDirection * distance;
		public override string ToString() => "Origin: " + mOrigin + ", Dir: " + mDirection;
	}

	public struct LayerMask
	{
		int mMask;
		public int value { get => mMask; set => mMask = value; }
		public static implicit operator int(LayerMask m) => m.mMask;
		public static implicit operator LayerMask(int i) => new LayerMask { mMask = i };
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Engine.Layers[layer] ?? "" : "";
		public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Engine.Layers, name);
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public static class Random
	{
		static System.Random sRandom = new System.Random();
		static int sSeed;
		public static void InitState(int seed) { sSeed = seed; sRandom = new System.Random(seed); }
		public static int seed { get => sSeed; set => InitState(value); }
		public static float value => (float)sRandom.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * (float)sRandom.NextDouble();
		public static int Range(int min, int max) => min == max ? min : min < max ? sRandom.Next(min, max) : max + 1 + sRandom.Next(min - max);
	}
}
