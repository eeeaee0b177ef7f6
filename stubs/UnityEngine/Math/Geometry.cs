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
		public float x { get => mX; set => mX = value; }
		public float y { get => mY; set => mY = value; }
		public float width { get => mW; set => mW = value; }
		public float height { get => mH; set => mH = value; }
		/// <summary>
		/// With a negative width or height these getters return the smaller and the larger edge,
		/// while Unity's xMin and yMin return x and y unchanged and its xMax and yMax return x +
		/// width and y + height.
		/// </summary>
		public float xMin { get => Math.Min(mX, mX + mW); set { float m = xMax; mX = value; mW = m - mX; } }
		public float yMin { get => Math.Min(mY, mY + mH); set { float m = yMax; mY = value; mH = m - mY; } }
		public float xMax { get => Math.Max(mX, mX + mW); set => mW = value - mX; }
		public float yMax { get => Math.Max(mY, mY + mH); set => mH = value - mY; }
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
		public override string ToString() => "Origin: " + mOrigin + ", Dir: " + mDirection;
	}

	public struct LayerMask
	{
		int mMask;
		public int value { get => mMask; set => mMask = value; }
		public static implicit operator int(LayerMask m) => m.mMask;
		public static implicit operator LayerMask(int i) => new LayerMask { mMask = i };
		public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(Engine.Layers, name);
	}

	public static class Random
	{
		static System.Random sRandom = new System.Random();
		public static int Range(int min, int max) => min == max ? min : min < max ? sRandom.Next(min, max) : max + 1 + sRandom.Next(min - max);
	}
}
