using UnityEngine;

/// <summary>
/// Render sizes for the device class: SD (low memory or a small screen) halves texture and cubemap sizes.
/// </summary>
public class QualityManager
{
    private static QualityManager _instance;

    public static QualityManager instance()
    {
        return _instance ?? (_instance = new QualityManager(Settings.LowMemDevice || Mathf.Min(Screen.width, Screen.height) < 720));
    }

    public readonly bool IsSD;

    private QualityManager(bool sd)
    {
        IsSD = sd;
    }

    private static int Scaled(int hdSize)
    {
        return instance().IsSD ? hdSize / 2 : hdSize;
    }

    public static int paintMapSize => Scaled(1024);
    public static int reflectionWidth => Scaled(512);
    public static int reflectionHeight => Scaled(256);
    public static int diffuseCubemapSize => Scaled(16);
    public static int specularCubemapSize => Scaled(64);
}
