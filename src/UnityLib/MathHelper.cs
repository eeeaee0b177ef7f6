/*
 * Compares floats within a tolerance the caller gives, and rotates 2D vectors in place.
 */
using UnityEngine;

namespace UnityLib
{
	public static class MathHelper
	{
		public static bool Approximately(float a, float b, float tolerance)
		{
			return Mathf.Abs(a - b) <= tolerance;
		}

		// Rotates the vector in place (counter-clockwise) and returns it.
		public static Vector2 RotateVector2Radians(ref Vector2 vector, float radians)
		{
			float cos = Mathf.Cos(radians);
			float sin = Mathf.Sin(radians);
			// This is the standard rotation matrix, so rotating (1, 0) by π/2 gives about (0, 1).
			vector = new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
			return vector;
		}
	}
}
