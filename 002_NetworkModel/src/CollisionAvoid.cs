/*
 * Handles a car's collisions and, in AI mode, moves it between neighbouring tracks to avoid
 * obstacles. OnRaceStart reads the layer numbers and starts UpdateTrack, which keeps the car
 * registered on its nearest track in Obstacles. Depending on mode, it also starts CheckTrack and
 * hooks an AI or player reaction into the car's collision callbacks. Each counted hit passes
 * through OnCollision, which measures the velocity change since the last Update and hands it to
 * that reaction. The reaction may raise an accident, start a crash, shake the camera or start
 * GoFromCollisionCheck. In player mode, traffic triggers run a near-miss check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using CarX;

using FCamera = FixedCamera;

public class CollisionAvoid : CarController {
	public enum Mode {
		NONE,
		AI_REARRANGE,
		CONTROLED_BY_PLAYER,
		ONLY_COLLISION_CHECK,
		ONLY_COLLISION_CHECK_PLAYER
	}

	public Mode mode;

	/// <summary>
	/// Track index this car is registered on in Obstacles, or -1 for none; CheckTrack only logs and
	/// waits while it stays -1.
	/// </summary>
	private int asObstacleTrack = -1;
	private int trafficLayer;
	private int collidedTrafficLayer;
	private int roadLayer;
	/// <summary>
	/// Reaction chosen by SetupCollision; OnCollision calls it with whether the velocity change
	/// exceeded the threshold.
	/// </summary>
	private CollisionReactionD reactionOn;
	private Action<Collision> reactionOnContinues;
	public bool crashOnAnyCollision;

	/// <summary>
	/// Cleared when a road contact starts SaveVelocity, and set by any other counted hit so that a
	/// running SaveVelocity loop stops early.
	/// </summary>
	private bool stopVelocitySave;
	/// <summary>
	/// Keeps a single AfterCollisionCheck running at a time.
	/// </summary>
	private bool InAccidentCheck;

	/// <summary>
	/// Compared with the magnitude of the velocity change at impact; for cars-layer hits it is
	/// scaled, e.g. 10 * 0.5 = 5.
	/// </summary>
	public float collisionVelocityThreshold = 10;
	public float opponentThresholdFactor = 1.0f;

	public float resetThresholdInMeters = 50.0f;
    List<int> ignoreLayers = new List<int>();
    List<int> carsLayer = new List<int>();

	/// <summary>
	/// Velocity at the most recent Update; OnCollision and CheckCollisionReaction use it as the
	/// velocity before the hit.
	/// </summary>
	private Vector3 prevVelocity;

	public float goBackAfterCollision = 1.0f;
	public float saveVelocityAfterJump = 0.1f;
	/// <summary>
	/// Safe time below which CheckTrack treats the desired track as dangerous and searches its
	/// neighbours.
	/// </summary>
	public float rearrangeDelta = 3.0f;
	/// <summary>
	/// If no better track exists and the safe time is below this value, CheckTrack brakes.
	/// </summary>
	public float brakeDelta = 1.0f;
	public float timedeltaAfterNewTrack = 1.0f;
	public float decisionTimeShift = 0.5f;
	public bool useBrakes = true;

	/// <summary>
	/// When non-empty, CheckTrack moves the car to this layer after its initial 0.3 s wait.
	/// </summary>
	public string setLayer = string.Empty;

	public GUIText text;

	/// <summary>
	/// Layer numbers are read before the coroutines and reactions start, because OnCollision and
	/// OnTrafficTrigger compare against them. NONE only keeps the track registration up to date.
	/// </summary>
	public override void OnRaceStart () {
		roadLayer = LayerMask.NameToLayer("RoadCollision");
		trafficLayer = LayerMask.NameToLayer("Traffic");
		collidedTrafficLayer = LayerMask.NameToLayer("TrafficAfterCollision");

        carsLayer.Add(LayerMask.NameToLayer("Cars"));
        carsLayer.Add(LayerMask.NameToLayer("CarNoTrafficCollision"));

        // Road contacts are checked before this list in OnCollision, so in practice this list only
        // drops Spingboard contacts.
        ignoreLayers = new List<int>() {
            roadLayer,
			LayerMask.NameToLayer("Spingboard")
		};

		StartCoroutine(UpdateTrack());

		switch(mode) {
			case Mode.NONE: break;
			case Mode.AI_REARRANGE:
				StartCoroutine(CheckTrack());
				SetupCollision(OnAICollision, OnAICollisionStay);
				break;
			case Mode.CONTROLED_BY_PLAYER:
				car.SetupTriggerReaction(OnTrafficTrigger);
				SetupCollision(OnPlayerCollision, OnPlayerCollisionStay);
				break;
			case Mode.ONLY_COLLISION_CHECK:
				SetupCollision(OnAICollision, OnAICollisionStay);
				break;
			case Mode.ONLY_COLLISION_CHECK_PLAYER:
				SetupCollision(OnPlayerCollision);
				break;
		}

		InitControlledCamera();
	}

	private delegate void CollisionReactionD(Collision c, bool overT, float relativeSpeed, bool opponent, bool trafficCollision);

	/// <summary>
	/// Unsubscribes with the same delegate references that SetupCollision stored.
	/// </summary>
	public override void SetActive(bool state) {
		base.SetActive(state);
		if(!state) {
			car.UnsetupCollisionReaction(OnCollision, reactionOnContinues);
		}
	}

	public override void OnDestroy() {
		base.OnDestroy();
		if(car) {
			car.UnsetupCollisionReaction(OnCollision, reactionOnContinues);
		}
	}

	/// <summary>
	/// Both delegates are kept so that SetActive and OnDestroy can unregister exactly what was
	/// registered.
	/// </summary>
	private void SetupCollision(CollisionReactionD reaction, Action<Collision> reactionOnContinues = null) {
		reactionOn = reaction;
		this.reactionOnContinues = reactionOnContinues;
		car.SetupCollisionReaction(OnCollision, this.reactionOnContinues);
	}

	private bool CarLayer(Collision cmp) {
        return carsLayer.Contains(cmp.gameObject.layer);
	}

	/// <summary>
	/// Only the first contact point is examined. For a road contact, the horizontal velocity at the
	/// moment of impact is held for saveVelocityAfterJump seconds. Example of a hit: prevVelocity
	/// (20,0,0) and velocity now (12,0,6) give deltaV = |(-8,0,6)| = 10. With a threshold of 10
	/// this is not over, because the comparison is strict.
	/// </summary>
	private void OnCollision(Collision collision) {
		if(!enabled || car.crashed) {
			return;
		}
		Collider c = collision.contacts[0].otherCollider;

        if (c.gameObject.layer == roadLayer)
        {
            stopVelocitySave = false;
            StartCoroutine(SaveVelocity(car.rigidbody.velocity, saveVelocityAfterJump));
        }
        else if(!ignoreLayers.Contains(c.gameObject.layer)) {

			if(crashOnAnyCollision) {
				StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
				return;
			}
			
			stopVelocitySave = true;
			bool opponent = CarLayer(collision);
			float vThreshold = collisionVelocityThreshold;
			if(opponent) {
				vThreshold *= opponentThresholdFactor;
			}
			
            // Also true when this car already sits on the TrafficAfterCollision layer. The flag it
            // sets stays on until OnTrafficTrigger clears it, and the reaction receives that flag
            // rather than this local value.
            bool trafficCollision = c.gameObject.layer == trafficLayer || gameObject.layer == collidedTrafficLayer;
			if(trafficCollision) {
				collisionWithTraffic = true;
			}

			if(!InAccidentCheck) {
				StartCoroutine(AfterCollisionCheck());
			}

			TrackSteering.OnCarCollision(collision, c, opponent, collisionWithTraffic);

			float deltaV = (car.rigidbody.velocity - prevVelocity).magnitude;
			reactionOn(collision, deltaV > vThreshold, deltaV, opponent, collisionWithTraffic);
		}
	}

	/// <summary>
	/// Checks once per second, up to three times. If the car is crashed, has speedMPS below 5, or
	/// is moving against its facing, it raises an accident (unless already crashed) and stops.
	/// </summary>
	private IEnumerator AfterCollisionCheck() {
		InAccidentCheck = true;
		for(int i = 0; i < 3; ++i) {
			yield return new WaitForSeconds(1);
			if(car.crashed || car.carX.speedMPS < 5 || Vector3.Dot(car.carX.velocity, car.transform.forward) < 0) {
				if(!car.crashed) {
					StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
				}
				break;
			}
		}
		InAccidentCheck = false;
	}

	/// <summary>
	/// On each fixed step, overwrites x and z with the stored values and leaves y to physics. With
	/// time 0.1 and fixedDeltaTime 0.02, this runs 5 steps.
	/// </summary>
	private IEnumerator SaveVelocity(Vector3 velocity, float time) {
		while(time > 0 && !stopVelocitySave) {
			Vector3 cvel = car.rigidbody.velocity;
			cvel.x = velocity.x;
			cvel.z = velocity.z;
			car.rigidbody.velocity = cvel;

			time -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Every 0.2 s it looks up the track at a point 0.3 s ahead along the current velocity. On a
	/// change it leaves the old track before entering the new one, so at most one registration
	/// exists.
	/// </summary>
	private IEnumerator UpdateTrack() {
		while(!isFinished) {
			Tuple<int, CachedSpline.SplinePosition, float> newTrack = track.GetTrack(car.transform.position + car.rigidbody.velocity * 0.3f, asObstacleTrack);
			if(newTrack._1 != asObstacleTrack) {
				if(asObstacleTrack != -1) {
					Obstacles.OnLeave(car.obstacle, asObstacleTrack);
				}
				asObstacleTrack = newTrack._1;
				if(asObstacleTrack != -1) {
					Obstacles.OnEnter(car.obstacle, asObstacleTrack);
				}

			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	void Update() {
		prevVelocity = car.rigidbody.velocity;
	}

	/// <summary>
	/// Item 1 is the safe time from GetSafeTime, item 3 the obstacle and item 4 a flag. If both
	/// safe times exceed 3, it returns a random one when the flags match, otherwise the one whose
	/// flag is false. If not, it returns the larger time when that time exceeds rearrangeDelta, or
	/// else the lower score (2 - t/rearrangeDelta) * severity. Example with rearrangeDelta 3: t=1,
	/// severity 2 scores 3.33; t=2.4, severity 1 scores 1.2, so the second wins.
	/// </summary>
	T ChooseObstacle<T>(T o1, T o2) where T: Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> {
		if(o1._1 > 3.0f && o2._1 > 3.0f) {
			if(o1._4 == o2._4) {
				return UnityEngine.Random.Range(0, 2) == 0 ? o1 : o2;
			} else {
				return o1._4 ? o2 : o1;
			}
		}

		T prefer, other;
		if(o2._1 < o1._1) {
			prefer = o2;
			other = o1;
		} else {
			prefer = o1;
			other = o2;
		}
		if(other._1 > rearrangeDelta) {
			return other;
		} else {
			float v1 = (2 - prefer._1 / rearrangeDelta) * prefer._3.Severity();
			float v2 = (2 - other._1 / rearrangeDelta) * other._3.Severity();
			
			return v1 < v2 ? prefer : other;
		}
	}

	/// <summary>
	/// Available once more than delta seconds of real time have passed since timestamp; a default
	/// value (0, 0) counts as available.
	/// </summary>
	private struct CollidedOpponent {
		internal GameObject obj;
		internal float timestamp;
		internal float delta;
		internal bool Available() { return UnityEngine.Time.realtimeSinceStartup - timestamp > delta; }
	}
	private CollidedOpponent collidedLeft;
	private CollidedOpponent collidedRight;
	public float rearrangeForbiddenWhileAfterCollision = 0.1f;

	/// <summary>
	/// While in a jump or drift it only waits a fixed step. Filter bit 2 allows the left side and
	/// bit 1 the right, so a blocked left gives 3^2 = 1. A candidate replaces the current best only
	/// when ChooseObstacle returns it. After a switch, the loop waits timedeltaAfterNewTrack. It
	/// polls every frame in danger and every 0.05 s otherwise.
	/// </summary>
	private IEnumerator CheckTrack() {
		yield return new WaitForSeconds(0.3f);

		if(setLayer.Length > 0) {
			car.gameObject.layer = LayerMask.NameToLayer(setLayer);
		}

		TrackSteering steering = car.GetController<TrackSteering>();

		// Set to 2 when braking, so that after brake 1 is written, one later pass writes brake 0
		// and releases it.
		int usingBrakes = 0;
		while(!isFinished) {
			if(asObstacleTrack == -1) {
				Debug.Log("Invalid car track");
				yield return new WaitForSeconds(0.1f);
				continue;
			}
			if(text) {
				text.text = asObstacleTrack.ToString() + " / " + car.desiredTrack.trackId.ToString();
			}
			
			if (car.InJump || steering != null && steering.driftMode) {
				yield return new WaitForFixedUpdate();
				continue;
			}

			Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> maxSafe = Obstacles.Instance.GetSafeTime(car.obstacle, car.desiredTrack.trackId);
			float brake = 0;
			bool dangerSituation = maxSafe._1 < rearrangeDelta;
			if(dangerSituation) {
				int safeTrack = asObstacleTrack;
				int filter = 3;
				if(!collidedLeft.Available()) {
					Debug.Log("Left rearrange forbidden");
					filter ^= 2;
				}
				if(!collidedRight.Available()) {
					Debug.Log("Right rearrange forbidden");
					filter ^= 1;
				}
				List<TrackControl.NeigbourTrack> tracks = track.AvailableTracks(asObstacleTrack, car, (TrackControl.Arrangement)filter, 1.0f, 0.3f);
				foreach(var t in tracks) {
					if(!t.available) {
						continue;
					}
					Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> newSafe = Obstacles.Instance.GetSafeTime(car.obstacle, t.trackId, decisionTimeShift);
					Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> choosen = ChooseObstacle(maxSafe, newSafe);
					if(choosen != maxSafe) {
						maxSafe = choosen;
						safeTrack = t.trackId;
					}
				}
				if(safeTrack != asObstacleTrack) {
					dangerSituation = false;
					if(text) {
						text.text = asObstacleTrack.ToString() + " / " + safeTrack.ToString();
					}
					car.SetTrackId(safeTrack);

					if(usingBrakes > 0) {
						usingBrakes--;
						car.carX.brake = brake;
					}
					
					yield return new WaitForSeconds(timedeltaAfterNewTrack);
					continue;
				} else {
					if(useBrakes && maxSafe._1 < brakeDelta) {
						brake = 1;
						usingBrakes = 2;
					}
				}
			}

			if(usingBrakes > 0) {
				usingBrakes--;
				car.carX.brake = brake;
			}

			if(dangerSituation) {
				yield return null;
			} else {
				yield return new WaitForSeconds(0.05f);
			}
		}
	}

	/// <summary>
	/// Bodies lighter than 500 are ignored. Otherwise an over-threshold hit raises an accident and
	/// a softer one tries to slide away.
	/// </summary>
	private void OnAICollision(Collision collision, bool overThreshold, float relativeSpeed, bool opponent, bool trafficCollision) {		
		if(collision.rigidbody && collision.rigidbody.mass < 500) {
			return;
		}

		if(overThreshold) {
			StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
		} else {
			StartCoroutine(GoFromCollisionCheck(collision.collider));
		}
	}

	/// <summary>
	/// The side comes from the sign of the cross product. A car directly to the right gives
	/// Cross(right, forward).y = -1, so y &gt; 0 means left. Rearranging toward that side is then
	/// blocked for rearrangeForbiddenWhileAfterCollision seconds.
	/// </summary>
	void OnAICollisionStay(Collision collision) {
		if(CarLayer(collision)) {
			Vector3 mdir = (collision.gameObject.transform.position - car.transform.position).normalized;
			bool left = Vector3.Cross(mdir, transform.forward).y > 0;
			if(left) {
				collidedLeft.obj = collision.gameObject;
				collidedLeft.timestamp = Time.realtimeSinceStartup;
				collidedLeft.delta = rearrangeForbiddenWhileAfterCollision;
			} else {
				collidedRight.obj = collision.gameObject;
				collidedRight.timestamp = Time.realtimeSinceStartup;
				collidedRight.delta = rearrangeForbiddenWhileAfterCollision;
			}
			if(inCollisionCheck) {
				colliders.Add(collision.collider);
			}
		}
	}

	public AnimationCurve angleOffsetOnCollision;
	public float angleOffsetCoeff;
	public float angleDurationCoeff = 1;
	public float angleBound = 30;
	public AnimationCurve heightOffsetOnCollision;
	public float heightOffsetCoeff;
	public float heightDurationCoeff = 1;
	public float heightBound = 2;
	public AnimationCurve distanceOffsetOnCollision;
	public float distanceOffsetCoeff;
	public float distanceDurationCoeff = 1;
	public float distanceBound = 5;

	private FCamera.AmplifiedValue collisionAngle;
	private FCamera.AmplifiedValue collisionHeight;
	private FCamera.AmplifiedValue collisionDistance;
	private FCamera camera2control;
	bool collisionWithTraffic = false;
	public float collisionCheckAfterTrigger = 0.3f;

	/// <summary>
	/// The offset values are only created when a camera resolves for carName; the other methods
	/// check camera2control before using them.
	/// </summary>
	void InitControlledCamera() {
		if(!camera2control) {
			camera2control = FCamera.holder.Resolve(carName);
		}
		if(camera2control != null) {
			collisionAngle = new FCamera.AmplifiedValue(angleOffsetOnCollision, false);
			collisionHeight = new FCamera.AmplifiedValue(heightOffsetOnCollision, false);
			collisionDistance = new FCamera.AmplifiedValue(distanceOffsetOnCollision, false);
		}
	}

	/// <summary>
	/// If velocity has not changed yet, it waits one fixed step. The change along forward drives
	/// the height and distance offsets, and the change along right drives the angle, each with its
	/// own coefficient, duration and bound.
	/// </summary>
	IEnumerator CheckCollisionReaction(Vector3 velocityBefore) {
		Vector3 delta = velocityBefore - car.rigidbody.velocity;
		if(delta.magnitude < Mathf.Epsilon) {
			yield return new WaitForFixedUpdate();
			delta = velocityBefore - car.rigidbody.velocity;
		}
		float forwardCoeff = Vector3.Dot(delta, car.transform.forward);
		collisionHeight.Restart(forwardCoeff * heightOffsetCoeff, heightDurationCoeff, heightBound);
		collisionDistance.Restart(forwardCoeff * distanceOffsetCoeff, distanceDurationCoeff, distanceBound);
		float rightCoeff = Vector3.Dot(delta, car.transform.right);
		collisionAngle.Restart(rightCoeff * angleOffsetCoeff, angleDurationCoeff, angleBound);
		camera2control.SetDO(collisionDistance);
		camera2control.SetHO(collisionHeight);
		camera2control.SetAO(collisionAngle);
	}
	/// <summary>
	/// Filled by the stay callbacks while a check runs, and cleared by GoFromCollisionCheck every
	/// fixed step.
	/// </summary>
	bool inCollisionCheck = false;
	List<Collider> colliders = new List<Collider>();
	/// <summary>
	/// Only one instance runs at a time. It waits 0.6–1.4 × goBackAfterCollision (e.g. 0.8 s) and
	/// aborts once the opponent has not been reported for over 0.05 s. It then takes the first
	/// available neighbour track that lies away from the opponent.
	/// </summary>
	IEnumerator GoFromCollisionCheck(Collider opponent) {
		if(inCollisionCheck) {
			yield break;
		}
		Debug.LogWarning("Go from collision check start");
		inCollisionCheck = true;
		float timer = 0;
		float timeNoCollision = 0;
		float waitTime = UnityEngine.Random.Range(0.6f, 1.4f) * goBackAfterCollision;
		while(timer < waitTime) {
			yield return new WaitForFixedUpdate();
			timer += Time.fixedDeltaTime;
			timeNoCollision += Time.fixedDeltaTime;
			if(colliders.Contains(opponent)) {
				timeNoCollision = 0;
			}
			colliders.Clear();
			if(timeNoCollision > 0.05f) {
				Debug.LogWarning("Collision ended becouse no collider");
				inCollisionCheck = false;
				yield break;
			}
		}
		Debug.LogWarning("Go back action");
		Vector3 toCollider = opponent.gameObject.transform.position - car.transform.position;

		List<TrackControl.NeigbourTrack> available = track.AvailableTracks(car.desiredTrack.trackId, car, TrackControl.Arrangement.Both, 1.0f, 0.5f);
		foreach(var a in available) {
			if(!a.available) {
				continue;
			}
			CachedSpline.SplinePosition splinePosition;
			float signedDistance;
			Vector3 posOnTrack;
			Vector3 tangent;
			splinePosition = track.Track(a.trackId).GetPositionOnSpline(car.transform.position, out signedDistance, out posOnTrack, out tangent);

			// A negative dot means the nearest point on that track is on the opposite side from
			// the opponent.
			if(Vector3.Dot(toCollider, posOnTrack - car.transform.position) < 0) {
				// Send from collision
                
				Tuple<float, Obstacles.ObstacleDirection, IObstacle, bool> trackInfo = Obstacles.Instance.GetSafeTime(car.obstacle, a.trackId);
				if(trackInfo._1 < 2f) {
					yield return StartCoroutine(GoFromCollisionCheck(opponent));
				} else {
					car.SetTrackId(a.trackId, splinePosition, signedDistance);
					UnityEngine.Debug.LogWarning("Go back action - Ok");
				}
				break;
			}
		}

		inCollisionCheck = false;
	}

	private struct CollidedTraffic {
		public Collider collider;
		public TrafficAgent agent;
		public float initialDirection;
	}
	private CollidedTraffic collidedTraffic;

	/// <summary>
	/// While still touching the recorded traffic collider, it keeps calling ActivateThrowAway with
	/// the direction taken at the first hit.
	/// </summary>
	void OnPlayerCollisionStay(Collision collision) {
		if(collidedTraffic.collider != null && collision.collider == collidedTraffic.collider && collidedTraffic.agent != null) {
			collidedTraffic.agent.ActivateThrowAway(collidedTraffic.initialDirection);
		}

		if(inCollisionCheck) {
			colliders.Add(collision.collider);
		}
	}

	/// <summary>
	/// The escape check and the camera reaction start before the mass filter, so light bodies still
	/// move the camera. Over-threshold hits crash the car; softer traffic hits are recorded for the
	/// stay callback.
	/// </summary>
	void OnPlayerCollision(Collision collision, bool overThreshold, float relativeSpeed, bool opponent, bool trafficCollision) {
		if(isFinished) {
			return;
		}
		StartCoroutine(GoFromCollisionCheck(collision.collider));

		Rigidbody body = collision.collider.gameObject.GetComponent<Rigidbody>();

		if(camera2control != null) {
			StartCoroutine(CheckCollisionReaction(prevVelocity));
		}

		if(body && body.mass < 500) {
			return;
		}

		if(overThreshold) {
			Crash(collision);
			StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, car);
		} else {
			if(trafficCollision) {
				collidedTraffic.collider = collision.collider;
				collidedTraffic.agent = collision.collider.gameObject.GetComponent<TrafficAgent>();
				collidedTraffic.initialDirection = car.transform.forward.PseudoScalarXZ(collision.collider.transform.forward);
			}
		}
	}

	private int workerId;
	IEnumerator GearAfterCollisionassss() {
		// Only the most recently started run removes the auto gear, because an earlier run sees a
		// newer workerId.
		int currId = ++workerId;
		car.SetAutoGear(this, false, true);		
		yield return new WaitForSeconds(4);
		if(currId == workerId) {
			car.RemoveAutoGear(this);
		}
	}

	/// <summary>
	/// A traffic collider already under check is skipped. The traffic flag is reset here so that a
	/// hit during the check cancels the near miss.
	/// </summary>
	void OnTrafficTrigger(Collider c) {
        if (!inCheck.Contains(c) && c.gameObject.layer == trafficLayer)
        {
			collisionWithTraffic = false;
			inCheck.Add(c);
			if(!car.crashed) {
				StartCoroutine(CheckNearMiss(c));
			}
		}
	}
	List<Collider> inCheck = new List<Collider>();
	public AnimationCurve triggerActivationDistance;

	/// <summary>
	/// The first test is the signed x/z distance of the car from the plane through the traffic car
	/// with normal tr.right; more than 3 rejects. The second threshold comes from the curve
	/// evaluated at the facing alignment, e.g. 1 for the same direction, and is compared in squared
	/// form.
	/// </summary>
	private bool CheckTrigger(Transform tr) {
		Vector3 f = tr.forward;
		Vector3 r = tr.right;
		Vector3 tcp = tr.position;
		Vector3 cp = car.transform.position;

		// Distance from plane.
		float d = r.x * tcp.x + r.z * tcp.z;
		float dCar = r.x * cp.x + r.z * cp.z - d;
		if(Mathf.Abs(dCar) > 3) {
			return false;
		}

		// Distance along plane.
		float distanceToActivate = triggerActivationDistance.Evaluate(Vector3.Dot(car.transform.forward, f));
		return tcp.Distance2(cp) < distanceToActivate * distanceToActivate;
	}

	private bool CheckPass(Collider c, Transform tr) {
		// True once the traffic car lies behind a point 5 units ahead of this car; the loop climbs
		// parents to find the TrafficAgent whose pass sound is played.
		if(Vector3.Dot(tr.position - (car.transform.position + car.transform.forward * 5), car.transform.forward) < 0) {
			Transform parent = tr;
			TrafficAgent agent = null;
			while (parent && !(agent = parent.GetComponent<TrafficAgent>())) {
				parent = parent.transform.parent;
			}
			if(agent) {
				car.csound.StartPass(agent.GetPassSound(car.transform));
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Polls every fixed step until both trigger and pass have been seen or the window ends, then
	/// waits out the remainder. For example, with a 0.3 s window and both seen after 0.1 s, it
	/// waits another 0.2 s. A near miss counts only if triggered and no traffic hit occurred.
	/// </summary>
	private IEnumerator CheckNearMiss(Collider c, bool trigged = false) {
		Transform tr = c.transform;

		float checkTime = collisionCheckAfterTrigger;

		bool passSound = false;
		while((!trigged || !passSound) && checkTime > 0) {
			trigged = trigged || CheckTrigger(tr);
			passSound = passSound || CheckPass(c, tr);
			checkTime -= Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		if(checkTime > 0) {
			yield return new WaitForSeconds(checkTime);
		}

		if(!collisionWithTraffic && trigged) {
			StagesManager.ProcessEvent(StageBase.StageEvent.NearMiss, car);
			car.csound.OnNearMiss();
		}
		inCheck.Remove(c);
	}

	private CrashController _crashControllerInstance;

	void Start() {
		ResolveDependencies();
	}

	/// <summary>
	/// The crash controller is created only once; later calls do nothing. Nitro is switched off
	/// first.
	/// </summary>
	public void Crash(Collision collision, FixedCamera controller = null) {
		if (_crashControllerInstance == null) {
			car._ApplyNitro(false);
			_crashControllerInstance = CrashController.Create();
			_crashControllerInstance.playerName = carName;
			_crashControllerInstance.Collision = collision;
			_crashControllerInstance.Car = car;
			if (controller != null) {
				_crashControllerInstance.CameraController = controller;
			}
		}
	}
}
