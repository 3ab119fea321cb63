// Stand-in for SuperSplines' Spline and SplineNode components (global): only the node list the game
// edits (SplineDump) is kept; the nodes' positions come from their transforms.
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
}
