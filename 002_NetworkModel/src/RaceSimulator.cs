/*
 * Implements IOpponentsView to run a single Fast-mode race for the player car in RaceLite and
 * record the finish time for each distance. Start sets this object as RaceLite.OpponentsView. If
 * no RaceLite exists it instantiates the prefab, whose Awake and Start begin the race; otherwise
 * it resets and restarts the existing one. When the race ends, RaceLite calls ProcessRaceStats,
 * which returns false here so RaceLite caches the results, and then OnRaceOver, which fills Stats
 * and sets Finished. The start zone, traction control, nitro gear and gear-switch settings are
 * only stored and handed back by getters.
 */
using System.Collections.Generic;
using UnityEngine;
using dependency;
public class RaceSimulator : IOpponentsView {
	private RaceLite                _race;
	private float                   _startZone = -1f;
	private bool                    _useTc = false;
	private int                     _nitroGear = -1;
    private float                   _gearSwitch = 1.0f;
	private float                   _processingTime = 0.02f;

	public RaceSimulator(float startZone = -1.0f, bool useTc = false, int nitroGear = -1, float gearSwitch = 1.0f, float processingTime = 0.02f) {
		_nitroGear = nitroGear;
		_startZone = startZone;
        _useTc = useTc;
        _gearSwitch = gearSwitch;
		_processingTime = processingTime;
		Fast = true;
		IsPlayer = true;
		Stats = new Opponents.Stats[Opponents.Distance.Lengths.Length];

        _race = RaceLite.Instance;
	}

	/// <summary>
	/// Steps forward in fixed-delta steps with speed = speed + accel·t + accel2·t² + accel3·t³
	/// until the distance is reached, then interpolates inside the last step. For example, speed
	/// 10, accel 0, distance 0.9 and a step of 0.02: the distance grows by about 0.2 per step, ends
	/// between 0.8 and 1.0, factor ≈ 0.5, and the result is about time + 0.09. If the distance
	/// falls between steps, an error is logged and the loop stops.
	/// </summary>
	public static float ExtrapolateTime(float time, float distance, double speed, double accel, double accel2 = 0.0, double accel3 = 0.0) {
		double t1 = 0.0, t2 = 0.0;
		double d1 = 0.0, d2 = 0.0;
		while(d2 < distance) {
			t1 = t2;
			t2 = t2 + Time.fixedDeltaTime;
			var s = speed + accel * t2 + accel2 * t2 * t2 + accel3 * t2 * t2 * t2;
			d1 = d2;
			d2 = d2 + s * Time.fixedDeltaTime;
			if(d2 < d1) {
				Debug.LogError("Extrapolation error");
				break;
			}
		}
		var factor = (distance - d1) / (d2 - d1);
		return time + Mathf.Lerp((float)t1, (float)t2, (float)factor);
	}

	public bool Graphics {
		get;
		set;
	}

	public void SetNitroGear(int ng) {
		_nitroGear = ng;
	}

    public void SetGearSwitchParam(float param)
    {
        _gearSwitch = param;
    }

	/// <summary>
	/// A new RaceLite is instantiated only after OpponentsView has been set, because its Awake
	/// reads it. When Graphics is false, every renderer in the prefab is switched off.
	/// </summary>
	public void Start(int distance, string car, UpgradeData2.UpgradeList upgrades, BoosterData.BoostersContainer boosters, bool performanceCalc = false) {
		Finished = false;
		RaceLite.OpponentsView = this;
		Car = new Opponents.Car();
		Car.Name = car;
		UpgradeList = upgrades;
		BoostersList = boosters;
		Distance = distance;
		if(_race == null) {
			var tmp = Object.Instantiate(ResourcesLoader.Load("Opponents/RaceLite")) as GameObject;
			_race = tmp.GetComponent<RaceLite>();
			_race.performaceCalculate = performanceCalc;
			if(!Graphics) {
				var _3dmodels = new List<Renderer>(tmp.GetComponentsInChildren<Renderer>());
				_3dmodels.ForEach(x => {
					x.enabled = false;
				});
			}
		} else {
			_race.performaceCalculate = performanceCalc;
			_race.Reset();
			_race.StartRace();
		}
		// Set after the race is started. It is read when AsyncJob is started, which happens at
		// least one frame later.
		_race.processingTime = _processingTime;
	}

	/// <summary>
	/// For each distance from 1 onward, the first recorded time is used, or the distance is marked
	/// as failed if none was recorded. The entry for the raced distance is then rebuilt in the same
	/// way.
	/// </summary>
	public void OnRaceOver() {
		for(int i = 1; i < Opponents.Distance.Lengths.Length; i++) {
			if(Car.RaceData[i].RaceStats.Count > 0) {
				Stats[i] = new Opponents.Stats {
					Time = Car.RaceData[i].RaceStats[0].time,
				};
			} else {
				Stats[i] = new Opponents.Stats {
					raceFail = true
				};
			}
		}
		Stats[Distance] = new Opponents.Stats();
		if(Car.RaceData[Distance].RaceStats.Count > 0) {
			Stats[Distance].Time = Car.RaceData[Distance].RaceStats[0].time;
		} else {
			Stats[Distance].raceFail = true;
		}
		Finished = true;
	}

	public void Release() {
	}


	public float GearSwitchCoeff() {
		return _gearSwitch;
	}

	/// <summary>
	/// Returning false makes RaceLite store the results in Car.RaceData caches.
	/// </summary>
	public bool ProcessRaceStats(Opponents.Stats stats) {
		return false;
	}

	public float StartZone() {
		return _startZone;
	}

	public bool UseTC() {
		return _useTc;
	}

	public int NitroGear() {
		return _nitroGear;
	}

	public bool Fast { get; private set; }
	public Opponents.Car Car { get; private set; }
	public int Distance { get; private set; }
	public Opponents.Quota Quota { get; private set; }
	public UpgradeData2.UpgradeList UpgradeList { get; private set; }
	public BoosterData.BoostersContainer BoostersList { get; private set; }
	public bool IsPlayer { get; private set; }
	public bool Finished { get; private set; }
	public Opponents.Stats[] Stats { get; private set; }

}
