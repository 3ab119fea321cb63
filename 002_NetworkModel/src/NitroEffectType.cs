/// <summary>
/// Which race the nitro effect belongs to: the drag stage or the slalom stage.
/// </summary>
public enum NitroEffectType
{
    Drag = 0,
    Slalom = 1,
}
