using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Geometry and number helpers of the battle.
/// </summary>
public static class Math3d
{
	public const int nMAX_INT = int.MaxValue;

	/// <summary>The value rounded to the given number of decimals (halves away from zero).</summary>
	public static float RoundF(float value, float digits)
	{
		return (float)Math.Round(value, Mathf.Clamp((int)digits, 0, 15), MidpointRounding.AwayFromZero);
	}

	/// <summary>Whether bit number bitIndex is set in the flags.</summary>
	public static bool IsContainsBitX(long flags, int bitIndex)
	{
		return bitIndex >= 0 && bitIndex < 64 && (flags & (1L << bitIndex)) != 0;
	}

	/// <summary>The rotation that faces from a point toward the target (none if they coincide).</summary>
	public static Quaternion LookAtDir(Vector3 target, Vector3 from)
	{
		Vector3 dir = target - from;
		return dir.sqrMagnitude < 1e-10f ? Quaternion.identity : Quaternion.LookRotation(dir);
	}

	/// <summary>The point of the segment nearest to the given point.</summary>
	public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
	{
		Vector3 line = linePoint2 - linePoint1;
		float lengthSq = Vector3.Dot(line, line);
		if (lengthSq < 1e-12f)
		{
			return linePoint1;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, line) / lengthSq);
		return linePoint1 + line * t;
	}

	/// <summary>
	/// Whether segment A crosses segment B seen in the x-y plane (as viewport points are); the
	/// crossing point is taken on segment A, its z following A.
	/// </summary>
	public static bool AreLineSegmentsCrossing(Vector3 pointA1, Vector3 pointA2, Vector3 pointB1, Vector3 pointB2, out Vector3 intersection)
	{
		intersection = Vector3.zero;
		float rx = pointA2.x - pointA1.x, ry = pointA2.y - pointA1.y;
		float sx = pointB2.x - pointB1.x, sy = pointB2.y - pointB1.y;
		float denom = rx * sy - ry * sx;
		if (Mathf.Abs(denom) < 1e-12f)
		{
			return false;
		}
		float qx = pointB1.x - pointA1.x, qy = pointB1.y - pointA1.y;
		float t = (qx * sy - qy * sx) / denom;
		float u = (qx * ry - qy * rx) / denom;
		if (t < 0f || t > 1f || u < 0f || u > 1f)
		{
			return false;
		}
		intersection = pointA1 + (pointA2 - pointA1) * t;
		return true;
	}

	/// <summary>
	/// The four ground corners (x-z) of a rectangle that starts at from and reaches length toward
	/// to, width wide: [0] from+side, [1] from-side, [2] end+side, [3] end-side. Null when from and
	/// to are the same point.
	/// </summary>
	public static List<Vector3> CalRect4Pt(Vector3 from, Vector3 to, float length, float width)
	{
		Vector3 dir = new Vector3(to.x - from.x, 0f, to.z - from.z);
		if (dir.sqrMagnitude < 1e-10f)
		{
			return null;
		}
		dir = dir.normalized;
		Vector3 side = new Vector3(dir.z, 0f, -dir.x) * (width * 0.5f);
		Vector3 end = from + dir * length;
		return new List<Vector3> { from + side, from - side, end + side, end - side };
	}

	/// <summary>
	/// Whether the point lies in the rectangle of the four corners (x-z), whatever their order.
	/// </summary>
	public static bool IsPointInRectangle(Vector3 point, Vector3 rectA, Vector3 rectC, Vector3 rectB, Vector3 rectD)
	{
		return InTriangle(point, rectA, rectB, rectC) || InTriangle(point, rectA, rectB, rectD)
			|| InTriangle(point, rectA, rectC, rectD) || InTriangle(point, rectB, rectC, rectD);
	}

	private static bool InTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
	{
		float d1 = Side(p, a, b), d2 = Side(p, b, c), d3 = Side(p, c, a);
		bool hasNeg = d1 < 0 || d2 < 0 || d3 < 0;
		bool hasPos = d1 > 0 || d2 > 0 || d3 > 0;
		return !(hasNeg && hasPos);
	}

	private static float Side(Vector3 p, Vector3 a, Vector3 b)
	{
		return (p.x - b.x) * (a.z - b.z) - (a.x - b.x) * (p.z - b.z);
	}
}

public static class MathUtils
{
	/// <summary>A random index of a list of count items, or -1 for an empty list.</summary>
	public static int ListRandomIdx(int count)
	{
		return count > 0 ? UnityEngine.Random.Range(0, count) : -1;
	}
}

/// <summary>
/// A cubic Bezier curve from p0 to p3, bent by the control points p1 and p2.
/// </summary>
public class Bezier
{
	public Vector3 p0;
	public Vector3 p1;
	public Vector3 p2;
	public Vector3 p3;

	public Bezier(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		p0 = v0;
		p1 = v1;
		p2 = v2;
		p3 = v3;
	}

	/// <summary>The curve's point at t (0 start, 1 end).</summary>
	public Vector3 GetPointAtTime(float t)
	{
		t = Mathf.Clamp01(t);
		float u = 1f - t;
		return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
	}

	/// <summary>The point at t on the straight line from p0 to p3.</summary>
	public Vector3 GetLinePointAtTime(float t)
	{
		return Vector3.Lerp(p0, p3, t);
	}
}

/// <summary>
/// A value with the slice [m_iMin, m_iMax] of a roll that picks it.
/// </summary>
public class CRange<T>
{
	public int m_iIndex;
	public T m_iVal;
	public int m_iMin;
	public int m_iMax;

	public CRange(int index, T val, int min, int max)
	{
		m_iIndex = index;
		m_iVal = val;
		m_iMin = min;
		m_iMax = max;
	}
}

/// <summary>
/// Ranges of a percent roll: GetRand rolls 1 to 100 (or to the highest range end if above) and
/// returns the range hit, or null when the roll falls in none.
/// </summary>
public class CListRange
{
	private readonly List<CRange<int>> ranges = new List<CRange<int>>();

	public void Add(CRange<int> range)
	{
		ranges.Add(range);
	}

	public CRange<int> GetRand()
	{
		int top = 100;
		foreach (CRange<int> r in ranges)
		{
			top = Math.Max(top, r.m_iMax);
		}
		int roll = UnityEngine.Random.Range(1, top + 1);
		return ranges.Find(r => roll >= r.m_iMin && roll <= r.m_iMax);
	}
}
