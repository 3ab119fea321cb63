// Stand-in for the Unity engine (UnityEngine): the reader of Unity's text assets (.prefab, .asset, the YAML the editor
// writes with "Force Text") shipped under a resources root, for Resources.Load. Only the subset the project's files use:
// documents "--- !u!<classID> &<fileID>" of GameObject (m_Name, m_IsActive, m_Layer, m_TagString, m_Component),
// Transform (m_Father/m_Children, m_LocalPosition/Rotation/Scale), MonoBehaviour (the script named by
// m_EditorClassIdentifier "Assembly-CSharp::Type", its serialized fields by Unity's rules), engine components and the
// engine assets a file holds, such as a blank Mesh (m_Xxx sets member xxx); values are scalars, {x: .., y: ..} mappings,
// block or [] sequences, nested mappings, and references {fileID: N} inside the file or {fileID: N, guid: G} to the
// asset whose .meta beside it holds guid G.
// A prefab loads as a prefab asset (no Awake on it; Instantiate copies it); a ScriptableObject .asset loads once and is
// shared, Awake/OnEnable running after its fields are set. A loaded file stays loaded, so every Load gives the same object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static partial class Resources
    {
        sealed class YamlFile { public Object main; public readonly Dictionary<long, Object> objects = new Dictionary<long, Object>(); }
        sealed class Doc { public long id; public string kind; public Dictionary<string, object> body; }

        static readonly Dictionary<string, YamlFile> s_Yaml = new Dictionary<string, YamlFile>();
        static Dictionary<string, string> s_Guids;
        static Assembly s_Game;

        internal static bool IsYamlAsset(Object o) => s_Yaml.Values.Any(f => f.main == (object)o);

        /// <summary>The prefab's root GameObject or the ScriptableObject of a .prefab/.asset file.</summary>
        static Object ReadYaml(string file)
        {
            if (s_Yaml.TryGetValue(file, out var known) && known.main) return known.main;
            var docs = Parse(File.ReadAllLines(file));
            var y = new YamlFile();
            var scriptables = new List<ScriptableObject>();
            foreach (var d in docs.Where(d => d.kind == "GameObject"))
            {
                var go = GameObject.CreateAsset(Str(d.body, "m_Name") ?? "");
                y.objects[d.id] = go;
                if (Str(d.body, "m_IsActive") == "0") go.SetActive(false);
                if (Str(d.body, "m_TagString") is string tag) go.tag = tag;
                if (Str(d.body, "m_Layer") is string layer) go.layer = int.Parse(layer, CultureInfo.InvariantCulture);
                foreach (var entry in (d.body.TryGetValue("m_Component", out var cs) ? cs as List<object> : null) ?? new List<object>())
                {
                    var c = Id((entry as Dictionary<string, object>)?.Values.FirstOrDefault());
                    var cd = docs.FirstOrDefault(x => x.id == c);
                    if (cd == null) continue;
                    if (cd.kind == "Transform" || cd.kind == "RectTransform") { y.objects[c] = go.transform; continue; }
                    var type = TypeOf(cd);
                    if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("Unknown component " + cd.kind + " in " + file); continue; }
                    var comp = (Component)Object.FormatterServicesCreate(type);
                    comp.m_GameObject = go;
                    go.m_Components.Add(comp);
                    y.objects[c] = comp;
                }
            }
            foreach (var d in docs.Where(d => d.kind == "MonoBehaviour" && !y.objects.ContainsKey(d.id)))
            {
                var type = TypeOf(d);
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) { Debug.LogWarning("Unknown script " + Str(d.body, "m_EditorClassIdentifier") + " in " + file); continue; }
                var so = (ScriptableObject)Object.FormatterServicesCreate(type);
                so.name = Str(d.body, "m_Name") ?? Path.GetFileNameWithoutExtension(file);
                y.objects[d.id] = so;
                scriptables.Add(so);
            }
            // engine assets the file holds (a mesh): made blank, their m_ keys set below
            foreach (var d in docs.Where(d => !y.objects.ContainsKey(d.id) && d.kind != "MonoBehaviour" && d.kind != "GameObject"))
                if (TypeOf(d) is Type t && typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t))
                    y.objects[d.id] = (Object)Object.FormatterServicesCreate(t);
            // hierarchy: each father's m_Children in order, then any child that names only its m_Father
            var transforms = docs.Where(d => y.objects.TryGetValue(d.id, out var t) && t is Transform).ToList();
            foreach (var d in transforms)
                foreach (var ch in (d.body.TryGetValue("m_Children", out var list) ? list as List<object> : null) ?? new List<object>())
                    if (y.objects.TryGetValue(Id(ch), out var child)) ((Transform)child).SetParentRaw((Transform)y.objects[d.id]);
            foreach (var d in transforms)
                if (((Transform)y.objects[d.id]).parent == null && y.objects.TryGetValue(Id(d.body.TryGetValue("m_Father", out var f) ? f : null), out var father))
                    ((Transform)y.objects[d.id]).SetParentRaw((Transform)father);
            y.main = y.objects.Values.OfType<GameObject>().FirstOrDefault(g => g.transform.parent == null)
                ?? (y.objects.TryGetValue(11400000, out var main) ? main : scriptables.FirstOrDefault());
            if (!y.main) return null;
            s_Yaml[file] = y;

            foreach (var d in docs)
                if (y.objects.TryGetValue(d.id, out var o) && !(o is GameObject)) Fill(o, d.body, y);
            foreach (var so in scriptables) so.Live();
            return y.main;
        }

        static Type TypeOf(Doc d)
        {
            if (d.kind != "MonoBehaviour") return typeof(Object).Assembly.GetType("UnityEngine." + d.kind);
            var id = Str(d.body, "m_EditorClassIdentifier") ?? "";
            var name = id.Substring(id.IndexOf("::", StringComparison.Ordinal) + 2);
            if (s_Game == null)
            {
                s_Game = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
                try { s_Game = s_Game ?? Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
            }
            return s_Game?.GetType(name) ?? typeof(Object).Assembly.GetType(name);
        }

        /// <summary>Sets what the document's keys name: a script's serialized fields (m_Enabled, m_Name too), an engine
        /// object's members (m_Xxx → xxx).</summary>
        static void Fill(object target, Dictionary<string, object> body, YamlFile y)
        {
            var type = target.GetType();
            bool script = target is MonoBehaviour || target is ScriptableObject || !IsEngine(type);
            var fields = script ? SerializedCopy.SerializedFields(type) : null;
            foreach (var kv in body)
            {
                if (kv.Key == "m_Enabled" && target is Behaviour b) { b.m_Enabled = Str(body, kv.Key) != "0"; continue; }
                if (script)
                {
                    var f = fields.FirstOrDefault(x => x.Name == kv.Key);
                    if (f != null) f.SetValue(target, Value(kv.Value, f.FieldType, y));
                    continue;
                }
                if (target is Component && (kv.Key == "m_GameObject" || kv.Key == "m_Father" || kv.Key == "m_Children")) continue;
                var name = kv.Key.StartsWith("m_") ? char.ToLowerInvariant(kv.Key[2]) + kv.Key.Substring(3) : kv.Key;
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                // Engine members are set through their public property setters when one exists, so
                // any logic in a setter runs during the load. For example, a Transform's
                // m_LocalRotation is normalized by the localRotation setter. Unity restores engine
                // data natively without calling the C# setters. Keys that match neither a writable
                // property nor a field are dropped without a warning.
                var p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (p != null && p.CanWrite) { p.SetValue(target, Value(kv.Value, p.PropertyType, y)); continue; }
                var fi = type.GetField(name, all) ?? type.GetField(kv.Key, all);
                fi?.SetValue(target, Value(kv.Value, fi.FieldType, y));
            }
            if (script) (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine");

        static object Value(object node, Type t, YamlFile y)
        {
            if (typeof(Object).IsAssignableFrom(t)) return Ref(node as Dictionary<string, object>, t, y);
            var s = node as string;
            if (t == typeof(string)) return s ?? "";
            if (t == typeof(bool)) return s != null && s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase);
            if (t.IsEnum) return Enum.Parse(t, string.IsNullOrEmpty(s) ? "0" : s, true);
            if (t.IsPrimitive) return Convert.ChangeType(string.IsNullOrEmpty(s) ? "0" : s, t, CultureInfo.InvariantCulture);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = (node as List<object> ?? new List<object>()).Select(e => Value(e, et, y)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in items) l.Add(e);
                return l;
            }
            // a plain number for a type that converts from one (the obscured numbers of the anti-cheat stand-in)
            var conv = s == null ? null : t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType.IsPrimitive);
            if (conv != null) return conv.Invoke(null, new[] { Convert.ChangeType(s, conv.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
            var obj = t.IsValueType ? Activator.CreateInstance(t) : Object.FormatterServicesCreate(t);
            if (node is Dictionary<string, object> d) Fill(obj, d, y);
            return obj;
        }

        /// <summary>{fileID: N} an object of this file, {fileID: N, guid: G} one of another shipped asset; a GameObject or
        /// component is given as the field's type asks (the GameObject, or its component of that type).</summary>
        static Object Ref(Dictionary<string, object> d, Type t, YamlFile y)
        {
            long id = Id(d);
            if (id == 0) return null;
            Object o;
            if (d.TryGetValue("guid", out var g)) o = ByGuid((string)g, id);
            else y.objects.TryGetValue(id, out o);
            if (o == null || t.IsInstanceOfType(o)) return o;
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null && t == typeof(GameObject)) return go;
            return go != null && typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : null;
        }
        static Object ByGuid(string guid, long id)
        {
            if (s_Guids == null)
            {
                s_Guids = new Dictionary<string, string>();
                foreach (var root in Roots())
                    foreach (var meta in Directory.GetFiles(root, "*.meta", SearchOption.AllDirectories))
                    {
                        var line = File.ReadLines(meta).FirstOrDefault(l => l.StartsWith("guid:"));
                        if (line != null) s_Guids[line.Substring(5).Trim()] = meta.Substring(0, meta.Length - 5);
                    }
            }
            if (!s_Guids.TryGetValue(guid, out var file)) { Debug.LogWarning("No asset with guid " + guid); return null; }
            var main = FromFile(file);
            return s_Yaml.TryGetValue(file, out var y) && y.objects.TryGetValue(id, out var o) ? o : main;
        }
        static long Id(object node) => node is Dictionary<string, object> d && d.TryGetValue("fileID", out var v) ? long.Parse((string)v, CultureInfo.InvariantCulture) : 0;
        static string Str(Dictionary<string, object> d, string key) => d.TryGetValue(key, out var v) ? v as string : null;

        // ---------- the YAML subset ----------
        static List<Doc> Parse(string[] lines)
        {
            var docs = new List<Doc>();
            for (int i = 0; i < lines.Length;)
            {
                if (!lines[i].StartsWith("--- !u!")) { i++; continue; }
                var head = lines[i].Split(' ');
                var doc = new Doc { id = long.Parse(head[2].TrimStart('&'), CultureInfo.InvariantCulture) };
                int end = i + 1;
                while (end < lines.Length && !lines[end].StartsWith("---")) end++;
                for (i++; i < end && (lines[i].Trim() == "" || lines[i].StartsWith("#")); i++) { }
                if (i < end)
                {
                    doc.kind = lines[i].Trim().TrimEnd(':');
                    i++;
                    doc.body = Block(lines, ref i, end, 0) as Dictionary<string, object> ?? new Dictionary<string, object>();
                    docs.Add(doc);
                }
                i = end;
            }
            return docs;
        }

        static int Indent(string l) { int n = 0; while (n < l.Length && l[n] == ' ') n++; return n; }
        static void SkipBlank(string[] lines, ref int i, int end) { while (i < end && lines[i].Trim() == "") i++; }

        /// <summary>The block (mapping or sequence) starting at line i, indented deeper than `parent`.</summary>
        static object Block(string[] lines, ref int i, int end, int parent)
        {
            SkipBlank(lines, ref i, end);
            if (i >= end || Indent(lines[i]) < parent) return null;
            int ind = Indent(lines[i]);
            if (lines[i].Substring(ind).StartsWith("-"))
            {
                var seq = new List<object>();
                while (i < end && Indent(lines[i]) == ind && lines[i].Substring(ind).StartsWith("-"))
                {
                    var item = lines[i].Substring(ind + 1).TrimStart();
                    if (item == "") { i++; seq.Add(Block(lines, ref i, end, ind + 1)); }
                    else if (item[0] != '{' && item[0] != '[' && item[0] != '\'' && item[0] != '"' && KeyEnd(item) > 0)
                    {
                        lines[i] = new string(' ', ind + 2) + item;   // "- key: value" opens a mapping
                        seq.Add(Mapping(lines, ref i, end, ind + 2));
                    }
                    else seq.Add(Scalar(lines, ref i, end, ind, item));
                    SkipBlank(lines, ref i, end);
                }
                return seq;
            }
            return Mapping(lines, ref i, end, ind);
        }

        static Dictionary<string, object> Mapping(string[] lines, ref int i, int end, int ind)
        {
            var map = new Dictionary<string, object>();
            while (i < end && Indent(lines[i]) == ind && !lines[i].Substring(ind).StartsWith("-"))
            {
                var line = lines[i].Substring(ind);
                int k = KeyEnd(line);
                if (k < 0) { i++; continue; }
                var key = line.Substring(0, k);
                var rest = line.Substring(k + 1).Trim();
                if (rest == "")
                {
                    i++;
                    SkipBlank(lines, ref i, end);
                    bool nested = i < end && (Indent(lines[i]) > ind || (Indent(lines[i]) == ind && lines[i].Substring(ind).StartsWith("-")));
                    map[key] = nested ? Block(lines, ref i, end, ind) : "";
                }
                else map[key] = Scalar(lines, ref i, end, ind, rest);
                SkipBlank(lines, ref i, end);
            }
            return map;
        }
        /// <summary>Where "key:" ends in a "key: value" line (-1 if it is none).</summary>
        static int KeyEnd(string line)
        {
            int k = line.IndexOf(": ", StringComparison.Ordinal);
            if (k < 0 && line.EndsWith(":")) k = line.Length - 1;
            return k > 0 && line.IndexOfAny(new[] { '{', '[', '\'', '"' }, 0, k) < 0 ? k : -1;
        }

        /// <summary>A value on one line, with the lines below that are indented deeper folded into it.</summary>
        static object Scalar(string[] lines, ref int i, int end, int ind, string text)
        {
            var sb = new StringBuilder(text);
            for (i++; i < end && lines[i].Trim() != "" && Indent(lines[i]) > ind; i++)
            {
                if (sb.Length > 0 && sb[sb.Length - 1] == '\\' && text[0] == '"') sb.Length--;
                else sb.Append(' ');
                sb.Append(lines[i].Trim());
            }
            int p = 0;
            return Flow(sb.ToString(), ref p, false);
        }

        static object Flow(string s, ref int i, bool inFlow)
        {
            while (i < s.Length && s[i] == ' ') i++;
            if (i >= s.Length) return "";
            char c = s[i];
            if (c == '{' || c == '[')
            {
                i++;
                var map = c == '{' ? new Dictionary<string, object>() : null;
                var seq = c == '[' ? new List<object>() : null;
                while (true)
                {
                    while (i < s.Length && (s[i] == ' ' || s[i] == ',')) i++;
                    if (i >= s.Length || s[i] == '}' || s[i] == ']') { i++; return (object)map ?? seq; }
                    if (map != null)
                    {
                        int colon = s.IndexOf(':', i);
                        var key = s.Substring(i, colon - i).Trim();
                        i = colon + 1;
                        map[key] = Flow(s, ref i, true);
                    }
                    else seq.Add(Flow(s, ref i, true));
                }
            }
            if (c == '\'' || c == '"')
            {
                var sb = new StringBuilder();
                for (i++; i < s.Length; i++)
                {
                    if (s[i] == c)
                    {
                        if (c == '\'' && i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i++; continue; }
                        i++;
                        break;
                    }
                    if (c == '"' && s[i] == '\\' && i + 1 < s.Length)
                    {
                        char e = s[++i];
                        switch (e)
                        {
                            case 'n': sb.Append('\n'); break;
                            case 't': sb.Append('\t'); break;
                            case 'r': sb.Append('\r'); break;
                            case '0': sb.Append('\0'); break;
                            case 'x': sb.Append((char)int.Parse(s.Substring(i + 1, 2), NumberStyles.HexNumber)); i += 2; break;
                            case 'u': sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
                            default: sb.Append(e); break;
                        }
                        continue;
                    }
                    sb.Append(s[i]);
                }
                return sb.ToString();
            }
            int st = i;
            while (i < s.Length && !(inFlow && (s[i] == ',' || s[i] == '}' || s[i] == ']'))) i++;
            return s.Substring(st, i - st).Trim();
        }
    }
}
