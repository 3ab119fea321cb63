/*
 * Registers a start marker under markerName for dependency lookup and draws its placement markers
 * in the Scene view.
 */
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class StartMarker : MonoBehaviour
{
    public bool fromStart;
    public string markerName = string.Empty;
    public List<Transform> markers = new List<Transform>();

    void Awake()
    {
        this.RegisterDependency<StartMarker>(markerName);
    }

    void OnDestroy()
    {
        this.UnregisterDependency<StartMarker>(markerName);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "start-icon", true);
        // Each marker gets a white arrow two units long along its forward axis, with heads one
        // unit forward and one unit to each side. It also gets m+1 green dots spaced a fifth of
        // right apart, so marker 0 shows one dot and marker 2 shows three.
        for (int m = 0; m < markers.Count; m++)
        {
            Transform a = markers[m];
            if (!a)
                continue;

            Vector3 pos = a.position;
            Vector3 trg = a.position + a.forward * 2f;
            Vector3 left = a.position + a.forward - a.right;
            Vector3 right = a.position + a.forward + a.right;

            Gizmos.color = Color.white;
            Gizmos.DrawLine(pos, trg);
            Gizmos.DrawLine(trg, left);
            Gizmos.DrawLine(trg, right);

            Gizmos.color = Color.green;
            for (int i=-1; i<m; i++)
                Gizmos.DrawSphere(pos + a.right/5f*i, 0.08f);
        }
    }
}
