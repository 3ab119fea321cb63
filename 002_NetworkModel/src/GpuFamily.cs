/// <summary>GPU vendor family, from the device name.</summary>
public enum GpuFamily
{
    UNKNOWN,
    ADRENO,
    MALI,
    POWERVR,
    TEGRA,
    APPLE,
    DESKTOP,
}
