using UnityEngine;

/// <summary>
/// Lens-flare occlusion test on the GPU for one camera. Markers drawn into the scene
/// (MarkerPass) are compared by the visibility pass into a row of cells at the top of the bloom
/// bright-pass texture, blended with the previous frame's cells; the colour pass then copies each
/// cell's result into the extra columns at the right of the blurred bloom texture.
/// </summary>
public class GpuVisibilityChecker
{
    /// <summary>Cells of the visibility grid: one per visibility id (VisibilityPass allows 512).</summary>
    public const int VisibilityIdCount = 512;
    /// <summary>Rows the PostProcessor adds above the bloom area of bloomTexture1.</summary>
    public const int VisibilityRows = 16;
    /// <summary>Columns the PostProcessor adds at the right of bloomTexture2 (width * 9 / 8).</summary>
    public const int ColorColumns = PostProcessor.BloomVirtualWidth / 8;

    private MarkerPass _markerPass;
    private VisibilityPass _visibilityPass;
    private ColorPass _colorPass;

    /// <summary>Queues the marker quads into the scene camera's frame.</summary>
    public void RenderVisibilityMeshes(Texture sceneTexture, Camera sceneCamera)
    {
        if (_markerPass == null)
        {
            _markerPass = new MarkerPass();
            _markerPass.Init(VisibilityIdCount, 8, 8);
        }
        _markerPass.RenderVisibilityMeshes(sceneTexture, sceneCamera);
    }

    /// <summary>
    /// Draws this frame's visibility cells into the bound render target (the bright-pass texture),
    /// blending with previousVisibility, last frame's texture of the same size.
    /// </summary>
    public void UpdateVisibilityTexture(Texture sceneTexture, Texture previousVisibility)
    {
        if (_visibilityPass == null)
        {
            _visibilityPass = new VisibilityPass();
            _visibilityPass.Init(VisibilityIdCount / VisibilityRows, VisibilityRows, previousVisibility.width, previousVisibility.height);
        }
        _visibilityPass.UpdateTexture(sceneTexture, previousVisibility);
    }

    /// <summary>Copies the visibility cells into the bound render target (the blurred bloom texture).</summary>
    public void UpdateColorTexture(Texture visibilityMap)
    {
        if (_colorPass == null)
        {
            _colorPass = new ColorPass();
            int height = VisibilityIdCount / ColorColumns;
            _colorPass.Init(ColorColumns, height, PostProcessor.BloomVirtualWidth + ColorColumns, height);
        }
        _colorPass.UpdateTexture(visibilityMap);
    }

    public void Destroy()
    {
        if (_markerPass != null)
            _markerPass.Destroy();
        if (_visibilityPass != null)
            _visibilityPass.Destroy();
        if (_colorPass != null)
            _colorPass.Destroy();
        _markerPass = null;
        _visibilityPass = null;
        _colorPass = null;
    }
}
