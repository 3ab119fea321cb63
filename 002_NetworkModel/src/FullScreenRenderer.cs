using UnityEngine;

/// <summary>
/// Render target switching for full-screen passes drawn with Graphics.DrawMeshNow.
/// </summary>
public static class FullScreenRenderer
{
    /// <summary>Makes rt the active target; null returns to the screen.</summary>
    public static void setRT(RenderTexture rt)
    {
        RenderTexture.active = rt;
    }
}
