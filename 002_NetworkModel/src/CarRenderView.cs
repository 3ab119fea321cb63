/// <summary>
/// Car views the decal sides are drawn for: the straight (left) side, the top and the back (right) side.
/// The values are the CarDecalLayers views.
/// </summary>
public static class CarRenderView
{
    public const int STRAIGHT = CarDecalLayers.LEFT;
    public const int TOP = CarDecalLayers.TOP;
    public const int BACK = CarDecalLayers.RIGHT;
}
