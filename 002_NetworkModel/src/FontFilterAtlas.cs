/*
 * Keeps a render texture atlas of filtered glyphs for one font setting. Add puts new
 * non-whitespace characters into the glyph cache and, only if something was added, runs three
 * steps in order. LayoutGlyphCache places each glyph in an AtlasNode tree and grows the layout
 * area until every glyph fits. ResizeAtlas recreates the render texture when the size derived from
 * that area changes. PackAtlas draws each glyph from the font texture into a temporary texture
 * pair, applies the outline and blur passes, and copies the result into the atlas. Init must run
 * first. RepackAtlas redoes the layout from scratch, and Release frees the GPU objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Handles glyph caching and atlas updating.
public class FontFilterAtlas : ScriptableObject
{
    /// <summary>
    /// MaxAtlasSize caps each side of the GPU texture in UpdateAtlasSize. InitFontAtlasSize is the
    /// starting side of the layout area, in font-texture pixels.
    /// </summary>
    private const int MaxAtlasSize = 2048;
    private const int InitFontAtlasSize = 128;

    /// <summary>
    /// Set once for all atlases by the static constructor: RGB565 when the device supports it as a
    /// render texture format, otherwise ARGB32.
    /// </summary>
    private static RenderTextureFormat _atlasFormat;
    private static Material _filterMaterial;

    private FilterParams _filterParams;
    private RenderTexture _atlas;
    private AtlasNode _root;
    /// <summary>
    /// The layout size (_fontAtlas*) is in font-texture pixels and holds the glyph nodes. The GPU
    /// size is that size divided by DownsampleFactor and sets the render texture's dimensions.
    /// </summary>
    private int _gpuAtlasWidth, _gpuAtlasHeight;
    private int _fontAtlasWidth, _fontAtlasHeight;
    private Dictionary<char, GlyphData> _glyphDataCache;
    private Texture _fontTexture;
    private GameObject _atlasListener;
    /// <summary>
    /// Growth step and direction used by ExtendAtlasSize. Both values persist in these fields
    /// across calls.
    /// </summary>
    private int _extent = 32;
    private bool _extendWidth = false;

    /// <summary>
    /// Shader pass indices of the Hidden/FontFilters material, passed to SetPass and Blit.
    /// </summary>
    private class Pass
    {
        public const int Copy = 0;
        public const int Outline = 1;
        public const int Blur = 2;
        public const int CopyAtlas = 3;
        public const int CopyInvert = 4;
    }

    /// <summary>
    /// Number of blur iterations. BlurFilter uses Medium.
    /// </summary>
    private class BlurQuality
    {
        public const int Low = 4;
        public const int Medium = 8;
        public const int High = 16;
    }

    static FontFilterAtlas()
    {
        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
        {
            _atlasFormat = RenderTextureFormat.RGB565;
        }
        else
        {
            _atlasFormat = RenderTextureFormat.ARGB32;
        }
    }

    /// <summary>
    /// The material is shared by every atlas and built lazily. Because a destroyed Unity object
    /// compares equal to null, the getter makes a new material after Release destroys it.
    /// </summary>
    private static Material FilterMaterial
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

    public RenderTexture Atlas
    {
        get { return this._atlas; }
    }

    private void ResetAtlasSize()
    {
        this._gpuAtlasWidth = 0;
        this._gpuAtlasHeight = 0;
        this._fontAtlasWidth = InitFontAtlasSize;
        this._fontAtlasHeight = InitFontAtlasSize;
    }

    /// <summary>
    /// The filtered size is the glyph's pixel size in the font texture plus FilterRadius on each
    /// side. For example, a uv width of 0.05 on a 256-pixel texture gives 12 (12.8 truncated), and
    /// a radius of 3 makes it 18. A character without char info is still cached, with zero size, so
    /// it is not looked up again. A repeated character in the text is added only once. The method
    /// returns whether anything was added.
    /// </summary>
    private bool UpdateGlyphCache(string text)
    {
        bool glyphAdded = false;
        foreach (var c in text)
        {
            if (char.IsWhiteSpace(c) == false && !this._glyphDataCache.ContainsKey(c))
            {
                var glyphData = new GlyphData(c);
                CharacterInfo charInfo;
                if (_filterParams.Font.GetCharacterInfo(c, out charInfo, _filterParams.FontSize, _filterParams.FontStyle))
                {
                    glyphData.FilteredWidth = (int) (charInfo.uv.width*_fontTexture.width) +
                                              _filterParams.FilterRadius*2;
                    // The absolute value keeps the height positive when the uv height is negative.
                    glyphData.FilteredHeight = (int) (Mathf.Abs(charInfo.uv.height)*_fontTexture.height) +
                                               _filterParams.FilterRadius*2;
                    glyphData.Flipped = charInfo.flipped;
                }
                else
                {
                    Debug.LogError("Can't find char info for " + c);
                }
                this._glyphDataCache.Add(c, glyphData);
                glyphAdded = true;
            }
        }

        return glyphAdded;
    }

    /// <summary>
    /// The order matters: layout can grow the area, the resize then creates a texture of the grown
    /// size, and packing draws into that texture.
    /// </summary>
    private void UpdateAtlas()
    {
        LayoutGlyphCache();
        ResizeAtlas();
        PackAtlas();
    }

    /// <summary>
    /// Builds the node tree on first use, sized by FitAtlasSize, and places every glyph that has no
    /// node yet.
    /// </summary>
    private void LayoutGlyphCache()
    {
        if (this._root == null)
        {
            FitAtlasSize();
            this._root = new AtlasNode(new Rect(0, 0, this._fontAtlasWidth, this._fontAtlasHeight));
        }
        // Largest first; glyphs placed by an earlier layout keep their node, and the atlas grows
        // until a new glyph fits.
        var glyphs = new List<GlyphData>(this._glyphDataCache.Values);
        glyphs.Sort(new GlyphDataSizeComparer());
        for (int i = glyphs.Count - 1; i >= 0; --i)
        {
            while (glyphs[i].AtlasNode == null)
            {
                // Insert ignores the position of this rect and uses only its size.
                glyphs[i].AtlasNode = this._root.Insert(new Rect(0, 0, glyphs[i].FilteredWidth, glyphs[i].FilteredHeight));
                if (glyphs[i].AtlasNode == null)
                {
                    // On failure, the layout area grows by one step, the GPU size follows, and the
                    // old tree is wrapped in the larger root before the insert is retried. The
                    // loop exits only when the glyph has a node.
                    ExtendAtlasSize();
                    UpdateAtlasSize();
                    this._root = this._root.Extend(new Rect(0, 0, this._fontAtlasWidth, this._fontAtlasHeight));
                }
            }
        }
        // Rects are fractions of the atlas, so all are set again after it grows.
        foreach (var glyphData in glyphs)
        {
            var rect = glyphData.AtlasNode.Rect;
            // Rect and NormalizedRect both get the node's position and size as fractions of the
            // layout area. For example, a node at x 64 in a 256-wide area gets x 0.25.
            glyphData.Rect = glyphData.NormalizedRect = new Rect(rect.x / this._fontAtlasWidth, rect.y / this._fontAtlasHeight,
                rect.width / this._fontAtlasWidth, rect.height / this._fontAtlasHeight);
        }
    }

    /// <summary>
    /// Draws every cached glyph in one mesh. Each quad takes its texture coordinates from the
    /// glyph's region of the font texture, and its vertices map that region onto the glyph's node
    /// in clip space, inset by FilterRadius.
    /// </summary>
    private void CopyGlyphs(RenderTexturePair rtPair)
    {
        // Padding and node position are expressed in font-texture uv units so they can be
        // subtracted from the glyph's uvs.
        float inverseTextureWidth = (float)_filterParams.FilterRadius/_fontTexture.width;
        float inverseTextureHeight = (float)_filterParams.FilterRadius / _fontTexture.height;
        float scaleX = (float)_fontAtlasWidth/_fontTexture.width;
        float scaleY = (float)_fontAtlasHeight /_fontTexture.height;
        System.Collections.Generic.List<Vector4> sourceUVs = new List<Vector4>();
        System.Collections.Generic.List<Vector4> inverseUVTransform = new System.Collections.Generic.List<Vector4>(); // offset, scale
        foreach (var pair in this._glyphDataCache)
        {
            GlyphData glyphData = pair.Value;
            CharacterInfo charInfo;
            if (_filterParams.Font.GetCharacterInfo(glyphData.Char, out charInfo, _filterParams.FontSize, _filterParams.FontStyle))
            {
                float inverseNodeX = glyphData.AtlasNode.Rect.x / _fontTexture.width;
                float inverseNodeY = glyphData.AtlasNode.Rect.y / _fontTexture.height;
                // The offset is the glyph's uv origin minus padding and node position. The scale
                // is the layout size relative to the font texture size.
                inverseUVTransform.Add(new Vector4(
                    charInfo.uv.xMin - inverseTextureWidth - inverseNodeX,
                    charInfo.uv.yMax - inverseTextureHeight - inverseNodeY,
                    scaleX,
                    scaleY));
                // The quad starts at uv.yMax and spans the absolute uv height.
                sourceUVs.Add(new Vector4(charInfo.uv.xMin, charInfo.uv.yMax, charInfo.uv.width, Mathf.Abs(charInfo.uv.height)));
            }
            else
            {
                Debug.LogError("Can't find char info for " + glyphData.Char);
                continue;
            }
            // Only glyphs with char info are marked. sourceUVs and inverseUVTransform grow
            // together, so index i below refers to the same glyph in both lists.
            glyphData.ExistsInAtlas = true;
        }

        // Combine copy quads into once pass with geometry and shader.
        Vector4 normalizedTexel = new Vector4(2.0f,
            2.0f,
            -1,
            -1);

        // Geometry.
        Vector3[] vertices = new Vector3[sourceUVs.Count*4];
        Vector2[] uv = new Vector2[sourceUVs.Count*4];
        int[] indices = new int[sourceUVs.Count*6];
        for (int i = 0; i < sourceUVs.Count; ++i)
        {
            Vector4 sourceUV = sourceUVs[i];
            Vector4 inverseTransform = inverseUVTransform[i];
            // Inverting the offset and scale gives vertex = 2*(uv - offset)/scale - 1. For
            // example, with padding 2, node x 40 and layout width 128, the glyph's left uv maps to
            // (42/128)*2-1 = -0.34375.
            Vector4 transform = new Vector4(
                normalizedTexel.x/inverseTransform.z,
                normalizedTexel.y/inverseTransform.w,
                -inverseTransform.x/inverseTransform.z*normalizedTexel.x + normalizedTexel.z,
                -inverseTransform.y/inverseTransform.w*normalizedTexel.y + normalizedTexel.w);

            uv[i*4 + 0] = new Vector2(sourceUV.x, sourceUV.y); //0,0
            uv[i*4 + 1] = new Vector2(sourceUV.x + sourceUV.z, sourceUV.y); //1,0
            uv[i*4 + 2] = new Vector2(sourceUV.x + sourceUV.z, sourceUV.y + sourceUV.w); //1,1
            uv[i*4 + 3] = new Vector2(sourceUV.x, sourceUV.y + sourceUV.w); //0,1

            for (int j = 0; j < 4; ++j)
            {
                vertices[i*4 + j].x = uv[i*4 + j].x*transform.x + transform.z;
                vertices[i*4 + j].y = uv[i*4 + j].y*transform.y + transform.w;
            }

            // Each quad is two triangles: 0-1-2 and 0-2-3.
            indices[i*6 + 0] = i*4 + 0;
            indices[i*6 + 1] = i*4 + 1;
            indices[i*6 + 2] = i*4 + 2;
            indices[i*6 + 3] = i*4 + 0;
            indices[i*6 + 4] = i*4 + 2;
            indices[i*6 + 5] = i*4 + 3;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = indices;

        // The mesh is drawn with an identity matrix into the first texture of the pair. With Inner
        // set, the target is cleared to cyan and the inverting copy pass is used.
        RenderTexture.active = rtPair.First;
        GL.Clear(false, true, this._filterParams.Inner ? Color.cyan : Color.clear);
        FilterMaterial.mainTexture = this._fontTexture;
        FilterMaterial.SetPass(this._filterParams.Inner ? Pass.CopyInvert : Pass.Copy);
        Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
        UnityEngine.Object.DestroyImmediate(mesh);
    }

    private void PackAtlas()
    {
        // Render to pair of textures
        RenderTexturePair rtPair = new RenderTexturePair();
        // The temporary pair matches the GPU atlas size, which is why packing runs after
        // ResizeAtlas.
        rtPair.Create(_atlas.width, _atlas.height, _atlasFormat);
        // Each filter writes Second from First and then swaps, so First holds the latest result.
        // The finally block resets the render target and frees the pair even if a pass throws.
        try
        {
            CopyGlyphs(rtPair);
            if (_filterParams.OutlineRadius > 0)
            {
                OutlineFilter(rtPair);
            }
            if (_filterParams.BlurRadius > 0)
            {
                BlurFilter(rtPair);
            }
            FilterMaterial.SetVector("_Offset", new Vector4(0, 0, 1, 1));
            RenderTexture.active = _atlas;
            GL.Clear(false, true, Color.clear);
            // The final pass copies the filtered result into the persistent atlas.
            Graphics.Blit(rtPair.First, this._atlas, FilterMaterial, Pass.CopyAtlas);
        }
        finally
        {
            RenderTexture.active = null;
            rtPair.Release();
        }
    }

    /// <summary>
    /// Grows the layout area until it is strictly larger than the sum of filtered glyph areas, then
    /// derives the GPU size. For example, 20000 square pixels of glyphs grow 128x128 (16384) to
    /// 128x192 (24576). Packing can still fail afterwards; LayoutGlyphCache handles that by growing
    /// further.
    /// </summary>
    private void FitAtlasSize()
    {
        int area = 0;
        foreach (GlyphData glyphData in this._glyphDataCache.Values)
        {
            area += glyphData.FilteredWidth * glyphData.FilteredHeight;
        }

        while (area >= _fontAtlasWidth*_fontAtlasHeight)
        {
            ExtendAtlasSize();
        }
        UpdateAtlasSize();
    }

    /// <summary>
    /// Growth alternates direction. A square area doubles the step and grows its height, and a
    /// height of twice the width switches to growing the width until the area is square again.
    /// Starting from 128x128 with step 32, the sizes are 128x192, 128x256, 192x256, 256x256, and
    /// then, with step 128, 256x384.
    /// </summary>
    private void ExtendAtlasSize()
    {
        if (this._fontAtlasHeight == 2 * this._fontAtlasWidth)
        {
            _extendWidth = true;
        }
        else if (_fontAtlasHeight == this._fontAtlasWidth)
        {
            _extent *= 2;
            _extendWidth = false;
        }
        if (_extendWidth == false)
        {
            this._fontAtlasHeight += _extent;
        }
        else
        {
            this._fontAtlasWidth += _extent;    
        }
    }

    /// <summary>
    /// Divides the layout size by DownsampleFactor using integer division. If the height exceeds
    /// 2048, it is clamped and the width is halved. The width is checked only when the height is in
    /// range. Returns whether a clamp happened.
    /// </summary>
    private bool UpdateAtlasSize()
    {
        bool rightAngle = false;
        this._gpuAtlasWidth = _fontAtlasWidth/_filterParams.DownsampleFactor;
        this._gpuAtlasHeight = _fontAtlasHeight/_filterParams.DownsampleFactor;
        if (_gpuAtlasHeight > MaxAtlasSize)
        {
            rightAngle = true;
            _gpuAtlasHeight = MaxAtlasSize;
            _gpuAtlasWidth /= 2;
            Debug.LogWarning("Font filter atlas height more than " + MaxAtlasSize);
        }
        else if (_gpuAtlasWidth > MaxAtlasSize)
        {
            rightAngle = true;
            _gpuAtlasWidth = MaxAtlasSize;
            _gpuAtlasHeight /= 2;
            Debug.LogWarning("Font filter atlas width more than " + MaxAtlasSize);
        }
        return rightAngle;
    }

    private void ResizeAtlas()
    {
        // Keeps the current texture when its size already matches, so new glyphs that don't grow
        // the layout reuse it.
        if (this._atlas != null && this._atlas.width == this._gpuAtlasWidth && this._atlas.height == this._gpuAtlasHeight)
        {
            return;
        }

        UnityEngine.Object.DestroyImmediate(this._atlas);
        // Created with no depth buffer. The name records the font, style and size.
        this._atlas = new RenderTexture(this._gpuAtlasWidth, this._gpuAtlasHeight, 0, _atlasFormat);
        this._atlas.name = "FontFilterAtlas."
            + this._filterParams.Font.name + "."
            + this._filterParams.FontStyle + "."
            + this._filterParams.FontSize;
    }

    private void OutlineFilter(RenderTexturePair rtPair)
    {
        // The w component passes the inverse downsample factor to the shader. RoundOutline
        // replaces x and y with 0.1 and 0.3.
        Vector4 outlineParams = new Vector4(1f, 1f, 1f, _filterParams.InvertDownsampleFactor);
        if (_filterParams.RoundOutline)
        {
            outlineParams.x = 0.1f;
            outlineParams.y = 0.3f;
        }

        FilterMaterial.SetVector("_OutlineParams", outlineParams);
        // Runs one Outline pass per unit of OutlineRadius, ping-ponging between the two textures
        // of the pair.
        for (int i = 0; i < _filterParams.OutlineRadius; ++i)
        {
            RenderTexture.active = rtPair.Second;
            GL.Clear(false, true, Color.clear);
            Graphics.Blit(rtPair.First, rtPair.Second, FilterMaterial, Pass.Outline);

            rtPair.Swap();
        }
    }

    private void BlurFilter(RenderTexturePair rtPair)
    {
        FilterMaterial.SetVector("_Strength", new Vector4(1f, 1f, 1f, 1f));

        const int quality = BlurQuality.Medium;
        // Offsets grow linearly over eight passes. For example, BlurRadius 4 with an inverse
        // downsample factor of 1 gives 0.5, 1.0, and so on up to 4.0.
        float offsetStep = (float)this._filterParams.BlurRadius/quality;
        float offset = offsetStep*this._filterParams.InvertDownsampleFactor;
        for (int i = 0; i < quality; ++i)
        {
            FilterMaterial.SetVector("_BlurOffsets", new Vector4(offset, offset, 0, 0));
            // Every pass uses strength 1 except the last, which applies BlurStrength.
            if (i == quality - 1)
            {
                FilterMaterial.SetVector("_Strength", new Vector4(_filterParams.BlurStrength, _filterParams.BlurStrength,
                    _filterParams.BlurStrength, _filterParams.BlurStrength));
            }
            RenderTexture.active = rtPair.Second;
            GL.Clear(false, true, Color.clear);
            Graphics.Blit(rtPair.First, rtPair.Second, FilterMaterial, Pass.Blur);
            rtPair.Swap();

            offset += offsetStep*_filterParams.InvertDownsampleFactor;
        }
    }

    private void OnDisable()
    {
        Release();
    }

    /// <summary>
    /// Runs only in play mode and only once per atlas. It finds or creates a hidden parent object
    /// that survives scene loads, then adds a child whose LostDeviceWatcher points back at this
    /// atlas.
    /// </summary>
    private void AttachAtlasListener()
    {
        if (this._atlasListener == null && Application.isPlaying)
        {
            var atlasListeners = GameObject.Find("__AtlasListeners");
            if (atlasListeners == null)
            {
                atlasListeners = new GameObject("__AtlasListeners");
                atlasListeners.hideFlags = HideFlags.HideInHierarchy;
                GameObject.DontDestroyOnLoad(atlasListeners);
            }
            this._atlasListener = new GameObject("Listener");
            this._atlasListener.transform.parent = atlasListeners.transform;
            var lostDeviceWatcher = this._atlasListener.AddComponent<LostDeviceWatcher>();
            lostDeviceWatcher.FontFilterAtlas = this;
            GameObject.DontDestroyOnLoad(this._atlasListener);
        }
    }

    /// <summary>
    /// Must run before Add or GetGlyphData, which use the cache created here. Glyphs are read from
    /// the font material's main texture.
    /// </summary>
    public void Init(FilterParams filterParams)
    {
        this._filterParams = filterParams;
        this._fontTexture = this._filterParams.Font.material.mainTexture;
        this._glyphDataCache = new Dictionary<char, GlyphData>();
        this.ResetAtlasSize();
        this.hideFlags = HideFlags.HideAndDontSave;
        AttachAtlasListener();
    }

    /// <summary>
    /// Rebuilds the atlas only when the text brought at least one new glyph.
    /// </summary>
    public void Add(string text)
    {
        if (this.UpdateGlyphCache(text))
        {
            this.UpdateAtlas();
        }
    }

    /// <summary>
    /// A missing character logs a warning and returns a new '#' entry that is not stored and has no
    /// node or size.
    /// </summary>
    public GlyphData GetGlyphData(char c)
    {
        GlyphData glyphData = null;
        if (!this._glyphDataCache.TryGetValue(c, out glyphData))
        {
            Debug.LogWarning(string.Format("Can't find glyph data for character {0}. Update glyph set.", c));
            return new GlyphData('#');
        }
        return glyphData;
    }

    /// <summary>
    /// The filter material is shared, so destroying it here also affects other atlases until the
    /// getter rebuilds it.
    /// </summary>
    public void Release()
    {
        _root = null;
        UnityEngine.Object.DestroyImmediate(this._atlas);
        UnityEngine.Object.DestroyImmediate(_filterMaterial);
        if (Application.isPlaying && this._atlasListener != null)
        {
            UnityEngine.Object.DestroyImmediate(this._atlasListener);
        }
    }

    /// <summary>
    /// Lays every glyph out again from an empty root, then renders the atlas.
    /// </summary>
    public void RepackAtlas()
    {
        // Dropping the root makes LayoutGlyphCache size the area again from the total glyph area.
        // Clearing each node is also needed, because the layout loop places only glyphs whose node
        // is null.
        this._root = null;
        foreach (var glyphData in this._glyphDataCache.Values)
        {
            glyphData.AtlasNode = null;
        }
        this.UpdateAtlas();
    }
}
