using UnityEngine;

/// <summary>
/// Something that moves along a track and others must keep clear of (cars, traffic). Positions are fractions of
/// its track's length, speeds fractions per second.
/// </summary>
public interface IObstacle
{
    int TrackId();
    float Position();
    float Velocity();
    /// <summary>The velocity as a fraction of another spline's length per second.</summary>
    float VelocityAt(CachedSpline spline);
    float Acceleration();
    /// <summary>Half its length as a fraction of the track.</summary>
    float Size();
    float Severity();
    Vector3 Position3D();
    /// <summary>Takes the position again from the track it is on (after a lane change).</summary>
    void ResetTrackPosition();
    /// <summary>Told when something comes towards it on its lane.</summary>
    void SignalOncoming();
    /// <summary>Whether the other obstacle competes with this one for room.</summary>
    bool IsConcurrent(IObstacle obstacle);
    GameObject Owner();
}
