namespace dr3d.model
{
    /// <summary>
    /// Paintable part of a car.
    /// </summary>
    public enum PaintDetail
    {
        ALL = 0,
    }
}
