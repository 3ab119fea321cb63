/*
 * Keeps a car following its assigned track spline and exposes it to other systems as an IObstacle.
 * Each physics step, UpdateRearrange refreshes the car's spline position, its look-ahead offset
 * and any lane change. FixedUpdateImpl then either feeds a steer input ("real steering") or turns
 * the rigidbody straight toward the look-ahead point and converts sideways velocity into velocity
 * along the track. A static collider-to-component map lets OnCarCollision force a spell of real
 * steering after a hit from an opponent or traffic; a failed drift QTE does the same. The race
 * ends in an accident when the car faces against the track, or, if checkSpeed is set, stands still
 * too long.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;

public class TrackSteering : CarController, IObstacle {
    /// <summary>
    /// Entries are added on activation, removed in OnDisable and cleared all at once by OnRaceEnd;
    /// OnCarCollision looks up collision.collider here.
    /// </summary>
    private static Dictionary<Collider, TrackSteering> collider2steering = new Dictionary<Collider, TrackSteering>();

    public AnimationCurve poiOffset;
    public AnimationCurve poiOffsetForced;
    public AnimationCurve additionalSteeringSpeed;
    public CachedSpline.SplinePosition positionOnTrack;
    public AnimationCurve retreatRemoval;

    public float amplificationDuration = 1f;
    public float steeringCoeff = 0.5f;
    public float energyTransformation = 1f;
    public float distanceThreshold = 0.2f;
    public float angularAcceleration = 100f;
    public float thresholdAng = 2f;
    public float thresholdSpeedComptensation = 10f;
    public float realSteeringBound = 25f;
    public float failedDriftDuration = 2f;
    public bool checkDirection = true;

    public bool realSteering;
    public bool asCarObstacle;
    public float customSeverity = 0f;

    private AcceleratedRotation rotation;

    private bool _easyMode;

    public bool driftMode;
    public bool checkSpeed;
    private float driftRotationFactor = 3;
    private float driftEnergyFactor = -1.5f;
    /// <summary>
    /// Scales the remaining sideways speed in drift mode; at its default of 0, all corrected
    /// sideways speed is removed.
    /// </summary>
    private float driftRetreatFadeFactor;

    /// <summary>
    /// Starts at -1 and is set by Init; a mismatch with desiredTrack.trackId is what starts the
    /// amplification window.
    /// </summary>
    private int prevTrack = -1;

    private float steerSpeedFactor = 50f;

    private float amplification;
    private float amplificationTime;
    private float rearrangeTime;
    private float rearrangeDelta;

    private float asObstacleDirection;

    private Vector3 desiredPosition;

    #region Debug
    private Vector3 trackPosition;
    private Vector3 trackTangent;

    #endregion

    private float desiredOffset;
    private float carIsNotMovingAccidentTime;

    private ErrorData errorData;

    [Serializable]
    public class OutOfControl {
        public float timeMin;
        public float timeMax = 2;
        public float speedMin = 1f;
        public float speedMax = 15;
        public float minRandomRange = 0.2f;
    }
    public OutOfControl outOfControl = new OutOfControl();
    public CarX.GearType gearType;
    private float forcedRealSteerTimer;

    public static void OnRaceEnd() { collider2steering.Clear(); }
    public bool easyMode {
        get { return _easyMode; }
        set {
            // A mode change zeroes the steer input so no leftover angle carries across modes.
            if(value != _easyMode) car.carX.SetSteer(0f);
            _easyMode = value;
        }
    }

    public void SetDriftMode(bool mode) {
        // Only a car whose gear type was stored as Classic switches to Auto while drifting, and it
        // gets the stored type back afterwards.
        if(gearType == CarX.GearType.Classic) car.carX.gearType = mode ? CarX.GearType.Auto : gearType;
        driftMode = mode;
    }

    public override void Init() {
        rotation = new AcceleratedRotation(angularAcceleration, thresholdSpeedComptensation, thresholdAng);
        prevTrack = car.desiredTrack.trackId;
        
        CarX.CarDesc desc;
        car.carX.GetCarDesc(out desc);

        var drift = gameObject.GetComponent<QteCallbacks>();
        if(drift != null) {
            // A drift QTE switches drift mode on when it starts; OnFinishDrift switches it off.
            drift.onStart = (act) => SetDriftMode(true);
            drift.onFinish = OnFinishDrift;
        }
    }

    public static void OnCarCollision(Collision collision, Collider other, bool isOpponent, bool isTraffic) {

        // Only hits involving an opponent or traffic count, and only for a car whose collider is
        // registered.
        if(!isOpponent && !isTraffic) return;

        TrackSteering steering;
        if(!collider2steering.TryGetValue(collision.collider, out steering)) return;

        // The sideways part of the relative velocity, measured along the car's right axis.
        float relSpeed = Mathf.Abs(Vector3.Dot(collision.relativeVelocity, steering.car.transform.right));

        var outCtroll = steering.outOfControl;
        // With the defaults, a sideways speed of 8 gives (8-1)/(15-1) = 0.5. Lerp clamps, so 0.5
        // yields 1 s, which the random factor scales to between 0.2 and 1 s.
        float relSpeedCoeff = (relSpeed - outCtroll.speedMin) / (outCtroll.speedMax - outCtroll.speedMin);
        float seconds = Random.Range(outCtroll.minRandomRange, 1f) * Mathf.Lerp(outCtroll.timeMin, outCtroll.timeMax, relSpeedCoeff);

        Debug.Log("Collision param" + relSpeedCoeff);
        // Max keeps a weaker hit from shortening a timer that is already running.
        steering.forcedRealSteerTimer = Mathf.Max(steering.forcedRealSteerTimer, seconds);

    }

    private void OnFinishDrift(QteAction act, bool res, float progress) {
        SetDriftMode(false);
        if(!res)
            forcedRealSteerTimer = failedDriftDuration * (1f - progress);
    }
    public float ForcedRealSteerTimer {
        get { return forcedRealSteerTimer; }
        set { forcedRealSteerTimer = value; }
    }

    public override void SetActive(bool state) {
        base.SetActive(state);
        // Nothing happens without a track. The gear type is stored here, so SetDriftMode restores
        // the gear type the car had at activation.
        if(state && track) {
            if(car) {
                gearType = car.carX.gearType;

                Collider col = car.GetComponent<Collider>();
                if(col != null) {
                    collider2steering[col] = this;
                }
            }

            asObstacleDirection = track.DirectionMultiplyer(TrackDirection.FORWARD);
            float checkInfo;
            // Seeds the spline position from the front point so the first UpdateRearrange starts
            // from a valid position.
            positionOnTrack = track.Track(car.desiredTrack.trackId).GetPositionOnSpline(car.frontPoint.position, out checkInfo, out trackPosition, out trackTangent, new CachedSpline.SplinePosition());

            car.obstacle = this;
        }
    }

    public override void OnDisable() {
        base.OnDisable();
        if(car) {
            Collider col = car.GetComponent<Collider>();
            if(col != null) {
                collider2steering.Remove(col);
            }
        }
    }

    protected virtual void UpdateRearrange() {
        var dt = Time.deltaTime;

        // With no desired track, a track id is taken from car.obstacle and made the car's track.
        if(car.desiredTrack.trackId == -1) {
            prevTrack = car.obstacle.TrackId();
            car.SetTrackId(prevTrack, null);
        }

        // A lane change starts an amplification window of amplificationDuration seconds. During
        // it, the look-ahead moves toward poiOffsetForced and the sideways correction gets the
        // additionalSteeringSpeed term.
        if(prevTrack != car.desiredTrack.trackId) {
            amplification = car.desiredTrack.amplificaion;
            amplificationTime = amplificationDuration;
            prevTrack = car.desiredTrack.trackId;
        }


        if(amplificationTime > Mathf.Epsilon)
            amplificationTime -= dt;
        else
            amplification = 0f;

        if(rearrangeTime > Mathf.Epsilon)
            rearrangeTime -= dt;
        else
            rearrangeDelta = 0f;

        // The look-ahead distance depends on speed and is blended between the normal and forced
        // curves by amplification.
        float offset = Mathf.Lerp(poiOffset.Evaluate(car.carX.speedKMH), poiOffsetForced.Evaluate(car.carX.speedKMH), amplification);

        if(easyMode) offset = 0f;

        // Converts the distance into spline units and signs it by track direction: 20 m on a 400 m
        // track becomes ±0.05.
        desiredOffset = track.DirectionMultiplyer(TrackDirection.FORWARD) * offset / track.Track(car.desiredTrack.trackId).Length;

        float checkInfo;
        positionOnTrack = track.GetTrackInfo(car.frontPoint.position, car.desiredTrack.trackId, out checkInfo, out trackPosition, out trackTangent, positionOnTrack);

        car.desiredTrack.OnUpdate(track, positionOnTrack, car.frontPoint.position, checkInfo);

        float rearrangeAt;
        // Checks the stretch from the current position to the look-ahead point for a switch to
        // another track; -1 means stay.
        int newTrack = track.CheckForRearrange(car.desiredTrack.trackId, positionOnTrack.globalPosition, positionOnTrack.globalPosition + desiredOffset, out rearrangeAt);
        if(newTrack != -1) {

            // After a switch, the position is recomputed on the new track before it is handed to
            // the car.
            positionOnTrack = track.GetTrackInfo(car.frontPoint.position, newTrack, out checkInfo, out trackPosition, out trackTangent);

            car.SetTrackId(newTrack, positionOnTrack, checkInfo);
        }

        // Runs last so the direction check uses the tangent from this step's position update.
        CheckCarDirection();
    }

    protected virtual void CheckCarSpeed() {
        if(isFinished || car.onStart) return;
        // The first slow frame sets a deadline carIsNotMovingTimeThreshold seconds ahead, and any
        // faster frame clears it. Zero means "no deadline".
        if(car.rigidbody.velocity.magnitude < carIsNotMovingSpeedThreshold) {

            if(carIsNotMovingAccidentTime == 0)
                carIsNotMovingAccidentTime = Time.time + carIsNotMovingTimeThreshold;
            if(Time.time >= carIsNotMovingAccidentTime) {
                StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
                Finished(false);
            }

        }

        else {
            carIsNotMovingAccidentTime = 0;
        }
    }

    protected virtual void CheckCarDirection()
    {
        if (!checkDirection)
            return;

        var direction = car.transform.forward;

        // Outside drift mode, facing more than 90° from the tangent (dot below 0) is an accident;
        // in drift mode, the dot must drop below -0.7, roughly 134°.
        var directionCoeff = driftMode ? -0.7f : 0;


        if (!isFinished && Vector3.Dot(direction, trackTangent) < directionCoeff) {
            // Kept only so OnDrawGizmos can show the car pose and track pose at the moment of
            // failure.
            errorData = new ErrorData() {
                carPosition = car.frontPoint.position,
                carDirection = direction,
                desiredPosition = trackPosition,
                desiredDirection = trackTangent
            };
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
            Finished(false);
        }
    }

    #region kostyl
    public float carIsNotMovingSpeedThreshold = 0.75f;
    public float carIsNotMovingTimeThreshold = 3f;
    #endregion

    class ErrorData {
        public Vector3 carPosition;
        public Vector3 carDirection;
        public Vector3 desiredPosition;
        public Vector3 desiredDirection;
    }

    public override void FixedUpdateImpl() {
        UpdateRearrange();
        if(checkSpeed) CheckCarSpeed();

        float dt = Time.fixedDeltaTime;

        Vector3 direction = car.transform.forward;

        // The target point is the current spline position plus the look-ahead offset and
        // rearrangeDelta.
        desiredPosition = track.Track(car.desiredTrack.trackId).GetPositionOnSpline(positionOnTrack.globalPosition + desiredOffset + rearrangeDelta);

        Vector3 delta = desiredPosition - car.frontPoint.position;

        // In real steering, this value times steeringCoeff becomes the steer input.
        float angle = -delta.PseudoScalarXZNorm(direction);

        // The timer counts down every step and is held at 0 once it expires, so repeated steps
        // don't drive it negative.
        forcedRealSteerTimer -= dt;

        var isRealSteer = realSteering || easyMode || car.crashed;
        if(forcedRealSteerTimer > Mathf.Epsilon) {
            isRealSteer = true;
        }
        else {
            forcedRealSteerTimer = 0f;
        }

        // Below realSteeringBound (compared with speed in velocity units), real steering is always
        // used unless drifting.
        isRealSteer |= car.rigidbody.velocity.magnitude < realSteeringBound && !driftMode;

        if(!isRealSteer) {
            Vector3 d = direction;
            Vector3 delt = delta;

            d.y = delt.y = 0;
            // Skipped when the heading is nearly vertical, because its flattened direction would
            // be too short to normalise reliably.
            if(d.magnitude > 0.3f) {
                float ro;
                bool legit;

                Vector3 target = delt.normalized;
                if(rotation.RotationSpeed(d.normalized, target, dt, out ro, out legit)) {
                    Vector3 rb = car.rigidbody.angularVelocity;
                    // Yaw angular velocity is cleared so the physics spin does not add to the
                    // direct rotation set below.
                    rb.y = 0f;

                    car.rigidbody.angularVelocity = rb;

                    float drifting = 0;
                    if(driftMode) {
                        // Drifting triples the turn rate and steers the wheels toward the spline
                        // point without the look-ahead offset.
                        ro *= driftRotationFactor;

                        Vector3 dPoint = track.Track(car.desiredTrack.trackId).GetPositionOnSpline(positionOnTrack.globalPosition + rearrangeDelta);
                        Vector3 deltaDrift = dPoint - car.frontPoint.position;

                        drifting = deltaDrift.PseudoScalarXZNorm(direction);
                    }
                    else
                        drifting = 0f;
                    float moveSteer = car.carX.GetSteer();
                    // Eases the steer toward the target: with a factor of 50 and a 0.01 s step, it
                    // closes half the gap per step.
                    car.carX.SetSteer(moveSteer + Time.deltaTime * steerSpeedFactor * (drifting - moveSteer));

                    // ro is a rate and is multiplied by dt; a legit result turns the car onto the
                    // target within this step.
                    if(legit) {
                        if(Mathf.Abs(ro) > Mathf.Epsilon)
                            car.rigidbody.rotation = Quaternion.AngleAxis(ro * dt, Vector3.up) * car.rigidbody.rotation;
                    }
                    else
                        car.rigidbody.rotation = Quaternion.AngleAxis(ro * dt, Vector3.up) * car.rigidbody.rotation;

                }
            }
        }
        else {
            car.carX.SetSteer(angle * steeringCoeff);
        }

        if(!isRealSteer) {
            // rud is the horizontal normal to the track, and rudDist is the signed sideways
            // distance of the front point from the spline point.
            Vector3 rud = Vector3.Cross(Vector3.up, trackTangent);

            float rudDist = Vector3.Dot(car.frontPoint.position - trackPosition, rud);
            // No correction inside the dead band of distanceThreshold on either side of the line.
            if(Mathf.Abs(rudDist) > distanceThreshold) {

                Vector3 velocity = car.rigidbody.velocity;

                float rUp = rudDist > 0f ? 1f : -1f;

                // rudSpeed is positive when moving away from the line. It is reduced by the curves
                // and the distance term, and a change of sign is clamped to 0 so the correction
                // never pushes past the line.
                float rudSpeed = Vector3.Dot(velocity, rud) * rUp;
                float nRudSpeed = rudSpeed - (retreatRemoval.Evaluate(rudSpeed)
                                              + additionalSteeringSpeed.Evaluate(amplificationTime / amplificationDuration) * Mathf.Abs(rudDist)) * dt;

                if(rudSpeed * nRudSpeed < 0f)
                    nRudSpeed = 0f;

                float energy = energyTransformation;
                if(driftMode) {
                    nRudSpeed *= driftRetreatFadeFactor;
                    energy *= driftEnergyFactor;
                }

                // For example, rudSpeed 3, nRudSpeed 1 and energy 1 remove 2 of sideways speed and
                // add 2 along the tangent. In drift mode with the default fade of 0, all 3 are
                // removed and energy -1.5 adds 4.5 against the tangent.
                Vector3 rv = (rudSpeed - nRudSpeed) * rUp * rud;

                Vector3 rw = (rudSpeed - nRudSpeed) * energy * trackTangent;

                car.rigidbody.velocity = velocity - rv + rw;
               
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(desiredPosition, 1);

        if(errorData != null) {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(errorData.desiredPosition, 1);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(errorData.desiredPosition, errorData.desiredPosition + errorData.desiredDirection);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(errorData.carPosition, 1);

            Gizmos.color = Color.white;
            Gizmos.DrawLine(errorData.carPosition, errorData.carPosition + errorData.carDirection);
        }
    }

    #region IObstacle impl

    /// <summary>
    /// The position is in spline units and is 0 until a spline position exists.
    /// </summary>
    public float Position() { return positionOnTrack != null ? positionOnTrack.globalPosition : 0f; }
    /// <summary>
    /// Speeds are converted to spline units per second by dividing by the track length, then signed
    /// by track direction.
    /// </summary>
    public float Velocity() { return car.rigidbody.velocity.magnitude / track.Track(car.desiredTrack.trackId).Length * asObstacleDirection; }

    public float VelocityAt(CachedSpline spline) { return car.rigidbody.velocity.magnitude / spline.Length * asObstacleDirection; }

    public int TrackId() { return car.desiredTrack.trackId; }
    public void SignalOncoming() { }

    public float Acceleration() { return car.carX.longAccel / track.Track(car.desiredTrack.trackId).Length * asObstacleDirection; }

    /// <summary>
    /// A fixed 5-unit length expressed in spline units of the current track.
    /// </summary>
    public float Size() { return 5f / track.Track(car.desiredTrack.trackId).Length; }
    /// <summary>
    /// A positive customSeverity wins; otherwise the player car gets 0.6 and others get 0.8.
    /// </summary>
    public float Severity() { return customSeverity > 0f ? customSeverity : car.isPlayerCar ? 0.6f : 0.8f; }

    public Vector3 Position3D() { return car.frontPoint.position; }

    public void ResetTrackPosition() {
        positionOnTrack = car.desiredTrack.primary.position;
    }

    /// <summary>
    /// Every obstacle other than this one is concurrent.
    /// </summary>
    public bool IsConcurrent(IObstacle obstacle) { return this != obstacle; }
    public GameObject Owner() { return car.gameObject; }

    #endregion

}
