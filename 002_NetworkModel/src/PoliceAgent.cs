/*
 * Drives an AI police car that chases a target car (`outlow`) across a row of neighbouring lane
 * tracks and tries to block or ram it. `StartPursuit` places the car a set distance behind the
 * target and gives it a speed from a curve. It registers the car as an obstacle on its track and
 * starts `RunFailure`, plus `CollideBehaviour` for the `SideCollision` pattern. Each frame
 * `Update` acts on `state`: PURSUIT runs the chosen `Pattern`'s lane and brake logic, BRAKING
 * waits for the target to pull away, and ALIGN_SPEED copies the target's velocity. `neigbours`
 * maps lane indices to track ids, and `prevTrack` records the track the car is registered on in
 * `Obstacles` so it can be released before moving.
 */
using CarX;
using dependency;
using static HudParts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoliceAgent : CarController
{
    /// <summary>
    /// Distance behind the target, along the spline, where the car spawns; 1.5 times it is also how
    /// far the target may lead before `CheckFail` gives up.
    /// </summary>
    public float backDistance = 20;
    /// <summary>
    /// In BRAKING, how far the target must lead before the car reports failure to its generator.
    /// </summary>
    public float switchOffDist = 15;
    /// <summary>
    /// Once `Delta` first exceeds this, the car moves to `layer2`, enables its stuffing and hides
    /// the HUD icon.
    /// </summary>
    public float enableCollisionAt = 0;
    /// <summary>
    /// ShutForward starts braking once `Delta` exceeds this and the car shares the target's lane.
    /// </summary>
    public float brakingAt = 20;
    /// <summary>
    /// Side patterns try to sit one lane beside the target whenever `Delta` exceeds this.
    /// </summary>
    public float blockSideAt = -1;
    public float accAtBraking = 0.3f;
    public float brakesValue = 0.7f;
    public float failTimer = 10;
    /// <summary>
    /// Threshold compared with the first value of `GetSafeTime`; a lane below it counts as blocked,
    /// and a lane must exceed it to be moved into.
    /// </summary>
    public float movingTrafficTimeDistance = 2;
    public float sideDistance = 4;
    public float sideDistance4Collider = 4;
    public bool tryMoveTraffic = true;
    public float decisionDeltaTime = 0.1f;
    public float deltaTimeAfterRearrangeInBrake = 0.2f;
    public AnimationCurve initialSpeedMPH;
    /// <summary>
    /// Child `StuffingInstance` components, collected once in `Awake` and switched on and off
    /// together with track registration and visibility.
    /// </summary>
    List<StuffingInstance> stuffing;
    public string outlawName;
    public string iconName = "PoliceIcon";

    /// <summary>
    /// True from `StartPursuit` until `Delta` first passes `enableCollisionAt`; while it is true,
    /// `SetTrack` does not re-enable the stuffing.
    /// </summary>
    bool initVisibility = false;
    /// <summary>
    /// `Delta` at which ShutSideForcedSpeed switches to ALIGN_SPEED, drawn between 8 and 16 for
    /// each pursuit.
    /// </summary>
    float randomShutSideForcedSpeed;
    Pattern mode;
    State state;
    TrackControl trackControl;
    CarDragRace outlow;
    PoliceGenerator owner;
    int layer1;
    int layer2;
    /// <summary>
    /// Track ids ordered by lane index; `Find` turns a track id back into its index, or -1.
    /// </summary>
    List<int> neigbours = new List<int>();
    /// <summary>
    /// Track the car is registered on as an obstacle, or -1 when none.
    /// </summary>
    int prevTrack = -1;

    SnappedIcon icon;
    bool iconEnabled;

    public override void Awake()
    {
        base.Awake();
        // Every stuffing part starts disabled with `forced` set.
        stuffing = ObjectExtensions.GetAllChildrenByType<StuffingInstance>(car.gameObject);
        foreach (var p in stuffing)
        {
            p.enabled = false;
            p.forced = true;
        }
        // Clones the HUD icon template found through `iconName` and parents the copy beside the
        // template, hidden until `StartPursuit`. If the template has no `SnappedIcon`, `icon`
        // stays null and `iconEnabled` is never set.
        var resolver = DependencyInjectionExt.ResolveType<HudUIPart>(this, iconName);
        var sample = resolver.part.GetComponent<SnappedIcon>();
        if(sample)
        {
            icon = UnityEngine.Object.Instantiate(sample.gameObject).GetComponent<SnappedIcon>();
            icon.transform.parent = sample.transform.parent;
            icon.transform.localScale = Vector3.one;
            icon.gameObject.SetActive(false);
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        // Collisions go to `OnCollision`, which reacts only to contact with the target's
        // rigidbody.
        car.SetupCollisionReaction(OnCollision);
    }

    /// <summary>
    /// Runs for `failTimer` seconds, counted as the sum of its own waits, then forces braking.
    /// While ShutForward is braking, it keeps trying to share the target's lane. Otherwise it
    /// checks the lane ahead. If an obstacle is nearer than `movingTrafficTimeDistance`, it asks
    /// that traffic car to move away, and if that fails it switches to the best available lane.
    /// </summary>
    IEnumerator RunFailure()
    {
        float time = 0;
        while (time < failTimer)
        {

            if(mode == Pattern.ShutForward && state == State.BRAKING)
            {
                if (Rearrange(0))
                {
                    yield return new WaitForSeconds(deltaTimeAfterRearrangeInBrake);
                    time += deltaTimeAfterRearrangeInBrake;
                    continue;
                }
            }
            else
            {
                var safe = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
                if (safe._1 < movingTrafficTimeDistance)
                {
                    var traffic = safe._3.Owner().GetComponent<TrafficAgent>();

                    // Short-circuits: a lane change is sought only when the obstacle is not a
                    // `TrafficAgent`, moving traffic is off, or `MoveAway` refuses.
                    if (traffic == null || !tryMoveTraffic || !traffic.MoveAway(outlow, movingTrafficTimeDistance * 0.75f))
                    {
                        var track4Time = safe._1;
                        var track4Road = car.desiredTrack.trackId;
                        var severity = safe._3.Severity() - Mathf.Epsilon;
                        // A candidate wins if its safe time is longer, it has no obstacle, or its
                        // obstacle is less severe. The winner's values become the new bar, and an
                        // empty lane sets the severity bar to 0.
                        foreach (var track in trackControl.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Both, 1, 0.5f))
                        {
                            if (track.available)
                            {
                                safe = Obstacles.Instance.GetSafeTime(car.obstacle, track.trackId);
                                if (safe._1 > track4Time || safe._3 == null || safe._3.Severity() < severity)
                                {
                                    track4Time = safe._1;
                                    track4Road = track.trackId;
                                    severity = safe._3 != null ? safe._3.Severity() - Mathf.Epsilon : 0;
                                }
                            }
                        }
                        // Switches only when a better lane was found; `SetTrack` also moves the
                        // obstacle registration.
                        if (track4Road != car.desiredTrack.trackId)
                        {
                            SetTrack(track4Road, mode + " + move from obstacle to  " + track4Road);
                        }
                    }
                }
            }
            time += decisionDeltaTime;
            yield return new WaitForSeconds(decisionDeltaTime);
        }

        StartBraking();
    }

    /// <summary>
    /// Phases of a side ram: Inactive, MoveToTarget while steering into the target's lane, Collided
    /// after contact.
    /// </summary>
    public enum CollideAction { Inactive, MoveToTarget, Collided }

    /// <summary>
    /// Lane indices into `neigbours` for the ram, and the seconds the current phase still holds.
    /// </summary>
    struct CollideActionInfo
    {
        internal CollideAction collideAction;
        internal int fromTrack;
        internal int outlowTrack;
        internal int outlowNextTrack;

        internal float timer;
    }

    CollideActionInfo collideInfo;
    bool inCollideAction { get { return collideInfo.collideAction != CollideAction.Inactive; } }

    /// <summary>
    /// Loops each frame until braking starts. A phase holds while `timer` is positive; when it runs
    /// out, the phase resets to Inactive whether or not contact happened. If the car and target are
    /// in adjacent lanes, the car steers into the target's lane and records the lane beyond the
    /// target as the push destination. Example: ourIdx 2, outlowIdx 1 gives next 0; ourIdx 0,
    /// outlowIdx 1 gives next 2, or -1 if the list has only 2 lanes.
    /// </summary>
    IEnumerator CollideBehaviour()
    {
        while (state != State.BRAKING)
        {
            if (collideInfo.timer > 0)
            {
                collideInfo.timer -= Time.deltaTime;

                if (inCollideAction)
                {
                    yield return null;
                    continue;
                }
            }

            collideInfo.collideAction = CollideAction.Inactive;

            var ourIdx = Find(car.desiredTrack.trackId);
            var outlowIdx = Find(outlow.desiredTrack.trackId);

            if (ourIdx > -1 && outlowIdx > -1 && Mathf.Abs(ourIdx - outlowIdx) == 1)
            {
                collideInfo.fromTrack = ourIdx;
                collideInfo.outlowTrack = outlowIdx;
                collideInfo.outlowNextTrack = outlowIdx - (ourIdx - outlowIdx);
                if (collideInfo.outlowNextTrack >= neigbours.Count) collideInfo.outlowNextTrack = -1;
                collideInfo.collideAction = CollideAction.MoveToTarget;
                collideInfo.timer = 1;
                car.SetTrackId(neigbours[outlowIdx]);
            }
            else
                yield return new WaitForSeconds(0.2f);

        }
    }

    /// <summary>
    /// Only the first contact point is checked. On contact during MoveToTarget, the target is
    /// pushed one lane further if it is still in its recorded lane or the car's lane. The car then
    /// returns to its original lane, and Collided holds for one second so no new ram starts at
    /// once.
    /// </summary>
    void OnCollision(Collision c)
    {
        if (c.contacts[0].otherCollider.attachedRigidbody != outlow.rigidbody)
            return;

        if(collideInfo.collideAction == CollideAction.MoveToTarget)
        {
            if (collideInfo.outlowNextTrack != -1)
            {
                if (outlow.desiredTrack.trackId == neigbours[collideInfo.outlowTrack] || outlow.desiredTrack.trackId == neigbours[collideInfo.fromTrack])
                {
                    outlow.SetTrackId(neigbours[collideInfo.outlowNextTrack]);
                }
            }
            
            car.SetTrackId(neigbours[collideInfo.fromTrack]);

            collideInfo.collideAction = CollideAction.Collided;
            collideInfo.timer = 1;
        }
    }

    /// <summary>
    /// Setting BRAKING also ends `CollideBehaviour`, and `Update` then calls `Braking`.
    /// </summary>
    void StartBraking()
    {
        state = State.BRAKING;
        car.carX.accelerate = accAtBraking;
        car.carX.brake = brakesValue;
    }

    public void OnMainFail()
    {
        StartBraking();
    }

    /// <summary>
    /// `RemoveObstacle` releases the previous track and disables stuffing; the stuffing comes back
    /// here only after the car has become visible.
    /// </summary>
    void SetTrack(int track, string message)
    {
        car.SetTrackId(track);
        RemoveObstacle();
        if (!initVisibility)
            for (int i = 0; i < stuffing.Count; i++)
                stuffing[i].enabled = true;
        Obstacles.OnEnter(car.obstacle, track);
        prevTrack = track;
    }

    void RemoveObstacle()
    {
        for (int i = 0; i < stuffing.Count; i++)
            stuffing[i].enabled = false;
        if (prevTrack != -1)
        {
            Obstacles.OnLeave(car.obstacle, prevTrack);
        }
        prevTrack = -1;
    }

    /// <summary>
    /// Entry point from the generator; it must run before `Update` has a target. The neighbour list
    /// is copied, and the car starts on `layer1`.
    /// </summary>
    public void StartPursuit(CarDragRace outlow, int trackId, TrackControl trackControl, PoliceGenerator generator, Pattern mode, int layer1, int layer2, List<int> neigbours)
    {
        this.layer1 = layer1;
        this.layer2 = layer2;
        this.mode = mode;
        this.trackControl = trackControl;
        this.outlow = outlow;
        this.neigbours = new List<int>(neigbours);
        car.gameObject.layer = layer1;
        initVisibility = true;
        owner = generator;

        var spline = trackControl.Track(trackId);
        var outlowPos = spline.GetPositionOnSpline(outlow.transform.position);
        // `backDistance` is turned into spline units by dividing by the spline length, then
        // stepped back along the direction multiplier from the target's position.
        var t = outlowPos.globalPosition - backDistance / spline.Length * trackControl.DirectionMul;
        Vector3 pos, dir;
        spline.GetPositionOnSpline(t, out pos, out dir);
        car.SetPosition(pos, dir);
        // The curve maps the target's mph to the starting speed, converted with `mileToMeter`; the
        // gear is set one above the target's.
        var outSpeed = initialSpeedMPH.Evaluate(outlow.carX.speedMPH);
        outSpeed *= CarDragRace.mileToMeter;
        car.rigidbody.velocity = dir * outSpeed;
        car.carX.gear = outlow.carX.gear + 1;

        SetTrack(trackId, mode + " + created at " + trackId);

        state = State.PURSUIT;
        StartCoroutine(RunFailure());
        if(mode == Pattern.SideCollision)
        {
            StartCoroutine(CollideBehaviour());
        }

        randomShutSideForcedSpeed = UnityEngine.Random.Range(8f, 16f);
        
        if(icon)
        {
            iconEnabled = true;
            icon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Positive when the police car is ahead. Example: target 500 from the finish and police 480
    /// gives 20.
    /// </summary>
    float Delta()
    {
        var dist = trackControl.DistanceToFinish(car.obstacle);
        var outDist = trackControl.DistanceToFinish(outlow.obstacle);

        return outDist - dist;
    }

    int Find(int track)
    {
        for (int i = 0; i < neigbours.Count; i++)
        {
            if (neigbours[i] == track) return i;
        }
        return -1;
    }

    /// <summary>
    /// Moves one lane toward the target, aiming for a lane gap equal to `offset` (0 is the same
    /// lane, 1 is adjacent). Returns true if the gap already matches or the move reaches it.
    /// Returns false if a lane is unknown, the next lane is not safe, or the gap is still
    /// different.
    /// </summary>
    bool Rearrange(int offset)
    {
        var ourIdx = Find(car.desiredTrack.trackId);
        var opIdx = Find(outlow.desiredTrack.trackId);

        if (offset == Mathf.Abs(ourIdx - opIdx))
            return true;

        if (ourIdx > -1 && opIdx > -1)
        {
            // With equal indices and offset 1, the car steps up a lane. If that passes the end, it
            // takes the lane below the target, or gives up with true when only lane 0 exists.
            // Example: 3 lanes, both at 2, gives index 1.
            var trackIndex = ourIdx > opIdx ? ourIdx - 1 : ourIdx + 1;
            if (trackIndex >= neigbours.Count)
            {
                if (opIdx == 0)
                {
                    return true;
                }
                else
                    trackIndex = opIdx - 1;
            }

            var nt = neigbours[trackIndex];
            var sTime = Obstacles.Instance.GetSafeTime(car.obstacle, nt);
            // Moves only when the next lane's safe time exceeds the threshold.
            if (movingTrafficTimeDistance < sTime._1)
            {
                SetTrack(nt, "move to player to " + nt);
                if (offset == Mathf.Abs(trackIndex - opIdx))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Per-frame PURSUIT logic: reveal the car once ahead enough, check for failure, then run the
    /// pattern. `Follow` has no case, so it only reveals and checks.
    /// </summary>
    void Pursuit()
    {
        var delta = Delta();
        if (initVisibility && delta > enableCollisionAt)
        {
            if (layer1 != layer2)
            {
                car.gameObject.layer = layer2;
            }
            for (int i = 0; i < stuffing.Count; i++)
                stuffing[i].enabled = true;
            initVisibility = false;
            
            if(iconEnabled)
            {
                icon.gameObject.SetActive(false);
                iconEnabled = false;
            }
        }

        // A failure has already notified the owner and released the track, so the pattern must not
        // run.
        if (CheckFail(delta))
            return;

        switch (mode)
        {
            case Pattern.ShutForward:
                if (delta > brakingAt)
                {
                    if (car.desiredTrack.trackId == outlow.desiredTrack.trackId || Rearrange(0))
                    {
                            StartBraking();
                    }
                }
                break;
            case Pattern.ShutSide:
                ShutSideProcess(delta, sideDistance);
                break;
            case Pattern.SideCollision:
                ShutSideProcess(delta, sideDistance4Collider);
                break;
            case Pattern.ShutSideForcedSpeed:
                ShutSideProcess(delta, sideDistance4Collider);
                if (delta > randomShutSideForcedSpeed)
                    state = State.ALIGN_SPEED;
                break;
        }
    }

    void ShutSideProcess(float delta, float sideDistance)
    {
        if (!inCollideAction)
        {
            if (delta > blockSideAt)
            {
                Rearrange(1);
            }
        }

        // Brakes harder the faster the car is than the target. Example: delta 8 and side distance
        // 4 give 6; being 5 km/h faster gives k 0.5, so brake is 3, clamped to 1. At or below the
        // target's speed, brake is 0.
        var dist = (delta / 4f + sideDistance);
        var speed = car.carX.speedKMH;
        var k = Mathf.Clamp((speed - outlow.carX.speedKMH) / 10, 0, 100);
        car.carX.brake = Mathf.Clamp(dist * k, 0, 1);
    }

    /// <summary>
    /// Reports failure once the target leads by more than `switchOffDist`.
    /// </summary>
    void Braking()
    {
        var delta = Delta();
        if(-delta > switchOffDist)
        {
            owner.OnFail(this);
            RemoveObstacle();
        }
    }

    /// <summary>
    /// Example: `backDistance` 20 fails once the target leads by more than 30.
    /// </summary>
    bool CheckFail(float delta)
    {
        if(-delta > backDistance * 1.5f)
        {
            owner.OnFail(this);
            RemoveObstacle();
            return true;

        }
        return false;
    }

    public enum Pattern { ShutForward, ShutSide, SideCollision, ShutSideForcedSpeed, Follow }

    public enum State { PURSUIT, BRAKING, ALIGN_SPEED }
    /// <summary>
    /// While shown, the icon is placed from the car's sideways offset over its distance behind the
    /// target along z, and hidden once that gap drops below 2. Example: offset 4 at gap 11.5 gives
    /// 4/80 = 0.05.
    /// </summary>
    private void Update()
    {
        if(iconEnabled)
        {
            var pl = this.outlow.transform.position;
            var pos = car.transform.position;
            var dist = pl.z - pos.z;
            if (dist < 2)
            {
                iconEnabled = false;
                icon.gameObject.SetActive(false);
            }
            else
            {
                var k = (pos.x - pl.x) / (8 * (dist - 1.5f));
                k = Mathf.Clamp(k, -1, 1);
                icon.RelativePosition = k;
            }
        }

        switch (state)
        {
            case State.PURSUIT:
                Pursuit();
                break;
            case State.BRAKING:
                Braking();
                break;
            case State.ALIGN_SPEED:
                // ALIGN_SPEED copies the target's velocity each frame and still fails if left too
                // far behind.
                car.rigidbody.velocity = outlow.rigidbody.velocity;
                CheckFail(Delta());
                break;
        }
    }
}
