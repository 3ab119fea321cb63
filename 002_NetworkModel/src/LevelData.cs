/*
 * Describes one race for Unity: its type, distance, start, opponents, player cars, dialog comics,
 * win conditions and rewards. OpponentCar entries whose car is the likePlayerCar marker resolve,
 * at play time, to the player's current car and its upgrades. Unity's serialization callbacks on
 * LevelData are passed on to every OpponentCar in playerData, opponentData and variants, and each
 * of those passes them to its upgrade list. GetRaceDifficulty compares the current car's
 * precomputed time with the best opponent or target time, using time windows from LevelDataCommon.
 * LoadStuffing and UnlodStuffing add and remove extra scene objects by tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData : MonoBehaviour, ISerializationCallbackReceiver
{
    /// <summary>
    /// Marker value for OpponentCar._car. While the game is playing, the car and upgrades
    /// properties replace it with Settings' current car.
    /// </summary>
    public static string likePlayerCar = "playerCar";

    public enum RaceType { Drag = 0, Slalom, Custom, Tutorial };

    public enum DragDistance { mile_1 = 0, mile_1_2, mile_1_4 };

    public enum StartType { Normal = 0, Launch };

    public enum Difficulty { Nothing = 0, Easy, Medium, Hard };


    public enum RaceDifficulty { Easy = 0, Hard, Extreme };

    [System.Serializable]
    public class OpponentCar : ISerializationCallbackReceiver
    {
        public string name;

        public string storyName;

        [SerializeField]
        protected string _car;
        public string car
        {
            // Only the car property swaps the marker. Code that reads _car directly, such as
            // GetPreset, still sees the marker string.
            get { return Application.isPlaying && _car == likePlayerCar ? Settings.Instance.currentCar.Model : _car; }
            set { _car = value; }
        }

        [SerializeField]
        protected UpgradeData2.UpgradeList _upgrades = new UpgradeData2.UpgradeList(false);
        public UpgradeData2.UpgradeList upgrades
        {
            // Resolves through the car property, so at play time a marker entry gets the current
            // car's upgrades. A new list is built on each call, so changing the returned list does
            // not change _upgrades.
            get { return Application.isPlaying && _car == likePlayerCar ? new UpgradeData2.UpgradeList(Settings.Instance.GetCarUpgrades(car)) : _upgrades; }
            set { _upgrades = value; }
        }

        [SerializeField]
        private float _time;
        // opponent's drag time
        public float Time
        {
            get { return _time; }
            set { _time = value; }
        }

        [SerializeField]
        private bool _definePaint;
        public bool DefinePaint
        {
            get { return _definePaint; }
            set { _definePaint = value; }
        }

        [SerializeField]
        private int _presetId;

        public int PresetId
        {
            get { return _presetId; }
            set { _presetId = value; }
        }

        /// <summary>
        /// Static, so this cache is shared by every OpponentCar and lasts as long as the app. Keyed
        /// by car name.
        /// </summary>
        private static Dictionary<string, CarPaint> _carPaints = new Dictionary<string, CarPaint>();

        /// <summary>
        /// Looks up the paint preset by _presetId. If no preset has that id, it falls back to the
        /// first preset in the list.
        /// </summary>
        private CarVisualPreset GetPreset()
        {
            var preset = GetCarPaint(_car).Settings.GetPresetById(_presetId);
            if (preset == null)
            {
                preset = GetCarPaint(_car).Settings.Presets[0];
            }

            return preset;
        }

        /// <summary>
        /// Loads the prefab "CarDragRace/&lt;car&gt;" and takes the CarPaint from its child named
        /// "body". Only lookups that find a CarPaint are cached. A miss logs an error, returns null
        /// and is tried again on the next call.
        /// </summary>
        private CarPaint GetCarPaint(string car)
        {
            CarPaint carPaint = null;
            if (!_carPaints.TryGetValue(car, out carPaint))
            {
                GameObject go = ResourcesLoader.Load("CarDragRace/" + car) as GameObject;
                carPaint = go.GetFirstChildByName("body", false).GetComponent<CarPaint>();
                if (carPaint == null)
                {
                    Debug.LogError("Can't find CarPaint");
                    return null;
                }

                _carPaints.Add(car, carPaint);
            }

            return carPaint;
        }

        public OpponentCar()
        { }

        public OpponentCar(string driver, string carName, string stName)
        {
            name = driver;
            _car = carName;
            storyName = stName;
        }

        /// <summary>
        /// Copies only name, _car and storyName. Time, upgrades, paint flag and preset id stay at
        /// their defaults: zero, false, and a fresh UpgradeList(false).
        /// </summary>
        public OpponentCar(OpponentCar src)
        {
            name = src.name;
            _car = src._car;
            storyName = src.storyName;
        }

        /// <summary>
        /// LevelData's own callbacks call this for every entry, so upgrade lists are prepared even
        /// though they are nested.
        /// </summary>
        public void OnBeforeSerialize()
        { _upgrades.OnBeforeSerialize(); }

        public void OnAfterDeserialize()
        {
            _upgrades.OnAfterDeserialize();
        }

        /// <summary>
        /// Unity does not serialize auto-properties, so RuntimeRating and customBodyPaintHolder
        /// exist only at run time. The public field raceCar is serialized.
        /// </summary>
        public float RuntimeRating { get; set; }
        public bool raceCar;
        public NetworkModel.Car customBodyPaintHolder { get; set; }
    }

    public enum Style
    {
        Village = 0,
        Desert,
        DowntownHills,
        Downtown,
        Forest
    };

    [System.Serializable]
    public class Comics
    {
        public enum PersonList
        {
            KristineKeller = 0,
            MelFitzwilliam,
            DaFly,
            DontePape,
            ShiraFarias,
            HaruHashimoto,
            NanaYamada,
            TedMorales,
            LolaGomez,
            MarcosGomez,
            GwenWollace,
            JustinCarr,
            FettyWap,
            Monty,
            IncomingCall,
            CustomComics,
            UNDERGROUND,
            Petrov,
        }

        [System.Serializable]
        public class Phrase
        {
            [System.Serializable]
            public enum PhraseAction
            {
                Nothing = 0,
                AddRewards = 1,
            }
            public PersonList person;
            public string text;
            public PhraseAction action = PhraseAction.Nothing;

            public string customComicsName = string.Empty;

            public List<Reward> additionalRewards = new List<Reward>();
        }

        public GameObject screen;
        public Style style;
        public List<Phrase> phrases = new List<Phrase>();
        public bool showLastButton = true;
        public PushEvent dialogEvt;
    }


    [System.Serializable]
    public class StartDelay
    {
        public float from = 0f;
        public float to = 0f;
        public float reactionThreshold = 1.5f;
    }

    /// <summary>
    /// One alternative set of opponent cars. Its entries get the same serialization callbacks as
    /// opponentData.
    /// </summary>
    [System.Serializable]
    public class Variants
    {
        public List<OpponentCar> variants = new List<OpponentCar>();
    }

    public Difficulty difficulty = Difficulty.Nothing;
    public StartDelay opponentsStartDelay = new StartDelay();
    public RaceType raceType = RaceType.Drag;
    public DragDistance dragDistance = DragDistance.mile_1;
    public StartType startType = StartType.Normal;

    // scene name to load
    public string sceneName;
    // title in race list
    public string raceTitle;
    public string raceDescription;
    // level picture
    public Texture picture;
    // level may be passed many times
    public bool raceItAgain = false;
    public bool forceWarmUpWheels = false;
    public bool forceTC = false;

    public Comics.PersonList personOnMap = Comics.PersonList.KristineKeller;
    public bool showDifficultyInMenu = true;
    public Comics comics = new Comics();
    public Comics comicsShort = new Comics();
    // win with this character
    public Comics comicsOnWin = new Comics();
    // lose with this character
    public Comics comicsOnLose = new Comics();
    public List<OpponentCar> playerData = new List<OpponentCar>();
    public List<string> preloadedCars = new List<string>();
    /// <summary>
    /// The getter returns resolved names, so marker entries show the current car's model at play
    /// time. The setter replaces every entry with a new "player" entry and resets
    /// setupPlayerUpgrades to false.
    /// </summary>
    public List<string> playerCars
    {
        get
        {
            var result = new List<string>();
            foreach (var data in playerData)
            {
                result.Add(data.car);
            }
            return result;
        }
        set
        {
            playerData.Clear();
            setupPlayerUpgrades = false;
            foreach (var car in value)
            {
                playerData.Add(new OpponentCar("player", car, string.Empty));
            }
        }
    }
    public int requirePlayerCars = 1;
    public List<SettingWinConditional> winConditionals = new List<SettingWinConditional>();
    public InfoCarData.CarClass carClass;
    public bool needCompleteAllConditionals;
    public List<OpponentCar> opponentData = new List<OpponentCar>();
    public List<Variants> variants = new List<Variants>();
    public List<Reward> rewards = new List<Reward>();
    public GarageInitializer.SubMenu nextSubmenu = new GarageInitializer.SubMenu();
    /// <summary>
    /// Not saved with the asset, so it must be assigned at run time. IsRestartable treats null as
    /// restartable.
    /// </summary>
    [System.NonSerialized]
    public LevelsSequence levelsSequence = null;

    public float carsMasterVolume = 1f;
    // should we use car upgrades from selected car
    public bool setupPlayerUpgrades = false;
    public bool SplitScreen { get; set; }
    [SerializeField]
    private int _raceDistance = 3;
    public RaceType CurrentRaceStage { get; set; }
    public int RaceDistance
    {
        get { return _raceDistance; }
        set { _raceDistance = value; }
    }

    public LevelData next;
    public ILevelDataRules modifier = null;

    public List<Reward> GetRewardsByType(Reward.Type type)
    {
        var result = new List<Reward>();
        foreach (var r in rewards) if (r.type == type) result.Add(r);
        return result;
    }

    /// <summary>
    /// Collects rewards of the four upgrade-card types, both fixed and random, in list order.
    /// </summary>
    public List<Reward> GetUpgardeCardRewards()
    {
        var result = new List<Reward>();
        foreach (var r in rewards) 
        {
            if (r.type == Reward.Type.UpgradeCard
                || r.type == Reward.Type.UpgradeCardRandom
                || r.type == Reward.Type.UpgradeCardRandomCategory
                || r.type == Reward.Type.UpgradeCardRandomGrade) result.Add(r);
        }

        return result;
    }

    public void ApplyRewards()
    {
        ApplyRewards(rewards);
    }

    /// <summary>
    /// Reads the double-drop flag once and passes it to every reward. The profile is saved once at
    /// the end, even when the list is empty.
    /// </summary>
    public static void ApplyRewards(List<Reward> rewardList)
    {
        var doubleDrop = Settings.Instance.IsDoubleDrop();
        foreach (var r in rewardList)
        {
            r.Apply(doubleDrop);
        }

        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// Only winConditionals[0] is examined, so the list must not be empty. With OpponentTime, the
    /// opponent result is the smallest Time plus modifier. With Time, it is the condition's arg.
    /// Any other type logs an error and returns Easy.
    /// </summary>
    public RaceDifficulty GetRaceDifficulty()
    {
        KeyValuePair<float, string> opponentResult = new KeyValuePair<float, string>();
        opponentResult = new KeyValuePair<float, string>(float.PositiveInfinity, string.Empty);
        if (winConditionals[0].type == WinConditionalController.Type.OpponentTime)
        {
            // The modifier counts only when it is a live UnityEngine.Object. A null or destroyed
            // modifier, or one that is not a Unity object, adds 0.
            float modificator = (modifier as Object) ? modifier.OpponentsTimeModificator() : 0f;
            foreach (var o in opponentData)
            {
                if (o.Time + modificator < opponentResult.Key)
                    opponentResult = new KeyValuePair<float, string>(o.Time + modificator, o.car);
            }
            // With no opponents, or when the best opponent's car name is empty, difficulty cannot
            // be rated and Easy is returned.
            if (opponentResult.Key == float.PositiveInfinity || opponentResult.Value == string.Empty)
            {
                Debug.LogError("Can't define difficulty");
                return RaceDifficulty.Easy;
            }
        }
        else if (winConditionals[0].type == WinConditionalController.Type.Time)
        {
            opponentResult = new KeyValuePair<float, string>(winConditionals[0].arg, string.Empty);
        }
        else
        {
            Debug.LogError("Unsupported  win conditional type");
            return RaceDifficulty.Easy;
        }
        // Slalom indexes DragTimes by RaceDistance. Other race types use the DragDistance value, 0
        // to 2.
        NetworkModel.DragTime drag = Settings.Instance.currentCar.DragTimes[(raceType == RaceType.Slalom) ? RaceDistance : (int)dragDistance];
        Settings.TimeType type = Settings.TimeType.Basic;
        // Tournament boosters choose the time column. Nitro with improved nitro gives
        // NitroImproved, nitro alone gives Nitro, improved nitro alone gives BoostNitro, and
        // otherwise Basic is used.
        if (Tournament.current)
        {
            bool nitro = Tournament.current.boosters.Contains(BoosterData.Type.Nitromethane);
            bool nitroImprove = Tournament.current.boosters.Contains(BoosterData.Type.ImprovedNitroSystem);
            if (nitro)
                type = nitroImprove ? Settings.TimeType.NitroImproved : Settings.TimeType.Nitro;
            else if (nitroImprove)
                type = Settings.TimeType.BoostNitro;
        }
        float playerResult = (float)drag.TypeTime[(int)type];
        // A time near zero means that column is not computed yet, so the Basic time is used
        // instead.
        if (playerResult < Mathf.Epsilon)
        {
            playerResult = (float)drag.TypeTime[(int)Settings.TimeType.Basic];
            Debug.Log("Not ready time: " + type.ToString());
        }

        var diffInfo = LevelDataCommon.Instance.Get(this);

        Debug.Log(string.Format("RaceDifficulty : player {0} , opponent {1}, time range {2} : {3}",
            playerResult,
            opponentResult.Key,
            diffInfo.from, diffInfo.to));

        // With drag_1's window (-0.05, 0.15) and a player time of 10.0: opponent 10.2 is above
        // 10.15, so Easy. Opponent 10.1 lies in (9.95, 10.15], so Hard. Opponent 9.9 is at or
        // below 9.95, so Extreme.
        if (playerResult + diffInfo.to < opponentResult.Key)
            return RaceDifficulty.Easy;


        if ((playerResult + diffInfo.from < opponentResult.Key)
            && (opponentResult.Key <= playerResult + diffInfo.to))
            return RaceDifficulty.Hard;

        return RaceDifficulty.Extreme;
    }

    /// <summary>
    /// Uses the same DragTimes index as GetRaceDifficulty but always the Basic column, with no
    /// booster.
    /// </summary>
    public float CurrentRaceBaseTime()
    {
        NetworkModel.DragTime drag = Settings.Instance.currentCar.DragTimes[
                (raceType == RaceType.Slalom) ? RaceDistance : (int)dragDistance];
        float resultTime = (float)drag.TypeTime[(int)Settings.TimeType.Basic];
        return resultTime;
    }

    /// <summary>
    /// Unity calls this before saving the asset. It walks all three OpponentCar collections,
    /// including every variant set.
    /// </summary>
    public void OnBeforeSerialize()
    {
        foreach(var o in playerData)
        {
            o.OnBeforeSerialize();
        }
        foreach (var o in opponentData)
        {
            o.OnBeforeSerialize();
        }
        foreach (var o in variants)
        {
            foreach(var x in o.variants)
            {
                x.OnBeforeSerialize();
            }

        }
    }

    public void OnAfterDeserialize()
    {
        foreach (var o in playerData)
        {
            o.OnAfterDeserialize();
        }
        foreach (var o in opponentData)
        {
            o.OnAfterDeserialize();
        }

        foreach (var o in variants)
        {
            foreach (var x in o.variants)
            {
                x.OnAfterDeserialize();
            }

        }
    }

    /// <summary>
    /// Calls ResetRandomReward on every reward in rewards.
    /// </summary>
    public void CleanUp()
    {
        foreach(var r in rewards)
        {
            r.ResetRandomReward();
        }
    }

    /// <summary>
    /// Only levels in OnlineLadder or DailyRaces sequences refuse a restart. A level with no
    /// sequence can always be restarted.
    /// </summary>
    public bool IsRestartable()
    {
        if (levelsSequence == null)
            return true;

        if (levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder
                || levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            return false;
        }
        return true;
    }
    [HideInInspector]
    public List<StuffingPrefab> stuffPrefabs = new List<StuffingPrefab>();
    private const string TagStr = "RaceStuffing";
    /// <summary>
    /// An entry with an empty Guid ends the loop, so later entries are not loaded. Prefabs that
    /// fail to load are logged and skipped. Each copy is placed at the origin and tagged so
    /// UnlodStuffing can find it.
    /// </summary>
    public void LoadStuffing()
    {
        foreach(var prefab in stuffPrefabs)
        {
            if (prefab.Guid.Length == 0)
                return;

            var go = prefab.Load();
            if (!go)
            {
                Debug.LogError("Unable to load " + prefab.Path);
                continue;
            }
            var stuffing = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
            stuffing.tag = TagStr;

        }
    }
    
    /// <summary>
    /// Destroys every active object with the race stuffing tag or the traffic stuffing tag, and
    /// always returns true.
    /// </summary>
    public static bool UnlodStuffing(bool ask)
    {
        var objs = new List<GameObject>(GameObject.FindGameObjectsWithTag(TagStr));
        objs.AddRange(GameObject.FindGameObjectsWithTag(TrafficGenerator.trafficStuffingTag));
        foreach (var o in objs) Destroy(o);
        return true;
    }
}
