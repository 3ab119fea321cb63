/*
 * Keeps one manager instance, which shares a FontFilter among all UILabels that ask for settings
 * forming an equal search key. It tracks the relation in both directions: filter to labels, and
 * label to filter. When a label switches filters or is released, it is unlinked, and a filter with
 * no labels left is removed from the cache and released. In the editor, the instance is replaced
 * whenever play mode changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Handles FontFilter instances creation and release.
public class FontFilterManager : ScriptableObject
{
    private static FontFilterManager _instance;
    private static Material _material;
    private static bool _playMode;

    private Dictionary<FontFilter, LinkedList<UILabel>> _filterLabels;
    private Dictionary<UILabel, FontFilter> _labelFilter;
    private Dictionary<FilterParams.SearchKey, FontFilter> _fontFilterCache;

    /// <summary>
    /// A single key object is reused for every lookup to avoid allocating. FontFilterFindOrCreate
    /// stores a copy because each later Init call mutates this object.
    /// </summary>
    private static FilterParams.SearchKey searchKey = new FilterParams.SearchKey();

    /// <summary>
    /// The shared material is built lazily and rebuilt if it has been destroyed.
    /// </summary>
    public static Material Material
    {
        get
        {
            if (_material == null)
            {
                _material = new Material(Shader.Find("Hidden/Font"));
                _material.hideFlags = HideFlags.HideAndDontSave;
            }
            return _material;
        }
    }
    /// <summary>
    /// In the editor, switching between edit and play mode releases and destroys the old manager,
    /// so each mode gets its own.
    /// </summary>
    public static FontFilterManager Manager
    {
        get
        {
            if (Application.isEditor && Application.isPlaying != _playMode && _instance != null)
            {
                _instance.Release();
                DestroyImmediate(_instance);
                _instance = null;
                _playMode = Application.isPlaying;
            }
            if (_instance == null)
            {
                _instance = CreateInstance<FontFilterManager>();
                _instance.hideFlags = HideFlags.HideAndDontSave;
                _playMode = Application.isPlaying;
            }
            return _instance;
        }
    }

    private Dictionary<FilterParams.SearchKey, FontFilter> FontFilterCache
    {
        get
        {
            if (_fontFilterCache == null)
            {
                _fontFilterCache = new Dictionary<FilterParams.SearchKey, FontFilter>();
            }
            return _fontFilterCache;
        }
    }

    private Dictionary<FontFilter, LinkedList<UILabel>> FilterLabels
    {
        get
        {
            if (_filterLabels == null)
            {
                _filterLabels = new Dictionary<FontFilter, LinkedList<UILabel>>();
            }
            return _filterLabels;
        }
    }

    private Dictionary<UILabel, FontFilter> LabelFilter
    {
        get
        {
            if (_labelFilter == null)
            {
                _labelFilter = new Dictionary<UILabel, FontFilter>();
            }
            return _labelFilter;
        }
    }

    private FontFilter FontFilterFindOrCreate(FilterParams.SearchKey searchKey)
    {
        FontFilter fontFilter = null;
        if (!FontFilterCache.TryGetValue(searchKey, out fontFilter))
        {
            // The key is copied before it becomes a dictionary key and filter params, since the
            // caller's key is the shared static one.
            searchKey = searchKey.CreateCopy();
            fontFilter = new FontFilter(_instance);
            fontFilter.FilterParams = new FilterParams(searchKey);
            FontFilterCache.Add(searchKey, fontFilter);
        }

        return fontFilter;
    }

    /// <summary>
    /// A new label is linked to its filter in both maps. A label moving to another filter is first
    /// unlinked from the old one, which can release that filter. Asking for the same filter again
    /// changes nothing.
    /// </summary>
    private void UpdateRelations(UILabel label, FontFilter fontFilter)
    {
        FontFilter fontFilterOld = null;
        if (!LabelFilter.TryGetValue(label, out fontFilterOld))
        {
            LabelFilter.Add(label, fontFilter);
            if (!FilterLabels.ContainsKey(fontFilter))
            {
                FilterLabels.Add(fontFilter, new LinkedList<UILabel>());
            }
            FilterLabels[fontFilter].AddLast(label);
        }
        else if (fontFilter != fontFilterOld)
        {
            TryReleaseFontFilter(label, fontFilterOld);
            // TryReleaseFontFilter removed the label from LabelFilter, so this assignment adds it
            // back.
            LabelFilter[label] = fontFilter;
            if (!FilterLabels.ContainsKey(fontFilter))
            {
                FilterLabels.Add(fontFilter, new LinkedList<UILabel>());
            }
            FilterLabels[fontFilter].AddLast(label);
        }
    }

    /// <summary>
    /// Drops the label from both maps and releases the filter once no label uses it.
    /// </summary>
    private void TryReleaseFontFilter(UILabel label, FontFilter fontFilter)
    {
        var list = FilterLabels[fontFilter];
        list.Remove(label);
        LabelFilter.Remove(label);

        if (list.Count == 0)
        {
            ReleaseFontFilter(fontFilter);
        }
    }

    private void ReleaseFontFilter(FontFilter fontFilter)
    {
        FontFilterCache.Remove(fontFilter.FilterParams.Key);
        FilterLabels.Remove(fontFilter);
        fontFilter.Release();
    }

    private void Release()
    {
        foreach (var fontFilter in FontFilterCache.Values)
        {
            fontFilter.Release();
        }
    }

    /// <summary>
    /// Clearing the static field lets the Manager getter create a fresh instance.
    /// </summary>
    private void OnDestroy()
    {
        Release();
        _instance = null;
    }

    private void OnDisable()
    {
        Release();
        _instance = null;
    }

    /// <summary>
    /// Returns the filter for these settings, creating it if needed, and records that the label
    /// uses it.
    /// </summary>
    public FontFilter GetFontFilter(UILabel label, Font font, FontStyle style, int fontSize,
        int blurRadius, int outlineRadius, bool roundOutline,
        float blurStrength, bool inner,
        Vector2 shadowOffset)
    {
        if (label == null)
        {
            Debug.LogError("Null argument exception");
        }

        searchKey.Init(font,
            style,
            fontSize,
            blurRadius,
            outlineRadius,
            roundOutline,
            blurStrength,
            inner,
            shadowOffset);
        var fontFilter = FontFilterFindOrCreate(searchKey);
        UpdateRelations(label, fontFilter);
        return fontFilter;
    }

    /// <summary>
    /// Throws on a null label. A label with no filter is ignored.
    /// </summary>
    public void ReleaseFontFilter(UILabel label)
    {
        if (label == null)
        {
            throw new ArgumentNullException();
        }

        if (!LabelFilter.ContainsKey(label))
            return;

        var fontFilter = LabelFilter[label];
        TryReleaseFontFilter(label, fontFilter);
    }
}
