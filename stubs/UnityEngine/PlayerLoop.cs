// Stand-in for the Unity engine (UnityEngine): the player loop that drives scripts frame by frame.
// Not a Unity API: the start program and tests call PlayerLoop.Step/Run/RunFor/Reset to play frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

// The tests reach the stand-ins' internal setters (input, GUI clicks, platform, test purchases); the game does not.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace UnityEngine
{
    /// <summary>
    /// Runs frames as Unity does: pending scene loads; Start for new behaviours; FixedUpdate per fixed step (then the
    /// physics step with its trigger and collision messages, then WaitForFixedUpdate coroutines); Update; coroutines;
    /// LateUpdate; OnGUI (once); WaitForEndOfFrame coroutines; then pending Destroy (OnDisable/OnDestroy). Time advances
    /// by <see cref="frameTime"/> (unscaled seconds) per frame.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>Unscaled seconds one frame lasts; default 1/60.</summary>
        public static float frameTime = 1f / 60f;
        /// <summary>True once Application.Quit was called; Run/RunFor stop then.</summary>
        public static bool quitRequested { get; internal set; }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        /// <summary>Behaviours that wait for their Start, in the order they were awoken and enabled.</summary>
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> s_PendingDestroy = new List<(Object, float)>();
        static readonly List<Object> s_Assets = new List<Object>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static bool s_InFrame;

        /// <summary>Plays one frame.</summary>
        public static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("PlayerLoop.Step called from inside a frame");
            s_InFrame = true;
            try
            {
                SceneManager.ProcessPendingLoads();
                Time.BeginFrame(frameTime);
                RunStarts();
                // Fixed steps: as many as fit into the scaled time that passed.
                while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
                {
                    Time.BeginFixedStep();
                    foreach (var b in Live()) if (b.m_Started && b.m_EnabledState) Messages.Invoke(b, "FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                    Coroutines.Run(Coroutines.Phase.FixedUpdate);
                    Time.EndFixedStep();
                }
                RunStarts();
                foreach (var b in Live()) if (b.m_Started && b.m_EnabledState) Messages.Invoke(b, "Update");
                Coroutines.Run(Coroutines.Phase.Update);
                RunStarts();
                foreach (var b in Live()) if (b.m_Started && b.m_EnabledState) Messages.Invoke(b, "LateUpdate");
                foreach (var b in Live()) if (b.m_Started && b.m_EnabledState) Messages.Invoke(b, "OnGUI");
                Coroutines.Run(Coroutines.Phase.EndOfFrame);
                RunPendingDestroys();
                SceneManager.AdvanceAsyncLoads();
                foreach (var op in s_Operations.ToArray()) { s_Operations.Remove(op); op.Finish(); }
            }
            finally { s_InFrame = false; }
        }

        /// <summary>Plays frames until <paramref name="count"/> were played or Application.Quit was called.</summary>
        public static void Run(int count) { for (int i = 0; i < count && !quitRequested; i++) Step(); }
        /// <summary>Plays frames until the given unscaled seconds passed (or Quit).</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-5f;
            while (Time.unscaledTime < end && !quitRequested) Step();
        }
        /// <summary>Plays frames until the condition holds (true) or maxFrames were played or Quit (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames && !quitRequested; i++) { if (condition()) return true; Step(); }
            return condition();
        }
        /// <summary>Destroys every object of every scene (DontDestroyOnLoad included) and the ScriptableObjects made at run time
        /// (not those put in Resources), clears pending work and restarts the clock at zero with an empty active scene.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.AllSceneObjects().Where(g => g.transform.parent == null).ToList()) if (go) go.DestroyNow();
            foreach (var a in s_Assets.ToArray()) if (!Resources.IsRegistered(a)) a.DestroyNow();
            s_Behaviours.Clear(); s_StartQueue.Clear(); s_PendingDestroy.Clear(); s_Operations.Clear(); Coroutines.All.Clear(); Physics.Forget();
            quitRequested = false;
            Time.ResetClock();
            SceneManager.ResetScenes();
        }

        /// <summary>A GameObject outside every scene, as a prefab asset is: its scripts get no Awake or Update; Instantiate
        /// makes live copies (Awake then runs on the copies, after the field values were copied).</summary>
        public static GameObject CreatePrefab(string name) => GameObject.CreateAsset(name);

        // ---------- internals used by the engine types ----------
        internal static void AddPendingOperation(AsyncOperation op) => s_Operations.Add(op);
        internal static void Register(MonoBehaviour b) { if (!s_Behaviours.Contains(b)) s_Behaviours.Add(b); }
        internal static void QueueStart(MonoBehaviour b) => s_StartQueue.Add(b);
        internal static void Forget(Component c) { if (c is MonoBehaviour b) s_Behaviours.Remove(b); }
        internal static void RegisterAsset(Object o) { if (!s_Assets.Contains(o)) s_Assets.Add(o); }
        internal static void ForgetAsset(Object o) => s_Assets.Remove(o);
        internal static IEnumerable<Object> LiveAssets() => s_Assets.Where(a => !a.m_Destroyed).ToList();
        static List<MonoBehaviour> Live() => s_Behaviours.Where(b => !b.m_Destroyed).ToList();

        static void RunStarts()
        {
            var due = s_StartQueue.ToList();
            s_StartQueue.Clear();
            foreach (var b in due)
            {
                if (b.m_Started || !b.m_EnabledState || b.m_Destroyed) continue;
                b.m_Started = true;
                if (Messages.InvokeResult(b, "Start", null, false, out var r) && r is IEnumerator e && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                    Coroutines.Start(b, e, "Start");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_PendingDestroy.Add((obj, Time.time + Math.Max(0f, delay)));
        static void RunPendingDestroys()
        {
            var due = s_PendingDestroy.Where(p => p.at <= Time.time + 1e-6f).ToList();
            s_PendingDestroy.RemoveAll(p => p.at <= Time.time + 1e-6f);
            foreach (var p in due) if (p.obj) p.obj.DestroyNow();
        }

        /// <summary>Sends an application message (OnApplicationPause/OnApplicationFocus with a bool, OnApplicationQuit) to every script.</summary>
        public static void SendApplicationMessage(string name, object arg = null)
        {
            foreach (var b in Live()) if (b.m_GameObject.activeInHierarchy) Messages.InvokeWith(b, name, arg);
        }
    }
}
