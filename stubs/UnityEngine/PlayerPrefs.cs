// Stand-in for the Unity engine (UnityEngine): PlayerPrefs — int and string preferences kept in memory and written to
// <Application data root>/playerprefs.txt on Save (and on Quit); read back on first use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public partial class PlayerPrefs
    {
        /// <summary>
        /// Keeps int and string preferences in a dictionary that is filled once from a file with
        /// one line per entry: type tag, Base64 key and value, separated by tabs. Save rewrites the
        /// whole file.
        /// </summary>
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.DataRoot, "playerprefs.txt");
        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        static string UnB64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s));

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t'); if (p.Length != 3) continue;
                        string key = UnB64(p[1]);
                        switch (p[0])
                        {
                            case "i": s_Values[key] = int.Parse(p[2], CultureInfo.InvariantCulture); break;
                            case "s": s_Values[key] = UnB64(p[2]); break;
                        }
                    }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                string t = kv.Value is int ? "i" : "s";
                string v = kv.Value is string s ? B64(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(t).Append('\t').Append(B64(kv.Key)).Append('\t').Append(v).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
    }
}
