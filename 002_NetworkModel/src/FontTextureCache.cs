/*
 * Keeps one Entry per font that remembers which character, size and style combinations were
 * already requested. Font.RequestCharactersInTexture is called only when a string contains
 * something new. An entry forgets everything when Unity rebuilds its font's texture. Each lookup
 * also prunes entries whose fonts have been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

// Watch on font texture recreation.
// We should clear requested character cache in this case.
public class FontTextureCache
{
    public class Entry
    {
        private Font _font;
        private HashSet<int> _cache = new HashSet<int>();

        public Entry(Font font)
        {
            _font = font;
            Font.textureRebuilt += OnTextureRebuild;
        }

        public void RequestCharactersInTexture(string glyphs, int size, FontStyle fontStyle)
        {
            // The style is packed into bits 30 and up, the size into bits 24 and up, and the
            // character into the low bits. For example, bold (1) at size 12 for 'A' gives
            // 0x4C000041.
            int styleSizeMask = (((int) fontStyle << 24) << 6) | (size << 24);
            bool cacheUpdated = false;
            foreach (var ch in glyphs)
            {
                int key = styleSizeMask | ch;
                if (!this._cache.Contains(key))
                {
                    this._cache.Add(key);
                    cacheUpdated = true;
                }
            }

            // Any new character triggers a request for the whole string.
            if (cacheUpdated)
            {
                _font.RequestCharactersInTexture(glyphs, size, fontStyle);
            }
        }

        /// <summary>
        /// The rebuild event is static and fires for any font, so only this entry's own font clears
        /// the cache.
        /// </summary>
        private void OnTextureRebuild(Font font)
        {
            if (this._font == font)
            {
                this._cache.Clear();
            }
        }
    }

    private static Dictionary<Font, Entry> _cache = new Dictionary<Font, Entry>();

    public static Entry GetOrCreateForFont(Font font)
    {
        Entry result = null;
        if (!_cache.TryGetValue(font, out result))
        {
            result = new Entry(font);
            _cache.Add(font, result);
        }

        // Search for released fonts.
        bool someFontIsNull = false;
        // Destroyed fonts compare equal to null through Unity's overload. The dictionary is
        // rebuilt without them instead of being changed during enumeration.
        foreach (var cacheEntry in _cache)
        {
            if (cacheEntry.Key == null)
            {
                someFontIsNull = true;
                break;
            }
        }

        // Remove invalid font and entry.
        if (someFontIsNull)
        {
            Dictionary<Font, Entry> newCache = new Dictionary<Font, Entry>();
            foreach (var cacheEntry in _cache)
            {
                if (cacheEntry.Key != null)
                {
                    newCache.Add(cacheEntry.Key, cacheEntry.Value);
                }
            }
            _cache = newCache;
        }

        return result;
    }
}
