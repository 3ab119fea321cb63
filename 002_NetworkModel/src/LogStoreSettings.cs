/*
 * ScriptableObject holding the log-store server addresses. It is loaded lazily as a singleton from
 * Resources/LogStoreServer/LogStoreServerSettingss, or created blank when no such asset exists.
 * ServerAddr always returns the serialized productionAddr value.
 */
using UnityEngine;

public class LogStoreSettings : ScriptableObject
{
    public string ServerAddr
    {
        get { return productionAddr; }
    }

    const string AssetName = "LogStoreServerSettingss";
    const string soomSettingsPath = "Resources";
    const string soomSettingsAssetExtension = ".asset";
    const string subSettingsFolder = "LogStoreServer";

    static LogStoreSettings _instance;

    [SerializeField] string productionAddr;
    [SerializeField] string testAddr;

    public static LogStoreSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                if (_instance == null)
                {
                    // The path is relative to a Resources folder, so the asset must sit in a
                    // LogStoreServer subfolder of one.
                    _instance = Resources.Load(string.Format("{0}/{1}", subSettingsFolder, AssetName)) as LogStoreSettings;
                    if (_instance == null)
                    {
                        _instance = CreateInstance<LogStoreSettings>();
                    }
                }
                // Runs once, right after the singleton is first obtained.
                _instance.Load();
            }
            return _instance;
        }
    }

    void Load()
    {
    }
}
