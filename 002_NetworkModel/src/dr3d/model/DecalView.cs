namespace dr3d.model
{
    /// <summary>
    /// Side a decal layer is placed on.
    /// </summary>
    public enum DecalView
    {
        LEFT = 0,
        TOP = 1,
        RIGHT = 2,
    }
}
