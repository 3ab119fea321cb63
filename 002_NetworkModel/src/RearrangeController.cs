/*
 * Moves a car along a Bezier path by writing its rigidbody position and rotation each physics
 * step, then hands the car back to its own controllers. Activate builds the path, switches the
 * car's controllers off, zeroes wheel friction, and records the car's speed and height above the
 * road. It can also start a camera holder, slow motion and wheel effects. FixedUpdate advances
 * along the path and limits how fast the car turns. StopController undoes this setup and runs
 * onFinish; it is reached when the path runs out or on a hard collision.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using dependency;

public class RearrangeController : MonoBehaviour
{
	/// <summary>
	/// Receives the speed captured at Activate and the path progress, and returns the speed used
	/// for this step.
	/// </summary>
	public delegate float Progress2Speed(float initialSpeed, float progress);
	/// <summary>
	/// Maps path progress to the value written into carX.brake every step.
	/// </summary>
	public delegate float Progress2Brakes(float progress);

	/// <summary>
	/// Pushes its camera onto CamerasStack for the player on Start and pops it on Stop; subclasses
	/// supply the look-at point through Poi, which is the origin here.
	/// </summary>
	public class CameraHolder
	{
		protected Camera camera;
		protected CameraVirtualState camState;
		internal float timer;

		public virtual void Start(int playerId)
		{
			camState = CamerasStack.Push(camera, playerId, null, null);
		}

		public virtual void Stop(int playerId)
		{
			CamerasStack.Pop(camera, playerId);
			camState = null;
		}

		public virtual Vector3 Poi() { return Vector3.zero; }
		public virtual void Update(float dt)
		{
			// Valid only between Start and Stop, because Start sets camState and Stop clears it.
			if (camState.virtualState)
				Race.Instance.MainCameras[0].transform.LookAt(Poi());
		}

		public void IncTimer(float time)
		{
			timer += time;
		}
	}

    /// <summary>
    /// Forced roll request: set by ZRotation and applied in FixedUpdate.
    /// </summary>
    bool setZRotation = false;
    float zAngle;

    /// <summary>
    /// Call this after Activate, because Activate clears the flag.
    /// </summary>
    public void ZRotation(float zAngle)
    {
        setZRotation = true;
        this.zAngle = zAngle;
    }

    public BezierRearrange Way
    {
        get { return spline; }
    }

    CarDragRace controlled;
	BezierRearrange spline;
	IRoadCollision collision;
	AnimationCurve additionalRotation;
	CameraHolder camHolder;
	float speed;
	float distToGround;
	/// <summary>
	/// Per-wheel friction multipliers saved at Activate, for wheel indices 0 to 3, and written back
	/// in StopController.
	/// </summary>
	float[] frictions = new float[4];
    float steerAngle;
	Progress2Speed speedCorrector;
    Progress2Brakes progress2Brakes;
    CameraHolderUpdater camUpdater;
    Action onFinish;
    /// <summary>
    /// Maximum turn rate in degrees per second.
    /// </summary>
    float angleSpeed;
    /// <summary>
    /// Rotation applied in the previous step; the next step's turn is limited relative to it.
    /// </summary>
    Quaternion currentRotation;
    List<FxContainer> rearrangeFxs;
    AnimationCurve timeScaleCurve;
    /// <summary>
    /// Seconds elapsed on timeScaleCurve since Activate.
    /// </summary>
    float scaleTime = 0;

    public void Activate(
        CarDragRace controlled,
        RouteChange rearrange,
        float timeScale = 1.0f,
        CameraHolder camHolder = null,
        float steerAngle = 45f,
        Action onFinish = null,
        Progress2Speed speedCorrector = null,
        Progress2Brakes progress2Brakes = null,
        AnimationCurve timeScaleCurve = null
        )
    {
        TrackControl control = TrackControl.Instance;
        CachedSpline spline = rearrange.route2;
        float param = rearrange.posOnRoute2;
        // The car heads to whichever route it is not already on: if its desired track is route2 it
        // goes to route1, otherwise to route2, at the stored position on that route.
        if (control.Track(controlled.desiredTrack.trackId) == spline)
        {
            spline = rearrange.route1;
            param = rearrange.posOnRoute1;
        }
        Vector3 pos, tan;
        spline.GetPositionOnSpline(param, out pos, out tan);
        Transform p1 = null, p2 = null;
        // Explicit control points are passed only when useKeypoints is set; otherwise the other
        // overload shapes the curve from tangents.
        if(rearrange.useKeypoints)
        {
            p1 = rearrange.p1;
            p2 = rearrange.p2;
        }
        Activate(
                controlled,
                pos,
                tan,
                rearrange.curveParam,
                rearrange.curveParam2,
                timeScale,
                camHolder,
                rearrange.additionalRotation,
                speedCorrector,
                steerAngle,
                onFinish,
                progress2Brakes,
                p1,
                p2,
                rearrange.angleSpeed,
                rearrange.fxs,
                timeScaleCurve);
    }

    public void Activate(
			CarDragRace controlled,
			Vector3 end,
			Vector3 endTan,
			float curveParam,
			float curveParam2,
			float timeScale = 1.0f,
			CameraHolder camHolder = null,
			AnimationCurve additionalRotation = null,
			Progress2Speed speedCorrector = null,
			float steerAngle = 45f,
            Action onFinish = null,
            Progress2Brakes progress2Brakes = null,
            Transform bezierP1 = null,
            Transform bezierP2 = null,
            float angleSpeed = 180.0f,
            WheelsFx effects = null,
            AnimationCurve timeScaleCurve = null
		)
	{
        if(effects)
            rearrangeFxs = effects.Activate(controlled);

        enabled = true;
		this.controlled = controlled;
		this.additionalRotation = additionalRotation;
		this.speedCorrector = speedCorrector;
        this.progress2Brakes = progress2Brakes;
		// The angle arrives in degrees and is kept in radians, e.g. 45 becomes about 0.785.
		this.steerAngle = Mathf.PI * steerAngle / 180;
		this.onFinish = onFinish;
        this.angleSpeed = angleSpeed;
        currentRotation = controlled.rigidbody.rotation;
        // A curve of zero duration counts as no curve, so the fixed timeScale applies instead.
        this.timeScaleCurve = timeScaleCurve != null && timeScaleCurve.Duration() > 0 ? timeScaleCurve : null;
        scaleTime = 0;
        setZRotation = false;

		controlled.rearrange = this;

        // With both keypoints the curve runs from the car through the two given points; otherwise
        // it starts along the car's forward and ends along endTan, shaped by the two curve
        // parameters.
        if (bezierP1 != null && bezierP2 != null)
        {
            spline = new BezierRearrange(controlled.transform.position, end, bezierP1.position, bezierP2.position);
        }
        else
        {
            spline = new BezierRearrange(controlled.transform.position, controlled.transform.forward, end, endTan, curveParam, curveParam2);
        }
		
		controlled.ActivateControllers(false);
		// This is the base speed for every FixedUpdate step, passed to speedCorrector when one is
		// given.
		speed = controlled.rigidbody.velocity.magnitude;
		collision = this.ResolveType<IRoadCollision>().Instance();
		Vector3 dummy;
		// Height of the car above the road at the start; FixedUpdate adds it back so the ride
		// height stays the same along the path.
		distToGround = controlled.transform.position.y - collision.GetHeight(controlled.transform.position, out dummy);

		controlled.ActivateControllers(false);

        // With a curve, FixedUpdate sets the time scale every step instead.
        if(this.timeScaleCurve == null)
		    SloMoManager.Set(this, timeScale, false);

		// Friction is zeroed so the wheels do not resist the position the script writes.
		for (int i = 0; i <= 3; ++i)
		{
			CarX.IWheel wheel = controlled.carX.GetWheel((CarX.WheelIndex)i);
			frictions[i] = wheel.frictionMultiplier;
			wheel.frictionMultiplier = 0;
		}

		this.camHolder = camHolder;
		if(camHolder != null)
		{
			camHolder.Start(controlled.playerCarId);
			camUpdater = new GameObject("_CamUpdater").AddComponent<CameraHolderUpdater>();
			camUpdater.holder = camHolder;
			UpdateCamera(0);
		}

        controlled.SetupCollisionReaction(OnControlledCollision);
	}

	void UpdateCamera(float dt)
	{
		if (camHolder == null)
			return;

		camHolder.IncTimer(dt);
	}

    /// <summary>
    /// Uses manualVelocity because FixedUpdate zeroes the rigidbody velocity and keeps the car's
    /// motion there. It stops if the closing speed along the first contact normal exceeds 5 or the
    /// raw relative speed exceeds 10. For example, a closing component of 7 stops the manoeuvre.
    /// </summary>
    void OnControlledCollision(Collision c)
    {
        if (!enabled)
            return;
        var relVel = c.relativeVelocity + controlled.manualVelocity;
        if (Vector3.Dot(c.contacts[0].normal, relVel) > 5 || c.relativeVelocity.magnitude > 10)
        {
            StopController();
        }
    }

	public void StopController()
	{
		// The car leaves at the speed it had along the path.
		StopController(controlled.manualVelocity.magnitude);
	}

	public void StopController(float currSpeed)
	{
		// Disabling first makes later collision callbacks return early and ends FixedUpdate calls.
		enabled = false;
		controlled.rearrange = null;
		controlled.ActivateControllers(true);
		controlled.rigidbody.velocity = controlled.transform.forward * currSpeed;
		controlled.carX.SetSteer(0, false);
		controlled.isManualVelocity = false;

		SloMoManager.Reset(this, false);

		for (int i = 0; i <= 3; ++i)
		{
			CarX.IWheel wheel = controlled.carX.GetWheel((CarX.WheelIndex)i);
			wheel.frictionMultiplier = frictions[i];
		}

		if (camHolder != null)
		{
			camHolder.Stop(controlled.playerCarId);
			camUpdater.gameObject.SetActive(false);
		}

        // onFinish runs after friction, controllers and velocity are restored.
        if (onFinish != null)
            onFinish();

        if(rearrangeFxs != null)
        {
            foreach(FxContainer fx in rearrangeFxs)
            {
                fx.Stop();
            }
        }
    }

    void FixedUpdate()
	{
        // The spline is null until the first Activate.
        if(spline == null)
            return;

        float dt = Time.fixedDeltaTime;

        if (timeScaleCurve != null)
        {
            scaleTime += dt;
            SloMoManager.Set(this, timeScaleCurve.Evaluate(scaleTime), false);
        }

        Vector3 pos = Vector3.zero, forward = Vector3.zero;
		float newSpeed = speedCorrector != null ? speedCorrector(speed, spline.Progress) : speed;
		// Move is asked to cover newSpeed * dt; when it returns false the manoeuvre ends at that
		// speed.
		if (!spline.Move(newSpeed * dt, ref pos, ref forward))
		{
			StopController(newSpeed);
			return;
		}

        Vector3 groundNormal;
        pos.y = collision.GetHeight(pos, out groundNormal) + distToGround;
        // Projects the point one unit ahead onto the ground plane through pos, so forward follows
        // the slope. On flat ground with forward (0, 0.5, 0.866), the 0.5 rise is removed and
        // forward becomes (0, 0, 1).
        float planeOffset = -Vector3.Dot(groundNormal, pos);
        Vector3 ahead = pos + forward;
        float aheadHeight = Vector3.Dot(groundNormal, ahead) + planeOffset;
        ahead -= groundNormal * aheadHeight;
        forward = (ahead - pos).normalized;

        // The curve value is a yaw offset in radians. Steering is -2 * dir2Up / steerAngle,
        // clamped: 0.2 with a steerAngle of 0.785 gives about -0.51.
        var dir2Up = additionalRotation != null ? additionalRotation.Evaluate(spline.Progress) : 0;
        controlled.carX.SetSteer(-Mathf.Clamp(2 * dir2Up / steerAngle, -1, 1), false);

        if (progress2Brakes != null)
            controlled.carX.brake = progress2Brakes(spline.Progress);

		Quaternion rot = Quaternion.AngleAxis(dir2Up / Mathf.PI * 180, Vector3.up);
		forward = rot * forward;
		Quaternion deltaRot = Quaternion.FromToRotation(controlled.transform.forward, forward);

		Vector3 deltaPos = pos - controlled.rigidbody.position;

		controlled.rigidbody.position = pos;
		controlled.rigidbody.velocity = Vector3.zero;
		// Reports the car's speed through manualVelocity, since the rigidbody itself is kept
		// still.
		controlled.manualVelocity = deltaPos / dt;
		controlled.isManualVelocity = true;
        var vel = controlled.rigidbody.angularVelocity;
        vel.y = 0;
        controlled.rigidbody.angularVelocity = Vector3.zero;
        var finalRot = deltaRot * controlled.rigidbody.rotation;

        if (setZRotation)
        {
            // Roll is brought into the -180..180 range before the difference is taken: 350 becomes
            // -10, so a zAngle of 5 turns the car 15 degrees about its forward axis.
            float zRot = finalRot.eulerAngles.z;
            if (zRot > 180)
                zRot -= 360;
            else if (zRot < -180)
                zRot += 360;
            finalRot = finalRot * Quaternion.AngleAxis(zAngle - zRot, Vector3.forward);
        }

		// Rate limit: at 180 degrees per second and a dt of 0.02, at most 3.6 degrees per step, so
		// a 36 degree gap is slerped a tenth of the way.
		float rotAngle = Quaternion.Angle(finalRot, currentRotation);
        float dist = angleSpeed * dt;
		if (rotAngle > dist)
		{
            finalRot = Quaternion.Slerp(currentRotation, finalRot, dist / rotAngle);
		}

        controlled.rigidbody.rotation = finalRot;
        currentRotation = finalRot;

        UpdateCamera(dt);
	}

	void OnDrawGizmos()
	{
		if(spline != null)
			spline.DrawSplineGizmos(10);
	}
}
