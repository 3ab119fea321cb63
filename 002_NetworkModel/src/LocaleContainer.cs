/*
 * Keeps one persistent instance that swaps source text for translated text. `keys` holds the
 * source strings and `str2key` maps each text to its index. Each `Locale.translates` list lines up
 * with `keys` by index, and `current` points at the selected list. `Process` looks up a text and
 * returns the entry at the same index, or falls back to the key text. `Init` builds the index,
 * keeps the object across scene loads and either builds a debug locale or selects the configured
 * language.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using NetworkModel;


public class LocaleContainer : MonoBehaviour
{
    /// <summary>
    /// The values are powers of two, so several fonts can be combined in `Key.fontMask`.
    /// </summary>
    public enum Font {
        HandelGothicBT = 1,
        HandelGothicBT_Italic = 2,
        kalinga = 4,
        kalingab = 8,
        LegacyFont = 16,
    }

    public enum Lang
    {
        None,
        ENG,
        RUS,
        ITA,
        POR,
        GER,
        SPA,
        FRE,
        ESP_USA,

        TRICOLOR,

        BACK_TO_KEY = 31
    }

    [Serializable]
    public class Locale
    {
        public string lang;
        /// <summary>
        /// `BACK_TO_KEY` means this locale uses its own `translates` list. Any other value sends
        /// `SelectLang` to that language's entry instead.
        /// </summary>
        public Lang mappingOf = Lang.BACK_TO_KEY;
        public List<string> translates = new List<string>();
    }

    [Serializable]
    public class Key
    {
        public int fontMask;
        public string text;
        public string source;
        public bool toTranslate;
    }

    public bool debugMode;
    public Lang lang;

    public List<Key> keys = new List<Key>();
    public List<Locale> translation = new List<Locale>();
    public bool disable;
    public List<string> resoledKeys = new List<string>();
    [HideInInspector]
    public List<string> fonts = new List<string>();

    /// <summary>
    /// When two keys share the same text, the later index wins, because `UpdateContainer`
    /// overwrites.
    /// </summary>
    Dictionary<string, int> str2key = new Dictionary<string, int>();

    /// <summary>
    /// The substring checks run in order, and any name that matches none of them gets
    /// `HandelGothicBT`. `LegacyFont` is never returned.
    /// </summary>
    public static Font Name2Font(string name)
    {
        if (name.Contains("HandelGothicBT SDF Italic"))
            return Font.HandelGothicBT_Italic;
        if (name.Contains("HandelGothicBT SDF Normal"))
            return Font.HandelGothicBT;
        if (name.Contains("kalinga SDF"))
            return Font.kalinga;
        if (name.Contains("kalingab SDF"))
            return Font.kalingab;
        return Font.HandelGothicBT;
    }

    List<string> current = null;
    private static LocaleContainer _instance;

    private Lang currLang = Lang.None;

    public Lang Current {
        get { 
            return currLang; 
        }
    }

    public static LocaleContainer Instance {
        get { 
            return _instance; 
        }
    }

    void Awake()
    {
        // A second container removes only its own component and leaves its GameObject in place.
        if (_instance != null)
        {
            Debug.LogError("Duplicated LocaleContainer");
            Destroy(this);
            return;
        }
        Init();
    }

    private void Init()
    {
        // A disabled container is destroyed before `_instance` is set, so `Instance` stays null
        // and `Process` hands text back unchanged.
        if (disable)
        {
            Destroy(this);
            return;
        }
        UpdateContainer(str2key);
        current = null;
        DontDestroyOnLoad(gameObject);
        _instance = this;

        if (debugMode)
        {
            // Builds markers that keep the placeholders. Key 5 with text "Hello {0} {1}" becomes
            // "dbg_5{0}{1}". The scan stops at the first missing number, so "{0} {2}" keeps only
            // "{0}".
            var dbg = new Locale { lang = "dbg" };
            for (int i = 0; i < keys.Count; i++)
            {
                var s = "dbg_" + i;
                for (int k = 0; keys[i].text.Contains("{" + k + "}"); k++)
                {
                    s += "{" + k + "}";
                }
                dbg.translates.Add(s);
            }
            translation.Add(dbg);
            current = dbg.translates;
        }
        else if (lang != Lang.None)
        {
            SelectLang(lang);
        }
    }

    public void SelectUserLang(Profile profile) {
        // A stored 0 counts as no choice. It is written back into the profile as `TRICOLOR` before
        // selecting.
        if ( profile.LangSelected == 0 )
            profile.LangSelected = (int)Lang.TRICOLOR;
        SelectLang((Lang)profile.LangSelected);
    }

    /// <summary>
    /// Returns an empty string when the Java bridge call throws, and logs the exception.
    /// </summary>
    static string GetCuntry(){
        try{
            AndroidJavaClass proxyActivityClass = new AndroidJavaClass("com.selsario.unitybridge.ProxyActivity");
            return proxyActivityClass.CallStatic<string>("GetCountry");
        }catch(Exception e){
            Debug.LogException(e);
        }
        return string.Empty;
    }

    public void UpdateContainer(Dictionary<string, int> _str2key)
    {
        var len = keys.Count;
        _str2key.Clear();
        for (int i = 0; i < len; i++)
        {
            _str2key[keys[i].text] = i;
        }
    }

    /// <summary>
    /// Matches the enum's name against each `Locale.lang`. `currLang` is set before the search, so
    /// a second call with the same value returns false. After following a mapping it is set back to
    /// the matched value. The method returns true only once a `translates` list has been chosen.
    /// </summary>
    public bool SelectLang(Lang lang)
    {
      
      lang = Lang.TRICOLOR;
        if(lang == currLang)
            return false;
        currLang = lang;

        var l = lang.ToString();
        for (int i = 0; i < translation.Count; i++)
        {
            if (translation[i].lang.CompareTo(l) == 0)
            {
                if (translation[i].mappingOf != Lang.BACK_TO_KEY)
                {
                    var v = SelectLang(translation[i].mappingOf);
                    currLang = lang;
                    return v;
                }
                else
                {
                    current = translation[i].translates;
                    return true;
                }
            }
        }
        Debug.Log("Unknown lang " + lang);
        return false;
    }

    /// <summary>
    /// Returns true only for a known text with a non-empty translation. In every other case
    /// `result` is left as it was. `current` needs an entry for every key index.
    /// </summary>
    public static bool Process(string text, ref string result)
    {
        if (text == null || Instance == null)
            return false;
        int index;
        if (_instance.str2key.TryGetValue(text, out index))
        {
            if (_instance.current == null)
                return false;
            if (_instance.current[index] != null && _instance.current[index].Length > 0)
            {
                result = _instance.current[index];
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Falls back in order: unknown text comes back as given, no selected list gives the key text,
    /// and an empty translation gives the key text.
    /// </summary>
    public static string Process(string text)
    {
        if (text == null || Instance == null)
            return text;

        int index;
        if (_instance.str2key.TryGetValue(text, out index))
        {
            return _instance.current == null
                ? _instance.keys[index].text
                : (_instance.current[index] != null && _instance.current[index].Length > 0
                    ? _instance.current[index]
                    : _instance.keys[index].text);
        }
        return text;
    }
}
