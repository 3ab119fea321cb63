using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// World map (jobs.md C, job 16): the map screen as its prefab holds it (a page of pins, each on a chapter's
// LevelsSequence and LevelData), opened through the game's ScreenController; picking a pin and pressing race.
public class MapTests
{
    static void Click(Component c) => c.SendMessage("OnClick");

    static int[] NewPlayer(float gas) => TestGame.NewPlayer(gas);

    static LevelsSequence Sequence(string name, LevelsSequence.RaceEventMode mode, params string[] levels)
    {
        var seq = new GameObject(name).AddComponent<LevelsSequence>();
        seq.mode = mode;
        seq.chapterName = name.ToUpper();
        foreach (var n in levels)
        {
            var level = new GameObject(n).AddComponent<LevelData>();
            level.transform.parent = seq.transform;
            level.levelsSequence = seq;
            level.sceneName = "drag_city";
            level.carClass = InfoCarData.CarClass.Chapter1;
            level.winConditionals.Add(new SettingWinConditional { type = WinConditionalController.Type.Time, arg = 12 });
            seq.levelsSequence.Add(level);
        }
        return seq;
    }

    /// <summary>The campaign's pins on the shipped map's first page, one per sequence in that order (a toggle and a
    /// widget each), and the level counters' strip texture (art, which the game doesn't ship).</summary>
    static void MapPins(params (LevelsSequence levels, MapPin.GameMode mode)[] pins)
    {
        var screen = ((GameObject)Resources.Load(ScreenController.GetName<MapScreen>())).GetComponent<MapScreen>();
        var page = screen.mapSelector.pages[0];
        var map = page.GetComponent<MapLevelSelector>();
        foreach (var (levels, mode) in pins)
        {
            var go = PlayerLoop.CreatePrefab("pin_" + levels.name);
            go.transform.parent = page.transform;
            go.AddComponent<UIWidget>();
            go.AddComponent<UIToggle>().group = 3;
            var pin = go.AddComponent<MapPin>();
            pin.levels = levels;
            pin.gameMode = mode;
            map.pins.Add(pin);
        }
        foreach (var counter in new[] { screen.levelsCounter, screen.levelsCounterBkg })   // a strip tiled by its material
            counter.texture.material = new Material((Shader)null) { mainTexture = new Texture2D(64, 8) };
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

    static MapPin Pin(MapScreen map, string levels) => map.mapSelector.currentMap.pins.Single(p => p.levels.name == levels);

    // Job 16: on the map the first story pin is selected; picking another pin shows its chapter, and the race button
    // starts that pin's race: the level is set in Settings with its sequence, a unit of gas is spent, the race type
    // kept for stats, and the race scene loads through the loading screen.
    [Fact]
    public void PickedPinLoadsItsRace()
    {
        var built = NewPlayer(3);
        var story = Sequence("Story_Chapter1", LevelsSequence.RaceEventMode.Story, "story_1", "story_2");
        var division = Sequence("Division_1", LevelsSequence.RaceEventMode.Division, "division_1");
        MapPins((story, MapPin.GameMode.Story), (division, MapPin.GameMode.Ladder));
        var progress = Settings.Instance.profile.CareerData.CurrentChapter;
        Settings.Instance.profile.Stats["story_1"] = new NetworkModel.LevelStats { LevelName = "story_1", IsWon = true };
        var (controller, map) = OpenMap();

        Assert.True(controller.IsTop<MapScreen>());
        Assert.Same(story, map.currentPin.levels);
        Assert.Equal("STORY_CHAPTER1", map.title.text);
        Assert.Equal("2/2", map.levelsCounterLabel.text);
        Assert.Equal(1, progress.Chapter);
        Assert.Equal(1, progress.ModeProgress[(int)LevelsSequence.RaceEventMode.Story]);   // kept for the career's reports

        Click(Pin(map, "Division_1"));
        PlayerLoop.Step();
        Assert.Same(division, map.currentPin.levels);
        Assert.Equal("DIVISION_1", map.title.text);
        Assert.True(map.raceButton.gameObject.activeSelf && map.raceButton.isEnabled);

        Click(map.raceButton);
        var level = division.levelsSequence[0];
        Assert.Same(level, Settings.Instance.levelData);
        Assert.Same(division, Settings.Instance.levelData.levelsSequence);
        Assert.Equal(2, InfoCarData.instance.gasData.GetAmountInt());
        Assert.Equal("Ladder", Settings.Instance.profile.GetInfo("LastRaceType"));
        Assert.True(PlayerLoop.RunUntil(() => built[0] == 1 && !LoadingScreen.loadingInProgress, 300));
        Assert.Equal("drag_city", SceneManager.GetActiveScene().name);
    }

    // Job 16 (checks): the unlock rules hold (the debug bypass is off): a pin whose chapter needs an unfinished one
    // is hidden, and a lost first level is raced again rather than the locked next one. A pin of another car class
    // can't be raced: the button is off, the class is named, and the garage button sends to the car list with that
    // class (the player owns such a car). With an empty tank the race stops at the gas popup; paying for a refill
    // starts the race.
    [Fact]
    public void LockedLevelsWrongCarClassAndNoGasAreRefused()
    {
        var built = NewPlayer(0);
        Assert.False(CheatMenu.unlockAll);
        var settings = Settings.Instance;
        settings.AddCar("ford_mustang_boss_302", 0);                            // a Chapter2 car
        settings.profile.Stats["story_1"] = new NetworkModel.LevelStats { LevelName = "story_1", IsWon = false };
        var story = Sequence("Story_Chapter1", LevelsSequence.RaceEventMode.Story, "story_1", "story_2");
        var boss = Sequence("Boss_1", LevelsSequence.RaceEventMode.StoryBoss, "boss_1");
        boss.previousSequences.Add(story);
        var pro = Sequence("ProStreet_2", LevelsSequence.RaceEventMode.ProStreet, "pro_1");
        pro.levelsSequence[0].carClass = InfoCarData.CarClass.Chapter2;
        MapPins((story, MapPin.GameMode.Story), (boss, MapPin.GameMode.StoryBoss), (pro, MapPin.GameMode.Ladder));
        var (controller, map) = OpenMap();

        // Locked: the boss chapter waits for chapter 1.
        Assert.False(Pin(map, "Boss_1").gameObject.activeSelf);
        Assert.False(boss.ChapterIsAvailable());

        // Wrong car class.
        Click(Pin(map, "ProStreet_2"));
        PlayerLoop.Step();
        Assert.Same(pro, map.currentPin.levels);
        Assert.False(map.carClassCheck);
        Assert.False(map.raceButton.isEnabled);
        Assert.True(map.wrongCarClassLabel.gameObject.activeSelf);
        Assert.Equal(string.Format("{0} REQUIRED", InfoCarData.CarClassToShotName(InfoCarData.CarClass.Chapter2).ToUpper()), map.wrongCarClassLabel.text);
        Assert.True(map.garageButton.gameObject.activeSelf);
        Assert.False(map.shopButton.gameObject.activeSelf);
        Click(map.raceButton);
        Assert.Null(settings.levelData);
        Assert.True(controller.IsTop<MapScreen>());
        Click(map.garageButton);
        Assert.True(controller.IsTop<CarListScreen>());
        PlayerLoop.Run(5);
        Assert.Equal("ford_mustang_boss_302", controller.GetScreen<CarListScreen>().carList.currentCar.name);   // the class's car picked
        controller.PopScreen();
        PlayerLoop.Step();
        Assert.Same(pro, map.currentPin.levels);                                  // back on the map, on the pin left

        // The lost first level is offered again; no gas: the popup, no race.
        Click(Pin(map, "Story_Chapter1"));
        PlayerLoop.Step();
        Assert.True(map.carClassCheck && map.raceButton.isEnabled);
        Click(map.raceButton);
        Assert.Same(story.levelsSequence[0], settings.levelData);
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
