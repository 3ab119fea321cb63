/*
 * Draws text effects by pairing each glyph quad with a second quad whose UVs point into a filter
 * atlas. Setting FilterParams configures the per-instance Material. It must happen before
 * FontFilterAtlas is first read, because the atlas is created lazily from those params.
 * UpdateAtlas fills the font texture and the atlas for a glyph set. UpdateGlyphsGeometry then
 * binds the current atlas texture and rewrites the vertex, UV and colour lists in place. Release
 * destroys the Unity objects this instance created.
 */
using System;
using UnityEngine;

public class FontFilter
{
    static Material _filterMaterial;

    Material _material;
    FontFilterAtlas _fontFilterAtlas;
    FilterParams _filterParams;
    Texture _atlasCache = null;


    public FontFilter(FontFilterManager manager)
    {
        // The manager is only checked for null; it is not stored.
        if (manager == null)
        {
            throw new ArgumentNullException();
        }
    }

    static Material FilterMaterial
    {
        get
        {
            if (_filterMaterial == null)
            {
                _filterMaterial = new Material(Shader.Find("Hidden/FontFilters"));
                _filterMaterial.hideFlags = HideFlags.DontSave;
            }

            return _filterMaterial;
        }
    }

    public Material Material
    {
        get
        {
            if (_material == null)
            {
                _material = new Material(Shader.Find("Hidden/Font"));
                // DontSave keeps the material out of scene saving, so it is never unloaded
                // automatically and Release must destroy it.
                _material.hideFlags = HideFlags.DontSave | HideFlags.NotEditable | HideFlags.HideInHierarchy;
            }

            return _material;
        }
    }

    public FilterParams FilterParams
    {
        get { return _filterParams; }

        set
        {
            _filterParams = value;

            // Prepare material
            var snid = Snid.inst; //< Cached in local memory
            var material = Material;
            // Setting null throws here, because the font is read at once.
            material.SetTexture(snid.MainTex, _filterParams.Font.material.GetTexture(snid.MainTex));

            if (FilterParams.Inner)
            {
                // The offset is scaled into downsampled units with y negated; an offset of (2, 1)
                // with factor 2 sends (1, -0.5, 0.5, -1).
                material.SetVector(snid.ShadowOffset, _filterParams.InvertDownsampleFactor * new Vector4(
                                                          _filterParams.ShadowOffset.x, -_filterParams.ShadowOffset.y,
                                                          _filterParams.ShadowOffset.y, -_filterParams.ShadowOffset.x));
                material.SetVector(snid.Mask, Vector4_xone);
            }
            else
            {
                material.SetVector(snid.ShadowOffset, Vector4_zero);
                material.SetVector(snid.Mask, Vector4_zero);
            }
        }
    }

    public FontFilterAtlas FontFilterAtlas
    {
        get
        {
            if (_fontFilterAtlas == null)
            {
                _fontFilterAtlas = ScriptableObject.CreateInstance<FontFilterAtlas>();
                // FilterParams must already be set, because the atlas is initialised from it only
                // on this first access and never again.
                _fontFilterAtlas.Init(FilterParams);
            }

            return _fontFilterAtlas;
        }
    }


    static readonly Vector4 Vector4_zero = Vector4.zero;
    static readonly Vector4 Vector4_xone = new Vector4(1, 0, 0, 0);

    void UpdateGeometry(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols,
        Color32 color, Color32 effectColor, UILabel.BlendingType blendType, bool blendGlyphs)
    {
        // Precondition: the lists already hold four vertices per non-whitespace character of text,
        // in order, from index 0; start marks where this pass appends its copies.
        var start = verts.size;
        var textLen = text.Length;

        var normalBlendOffset = 3.5f;
        var additiveBlendOffset = 1.5f;

        if (blendType == UILabel.BlendingType.Additive)
        {
            // Additive blending lowers the normal offset to 2.5, and with blendGlyphs it also
            // lowers the additive offset to 0.5.
            normalBlendOffset--;
            if (blendGlyphs)
            {
                additiveBlendOffset--;
            }
        }

        // The existing quads get depthOffset1 and the appended copies get depthOffset2. With Inner
        // the existing quads stay the plain glyph; otherwise they become the filter quad.
        var depthOffset1 = FilterParams.Inner ? additiveBlendOffset : normalBlendOffset;
        var depthOffset2 = FilterParams.Inner ? normalBlendOffset : additiveBlendOffset;

        var blur = FilterParams.FilterRadius;
        var hOffset = FilterParams.ShadowOffset.x;
        var vOffset = FilterParams.ShadowOffset.y;
        // Example: FilterRadius 10 and shadow offset (2, -3) give left -8, right 12, up -13 and
        // down 7, added to the corners.
        var lOffset = -blur + hOffset;//extend left, up
        var rOffset = blur + hOffset;//extend right, down
        var uOffset = -blur + vOffset;
        var dOffset = blur + vOffset;

        var color0 = FilterParams.Inner ? color : effectColor;
        var color1 = FilterParams.Inner ? effectColor : color;

        // With Inner the filter geometry goes into the appended copies; otherwise it overwrites
        // the existing quads from index 0, after their original UVs are saved into the copies.
        var filterGlyphIndex = FilterParams.Inner ? start : 0;
        var glyphIndex = start;
        var filterVertIndex = 0;

        for (var i = 0; i < textLen; i++)
        {
            var c = text[i];
            if (char.IsWhiteSpace(c)) //< Not Required, but intended to optimize a little
            {
                continue;
            }

            var glyph = FontFilterAtlas.GetGlyphData(c);
            var uv = glyph.Rect;

            verts.ReserveFast(4);
            uvs.ReserveFast(4);
            cols.ReserveFast(4);

            var vertsBuffer = verts.buffer;
            var uvsBuffer = uvs.buffer;
            var colsBuffer = cols.buffer;

            // All four corners take their depth from the quad's first vertex.
            var origDepth = vertsBuffer[filterVertIndex].z;
            var dOrig1 = origDepth + depthOffset1;
            var dOrig2 = origDepth + depthOffset2;

            if (!FilterParams.Inner)
            {
                // copy to orig
                uvsBuffer[glyphIndex] = uvsBuffer[filterVertIndex];
                uvsBuffer[glyphIndex + 1] = uvsBuffer[filterVertIndex + 1];
                uvsBuffer[glyphIndex + 2] = uvsBuffer[filterVertIndex + 2];
                uvsBuffer[glyphIndex + 3] = uvsBuffer[filterVertIndex + 3];
            }

            // copy orig to outline and shadow
            vertsBuffer[glyphIndex] = vertsBuffer[filterVertIndex];
            vertsBuffer[filterVertIndex].z = dOrig1;
            vertsBuffer[glyphIndex].z = dOrig2;
            colsBuffer[filterVertIndex] = color0;
            colsBuffer[glyphIndex] = color1;

            filterVertIndex++;
            glyphIndex++;
            vertsBuffer[glyphIndex] = vertsBuffer[filterVertIndex];
            vertsBuffer[filterVertIndex].z = dOrig1;
            vertsBuffer[glyphIndex].z = dOrig2;
            colsBuffer[filterVertIndex] = color0;
            colsBuffer[glyphIndex] = color1;

            filterVertIndex++;
            glyphIndex++;
            vertsBuffer[glyphIndex] = vertsBuffer[filterVertIndex];
            vertsBuffer[filterVertIndex].z = dOrig1;
            vertsBuffer[glyphIndex].z = dOrig2;
            colsBuffer[filterVertIndex] = color0;
            colsBuffer[glyphIndex] = color1;

            filterVertIndex++;
            glyphIndex++;
            vertsBuffer[glyphIndex] = vertsBuffer[filterVertIndex];
            vertsBuffer[filterVertIndex].z = dOrig1;
            vertsBuffer[glyphIndex].z = dOrig2;
            colsBuffer[filterVertIndex] = color0;
            colsBuffer[glyphIndex] = color1;

            filterVertIndex++;
            glyphIndex++;

            // copy orig to outline shadow mask
            vertsBuffer[filterGlyphIndex].x += lOffset;
            vertsBuffer[filterGlyphIndex].y += uOffset;
            uvsBuffer[filterGlyphIndex].x = uv.xMin;
            uvsBuffer[filterGlyphIndex].y = uv.yMax;

            filterGlyphIndex++;
            vertsBuffer[filterGlyphIndex].x += lOffset;
            vertsBuffer[filterGlyphIndex].y += dOffset;
            uvsBuffer[filterGlyphIndex].x = uv.xMin;
            uvsBuffer[filterGlyphIndex].y = uv.yMin;

            filterGlyphIndex++;
            vertsBuffer[filterGlyphIndex].x += rOffset;
            vertsBuffer[filterGlyphIndex].y += dOffset;
            uvsBuffer[filterGlyphIndex].x = uv.xMax;
            uvsBuffer[filterGlyphIndex].y = uv.yMin;

            filterGlyphIndex++;
            vertsBuffer[filterGlyphIndex].x += rOffset;
            vertsBuffer[filterGlyphIndex].y += uOffset;
            uvsBuffer[filterGlyphIndex].x = uv.xMax;
            uvsBuffer[filterGlyphIndex].y = uv.yMax;

            filterGlyphIndex++;

            // Swap UVs for fliped verts
            if (glyph.Flipped)
            {
                // filterGlyphIndex now points past the quad, so -3 and -1 are corners 1 and 3,
                // whose UVs are swapped.
                var temp = uvsBuffer[filterGlyphIndex - 3];
                uvsBuffer[filterGlyphIndex - 3] = uvsBuffer[filterGlyphIndex - 1];
                uvsBuffer[filterGlyphIndex - 1] = temp;
            }
        }
    }

    void UpdateMaterialParams()
    {
        // The material is updated only when the atlas hands out a different texture object.
        if (_atlasCache != FontFilterAtlas.Atlas)
        {
            _atlasCache = FontFilterAtlas.Atlas;
            Material.SetTexture(Snid.inst.FilterTex, _atlasCache);
        }
    }


    public void UpdateAtlas(string glyphSet)
    {
        // The font texture is asked for the glyphs at the key's size and style before the same set
        // is passed to the atlas.
        FilterParams.RequestCharactersInTexture(glyphSet, FilterParams.FontSize, FilterParams.FontStyle);
        FontFilterAtlas.Add(glyphSet);
    }

    public void UpdateGlyphsGeometry(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs,
        BetterList<Color32> cols, Color color, Color effectColor, Gradient gradient, Gradient effectGradient,
        UILabel.BlendingType blendType, bool blendGlyphs)
    {
        // Binds the atlas texture before the quads that sample it are rewritten.
        UpdateMaterialParams();
        UpdateGeometry(text, verts, uvs, cols, color, effectColor, blendType, blendGlyphs);
    }

    public void Release()
    {
        if (_material != null)
        {
            // The field is not cleared, but Unity's == treats a destroyed object as null, so a
            // later Material read creates a new one.
            UnityEngine.Object.DestroyImmediate(_material);
        }

        if (_fontFilterAtlas != null)
        {
            _fontFilterAtlas.Release();
            UnityEngine.Object.DestroyImmediate(_fontFilterAtlas);
            _fontFilterAtlas = null;
        }
    }
}
