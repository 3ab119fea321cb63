/*
 * A per-finish asset of paint parameters that ClearCoatLibrary turns into ClearCoatSetupData. The
 * scalar factors combine into fresnel constants, and the colours and maps are copied or derived
 * per primary colour.
 */
using UnityEngine;

// ReSharper disable InconsistentNaming
public class ClearCoatDesc : ScriptableObject
{
    public ReflectionType reflectionType;
    public Texture2D      diffuseMap;
    public Texture2D      specularMap;
    public float          fresnelFactor         = 1;
    public float          reflectionFactor      = 1;
    public float          reflectionAmplifier   = 1;
    public float          shininess1            = 1;
    public Color          specularColor1        = Color.white;
    public float          shininess2            = 5;
    public Color          specularColor2        = Color.white;
    public Color          diffuseColor          = Color.white;
    public int            diffSpecMapTileCount  = 1;
}
