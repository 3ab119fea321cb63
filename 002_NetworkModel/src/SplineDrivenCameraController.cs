using dependency;
using UnityEngine;

/// <summary>
/// Finish close-up: when requested, the camera leaves its race placement and slides along a path laid
/// out relative to the player's front point, looking between the two cars, while time slows around the
/// finish. Progress along the path, and the time scale, follow the player's time left to the finish.
/// </summary>
[ExecuteInEditMode]
public class SplineDrivenCameraController : DragRaceCameraController
{
    /// <summary>What the close-up reads from the race (or from the CloseUpCameraDebugger).</summary>
    public interface ICloseUpCameraDataBridge
    {
        /// <summary>Seconds until the player finishes; negative after the finish.</summary>
        float timeBeforeFinish { get; }
        float deltaTime { get; }
        float timeScale { set; }
        float deltaTimeReal { get; }
        float car1_speedKMH { get; }
        Vector3 car1_frontPointPosition { get; }
        void Update();
    }

    public Transform frontPoint1;
    public Transform frontPoint2;

    /// <summary>Camera path points, as offsets from the player's front point.</summary>
    public Vector3[] pathOffsets = { new Vector3(-3f, 1f, 6f), new Vector3(0f, 1.2f, 5f), new Vector3(4f, 1f, 3f) };
    /// <summary>Path progress 0..1 by time before finish (time runs from right to left).</summary>
    public AnimationCurve progressByTimeBeforeFinish = new AnimationCurve(new Keyframe { time = -1f, value = 1f }, new Keyframe { time = 2f, value = 0f });
    public AnimationCurve timeScaleByTimeBeforeFinish = new AnimationCurve(new Keyframe { time = -1f, value = 1f }, new Keyframe { time = 0f, value = 0.3f }, new Keyframe { time = 2f, value = 1f });
    /// <summary>The close-up ends this many seconds after the finish.</summary>
    public float timeAfterFinish = 1f;

    private GameObject _camera;
    private ICloseUpCameraDataBridge _bridge;
    private CloseUpCameraDebugger _debugger;

    /// <summary>Reads the race: the player's time to finish at its current speed, scaled frame time.</summary>
    private class RaceDataBridge : ICloseUpCameraDataBridge
    {
        private readonly SplineDrivenCameraController _owner;
        private readonly CarDragRace _car;
        private readonly TrackControl _track;

        public RaceDataBridge(SplineDrivenCameraController owner, CarDragRace car, TrackControl track)
        {
            _owner = owner;
            _car = car;
            _track = track;
        }

        public float timeBeforeFinish
        {
            get
            {
                float speed = Mathf.Max(_car.carX.speedMPS, 0.001f);
                return _track.DistanceToFinish(_car.obstacle) / speed;
            }
        }

        public float deltaTime => Time.deltaTime;
        public float deltaTimeReal => Time.unscaledDeltaTime;
        public float car1_speedKMH => _car.carX.speedKMH;
        public Vector3 car1_frontPointPosition => _car.frontPoint.position;

        public float timeScale
        {
            set { SloMoManager.Set(_owner, value); }
        }

        public void Update() { }
    }

    private CarDragRace _car1;

    private void Awake()
    {
        DependencyInjectionExt.RegisterDependency(this, string.Empty);
        _debugger = GetComponent<CloseUpCameraDebugger>();
        if (_camera == null && Camera.main != null)
            _camera = Camera.main.gameObject;
    }

    private void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }

    public override Camera SubstituteCamera(Camera cam)
    {
        Camera prev = _camera ? _camera.GetComponent<Camera>() : null;
        _camera = cam.gameObject;
        return prev;
    }

    public override void SetTrackPoints(CarDragRace car1, CarDragRace car2)
    {
        _car1 = car1;
        if (car1)
            frontPoint1 = car1.frontPoint;
        if (car2)
            frontPoint2 = car2.frontPoint;
    }

    public override void NotifyCloseUpCameraRequested(TrackControl trackControl)
    {
        if (_car1 == null || trackControl == null)
            return;
        _bridge = new RaceDataBridge(this, _car1, trackControl);
        enabled = true;
    }

    private void LateUpdate()
    {
        ICloseUpCameraDataBridge bridge = _debugger != null && _debugger.isPlaying ? _debugger.DebuggerCloseUpCameraDataBridge() : _bridge;
        if (bridge == null || _camera == null || frontPoint1 == null)
            return;

        bridge.Update();
        float left = bridge.timeBeforeFinish;
        if (left < -timeAfterFinish)
        {
            bridge.timeScale = 1f;
            if (bridge == _bridge)
            {
                SloMoManager.Reset(this);
                _bridge = null;
            }
            return;
        }

        bridge.timeScale = timeScaleByTimeBeforeFinish.Evaluate(left);
        Vector3 anchor = bridge.car1_frontPointPosition;
        _camera.transform.position = anchor + PathPoint(Mathf.Clamp01(progressByTimeBeforeFinish.Evaluate(left)));
        Vector3 look = frontPoint2 != null ? (frontPoint1.position + frontPoint2.position) * 0.5f : frontPoint1.position;
        _camera.transform.LookAt(look);
    }

    private Vector3 PathPoint(float t)
    {
        int n = pathOffsets.Length;
        if (n == 0)
            return Vector3.zero;
        if (n == 1)
            return pathOffsets[0];
        float f = t * (n - 1);
        int i = Mathf.Min((int)f, n - 2);
        return CutSceneCameraFlyover.CatmullRom(pathOffsets[Mathf.Max(i - 1, 0)], pathOffsets[i], pathOffsets[i + 1],
                                                 pathOffsets[Mathf.Min(i + 2, n - 1)], f - i);
    }
}
