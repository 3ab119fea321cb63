// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object — identity, "destroyed equals null",
// Instantiate (deep copy of a GameObject tree with serialized fields, references into the tree remapped), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects an identity and Unity's rule that a destroyed object equals null, and
    /// copies, destroys and finds them. Instantiate has GameObject.CloneTree fill a map from each
    /// original object to its copy. SerializedCopy then copies the fields of every pair, remapping
    /// references through that map, before the copy is posed, attached to a scene and activated.
    /// Find walks the scene objects first and then the live assets.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontSave = 52, HideAndDontSave = 61 }

    public partial class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = System.Threading.Interlocked.Decrement(ref s_NextId);
        string m_Name = "";
        internal bool m_Destroyed;
        public HideFlags hideFlags { get; set; }

        public string name { get => GetNameInternal(); set => SetNameInternal(value); }
        internal virtual string GetNameInternal() { CheckAlive(); return m_Name; }
        internal virtual void SetNameInternal(string v) { CheckAlive(); m_Name = v ?? ""; }
        public int GetInstanceID() => m_InstanceID;
        internal void CheckAlive() { if (m_Destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it."); }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // ---------- Instantiate ----------
        public static Object Instantiate(Object original) => CloneInto(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => CloneInto(original, Tuple.Create(position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)CloneInto(original, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)CloneInto(original, Tuple.Create(position, rotation));

        /// <summary>A GameObject (or a component's GameObject) is copied as a new root with its children; the copy's fields
        /// are filled before it wakes, so Awake/OnEnable see them. Other objects are copied field by field.</summary>
        static Object CloneInto(Object original, Tuple<Vector3, Quaternion> pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CloneTree(srcGo, map);
            clone.m_Name = srcGo.m_Name + "(Clone)";
            foreach (var kv in map) SerializedCopy.CopyFields(kv.Key, kv.Value, map);
            var st = srcGo.transform; var ct = clone.transform;   // the copy is a root: it takes the original's world pose
            if (pose != null) { ct.localPosition = pose.Item1; ct.localRotation = pose.Item2; }
            else if (st.parent != null) { ct.localPosition = st.position; ct.localRotation = st.rotation; }
            clone.AttachToScene(SceneManagement.SceneManager.TargetSceneForNewObjects);
            clone.ActivateTree();
            return map[original];
        }

        /// <summary>Copy of a non-GameObject object (ScriptableObject, material, texture...): field values copied, fresh identity.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)FormatterServicesCreate(GetType());
            var map = new Dictionary<Object, Object> { { this, copy } };
            SerializedCopy.CopyAllFields(this, copy, map);
            return copy;
        }
        internal static object FormatterServicesCreate(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
        }

        // ---------- Destroy ----------
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            PlayerLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so the object always goes straight to DestroyNow.
        /// Unity instead refuses to destroy an asset with an error unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.AttachToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        // ---------- Find ----------
        /// <summary>Active objects of the type; the array has that element type, as Unity's (so "as T[]" works).</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = FindAll(type, false).ToList();
            var arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T), false).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindAll(type, false).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindAll(typeof(T), false).FirstOrDefault();

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var go in GameObject.AllSceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.ComponentsSnapshot())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
            foreach (var o in PlayerLoop.LiveAssets())
                if (type.IsInstanceOfType(o)) yield return o;
        }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string m) : base(m) { } }

    /// <summary>Unity's field copy rules for Instantiate: serialized fields (public or [SerializeField], not [NonSerialized],
    /// of serializable kinds) by value; engine objects by reference, remapped into the copied tree.</summary>
    internal static class SerializedCopy
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_AllFields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object) || t == typeof(ValueType);

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                    foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!fi.IsNotSerialized && !fi.IsInitOnly && (fi.IsPublic || fi.IsDefined(typeof(SerializeField), true)) && IsSerializableType(fi.FieldType))
                            list.Add(fi);
                return s_Fields[type] = list.ToArray();
            }
        }
        static FieldInfo[] AllFields(Type type)
        {
            lock (s_AllFields)
            {
                if (s_AllFields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                return s_AllFields[type] = list.ToArray();
            }
        }
        /// <summary>Unity's serializable kinds: primitives, enums, strings, engine object references, the engine's own value
        /// types (vectors, colors, curves...), [Serializable] classes and structs of the game, and 1-D arrays / List of those.</summary>
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and List-of-List fields pass this check here and get copied, because
            // each level is tested alone; Unity does not serialize nested containers, so its copy
            // leaves them out.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return IsEngineValue(t) || (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System"));
        }
        static bool IsEngineValue(Type t) => t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine");

        // Engine components written in the stand-in (not scripts) keep all of their state, like native components do.
        static bool IsScript(Object o) => o is MonoBehaviour || o is ScriptableObject;

        internal static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is GameObject || src is Transform) return;
            if (IsScript(src)) CopyScript(src, dst, map);
            else CopyAllFields(src, dst, map);
            if (src is Behaviour sb && dst is Behaviour db) db.m_Enabled = sb.m_Enabled;
            dst.hideFlags = src.hideFlags;
        }
        internal static void CopyAllFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (IsScript(src)) { CopyScript(src, dst, map); return; }
            foreach (var f in AllFields(src.GetType()))
            {
                // engine state: own arrays/lists copied (elements remapped), references into the copied tree remapped, the rest shared
                var v = f.GetValue(src);
                f.SetValue(dst, v is Object || v is Array || (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) ? CopyValue(v, map, 10) : v);
            }
        }

        static void CopyScript(object src, object dst, Dictionary<Object, Object> map)
        {
            (src as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            (dst as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null in the copy. Unity's serializer instead gives a script's
            // null [Serializable] class, array or List field an empty instance when it
            // instantiates.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v; var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in src) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (!IsSerializableType(t)) return v;
            object copy = t.IsValueType ? v : FormatterServicesCreate(t);
            (v as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (var f in IsEngineValue(t) ? AllFields(t) : SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            (copy as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return copy;
        }
        static object FormatterServicesCreate(Type t) => Object.FormatterServicesCreate(t);
    }
}
