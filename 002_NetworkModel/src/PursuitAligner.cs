/*
 * Brings a car to a set gap from a target car or traffic agent, using three modes run from Update.
 * PURSUIT lasts until the gap nears brakingDistance. BRAKING scales speed down toward the
 * target's. ALIGN holds desiredDistance with gas and brake. Gaps come from TrackControl distances
 * to finish for both obstacles. Braking sets overSpeed, which FixedUpdate turns into a braking
 * force.
 */
using UnityEngine;
using dependency;

public class PursuitAligner : GearSwitch
{
    public enum Mode
    {
        PURSUIT,
        BRAKING,
        ALIGN
    }

    public Mode mode;

    public AnimationCurve brakes;

    public string alignToCar = string.Empty;
    public string alignToTrafficTarget = string.Empty;
    public CachedSpline desiredTrack;

    public float desiredDistance = 10.0f;
    public float brakingDistance = 50.0f;

    CarDragRace targetCar;
    TrafficAgent targetTraffic;
    IObstacle targetObstacle;

    TrackControl trackControl;

    private Vector3 targetVelocity
    {
        get
        {
            if (targetTraffic != null)
            {
                return targetTraffic.velocity;
            }
            else if (targetCar)
            {
                return targetCar.rigidbody.velocity;
            }
            
            return Vector3.zero;
        }
    }

    /// <summary>
    /// SetActive reads this on activation, so it must be set before then; deactivation clears it.
    /// </summary>
    public TrafficAgent Target
    {
        set 
        { 
            targetTraffic = value; 
        }
    }

	public override void SetActive(bool state) 
    {
        base.SetActive(state);
        if (state)
        {
            // A car name takes priority over traffic. The target car's obstacle may still be null
            // here, in which case Update retries it.
            if (alignToCar != string.Empty)
            {
                targetCar = CarDragRace.holder.Resolve(alignToCar);
                targetObstacle = targetCar.obstacle;
            }
            else if (targetTraffic != null || alignToTrafficTarget != string.Empty)
            {
                if (targetTraffic == null)
                {
                    DependencyInjectionExt.ResolveObject<TrafficAgent>(this, out targetTraffic, alignToTrafficTarget);
                }
                targetObstacle = targetTraffic;
            }

            trackControl = TrackControl.Instance;

            if (desiredTrack)
            {
                car.SetTrackId(trackControl.FindTrack(desiredTrack), null);
            }
        }
        else
        {
            targetTraffic = null;
            targetCar = null;
        }
    }

    public float brakesAlignCoeff = 10.0f;

    float speedAtBrakingStart = 0;

    /// <summary>
    /// The target's distance to finish minus this car's. It is positive when the target has more
    /// track left than this car.
    /// </summary>
    float Delta()
    {
        float car1tod = trackControl.DistanceToFinish(car.obstacle);
        float car2tod = trackControl.DistanceToFinish(targetObstacle);

        return car2tod - car1tod;
    }

    void Pursuit()
    {
        float distDelta = Delta();

        // Speed is sampled every pursuit frame, so braking starts from the speed at the moment of
        // the switch.
        speedAtBrakingStart = car.rigidbody.velocity.magnitude;

        // With the defaults of 10 and 50, braking starts once Delta reaches -40.
        float pursuitDistance = desiredDistance - brakingDistance;
        if (distDelta >= pursuitDistance)
        {
            mode = Mode.BRAKING;
        }
    }

    float overSpeed = 0;

    void FixedUpdate()
    {
        // Uses overSpeed from the latest Update. The brakes curve maps it to a deceleration, which
        // is scaled by mass into a force.
        if (mode == Mode.BRAKING && overSpeed >= Mathf.Epsilon)
        {
            float brakingForce = brakes.Evaluate(overSpeed);
            car.rigidbody.AddForce(car.transform.forward * (-brakingForce * car.rigidbody.mass), ForceMode.Force);
        }
    }

    void Braking()
    {
        float distDelta = Delta();
        if (distDelta >= desiredDistance)
        {
            mode = Mode.ALIGN;
            // just in case
            car.carX.brake = 0;
            proxy.OnPress(EventIds.HAND_BRAKE, false);
            return;
        }

        // Maps Delta to 1 where braking starts and to 0 at desiredDistance. With the defaults, -40
        // gives 1, -15 gives 0.5 and 10 gives 0, so the desired speed falls from the start speed
        // to the target's.
        float distDeltaNormalized = -(distDelta - desiredDistance) / brakingDistance;

        float desiredSpeed = Mathf.Lerp(targetVelocity.magnitude, speedAtBrakingStart, distDeltaNormalized);

        float currentVelocity = car.rigidbody.velocity.magnitude;

        overSpeed = currentVelocity - desiredSpeed;

        // Gas is full at or below the desired speed and zero from 1 over it; brake rises from 0 to
        // 1 over the same range. At 0.4 over, gas is 0.6 and brake is 0.4.
        car.carX.accelerate = Mathf.Lerp(0, 1.0f, -overSpeed + 1.0f);

        float brakesForce = Mathf.Clamp(overSpeed / 1.0f, 0, 1);

        car.carX.brake = brakesForce;
    }

    void Align()
    {
        float distDelta = Delta();
        // A gap above the desired distance brakes and a gap below it accelerates. With the
        // defaults, Delta 15 gives brake 0.5 and Delta 9 gives gas 0.5.
        float brakesForce = Mathf.Clamp((distDelta - desiredDistance) / brakesAlignCoeff, 0, 1);

        float gasForce = Mathf.Clamp((desiredDistance - distDelta) / 2, 0, 1);

        car.carX.brake = brakesForce;
        car.carX.accelerate = gasForce;
    }

    void Update()
    {
        if (targetObstacle == null && targetCar != null)
        {
            this.targetObstacle = targetCar.obstacle;
            if (targetObstacle == null)
            {
                return;
            }
        }

        // Cleared every frame, so FixedUpdate brakes only while Braking keeps setting it.
        overSpeed = 0;

        switch (mode)
        {
            case Mode.PURSUIT:
                Pursuit();
                break;

            case Mode.BRAKING:
                Braking();
                break;

            case Mode.ALIGN:
                Align();
                break;
        }
    }
}
