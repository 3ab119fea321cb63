using UnityEngine;

/// <summary>
/// Marks a camera of an optimized (static) location. A manually renderable camera is not drawn by
/// the player loop; its owner renders it when needed.
/// </summary>
public class StaticSceneHelper : MonoBehaviour
{
    public bool ManualRendarable;

    private void Start()
    {
        Camera cam = GetComponent<Camera>();
        if (ManualRendarable && cam != null)
            cam.enabled = false;
    }
}
