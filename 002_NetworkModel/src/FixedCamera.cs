/*
 * Places a camera behind a tracked point of interest, normally the car, on every frame, and shapes
 * its view from the car's speed. Speed-keyed curves in up to three CameraSettings profiles
 * (default, an optional additional set and nitro) are cross-faded by two 0–1 ramps. Their results
 * give distance, height, yaw, look-at lift, field of view, shake and post-processor vignette.
 * Offset animations stack on top through ValuesStack, and SetSecondPOI can retarget or offset the
 * camera at once, after a delay, or blended over a duration. Awake builds the profile list and
 * stacks before OnEnable resolves the car, Update moves the camera, and LateUpdate records the
 * resulting pose.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class FixedCamera : FollowerBase
{
    /// <summary>
    /// Registry through which other code finds this camera by car name; OnEnable registers the
    /// instance and OnDisable removes it.
    /// </summary>
    public static SingletonesHolder<FixedCamera> holder = new SingletonesHolder<FixedCamera>();

	/// <summary>
	/// Baseline profile; it is always element 0 of settingsSet and the starting point of every
	/// blend in Update.
	/// </summary>
	public CameraSettings defaultSettings = new CameraSettings();
	/// <summary>
	/// Profile faded in while the car's turbo charge is active, blended over whatever default or
	/// additional mix is current.
	/// </summary>
	public CameraSettings nitroSettings = new CameraSettings();
    /// <summary>
    /// Extra profiles chosen by ActivateSettings; index i here becomes settingsSet[i + 1].
    /// </summary>
    public List<CameraSettings> additionalSettings = new List<CameraSettings>();

    [Range(0.01f,10)]
	public float toNitroSettingsDuration = 2.0f;
    [Range(0.01f,10)]
    public float fromNitroSettingsDuration = 0.5f;
    /// <summary>
    /// These three values only configure the AcceleratedRotation built in OnEnable, so a change
    /// takes effect on the next enable.
    /// </summary>
    public float angleAcc=100;
    public float thresholdAng = 2;
    public float thresholdSpeedComptensation = 10;

    /// <summary>
    /// Signatures that let GetValue and GetColorValue apply the same two-stage blend to any
    /// per-profile getter.
    /// </summary>
    delegate float SettingGetter(CameraSettings s,float speed);
    delegate Color SettingGetterColor(CameraSettings s, float speed);
    /// <summary>
    /// Base for timed offset animations fed into a ValuesStack; Get advances the animation by the
    /// given time and returns its current value, and IsActive tells the stack whether to keep it.
    /// </summary>
    public abstract class ChangableValue
    {
        /// <summary>
        /// When set, the value an animation returns on its last active frame is added permanently
        /// to the matching base offset in FixedCamera, so the effect stays after the animation is
        /// removed.
        /// </summary>
        internal bool persistent;

        public abstract float Get(float deltaTime);
        public abstract bool IsActive();

        public bool IsPersistent { get { return persistent; } }
    }
    /// <summary>
    /// Plays a curve on its own time axis in seconds, starting from 0.
    /// </summary>
    public class AnimValue : ChangableValue
    {
        public AnimValue(AnimationCurve value, bool persistent=false)
        {
            this.persistent = persistent;
            this.value = value;
            animTimer = 0;
            // The curve's length in seconds; a null curve gets 0, so it yields 0 and reports
            // inactive after its first Get.
            duration = value != null ? value.Duration() : 0;
        }
        public override float Get(float deltaTime)
        {
            // The timer advances before sampling, so the first returned value is at deltaTime, not
            // at 0.
            animTimer += deltaTime;
            return value != null ? value.Evaluate(animTimer) : 0;
        }
        /// <summary>
        /// Restarts playback from the start of the curve.
        /// </summary>
        public void Reset() { animTimer = 0; }
        public override bool IsActive() { return animTimer < duration; }

        AnimationCurve value;
        float animTimer;
        float duration;
    }
    /// <summary>
    /// Plays a curve whose time axis is normalised to 0–1 over a duration set by Restart and whose
    /// output is scaled by an amplitude.
    /// </summary>
    public class AmplifiedValue : ChangableValue
    {
        public AmplifiedValue(AnimationCurve value, bool persistent = false)
        {
            this.persistent = persistent;
            this.value = value;
            amplificationTimer = 0;
            amplification = 0;
        }

        /// <summary>
        /// Until Restart is called, duration is 0 and Get divides by it, so call Restart before
        /// adding the value to a stack.
        /// </summary>
        public void Restart(float amplification,float duration,float bound)
        {
            float abs = Mathf.Abs(amplification);
            // Clamps the amplitude's magnitude to bound while keeping its sign: amplification -5
            // with bound 2 gives -5 / 5 * 2 = -2.
            if(bound<abs)
            {
                amplification = amplification/abs * bound;
            }
            this.amplification = amplification;
            this.duration = duration;
            amplificationTimer = 0;
        }
        public override float Get(float deltaTime)
        {
            amplificationTimer += deltaTime;
            // The timer is divided by duration, so the curve is read over 0..1; e.g. at 0.25 s
            // into a 0.5 s run it samples 0.5.
            return amplification * value.Evaluate(amplificationTimer/duration);
        }
        public override bool IsActive() { return amplificationTimer < duration; }

        AnimationCurve value;
        float amplification;
        float amplificationTimer;
        float duration;
    }
    /// <summary>
    /// Sums several ChangableValues into one offset each frame and drops them as they finish. The
    /// accessor receives the last value of any finished persistent entry, so that value can be
    /// folded into a base field.
    /// </summary>
    public class ValuesStack : ChangableValue
    {
        public ValuesStack(Action<float> accessor)
        {
            originalValueAccessor = accessor;
        }
        public override float Get(float deltaTime)
        {
            float sum = 0;
            // Walks from the end so that RemoveAt does not shift entries not yet visited.
            for (int i = stack.Count; i > 0; i--)
            {
                float v = stack[i - 1].Get(deltaTime);
                // IsActive is checked after Get, so an entry's final frame is still counted in the
                // sum before it is removed.
                bool isActive = stack[i - 1].IsActive();
                sum += v;
                if (!isActive)
                {
                    if (stack[i - 1].persistent)
                    {
                        // Hands the final value to the owner, which adds it to its base offset;
                        // from the next frame that base carries what the stack just stopped
                        // adding.
                        originalValueAccessor(v);
                    }
                    stack.RemoveAt(i - 1);
                }
            }
            return sum;
        }
        /// <summary>
        /// The stack itself never expires.
        /// </summary>
        public override bool IsActive() { return true; }
        /// <summary>
        /// A null value is ignored, which lets callers pass optional animations directly.
        /// </summary>
        public void Add(ChangableValue value)
        {
            if (value == null)
            {
                return;
            }
            stack.Add(value);
        }
        /// <summary>
        /// Replaces every running entry, including persistent ones that have not yet folded in. A
        /// null value just empties the stack.
        /// </summary>
        public void Set(ChangableValue value)
        {
            stack.Clear();
            if(value==null)
            {
                return;
            }
            stack.Add(value);
        }
        List<ChangableValue> stack = new List<ChangableValue>();
        Action<float> originalValueAccessor;
    }
    
    [Serializable]
    public class SpeedIncrease
    {
        float timer;
        float last;
        public float untilValue;
        public float after;
        public float duration;
        public float fullRotationDesiredTime=0.3f;
        /// <summary>
        /// Returns the rotation speed to use this frame. If untilValue is not above baseSpeed,
        /// baseSpeed is returned unchanged and no state moves.
        /// </summary>
        public float Update(float angle,float deltaTime,float baseSpeed)
        {
            if(untilValue<=baseSpeed)
            {
                return baseSpeed;
            }
            last = Mathf.Max(last,baseSpeed);
            // t is the speed that would close the remaining angle in fullRotationDesiredTime; e.g.
            // angle 30 with 0.3 s gives 100.
            float t = angle / fullRotationDesiredTime;
            
            // When that speed is no more than the current limit, the limit drops to it and the
            // ramp timer restarts. With baseSpeed 90, an angle of 10 gives t ≈ 33.3, which then
            // becomes the returned value.
            if (t <= last)
            {
                last = t;
                timer = 0;
            }
            else
            {
                // A large gap persists. After the first `after` seconds the limit rises linearly
                // from baseSpeed to untilValue over `duration` seconds. With after 0.2, duration
                // 0.5, baseSpeed 90 and untilValue 360, timer 0.45 gives 90 + 0.5 * 270 = 225.
                timer += deltaTime;
                if (timer >= after + duration)
                {
                    last = untilValue;
                }
                else if (timer > after)
                {
                    last =  Mathf.Lerp(baseSpeed, untilValue, (timer-after)/duration);
                }
            }
            return last;
        }
    }
    public SpeedIncrease increase;
    /// <summary>
    /// One-shot flag: the next Update points the camera straight along the desired direction and
    /// then clears it.
    /// </summary>
    public bool instantSwitch;
    /// <summary>
    /// Selects the direct turn logic in Update instead of AcceleratedRotation. With
    /// instantRotationSpeed near zero and no switch blend running, the camera snaps to the
    /// direction every frame.
    /// </summary>
    public bool instantRotation;
    public float instantRotationSpeed;

    /// <summary>
    /// 0 runs the camera on scaled delta time, 1 on unscaled delta time, and values between mix the
    /// two.
    /// </summary>
    public float unscaledTimeCoeff;
    protected Transform poi;
    public Transform Poi { get { return poi; } }
    /// <summary>
    /// Base offsets set by SetSecondPOI. Each paired ValuesStack adds its animated sum on top, and
    /// a finished persistent animation adds into the base field itself.
    /// </summary>
    float horizontalAngleOffset;
    ValuesStack horizontalAngleOffset_c;
    public float heightOffset;
    ValuesStack heightOffset_c;
    /// <summary>
    /// Values in effect when the last switch began; Update blends from them to the new targets over
    /// switchDuration.
    /// </summary>
    float heightOffsetPrev;
    float distanceOffset;
    ValuesStack distanceOffset_c;
    float distanceOffsetPrev;

    /// <summary>
    /// Added to the curve-driven look-at height; nothing in this class changes it from its initial
    /// value.
    /// </summary>
    float poiYOffsetOffset;
    Quaternion rotationPrev;
    Camera controlledCam;
    AcceleratedRotation rotation;
    protected PostProcessorParams ppParams;
    public bool showPoiLog;

    /// <summary>
    /// Describes a camera retarget for SetSecondPOI. A null primaryPoi means the car, and a null
    /// secPoi means the camera faces along the primary's forward instead of toward a second target.
    /// </summary>
    public struct CamPOIInfo
    {
        public float heightOffset;
        public float distanceOffset;
        public Transform secPoi;
        public float duration;
        public float delay;
        public Transform primaryPoi;
        public ChangableValue heightOffset_c;
        public ChangableValue distanceOffset_c;
        public PostProcessorParams ppParams;
        public CamPOIInfo(PostProcessorParams newParams,float heightOffset=0, float distanceOffset = 0, Transform secPoi = null, float duration = 0, float delay = 0, Transform primaryPoi = null, ChangableValue heightOffset_c = null, ChangableValue distanceOffset_c = null)
        {
            this.heightOffset = heightOffset;
            this.distanceOffset = distanceOffset;
            this.secPoi = secPoi;
            this.duration = duration;
            this.delay = delay;
            this.primaryPoi = primaryPoi;
            this.heightOffset_c = heightOffset_c;
            this.distanceOffset_c = distanceOffset_c;
            ppParams = newParams;
        }
    }
    /// <summary>
    /// Pending retarget; Update counts its delay down and applies it when the delay passes zero.
    /// </summary>
    protected CamPOIInfo delayedInfo = new CamPOIInfo(null);

    [Serializable]
    public class CameraSettings
    {
        public CameraSettings()
        {
            
        }
        /// <summary>
        /// Copies another profile; curves go through Duplicate while plain numbers and the Color
        /// are copied by value.
        /// </summary>
        public CameraSettings(CameraSettings src)
        {
            distanceBySpeed = src.distanceBySpeed.Duplicate();
            heightBySpeed = src.heightBySpeed.Duplicate();
            horizontalAngleBySpeed = src.horizontalAngleBySpeed.Duplicate();
            poiYOffsetBySpeed = src.poiYOffsetBySpeed.Duplicate();
            fovBySpeed = src.fovBySpeed.Duplicate();
            shakeFactorBySpeed = src.shakeFactorBySpeed.Duplicate();
            shakeAngleHorzSpeed = src.shakeAngleHorzSpeed;
            shakeAngleVertSpeed = src.shakeAngleVertSpeed;
            shakeAngleHorzMax = src.shakeAngleHorzMax;
            shakeAngleVertMax = src.shakeAngleVertMax;
            shakeLength = src.shakeLength;
            speedOffsetForNitro = src.speedOffsetForNitro;
            vignetteBeginBySpeed = src.vignetteBeginBySpeed.Duplicate();
            vignetteExpandBySpeed = src.vignetteExpandBySpeed.Duplicate();
            vignetteColor = src.vignetteColor;
        }

        public AnimationCurve distanceBySpeed = new AnimationCurve();
        public AnimationCurve heightBySpeed = new AnimationCurve();
        public AnimationCurve horizontalAngleBySpeed = new AnimationCurve();
        public AnimationCurve poiYOffsetBySpeed = new AnimationCurve();
        public AnimationCurve fovBySpeed = new AnimationCurve();

        public AnimationCurve shakeFactorBySpeed = new AnimationCurve();
        public float shakeAngleHorzSpeed = 7;
        public float shakeAngleVertSpeed = 7;

        public float shakeAngleHorzMax = 0.3f;
        public float shakeAngleVertMax = 0.6f;
        public float shakeLength = 0.3f;
        public float speedOffsetForNitro = 0;

        public AnimationCurve vignetteBeginBySpeed = new AnimationCurve();
        public AnimationCurve vignetteExpandBySpeed = new AnimationCurve();
        /// <summary>
        /// The vignette colour is one value, not a speed curve, and is blended between profiles
        /// like the curves.
        /// </summary>
        public Color vignetteColor = new Color(0, 0, 0, 0);
    }

    public FixedCamera() : base()
    {
    }
    Quaternion _prevRotation;
    Vector3 _prevPostion;
    public Vector3 PrevPostion { get { return _prevPostion; } }
    float _prevFov;
    public Quaternion PrevRotation { get { return _prevRotation; } }
    public float PrevFov { get { return _prevFov; } }
    /// <summary>
    /// These three add an animation to the height, distance or horizontal-angle stack without
    /// clearing what is already running. They rely on Awake having built the stacks.
    /// </summary>
    public void SetHO(ChangableValue hov)
    {
        heightOffset_c.Add(hov);
    }
    public void SetDO(ChangableValue dov)
    {
        distanceOffset_c.Add(dov);
    }
    public void SetAO(ChangableValue aov)
    {
        horizontalAngleOffset_c.Add(aov);
    }
    /// <summary>
    /// Changes the followed point without starting a blend and returns the previous one so it can
    /// be restored.
    /// </summary>
    public Transform SwitchPoi(Transform newPoi)
    {
        Transform prev = poi;
        poi = newPoi;
        return prev;
    }

    void Awake()
    {
        // Slot 0 is the default profile, so ActivateSettings stores idx + 1 and Update can read
        // settingsSet[additionalSet] even when no extra set was chosen.
        settingsSet=new List<CameraSettings>(additionalSettings.Count+1);
        settingsSet.Add(defaultSettings);
        settingsSet.AddRange(additionalSettings);
        // Each accessor adds a finished persistent animation's last value into its base offset
        // field.
        horizontalAngleOffset_c = new ValuesStack((float delta) => { horizontalAngleOffset += delta; });
        heightOffset_c = new ValuesStack((float delta) => { heightOffset += delta; });
        distanceOffset_c = new ValuesStack((float delta) => { distanceOffset += delta; });
    }
    protected virtual void OnEnable()
    {
        // Registration happens on every enable, paired with Unregister in OnDisable.
        holder.Register(this, carName);
        if (controlled == null)
        {
            // With no camera assigned, the scene's main camera is driven.
            controlled = Camera.main.transform;
        }
        controlledCam = controlled.gameObject.GetComponent<Camera>();

        AudioListener m_audio = controlled.GetComponent<AudioListener>();
        if (m_audio)
        {
            // Dynamic velocity update matches a listener whose transform is moved from script
            // every frame.
            m_audio.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
        }
            
        // Blends restart from the default profile. additionalSetParam is not reset, so a non-zero
        // value can make slot 0 (the default) stand in for the additional profile.
        additionalSetActivated = false;
        additionalSet = 0;
        car = CarDragRace.holder.Resolve(carName);
        // The car becomes the followed point, replacing any earlier retarget; a fresh
        // AcceleratedRotation is created each time as well.
        poi = car.transform;
        rotation = new AcceleratedRotation(angleAcc,thresholdSpeedComptensation,thresholdAng);
    }
    void OnDisable()
    {
        holder.Unregister(this);
    }
    /// <summary>
    /// Per-parameter getters that Update blends across profiles; overriding one changes how that
    /// parameter follows speed. The shake, nitro speed offset and vignette colour getters ignore
    /// speed and return the profile's fixed value.
    /// </summary>
    protected virtual float distanceBySpeed(CameraSettings s,float speed)
    {
        return s.distanceBySpeed.Evaluate(speed);
    }
    protected virtual float heightBySpeed(CameraSettings s, float speed)
    {
        return s.heightBySpeed.Evaluate(speed);
    }
    protected virtual float horizontalAngleBySpeed(CameraSettings s, float speed)
    {
        return s.horizontalAngleBySpeed.Evaluate(speed);
    }
    protected virtual float poiYOffsetBySpeed(CameraSettings s, float speed)
    {
        return s.poiYOffsetBySpeed.Evaluate(speed);
    }
    protected virtual float fovBySpeed(CameraSettings s, float speed)
    {
        return s.fovBySpeed.Evaluate(speed);
    }
    protected virtual float shakeFactorBySpeed(CameraSettings s, float speed)
    {
        return s.shakeFactorBySpeed.Evaluate(speed);
    }
    protected virtual float shakeAngleHorzSpeedBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleHorzSpeed;
    }
    protected virtual float shakeAngleVertSpeedBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleVertSpeed;
    }
    protected virtual float shakeAngleHorzMaxBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleHorzMax;
    }
    protected virtual float shakeAngleVertMaxBySpeed(CameraSettings s, float speed)
    {
        return s.shakeAngleVertMax;
    }
    protected virtual float shakeLengthBySpeed(CameraSettings s, float speed)
    {
        return s.shakeLength;
    }
    protected virtual float speedOffsetForNitroBySpeed(CameraSettings s, float speed)
    {
        return s.speedOffsetForNitro;
    }
    protected virtual float vignetteBeginBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteBeginBySpeed.Evaluate(speed);
    }
    protected virtual float vignetteExpandBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteExpandBySpeed.Evaluate(speed);
    }
    protected virtual Color vignetteColorBySpeed(CameraSettings s, float speed)
    {
        return s.vignetteColor;
    }
    /// <summary>
    /// Tolerates a null animation by contributing 0; the stacks passed here are created in Awake.
    /// </summary>
    float Delta(ChangableValue v, float dt)
    {
        return v != null ? v.Get(dt) : 0;
    }

    /// <summary>
    /// Two-stage blend: default toward the current additional profile by additionalSetParam, then
    /// that result toward nitro by toNitroSettingsParam. With default 5, additional 7 at 0.5 and
    /// nitro 10 at 0.2: a = 6, result = 6 + 0.2 * 4 = 6.8.
    /// </summary>
    float GetValue(SettingGetter get, float speed)
    {
        float a= Mathf.Lerp(get(defaultSettings, speed), get(settingsSet[additionalSet], speed), additionalSetParam);
        return Mathf.Lerp(a, get(nitroSettings, speed), toNitroSettingsParam);
    }
    Color GetColorValue(SettingGetterColor get, float speed)
    {
        Color a = Color.Lerp(get(defaultSettings, speed), get(settingsSet[additionalSet], speed), additionalSetParam);
        return Color.Lerp(a, get(nitroSettings, speed), toNitroSettingsParam);
    }


    CameraShaker _cameraShaker = new CameraShaker();
    Transform secondPoi;
    public Transform SecondPoi { get { return secondPoi; } }
    Transform poiPrev;
    float switchTime;
    float switchDuration;
    /// <summary>
    /// Resolves a CamPOIInfo's primary target, where null means the car.
    /// </summary>
    public Transform PrimaryPoi(Transform p)
    {
        return p == null ? car.transform : p;
    }
    public void ActivateSettings(int idx)
    {
        // A valid index starts the fade toward settingsSet[idx + 1]. An out-of-range index starts
        // the fade back to default but keeps additionalSet, so the fade-out still blends from the
        // last chosen profile.
        if(0<=idx && idx< additionalSettings.Count)
        {
            additionalSetActivated = true;
            additionalSet = idx+1;
        }
        else
        {
            additionalSetActivated = false;
        }
    }
    public void DeactivateSettings()
    {
        additionalSetActivated = false;
    }
    /// <summary>
    /// Activates new post-processing parameters only when they differ from the current reference.
    /// </summary>
    public void SwitchPP(PostProcessorParams newPpParams)
    {
        if(newPpParams != ppParams)
        {
            ppParams = newPpParams;
            ppParams.Activate(false,0 , false,0);
        }
    }
    /// <summary>
    /// Retargets the camera. A change with a positive delay is parked in delayedInfo for Update;
    /// otherwise it takes effect now, capturing current values so Update can blend from them over
    /// info.duration. A request identical to the current state just cancels any pending delay.
    /// </summary>
    public void SetSecondPOI(CamPOIInfo info)
    {
        // Resolved before the comparison and before storing, so a parked request already names its
        // primary target.
        info.primaryPoi = PrimaryPoi(info.primaryPoi);
        if (secondPoi != info.secPoi || poi != info.primaryPoi ||
            heightOffset != info.heightOffset || distanceOffset != info.distanceOffset || heightOffset_c != info.heightOffset_c || distanceOffset_c != info.distanceOffset_c)
        {
            if(showPoiLog)
                Debug.Log(" : rt " + Time.realtimeSinceStartup + " : delay  " +info.delay +" dur: "+info.duration + " : h " + info.heightOffset + " Poi " + info.secPoi.name);
            if (info.delay > Mathf.Epsilon)
            {
                // A newer delayed request replaces any pending one, and the countdown restarts
                // from its delay.
                delayedInfo = info;
            }
            else
            {
                // Clears any pending request so Update does not apply it again.
                delayedInfo.delay = 0;
                heightOffsetPrev = heightOffset;

                distanceOffsetPrev = distanceOffset;
                // Start orientation for the blended turn in Update's instantRotation branch;
                // identity when no camera is assigned.
                rotationPrev = controlled == null ? Quaternion.identity : controlled.transform.rotation;
                // Blend start point; falls back to the new target when there is no current one, so
                // the position blend has no jump.
                poiPrev = poi ? poi : info.primaryPoi;
                heightOffset = info.heightOffset;
                distanceOffset = info.distanceOffset;
                // Set replaces running animations with the request's ones; a null in the request
                // just clears that stack.
                heightOffset_c.Set(info.heightOffset_c);
                distanceOffset_c.Set(info.distanceOffset_c);
                switchDuration = info.duration;
                // switchTime counts down in Update; while it exceeds the frame time, offsets,
                // follow position and direct turns are blended.
                switchTime = info.duration;
                secondPoi = info.secPoi;
                poi = info.primaryPoi;

                if (info.ppParams && info.ppParams != ppParams)
                {
                    ppParams = info.ppParams;
                    if (switchDuration > 0)
                    {
                        StartCoroutine(PostParamsSwitch(switchDuration, ppParams));
                    }
                    else
                    {
                        // Without a duration the new post-processing parameters apply at once at
                        // full blur factor.
                        insideSwitch = false;
                        PostProcessor.instance.BlurFactor = 1;
                        ppParams.Activate(false, 0, false, 0);
                    }
                }
            }
        }
        else
        {
            delayedInfo.delay = 0;
        }
    }
    bool additionalSetActivated;
    int additionalSet;
    float additionalSetParam;
    float toNitroSettingsParam;
    List<CameraSettings> settingsSet;
    protected virtual void Update()
    {
		// With unscaledTimeCoeff 0.5, a 0.01 s scaled frame during a 0.02 s real frame gives dt
		// 0.015.
		float dt = Mathf.Lerp(Time.deltaTime, Time.unscaledDeltaTime, unscaledTimeCoeff);
        if (delayedInfo.delay > Mathf.Epsilon)
        {
            delayedInfo.delay -= dt;
            // The countdown re-enters SetSecondPOI with a delay at or below epsilon, so the parked
            // request now applies immediately.
            if (delayedInfo.delay <= Mathf.Epsilon)
            {
                SetSecondPOI(delayedInfo);
            }
        }
        // Each ramp moves by dt over the ramp duration; with toNitroSettingsDuration 2 and dt 0.02
        // it gains 0.01 per frame and reaches 1 after 100 frames, then clamps.
        additionalSetParam += additionalSetActivated ? dt / toNitroSettingsDuration : -dt / fromNitroSettingsDuration;
        additionalSetParam = Mathf.Clamp(additionalSetParam, 0, 1);
        toNitroSettingsParam += car.IsTurboChargeActive ? dt / toNitroSettingsDuration : -dt / fromNitroSettingsDuration;
        toNitroSettingsParam = Mathf.Clamp(toNitroSettingsParam, 0, 1);
        // All speed curves are read at the car's speed in miles per hour.
        float speed = ((CarX.Car)car.carX).speedMPH;

        float distance;
        // This local holds the curve height and hides the heightOffset field; the field, the
        // switch offset, is read below as this.heightOffset.
        float heightOffset;
        float horizontalAngle;
        float poiYOffset;
        float fov;
        float shakeFactor;
        float shakeAngleHorzSpeed;
        float shakeAngleVertSpeed;
        float shakeAngleHorzMax;
        float shakeAngleVertMax;
        float shakeLength;
        float vignetteBegin;
        float vignetteExpand;
        Color vignetteColor;
        float speedOffsetForNitro;

        // The additional profile is read only while its ramp is above zero; the nitro stage is
        // read only while its ramp is. Otherwise the default values pass through unchanged.
        if (additionalSetParam > Mathf.Epsilon)
        {
            distance = Mathf.Lerp(distanceBySpeed(defaultSettings, speed), distanceBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            heightOffset = Mathf.Lerp(heightBySpeed(defaultSettings, speed), heightBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            horizontalAngle = Mathf.Lerp(horizontalAngleBySpeed(defaultSettings, speed), horizontalAngleBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            poiYOffset = Mathf.Lerp(poiYOffsetBySpeed(defaultSettings, speed), poiYOffsetBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            fov = Mathf.Lerp(fovBySpeed(defaultSettings, speed), fovBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeFactor = Mathf.Lerp(shakeFactorBySpeed(defaultSettings, speed), shakeFactorBySpeed(settingsSet[additionalSet], speed), additionalSetParam);

            shakeAngleHorzSpeed = Mathf.Lerp(shakeAngleHorzSpeedBySpeed(defaultSettings, speed), shakeAngleHorzSpeedBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleVertSpeed = Mathf.Lerp(shakeAngleVertSpeedBySpeed(defaultSettings, speed), shakeAngleVertSpeedBySpeed(settingsSet[additionalSet], speed), additionalSetParam);

            shakeAngleHorzMax = Mathf.Lerp(shakeAngleHorzMaxBySpeed(defaultSettings, speed), shakeAngleHorzMaxBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeAngleVertMax = Mathf.Lerp(shakeAngleVertMaxBySpeed(defaultSettings, speed), shakeAngleVertMaxBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            shakeLength = Mathf.Lerp(shakeLengthBySpeed(defaultSettings, speed), shakeLengthBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteBegin = Mathf.Lerp(vignetteBeginBySpeed(defaultSettings, speed), vignetteBeginBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteExpand = Mathf.Lerp(vignetteExpandBySpeed(defaultSettings, speed), vignetteExpandBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            vignetteColor = Color.Lerp(vignetteColorBySpeed(defaultSettings, speed), vignetteColorBySpeed(settingsSet[additionalSet], speed), additionalSetParam);
            speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitroBySpeed(defaultSettings, speed), speedOffsetForNitroBySpeed(settingsSet[additionalSet], speed), additionalSetParam);

            if (toNitroSettingsParam> Mathf.Epsilon)
            {
                distance =  Mathf.Lerp(distance, distanceBySpeed(nitroSettings, speed), toNitroSettingsParam);
                heightOffset=  Mathf.Lerp(heightOffset, heightBySpeed(nitroSettings, speed), toNitroSettingsParam);
                horizontalAngle =  Mathf.Lerp(horizontalAngle, horizontalAngleBySpeed(nitroSettings, speed), toNitroSettingsParam);
                poiYOffset=  Mathf.Lerp(poiYOffset, poiYOffsetBySpeed(nitroSettings, speed), toNitroSettingsParam);
                fov=  Mathf.Lerp(fov, fovBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeFactor=  Mathf.Lerp(shakeFactor, shakeFactorBySpeed(nitroSettings, speed), toNitroSettingsParam);

                shakeAngleHorzSpeed= Mathf.Lerp(shakeAngleHorzSpeed, shakeAngleHorzSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertSpeed= Mathf.Lerp(shakeAngleVertSpeed, shakeAngleVertSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);

                shakeAngleHorzMax =Mathf.Lerp(shakeAngleHorzMax, shakeAngleHorzMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertMax= Mathf.Lerp(shakeAngleVertMax, shakeAngleVertMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeLength= Mathf.Lerp(shakeLength, shakeLengthBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteBegin = Mathf.Lerp(vignetteBegin, vignetteBeginBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteExpand = Mathf.Lerp(vignetteExpand, vignetteExpandBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteColor = Color.Lerp(vignetteColor, vignetteColorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitro, speedOffsetForNitroBySpeed(nitroSettings, speed), toNitroSettingsParam);
            }
        }
        else
        {
            distance = distanceBySpeed(defaultSettings, speed);
            heightOffset = heightBySpeed(defaultSettings, speed);
            horizontalAngle = horizontalAngleBySpeed(defaultSettings, speed);
            poiYOffset = poiYOffsetBySpeed(defaultSettings, speed);
            fov = fovBySpeed(defaultSettings, speed);
            shakeFactor= shakeFactorBySpeed(defaultSettings, speed);

            shakeAngleHorzSpeed = shakeAngleHorzSpeedBySpeed(defaultSettings, speed);
            shakeAngleVertSpeed = shakeAngleVertSpeedBySpeed(defaultSettings, speed);

            shakeAngleHorzMax = shakeAngleHorzMaxBySpeed(defaultSettings, speed);
            shakeAngleVertMax = shakeAngleVertMaxBySpeed(defaultSettings, speed);
            shakeLength = shakeLengthBySpeed(defaultSettings, speed);
            vignetteBegin = vignetteBeginBySpeed(defaultSettings, speed);
            vignetteExpand = vignetteExpandBySpeed(defaultSettings, speed);
            vignetteColor = vignetteColorBySpeed(defaultSettings, speed);
            speedOffsetForNitro = speedOffsetForNitroBySpeed(defaultSettings, speed);

            if (toNitroSettingsParam > Mathf.Epsilon)
            {
                distance = Mathf.Lerp(distance, distanceBySpeed(nitroSettings, speed), toNitroSettingsParam);
                heightOffset = Mathf.Lerp(heightOffset, heightBySpeed(nitroSettings, speed), toNitroSettingsParam);
                horizontalAngle = Mathf.Lerp(horizontalAngle, horizontalAngleBySpeed(nitroSettings, speed), toNitroSettingsParam);
                poiYOffset = Mathf.Lerp(poiYOffset, poiYOffsetBySpeed(nitroSettings, speed), toNitroSettingsParam);
                fov = Mathf.Lerp(fov, fovBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeFactor = Mathf.Lerp(shakeFactor, shakeFactorBySpeed(nitroSettings, speed), toNitroSettingsParam);

                shakeAngleHorzSpeed = Mathf.Lerp(shakeAngleHorzSpeed, shakeAngleHorzSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertSpeed = Mathf.Lerp(shakeAngleVertSpeed, shakeAngleVertSpeedBySpeed(nitroSettings, speed), toNitroSettingsParam);

                shakeAngleHorzMax = Mathf.Lerp(shakeAngleHorzMax, shakeAngleHorzMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeAngleVertMax = Mathf.Lerp(shakeAngleVertMax, shakeAngleVertMaxBySpeed(nitroSettings, speed), toNitroSettingsParam);
                shakeLength = Mathf.Lerp(shakeLength, shakeLengthBySpeed(nitroSettings, speed), toNitroSettingsParam);

                vignetteBegin = Mathf.Lerp(vignetteBegin, vignetteBeginBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteExpand = Mathf.Lerp(vignetteExpand, vignetteExpandBySpeed(nitroSettings, speed), toNitroSettingsParam);
                vignetteColor = Color.Lerp(vignetteColor, vignetteColorBySpeed(nitroSettings, speed), toNitroSettingsParam);
                speedOffsetForNitro = Mathf.Lerp(speedOffsetForNitro, speedOffsetForNitroBySpeed(nitroSettings, speed), toNitroSettingsParam);
            }
        }
        float resultDistance = distance;
        float resultHeightOffset = heightOffset;
        float resultHorizontalAngle = horizontalAngle;
        float resultPoiYOffset = poiYOffset;
        float resultFov = fov;
        float resultShakeFactor = shakeFactor;
        float resultShakeAngleHorzSpeed = shakeAngleHorzSpeed;
        float resultShakeAngleVertSpeed = shakeAngleVertSpeed;
        float resultShakeAngleHorzMax = shakeAngleHorzMax;
        float resultShakeAngleVertMax = shakeAngleVertMax;
        float resultShakeLength = shakeLength;
        // Vignette and the nitro speed offset are pushed to the post-processor every frame,
        // whether or not they changed.
        PostProcessor.instance.VignetteBeginRadius = vignetteBegin;
        PostProcessor.instance.VignetteExpandRadius = vignetteExpand;
        PostProcessor.instance.VignetteColor = vignetteColor;
        PostProcessor.instance.SpeedOffset = speedOffsetForNitro;
        Vector3 desiredDirection = Vector3.zero;
        // Without a second target, the camera faces the followed point's forward turned about
        // world up by the curve yaw plus the base and animated angle offsets. With one, it faces
        // from the followed point toward the second target.
        if (secondPoi==null)
        {
            // The horizontal-angle stack is advanced only on this path, so its animations pause
            // while a second target is set.
            float addHorzAngle = horizontalAngleOffset + Delta(horizontalAngleOffset_c, dt);
            desiredDirection = Quaternion.AngleAxis(resultHorizontalAngle + addHorzAngle, Vector3.up) * poi.transform.forward;
        }
        else
        {
            desiredDirection = secondPoi.transform.position - poi.transform.position;

        }
        // Direction is flattened to the horizontal plane; height is applied separately below.
        desiredDirection.y = 0;
        desiredDirection = desiredDirection.normalized;

        Vector3 toPoiDirection;
        Vector3 basePoiPosition = poi.transform.position;


        float hOffsetResult = this.heightOffset;
        float dOffsetResult = distanceOffset;
        // While a switch is running, height offset, distance offset and the followed position are
        // blended from their captured values. E.g. duration 1 and dt 0.1: the first frame leaves
        // switchTime 0.9, so the parameter is 0.1.
        if (switchTime > dt)
        {
            switchTime -= dt;
            float parameter = 1 - (switchTime / switchDuration);
            hOffsetResult = Mathf.Lerp(heightOffsetPrev, this.heightOffset, parameter);

            basePoiPosition = Vector3.Lerp(poiPrev.transform.position, basePoiPosition, parameter);
            dOffsetResult = Mathf.Lerp(distanceOffsetPrev, distanceOffset, parameter);
        }

        // Stack animations add on top of the possibly blended base offsets, and each stack
        // advances once per frame here.
        hOffsetResult += Delta(heightOffset_c, dt);
        dOffsetResult += Delta(distanceOffset_c, dt);

        if (instantSwitch)
        {
            toPoiDirection = desiredDirection;
            instantSwitch = false;
        }
        else if (instantRotation)
        {
            // With a zero speed and no switch blend in progress, the direction snaps each frame.
            if (instantRotationSpeed < Mathf.Epsilon && switchTime < dt)
            {
                toPoiDirection = desiredDirection;                
            }
            else
            {
                Quaternion desiredR = Quaternion.LookRotation(desiredDirection);
                Vector3 prevAngle = controlled.transform.forward;
                prevAngle.y = 0;
                Quaternion currentR = Quaternion.LookRotation(prevAngle.normalized);
                // Remaining yaw between the camera's flattened forward and the desired direction,
                // in degrees.
                float angle = Quaternion.Angle(currentR, desiredR);
                if (angle < Mathf.Epsilon)
                {
                    toPoiDirection = desiredDirection;
                }
                else if (switchTime > dt)
                {
                    float param = 1 - (switchTime / switchDuration);
                    // During a switch the turn follows the same time parameter as the position
                    // blend, starting from the rotation captured in SetSecondPOI.
                    toPoiDirection = Quaternion.Lerp(rotationPrev, desiredR, param) * Vector3.forward;
                }
                else
                {
                    // The allowed turn this frame is SpeedIncrease's speed times dt, expressed as
                    // a fraction of the remaining angle and capped at 1. E.g. 90 deg/s over 0.02 s
                    // is 1.8 degrees, so a 30 degree gap moves 6 percent.
                    float speedUp = increase.Update(angle, dt, instantRotationSpeed) * dt;
                    toPoiDirection = Quaternion.Lerp(currentR, desiredR, Mathf.Min(speedUp / angle, 1)) * Vector3.forward;
                }
            }
        }
        else
        {
            // Default path: AcceleratedRotation turns the current forward toward the desired
            // direction over dt, and the result is normalised.
            toPoiDirection = rotation.Calculate(controlled.transform.forward, desiredDirection, dt).normalized;
        }

        // The camera sits behind the followed point at curve distance plus offset. E.g. a point at
        // the origin, direction +Z, distance 5 and offset 1 puts it at z = -6. Its height is the
        // look-at height plus the curve height and the height offset.
        Vector3 newPosition = basePoiPosition - toPoiDirection * (resultDistance + dOffsetResult);
        Vector3 lookPosition = basePoiPosition;
        lookPosition.y += resultPoiYOffset + poiYOffsetOffset;
        newPosition.y = lookPosition.y + resultHeightOffset + hOffsetResult;


        controlled.position = newPosition;
        // LookAt runs before the shaker, so shake offsets and rotations are added to the aimed
        // pose.
        controlled.LookAt(lookPosition);

        _cameraShaker.Update(controlled, dt, resultShakeFactor, resultShakeAngleHorzSpeed, resultShakeAngleVertSpeed,
                             resultShakeAngleHorzMax, resultShakeAngleVertMax, resultShakeLength);

        // The field of view is written only when the blended curve gives a positive value;
        // otherwise the camera's current value stays.
        if (controlledCam != null && resultFov > Mathf.Epsilon)
        {
            controlledCam.fieldOfView = resultFov;
        }
    }
    /// <summary>
    /// Retargets control to another camera and returns the previously controlled Camera so the
    /// caller can restore it.
    /// </summary>
    public override Camera SubstituteCamera(Camera cam)
    {
        Camera prev = controlledCam;
        controlled = cam.transform;
        controlledCam = cam;
        return prev;
    }
    /// <summary>
    /// Records the final pose and field of view after this frame's updates; these values back
    /// PrevPostion, PrevRotation and PrevFov.
    /// </summary>
    void LateUpdate()
    {
        _prevPostion = controlled.position;
        _prevRotation = controlled.rotation;
        Camera c = controlled.GetComponent<Camera>();
        if (c)
        {
            _prevFov = c.fieldOfView;
        }
    }

    /// <summary>
    /// Random wobble added to the camera. Each of two angles moves back and forth between random
    /// targets, then becomes a position offset and two rotations.
    /// </summary>
    class CameraShaker
    {
        float _cameraShakeAngleHorz;
        float _cameraShakeAngleHorzDesired;

        float _cameraShakeAngleVert;
        float _cameraShakeAngleVertDesired;


        public void Update(Transform targetTransform, float deltaTime, float shakeFactor,
                           float shakeAngleHorzSpeed, float shakeAngleVertSpeed,
                           float shakeAngleHorzMax, float shakeAngleVertMax,
                           float shakeLength)
        {

            // Horizontal and vertical angles advance independently, each with its own speed and
            // maximum.
            ProcessShakeAngleAnimation(deltaTime, shakeFactor, shakeAngleHorzSpeed, shakeAngleHorzMax, ref _cameraShakeAngleHorz, ref _cameraShakeAngleHorzDesired);
            ProcessShakeAngleAnimation(deltaTime, shakeFactor, shakeAngleVertSpeed, shakeAngleVertMax, ref _cameraShakeAngleVert, ref _cameraShakeAngleVertDesired);

            // The horizontal angle shifts the camera sideways and the vertical angle shifts it
            // forward or back. The height offset is the product of both (1 - cos) terms, so it
            // stays near zero unless both angles are large.
            Vector3 offset = new Vector3(
                shakeLength * Mathf.Sin(_cameraShakeAngleHorz * 0.017453292f),
                shakeLength * (1 - Mathf.Cos(_cameraShakeAngleHorz * 0.017453292f)) * (1 - Mathf.Cos(_cameraShakeAngleVert * 0.017453292f)),
                shakeLength * Mathf.Sin(_cameraShakeAngleVert * 0.017453292f)
            );

            targetTransform.position += offset;

            // Rotates by the horizontal angle about the transform's forward vector and by the
            // vertical angle about its right vector.
            targetTransform.Rotate(targetTransform.forward, _cameraShakeAngleHorz);
            targetTransform.Rotate(targetTransform.right, _cameraShakeAngleVert);
        }

        /// <summary>
        /// Moves shakeAngle toward its target at factor * angleSpeed per second. On reaching it,
        /// the angle snaps and a new target is drawn on the other side of zero, up to angleMax *
        /// factor. E.g. factor 1, speed 7 and dt 0.1 move it 0.7 per frame. With factor 0 the angle
        /// stops moving and new targets collapse to 0.
        /// </summary>
        static void ProcessShakeAngleAnimation(float deltaTime, float factor, float angleSpeed, float angleMax, ref float shakeAngle, ref float shakeAngleDesired)
        {
            if (shakeAngle > shakeAngleDesired)
            {
                shakeAngle -= factor * angleSpeed * deltaTime;
                if (shakeAngle < shakeAngleDesired)
                {
                    shakeAngle = shakeAngleDesired;
                    shakeAngleDesired = UnityEngine.Random.Range(0, angleMax * factor);
                }
            }
            else
            {
                shakeAngle += factor * angleSpeed * deltaTime;
                if (shakeAngle > shakeAngleDesired)
                {
                    shakeAngle = shakeAngleDesired;
                    shakeAngleDesired = UnityEngine.Random.Range(-angleMax * factor, 0);
                }
            }
        }
    }
}
