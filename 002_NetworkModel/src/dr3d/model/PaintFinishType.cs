/*
 * Finish values travel on the wire as these integers, through plain int casts.
 */
namespace dr3d.model
{
    /// <summary>
    /// Paint finish.
    /// </summary>
    public enum PaintFinishType
    {
        NORMAL = 0,
        GLOSS = 1,
        MATTE = 2,
        METALLIC = 3,
        PEARL = 4,
        CARBON_GLOSS = 5,
    }
}
