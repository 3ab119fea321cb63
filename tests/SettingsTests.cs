using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Soomla.Store;
using Thrift.Transport;
using UnityEngine;
using Xunit;

public class SettingsTests
{
    // A car added with AddCar, an upgrade card, a spent card and a balance set through the game's
    // Money code are saved by SaveProfile; a new Settings loads them back from the saved file.
    [Fact]
    public void SavedProfileComesBackOnNextStart()
    {
        var settings = TestGame.NewPlayer();
        Assert.Equal("compact_coupe", settings.currentCar.Model);   // a new player's starter car
        var car = settings.AddCar("street_sedan", 2);
        Assert.Equal(115, car.Rating, 3);
        settings.profile.CurrentCar = "street_sedan";
        settings.AddUpgradeCard(InfoCarData.CarClass.Chapter1, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street);
        settings.AddUpgradeCard(InfoCarData.CarClass.Chapter1, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street);
        Assert.True(settings.SpendUpgradeCard(InfoCarData.CarClass.Chapter1, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street));
        Money.ResetBalance(5, 20, 1000, 2500);   // saves the profile too
        Assert.True(File.Exists(Settings.ProfilePath));

        UnityEngine.Object.DestroyImmediate(settings);   // the next Settings.Instance starts over from the file
        var loaded = Settings.Instance;

        Assert.NotSame(settings, loaded);
        Assert.True(loaded.HasCar("street_sedan"));
        Assert.Equal("street_sedan", loaded.currentCar.Model);
        Assert.Equal(2, loaded.currentCar.PaintId);
        Assert.Equal(InfoCarData.CarClass.Chapter1, InfoCarData.CurrentCarClass());
        Assert.Equal(1, loaded.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Street]);
        Assert.Equal(3500, loaded.fund.common);
        Assert.Equal(25, loaded.fund.premium);
        Assert.False(loaded.SpendUpgradeCard(InfoCarData.CarClass.Chapter2, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Street));
    }

    // Job 10: a save that cannot be read (here cut short) is not loaded; the game starts a new profile with the
    // starter car and saves it over the broken one.
    [Fact]
    public void BrokenSaveStartsANewProfile()
    {
        var settings = TestGame.NewPlayer();
        settings.AddCar("street_sedan", 2);
        settings.profile.CurrentCar = "street_sedan";
        settings.SaveProfile();
        File.WriteAllBytes(Settings.ProfilePath, File.ReadAllBytes(Settings.ProfilePath).Take(40).ToArray());
        UnityEngine.Object.DestroyImmediate(settings);

        var loaded = Settings.Instance;
        Assert.False(loaded.HasCar("street_sedan"));
        Assert.Equal("compact_coupe", loaded.currentCar.Model);
        Assert.Equal(loaded.profile.Version.UniqSaveId, TMemoryBuffer.DeSerialize<NetworkModel.Profile>(File.ReadAllBytes(Settings.ProfilePath)).Version.UniqSaveId);
    }

    // Job 2: a level's comics show their phrases in turn under the loading screen, the next button moving on; the
    // AddRewards phrase pays its reward when shown.
    [Fact]
    public void ComicsShowTheirPhrasesInTurnAndPayTheRewardOne()
    {
        var settings = TestGame.NewPlayer();
        var comics = PlayerLoop.CreatePrefab("Comics");
        var screen = comics.AddComponent<LoadingScreen>();
        foreach (var part in new[] { "textLabel", "nextBtn", "raceBtn", "loading" })
        {
            var go = new GameObject(part);
            go.transform.parent = comics.transform;
            TestGame.Set(screen, part, part == "textLabel" ? go.AddComponent<UILabel>() : part == "loading" ? go.AddComponent<UIWidget>() : (object)go.AddComponent<UIButton>());
        }
        new GameObject("camera").AddComponent<Camera>().transform.parent = comics.transform;
        var level = new GameObject("level_1").AddComponent<LevelData>();
        level.sceneName = "Drag1";
        level.comics.screen = comics;
        level.comics.phrases.Add(new LevelData.Comics.Phrase { person = LevelData.Comics.PersonList.DaFly, text = "Ready?" });
        level.comics.phrases.Add(new LevelData.Comics.Phrase { person = LevelData.Comics.PersonList.DaFly, text = "Take this.",
            action = LevelData.Comics.Phrase.PhraseAction.AddRewards, additionalRewards = { new Reward(Reward.Type.Premium) { premium = 5 } } });
        var premium = settings.fund.premium;

        ActionButton.LoadScene(level.sceneName, level);
        PlayerLoop.Run(5);
        var shown = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
        var text = shown.GetComponentInChildren<UILabel>(true);
        var next = shown.GetComponentsInChildren<UIButton>(true).First(b => b.name == "nextBtn");
        Assert.Equal("Ready?", text.text);
        Assert.True(next.gameObject.activeSelf);
        Assert.Equal(premium, Settings.Instance.fund.premium);

        next.SendMessage("OnClick");
        PlayerLoop.Step();
        Assert.Equal("Take this.", text.text);
        Assert.False(next.gameObject.activeSelf);
        Assert.Equal(premium + 5, Settings.Instance.fund.premium);
    }
}
