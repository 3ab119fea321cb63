// Stand-in for the HSBColor script from the Unify community wiki (global HSBColor): a colour as hue,
// saturation, brightness and alpha, each 0..1, converted to and from the engine's Color.
using UnityEngine;

[System.Serializable]
public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(float h, float s, float b, float a = 1f) { this.h = h; this.s = s; this.b = b; this.a = a; }

    public HSBColor(Color col) { this = FromColor(col); }

    public static HSBColor FromColor(Color color)
    {
        float r = color.r, g = color.g, bl = color.b;
        float max = Mathf.Max(r, Mathf.Max(g, bl)), min = Mathf.Min(r, Mathf.Min(g, bl)), d = max - min;
        var ret = new HSBColor(0f, max <= 0f ? 0f : d / max, max, color.a);
        if (d > 0f)
        {
            float hue = max == r ? (g - bl) / d + (g < bl ? 6f : 0f) : max == g ? (bl - r) / d + 2f : (r - g) / d + 4f;
            ret.h = hue / 6f;
        }
        return ret;
    }

    public static Color ToColor(HSBColor hsb)
    {
        float v = Mathf.Clamp01(hsb.b), sat = Mathf.Clamp01(hsb.s);
        float hue = (hsb.h - Mathf.Floor(hsb.h)) * 6f;
        int sector = (int)hue % 6;
        float f = hue - Mathf.Floor(hue), p = v * (1f - sat), q = v * (1f - sat * f), t = v * (1f - sat * (1f - f));
        switch (sector)
        {
            case 0: return new Color(v, t, p, hsb.a);
            case 1: return new Color(q, v, p, hsb.a);
            case 2: return new Color(p, v, t, hsb.a);
            case 3: return new Color(p, q, v, hsb.a);
            case 4: return new Color(t, p, v, hsb.a);
            default: return new Color(v, p, q, hsb.a);
        }
    }

    public Color ToColor() => ToColor(this);

    public override string ToString() => $"H:{h} S:{s} B:{b}";
}
