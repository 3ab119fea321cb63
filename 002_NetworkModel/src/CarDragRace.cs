/*
 * Drives one race car on top of a CarX physics component, tracking its lanes, road collision,
 * jumps, nitro, effects and automatic gear shifts. Awake caches components and sets up wheel
 * locators, Start picks a ray tracer and starts effects, then Update runs the jump countdown,
 * surface effects and start detection each frame. DesiredTrack holds where the car is now and the
 * lane it is leaving, and SetTrackId resets it along with the obstacle and steering controller.
 * Controllers are kept in a per-type dictionary, and auto-gear requests are reference-counted per
 * behaviour and served by one coroutine.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using dependency;
using TrackExt;
using carx_layer;

public class CarDragRace : MonoBehaviour {

    /// <summary>
    /// Registry of car instances; OnDestroy unregisters this car from it.
    /// </summary>
    public static SingletonesHolder<CarDragRace> holder = new SingletonesHolder<CarDragRace>();

    /// <summary>
    /// 0.44704 is the number of metres per second in one mile per hour.
    /// </summary>
    public static float mileToMeter = 0.44704f;

    /// <summary>
    /// A position on one track: the track id, a spline position object and a signed distance from
    /// the spline.
    /// </summary>
    public struct TrackPos {
        public int trackId;
        public float signedDist;

        public CachedSpline.SplinePosition position;

        /// <summary>
        /// Must run before any Set call, because Set writes into this existing position object
        /// instead of replacing it.
        /// </summary>
        public void Init() {
            position = new CachedSpline.SplinePosition();
        }

        /// <summary>
        /// A null position is stored as segment 0, position 0, global position 0. The fields are
        /// copied, so the caller's spline position is not shared.
        /// </summary>
        public void Set(int id, CachedSpline.SplinePosition pos, float dist) {
            trackId = id;
            if (pos == null)
                position.Set(0, 0.0f, 0.0f);
            else
                position.Set(pos.segment, pos.position, pos.globalPosition);
            signedDist = dist;
        }

        /// <summary>
        /// Copies src field by field into this struct's own position object, so the two never share
        /// one spline position.
        /// </summary>
        public void Set(TrackPos src) {
            Set(src.trackId, src.position, src.signedDist);
        }
    }

    /// <summary>
    /// Pairs the target lane (primary) with the lane the car is moving from (from). While the two
    /// ids differ the car is changing lanes.
    /// </summary>
    public struct DesiredTrack {
        public TrackPos primary;
        public TrackPos from;

        public float amplificaion;

        public void Init() {
            from.Init();
            primary.Init();
        }

        public int trackId { get { return primary.trackId; } }
        public int fromTrackId { get { return from.trackId; } }

        /// <summary>
        /// If from holds id -1, it is seeded with the same values so both start on the new track;
        /// otherwise from keeps the old lane.
        /// </summary>
        public void _SetTrackId(int track, CachedSpline.SplinePosition pos, float distance) {
            if (fromTrackId == -1)
                from.Set(track, pos, distance);
            primary.Set(track, pos, distance);
        }

        /// <summary>
        /// Called with the car's current projection onto the primary track. primary keeps its id
        /// and only takes the new position and distance.
        /// </summary>
        public void OnUpdate(TrackControl track, CachedSpline.SplinePosition positionOnTrack, Vector3 position, float signedDistance) {
            primary.Set(trackId, positionOnTrack, signedDistance);

            if (fromTrackId == -1)
                from.trackId = trackId;

            // From track 1 to track 2 with signedDistance 1.8, from stays on track 1 and is
            // projected again there, using its last position as the hint. At 0.3, below the 0.5
            // limit, the lane change counts as done and from collapses onto primary.
            if (fromTrackId != trackId) {
                if (Mathf.Abs(signedDistance) < 0.5f) {
                    from.Set(primary);
                } else {
                    Vector3 nop, pon;
                    from.position = track.GetTrackInfo(position, fromTrackId, 
                                                       out from.signedDist, out nop, out pon, from.position);
                }
            } else {
                from.Set(primary);
            }
        }
    }

    public DesiredTrack desiredTrack;

    public float desiredSpeed;

    public IObstacle obstacle;

    /// <summary>
    /// With no position given and a real track id, the car's current position is projected onto
    /// that track's spline. The obstacle and steering controller then reset their own track
    /// positions so they don't keep the old lane.
    /// </summary>
    public void SetTrackId(int track, CachedSpline.SplinePosition pos = null, float distance = 0f) {
        if (pos == null && track != -1)
            pos = SplineExt.GetPositionOnSpline(TrackControl.Instance.Track(track), transform.position, null);
        desiredTrack._SetTrackId(track, pos, distance);
        if (obstacle != null)
            obstacle.ResetTrackPosition();
        var steering = GetController<TrackSteering>();
        if (steering)
            steering.ResetTrackPosition();
    }

    /// <summary>
    /// Read in Awake and Start, so it only affects skidmarks, ambient and shadow when set before
    /// those run.
    /// </summary>
    public bool DisableShading { get; set; }
    private GameObject _geometry;
    [SerializeField] private Transform _locatorWheelFL, _locatorWheelFR;
    [SerializeField] private Transform _locatorWheelRL, _locatorWheelRR;
    [SerializeField] private Transform _locatorFrontPoint;

    private Transform _cachedTransform;
    private Rigidbody _cachedRigidbody;
    private CarRpmInterpolator _cachedRpm;
    private BoxCollider _cachedCollider;

    /// <summary>
    /// These hide the inherited members and return the values cached in Awake; before Awake they
    /// are null.
    /// </summary>
    public new Transform transform {
        get { return _cachedTransform; }
    }

    public new Rigidbody rigidbody {
        get { return _cachedRigidbody; }
    }

    public new BoxCollider collider {
        get { return _cachedCollider; }
    }

    public CARXCar carX {
        get {
            return _carx;
        }
    }

    /// <summary>
    /// UpdateJump only counts down the road-collision frames while this is 4 or more.
    /// </summary>
    public int wheelsWithCollision;

    public float minHeight;

    public struct StartedAt {
        public float position;
        public int track;
    }

    public StartedAt startedAt;

    public bool isManualVelocity;
    public Vector3 manualVelocity;

    public string driverName;
    private string _carName;

    private bool _crashed;
    public bool crashed {
        get {
            return _crashed;
        }
        // Setting true turns on the road-collision box; setting false leaves it as it is.
        set {
            _crashed = value;
            if (_crashed)
                ActivateRoadCollision();
        }
    }

    public int nitroUsed { get; private set; }

    public int TestNitroGear { get; set; }
    public int TestUpgrade { get; set; }

    public bool drawGizmo;

    private Animator _animatorDriver;
    private carx_layer.RayTracerWithCollision rayTracer;
    private IRoadCollision roadCollision;

    private CARXCar _carx;
    private bool _isNitroActive;
    private float _nitroTime;
    private bool _isTurboActive;
    private bool _smokeOnStartEnabled = true;
    public bool onStart = true;
    private bool wasOnStart = true;
    public bool isStarting { get; private set; }
    private float _nitroAnimationRelativeTime = -1.0f;
    private int _playerCarId = -1;

    public bool isFalseStart { get; set; }
    public bool SuppressWaveEffect { get; set; }

    internal List<Vector3> srpoints = new List<Vector3>();
    public Action onNitro = () => { };


    public string carName {
        get {
            // Built once from the GameObject name without "(Clone)" and cached, so later renames
            // of the object are not seen unless the setter is used.
            if (_carName == null) {
                _carName = this.name.Replace("(Clone)", string.Empty);
            }
            return _carName;
        }
        set {
            _carName = value;
        }
    }

    private CarX.CarDesc.TorqueCurveSample[] _nitroCurve;
    private CarX.CarDesc.TorqueCurveSample[] _nitroCurveBackup;
    public float frontPointOffset;

    public List<Tuple<PhysicMaterial, CarX.IMaterial> > roadMaterials = new List<Tuple<PhysicMaterial, CarX.IMaterial>>();

    public CarX.Car.MovingPlatformContainer movingGround {
        get { return ((CarX.Car)carX).movingPlatform; }
    }
    public GameObject geometry {
        get { return _geometry; }
    }
    public Transform frontPoint {
        get { return _locatorFrontPoint; }
        set { _locatorFrontPoint = value; }
    }

    public Transform wheelFL {
        get { return _locatorWheelFL; }
        set { _locatorWheelFL = value; }
    }
    public Transform wheelFR {
        get { return _locatorWheelFR; }
        set { _locatorWheelFR = value; }
    }
    public Transform wheelRL {
        get { return _locatorWheelRL; }
        set { _locatorWheelRL = value; }
    }
    public Transform wheelRR {
        get { return _locatorWheelRR; }
        set { _locatorWheelRR = value; }
    }

    public CarRpmInterpolator rpmInterpolator {
        get { return _cachedRpm; }
    }
    public float rpm {
        get {
            // The interpolator found in InitCarX is preferred; before that call, or when there is
            // none, the raw CarX rpm is used.
            return _cachedRpm != null ? _cachedRpm.rpm : _carx.rpm;
        }
    }

    public List<Tuple<PhysicMaterial, CarX.IMaterial>> RoadMaterials() {
        return roadMaterials;
    }

    public bool CollisionCacheState {
        set {
            if (roadCollision != null)
                roadCollision.SetCollisionCacheState(value);
        }
    }
    #region NGUIUnity2D_MONO_BEHAVIOUR
    /// <summary>
    /// Components are cached here because the transform, rigidbody and collider properties return
    /// only these cached values.
    /// </summary>
    void Awake() {
        _cachedTransform = gameObject.transform;
        _cachedCollider = gameObject.GetComponent<BoxCollider>();
        _cachedRigidbody = gameObject.GetComponent<Rigidbody>();

        isFalseStart = false;

        // Horizontal distance from the car's pivot to the front locator, in the XZ plane.
        // SetPosition uses it to place the front point on a target.
        float z1 = frontPoint.position.z - transform.position.z;
        float z2 = frontPoint.position.x - transform.position.x;

        frontPointOffset = Mathf.Sqrt(z1 * z1 + z2 * z2);

        _carx = gameObject.GetComponent<CARXCar>();

        // WheelSkidmark is removed from all four wheel locators. SkidmarksWheelController is added
        // only when shading is on.
        _locatorWheelFL.RemoveComponent<WheelSkidmark>();
        _locatorWheelFR.RemoveComponent<WheelSkidmark>();
        _locatorWheelRL.RemoveComponent<WheelSkidmark>();
        _locatorWheelRR.RemoveComponent<WheelSkidmark>();
        if (!DisableShading) {
                _locatorWheelFL.gameObject.AddComponent<SkidmarksWheelController>();
                _locatorWheelFR.gameObject.AddComponent<SkidmarksWheelController>();
                _locatorWheelRL.gameObject.AddComponent<SkidmarksWheelController>();
                _locatorWheelRR.gameObject.AddComponent<SkidmarksWheelController>();
        }

        desiredTrack.Init();

        var geometry = gameObject.GetFirstChildByName("geometry");
        if (geometry) {
            // The driver animator is taken from the first child of the "geometry" child; if there
            // is no such child, AnimateMoving does nothing.
            _animatorDriver = geometry.transform.GetChild(0).GetComponent<Animator>();
        }
    }

    void OnDestroy() {
        holder.Unregister(this);
    }
    #endregion
    void Update() {
        UpdateJump();

        UpdateFx();

        // True for exactly one frame, the first Update after onStart goes from true to false.
        isStarting = !onStart && wasOnStart;
        wasOnStart = onStart;
    }
   
    void Start() {
        // Without a road-collision service, or when it reports a fixed height, a FastRayTracer at
        // that height is used (val stays 0 when none is resolved). Otherwise the car gets its own
        // collision instance and a ray tracer that uses it.
        var roadCollision = DependencyInjectionExt.ResolveType<IRoadCollision>(this);
        crashed = false;

        float val = 0f;
        CarX.IRayTracer rayTracer;
        if (roadCollision != null && !roadCollision.FixedHeight(out val)) {
            this.roadCollision = roadCollision.Instance();
            this.rayTracer = new carx_layer.RayTracerWithCollision(this.roadCollision, this);
            rayTracer = this.rayTracer;
        } else {
            rayTracer = new carx_layer.FastRayTracer(val);
        }
        _carx.SetRayTracer(rayTracer);

        ClearJumps();
        StartFx();
        if (!DisableShading) {
            var ambient = gameObject.AddComponent<CarAmbient>();
            var shadow = gameObject.AddComponent<CarShadow>();
            shadow.CarDragRace = this;
            shadow.CarAmbient = ambient;
        }
    }

    void OnDrawGizmos() {
        foreach (var o in srpoints)
            Gizmos.DrawSphere(o, 0.3f);
    }
    
    
    /// <summary>
    /// Adds one flat torque bonus to every curve sample and keeps the rpm values, returning a new
    /// array. With nitro 2 and displacement 3: 2 × (1.4 + 0.5) = 3.8, ceiled to 4, so each sample
    /// gains 4 torque.
    /// </summary>
    CarX.CarDesc.TorqueCurveSample[] ApplyNitroUpgrade(float nitro, float displacement, CarX.CarDesc.TorqueCurveSample[] curve) {
        var nv = Mathf.Ceil(nitro * (1.4f + displacement / 6));

        CarX.CarDesc.TorqueCurveSample[] res = new CarX.CarDesc.TorqueCurveSample[curve.Length];
        for (int i = 0; i < curve.Length; i++) {
            var s = new CarX.CarDesc.TorqueCurveSample();
            s.rpm = curve[i].rpm;
            s.torque = curve[i].torque + nv;
            res[i] = s;
        }

        return res;
    }

    /// <summary>
    /// Puts the car in a held start state: no starter, clutch disengaged, full brake, first gear,
    /// manual clutch. The rpm interpolator is cached afterwards, so rpm uses it from then on.
    /// </summary>
    public void InitCarX() {
        _carx.starter = 0f;
        _carx.clutch = 0f;
        _carx.brake = 1f;

        _carx.gear = 1;
        _carx.autoClutch = false;
        ApplyCarDesc();
        _cachedRpm = _carx.GetComponent<CarRpmInterpolator>();
    }

    public void ApplyTurbo(bool state) {
        _isTurboActive = state;
    }

    IEnumerator StopCarNitro(float duration) {
        yield return new WaitForSeconds(duration);
        _ApplyNitro(false);
    }

    /// <summary>
    /// Turns nitro on and schedules a coroutine that turns it off after duration seconds.
    /// </summary>
    public void ApplyNitro(float duration) {
        _ApplyNitro(true);
        StartCoroutine(StopCarNitro(duration));
    }

    /// <summary>
    /// For the player car the haptic event fires on every call, even if the state does not change.
    /// Other work happens only on a real change.
    /// </summary>
    public void _ApplyNitro(bool start) {
        if (isPlayerCar) {
            HapticIntegration.SetEvent(HapticIntegration.GameEvent.Nitro, start);
        }
        if (_isNitroActive == start)
            return;

        if (start)
            onNitro();

        // Nitro swaps the engine torque curve for the one in CarUpgradeData and restores the
        // default curve when it ends. SetEngineTorqueCurveFinalize is called after the description
        // is applied.
        var upgrade = GetComponent<CarUpgradeData>();
        _nitroCurveBackup = upgrade.defaultCurve;
        _nitroCurve = upgrade.nitroCurve;
        _nitroTime = upgrade.nitroDuration;

        CarX.CarDesc desc = new CarX.CarDesc();

        _carx.GetCarDesc(out desc);
        desc.engine.torqueCurveSamples = start ? _nitroCurve : _nitroCurveBackup;
        _carx.SetCarDesc(desc, false);
        ApplyCarDesc();
        
        _carx.SetEngineTorqueCurveFinalize();
        _isNitroActive = start;
        
        if (start && PostProcessor.instance && isPlayerCar) {
            if (Settings.Instance.levelData.raceType == LevelData.RaceType.Slalom && !SuppressWaveEffect) {
                var cam = PostProcessor.instance.SceneCamera;
                var pos = cam.WorldToScreenPoint(transform.position);
                // Screen pixels are mapped to the -1..1 range. On a 1920-wide screen, x = 1440
                // gives 1440 / 1920 × 2 − 1 = 0.5.
                var wpos = new Vector2(pos.x / cam.pixelWidth * 2.0f - 1.0f,
                                       pos.y / cam.pixelHeight * 2.0f - 1.0f);
                PostProcessor.instance.SelectActiveContext(playerCarId);
                PostProcessor.instance.PlayDistortionWaveEffect(wpos);
            }
        }
        // Counts activations only; repeat calls while nitro is already on returned earlier.
        if (start)
            nitroUsed++;
    }

    public void ApplyCrashEffect() {
        if (PostProcessor.instance && isPlayerCar) {
            var cam = PostProcessor.instance.SceneCamera;
            var pos = cam.WorldToScreenPoint(transform.position);
            var wpos = new Vector2(pos.x / cam.pixelWidth * 2.0f - 1.0f,
                                   pos.y / cam.pixelHeight * 2.0f - 1.0f);
            PostProcessor.instance.SelectActiveContext(playerCarId);
            PostProcessor.instance.PlayCrashEffect(wpos);
        }

    }

    /// <summary>
    /// Returns -1 when nitro is off. Otherwise it returns the elapsed fraction: with _nitroTime 1.5
    /// of a 2 second duration it gives 0.25.
    /// </summary>
    public float getNitroRelativeTime() {
        return IsNitroChargeActive ? 1.0f - _nitroTime / GetComponent<CarUpgradeData>().nitroDuration : -1.0f;
    }

    public float NitroTime {
        get { return _nitroTime; }
    }
    public bool IsNitroChargeActive {
        get { return _isNitroActive; }
    }

    /// <summary>
    /// Active nitro also counts as turbo.
    /// </summary>
    public bool IsTurboChargeActive {
        get { return _isTurboActive || _isNitroActive; }
    }

    public float NitroAnimationRelativeTime {
        get { return _nitroAnimationRelativeTime; }
        set { _nitroAnimationRelativeTime = value; }
    }

    public bool SmokeOnStartEffectEnabled {
        get { return _smokeOnStartEnabled; }
    }

    public void enableSmokeOnStartEffect() {
        _smokeOnStartEnabled = true;
    }

    public void setFrontPoint(Transform frontPoint) {
        _locatorFrontPoint = frontPoint;
    }

    public void setWheelsLocators(Transform locatorWheelFL, Transform locatorWheelFR, Transform locatorWheelRL, Transform locatorWheelRR) {
        _locatorWheelFL = locatorWheelFL;
        _locatorWheelFR = locatorWheelFR;
        _locatorWheelRL = locatorWheelRL;
        _locatorWheelRR = locatorWheelRR;
    }

    public void notifyAsPlayerCar(int playerCarId) {
        _playerCarId = playerCarId;
    }

    /// <summary>
    /// The id starts at -1, so a car is the player's only after notifyAsPlayerCar passes an id of 0
    /// or more.
    /// </summary>
    public bool isPlayerCar {
        get { return _playerCarId >= 0; }
    }

    public int playerCarId {
        get { return _playerCarId; }
    }


    #region CarX
    public void ApplyCarDesc() {
        _carx.ApplyCarDesc();
    }

    /// <summary>
    /// Places the car so its front point, frontPointOffset ahead of the pivot, lands on pos. For
    /// pos (0,0,10) facing +Z with offset 2, the pivot goes to (0,0,8).
    /// </summary>
    public void SetPosition(Vector3 pos, Vector3 direction) {
        gameObject.GetComponent<Rigidbody>().transform.forward = direction;
        gameObject.GetComponent<Rigidbody>().transform.position = pos - direction * frontPointOffset;
    }
    #endregion

    /// <summary>
    /// Parks the car at (-1000, -1000, -1000) unless told not to, stops the physics body and CarX,
    /// then deactivates the object. AwakeCar undoes all of this except the position.
    /// </summary>
    public void SleepCar(bool resetTransform = true) {
        if (resetTransform)
            transform.position = Vector3.one * -1000f;
        rigidbody.Sleep();
        carX.activeX = false;
        gameObject.SetActive(false);
    }

    public void AwakeCar() {
        rigidbody.WakeUp();
        carX.activeX = true;
        gameObject.SetActive(true);
    }

    public void AnimateMoving(TrackControl.Arrangement where) {
        if (_animatorDriver != null) {
            _animatorDriver.SetTrigger(where == TrackControl.Arrangement.Left ? "left" : "right");
        }
    }

    public bool InJump
    {
        get { return currentJump != null; }
    }

    private GameObject roadCollisionBox;
    /// <summary>
    /// Creates on first use a child box collider the size of the car's own, raised 0.2 on Y, on the
    /// "CarRoadCollision" layer. Later calls re-enable it. The countdown is only ever raised:
    /// pending 10 with a request of 16 gives 16, while a request of 5 keeps 10. Zero or negative
    /// requests leave it unchanged.
    /// </summary>
    public void ActivateRoadCollision(int in_disableInFrames = -1) {
        if (roadCollisionBox == null) {
            roadCollisionBox = new GameObject("__road_collision");
            var collider = roadCollisionBox.AddComponent<BoxCollider>();
            roadCollisionBox.transform.parent = transform;
            roadCollisionBox.transform.localPosition = Vector3.zero;
            roadCollisionBox.transform.localRotation = Quaternion.identity;
            var boxCollider = GetComponent<BoxCollider>();
            collider.size = boxCollider.size;
            collider.center = boxCollider.center + new Vector3(0.0f, 0.2f, 0.0f);
            roadCollisionBox.layer = LayerMask.NameToLayer("CarRoadCollision");
        } else {
            roadCollisionBox.SetActive(true);
        }
        if (in_disableInFrames > 0)
            disableInFrames = Mathf.Max(disableInFrames, in_disableInFrames);
    }

    private int disableInFrames  = -1;

    private InAirInfo currentJump;

    public RearrangeController rearrange = null;

    /// <summary>
    /// Each jump is recorded with its real-time start in the Jumps list, and the road-collision box
    /// is switched on for the flight.
    /// </summary>
    public void JumpStarted() {
        currentJump = new InAirInfo() {
            start = Time.realtimeSinceStartup,
            duration = 0
        };
        inAirInfo.Add(currentJump);
        ActivateRoadCollision();
    }

    public void JumpEnded() {
        if (isPlayerCar) {
            StagesManager.instance.OnEvent(StageBase.StageEvent.Jump, this);
        }
        // After landing, the road-collision box stays up for 16 frames with all wheels grounded
        // before it is switched off.
        disableInFrames = 16;
        currentJump = null;
    }

    private float clutchTimeout = 0f;
    private float prevClutch = 1f;
    /// <summary>
    /// One controller per type key; adding another with the same key replaces the first.
    /// </summary>
    internal Dictionary<Type, CarController> activeControllers = new Dictionary<Type, CarController>();
    private void UpdateJump() {
        // The countdown pauses on frames with fewer than 4 colliding wheels. When it reaches 0 the
        // box is switched off, and since 0 is not above 0 this runs only once.
        if (disableInFrames > 0) {
            if (wheelsWithCollision >= 4)
                disableInFrames--;
            if (disableInFrames == 0) {
                roadCollisionBox.SetActive(false);
            }
        }
        if (currentJump != null) {
            currentJump.duration += Time.deltaTime;
            // After 0.3 s in the air the clutch is saved and released once. clutchTimeout stays at
            // 0.1 while still airborne, so the saved value is not overwritten.
            if (currentJump.duration > 0.3f && clutchTimeout <= 0) {
                clutchTimeout = 0.1f;
                prevClutch = carX.clutch;
                carX.clutch = 0;
            }
        } else if (clutchTimeout > 0f) {
            clutchTimeout -= Time.deltaTime;
            if (clutchTimeout <= 0)
                carX.clutch = prevClutch;
        }
    }

    public float JumpDuration {
        get { return currentJump != null ? currentJump.duration : 0; }
    }

    private void ClearJumps() {
        inAirInfo.Clear();
        currentJump = null;
    }

    public List<InAirInfo> Jumps {
        get {
            return inAirInfo;
        }
    }
    public Dictionary<Type, CarController> ActiveControllers {
        get {
            return activeControllers;
        }
    }
    
    internal bool forcedRearrange { get { return rearrange != null; } }

    private List<InAirInfo> inAirInfo = new List<InAirInfo>();

    public class InAirInfo {
        public float start;
        public float duration;
    }

    /// <summary>
    /// Keyed by the runtime type, while AddT keys by the static type T. GetController&lt;T&gt;
    /// finds a controller only under the key it was added with.
    /// </summary>
    public void Add(CarController controller) {
        Add(controller, controller.GetType());
    }

    public void Remove(CarController controller) {
        Remove(controller, controller.GetType());
    }

    public void AddT<T>(T controller) where T : CarController {
        Add(controller, typeof(T));
    }


    public void RemoveT<T>(T controller) where T : CarController {
        Remove(controller, typeof(T));
    }

    public void Add(CarController controller, Type t) {
        activeControllers[t] = controller;
    }

    /// <summary>
    /// Removes whatever is stored under t; the controller argument is not compared.
    /// </summary>
    public void Remove(CarController controller, Type t) {
        activeControllers.Remove(t);
    }

    public T GetController<T>() where T : CarController {
        return activeControllers.ContainsKey(typeof(T)) ? activeControllers[typeof(T)] as T : null;
    }

    public CarController GetController(Type t) {
        CarController controller;
        if (activeControllers.TryGetValue(t, out controller)) {
            return controller;
        } else
            return null;
    }

    public void ActivateControllers(bool state) {
        foreach (var q in activeControllers.Values)
            q.enabled = state;
    }

    /// <summary>
    /// Activates the controller and signals race start. When a stage is given, the controller is
    /// also added to that stage's list.
    /// </summary>
    public void AddController(CarController ctrl, StageBase stageOwner) {
        ctrl.SetActive(true);
        ctrl.OnRaceStart();
        if (stageOwner != null) {
            stageOwner.controllers.Add(ctrl);
        }
    }

    public void DelController(CarController ctrl, StageBase stageOwner) {
        ctrl.SetActive(false);
        if (stageOwner != null) {
            stageOwner.controllers.Remove(ctrl);
        }
    }

    /// <summary>
    /// Does nothing when no controller is stored under T.
    /// </summary>
    public void DelController<T>(StageBase stageOwner) where T : CarController {
        var ctrl = GetController<T>();
        if (ctrl) {
            DelController(ctrl, stageOwner);
        }
    }

    public CarSound csound { get; internal set; }

    public void SetForceTyreSound(bool state) {
        if (csound) {
            csound.isForceTyre = state;
        }
    }

    public List<GameObject> flaresDrag;
    public List<GameObject> flaresSlalom;

    #region FX
    int roadLayer;

    private TrackControl track;

    /// <summary>
    /// Builds an effect anchor between the rear wheels, or 2 units back and 0.25 up when a rear
    /// locator is missing, facing backwards. Collision effect slots and the collision callback are
    /// set up only when the track has trackEffects.
    /// </summary>
    private void StartFx() {
        track = TrackControl.Instance;
        roadLayer = LayerMask.NameToLayer("RoadCollision");
        var axis = new GameObject("__RearWheelsEffect").transform;
        axis.parent = transform;

        if (wheelRL != null && wheelRR != null) {
            axis.position = (wheelRL.position + wheelRR.position) * 0.5f;
        } else {
            axis.localPosition = Vector3.forward * -2 + Vector3.up * 0.25f;
        }
        axis.forward = -transform.forward;
        surfaceEffect = new FxContainer(axis);
        if (!csound)
            csound = GetComponent<CarSound>();
        if (track.trackEffects != null) {
            collisionEffects = new FxContainer[maxCollisionEffects];
            for (int i = 0; i < maxCollisionEffects; i++) {
                var point = new GameObject("_Attach_point_" + i);
                point.transform.parent = transform;
                collisionEffects[i] = new FxContainer(point.transform);
                currentCollision = 0;
            }
            this.SetupCollisionReaction(FxOnCollision);
        }
    }

    private FxContainer surfaceEffect;

    public int maxCollisionEffects = 4;

    public float fxThresholdSpeed = 30f;


    private FxContainer[] collisionEffects;
    private int currentCollision;

    private void FxOnCollision(Collision collision) {
        // No sound, haptics or particles once the car has crashed.
        if (crashed) {
            return;
        }
        var car = this;
        // Contacts with the road layer play no sound or haptics, but can still spawn particles.
        if (csound && collision.collider.gameObject.layer != roadLayer) {
            csound.PlayCollisionSound();
            if (isPlayerCar) {
                HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.Collision);
            }
        }
        // The impact speed along the first contact normal selects the track's collision effect,
        // which plays at the contact point facing backwards in slot currentCollision.
        float dot = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
        TrackEffects.CollisionEffect fx = track.trackEffects.Get(car, dot);
        if (fx != null && fx.particles != null) {
            var item = collisionEffects[currentCollision];
            item.Move(collision.contacts[0].point, -car.transform.forward);
            item.Start(fx.particles);
        }
    }
    private void UpdateFx() {
        // The surface particles restart only when the desired track id changes, using that track's
        // effect or none.
        if (desiredTrack.trackId != effectTrack) {
            effectTrack = desiredTrack.trackId;

            if (track == null)
                return;

            var efect = track.TrackEffect(effectTrack);
            surfaceEffect.Start(efect != null ? efect.particles : null);
        }
        // Below fxThresholdSpeed, 30 MPH by default, the surface effect is paused rather than
        // stopped.
        if (carX.speedMPH < fxThresholdSpeed) {
            surfaceEffect.Pause();
        } else {
            surfaceEffect.Play();
        }
    }

    int effectTrack = -1;
    #endregion

    #region AutoGears
    /// <summary>
    /// Adds 1 when a flag turns on and subtracts 1 when it turns off, so the counter equals the
    /// number of behaviours that have the flag set.
    /// </summary>
    public void update(ref int counter, bool prev, bool curr) {
        if (prev != curr) {
            counter += (curr) ? 1 : -1;
        }
    }

    /// <summary>
    /// Downshift limit as a fraction of optimal rpm: with an optimal of 6000, the car shifts down
    /// below 3000.
    /// </summary>
    private float _gearDownRpmFactor = 0.5f;

    Dictionary<MonoBehaviour, Tuple<bool, bool>> states = new Dictionary<MonoBehaviour, Tuple<bool, bool>>();

    private int gearsUp;
    private int gearsDown;


    private float _prevSpeed;


    private int checkRpmCounter;

    /// <summary>
    /// Each behaviour's last up/down flags are stored, so repeat calls do not count twice. Two
    /// behaviours asking for upshifts make gearsUp 2, and removing one leaves 1. Each call starts a
    /// new CheckRpm that replaces any earlier one.
    /// </summary>
    public void SetAutoGear(MonoBehaviour behaviour, bool gearUp = true, bool gearDown = true) {
        Tuple<bool, bool> prev;
        if (!states.TryGetValue(behaviour, out prev)) {
            prev = Tuple.Create<bool, bool>(false, false);
        }
        update(ref gearsUp, prev._1, gearUp);
        update(ref gearsDown, prev._2, gearDown);
        prev._1 = gearUp;
        prev._2 = gearDown;
        states[behaviour] = prev;
        StartCoroutine(CheckRpm());
    }

    static System.Action awh;

    /// <summary>
    /// Clears this behaviour's flags; the running CheckRpm loop ends by itself once both counters
    /// reach 0.
    /// </summary>
    public void RemoveAutoGear(MonoBehaviour behaviour) {
        Tuple<bool, bool> prev;
        if (states.TryGetValue(behaviour, out prev)) {
            update(ref gearsUp, prev._1, false);
            update(ref gearsDown, prev._2, false);
            states.Remove(behaviour);
        }
    }

    /// <summary>
    /// Incrementing checkRpmCounter makes older loops see a stale counter and exit, so only the
    /// newest one shifts. It waits one fixed step before reading the interpolator, then checks once
    /// per fixed step.
    /// </summary>
    private IEnumerator CheckRpm(float switchThreshold = 0.0f) {
        var counter = ++checkRpmCounter;
        var car = this;
        yield return new WaitForFixedUpdate();
        var carRpm = car.rpmInterpolator;

        while (counter == checkRpmCounter && (gearsUp > 0 || gearsDown > 0)) {
            // Shifts only in a forward gear and not during a shift, and an upshift wins over a
            // downshift. With an optimal of 6000 and a green zone of 500, it shifts up at 5500 rpm
            // or above, and down only from gear 2 or higher.
            if (car.carX.gear > 0 && !car.carX.isShifting) {
                if (gearsUp > 0 && car.carX.rpm >= carRpm.optimal - carRpm.greenZoneWidth) {
                    car.carX.GearUp();
                } else if (gearsDown > 0 && car.carX.gear > 1 && car.carX.rpm < carRpm.optimal * _gearDownRpmFactor) {
                    car.carX.GearDown();
                }
            }
            yield return new WaitForFixedUpdate();
        }
    }

    public CarDragRace() {
    }

    #endregion
}
