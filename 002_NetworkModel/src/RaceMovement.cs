using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A scripted path for a car (jumping out of or into a transporter): a Bezier curve from t0 to t3 with the
/// control points t1 and t2. PerformMovement carries the car along it, its speed going from the start velocity
/// to the end velocity, then lets physics have it again with the end velocity, on the track of the given way.
/// </summary>
public class BezierMovement : MonoBehaviour
{
    public Transform t0;
    public Transform t1;
    public Transform t2;
    public Transform t3;
    /// <summary>Least speed along the path, m/s.</summary>
    public float minSpeed = 1f;

    public IEnumerator PerformMovement(CarDragRace car, Vector3 startVelocity, Vector3 endVelocity, CachedSpline way, Action onFinish)
    {
        var curve = new BezierRearrange(t0.position, t3.position, t1.position, t2.position);
        var body = car.rigidbody;
        bool kinematic = body.isKinematic;
        body.isKinematic = true;
        Vector3 pos = t0.position, tan = (t1.position - t0.position).normalized;
        float v0 = startVelocity.magnitude, v1 = endVelocity.magnitude;
        while (true)
        {
            float speed = Mathf.Max(minSpeed, Mathf.Lerp(v0, v1, curve.Progress));
            if (!curve.Move(speed * Time.fixedDeltaTime, ref pos, ref tan))
                break;
            body.position = pos;
            if (tan.sqrMagnitude > 1e-6f)
                body.rotation = Quaternion.LookRotation(tan);
            yield return new WaitForFixedUpdate();
        }
        body.isKinematic = kinematic;
        body.velocity = endVelocity;
        var track = TrackControl.Instance;
        if (way && track)
        {
            int id = track.FindTrack(way);
            if (id >= 0)
                car.SetTrackId(id);
        }
        if (onFinish != null)
            onFinish();
    }
}

/// <summary>Holds a car near a speed with throttle alone: full gas well below it, none at or above it, easing in between.</summary>
public static class SpeedAligner
{
    /// <summary>Width (mph) of the band below the target in which the throttle eases off.</summary>
    public const float Band = 5f;

    public static void SetSpeed(CarDragRace car, float currentMPH, float targetMPH)
    {
        car.carX.accelerate = Mathf.Clamp01((targetMPH - currentMPH) / Band);
    }
}

/// <summary>An obstacle that stands still on the track (a box in the way); it registers itself where it stands.</summary>
public class StaticObstacle : DynamicObstacle
{
    public float severity = 1f;

    protected override void Start()
    {
        base.Start();
        StartObstacle(null, severity);
    }

    protected override void FixedUpdate()
    {
    }
}
