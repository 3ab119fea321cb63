using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity stores the atlas index and rectangle with the asset.
/// </summary>
[Serializable]
public class AtlasInfo
{
    [SerializeField]
    private int _atlasIndex;

    [SerializeField]
    private Rect _rect;

    /// <summary>
    /// Gets or sets the index of the atlas.
    /// </summary>
    public int AtlasIndex
    {
        get { return _atlasIndex; }
        set { _atlasIndex = value; }
    }

    /// <summary>
    /// Gets or sets the atlas rectangle.
    /// </summary>
    public Rect Rect
    {
        get { return _rect; }
        set { _rect = value; }
    }
}
