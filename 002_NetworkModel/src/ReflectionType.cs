/// <summary>
/// Environment reflection quality; the value indexes LocationRenderSettings' reflection cubemaps.
/// </summary>
public enum ReflectionType
{
    HighDetail = 0,
    MediumDetail = 1,
    LowDetail = 2,
}
