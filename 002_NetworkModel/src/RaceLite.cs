/*
 * Builds one player car from the static OpponentsView, places it on a start track and advances the
 * CarX simulation until a stage reports that the race is over or the car has crashed. In Fast mode
 * a coroutine runs many physics ticks per frame within a time budget; otherwise FixedUpdate runs
 * one tick per Unity fixed step. Awake registers the stage processors that set _finished. The
 * first Update that sees _finished sets _exit, and the next Update collects the results, hands
 * them to OpponentsView, shuts down the stages and the car, and clears OpponentsView.
 * PhysicsHandler.EmptyFixedUpdate is a shared static flag that the coroutine and the teardown
 * switch on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CarX;
using dependency;


/// <summary>
/// Runs one hidden drag race at a time and steps the CarX simulation by hand instead of waiting for
/// Unity's fixed step. Only one instance is expected; Awake overwrites the static reference. It wakes after the
/// other scripts of its prefab, so the track's markers and progress are registered when Awake sets up the finish.
/// </summary>
[DefaultExecutionOrder(100)]
public class RaceLite : MonoBehaviour {
	/// <summary>
	/// World distance between cars that share a track. PlaceCarOnStart turns it into a fraction of
	/// the race length.
	/// </summary>
	const float StartOffsetDistance = 5f;
	[SerializeField] TrackControl           _track;
	/// <summary>
	/// Track indices that SelectStartPoints hands out to the cars in order.
	/// </summary>
	[SerializeField] int[]                  _startTracks;
	[SerializeField] PhysicMaterial[]       _raceMaterials;
	/// <summary>
	/// Every car that PhysicsUpdate steps. Reset clears it and CreateCar adds to it.
	/// </summary>
	[SerializeField] List<CarDragRace>      _cars = new List<CarDragRace>();
	[SerializeField] int                    _preProcessCarsSteps;
	[SerializeField] StageBase              _stage;
	/// <summary>
	/// Set by the stage processors or by the tick cap in AsyncJob. Update turns it into _exit one
	/// frame later.
	/// </summary>
	bool                                    _finished = false;
	bool                                    _exit = false;
	/// <summary>
	/// Stays true from StartAsync until teardown, so a new job waits while an old one still holds
	/// it.
	/// </summary>
	bool                                    _asyncJobWorking = false;
	CarDragRace                             _car;
	/// <summary>
	/// Counts ticks run by AsyncJob for its cap. FixedUpdate uses the value 0 to skip the first
	/// fixed step.
	/// </summary>
	int                                     _times = 0;
	/// <summary>
	/// Time budget per frame, in seconds, for AsyncJob when OpponentsView is a simulator.
	/// </summary>
	public float                            processingTime = 0.035f;
	RaceStats                               _stats;
	/// <summary>
	/// When true, AsyncJob's budget becomes so large that it never yields, and the run time is
	/// logged at the end.
	/// </summary>
	public bool								performaceCalculate = false;

	private static RaceLite                 _instance;
	public static RaceLite Instance
	{
		get
		{
			return _instance;
		}
	}

	
	/// <summary>
	/// Must be set before this component wakes, because Awake → Reset → SetupFinish reads its
	/// Distance. Teardown sets it back to null.
	/// </summary>
	public static IOpponentsView OpponentsView { get; set; }

	void OnDestroy()
	{
		this.UnregisterDependency<RaceLite>();

		if(_car)
			DestroyImmediate(_car.gameObject);
		
		base.StopAllCoroutines();

		// Leaves the shared flag false, because teardown in Update sets it to true after each
		// race.
		PhysicsHandler.EmptyFixedUpdate = false;
		_instance = null;
	}

	/// <summary>
	/// Uses OpponentsView.Distance as an index into the table of race lengths.
	/// </summary>
	void SetupFinish() {
		_track.InitRaceDistance(Opponents.Distance.Lengths[OpponentsView.Distance]);
	}

	/// <summary>
	/// Returns null when the prefab can't be loaded. Otherwise it takes away the sphere collider
	/// found in the children and the root box collider, making the box's rigidbody kinematic first.
	/// </summary>
	CarDragRace LoadCar(string carName, bool lookInPreloaded = true) {
		var rcPrefab = GameAssetLoader.Instance.LoadCar(carName);
		if(rcPrefab == null) {
			Debug.LogError("Can't load car by name " + carName);
			return null;
		}
		GameObject rc = Instantiate (rcPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		rc.gameObject.SetActive(true);
		rc.name = carName;

		var sphereCollider = rc.GetComponentInChildren<SphereCollider>();
		if(sphereCollider != null)
			DestroyImmediate (sphereCollider);
		
		var boxCollider = rc.GetComponent<BoxCollider>();
		if(boxCollider != null) {
			boxCollider.attachedRigidbody.isKinematic = true;
			DestroyImmediate(boxCollider);
		}

		return rc.GetComponent<CarDragRace>();
	}

	/// <summary>
	/// The car is registered under its driver name only if no car already holds that name. A
	/// negative playerCarId skips the player notification.
	/// </summary>
	CarDragRace CreateCar(string carName, string driverName, int playerCarId) {
		CarDragRace car = LoadCar (carName);
		car.driverName = driverName;
		car.gameObject.layer = LayerMask.NameToLayer("Cars");
		if(playerCarId >= 0)
			car.notifyAsPlayerCar(playerCarId);

		var exists = CarDragRace.holder.Resolve(car.driverName);
		if(exists == null)
			CarDragRace.holder.Register(car, car.driverName);
		car.InitCarX();
		
		_cars.Add(car);

		return car;
	}

	void CreateCars() {
		// A "player" car left over from an earlier race is unregistered and dropped, so a new car
		// is created for this race.
		_car = CarDragRace.holder.Resolve("player");
		if(_car) {
			CarDragRace.holder.Unregister(_car);
			_car = null;
		}
		if(_car == null) {
			_car = CreateCar(OpponentsView.Car.Name, "player", -1);
			_car.DisableShading = true;
            // In Fast mode every renderer on the car is switched off, since nothing is drawn.
            if(OpponentsView.Fast)
            {
			    List<Renderer> _3dmodels = new List<Renderer>(_car.GetComponentsInChildren<Renderer>());
			    _3dmodels.ForEach(x => {
				    x.enabled = false;
			    });

            }
		} else {
			_car.rigidbody.velocity = Vector3.zero;
			_car.rigidbody.drag = 0f;
			_car.rigidbody.angularVelocity = Vector3.zero;
			_car.rigidbody.angularDrag = 0f;
			_car.transform.position = Vector3.up;
			_car.transform.forward = Vector3.forward;
			_car.carX.rpm = 800f;
			_car.InitCarX();
			_cars.Add(_car);
		}
		var upData = _car.gameObject.GetComponent<CarUpgradeData>();
		upData.upgrades = OpponentsView.UpgradeList;
		// Opponents get their upgrades scaled by the quota. A player gets the booster list applied
		// instead.
		if (!OpponentsView.IsPlayer)
		{
			upData.isOpponent = true;
			upData.Quota = OpponentsView.Quota;
			upData.ApplyOpponent();
		}
		else
		{
			upData.boosters = OpponentsView.BoostersList;
			upData.ApplyPlayer();
		}
		_car.carX.positionIntegration = true;
		var carpl = _car.GetComponent<FakeCarPhysic>();
		carpl.IsTestRace = true;

		_finished = false;
	}

	/// <summary>
	/// Each pass runs one PhysicsUpdate and then the FixedUpdate of every registered handler. Null
	/// handlers are skipped and removed after the pass. Traced from _times = 0: the checks for 0
	/// through 6000 fail, so 6001 full passes run; on the next pass _finished is set, PhysicsUpdate
	/// still runs once, and the handler loop is skipped.
	/// </summary>
	IEnumerator AsyncJob(float timeLimit) {
		PhysicsHandler.EmptyFixedUpdate = false;
		float timeStampBegin = Time.realtimeSinceStartup;
		if(performaceCalculate) {
			timeLimit = 1e7f;
		}
		bool interrupted = false;
		while(_asyncJobWorking && !_finished) {
			if(_times++ > 6000)
				_finished = true;
			PhysicsUpdate();
			int Count = PhysicsHandler.PhysicsHandlers.Count;
			bool shouldCleanup = false;
			for(int i = 0;i < Count && !_finished;i++) {
				PhysicsHandler handler = PhysicsHandler.PhysicsHandlers[i];
				if(handler!= null) {
					handler.FixedUpdate ();
				} else {
					shouldCleanup = true;
				}
			}
			if(shouldCleanup)
				PhysicsHandler.PhysicsHandlers.RemoveAll(x => x == null);
			// When the budget is used up, the shared flag stays set for the one frame this
			// coroutine yields. After that the budget timer starts again.
			if(Time.realtimeSinceStartup - timeStampBegin > timeLimit) { // split to frames
				PhysicsHandler.EmptyFixedUpdate = true;
				interrupted = true;
				yield return null;
				PhysicsHandler.EmptyFixedUpdate = false;
				timeStampBegin = Time.realtimeSinceStartup;
			}
		}
		if(performaceCalculate) {
			// The timer is reset at every yield, so this logs only the time since the last yield.
			// That is the whole run only when no yield happened.
			Debug.Log(string.Format("PerformaceCalculate {0} interuppted {1}", (Time.realtimeSinceStartup - timeStampBegin), interrupted));
		}
		PhysicsHandler.EmptyFixedUpdate = false;
	}

	/// <summary>
	/// The first fixed step after a Reset only moves _times from 0 to 1. Outside Fast mode, each
	/// later step runs one physics tick here.
	/// </summary>
	void FixedUpdate() {
		if(_exit) {
			return;
		}
		if(_times == 0) {
			_times ++;
			return;
		}
		if(OpponentsView != null && !OpponentsView.Fast) {
			PhysicsUpdate();
		}
	}

	/// <summary>
	/// Waits until a previous job has released the flag, claims it, and waits one more frame.
	/// Non-simulator views get a budget of 1e6 seconds, so the whole race runs inside a single
	/// frame.
	/// </summary>
	IEnumerator StartAsync() {
		if(!OpponentsView.Fast)
			yield break;

		while(_asyncJobWorking)
			yield return null;
		_asyncJobWorking = true;
		yield return null;
		StartCoroutine(AsyncJob(Race.IsSimulator(OpponentsView) ? processingTime : 1e6f));
	}

	/// <summary>
	/// Results are gathered one Update after the Update that saw _finished. They go to the "player"
	/// AiDrag and RaceStats.
	/// </summary>
	void Update() {
		if(_exit) {
			_exit = false;
			AiDrag AiDrag;
			this.ResolveObject(out AiDrag, "player", true);
			if(AiDrag != null) {
				var time = _stats.GetRaceTime("player");
				var carStats = _stats.GetCarStats("player");
				var race = new Opponents.Stats {
					Time = time,
					Speed = (float) AiDrag.FinishSpeed,
					Accel = (float) AiDrag.FinishAccel,
					Accel2 = (float) AiDrag.FinishAccel2,
					SpeedByTime = AiDrag.speedByTime,
					raceFail = !carStats.success
				};
				// When the view does not take the stats, a failed run marks the distance as having
				// failures, and a successful run is cached with the quota. Every other distance
				// also caches the time AiDrag recorded for it.
				if(!OpponentsView.ProcessRaceStats(race)) {
					if(!carStats.success) {
						OpponentsView.Car.RaceData[OpponentsView.Distance].opponentStatsWithFails = true;
					} else {
						OpponentsView.Car.RaceData[OpponentsView.Distance].raceCache.Add(new Opponents.QuotaStat(OpponentsView.Quota, race));
					}
					for(int i = 0; i < Opponents.Distance.Lengths.Length; i++) {
						if(i != OpponentsView.Distance) {
							OpponentsView.Car.RaceData[i].raceCache.Add(new Opponents.QuotaStat(AiDrag.RaceTimes[i]));
						}
					}
				}
				_stats.Reset();
				AiDrag.Reset();
			}
			// Goes through a copy of the current stage list and then clears the live list.
			foreach( var stage in new List<StageBase>(StagesManager.CurrentStages())) {
				foreach(var controller in stage.controllers) {
					controller.Reset();
				}
				stage.Deactivate();
			}
			StagesManager.CurrentStages().Clear();
			OpponentsView.OnRaceOver();
			CarDragRace.holder.Unregister(_car);
			Destroy(_car.gameObject);
			_car = null;
			_asyncJobWorking = false;
			// Reset calls SetupFinish, which reads OpponentsView, so OpponentsView can only be
			// cleared after this call.
			Reset();
			PhysicsHandler.EmptyFixedUpdate = true;
			OpponentsView = null;
		} else if(_finished) {
			_exit = true;
		}
	}

	/// <summary>
	/// Each car's minHeight and srpoints are reset before the tick. The Simulator phases run in
	/// this order, and the wheel-contact state is read after the tick.
	/// </summary>
	void PhysicsUpdate() {
		foreach(var car in _cars) {
			car.minHeight = 100f;
			car.srpoints.Clear();
		}

		Simulator.instance.UpdateWheels();
		Simulator.instance.PreFixedTickUpdate ();
		Simulator.instance.FixedTickUpdate ();
		Simulator.instance.PostFixedTickUpdate ();
		foreach(var car in _cars) {
			car.wheelsWithCollision = car.carX.WheelsOnRoad();
		}
	}

	/// <summary>
	/// Fills the tracks in blocks. With 3 cars and 2 start tracks, racersPerTrack = ceil(1.5) = 2,
	/// so cars 0 and 1 get _startTracks[0] and car 2 gets _startTracks[1].
	/// </summary>
	int[] SelectStartPoints()
	{
		List<int> result = new List<int>();
		var racersPerTrack = Mathf.Max(1, Mathf.CeilToInt((float)_cars.Count / (float)_startTracks.Length));
		for(int i = 0; i < _cars.Count; i++)
		{		
			var n = Mathf.FloorToInt((float)(i / racersPerTrack));
			result.Add(_startTracks[n]);
		}
		return result.ToArray();
	}

	void Awake(){
		_instance = this;
		this.RegisterDependency<RaceLite> ();
		_stats = GetComponent<RaceStats>();
		Reset();
		// Both a finished race and a car accident end the run by setting _finished. An accident is
		// also logged as an error.
		StagesManager.SetupProcessor((CarDragRace car, StageBase.StageEvent sevent) => { _finished = true; return false; }, StageBase.StageEvent.RaceOver);
		StagesManager.SetupProcessor((CarDragRace car, StageBase.StageEvent sevent) => { _finished = true; Debug.LogError("CarAccident"); return false; }, StageBase.StageEvent.CarAcciedent);
	}

	void Start () {
		StartRace ();
	}


	/// <summary>
	/// With a marker, the car is placed on the marker and its track state comes from the marker
	/// position. Without one, both position and heading come from the spline at the start point,
	/// moved by the offset.
	/// </summary>
	void PlaceCarOnStart(CarDragRace car, int trackN, int offset = 0, Transform startMarker = null) {
		var pos = _track.StartPosition(trackN).Duplicate();
		// For example, offset -1 on a race 400 long gives -5 / 400 = -0.0125, added to both the
		// global and the local position.
		float spacing = offset * StartOffsetDistance / _track.GetRaceLength();
		pos.globalPosition += spacing;
		pos.position += spacing;
		car.startedAt = new CarDragRace.StartedAt {
			track = trackN,
			position = pos.globalPosition
		};
		if(startMarker != null) {
			car.SetPosition(startMarker.position, startMarker.forward);
			var snippet = _track.GetTrack(startMarker.position, -1, false);
			float r;
			Vector3 p, q;
			var currentPosition = _track.GetTrackInfo(startMarker.position, trackN, out r, out p, out q, pos);
			car.desiredTrack.primary.Set(trackN, currentPosition, r);
			car.desiredTrack.from.Set(snippet._1, snippet._2, snippet._3);
		}
		else {
			Vector3 r, q;
			CachedSpline.SplinePosition s = new CachedSpline.SplinePosition();
			_track.GetTrackInfo(pos.globalPosition, trackN, out r, out q, s);
			car.SetPosition(r, q);
			car.desiredTrack.from.Set(trackN, s, 0.0f);
			car.desiredTrack.primary.Set(trackN, s, 0.0f);
		}
		car.ApplyCarDesc();
	}

	/// <summary>
	/// Calls SetupFinish, so OpponentsView must already be set.
	/// </summary>
	public void Reset() {
		SetupFinish();
		_car = null;
		_times = 0;
		_exit = false;
		_finished = false;
		_cars.Clear();
	}

	/// <summary>
	/// Order matters: the finish and the cars must exist before start tracks are chosen, and the
	/// cars are placed before the stage is activated.
	/// </summary>
	public void StartRace() {
		SetupFinish();
		CreateCars();
		var startTracks = SelectStartPoints();
		List<Tuple<PhysicMaterial, CarX.IMaterial>> wheelMaterial = new List<Tuple<PhysicMaterial, CarX.IMaterial>>();
		foreach(var physicMaterial in _raceMaterials)
		{
			var tmp = new GameObject(physicMaterial.name);
			var mtrl = tmp.AddComponent<CarX.Material>();
			tmp.transform.parent = this.transform;
			// The wheel material is picked by the lower-case name of the physic material. Unknown
			// names are logged and left out of the list.
			if(physicMaterial.name.ToLower() == "grass")
				mtrl.surfaceType = SurfaceType.grass;
			else if(physicMaterial.name.ToLower() == "sand")
				mtrl.surfaceType = SurfaceType.sand;
			else if(physicMaterial.name.ToLower() == "asphalt")
				mtrl.surfaceType = SurfaceType.asphalt;
			else if(physicMaterial.name.ToLower() == "snow")
				mtrl.surfaceType = SurfaceType.snow;
			else if(physicMaterial.name.ToLower() == "ice")
				mtrl.surfaceType = SurfaceType.ice;
			else if(physicMaterial.name.ToLower() == "earth")
				mtrl.surfaceType = SurfaceType.earth;
			else {
				Debug.Log("Unknown physic material type");
				continue;
			}
			mtrl.friction = physicMaterial.staticFriction;
			mtrl.rollFriction = physicMaterial.dynamicFriction;
			wheelMaterial.Add(Tuple.Create(physicMaterial, (CarX.IMaterial)mtrl));
		}
		StartMarker common_markers = this.ResolveType<StartMarker>();
		// A counter per track that is decremented for each car on that track, so the cars sharing
		// a track get offsets 0, -1, -2 and so on.
		var offsetByTrack = new int[_track.tracks.Length];
		for(int i=0;i<_cars.Count;i++)
		{
			var startTrack = startTracks[i];
			// A StartMarker registered under the track number comes before the common one. When
			// there are fewer markers than cars, the car is placed using the spline.
			var separate_markers = this.ResolveType<StartMarker>(startTrack.ToString(), true);
			var markers = separate_markers != null ? separate_markers : common_markers;
			var marker = markers.markers.Count > i ? markers.markers[i] : null;
			PlaceCarOnStart(_cars[i], startTrack, offsetByTrack[startTrack], marker);
			offsetByTrack[startTrack]--;
			_cars[i].roadMaterials = wheelMaterial;
		}
		_stage.activate ();
		// One physics tick runs before the async job starts, so wheel contact is already set.
		PhysicsUpdate ();
		StartCoroutine(StartAsync());
	}
}
