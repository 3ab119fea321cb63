/*
 * Keeps reusable visual sub-parts for traffic agents, with one pool per sub-part prefab.
 * GetInstance hands out an instance at once and queues it for loading when it has no visual yet.
 * LoadOnce later fills a queued instance, either by taking the visual of a free loaded instance
 * from the same pool or by instantiating the prefab, and Update drains the queue a few entries per
 * frame. ReleaseInstance detaches a loaded visual and marks its instance free. A shared instance
 * is created on first use if the scene has none.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrafficPool : MonoBehaviour
{
    [System.Serializable]
    public class PreCache
    {
        /// <summary>
        /// Prefab that Awake copies instaciesNum times and then frees, so the pool starts with that
        /// many loaded free instances.
        /// </summary>
        public TrafficAgentSubPart subPart;
        public int instaciesNum;
    }

    public bool disableFlares;
    public List<PreCache> preCache = new List<PreCache>();
    
    /// <summary>
    /// How many queued loads Update processes per frame.
    /// </summary>
    public static int loadPerFrame = 1;
    Queue<LoadInfo> toLoad = new Queue<LoadInfo>();

    /// <summary>
    /// Instances of one prefab; list entries before used are handed out and those from used onward
    /// are free, and each Instance's Item holds its own list index.
    /// </summary>
    public class Pool
    {
        public Pool(int typeIdx)
        {
            this.typeIdx = typeIdx;
        }

        public void Clear()
        {
            instancies.Clear();
        }

        public Instance Get()
        {
            // With no free entry, a new unloaded instance is appended; either way used grows by
            // one.
            if (used == instancies.Count)
            {
                instancies.Add(new Instance(typeIdx, used));
            }
            return instancies[used++];
        }

        public Instance GetFree()
        {
            // Unlike Get, returns null rather than growing the pool.
            if (used == instancies.Count)
            {
                return null;
            }
            return instancies[used++];
        }

        /// <summary>
        /// Gives a newly queued instance the visual of an already loaded free one, which is then
        /// dropped from the pool, so no new copy is made. The moved last entry gets its Item updated so
        /// indices stay consistent.
        /// </summary>
        internal bool ReplaceAsFree(Instance inst)
        {
            if (used == instancies.Count)
                return false;

            Instance tmpInst = instancies[used];
            inst.Data = tmpInst.Data;

            if (used != instancies.Count - 1)
            {
                instancies[used] = instancies[instancies.Count - 1];
                instancies[used].Item = used;
            }
            instancies.RemoveAt(instancies.Count - 1);

            return true;
        }

        public void OnFree(Instance inst)
        {
            // Entries at or beyond used are already free, so freeing one again is only logged.
            if (inst.Item >= used)
            {
                Debug.LogError("OnFree called to free instance.");
                return;
            }

            int item = inst.Item;
            // Swaps the freed entry with the last used one and fixes both indices, keeping used
            // entries contiguous. For example, with used 3, freeing item 0 moves item 2 to slot 0
            // and the freed instance to slot 2, and used becomes 2.
            if (item != used - 1)
            {
                instancies[item] = instancies[used - 1];
                instancies[used - 1] = inst;
                inst.Item = used - 1;
                instancies[item].Item = item;
            }

            used--;
        }

        public int Size
        {
            get
            {
                return instancies.Count; 
            }
        }

        public class Instance
        {
            public Instance(int typeIdx, int itemIdx)
            {
                _typeIdx = typeIdx;
                _itemIdx = itemIdx;
            }

            /// <summary>
            /// The parent is remembered even before the visual loads, so UpdateSub can attach it
            /// once loading completes.
            /// </summary>
            public void AttachTo(Transform parent)
            {
                _parent = parent;

                if (_sub)
                {
                    _sub.transform.parent = _parent;
                    _sub.gameObject.SetActive(true);
                    
                    ResetLocalTransform(_sub.transform);
                }
            }

            /// <summary>
            /// Returns false when there is no visual, and ReleaseInstance then keeps the instance
            /// counted as used. Otherwise the visual is hidden under the pool's object, or at the
            /// scene root when toNull is set.
            /// </summary>
            public bool Detach(bool toNull = false)
            {
                if (!_sub)
                {
                    return false;
                }

                _sub.transform.parent = toNull ? null : TrafficPool.Instance.gameObject.transform;
                _sub.gameObject.SetActive(false);

                return true;
            }
            
            private void ResetLocalTransform(Transform transform)
            { 
                transform.localRotation = Quaternion.identity;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
            }

            // to check loaded insance.
            internal void LoadComplete(GameObject obj)
            {
                _loaded = true;

                _sub = obj.GetComponent<TrafficAgentSubPart>();

                // Reapplies cubemaps on every material setter of the new copy, including inactive
                // children.
                MaterialSetuper[] materials = _sub.GetComponentsInChildren<MaterialSetuper>(true);
                for (int i = 0; i < materials.Length; i++)
                    materials[i].ApplyCubemapsForAllMaterials();

                UpdateSub();
            }

            private void UpdateSub()
            {
                // A loaded visual with no owner yet is parked far below the scene and hidden until
                // AttachTo.
                if (!_parent)
                {
                    _sub.transform.position = Vector3.up * -1000;
                    _sub.gameObject.SetActive(false);
                }
                else
                {
                    _sub.transform.parent = _parent;
                    ResetLocalTransform(_sub.transform);
                }
            }

            public TrafficAgentSubPart Data
            {
                get { return _sub; }
                internal set 
                {
                    _sub = value;
                    _loaded = true;
                    UpdateSub(); 
                }
            }

            public bool Loaded
            {
                get { return _loaded; }
            }

            internal int Item
            {
                get { return _itemIdx;  }
                set { _itemIdx = value; }
            }

            internal int Type
            {
                get { return _typeIdx; }
            }

            int _typeIdx;
            int _itemIdx;
            Transform _parent;
            TrafficAgentSubPart _sub;
            bool _loaded;
        }

        int used = 0;
        int typeIdx;
        List<Instance> instancies = new List<Instance>();
    }
    /// <summary>
    /// A pool's index here equals the typeIdx stored in its instances; name2pool maps each prefab
    /// to that index.
    /// </summary>
    List<Pool> pools = new List<Pool>();
    Dictionary<TrafficAgentSubPart, int> name2pool = new Dictionary<TrafficAgentSubPart, int>();

    private static TrafficPool instance;

    public static bool Exist { get { return instance != null; } }

    //Properties
    public static TrafficPool Instance
    {
        get
        {
            // Creates a host object carrying the component when none has registered yet.
            if(instance == null)
                instance = new GameObject("__TrafficPool").AddComponent<TrafficPool>();
           
            return instance; 
        }
    }

    void Awake()
    {
        // Only the first pool to awake becomes the shared instance, and the precache below works
        // on that one.
        if (instance == null)
            instance = this;

        List<Pool.Instance> precached = new List<Pool.Instance>();
		foreach (var pre in preCache)
        {
            if (pre.subPart)
            {
                for (int i = 0; i < pre.instaciesNum; ++i)
                {
                    precached.Add(instance.GetInstance(pre.subPart));
                }
            }
        }

        while (instance.LoadOnce()) ;

        // The precached instances were loaded synchronously above and are freed at the end of the
        // frame, so they stay loaded and ready for reuse.
        if(precached.Count > 0)
        {
            StartCoroutine(FreePrecache(precached));
        }
        IsActive = true;
    }

	System.Collections.IEnumerator FreePrecache(List<Pool.Instance> items)
	{
		yield return new WaitForEndOfFrame();

        foreach (Pool.Instance it in items)
        {
            instance.ReleaseInstance(it);
        }
    }

    public void ReleaseInstance(Pool.Instance inst)
    {
        if (inst.Detach())
        {
            pools[inst.Type].OnFree(inst);
        }
    }

	public Pool.Instance GetInstance(TrafficAgentSubPart subPart)
    {
        int pool;
        // The first request for a prefab creates its pool.
        if (!name2pool.TryGetValue(subPart, out pool))
        {
            pool = pools.Count;
            name2pool[subPart] = pool;
            pools.Add(new Pool(pool));
        }

        Pool.Instance instance = pools[pool].Get();
        // Only instances without a visual are queued; a reused free instance keeps the visual it
        // already has.
        if (!instance.Loaded)
        {
            toLoad.Enqueue(new LoadInfo() { inst = instance, instProto = subPart});
        }

		return instance;
    }

    void Update()
    {
        // Loads at most loadPerFrame entries, stopping early once the queue is empty.
        for (int i = loadPerFrame; i > 0 && LoadOnce();--i) ;
    }

    /// <summary>
    /// Returns false only when the queue is empty, so looping on it drains the queue.
    /// </summary>
    public bool LoadOnce()
    {
        if (toLoad.Count == 0)
            return false;

        var entry = toLoad.Dequeue();

        int pool;
        if (name2pool.TryGetValue(entry.instProto, out pool))
        {
            // A free loaded instance of the same prefab gives up its visual, so no new copy is
            // made.
            if (pools[pool].ReplaceAsFree(entry.inst))
            {
                return true;
            }
        }

        var loadTarget = entry.instProto;
        if (loadTarget != null)
        {
            // The flag is set only for this Instantiate call and reset right after.
            PrefabLink.ForcedDisabledRefs = disableFlares;
            var obj = Instantiate(loadTarget.gameObject);
			PrefabLink.ForcedDisabledRefs = false;
            entry.inst.LoadComplete(obj);
        }

        return true;
    }

    void Clear()
    {
        foreach (var pool in pools)
            pool.Clear();

        pools.Clear();
    }

    public bool IsActive { get; private set; }

    /// <summary>
    /// Once the pool is disabled, generators stop handing visuals back to it.
    /// </summary>
    void OnDisable()
    {
        IsActive = false;
    }

    void OnDestroy()
    {
        Clear();
        // Clears the shared reference only when this object holds it.
        if (instance == this) instance = null;
    }

    private struct LoadInfo
    {
        internal Pool.Instance inst;
        internal TrafficAgentSubPart instProto;
    }
}
