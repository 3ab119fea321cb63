/*
 * Eases gas and brake in the physics step to keep its car desiredDistance from a target car or
 * traffic agent. The gap and both speeds are measured along the sum of the two forward vectors. A
 * stop distance built from them decides between braking and accelerating.
 */
using UnityEngine;
using dependency;

public class SpeedAlignerToCar : GearSwitch
{
    public string alignToCar = string.Empty;
    public string alignToTrafficTarget = string.Empty;
    public CachedSpline desiredTrack;

    public float desiredDistance = 10.0f;

    GameObject target;
    TrafficAgent trafficAgent;
    TrackControl trackControl;

    private Vector3 targetVelocity
    {
        get
        {
            if (trafficAgent != null)
            {
                return trafficAgent.velocity;
            }
            else if (target)
            {
                return target.GetComponent<Rigidbody>().velocity;
            }

            return Vector3.zero;
        }
    }

	public override void SetActive(bool state) 
    {
        base.SetActive(state);
        if (state)
        {
            if (alignToCar != string.Empty)
            {
                CarDragRace dest = CarDragRace.holder.Resolve(alignToCar);
                target = dest.gameObject;
            }
            else if (alignToTrafficTarget != string.Empty)
            {
                DependencyInjectionExt.ResolveObject<TrafficAgent>(this, out trafficAgent, alignToTrafficTarget);
                target = trafficAgent.gameObject;
            }

            trackControl = TrackControl.Instance;

            if (desiredTrack)
            {
                car.SetTrackId(trackControl.FindTrack(desiredTrack), null);
            }
        }
        else
        {
			target = null;
            trafficAgent = null;
        }
    }

    float Sign(Vector3 a, Vector3 b)
    {
        float angle = Vector3.Angle(a, b);

        return angle <= 90 ? 1 : -1;
    }

    /// <summary>
    /// The signed length of the car-minus-target offset along the combined direction, minus
    /// desiredDistance. With desiredDistance 10, a car 15 ahead gives 5 and a car 5 behind gives
    /// -15.
    /// </summary>
    float GetDistance(Vector3 car1pos, Vector3 car1dir, Vector3 car2pos, Vector3 car2dir)
    {
        var combinedDir = car1dir + car2dir;
        Vector3 projected = Vector3.Project(car1pos - car2pos, combinedDir);
        float s = Sign(combinedDir, projected);
        return s * projected.magnitude - desiredDistance;
    }

    public override void FixedUpdateImpl()
    {
        base.FixedUpdateImpl();
        // Nothing runs without a target or after the controller has finished.
        if (!target || isFinished)
        {
            return;
        }

        Vector3 sumForward = car.transform.forward + target.transform.forward;

        float phaseShift = GetDistance(car.transform.position, car.transform.forward, target.transform.position, target.transform.forward);

        // Each speed is signed by whether it points along the combined forward direction.
        Vector3 pv = Vector3.Project(car.rigidbody.velocity, sumForward);
        float mySign = Sign(pv, sumForward);
        float myPv = mySign * pv.magnitude;

        Vector3 tpv = Vector3.Project(targetVelocity, sumForward);
        float targetSign = Sign(tpv, sumForward);

        // move forward direction
        float targetPv = targetSign * tpv.magnitude;

        float deltaSpeed = myPv - targetPv;

        // Braking distance
        float stopDistance = Mathf.Sign(deltaSpeed) * Mathf.Pow(deltaSpeed, 2) + phaseShift;
        // The squared speed difference, keeping its sign, plus the gap. With a gap of -5, being 3
        // faster gives 4, so the car brakes; being 1 faster gives -4, so it accelerates. stepCoef
        // is stopDistance relative to the gap and sets how fast both inputs ease toward 0 or 1.
        float stepCoef = Mathf.Abs(stopDistance / phaseShift);
        // Brakes or accelerate
        float desiredAcceleration = stopDistance > 0 ? 0 : 1;
        car.carX.accelerate = Mathf.Clamp01(car.carX.accelerate + (Time.deltaTime * stepCoef) * (desiredAcceleration - car.carX.accelerate));

        float desiredBrake = stopDistance > 0 ? 1 : 0;
        car.carX.brake = Mathf.Clamp01(car.carX.brake + (Time.deltaTime * stepCoef) * (desiredBrake - car.carX.brake));
    }
}
