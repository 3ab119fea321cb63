// Stand-in for SuperSplines' Spline and SplineNode components (global): the node list the game edits,
// a Catmull-Rom curve through the nodes' positions with its parameter normalised by arc length (0..1),
// and the closest-point search.
using System.Collections.Generic;
using UnityEngine;

public class SplineNode : MonoBehaviour
{
    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }
}

public class Spline : MonoBehaviour
{
    public List<SplineNode> splineNodesArray = new List<SplineNode>();
    SplineNode[] nodes = new SplineNode[0];

    /// <summary>The nodes as of the last UpdateSpline.</summary>
    public SplineNode[] SplineNodes => nodes;

    /// <summary>Drops destroyed or missing nodes from the list and refreshes SplineNodes.</summary>
    public void UpdateSpline()
    {
        splineNodesArray.RemoveAll(n => n == null);
        nodes = splineNodesArray.ToArray();
    }

    public GameObject AddSplineNode()
    {
        var go = new GameObject("node_" + splineNodesArray.Count);
        go.transform.parent = transform;
        go.transform.position = nodes.Length > 0 ? nodes[nodes.Length - 1].Position : transform.position;
        splineNodesArray.Add(go.AddComponent<SplineNode>());
        UpdateSpline();
        return go;
    }

    public void RemoveSplineNode(SplineNode node)
    {
        splineNodesArray.Remove(node);
        UpdateSpline();
    }

    const int SamplesPerSegment = 16;

    /// <summary>Points along the curve and the arc length up to each.</summary>
    void Sample(out List<Vector3> points, out List<float> lengths)
    {
        var nodePos = new List<Vector3>();
        foreach (var n in splineNodesArray)
            if (n != null) nodePos.Add(n.Position);
        points = new List<Vector3>();
        lengths = new List<float>();
        if (nodePos.Count == 0) nodePos.Add(transform.position);
        points.Add(nodePos[0]);
        lengths.Add(0f);
        for (int i = 0; i + 1 < nodePos.Count; i++)
        {
            Vector3 p0 = nodePos[Mathf.Max(0, i - 1)], p1 = nodePos[i], p2 = nodePos[i + 1], p3 = nodePos[Mathf.Min(nodePos.Count - 1, i + 2)];
            for (int k = 1; k <= SamplesPerSegment; k++)
            {
                float t = k / (float)SamplesPerSegment, t2 = t * t, t3 = t2 * t;
                var q = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
                lengths.Add(lengths[lengths.Count - 1] + (q - points[points.Count - 1]).magnitude);
                points.Add(q);
            }
        }
    }

    static Vector3 Evaluate(List<Vector3> points, List<float> lengths, float param)
    {
        float total = lengths[lengths.Count - 1];
        if (points.Count == 1 || total <= 0f) return points[0];
        float target = Mathf.Clamp01(param) * total;
        int i = lengths.BinarySearch(target);
        if (i >= 0) return points[i];
        i = Mathf.Clamp(~i, 1, points.Count - 1);
        float span = lengths[i] - lengths[i - 1];
        return Vector3.Lerp(points[i - 1], points[i], span > 0f ? (target - lengths[i - 1]) / span : 0f);
    }

    /// <summary>Position at a parameter 0..1, proportional to the distance along the spline.</summary>
    public Vector3 GetPositionOnSpline(float param)
    {
        Sample(out var points, out var lengths);
        return Evaluate(points, lengths, param);
    }

    /// <summary>
    /// Parameter of the point on the spline closest to point: a scan of [start, end] in steps of
    /// step, then iterations rounds that halve the step around the best parameter so far.
    /// </summary>
    public float GetClosestPointParam(Vector3 point, int iterations, float start = 0f, float end = 1f, float step = 0.01f)
    {
        Sample(out var points, out var lengths);
        step = Mathf.Max(step, 1e-5f);
        float best = start, bestD = float.PositiveInfinity;
        for (float t = start; t <= end + step * 0.5f; t += step)
        {
            float c = Mathf.Min(t, end), d = (Evaluate(points, lengths, c) - point).sqrMagnitude;
            if (d < bestD) { bestD = d; best = c; }
        }
        for (int i = 0; i < iterations; i++)
        {
            step *= 0.5f;
            foreach (var c in new[] { Mathf.Max(start, best - step), Mathf.Min(end, best + step) })
            {
                float d = (Evaluate(points, lengths, c) - point).sqrMagnitude;
                if (d < bestD) { bestD = d; best = c; }
            }
        }
        return best;
    }
}
