/*
 * Moves one traffic vehicle along a cached spline and keeps all of its movable state in a single
 * serializable struct, so the state can be snapshotted and put back. An outside caller drives
 * UpdateAgent with visibility ranges and a time step. That call advances a normalized 0..1 spline
 * position and turns pending route changes into Bezier lane-change curves. It deactivates the
 * agent once the position leaves the range, and it only moves the transform and loads the pooled
 * visual while the position lies in a visible range. Two coroutines hosted on the TrackControl
 * poll every half second: one works out which obstacle track the agent belongs to, the other flags
 * nearby obstacles so the agent slows down. The agent registers itself with Obstacles for at most
 * one track at a time and reports its position, speed and size through IObstacle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

[ExecuteInEditMode]
public class TrafficAgent : MonoBehaviour, IObstacle
{
    /// <summary>
    /// Holds every per-agent motion value that Dump and Restore carry; the properties below read
    /// and write straight into the dump field, so this struct is the agent's live state and not a
    /// separate copy.
    /// </summary>
    [Serializable]
    internal struct TrafficDump
    {
        internal bool isActive;
        internal CachedSpline theWay;
        internal RouteChange routeChange;
        internal List<RouteChange> nextChanges;
        internal float speed;
        internal float timeOffset;
        internal TrackDirection direction;
		internal float pos;
        internal float obstaclePos;
        internal int currentTrack;
        internal float oncomingTargetTimer;
        internal BezierRearrange rearrange;
        internal bool rotateAfterRearrange;
        internal bool splineChanged;
        internal float positionBefore;
        internal float positionAfter;

        internal TrafficDump Dump(bool isActive)
        {
            // Assigning this copies all value fields at once; the reference fields are then
            // replaced so the snapshot does not share the list or curve object with the live
            // agent.
            var res = this;
            // A separate list is needed because GetNextChange removes items from the live list;
            // nextChanges must be non-null here, since the List constructor throws on null.
            res.nextChanges = new List<RouteChange>(this.nextChanges);
            res.rearrange = rearrange != null ? new BezierRearrange(rearrange) : null;
            // Activity is not tracked in the live struct, so it is stamped in only when a snapshot
            // is taken.
            res.isActive = isActive;
            return res;
        }
    }
    private TrafficDump dump;
    internal TrafficDump Dump()
    {
        // The snapshot records whether the GameObject itself is active, ignoring its parents.
        return dump.Dump(this.gameObject.activeSelf);
    }
    internal void Restore(TrafficDump source)
    {
        // The pooled visual and the lane-change obstacle are dropped first, so the restored agent
        // starts with no visual and no active rearrange obstacle; ReleaseVisual also clears
        // visibilityState when an instance is held, so the next NeedProcess reacquires the visual
        // if the agent is in range.
        ReleaseVisual();
        rearrangeObstacle.StopObstacle();

        dump.theWay = source.theWay;
        dump.routeChange = source.routeChange;
        // The list is copied again so the same snapshot can be restored more than once.
        dump.nextChanges = new List<RouteChange>(source.nextChanges);
        dump.speed = source.speed;
        dump.timeOffset = source.timeOffset;
        dump.direction = source.direction;
        dump.pos = source.pos;
        dump.obstaclePos = source.pos;
        dump.currentTrack = source.currentTrack;
        dump.oncomingTargetTimer = source.oncomingTargetTimer;
        dump.rearrange = source.rearrange != null ? new BezierRearrange(source.rearrange) : null;
        dump.rotateAfterRearrange = source.rotateAfterRearrange;
        dump.splineChanged = source.splineChanged;
        dump.positionBefore = source.positionBefore;
        // positionAfter is set from the saved positionAfter.
        dump.positionAfter = source.positionAfter;

        // Changing the active state runs OnDisable or OnEnable, which unregisters the agent from,
        // or re-registers it with, its obstacle track.
        gameObject.SetActive(source.isActive);
    }

    /// <summary>
    /// Used to look up tracks by spline or position and also to host the UpdateTrack and
    /// CheckSafeDistance coroutines; setting it to null ends both loops at their next check.
    /// </summary>
    public TrackControl track;
	public CachedSpline theWay
    {
        get { return dump.theWay; }
        set { dump.theWay = value; }
    }
	public RouteChange routeChange
    {
        get { return dump.routeChange; }
        set { dump.routeChange = value; }
    }

	public List<RouteChange> nextChanges
    {
        get { return dump.nextChanges; }
        set { dump.nextChanges = value; }
    }
	public float speed
    {
        get { return dump.speed; }
        set { dump.speed = value; }
    }
	public float timeOffset
    {
        get { return dump.timeOffset; }
        set { dump.timeOffset = value; }
    }
	public TrackDirection direction
    {
        get { return dump.direction; }
        set { dump.direction = value; }
    }

	/// <summary>
	/// Normalized position along theWay; ORIGINAL agents start at 0 and move up, REVERSE agents
	/// start at 1 and move down.
	/// </summary>
	private float pos
    {
        get { return dump.pos; }
        set { dump.pos = value; }
    }
	/// <summary>
	/// The value reported to Obstacles through Position(); it is set to -1 while the agent is
	/// invisible and only has a position-based track.
	/// </summary>
	private float obstaclePos
    {
        get { return dump.obstaclePos; }
        set { dump.obstaclePos = value; }
    }
	private int currentTrack
    {
        get { return dump.currentTrack; }
        set { dump.currentTrack = value; }
    }
	private float oncomingTargetTimer
    {
        get { return dump.oncomingTargetTimer; }
        set { dump.oncomingTargetTimer = value; }
    }


    public UnityEngine.Transform spawnPoint;
    public bool unstopable;
    public SpeedControl controller;
    public TrafficGenerator generator;
    public TrafficAgentSubPart subPart;

    /// <summary>
    /// Pooled visual held only while the agent is visible; waitForLoad stays true until that
    /// instance reports Loaded.
    /// </summary>
    private TrafficPool.Pool.Instance instance;
    private bool waitForLoad;

    public float            severity                   = 1f;
    public float            oncomingTargetDelay        = 1f;
    private UnityEngine.Vector3 _velocity = UnityEngine.Vector3.zero;
    public float            collisionVelocityThreshold = 3f;
    /// <summary>
    /// Static, so one value applies to all agents.
    /// </summary>
    public static float ForceOther = 400f;
    public static float ExpForceOther = 2000f;
    public float            throwingDuration = 0.2f;
    public float            throwingTorgue = 25f;
	private float           throwingDir = 1f;
    public UnityEngine.Transform pillar1;
    public UnityEngine.Transform pillar2;
    /// <summary>
    /// True only when both pillar transforms are set; the heading is then taken from two spline
    /// points instead of the spline tangent.
    /// </summary>
    bool pillarConnection;
    float pillarsDist;
    Vector3 toCenterFromPillar;
    public string trafficId;

    public List<CarSound.AudioClipExt> GetPassSound(Transform opponent)
    {
        return sounds.GetPassSound(opponent);
    }

	/// <summary>
	/// World-space speed, passed through the controller when one is assigned.
	/// </summary>
	public float Speed { get{ return controller != null?controller.UpdateSpeed(speed):speed; } }
    public TrafficSounds    sounds;
    /// <summary>
    /// Multiplier in the range 0..1 that UpdateAgent ramps up or down; a collision forces it to 0.
    /// </summary>
    float speedCoeff = 1f;
    bool componentsAlreadyInstantianted;
    private Transform myTransform;
    private float _splineSpeed;
    /// <summary>
    /// Index of the TrackControl track whose spline is theWay, or -1 when theWay is not one of
    /// them.
    /// </summary>
    private int realTrack;
    private bool collided;
    /// <summary>
    /// Track on which this agent is currently registered with Obstacles; -1 means not registered.
    /// </summary>
    private int currentObstacleTrack = -1;
    private float obstacleSize;
    private float throwingTime;
    /// <summary>
    /// Index among traffic tracks found by UpdateTrack, or -1.
    /// </summary>
    private int trafficTrack = -1;
    private RouteChange.RouteChangeInfo rInf;
    private MovingPlatform movingPlatform;
    private DynamicObstacle rearrangeObstacle;
    private List<GameObject> subItems = new List<GameObject>();
    /// <summary>
    /// Remembers the obstacle track across a disable so OnEnable can register again.
    /// </summary>
    private int beforeDisable = -1;
    /// <summary>
    /// Real time of the last crash force, used by ApplyForce to limit forces to one every 0.5 s.
    /// </summary>
    private float forceTimestamp;
    private bool started;
    /// <summary>
    /// Mirrors the last NeedProcess result; it decides whether coroutines do work and whether
    /// MoveAway runs.
    /// </summary>
    private bool visibilityState;
    private bool obstacleOntheWay;

    public bool forceStop;

    /// <summary>
    /// A pending obstacle track change from switchFrom to switchTo, applied by performSwitch once a
    /// lane change passes its midpoint.
    /// </summary>
    private bool delayedSwitch;
    private int switchFrom;
    private int switchTo;

    #region Transform
    /// <summary>
    /// Returns the transform cached in Awake, so it is null before Awake runs.
    /// </summary>
    public new Transform transform
    {
        get
        {
            return myTransform;
        }
    }
    #endregion

    /// <summary>
    /// Speed in normalized spline units per second, for example Speed 20 on a way of length 400
    /// gives 0.05, and -0.05 for REVERSE; when a controller is set the stored value is ignored.
    /// </summary>
    public float splineSpeed
    {
        get
        {
            return controller != null ? controller.GetSplineSpeed(speed, theWay, direction) : _splineSpeed;
        }
        set
        {
            _splineSpeed = value;
        }
    }

    private BezierRearrange rearrange
    {
        get { return dump.rearrange; }
        set { dump.rearrange = value; }
    }
    private bool rotateAfterRearrange
    {
        get { return dump.rotateAfterRearrange; }
        set { dump.rotateAfterRearrange = value; }
    }

    private bool splineChanged
    {
        get { return dump.splineChanged; }
        set { dump.splineChanged = value; }
    }
    private float positionBefore
    {
        get { return dump.positionBefore; }
        set { dump.positionBefore = value; }
    }
    private float positionAfter
    {
        get { return dump.positionAfter; }
        set { dump.positionAfter = value; }
    }

    public float Pos
    {
        get
        {
            return pos;
        }
    }

    /// <summary>
    /// A negative direction gives a throwingDir of 1 and any other value gives -1; FixedUpdate
    /// applies the torque while throwingTime counts down.
    /// </summary>
    public void ActivateThrowAway(float direction)
    {
        if (!unstopable)
        {
            throwingTime = throwingDuration;
            throwingDir = direction < 0 ? 1 : -1;
        }
    }
    /// <summary>
    /// Kinematic agents have no physics velocity, so another agent's computed velocity is used
    /// instead; objects without a TrafficAgent give zero.
    /// </summary>
    private Vector3 HidenVelocity(GameObject other)
    {
        var component = other.GetComponent<TrafficAgent>();
        return component ? component.velocity : Vector3.zero;
    }

    public void CrashForceApplied()
    {
        forceTimestamp = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Returns true at most once per 0.5 s of real time and only after a collision, restarting the
    /// interval each time it does.
    /// </summary>
    bool ApplyForce()
    {
        if (collided && (Time.realtimeSinceStartup - forceTimestamp) > 0.5f)
        {
            forceTimestamp = Time.realtimeSinceStartup;
            return true;
        }
        return false;
    }
    /// <summary>
    /// The relative velocity is corrected by subtracting this agent's computed velocity and adding
    /// the other agent's, since both are moved by hand. A hit whose component along the contact
    /// normal exceeds the threshold turns the body dynamic and moves it to the after-collision
    /// layer. It also zeroes speedCoeff, after which UpdateAgent stops moving the agent.
    /// </summary>
    void OnCollisionEnter(Collision c)
    {

		var other = c.contacts [0].otherCollider.gameObject;
		Vector3 velocity = c.relativeVelocity - this.velocity + HidenVelocity (other);
		if (!collided) {
			if (Mathf.Abs (Vector3.Dot (velocity, c.contacts [0].normal)) > collisionVelocityThreshold) {
                this.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                this.GetComponent<Rigidbody>().isKinematic = false;
                this.gameObject.layer = LayerMask.NameToLayer("TrafficAfterCollision");
				collided = true;
				speedCoeff = 0;
			}
		}

		// Forces only apply against bodies that have a Rigidbody, and are rate-limited by
		// ApplyForce.
		if (other.GetComponent<Rigidbody>() != null && ApplyForce()) {
			this.GetComponent<Rigidbody>().AddForceAtPosition (-velocity* ForceOther, c.contacts [0].point, ForceMode.Impulse);
			this.GetComponent<Rigidbody>().AddExplosionForce (velocity.magnitude * ExpForceOther, c.contacts [0].point + UnityEngine.Random.insideUnitSphere, 3f);
		}
    }

    /// <summary>
    /// Takes the change at the end of the list, which DoStart reversed, so changes are used in
    /// their original order; an empty list leaves routeChange as it is.
    /// </summary>
    void GetNextChange()
    {
        if (nextChanges.Count > 0)
        {

            routeChange = nextChanges [nextChanges.Count - 1];
			nextChanges.RemoveAt (nextChanges.Count - 1);
            rInf = routeChange.InitAgent();
        }
    }

	void Start()
	{
		DoStart (false);
	}

	/// <summary>
	/// Leaves any current obstacle track first, so the agent is registered on at most one track. It
	/// clears beforeDisable so OnEnable does not re-add a stale track, and passing -1 only
	/// unregisters.
	/// </summary>
	void MoveToTrack(int track)
	{
		RemoveFromTrack ();
		beforeDisable = -1;
		this.currentObstacleTrack = track;
		if (this.currentObstacleTrack != -1) 
		{
			Obstacles.OnEnter (this, this.currentObstacleTrack);
		}
	}

	void RemoveFromTrack()
	{
		if (this.currentObstacleTrack != -1) 
		{
			Obstacles.OnLeave (this, this.currentObstacleTrack);
			this.currentObstacleTrack = -1;
		}

	}

    /// <summary>
    /// toCenterFromPillar is the offset from pillar1 to its parent, expressed in the parent's local
    /// frame; pillarsDist is the pillar spacing as a fraction of the way length, negated for
    /// REVERSE.
    /// </summary>
    void InitPillars()
    {
        pillarConnection = (pillar1 != null && pillar2 != null);
        if (pillarConnection)
        {
            toCenterFromPillar = Quaternion.Inverse(pillar1.parent.rotation)
                    * (pillar1.parent.position - pillar1.position);
            pillarsDist = (pillar1.position - pillar2.position).magnitude / theWay.Length;
        }
        if (direction == TrackDirection.REVERSE)
        {
            pillarsDist *= -1;
        }

    }

    /// <summary>
    /// Does its work only once unless force is true; sound and rearrange helpers are created only
    /// on the first run. It sets up the route list, the start position and the track registration,
    /// starts the polling coroutines, and always leaves the object inactive so NeedProcess can
    /// activate it when it comes into view.
    /// </summary>
    public void DoStart(bool force = false)
    {
        if (!force && started) return;
        if (!componentsAlreadyInstantianted)
        {
            if (sounds)
            {
                sounds = Instantiate(sounds.gameObject).GetComponent<TrafficSounds>();
                sounds.transform.parent = transform;
                sounds.transform.localPosition = Vector3.zero;
                sounds.transform.localRotation = Quaternion.identity;
            }
            rearrangeObstacle = new GameObject("rearrangeObstacle").AddComponent<DynamicObstacle>();
            rearrangeObstacle.transform.parent = myTransform;
            rearrangeObstacle.transform.localPosition = Vector3.zero;
            componentsAlreadyInstantianted = true;
        }
        visibilityState = false;
        started = true;
        this.GetComponent<Rigidbody>().isKinematic = true;
        foreach (Transform t in myTransform) {
            if (t.gameObject.activeSelf) {
                subItems.Add (t.gameObject);
            }
        }
        movingPlatform = this.gameObject.GetComponent<MovingPlatform> ();
		if (this.nextChanges == null) {
            this.nextChanges = new List<RouteChange>();
		}
		// Reversed so GetNextChange can take items from the end in their original order.
		this.nextChanges.Reverse ();

        if (this.routeChange == null)
        {
            GetNextChange();
        }
        else
        {
            rInf = routeChange.InitAgent();
        }

        collided = false;
        if (this.GetComponent<Rigidbody>() == null)
        {
            Debug.LogError("No collider in agent: " + this.name);
            this.gameObject.SetActive(false);
            return;
        }
        if (this.GetComponent<Rigidbody>().GetComponent<Collider>() != null)
        {
            obstacleSize = this.GetComponent<Rigidbody>().GetComponent<Collider>().bounds.size.x;
        }

        currentTrack = -1;
        oncomingTargetTimer = 0;
        if (this.theWay == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        InitPillars();
        SetSplineSpeed();

        // REVERSE agents start at the far end and are turned around to face along their travel.
        if (direction == TrackDirection.ORIGINAL)
        {
            pos = 0;
        }
        else
        {
            pos = 1;
			myTransform.Rotate(Vector3.up, 180f);
        }

        realTrack = track.FindTrack(theWay);
        // A spawn point overrides the start position with its projection onto the way.
        if (spawnPoint != null)
        {
            pos = theWay.GetPositionOnSpline(spawnPoint.position).globalPosition;
        }
        // Shifts the start along the travel direction; for example, timeOffset -2 with splineSpeed
        // 0.05 gives pos 0.1.
        pos += -timeOffset * splineSpeed;
        SetPosition();
        // When the way matches a known track, the agent registers at once; otherwise UpdateTrack
        // keeps resolving a track until one is found.
        if (realTrack != -1)
        {
            currentTrack = realTrack;
            MoveToTrack(currentTrack);
        }
        else
        {
            track.StartCoroutine(UpdateTrack());
        }

        // Unstopable agents never run the safe-distance check, so only forceStop can slow them.
        if (!unstopable)
        {
            track.StartCoroutine(CheckSafeDistance());
        }

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The local variable hides the field and is stored through the property setter; pillarsDist is
    /// recomputed here and negated together with the speed for REVERSE.
    /// </summary>
    private void SetSplineSpeed()
    {
			float _splineSpeed = this.Speed / this.theWay.Length;
        if (pillarConnection)
        {
            pillarsDist = (pillar1.position - pillar2.position).magnitude / theWay.Length;
        }

        if (direction == TrackDirection.REVERSE)
        {
                _splineSpeed *= -1;
            pillarsDist *= -1;

        }
        splineSpeed = _splineSpeed;
    }

    private void SetPosition()
    {
        Vector3 position;
        Vector3 direction;
        theWay.GetPositionOnSpline(pos, out position, out direction);
        myTransform.localPosition = position;
        // The spline tangent is flipped for REVERSE so the vehicle faces its travel direction.
        myTransform.localRotation = Quaternion.LookRotation(this.direction == TrackDirection.ORIGINAL ? direction : -direction);
    }

    /// <summary>
    /// In pillar mode, the heading runs from a point pillarsDist back along the travel to the
    /// current point, and the body is placed at the rotated pillar-to-centre offset. The resulting
    /// velocity feeds velocity and any MovingPlatform.
    /// </summary>
    void UpdateAgent(float deltaTime)
    {
        Vector3 direction = Vector3.zero;
        Vector3 position = Vector3.zero;
        Quaternion rotation = Quaternion.identity;
        if (pillarConnection)
        {
            Vector3 pos1 = theWay.GetPositionOnSpline(pos);
            Vector3 pos2 = theWay.GetPositionOnSpline(pos - pillarsDist);
            direction = (pos1 - pos2).normalized;
            rotation = Quaternion.LookRotation(direction);
            position = pos1 + rotation * toCenterFromPillar;
        }
        else
        {
            Vector3 forceDir;
            theWay.GetPositionOnSpline(pos, out position, out forceDir);
            direction = this.direction == TrackDirection.ORIGINAL ? forceDir : -forceDir;
            rotation = Quaternion.LookRotation(direction);
        }
        myTransform.localPosition = position;
        myTransform.localRotation = rotation;
        this._velocity = direction * Speed * speedCoeff;

        if (movingPlatform != null)
        {
            movingPlatform.velocity = this._velocity;
        }
    }

    public Vector3 velocity
    {
        get
        {
            return this._velocity;
        }
    }

    /// <summary>
    /// Runs only while realTrack is -1 and does work only while the agent is visible. A changed way
    /// is looked up among the traffic tracks, which are numbered after the TracksNum regular
    /// tracks. Without a traffic track, the agent falls back to the track nearest its position and
    /// re-registers only when that track differs.
    /// </summary>
    IEnumerator UpdateTrack()
    {
        CachedSpline lastCheckedWay = null;
        while (track != null && realTrack == -1)
        {
            if (visibilityState) {
				if (theWay != lastCheckedWay) {
	                lastCheckedWay = theWay;
	                trafficTrack = track.FindTrafficTrack(theWay);
	                if (trafficTrack >= 0) {
	                    MoveToTrack (track.TracksNum + trafficTrack);
	                }
	            }
	            if (trafficTrack == -1) {
	                var trackInfo = this.track.GetTrack(this.myTransform.localPosition);
	                if (trackInfo._1 != currentObstacleTrack) {
	                    currentTrack = trackInfo._1;
	                    MoveToTrack (currentTrack);
	                }
	            }
        	}
            yield return new WaitForSeconds(0.5f);
        }

    }

    /// <summary>
    /// Asks Obstacles for the safe time with speedCoeff set to 1 for a moment, so the answer
    /// reflects full speed rather than the current slowed speed. A first value below 2 sets
    /// obstacleOntheWay, which makes UpdateAgent brake; when invisible or without a track, the flag
    /// is cleared.
    /// </summary>
    IEnumerator CheckSafeDistance()
    {
        yield return new WaitForSeconds(0.5f);
        while (track != null)
        {
            if (visibilityState)
            {
                if (realTrack != -1 || trafficTrack != -1)
                {
                    var coeff = speedCoeff;
                    speedCoeff = 1;
                    var safeTime = Obstacles.Instance.GetSafeTime(this, realTrack != -1 ? realTrack : currentObstacleTrack, 0);
                    speedCoeff = coeff;

                    if (sounds)
                    {
                        sounds.CheckKlaxon(safeTime, speedCoeff);
                    }
                    if (safeTime._1 < 2f)
                    {
                        obstacleOntheWay = true;
                    }
                    else
                    {
                        obstacleOntheWay = false;
                    }
                }
                else
                {
                    obstacleOntheWay = false;
                }
            }
            else
            {
                obstacleOntheWay = false;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void EnableHorn()
    {
        if (sounds)
        {
            sounds.EnableHorn();
        }
    }

    /// <summary>
    /// Disabling first lets OnDisable unregister the agent, and clearing track ends both
    /// coroutines; only this component is destroyed, not the GameObject.
    /// </summary>
    void Deactivate()
    {
        ReleaseVisual();
        gameObject.SetActive(false);
		RemoveFromTrack ();
        track = null;
        if (generator)
        {
            generator.OnDelete(this);
        }
        Destroy(this);
    }

    void Awake()
    {
        this.myTransform = this.gameObject.transform;
    }

    /// <summary>
    /// Torque fades linearly, for example from 25 × mass at the start to 12.5 × mass halfway
    /// through throwingDuration.
    /// </summary>
    void FixedUpdate()
    {
        if (throwingTime > 0)
        {
			throwingTime -= Time.fixedDeltaTime;
			GetComponent<Rigidbody>().AddTorque(Vector3.up * throwingDir * GetComponent<Rigidbody>().mass * Mathf.Lerp(0f, throwingTorgue, throwingTime / throwingDuration));
        }
    }

	/// <summary>
	/// Fails while a lane change runs or when the agent is not on a known track. It starts at a
	/// random neighbour and wraps around, taking the first available track that is not the player's
	/// desired one.
	/// </summary>
	public bool MoveAway(CarDragRace playerCar, float duration)
	{
        if (rearrange != null)
        {
            return false;
        }
		if (realTrack != -1)
        {
            List<TrackControl.NeigbourTrack> tracks = track.AvailableTracks(realTrack, this.pos, 0, TrackControl.Arrangement.Both, 0.5f);
            if (tracks.Count > 0)
            {
				var start = UnityEngine.Random.Range(0, tracks.Count);
				for (int i = 0; i < tracks.Count; i++) {
	                var newTrack = tracks[(i+start)%tracks.Count];
					if (newTrack.available && newTrack.trackId != playerCar.desiredTrack.trackId) {
						MoveAway(newTrack.trackId, duration);
	                	return true;
					}
				}
            }
        }
        return false;
	}

    /// <summary>
    /// The generator is told about the previous way after the new one is set.
    /// </summary>
    void SetNewWay(CachedSpline way)
    {
        CachedSpline prevWay = theWay;
        theWay = way;
        if (generator)
        {
            generator.OnChangeWay(this, prevWay);
        }
    }

	/// <summary>
	/// Does nothing while invisible. It projects the current pose onto the new way and aims ahead
	/// by splineSpeed × duration, for example 0.3 + 0.05 × 2 = 0.4. A Bezier curve is built to that
	/// point, and the obstacle track switch is deferred until the curve passes halfway.
	/// </summary>
	public void MoveAway(int trackId, float duration)
    {
        if (!visibilityState)
        {
            return;
        }
		SetNewWay(track.Track(trackId));
        positionBefore = pos;
        SetSplineSpeed();
		pos = theWay.GetPositionOnSpline(myTransform.localPosition).globalPosition + splineSpeed * duration;
        positionAfter = pos;
        rotateAfterRearrange = false;
        splineChanged = false;
        Vector3 toPosition, forward;
        theWay.GetPositionOnSpline(pos, out toPosition, out forward);
        rearrange = new BezierRearrange(myTransform.localPosition, myTransform.forward, toPosition, direction == TrackDirection.ORIGINAL ? forward : -forward, 0.5f, 0.5f);
        this.routeChange = null;
        SetSplineSpeed();
        this.NewTrack(true);
        if (visibilityState)
        {
            rearrangeObstacle.StartObstacle(this, Severity());
        }
    }

    /// <summary>
    /// Main per-tick step; collided agents and positions outside 0..1 are left untouched.
    /// speedCoeff changes by one per second toward 0 or 1, for example 1 to 0.98 after a 0.02 s
    /// tick while braking.
    /// </summary>
    public void UpdateAgent(List<VisibilityManager.FromTo> ranges, float deltaTime)
    {
        if (collided)
        {
            return;
        }
        if ((pos > 1 || pos < 0))
        {
            return;
        }

        if (obstacleOntheWay || forceStop)
        {
            speedCoeff -= deltaTime;
        }
        else
        {
            speedCoeff += deltaTime;
        }
        speedCoeff = Mathf.Clamp(speedCoeff, 0, 1);

        float prevPos = pos;
        pos += splineSpeed * speedCoeff * deltaTime;
        // Locals are passed by ref so the agent's own fields change only when Switch reports a
        // switch; an invisible agent passes a far-away sentinel position.
        if (routeChange)
        {
            var prevDir = this.direction;
            var prevWay = theWay;
            var pos = this.pos;
            var prevPosition = visibilityState ? myTransform.localPosition : -100000f * Vector3.one;
            var after = this.direction;
            if (routeChange.Switch(ref prevWay, ref pos, ref after, prevPos, splineSpeed, prevPosition, ref rInf))
            {
                this.direction = after;
                // The transform of an invisible agent is stale, so it is placed on the old way
                // first and the curve starts from that real pose.
                if (!visibilityState)
                {
                    UpdateAgent(deltaTime);
                    prevPosition = myTransform.localPosition;
                }
                SetNewWay(prevWay);
                positionBefore = prevPos;
                positionAfter = pos;
                this.pos = pos;
                // When the direction flips, the vehicle is turned 180 degrees once the curve ends.
                rotateAfterRearrange = !(prevDir == direction);
                splineChanged = false;
                Vector3 toPosition, forward;
                theWay.GetPositionOnSpline(this.pos, out toPosition, out forward);
                rearrange = new BezierRearrange(prevPosition, myTransform.forward, toPosition, direction == TrackDirection.ORIGINAL ? forward : -forward, routeChange.curveParam, routeChange.curveParam2);
                this.routeChange = null;
                SetSplineSpeed();
                this.NewTrack(true);
                if (visibilityState)
                {
                    rearrangeObstacle.StartObstacle(this, Severity());
                }
            }
        }
        // The curve is advanced by world distance. Up to the midpoint, pos stays at
        // positionBefore; after it, pos jumps to positionAfter and the pending track switch runs
        // once. When Move returns false, the curve is finished, so the obstacle stops and the next
        // route change is taken.
        if (rearrange != null)
        {
            Vector3 position = Vector3.zero;
            Vector3 direction = Vector3.zero;
            if (rearrange.Move(Speed * speedCoeff * deltaTime, ref position, ref direction))
            {
                myTransform.localPosition = position;
                myTransform.localRotation = Quaternion.LookRotation(direction);
                if (rearrange.Progress > 0.5f)
                {
                    if (!splineChanged)
                    {
                        splineChanged = true;

						performSwitch();
                    }
                    obstaclePos = pos = positionAfter;
                }
                else
                {
                    pos = positionBefore;
                }
                return;
            }
            rearrangeObstacle.StopObstacle();
            rearrange = null;
            GetNextChange();
            pos = positionAfter;
            if (rotateAfterRearrange)
            {
                gameObject.transform.Rotate(Vector3.up, 180f);
            }
        }
        // Reaching either end of the way removes the agent.
        if (pos >= 1 || pos <= 0)
        {
            Deactivate();
            return;
        }
        // Invisible agents skip transform updates; obstaclePos keeps following pos on a known
        // track, but is -1 when the track was found only by position.
        if (!NeedProcess(ranges))
        {
            if (realTrack != -1 || trafficTrack != -1)
            {
                this.obstaclePos = pos;
            }
            else if (currentTrack != -1)
            {
                this.obstaclePos = -1;
            }
            return;
        }
        UpdateAgent(deltaTime);
        if (realTrack != -1 || trafficTrack != -1)
        {
            this.obstaclePos = pos;
        }
        else if (currentTrack != -1)
        {
            // Position-based tracks need the 3D position projected onto that track's own spline.
            this.obstaclePos = track.GetPositionOnTrack(myTransform.localPosition, currentTrack).globalPosition;
        }
    }

    /// <summary>
    /// Pillars belong to the pooled instance, so they are cleared together with it.
    /// </summary>
    internal void ReleaseVisual()
    {
        if (instance != null)
        {
            pillar1 = null;
            pillar2 = null;
            pillarConnection = false;
            
            TrafficPool.Instance.ReleaseInstance(instance);
            instance = null;
            waitForLoad = false;
            visibilityState = false;
        }
    }

    /// <summary>
    /// Visible when ranges is null or pos lies within any inclusive from..to range. On a change, it
    /// takes or releases the pooled visual and toggles the GameObject. Once the visual loads, it
    /// enables the ambient component and rebuilds the pillar data from the loaded parts.
    /// </summary>
    private bool NeedProcess(List<VisibilityManager.FromTo> ranges)
    {
        bool visibility = false;
        if (ranges == null)
        {
            visibility = true;
        }
        else
        {
            foreach (var item in ranges)
            {
                if (item.from <= pos && pos <= item.to)
                {
                    visibility = true;
                }
            }
        }

        if (visibilityState != visibility)
        {
            if (visibility)
            {
                if (subPart)
                {
                    instance = TrafficPool.Instance.GetInstance(subPart);
					instance.AttachTo(myTransform);
                    waitForLoad = true;
                }
            }
            else
            {
                ReleaseVisual();
            }
            gameObject.SetActive(visibility);
            visibilityState = visibility;
        }

        if (waitForLoad && instance.Loaded)
        {
            instance.Data.agentAmbient.enabled = true;
            instance.Data.agentAmbient.SetupNewTraffic(this);
            waitForLoad = false;
            pillar1 = instance.Data.pillar1;
            pillar2 = instance.Data.pillar2;
            InitPillars();
        }
        return visibility;
    }

    /// <summary>
    /// Runs only when a switch is pending and its two tracks differ.
    /// </summary>
    private void performSwitch()
    {
        if (!delayedSwitch || switchFrom == switchTo)
        {
            return;
        }
        MoveToTrack(switchTo);
        delayedSwitch = false;
    }

    /// <summary>
    /// Moving from track 2 to known track 5 makes both realTrack and currentTrack 5 and queues the
    /// switch 2→5. Moving from 2 to an unknown way keeps currentTrack 2, clears realTrack and
    /// restarts UpdateTrack polling. Moving from no track to 3 queues -1→3.
    /// </summary>
    private void NewTrack(bool delaySwitch)
    {
        var nextTrack = track.FindTrack(theWay);
        delayedSwitch = false;
        switchFrom = realTrack;
        switchTo = nextTrack;
        if (realTrack != -1)
        {
            if (nextTrack != -1)
            {
                realTrack = currentTrack = nextTrack;
                delayedSwitch = true;
            }
            else
            {
				currentTrack = realTrack;
                realTrack = -1;
                track.StartCoroutine(UpdateTrack());
            }
        }
		else 
		{
	        if (nextTrack != -1)
	        {
	            delayedSwitch = true;
	            realTrack = nextTrack;
	        }
	        else
	        {
	            // no track
	        }
		}
        if (!delaySwitch)
        {
            performSwitch();
        }
    }

    /// <summary>
    /// The obstacle track is remembered so OnEnable can restore the registration.
    /// </summary>
    void OnDisable()
    {
        beforeDisable = currentObstacleTrack;
        RemoveFromTrack();
    }
    void OnEnable()
    {
        if (beforeDisable != -1)
        {
			MoveToTrack (beforeDisable);
			beforeDisable = -1;
        }
    }

    #region IObstacle implementation

    public void ResetTrackPosition()
    {
    }

    public float Position()
    {
        return obstaclePos;
    }

    /// <summary>
    /// Given in normalized units of the agent's own way per second.
    /// </summary>
    public float Velocity()
    {

        return splineSpeed * speedCoeff;
    }

	/// <summary>
	/// Rescales to another spline's normalized units, for example 0.05 on a 400-long way gives 0.1
	/// on a 200-long spline.
	/// </summary>
	public float VelocityAt(CachedSpline spline)
	{
		return splineSpeed * speedCoeff * (theWay.Length / spline.Length);
	}

    public int TrackId()
    {
        return currentObstacleTrack;
    }

    public void SignalOncoming()
    {
        oncomingTargetTimer = oncomingTargetDelay;
    }

    public float Acceleration()
    {
        return 0f;
    }

    /// <summary>
    /// Half the collider width as a fraction of the current track's length, for example 4 / (2 ×
    /// 400) = 0.005; 0 without a track.
    /// </summary>
    public float Size()
    {
        return (currentTrack != -1) ? obstacleSize/(2.0f*track.Track(currentTrack).Length) : 0;
    }

    public float Severity()
    {
        return severity;
    }

    public Vector3 Position3D()
    {
        return myTransform.localPosition;
    }

    /// <summary>
    /// Excludes the agent itself and its own lane-change obstacle.
    /// </summary>
    public bool IsConcurrent(IObstacle obstacle)
    {
        return obstacle != this && obstacle != rearrangeObstacle;
    }

    void OnDrawGizmos()
    {
        if (rearrange != null)
        {
            rearrange.DrawSplineGizmos(10);
        }
    }

    public GameObject Owner()
    {
        return gameObject;
    }
    #endregion
}
