using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// Racing jobs (jobs.md D): what the game's own code computes around a race — gas, false start and restart, skill
// money, stats and fame saved, rewards, career, daily races, tutorials. The car physics and the race scenes are not
// here, so the tests build the objects a job needs the way a scene would hold them.
public class RacingTests : IDisposable
{
    /// <summary>Leaves an empty world with no money whose singletons can come back, for the tests that follow.</summary>
    public void Dispose()
    {
        global::Money.ResetBalance(0, 0, 0, 0);
        PlayerLoop.Reset();
    }

    /// <summary>A new player whose money requests go nowhere but loopback.</summary>
    static Settings NewPlayer()
    {
        var settings = TestGame.NewPlayer();
        Championship.Instance.productionAddr = "http://127.0.0.1:9/championship";
        GasData.ResetGasSpendedState();
        global::Money.ResetBalance(0, 0, 0, 0);   // the store's balances outlive the profile
        return settings;
    }

    static LevelData Level(string name, LevelsSequence sequence = null)
    {
        var level = new GameObject(name).AddComponent<LevelData>();
        if (sequence != null)
        {
            level.transform.parent = sequence.transform;
            level.levelsSequence = sequence;
            sequence.levelsSequence.Add(level);
        }
        return level;
    }

    static LevelsSequence Sequence(string name, LevelsSequence.RaceEventMode mode)
    {
        var seq = new GameObject(name).AddComponent<LevelsSequence>();
        seq.mode = mode;
        return seq;
    }

    /// <summary>The shipped map's page, opened on the UI root, with what the garage scene holds beside it (the leagues,
    /// the levels' difficulty ranges).</summary>
    static MapLevelSelector Map()
    {
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();
        var controller = TestGame.Ui();
        controller.SelectScreen(ScreenController.GetName<MapScreen>());
        PlayerLoop.Run(2);
        return controller.GetScreen<MapScreen>().mapSelector.currentMap;
    }

    /// <summary>A race car as the car prefabs hold it (CarX car, upgrade data, locators), registered under its driver.</summary>
    static CarDragRace Car(string driver, string model, bool player)
    {
        var go = new GameObject(model);
        go.SetActive(false);
        go.AddComponent<CARXCar>();
        go.AddComponent<CarUpgradeData>().enabled = false;
        var car = go.AddComponent<CarDragRace>();
        var locator = new GameObject("locator").transform;
        locator.parent = go.transform;
        car.setFrontPoint(locator);
        car.setWheelsLocators(locator, locator, locator, locator);
        car.DisableShading = true;
        car.driverName = driver;
        if (player)
            car.notifyAsPlayerCar(0);
        go.SetActive(true);
        car.enabled = false;   // no physics here: its Start/Update would drive CarX
        CarDragRace.holder.Register(car, driver);
        return car;
    }

    /// <summary>Runs one stage of a car through RaceStats as the race stages report it.</summary>
    static void Finish(RaceStats stats, CarDragRace car, float time)
    {
        stats.OnStageStart(car);
        PlayerLoop.RunFor(time);
        stats.OnStageComplete(car, true);
    }

    /// <summary>A race scene's stats and two cars: the player finishes in 10 s, the rival in 11 s, and the stats are saved.</summary>
    internal static (RaceStats stats, CarDragRace player, CarDragRace rival) PlayerWins()
    {
        new GameObject("Race").AddComponent<WinConditionalController>();
        var stats = new GameObject("RaceStats").AddComponent<RaceStats>();
        var player = Car("player", "compact_coupe", true);
        var rival = Car("Rival", "street_sedan", false);
        PlayerLoop.Step();
        Finish(stats, player, 10f);
        Finish(stats, rival, 11f);
        stats.SaveStatsToProfile();
        return (stats, player, rival);
    }

    // Job 30: a race costs one unit of gas once (until the state is reset), the amount regenerated since the saved
    // timestamp is kept, an empty tank refuses the race, RefillGas fills to the cap and AddTank goes above it;
    // races before the "doNotSpendBefore" level is won are free.
    [Fact]
    public void GasIsSpentOncePerRaceRefilledAndAddedAsTank()
    {
        var settings = NewPlayer();
        var gas = InfoCarData.instance.gasData;
        settings.profile.Inventory.Gas = 2;
        settings.profile.TimeStamp = UnbiasedTime.Instance.Now().ToUniversalTime().AddMinutes(-30).ToString("o");   // + 4.25 at 8.5 an hour

        Assert.True(GasData.SpendGasForRace());
        Assert.Equal(5.25, settings.profile.Inventory.Gas, 2);
        Assert.True(GasData.SpendGasForRace());                 // the same race: not charged again
        Assert.Equal(5.25, settings.profile.Inventory.Gas, 2);

        GasData.ResetGasSpendedState();
        settings.profile.TimeStamp = UnbiasedTime.Instance.Now().ToUniversalTime().AddMinutes(-30).ToString("o");
        gas.EmptyGas();                                         // emptied half an hour after the last change
        Assert.True(gas.isEmpty);
        Assert.False(GasData.SpendGasForRace());

        gas.RefillGas();
        Assert.Equal(10, gas.GetAmountInt());
        Assert.True(gas.isFull);
        gas.AddTank();
        Assert.Equal(20, gas.GetAmountInt());                   // above the cap: kept, not clamped
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.Equal(20, Settings.Instance.profile.Inventory.Gas, 2);   // saved

        var tutorialEnd = Level("tutorial_3");
        Set(gas, "doNotSpendBefore", tutorialEnd);
        GasData.ResetGasSpendedState();
        Assert.True(GasData.SpendGasForRace());
        Assert.Equal(20, gas.GetAmountInt());                   // free before the tutorial is won
        Settings.Instance.profile.Stats["tutorial_3"] = new NetworkModel.LevelStats { LevelName = "tutorial_3", IsWon = true };
        GasData.ResetGasSpendedState();
        Assert.True(GasData.SpendGasForRace());
        Assert.Equal(19, gas.GetAmountInt());
    }

    /// <summary>A story level of one race (a quarter mile against one rival) with the given rewards.</summary>
    static LevelData StoryLevel(params Reward[] rewards)
    {
        var seq = Sequence("Story_Chapter1", LevelsSequence.RaceEventMode.Story);
        seq.onComplete = GameEvents.Event.LevelUp;
        var level = Level("story_1", seq);
        level.dragDistance = LevelData.DragDistance.mile_1_4;
        level.winConditionals.Add(new SettingWinConditional());
        level.opponentData.Add(new LevelData.OpponentCar("Rival", "street_sedan", "Rival") { Time = 10.05f });
        level.rewards.AddRange(rewards);
        Settings.Instance.levelData = level;
        return level;
    }

    static Reward Money(float common) { return new Reward(Reward.Type.Money) { money = common }; }
    static Reward Premium(float premium) { return new Reward(Reward.Type.Premium) { premium = premium }; }

    // Job 24: at the finish RaceStats saves the level's stats (won, last time, best time of the car class and
    // distance, the chapter-complete event), the level's rewards go to the player's money and cards, and the
    // shipped fame for the place and difficulty raises the level, which pays the level-up reward (premium and a
    // full tank, as the level-up screen shows). A lost race counts a loss and keeps the best time.
    [Fact]
    public void FinishSavesStatsFameAndRewards()
    {
        var settings = NewPlayer();
        settings.currentCar.DragTimes[(int)LevelData.DragDistance.mile_1_4].TypeTime[0] = 10.0;   // the car's rated time
        var level = StoryLevel(Money(500), Premium(5),
            new Reward(Reward.Type.UpgradeCard) { carClass = InfoCarData.CarClass.Unknown, upgradeCategory = UpgradeData2.UpgradeCategory.Engine, upgradeGrade = UpgradeData2.UpgradeGrade.Street });
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();
        var fame = Fame.instance;
        settings.profile.Inventory.Gas = 2;
        settings.SetTimeStamp();
        var (stats, player, rival) = PlayerWins();
        level.ApplyRewards();
        fame.UpdateFame(stats.GetDriversStats(), level);

        var saved = Settings.Instance.profile;
        var levelStats = saved.Stats["story_1"];
        Assert.True(levelStats.IsWon);
        Assert.Equal(1, levelStats.WinCount);
        Assert.Equal(10.0, levelStats.Time, 1);
        var best = saved.CareerData.TimeStats.Find(t => t.CarClass == "Chapter1" && t.Distance == "mile_1_4");
        Assert.Equal(10.0, best.BestTime, 1);
        Assert.Contains((int)GameEvents.Event.LevelUp, saved.ProgressEvents.DelayedEvents);   // the chapter is complete
        Assert.Equal(500, settings.fund.common);
        Assert.Equal(5 + 5, settings.fund.premium);                                         // level reward + level-up reward
        Assert.Equal(InfoCarData.instance.gasData.maxGasAmount, InfoCarData.instance.gasData.GetAmountInt());
        Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Street]);
        Assert.Equal(LevelData.RaceDifficulty.Hard, level.GetRaceDifficulty());
        Assert.Equal(60, saved.CareerData.Fame, 3);
        Assert.Equal(2, fame.level);
        Assert.True(fame.newLevel);
        Assert.Equal(5, Reward.GetSumReward(fame.TakeAllRewards()).premium, 3);

        // A false start: lost, no fame, the best time stays.
        stats.Reset();
        player.isFalseStart = true;
        stats.OnStageStart(player);
        stats.GetCarStats(player).falseStart = true;
        stats.OnStageComplete(player, false);
        Finish(stats, rival, 11f);
        stats.SaveStatsToProfile();
        fame.UpdateFame(stats.GetDriversStats(), level);
        Assert.False(levelStats.IsWon);
        Assert.Equal(1, levelStats.LoseCount);
        Assert.Equal(10.0, best.BestTime, 1);
        Assert.Equal(60, saved.CareerData.Fame, 3);
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.Equal(1, Settings.Instance.profile.Stats["story_1"].LoseCount);                // saved
    }

    // Job 21: the skill money of a street race: a perfect launch (the revs held in the launch zone until the start) as
    // its share of the class skill reward (one launch plus a shift per gear, the car still in first), and a near miss
    // (traffic passed 2.8 m aside without touching it) at the class rate, paid with the level's reward when the race
    // is over. The race is built with the stunt tests' scene builders.
    [Fact]
    public void RaceOverPaysLevelRewardAndSkillMoney()
    {
        var settings = NewPlayer();
        var (_, over) = StuntTests.Scene(settings, new SettingWinConditional { type = WinConditionalController.Type.Time, arg = 60f }, stage =>
        {
            var avoid = DragRaceTests.Controller<CollisionAvoid>(stage, "player", false);
            avoid.mode = CollisionAvoid.Mode.CONTROLED_BY_PLAYER;
            avoid.triggerActivationDistance = DragRaceTests.Flat(6f);
        });
        settings.levelData.rewards.Add(Money(1000));
        StuntTests.Traffic(150f, -4.8f, 5f);   // slower traffic 2.8 m right of the player's lane
        var player = CarDragRace.holder.Resolve("player");
        var data = ScriptableObject.CreateInstance<RaceRewardsData>();
        var rates = data.ClassRewardsData.Find(c => c.Class == InfoCarData.instance.CarInfoByName(player.carName).carClass);
        rates.SkillReward = 100;
        rates.NearMiss = 10;
        var go = new GameObject("RaceRewards");
        go.SetActive(false);
        var rewards = go.AddComponent<RaceRewardsController>();
        Set(rewards, "_raceRewardsData", data);
        go.SetActive(true);
        global::Money.ResetBalance(0, 0, 0, 0);

        Assert.True(PlayerLoop.RunUntil(() => StagesManager.CurrentStages().Exists(s => s is Countdown), 100));
        var carX = player.carX;
        float launch = player.rpmInterpolator.optimal * 0.9f;
        EventsProxy.holder.Resolve("player").OnPress(EventIds.GAS, true, Mathf.Sqrt((launch - carX.engineIdleRPM) / (carX.engineRevLimiter - carX.engineIdleRPM)));
        Assert.True(PlayerLoop.RunUntil(() => !player.onStart, 1000));
        PlayerLoop.Step();
        Assert.Equal(100f / (1 + 1), rewards.GetRewardMoney(RaceReward.PerfectLaunch), 3);
        Assert.True(PlayerLoop.RunUntil(() => player.transform.position.x > 250f, 2000));
        Assert.Equal(10, rewards.GetRewardMoney(RaceReward.NearMiss), 3);
        Assert.True(PlayerLoop.RunUntil(() => over.stageActive, 2000));
        Assert.Equal(1060, settings.fund.common);
    }

    // Job 27: the shipped daily-race pin sets the day's three races on first sight with a day's timer (shown as hours
    // left), which opens them when it runs out. The map's race button takes the next unplayed race (daily races can't
    // be restarted); a won race is recorded at the finish, so back on the map the next level is offered, the progress
    // bar shows the win and the next race counts it. The pin locks when all three are played, and the map's next
    // opening sets a new three behind a new day's timer.
    [Fact]
    public void DailyRacesRunThreeADayAndRenewWhenTheTimerEnds()
    {
        var settings = NewPlayer();
        settings.profile.Inventory.Gas = 1;
        settings.SetTimeStamp();
        var pin = (MapPinDailyRace)Map().GetPinByMode(MapPin.GameMode.DailyRace);
        var seq = pin.levels;
        PlayerLoop.Step();

        var daily = settings.profile.ProgressEvents.DailyRace;
        Assert.True(daily.Activated);
        Assert.Equal(3, daily.Elements.Count);
        Assert.Equal("23", pin.timeLabelHours.text);
        Assert.True(pin.isLocked);
        daily.LastDailyRaceEnd = UnbiasedTime.Instance.Now().ToUniversalTime().AddSeconds(-1).Ticks;
        Assert.False(pin.isLocked);

        pin.SendMessage("OnClick");
        ScreenController.instance.GetScreen<MapScreen>().raceButton.SendMessage("OnClick");
        Assert.True(daily.Elements[0].Played);
        Assert.Same(seq.levelsSequence[0], settings.levelData);
        Assert.False(settings.levelData.IsRestartable());
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "drag_city" && !LoadingScreen.loadingInProgress, 300));
        PlayerWins();

        pin = (MapPinDailyRace)Map().GetPinByMode(MapPin.GameMode.DailyRace);     // back in the garage, on the map
        var map = ScreenController.instance.GetScreen<MapScreen>();
        pin.SendMessage("OnClick");
        PlayerLoop.Step();
        Assert.Equal("daily_2", map.currentLevelData.name);
        var bar = map.dailyProgressBar;
        Assert.True(bar.progressGroup.activeSelf);
        Assert.True(bar.items[0].win.gameObject.activeSelf);
        Assert.False(bar.items[0].lose.gameObject.activeSelf);
        Assert.False(bar.items[1].win.gameObject.activeSelf || bar.items[1].lose.gameObject.activeSelf);
        DailyRaceController.PrepareDaily();
        Assert.Equal(1, DailyRaceController.stage);
        Assert.Equal(1, DailyRaceController.stagesWin);
        DailyRaceController.PrepareDaily();
        Assert.True(pin.isLocked);

        Map();
        Assert.False(daily.Elements.Exists(e => e.Played));
        Assert.InRange(new TimeSpan(daily.LastDailyRaceEnd - UnbiasedTime.Instance.Now().ToUniversalTime().Ticks).TotalHours, 23.9, 24);
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.Equal(3, Settings.Instance.profile.ProgressEvents.DailyRace.Elements.Count);   // saved
    }

    // Job 25: a won story race opens the next level of the chapter, the next chapter opens when the previous one is
    // complete, and street-race wins fill the shipped pin's prize bar by the difficulty's points; collecting the prize
    // moves the bar to the next stage.
    [Fact]
    public void CareerOpensLevelsAndChaptersAndStreetPrizesFillUp()
    {
        var settings = NewPlayer();
        settings.currentCar.DragTimes[(int)LevelData.DragDistance.mile_1_4].TypeTime[0] = 10.0;
        var level1 = StoryLevel();
        var chapter1 = level1.levelsSequence;
        var level2 = Level("story_2", chapter1);
        var chapter2 = Sequence("Story_Chapter2", LevelsSequence.RaceEventMode.Story);
        Level("story2_1", chapter2);
        chapter2.previousSequences.Add(chapter1);
        new GameObject("Race").AddComponent<WinConditionalController>();
        var stats = new GameObject("RaceStats").AddComponent<RaceStats>();
        var player = Car("player", "compact_coupe", true);
        var rival = Car("Rival", "street_sedan", false);
        PlayerLoop.Step();

        Assert.Same(level1, chapter1.LastAvailableLevel());
        Assert.False(chapter2.ChapterIsAvailable());
        Finish(stats, player, 10f);
        Finish(stats, rival, 11f);
        stats.SaveStatsToProfile();
        Assert.True(chapter1.LevelIsAvailable("story_2"));
        Assert.Same(level2, chapter1.LastAvailableLevel());
        Assert.False(chapter2.ChapterIsAvailable());

        Settings.Instance.levelData = level2;
        stats.SaveStatsToProfile();
        Assert.True(chapter2.ChapterIsAvailable());
        Assert.Null(chapter1.LastAvailableLevel());            // the chapter is done

        var pin = (MapPinStreetRace)Map().GetPinByMode(MapPin.GameMode.Slalom);   // 25 points a hard win, a prize each 100
        var hard = pin.levels.levelsSequence[1];
        Assert.Equal(LevelData.Difficulty.Hard, hard.difficulty);
        Settings.Instance.levelData = hard;
        hard.levelsSequence = pin.levels;                      // as the map's race button sets them
        for (int i = 0; i < 5; i++)
            stats.SaveStatsToProfile();
        Assert.Equal(1f, pin.progress01);                      // 125 of 100 points
        Assert.Equal(500, pin.rewards[0].money, 3);
        pin.OnCollected();
        Assert.Equal(25f / 100f, pin.progress01, 3);
    }

    // Job 29: the tutorials under Career read the tips shown from the profile. Once its level is won, the
    // customization tutorial points at the garage menu's custom button, which opens the customization screen and
    // the tutorial's next tip. In a launch race the launch tutorial
    // waits for the intro fly-over, then shows its tip (from the shipped MenuTips) once, records it and leaves the
    // player only the gas, which starts the race. Stopping the tutorials switches them off, takes the tip down, marks
    // every tip as shown and saves it, and a new profile restarts the tutorials that are running.
    [Fact]
    public void StoppedTutorialsStayShownInTheProfile()
    {
        var settings = NewPlayer();
        var career = new GameObject("Career").AddComponent<Career>();
        var tutorial = new GameObject("TutorialReactionTime");
        tutorial.transform.parent = career.transform;
        Assert.False(Career.TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton));
        Assert.False(Career.upgradeActive);

        settings.profile.Stats["Career1_1"] = new NetworkModel.LevelStats { LevelName = "Career1_1", IsWon = true };
        settings.profile.CareerData.TipsShowed.Add(MenuTips.TipType.CustomizationMap.ToString());
        var garage = TestGame.Ui();
        InfoDesk();
        garage.SelectScreen(ScreenController.GetName<GarageMenu>());
        var customization = new GameObject("TutorialCustomization");
        customization.SetActive(false);
        customization.transform.parent = career.transform;
        Set(customization.AddComponent<TutorialCustomization>(), "completedLevel", new GameObject("Career1_1").AddComponent<LevelData>());
        customization.SetActive(true);
        Assert.True(PlayerLoop.RunUntil(() => garage.current is MenuTips, 300));
        garage.GetScreen<GarageMenu>().customButton.SendMessage("OnClick");
        Assert.True(PlayerLoop.RunUntil(() => Career.TipWasShowed(MenuTips.TipType.CustomizationMainColor), 300));
        UnityEngine.Object.DestroyImmediate(customization);
        UnityEngine.Object.DestroyImmediate(garage.gameObject);
        UnityEngine.Object.DestroyImmediate(CarInfoDesk.Instance.gameObject);
        settings.profile.CareerData.TipsShowed.Clear();

        DragRaceTests.Scene(settings, LevelData.StartType.Launch);
        InfoDesk();
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessor>();
        var welcome = (Welcome)Race.Instance.stage;                  // the intro: a fly-over, then the player's gas
        welcome.gameObject.AddComponent<EnabledControls>().controls.Add(Race.Controls.GAS);
        DragRaceTests.Controller<WarmUp>(welcome, "player", false);
        var flyover = new GameObject("Flyover");
        flyover.SetActive(false);
        var cutScene = flyover.AddComponent<CutSceneCameraFlyover>();
        cutScene.points = new[] { new GameObject("p0").transform, new GameObject("p1").transform };
        var follower = flyover.AddComponent<CutSceneFollower>();
        follower.cutScene = cutScene;
        follower.controlled = flyover.transform;
        flyover.SetActive(true);
        welcome.followers.Add(follower);
        var launch = new GameObject("TutorialLaunch");
        launch.SetActive(false);
        launch.transform.parent = career.transform;
        var launchTutorial = launch.AddComponent<TutorialLaunch>();
        launchTutorial.blackWhitePostProcess = launch.AddComponent<PostProcessorParams>();
        launchTutorial.launchArrowColors.AddRange(new[] { Color.red, Color.green });   // the arrow's, as the scene sets them
        launch.SetActive(true);

        Assert.True(PlayerLoop.RunUntil(() => ScreenController.instance.current is MenuTips, 300));
        Assert.True(cutScene.isFinished());
        var tips = (MenuTips)ScreenController.instance.current;
        Assert.Equal(MenuTips.TipType.LaunchButtonStart, tips.currentTipType);
        PlayerLoop.Run(5);
        Assert.Equal(new[] { "LaunchButtonStart" }, settings.profile.CareerData.TipsShowed);       // shown once
        Assert.Equal(Race.Controls.GAS, Assert.Single(Race.Instance.enabledControls.GetList()));
        EventsProxy.holder.Resolve("player").OnPress(EventIds.GAS, true);
        Assert.True(PlayerLoop.RunUntil(() => StagesManager.CurrentStages().Exists(s => s is Countdown), 100));
        PlayerLoop.Step();
        Assert.Same(tips, ScreenController.instance.current);                                      // the countdown's tip
        Assert.Equal(MenuTips.TipType.LaunchButtonCountDown, tips.currentTipType);
        var arrow = tips.GetComponentInChildren<AnimatedColor>(true);
        Assert.Equal(Color.green, arrow.color);                                                    // the last colour at the start...
        var countdown = (Countdown)StagesManager.CurrentStages().Find(s => s is Countdown);
        Assert.True(PlayerLoop.RunUntil(() => countdown.Counter < countdown.counerInitialValue / 2, 300));
        PlayerLoop.Step();
        Assert.Equal(Color.red, arrow.color);                                                      // ...the first past half

        MenuTips.MarkAsShown(MenuTips.TipType.Bank);
        Assert.True(MenuTips.TipIsShowed(MenuTips.TipType.Bank));
        career.StopAllTutorials();

        Assert.False(tutorial.activeSelf);
        Assert.False(launch.activeSelf);
        Assert.False(ScreenController.instance.ScreenInStack<MenuTips>());
        Assert.True(Career.TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton));
        Assert.True(Career.upgradeActive);
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.Contains("CustomizationMainWheels", Settings.Instance.profile.CareerData.TipsShowed);   // saved
        Assert.Equal(2, Settings.Instance.profile.CareerData.TipsShowed.Count(t => t == "LaunchButtonStart"));   // shown, stopped
    }

    /// <summary>The race scene "drag_city" of a story level, loaded with what <paramref name="build"/> puts in it; loads
    /// again go through the shipped "LoadingScreen2" prefab. Gives the count of times the scene was built.</summary>
    static int[] RaceScene(Action build = null)
    {
        LoadingScreen.loadingQueue.Clear();
        LoadingScreen.onLoadFinish = null;
        typeof(LoadingScreen).GetProperty("loadingInProgress").SetValue(null, false);
        ClearScreenCache();
        var built = new int[1];
        SceneManager.sceneBuilders["drag_city"] = () => { built[0]++; build?.Invoke(); };
        SceneManager.LoadScene("drag_city");
        PlayerLoop.Step();
        StoryLevel().sceneName = "drag_city";
        return built;
    }

    // Job 20: the HUD's pause button opens the pause screen, whose close button resumes the race; restarting from
    // the pause screen charges the race's gas and loads the race scene again through the loading screen; during the
    // countdown the restart button is off and a click does nothing. Job 30: with an empty tank the restart waits at
    // the gas popup, whose refill short of premium brings the bank's popup on top; refilled, the restart goes on. The
    // pause screen's exit button leaves the race for the garage.
    [Fact]
    public void PauseRestartSpendsGasAndReloadsTheRace()
    {
        var settings = NewPlayer();
        var built = RaceScene();
        settings.profile.Inventory.Gas = 3;
        settings.SetTimeStamp();

        var controller = TestGame.Ui(null, "HUD");
        InfoDesk();
        var pause = TestGame.Get<ActionButton>(controller.PushScreen<HudParts>(), "pauseBtn");
        PlayerLoop.Step();
        pause.SendMessage("OnClick");
        Assert.True(controller.IsTop<PauseScreen>());
        var go = controller.current.gameObject;
        PlayerLoop.Step();
        go.transform.Find("close").SendMessage("OnClick");
        Assert.True(controller.IsTop<HudParts>());

        var countdown = new GameObject("Countdown").AddComponent<Countdown>();
        countdown.gameObject.SetActive(false);
        countdown.activate();
        pause.SendMessage("OnClick");
        var restart = TestGame.Get<UIButton>(go.GetComponent<PauseScreen>(), "restartButton");
        Assert.False(restart.isEnabled);
        restart.SendMessage("OnClick");
        PlayerLoop.Run(5);
        Assert.Equal(1, built[0]);
        Assert.Equal(3, settings.profile.Inventory.Gas, 3);

        go.SetActive(false);
        UnityEngine.Object.DestroyImmediate(countdown.gameObject);
        go.SetActive(true);
        Assert.True(restart.isEnabled);
        InfoCarData.instance.gasData.EmptyGas();
        restart.SendMessage("OnClick");
        Assert.True(controller.IsTop<GasPopup>());
        var refill = controller.GetScreen<GasPopup>().refillButton;
        refill.SendMessage("OnClick");
        Assert.True(controller.IsTop<GoToBank>());
        Assert.Equal("RefillGas", BankScreen.Transition);
        controller.PopScreen();
        global::Money.ResetBalance(0, 10, 0, 0);
        refill.SendMessage("OnClick");
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 2 && !LoadingScreen.loadingInProgress, 300));
        Assert.Equal(9, InfoCarData.instance.gasData.GetAmountInt());

        int garage = 0;
        SceneManager.sceneBuilders["Garage"] = () => garage++;
        TestGame.Ui(null, "HUD").PushScreen<PauseScreen>().transform.Find("exitButton").SendMessage("OnClick");
        Assert.True(PlayerLoop.RunUntil(() => garage == 1 && !LoadingScreen.loadingInProgress, 300));
    }

    // Job 20: after a false start in a tournament with no free false start left, the popup offers a relaunch at the
    // booster table's "StartInsuranceInRace" premium price. Without the premium nothing is spent, the race isn't
    // relaunched and the bank's popup comes up on top; paying it spends the premium, marks the relaunch and builds the
    // race again under the loading screen, whose launch finds the HUD's start lights.
    [Fact]
    public void FalseStartRelaunchCostsTheBoosterPrice()
    {
        var settings = NewPlayer();
        var built = RaceScene(() => DragRaceTests.Scene(Settings.Instance, LevelData.StartType.Launch));
        global::Money.ResetBalance(0, 10, 0, 0);
        {
            var tournament = new GameObject("Tournament").AddComponent<Tournament>();
            tournament.tournamentData = new GameObject("Underground_1").AddComponent<TournamentData>();
            settings.profile.CurrentTournament = new NetworkModel.TournamentInfo { Opponents = new List<NetworkModel.TournamentOpponent>(), FalseStartCount = 1 };
            typeof(Tournament).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, tournament);
            InfoDesk();
            var controller = ScreenController.instance;

            controller.PushScreen<FalseStartScreen>(true, true);
            PlayerLoop.Step();
            var popup = controller.GetScreen<FalseStartScreen>();
            Assert.Equal("15", popup.priceText.text);
            Assert.True(popup.payAndRelaunch.gameObject.activeSelf);
            Assert.False(popup.useBooster.gameObject.activeSelf);
            popup.payAndRelaunch.SendMessage("OnClick");              // 10 premium: short
            Assert.Equal(10, settings.fund.premium);
            Assert.False(tournament.LaunchRestart);
            Assert.True(controller.IsTop<GoToBank>());
            Assert.Equal("FalseStartRelaunch", BankScreen.Transition);
            controller.PopScreen();
            Assert.Equal(1, built[0]);

            global::Money.ResetBalance(0, 20, 0, 0);
            var errors = new List<string>();
            ApplicationEventDispatcher.OnLogError += (text, stack, type) => errors.Add(text);
            popup.payAndRelaunch.SendMessage("OnClick");
            Assert.Equal(5, settings.fund.premium);
            Assert.True(tournament.LaunchRestart);
            Assert.True(PlayerLoop.RunUntil(() => built[0] == 2 && !LoadingScreen.loadingInProgress, 300));
            Assert.DoesNotContain(errors, e => e.Contains("Unable resolve"));
        }
    }
}
