/*
 * Positions a chase camera over a drag race. While racing, each frame reads the car's brake, gear
 * and nitro state and starts the inertia helpers when these change. It then writes the lagging
 * position, look-at rotation, speed-dependent shake and nitro zoom to the camera transform. After
 * reportFinishCamera it holds a fixed camera whose yaw toward the car is softly limited.
 * SetTrackPoints must run first, since it enables the component and sets the near point and car
 * that every frame reads.
 */
using System;
using UnityEngine;

public partial class ParametersDrivenCameraController : DragRaceCameraController
{
	[SerializeField]
	private float deltaZRightMax;

	[SerializeField]
	private float deltaYRightMax;

	[SerializeField]
	private float deltaXRightPoiMax;

	[SerializeField]
	private float deltaYLeftMax;

	[SerializeField]
	private float deltaXLeftPoiMax;

	[SerializeField]
	private float z = -5f;

	[SerializeField]
	private float y = 5f;

	[SerializeField]
	private float deltaXRightMax = 5f;

	[SerializeField]
	private float deltaXRightFactor = 1f;

	[SerializeField]
	private float deltaXLeftMax = 5f;

	[SerializeField]
	private float deltaXLeftFactor = 1f;

	[SerializeField]
	private float _cameraShakeFactor = 0.0025f;

	[SerializeField]
	private float _cameraShakeBoostFactor = 1.7f;

	[SerializeField]
	private float _cameraShakeAngleHorzMax = 0.3f;

	[SerializeField]
	private float _cameraShakeAngleHorzSpeed = 7f;

	[SerializeField]
	private float _cameraShakeAngleVertMax = 0.6f;

	[SerializeField]
	private float _cameraShakeAngleVertSpeed = 7f;

	[SerializeField]
	private float _cameraShakeLength = 0.3f;

	[SerializeField]
	private float _cameraInertiaOnStartTime1 = 0.1f;

	[SerializeField]
	private float _cameraInertiaOnStartWaitDist = 3f;

	[SerializeField]
	private float _cameraInertiaOnStartWaitPow = 2f;

	[SerializeField]
	private float _cameraInertiaOnStartWaitFactor = 0.5f;

	[SerializeField]
	private float _cameraInertiaOnGearShiftTime1 = 0.1f;

	[SerializeField]
	private float _cameraInertiaOnGearShiftTime2 = 0.1f;

	[SerializeField]
	private float _cameraInertiaOnGearShiftAmp = 0.01f;

	[SerializeField]
	private float _cameraInertiaOnNitroMaxPoiOffset = 1f;

	[SerializeField]
	private float _cameraInertiaOnNitroMiddlePoiOffset = 0.5f;

	[SerializeField]
	private float _cameraInertiaOnNitroTime1 = 0.2f;

	[SerializeField]
	private float _cameraInertiaOnNitroTime2 = 3.8f;

	[SerializeField]
	private float _cameraInertiaOnNitroTime3 = 1f;

	[SerializeField]
	private float _cameraInertiaOnNitroZoomMax = 1.2f;

	[SerializeField]
	private float _cameraInertiaOnNitroZoomMiddle = 1f;

	[SerializeField]
	private float _cameraInertiaOnNitroZoomTime1 = 0.3f;

	[SerializeField]
	private float _cameraInertiaOnNitroZoomTime2 = 3.7f;

	[SerializeField]
	private float _cameraInertiaOnNitroZoomTime3 = 1f;

	[SerializeField]
	private float _cameraOnFinishY = 2.1f;

	[SerializeField]
	private float _cameraOnFinishZ = -5.5f;

	[SerializeField]
	private float _cameraOnFinishMaxAngle = 30f;

	/// <summary>
	/// There are two separate NitroInertia instances: one shifts the look-at point along world x,
	/// and the other moves the camera along its forward axis.
	/// </summary>
	private InertiaOnStart _inertiaOnStart = new InertiaOnStart();

	private GearShiftInertia _gearShiftInertia = new GearShiftInertia();

	private NitroInertia _nitroInertiaPoi = new NitroInertia();

	private NitroInertia _nitroInertiaZoom = new NitroInertia();

	private Vector3 _desiredCameraPosition = Vector3.zero;

	private Vector3 _cameraPosition = Vector3.zero;

	private Quaternion _cameraRotation = Quaternion.identity;

	private State _state;

	private Vector3 _finishCameraPosition = Vector3.zero;

	/// <summary>
	/// Starts at 1, so a brake of 0 on the first raced frame also counts as a release and triggers
	/// the start inertia.
	/// </summary>
	private float _prevBrake = 1f;

	private float _cameraShakeAngleHorz;

	private float _cameraShakeAngleHorzDesired;

	private float _cameraShakeAngleVert;

	private float _cameraShakeAngleVertDesired;

	private int _prevGear = 1;

	private bool _prevEngineTurboCharged;

	public GameObject _camera;

	private Transform _nearPoint;

	private Transform _farPoint;

	private CarDragRace _car1;

	private void Awake()
	{
		// Keeps Update from running until SetTrackPoints enables the component with both cars
		// present.
		base.enabled = false;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Moves shakeAngle toward its target at factor × angleSpeed degrees per second. On reaching
	/// it, the next target is picked at random in [0, angleMax × factor] after a downward move, or
	/// in [−angleMax × factor, 0] after an upward one. The angle therefore swings back and forth
	/// with an amplitude that grows with factor.
	/// </summary>
	private static void ProcessShakeAngleAnimation(float factor, float angleSpeed, float angleMax, ref float shakeAngle, ref float shakeAngleDesired)
	{
		if (shakeAngle > shakeAngleDesired)
		{
			shakeAngle -= factor * angleSpeed * Time.deltaTime;
			if (shakeAngle < shakeAngleDesired)
			{
				shakeAngle = shakeAngleDesired;
				shakeAngleDesired = UnityEngine.Random.Range(0f, angleMax * factor);
			}
		}
		else
		{
			shakeAngle += factor * angleSpeed * Time.deltaTime;
			if (shakeAngle > shakeAngleDesired)
			{
				shakeAngle = shakeAngleDesired;
				shakeAngleDesired = UnityEngine.Random.Range(-angleMax * factor, 0f);
			}
		}
	}

	/// <summary>
	/// Looks from cameraPosition at the near point shifted along world x by poiDeltaX.
	/// </summary>
	private Quaternion computeCameraRotation(Vector3 cameraPosition, float poiDeltaX)
	{
		return Quaternion.LookRotation(_nearPoint.position + Vector3.right * poiDeltaX - cameraPosition);
	}

	public override Camera SubstituteCamera(Camera cam)
	{
		Camera component = _camera.GetComponent<Camera>();
		_camera = cam.gameObject;
		return component;
	}

	private void Update()
	{
		if (_state == State.Race)
		{
			float poiDeltaX = 0f;
			float deltaX = computeCameraPositionPoiDeltaX(ref _desiredCameraPosition, ref poiDeltaX, _nitroInertiaPoi.offset);
			// These are exact comparisons, so the start inertia begins only on the frame the brake
			// goes from exactly 1 to exactly 0.
			if (_prevBrake == 1f && _car1.carX.brake == 0f)
			{
				_inertiaOnStart.Start(_nearPoint);
			}
			_prevBrake = _car1.carX.brake;
			// Writes _cameraPosition: unchanged at first, then blended, then equal to the desired
			// position once the effect ends. It also adds its lag to poiDeltaX before the rotation
			// is computed from it.
			_inertiaOnStart.Update(_nearPoint.position, ref poiDeltaX, ref _cameraPosition, _desiredCameraPosition, _cameraInertiaOnStartTime1, _cameraInertiaOnStartWaitDist, _cameraInertiaOnStartWaitPow, _cameraInertiaOnStartWaitFactor);
			_cameraRotation = computeCameraRotation(_cameraPosition, poiDeltaX);
			// An upshift gives a positive vertical kick and a downshift a negative one. Skipping
			// several gears still uses a single amplitude.
			if (_prevGear < _car1.carX.gear)
			{
				_gearShiftInertia.Start(_cameraInertiaOnGearShiftAmp);
			}
			else if (_prevGear > _car1.carX.gear)
			{
				_gearShiftInertia.Start(-_cameraInertiaOnGearShiftAmp);
			}
			_prevGear = _car1.carX.gear;
			if (!_prevEngineTurboCharged && _car1.IsNitroChargeActive)
			{
				_nitroInertiaPoi.Start();
				_nitroInertiaZoom.Start();
			}
			else if (_prevEngineTurboCharged && !_car1.IsNitroChargeActive)
			{
				_nitroInertiaPoi.Stop();
				_nitroInertiaZoom.Stop();
			}
			_prevEngineTurboCharged = _car1.IsNitroChargeActive;
			float nitroPoiShift = 0f;
			// A negative deltaX shifts both sets of nitro targets. For example, deltaX −2 moves
			// the look-at targets by −0.6, so the defaults 1 and 0.5 become 0.4 and −0.1. The zoom
			// targets move by +1, so 1.2 and 1 become 2.2 and 2.
			if (deltaX < 0f)
			{
				nitroPoiShift = deltaX * 0.3f;
			}
			_nitroInertiaPoi.Update(_cameraInertiaOnNitroTime1, _cameraInertiaOnNitroTime2, _cameraInertiaOnNitroTime3, _cameraInertiaOnNitroMiddlePoiOffset + nitroPoiShift, _cameraInertiaOnNitroMaxPoiOffset + nitroPoiShift);
			float nitroZoomShift = 0f;
			if (deltaX < 0f)
			{
				nitroZoomShift = -deltaX * 0.5f;
			}
			_nitroInertiaZoom.Update(_cameraInertiaOnNitroZoomTime1, _cameraInertiaOnNitroZoomTime2, _cameraInertiaOnNitroZoomTime3, _cameraInertiaOnNitroZoomMiddle + nitroZoomShift, _cameraInertiaOnNitroZoomMax + nitroZoomShift);
			float delta = _gearShiftInertia.GetDelta(_cameraInertiaOnGearShiftTime1, _cameraInertiaOnGearShiftTime2);
			_camera.transform.position = _cameraPosition;
			_camera.transform.rotation = _cameraRotation;
			// Shake strength stays below 1 and rises with speed. With factor 0.0025 at 200 km/h it
			// is 1 − e^−0.5 ≈ 0.39; with nitro (×1.7) it is 1 − e^−0.85 ≈ 0.57.
			float shakeFactor = 1f - Mathf.Exp(-_cameraShakeFactor * _car1.carX.speedKMH * (_car1.IsNitroChargeActive ? _cameraShakeBoostFactor : 1f));
			ProcessShakeAngleAnimation(shakeFactor, _cameraShakeAngleHorzSpeed + (_car1.IsNitroChargeActive ? 0.3f : 0f), _cameraShakeAngleHorzMax, ref _cameraShakeAngleHorz, ref _cameraShakeAngleHorzDesired);
			ProcessShakeAngleAnimation(shakeFactor, _cameraShakeAngleVertSpeed + (_car1.IsNitroChargeActive ? 0.3f : 0f), _cameraShakeAngleVertMax, ref _cameraShakeAngleVert, ref _cameraShakeAngleVertDesired);
			// The angles are in degrees and are converted to radians. The horizontal angle moves
			// the camera along x and the vertical angle along z. The y component gets the
			// gear-shift delta plus a small product of both angles' (1 − cos) terms.
			Vector3 shakeOffset = new Vector3(_cameraShakeLength * Mathf.Sin(_cameraShakeAngleHorz * ((float)Math.PI / 180f)), delta + _cameraShakeLength * (1f - Mathf.Cos(_cameraShakeAngleHorz * ((float)Math.PI / 180f))) * (1f - Mathf.Cos(_cameraShakeAngleVert * ((float)Math.PI / 180f))), _cameraShakeLength * Mathf.Sin(_cameraShakeAngleVert * ((float)Math.PI / 180f)));
			_camera.transform.position += shakeOffset;
			// The rotations are applied after the position offset, and the nitro zoom is added
			// last along the resulting forward axis.
			_camera.transform.Rotate(_camera.transform.forward, _cameraShakeAngleHorz);
			_camera.transform.Rotate(_camera.transform.right, _cameraShakeAngleVert);
			_camera.transform.position += _camera.transform.forward * _nitroInertiaZoom.offset;
		}
		else if (_state == State.Finish)
		{
			_camera.transform.position = _finishCameraPosition;
			Quaternion quaternion = Quaternion.LookRotation(_nearPoint.position - _finishCameraPosition);
			float yaw = quaternion.eulerAngles.y;
			// Wraps eulerAngles' 0–360 yaw into −180 to 180 so the limit below treats both sides
			// alike.
			if (yaw > 180f)
			{
				yaw -= 360f;
			}
			float inverseMaxAngle = 1f / _cameraOnFinishMaxAngle;
			// A soft limit that approaches ±_cameraOnFinishMaxAngle. With max 30, a yaw of 30
			// becomes 30 × (1 − e^−1) ≈ 19 and a yaw of 90 becomes about 28.5.
			yaw = ((!(yaw < 0f)) ? (_cameraOnFinishMaxAngle * (1f - Mathf.Exp(-inverseMaxAngle * yaw))) : ((0f - _cameraOnFinishMaxAngle) * (1f - Mathf.Exp(inverseMaxAngle * yaw))));
			// Pitch comes from a direction with no x component, from the camera height down to y =
			// 0 at the near point's z. The car's sideways offset therefore affects only yaw.
			Quaternion pitchRotation = Quaternion.LookRotation(new Vector3(0f, 0f - _finishCameraPosition.y, _nearPoint.position.z - _finishCameraPosition.z));
			quaternion.eulerAngles = new Vector3(pitchRotation.eulerAngles.x, yaw, pitchRotation.eulerAngles.z);
			_camera.transform.rotation = quaternion;
		}
	}

	/// <summary>
	/// Needs _nearPoint from SetTrackPoints. center supplies only x; height and z come from the
	/// finish settings and the near point's current z.
	/// </summary>
	public override void reportFinishCamera(Vector3 center)
	{
		_state = State.Finish;
		_finishCameraPosition = new Vector3(center.x, _cameraOnFinishY, _nearPoint.position.z + _cameraOnFinishZ);
	}

	public override void SetTrackPoints(CarDragRace car1, CarDragRace car2)
	{
		// Disables the controller when either car is missing; the camera position is computed
		// afterwards from _nearPoint only when it is set.
		base.enabled = car1 != null && car2 != null;
		_nearPoint = ((car1 != null) ? car1.frontPoint : null);
		_farPoint = ((car2 != null) ? car2.frontPoint : null);
		_car1 = car1;
		// Seeds the camera pose so the first raced frame starts from a computed position. The
		// state is set to Race even when the component stays disabled.
		float poiDeltaX = 0f;
		if (_nearPoint != null)
		{
			computeCameraPositionPoiDeltaX(ref _cameraPosition, ref poiDeltaX, 0f);
			_cameraRotation = computeCameraRotation(_cameraPosition, poiDeltaX);
		}
		_state = State.Race;
	}
}
