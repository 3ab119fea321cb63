/*
 * Runs the slow-motion crash sequence for one player car: when a collision is set it pushes the
 * car and the object it hit apart and throws pooled debris, then drives the camera and blends
 * post-processing from a crash flash back toward the original look. After DeathTime it lets this
 * object fall with a tilted view and blends toward the death colors. A static pool built by Warmup
 * holds one or two debris sets, and each crash takes one through Allocate inside
 * GenerateFragments. Create instantiates the prefab; Collision must be assigned before Start,
 * which reads it once, and Update advances _elapsed in real time and evaluates every CrashParams
 * curve against it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrashController : MonoBehaviour
{
    // Utils
    private PostProcessor _postProcessor;
    private CarDragRace _playerCar;
    private FixedCamera _fixedCamera;

    // Link
    [SerializeField]
    private CrashParams _crashParams;
    [SerializeField]
    private CrashFragmentsParams _crashFragmentsParams;

    // Resolve from data
    public string playerName = "player"; //for mp
    [SerializeField] private List<CarSound.AudioClipExt> crashSounds = new List<CarSound.AudioClipExt>();
    [SerializeField] private float carSoundsFade = 0.2f;
    // Runtime
    private float _elapsed;
    /// <summary>
    /// FOV of the follower camera when the crash started; Update eases back toward it and derives
    /// the camera distance from it.
    /// </summary>
    private float _followerCameraFov;
    /// <summary>
    /// Offset from car to camera at the start; its y keeps the camera's height above the car during
    /// the first phase.
    /// </summary>
    private Vector3 _ralativePosition;
    private float _distance;
    /// <summary>
    /// Starting field of view, taken from the fixed camera's previous frame or from the top camera.
    /// </summary>
    private float _fov;
    private Collision _collision;
    private Color _color;
    private float _bloomIntensity;
    private float _bloomThreshold;
    private float _hdrGamma;
    /// <summary>
    /// Sideways tilt added to the camera's up vector during the death phase, moving toward
    /// _headLeanTarget.
    /// </summary>
    private Vector3 _headLean;
    private Vector3 _headLeanTarget;
    /// <summary>
    /// These snapshot the post-processing at the moment the death phase starts and serve as the
    /// start of its blend.
    /// </summary>
    private Color _deathColor;
    private float _deathBloomThreshold;
    private float _deathBloomIntensity;
    private float _deathHdrGamma;

    /// <summary>
    /// Means of the contact points and normals, built in Start.
    /// </summary>
    private Vector3 _collisionPosition;
    private Vector3 _collisionNormal;
    private float _vignetteBeginRadius;
    private float _vignetteExpandRadius;
    private Color _vignetteColor;

    private Rigidbody _rigidbody;
    /// <summary>
    /// Holds the follower camera, not this object's camera; Update animates its FOV.
    /// </summary>
    private Camera crashCamera;

    //#################################################################

    #region cache
    private class CrashControllerCache
    {
        public GameObject root;
        public List<GameObject> fragments = new List<GameObject>();
        public List<GameObject> paints = new List<GameObject>();
        public List<GameObject> sparkles = new List<GameObject>();
        public List<Material> paintsMaterials = new List<Material>();
    }

    /// <summary>
    /// Debris sets built by Warmup; Allocate removes one per crash and nothing puts it back.
    /// </summary>
    private static List<CrashControllerCache> _cache = new List<CrashControllerCache>();

    private static void ValidatePrefab()
    {
        if(prefab == null)
        {
            prefab = ResourcesLoader.Load<GameObject>("CrashController");
        }
    }

    /// <summary>
    /// Loaded lazily by ValidatePrefab and dropped by Cleanup; Create and Warmup both go through
    /// it.
    /// </summary>
    private static GameObject prefab = null;

	public static CrashController Create()
	{
        ValidatePrefab();

        var go = Instantiate(prefab);
        go.name = "__CrashController";
        return go.GetComponent<CrashController>();
    }

    /// <summary>
    /// Builds one debris set per screen, two in split screen, each under its own inactive Fragments
    /// root with every piece inactive, so a crash only has to position and enable them. Scales are
    /// multiplied per axis by a random point inside a sphere of radius spread, so each factor lies
    /// between -spread and spread.
    /// </summary>
    public static void Warmup(bool isSplitScreen)
    {
        ValidatePrefab();

        var _crashFragmentsParams = prefab.GetComponent<CrashController>()._crashFragmentsParams;

        int multi = isSplitScreen ? 2 : 1;
        for (var i = 0; i < multi; i++)
        {
            var cache = new CrashControllerCache();
            cache.root = new GameObject("Fragments");
            for (int j = 0; j < _crashFragmentsParams.FragMaxCount; j++)
            {
                var fragment = Instantiate(_crashFragmentsParams.Fragments[UnityEngine.Random.Range(0, _crashFragmentsParams.Fragments.Length)]);
                fragment.transform.parent = cache.root.transform;
                var sc = UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.FragRandomScaleSpread;
                var scl = fragment.transform.localScale;
                scl.x *= sc.x;
                scl.y *= sc.y;
                scl.z *= sc.z;
                fragment.transform.localScale = scl;
                fragment.SetActive(false);

                cache.fragments.Add(fragment);
            }

            //Paints
            Dictionary<Material, Material> paintCache = new Dictionary<Material, Material>();
            // One cloned material per distinct source material, so all paint pieces sharing a
            // source also share the clone that GenerateFragments recolors, and the source assets
            // stay untouched.
            for (int j = 0; j < _crashFragmentsParams.Paints.Length; j++)
            {
                var mat = _crashFragmentsParams.Paints[j].GetComponent<MeshRenderer>().sharedMaterial;
                var newMat = Instantiate(mat);
                if(!paintCache.ContainsKey(mat))
                {
                    paintCache.Add(mat, newMat);
                    cache.paintsMaterials.Add(newMat);
                }
            }

            for (int j = 0; j < _crashFragmentsParams.PaintsMaxCount; j++)
            {
                var paint = Instantiate(_crashFragmentsParams.Paints[UnityEngine.Random.Range(0, _crashFragmentsParams.Paints.Length)]);
                // The new instance still references the source material, which is the key into
                // paintCache.
                paint.GetComponent<Renderer>().sharedMaterial = paintCache[paint.GetComponent<Renderer>().sharedMaterial];
                paint.transform.parent = cache.root.transform;
                var sc = UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.PaintsRandomScaleSpread;
                var scl = paint.transform.localScale;
                scl.x *= sc.x * 3.5f;
                scl.y *= sc.y * 3.5f;
                scl.z *= sc.z * 3.5f;
                paint.transform.localScale = scl;
                paint.SetActive(false);

                cache.paints.Add(paint);
            }

            for (int j = 0; j < _crashFragmentsParams.SparklesMaxCount; j++)
            {
                var sparkle = Instantiate(_crashFragmentsParams.Sparkles[UnityEngine.Random.Range(0, _crashFragmentsParams.Sparkles.Length)]);
                sparkle.transform.parent = cache.root.transform;
                var sc = UnityEngine.Random.insideUnitSphere * _crashFragmentsParams.SparklesRandomScaleSpread;
                var scl = sparkle.transform.localScale;
                scl.x *= sc.x;
                scl.y *= sc.y;
                scl.z *= sc.z;
                sparkle.transform.localScale = scl;
                sparkle.SetActive(false);

                cache.sparkles.Add(sparkle);
            }

            // The root stays inactive until GenerateFragments enables it.
            cache.root.SetActive(false);

            _cache.Add(cache);
        }
    }

    /// <summary>
    /// Takes the first unused set; Warmup must have left one, since indexing an empty list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static CrashControllerCache Allocate()
    {
        var ret = _cache[0];
        _cache.Remove(ret);
        return ret;
    }
    #endregion

    /// <summary>
    /// Forgets the prefab and the pool without destroying the pooled objects; Warmup must run again
    /// before the next crash.
    /// </summary>
    public static void Cleanup()
    {
        prefab = null;
        _cache.Clear();
    }

	/// <summary>
	/// Start calls this, so _playerCar and _fixedCamera are replaced by the lookup for playerName
	/// even if Car or CameraController set them earlier.
	/// </summary>
	private void ResolveDependencies()
    {
        _postProcessor = PostProcessor.instance;
        _playerCar = CarDragRace.holder.Resolve(playerName);
        _fixedCamera = FixedCamera.holder.Resolve(playerName);
    }

    public Collision Collision
    {
        get { return _collision; }
        set { _collision = value; }
    }

    public FixedCamera CameraController
    {
        get { return _fixedCamera; }
        set { _fixedCamera = value; }
    }

    public CarDragRace Car
    {
        set { _playerCar = value; }
    }

    /// <summary>
    /// Outside split screen the music fades out over carSoundsFade; the crash clip plays on a new
    /// AudioSource placed at the car's origin as its child, so it moves with the car.
    /// </summary>
    private void SoundsOnCrash()
    {
        if (!Settings.SplitScreen)
        {
            var player = MusicPlayer.Instance;
            player.longCarFadeOut = carSoundsFade;
            player.FadeOut(true);
        }

        if (Settings.Instance.soundEnabled)
        {
            if (crashSounds.Count > 0)
            {
                var sound = crashSounds[Random.Range(0, crashSounds.Count)];
                var src = new GameObject("CrashSound").AddComponent<AudioSource>();
                src.transform.parent = _playerCar.transform;
                src.transform.localPosition = Vector3.zero;
                sound.Apply(src, 1, 1);
                src.Play();
            }
        }
    }

	private void Start()
    {
        ResolveDependencies();

        _rigidbody = GetComponent<Rigidbody>();

        SoundsOnCrash();

        // Without a collision no forces or debris are produced and only the camera and
        // post-processing sequence runs.
        if (_collision != null)
        {
            // Calculate collision data
            for (int i = _collision.contacts.Length - 1; i >= 0; i--)
            {
                var it = _collision.contacts[i];
                _collisionPosition += it.point;
                _collisionNormal += it.normal;
            }

            // Sums are divided by the contact count to give the mean point and normal; loop order
            // does not affect them.
            _collisionPosition /= _collision.contacts.Length;
            _collisionNormal /= _collision.contacts.Length;

            // Apply forces
            var trafficCar = _collision.gameObject.GetComponent<TrafficAgent>();
            var rearrange = _collision.gameObject.GetComponent<RearrangeController>();
            if (rearrange != null)
            {
                rearrange.StopController();
            }
            // When the other object is a traffic car its own velocity is subtracted. Example:
            // relative velocity (0,0,30) and traffic velocity (0,0,10) give (0,0,20).
            var relativeVelocity = trafficCar == null
              ? _collision.relativeVelocity
              : _collision.relativeVelocity - trafficCar.velocity;
            if (_collision.rigidbody)
            {
                // The other body is made non-kinematic first because kinematic bodies ignore added
                // forces; it then gets an impulse along the relative velocity and an explosion of
                // radius 3 centered up to one unit from the contact point.
                _collision.rigidbody.isKinematic = false;
                _collision.rigidbody.AddForceAtPosition(relativeVelocity * _crashParams.ForceOther,
                    _collision.transform.position, ForceMode.Impulse);
                _collision.rigidbody.AddExplosionForce(
                    relativeVelocity.magnitude * _crashParams.ExpForceOther,
                    _collisionPosition + Random.insideUnitSphere, 3);

                if (trafficCar != null)
                {
                    trafficCar.CrashForceApplied();
                }
            }
            // The player car receives the opposite impulse, scaled by ForcePlayer instead of
            // ForceOther.
            _playerCar.rigidbody.AddForceAtPosition(-relativeVelocity * _crashParams.ForcePlayer,
                _playerCar.transform.position, ForceMode.Impulse);
            _playerCar.rigidbody.AddExplosionForce(
                relativeVelocity.magnitude * _crashParams.ExpForcePlayer,
                _collisionPosition + Random.insideUnitSphere, 3);

            GenerateFragments();
        }

        // The time scale is set on the first frame too, using the curve's value at zero elapsed.
        SloMoManager.Set(this, _crashParams.TimeScaleCurve.Evaluate(_elapsed));

        // With no fixed camera the starting pose comes from the top camera; otherwise from the
        // fixed camera's previous position, rotation and FOV.
        Camera followerCamera = null;
        // Set up follower relative position
        if (_fixedCamera == null)
        {
            followerCamera = CamerasStack.Top();
            _ralativePosition = followerCamera.transform.position - _playerCar.transform.position;
            _distance = _ralativePosition.magnitude;
            transform.rotation = followerCamera.transform.rotation;
            _fov = followerCamera.fieldOfView;
        }
        else
        {
            followerCamera = _fixedCamera.controlled.GetComponent<Camera>();
            _ralativePosition = _fixedCamera.PrevPostion - _playerCar.transform.position;
            _distance = _ralativePosition.magnitude;
            transform.rotation = _fixedCamera.PrevRotation;
            _fov = _fixedCamera.PrevFov;
        }

        // The local crashCamera is this object's Camera while the field receives the follower
        // camera; the fixed camera is given this object's camera through SubstituteCamera, and the
        // follower takes this camera's near clip plane.
        var crashCamera = GetComponent<Camera>();
        var crashCameraNcp = crashCamera.nearClipPlane;
        _followerCameraFov = followerCamera.fieldOfView;

        this.crashCamera = followerCamera;
        followerCamera = crashCamera;

        if (_fixedCamera != null)
        {
            _fixedCamera.SubstituteCamera(followerCamera);
        }

        this.crashCamera.nearClipPlane = crashCameraNcp;

        // Cache post process values
        _postProcessor.SelectActiveContext(_playerCar.playerCarId);
        // Original values for this player's post-process context, the end points of the
        // first-phase blend.
        _color = _postProcessor.Colorize;
        _bloomIntensity = _postProcessor.BloomIntensity;
        _bloomThreshold = _postProcessor.BloomThreshold;
        _hdrGamma = _postProcessor.HdrGamma;
        _vignetteBeginRadius = _postProcessor.VignetteBeginRadius;
        _vignetteExpandRadius = _postProcessor.VignetteExpandRadius;
        _vignetteColor = _postProcessor.VignetteColor;

        if(!Settings.SplitScreen)
        {
            ScreenController.instance.HideAllScreens();
        }
    }

    private void OnDisable()
    {
        // Reset is keyed by this object, the same key Set uses in Start and Update.
        SloMoManager.Reset(this);
    }

    private void Update()
    {
        // Skipped while time is stopped, which also keeps the division by Time.timeScale at the
        // end from dividing by zero.
        if (Time.timeScale == 0)
        {
            return;
        }

        // Transition
        SloMoManager.Set(this, _crashParams.TimeScaleCurve.Evaluate(_elapsed));
        transform.LookAt(_playerCar.transform);
        var effectT = _crashParams.EffectCurve.Evaluate(_elapsed);
        var fovT = _crashParams.FovCurve.Evaluate(_elapsed);
        // The FOV starts at CrashParams.Fov when fovT is 0 and reaches the inner value at 1; Lerp
        // clamps _elapsed, so the inner value moves from _fov to the follower FOV over the first
        // second. Example: Fov 30, both other FOVs 60, fovT 0.5 gives 45.
        crashCamera.fieldOfView =
            Mathf.Lerp(
                _crashParams.Fov,
                Mathf.Lerp(_fov, _followerCameraFov, _elapsed), fovT);
        // Distance grows as the FOV narrows, keeping the car about the same size on screen.
        // Example: start distance 5 and follower FOV 60 at a current FOV of 30 give 10.
        var dist = _distance * (_followerCameraFov / crashCamera.fieldOfView);
        var pos = _playerCar.transform.position + -transform.forward * dist;
        var offset = pos - _playerCar.transform.position;
        // Height is corrected so the camera stays _ralativePosition.y above the car instead of
        // rising or sinking with the backward direction.
        pos.y += _ralativePosition.y - offset.y;
        _postProcessor.SelectActiveContext(_playerCar.playerCarId);
        // First phase: EffectCurve at 0 shows the full crash effect from CrashParams and at 1 the
        // original values captured in Start.
        if (_elapsed < _crashParams.DeathTime)
        {
            _postProcessor.Colorize = Color.Lerp(_crashParams.EffectColor, _color, effectT);
            _postProcessor.BloomIntensity = Mathf.Lerp(_crashParams.EffectBloomIntensity, _bloomIntensity, effectT);
            _postProcessor.BloomThreshold = Mathf.Lerp(_crashParams.EffectBloomThreshold, _bloomThreshold, effectT);
            _postProcessor.HdrGamma = Mathf.Lerp(_crashParams.EffectHdrGamma, _hdrGamma, effectT);
            _postProcessor.VignetteBeginRadius = Mathf.Lerp(_crashParams.VignetteBeginRadius, _vignetteBeginRadius, effectT);
            _postProcessor.VignetteExpandRadius = Mathf.Lerp(_crashParams.VignetteExpandRadius, _vignetteExpandRadius, effectT);
            _postProcessor.VignetteColor = Color.Lerp(_crashParams.VignetteColor, _vignetteColor, effectT);
        }
        else
        {
            // Runs once, since clearing isKinematic makes later frames skip it. The body then
            // falls under gravity with X and Z frozen, the lean target points left or right by a
            // random sign at sin(HeadLeanAngle), and the current post-process values become the
            // start of the death blend.
            if (_rigidbody.isKinematic)
            {
                _rigidbody.isKinematic = false;
                _rigidbody.useGravity = true;
                _rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
                _headLeanTarget = transform.right * Mathf.Sin(Mathf.Deg2Rad * _crashParams.HeadLeanAngle) *
                                  (float)System.Math.Sign(Random.Range(-1f, 1f));
                _deathColor = _postProcessor.Colorize;
                _deathBloomThreshold = _postProcessor.BloomThreshold;
                _deathBloomIntensity = _postProcessor.BloomIntensity;
                _deathHdrGamma = _postProcessor.HdrGamma;
            }

            // The death curve is evaluated on seconds since DeathTime, so it starts at zero when
            // this phase begins.
            var t = _elapsed - _crashParams.DeathTime;
            var f = _crashParams.DeathCurve.Evaluate(t);
            // Height is left to the falling rigidbody in this phase.
            pos.y = transform.position.y;
            // Calculate lean
            _headLean = Vector3.Lerp(Vector3.zero, _headLeanTarget, f);
            transform.rotation = Quaternion.LookRotation(transform.forward, transform.up + _headLean);
            _postProcessor.Colorize = Color.Lerp(_deathColor, _crashParams.DeathColor, f);
            _postProcessor.BloomIntensity = Mathf.Lerp(_deathBloomIntensity, _crashParams.DeathBloomIntensity, f);
            _postProcessor.BloomThreshold = Mathf.Lerp(_deathBloomThreshold, _crashParams.DeathBloomThreshold, f);
            _postProcessor.HdrGamma = Mathf.Lerp(_deathHdrGamma, _crashParams.DeathHdrGamma, f);
        }

        // Position is written only when a fixed camera exists; without one this script changes
        // only rotation and FOV.
        if (_fixedCamera != null)
        {
            transform.position = pos;
        }
        // deltaTime is already scaled by timeScale, so dividing restores real time and the curves
        // keep their pace during slow motion. Example: timeScale 0.25 and deltaTime 0.005 add
        // 0.02.
        _elapsed += Time.deltaTime / Time.timeScale;
    }

    private void GenerateFragments()
    {
        // Each crash consumes one pooled set, and pieces are always taken from the start of its
        // lists.
        var cached = Allocate();

        // Power is log10 of the impact speed minus one, floored at zero. Example: 50 gives about
        // 0.70 and 200 about 1.30, while 10 or less gives 0, so no pieces appear and the added
        // forces are zero.
        var power = Mathf.Log10(_collision.relativeVelocity.magnitude);
        power = Mathf.Max(1f, power) - 1f;

        // Above 100 units/s power exceeds 1, so each count is capped at the size of its pooled
        // list.
        var count = Mathf.Min(cached.fragments.Count, (int)(power * Random.Range(_crashFragmentsParams.FragMinCount, _crashFragmentsParams.FragMaxCount)));
        for (var i = 0; i < count; i++)
        {
            var fragment = cached.fragments[i];
            fragment.transform.position = _collisionPosition +
                                          Random.insideUnitSphere * _crashFragmentsParams.
                                          FragRandomPositionSpread;
            fragment.GetComponent<Rigidbody>()
                .AddExplosionForce(_crashFragmentsParams.FragAdditiveForce * power, _collisionPosition +
                                                                            Random.insideUnitSphere *
                                                                            _crashFragmentsParams.
                                                                                FragRandomPositionSpread, 2f);
            fragment.SetActive(true);
        }

        // All pooled paint materials take the door color of the player car's paint.
        var doorColor = _playerCar.GetComponent<CarVisual>().carPaint.Settings.Paint[CarPaintDetail.DOORS];

        for(int i = 0; i < cached.paintsMaterials.Count; i++)
        {
            cached.paintsMaterials[i].color = doorColor;
        }

        count = Mathf.Min(cached.paints.Count, (int)(power * Random.Range(_crashFragmentsParams.PaintsMinCount, _crashFragmentsParams.PaintsMaxCount)));
        for (var i = 0; i < count; i++)
        {
            var paint = cached.paints[i];
            paint.transform.position = _collisionPosition +
                                          Random.insideUnitSphere * _crashFragmentsParams.
                                          PaintsRandomPositionSpread;
            paint.GetComponent<Rigidbody>()
                .AddExplosionForce(_crashFragmentsParams.PaintsAdditiveForce * power, _collisionPosition +
                                                                            Random.insideUnitSphere *
                                                                            _crashFragmentsParams.
                                                                                PaintsRandomPositionSpread, 2f);
            paint.SetActive(true);
        }

        count = Mathf.Min(cached.sparkles.Count, (int)(power * Random.Range(_crashFragmentsParams.SparklesMinCount, _crashFragmentsParams.SparklesMaxCount)));
        for (var i = 0; i < count; i++)
        {
            var sparkle = cached.sparkles[i];
            sparkle.transform.position = _collisionPosition +
                                         Random.insideUnitSphere * _crashFragmentsParams.
                                             SparklesRandomPositionSpread;
            sparkle.GetComponent<Rigidbody>()
                .AddExplosionForce(_crashFragmentsParams.SparklesAdditiveForce * power, _collisionPosition +
                                                                                Random.insideUnitSphere *
                                                                                _crashFragmentsParams.
                                                                                    SparklesRandomPositionSpread,
                    2f);
            sparkle.SetActive(true);
        }

        // Enabling the root shows the enabled pieces; pieces beyond each count stay inactive.
        cached.root.SetActive(true);
    }
}
