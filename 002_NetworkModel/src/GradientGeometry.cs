using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Geometry built for gradient sprites, kept by key; a scene change clears it (ActionButton).
/// </summary>
public static class GradientGeometry
{
    static readonly Dictionary<string, Mesh> gradientsCache = new Dictionary<string, Mesh>();

    public static void ClearGradientsCache()
    {
        foreach (var mesh in gradientsCache.Values)
            if (mesh != null)
                Object.Destroy(mesh);
        gradientsCache.Clear();
    }
}
