/*
 * Vector helpers: rotate a 2D vector counterclockwise by degrees, and give the angle of a vector
 * from +x in degrees within [0, 360].
 */
using UnityEngine;

public static class VectorExtensions
{
	public static Vector2 Rotate(this Vector2 v, float degrees)
	{
		float rad = degrees * Mathf.Deg2Rad;
		float sin = Mathf.Sin(rad), cos = Mathf.Cos(rad);
		return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
	}

	public static float Angle360(this Vector3 from, Vector3 to)
	{
		return Angle360(to.x - from.x, to.y - from.y);
	}

	public static float Angle360ByDir(this Vector3 from, Vector2 dir)
	{
		return Angle360(dir.x, dir.y);
	}

	static float Angle360(float x, float y)
	{
		float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		// Atan2 can be negative; it wraps, so -90 becomes 270.
		return angle < 0f ? angle + 360f : angle;
	}
}
