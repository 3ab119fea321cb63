/*
 * Applies upgrades, boosters and 75 extra mass units to a car's CarX description on its first
 * physics step. Start fills in player upgrades and tournament boosters when they are not set.
 * FixedUpdate then runs ApplyOpponent or ApplyPlayer once, guarded by applied. For opponents,
 * setting Time asks for a quota and rating looked up from Opponents by car name, distance and
 * time, while setting Quota supplies one directly, so isOpponent, upgrades and Time or Quota must
 * be set before that first step.
 */
using System.Linq;
using System;
using NetworkModel;
using UnityEngine;

public class CarUpgradeData : MonoBehaviour
{
    private bool applied;
    
    [NonSerialized]
    public UpgradeData2.UpgradeList upgrades;
    [NonSerialized]
    public UpgradeData2.Result upgradeData;
    [NonSerialized]
    public bool isOpponent;
    [NonSerialized]
    public BoosterData.BoostersContainer boosters;

    bool _calcTime = false;
    float _time;

    Opponents.Quota _quota;

    float _raiting = 0f;

    void ResolveDependencies()
    {
    }

    public float raiting
    {
        get { return _raiting; }
        set { _raiting = value; }
    }

    public float nitroDuration
    {
        get
        {
            // Nitro values read 0 until an Apply call sets upgradeData.
            return upgradeData != null ? upgradeData.nitroDuration : 0.0f;
        }
    }

    public int nitroCount
    {
        get
        {
            return upgradeData != null ? upgradeData.nitroCount : 0;
        }
    }
    
    /// <summary>
    /// This is valid only after an Apply call has set upgradeData.
    /// </summary>
    public CarX.CarDesc.TorqueCurveSample[] nitroCurve
    {
        get
        {
            return upgradeData.nitroTorque;
        }
    }

    public CarX.CarDesc.TorqueCurveSample[] defaultCurve
    {
        get
        {
            return upgradeData.carDescr.engine.torqueCurveSamples;
        }
    }

    public bool hasStartInsurance
    {
        get
        {
            return boosters != null && boosters.Contains(BoosterData.Type.StartInsurance);
        }
    }

    public float Time
    {
        get
        {
            return _time;
        }

        set
        {
            // Setting Time after Quota makes ApplyOpponent replace that quota with a looked-up
            // one.
            _time = value;
            _calcTime = true;
        }
    }

    public Opponents.Quota Quota
    {
        set
        {
            _quota = value;
            _calcTime = false;
        }
    }

    void Start()
    {
        ResolveDependencies();
        if (upgrades == null)
            CheckAndPreparePlayer();
    }

	void FixedUpdate ()
	{
        // Both Apply methods set applied, so upgrades go in on only one physics step.
        if (applied)
            return;
        if (isOpponent)
            ApplyOpponent();
        else
            ApplyPlayer();
	}

    void CalculateQuota()
    {
        CarDragRace car = GetComponent<CarDragRace>();

        // Null upgrades select the default Opponents instance.
        Opponents opponents = upgrades != null && upgrades.raceMod ? Opponents.RaceInstance : Opponents.Instance;

        if (Settings.Instance.levelData.raceType != LevelData.RaceType.Slalom) {
            // Normal drag distance
            int dist = (int)Settings.Instance.levelData.dragDistance;

            _quota = opponents.GetQuota(car.name, dist, _time);


            // A tournament rating written through ref takes precedence. Otherwise the rating comes
            // from the Opponents table.
            if (!Tournament.GetCurrentOpponentRating(ref _raiting)) {
                _raiting = opponents.GetRating(car.name, dist, _time);
            }
                



            Debug.Log(string.Format("Distance : {0}, Opponent quota : {1}", Opponents.Distance.Names[dist], _quota));
        }
        else {
            // Slalom distance
            _quota = opponents.GetQuota(car.name, Settings.Instance.levelData.RaceDistance, _time);
            _raiting = opponents.GetRating(car.name, Settings.Instance.levelData.RaceDistance, _time);
            Debug.Log(string.Format("Distance : {0}, Opponent quota : {1}", Opponents.Distance.Names[Settings.Instance.levelData.RaceDistance], _quota));
        }
    }

    public float RandomTime(float from = 0.5f, float to = 1f)
    {
        CarDragRace car = GetComponent<CarDragRace>();

        // Picks a time between the first and last stored race times. Example: 40 and 50 with a
        // random factor of 0.7 give 47. An empty cache returns 0.
        Opponents opponents = upgrades.raceMod ? Opponents.RaceInstance : Opponents.Instance;

        Opponents.RaceCache cache = null;

        if (Settings.Instance.levelData.raceType != LevelData.RaceType.Slalom) {
            int dist = (int)Settings.Instance.levelData.dragDistance;
            cache = opponents.GetRaceCache(car.name, dist);
        }
        else {
            cache = opponents.GetRaceCache(car.name, Settings.Instance.levelData.RaceDistance);
        }

        if (cache == null || cache.RaceStats.Count <= 0)
        {
            Debug.LogError("Unable get random time, invalid car race cache");
            return 0f;
        }

        float t1 = cache.RaceStats[0].Time;
        float t2 = MicroLinq.Last<Opponents.QuotaStat>(cache.RaceStats).Time;

        return Mathf.Lerp(t1, t2, UnityEngine.Random.Range(from, to));
	}

    void UpdateMass(CarX.CarDesc descr)
    {
        // Mass is added to both the description and the Rigidbody so they stay equal. Each call
        // adds another 75.
        descr.weight.mass += 75f;
        GetComponent<Rigidbody>().mass += 75f;
    }

    void CheckAndPreparePlayer()
    {

        CarDragRace car = GetComponent<CarDragRace>();

        if (car == null || !car.isPlayerCar)
            return;

        if (upgrades == null)
        {
            // The car is matched by Model equal to the GameObject name. If no car matches, an
            // empty UpgradeList(false) is used and a warning is logged.
            NetworkModel.Car playerCar = Settings.SplitScreen
                                             ? Settings.Instance.LocalMultiplayerCars.Find(a => a.Model == car.name)
                                             : Settings.Instance.profile.Cars.Find(a => a.Model == car.name);

            if (playerCar != null)
            {
                upgrades = new UpgradeData2.UpgradeList(playerCar.Upgrades);
            }
            else
            {
                upgrades = new UpgradeData2.UpgradeList(false);

                Debug.LogWarning("Can't find upgrade data for car " + car.name);
            }
        }

        // Tournament boosters are used only when none were assigned.
        if (boosters == null && Tournament.current)
        {
            boosters = Tournament.current.boosters;
        }
    }

    public void ApplyPlayer()
    {
        if (upgrades == null)
            CheckAndPreparePlayer();

        CarX.Car car = GetComponent<CarX.Car>();


        // Players get no quota. Boosters are layered on the upgraded result, then SetCarDesc and
        // ApplyCarDesc push it to the car.
        upgradeData = UpgradeData2.ApplyUpgrades(car, upgrades, null);
        if (boosters != null)
            upgradeData = BoosterData.ApplyBoosters(boosters, upgradeData);
        UpdateMass(upgradeData.carDescr);
        
        car.SetCarDesc(upgradeData.carDescr, true);
        car.ApplyCarDesc();
        applied = true;

        
    }

    public void ApplyOpponent()
    {
        // The quota is looked up only if Time was set after the last Quota assignment.
        if (_calcTime) CalculateQuota();

        CarX.Car car = GetComponent<CarX.Car>();
        
        upgradeData = UpgradeData2.ApplyUpgrades(car, upgrades, _quota);
        UpdateMass(upgradeData.carDescr);
        car.SetCarDesc(upgradeData.carDescr, true);
        car.ApplyCarDesc();
        applied = true;
    }
}
