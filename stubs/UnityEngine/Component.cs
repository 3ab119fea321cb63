// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour — the script lifecycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy found by reflection), coroutines and SendMessage forwarding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledState, m_Started;

        public GameObject gameObject { get { CheckAlive(); return m_GameObject; } }
        public Transform transform { get { CheckAlive(); return m_GameObject.transform; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here,
        /// whereas Unity reports an undefined tag as an error.
        /// </summary>
        public bool CompareTag(string t) => gameObject.tag == t;
        internal override string GetNameInternal() { CheckAlive(); return m_GameObject.name; }
        internal override void SetNameInternal(string v) { CheckAlive(); m_GameObject.name = v; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);

        // ---------- lifecycle (engine components may override the hooks) ----------
        internal virtual bool WantsEnabled => true;
        /// <summary>The object became active in the hierarchy (or the component was added to an active object).</summary>
        internal void Activate()
        {
            if (!m_Awoken) { m_Awoken = true; OnAwakeInternal(); if (m_Destroyed || !m_GameObject.activeInHierarchy) return; }
            if (WantsEnabled && !m_EnabledState) { m_EnabledState = true; OnEnableInternal(); }
        }
        internal void Deactivate()
        {
            if (m_EnabledState) { m_EnabledState = false; OnDisableInternal(); }
        }
        /// <summary>OnDisable (if enabled) and OnDestroy (if it was awoken); then the component is gone.</summary>
        internal void DestroyComponentState()
        {
            if (m_Destroyed) return;
            Deactivate();
            if (m_Awoken) OnDestroyInternal();
            m_Destroyed = true;
            PlayerLoop.Forget(this);
        }
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            DestroyComponentState();
            m_GameObject?.RemoveComponentInternal(this);
        }
        internal virtual void OnAwakeInternal() { }
        internal virtual void OnEnableInternal() { }
        internal virtual void OnDisableInternal() { }
        internal virtual void OnDestroyInternal() { }
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal override bool WantsEnabled => m_Enabled;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                CheckAlive();
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!m_Awoken || !m_GameObject.activeInHierarchy) return;
                if (value && !m_EnabledState) { m_EnabledState = true; OnEnableInternal(); }
                else if (!value && m_EnabledState) { m_EnabledState = false; OnDisableInternal(); }
            }
        }
        public bool isActiveAndEnabled => !m_Destroyed && m_EnabledState;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        internal override void OnAwakeInternal() { PlayerLoop.Register(this); Messages.Invoke(this, "Awake"); }
        internal override void OnEnableInternal() { Messages.Invoke(this, "OnEnable"); if (!m_Started) PlayerLoop.QueueStart(this); }
        internal override void OnDisableInternal() { Messages.Invoke(this, "OnDisable"); }
        internal override void OnDestroyInternal() { StopAllCoroutines(); Messages.Invoke(this, "OnDestroy"); }

        // ---------- coroutines ----------
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (m_Destroyed ? "?" : name) + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            // Only a parameterless method is looked up (withArg is false), so a coroutine method
            // that takes an argument is not found and the error is logged; Unity also has
            // StartCoroutine(string, object), which passes one value to such a method.
            var m = Messages.Find(GetType(), methodName, null, false);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = m.Invoke(this, null) as IEnumerator;
            if (e == null) return null;
            if (m_Destroyed || !m_GameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
            return Coroutines.Start(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.Root == routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.MethodName == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);
    }

    /// <summary>Finds and calls Unity message methods (private or public, declared anywhere in the class chain).</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Candidates(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out var r)) return r;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                            list.Add(m);
                return s_Cache[(type, name)] = list.ToArray();
            }
        }
        /// <summary>The parameterless method, or with arg: one whose single parameter takes it (SendMessage's rule).</summary>
        internal static MethodInfo Find(Type type, string name, object arg, bool withArg)
        {
            MethodInfo none = null;
            foreach (var m in Candidates(type, name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none = none ?? m;
                else if (withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
            }
            return none;
        }
        /// <summary>Calls a lifecycle message (no parameters); exceptions are logged, as Unity does, and do not stop the frame.</summary>
        internal static bool Invoke(MonoBehaviour target, string name) => InvokeResult(target, name, null, false, out _);
        /// <summary>Calls a message that may take the argument (SendMessage, OnApplicationPause(bool), OnLevelWasLoaded(int)).</summary>
        internal static bool InvokeWith(MonoBehaviour target, string name, object arg) => InvokeResult(target, name, arg, true, out _);
        internal static bool InvokeResult(MonoBehaviour target, string name, object arg, bool withArg, out object result)
        {
            result = null;
            var m = Find(target.GetType(), name, arg, withArg);
            if (m == null) return false;
            try { result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            return true;
        }
    }
}
