/*
 * Steers a car toward its desired track. In obstacle mode it also reports the car's motion as a
 * fraction of track length. Update blends two corrections: one aligns the heading with the track,
 * the other closes the sideways gap, weighted by the size of that gap.
 */
using UnityEngine;
using CarX;
using dependency;

public class TrackAligner : CarController, IObstacle
{
    public SteeringWheel swheel;

    public float
        maneuverAngleMaxSpeed = 7, maneuverAngleMaxSpeedAmplificated = 7, maneuverSpeedMax = 120,
        maneuverAngleMinSpeed = 25, maneuverAngleMinSpeedAmplificated = 25, maneuverSpeedMin = 50, rearrangeDist = 5, rearrangeVelocityFator = 10;

    public bool asCarObstacle = false;

    int prevTrackId;
    float maneuverAngle = 15;
    float amplification;
    float amplificationTime;
    public float amplificationDuration = 1;
    float asObstacleDirection = 1;
    CachedSpline.SplinePosition positionOnTrack;

    public override void OnRaceStart()
    {
        positionOnTrack = null;
        if (asCarObstacle)
        {
            // Obstacle mode binds the car to the track nearest its position and registers this as
            // the car's obstacle.
            var data = track.GetTrack(car.transform.position, car.startedAt.track);
            positionOnTrack = data._2;
            prevTrackId = data._1;
            car.SetTrackId(data._1, data._2, data._3);

            asObstacleDirection = track.DirectionMultiplyer(TrackDirection.FORWARD);

            car.obstacle = this;
        }
        else
        {
            // Otherwise the track is taken from car.obstacle on the first Update.
            prevTrackId = -1;
            car.SetTrackId(-1, null);
        }
    }

    void Update()
    {
        if (prevTrackId == -1)
        {
            prevTrackId = car.obstacle.TrackId();
            car.SetTrackId(prevTrackId, null);
        }

        // While the desired track differs from prevTrackId, the boost timer is refilled each frame
        // with the track's amplification.
        if (prevTrackId != car.desiredTrack.trackId)
        {
            amplificationTime = amplificationDuration;
            amplification = car.desiredTrack.amplificaion;
        }

        amplificationTime -= Time.deltaTime;
        if (amplificationTime < 0)
        {
            amplificationTime = 0;
            amplification = 0;
        }

        Vector3 nearestPosition, localOffset;
        var trackForward = car.transform.forward;

        float autoDistance;
        positionOnTrack = track.GetTrackInfo(car.transform.position, car.desiredTrack.trackId, out autoDistance, out nearestPosition, out trackForward, positionOnTrack);
        car.desiredTrack.OnUpdate(track, positionOnTrack, car.transform.position, autoDistance);

        // Horizontal cross product of the car's forward and the track's forward: the sine of the
        // heading error.
        float dir = trackForward.x * car.transform.forward.z - trackForward.z * car.transform.forward.x;

        localOffset = nearestPosition - car.transform.position;
        // Signed sideways distance to the nearest track point.
        float distance = Vector3.Dot(localOffset, Vector3.Cross(trackForward, Vector3.up));
        // alignCoeff is positive when the car is already moving toward the track point.
        float alignCoeff = Vector3.Dot(car.carX.velocity, localOffset) / rearrangeVelocityFator;
        // The offset is divided by rearrangeDist to the power (1 + alignCoeff) and clamped to
        // -1..1. With rearrangeDist 5 and an offset of 2.5, alignCoeff 0 gives 0.5, while
        // alignCoeff 1 gives 0.1.
        distance = Mathf.Clamp(distance / Mathf.Exp((1 + alignCoeff) * Mathf.Log(rearrangeDist)), -1, 1);

        // Speed position between the min and max speeds, from 0 to 1. For example, 85 km/h between
        // 50 and 120 gives 0.5.
        float speedRatio = (Mathf.Clamp(car.carX.speedKMH, maneuverSpeedMin, maneuverSpeedMax) - maneuverSpeedMin) / (maneuverSpeedMax - maneuverSpeedMin);
        maneuverAngle = Mathf.Lerp(
            Mathf.Lerp(maneuverAngleMinSpeed, maneuverAngleMinSpeedAmplificated, amplification),
            Mathf.Lerp(maneuverAngleMaxSpeed, maneuverAngleMaxSpeedAmplificated, amplification),
            speedRatio);

        // The weight is distance squared: near the track the heading term dominates, and at full
        // offset the sideways term takes over. An offset of 0.5 weights the sideways term by 0.25.
        car.carX.SetSteer(Mathf.Lerp(-dir, distance * maneuverAngle / 90, distance * distance) * 0.5f, false);
    }

    public void ResetTrackPosition()
    {
        positionOnTrack = null;
    }

    public float Position()
    {
        return positionOnTrack != null ? positionOnTrack.globalPosition : 0;
    }

    public float Velocity()
    {
        // Velocity, acceleration and size are in track-length units, signed by the track
        // direction. For example, Size on a track of length 1000 is 0.005.
        return car.rigidbody.velocity.magnitude / track.Track(car.desiredTrack.trackId).Length * asObstacleDirection;
    }
	public float VelocityAt(CachedSpline spline)
	{
		return car.carX.velocity.magnitude / spline.Length * asObstacleDirection;
	}

    public int TrackId()
    {
        return car.desiredTrack.trackId;
    }

    public void SignalOncoming()
    {
    }

    public float Acceleration()
    {
        return car.carX.longAccel / track.Track(car.desiredTrack.trackId).Length* asObstacleDirection;
    }

    public float Size()
    {
        return 5.0f / track.Track(car.desiredTrack.trackId).Length;
    }

    public float Severity()
    {
        return 1.0f;
    }

    public Vector3 Position3D()
    {
        return car.transform.position;
    }

    public bool IsConcurrent(IObstacle obstacle)
    {
        // Every obstacle other than this one counts as concurrent.
        return this != obstacle;
    }

    public GameObject Owner()
    {
        return car.gameObject;
    }
}
