using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

// World map (jobs.md C, job 16): the map screen as it ships (a page with a pin of each kind and the second chapter's
// page, the campaign pins on the chapters of the shipped levels assets), opened through the game's ScreenController;
// picking a pin and pressing race.
public class MapTests
{
    static int[] NewPlayer(float gas)
    {
        var built = TestGame.NewPlayer(gas);
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();     // the garage's leagues, not started
        return built;
    }

    /// <summary>The UI root's ScreenController on the garage screen, then the map pushed over it.</summary>
    static (ScreenController, MapScreen) OpenMap()
    {
        var controller = TestGame.Ui();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        var map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        return (controller, map);
    }

    static MapPin Pin(MapScreen map, string name) => map.mapSelector.currentMap.pins.Single(p => p.name == name);

    static void Won(params string[] levels)
    {
        foreach (var l in levels)
            Settings.Instance.profile.Stats[l] = new NetworkModel.LevelStats { LevelName = l, IsWon = true };
    }

    // Job 16 with the campaign's modes (25 to 27): on the shipped map the first story pin is selected with its chapter
    // and level count; picking a race pin and pressing race starts that pin's race: its level is set in Settings with
    // its sequence, a unit of gas is spent, the race type kept for stats, and the race scene loads through the
    // loading screen. Job 25: a new player who shifts well plays the story chapter from its pin with the stock car and
    // what the races pay, nothing marked won: he wins Career1_1 against the rival's stock street_sedan, then its
    // rematch Career1_2, whose prize (that car, now current) lets him race the relay Career1_3 (job 26: the car picker,
    // whose cards show each car, the rivals' too, pairs it with the stock car), which he wins too; each win offers the
    // next level. The pro street chapter waits for the story chapter, and once it is won its pin gives the chapter's
    // prize.
    [Fact]
    public void EachShippedRacePinLoadsItsRace()
    {
        var built = NewPlayer(6);
        TestGame.SignUp("Racer");                                        // at the first start
        SceneManager.sceneBuilders["slalom_city"] = () => built[0]++;
        RaceOver over = null;
        SceneManager.sceneBuilders["drag_city"] = () => { built[0]++; over = built[0] <= 3 ? DragRaceTests.Scene() : null; };   // the story's races
        var progress = Settings.Instance.profile.CareerData.CurrentChapter;
        var thumbnailExceptions = TestGame.LoggedExceptions("CarThumbnails");
        var (controller, map) = OpenMap();

        Assert.True(controller.IsTop<MapScreen>());
        Assert.Equal("pin_story", map.currentPin.name);
        Assert.Equal("CHAPTER 1", map.title.text);
        Assert.Equal("1/3", map.levelsCounterLabel.text);
        Assert.False(Pin(map, "pin_pro").gameObject.activeSelf);

        int races = 0;
        foreach (var (pin, level, scene, type) in new[] { ("pin_story", "Career1_1", "drag_city", "Story"), ("pin_story", "Career1_2", "drag_city", "Story"),
            ("pin_story", "Career1_3", "drag_city", "Story"), ("pin_street", "street_easy", "slalom_city", "Slalom"),
            ("pin_daily", "daily_1", "drag_city", "DailyRace"), ("pin_pro", "pro_1", "drag_city", "Ladder") })
        {
            if (races > 0)
                (controller, map) = OpenMap();
            GasData.ResetGasSpendedState();                                      // each race charges its gas
            Settings.Instance.profile.ProgressEvents.DailyRace.LastDailyRaceEnd = 0;   // the daily races' timer has run out
            Click(Pin(map, pin));
            PlayerLoop.Step();
            Assert.Equal(pin, map.currentPin.name);
            Assert.True(map.raceButton.gameObject.activeSelf && map.raceButton.isEnabled, pin);
            var gas = InfoCarData.instance.gasData.GetAmountInt();
            if (level == "Career1_3")
                ShopTests.ThumbnailRig();                                        // the garage's, for the picker's car cards
            Click(map.raceButton);
            Assert.Equal(level == "Career1_3", controller.IsTop<SecondCarSelect>());   // the relay's car picker: Career1_2's prize car
            if (level == "Career1_3")                                            // (current) and the stock car against the rivals
            {
                var picker = controller.GetScreen<SecondCarSelect>();
                Assert.True(PlayerLoop.RunUntil(() => new[] { picker.playerCar1Icon, picker.playerCar2Icon, picker.opponentCar1Icon, picker.opponentCar2Icon }
                    .All(card => card.icon.mainTexture), 600));                  // each card shows its car
                Assert.Empty(thumbnailExceptions);
                Click(picker.raceButton);
            }
            Assert.Equal(level, Settings.Instance.levelData.name);
            Assert.Same(map.currentPin.levels, Settings.Instance.levelData.levelsSequence);
            Assert.Equal(gas - 1, InfoCarData.instance.gasData.GetAmountInt());
            Assert.Equal(type, Settings.Instance.profile.GetInfo("LastRaceType"));
            Assert.True(PlayerLoop.RunUntil(() => built[0] == races + 1 && !LoadingScreen.loadingInProgress, 300), pin);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(level, Settings.Instance.levelData.name);                  // the level outlives the garage
            if (level == "Career1_1")
            {
                DragRaceTests.Drive(over);                                       // the stock compact_coupe
                var times = RaceStats.Instance.GetDriversStats();
                Assert.Equal(new[] { "player", "opponent1" }, times.Select(t => t.driverName));
                Assert.True(Settings.Instance.profile.Stats["Career1_1"].IsWon);
            }
            if (level == "Career1_2")
                Assert.Equal(1, progress.ModeProgress[(int)LevelsSequence.RaceEventMode.Story]);   // kept for the career's reports
            if (level == "Career1_2" || level == "Career1_3")
            {
                DragRaceTests.Drive(over);
                Assert.True(Settings.Instance.profile.Stats[level].IsWon);
            }
            races++;
        }

        Won("pro_1");
        (controller, map) = OpenMap();
        Click(Pin(map, "pin_pro"));
        PlayerLoop.Step();
        Assert.True(map.getPrizeButton.gameObject.activeSelf);
        Assert.False(map.raceButton.gameObject.activeSelf);
        var premium = (double)Settings.Instance.fund.premium;                   // the story's wins have raised a level
        Click(map.getPrizeButton);
        Assert.True(controller.IsTop<UpgradeShopShow>());
        Assert.Equal(premium + 5, (double)Settings.Instance.fund.premium, 3);
        Assert.True(Pin(map, "pin_pro").isCompleted);
    }

    // Job 25, the second chapter: once the story chapter is won the map's second page opens, and the map starts on
    // it, its story pin asking for a Chapter2 car. While no Chapter2 car is owned, buying a car of another class first
    // shows the another-class warning, whose confirm buys it. With the Mustang current, the second page's story pin
    // offers its first level, which loads its race.
    [Fact]
    public void WinningTheStoryChapterOpensTheSecondMap()
    {
        var built = NewPlayer(3);
        var settings = Settings.Instance;
        Won("Career1_1", "Career1_2", "Career1_3");
        Money.ResetBalance(0, 0, 0, 30000);
        var controller = ShopTests.Garage();
        var map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        Assert.Equal(1, map.mapSelector.maxAvailableMap);
        Assert.Equal((1, "CHAPTER 2"), (map.mapSelector.currentIdx, map.title.text));
        Assert.False(map.carClassCheck);                                       // the stock car is of Chapter1
        controller.PopScreen();

        var shop = ShopTests.Shop(controller, "street_sedan");
        Click(shop.buyButtonCommon);
        Assert.True(controller.IsTop<WarningAnotherCarClass>());
        Assert.False(settings.HasCar("street_sedan"));
        Click(controller.current, "_confirmButton");
        Assert.True(settings.HasCar("street_sedan"));

        settings.AddCar("ford_mustang_boss_302", 0);
        settings.profile.CurrentCar = "ford_mustang_boss_302";
        map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        Assert.Equal((1, "pin_story"), (map.mapSelector.currentIdx, map.currentPin.name));
        Assert.True(map.carClassCheck && map.raceButton.gameObject.activeSelf);
        Click(map.raceButton);
        Assert.Equal("Career2_1", settings.levelData.name);
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 300));
        Assert.Equal("drag_city", SceneManager.GetActiveScene().name);
    }

    // Jobs 16, 42, 43, 50: the pins that open a screen (the split-screen pin's is in LocalModesTests): the workshop
    // and upgrade shop pins show their button, which opens their screen, and the black market pin opens the black
    // market. The underground pin waits for the championship, and the online ladder pin stays off the map.
    [Fact]
    public void ShippedScreenPinsOpenTheirScreens()
    {
        NewPlayer(3);
        var (controller, map) = OpenMap();
        Assert.False(Pin(map, "pin_underground").gameObject.activeSelf);
        Assert.False(Pin(map, "pin_ladder").gameObject.activeSelf);

        Click(Pin(map, "pin_workshop"));
        PlayerLoop.Step();
        Assert.False(map.raceButton.gameObject.activeSelf);
        Click(map.workshopButton);
        Assert.True(controller.IsTop<WorkshopScreen>());
        controller.PopScreen();
        PlayerLoop.Step();

        Click(Pin(map, "pin_upgrade_shop"));
        PlayerLoop.Step();
        Click(map.upgradeShopButton);
        Assert.True(controller.IsTop<UpgradeShop>());
        controller.PopScreen();
        PlayerLoop.Step();

        Click(Pin(map, "blackMarketPin"));
        Assert.True(controller.IsTop<BlackMarketScreen>());
    }

    // Job 16 (checks): the unlock rules hold (the debug bypass is off): a lost first level is raced again rather
    // than the locked next one. With a car of another class the pins can't be raced: the button is off, the class is
    // named, and the garage button sends to the car list with that class (the player owns such a car). With an empty
    // tank the race stops at the gas popup; paying for a refill starts the race.
    [Fact]
    public void WrongCarClassAndNoGasAreRefused()
    {
        var built = NewPlayer(0);
        Assert.False(CheatMenu.unlockAll);
        var settings = Settings.Instance;
        settings.AddCar("ford_mustang_boss_302", 0);                            // a Chapter2 car
        settings.profile.CurrentCar = "ford_mustang_boss_302";
        settings.profile.Stats["Career1_1"] = new NetworkModel.LevelStats { LevelName = "Career1_1", IsWon = false };
        var (controller, map) = OpenMap();

        // Wrong car class.
        Assert.Equal("pin_story", map.currentPin.name);
        Assert.False(map.carClassCheck);
        Assert.False(map.raceButton.isEnabled);
        Assert.True(map.wrongCarClassLabel.gameObject.activeSelf);
        Assert.Equal(string.Format("{0} REQUIRED", InfoCarData.CarClassToShotName(InfoCarData.CarClass.Chapter1).ToUpper()), map.wrongCarClassLabel.text);
        Assert.True(map.garageButton.gameObject.activeSelf);
        Assert.False(map.shopButton.gameObject.activeSelf);
        Click(map.raceButton);
        Assert.Null(settings.levelData);
        Assert.True(controller.IsTop<MapScreen>());
        Click(map.garageButton);
        Assert.True(controller.IsTop<CarListScreen>());
        PlayerLoop.Run(5);
        Assert.Equal("compact_coupe", controller.GetScreen<CarListScreen>().carList.currentCar.name);   // the class's car picked
        settings.profile.CurrentCar = "compact_coupe";
        controller.PopScreen();
        PlayerLoop.Step();
        Assert.Equal("pin_story", map.currentPin.name);                          // back on the map, on the pin left

        // The lost first level is offered again; no gas: the popup, no race.
        Assert.True(map.carClassCheck && map.raceButton.isEnabled);
        Click(map.raceButton);
        Assert.Equal("Career1_1", settings.levelData.name);
        Assert.True(controller.IsTop<GasPopup>());
        PlayerLoop.Run(3);
        Assert.Equal(0, built[0]);
        Assert.False(LoadingScreen.loadingInProgress);

        Money.ResetBalance(0, 10, 0, 0);
        Click(controller.GetScreen<GasPopup>().refillButton);
        Assert.Equal(0, (double)settings.fund.premium, 3);
        Assert.Equal(9, InfoCarData.instance.gasData.GetAmountInt());
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 300));
    }
}
