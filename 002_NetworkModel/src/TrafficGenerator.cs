/*
 * Spawns traffic agents along splines from a serialized list of entries, each giving an agent
 * prefab, a spline, a spawn time, a speed and a direction. Awake resolves each entry's spline to
 * an index in generatorTracks. Start gathers the enabled entries sorted by time. StartTraffic then
 * launches a coroutine that, every frame, creates the entries whose time has passed, up to a
 * per-frame cap. Created agents are kept in a per-spline dictionary, and Update walks it to
 * advance each agent and to move an agent to another list when it switches spline.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using dependency;


[ExecuteInEditMode]
public class TrafficGenerator : MonoBehaviour 
{ 
	/// <summary>
	/// One scheduled spawn: the prefab to copy, its spline (both as a reference and as an index
	/// into the generator's track lists), when it appears and how it moves once created.
	/// </summary>
	[System.Serializable]
	public class TrafficInfo : TableItem
	{
		[SerializeField]
        public CachedSpline track = null;
        [SerializeField]
        public int trackId = -1;

		[SerializeField]
        public TrafficAgent agent = null;
        [SerializeField]
        public float speed = 10;
		[SerializeField]
		public float time = 0;
		[SerializeField]
        public bool enabled = true;
		[SerializeField]
		public TrackDirection direction;
		[SerializeField]
		public Transform spawnPoint;
		[SerializeField]
		public RouteChange routeChange;
		[SerializeField]
		public List<RouteChange> nextChanges;
		[SerializeField]
		public CameraPOI camPoi;
        [SerializeField]
        public bool unstopable = false;

        [SerializeField]
        public bool registerDependency = false;

        [SerializeField]
		public string dependencyName = string.Empty;

        /// <summary>
        /// Weak reference to the last agent built from this entry; GenerateIter reuses that agent
        /// while it is still alive instead of instantiating the prefab again, as happens when
        /// cyclic traffic restarts.
        /// </summary>
        internal WeakReference createdAgent;

		// Copy constructor
        public TrafficInfo(TrafficInfo src)
        {
            track = src.track;
            trackId = src.trackId;
            agent = src.agent;
            speed = src.speed;
            time = src.time;
            enabled = src.enabled;
			direction = src.direction;
			spawnPoint = src.spawnPoint;
			routeChange = src.routeChange;
			// The copy gets its own list, so adding or removing route changes on it leaves the
			// source entry's list untouched.
			nextChanges = new List<RouteChange>(src.nextChanges);
			unstopable = src.unstopable;
            registerDependency = src.registerDependency;
            dependencyName = src.dependencyName;
        }

        public TrafficInfo()
        { }


        public float Size
        {
            get
            {
                // Length along X of the prefab collider's bounds, or 5 when there is no agent or
                // no collider.
                return agent != null && agent.GetComponent<Collider>() != null ? agent.GetComponent<Collider>().bounds.size.x : 5.0f;
            }
        }
    }

    [HideInInspector]
    [SerializeField]
    public List<TrafficInfo> traffic = new List<TrafficInfo>();


    [HideInInspector]
    [SerializeField]
    System.Collections.Generic.List<string> generatorTracksNames = new List<string>();
    /// <summary>
    /// Rebuilt in Awake from generatorTracksNames in the same order, so one trackId indexes both
    /// lists; this list itself is not serialized.
    /// </summary>
    System.Collections.Generic.List<CachedSpline> generatorTracks = new System.Collections.Generic.List<CachedSpline>();
	/// <summary>
	/// Pending spawns as (spawn time, entry) pairs sorted by time; GenerateIter removes each pair
	/// once it is created or dropped.
	/// </summary>
	List<Tuple<float, TrafficInfo>> toCreate = new List<Tuple<float, TrafficInfo>>();
	/// <summary>
	/// Created agents watched for distance-based destruction; filled only when there is no
	/// VisibilityManager.
	/// </summary>
	List<WeakReference> toDelete = new List<WeakReference>();

	bool generatorTest;
    [Range(0.0f, 120.0f)]
    float editorTime = 0;
    
    [HideInInspector]
    [SerializeField]
	public SpeedControl speedController;
	VisibilityManager visibility;

	/// <summary>
	/// Seconds since traffic started or since the last cyclic restart; advanced in UpdateInGame and
	/// compared against the spawn times.
	/// </summary>
	float currTime;
	TrackControl track;
	Transform trafficOnRoad = null;

    /// <summary>
    /// Generators registered in Awake so that StartMain can start them together.
    /// </summary>
    static List<TrafficGenerator> mainGenerators = new List<TrafficGenerator>();

    public TrafficGenerator.GizmoInfo gizmoInfo;

    public enum ActivateType 
	{
		Trigger,
		MainTraffic,
		OnActivated,
		Manual,
	}
	public ActivateType activateType;

    [HideInInspector]
    [SerializeField]
    bool mainTraffic = false;
    [HideInInspector]
    [SerializeField]
    bool startOnActivated = false;

	public bool checkForDelete = false;
	public bool skipVisibility = false;
	public bool cyclic = false;

    /// <summary>
    /// Live agents grouped by the spline they currently run on; UpdateInGame moves an agent to
    /// another list when its theWay changes.
    /// </summary>
    Dictionary<CachedSpline, List<TrafficAgent>> agents = new Dictionary<CachedSpline, List<TrafficAgent>>();
    /// <summary>
    /// started records a start request, and notYetStarted stays true until Start runs. A
    /// StartTraffic call made before Start therefore only sets started, and Start launches the
    /// coroutine later.
    /// </summary>
    bool started = false;
	bool notYetStarted = true;

    CarDragRace playerCar;




    public int maxInstancesCreatePerFrame = 10;

    public bool precacheVisual = true;

    int instancesCreatedInFrame = 0;

    public System.Collections.Generic.List<CachedSpline> GeneratorTracks
    {
        get { return generatorTracks; }
    }

    public System.Collections.Generic.List<string> GeneratorTrackNames
    {
        get { return generatorTracksNames; }
    }


    public void SetTestState(bool state, float time)
    {
        // Test mode stays off for a negative time even when state is true, and the container of
        // spawned traffic is shown only while test mode is on.
        generatorTest = state && time >= 0;
        editorTime = time;

		if (trafficOnRoad)
		{
			trafficOnRoad.gameObject.SetActive(generatorTest);
		}
    }

    /// <summary>
    /// Returns the spline's index, appending the spline when it is not listed yet; for example,
    /// with A and B listed, an unknown C gets index 2.
    /// </summary>
    public int TrackId(CachedSpline track)
    {
        int i = GeneratorTracks.IndexOf(track);
        if(i == -1)
        {
            i = AddTrack(track);
        }

        return i;
    }

    private int AddTrack(CachedSpline track)
    {
        int retVal = generatorTracks.Count;

        // Names and references are appended together so that both lists keep the same indices.
        generatorTracksNames.Add(track.name);
        generatorTracks.Add(track);

        return retVal;
    }

	public bool StartOnActivated
	{
		get
		{
			// True when either the serialized flag or the activation type asks for it; the setter
			// changes only the flag, as does MainTraffic's below.
			return startOnActivated || (activateType == ActivateType.OnActivated); 
		}
		set
		{ 
			startOnActivated = value; 
		}
	}

	public bool MainTraffic
	{
		get
		{
            return mainTraffic || (activateType == ActivateType.MainTraffic);
        }
        set
        {
            mainTraffic = value;
        }
    }

    public static string trafficStuffingTag = "TrafficEditorStuffing";

    public static void StartMain()
    {
        // Disabled generators are skipped but stay in the list.
        foreach(TrafficGenerator gen in mainGenerators)
        {
            if(gen.enabled)
            {
                gen.StartTraffic();
            }
        }
    }

    bool IsActiveTrafficItem(TrafficInfo info)
    {
        return info.enabled;
    }

    void Awake()
    {
        // Only main generators that do not start on activation are queued for StartMain.
        if (MainTraffic && !StartOnActivated)
        {
            mainGenerators.Add(this);
        }

        // Resolves each saved name into a spline and keeps a null slot for an empty name, so
        // indices keep lining up with trackId.
        for (int i = 0; i < generatorTracksNames.Count; ++i)
        {
            string trackName = generatorTracksNames[i];
            if (trackName == null || trackName.Length == 0)
            {
                generatorTracks.Add(null);
                continue;
            }

            CachedSpline ptr = this.ResolveType<CachedSpline>(trackName);
            generatorTracks.Add(ptr);
        }

        // With no saved names, ids come from each entry's own spline in first-seen order: entries
        // on A, B, A get ids 0, 1, 0, and A and B are appended to the track lists.
        if(generatorTracksNames.Count == 0)
        {
            Dictionary<CachedSpline, int> splinesDictionary = new Dictionary<CachedSpline, int>();
            foreach (TrafficInfo ti in traffic)
            {
                if(ti.track == null)
                {
                    BuildLog.Log("Unable restore track for traffic agent in" + gameObject.name, BuildLog.Verbosity.High);
                    ti.trackId = -1;
                }
                else
                {
                    if(!splinesDictionary.TryGetValue(ti.track, out ti.trackId))
                    {
                        ti.trackId = splinesDictionary.Count;
                        splinesDictionary.Add(ti.track, ti.trackId);
                        AddTrack(ti.track);
                    }
                }
            }
        }
        else
        {
            bool invalid = false;

            foreach(TrafficInfo ti in traffic)
            {
                // An entry without an id gets one from its spline, which is appended if new; any
                // other entry has its spline restored from the resolved list by id.
                if(ti.trackId == -1)
                {
                    invalid = true;
                    ti.trackId = (ti.track != null) ? TrackId(ti.track) : -1;
                }
                else
                {
                    ti.track = generatorTracks[ti.trackId];
                }

            }
        }

		// Reset so that StartTraffic calls made before Start only record the request.
		notYetStarted = true;
		started = false;

		// remove bad traffic items
		for (int i = traffic.Count - 1; i >= 0; --i)
		{
			if (traffic[i].agent == null || traffic[i].track == null)
			{
				Debug.LogError("Invalid traffic agent record " + i + "  in " + name);
				traffic.RemoveAt(i);
			}
		}

        // Takes a pool instance for each entry's visual and loads the whole queue at once. Start
        // hands these instances back, so they stay loaded and free for later agents.
        if (precacheVisual)
        {
            foreach (TrafficInfo ti in traffic)
            {
                if(ti.agent.subPart)
                    precache.Add(TrafficPool.Instance.GetInstance(ti.agent.subPart));
            }
            while (TrafficPool.Instance.LoadOnce()) ;
        }
    }

	void OnTrigger(Collider c)
	{
		// Starts only when the reported collider belongs to this generator's own object.
		if (c.gameObject == gameObject)
		{
			StartTraffic();
		}
	}

	void OnDestroy()
	{
		// Undoes the registrations made in Awake and Start.
		if (Race.Instance)
		{
			Race.Instance.CurrentGenerators.Remove(this);
		}
		if (MainTraffic)
		{
			mainGenerators.Remove(this);
		}
		if (playerCar != null)
		{
			playerCar.UnsetupTriggerReaction(OnTrigger);
		}
    }

	List<Tuple<float, TrafficInfo>> GetCarListToCreate()
    {
		List<Tuple<float, TrafficInfo>> retVal = new List<Tuple<float, TrafficInfo>>();
        foreach (TrafficInfo it in traffic)
        {
            if (!IsActiveTrafficItem(it))
                continue;
			retVal.Add(Tuple.Create(it.time, it));
		}

		// Sorts by spawn time; the comparer scales the difference by 100 and truncates it to int,
		// so times less than 0.01 s apart compare as equal.
		retVal.Sort((s1, s2) => (int)((s1._1 - s2._1) * 100));

		return new List<Tuple<float, TrafficInfo>>(retVal);
    }

    void OnEnable()
    {
		if (trafficOnRoad != null)
		{
            trafficOnRoad.gameObject.SetActive(true);
		}
    }
    void OnDisable()
    {
        // While disabled, pooled visuals are handed back and the container of spawned agents is
        // hidden.
        ReleaseVisual();
        if (trafficOnRoad != null)
	    {
            trafficOnRoad.gameObject.SetActive(false);
        }
    }

    void Start()
    {
		if (Race.Instance)
		{
			Race.Instance.CurrentGenerators.Add(this);
		}

		// Returning the visuals taken in Awake leaves them loaded in the pool for reuse.
		foreach(var pi in precache)
		{
			TrafficPool.Instance.ReleaseInstance(pi);
		}
		
		track = TrackControl.Instance;

        // Parent of every spawned agent, so enabling, disabling or test mode can show or hide all
        // of them at once.
        trafficOnRoad = new GameObject("_TrafficOnRoad_" + this.name).transform;

        if (skipVisibility)
        {
		    visibility = null;
        }
        else
        {
            visibility = VisibilityManager.Instance;
            if(visibility == null)
            {
                Debug.LogWarning("No VisibilityManager found - unable to activate traffic visibility optimization.");
            }
        }
		notYetStarted = false;

		// The pending list is built here, so a coroutine started later finds it ready.
		toCreate = GetCarListToCreate();
		currTime = 0;

		// A StartTraffic call made before Start set started; the flag is cleared first, otherwise
		// StartTraffic would not launch the coroutine.
		if (started || StartOnActivated)
		{
			started = false;
			StartTraffic();
		}
		else
		{
			// Trigger-activated generators wait for the player's trigger reaction; main and manual
			// ones wait for StartMain or a direct call.
			if (!MainTraffic && activateType != ActivateType.Manual)
			{
				playerCar = CarDragRace.holder.Resolve("player");
				playerCar.SetupTriggerReaction(OnTrigger);
			}
		}
    }

    float SpeedConvertor(float baseSpeed)
    {
        return baseSpeed;
    }

    public void StartTraffic()
    {
        // Before Start has run, the request is only stored; a second call after the coroutine is
        // running does nothing.
        if (notYetStarted)
        {
            started = true;
            return;
        }

        if (started == false)
        {
            started = true;
            StartCoroutine(TrafficCoroutine());
        }
    }

    /// <summary>
    /// World position where the item would appear now, given the time elapsed since its scheduled
    /// spawn.
    /// </summary>
    Vector3 PredictStartPos(Tuple<float, TrafficInfo> item)
    {
        float startTime = PredictStartPos(item._2, item._1 - currTime);

        CachedSpline track = GetTrafficTrack(item._2);
		track.GetPositionOnSpline(startTime, out var pos, out var rot);
		
		return pos;
    }

	public CachedSpline GetTrafficTrack(TrafficInfo item)
	{
		// Uses the entry's own spline when set and otherwise looks it up by trackId.
		return (item.track == null) ? GeneratorTracks[item.trackId] : item.track;
	}

    /// <summary>
    /// Returns a normalized spline position: the spawn point's projection, or else the start
    /// (Direct) or the end. It is then shifted by the distance travelled since the scheduled time.
    /// For example, speed 10, length 1000 and timeOffset -5 (five seconds late) add 0.05 going
    /// Direct and subtract 0.05 otherwise.
    /// </summary>
    public float PredictStartPos(TrafficInfo item, float timeOffset)
    {
        float itemSpeed = SpeedConvertor(item.speed);
        Transform spawnPoint = item.spawnPoint;
        CachedSpline track = GetTrafficTrack(item);

        TrackDirection dir = item.direction;
        float retVal = (spawnPoint != null) ? track.GetPositionOnSpline(spawnPoint.transform.position, null).globalPosition : (dir == TrackDirection.Direct ? 0.0f : 1.0f);
        retVal += -timeOffset * itemSpeed / track.Length * ((dir == TrackDirection.Direct) ? 1.0f : -1.0f);
               
        return retVal;
    }

    void GenerateIter(float lastCreationTime, bool checkForDelete, CarDragRace player = null)
    {
        // Squared distances avoid square roots: the squared far clip plane bounds deletion, and
        // the squared near zone bounds dropped spawns.
        Transform cameraTransform = Camera.main.transform;
        float qFrustumDist = Mathf.Pow(Camera.main.farClipPlane, 2);
        float qZoneDist = carNearZoneDist * carNearZoneDist;

        instancesCreatedInFrame = 0;
        // toCreate is sorted by time, so the loop stops at the first future item or after
        // maxInstancesCreatePerFrame creations; the rest wait for later frames.
        for (int i = 0; i < toCreate.Count; ++i)
        {
            if (instancesCreatedInFrame >= maxInstancesCreatePerFrame)
                break;

            Tuple<float, TrafficInfo> item = toCreate[i];
            if (currTime + float.Epsilon < item._1)
            {
                break;
            }

            // An item whose predicted start lies within carNearZoneDist of the player, on a spline
            // known to TrackControl, is dropped instead of created, so cars do not appear right
            // next to the player.
            if(player)
            {
                int trackIndex = track.FindTrack(generatorTracks[item._2.trackId]);
				if(trackIndex != -1)
                {
                    Vector3 startPoint = PredictStartPos(item);
                    float dist2 = startPoint.Distance2(player.transform.position);
                    if(dist2 < qZoneDist)
                    {
                        toCreate.Remove(item);
                        // Stepping i back after a removal keeps the item that shifted into this
                        // slot from being skipped.
                        i--;
                        continue;
                    }
                }
            }

            // Reuses the agent last built for this entry if it still exists, otherwise
            // instantiates the prefab. A reused agent that still has a spline is first removed
            // from the per-spline lists so that it is not listed twice.
            TrafficAgent agent = (item._2.createdAgent != null && item._2.createdAgent.IsAlive && (TrafficAgent)item._2.createdAgent.Target != null) ? (TrafficAgent)item._2.createdAgent.Target : Instantiate(item._2.agent.gameObject).GetComponent<TrafficAgent>();
            if (item._2.createdAgent != null && ReferenceEquals(item._2.createdAgent.Target, agent) && agent.theWay != null)
                OnDelete(agent);
            item._2.createdAgent = new WeakReference(agent);

            agent.gameObject.transform.parent = trafficOnRoad;
            agent.theWay = generatorTracks[item._2.trackId];
            // At most float.Epsilon, since any later item has already ended the loop above.
            agent.timeOffset = item._1 - currTime;
            agent.speed = SpeedConvertor(item._2.speed);
            agent.direction = item._2.direction;
            agent.track = track;
            agent.spawnPoint = item._2.spawnPoint;
            agent.gameObject.SetActive(true);
            agent.routeChange = item._2.routeChange;
            agent.nextChanges = (item._2.nextChanges != null) ? item._2.nextChanges : new List<RouteChange>();
            agent.unstopable = item._2.unstopable;
            agent.controller = speedController;

            if(item._2.registerDependency)
            {
                agent.RegisterDependency(item._2.dependencyName);
            }
            
            // The camera point of interest is moved onto the new agent and centered on it.
            if (item._2.camPoi != null)
            {
                item._2.camPoi.transform.parent = agent.transform;
                item._2.camPoi.transform.localPosition = Vector3.zero;
            }

            agent.DoStart(true);

            toCreate.Remove(item);
            i--;

            // Without a VisibilityManager, the agent is queued for the distance check below.
            if (!visibility)
            {
                toDelete.Add(new WeakReference(agent));
            }

            instancesCreatedInFrame++;
            AddAgent(agent, agent.theWay);
        }

        // Dead references are dropped, and agents whose squared distance to the camera exceeds 1.5
        // times the squared far clip plane are destroyed.
        if (checkForDelete)
        {
            for (int i = 0; i < toDelete.Count; ++i)
            {
                var it = toDelete[i];
                if (!it.IsAlive)
                {
                    toDelete.Remove(it);
                    continue;
                }

                var agent = (TrafficAgent)it.Target;
                if (!agent || agent.transform.localPosition.Distance2(cameraTransform.position) > qFrustumDist * 1.5f)
                {
                    if (agent)
                    {
                        Destroy(agent.gameObject);
                    }

                    toDelete.Remove(it);
                }
            }
        }

        // Cyclic traffic restarts the schedule once every spawn time has passed and all pending
        // items have been created or dropped.
        if (cyclic && currTime >= lastCreationTime && toCreate.Count == 0)
        {
            currTime = 0;
            toCreate = GetCarListToCreate();
        }
    }

    IEnumerator TrafficCoroutine()
    {
        currTime = 0;
        float lastCreationTime = 0;
        // lastCreationTime becomes the latest spawn time across all entries, enabled or not.
        foreach (var it in traffic)
        {
            lastCreationTime = Mathf.Max(lastCreationTime, it.time);
        }

        CarDragRace player = CarDragRace.holder.Resolve("player");
        // Runs once per frame for the generator's lifetime, resolving the player again while it is
        // still missing.
        while (true)
        {
            if (player == null)
            {
                player = CarDragRace.holder.Resolve("player");
            }
            GenerateIter(lastCreationTime, checkForDelete, player);

            yield return null;
        }
    }

    public void OnDelete(TrafficAgent agent)
    {
        List<TrafficAgent> targetAgents;
        if (agents.TryGetValue(agent.theWay, out targetAgents))
            targetAgents.Remove(agent);
    }

    /// <summary>
    /// Called with the spline the agent left; the agent is then listed under its new theWay.
    /// </summary>
    public void OnChangeWay(TrafficAgent agent, CachedSpline wayBefore)
    {
        List<TrafficAgent> targetAgents;
        if (agents.TryGetValue(wayBefore, out targetAgents))
            targetAgents.Remove(agent);

        AddAgent(agent, agent.theWay);
    }

    public void AddAgent(TrafficAgent agent, CachedSpline way)
    {
        List<TrafficAgent> targetAgents;
        if (!agents.TryGetValue(way, out targetAgents))
        {
            targetAgents = new List<TrafficAgent>();
            agents[way] = targetAgents;
        }

        targetAgents.Add(agent);
    }

    void Update()
    {
        UpdateInGame(Time.deltaTime);
    }

    List<TrafficAgent> postActions = new List<TrafficAgent>();
    /// <summary>
    /// Advances the clock and updates every agent. An agent whose theWay changed during its update
    /// is swap-removed here and re-added after the loop, because the dictionary cannot gain keys
    /// while its keys are being enumerated.
    /// </summary>
    void UpdateInGame(float delta)
    {
        currTime += delta;

        postActions.Clear();
        foreach (var it in agents.Keys)
        {
            List<VisibilityManager.FromTo> vis = (visibility != null) ? visibility.GetVisibility(it) : null;
            
            List<TrafficAgent> agentPerTrack = agents[it];

            int colled = agentPerTrack.Count;
            for (int i = 0; i < colled; ++i)
            {
                TrafficAgent agent = agentPerTrack[i];
                agent.UpdateAgent(vis, delta);

                if (agent.theWay != it)
                {
                    // The last agent fills slot i, which is checked again, and the count shrinks
                    // so that no agent is updated twice.
                    agentPerTrack[i] = agentPerTrack[colled - 1];
                    i--;
                    colled--;
                    agentPerTrack.RemoveAt(colled);

                    postActions.Add(agent);
                }
            }
        }


        for (int i = postActions.Count - 1; i >= 0; --i)
        {
            TrafficAgent agent = postActions[i];
            // Agents whose new theWay is null are not re-added and so drop out of the per-spline
            // lists.
            if (agent.theWay)
            {
                List<TrafficAgent> targetAgents;
                if (!agents.TryGetValue(agent.theWay, out targetAgents))
                {
                    targetAgents = new List<TrafficAgent>(1);
                    agents[agent.theWay] = targetAgents;
                }

                targetAgents.Add(agent);
            }
        }
    }

	void ReleaseVisual()
    {
        // Skipped when no pool exists or the pool has been disabled.
        if (TrafficPool.Exist && TrafficPool.Instance.IsActive)
        {
            foreach (var it in agents.Keys)
            {
                List<TrafficAgent> agentPerTrack = agents[it];
                int colled = agentPerTrack.Count;
                for (int i = 0; i < colled; ++i)
                {
                    agentPerTrack[i].ReleaseVisual();
                }
            }
        }
    }

    void OnDrawGizmos()
    {
        // Marks each live agent with a yellow sphere raised by its collider's height.
        if(gizmoInfo.markTraffic)
        {
            foreach (var it in agents.Keys)
            {
                foreach(var car in agents[it])
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawSphere(car.transform.position + car.GetComponent<Collider>().bounds.size.y * Vector3.up, 1);
                }
            }
        }

        if (gizmoInfo.draw)
        {
            Gizmos.color = gizmoInfo.color;
            Gizmos.DrawSphere(gizmoInfo.pos, 1);
        }
    }


    /// <summary>
    /// Editor drawing settings: an optional sphere at pos and optional markers on spawned traffic.
    /// </summary>
    public struct GizmoInfo
    {
        public bool draw;
        public bool markTraffic;
        public Vector3 pos;
        public Color color;
    }
    
    List<TrafficPool.Pool.Instance> precache = new List<TrafficPool.Pool.Instance>();

    /// <summary>
    /// A spawn whose predicted start lies within this distance of the player is dropped.
    /// </summary>
    public float carNearZoneDist = 60;
}
