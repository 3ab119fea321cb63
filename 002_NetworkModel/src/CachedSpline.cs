using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cached stretch of a spline between two of its nodes: sample points (position p, spline parameter t) from
/// SegmentStart to SegmentEnd (0..1 of the whole spline's length), joined by straight lines.
/// </summary>
public class LinearPart
{
    /// <summary>Gives the road height under a point; CreateCache puts the cached points on it.</summary>
    public delegate float UpdateHeight(Vector3 point);

    public struct Point
    {
        public Vector3 p;
        public float t;
    }

    public float SegmentStart, SegmentEnd;
    public Point[] points;
}

/// <summary>
/// A track spline (the SuperSplines Spline on the same object) sampled once into straight parts, so positions,
/// tangents and the closest point can be had fast. Positions along it are 0..1 of its length (globalPosition).
/// </summary>
public class CachedSpline : MonoBehaviour
{
    /// <summary>A place on the spline: the cached part (segment), the share of that part (position) and of the whole spline (globalPosition).</summary>
    public class SplinePosition
    {
        public int segment;
        public float position;
        public float globalPosition;

        public void Set(int segment, float position, float globalPosition)
        {
            this.segment = segment;
            this.position = position;
            this.globalPosition = globalPosition;
        }

        public SplinePosition Duplicate()
        {
            var r = new SplinePosition();
            r.Set(segment, position, globalPosition);
            return r;
        }
    }

    public Spline spline;
    /// <summary>Samples per stretch between two nodes.</summary>
    public int samplesPerSegment = 16;

    /// <summary>The cached stretches, one per pair of neighbouring nodes, in order along the spline.</summary>
    [System.NonSerialized] public List<LinearPart> parts = new List<LinearPart>();
    float length;

    public float Length { get { CreateCache(); return length; } }
    public SplinePosition startSplinePos { get { return At(0f); } }
    public SplinePosition endSplinePos { get { return At(1f); } }

    static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    /// <summary>Samples the spline through its nodes (once, or again when rebuild), optionally setting each point's height.</summary>
    public void CreateCache(LinearPart.UpdateHeight hmap = null, bool rebuild = false)
    {
        if (parts.Count > 0 && !rebuild)
            return;
        parts.Clear();
        length = 0f;
        if (!spline)
            spline = GetComponent<Spline>();
        var nodes = new List<Vector3>();
        if (spline)
            foreach (var n in spline.splineNodesArray)
                if (n)
                    nodes.Add(n.Position);
        if (nodes.Count < 2)
            return;
        var lens = new List<float[]>();
        var prev = nodes[0];
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            Vector3 p0 = nodes[Mathf.Max(0, i - 1)], p1 = nodes[i], p2 = nodes[i + 1], p3 = nodes[Mathf.Min(nodes.Count - 1, i + 2)];
            var part = new LinearPart { points = new LinearPart.Point[samplesPerSegment + 1] };
            var l = new float[samplesPerSegment + 1];
            for (int k = 0; k <= samplesPerSegment; k++)
            {
                var q = CatmullRom(p0, p1, p2, p3, k / (float)samplesPerSegment);
                if (hmap != null)
                    q.y = hmap(q);
                length += (q - prev).magnitude;
                prev = q;
                part.points[k].p = q;
                l[k] = length;
            }
            parts.Add(part);
            lens.Add(l);
        }
        for (int i = 0; i < parts.Count; i++)
        {
            var pts = parts[i].points;
            for (int k = 0; k < pts.Length; k++)
                pts[k].t = length > 0f ? lens[i][k] / length : 0f;
            parts[i].SegmentStart = pts[0].t;
            parts[i].SegmentEnd = pts[pts.Length - 1].t;
        }
    }

    SplinePosition At(float t, SplinePosition container = null)
    {
        CreateCache();
        var r = container ?? new SplinePosition();
        t = Mathf.Clamp01(t);
        int seg = parts.FindIndex(p => t <= p.SegmentEnd);
        if (seg < 0)
            seg = Mathf.Max(0, parts.Count - 1);
        float local = 0f;
        if (seg < parts.Count && parts[seg].SegmentEnd > parts[seg].SegmentStart)
            local = Mathf.Clamp01((t - parts[seg].SegmentStart) / (parts[seg].SegmentEnd - parts[seg].SegmentStart));
        r.Set(seg, local, t);
        return r;
    }

    public void GetExactPosition(SplinePosition coord, out Vector3 position, out Vector3 tangent)
    {
        CreateCache();
        if (parts.Count == 0)
        {
            position = transform.position;
            tangent = transform.forward;
            return;
        }
        var pts = parts[Mathf.Clamp(coord.segment, 0, parts.Count - 1)].points;
        float t = coord.globalPosition;
        int k = 1;
        while (k < pts.Length - 1 && pts[k].t < t)
            k++;
        var a = pts[k - 1];
        var b = pts[k];
        float f = b.t > a.t ? Mathf.Clamp01((t - a.t) / (b.t - a.t)) : 0f;
        position = Vector3.Lerp(a.p, b.p, f);
        tangent = (b.p - a.p).normalized;
    }

    public Vector3 GetPositionOnSpline(float t)
    {
        Vector3 p, tan;
        GetPositionOnSpline(t, out p, out tan);
        return p;
    }

    public void GetPositionOnSpline(float t, out Vector3 position, out Vector3 tangent, SplinePosition container = null)
    {
        GetExactPosition(At(t, container), out position, out tangent);
    }

    public Vector3 GetTangentToSpline(float t)
    {
        Vector3 p, tan;
        GetPositionOnSpline(t, out p, out tan);
        return tan;
    }

    /// <summary>
    /// The closest place on the spline to a point, with the closest point, the tangent there and the signed
    /// horizontal distance (positive to the right of the spline's direction). The result goes into from when given.
    /// </summary>
    public SplinePosition GetPositionOnSpline(Vector3 point, out float signedDistance, out Vector3 position, out Vector3 tangent, SplinePosition from = null)
    {
        CreateCache();
        var r = from ?? new SplinePosition();
        position = transform.position;
        tangent = transform.forward;
        float bestD = float.PositiveInfinity, bestT = 0f;
        for (int i = 0; i < parts.Count; i++)
        {
            var pts = parts[i].points;
            for (int k = 1; k < pts.Length; k++)
            {
                Vector3 a = pts[k - 1].p, ab = pts[k].p - a;
                float sq = ab.sqrMagnitude;
                float f = sq > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / sq) : 0f;
                var q = a + ab * f;
                float d = (point - q).sqrMagnitude;
                if (d < bestD)
                {
                    bestD = d;
                    bestT = Mathf.Lerp(pts[k - 1].t, pts[k].t, f);
                    position = q;
                    tangent = sq > 0f ? ab.normalized : tangent;
                }
            }
        }
        At(bestT, r);
        var off = point - position;
        var right = Vector3.Cross(Vector3.up, tangent);
        signedDistance = new Vector3(off.x, 0f, off.z).magnitude * (Vector3.Dot(off, right) < 0f ? -1f : 1f);
        return r;
    }

    public SplinePosition GetPositionOnSpline(Vector3 point, SplinePosition from = null)
    {
        float d;
        Vector3 p, t;
        return GetPositionOnSpline(point, out d, out p, out t, from);
    }

    public Vector3 GetPointOnSpline(Vector3 point)
    {
        SplinePosition pos = null;
        return GetPointOnSpline(point, ref pos);
    }

    public Vector3 GetPointOnSpline(Vector3 point, ref SplinePosition pos)
    {
        float d;
        Vector3 p, t;
        pos = GetPositionOnSpline(point, out d, out p, out t, pos);
        return p;
    }

    public float SignedDistanceToSpline(Vector3 point, ref SplinePosition pos)
    {
        float d;
        Vector3 p, t;
        pos = GetPositionOnSpline(point, out d, out p, out t, pos);
        return d;
    }

    void OnDrawGizmos()
    {
        foreach (var part in parts)
            for (int k = 1; k < part.points.Length; k++)
                Gizmos.DrawLine(part.points[k - 1].p, part.points[k].p);
    }
}
