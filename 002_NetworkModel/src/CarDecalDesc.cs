using System;
using UnityEngine;

/// <summary>
/// A decal placed on a car side: library ids, centre in projection-plane units (0..1 covers the plane),
/// angle in degrees, scale, tint and mirroring.
/// </summary>
[Serializable]
public class CarDecalDesc
{
    public string packId;
    public string decalId;
    public float x = 0.5f;
    public float y = 0.5f;
    public float angle;
    public float scale = 1f;
    public Color32 color = new Color32(255, 255, 255, 255);
    public bool flipped;

    /// <summary>
    /// Points the desc at another library decal and resets its placement.
    /// </summary>
    public void Init(string packId, string decalId)
    {
        this.packId = packId;
        this.decalId = decalId;
        x = y = 0.5f;
        angle = 0f;
        scale = 1f;
        flipped = false;
    }

    public void CopyFrom(CarDecalDesc source)
    {
        packId = source.packId;
        decalId = source.decalId;
        x = source.x;
        y = source.y;
        angle = source.angle;
        scale = source.scale;
        color = source.color;
        flipped = source.flipped;
    }
}
