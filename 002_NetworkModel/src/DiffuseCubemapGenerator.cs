using UnityEngine;

/// <summary>
/// Bakes the location's diffuse lighting into a cubemap: per direction, the ambient colour plus the
/// Lambert light of the location's three directional lights, scaled by the given colour.
/// </summary>
public static class DiffuseCubemapGenerator
{
    private static int _size;
    private static LocationRenderSettings _settings;

    public static void setCubemapSize(int size)
    {
        _size = size;
    }

    public static void setRenderSettings(LocationRenderSettings settings)
    {
        _settings = settings;
    }

    /// <summary>Null when no size is set (the quality level has no diffuse cubemap).</summary>
    public static Cubemap generate(Color scale)
    {
        if (_size <= 0)
            return null;
        return CubemapFiller.CreateCubemap(_size, new Filler(_settings, scale), "DiffuseCubemap." + _size);
    }

    private class Filler : CubemapFiller.IFiller<Color>
    {
        private readonly Color _ambient;
        private readonly Vector3[] _directions;
        private readonly Color[] _colors;
        private readonly Color _scale;

        public Filler(LocationRenderSettings s, Color scale)
        {
            _scale = scale;
            _ambient = s != null ? s.Ambient : Color.black;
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
            Color c = _ambient;
            for (int i = 0; i < _directions.Length; i++)
                c += _colors[i] * Mathf.Max(0f, Vector3.Dot(direction, _directions[i]));
            c *= _scale;
            c.a = 1f;
            return c;
        }
    }
}
