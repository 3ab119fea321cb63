// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes and scene loading. Scene files are not shipped:
// a loaded scene starts empty, then the builder registered under its name (SceneManager.sceneBuilders) creates its objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public partial struct Scene : IEquatable<Scene>
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public string name => Data?.name;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => RootTransforms().Select(t => t.gameObject).ToArray();
        internal List<Transform> RootTransforms()
        {
            var d = Data; if (d == null) return new List<Transform>();
            var h = m_Handle;
            var live = GameObject.AllSceneObjects().Where(g => g.sceneInternal.m_Handle == h && g.transform.parent == null).Select(g => g.transform).ToList();
            d.rootOrder.RemoveAll(t => !t || t.parent != null || t.gameObject.sceneInternal.m_Handle != h);
            foreach (var t in live) if (!d.rootOrder.Contains(t)) d.rootOrder.Add(t);
            return d.rootOrder.ToList();
        }
        internal void MoveRoot(Transform t, int index)
        {
            var d = Data; if (d == null) return;
            RootTransforms();
            d.rootOrder.Remove(t);
            d.rootOrder.Insert(Mathf.Clamp(index, 0, d.rootOrder.Count), t);
        }
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static partial class SceneManager
    {
        internal class SceneData { public string name; public int buildIndex; public bool loaded; public readonly List<Transform> rootOrder = new List<Transform>(); }

        /// <summary>Scene names in build order (their buildIndex); fill from the start program or a test.</summary>
        public static readonly List<string> buildScenes = new List<string>();
        /// <summary>Per scene name, the code that creates the scene's objects when it loads (scenes aren't shipped as files).</summary>
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static int s_NextHandle = 1;
        static Scene s_Active, s_DontDestroy;
        static readonly List<(AsyncOperation op, string name)> s_Pending = new List<(AsyncOperation, string)>();

        static SceneManager() { ResetScenes(); }
        internal static SceneData Get(int h) => h != 0 && s_Scenes.TryGetValue(h, out var d) ? d : null;
        static Scene NewScene(string name, int buildIndex) { int h = s_NextHandle++; s_Scenes[h] = new SceneData { name = name, buildIndex = buildIndex, loaded = true }; return new Scene(h); }
        internal static Scene DontDestroyScene => s_DontDestroy;
        internal static Scene TargetSceneForNewObjects => s_Active;
        internal static void ResetScenes()
        {
            s_Scenes.Clear(); s_Pending.Clear();
            s_DontDestroy = NewScene("DontDestroyOnLoad", -1);
            s_Active = NewScene(buildScenes.Count > 0 ? buildScenes[0] : "SampleScene", buildScenes.Count > 0 ? 0 : -1);
        }

        public static Scene GetActiveScene() => s_Active;

        static bool Known(string name)
        {
            if (name == null) return false;
            if (buildScenes.Contains(name) || sceneBuilders.ContainsKey(name) || buildScenes.Count == 0) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        /// <summary>Loads at the start of the next frame (as Unity loads after the current frame).</summary>
        public static void LoadScene(string sceneName) { if (Known(sceneName)) s_Pending.Add((null, sceneName)); }

        /// <summary>The load finishes in a later frame; with allowSceneActivation false it stops at progress 0.9 until allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add((op, sceneName));
            return op;
        }

        /// <summary>Start of a frame: synchronous loads happen now.</summary>
        internal static void ProcessPendingLoads()
        {
            foreach (var p in s_Pending.Where(p => p.op == null).ToList()) { s_Pending.Remove(p); DoLoad(p.name); }
        }
        /// <summary>End of a frame: async loads move on (progress to 0.9, then activation when allowed).</summary>
        internal static void AdvanceAsyncLoads()
        {
            foreach (var p in s_Pending.Where(p => p.op != null).ToList())
            {
                if (p.op.m_Progress < 0.9f) { p.op.m_Progress = 0.9f; continue; }
                if (!p.op.allowSceneActivation) continue;
                s_Pending.Remove(p);
                var pp = p;
                p.op.m_OnFinish = () => DoLoad(pp.name);
                p.op.Finish();
            }
        }

        /// <summary>Single-mode load: every scene but DontDestroyOnLoad unloads (its objects destroyed), the new scene becomes
        /// active, its builder creates its objects (they wake now), then OnLevelWasLoaded(buildIndex).</summary>
        static void DoLoad(string name)
        {
            int bi = buildScenes.IndexOf(name);
            foreach (var kv in s_Scenes.ToList())
                if (kv.Key != s_DontDestroy.m_Handle && kv.Value.loaded) Unload(new Scene(kv.Key));
            var scene = NewScene(name, bi);
            s_Active = scene;
            try { if (sceneBuilders.TryGetValue(name, out var build)) build(); }
            catch (Exception e) { Debug.LogException(e); }
            PlayerLoop.SendApplicationMessage("OnLevelWasLoaded", bi);
        }
        static void Unload(Scene s)
        {
            var d = s.Data; if (d == null || !d.loaded) return;
            foreach (var go in s.GetRootGameObjects()) if (go) go.DestroyNow();
            d.loaded = false;
            s_Scenes.Remove(s.m_Handle);
        }
    }
}
