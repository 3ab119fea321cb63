// Stand-in for the ProFlares lens-flare plugin's batch renderer (global ProFlareBatch): nothing is
// drawn; the component registers itself as the scene's batch and keeps whether its meshes are built.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
    public static ProFlareBatch Instance { get; private set; }

    bool meshesBuilt;

    void Awake() => Instance = this;

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Builds the flare meshes, or rebuilds them when forced.</summary>
    public void SetupMeshes(bool rebuild)
    {
        if (meshesBuilt && !rebuild) return;
        meshesBuilt = true;
    }
}
