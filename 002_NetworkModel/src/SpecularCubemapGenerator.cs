using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Specular light cubemaps of the current location, one per shininess: per direction, the Phong lobe
/// of each directional light. Cubemaps are cached and counted per material using them; new location
/// settings (or a forced update) drop the cache.
/// </summary>
public static class SpecularCubemapGenerator
{
    private class Entry
    {
        public Cubemap cubemap;
        public int users;
    }

    private static int _size = 32;
    private static LocationRenderSettings _settings;
    private static readonly Dictionary<float, Entry> _cache = new Dictionary<float, Entry>();

    public static void SetCubemapSize(int size)
    {
        if (size != _size)
            PurgeCache();
        _size = size;
    }

    public static void SetRenderSettings(LocationRenderSettings settings, bool forceUpdate)
    {
        if (settings != _settings || forceUpdate)
            PurgeCache();
        _settings = settings;
    }

    /// <summary>The cubemap for this shininess, made on first use; each call counts one more user.</summary>
    public static Cubemap GetCubemap(float shininess)
    {
        Entry entry;
        if (!_cache.TryGetValue(shininess, out entry) || entry.cubemap == null)
        {
            entry = new Entry { cubemap = CubemapFiller.CreateCubemap(Mathf.Max(_size, 1), new Filler(_settings, shininess), "SpecularCubemap." + shininess) };
            _cache[shininess] = entry;
        }
        entry.users++;
        return entry.cubemap;
    }

    /// <summary>One user less; the cubemap is destroyed when nobody uses it any more.</summary>
    public static void RemoveFromCache(Cubemap cubemap)
    {
        if (cubemap == null)
            return;
        foreach (var pair in _cache)
        {
            if (pair.Value.cubemap != cubemap)
                continue;
            if (--pair.Value.users <= 0)
            {
                _cache.Remove(pair.Key);
                Object.DestroyImmediate(cubemap);
            }
            return;
        }
    }

    public static void PurgeCache()
    {
        foreach (var entry in _cache.Values)
            if (entry.cubemap != null)
                Object.DestroyImmediate(entry.cubemap);
        _cache.Clear();
    }

    private class Filler : CubemapFiller.IFiller<Color>
    {
        private readonly Vector3[] _directions;
        private readonly Color[] _colors;
        private readonly float _shininess;

        public Filler(LocationRenderSettings s, float shininess)
        {
            _shininess = shininess;
            Light[] lights = s != null ? new[] { s.LightSource1, s.LightSource2, s.LightSource3 } : new Light[0];
            _directions = new Vector3[lights.Length];
            _colors = new Color[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                _directions[i] = LocationRenderSettings.GetLightDirection(lights[i]);
                _colors[i] = LocationRenderSettings.GetLightColor(lights[i]);
            }
        }

        public Color getColor(Vector3 direction)
        {
            Color c = Color.black;
            for (int i = 0; i < _directions.Length; i++)
                c += _colors[i] * Mathf.Pow(Mathf.Max(0f, Vector3.Dot(direction, _directions[i])), _shininess);
            c.a = 1f;
            return c;
        }
    }
}
