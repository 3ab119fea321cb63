/*
 * Detects when a car is airborne and shapes how it flies and lands. Update decides when a jump
 * starts and ends from wheel contact. While in a jump, FixedUpdate pulls the body down, eases the
 * throttle as rpm nears its last on-ground value, and applies torque against pitch spin. Trigger
 * volumes on two layers move a counter that switches extra aero downforce on and off, and changes
 * made in the air wait until landing. On landing, the camera gets a height and distance kick
 * scaled by the fall speed.
 */
using CarX;
using UnityEngine;
using System.Collections;

public class JumpBalancer : CarController
{
    public AnimationCurve balancer;
    public AnimationCurve torque;
    public AnimationCurve jumpFade;
    public AnimationCurve cameraReactionOnLanding;
    public AnimationCurve cameraDistanceReactionOnLanding;
    public float reactionCoeff = 0.1f;
    public float reactionBound = 2f;
    public float reactionDistanceBound = 2f;
    public float jumpTreshold = 0.2f;
    public float threshold = 0.3f;
    public float coeff = 1f;
    public float gasInJump = 0.3f;
    public bool downforced = true;
    public float AdditionalAeroForce = 100f;
    private bool inJump;
    private float timeNoContact;
    public int whellsOnGround;
    public float skipTime;
    public float maxFallSpeed = 3;
    private float mass;
    private float rearAeroForce;
    private float frontAeroForce;
    private float accumulatedFallSpeed;
    private int jumperLayer;
    private int aeroDownforceLayer;
    private float lastGroundRpm;
    private FixedCamera camera2control;
    private float fallSpeedPrev;
    private float fallSpeedPrevPrev;
    private FixedCamera.AmplifiedValue landingHeight;
    private FixedCamera.AmplifiedValue landingDistance;
    private bool prevForceState;
    private int currentForceState;
    private int desiredForceState;
    private float startTime;

    /// <summary>
    /// Caches the base mass and the front and rear downforce, so SetDownforce adds to the originals
    /// instead of stacking. prevForceState starts false, so the first SetDownforce call changes the
    /// car only when downforced is true.
    /// </summary>
    private void Start()
    {
        camera2control = FixedCamera.holder.Resolve(carName);
        if (camera2control != null)
        {
            landingHeight = new FixedCamera.AmplifiedValue(cameraReactionOnLanding, false);
            landingDistance = new FixedCamera.AmplifiedValue(cameraDistanceReactionOnLanding, false);
        }
        timeNoContact = 0;
        CarX.CarDesc carDesk ;
        car.carX.GetCarDesc(out carDesk);
        mass = carDesk.weight.mass;
        frontAeroForce = carDesk.aero.frontDownforce;
        rearAeroForce = carDesk.aero.rearDownforce;
        jumperLayer = LayerMask.NameToLayer("JumpTrigger");
        aeroDownforceLayer = LayerMask.NameToLayer("AeroDownforce");
        car.SetupTriggerReaction(OnEnterTrigger, OnExitTrigger);
        desiredForceState = currentForceState = downforced ? 1 : 0;
        SetDownforce();
    }

    private void OnDestroy()
    {
        car.UnsetupTriggerReaction(OnEnterTrigger, OnExitTrigger);
    }

    /// <summary>
    /// Writes downforce only when the on/off state flips. With a base front downforce of 200 and
    /// AdditionalAeroForce of 100, the front value is 300 while the counter is above zero and 200
    /// otherwise.
    /// </summary>
    private void SetDownforce()
    {
        var needState = currentForceState > 0;
        if (prevForceState == needState) return;
        CarDesc desc;
        car.carX.GetCarDesc(out desc);
        desc.aero.frontDownforce = frontAeroForce + (needState ? AdditionalAeroForce : 0);
        desc.aero.rearDownforce = rearAeroForce + (needState ? AdditionalAeroForce : 0);
        car.carX.SetCarDesc(desc, true);
        car.carX.ApplyCarDesc();
        prevForceState = needState;
    }

    private void OnEnterTrigger(Collider trigger)
    {
        // A jump trigger lowers the counter and an aero trigger raises it; colliders on any other
        // layer leave it unchanged. The desired count always follows, but the applied count
        // changes only on the ground, so a trigger crossed mid-air takes effect at landing.
        int change = 0;
        if (trigger.gameObject.layer == jumperLayer)
        {
            change = -1;
        }
        else if (trigger.gameObject.layer == aeroDownforceLayer)
        {
            change = 1;
        }

        desiredForceState += change;
        if (!inJump)
            currentForceState += change;
        SetDownforce();
    }

    private void OnExitTrigger(Collider trigger)
    {
        int change = 0;
        if (trigger.gameObject.layer == jumperLayer)
        {
            change = 1;
        }
        else if (trigger.gameObject.layer == aeroDownforceLayer)
        {
            change = -1;
        }

        desiredForceState += change;
        if (!inJump)
            currentForceState += change;
        SetDownforce();
    }

    /// <summary>
    /// While inJump, re-resolves the track position every 0.1 s and stores it on the car, until the
    /// controller is finished.
    /// </summary>
    private IEnumerator JumpAligner()
    {
        while (!isFinished)
        {
            if (inJump)
            {
                Tuple<int, CachedSpline.SplinePosition, float> track = this.track.GetTrack(car.transform.position,
                    car.desiredTrack.trackId,
                    false);
                car.SetTrackId(track._1, track._2, track._3);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void FixedUpdate()
    {
        if (inJump)
        {
            fallSpeedPrevPrev = fallSpeedPrev;
            // Downward speed as a positive number. The last two values are kept so the landing
            // camera can use the larger one.
            fallSpeedPrev = -Vector3.Dot(car.rigidbody.velocity, Vector3.up);
            CarDesc desc;
            car.carX.GetCarDesc(out desc);
            if (!raceFinished && !isFinished)
            {
                // Lerp clamps its factor to 0..1. With 6000 rpm on the ground, 3000 rpm in the air
                // gives 0 throttle, and 6000 or more gives -1.
                car.carX.accelerate = Mathf.Lerp(1f, -1f, car.rpm/lastGroundRpm);
            }
            var toMove = (jumpFade.Evaluate(car.JumpDuration) + accumulatedFallSpeed)*Time.fixedDeltaTime;
            Vector3 position = car.rigidbody.position;
            // Pushes the body down by the jump-fade curve at the current jump duration, but never
            // by more than car.minHeight in one step.
            position.y -= Mathf.Min(car.minHeight, toMove);
            car.rigidbody.position = position;
            Vector3 localLeftVector = car.transform.right;
            localLeftVector.y = 0;
            float aroundVelocity = Vector3.Dot(car.rigidbody.angularVelocity, localLeftVector);
            // Pitch spin is measured around the car's right axis flattened to horizontal. Below
            // threshold, the early return skips only the torque.
            if (Mathf.Abs(aroundVelocity) < threshold) return;
            car.rigidbody.AddRelativeTorque(Vector3.right*torque.Evaluate(aroundVelocity)*mass*coeff);
        }
        else
        {
            lastGroundRpm = car.rpm;
        }
    }

    private void PredictLandingPoint()
    {
        Vector3 direction;
        track.GetTrackDirection(car.obstacle.Position(), car.obstacle.TrackId(), out direction);
    }

    private void SetCamera()
    {
        // Skipped when there is no camera, and limited to one kick per second. A fall speed of 10
        // with reactionCoeff 0.1 passes 1 to both curves, each with its own bound.
        if (!camera2control || !(Time.time > startTime + 1f)) return;
        var coeff = Mathf.Max(fallSpeedPrevPrev, fallSpeedPrev);
        landingHeight.Restart(coeff*reactionCoeff, 1f, reactionBound);
        landingDistance.Restart(coeff*reactionCoeff, 1f, reactionDistanceBound);
        camera2control.SetHO(landingHeight);
        camera2control.SetDO(landingDistance);
        startTime = Time.time;
    }

    private void Update()
    {
        if (skipTime > 0f)
        {
            skipTime -= Time.deltaTime;
            return;
        }


        // Counts as grounded when more wheels than whellsOnGround touch, or when car.minHeight
        // drops below Epsilon.
        if (car.wheelsWithCollision > whellsOnGround || car.minHeight < Mathf.Epsilon)
        {
            if (inJump)
            {
                if (desiredForceState != currentForceState)
                {
                    currentForceState = desiredForceState;
                    SetDownforce();
                }
                car.JumpEnded();
                if (!isFinished && !raceFinished)
                {
                    car.carX.accelerate = 1f;
                }
                inJump = false;
                SetCamera();
                fallSpeedPrevPrev = fallSpeedPrev = 0;
            }
            timeNoContact = 0;
        }
        else
        {
            timeNoContact += Time.deltaTime;
            // Only contact lost for longer than jumpTreshold (0.2 s by default) starts a jump, so
            // short bumps are ignored.
            if (timeNoContact > jumpTreshold && !inJump)
            {
                accumulatedFallSpeed = 0f;
                car.JumpStarted();
                inJump = true;
                fallSpeedPrevPrev = fallSpeedPrev = 0;
            }
        }
    }
}
