// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Assets come from two places:
//  1. Resources.Register(path, asset) — objects a start program or test put there (prefabs, settings assets, ...);
//  2. files shipped under a resources root: the folders listed in env UNITY_STUB_RESOURCES (separated by the path
//     separator), else every folder named "Resources" in the repository above the app's base dir, or else above the
//     current directory (bin/obj skipped).
//     .txt/.xml/.json/.bytes/.csv load as TextAsset; .png/.jpg as Texture2D (decoded by Texture2D.LoadImage);
//     .prefab/.asset, Unity's text form, as the prefab or ScriptableObject they hold (read in UnityYaml.cs); .wav as
//     AudioClip.
// What is in neither place loads as null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public partial class TextAsset : Object
    {
        byte[] m_Bytes;
        string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                if (m_Text != null) return m_Text;
                var b = m_Bytes; int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return m_Text = Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public byte[] bytes => m_Bytes ?? (m_Bytes = Encoding.UTF8.GetBytes(m_Text));
        public override string ToString() => text;
    }

    public partial class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static partial class Resources
    {
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static List<string> s_Roots;
        static readonly string[] TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };

        /// <summary>Puts an asset under a Resources path (no extension). A GameObject becomes a prefab asset: it leaves its scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go && go.sceneInternal.IsValid())
            {
                if (go.activeInHierarchy) go.DeactivateTree();
                go.transform.SetParentRaw(null);
                go.AttachToScene(default);
            }
            s_Registered[Norm(path)] = asset;
        }
        internal static bool IsRegistered(Object o) => s_Registered.ContainsValue(o) || IsYamlAsset(o);
        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim('/');

        static List<string> Roots()
        {
            if (s_Roots != null) return s_Roots;
            var env = Environment.GetEnvironmentVariable("UNITY_STUB_RESOURCES");
            if (!string.IsNullOrEmpty(env)) return s_Roots = env.Split(Path.PathSeparator).Where(Directory.Exists).ToList();
            var dir = Repository(AppDomain.CurrentDomain.BaseDirectory) ?? Repository(Environment.CurrentDirectory);
            s_Roots = new List<string>();
            if (dir != null) Collect(dir, s_Roots);
            return s_Roots;
        }
        static DirectoryInfo Repository(string start)
        {
            var dir = new DirectoryInfo(start);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, ".git")) && !Directory.Exists(Path.Combine(dir.FullName, "001_part"))) dir = dir.Parent;
            return dir;
        }
        static void Collect(DirectoryInfo d, List<string> acc)
        {
            DirectoryInfo[] subs;
            try { subs = d.GetDirectories(); } catch { return; }
            foreach (var s in subs)
            {
                if (s.Name == "bin" || s.Name == "obj" || s.Name.StartsWith(".")) continue;
                if (s.Name == "Resources") acc.Add(s.FullName);
                Collect(s, acc);
            }
        }

        static IEnumerable<string> Files(string path)
        {
            path = Norm(path);
            foreach (var root in Roots())
            {
                var full = Path.Combine(root, path);
                var dir = Path.GetDirectoryName(full); var stem = Path.GetFileName(full);
                if (!Directory.Exists(dir)) continue;
                foreach (var f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
                    if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) yield return f;
            }
        }
        static Object FromFile(string file)
        {
            if (s_Loaded.TryGetValue(file, out var o) && o) return o;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (TextExt.Contains(ext)) o = new TextAsset(File.ReadAllBytes(file));
            else if (ImageExt.Contains(ext)) o = LoadImage(File.ReadAllBytes(file));
            else if (ext == ".prefab" || ext == ".asset") o = ReadYaml(file);
            else if (ext == ".wav") o = AudioClip.FromWav(File.ReadAllBytes(file));
            else return null;
            if (o == null) return null;
            o.name = Path.GetFileNameWithoutExtension(file);
            return s_Loaded[file] = o;
        }
        static Object LoadImage(byte[] data) { var t = new Texture2D(2, 2); return t.LoadImage(data) ? t : null; }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Registered.TryGetValue(Norm(path), out var reg))
            {
                if (reg && systemTypeInstance.IsInstanceOfType(reg)) return reg;
                if (reg is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
            }
            foreach (var f in Files(path))
            {
                Object o;
                lock (s_Loaded) o = FromFile(f);   // the game's service threads read their settings too
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
            }
            return null;
        }
        /// <summary>Finishes at the end of the next played frame.</summary>
        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest();
            r.m_OnFinish = () => r.m_Asset = Load(path);
            PlayerLoop.AddPendingOperation(r);
            return r;
        }
        /// <summary>Every live object of the type: scene objects (inactive too), assets made at run time, and what Resources holds.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var all = Object.FindAll(typeof(T), true).ToList();
            foreach (var o in s_Registered.Values.Concat(s_Loaded.Values))
            {
                if (!o) continue;
                var objs = o is GameObject g ? g.transform.SelfAndDescendants().SelectMany(t => new Object[] { t.gameObject }.Concat(t.gameObject.m_Components)) : new[] { o };
                foreach (var x in objs) if (x is T && !all.Contains(x)) all.Add(x);
            }
            return all.Cast<T>().ToArray();
        }
        /// <summary>Forgets a file-loaded asset so the next Load reads it anew.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var k in s_Loaded.Where(kv => kv.Value == (object)assetToUnload).Select(kv => kv.Key).ToList()) s_Loaded.Remove(k);
        }
        /// <summary>Drops the cache of file-loaded assets (registered ones stay: something holds them).</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            s_Loaded.Clear();
            var op = new AsyncOperation();
            PlayerLoop.AddPendingOperation(op);
            return op;
        }
    }
}
