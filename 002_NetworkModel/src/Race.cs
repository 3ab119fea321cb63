/*
 * Runs one race scene as a MonoBehaviour singleton. Awake resolves the track, builds player and
 * opponent cars through CreateCar and LoadCar, and may attach a time limit. Start puts the cars on
 * their start tracks, builds the road material table, sets up cameras and activates the first
 * stage. FixedUpdate then drives the CarX simulator on each physics step. Two kinds of static
 * state outlive the scene: a pool of preloaded car instances that LoadCar draws from, and
 * per-driver opponent info recorded by Restart, which the next race's CreateOpponents reuses for
 * the same variant, time and paint.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using dependency;
using CarX;

public class Race:MonoBehaviour
{
    /// <summary>
    /// Driver names for the human players. Index 0 is the single-player name, and split screen
    /// gives player i the name at index i. Start resolves the first two names to attach the
    /// split-screen audio listener.
    /// </summary>
    public static string[] SplitPlayerNames = { "player", "player1", "player2", "player3" };

    #region Properties
    /// <summary>
    /// Reads the length from the track on every call. The track is only assigned in
    /// ResolveDependencies, which CreateCars calls during Awake.
    /// </summary>
    public float raceDistance
    {
        get { return track.GetRaceLength(); }
    }

    public static IOpponentsView OpponentsView { get; set; }
    public Camera[] MainCameras { get; set; }
    public List<TrafficGenerator> CurrentGenerators { get; private set; }

    public static EventIds Control2Event(Controls ctrl)
    {
        return EventIds.GAS;
    }

    /// <summary>
    /// Maps input events to controls. SWIPE_REARRANGE maps to NONE while PROGRAMMED_REARRANGE maps
    /// to REARRANGE, and HAND_BRAKE maps to BRAKE. Any event not listed also becomes NONE.
    /// </summary>
    public static Controls Event2Control(EventIds evnt)
    {
        switch (evnt)
        {
            case EventIds.GEAR: return Controls.GEAR;
            case EventIds.GAS: return Controls.GAS;
            case EventIds.HAND_BRAKE: return Controls.BRAKE;
            case EventIds.LEFT: return Controls.STEER_L;
            case EventIds.RIGHT: return Controls.STEER_R;
            case EventIds.SWIPE_REARRANGE: return Controls.NONE;
            case EventIds.SHOOT: return Controls.SHOOT;
            case EventIds.PROGRAMMED_REARRANGE: return Controls.REARRANGE;
            case EventIds.NITRO: return Controls.NITRO;
            case EventIds.DRIFT: return Controls.DRIFT;
            case EventIds.TURBO: return Controls.TURBO;
            default: return Controls.NONE;        
        }
    }

    public enum RaceType
    {
        Drag, 
        Slalom
    }

    public enum SetupType
    {
        Normal, New
    }

    public enum StartPositions
    {
        Drag,
        Random
    }

    /// <summary>
    /// Values after GAS are numbered implicitly (GAS 0 up to PSEUDO_GAS 16), so inserting a member
    /// shifts every later value. NONE is pinned at 255.
    /// </summary>
    public enum Controls
    {
        GAS = 0,
        GEAR,
        STEER,
        SHOOT,
        STEER_L,
        STEER_R, 
        BRAKE,
        BOOSTERS,
        NITRO,
        REARRANGE,
        DRIFT,
        TURBO,
        LAUNCH,
        STEER_LEFT,
        STEER_RIGHT,
        SVETOFOR,

        PSEUDO_GAS,

        NONE = 255
    }
    #endregion

    public const float Mile = 1609.344f;

    private static bool _restarted = false;
    /// <summary>
    /// Car instances created hidden at the end of one race for use by the next. They are keyed by
    /// car name and survive the scene because the list is static.
    /// </summary>
    private static List<Tuple<string, CarDragRace>> preloaded = new List<Tuple<string, CarDragRace>>();
    /// <summary>
    /// Per opponent driver name: the paint preset, variant index and time from the previous race.
    /// Restart fills it and OnPostInit clears it once the new race's cars exist.
    /// </summary>
    private static Dictionary<string, RestartedCarInfo> _opponentsCarInfo = new Dictionary<string, RestartedCarInfo>();
    internal class RestartedCarInfo
    {
        internal int presetDescrId = 0;
        internal int carVariant = 0;
        internal float time = 0.0f;
    }

    private static Race _instance;

    public static bool IsTestRace()
    {
        return RaceLite.Instance != null;
    }

    public static bool IsRace()
    {
        return _instance != null;
    }

    public static bool IgnoreStats()
    {
        // True only while a race instance exists and CreateCars took the daily race path, which is
        // the only place ignoreStats is set.
        return _instance && _instance.ignoreStats;
    }

    public static bool IsSimulator(IOpponentsView view)
    {
        return view is RaceSimulator;
    }

    public EnabledControls enabledControls;
    public bool skip;
    public int[] startTracks;
    public StartPositions startPositionSelection;
    public RaceType raceType = RaceType.Drag;
    public Camera raceCamera;
    public PhysicMaterial[] raceMaterials;
    public int preProcessCarsSteps = 0;
    public int carsPerThread = -1;

    private const float startOffsetDistance = 5.0f;

    [SerializeField]
    private SetupType _raceSetupType;

    public StageBase stage;
    private TrackControl track;
    private CutSceneController cutScene;
    HashSet<CarDragRace> carsTodestroy = new HashSet<CarDragRace>();
    public List<CarDragRace> cars = new List<CarDragRace>();
    public GUIText timeCarXUPdate;

    private LogProfiler logProfiler;
    private bool ignoreStats;

    public static Race Instance
    {
        get { return _instance; }
    }

    public bool TutorUndergroundLaunch
    {
        get;
        set;
    }

    /// <summary>
    /// Takes a matching preloaded car if allowed. Otherwise it instantiates the prefab and switches
    /// on the flares for the current race type. Returns null when the asset loader has no prefab
    /// for the name.
    /// </summary>
    public static CarDragRace LoadCar(string carName, bool lookInPreloaded = true)
    {
        if (lookInPreloaded)
        {
            for (int i = 0; i < preloaded.Count; ++i)
            {
                if (preloaded[i]._1.Equals(carName))
                {
                    CarDragRace res = preloaded[i]._2;
                    // Removes by moving the last entry into the found slot, so the pool's order is
                    // not kept. A name listed twice yields one instance per call.
                    preloaded[i] = preloaded[preloaded.Count - 1];
                    preloaded.RemoveAt(preloaded.Count - 1);
                    res.gameObject.SetActive(true);
                    return res;
                }
            }
        }

        var prefab = GameAssetLoader.Instance.LoadCar(carName);
        if (prefab == null)
        {
            Debug.LogError("Can't load car by name " + carName);
            return null;
        }

        var car = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        car.gameObject.SetActive(true);
        car.name = carName;

        var crc = car.GetComponent<CarDragRace>();
        List<GameObject> flares = null;
        if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag)
        {
            flares = crc.flaresDrag;
        }
        else
        {
            flares = crc.flaresSlalom;
        }

        if (flares != null)
        {
            foreach (var f in flares)
            {
                f.SetActive(true);
            }
        }

        return crc;
    }

    /// <summary>
    /// With the default argument the next race reuses the recorded opponent setup. Passing true
    /// sets _restarted to false, so the info is still recorded but then ignored.
    /// </summary>
    public static void Restart(bool newRaceStuffing = false)
    {
        _restarted = !newRaceStuffing;
        if (_instance)
        {
            _instance.PushToPreloaded();
        }
    }

    /// <summary>
    /// Records the current paint preset of each car's driver, keeping the first entry per name. It
    /// then copies the variant and time that CreateOpponents stored for drivers that were recorded.
    /// It does not touch the preloaded list.
    /// </summary>
    private void PushToPreloaded()
    {
        // Covers every car, including player cars, but CreateOpponents only looks up opponent
        // names.
        foreach(var c in cars)
        {
            if (!_opponentsCarInfo.ContainsKey(c.driverName))
            {
                var paint = c.gameObject.GetComponentInChildren<CarPaint>();
                _opponentsCarInfo.Add(c.driverName, new RestartedCarInfo(){presetDescrId = paint.Settings.GetCurrentPreset()});
            }
        }

        foreach(var nCarInfo in _opponentsCarVariantStorage)
        {
            RestartedCarInfo carInfo;
            if (_opponentsCarInfo.TryGetValue(nCarInfo.Key, out carInfo))
            {
                carInfo.carVariant = nCarInfo.Value.carVariant;
                carInfo.time = nCarInfo.Value.time;
            }
        }
    }

    public float TestRaceTimer;

    /// <summary>
    /// The order matters: _instance is set first so IsRace holds during car creation, and cars are
    /// created before OnPostInit clears the restart info they read.
    /// </summary>
    void Awake()
    {
        JIT.Precompile();
        _instance = this;
        CurrentGenerators = new List<TrafficGenerator>();
        enabledControls = gameObject.GetOrCreate<EnabledControls>();
        TimeLimit.Clear();
        // This race's gas was charged when it was started: the next start charges again.
        GasData.ResetGasSpendedState();

        if (Settings.Instance.levelData != null)
        {
            Settings.Instance.levelData.LoadStuffing();
            List<SettingWinConditional> conditionals = Settings.Instance.levelData.winConditionals;
            // A time limit is attached only when the level has exactly one win condition and it is
            // a time one. The limit goes on the first RaceStage found by following the stage chain
            // through next.
            if (conditionals.Count == 1 && conditionals[0].type == WinConditionalController.Type.Time)
            {
                StageBase stage = this.stage;
                System.Type t = typeof(RaceStage);
                while (stage != null)
                {
                    if (t.IsInstanceOfType(stage))
                    {
                        TimeLimit time = stage.gameObject.GetOrCreate<TimeLimit>();
                        time.data.timeout = conditionals[0].arg;
                        time.isMainTimeLimit = true;
                        TimeLimit.instance = time;
                        break;
                    }
                    stage = stage.next;
                }
            }
        }

        // Skipping leaves no cars, no profiler and no track reference.
        if (skip)
            return;

        // Only cars preloaded before this race's CreateCars are queued for destruction in
        // OnDestroy. The ones CreateCars preloads stay in the static pool for the next race.
        foreach (var p in preloaded)
        {
            carsTodestroy.Add(p._2);
        }

        CreateCars();

        logProfiler = new LogProfiler("CarX fixed update: ", 100);

        CrashController.Warmup(Settings.SplitScreen);

        OnPostInit();

        // Counted and saved once per race scene that does not skip.
        Settings.Instance.profile.Account.TotalRaceCount++;
        Settings.Instance.SaveProfile();
    }

    void Start()
    {
        SloMoManager.ResetAll();
        HapticIntegration.RestoreRaceEffects();

        // Index i is the track for cars[i], so this must run after every car has been created in
        // Awake.
        int[] startTrackIds = SelectStartPoints();

        List<Tuple<PhysicMaterial, CarX.IMaterial>> raceMaterialsTable = new List<Tuple<PhysicMaterial, CarX.IMaterial>>();
        // Builds a CarX material per physic material, recognised by its lowercase name. Unknown
        // names are logged and left out of the table. Static friction becomes friction and dynamic
        // friction becomes roll friction.
        foreach (PhysicMaterial m in raceMaterials)
        {
            var go = new GameObject(m.name);
            var md = go.AddComponent<CarX.Material>();
            go.transform.parent = transform;

            var matName = m.name.ToLower();
            if (matName == "grass")
                md.surfaceType = SurfaceType.Grass;
            else if (matName == "sand")
                md.surfaceType = SurfaceType.Sand;
            else if (matName == "asphalt")
                md.surfaceType = SurfaceType.Asphalt;
            else if (matName == "snow")
                md.surfaceType = SurfaceType.Snow;
            else if (matName == "ice")
                md.surfaceType = SurfaceType.Ice;
            else if (matName == "earth")
                md.surfaceType = SurfaceType.Earth;
            else
            {
                Debug.Log("Unknown physic material type");
                continue;
            }

            md.friction = m.staticFriction;
            md.rollFriction = m.dynamicFriction;
            raceMaterialsTable.Add(Tuple.Create(m, (CarX.IMaterial)md));
        }

        // Used when no start marker is registered under the car's track number.
        var commonStartMarker = this.ResolveType<StartMarker>(string.Empty, false);

        // Per-track counter that starts at 0 and drops by one for each car placed on that track.
        // Three cars on one track get offsets 0, -1 and -2, each one startOffsetDistance further
        // back.
        int[] trackNotMarkedMarkers = new int[track.tracks.Length];

        for (int i = 0; i < cars.Count; i++)
        {
            int trackN = startTrackIds[i];

            var startMarker = this.ResolveType<StartMarker>(trackN.ToString(), true);
            var sm = startMarker != null ? startMarker : commonStartMarker;
            // Marker i matches car i across the whole list, not per track. Cars beyond the marker
            // count are placed by spline offset instead.
            var marker = sm.markers.Count > i ? sm.markers[i] : null;
           
            placeCarOnStart(cars[i], trackN, trackNotMarkedMarkers[trackN], marker);

            trackNotMarkedMarkers[trackN]--;
            cars[i].roadMaterials = raceMaterialsTable;
        }

        if (Settings.SplitScreen)
        {
            PostProcessor.instance.SetCameraMode(PostProcessor.CameraMode.SplitScreen, !Settings.TvVersion);
            // Split screen renders through two cameras. The main camera's listener is disabled,
            // and a separate listener object follows the two player cars named by
            // SplitPlayerNames[0] and [1].
            var cam1 = Camera.main.GetComponent<PostProcessorAttacher>().CreateSecondaryCamera();
            MainCameras = new [] { Camera.main, cam1 };
            var listener = Camera.main.GetComponent<AudioListener>();
            if (listener)
            {
                listener.enabled = false;
            }
            PostProcessor.instance.SelectActiveContext(0);

            var audioFollow = new GameObject("__SplitScreenAudioListener").AddComponent<SplitScreenAudioListener>();
            for (int i = 0; i < 2; ++i)
            {
                audioFollow.Add(MainCameras[i], CarDragRace.holder.Resolve(SplitPlayerNames[i]));
            }
        }
        else
        {
            MainCameras = new []{Camera.main};
        }

        if (cutScene)
        {
            // The cut scene shows cars[0] and cars[1], so at least two cars must exist. The stage
            // activates only when the cut scene calls back.
            cutScene.StartCutScene(cars[0], cars[1], raceCamera.transform, delegate
                { 
                    stage.activate();
                }
            );
        }
        else
        {
            stage.activate();
        }

        if (Settings.SplitScreen)
        {
            // In split screen the Welcome stage is marked ready after 2 seconds instead of waiting
            // for input.
            ForceStageReady(2.0f);
        }

        // Advances the simulation by the configured number of physics steps before the first
        // frame.
        for (int i = 0; i < preProcessCarsSteps; i++)
        {
            FixedUpdate();
        }

        if (Tournament.current)
        {
            Tournament.current.SetCurrentResult(true, false);
            Settings.Instance.SaveProfile();
        }

        // Vibration is set up for the first player car in the list only.
        foreach (var car in cars)
        {
            if (car.isPlayerCar)
            {
                HapticIntegration.InitVehicleVibra(car);
                break;
            }
        }

        if (Settings.Instance.levelData && Settings.Instance.levelData.levelsSequence)
        {
            GameEvents.PushSequence(GameEvents.Event.Race8Start_v2, GameEvents.Event.Race15Start_v2, GameEvents.Event.TutorialRace7Win,
                new string[] { "GameMode", Settings.Instance.levelData.levelsSequence.name });
        }
        else
        {
            GameEvents.PushSequence(GameEvents.Event.Race8Start_v2, GameEvents.Event.Race15Start_v2, GameEvents.Event.TutorialRace7Win,
                new string[] { "GameMode", "Unknown" });
        }

        if (IsRace())
        {
            AllAchievements.OnRaceStart();
        }

        // Uses levelData without the null check applied earlier in this method.
        Settings.Instance.levelData.CleanUp();
    }

    /// <summary>
    /// Called at the end of Awake, after CreateOpponents has read the restart info. The next race
    /// only reuses info that Restart records again.
    /// </summary>
    private void OnPostInit()
    {
        _restarted = false;
        _opponentsCarInfo.Clear();
    }

    /// <summary>
    /// Spreads cars evenly over startTracks in order, then shuffles the result if random positions
    /// are chosen. With 3 cars and 2 tracks, ceil(3/2)=2 cars per track and i/2 gives 0,0,1, so the
    /// first two share startTracks[0].
    /// </summary>
    private int[] SelectStartPoints()
    {
        var res = new List<int>();
        int maxReachTrackCars = Mathf.Max(1, Mathf.CeilToInt((float)cars.Count / startTracks.Length));
        for (int i = 0; i < cars.Count; ++i)
        {
            int trackIdx = Mathf.FloorToInt(i / maxReachTrackCars);
            res.Add(startTracks[trackIdx]);
        }

        if (startPositionSelection == StartPositions.Random)
        {
            res = res.Shuffle();
        }
        return res.ToArray();
    }

    /// <summary>
    /// Drag races initialise the distance with -1, slalom races check it, and custom races leave
    /// the track as configured.
    /// </summary>
    private void SetupFinish()
    {
        switch (Settings.Instance.levelData.raceType)
        {
            case LevelData.RaceType.Drag:
                track.InitRaceDistance(-1);
                break;
            case LevelData.RaceType.Slalom:
                track.CheckRaceDistance();
                break;
            case LevelData.RaceType.Custom:
                break;
        }
    }

    private void ResolveDependencies()
    {
        track = TrackControl.Instance;
        cutScene = this.ResolveType<CutSceneController>(string.Empty, true);
    }

    /// <summary>
    /// The order of cars decides player and start slots. Daily races reserve index 0 with null,
    /// then opponents are appended, then CreateDailyRaceCar fills slot 0.
    /// </summary>
    private void CreateCars()
    {
        ResolveDependencies();
        bool isDailyRace = Settings.Instance.levelData.levelsSequence
            && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.DailyRaces;

        bool getRandomOpponent = false;

        if (isDailyRace)
        {
            InitDailyRaceCar(ref getRandomOpponent);
        }
        else if (Settings.Instance.levelData.playerCars.Count == 0)
        {
            InitCommonRaceCar();
        }
        else
        {
            InitSeveralRaceCars();
        }

        LevelData.OpponentCar opponentCar = CreateOpponents(isDailyRace, getRandomOpponent);

        if (isDailyRace)
        {
            CreateDailyRaceCar(opponentCar);
        }

        // Loaded fresh and hidden (not taken from the pool) and not added to cars. They wait in
        // the static pool for a later LoadCar with the same name.
        foreach (var car in Settings.Instance.levelData.preloadedCars)
        {
            var c = LoadCar(car, false);
            c.gameObject.SetActive(false);
            preloaded.Add(Tuple.Create(car, c));
        }

        // GetComponent is called on every non-null car, so each is expected to carry
        // FakeCarPhysic.
        if (Settings.Instance.levelData.forceTC)
        {
            foreach (var c in cars)
            {
                if (c != null)
                {
                    var fake = c.GetComponent<FakeCarPhysic>();
                    fake.ForceTC = true;
                }
            }
        }
    }

    private void InitCommonRaceCar()
    {
        var myCar = Settings.Instance.currentCar;
        // Player index 0 marks it as the player car and applies the chosen paint preset.
        var playerCar = CreateCar(myCar.Model, SplitPlayerNames[0], 0, myCar.PaintId);

        var updata = playerCar.GetComponent<CarUpgradeData>();
        updata.raiting = (float)myCar.Rating;
        updata.ApplyPlayer();
    }

    private void InitSeveralRaceCars()
    {
        var levelData = Settings.Instance.levelData;
        for (int i = 0; i < levelData.playerData.Count; i++)
        {
            // Without split screen every player car gets the first driver name. CreateCar
            // registers a driver name only once, so only the first of these cars is registered.
            string driverName = levelData.SplitScreen ? SplitPlayerNames[i] : SplitPlayerNames[0];
            var playerOpp = levelData.playerData[i];
            var playerCar = CreateCar(playerOpp.car, driverName, Settings.SplitScreen ? i : 0, playerOpp.PresetId);

            var updata = playerCar.GetComponent<CarUpgradeData>();
            // A positive runtime rating wins. Otherwise the rating of the owned car with that
            // model is used, and an unowned car keeps its component's value.
            if (playerOpp.RuntimeRating > 0)
            {
                updata.raiting = playerOpp.RuntimeRating;
            }
            else
            {
                var myCar = Settings.Instance.GetMyCar(playerOpp.car);
                if (myCar != null)
                {
                    updata.raiting = (float)myCar.Rating;
                }
            }

            if (levelData.setupPlayerUpgrades)
            {
                updata.upgrades = playerOpp.upgrades;
                updata.upgrades.raceMod = playerOpp.raceCar;
            }

            updata.ApplyPlayer();
        }
    }

    /// <summary>
    /// Clears GearSwitchInitialCoeff on every AiDrag controller of the first RaceStage in the
    /// chain, including its generators' controllers. It then reserves cars[0], asks for random
    /// opponent times and turns stats off.
    /// </summary>
    private void InitDailyRaceCar(ref bool getRandomOpponent)
    {
        StageBase s = stage;
        while (s)
        {
            var rs = s as RaceStage;
            s = s.next;

            if (rs)
            {
                foreach (var c in rs.controllers)
                {
                    AiDrag aiDrag = c as AiDrag;
                    if (aiDrag != null)
                    {
                        aiDrag.GearSwitchInitialCoeff = 0;
                    }
                }

                foreach (var g in rs.generators)
                {
                    foreach (var c in g.Controllers())
                    {
                        AiDrag aiDrag = c as AiDrag;
                        if (aiDrag != null)
                        {
                            aiDrag.GearSwitchInitialCoeff = 0;
                        }
                    }
                }
                break;
            }
        }

        cars.Add(null);
        getRandomOpponent = true;
        ignoreStats = true;
    }

    /// <summary>
    /// Cars list trace: [null] after InitDailyRaceCar, [null, opp] after CreateOpponents, then
    /// CreateCar appends to give [null, opp, player]. Assigning slot 0 and removing the last entry
    /// leaves [player, opp]. cars[1] must be an opponent, so at least one is needed.
    /// </summary>
    private void CreateDailyRaceCar(LevelData.OpponentCar opponentCar)
    {
        cars[0] = CreateCar(opponentCar.car, SplitPlayerNames[0], 0);
        cars.RemoveAt(cars.Count - 1);

        var playerCar = cars[0].GetComponent<CarUpgradeData>();
        var playerPaint = cars[0].gameObject.GetComponentInChildren<CarPaint>();

        var opponentCar2 = cars[1].GetComponent<CarUpgradeData>();
        var opponentPaint = cars[1].gameObject.GetComponentInChildren<CarPaint>();

        // The player gets the opponent's maximised upgrades and time, applied through the opponent
        // path. It is then flagged back as a player car and given the opponent's paint.
        var opponentUpgrades = new UpgradeData2.UpgradeList(opponentCar2.upgrades.raceMod);     
        playerCar.upgrades = opponentUpgrades.MaxUpgrades();
        playerCar.Time = opponentCar2.Time;
        playerCar.isOpponent = true;
        playerCar.ApplyOpponent();
        playerCar.isOpponent = false;

        playerPaint.Settings.PaintId = opponentPaint.Settings.PaintId;
        playerPaint.Settings.WheelPaintId = opponentPaint.Settings.WheelPaintId;
        playerPaint.Settings.DecalsId = opponentPaint.Settings.DecalsId;

        FakeCarPhysic fake = cars[0].GetComponent<FakeCarPhysic>();
        fake.IsOpponent = true;
        fake.IsOpponent = false;
        fake.ForceTC = true;
    }

    /// <summary>
    /// Filled by CreateOpponents with this race's variant and time per opponent name. Restart
    /// copies it into the static info.
    /// </summary>
    Dictionary<string, RestartedCarInfo> _opponentsCarVariantStorage = new Dictionary<string, RestartedCarInfo>();

    private LevelData.OpponentCar CreateOpponents(bool isDailyRace, bool getRandomOpponent)
    {
        LevelData.OpponentCar dailyRaceOpp = null;
        // Added to each opponent's configured time when times are not random. It is 0 when the
        // level has no modifier.
        float time = Settings.Instance.levelData != null && Settings.Instance.levelData.modifier != null ? Settings.Instance.levelData.modifier.OpponentsTimeModificator() : 0.0f;
        for (int i = 0; i < Settings.Instance.opponents.Count; i++)
        {
            // Split screen caps the field at four cars including the players.
            if (Settings.SplitScreen && cars.Count >= 4)
                break;
            var oppData = Settings.Instance.opponents[i];

            RestartedCarInfo carInfo = null;
            RestartedCarInfo newCarInfo = new RestartedCarInfo();

            _opponentsCarVariantStorage[oppData.name] = newCarInfo;
            if (_restarted)
            {
                _opponentsCarInfo.TryGetValue(oppData.name, out carInfo);
            }

            List<LevelData.OpponentCar> list = null;

            if (Settings.Instance.levelData && Settings.Instance.levelData.variants != null && i < Settings.Instance.levelData.variants.Count)
            {
                list = Settings.Instance.levelData.variants[i].variants;

                // -1 means the base opponent data and 0..Count-1 a listed variant. A restart
                // reuses the recorded index. Otherwise a random start vc in -1..Count picks the
                // candidate newVar = (vc+1+j) % (Count+1) - 1. With Count 2 and vc 1 the tries are
                // 1 then -1.
                int selVar = -1;
                if (carInfo != null)
                {
                    selVar = carInfo.carVariant;
                }
                else
                {
                    int vc = UnityEngine.Random.Range(-1, list.Count + 1);
                    for (int j = 0; j < list.Count; j++)
                    {
                        int newVar = (vc + 1 + j) % (list.Count + 1) - 1;
                        var vcar = newVar == -1 ? oppData : list[newVar];

                        // Outside daily races the first candidate is taken at once. Daily races
                        // skip models already in UsedCars and leave selVar at -1 when all tried
                        // candidates are used. Each chosen model is added to UsedCars in every
                        // mode.
                        if (!isDailyRace || Settings.Instance.profile.ProgressEvents.DailyRace.UsedCars.FindIndex(x => x.Model == vcar.car) == -1)
                        {
                            Settings.Instance.profile.ProgressEvents.DailyRace.UsedCars.Add(new NetworkModel.DailyRaceUsedCar(vcar.car));
                            selVar = newVar;
                            break;
                        }
                    }
                }
                newCarInfo.carVariant = selVar;
                if (selVar >= 0)
                {
                    oppData = list[selVar];
                }
            }

            if (isDailyRace)
            {
                // Holds the last opponent created, which CreateDailyRaceCar copies for the player.
                dailyRaceOpp = oppData;
            }

            var o = CreateCar(oppData.car, oppData.name, -1);
            var upgrade = o.GetComponent<CarUpgradeData>();
            upgrade.isOpponent = true;
            upgrade.upgrades = new UpgradeData2.UpgradeList(oppData.raceCar).MaxUpgrades();

            if (getRandomOpponent)
            {
                // A random time is drawn via RandomTime(0.5f, 1.0f) unless a restart recorded one.
                // The recorded value is stored below so that Restart can keep it.
                upgrade.Time = carInfo != null ? carInfo.time : upgrade.RandomTime(0.5f, 1.0f);
            }
            else
            {
                upgrade.Time = oppData.Time + time;
            }

            newCarInfo.time = upgrade.Time;

            upgrade.ApplyOpponent();

            // Online ladder opponents take their stored rating. In other modes the rating computed
            // by ApplyOpponent is written back into the opponent data.
            if (Settings.Instance.levelData.levelsSequence
                && Settings.Instance.levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder)
            {
                upgrade.raiting = oppData.RuntimeRating;
            }
            else
            {
                oppData.RuntimeRating = upgrade.raiting;
            }

            var fake = o.GetComponent<FakeCarPhysic>();
            fake.IsOpponent = true;
            if (isDailyRace)
            {
                // Indexed by the number of daily stages won, so only values 0 to 2 fall inside the
                // table.
                fake.fullTerm = dailyRacesFrictions[DailyRaceController.stagesWin];
            }

            var paint = o.gameObject.GetComponentInChildren<CarPaint>();
            if (oppData.customBodyPaintHolder != null)
            {
                paint.Settings.InitCustomForCar(oppData.customBodyPaintHolder);
            }

            if (oppData.DefinePaint)
            {
                var preset = paint.Settings.GetPresetById(oppData.PresetId);
                paint.Settings.PaintId = preset.PaintId;
                paint.Settings.WheelPaintId = preset.WheelPaintId;
                paint.Settings.DecalsId = preset.DecalSetId;
            }
            else
            {
                int cnt = paint.Settings.Presets.Count;
                CarVisualPreset selected = null;
                // A restart reapplies the preset id that PushToPreloaded read from the car's
                // paint.
                if (carInfo != null)
                {
                    selected = paint.Settings.GetPresetById(carInfo.presetDescrId);
                }
                else
                {
                    // Picks uniformly among presets allowed for the mode (RaceOnly for daily
                    // races, UseInRandom otherwise), falling back to the first preset. With flags
                    // [no, yes, yes] and rr 1: j=1 drops rr to 0 and j=2 drops it to -1, so index
                    // 2 is chosen.
                    int allowed_count = 0;
                    for (int j = 0; j < cnt; j++)
                    {
                        selected = paint.Settings.Presets[j];
                        if (isDailyRace ? selected.RaceOnly : selected.UseInRandom)
                        {
                            allowed_count++;
                        }
                    }
                    if (allowed_count == 0)
                    {
                        selected = paint.Settings.Presets[0];
                    }
                    else
                    {
                        int rr = UnityEngine.Random.Range(0, allowed_count);
                        for (int j = 0; j < cnt; j++)
                        {
                            selected = paint.Settings.Presets[j];
                            if (isDailyRace ? selected.RaceOnly : selected.UseInRandom)
                            {
                                if (--rr < 0)
                                    break;
                            }
                        }
                    }
                }
                if (selected != null)
                {
                    paint.Settings.WheelPaintId = selected.WheelPaintId;
                    paint.Settings.PaintId = selected.PaintId;
                    paint.Settings.DecalsId = selected.DecalSetId;
                }
            }
        }

        return dailyRaceOpp;
    }


    /// <summary>
    /// Records where the car starts on its track and sets its initial and desired tracks. A marker
    /// gives the exact pose. Otherwise the car sits on the spline, moved along it by offset.
    /// </summary>
    private void placeCarOnStart(CarDragRace car, int trackN, int offset = 0, Transform startMarker = null)
    {
        CachedSpline.SplinePosition startPos = track.StartPosition(trackN).Duplicate();
        // The offset in distance is turned into a fraction of the race length. For offset -1 on a
        // 500 length race this gives -1*5/500 = -0.01.
        var offsetPos = offset * startOffsetDistance / track.GetRaceLength();
        startPos.globalPosition += offsetPos;
        startPos.position += offsetPos;

        car.startedAt = new CarDragRace.StartedAt()
        {
            track = trackN,
            position = startPos.globalPosition
        };

        // With a marker the car takes the marker's pose. Its primary track is the projection onto
        // trackN, and its from track is whichever track the lookup finds at the marker.
        if (startMarker != null)
        {
            car.SetPosition(startMarker.position, startMarker.forward);

            var curTrack = track.GetTrack(startMarker.position, -1, true);
            float trackPos;
            CachedSpline.SplinePosition trackInfo = track.GetTrackInfo(startMarker.position, trackN, out trackPos, out Vector3 pos, out Vector3 n, startPos);
            car.desiredTrack.primary.Set(trackN, trackInfo, trackPos);
            car.desiredTrack.from.Set(curTrack._1, curTrack._2, curTrack._3);
        }
        else
        {
            // Without a marker the car is placed at the spline point with orientation n. Both from
            // and primary are trackN at position 0.
            Vector3 pos, n;
            var si = new CachedSpline.SplinePosition();

            track.GetTrackInfo(startPos.globalPosition, trackN, out pos, out n, si);

            car.SetPosition(pos, n);
            car.desiredTrack.from.Set(trackN, si, 0);
            car.desiredTrack.primary.Set(trackN, si, 0);
        }
    }

    /// <summary>
    /// Also called directly from Start for preProcessCarsSteps. Per-car minHeight and srpoints are
    /// reset before the simulator ticks. Wheel contact is read after PostFixedTickUpdate so it
    /// reflects this step.
    /// </summary>
    void FixedUpdate()
    {
        logProfiler.OnEnter();

        int count = cars.Count;
        for (int i = 0; i < count; ++i)
        {
            cars[i].minHeight = 100;
            cars[i].srpoints.Clear();
        }

        Simulator.instance.UpdateWheels();
        CarX.Simulator.instance.PreFixedTickUpdate(); 
        CarX.Simulator.instance.FixedTickUpdate();
        CarX.Simulator.instance.PostFixedTickUpdate();

        for (int i = 0; i < count; ++i)
        {
            cars[i].wheelsWithCollision = cars[i].carX.WheelsOnRoad();
        }

        logProfiler.OnLeave();
    }

    /// <summary>
    /// Clearing _instance makes IsRace and UpdatePitch inert afterwards. Every car is unregistered
    /// from the shared holder so the next race can register the same driver names.
    /// </summary>
    void OnDestroy()
    {
        if (IsRace())
        {
            AllAchievements.OnRaceDestroy();
        }
        
        TrackSteering.OnRaceEnd();
        HapticIntegration.StopRaceEffects(true, true);
        _instance = null;
        foreach (var c in cars)
        {
            CarDragRace.holder.Unregister(c);
        }

        foreach (var c in carsTodestroy)
        {
            Destroy(c);
        }

        CrashController.Cleanup();
    }

    /// <summary>
    /// playerIdx 0 or above marks a player car and -1 an opponent. The car is registered under its
    /// driver name only if that name is free. A preset is applied when presetId is non-negative or
    /// is the custom id for a player. The car is appended to cars, so creation order sets its
    /// index.
    /// </summary>
    public CarDragRace CreateCar(string carName, string driverName, int playerIdx, int presetId = -1)
    {
        var res = LoadCar(carName);
        bool isPlayerCar = playerIdx >= 0;
        res.driverName = driverName;
        res.gameObject.layer = LayerMask.NameToLayer("Cars");

        if (isPlayerCar)
        {
            res.notifyAsPlayerCar(playerIdx);
        }
        
        {
            var existedCar = CarDragRace.holder.Resolve(res.driverName);
            if (existedCar == null)
            {
                CarDragRace.holder.Register(res, res.driverName);
            }
        }

        res.InitCarX();

        var cv = res.GetComponent<CarVisual>();

        bool isCustomPresetForPlayer = isPlayerCar && presetId == Settings.customPresetId;
        if (presetId >= 0 || isCustomPresetForPlayer)
        {
            if (cv)
            {
                if (isCustomPresetForPlayer)
                {
                    cv.carPaint.Settings.InitCustomForCar(carName);
                }

                cv.ApplyPreset(presetId);
            }
        }
        cars.Add(res);
        return res;
    }

    public void ControlsActivate(List<Controls> controls, bool state)
    {
        foreach (var c in controls)
        {
            if (state)
            {
                enabledControls.Add(c);
            }
            else
            {
                enabledControls.Remove(c);
            }
        }
    }

    /// <summary>
    /// Only controls also present in mask are added or removed. The rest are ignored.
    /// </summary>
    public void ControlsActivate(List<Controls> controls, List<Controls> mask, bool state)
    {
        foreach (var c in controls)
        {
            if (mask.IndexOf(c) < 0) continue;

            if (state)
            {
                enabledControls.Add(c);
            }
            else
            {
                enabledControls.Remove(c);
            }
        }
    }

    /// <summary>
    /// At time scale 0 the music fades out and car pitch is left alone. Otherwise music fades back
    /// in if it was faded, and every car's engine pitch follows the time scale.
    /// </summary>
    public static void UpdatePitch()
    {
        if (!_instance)
        {
            return;
        }

        if (MusicPlayer.Instance)
        {
            UpdateCarVolume(Time.timeScale == 0.0f);

            if (Time.timeScale == 0.0f)
            {
                return;
            }

            foreach (var car in _instance.cars)
            {
                    var cs = car.csound;
                    if (cs)
                    {
                        cs.masterPitch = Time.timeScale;
                    }
            }
        }
    }

    /// <summary>
    /// _faded makes each fade happen once per transition, not on every call.
    /// </summary>
    private static void UpdateCarVolume(bool fadeOut)
    {
        if (fadeOut)
        {
            if (!_faded)
            {
                _faded = true;
                MusicPlayer.Instance.FadeOut(true);
            }
        }
        else
        {
            if (_faded)
            {
                _faded = false;
                MusicPlayer.Instance.FadeIn(true);
            }
        }
    }

    /// <summary>
    /// Daily race opponent fullTerm per stages won, indexed by DailyRaceController.stagesWin.
    /// </summary>
    static float[] dailyRacesFrictions = { 0.5f, 0.75f, 1.0f };

    public void UpdateCarSounds(float masterVolume)
    {
        foreach (var car in cars)
        {
            // Unity's bool conversion also skips cars whose objects were destroyed.
            if (!car)
            {
                continue;
            }

            {
                var cs = car.csound;
                if (cs)
                {
                    cs.masterVolume = masterVolume;
                }
            }
        }
    }

    static bool _faded = false;

    /// <summary>
    /// Only works while the current stage is Welcome. It removes GAS from that stage's controls and
    /// from the enabled set, and returns whether it did so.
    /// </summary>
    public bool DisableStartByInput()
    {
        var w = stage as Welcome;
        if (w)
        {
            w.controls.Remove(Controls.GAS);
            enabledControls.Remove(Controls.GAS);
            return true;
        }
        return false;
    }

    public void ForceStageReady(float timeout)
    {
        var w = stage as Welcome;
        if (w)
        {
            w.ExternRedy(timeout);
        }
    }

    public void OnRaceFinish()
    {
        EventsServer.onRaceFinish.Invoke();
        StartCoroutine(_OnRaceFinish());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so slow motion delays disabling the traffic generators.
    /// </summary>
    private IEnumerator _OnRaceFinish()
    {
        yield return new WaitForSeconds(3);
        foreach (var generator in CurrentGenerators)
        {
            generator.enabled = false;
        }       
    }

    /// <summary>
    /// Expects WinConditionalController on the same GameObject.
    /// </summary>
    public bool GetResult()
    {
        var conditional = GetComponent<WinConditionalController>();
        return conditional.CheckWinConditionals();
    }
}
