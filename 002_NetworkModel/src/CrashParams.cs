/*
 * Holds the tunable crash values that CrashController reads in Start and every frame, exposed as
 * read-only properties over serialized fields.
 */
using UnityEngine;

[System.Serializable]
public class CrashParams
{
    /// <summary>
    /// Explosion forces are multiplied by the impact speed, while ForceOther and ForcePlayer
    /// multiply the relative velocity vector for the impulses.
    /// </summary>
    [SerializeField] private float _expForceOther = 3000f;
    [SerializeField] private float _expForcePlayer = 4000f;
    [SerializeField] private float _forceOther = 400f;
    [SerializeField] private float _forcePlayer = 800f;

    // Transition data
    [SerializeField] private AnimationCurve _timeScaleCurve;
    /// <summary>
    /// The time scale, FOV and effect curves are evaluated against CrashController's elapsed
    /// real-time seconds.
    /// </summary>
    [SerializeField] private AnimationCurve _fovCurve;
    [SerializeField] private float _fov = 30f;
    /// <summary>
    /// EffectCurve blends from the effect values below at 0 to the captured original values at 1.
    /// </summary>
    [SerializeField] private AnimationCurve _effectCurve;
    [SerializeField] private Color _effectColor = new Color(1f, 1f, 1f, 0.75f);
    [SerializeField] private float _effectBloomThreshold = 0.5f;
    [SerializeField] private float _effectBloomIntensity = 5f;
    [SerializeField] private float _effectHdrGamma = 0.25f;
    [SerializeField] private float _vignetteStartRadius;
    [SerializeField] private float _vignetteEndRadius = 1.5f;
    [SerializeField] private Color _vignetteColor;
    /// <summary>
    /// Seconds of real time before the death phase starts; DeathCurve is evaluated on the time
    /// since then, blending toward the death values.
    /// </summary>
    [SerializeField] private float _deathTime = 4f;
    [SerializeField] private float _headLeanAngle = 30f;
    [SerializeField] private AnimationCurve _deathCurve;
    [SerializeField] private Color _deathColor = new Color(1f, 0.7f, 0.7f, 0.6f);
    [SerializeField] private float _deathBloomThreshold;
    [SerializeField] private float _deathBloomIntensity = 5f;
    [SerializeField] private float _deathHdrGamma = 0.75f;

    public float ExpForceOther => _expForceOther;
    public float ExpForcePlayer => _expForcePlayer;
    public float ForceOther => _forceOther;
    public float ForcePlayer => _forcePlayer;
    public AnimationCurve TimeScaleCurve => _timeScaleCurve;
    public AnimationCurve FovCurve => _fovCurve;
    public float Fov => _fov;
    public AnimationCurve EffectCurve => _effectCurve;
    public Color EffectColor => _effectColor;
    public float EffectBloomIntensity => _effectBloomIntensity;
    public float EffectBloomThreshold => _effectBloomThreshold;
    public float EffectHdrGamma => _effectHdrGamma;
    /// <summary>
    /// The Begin and Expand vignette properties read the start and end radius fields.
    /// </summary>
    public float VignetteBeginRadius => _vignetteStartRadius;
    public float VignetteExpandRadius => _vignetteEndRadius;
    public Color VignetteColor => _vignetteColor;
    public AnimationCurve DeathCurve => _deathCurve;
    public float HeadLeanAngle => _headLeanAngle;
    public float DeathTime => _deathTime;
    public Color DeathColor => _deathColor;
    public float DeathBloomThreshold => _deathBloomThreshold;
    public float DeathBloomIntensity => _deathBloomIntensity;
    public float DeathHdrGamma => _deathHdrGamma;
}
