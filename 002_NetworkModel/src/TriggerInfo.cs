/*
 * Runs one configurable action when a CarDragRace enters this trigger, optionally only for cars
 * headed to one track. The action is chosen by `state`, such as toggling race controls, drift,
 * camera followers or settings, rigidbody constraints, objects, car controllers, sound flags, or
 * starting QTE actions. Many cases use actionProcessed so they fire once per trigger. In the
 * Action state, QTEs can be chained through nextActions: a shared callbacks object intercepts each
 * finish, forwards it to the action's own callbacks, and starts the next one a frame later.
 * MovingPlatform can also change the car's velocity, including a scripted Bézier jump with slow
 * motion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerInfo : MonoBehaviour {
    public enum State {
		Controls,
		Action,
		DriftEnable,
		MovingPlatform,
		CameraSwitch,
		CarConstraint,
		ObjectActivate,
		EnableStrictCollision,
		ProgrammedJump,
		Rearrange,
		CarControllersActivate,
		CameraAnim,
		DisableCar,
		SoundAction,
		ActionCallback
	}
	public enum SoundAction {
		GearState,
	}
	public enum SpeedUpdate {
		None, Additive, Exact, InProgrammedJump
	}
	public enum ApplyType {
		ToOpponents, ToPlayer, ToAll
	}
	/// <summary>
	/// When set, Start resolves this to a track id, and cars whose desiredTrack differs are
	/// ignored.
	/// </summary>
	public CachedSpline enabledOnTrack;
	public State state;
	/// <summary>
	/// Only honoured by cases that go through Applicable or DoAction.
	/// </summary>
	public ApplyType applyToPlayer = ApplyType.ToPlayer;

	//controls
	[HideInInspector]
	public List<Race.Controls> toOn = new List<Race.Controls>();
	[HideInInspector]
	public List<Race.Controls> toOff = new List<Race.Controls>();

	[HideInInspector]
	public QteAction actionInfo = new QteAction();
	[System.Serializable]
	public class MovingPlatformInfo {
		public bool getFromParent;
		public Vector3 manualSpeed;
		public SpeedUpdate updateSpeed;
		/// <summary>
		/// Multiplies car.movingGround.desired to give the velocity passed to ApplyAcceleration.
		/// </summary>
		public float updateCoeff = 0.1f;
		/// <summary>
		/// When false, a non-jump velocity change waits until the car is no longer in a jump.
		/// </summary>
		public bool immediately = true;
	}
	[HideInInspector]
	public MovingPlatformInfo movingInfo = new MovingPlatformInfo();
	[HideInInspector]
	public bool nextAction;
	[System.Serializable]
	public class NextQte {
		public bool nextQte;
		public QteAction actionInfo = new QteAction();
	}
	[HideInInspector]
	public List<NextQte> nextActions = new List<NextQte>();
	/// <summary>
	/// Shared direction flag whose meaning depends on state: activate or deactivate, enable or
	/// disable, and so on.
	/// </summary>
	[HideInInspector]
	public bool on;

	//constraints
	[HideInInspector]
	public FollowerBase newFollower;
	[HideInInspector]
	public bool switchOnlySettingsSet;
	/// <summary>
	/// Settings index passed to FixedCamera.ActivateSettings when switchOnlySettingsSet is true.
	/// </summary>
	[HideInInspector]
	public int followerCustomSettings;
	[HideInInspector]
	public List<RigidbodyConstraints> constraints;

	//objects activation
	[HideInInspector]
	public List<Component> objectsOn = new List<Component>();
	[HideInInspector]
	public List<Component> objectsOff = new List<Component>();
	[HideInInspector]
	public Transform toActivate;
	/// <summary>
	/// Below Mathf.Epsilon the activation is permanent; otherwise it is reversed after this many
	/// seconds.
	/// </summary>
	[HideInInspector]
	public float rollbackTimeout;

	//bezier programmed jump
	[HideInInspector]
	public Transform t0;
	[HideInInspector]
	public Transform t1;
	[HideInInspector]
	public Transform t2;
	[HideInInspector]
	public Transform t3;
	[HideInInspector]
	public bool alignJumpWay;

	/// <summary>
	/// Evaluated at the jump's normalized progress; values of zero or below fall back to a
	/// slow-motion factor of 1.
	/// </summary>
	[HideInInspector]
	public AnimationCurve timeScale;

	//track
	[HideInInspector]
	public CachedSpline rearrangeTo;

	//controllers
	[HideInInspector]
	public List<CarController> controllersOn = new List<CarController>();
	[HideInInspector]
	public List<CarController> controllersOff = new List<CarController>();
	[HideInInspector]
	public StageBase stageOwner;

	//camera animation
	[System.Serializable]
	public class CamAnim {
		public AnimationCurve height;
		public AnimationCurve distance;
		public AnimationCurve angle;
		public bool persistent;
	}
	[HideInInspector]
	public CamAnim camAnim;

	//sounds
	[HideInInspector]
	public SoundAction soundAction;

	// callback
	[HideInInspector]
	public CallbackAction actionCallabck;
	[HideInInspector]
	public string actionName;

	/// <summary>
	/// When a QteCallbacks sits on this object, its onFinish is rerouted so that a successful
	/// external QTE behaves as if its actor's collider entered this trigger.
	/// </summary>
	void Start() {
		actionProcessed = false;
		if (enabledOnTrack) {
			var control = TrackControl.Instance;
			enabledOnTrackId = control.FindTrack(enabledOnTrack);
		}

		var cbs = gameObject.GetComponent<QteCallbacks>();
		if (cbs) {
			cbs.onFinish = OnExternalAcivate;
		}
	}

	void OnExternalAcivate(QteAction from, bool result, float progress) {
		if (result) {
			StartCoroutine(RunExternal(from));
		}
	}

	IEnumerator RunExternal(QteAction from) {
		// One-frame delay before the synthetic trigger entry.
		yield return null;
		OnTriggerEnter(from.Actor);
	}

	/// <summary>
	/// Bookkeeping for the QTE chain in progress. It is held in a single field, so a trigger tracks
	/// one chain at a time.
	/// </summary>
	struct NextActInfo {
		public int nextIdx;
		public QteManager qtes;
		public QteAction prevAction;
		public QteCallbacks thisCallbacks;
		public QteCallbacks actionCallbacks;
	}

	NextActInfo nextActInfo;
	int enabledOnTrackId = -1;
	public bool Action { get { return state == State.Action && !actionProcessed; } }
	internal bool actionProcessed = false;

	/// <summary>
	/// ToPlayer matches only the player car, ToOpponents only non-player cars, and ToAll any car.
	/// For example, ToOpponents with the player car gives true == false, which is false, and ToAll
	/// is false, so the result is false.
	/// </summary>
	bool Applicable(CarDragRace car) {
		return car.isPlayerCar == (applyToPlayer == ApplyType.ToPlayer) || (applyToPlayer == ApplyType.ToAll); 
	}
	/// <summary>
	/// Returns false when already processed or not applicable; otherwise marks the trigger
	/// processed. Callers that pass actionProcessed become one-shot, while CameraSwitch passes
	/// nothing and so can repeat.
	/// </summary>
	bool DoAction(CarDragRace car, bool processed = false) {
		if (processed || !Applicable(car)) {
			return false;
		} else {
			actionProcessed = true;
			return true;
		}
	}

	void OnTriggerEnter(Collider trigger) {
		var car = trigger.gameObject.GetComponent<CarDragRace>();
		if (car == null) {
			return;
		}
		if (enabledOnTrackId != -1 && car.desiredTrack.trackId != enabledOnTrackId) {
			return;
		}
		switch (state) {
			case State.DriftEnable: {
					if (Applicable(car)) {
						var steering = car.GetController<TrackSteering>();
						if (steering) {
							steering.SetDriftMode(on);
						}
					}
				} break;
			// Ignores applyToPlayer. With on set it attaches the car to the moving ground;
			// otherwise it detaches only if the ground is active. The velocity change is started
			// before Deactivate, so desired is read while still active.
			case State.MovingPlatform: {
					if (!actionProcessed) {
						if (on) {
							actionProcessed = true;
							car.movingGround.Activate(movingInfo.getFromParent, movingInfo.manualSpeed, transform);
							if (movingInfo.updateSpeed != SpeedUpdate.None) {
								var desired = car.movingGround.desired * movingInfo.updateCoeff;
								StartCoroutine(ApplyAcceleration(car, desired, movingInfo.immediately, movingInfo.updateSpeed == SpeedUpdate.Additive, movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump));
							}
						} else if (car.movingGround.isActive) {
							actionProcessed = true;
							if (movingInfo.updateSpeed != SpeedUpdate.None) {
								var desired = car.movingGround.desired * movingInfo.updateCoeff;
								StartCoroutine(ApplyAcceleration(car, desired, movingInfo.immediately, movingInfo.updateSpeed == SpeedUpdate.Additive, movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump));
							}
							car.movingGround.Deactivate();
						}
					}
				} break;
			case State.CameraSwitch: {
					if (DoAction(car)) {
						if (switchOnlySettingsSet) {
							foreach (var stage in StagesManager.CurrentStages()) {
								var follower = stage.StageFollower(car);
								if (follower != null) {
									var camera = follower as FixedCamera;
									if (camera != null) {
										if (on) {
											camera.ActivateSettings(followerCustomSettings);
										} else {
											camera.DeactivateSettings();
										}
									}
								}
							}
						} else {
							foreach (var stage in StagesManager.CurrentStages()) {
								stage.SwitchFollower(car, newFollower, on);
							}
						}
					}
				} break;
			case State.CarConstraint: {
					if (on) {
						// Combines the listed flags with OR; for example, FreezePositionX and
						// FreezeRotationZ become one mask. FreezeRotationZ also zeroes the Z
						// rotation when the car is being force-rearranged.
						int constr = 0;
						foreach (var con in constraints) {
							constr |= (int)con;
							if (con == RigidbodyConstraints.FreezeRotationZ) {
								if (car.forcedRearrange) {
									car.rearrange.ZRotation(0);
								}
							}
						}
						car.rigidbody.constraints = (RigidbodyConstraints)constr;
					} else {
						car.rigidbody.constraints = RigidbodyConstraints.None;
					}
				} break;
			case State.ObjectActivate: {
					if (DoAction(car, actionProcessed)) {
						if (rollbackTimeout < Mathf.Epsilon) {
							DoActivateAction(objectsOn, objectsOff, toActivate);
						} else {
							StartCoroutine(RollbackActivationAfter(rollbackTimeout));
						}
					}
				} break;
			case State.EnableStrictCollision: {
					var avoid = car.GetComponent<CollisionAvoid>();
					if (avoid) {
						avoid.crashOnAnyCollision = on;
					}
				} break;
			case State.Action: {
					if (DoAction(car, actionProcessed)) {
						// Starts the chain at index 0 of nextActions when nextAction is set.
						ActivateAction(trigger, car.GetController<QteManager>(), actionInfo, nextAction, 0);
					}
				} break;
			case State.Controls: {
					if (DoAction(car, actionProcessed)) {
						var race = Race.Instance;
						race.ControlsActivate(toOn, true);
						race.ControlsActivate(toOff, false);
					}
				} break;
			case State.Rearrange: {
					// The car is retargeted only when the spline resolves to a non-negative track
					// id.
					int trackId = TrackControl.Instance.FindTrack(rearrangeTo);
					if (trackId >= 0) {
						car.SetTrackId(trackId, null);
					}
				} break;
			case State.CarControllersActivate: {
					if (DoAction(car, actionProcessed)) {
						actionProcessed = true;
						foreach (var controller in controllersOn) {
							car.AddController(controller, stageOwner);
						}
						foreach (var controller in controllersOff) {
							car.DelController(controller, stageOwner);
						}
					}
				} break;
			case State.CameraAnim: {
					if (DoAction(car, actionProcessed)) {
						actionProcessed = true;
						// Curves with zero duration are skipped, leaving that camera value
						// unanimated.
						var cam = FixedCamera.holder.Resolve("player");
						if (cam) {
							if (camAnim.distance.Duration() > Mathf.Epsilon) {
								cam.SetDO(new FixedCamera.AnimValue(camAnim.distance, camAnim.persistent));
							}
							if (camAnim.height.Duration() > Mathf.Epsilon) {
								cam.SetHO(new FixedCamera.AnimValue(camAnim.height, camAnim.persistent));
							}
							if (camAnim.angle.Duration() > Mathf.Epsilon) {
								cam.SetAO(new FixedCamera.AnimValue(camAnim.angle, camAnim.persistent));
							}
						}
					}
				} break;
			case State.DisableCar: {
					// Applies to any car regardless of applyToPlayer.
					car.gameObject.SetActive(false);
				} break;
			case State.SoundAction: {
					ProcessSoundAction(car);
				} break;

		}
	}

	void ProcessSoundAction(CarDragRace car) {
		switch (soundAction) {
			case SoundAction.GearState: {
					SoundsSettingsHolder.Instance.gearSound = on;
				} break;
		}
	}

	/// <summary>
	/// toActivate follows `on`. The off list is processed before the on list, so a component in
	/// both lists ends up active. Null entries are logged, not thrown.
	/// </summary>
	void DoActivateAction(List<Component> objectsOn, List<Component> objectsOff, Component toActivate = null) {
		if (toActivate != null) {
			toActivate.gameObject.SetActive(on);
		}
		foreach (var obj in objectsOff) {
			if (obj) {
				obj.gameObject.SetActive(false);
			} else {
				Debug.LogError("Unable deactivate null from TriggerInfo: " + name);
			}
		}
		foreach (var obj in objectsOn) {
			if (obj) {
				obj.gameObject.SetActive(true);
			} else {
				Debug.LogError("Unable activate null from TriggerInfo: " + name);
			}
		}
	}

	/// <summary>
	/// With a follow-up, the action's own callbacks are saved and replaced by a shared _Callbacks
	/// object, created once, so this component sees the finish first. nextIdx is the nextActions
	/// index to run after this one.
	/// </summary>
	void ActivateAction(Collider trigger, QteManager qtes, QteAction curr, bool hasNext, int nextIdx) {
		if (!qtes) {
			return;
		}
		if (hasNext) {
			if (nextActInfo.thisCallbacks == null) {
				nextActInfo.thisCallbacks = (new GameObject("_Callbacks")).AddComponent<QteCallbacks>();
				nextActInfo.thisCallbacks.onFinish = OnActionFinish;
				nextActInfo.thisCallbacks.onStart = OnActionStart;
				nextActInfo.thisCallbacks.resultAtEventEnd = true;
			}
			nextActInfo.actionCallbacks = curr.callback;
			curr.callback = nextActInfo.thisCallbacks;
			nextActInfo.nextIdx = nextIdx;
			nextActInfo.prevAction = curr;
			nextActInfo.qtes = qtes;
		}

		qtes.Activate(curr, trigger);
	}

	void OnActionStart(QteAction act) {
		if (nextActInfo.actionCallbacks) {
			nextActInfo.actionCallbacks.OnStart(act);
		}
	}

	/// <summary>
	/// Maps the bool result to Success or Fail for the original callbacks, then continues the chain
	/// on the next frame.
	/// </summary>
	void OnActionFinish(QteAction act, bool result, float progress) {
		if (nextActInfo.actionCallbacks) {
			nextActInfo.actionCallbacks.OnFinish(act, result ? QteAction.State.Success : QteAction.State.Fail, progress);
		}
		StartCoroutine(RunNextAction(result, progress));
	}

	/// <summary>
	/// On success it runs nextActions[nextIdx], passing its nextQte flag and nextIdx + 1 so the
	/// chain continues. On failure it reports Fail with progress 0 to that next action's callbacks,
	/// which ends the chain.
	/// </summary>
	IEnumerator RunNextAction(bool result, float progress) {
		yield return null;
		if (result) {
			ActivateAction(
				nextActInfo.prevAction.Actor,
				nextActInfo.qtes,
				nextActions[nextActInfo.nextIdx].actionInfo,
				nextActions[nextActInfo.nextIdx].nextQte,
				nextActInfo.nextIdx + 1
			);
		} else {
			var callbacks = nextActions[nextActInfo.nextIdx].actionInfo.callback;
			if (callbacks) {
				callbacks.OnFinish(nextActions[nextActInfo.nextIdx].actionInfo, QteAction.State.Fail, 0f);
			}
		}
	}

	/// <summary>
	/// Each rollback coroutine increments this, and only the newest one reverses the activation.
	/// For example, entries at 0 s and 1 s with a timeout of 2 give ids 1 and 2: at 2 s the first
	/// sees 2 ≠ 1 and skips, and at 3 s the second reverses.
	/// </summary>
	int rollback_id = 0;
	IEnumerator RollbackActivationAfter(float timeout) {
		int curr_rollback_id = ++rollback_id;
		DoActivateAction(objectsOn, objectsOff);
		yield return new WaitForSeconds(timeout);
		if (curr_rollback_id == rollback_id) {
			// Swapping the lists deactivates objectsOn and reactivates objectsOff.
			DoActivateAction(objectsOff, objectsOn);
		}
	}

	public IEnumerator ApplyAcceleration(
		CarDragRace car, 
		Vector3 velocity, 
		bool immediately, 
		bool additive,
		bool withProgrammedJump
	) {
		// Additive adds to the current velocity; otherwise the given velocity replaces it.
		Vector3 desiredV = (additive ? car.rigidbody.velocity : Vector3.zero) + velocity;
		if (withProgrammedJump) {
			var balancer = car.GetController<JumpBalancer>();
			if (balancer) {
				balancer.enabled = false;
			}
			var br = new BezierRearrange(t0.position, t3.position, t1.position, t2.position);

			float startMag = car.rigidbody.velocity.magnitude;
			float endMag = desiredV.magnitude;
			// Curve length divided by the mean of start and end speed. For example, length 30 with
			// speeds 10 and 20 gives 30 * 2 / 30 = 2 s.
			float duration = br.Length * 2 / (startMag + endMag);
			float time = 0;
			var prev = car.transform.rotation;
			var jumpWay = alignJumpWay ? TrackControl.Instance.Track(car.desiredTrack.trackId) : null;
			// The rigidbody sleeps while transforms are set directly each frame, and wakes after
			// the loop.
			car.rigidbody.Sleep();
			while (time < duration) {
				time += Time.deltaTime;
				float t = time / duration;
				float timeSc = timeScale.Evaluate(t);
				SloMoManager.Set(this, timeSc > 0 ? timeSc : 1f, false);
				Vector3 pos, tan;
				PositionTangent(out pos, out tan, t, t0.position, t1.position, t2.position, t3.position);
				var stan = tan.normalized;
				// Projects the point onto the track spline horizontally, keeps it at least 0.1
				// above the spline, and uses the spline's tangent.
				if (jumpWay) {
					Vector3 newPos;
					float splinePos;
					jumpWay.GetPositionOnSpline(pos, out splinePos, out newPos, out stan);
					pos.x = newPos.x;
					pos.z = newPos.z;
					pos.y = Mathf.Max(pos.y, newPos.y + 0.1f);
					tan = stan;
				}
				var des = Quaternion.LookRotation(tan);
				prev = des;
				car.transform.position = pos;
				car.transform.rotation = prev;
				car.rigidbody.velocity = stan * Mathf.Lerp(startMag, endMag, t);
				yield return null;
			}
			car.rigidbody.WakeUp();
			SloMoManager.Reset(this, false);
			// Exits along the car's final facing at the end speed.
			car.rigidbody.velocity = car.transform.forward * endMag;
			if (balancer) {
				balancer.enabled = true;
			}
		} else {
			while (!immediately && car.InJump) {
				yield return new WaitForFixedUpdate();
			}
			car.rigidbody.velocity = desiredV;
		}
	}

	/// <summary>
	/// Cubic Bézier position and first derivative. At t = 0, pos is p0 and tan is 3(p1 − p0); at t
	/// = 1, pos is p3 and tan is 3(p3 − p2).
	/// </summary>
	public void PositionTangent(out Vector3 pos, out Vector3 tan, float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
		// https://en.wikipedia.org/wiki/B%C3%A9zier_curve
		var OneMinusT = 1f - t;
		pos = OneMinusT * OneMinusT * OneMinusT * p0 +
			3f * t * OneMinusT * OneMinusT * p1 +
			3f * t * t * OneMinusT * p2 +
			t * t * t * p3;
		tan = -3f * OneMinusT * OneMinusT * p0 +
			3f * (OneMinusT * OneMinusT - 2f * t * OneMinusT) * p1 +
			3f * (2f * t * OneMinusT - t * t) * p2 +
			3f * t * t * p3;
	}

	void OnDrawGizmos() {
		// Draws the jump curve only for programmed-jump platforms with all four control points
		// assigned.
		if (state == State.MovingPlatform && movingInfo.updateSpeed == SpeedUpdate.InProgrammedJump) {
			if (t0 != null && t1 != null && t2 != null && t3 != null) {
				var br = new BezierRearrange(t0.position, t3.position, t1.position, t2.position);
				br.DrawSplineGizmos(10);
			}
		}
	}
}
