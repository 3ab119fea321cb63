/// <summary>
/// Paint finish. The value indexes ClearCoatLibrary's presets and is saved as the profile paint's Coat.
/// </summary>
public enum ClearCoatType
{
    NORMAL = 0,
    MATTE = 1,
    METALLIC = 2,
    PEARL = 3,
}
