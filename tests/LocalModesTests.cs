using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// Local modes (jobs.md D, jobs 26 and 28): the relay (two-car team) race's car picker, and split-screen play from the
// map's pin to the race scene. The screens are built as their prefabs hold them, with the precached ratings as the
// inspector gives them; each car's paint set and the opponents tables are the game's shipped data.
public class LocalModesTests
{
    /// <summary>The UI root's ScreenController (screens made from their prefabs when asked for) on the garage, with
    /// the garage's info desk.</summary>
    static ScreenController Controller()
    {
        TestGame.InfoDesk();                                            // the garage's info desk the bank turns on
        var controller = TestGame.Ui();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        return controller;
    }

    // ---------------------------------------------------------------- relay race (job 26)

    /// <summary>The player has won the story chapter's first two levels, the second's prize car street_sedan beside
    /// compact_coupe (current); the relay screen's prefab holds the loaner (track_proto, a car outside the chapter
    /// lists) at 5 gold; the shipped map's story pin offers the chapter's relay level (two player cars), whose race
    /// button opens the screen.</summary>
    static (ScreenController, SecondCarSelect, LevelData) OpenRelay()
    {
        var settings = Settings.Instance;
        TestGame.SignUp("Racer");                                          // the relay names the player's car by the nickname
        foreach (var won in new[] { "Career1_1", "Career1_2" })
        {
            settings.profile.Stats[won] = new NetworkModel.LevelStats { LevelName = won, IsWon = true };
            ((GameObject)Resources.Load("Levels/map_1")).GetFirstChildByName(won).GetComponent<LevelData>().ApplyRewards();   // paid at the finish
        }
        Assert.Equal("street_sedan", settings.profile.CurrentCar);            // Career1_2's prize car
        settings.profile.CurrentCar = "compact_coupe";
        var controller = Controller();
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();     // the garage's leagues, not started
        var map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        Assert.Equal("pin_story", map.currentPin.name);
        Click(map.raceButton);
        Assert.True(controller.IsTop<SecondCarSelect>());
        var level = SecondCarSelect.currentLevel;
        Assert.Same(level, Settings.Instance.levelData);
        PlayerLoop.Run(5);
        return (controller, controller.GetScreen<SecondCarSelect>(), level);
    }

    // Job 26: the relay screen pairs the current car with the player's other car; a shop car picked in the list is
    // bought there for its gold price and becomes the second car; the race starts on a copy of the level holding
    // both cars (names, paints, upgrades, ratings), spends gas and loads the race scene.
    [Fact]
    public void RelayBuysTheSecondCarAndRacesBothCars()
    {
        var built = TestGame.NewPlayer(3);
        var (controller, relay, level) = OpenRelay();
        Assert.Equal("Racer & Kristi", relay.playerCars.text);              // the team mate's name as shipped
        var list = relay.availableCars;
        Assert.Equal(new[] { "compact_coupe", "street_sedan", "track_proto", "ford_mustang_boss_302", "muscle_gt" }, list.cars.Select(c => c.name));
        Assert.Equal("street_sedan", list.currentCar.name);
        Assert.True(relay.raceGroup.activeSelf);

        list.SelectCar("ford_mustang_boss_302");
        PlayerLoop.Step();
        Assert.True(relay.buyCarGroup.activeSelf && !relay.raceGroup.activeSelf);
        Assert.Equal("90", relay.price.text);
        Assert.Equal("34000$", relay.saveOnUpgradesLabed.text);        // 5 Common parts in each of 7 categories: 800 x the mods (8.5)

        Money.ResetBalance(0, 100, 0, 0);
        Click(relay.buyButton);
        var bought = Settings.Instance.GetMyCar("ford_mustang_boss_302");
        Assert.NotNull(bought);
        Assert.Equal(10, (double)Settings.Instance.fund.premium, 3);
        Assert.Equal(new[] { "compact_coupe", "street_sedan", "ford_mustang_boss_302", "track_proto", "muscle_gt" }, list.cars.Select(c => c.name));
        Assert.True(relay.raceGroup.activeSelf);

        Click(relay.raceButton);
        var raced = Settings.Instance.levelData;
        Assert.NotSame(level, raced);
        Assert.Same(raced, SecondCarSelect.currentLevel);
        Assert.Equal(2, InfoCarData.instance.gasData.GetAmountInt());
        Assert.Equal(new[] { "compact_coupe", "ford_mustang_boss_302" }, raced.playerData.Select(p => p.car));
        Assert.Equal(new[] { "Racer", "Kristi" }, raced.playerData.Select(p => p.storyName));
        Assert.Equal(bought.PaintId, raced.playerData[1].PresetId);
        Assert.Equal(5, raced.playerData[1].upgrades.Count(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Common));   // bought with its kit
        Assert.Equal((float)bought.Rating, raced.playerData[1].RuntimeRating, 3);
        Assert.Empty(level.playerData);                                  // the level asset itself is left as it was
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 300));
        Assert.Equal("drag_city", SceneManager.GetActiveScene().name);
    }

    // Job 26 (checks): with no gold the car isn't bought and the loaner isn't rented (the bank opens); renting the
    // loaner with gold makes it the second car for one race; with an empty tank the race waits at the gas popup.
    [Fact]
    public void RelayRefusedWithoutMoneyOrGasAndTheLoanerLastsOneRace()
    {
        var built = TestGame.NewPlayer(0);
        var (controller, relay, level) = OpenRelay();
        var list = relay.availableCars;

        list.SelectCar("ford_mustang_boss_302");
        PlayerLoop.Step();
        Click(relay.buyButton);
        Assert.Null(Settings.Instance.GetMyCar("ford_mustang_boss_302"));
        Assert.True(controller.IsTop<GoToBank>());
        controller.PopScreen();

        list.SelectCar("track_proto", relay.kristiPaint);
        PlayerLoop.Step();
        Assert.True(relay.buyRaceGroup.activeSelf);
        Click(relay.oneRaceButton);
        Assert.False(Settings.Instance.profile.ProgressEvents.KristiCarOwned);
        Assert.True(controller.IsTop<GoToBank>());
        controller.PopScreen();

        Money.ResetBalance(0, 5, 0, 0);
        Click(relay.oneRaceButton);
        Assert.True(Settings.Instance.profile.ProgressEvents.KristiCarOwned);
        Assert.Equal(0, (double)Settings.Instance.fund.premium, 3);
        Assert.True(relay.raceGroup.activeSelf);

        Click(relay.raceButton);
        Assert.True(controller.IsTop<GasPopup>());
        PlayerLoop.Run(3);
        Assert.Equal(0, built[0]);
        Assert.Empty(level.playerData);

        Settings.Instance.profile.Inventory.Gas = 3;
        controller.PopScreen();
        Click(relay.raceButton);
        Assert.Equal(new[] { "compact_coupe", "track_proto" }, Settings.Instance.levelData.playerData.Select(p => p.car));
        Assert.False(Settings.Instance.profile.ProgressEvents.KristiCarOwned);
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 300));
    }

    // ---------------------------------------------------------------- split screen (job 28)

    // Job 28: the map's split-screen pin opens the two-player setup (class, wins, AI opponents); race leads to the car
    // picker, where each player confirms a car; after the countdown the chapter's level is copied with both players'
    // cars (paints, upgrades, ratings) and the chosen number of AI opponents, and the race scene loads behind the split
    // loading screen, which shows both cars' names; the race starts both players' cars (each heard through its own
    // camera) and counts down.
    [Fact]
    public void SplitScreenPlayersPickCarsAndTheRaceLoads()
    {
        var built = TestGame.NewPlayer(0);
        var controller = Controller();
        var main = controller.GetScreen<LocalMultiplayerMainScreen>();
        var pick = controller.GetScreen<LocalMultiplayerSelectCarScreen>();
        var level = TestGame.Get<SplitCars>(pick, "splitCars").level_1;         // the first class's level, as shipped

        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();     // the garage's leagues, not started
        var map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        Click(map.splitPin);
        Assert.True(controller.IsTop<LocalMultiplayerMainScreen>());
        PlayerLoop.Run(2);
        Assert.True(TestGame.Get<UIButton>(main, "raceBtn").gameObject.activeSelf);
        // An owned class hides the shop and its car cards.
        Assert.False(TestGame.Get<GameObject>(main, "shopGO").activeSelf);
        Assert.All(new[] { "car1", "car2", "car3" }, car => Assert.False(TestGame.Get<CarListElement>(main, car).gameObject.activeInHierarchy));
        TestGame.Get<ToggleSelector>(main, "opponentSelector").selected = 1;
        Click(TestGame.Get<UIButton>(main, "raceBtn"));
        Assert.Equal(1, SplitCarsTexturesHolder.Instance.wins);
        Assert.Equal(1, SplitCarsTexturesHolder.Instance.aiOpponents);
        Assert.Equal(InfoCarData.CarClass.Chapter1, SplitCarsTexturesHolder.Instance.carClass);

        Assert.True(controller.IsTop<LocalMultiplayerSelectCarScreen>());
        PlayerLoop.Run(2);
        Assert.Equal("compact_coupe", pick.playerLeft.selected.name);
        Assert.Equal("street_sedan", pick.playerRight.selected.name);
        var left = TestGame.Get<List<CarList.CarData>>(pick.playerLeft, "_carDataList");
        var right = TestGame.Get<List<CarList.CarData>>(pick.playerRight, "_carDataList");
        Assert.All(left.Concat(right), c => Assert.True(c.paintData.Presets[c.presetIdx].RaceOnly));
        Assert.NotEqual(left[0].presetIdx, right[0].presetIdx);            // each side its own race paint
        Click(TestGame.Get<CarListElement>(pick.playerRight, "opponent3"));
        Assert.Equal("ford_mustang_boss_302", pick.playerRight.selected.name);

        var exceptions = TestGame.LoggedExceptions();
        SceneManager.sceneBuilders["drag_city"] = () =>
        {
            built[0]++;
            var camera = PlayerLoop.CreatePrefab("Main Camera");   // the race camera, loaded as the scene holds it
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<SphereCollider>().isTrigger = true;
            camera.AddComponent<Rigidbody>().isKinematic = true;
            var common = ScriptableObject.CreateInstance<PostProcessorCommonData>();   // its post processing settings
            common.blurBeginRadiusCurve = common.blurExpandRadiusCurve = common.blurDistanceCurve = common.motionBlurAlphaCurve = DragRaceTests.Flat(1f);
            Set(camera.AddComponent<PostProcessor>(), "commonData", common);
            camera.AddComponent<PostProcessorAttacher>();
            UnityEngine.Object.Instantiate(camera);
            DragRaceTests.Scene();
        };
        Click(TestGame.Get<UIButton>(pick.playerLeft, "selectBtn"));
        Click(TestGame.Get<UIButton>(pick.playerRight, "selectBtn"));
        Assert.True(pick.playerLeft.isCarSelected && pick.playerRight.isCarSelected);
        Assert.True(PlayerLoop.RunUntil(() => LoadingScreen.loadingInProgress, 600));
        var loading = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
        Assert.Equal(new[] { "Compact Coupe", "Mustang Boss 302" }, new[] { "textLabel", "chapterLabel" }.Select(l => TestGame.Get<UILabel>(loading, l).text));
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 1200));

        var raced = Settings.Instance.levelData;
        Assert.NotSame(level, raced);
        Assert.Equal(LevelsSequence.RaceEventMode.SplitScreen, raced.levelsSequence.mode);
        Assert.True(raced.SplitScreen && Settings.SplitScreen);
        Assert.Equal(new[] { "compact_coupe", "ford_mustang_boss_302" }, raced.playerData.Select(p => p.car));
        Assert.Equal(new[] { "player1", "player2" }, raced.playerData.Select(p => p.storyName));
        Assert.Equal(pick.playerRight.selected.presetId, raced.playerData[1].PresetId);
        Assert.Equal(2, raced.playerData[0].upgrades.Count(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street));
        Assert.Single(raced.opponentData);
        Assert.Equal(2, level.opponentData.Count);
        Assert.Equal("Mustang Boss 302", SplitCarsTexturesHolder.Instance.carNameRight);
        Assert.Equal("drag_city", SceneManager.GetActiveScene().name);
        Assert.True(PlayerLoop.RunUntil(() => Race.Instance.stage.next.stageActive, 300));   // the countdown
        Assert.Equal(2, Race.Instance.MainCameras.Length);
        Assert.Equal(3, Race.Instance.cars.Count);
        Assert.Empty(exceptions);
    }

    // Job 28 (checks): after each race the faster finisher scores a win and a crashed car none; the next button
    // waits for the countdown; once a player reaches the wins set, the garage opens on the final result screen,
    // which names the winner with the score and ends the match; its close button closes it.
    [Fact]
    public void SplitScreenWinsAreCountedAndTheMatchEndsOnTheFinalResult()
    {
        TestGame.NewPlayer(0);
        var garage = new ScreenController[1];
        SceneManager.sceneBuilders["Garage"] = () => garage[0] = Controller();
        var holder = SplitCarsTexturesHolder.GetInstance();
        UnityEngine.Object.DontDestroyOnLoad(holder);                      // kept over the races, as the car picker does
        holder.wins = 2;
        holder.carNameLeft = "Compact Coupe";
        holder.carNameRight = "Street Sedan";
        holder.carTextureLeft = new Texture2D(4, 4);
        var level = new GameObject("split_race").AddComponent<LevelData>();
        level.SplitScreen = true;
        UnityEngine.Object.DontDestroyOnLoad(level);
        Settings.Instance.levelData = level;
        Settings.Instance.SharedData.Push("Screen", ScreenController.GetName<LocalMultiplayerSelectCarScreen>());
        var controller = Controller();

        SplitRaceResult(11.5f, 12f);
        var result = controller.PushScreen<LocalMultiplayerResultScreen>();
        Assert.Equal((1, 0), (holder.winsLeft, holder.winsRight));
        Assert.False(result.nextBtn.gameObject.activeSelf);
        Assert.True(PlayerLoop.RunUntil(() => result.nextBtn.gameObject.activeSelf, 600));   // after the countdown
        controller.PopScreen();

        SplitRaceResult(11.5f, null);                                     // the right car crashed
        controller.PushScreen<LocalMultiplayerResultScreen>();
        Assert.Equal((2, 0), (holder.winsLeft, holder.winsRight));
        Assert.True(holder.isCompleted && holder.isLeftWinner);
        Assert.True(PlayerLoop.RunUntil(() => result.nextBtn.gameObject.activeSelf, 600));
        Click(result.nextBtn);
        Assert.Equal(ScreenController.GetName<LocalMultiplayerFinalResultScreen>(), Settings.Instance.SharedData.Pop<string>("Screen"));
        Assert.True(PlayerLoop.RunUntil(() => garage[0] != null && !LoadingScreen.loadingInProgress, 300));

        var final = garage[0].PushScreen<LocalMultiplayerFinalResultScreen>();    // as the garage opens the screen left
        Assert.True(TestGame.Get<GameObject>(final, "player1LabelGO").activeSelf);
        Assert.False(TestGame.Get<GameObject>(final, "player2LabelGO").activeSelf);
        Assert.Equal("2", TestGame.Get<UILabel>(final, "leftScoreTxt").text);
        Assert.Equal("0", TestGame.Get<UILabel>(final, "rightScoreTxt").text);
        Assert.Same(holder.carTextureLeft, TestGame.Get<CarTextureWinScreen>(final, "winnerCarTexture").GetTexture());
        PlayerLoop.Step();
        Assert.Null(SplitCarsTexturesHolder.Instance);                   // the match is over
        final.transform.Find("close").SendMessage("OnClick");
        Assert.False(garage[0].ScreenInStack<LocalMultiplayerFinalResultScreen>());
    }
}
