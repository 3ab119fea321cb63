/*
 * Geometry helpers that work in the XZ plane and ignore height. They provide a separating-axis
 * overlap test between a triangle and an axis-aligned rectangle, triangle XZ bounds, dot products
 * and small vector helpers.
 */
using UnityEngine;

public class CarShadowUtils 
{
	/// <summary>
	/// Projects the points onto axis using only x and z and returns the resulting interval; the
	/// fourth point counts only when quad is true.
	/// </summary>
	private static void CalculateProjectInterval (ref Vector2 axis, ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 t3, out float min, out float max, bool quad = false)
	{
		float dot = Vec2Vec3Dot(ref axis, ref t0);
		min = dot;
		max = dot;
		dot = Vec2Vec3Dot(ref axis, ref t0);
		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}
		dot = Vec2Vec3Dot(ref axis, ref t1);
		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}
		dot = Vec2Vec3Dot(ref axis, ref t2);
		if (dot < min)
		{
			min = dot;
		}
		else if (dot > max)
		{
			max = dot;
		}
		if (quad == true) 
		{
			dot = Vec2Vec3Dot (ref axis, ref t3);
			if (dot < min) {
				min = dot;
			} else if (dot > max) {
				max = dot;
			}		
		}
	}

	/// <summary>
	/// Returns true when the projections of the triangle and the quad onto axis do not overlap,
	/// meaning axis separates them.
	/// </summary>
	private static bool AxisSeparate (ref Vector2 axis, ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 q0, ref Vector3 q1, ref Vector3 q2, ref Vector3 q3)
	{
		float min0, min1, max0, max1;
		CalculateProjectInterval (ref axis, ref t0, ref t1, ref t2, ref t2, out min0, out max0);
		CalculateProjectInterval (ref axis, ref q0, ref q1, ref q2, ref q3, out min1, out max1, true);
		if (min0 > max1 || 
		    min1 > max0) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false as soon as a separating axis is found. It checks the rectangle's own x and z
	/// axes first, where merely touching counts as separated, then the normal (-e.z, e.x) of each
	/// triangle edge. It returns true when no axis separates the shapes.
	/// </summary>
	public static bool IntersectTriangleAABBQuadZeroY (ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, ref Vector3 qlb, ref Vector3 qrt)
	{
		//fast separate axis test
		if (qrt.x <= t0.x && qrt.x <= t1.x && qrt.x <= t2.x) 
		{
			return false;
		}
		if (qrt.z <= t0.z && qrt.z <= t1.z && qrt.z <= t2.z) 
		{
			return false;
		}
		if (qlb.x >= t0.x && qlb.x >= t1.x && qlb.x >= t2.x) 
		{
			return false;
		}
		if (qlb.z >= t0.z && qlb.z >= t1.z && qlb.z >= t2.z) 
		{
			return false;
		}

		// The rectangle's other two corners, completing the four points projected in AxisSeparate.
		var q0 = new Vector3 (qlb.x, 0, qrt.z);
		var q1 = new Vector3 (qrt.x, 0, qlb.z);

		//test triangle normals
		Vector2 axis;
		var edge0 = t1 - t0;
		axis = new Vector2 (-edge0.z, edge0.x);
		if (AxisSeparate (ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}

		var edge1 = t2 - t1;
		axis = new Vector2 (-edge1.z, edge1.x);
		if (AxisSeparate (ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}

		var edge2 = t0 - t2;
		axis = new Vector2 (-edge2.z, edge2.x);
		if (AxisSeparate (ref axis, ref t0, ref t1, ref t2, ref qlb, ref qrt, ref q0, ref q1))
		{
			return false;
		}
		return true;
	}

	public static void GetTriangleBoundsZeroY (ref Vector3 t0, ref Vector3 t1, ref Vector3 t2, out Vector3 qlb, out Vector3 qrt)
	{
		qlb.x = MathUtils.Min (t0.x, t1.x, t2.x);
		qlb.z = MathUtils.Min (t0.z, t1.z, t2.z);
		qlb.y = 0;
		qrt.x = MathUtils.Max (t0.x, t1.x, t2.x);
		qrt.z = MathUtils.Max (t0.z, t1.z, t2.z);
		qrt.y = 0;
	}

	public static float Vec2Vec3Dot (ref Vector2 v0, ref Vector3 v1)
	{
		return v0.x * v1.x + v0.y * v1.z;
	}

	/// <summary>
	/// Evaluates a plane: for a plane (a, b, c, d) with (a, b, c) of unit length, this is the
	/// point's signed distance.
	/// </summary>
	public static float Vec4Vec3Dot (ref Vector4 v0, ref Vector3 v1)
	{
		return v0.x * v1.x + v0.y * v1.y + v0.z * v1.z + v0.w;
	}

	/// <summary>
	/// Replaces vec with a point at position's height, along vec's horizontal direction from
	/// position, at distance |vec - position| divided by the cosine of its elevation; with position
	/// at the origin, vec (3, 4, 0) becomes (8.33, 0, 0).
	/// </summary>
	public static void ProjectVectorToYPlane (ref Vector3 vec, ref Vector3 position)
	{
		Vector3 vec1 = vec - position;
		float mag = vec1.magnitude;
		Vector3 vec2 = new Vector3 (vec1.x, 0, vec1.z);
		vec2.Normalize ();
		vec1.Normalize ();
		float cosB = vec1.x * vec2.x + vec1.z * vec2.z;
		float dist = mag / cosB;
		vec.x = vec2.x * dist + position.x;
		vec.y = position.y;
		vec.z = vec2.z * dist + position.z;

	}
	public static Vector3 Vect3Lerp (ref Vector3 v0, ref Vector3 v1, float t)
	{
		return v0 + (v1 - v0) * t;         
	}
}
