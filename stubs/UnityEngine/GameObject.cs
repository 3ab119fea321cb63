// Stand-in for the Unity engine (UnityEngine): GameObject — components, activation (Awake/OnEnable/OnDisable as Unity
// calls them), tags, layers, lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed partial class GameObject : Object
    {
        static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";
        int m_Layer;
        internal Scene sceneInternal;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            Create(name, components?.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
            AttachToScene(SceneManager.TargetSceneForNewObjects);
            foreach (var t in components ?? Type.EmptyTypes)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        GameObject(string name, Type transformType, bool _) { Create(name, transformType); }
        void Create(string name, Type transformType)
        {
            this.name = name;
            var tr = (Transform)Activator.CreateInstance(transformType, true);
            tr.m_GameObject = this;
            m_Components.Add(tr);
            lock (s_All) s_All.Add(this);
        }

        /// <summary>A GameObject outside every scene, as a prefab asset is: it gets no Awake/Update; Instantiate makes live copies.</summary>
        internal static GameObject CreateAsset(string name) => new GameObject(name, typeof(Transform), false);

        internal static List<GameObject> AllSceneObjects() { lock (s_All) { s_All.RemoveAll(g => g.m_Destroyed); return s_All.Where(g => g.sceneInternal.IsValid()).ToList(); } }
        internal List<Component> ComponentsSnapshot() => m_Components.ToList();

        public Transform transform { get { CheckAlive(); return (Transform)m_Components[0]; } }
        public Scene scene => sceneInternal;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, and null becomes "Untagged", unlike Unity, which throws for
        /// a tag not defined in the project.
        /// </summary>
        public string tag { get { CheckAlive(); return m_Tag; } set { CheckAlive(); m_Tag = value ?? "Untagged"; } }
        public int layer { get => m_Layer; set { if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]"); m_Layer = value; } }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy { get { if (m_Destroyed || !sceneInternal.IsValid() || !m_ActiveSelf) return false; var p = transform.parent; return p == null || p.gameObject.activeInHierarchy; } }

        public void SetActive(bool value)
        {
            CheckAlive();
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) ActivateTree();
            else if (was && !now) DeactivateTree();
        }

        /// <summary>Called when this object became active in the hierarchy: Awake (once) and OnEnable per component, then
        /// children; a script of a later execution order ([DefaultExecutionOrder]) after the others of the tree, as Unity
        /// orders the objects that go live together.</summary>
        internal void ActivateTree()
        {
            if (!activeInHierarchy) return;
            var tree = new List<Component>();
            CollectLive(tree);
            foreach (var c in tree.OrderBy(DefaultExecutionOrder.Of))
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy) c.Activate();
        }
        void CollectLive(List<Component> tree)
        {
            tree.AddRange(m_Components);
            foreach (var ch in transform.ChildrenSnapshot())
                if (!ch.m_Destroyed && ch.gameObject.m_ActiveSelf) ch.gameObject.CollectLive(tree);
        }
        internal void DeactivateTree()
        {
            foreach (var c in ComponentsSnapshot())
            {
                if (c.m_Destroyed) continue;
                c.Deactivate();
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();   // Unity ends coroutines when the object goes inactive
            }
            foreach (var ch in transform.ChildrenSnapshot())
                if (!ch.m_Destroyed && ch.gameObject.m_ActiveSelf) ch.gameObject.DeactivateTree();
        }

        /// <summary>Moves this tree (a root) into a scene; objects going live for the first time are then activated by the caller.</summary>
        internal void AttachToScene(Scene s)
        {
            foreach (var g in transform.SelfAndDescendants()) g.gameObject.sceneInternal = s;
        }

        // ---------- components ----------
        public Component AddComponent(Type type)
        {
            CheckAlive();
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: invalid type " + type); return null; }
            if (typeof(Transform).IsAssignableFrom(type)) return GetComponent(type);
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            // DisallowMultipleComponent is not checked, so a second such component is still added,
            // unlike Unity, which refuses it.
            var c = (Component)Object.FormatterServicesCreate(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        internal void RemoveComponentInternal(Component c) { m_Components.Remove(c); }

        public Component GetComponent(Type type) { CheckAlive(); foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => OwnComponents(typeof(T)).Cast<T>().ToArray();
        List<Component> OwnComponents(Type type) { CheckAlive(); return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToList(); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        /// <summary>This object first, then its descendants depth-first; inactive ones only if asked.</summary>
        List<Component> InChildren(Type type, bool includeInactive)
        {
            CheckAlive();
            var res = new List<Component>();
            foreach (var t in transform.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy) res.AddRange(t.gameObject.OwnComponents(type));
            return res;
        }
        /// <summary>This object, then its parents; only active objects (as Unity's default).</summary>
        public T GetComponentInParent<T>()
        {
            CheckAlive();
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(typeof(T)); if (c != null) return (T)(object)c; }
            return default;
        }

        // ---------- finding ----------
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            foreach (var go in AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (rooted && go.transform.parent != null) continue;
                if (Transform.MatchesPathUpwards(go.transform, path, rooted)) return go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            if (tag == null) throw new ArgumentNullException(nameof(tag));
            // A tag not defined in the project gives an empty array in this stub, unlike Unity,
            // which throws.
            return AllSceneObjects().Where(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }

        // ---------- messages ----------
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            CheckAlive();
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>Calls the method on every MonoBehaviour of this object (Unity skips none for being disabled, and reaches
        /// none while the object is inactive); true if any had it.</summary>
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (var c in ComponentsSnapshot())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && Messages.InvokeWith(mb, methodName, value)) any = true;
            return any;
        }

        // ---------- clone / destroy ----------
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), false);
            go.m_ActiveSelf = src.m_ActiveSelf; go.m_Tag = src.m_Tag; go.m_Layer = src.m_Layer; go.hideFlags = src.hideFlags;
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            map[st] = dt;
            dt.CopyLocalFrom(st);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Object.FormatterServicesCreate(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st.ChildrenSnapshot())
            {
                if (ch.m_Destroyed) continue;
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.SetParentRaw(dt);
            }
            return go;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            bool wasActive = activeInHierarchy;
            if (wasActive) DeactivateTree();
            var tr = transform;
            DestroyTreeNoDisable();
            tr.SetParentRaw(null);
        }
        // Parent first, as Unity does: a script's OnDestroy still reaches its children.
        void DestroyTreeNoDisable()
        {
            var children = transform.ChildrenSnapshot();
            var comps = ComponentsSnapshot();
            for (int i = comps.Count - 1; i >= 0; i--) if (!comps[i].m_Destroyed && !(comps[i] is Transform)) comps[i].DestroyComponentState();
            foreach (var ch in children) if (!ch.m_Destroyed) ch.gameObject.DestroyTreeNoDisable();
            transform.DestroyComponentState();
            m_Destroyed = true;
            lock (s_All) s_All.Remove(this);
        }
    }
}
