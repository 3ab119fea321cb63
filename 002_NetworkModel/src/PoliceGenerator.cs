/*
 * Car controller on the pursued car that launches waves of police pursuers from a preloaded pool
 * and decides when the car is busted. OnRaceStart picks the first behaviour, initialises all
 * behaviours, registers named actions that switch behaviour, and builds one officer entry per
 * preloaded car. While enabled, RunEscort waits out a behaviour delay and starts a wave that sends
 * random officers to random free neighbouring tracks. Update accumulates bust time while officers
 * keep pushing from ahead, and checks for low speed. Busted spreads idle officers over nearby
 * tracks; entering a busted volume runs a slow-motion stop first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CarX;
using UnityEngine;
using Random = UnityEngine.Random;

public class PoliceGenerator : CarController
{
    /// <summary>
    /// One weighted wave: each entry in patterns is given to one officer, and probability is a
    /// relative weight, not a fraction.
    /// </summary>
    [Serializable]
    public class Pattern
    {
        public List<PoliceAgent.Pattern> patterns = new List<PoliceAgent.Pattern>();
        public float probability = 1.0f;
    }

    [Serializable]
    public class Behaviour
    {
        public string name = string.Empty;
        public List<PoliceGenerator.Pattern> patterns = new List<PoliceGenerator.Pattern>();
        public Vector2 runTimeDelta;

        float probabilitySumm;

        /// <summary>
        /// Sorting compares weight differences times 100 cut to int, so weights closer than 0.01
        /// compare as equal.
        /// </summary>
        public void Init()
        {
            probabilitySumm = 0.0f;
            foreach(var p in patterns) {
                probabilitySumm += p.probability;
            }
            patterns.Sort((a,b)=>(int)((b.probability-a.probability)*100));
        }

        /// <summary>
        /// Uniform random delay between runTimeDelta.x and runTimeDelta.y.
        /// </summary>
        public float Delay()
        {
            return Mathf.Lerp(runTimeDelta.x,runTimeDelta.y,Random.Range(0.0f,1.0f));
        }

        /// <summary>
        /// Roulette pick over the sorted weights. With weights 3 and 1 the sum is 4; a roll of 3.5
        /// exceeds 3.001, leaves 0.5 after subtracting 3, and stops on the second entry. All-zero
        /// weights always give the first entry.
        /// </summary>
        public Pattern Pattern()
        {
            if (patterns.Count == 0)
            {
                return null;
            }

            float rand = Random.Range(0.0f,probabilitySumm);
            int sel = 0;
            for(;rand > patterns[sel].probability + 0.001f; sel++)
                rand -= patterns[sel].probability;

            return patterns[sel];
        }
    }

    [Serializable]
    public class Behaviours
    {
        public List<Behaviour> behaviours;
    }

    [HideInInspector]
    public Behaviours behaviours;
    public ControllerGenerator controls;
    public PreloaderPoliceCars preloaded;
    [Serializable]
    public class BustedInfo
    {
        public Collider volume;
        public Transform referenceObject;//For slomo rage
    }
    public List<BustedInfo> bustedVolumes;
    public WheelsFx bustedFx;
    public AnimationCurve bustedBrakes;
    public AnimationCurve bustedTimescale;
    public CallbackAction actions;
    public float timeBeforeStart = 5.0f;
    public float timeAfterPrevFail = 2.0f;
    public float bustIncrement = 0.2f;
    public float bustDuration = 4.0f;
    public float blockSafeTime = 1.0f;
    public float setRearrangeAfterCollision = 20.0f;
    public float bustedSpeedBound = 10.0f;
    public float bustBackDistance = 10.0f;
    public float bustSpeedAdd = 30.0f;
    public float fakeCenterMassY = 15.0f;
    
    /// <summary>
    /// Pairs a pooled police car with its agent and generated controllers. bustTimer is refreshed
    /// by contact with the pursued car and counted down in Update.
    /// </summary>
    class OfficierInfo
    {
        public PoliceAgent agent;
        public CarDragRace car;
        public List<CarController> controllers = new List<CarController>();
        public float bustTimer;

        /// <summary>
        /// Wakes the car and starts every controller before handing the agent its target, track,
        /// pattern, layers and neighbour list.
        /// </summary>
        public void StartPursuit(CarDragRace outlow, int trackId, TrackControl track, PoliceGenerator gen, PoliceAgent.Pattern mode, int layer1, int layer2, List<int> neigbours)
        {
            car.AwakeCar();
            foreach (var c in controllers)
            {
                c.SetActive(true);
                c.OnRaceStart();
            }
            agent.StartPursuit(outlow, trackId, track, gen, mode, layer1, layer2, neigbours);
        }

        /// <summary>
        /// Deactivates the controllers and sleeps the car, leaving it in the pool for a later wave.
        /// </summary>
        public void OnEndPursuit()
        {
            foreach (var c in controllers)
            {
                c.SetActive(false);
            }
            car.SleepCar();
        }
    }

    /// <summary>
    /// officers is the whole usable pool; current holds the ones pursuing right now.
    /// </summary>
    List<OfficierInfo> officers = new List<OfficierInfo>();
    List<OfficierInfo> current = new List<OfficierInfo>();
    Behaviour behaviour;
    /// <summary>
    /// Seconds of continuous contact from any officer; bust triggers once it passes bustDuration.
    /// </summary>
    float bustTimer = 0.0f;
    bool inBlock = false;
    public bool InBlock { get { return inBlock; } }
    int pursuitLayer;
    int normalLayer;
    CarDragRace bust_officier;
    /// <summary>
    /// The officer given the Follow pattern; its failure is reported to the rest of the wave.
    /// </summary>
    OfficierInfo main;
    TrackControl trackControl;
    bool startedCutscene;


    /// <summary>
    /// Expects the agent to be in current; otherwise Find yields null and the next call throws.
    /// </summary>
    public void OnFail(PoliceAgent agent)
    {
        var fail = current.Find(a=>a.agent == agent);
        fail.OnEndPursuit();
        current.Remove(fail);
        if (fail == main)
        {
            foreach(var o in current)
            {
                o.agent.OnMainFail();
            }
        }
    }

    /// <summary>
    /// Refreshes an officer's timer only when its car lies ahead of a point one unit in front of
    /// the pursued car. The timer is reset to bustIncrement, so contact must repeat within that
    /// time to keep it positive.
    /// </summary>
    void UpdBust(Collision c)
    {
        foreach(var officer in current)
        {
            if (c.gameObject == officer.car.gameObject)
            {
                var dir = c.gameObject.transform.position - (this.car.transform.position + this.car.transform.forward);
                if (Vector3.Dot(dir, car.transform.forward) > 0)
                {
                    officer.bustTimer = bustIncrement;
                }
                break;
            }
        }
    }

    void OnCollisionStart(Collision c)
    {
       UpdBust(c);
    }

    void OnCollisionStay(Collision c)
    {
        UpdBust(c);
    }

    /// <summary>
    /// Only registered busted volumes react; the object is activated first because a coroutine
    /// needs an active object.
    /// </summary>
    void OnTrigger(Collider c)
    {
        var busted = bustedVolumes.Find(bi => bi.volume == c);
        if (busted != null)
        {
            gameObject.SetActive(true);
            StartCoroutine(BeforeBusted(busted));
        }
    }

    /// <summary>
    /// Without a QteInputController the bust happens at once. Otherwise startedCutscene halts new
    /// waves and later Busted calls, and track steering is removed. Each physics step at speed
    /// above the bound drives the scene: when the front-left wheel passes the reference z it steers
    /// randomly, pulls the handbrake and starts front effects. Rear effects start once the
    /// rear-left wheel passes. Time scale follows the curve by front distance, floored at 0.01.
    /// </summary>
    IEnumerator BeforeBusted(BustedInfo bi)
    {
        List<FxContainer> rearFxs = null;
        List<FxContainer> frontFxs = null;
        var inpt = car.GetController<QteInputController>();
        if (!inpt)
        {
            CheckBusted(true);
            yield break;
        }
        startedCutscene = true;
        car.DelController<TrackSteering>(StagesManager.CurrentStages()[0]);
        float overSpeed = (car.rigidbody.velocity.magnitude - bustedSpeedBound);
        float zRange = bi.referenceObject.position.z;
        while (overSpeed > 0)
        {
            float distFront = (zRange - car.wheelFL.position.z);
            if (frontFxs == null && distFront < 0)
            {
                ((Car)car.carX).SetSteer(Random.Range(-0.5f,0.5f));
                proxy.OnPress(EventIds.HAND_BRAKE, true);
                frontFxs = bustedFx.ActivateFront(car);
            }

            if (rearFxs == null && car.wheelRL.position.z >= zRange)
            {
                rearFxs = bustedFx.ActivateRear(car);
            }

            SloMoManager.Set(this,Mathf.Max(0.01f, bustedTimescale.Evaluate(distFront)));
            yield return new WaitForFixedUpdate();
            overSpeed = (car.rigidbody.velocity.magnitude - bustedSpeedBound);
        }
        if (frontFxs != null)
        {
            // Effects are stopped from last to first.
            for(int j = frontFxs.Count; j != 0; j--)
            {
                frontFxs[j-1].Stop();
            }
        }

        if (rearFxs != null)
        {
            for (int j = rearFxs.Count; j != 0; j--)
            {
                rearFxs[j - 1].Stop();
            }
        }

        // Normal time is restored before the Busted stage event is raised.
        SloMoManager.Reset(this);

        StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        // Requires at least one behaviour; the first is the default until a named action switches
        // it.
        behaviour = behaviours.behaviours[0];
        foreach(var b in behaviours.behaviours)
        {
            b.Init();
            if (actions)
            {
                actions.Add(b.name, ()=>{behaviour = b;});
            }
        }

        trackControl = TrackControl.Instance;
        // Caps the car description's upPercent at fakeCenterMassY; zero or less leaves the car
        // unchanged.
        if (fakeCenterMassY > Mathf.Epsilon)
        {
            CarDesc desc;
            ((Car)car.carX).GetCarDesc(out desc);
            desc.weight.upPercent = Mathf.Min(fakeCenterMassY,desc.weight.upPercent);
            ((Car)car.carX).SetCarDesc(desc, true);
        }

        var target = new GameObject("_Generated");
        target.transform.parent = transform;
        pursuitLayer = LayerMask.NameToLayer("CarNoTrafficCollision");
        normalLayer = LayerMask.NameToLayer("Cars");
        // Contact and trigger callbacks are routed into the bust logic above.
        this.car.SetupCollisionReaction(OnCollisionStart, OnCollisionStay);
        this.car.SetupTriggerReaction(OnTrigger);

        bust_officier = preloaded.bust_officier;

        foreach(var t in preloaded.cars)
        {
            var officerInfo = new PoliceGenerator.OfficierInfo
            {
                car = t,
            };

            if (controls)
            {
                controls.GenerateFor(t, ref officerInfo.controllers, target.transform);
            }

            // Controllers stay inactive until StartPursuit, and the last PoliceAgent found wins.
            // Cars with no agent are logged and kept out of the pool.
            foreach(var c in officerInfo.controllers) 
            {
                c.gameObject.SetActive(false);
                var agent = c as PoliceAgent;
                if (agent) officerInfo.agent = agent;
            }

            if (officerInfo.agent == null)
            {
                Debug.LogError("No PoliceAgent controller found");
                continue;
            }
            officers.Add(officerInfo);
        }
    }


    /// <summary>
    /// Returns track ids ordered from leftmost to rightmost, including trackId. It walks left
    /// collecting ids, reverses them, then walks right, re-projecting the 3D point onto each new
    /// track and stopping on no neighbour or a repeat. Left neighbours 1 then 0 and right neighbour
    /// 3 of track 2 give [0,1,2,3].
    /// </summary>
    List<int> Neigbours(int trackId, float startPoint, Vector3 startPoint3D)
    {
        List<int> tmp = new List<int>();
        tmp.Add(trackId);
        var tid = trackId;
        var start = startPoint;
        var track = trackControl.AvailableTracks(tid, start, 0.0f, TrackControl.Arrangement.Left);
        while( track.Count > 0 && ! tmp.Contains(track[0].trackId) )
        {
            tid = track[0].trackId;
            start = trackControl.GetPositionOnTrack(startPoint3D, tid).globalPosition;
            tmp.Add(track[0].trackId);
            track = trackControl.AvailableTracks(tid, start, 0.0f, TrackControl.Arrangement.Left);
        }
        tmp.Reverse();
        tid = trackId;
        start = startPoint;
        track = trackControl.AvailableTracks(tid, start, 0.0f, TrackControl.Arrangement.Right);
        while( track.Count > 0 && ! tmp.Contains(track[0].trackId) )
        {
            tid = track[0].trackId;
            start = trackControl.GetPositionOnTrack(startPoint3D, tid).globalPosition;
            tmp.Add(track[0].trackId);
            track = trackControl.AvailableTracks(tid, start, 0.0f, TrackControl.Arrangement.Right);
        }
        return tmp;
    }

    /// <summary>
    /// Moves from to the first available neighbour in that direction and records it, or sets -1.
    /// Since -1 input is ignored, chained calls stop after the first gap.
    /// </summary>
    void GetTrack(ref int from, TrackControl.Arrangement where, ref List<int> container)
    {
        if (from == -1)
            return;
        
        var tracks = trackControl.AvailableTracks(from, car, where, 0.0f);
        if (tracks.Count > 0 && tracks[0].available)
        {
            from = tracks[0].trackId;
            container.Add(from);
        }
        else
        {
            from = -1;
        }
    }

    void OnEnable()
    {
        StartCoroutine(RunEscort());
    }

    void OnDisable()
    {
        // Also stops the busted cutscene coroutine if it is running.
        StopAllCoroutines();
    }

    /// <summary>
    /// After timeBeforeStart, passes setRearrangeAfterCollision to CollisionAvoid when it is
    /// positive. Waves then repeat until the race ends or a bust scene starts.
    /// </summary>
    IEnumerator RunEscort()
    {
        yield return new WaitForSeconds(timeBeforeStart);
        if (setRearrangeAfterCollision > 0f)
        {
            var ca = car.GetController<CollisionAvoid>();
            if (ca)
            {
                ca.goBackAfterCollision = setRearrangeAfterCollision;
            }
        }
        while (! IsFinished() && ! startedCutscene)
        {
            yield return new WaitForSeconds(behaviour.Delay());

            // Because of short-circuiting, a new wave is tried only once no officer is active; a
            // failed start is retried every timeAfterPrevFail.
            while(current.Count > 0 || !_RunEscort())
                yield return new WaitForSeconds(timeAfterPrevFail);
        }
        yield break;
    }

    /// <summary>
    /// Returns false with no pattern. Officers and tracks are drawn at random and then probed
    /// linearly to the next unused one, with used officers nulled and used tracks set to -1. The
    /// i-th chosen officer gets pattern entry i.
    /// </summary>
    bool _RunEscort()
    {
        var pattern = behaviour.Pattern();
        if (pattern == null)
            return false;
        List<OfficierInfo> pursuits = new List<OfficierInfo>(officers);
        var patternsCount = pattern.patterns.Count;

        current.Clear();

        var list = Neigbours(car.desiredTrack.trackId, car.obstacle.Position(), car.transform.position);
        var freeTracks = new List<int>(list);
        freeTracks.Remove(car.desiredTrack.trackId);

        int i = 0;
        main = null;
        // Wave size is the smallest of the pattern count, the free track count and the officer count.
        for(i = 0; i < Mathf.Min(patternsCount, freeTracks.Count, pursuits.Count); i++)
        {
            int j = Random.Range(0, pursuits.Count);
            for(; pursuits[j] == null; j = (j + 1) % pursuits.Count) {}
            var officer = pursuits[j];
            pursuits[j] = null;
            current.Add(officer);
            
            int k = Random.Range(0, freeTracks.Count);
            for(; freeTracks[k] == -1; k = (k + 1) % freeTracks.Count) {}
            officer.StartPursuit(car, freeTracks[k], trackControl, this, pattern.patterns[i], pursuitLayer, normalLayer, list);
            if (pattern.patterns[i] == PoliceAgent.Pattern.Follow )
                main = officer;
            freeTracks[k] = -1;
        }
        return i > 0;
    }
    
    /// <summary>
    /// Unforced calls bust only with no scene running and speed at or below bustedSpeedBound.
    /// </summary>
    void CheckBusted(bool forced = false)
    {
        if (! forced)
        {
            if (startedCutscene || car.rigidbody.velocity.magnitude > bustedSpeedBound )
                return;
        }
        Busted(true);
    }

    /// <summary>
    /// Runs at most once per race through startedCutscene. It gathers the left, right, second-left
    /// and second-right tracks and takes the available one with the largest positive safe time as
    /// the bust lane. If there is none, the Busted event is raised at once. Otherwise each listed
    /// track, available or not, gets one idle officer while any remain.
    /// </summary>
    void Busted(bool runCutscene)
    {
        if (startedCutscene)
            return;
        startedCutscene = true;
        var track = -1;
        float maxTime = 0f;

        var left = trackControl.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Left, 1.0f);
        var leftleft = left.Count > 0 ? trackControl.AvailableTracks(left[0].trackId, car, TrackControl.Arrangement.Left, 1.0f) : new List<TrackControl.NeigbourTrack>();
        var right = trackControl.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Right, 1.0f);
        var rightright = right.Count > 0 ? trackControl.AvailableTracks(right[0].trackId, car, TrackControl.Arrangement.Right, 1.0f) : new List<TrackControl.NeigbourTrack>();
        left.AddRange(right);
        left.AddRange(leftleft);
        left.AddRange(rightright);

        var tracks = left;
        for(int i = 0; i < tracks.Count; i++)
        {
            var t = tracks[i];
            if (!t.available)
                continue;
            var to = Obstacles.Instance.GetSafeTime(car.obstacle, t.trackId);
            if (maxTime < to._1)
            {
                track = t.trackId;
                maxTime = to._1;
            }
        }
        var collisionAvoid = car.GetController<CollisionAvoid>();
        if (collisionAvoid) collisionAvoid.Crash(null, FixedCamera.holder.Resolve("player"));
        if (track == -1)
        {
            StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
            return;
        }
        if (runCutscene)
        {
            // Keeps the chosen lane free of pool officers, because the dedicated bust officer is
            // placed there.
            tracks.RemoveAll(nt => nt.trackId == track);
        }
        var neigbours = Neigbours(car.desiredTrack.trackId, car.obstacle.Position(), car.transform.position);
        for(int i = 0; i < tracks.Count; i++)
        {
            foreach (var o in officers)
            {
                if (current.Contains(o))
                    continue;

                o.StartPursuit(car, tracks[i].trackId, trackControl, this, PoliceAgent.Pattern.ShutSideForcedSpeed, pursuitLayer, normalLayer, neigbours);
                current.Add(o);
                break;
            }
        }
        if (runCutscene && bust_officier)
        {
            CarDragRace.holder.Register(bust_officier, bust_officier.driverName);
            var police = trackControl.tracks[track];
            // Moves back bustBackDistance along the lane in spline units; distance 10 on a length
            // of 500 moves 0.02, signed by DirectionMul.
            float spline = police.GetPositionOnSpline(car.transform.position).globalPosition;
            spline -=  bustBackDistance / police.Length * trackControl.DirectionMul;
            Vector3 pos, tan;
            police.GetPositionOnSpline(spline, out pos, out tan);
            bust_officier.transform.position= pos;
            bust_officier.transform.forward = tan;
            // Launches at bustedSpeedBound + bustSpeedAdd, 40 with the defaults.
            bust_officier.rigidbody.velocity = tan * (bustedSpeedBound + bustSpeedAdd);
            bust_officier.AwakeCar();
        }
        StagesManager.instance.OnEvent(StageBase.StageEvent.Busted, car);
    }


    /// <summary>
    /// Contact timers count down on every pooled officer. While any is positive the shared timer
    /// grows, and passing bustDuration busts without the bust officer. Otherwise the timer resets
    /// and the low-speed check runs.
    /// </summary>
    void Update()
    {

        bool any = false;
        foreach(var o in officers)
        {
            if (o.bustTimer > 0)
            {
                o.bustTimer -= Time.deltaTime;
                any = true;
            }
        }
        
        if (any)
        {
            bustTimer += Time.deltaTime;
            if (bustTimer > bustDuration)
            {
                Busted(false);
            }
        }
        else
        {
            bustTimer = 0.0f;
            CheckBusted(false);
        }

        // Recomputed each frame. It is set only with two or more active officers, when the nearest
        // obstacle ahead on the car's own lane is reached within blockSafeTime and belongs to an
        // active officer.
        inBlock = false;
        
        if (current.Count > 1)
        {
            var o = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
            if (o._1 < blockSafeTime)
            {
                var g = o._3.Owner();
                foreach(var c in current)
                {
                    if (c.car.gameObject == g) 
                    {
                        inBlock = true;
                        HudTip.ShowTip(HudTip.TipType.Brake, car.playerCarId);
                        break;
                    }
                }
            }
        }
    }
}
