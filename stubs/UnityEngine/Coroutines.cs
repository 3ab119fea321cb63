// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions (Coroutine, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>A running operation (scene or resource load); done when the player loop finishes it.</summary>
    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        internal Action m_OnFinish;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>Finishes the operation: runs its work and marks it done.</summary>
        internal void Finish()
        {
            if (m_Done) return;
            m_OnFinish?.Invoke();
            m_Progress = 1f; m_Done = true;
        }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;          // what the routine yielded last
        internal float WaitUntilTime;     // for WaitForSeconds (scaled time)
        internal int YieldFrame;          // frame of the last yield: Update-phase waits resume in a later frame
        internal bool Finished;
        internal Coroutine() { }
    }

    /// <summary>The coroutine scheduler run by the player loop.</summary>
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = method };
            c.Stack.Push(routine);
            All.Add(c);
            Advance(c);   // runs up to the first yield right away, as Unity does
            return c;
        }
        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in All.ToArray()) if (c.Owner == (object)owner && !c.Finished && match(c)) c.Finished = true;
            All.RemoveAll(c => c.Finished);
        }

        /// <summary>Resumes each coroutine whose wait is over in this phase.</summary>
        internal static void Run(Phase phase)
        {
            foreach (var c in All.ToArray())
            {
                if (c.Finished) continue;
                if (c.Owner == null || !c.Owner.m_GameObject.activeInHierarchy) { c.Finished = true; continue; }
                if (Ready(c, phase)) Advance(c);
            }
            All.RemoveAll(c => c.Finished);
        }
        static bool Ready(Coroutine c, Phase phase)
        {
            var w = c.Waiting;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (phase != Phase.Update || c.YieldFrame >= Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= c.WaitUntilTime;
                case Coroutine other: return other.Finished;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;   // null or anything else: the next frame
            }
        }
        static void Advance(Coroutine c)
        {
            while (!c.Finished)
            {
                if (c.Stack.Count == 0) { c.Finished = true; return; }
                var top = c.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.Owner); c.Finished = true; return; }
                if (c.Finished) return;   // stopped from inside
                if (!more) { c.Stack.Pop(); continue; }
                var y = top.Current;
                c.Waiting = y;
                c.YieldFrame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds ws: c.WaitUntilTime = Time.time + ws.m_Seconds; return;
                    case CustomYieldInstruction cy: if (cy.keepWaiting) return; continue;
                    case Coroutine other: if (other.Finished) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    case IEnumerator nested: c.Stack.Push(nested); continue;   // runs at once; the caller resumes when it ends
                    default: return;
                }
            }
        }
    }
}
