using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes over the speed of the traffic agents it is set on while a scripted controller (SpeedControlByTime,
/// SpeedControlByProgress) holds it: the latest StartController holds it until its StopController; its SetSpeed
/// is reached with at most maxAcceleration. Without a holder the agents keep their own speed.
/// </summary>
public class SpeedControl : MonoBehaviour
{
    /// <summary>Metres per second squared.</summary>
    public float maxAcceleration = 10f;

    readonly List<object> owners = new List<object>();
    float current = -1f, desired;

    public bool IsControlled { get { return owners.Count > 0; } }

    public void StartController(object owner)
    {
        owners.Remove(owner);
        owners.Add(owner);
    }

    public void StopController(object owner)
    {
        owners.Remove(owner);
        if (owners.Count == 0)
            current = -1f;
    }

    /// <summary>The speed the holder wants (metres per second); other callers are ignored.</summary>
    public void SetSpeed(float speed, object owner)
    {
        if (owners.Count == 0 || owners[owners.Count - 1] != owner)
            return;
        desired = Mathf.Max(0f, speed);
        if (current < 0f)
            current = desired;
    }

    /// <summary>Sets the speed at once, without accelerating to it.</summary>
    public void SetVelocityWithoutAcc(float speed)
    {
        desired = current = Mathf.Max(0f, speed);
    }

    void Update()
    {
        if (IsControlled && current >= 0f)
            current = Mathf.MoveTowards(current, desired, maxAcceleration * Time.deltaTime);
    }

    /// <summary>The agent's speed: the controlled one while held, else its own.</summary>
    public float UpdateSpeed(float ownSpeed)
    {
        return IsControlled && current >= 0f ? current : ownSpeed;
    }

    /// <summary>The agent's speed as a share of its spline per second, negative when it drives against the spline.</summary>
    public float GetSplineSpeed(float ownSpeed, CachedSpline way, TrackDirection direction)
    {
        if (!way || way.Length <= 0f)
            return 0f;
        return UpdateSpeed(ownSpeed) / way.Length * (direction == TrackDirection.REVERSE ? -1f : 1f);
    }
}

/// <summary>
/// An obstacle that follows its object over the race tracks while started: each fixed step it finds the track it
/// is on, keeps its position, velocity and acceleration there and is registered with Obstacles for that track.
/// It does not compete with the obstacle that started it (a traffic car and its lane-change shadow).
/// </summary>
public class DynamicObstacle : MonoBehaviour, IObstacle
{
    IObstacle owner;
    float severity;
    bool running;
    int trackId = -1;
    float position, velocity, acceleration;
    CachedSpline.SplinePosition splinePos;

    protected virtual void Start()
    {
    }

    public void StartObstacle(IObstacle owner, float severity)
    {
        this.owner = owner;
        this.severity = severity;
        running = true;
        velocity = acceleration = 0f;
        Locate(true);
    }

    public void StopObstacle()
    {
        if (!running)
            return;
        running = false;
        if (trackId >= 0)
            Obstacles.OnLeave(this, trackId);
        trackId = -1;
    }

    void OnDisable()
    {
        StopObstacle();
    }

    protected virtual void FixedUpdate()
    {
        if (running)
            Locate(false);
    }

    void Locate(bool fresh)
    {
        var track = TrackControl.Instance;
        if (!track)
            return;
        var t = track.GetTrack(transform.position, trackId);
        if (t._1 != trackId)
        {
            if (trackId >= 0)
                Obstacles.OnLeave(this, trackId);
            trackId = t._1;
            if (trackId >= 0)
                Obstacles.OnEnter(this, trackId);
            fresh = true;
        }
        if (trackId < 0 || t._2 == null)
            return;
        splinePos = t._2;
        float dt = Time.fixedDeltaTime;
        if (!fresh && dt > 0f)
        {
            float v = (splinePos.globalPosition - position) / dt;
            acceleration = (v - velocity) / dt;
            velocity = v;
        }
        position = splinePos.globalPosition;
    }

    public int TrackId() { return trackId; }
    public float Position() { return position; }
    public float Velocity() { return velocity; }

    public float VelocityAt(CachedSpline spline)
    {
        var track = TrackControl.Instance;
        if (trackId < 0 || !track || !spline || spline.Length <= 0f)
            return 0f;
        return velocity * track.Track(trackId).Length / spline.Length;
    }

    public float Acceleration() { return acceleration; }

    /// <summary>Half the object's collider length as a share of its track (2.5 m without a collider).</summary>
    public float Size()
    {
        var track = TrackControl.Instance;
        if (trackId < 0 || !track)
            return 0f;
        var col = GetComponentInChildren<Collider>();
        float half = col ? col.bounds.extents.z : 2.5f;
        return half / track.Track(trackId).Length;
    }

    public float Severity() { return severity; }
    public Vector3 Position3D() { return transform.position; }

    public void ResetTrackPosition()
    {
        if (running)
            Locate(true);
    }

    public void SignalOncoming()
    {
        if (owner != null)
            owner.SignalOncoming();
    }

    public bool IsConcurrent(IObstacle obstacle)
    {
        return obstacle != this && obstacle != owner;
    }

    public GameObject Owner()
    {
        return owner != null && owner != (IObstacle)this ? owner.Owner() : gameObject;
    }
}

/// <summary>
/// A moving carrier (a transporter's deck): its owner (TrafficAgent) keeps its velocity current, and what rides
/// on it (a car in a MovingPlatform trigger) takes that velocity as its ground speed.
/// </summary>
public class MovingPlatform : MonoBehaviour
{
    public Vector3 velocity;
}

/// <summary>
/// The player's controller in a chase: it follows the target car (opponentName); TargetReachedParam tells how
/// well the target is reached, 1 at reachDistance metres or nearer down to minParam at farDistance and beyond.
/// </summary>
public class Pursuit : CarController
{
    public string opponentName = "opponent1";
    public float reachDistance = 10f;
    public float farDistance = 60f;
    public float minParam = 0.3f;

    public float TargetReachedParam()
    {
        var target = CarDragRace.holder.Resolve(opponentName);
        if (!car || !target)
            return 1f;
        float gap = (target.transform.position - car.transform.position).magnitude;
        var t = track ? track : TrackControl.Instance;
        if (t && car.obstacle != null && target.obstacle != null)
            gap = Mathf.Abs(t.DistanceToFinish(car.obstacle) - t.DistanceToFinish(target.obstacle));
        return Mathf.Lerp(1f, minParam, farDistance > reachDistance ? Mathf.Clamp01((gap - reachDistance) / (farDistance - reachDistance)) : (gap > reachDistance ? 1f : 0f));
    }
}
