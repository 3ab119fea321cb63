using System.Collections.Generic;
using UnityEngine;

/// <summary>The game's single way to load assets from Resources, by path, at once or in the background.</summary>
public static class ResourcesLoader
{
    /// <summary>
    /// Race scene (lower-case name) to the scene group whose bundle "scenes_&lt;group&gt;.bundle" holds
    /// it; filled by the asset-bundle build that has such groups.
    /// </summary>
    public static readonly Dictionary<string, string> sceneToGroup = new Dictionary<string, string>();

    public static Object Load(string path)
    {
        return Resources.Load(path);
    }

    public static T Load<T>(string path) where T : Object
    {
        return Resources.Load<T>(path);
    }

    public static ResourcesLoaderRequest LoadAsync(string path)
    {
        return new ResourcesLoaderRequest(Resources.LoadAsync(path));
    }

    public static void UnloadAsset(Object asset)
    {
        if (asset != null)
            Resources.UnloadAsset(asset);
    }
}

/// <summary>A background load: yield request to wait, then read asset.</summary>
public class ResourcesLoaderRequest
{
    public readonly ResourceRequest request;

    public ResourcesLoaderRequest(ResourceRequest request)
    {
        this.request = request;
    }

    public bool isDone { get { return request.isDone; } }

    public Object asset { get { return request.isDone ? request.asset : null; } }
}
