/*
 * Cubic Bezier curve through four control points, with a length estimate and a progress cursor
 * that Move advances by distance. Each constructor sets the control points and then calls Init,
 * which measures the curve and resets progress to zero. Move turns a distance into a parameter
 * step using that cached length, then returns the point and unit tangent at the new parameter. The
 * tangent-based constructor places the inner control points between the chord midpoint and points
 * projected along the given directions.
 */
using System;
using UnityEngine;

public class BezierRearrange
{
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    float lenght;
    float position;
    float step;

    /// <summary>
    /// Copies the cached length and progress as well as the points, so the copy resumes from the
    /// same cursor without measuring again.
    /// </summary>
    public BezierRearrange(BezierRearrange src)
    {
        p0 = src.p0;
        p1 = src.p1;
        p2 = src.p2;
        p3 = src.p3;
        lenght = src.lenght;
        position = src.position;
        step = src.step;
    }

    public BezierRearrange(Vector3 start, Vector3 end, Vector3 p1, Vector3 p2)
    {
        p0 = start;
        p3 = end;
        this.p1 = p1;
        this.p2 = p2;
        Init();
    }

    /// <summary>
    /// Across tangents in start and end 
    /// </summary>
    /// <param name="start">starting point</param>
    /// <param name="startTan">starting direction</param>
    /// <param name="end">finishing point</param>
    /// <param name="endTan">fininshing direction</param>
    /// <param name="curveParam">curvature inside [0, 1]</param>
    /// <param name="curveParam2">Bend factor</param>
    public BezierRearrange(Vector3 start, Vector3 startTan, Vector3 end, Vector3 endTan, float curveParam, float curveParam2)
    {
        // curveParam 0 puts both inner points at the chord midpoint, and 1 puts them at the
        // projections. Projection reach is curveParam2 times the chord, so a chord of 10 with
        // curveParam2 0.5 puts p1 5 units from start along startTan.
        var dist = Vector3.Distance(start, end);
        p0 = start;
        p3 = end;
        var middle = (p0 + p3) * 0.5f;
        p1 = Vector3.Lerp(middle, p0 + startTan * dist * curveParam2, curveParam);
        p2 = Vector3.Lerp(middle, p3 - endTan * dist * curveParam2, curveParam);
        Init();
    }

    /// <summary>
    /// Sums the chords between eleven samples at t = 0, 0.1, …, 1, so on a bent curve the result is
    /// slightly shorter than the true arc.
    /// </summary>
    void Init()
    {
        lenght = 0;
        var prev = p0;
        const int steps = 10;
        step = 1f / steps;
        for (int i = 1; i <= steps; i++)
        {
            var p = Position(step * i);
            lenght += (p - prev).magnitude;
            prev = p;
        }
        position = 0;
    }

    /// <summary>
    /// Bernstein form of the cubic, giving p0 at t = 0 and p3 at t = 1.
    /// </summary>
    public Vector3 Position(float t)
    {
        float u = (float)1 - t;
        return u * u * u * p0 + 3 * t * u * u * p1 + 3 * t * t * u * p2 + t * t * t * p3;
    }

    /// <summary>
    /// Derivative with respect to t, not normalized, so its magnitude grows with the spacing of the
    /// control points.
    /// </summary>
    public Vector3 Tangent(float t)
    {
        float u = (float)1 - t;
        return -3 * u * u * p0 + 3 * (u * u - 2 * t * u) * p1 + 3 * (2 * t * u - t * t) * p2 + 3 * t * t * p3;
    }

    /// <summary>
    /// Progress grows by dist / length, so a length of 50 and dist 5 add 0.1. Once progress reaches
    /// 1 it returns false and leaves pos and tan untouched. Progress is neither clamped nor reset,
    /// so every later call also returns false.
    /// </summary>
    public bool Move(float dist, ref Vector3 pos, ref Vector3 tan)
    {
        position += dist / lenght;

        if (position >= 1)
            return false;
        
        tan = Tangent(position).normalized;
        pos = Position(position);

        return true;
    }

    public float Length
    {
        get { return lenght; }
    }

    public float Progress
    {
        get { return position; }
    }

    /// <summary>
    /// Draws steps + 1 samples in the current gizmo color, then the endpoints in red, inner points
    /// in blue and handle lines in green, leaving Gizmos.color green afterwards.
    /// </summary>
    public void DrawSplineGizmos(int steps = 10)
    {
        float step = 1f / steps;
        for(int i = 0; i <= steps; i++)
        {
            Gizmos.DrawSphere(Position(i * step), 0.3f);
        }
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(p0, 0.3f);
        Gizmos.DrawSphere(p3, 0.3f);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(p1, 0.3f);
        Gizmos.DrawSphere(p2, 0.3f);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(p0, p1);
        Gizmos.DrawLine(p2, p3);
    }
}
