using System.Collections.Generic;
using UnityEngine;

// Class for glyphs data caching.
public class GlyphData
{
    public GlyphData(char c)
    {
        this.Char = c;
    }

    public char Char{get;private set;}
    public bool Flipped { get; set; }
    public int FilteredWidth { get; set; }
    public int FilteredHeight { get; set; }
    public AtlasNode AtlasNode{get;set;}
    public bool ExistsInAtlas { get; set; }
    /// <summary>
    /// The glyph's place in the atlas as fractions of its size; FontFilter uses Rect as UVs.
    /// </summary>
    public Rect Rect { get; set; }
    public Rect NormalizedRect { get; set; }
}

// For packing efficiency.
class GlyphDataSizeComparer : IComparer<GlyphData>
{
    /// <summary>
    /// Orders by filtered area, smallest first; very large areas could overflow int.
    /// </summary>
    public int Compare(GlyphData x, GlyphData y)
    {
        return x.FilteredWidth*x.FilteredHeight - y.FilteredWidth*y.FilteredHeight;
    }
}
