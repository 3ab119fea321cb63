/*
 * Hands a player's view to a fixed camera when that player's car enters an activation trigger,
 * then turns that player's camera in yaw to follow the car until it swings too far. Start resolves
 * one context per player (two in split screen), records the camera's starting pose and its angle
 * to a reference point, disables the camera, and subscribes each car's trigger callback. OnTrigger
 * pushes the camera onto CamerasStack and arms the context. Update moves each context from
 * Oncoming to Follow to Disabled, and OnDeactivate, given to the stack, resets every context.
 */
using UnityEngine;

/// Camera that takes control when car enters the volume & returns it back when the car goes outside.
public class FinishCamera : MonoBehaviour {
    /// Point the camera is centred on
    public Transform referencePoint;
    /// When car enters the volume, control will be delegated to the camera.
    public Collider activationVolume;
    /// The managed camera.
    public Camera controlled;

    /// <summary>
    /// When set, a car on a different track shifts the player camera by the offset between its
    /// track and this spline.
    /// </summary>
    public CachedSpline referenceTrack;

    public string carName = "player";
    /// When the turn approaches, camera is focusing at the reference gameobject, but will be limited with the rotation.
    public float rotationLimit;

    public bool switchBack = true;
    [Tooltip("Camera will start to follow the track from the trigger border, then it aborbs the turn")]
    public bool followFromStart;

    internal Vector3 initialPosition;
    internal Quaternion initialRotation;
    internal Vector3 initialEuler;
    internal TrackControl tracks;

    internal Quaternion centralRotation;
    internal float initialAngle;

    /// <summary>
    /// One entry per player, indexed by the same id passed to CamerasStack and to the trigger
    /// callbacks.
    /// </summary>
    Context[] contexts;
    bool splitScheme = false;

    void Start() {
        if (Settings.SplitScreen) {
            contexts = new Context[2] {
                new Context { car = CarDragRace.holder.Resolve(Race.SplitPlayerNames[0]) },
                new Context { car = CarDragRace.holder.Resolve(Race.SplitPlayerNames[1]) }
            };
            splitScheme = true;
        } else {
            contexts = new Context[1] {
                new Context { car = CarDragRace.holder.Resolve(Race.SplitPlayerNames[0]) }
            };
        }

        if (!activationVolume) activationVolume = GetComponent<Collider>();
        if (controlled == null) controlled = gameObject.GetComponent<Camera>();
        // Returning here skips trigger registration, so every context stays Disabled.
        if (controlled == null) {
            Debug.Log("No camera in FinishCamera behaviour");
            return;
        }
        tracks = TrackControl.Instance;

        Vector3 refPosition;
        if (referencePoint) {
            refPosition = referencePoint.transform.position;
        } else {
            // Without a reference point, the track point nearest the camera serves as the centre.
            Vector3 dummy;
            var res = tracks.GetTrack(controlled.transform.position);
            tracks.GetPointOnTrack(res._2, res._1, out refPosition, out dummy);
        }

        initialRotation = controlled.transform.rotation;
        initialPosition = controlled.transform.position;
        centralRotation = Rotation(refPosition, controlled);
        initialEuler = initialRotation.eulerAngles;
        // Angle between the camera's starting view and the centre; Update uses it as the Oncoming
        // threshold.
        initialAngle = Quaternion.Angle(initialRotation, centralRotation);


        if (controlled) {
            controlled.enabled = false;
            var listener = controlled.GetComponent<AudioListener>();
            if (listener) listener.enabled = false; ;
        }

        contexts[0].car.SetupTriggerReaction(OnTrigger0);

        if (contexts.Length > 1) {
            contexts[1].car.SetupTriggerReaction(OnTrigger1);
        }
    }

    /// <summary>
    /// Each wrapper carries a player index, because the trigger callback only receives the
    /// collider.
    /// </summary>
    void OnTrigger0(Collider trigger) { OnTrigger(trigger, 0); }
    void OnTrigger1(Collider trigger) { OnTrigger(trigger, 1); }

    void OnTrigger(Collider trigger, int carId) {
        var context = contexts[carId];

        // Ignores other triggers and repeat hits while this player's context is already active.
        if (context.lookState != LookState.Disabled || trigger != activationVolume) return;

        CamerasStack.Push(controlled, carId, null, OnDeactivate, true);
        context.cam = Race.Instance.MainCameras[context.car.playerCarId];

        if (referenceTrack) {
            Vector3 carPosition;
            var res = tracks.GetTrackWithPos(context.car.transform.position, out carPosition);
            var sameTrack = (tracks.Track(res._1) == referenceTrack);
            if (!sameTrack) {
                Vector3 pointOnSpline = referenceTrack.GetPointOnSpline(context.car.transform.position);
                // Shifts the player camera by the gap between the car's track point and the
                // nearest reference spline point.
                context.cam.transform.position += carPosition - pointOnSpline;
            }
        }

        context.lookState = followFromStart ? LookState.Follow : LookState.Oncoming;
    }

    /// <summary>
    /// Resets every context, not only the one that triggered; only contexts that were given a
    /// camera pop the controlled camera.
    /// </summary>
    void OnDeactivate() {
        for (int index = 0; index < contexts.Length; index++) {
            var context = contexts[index];
            if (context.cam) CamerasStack.Pop(controlled, index);
            contexts[index].lookState = LookState.Disabled;
        }
    }


    Quaternion Rotation(Vector3 to, Camera cam) {
        return Quaternion.LookRotation(to - cam.transform.position, Vector3.up);
    }

    void Update() {
        for (int index = 0; index < contexts.Length; index++) {
            var context = contexts[index];
            if (context.lookState == LookState.Disabled) continue;

            var camRotation = Rotation(context.car.transform.position, context.cam);



            if (context.lookState == LookState.Oncoming) {
                // Waits until the car is seen at least as close to the centre as the starting view
                // was; with initialAngle 20°, a car 35° off is skipped and one 15° off switches to
                // Follow.
                var toPath = Quaternion.Angle(camRotation, centralRotation);
                if (toPath <= initialAngle) {
                    context.lookState = LookState.Follow;
                } else continue;
            }

            var delta = Quaternion.Angle(initialRotation, camRotation);

            // With rotationLimit 60°, a turn of 70° stops tracking; in split screen the stack is
            // left unchanged.
            if (delta > rotationLimit) {
                context.lookState = LookState.Disabled;
                if (switchBack && !splitScheme) {
                    CamerasStack.Pop(context.cam, 0);
                }
            } else {
                // Only yaw follows the car; pitch and roll keep their starting values.
                var euler = initialEuler;
                euler.y = camRotation.eulerAngles.y;
                context.cam.transform.rotation = Quaternion.Euler(euler);
            }
        }
    }

    class Context {
        internal CarDragRace car;
        internal Camera cam;

        internal LookState lookState = LookState.Disabled;
    }

    /// <summary>
    /// Oncoming waits for the car to near the centre, Follow turns the camera, and Disabled skips
    /// the context.
    /// </summary>
    enum LookState { Oncoming, Follow, Disabled }

}
