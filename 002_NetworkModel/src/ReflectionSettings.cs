using System;
using UnityEngine;

/// <summary>
/// A material's environment reflection: the reflection map and the fresnel weights (x facing the
/// camera, y added at grazing angles), as ClearCoatLibrary computes them for paint.
/// </summary>
[Serializable]
public class ReflectionSettings
{
    public Texture emap;
    public Vector4 fresnelConstants = new Vector4(0.05f, 0.95f, 0f, 0f);
}
