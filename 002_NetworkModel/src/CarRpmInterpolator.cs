 /*
  * Produces the displayed engine RPM and shift grading for a drag-race car on each physics step,
  * reading the CarX engine's real RPM. Awake caches the car components, computes launch and shift
  * points and prepares a CarRpmInterpolatorOld, whose value is used only when isCasual is false.
  * Below the green zone, FixedUpdateImpl slows RPM changes with a speed that grows over time and
  * eases out on reversals, then blends into the real RPM near the zone. UpdateAndGetShiftGrade and
  * GetActionGrade grade rpm against those points and the zone width.
  */
 using UnityEngine;

public class CarRpmInterpolator : PhysicsHandler
{
    public const float GREEN_ZONE_START = 750f;
    public const float GREEN_ZONE = 333.333f;
    private const float _fadeOutDuration = 0.15f;
    [SerializeField]
    private float _speed = 10f;
    [SerializeField]
    private float switchToRealZone = 500f;
    [SerializeField]
    private float startZoneCenter;
    
    
    private CarDragRace car;
    private CarX.Car carX;
    private CarRpmInterpolatorOld oldInterpolator;
    private Grade shiftGrade;
    float increaseSpeedKoef = 0.1f;
    private float _interpolated;
    private float lastRpm;
    private float lastDelta;
    private float fadeOutTime;
    private float rpmIncreaseElapsed;
    private bool rpmIncrease;
    
    public Grade ShiftGrade { get { return shiftGrade; } }
    public float[] launchAndShiftPoints { get; private set; }
    public float rpm { get; private set; }
    public enum ExtGrade { early, good, perfect, over }
    public float maxRpm
    {
        get
        {
            // Rounds the rev limiter down to whole thousands and adds one thousand. Example: 7200
            // gives 8000, and exactly 7000 also gives 8000.
            return (Mathf.FloorToInt(carX.engineRevLimiter / 1000f) + 1) * 1000;
        }
    }
    public float optimal
    {
        get
        {
            float max = maxRpm;

            // Below top gear the target is the launch point at the start or the current gear's
            // shift point. In top gear it falls back to maxRpm.
            if (carX.gear < carX.numGears)
            {
                max = car.onStart ? launchAndShiftPoints[0] : launchAndShiftPoints[carX.gear];
            }

            return max;
        }
    }
    /// <summary>
    /// The zone is 750 wide at the start, 333.333 in other gears and 0 in top gear.
    /// </summary>
    public float greenZoneWidth { get { if (carX.gear < carX.numGears) return car.onStart ? GREEN_ZONE_START : GREEN_ZONE; return 0f; } }
    public bool isCasual { get { return true; } }

    public override void Awake()
    {
        base.Awake();


        car = GetComponent<CarDragRace>();
        carX = car.carX;

        UpdateShiftZones();

        _interpolated = rpm = carX.engineIdleRPM;

        oldInterpolator = gameObject.GetOrCreate<CarRpmInterpolatorOld>();
        oldInterpolator._speed = _speed;
    }

    public void UpdateShiftZones()
    {
        CarX.CarDesc carDescr = new CarX.CarDesc();
        carX.GetCarDesc(out carDescr);
        launchAndShiftPoints = CarCalculator.OptimalLaunchAndShiftPointsRpm(carDescr, carX.engineRevLimiter);

        // The default of 0 keeps the calculated launch point.
        if (startZoneCenter > Mathf.Epsilon)
        {
            // Places the launch point by fraction of the rev limiter. Example: 0.6 with a 7000
            // limiter gives 4200 + 375 = 4575.
            launchAndShiftPoints[0] = startZoneCenter * carX.engineRevLimiter + 375f;
        }
    }

    public Grade UpdateAndGetShiftGrade()
    {
        if (car.onStart || car.isStarting)
        {
            shiftGrade = StatisticsUtils.LaunchGrade(rpm, launchAndShiftPoints[0]);
        }
        else if (carX.isShifting)
        {
        }
        else
        {
            // A BAD grade stays frozen until rpm drops below the zone's lower edge. Example:
            // optimal 6000 and width 333.333 give an edge of 5666.667.
            if (shiftGrade != Grade.BAD || rpm < optimal - greenZoneWidth)
            {
                shiftGrade = StatisticsUtils.ShiftGrade(rpm, carX.gear, launchAndShiftPoints);
            }
        }

        return shiftGrade;
    }
    public ExtGrade GetActionGrade()
    {
        var grade = UpdateAndGetShiftGrade();

        // The fallback depends on which side of optimal rpm sits. PERFECT and GOOD override it
        // below.
        ExtGrade actionGrade = rpm > optimal ? ExtGrade.over : ExtGrade.early;

        switch (grade)
        {
            case Grade.PERFECT: actionGrade = ExtGrade.perfect; break;
            case Grade.GOOD: actionGrade = ExtGrade.good; break;
        }

        return actionGrade;
    }
    public override void FixedUpdateImpl()
    {
        float dt = Time.fixedDeltaTime;

        if (isCasual)
        {

            float target = carX.rpm;

            _interpolated = target;

            // Smoothing runs only while not shifting, not on the start line, and while the last
            // value is over 100 below optimal.
            float min = optimal - 100f;
            if (!carX.isShifting && !car.onStart && lastRpm < min)
            {
                float _speed = increaseSpeedKoef;
                float delta = _interpolated - lastRpm;
                // When the direction is unchanged, the run time grows and the hold timer refills.
                if ((_interpolated > lastRpm) == rpmIncrease)
                {
                    rpmIncreaseElapsed += dt;
                    fadeOutTime = _fadeOutDuration;
                    lastDelta = delta;
                }
                else
                {

                    // On a reversal, the value keeps its old course for up to 0.15 s with a
                    // shrinking delta. Example: at 0.075 s left, delta is half of lastDelta. After
                    // that, the new direction is adopted and the run time resets.
                    fadeOutTime -= dt;

                    if (fadeOutTime > 0f)
                    {
                        _interpolated = lastRpm;
                        delta = lastDelta * fadeOutTime / _fadeOutDuration;
                    }
                    else
                    {
                        rpmIncreaseElapsed = 0f;
                        rpmIncrease = _interpolated > lastRpm;
                    }
                }

                // The speed is e to the run time, capped at 1/dt so that dt*speed never exceeds 1
                // and a step never overshoots delta. Example: with dt 0.02, the cap of 50 is
                // reached after about 3.9 s.
                _speed = Mathf.Min(1f / dt, Mathf.Exp(rpmIncreaseElapsed));
                _interpolated = lastRpm + dt * delta * _speed;

                // This holds the zone's lower edge. Far below it the smoothed value is shown,
                // above it the real value, and in the band the two are blended. Example: edge
                // 5666.7 and band 500 with a target of 5416.7 give a 0.5 lerp.
                float halfAZoneWidth = optimal - greenZoneWidth;
                if (target < halfAZoneWidth - switchToRealZone)
                {
                    rpm = _interpolated;
                }
                else if (halfAZoneWidth < target)
                {
                    rpm = target;
                }
                else
                {
                    rpm = Mathf.Lerp(target, _interpolated, (halfAZoneWidth - target) / switchToRealZone);
                }
            }
            else
            {
                rpm = _interpolated;
            }
        }
        else
        {
            _interpolated = rpm = oldInterpolator.TahometerRPM;
        }

        // Stores the smoothed value, not rpm, so the next step's delta is measured from it.
        lastRpm = _interpolated;
    }
}
