/*
 * Wraps a SearchKey that describes a font and its blur, outline and shadow settings. The
 * constructor derives from it, once, the pixel margins and the downsample factor used when
 * filtering glyphs. The other properties forward to the key, so the key must not be re-initialised
 * after a FilterParams is built, or the derived values stop matching it. SearchKey also serves as
 * a lookup key, with value equality and a hash cached at Init.
 */
using UnityEngine;



public class FilterParams
{
    public const int BlurExtend = 4;
    public const int Padding = 2;


    SearchKey _key;
    FontTextureCache.Entry _fontTextureCache;


    public FilterParams(SearchKey key)
    {
        _key = key;

        _fontTextureCache = FontTextureCache.GetOrCreateForFont(Font);

        // Example: BlurRadius 5 rounds up to 8, whose base-2 log is 3, which rounds up to the
        // power of two 4; a radius of 0 or 1 keeps a factor of 1.
        DownsampleFactor = BlurRadius > 1
            ? Mathf.NextPowerOfTwo((int)Mathf.Log(Mathf.NextPowerOfTwo(BlurRadius), 2))
            : 1;
        InvertDownsampleFactor = 1f / DownsampleFactor;
        // Example: BlurRadius 5, OutlineRadius 1 and factor 4 give 5*4 + 1 + 2 + 4 = 27; without
        // an outline the factor is not added.
        Extend = BlurRadius * BlurExtend + OutlineRadius + Padding +
                 (OutlineRadius > 0 ? DownsampleFactor : 0);
        // Only inner shadows widen the margin; an offset of (3, 4) adds 5, and FilterRadius is the
        // sum of both margins.
        ShadowExtend = Inner ? Mathf.CeilToInt(ShadowOffset.magnitude) : 0;
        FilterRadius = Extend + ShadowExtend;
    }

    public SearchKey Key
    {
        get { return _key; }
    }

    public Font Font
    {
        get { return _key.Font; }
    }

    public FontStyle FontStyle
    {
        get { return _key.FontStyle; }
    }

    public int FontSize
    {
        get { return _key.FontSize; }
    }

    public int BlurRadius
    {
        get { return _key.BlurRadius; }
    }

    public int OutlineRadius
    {
        get { return _key.OutlineRadius; }
    }

    public bool RoundOutline
    {
        get { return _key.RoundOutline; }
    }

    public float BlurStrength
    {
        get { return _key.BlurStrength; }
    }

    public bool Inner
    {
        get { return _key.Inner; }
    }

    public Vector4 ShadowOffset
    {
        get { return _key.ShadowOffset; }
    }

    public int FilterRadius { get; private set; }

    public int ShadowExtend { get; private set; }

    public int Extend { get; private set; }

    public int DownsampleFactor { get; private set; }

    public float InvertDownsampleFactor { get; private set; }


    public void RequestCharactersInTexture(string glyphs, int size, FontStyle fontStyle)
    {
        _fontTextureCache.RequestCharactersInTexture(glyphs, size, fontStyle);
    }

    public class SearchKey
    {
        int _hashCode;

        public SearchKey()
        {
        }

        public void Init(Font font, FontStyle style, int fontSize, int blurRadius, int outlineRadius, bool roundOutline,
            float blurStrength, bool inner, Vector2 shadowOffset)
        {
            Font = font;
            FontStyle = style;
            FontSize = fontSize;
            BlurRadius = blurRadius;
            OutlineRadius = outlineRadius;
            RoundOutline = roundOutline;
            BlurStrength = blurStrength;
            Inner = inner;
            ShadowOffset = shadowOffset;
            // Font must not be null here, since its hash is taken. The XOR of all fields is cached
            // so GetHashCode stays cheap, and equal keys always get equal hashes because Equals
            // compares the same fields.
            _hashCode = Font.GetHashCode() ^ (int) FontStyle ^ FontSize ^ BlurRadius ^ OutlineRadius ^
                        RoundOutline.GetHashCode() ^ BlurStrength.GetHashCode() ^ Inner.GetHashCode() ^
                        ShadowOffset.GetHashCode();
        }

        /// <summary>
        /// Returns an independent key with the same values and cached hash, so this instance can be
        /// Init'ed again without changing the copy.
        /// </summary>
        public SearchKey CreateCopy()
        {
            return new SearchKey
            {
                Font = Font,
                FontStyle = FontStyle,
                FontSize = FontSize,
                BlurRadius = BlurRadius,
                OutlineRadius = OutlineRadius,
                RoundOutline = RoundOutline,
                BlurStrength = BlurStrength,
                Inner = Inner,
                ShadowOffset = ShadowOffset,
                _hashCode = _hashCode
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is SearchKey))
            {
                return false;
            }

            var lhs = (SearchKey) obj;
            return Font == lhs.Font && FontStyle == lhs.FontStyle && FontSize == lhs.FontSize &&
                   BlurRadius == lhs.BlurRadius
                   && OutlineRadius == lhs.OutlineRadius && RoundOutline == lhs.RoundOutline &&
                   BlurStrength == lhs.BlurStrength && Inner == lhs.Inner
                   && ShadowOffset == lhs.ShadowOffset;
        }


        public override int GetHashCode()
        {
            return _hashCode;
        }


        public Font Font { get; private set; }

        public FontStyle FontStyle { get; private set; }

        public int FontSize { get; private set; }

        public int BlurRadius { get; private set; }

        public int OutlineRadius { get; private set; }

        public bool RoundOutline { get; private set; }

        public float BlurStrength { get; private set; }

        public bool Inner { get; private set; }

        public Vector4 ShadowOffset { get; private set; }
    }
}
