using UnityEngine;

/// <summary>
/// What the renderer needs to know about the GPU, taken from its device name: the vendor family,
/// whether it renders in tiles (mobile GPUs, which benefit from discarding targets) and whether the
/// graphics API is Metal (Apple GPUs), where clip-space and texture y run the other way.
/// </summary>
public class GpuInfo
{
    private static GpuInfo _instance;

    public static GpuInfo instance
    {
        get { return _instance ?? (_instance = new GpuInfo(SystemInfo.graphicsDeviceName)); }
    }

    public readonly string deviceName;
    public readonly GpuFamily family;
    public readonly bool tiled;

    private GpuInfo(string name)
    {
        deviceName = name ?? string.Empty;
        family = Detect(deviceName.ToLowerInvariant());
        tiled = family == GpuFamily.ADRENO || family == GpuFamily.MALI || family == GpuFamily.POWERVR || family == GpuFamily.APPLE;
    }

    private static GpuFamily Detect(string n)
    {
        if (n.Contains("adreno")) return GpuFamily.ADRENO;
        if (n.Contains("mali")) return GpuFamily.MALI;
        if (n.Contains("powervr") || n.Contains("sgx")) return GpuFamily.POWERVR;
        if (n.Contains("tegra")) return GpuFamily.TEGRA;
        if (n.StartsWith("apple")) return GpuFamily.APPLE;
        if (n.Contains("nvidia") || n.Contains("geforce") || n.Contains("radeon") || n.Contains("amd") || n.Contains("intel")) return GpuFamily.DESKTOP;
        return GpuFamily.UNKNOWN;
    }

    public static bool isMetalApi
    {
        get { return instance.family == GpuFamily.APPLE; }
    }

    /// <summary>
    /// GPUs of the OpenGL ES 2.0 generation (PowerVR SGX, Mali-400 series, Adreno 2xx/3xx), on which the
    /// game warns that it may run poorly.
    /// </summary>
    public static bool UnsupportedModel()
    {
        string n = instance.deviceName.ToLowerInvariant();
        return n.Contains("sgx") || n.Contains("mali-4") || n.Contains("adreno (tm) 2") || n.Contains("adreno (tm) 3");
    }

    /// <summary>
    /// (scaleX, scaleY, offsetX, offsetY) taking a full-screen quad's texcoords to a width x height target's
    /// texel space; on Metal y is flipped. The APIs in use sample texel centres at (i + 0.5) / size, so
    /// no half-texel shift is added for the size.
    /// </summary>
    public Vector4 GetTexScaleOffset(int width, int height)
    {
        return family == GpuFamily.APPLE ? new Vector4(1f, -1f, 0f, 1f) : new Vector4(1f, 1f, 0f, 0f);
    }
}
