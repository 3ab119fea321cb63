/*
 * Keeps per-car race statistics keyed by car object and exposes them to other code through the
 * static Instance set in Awake. Race code reports the warm-up, stage start, reaction, and stage
 * completion for each car, and Update adds airborne time every frame. The driver queries merge the
 * cars sharing a driver name into one ranked entry. SaveStatsToProfile writes the "player"
 * driver's result into the profile's level stats and best times. It then routes the outcome to
 * tournaments, daily races or story analytics, and records chapter completion events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using dependency;


public class RaceStats : MonoBehaviour
{
    public class CarStats : IComparable<CarStats>
    {
        public int carPresetId = 1;
        public float jumpTime;
        public string driverName;
        public string carName;
        public float raiting;

        public float rpmOnStart;
        public float reactionTime;
        internal float _raceTime;
        internal bool _falseStart;
        internal float _stageStart;
        internal bool _inStage;
        internal bool _stageSucced = true;

        public bool crashed;

        public CarStats(CarDragRace car)
        {
            carName = car.name;
            driverName = car.driverName;
            raiting = car.GetComponent<CarUpgradeData>().raiting;
            var cv = car.GetComponent<CarVisual>();
            carPresetId = cv ? cv.carPaint.Settings.GetCurrentPreset() : 1;
        }

        public bool success
        {
            get
            {
                // A car succeeds only if every stage it was reported in succeeded, no stage is
                // still open and it did not false-start.
                return _stageSucced && !_inStage && !falseStart;
            }
        }

        public bool falseStart
        {
            get
            {
                return _falseStart;
            }

            set
            {
                _falseStart = value;
            }
        }

        public float raceTime
        {
            get
            {
                return success ? _raceTime : 0;
            }
        }
        
        public int CompareTo(CarStats s)
        {
            if (success == s.success)
                return raceTime.CompareTo(s.raceTime);
            // Successful cars sort ahead of failed ones. Among equals, the lower time comes first,
            // and failed cars all compare as time 0.
            return -success.CompareTo(s.success);
        }
    }

    public class DriverStats : IComparable<DriverStats>
    {
        public string driverName;
        public List<string> carNames = new List<string>();
        public float raceTime;
        public float reactionTime;
        public bool success;
        public bool isPlayer;
        
        public DriverStats()
        {
        }

        private int compareTime
        {
            get
            {
                // The time is doubled in milliseconds and one is taken off for the player, so a
                // tie to the millisecond ranks the player first. For example, 12.3456 s gives
                // 24690, or 24689 for the player.
                return 2 * (int)(raceTime * 1000) - ((isPlayer) ? 1 : 0);
            } 
        }

        public int CompareTo(DriverStats s)
        {
            if (success == s.success)
                return compareTime.CompareTo(s.compareTime);
            return -success.CompareTo(s.success);
        }
    }

    public Dictionary<CarDragRace, CarStats> stats
    {
        get;
        protected set;
    }

    public static RaceStats Instance
    {
        get;
        private set;
    }

    WinConditionalController winConditionals = null;

    void Awake()
    {
        Instance = this;
        stats = new Dictionary<CarDragRace, CarStats>();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        DependencyInjectionExt.ResolveObject<WinConditionalController>(this, out winConditionals, string.Empty);
    }

    public CarStats GetCarStats(CarDragRace car)
    {
        CarStats carStats;
        return (stats.TryGetValue(car, out carStats)) ? carStats : null;
    }

    /// <summary>
    /// The lookup matches on driver name, not car name, and returns the first match.
    /// </summary>
    public CarStats GetCarStats(string name)
    {
        foreach (CarStats carStats in stats.Values)
        {
            if (carStats.driverName == name)
                return carStats;
        }
        return null;
    }
    
    public List<string> GetDriverNames()
    {
        List<string> names = new List<string>();
        foreach (CarStats carStats in stats.Values)
        {
            if (!names.Contains(carStats.driverName))
                names.Add(carStats.driverName);
        }
        return names;
    }

    /// <summary>
    /// Sums reaction and race time over all cars of the driver, and succeeds only if each of those
    /// cars did. isPlayer comes from the last matching car. With no match, the result has no cars,
    /// zero times and no success.
    /// </summary>
    public DriverStats GetDriverStats(string driverName)
    {
        DriverStats driverStats = new DriverStats();
        driverStats.driverName = driverName;
        foreach (CarDragRace car in stats.Keys)
        {
            CarStats carStats = stats[car];
            if (carStats.driverName == driverName)
            {
                driverStats.carNames.Add(car.name);
                driverStats.isPlayer = car.isPlayerCar;
                if (driverStats.carNames.Count == 1)
                    driverStats.success = carStats.success;
                else
                    driverStats.success &= carStats.success;
                driverStats.reactionTime += carStats.reactionTime;
                driverStats.raceTime += carStats.raceTime;
            }
        }
        return driverStats;
    }

    public List<DriverStats> GetDriversStats()
    {
        List<DriverStats> driverStatsList = new List<DriverStats>();
        foreach (string name in GetDriverNames())
        {
            driverStatsList.Add(GetDriverStats(name));
        }
        driverStatsList.Sort();
        return driverStatsList;
    }

    public void OnWarmComplete(CarDragRace car)
    {
        CarStats carStats;
        if(!stats.TryGetValue(car, out carStats))
        {
            carStats = new CarStats(car);
        }
        carStats.rpmOnStart = car.carX.rpm;
        stats[car] = carStats;
    }

    public void OnStageStart(CarDragRace car)
    {
        CarStats carStats;
        if (!stats.TryGetValue(car, out carStats))
        {
            carStats = new CarStats(car);
            stats[car] = carStats;
        }

        // Repeated starts while a stage is already open keep the first start time, so the stage
        // clock is not reset.
        if (!carStats._inStage)
        {
            carStats._inStage = true;
            carStats._stageStart = Time.time;
        }

    }

    public void OnReaction(CarDragRace car)
    {
        CarStats carStats;
        if (stats.TryGetValue(car, out carStats))
        {
            if (carStats._inStage)
            {
                // Reaction time accumulates the time elapsed since the open stage began, and is
                // ignored outside a stage.
                carStats.reactionTime += Time.time - carStats._stageStart;
            }
        }
    }

    public void OnStageComplete(CarDragRace car, bool success, float timeDelta = 0)
    {
        CarStats carStats;
        
        if (!stats.TryGetValue(car, out carStats))
        {
            carStats = new CarStats(car);
            stats[car] = carStats;
        }

        // A failure marks the car as unsuccessful even when no stage is open.
        carStats._stageSucced &= success;

        if (!carStats._inStage)
        {
            return;
        }
        
        carStats._inStage = false;
        // In a test race only the supplied delta is added. Otherwise the stage's wall time is
        // added as well, e.g. a start at 10.0, completion at 22.5 and a delta of 0.1 add 12.6.
        carStats._raceTime += Race.IsTestRace() ? timeDelta : Time.time - carStats._stageStart + timeDelta;
        carStats.crashed = car.crashed;
    }

    public float GetRaceTime(CarDragRace car)
    {
        CarStats carStats;
        if (stats.TryGetValue(car, out carStats))
        {
            // An open stage adds its running time, so the value can be read during a stage.
            return carStats._raceTime + ((carStats._inStage) ? Time.time - carStats._stageStart : 0);
        }
        return 0;
    }

    public float GetRaceTime(string owner)
    {
        float time = 0;
        foreach(CarDragRace car in stats.Keys)
        {
            if (car.driverName == owner)
            {
                time += GetRaceTime(car);
            }
        }
        return time;
    }

    public float GetJumpTime(CarDragRace car)
    {
        // The dictionary indexer throws KeyNotFoundException when the car has no stats.
        return stats[car].jumpTime;
    }

    void Update()
    {
        foreach(CarDragRace car in stats.Keys)
        {
            if(car.InJump)
            {
                // Only the CarStats object is changed, not the dictionary, so enumerating the keys
                // stays valid.
                stats[car].jumpTime += Time.deltaTime;
            }
        }
    }

    public void Reset()
    {
        stats.Clear();
    }

    public void SaveStatsToProfile()
    {
        if (Settings.Instance == null || Settings.Instance.profile == null)
        {
            Debug.LogError("Can't find profile!");
            return;
        }

        DriverStats playerStats = GetDriverStats("player");

        LevelData level = Settings.Instance.levelData;

        LevelsSequence seq = level.levelsSequence;

        // This local name hides the stats property within the method.
        Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;
        string levelName = level.name;
        NetworkModel.LevelStats levelStats;
        if (stats.ContainsKey(levelName))
            levelStats = stats[levelName];
        else
        {
            levelStats = new NetworkModel.LevelStats();
            levelStats.LevelName = levelName;
            stats.Add(levelName, levelStats);
        }

        levelStats.Time = playerStats.raceTime;
        levelStats.Reaction = playerStats.reactionTime;
        // The last-played time is stored as UTC ticks.
        levelStats.LastDate = UnbiasedTime.Instance.Now().ToUniversalTime().Ticks;


        if (winConditionals != null)
        {
            levelStats.IsWon = winConditionals.CheckWinConditionals();
        } 
        else
        {
            // Without a win-condition controller, every saved result counts as a win.
            levelStats.IsWon = true;
        }
        
        if (levelStats.IsWon)
            levelStats.WinCount++;
        else
            levelStats.LoseCount++;

        // Tournaments take the result instead, reported to the league or championship server for the result
        // screen, and story analytics are skipped.
        if (Tournament.current)
        {
            Tournament.current.SetCurrentResult(true, levelStats.IsWon);
            if (LeaguesManager.featureEnabled)
                LeaguesManager.instance.ProcessRace(levelStats.IsWon);
            else
                Championship.Instance.OnRaceResult(levelStats.IsWon);
        }
        else if (seq && seq.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            Settings.Instance.profile.ProgressEvents.DailyRace.Elements[DailyRaceController.stage].Result = levelStats.IsWon;
        }
        else if (levelStats.IsWon && level.levelsSequence.mode == LevelsSequence.RaceEventMode.Story)
        {
            int progress = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Story);
            // Builds a per-race event name, e.g. progress 2 in chapter 1 gives
            // StoryFinishRace3_Chapter1.
            string eventName = string.Format("StoryFinishRace{0}_Chapter{1}", progress + 1, Career.currentChapter);
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams["loseCount"] = levelStats.LoseCount.ToString();
            eventParams["moneySpended"] = levelStats.MoneySpended.ToString();
            NorviDexGameEvents.LogEventRich(eventName, eventParams);
        }
       

        // Best times are only updated for successful runs. They are keyed by car class string and
        // a distance string chosen by race type.
        if (playerStats.success)
        {
            List<NetworkModel.TimeStat> timeStats = Settings.Instance.profile.CareerData.TimeStats;
            string carClass = InfoCarData.CurrentCarClass().ToString();
            string distance = string.Empty;
            switch (level.raceType)
            {
                case LevelData.RaceType.Drag:
                    distance = level.dragDistance.ToString();
                    break;
                case LevelData.RaceType.Slalom:
                    distance = level.RaceDistance.ToString();
                    break;
                case LevelData.RaceType.Custom:
                    distance = "Custom_" + Career.currentChapter.ToString();
                    break;
            }

            NetworkModel.TimeStat timeStat = timeStats.Find(elm => elm.CarClass == carClass && elm.Distance == distance);

            if (timeStat != null)
            {
                // The lower time is better, so a slower run leaves the stored best unchanged.
                if (timeStat.BestTime > playerStats.raceTime)
                {
                    timeStat.BestTime = playerStats.raceTime;
                }
            } else {
                timeStat = new NetworkModel.TimeStat(carClass, distance, playerStats.raceTime);
                timeStats.Add(timeStat);
            }

        }

        Settings.Instance.SaveProfile();
        // The sequence passed here comes from the level's parent object, which can differ from
        // level.levelsSequence.
        ProcessResultEvents(level.transform.parent ? level.transform.parent.GetComponent<LevelsSequence>() : null, levelStats);
    }

    void ProcessResultEvents(LevelsSequence sequnce, NetworkModel.LevelStats savedStats)
    {
        if (!sequnce)
            return;

        if (savedStats.IsWon && sequnce.ChapterIsCompleted())
        {
            // A won race that completes its chapter queues the sequence's completion event as an
            // int for later handling.
            Settings.Instance.profile.ProgressEvents.DelayedEvents.Add((int)sequnce.onComplete);
        }
        
    }

    public static bool IsNewRecord(double time, string carClass, string distance)
    {
        NetworkModel.TimeStat result = Settings.Instance.profile.CareerData.TimeStats.Find(elm => elm.CarClass == carClass && elm.Distance == distance);
        if (result == null)
            return true;
        // A time equal to the stored best also counts as a new record, and so does having no
        // record at all.
        return time.CompareTo(result.BestTime) <= 0;
    }

    /// <summary>
    /// The overloads turn enum and int values into the same string keys through ToString.
    /// </summary>
    public static bool IsNewRecord(double time, InfoCarData.CarClass carClass, LevelData.DragDistance distance)
    {
        return IsNewRecord(time, carClass.ToString(), distance.ToString());
    }

    public static bool IsNewRecord(double time, InfoCarData.CarClass carClass, int distance)
    {
        return IsNewRecord(time, carClass.ToString(), distance.ToString());
    }
}
