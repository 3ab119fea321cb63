using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A decal set of CarVisualSettings: one ordered decal list per car side. Views are LEFT 0, TOP 1 and
/// RIGHT 2, the same numbering as dr3d.model.DecalView.
/// </summary>
[Serializable]
public class CarDecalLayers
{
    public const int LEFT = 0;
    public const int TOP = 1;
    public const int RIGHT = 2;

    [SerializeField] int _id;
    [SerializeField] List<CarDecalDesc> _left = new List<CarDecalDesc>();
    [SerializeField] List<CarDecalDesc> _top = new List<CarDecalDesc>();
    [SerializeField] List<CarDecalDesc> _right = new List<CarDecalDesc>();

    private CarDecalLayers(int id)
    {
        _id = id;
    }

    public int Id
    {
        get => _id;
        set => _id = value;
    }

    public static CarDecalLayers Create(int id) => new CarDecalLayers(id);

    /// <summary>
    /// The stored list itself, so callers may edit it in place. An unknown view is an error.
    /// </summary>
    public List<CarDecalDesc> GetLayersForView(int view)
    {
        switch (view)
        {
            case LEFT: return _left ?? (_left = new List<CarDecalDesc>());
            case TOP: return _top ?? (_top = new List<CarDecalDesc>());
            case RIGHT: return _right ?? (_right = new List<CarDecalDesc>());
        }
        throw new ArgumentOutOfRangeException(nameof(view), view, "Unknown decal view");
    }

    /// <summary>
    /// Keeps the given list (not a copy), so later edits through GetLayersForView reach it.
    /// </summary>
    public void SetLayersForView(int view, List<CarDecalDesc> decals)
    {
        decals = decals ?? new List<CarDecalDesc>();
        switch (view)
        {
            case LEFT: _left = decals; break;
            case TOP: _top = decals; break;
            case RIGHT: _right = decals; break;
            default: throw new ArgumentOutOfRangeException(nameof(view), view, "Unknown decal view");
        }
    }

    /// <summary>Removes every decal from every side.</summary>
    public void Clear()
    {
        for (int view = LEFT; view <= RIGHT; view++)
            GetLayersForView(view).Clear();
    }

    /// <summary>
    /// Appends the other set's decals on top of this set's, side by side; the descs are shared, not copied.
    /// </summary>
    public void Add(CarDecalLayers other)
    {
        if (other == null)
            return;
        for (int view = LEFT; view <= RIGHT; view++)
            GetLayersForView(view).AddRange(other.GetLayersForView(view));
    }
}
