/*
 * Shapes a drag car's launch around the CarX simulation. Start saves the car description and drive
 * type and, outside test races, turns AWD into RWD. While the car waits on the start line, each
 * fixed step holds the brake, shifts weight by throttle curves, cuts driven-wheel grip above a rev
 * threshold and warms the tyres while they smoke. On the first step after the start,
 * RacePreparation turns tyre warmth into extra grip, restores the saved description, and may
 * trigger a skid after a bad shift; UpdateOnRace then applies that skid as impulses.
 */
using System;
using UnityEngine;
using CarX;

public class FakeCarPhysic : PhysicsHandler
{
    #region classes
    class SavedCarData
    {
        public CarDesc descr;
        public GearType gear;
        public void save(CarDragRace car) {
            descr = new CarDesc();
            car.carX.GetCarDesc(out descr);
            gear = car.carX.gearType;
        }
        public void restore(CarDragRace car) {
            car.carX.SetCarDesc(descr, true);
            car.carX.ApplyCarDesc();
            car.carX.gearType = gear;
        }
    }
    #endregion

    #region Fields
    Race race;
    CarDragRace car;
    CarRpmInterpolator rpmInter;


    //preparation helpers
    SavedCarData savedCarData = new SavedCarData();
    /// <summary>
    /// Set on the first step after the start so RacePreparation runs once.
    /// </summary>
    bool _prepared = false;
    public AnimationCurve weightFrontPercentOnStart = new AnimationCurve();
    public AnimationCurve weightRightPercentOnStart = new AnimationCurve();
    
    
    
    //skid
    float skidTime = 0;
    /// <summary>
    /// Both stay 0 unless a bad shift starts a skid, so inSkid is false by default.
    /// </summary>
    float skidElapsed = 0;
    float skidKoef = 0;
    float skidDirection = 0;
    public AnimationCurve skidAfterMaxAccelStart = new AnimationCurve();
    public float skidKoefMin = 0.8f;
    public float skidKoefMax = 1.2f;

    bool _isOpponent = false;
    bool _isTest = false;
    
    void ResolveDependencies()
    {
        race = Race.Instance;
    }

    //publics flags
    public bool inSkid {
        get { return skidElapsed < skidTime; }
    }
    public bool IsTestRace {
        get {
            return _isTest;
        } set {
            _isTest = value;
        }
    }
    public bool ForceTC { get; set; }
    public bool IsOpponent {
        get {
            return _isOpponent;
        } set {
            // Opponents start fully warm, and StartPreparation never enables warm-up for them.
            _isOpponent = value;
            if(_isOpponent)
                wheelTerm = 1;
        }
    }
    bool isRWD {
        get { return car.carX.gearType == GearType.RWD; }
    }

    #endregion

    #region Wheels overrides
    CarX.IWheel wheelFrontLeft;
    CarX.IWheel wheelFrontRigth;
    CarX.IWheel wheelRearLeft;
    CarX.IWheel wheelRearRigth;

    /// <summary>
    /// The driven pair is the rear wheels for RWD and the front wheels otherwise.
    /// </summary>
    public CarX.IWheel mainWheelLeft {
        get {
            return isRWD ? wheelRearLeft : wheelFrontLeft;
        }
    }
    public CarX.IWheel mainWheelRight {
        get {
            return isRWD ? wheelRearRigth : wheelFrontRigth;
        }
    }
    #endregion

    #region Wheels warm up
    public float wheelTerm { get; protected set; }
    float wheelTermElapsed = 0;
    public bool wheelTermEnabled { get; protected set; }
    public float fullTerm { get; set; }
    public AnimationCurve wheelTermSpeedByTime = new AnimationCurve();
    public AnimationCurve frictionByWheelTerm = new AnimationCurve();
    public bool forceEnableTC = false;
    
    bool processWheelsWarmUp = false;
    /// <summary>
    /// Grip multiplier for the driven wheels at or above warmBound, so they spin up on the line.
    /// </summary>
    float overRevFrictionMultiplier = 0.1f;
    float warmBound = 0;
    
    public float tcToleranceLevel = 4;
    #endregion
    
    #region Unity functions
    public override void Awake() {
        base.Awake();
        // fullTerm stands in for wheelTerm when warm-up is not processed.
        fullTerm = 1;
    }

    public override void Start () {
        base.Start();
        ResolveDependencies();

        wheelTermEnabled = race != null ? (Race.RaceType.Drag == race.raceType || Settings.Instance.levelData.forceWarmUpWheels) : false;

        car = GetComponent<CarDragRace>();
        rpmInter = car.rpmInterpolator;
        wheelFrontLeft = car.carX.GetWheel(WheelIndex.FL);
        wheelFrontRigth = car.carX.GetWheel(WheelIndex.FR);
        wheelRearLeft = car.carX.GetWheel(WheelIndex.RL);
        wheelRearRigth = car.carX.GetWheel(WheelIndex.RR);
        
        StartPreparation();
        // Burnout threshold is the higher of the green zone's upper edge and 80% of the limiter:
        // optimal 6000, width 500 and limiter 7000 give max(6500, 5600) = 6500.
        warmBound = Mathf.Max(rpmInter.optimal + rpmInter.greenZoneWidth, car.carX.engineRevLimiter * 0.8f);
    }
    
    void StartPreparation() {
        if(Race.IsTestRace()) {
            car.carX.useTC = RaceLite.OpponentsView.UseTC();
        } else if(!car.isPlayerCar || ForceTC) {
            car.carX.useTC = true;
        }
        // The snapshot is taken before the AWD-to-RWD change below, so restore brings back the
        // original drive type.
        savedCarData.save(car);

        if(IsTestRace)
        {
            processWheelsWarmUp = false;
            return;
        }

        wheelTermElapsed = 0;
        if(car.carX.gearType == GearType.AWD)
            car.carX.gearType = GearType.RWD;
        car.carX.brakeFrontBalance = isRWD ? 100 : 0;
        //starting preparation for variety of levels and player|opponent
        processWheelsWarmUp = (!IsOpponent && (LevelData.RaceType.Drag == Settings.Instance.levelData.raceType || Settings.Instance.levelData.forceWarmUpWheels));
    }
    
    void UpdateOnStart() {
        if(IsTestRace)
            return;
        //updating weight by accelerate
        car.carX.GetCarDescRef().weight.frontPercent = savedCarData.descr.weight.frontPercent + weightFrontPercentOnStart.Evaluate(car.carX.accelerate);
        car.carX.GetCarDescRef().weight.rightPercent = savedCarData.descr.weight.rightPercent + weightRightPercentOnStart.Evaluate(car.carX.accelerate);
        car.carX.ApplyCarDesc();
        
        //enable overRev if car have high rev
        bool enableOverRevFriction = car.carX.rpm >= warmBound;
        mainWheelLeft.frictionMultiplier = enableOverRevFriction ? overRevFrictionMultiplier : 1;
        mainWheelRight.frictionMultiplier = enableOverRevFriction ? overRevFrictionMultiplier : 1;
        car.carX.brake = 1;
        car.carX.useABS = false;
        car.carX.useTC = false;
        //or release clutch
        car.carX.clutch = enableOverRevFriction ? 0 : 1;
        if(processWheelsWarmUp) {
            // Warmth grows only while a driven wheel smokes, at a per-second rate read from the
            // curve at the current smoking time. Losing smoke resets the timer but keeps the
            // warmth, and a rate of 0.5 at 50 Hz adds 0.01 per step.
            bool motorTerm = mainWheelLeft.GetSmoke() || mainWheelRight.GetSmoke();
            if(motorTerm) wheelTermElapsed += Time.fixedDeltaTime;
            else wheelTermElapsed = 0;
            wheelTerm = Mathf.Clamp01(wheelTerm + wheelTermSpeedByTime.Evaluate(wheelTermElapsed) * Time.fixedDeltaTime);
        }
    }
    
    void RacePreparation() {
        _prepared = true;
        
        //modify grip
        float wheelTerm = this.frictionByWheelTerm.Evaluate(processWheelsWarmUp ? this.wheelTerm : this.fullTerm);
        savedCarData.descr.frontTyre.frictionMultiplier += UpgradeData2.GetAdditionGripByWheelTerm(car.name, wheelTerm, 1f);
        savedCarData.descr.rearTyre.frictionMultiplier += UpgradeData2.GetAdditionGripByWheelTerm(car.name, wheelTerm, 1f);

        savedCarData.restore(car);
        if(IsTestRace)
            return;
        
        car.carX.brake = 0;
        car.carX.clutch = 0;

        if(!IsOpponent) {
            //initialize skid for bad shift
            bool skid = car.rpmInterpolator.UpdateAndGetShiftGrade() == Grade.BAD;
            if(skid) {
                float skidEnd = 0;
                if(skidAfterMaxAccelStart.keys.Length > 0)
                    skidEnd = skidAfterMaxAccelStart.keys[skidAfterMaxAccelStart.keys.Length - 1].time;
                skidTime = skidEnd;
                 
                skidDirection = UnityEngine.Random.value > 0.5f ? 1 : -1;
                skidKoef = UnityEngine.Random.Range(skidKoefMin, skidKoefMax);
            }
        }
    }

    void UpdateOnRace() {
        if(IsTestRace)
        {
            if(forceEnableTC) {
                var wheel_r = mainWheelRight; var wheel_l = mainWheelLeft;
                // With forceEnableTC, TC is on only while either driven wheel's w differs from w0
                // by more than tcToleranceLevel.
                var delta = Mathf.Max(Mathf.Abs(wheel_r.w - wheel_r.w0), Mathf.Abs(wheel_l.w - wheel_l.w0));
                car.carX.useTC = delta > tcToleranceLevel;
            }
            return;
        }
        //set tc, or other variables
        if(inSkid) {
            // The sideways impulse hits one unit behind the car's origin, so it also turns the
            // car; the curve scales it over the skid's time.
            float force = skidDirection*skidKoef*skidAfterMaxAccelStart.Evaluate(skidElapsed);
            Vector3 dir = car.transform.right * force;
            Vector3 point = car.transform.position - car.transform.forward;
            car.rigidbody.AddForceAtPosition(dir, point, ForceMode.Impulse);
            skidElapsed += Time.fixedDeltaTime;
        }
        TrackSteering steering = car.GetController<TrackSteering>();
        if(steering) {
            steering.easyMode = inSkid;
        }
        if(forceEnableTC) {
            var wheel_r = mainWheelRight; var wheel_l = mainWheelLeft;
            var delta = Mathf.Max(Mathf.Abs(wheel_r.w - wheel_r.w0), Mathf.Abs(wheel_l.w - wheel_l.w0));
            car.carX.useTC = delta > tcToleranceLevel;
        }
    }
    
    public override void FixedUpdateImpl ()
    {
        if(!car)
            return;

        // Start-line logic runs while onStart holds; afterwards, preparation runs once and race
        // logic runs every step.
        if(car.onStart) {
            UpdateOnStart();
        } else {
            if(!_prepared)
                RacePreparation();
            UpdateOnRace();
        }
    }
    #endregion
    
}
