/*
 * Registers this end marker under markerName for dependency lookup while it exists, and shows a
 * finish icon in the Scene view.
 */
using UnityEngine;
using dependency;

public class EndMarker : MonoBehaviour
{
    public string markerName = string.Empty;

    void Awake()
    {
        this.RegisterDependency<EndMarker>(markerName);
    }

    void OnDestroy()
    {
        this.UnregisterDependency<EndMarker>(markerName);
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "finish-icon", true);
    }
}
