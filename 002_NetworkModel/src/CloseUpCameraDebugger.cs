/*
 * Simulates two cars driving along X so the close-up camera can be tested in the editor, and
 * passes the timing data to the camera through a bridge object. When `play` is ticked, the first
 * frame puts frontPoint1 and frontPoint2 at their start positions and loads the start speeds.
 * After that, each frame advances a private clock from real elapsed time multiplied by a time
 * scale that the camera can set. It then moves both points by speed times that step and applies
 * each car's acceleration. Once timeBeforeFinish plus timeAfterFinish of scaled time has passed,
 * it stops, and it restarts on the next frame when `loop` is set. The bridge reads the debugger's
 * private fields on every access, so it always reports the latest frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CloseUpCameraDebugger : MonoBehaviour
{
    [SerializeField]
    private bool play;

    [SerializeField]
    private bool loop;

    [SerializeField]
    private float car1_StartSpeed;

    [SerializeField]
    private float car1_Accel;

    [SerializeField]
    private float car2_StartSpeed;

    [SerializeField]
    private float car2_Accel;

    [SerializeField]
    private float cars_DeltaPosition;

    [SerializeField]
    private float timeBeforeFinish;

    [SerializeField]
    private float timeAfterFinish;

    /// <summary>
    /// Disabled means that the next frame with `play` set does a full reset before the car
    /// simulation starts moving.
    /// </summary>
    private enum State
    {
        Playing,
        Disabled
    }

    /// <summary>
    /// Holds a reference to the debugger and reads its fields on every access. A value written to
    /// timeScale changes the deltaTime that the debugger computes on its next frame.
    /// </summary>
    class CloseUpCameraDataBridge : SplineDrivenCameraController.ICloseUpCameraDataBridge
    {
        CloseUpCameraDebugger _parent;

        public CloseUpCameraDataBridge(CloseUpCameraDebugger parent)
        {
            _parent = parent;
        }

        public float timeBeforeFinish
        {
            get
            {
                // Counts down in scaled time. For example, with timeBeforeFinish 5 and _time 2
                // this returns 3. It goes negative during the timeAfterFinish phase.
                return _parent.timeBeforeFinish - _parent._time;
            }
        }

        public float deltaTime
        {
            get
            {
                return _parent._deltaTime;
            }
        }

        public float timeScale
        {
            set
            {
                _parent._timeScale = value;
            }
        }

        public float deltaTimeReal
        {
            get
            {
                return _parent._deltaTimeReal;
            }
        }

        public float car1_speedKMH
        {
            get
            {
                // Returns the simulated speed of the first car exactly as stored, with no unit
                // conversion.
                return _parent._car1_Speed;
            }
        }

        public Vector3 car1_frontPointPosition
        {
            get
            {
                return _parent._cameraController.frontPoint1.position;
            }
        }

        public void Update() { }
    }

    private float _time;
    private float _deltaTime;
    private float _deltaTimeReal;
    private SplineDrivenCameraController _cameraController;
    private float _car1_Speed;
    private float _car2_Speed;
    private float _prevTimeStamp;
    private float _timeScale = 1f;
    private State _state = State.Disabled;

    /// <summary>
    /// Each call creates a new bridge bound to this debugger.
    /// </summary>
    public SplineDrivenCameraController.ICloseUpCameraDataBridge DebuggerCloseUpCameraDataBridge()
    {
        return new CloseUpCameraDataBridge(this);
    }

    /// <summary>
    /// Reflects the inspector flag, not _state, so it is already true on the frame where the reset
    /// runs.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            return play;
        }
    }

    private void Awake()
    {
        // Requires a SplineDrivenCameraController on the same GameObject, because every frame
        // writes its front points.
        _cameraController = GetComponent<SplineDrivenCameraController>();
    }

    private void Update()
    {
        // Clearing `play` drops the state at once, so ticking it again starts over from the reset.
        if (!play)
        {
            _state = State.Disabled;
            return;
        }

        if (_state == State.Disabled)
        {
            _state = State.Playing;
            _time = 0f;
            _deltaTime = 0f;
            _timeScale = 1f;
            // Timing uses realtimeSinceStartup rather than Time.deltaTime, so _timeScale is the
            // only thing that speeds up or slows down the simulation.
            _prevTimeStamp = Time.realtimeSinceStartup;
            // Car 1 starts cars_DeltaPosition ahead of car 2. For example, a delta of 5 puts car 1
            // at x = -295 and car 2 at x = -300.
            _cameraController.frontPoint1.position = SetVectorX(_cameraController.frontPoint1.position, -300f + cars_DeltaPosition);
            _cameraController.frontPoint2.position = SetVectorX(_cameraController.frontPoint2.position, -300f);
            _car1_Speed = car1_StartSpeed;
            _car2_Speed = car2_StartSpeed;
        }
        else if (_state == State.Playing)
        {
            float nowTimeStamp = Time.realtimeSinceStartup;
            _deltaTimeReal = nowTimeStamp - _prevTimeStamp;
            // For example, a real step of 0.02 s with _timeScale 0.5 gives a simulated step of
            // 0.01 s.
            _deltaTime = _deltaTimeReal * _timeScale;
            _time += _deltaTime;
            _prevTimeStamp = nowTimeStamp;

            // Positions advance with the speed from before this frame's acceleration is applied.
            _cameraController.frontPoint1.position = SetVectorX(_cameraController.frontPoint1.position, _cameraController.frontPoint1.position.x + _car1_Speed * _deltaTime);
            _cameraController.frontPoint2.position = SetVectorX(_cameraController.frontPoint2.position, _cameraController.frontPoint2.position.x + _car2_Speed * _deltaTime);

            _car1_Speed += car1_Accel * _deltaTime;
            _car2_Speed += car2_Accel * _deltaTime;

            // For example, with timeBeforeFinish 3 and timeAfterFinish 2, the run ends after 5 s
            // of scaled time.
            if (_time >= timeBeforeFinish + timeAfterFinish)
            {
                _deltaTime = 0f;
                _timeScale = 1f;
                _state = State.Disabled;
                // Copying loop into play makes the next frame reset and replay the run when
                // looping, and stop otherwise.
                play = loop;
            }
        }
    }

    private Vector3 SetVectorX(Vector3 vec, float val)
    {
        return new Vector3(val, vec.y, vec.z);
    }
}
