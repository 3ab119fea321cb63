using UnityEngine;

/// <summary>
/// Paint shading values for one paint, built by ClearCoatLibrary from a ClearCoatDesc preset: one
/// diffuse and one second-specular colour per painted part, the rest shared.
/// </summary>
public class ClearCoatSetupData
{
    /// <summary>x: reflection weight facing the camera, y: extra weight at grazing angles.</summary>
    public Vector4 fresnelConstants;
    public ReflectionType reflectionType;
    public float shininess1;
    public Color specularColor1;
    public float shininess2;
    public Color[] specularColor2;
    public Color[] diffuseColor;
    public Texture2D diffuseMap;
    public Texture2D specularMap;
    public int diffSpecTileCount;
}
