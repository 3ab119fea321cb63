using System;
using UnityEngine;

/// <summary>
/// A body paint entry of CarVisualSettings: one colour per painted part, the finish and an optional
/// static decal map baked into the paint map.
/// </summary>
[Serializable]
public class CarPaintDesc
{
    [SerializeField] int _id;
    public Color[] palette = { Color.white };
    public ClearCoatType clearCoatType = ClearCoatType.NORMAL;
    public Texture2D staticDecalMap;
    public Color staticDecalColor = Color.white;

    private CarPaintDesc(int id)
    {
        _id = id;
    }

    public int Id
    {
        get => _id;
        set => _id = value;
    }

    /// <summary>
    /// Colour of a part; a palette shorter than the part list colours the remaining parts with its last entry.
    /// </summary>
    public Color this[CarPaintDetail detail]
    {
        get { return palette[Mathf.Min((int)detail, palette.Length - 1)]; }
    }

    public static CarPaintDesc Create(int id) => new CarPaintDesc(id);
}
