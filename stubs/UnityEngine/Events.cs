// Stand-in for the Unity engine (UnityEngine): UnityEvent, UnityEvent<T0> and UnityAction of UnityEngine.Events, with their listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners are called in the order added; Invoke works on a snapshot, so listeners may add or remove.</summary>
    [Serializable]
    public abstract class UnityEventBase<TDelegate> where TDelegate : class
    {
        readonly List<TDelegate> m_Listeners = new List<TDelegate>();
        public void AddListener(TDelegate call) { lock (m_Listeners) m_Listeners.Add(call); }
        public void RemoveListener(TDelegate call) { lock (m_Listeners) m_Listeners.Remove(call); }
        internal TDelegate[] Snapshot() { lock (m_Listeners) return m_Listeners.ToArray(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var l in Snapshot()) l(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var l in Snapshot()) l(arg0); }
    }
}
