using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static DragRaceTests;

// Jobs 21-23: a crash into traffic, a time limit, police, quick-time events with slow motion, jumps, boss and shooting
// races, run in a race scene built with DragRaceTests' builders (the race scene isn't shipped): the shipped
// cars, two lanes, road, stages and the game's own Race moving them through the CarX and engine stand-ins.
public class StuntTests : IDisposable
{
    const string PlayerModel = "compact_coupe", RivalModel = "street_sedan";

    public void Dispose()
    {
        TimeLimit.mainTimeLimit = null;
        global::Money.ResetBalance(0, 0, 0, 0);
        PlayerLoop.Reset();
    }

    /// <summary>The road's ground (the flat road is not a collider for the cars' wheels; knocked bodies land on it).</summary>
    static void Ground() => Block("RoadCollision", 300f, new Vector3(800f, 1f, 40f), false).transform.position = new Vector3(300f, -0.5f, 0f);

    /// <summary>A traffic generator as the street levels hold it: its volume at x = 20 across the road starts it when the
    /// player's car enters, and it sends one truck (the traffic prefab: kinematic body, body box on the "Traffic"
    /// layer, the near-miss volume round it, its sounds) along a way at z from x at the speed.</summary>
    internal static void Traffic(float x, float z, float speed)
    {
        var cached = Lane("traffic way", z);

        var truck = PlayerLoop.CreatePrefab("truck");
        truck.layer = LayerMask.NameToLayer("Traffic");
        truck.AddComponent<Rigidbody>().mass = 5000f;
        var body = truck.AddComponent<BoxCollider>();
        body.size = new Vector3(2.5f, 3f, 8f);
        body.center = new Vector3(0f, 1.5f, 0f);
        var zone = new GameObject("near miss") { layer = truck.layer }.AddComponent<BoxCollider>();
        zone.transform.parent = truck.transform;
        zone.size = new Vector3(7f, 3f, 10f);
        zone.isTrigger = true;
        var agent = truck.AddComponent<TrafficAgent>();
        agent.sounds = new GameObject("sounds").AddComponent<TrafficSounds>();
        agent.sounds.soundsPassSame = new List<CarSound.AudioClipExt>();
        agent.sounds.soundsPassOpposite = new List<CarSound.AudioClipExt>();
        agent.sounds.klaxonSounds = new List<CarSound.AudioClipExt>();
        agent.sounds.transform.parent = truck.transform;

        var go = new GameObject("TrafficGenerator");
        go.SetActive(false);
        go.transform.position = new Vector3(20f, 1f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 20f);
        go.GetComponent<BoxCollider>().isTrigger = true;
        var generator = go.AddComponent<TrafficGenerator>();
        generator.activateType = TrafficGenerator.ActivateType.Trigger;
        generator.skipVisibility = true;
        var spawn = new GameObject("spawn").transform;
        spawn.position = new Vector3(x, 0f, z);
        generator.traffic.Add(new TrafficGenerator.TrafficInfo { track = cached, agent = agent, speed = speed, spawnPoint = spawn, nextChanges = new List<RouteChange>() });
        go.SetActive(true);
        if (Camera.main == null)
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
    }

    // Job 21 (CollisionAvoid, TrafficAgent) and job 23 (CrashController): the player's car runs at a truck standing in
    // its lane. The hit takes the car's speed away; past the collision threshold the car crashes: the truck is knocked
    // off its way (a free body on the crashed-traffic layer), the crash view slows time and takes the race camera over,
    // and the race is over, lost; nothing throws.
    [Fact]
    public void CrashIntoTrafficEndsTheRace()
    {
        var settings = TestGame.NewPlayer();
        var exceptions = TestGame.LoggedExceptions();
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();   // the championship asks it whether it is connected
        var (raceStage, over) = Scene(settings, new SettingWinConditional(), stage =>
        {
            var avoid = Controller<CollisionAvoid>(stage, "player", false);
            avoid.mode = CollisionAvoid.Mode.CONTROLED_BY_PLAYER;
            avoid.triggerActivationDistance = Flat(6f);
            avoid.angleOffsetOnCollision = avoid.heightOffsetOnCollision = avoid.distanceOffsetOnCollision = Flat(0f);
        });
        Ground();
        var main = PlayerLoop.CreatePrefab("Main Camera");   // the race camera with its post processing, loaded as the
        main.tag = "MainCamera";                             // scene's, and the player's follower driving it
        main.AddComponent<Camera>();
        main.AddComponent<PostProcessor>();
        var camera = UnityEngine.Object.Instantiate(main).GetComponent<Camera>();
        var follower = new GameObject("FixedCamera").AddComponent<FixedCamera>();
        var fov = camera.fieldOfView;
        Traffic(150f, -2f, 0f);
        var player = CarDragRace.holder.Resolve("player");
        bool crashed = false;
        StagesManager.SetupProcessor((car, e) => { crashed |= car == player; return false; }, StageBase.StageEvent.CarAcciedent);
        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));

        Assert.True(PlayerLoop.RunUntil(() => crashed, 1000));
        var truck = UnityEngine.Object.FindObjectOfType<TrafficAgent>();
        Assert.True(player.crashed);
        Assert.InRange(player.transform.position.x, 140f, 147f);   // at the truck's tail
        Assert.False(truck.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(LayerMask.NameToLayer("TrafficAfterCollision"), truck.gameObject.layer);
        var crash = UnityEngine.Object.FindObjectOfType<CrashController>();
        Assert.NotNull(crash);
        PlayerLoop.Step();
        Assert.True(Time.timeScale < 1f);
        Assert.Same(crash.transform, follower.controlled);   // the race camera now drives the crash view's own camera
        Assert.True(camera.fieldOfView < fov);                // the crash view zooms the main camera in on the car
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 1000));
        Assert.False(RaceStats.Instance.GetDriverStats("player").success);
        Assert.True(truck.transform.position.x > 150f);   // pushed on
        Assert.InRange(truck.transform.position.y, -0.05f, 0.05f);   // resting on the ground
        Assert.Empty(exceptions);
    }

    /// <summary>The race scene with the level's win conditions; <paramref name="raceControllers"/> adds the level's
    /// own controllers to the race stage. Stages: Welcome -> Countdown -> RaceStage -> RaceOver.</summary>
    internal static (RaceStage race, RaceOver over) Scene(Settings settings, SettingWinConditional win, Action<RaceStage> raceControllers = null)
    {
        Championship.Instance.productionAddr = "http://127.0.0.1:9/championship";   // its reports go to loopback
        settings.profile.CurrentCar = PlayerModel;
        var level = new GameObject("quarter").AddComponent<LevelData>();
        level.raceType = LevelData.RaceType.Drag;
        level.dragDistance = LevelData.DragDistance.mile_1_4;
        level.opponentData.Add(new LevelData.OpponentCar("opponent1", RivalModel, "Rival") { Time = 13f });
        level.winConditionals.Add(win);
        settings.levelData = level;
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();

        Track();
        var proxy = new GameObject("EventsProxy");
        proxy.SetActive(false);
        proxy.AddComponent<EventsProxy>().proxyName = "player";
        proxy.SetActive(true);
        new GameObject("RaceStats").AddComponent<RaceStats>();
        var hud = TestGame.Ui(null, "HUD");   // the shipped HUD with its start lights and parts
        hud.isHud = hud.createButHide = true;

        var welcome = Stage<Welcome>("Welcome");
        var countdown = Stage<Countdown>("Countdown");
        countdown.counerInitialValue = 2;
        Controller<WarmUp>(countdown, "player", false);
        Controller<AiWarmUp>(countdown, "opponent1", false);
        var raceStage = Stage<RaceStage>("Race");
        Controller<CarInputController>(raceStage, "player", true);
        Controller<AiDrag>(raceStage, "opponent1", true);
        foreach (var driver in new[] { "player", "opponent1" })
        {
            var s = Controller<TrackSteering>(raceStage, driver, false);
            s.poiOffset = s.poiOffsetForced = Flat(10f);
            s.additionalSteeringSpeed = s.retreatRemoval = Flat(0f);
        }
        raceControllers?.Invoke(raceStage);
        var over = Stage<RaceOver>("RaceOver");
        welcome.next = countdown; countdown.next = raceStage; raceStage.next = over;
        foreach (var stage in new StageBase[] { countdown, raceStage, over })
            stage.gameObject.GetOrCreate<EnabledControls>();

        var go = new GameObject("Race");
        go.SetActive(false);
        go.AddComponent<WinConditionalController>();
        var race = go.AddComponent<Race>();
        race.stage = welcome;
        race.startTracks = new[] { 0, 1 };
        race.raceMaterials = new PhysicMaterial[0];
        go.SetActive(true);
        Assert.Equal(2, race.cars.Count);
        return (raceStage, over);
    }

    // Job 22 (TimeLimit): a level whose only win condition is a time puts the main time limit on the race stage
    // (Race.Awake); when the time runs out before the player reaches the finish, TimeEnded fails the player and
    // the race is over, lost.
    [Fact]
    public void TimeLimitEndsTheRaceWhenTheTimeRunsOut()
    {
        var settings = TestGame.NewPlayer();
        var (raceStage, over) = Scene(settings, new SettingWinConditional { type = WinConditionalController.Type.Time, arg = 3f });
        var limit = raceStage.GetComponent<TimeLimit>();
        Assert.NotNull(limit);
        Assert.True(limit.isMainTimeLimit);
        bool timeEnded = false;
        StagesManager.SetupProcessor((car, e) => { timeEnded = car != null && car.isPlayerCar; return false; }, StageBase.StageEvent.TimeEnded);

        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        PlayerLoop.RunFor(2.5f);
        Assert.False(timeEnded);
        Assert.InRange(limit.GetTime(), 0.1f, 1f);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 200));
        Assert.True(timeEnded);
        Assert.False(limit.enabled);
        var player = CarDragRace.holder.Resolve("player");
        Assert.True(player.transform.position.x < 200f);   // far from the finish line
        Assert.False(RaceStats.Instance.GetDriverStats("player").success);
        Assert.False(UnityEngine.Object.FindObjectOfType<WinConditionalController>().CheckWinConditionals());
    }

    static QteAction Action(float time, float duration, float timeScale, Race.Controls control) =>
        new QteAction { mode = QteAction.Mode.Simple, time = time, duration = duration, timeScale = timeScale, controls = { control } };

    // Job 23 (QteManager, SloMoManager): the level's quick-time events start by the race timer; each slows time to
    // its scale (the physics step with it) and enables its control. The player's right button (through the QTE
    // input) ends the action at once and time runs at normal speed again; a wrong button does nothing. An action
    // left unanswered fails when its time is over: with no skipping allowed the QTE chain stops (the later action
    // never starts) and time is restored.
    [Fact]
    public void QuickTimeEventSlowsTimeSucceedsOnTheRightButtonAndFailsWhenMissed()
    {
        var settings = TestGame.NewPlayer();
        QteManager qte = null;
        QteAction jump = Action(0.5f, 1f, 0.25f, Race.Controls.NITRO), roll = Action(2.5f, 0.5f, 0.5f, Race.Controls.TURBO),
            landing = Action(4f, 1f, 0.2f, Race.Controls.DRIFT);
        var (raceStage, _) = Scene(settings, new SettingWinConditional(), stage =>
        {
            qte = Controller<QteManager>(stage, "player", false);
            qte.actions = new List<QteAction> { landing, jump, roll };
            qte.rearranges = new List<RearrangeInfo>();
            Controller<QteInputController>(stage, "player", false);
        });
        float fixedStep = Time.fixedDeltaTime;
        var input = EventsProxy.holder.Resolve("player");
        var controls = Race.Instance.enabledControls;
        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        Assert.False(qte.InAction);

        Assert.True(PlayerLoop.RunUntil(() => qte.InAction, 100));
        Assert.Same(jump, qte.Action);
        Assert.Equal(0.25f, Time.timeScale);
        Assert.Equal(fixedStep * 0.25f, Time.fixedDeltaTime, 5);
        Assert.True(controls.Contains(Race.Controls.NITRO));
        input.OnPress(EventIds.TURBO, true);   // wrong button
        PlayerLoop.Step();
        Assert.Same(jump, qte.Action);
        input.OnPress(EventIds.NITRO, true);
        Assert.False(qte.InAction);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(fixedStep, Time.fixedDeltaTime, 5);
        Assert.False(controls.Contains(Race.Controls.NITRO));

        Assert.True(PlayerLoop.RunUntil(() => qte.InAction, 1000));
        Assert.Same(roll, qte.Action);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(PlayerLoop.RunUntil(() => !qte.InAction, 1000));   // missed
        Assert.Equal(1f, Time.timeScale);
        Assert.False(controls.Contains(Race.Controls.TURBO));
        PlayerLoop.RunFor(3f);
        Assert.False(qte.InAction);   // the landing never starts
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>A box on the road across both lanes at x, on the layer the game gives it.</summary>
    internal static BoxCollider Block(string layer, float x, Vector3 size, bool trigger)
    {
        var box = new GameObject(layer) { layer = LayerMask.NameToLayer(layer) }.AddComponent<BoxCollider>();
        box.transform.position = new Vector3(x, size.y * 0.5f, 0f);
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // Job 23 (JumpBalancer) and the jump money of job 21 (RaceRewardsController): the player's car runs up a
    // springboard (a ramp 10 m long rising 1.7 m, as the road's "Spingboard" colliders) and leaves the road; after the
    // no-contact threshold the balancer counts a jump and pushes the car down by its fade curve until the wheels
    // touch again, which ends the jump. The slow-motion shot over the ramp (BarrelCameraVolume) slows time while the
    // car is in the air and gives it back on the way down. At race over the finished player is paid the airtime at the
    // class's jump rate.
    [Fact]
    public void JumpIsBalancedBackToTheRoadAndPaidByAirtimeAtRaceOver()
    {
        var settings = TestGame.NewPlayer();
        JumpBalancer balancer = null;
        var (raceStage, over) = Scene(settings, new SettingWinConditional(), stage =>
        {
            balancer = Controller<JumpBalancer>(stage, "player", false);
            balancer.jumpFade = Flat(4f);
            balancer.torque = Flat(0f);
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();   // the bottom of the camera stack
        });
        var data = ScriptableObject.CreateInstance<RaceRewardsData>();
        var rates = data.ClassRewardsData.Find(c => c.Class == InfoCarData.instance.CarInfoByName(PlayerModel).carClass);
        rates.Jump = 100;
        rates.SkillReward = 0;   // only the jump pays
        var go = new GameObject("RaceRewards");
        go.SetActive(false);
        var rewards = go.AddComponent<RaceRewardsController>();
        TestGame.Set(rewards, "_raceRewardsData", data);
        go.SetActive(true);
        global::Money.ResetBalance(0, 0, 0, 0);   // the store's balances outlive the profile
        var player = CarDragRace.holder.Resolve("player");
        var ramp = Block("Spingboard", 60f, new Vector3(10f, 1f, 10f), false);
        ramp.transform.position = new Vector3(60f, 0.38f, 0f);
        ramp.transform.rotation = Quaternion.AngleAxis(10f, Vector3.forward);   // its top from the road up to 1.7 m
        var volume = Block("Default", 65f, new Vector3(30f, 6f, 10f), true);   // the jump's slow-motion shot (BarrelCameraVolume)
        var shot = volume.gameObject.AddComponent<BarrelCameraVolume>();
        shot.cameras = new List<Camera> { new GameObject("BarrelCamera").AddComponent<Camera>() };
        shot.timeScale = Flat(0.5f);

        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        float top = 0f, slowest = 1f;
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); slowest = Mathf.Min(slowest, Time.timeScale); return player.Jumps.Count == 1; }, 500));
        Assert.InRange(player.transform.position.x, 55f, 65f);   // going up the ramp, its wheels off the road
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); slowest = Mathf.Min(slowest, Time.timeScale); return player.wheelsWithCollision == 4 && player.JumpDuration == 0f; }, 300));
        Assert.Equal(0.5f, slowest);
        Assert.Equal(1f, Time.timeScale);   // the shot ended on the way down, and its slow motion with it
        float airtime = player.Jumps[0].duration;
        Assert.InRange(top, 1.6f, 2.5f);   // thrown off the lip, pushed down by the balancer
        Assert.InRange(airtime, 0.5f, 1f);
        Assert.InRange(player.transform.position.y, 0f, 0.5f);   // the wheels on the road
        Assert.InRange(player.transform.position.x, 68f, 80f);
        Assert.Equal(airtime * 100f, rewards.GetRewardMoney(RaceReward.Jump), 3);

        var events = EventsProxy.holder.Resolve("player");
        for (int i = 0; i < 3000 && !over.stageActive; i++)
        {
            var rpm = player.rpmInterpolator;
            if (!player.carX.isShifting && rpm.rpm >= rpm.optimal - rpm.greenZoneWidth && player.carX.gear < player.carX.numGears - 1)
                events.OnPress(EventIds.GEAR, true);
            PlayerLoop.Step();
        }
        Assert.True(over.stageActive);
        Assert.True(RaceStats.Instance.GetDriverStats("player").success);
        Assert.Equal(Math.Floor(airtime * 100f), settings.fund.common);   // paid in whole money
    }

    // Job 23 (TurboJump): the HUD's turbo button held on the way charges the jump; when the car enters the road's jump trigger with
    // more charge than the jump asks, the jump's force lifts it off the road while it is in the trigger; it flies and
    // comes down on the road again. A car that enters with too little charge drives through. Further on, a kicker under
    // the right wheels leans the car; one side lifts, it rolls on and the barrel roll (BarrelRoll) starts.
    [Fact]
    public void TurboChargedCarJumpsOffTheJumpTrigger()
    {
        var settings = TestGame.NewPlayer();
        TurboJump turbo = null;
        BarrelRoll barrel = null;
        var (raceStage, _) = Scene(settings, new SettingWinConditional(), stage =>
        {
            barrel = Controller<BarrelRoll>(stage, "player", false);
            turbo = Controller<TurboJump>(stage, "player", false);
            turbo.jumps.Add(new TurboJump.JumpInfo { accumulatedPower = 2f, force = Flat(0.4f) });
            turbo.balancer = Flat(0f);
            turbo.forwardImpulse = Flat(-0.1f);   // straight up
            stage.gameObject.AddComponent<EnabledControls>().controls.Add(Race.Controls.TURBO);   // the HUD's turbo button
        });
        Block("JumpTrigger", 40f, new Vector3(2f, 1f, 10f), true);
        Block("JumpTrigger", 120f, new Vector3(2f, 1f, 10f), true);
        var kicker = Block("RoadCollision", 245f, new Vector3(8f, 1f, 1f), false);   // under the right wheels (the lane at z -2)
        kicker.transform.position = new Vector3(245f, 0.16f, -2.8f);
        kicker.transform.rotation = Quaternion.AngleAxis(9.35f, Vector3.forward);   // its top from the road up to 1.3 m
        UnityEngine.Object.FindObjectOfType<RoadCollision>().flat = false;   // the wheels find the road's colliders
        Ground();
        var player = CarDragRace.holder.Resolve("player");
        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));

        float top = 0f;
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); return player.transform.position.x > 60f; }, 1000));
        Assert.Equal(0f, top);   // 1.5 s of charge is short of the jump's 2
        ScreenController.instance.gameObject.GetFirstChildByName("turbo").SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);   // held
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); return player.transform.position.x > 115f; }, 1000));
        Assert.Equal(0f, top);
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); return player.wheelsWithCollision == 0; }, 100));
        Assert.True(PlayerLoop.RunUntil(() => { top = Mathf.Max(top, player.transform.position.y); return player.wheelsWithCollision == 4; }, 300));
        Assert.InRange(top, 1f, 3.5f);
        Assert.InRange(player.transform.position.y, 0f, 0.5f);

        Assert.True(PlayerLoop.RunUntil(() => player.wheelsWithCollision == 2, 500));   // up the kicker, the left side lifts
        Assert.True(PlayerLoop.RunUntil(() => barrel.inBarrel, 100));
        Assert.InRange(player.transform.eulerAngles.z, 5f, 90f);   // rolling right side up
    }

    /// <summary>A controller kept in the scene as the level's generators copy it (inactive, so the copies wake only
    /// when switched on for their car).</summary>
    static T Template<T>() where T : CarController
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        c.registerStats = false;
        return c;
    }

    // Job 22 (PoliceGenerator, PoliceAgent): the level's trigger (TriggerInfo) switches the police on when the player
    // passes it. A police car from the preloaded ones starts 20 m behind in the next lane at the speed the agent gives
    // it, overtakes, cuts into the player's lane and brakes; the player runs into it, and the contact with the officer
    // ahead kept over the bust duration busts the player: the race is over, lost. The player is after a traffic car far
    // ahead (PursuitTrafficTarget): the shipped HUD's distance label stands over it, showing how far it is.
    [Fact]
    public void PoliceCarCutsInAndBustsThePlayer()
    {
        var settings = TestGame.NewPlayer();
        var (raceStage, over) = Scene(settings, new SettingWinConditional(), stage =>
        {
            var input = stage.controllers.Find(c => c.GetType() == typeof(CarInputController));
            stage.controllers.Remove(input);
            UnityEngine.Object.DestroyImmediate(input.gameObject);
            Controller<PursuitTrafficTarget>(stage, "player", true).targetName = "van";
            var van = new GameObject("van");
            van.SetActive(false);
            van.transform.position = new Vector3(600f, 0f, -2f);
            van.AddComponent<TrafficTarget>().targetName = "van";
            van.SetActive(true);
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var track = TrackControl.Instance;                          // a third lane: two free beside the player
            track.tracks = track.tracks.Append(Lane("lane2", -6f)).ToArray();
        });
        var preloaded = new GameObject("PreloaderPoliceCars").AddComponent<PreloaderPoliceCars>();
        preloaded.carsToLoad = new List<string> { "no_such_car", RivalModel };   // the first (the bust car) won't load

        var agent = Template<PoliceAgent>();
        agent.initialSpeedMPH = Flat(80f);
        var steering = Template<TrackSteering>();
        steering.poiOffset = steering.poiOffsetForced = Flat(10f);
        steering.additionalSteeringSpeed = steering.retreatRemoval = Flat(0f);
        var go = new GameObject("PoliceGenerator");
        go.SetActive(false);
        var police = go.AddComponent<PoliceGenerator>();
        police.carName = "player";
        police.behaviours = new PoliceGenerator.Behaviours { behaviours = new List<PoliceGenerator.Behaviour> { new PoliceGenerator.Behaviour() } };
        police.behaviours.behaviours[0].patterns.Add(new PoliceGenerator.Pattern
        {   // a wave of two, two lanes free, one police car: it starts alone
            patterns = { PoliceAgent.Pattern.ShutForward, PoliceAgent.Pattern.ShutForward }
        });
        police.controls = go.AddComponent<ControllerGenerator>();
        police.controls.toGenerate = new List<CarController> { agent, steering };
        police.preloaded = preloaded;
        police.bustedVolumes = new List<PoliceGenerator.BustedInfo>();
        police.timeBeforeStart = 0.5f;
        police.bustDuration = 1f;
        var trigger = Block("Default", 60f, new Vector3(2f, 2f, 10f), true).gameObject.AddComponent<TriggerInfo>();
        trigger.state = TriggerInfo.State.CarControllersActivate;
        trigger.controllersOn.Add(police);
        trigger.stageOwner = raceStage;
        var player = CarDragRace.holder.Resolve("player");
        bool busted = false;
        StagesManager.SetupProcessor((car, e) => { busted = car == player; return false; }, StageBase.StageEvent.Busted);

        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        var officer = CarDragRace.holder.Resolve("officer_0");
        Assert.NotNull(officer);   // the pool loads past the car that failed
        UnityEngine.Object.DestroyImmediate(officer.GetComponent<CarUpgradeData>());   // a police car has no upgrades
        Assert.True(PlayerLoop.RunUntil(() => officer.gameObject.activeSelf, 1000));
        PlayerLoop.Step();
        var icons = ScreenController.instance.GetScreen<HudParts>().GetComponentsInChildren<SnappedIcon>(true);
        Assert.Equal(2, icons.Length);   // the HUD's police icon and the officer's own copy of it
        Assert.InRange(officer.carX.speedKMH, 120f, 135f);   // 80 mph
        var distance = ScreenController.instance.GetScreen<HudParts>().bossDistance;
        Assert.True(distance.gameObject.activeInHierarchy);
        Assert.Equal(Mathf.FloorToInt(distance.Distance) + "m", distance.text.text);
        Assert.Equal(Vector3.one, distance.transform.localScale);
        Assert.True(officer.transform.position.x < player.transform.position.x);
        Assert.True(PlayerLoop.RunUntil(() => busted, 1000));
        Assert.True(officer.transform.position.x > player.transform.position.x);
        Assert.Equal(player.desiredTrack.trackId, officer.desiredTrack.trackId);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 100));
        Assert.False(RaceStats.Instance.GetDriverStats("player").success);
    }

    // Job 22 (boss race, BulletBar): the rival ("opponent1") is the boss; each charge moves the player's sight
    // around a target on the boss, closing in to the middle of its run and out again. While a sight is up the
    // SHOOT control is on; a shot far from the target misses, one very close takes greatHit off the boss's
    // health, one close takes goodHit; each shot kicks the player's camera by its height and distance curves; at zero
    // health the boss is defeated: the player finishes with success and the race is over.
    [Fact]
    public void BossIsDefeatedByShotsCloseToTheTarget()
    {
        var settings = TestGame.NewPlayer();
        BulletBar bar = null;
        var (raceStage, over) = Scene(settings, new SettingWinConditional(), stage =>
        {
            bar = Controller<BulletBar>(stage, "player", false);
            bar.bossHealth = 9;   // greatHit 6, goodHit 3
            bar.greatZone = 0.02f;
            bar.goodZone = 0.05f;
            bar.controls = new List<Race.Controls> { Race.Controls.SHOOT };
            bar.damageEffect = new List<BulletBar.DamageEffect>();
            var distance = new AnimationCurve(new Keyframe { time = 0f, value = 1f }, new Keyframe { time = 0.5f, value = 0f }, new Keyframe { time = 1f, value = 1f });
            bar.charges = new[] { 1f, 4f, 7f }.Select(at => new BulletBar.Bullet
            {   // 2 s runs, the sight from 0.1 of the screen width to the target and back
                startTime = at, baseDuration = 2f, baseRadius = 0.1f, size = Flat(1f), distance = distance, target = new GameObject("target").transform
            }).ToList();
            var main = new GameObject("Main Camera") { tag = "MainCamera" };
            main.AddComponent<Camera>();
            bar.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            var cam = new GameObject("FixedCamera");   // the player's race camera (its motion isn't needed here)
            cam.SetActive(false);
            bar.camera2setup = cam.AddComponent<FixedCamera>();
            bar.camera2setup.enabled = false;
            cam.SetActive(true);
        });
        var input = EventsProxy.holder.Resolve("player");
        var controls = Race.Instance.enabledControls;
        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        Assert.Equal(9, bar.CurrentState.health);
        Assert.False(controls.Contains(Race.Controls.SHOOT));

        void ShootWhenLeft(float left)   // seconds of the sight's run left
        {
            Assert.True(PlayerLoop.RunUntil(() => bar.CurrentState.aiming && bar.CurrentState.aimingTimeLeft <= left, 1000));
            Assert.True(controls.Contains(Race.Controls.SHOOT));
            Assert.True(bar.CurrentState.visualAiming);
            input.OnPress(EventIds.SHOOT, true);
        }
        ShootWhenLeft(1.9f);   // far out
        Assert.Equal(BulletBar.ShootType.Miss, bar.CurrentState.lastShoot);
        var distanceOffsets = TestGame.Get<FixedCamera.ValuesStack>(bar.camera2setup, "distanceOffset_c");   // the shot's camera kick
        Assert.Contains(TestGame.Get<FixedCamera.AnimValue>(bar, "onShootDistance_v"), TestGame.Get<List<FixedCamera.ChangableValue>>(distanceOffsets, "stack"));
        Assert.Equal(9, bar.CurrentState.health);
        Assert.Equal(2, bar.CurrentState.chargesLeft);
        PlayerLoop.Step();
        Assert.False(controls.Contains(Race.Controls.SHOOT));
        ShootWhenLeft(1f);   // on target
        Assert.Equal(BulletBar.ShootType.Perfect, bar.CurrentState.lastShoot);
        Assert.Equal(3, bar.CurrentState.health);
        Assert.False(over.stageActive);
        ShootWhenLeft(0.65f);   // close
        Assert.Equal(BulletBar.ShootType.Good, bar.CurrentState.lastShoot);
        Assert.Equal(0, bar.CurrentState.health);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 100));
        Assert.True(RaceStats.Instance.GetDriverStats("player").success);
    }

    // Job 22 (shooting race, ShootTrafficTarget): the player's input controller aims the HUD sight at the next target
    // on a traffic car (the count label shows which); a shot (the HUD's shoot button) uses a patron and turns shooting off for the reload
    // time; it hits only when the target is in the sight's two inner zones. A shot fired before the sight has
    // come onto the next target misses. When every target is hit the player finishes with success.
    [Fact]
    public void ShootingRaceHitsTheTargetsInTurnAndFinishesWhenAllAreDown()
    {
        var settings = TestGame.NewPlayer();
        ShootTrafficTarget shooter = null;
        TrafficTarget traffic = null;
        var (raceStage, over) = Scene(settings, new SettingWinConditional(), stage =>
        {
            var input = stage.controllers.Find(c => c.GetType() == typeof(CarInputController));
            stage.controllers.Remove(input);
            UnityEngine.Object.DestroyImmediate(input.gameObject);
            shooter = Controller<ShootTrafficTarget>(stage, "player", true);
            shooter.trafficTarget = "bus";
            shooter.reloadTime = 0.2f;

            var bus = new GameObject("bus");   // a traffic car standing ahead with two targets
            bus.SetActive(false);
            bus.transform.position = new Vector3(80f, 0f, 2f);
            traffic = bus.AddComponent<TrafficTarget>();
            traffic.targetName = "bus";
            foreach (var z in new[] { 0f, 20f })
            {
                var t = new GameObject("target");
                t.transform.parent = bus.transform;
                t.transform.localPosition = new Vector3(0f, 1.5f, z);
                traffic.targets.Add(t);
            }
            traffic.lockIcon = new GameObject("lock").AddComponent<UISprite>();
            traffic.lockIcon.spriteName = "lock";
            bus.SetActive(true);

            var main = new GameObject("Main Camera") { tag = "MainCamera" };
            main.AddComponent<Camera>();
            main.transform.position = new Vector3(0f, 2f, 2f);
            main.transform.rotation = Quaternion.LookRotation(Vector3.right);
        });
        raceStage.GetComponent<EnabledControls>().controls.Add(Race.Controls.SHOOT);
        var controls = Race.Instance.enabledControls;
        Assert.True(PlayerLoop.RunUntil(() => raceStage.stageActive, 1000));
        var hud = ScreenController.instance.GetScreen<HudParts>();   // the shipped HUD's sight and clip of three
        var sight = hud.targetSight;
        var ammo = hud.ammoClip;

        Assert.True(PlayerLoop.RunUntil(() => sight.target == traffic.targets[0] && sight.GetCurrentZoneIdx() == 0, 300));
        Assert.Equal("1/2", sight.countLabel.text);
        DragRaceTests.Press("shoot");
        Assert.Equal(new[] { traffic.targets[0] }, traffic.hitedTargets);
        Assert.False(controls.Contains(Race.Controls.SHOOT));   // reloading
        Assert.Equal(2, ammo.patrons.Count(p => p.activeSelf));

        Assert.True(PlayerLoop.RunUntil(() => controls.Contains(Race.Controls.SHOOT), 100));
        PlayerLoop.Step();
        Assert.Same(traffic.targets[1], sight.target);
        Assert.Equal("2/2", sight.countLabel.text);
        Assert.True(sight.GetCurrentZoneIdx() > 1);
        DragRaceTests.Press("shoot");   // too soon
        Assert.Single(traffic.hitedTargets);
        Assert.True(PlayerLoop.RunUntil(() => controls.Contains(Race.Controls.SHOOT) && sight.target != null && sight.GetCurrentZoneIdx() == 0, 300));
        Assert.False(over.stageActive);
        DragRaceTests.Press("shoot");
        Assert.Equal(traffic.targets, traffic.hitedTargets);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 100));
        Assert.True(RaceStats.Instance.GetDriverStats("player").success);
    }
}
