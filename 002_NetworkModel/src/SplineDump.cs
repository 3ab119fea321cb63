/*
 * Saves a spline's nodes as position and forward pairs in a SplineDump component on the same
 * object, then detaches the nodes. Restore rebuilds the nodes from those pairs. Detached nodes are
 * moved under a new "__ToDelete" object instead of being destroyed here.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplineDump : MonoBehaviour
{
    public List<KeyPoint> keys = new List<KeyPoint>();

    [System.Serializable]
    public class KeyPoint
    {
        public Vector3 position;
        public Vector3 tangent;
    }

    public static void Dump(Spline toDump)
    {
        SplineDump dump = toDump.GetOrCreate<SplineDump>();

        // Saved keys together with a spline that has no nodes means a dump already ran; dumping
        // again would overwrite the keys with an empty list.
        if (dump.keys.Count != 0 && toDump.SplineNodes.Length == 0) {
            // already dumped
            return;
        }

        GameObject toDelete = new GameObject("__ToDelete");

        dump.keys.Clear();
        // UpdateSpline runs first so SplineNodes lists the current nodes.
        toDump.UpdateSpline();
        foreach(var node in toDump.SplineNodes)
        {
            dump.keys.Add(new SplineDump.KeyPoint { position = node.Position, tangent = node.transform.forward} );
            node.transform.parent = toDelete.transform;
        }
        toDump.splineNodesArray.Clear();
        toDump.UpdateSpline();
    }

    public static void Restore(Spline toDump)
    {
        var dump = toDump.gameObject.GetComponent<SplineDump>();

        if ( dump == null || dump.keys.Count == 0)
        {
            Debug.LogError("Unbale restore spline " + toDump.name + " from dump.");
            return;
        }

        toDump.UpdateSpline();
        var nodes = toDump.SplineNodes;
        // Existing nodes are reused by index and missing ones are added. With 3 keys and 5 nodes,
        // nodes 0 to 2 get the saved data and nodes 3 and 4 are removed below.
        for(int i = 0; i < dump.keys.Count; ++i)
        {
            GameObject gobj = null;
            if (nodes.Length > i)
            {
                gobj = nodes[i].gameObject;
            } else
            {
                gobj = toDump.AddSplineNode();
            }

            gobj.transform.parent = toDump.transform;
            gobj.name = "node_" + i;
            gobj.transform.position = dump.keys[i].position;
            gobj.transform.forward = dump.keys[i].tangent;
        }

        if (nodes.Length > dump.keys.Count)
        {
            GameObject toDelete = new GameObject("__ToDelete");

            for(int i = dump.keys.Count; i < nodes.Length; ++i)
            {
                var g = nodes[i];
                g.transform.parent = toDelete.transform;
                toDump.RemoveSplineNode(g);
            }
        }

        toDump.UpdateSpline();
    }
}
