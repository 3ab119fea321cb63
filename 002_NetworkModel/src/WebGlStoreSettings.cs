/*
 * ScriptableObject singleton for the WebGL store server. It is loaded lazily from
 * Resources/WebGlServer/WebGlServerSettingss, or created blank when the asset is absent. It
 * supplies the production address, the poll delay in seconds for each delay type, the length of
 * Fast mode and the after-purchase delay values. Load runs once, when the singleton is first
 * obtained, and turns the serialized list of delay entries into a lookup dictionary.
 */
using Soomla.Store;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One inspector-editable row mapping a delay type to its poll interval in seconds.
/// </summary>
[Serializable]
public class WebGlDelaySecondsByType
{
    public SoomlaStoreWebGlLoaderCircleUpdateDelay delayType;
    public float seconds;
}

public class WebGlServerSettings : ScriptableObject
{
    public string ServerAddr
    {
        get { return productionAddr; }
    }

    const string AssetName = "WebGlServerSettingss";
    const string soomSettingsPath = "Resources";
    const string soomSettingsAssetExtension = ".asset";
    const string subSettingsFolder = "WebGlServer";

    static WebGlServerSettings _instance;

    [SerializeField] string productionAddr;
    [SerializeField] string testAddr;

    /// <summary>
    /// Serialized source of delaySecondsByTypeDict; edit this list, since Unity does not serialize
    /// the dictionary.
    /// </summary>
    [SerializeField] List<WebGlDelaySecondsByType> delaySecondsByTypeList;
    Dictionary<SoomlaStoreWebGlLoaderCircleUpdateDelay, float> delaySecondsByTypeDict;
    [SerializeField] float forceUpdateLengthSeconds;

    [SerializeField] float delayAfterPurchase;
    [SerializeField] int forcedDelayCountAfterPurchase;

    public static WebGlServerSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                if (_instance == null)
                {
                    _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as WebGlServerSettings;
                    if (_instance == null)
                    {
                        _instance = CreateInstance<WebGlServerSettings>();
                    }
                }
                _instance.Load();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Uses the dictionary indexer, so a type missing from the list throws KeyNotFoundException
    /// rather than returning a default.
    /// </summary>
    public float GetDelaySecondsByDelayType(SoomlaStoreWebGlLoaderCircleUpdateDelay delayType)
    {
        return delaySecondsByTypeDict[delayType];
    }

    /// <summary>
    /// Reads through Instance, so these properties return the singleton's values whichever object
    /// they are called on.
    /// </summary>
    public float ForceUpdateLengthSeconds
    {
        get { return Instance.forceUpdateLengthSeconds; }
    }

    public float DelayAfterPurchase
    {
        get { return Instance.delayAfterPurchase; }
    }

    public int ForcedDelayAfterPurchase
    {
        get { return Instance.forcedDelayCountAfterPurchase; }
    }

    /// <summary>
    /// Rebuilds the lookup from scratch, and when a type appears more than once the first entry
    /// wins. Example: Normal 10, Fast 2, Normal 5 gives Normal 10 and Fast 2.
    /// </summary>
    void Load()
    {
        delaySecondsByTypeDict = new Dictionary<SoomlaStoreWebGlLoaderCircleUpdateDelay, float>();
        foreach(var wGlDelaySecondsByTime in delaySecondsByTypeList)
        {
            if (delaySecondsByTypeDict.ContainsKey(wGlDelaySecondsByTime.delayType))
            {
                continue;
            }

            delaySecondsByTypeDict.Add(wGlDelaySecondsByTime.delayType, wGlDelaySecondsByTime.seconds);
        }
    }
}
