// Stand-in for the Unity engine (UnityEngine): JsonUtility (fields serialized by Unity's rules), Plane, Profiler,
// ScreenCapture, Social; and the engine namespaces the game names in `using` lines without using anything from them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        /// <summary>True when the point is on the side the normal points to.</summary>
        public bool GetSide(Vector3 point) => Vector3.Dot(normal, point) + distance > 0f;
    }

    /// <summary>There is no screen to capture here: a capture is a blank PNG of the screen's size, written at the path given.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) =>
            System.IO.File.WriteAllBytes(filename, ImageCodec.EncodePng(Screen.width, Screen.height, new Color32[Screen.width * Screen.height]));
    }

    public static class Social
    {
        /// <summary>No platform UI exists here to show achievements in.</summary>
        public static void ShowAchievementsUI() { }

        /// <summary>The engine's own platform on this device: it keeps each achievement's highest progress.</summary>
        public static readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievementProgress[achievementID] = Math.Max(progress, achievementProgress.TryGetValue(achievementID, out var p) ? p : 0);
            // The callback always receives true here, while in Unity the result comes from the
            // active social platform.
            callback?.Invoke(true);
        }
    }

    /// <summary>JSON of an object's serialized fields (public or [SerializeField], not static/readonly/[NonSerialized]),
    /// with the ISerializationCallbackReceiver calls Unity makes around it.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            var p = new Parser(json);
            var v = p.Value() as Dictionary<string, object>;
            p.End();
            if (v == null) throw new ArgumentException("JSON must represent an object type.");
            return (T)Fill(typeof(T), v);
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            sb.Append('{');
            bool first = true;
            foreach (var f in SerializedCopy.SerializedFields(obj.GetType()))
            {
                // Fields that hold a UnityEngine.Object are left out of the JSON here and skipped
                // again when reading it back in Fill, unlike Unity, which writes such a field as
                // an object carrying the instance ID.
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (!first) sb.Append(','); first = false;
                WriteString(sb, f.Name); sb.Append(':');
                WriteValue(sb, f.GetValue(obj), f.FieldType);
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t)
        {
            if (t == typeof(string)) { if (v == null) sb.Append("\"\""); else WriteString(sb, (string)v); }
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(System.Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
            else if (t == typeof(float)) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(char)) sb.Append((int)(char)v);
            else if (t.IsPrimitive) sb.Append(System.Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null) foreach (var e in (IEnumerable)v) { if (!first) sb.Append(','); first = false; WriteValue(sb, e, et); }
                sb.Append(']');
            }
            else if (v == null) WriteObject(sb, Activator.CreateInstance(t));
            else WriteObject(sb, v);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default: if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c); break;
                }
            sb.Append('"');
        }

        static object Fill(Type t, Dictionary<string, object> d)
        {
            var obj = Activator.CreateInstance(t, true);
            foreach (var f in SerializedCopy.SerializedFields(t))
                if (d.TryGetValue(f.Name, out var v) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(obj, Convert(v, f.FieldType));
            (obj as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return obj;
        }

        static object Convert(object v, Type t)
        {
            if (t == typeof(string)) return v as string;
            if (t == typeof(bool)) return v is bool b && b;
            if (t.IsEnum) return Enum.ToObject(t, v is double n ? (long)n : 0L);
            if (t.IsPrimitive) return System.Convert.ChangeType(v is double x ? x : 0d, t, CultureInfo.InvariantCulture);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = (v as List<object> ?? new List<object>()).Select(e => Convert(e, et)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in items) l.Add(e);
                return l;
            }
            return v is Dictionary<string, object> d ? Fill(t, d) : Activator.CreateInstance(t, true);
        }

        sealed class Parser
        {
            readonly string s; int i;
            public Parser(string s) { this.s = s; }
            void Ws() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }
            Exception Bad() => new ArgumentException("JSON parse error at position " + i);
            public void End() { Ws(); if (i != s.Length) throw Bad(); }
            public object Value()
            {
                Ws();
                if (i >= s.Length) throw Bad();
                char c = s[i];
                if (c == '{')
                {
                    i++; var d = new Dictionary<string, object>();
                    Ws(); if (s[i] == '}') { i++; return d; }
                    while (true)
                    {
                        Ws(); var k = Str(); Ws(); if (s[i++] != ':') throw Bad();
                        d[k] = Value(); Ws();
                        if (s[i] == ',') { i++; continue; }
                        if (s[i++] == '}') return d;
                        throw Bad();
                    }
                }
                if (c == '[')
                {
                    i++; var l = new List<object>();
                    Ws(); if (s[i] == ']') { i++; return l; }
                    while (true)
                    {
                        l.Add(Value()); Ws();
                        if (s[i] == ',') { i++; continue; }
                        if (s[i++] == ']') return l;
                        throw Bad();
                    }
                }
                if (c == '"') return Str();
                if (s.Substring(i).StartsWith("true")) { i += 4; return true; }
                if (s.Substring(i).StartsWith("false")) { i += 5; return false; }
                if (s.Substring(i).StartsWith("null")) { i += 4; return null; }
                int st = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                if (st == i || !double.TryParse(s.Substring(st, i - st), NumberStyles.Float, CultureInfo.InvariantCulture, out var num)) throw Bad();
                return num;
            }
            string Str()
            {
                if (s[i++] != '"') throw Bad();
                var sb = new StringBuilder();
                while (i < s.Length && s[i] != '"')
                {
                    char c = s[i++];
                    if (c != '\\') { sb.Append(c); continue; }
                    c = s[i++];
                    switch (c)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u': sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber)); i += 4; break;
                        default: sb.Append(c); break;
                    }
                }
                if (i >= s.Length) throw Bad();
                i++;
                return sb.ToString();
            }
        }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>Bytes of managed heap in use (what this process can measure).</summary>
        public static uint usedHeapSize => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
    }
}

// uGUI, the platform social API and the render pipeline types live in these namespaces; the game's files name them in
// `using` lines but use nothing from them (their UI is NGUI), so they only need to exist.
namespace UnityEngine.UI { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
