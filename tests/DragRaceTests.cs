using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// Job 19: a drag race against an AI opponent run through the game's own Race in the engine stand-in's player loop.
// The race scene isn't shipped, so the test builds what the scene holds (track, markers, road, stages with their
// controllers); the cars and the data tables are the shipped ones.
public class DragRaceTests : IDisposable
{
    const string PlayerModel = "compact_coupe", RivalModel = "street_sedan";

    public void Dispose()
    {
        PlayerLoop.Reset();
    }

    internal static AnimationCurve Flat(float v) => new AnimationCurve(new Keyframe { time = 0f, value = v }, new Keyframe { time = 1000f, value = v });

    /// <summary>Two straight lanes along +x from the start line (x = 0), past the half mile, the markers, the flat road
    /// and the progress.</summary>
    internal static TrackControl Track()
    {
        var root = new GameObject("Track");
        root.SetActive(false);
        var lanes = new CachedSpline[2];
        for (int i = 0; i < 2; i++)
        {
            lanes[i] = Lane("lane" + i, i * 4f - 2f, root.transform);
        }
        var obstacles = new GameObject("TrackObstacles");
        obstacles.transform.parent = root.transform;
        var start = new GameObject("Start");
        start.transform.parent = root.transform;
        start.AddComponent<StartMarker>().fromStart = true;
        var end = new GameObject("End");
        end.transform.parent = root.transform;
        end.AddComponent<EndMarker>();
        root.AddComponent<TrackProgress>();
        root.AddComponent<TrackEffects>();
        root.AddComponent<RoadCollision>().flat = true;
        var track = root.AddComponent<TrackControl>();
        track.tracks = lanes;
        track.obstaclesRoot = obstacles;
        track.tracksSurface = new TrackControl.TrackSurface[2];
        root.SetActive(true);
        return track;
    }

    /// <summary>A straight lane along +x at z, past the half mile.</summary>
    internal static CachedSpline Lane(string name, float z, Transform parent = null)
    {
        var lane = new GameObject(name);
        lane.transform.parent = parent;
        var spline = lane.AddComponent<Spline>();
        foreach (var x in new[] { -30f, 200f, 450f, 700f, 950f })
        {
            var node = new GameObject("node").AddComponent<SplineNode>();
            node.transform.parent = lane.transform;
            node.transform.position = new Vector3(x, 0f, z);
            spline.splineNodesArray.Add(node);
        }
        var cached = lane.AddComponent<CachedSpline>();
        cached.spline = spline;
        return cached;
    }

    internal static T Stage<T>(string name) where T : StageBase
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    internal static T Controller<T>(StageBase stage, string driver, bool raceCtrl) where T : CarController
    {
        var go = new GameObject(typeof(T).Name + "_" + driver);
        go.SetActive(false);
        go.transform.parent = stage.transform;
        var c = go.AddComponent<T>();
        c.carName = driver;
        c.raceCtrl = raceCtrl;
        stage.controllers.Add(c);
        return c;
    }

    static void Steering(StageBase stage, string driver)
    {
        var s = Controller<TrackSteering>(stage, driver, false);
        s.poiOffset = s.poiOffsetForced = Flat(10f);
        s.additionalSteeringSpeed = s.retreatRemoval = Flat(0f);
    }

    /// <summary>The race scene with its level (the rival drives as "opponent1", the name the launch looks for).</summary>
    internal static RaceOver Scene(Settings settings, LevelData.StartType start, string rivalModel = RivalModel, int rivalPreset = 0)
    {
        settings.profile.CurrentCar = PlayerModel;

        var level = new GameObject("quarter").AddComponent<LevelData>();
        level.raceType = LevelData.RaceType.Drag;
        level.dragDistance = LevelData.DragDistance.mile_1_4;
        level.startType = start;
        level.opponentData.Add(new LevelData.OpponentCar("opponent1", rivalModel, "Rival") { Time = 13f, DefinePaint = rivalPreset > 0, PresetId = rivalPreset });
        level.winConditionals.Add(new SettingWinConditional());   // beat the opponent
        settings.levelData = level;
        return Scene();
    }

    /// <summary>The drag race scene for the level in Settings: the track, the player's input events, the stats, the
    /// screens, the stage chain Welcome -> Countdown (warm-up controllers) -> RaceStage (player input, AI "opponent1",
    /// steering) -> RaceOver, and the race's rewards (the level's paid for a win at RaceOver).</summary>
    internal static RaceOver Scene()
    {
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();   // the difficulty ranges

        Track();
        var proxy = new GameObject("EventsProxy");   // the player's input events
        proxy.SetActive(false);
        proxy.AddComponent<EventsProxy>().proxyName = "player";
        proxy.SetActive(true);
        new GameObject("RaceStats").AddComponent<RaceStats>();
        var hud = TestGame.Ui(null, "HUD");   // the race's screens: the shipped HUD with its start lights, made while
        hud.isHud = hud.createButHide = true;   // the loading screen is still up

        var welcome = Stage<Welcome>("Welcome");
        var countdown = Stage<Countdown>("Countdown");
        countdown.counerInitialValue = 2;
        Controller<WarmUp>(countdown, "player", false);
        Controller<AiWarmUp>(countdown, "opponent1", false);
        var raceStage = Stage<RaceStage>("Race");
        Controller<CarInputController>(raceStage, "player", true);
        Steering(raceStage, "player");
        Controller<AiDrag>(raceStage, "opponent1", true);
        Steering(raceStage, "opponent1");
        var over = Stage<RaceOver>("RaceOver");
        welcome.next = countdown; countdown.next = raceStage; raceStage.next = over;
        countdown.gameObject.AddComponent<EnabledControls>().controls.Add(Race.Controls.GAS);   // the HUD's buttons by stage
        raceStage.gameObject.AddComponent<EnabledControls>().controls.AddRange(new[] { Race.Controls.GEAR, Race.Controls.NITRO });
        over.gameObject.AddComponent<EnabledControls>();

        var go = new GameObject("Race");
        go.SetActive(false);
        go.AddComponent<WinConditionalController>();
        var race = go.AddComponent<Race>();
        race.stage = welcome;
        race.startTracks = new[] { 0, 1 };
        race.raceMaterials = new PhysicMaterial[0];
        go.SetActive(true);
        var rewards = new GameObject("RaceRewards");
        rewards.SetActive(false);
        Set(rewards.AddComponent<RaceRewardsController>(), "_raceRewardsData", ScriptableObject.CreateInstance<RaceRewardsData>());
        rewards.SetActive(true);
        return over;
    }

    /// <summary>A press and release of the shipped HUD's button (shown only while its control is on).</summary>
    internal static void Press(string button)
    {
        var go = ScreenController.instance.gameObject.GetFirstChildByName(button);
        Assert.True(go.activeInHierarchy, button);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Plays the race until it is over, the player pressing the HUD's gear button when the tachometer
    /// reaches the shift point (a perfect shift); gives the number of shifts.</summary>
    internal static int Drive(RaceOver over)
    {
        var player = CarDragRace.holder.Resolve("player");
        int shifts = 0;
        for (int i = 0; i < 3000 && !over.stageActive; i++)
        {
            var rpm = player.rpmInterpolator;
            if (!player.onStart && !player.carX.isShifting && rpm.rpm >= rpm.optimal && player.carX.gear < player.carX.numGears - 1)
            {
                Press("gear");
                shifts++;
            }
            PlayerLoop.Step();
        }
        return shifts;
    }

    // Job 19: Race.Awake builds both cars from their prefabs, counts the race and saves the profile; Race.Start puts
    // them on the start line and starts the stages: the countdown warms them up, the race stage launches them, the
    // AI shifts its own gears and the player shifts with the shipped HUD's gear button; both cross the finish, their times go to
    // RaceStats by place and the race is over. Job 24: the last stage saves the player's level stats (a lost race)
    // and adds the fame for second place in a hard race (the car's rated time near the rival's) to the profile; the
    // shipped result screen, shown over the finished race, lists both drivers with their times and goes on to the
    // garage's map. Job 30: a started race has had its gas, so a restart charges again.
    [Fact]
    public void DragRaceAgainstAiRunsToTheFinish()
    {
        var settings = SignedIn();
        var exceptions = TestGame.LoggedExceptions();
        int races = settings.profile.Account.TotalRaceCount;
        settings.profile.Inventory.Gas = 3;
        settings.SetTimeStamp();
        Assert.True(GasData.SpendGasForRace());                        // the map charges the race's gas
        settings.currentCar.PaintId = 3;                               // the colour (preset) bought for the player's car
        var over = Scene(settings, LevelData.StartType.Normal, PlayerModel, 2);   // a rival in the player's model, in preset 2
        Assert.Equal(2, Race.Instance.cars.Count);
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();   // what the scene holds for the result screen
        InfoDesk();
        new GameObject("ResultLayout").AddComponent<ResultScreenModificator>();
        Assert.Equal(races + 1, settings.profile.Account.TotalRaceCount);
        var gas = InfoCarData.instance.gasData.GetAmountInt();
        Assert.True(GasData.SpendGasForRace());                        // a restart
        Assert.Equal(gas - 1, InfoCarData.instance.gasData.GetAmountInt());
        settings.currentCar.DragTimes[(int)LevelData.DragDistance.mile_1_4].TypeTime[0] = 12.95;

        var player = CarDragRace.holder.Resolve("player");
        var rival = CarDragRace.holder.Resolve("opponent1");
        int shifts = Drive(over);
        Assert.True(over.stageActive);
        Assert.Empty(exceptions);   // none from the shipped HUD's widgets

        var times = RaceStats.Instance.GetDriversStats();   // by place
        Assert.Equal(new[] { "opponent1", "player" }, times.Select(t => t.driverName));
        Assert.All(times, t => Assert.True(t.success));
        Assert.Equal((3, 2), (RaceStats.Instance.GetCarStats(player).carPresetId, RaceStats.Instance.GetCarStats(rival).carPresetId));   // each raced in its own
        Assert.InRange(times[0].raceTime, 8f, times[1].raceTime - 0.1f);
        Assert.InRange(times[1].raceTime, 8f, 20f);
        Assert.InRange(player.transform.position.x + player.frontPointOffset, 402f, 406f);   // the finish line crossed
        Assert.True(rival.transform.position.x > player.transform.position.x);
        Assert.True(shifts >= 3);
        Assert.True(rival.carX.gear >= 3);                                                 // the AI shifted its own gears
        var levelStats = settings.profile.Stats["quarter"];
        Assert.False(levelStats.IsWon);
        Assert.Equal(1, levelStats.LoseCount);
        Assert.Equal(times[1].raceTime, levelStats.Time, 3);
        Assert.Equal(30, settings.profile.CareerData.Fame, 3);

        var result = ScreenController.instance.PushScreen<ResultScreen>();
        Assert.True(PlayerLoop.RunUntil(() => result.activated, 1000));
        Assert.Equal(new[] { "Rival", "Racer" }, result.playerRecords.Select(r => r.driverName.text));
        Assert.Equal(times[1].raceTime.ToString("F3"), result.playerRecords[1].raceTime.text);
        Assert.True(result.playerRecords[0].winMark.activeSelf && result.playerRecords[1].loseMark.activeSelf);
        int garage = 0;
        UnityEngine.SceneManagement.SceneManager.sceneBuilders["Garage"] = () => garage++;
        result.buttonNext.SendMessage("OnClick");
        Assert.True(PlayerLoop.RunUntil(() => garage == 1 && !LoadingScreen.loadingInProgress, 300));
        Assert.Equal("MapScreen_3dmap", settings.SharedData.Pop<string>("Screen"));
        Assert.Empty(exceptions);
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.Equal(races + 1, Settings.Instance.profile.Account.TotalRaceCount);   // saved
        Assert.Equal(1, Settings.Instance.profile.Stats["quarter"].LoseCount);
        Assert.Equal(30, Settings.Instance.profile.CareerData.Fame, 3);
    }

    // Job 19 (launch start): with the level's start type Launch the countdown puts the launch controller in; the HUD's
    // launch button pressed before the lights turn green is a false start: red light, the player's stage fails with a
    // false start, the car rolls out and stops and the race ends with RaceOver.
    [Fact]
    public void LaunchBeforeTheGreenLightIsAFalseStartThatEndsTheRace()
    {
        var settings = TestGame.NewPlayer();
        var over = Scene(settings, LevelData.StartType.Launch);
        var player = CarDragRace.holder.Resolve("player");
        bool raceOver = false;
        StagesManager.SetupProcessor((car, e) => { raceOver = true; return false; }, StageBase.StageEvent.RaceOver);
        Assert.True(PlayerLoop.RunUntil(() => StagesManager.CurrentStages().Exists(s => s is Countdown), 100));
        var lights = UnityEngine.Object.FindObjectOfType<Svetofor>();   // the HUD's
        PlayerLoop.RunFor(0.5f);

        Press("launch");
        Assert.True(lights.red.activeSelf);
        Assert.True(player.isFalseStart);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 500));
        Assert.True(raceOver);
        var stats = RaceStats.Instance.GetCarStats(player);
        Assert.True(stats.falseStart);
        Assert.False(RaceStats.Instance.GetDriverStats("player").success);
        Assert.Equal(1f, player.carX.brake);
        Assert.InRange(player.transform.position.x, 1f, 60f);   // rolled out over the line, then stopped
    }
}
