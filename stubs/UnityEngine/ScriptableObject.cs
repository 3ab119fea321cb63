// Stand-in for the Unity engine (UnityEngine): ScriptableObject — data assets created in code; Awake and OnEnable run
// at creation, OnDisable and OnDestroy when destroyed.
using System;
using System.Reflection;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("Instance of " + type + " couldn't be created."); return null; }
            var so = (ScriptableObject)FormatterServicesCreate(type);
            so.Live();
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        internal void Live()
        {
            PlayerLoop.RegisterAsset(this);
            Call("Awake"); Call("OnEnable");
        }
        void Call(string name)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try { m.Invoke(this, null); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                return;
            }
        }
        internal override Object CloneAsset() { var c = (ScriptableObject)base.CloneAsset(); c.Live(); return c; }
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            Call("OnDisable"); Call("OnDestroy");
            base.DestroyNow();
            PlayerLoop.ForgetAsset(this);
        }
    }
}
