// Stand-in for the Soomla core key-value storage (Soomla.KeyValueStorage): values are kept for real,
// persisted through the engine stand-in's PlayerPrefs under a "soomla.kv." prefix.
using UnityEngine;

namespace Soomla
{
    public static class KeyValueStorage
    {
        const string Prefix = "soomla.kv.";

        public static string GetValue(string key) =>
            PlayerPrefs.HasKey(Prefix + key) ? PlayerPrefs.GetString(Prefix + key) : null;

        public static void SetValue(string key, string val)
        {
            PlayerPrefs.SetString(Prefix + key, val ?? string.Empty);
            PlayerPrefs.Save();
        }

        public static void DeleteKeyValue(string key)
        {
            PlayerPrefs.DeleteKey(Prefix + key);
            PlayerPrefs.Save();
        }
    }
}
