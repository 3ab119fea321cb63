using System.Collections.Generic;
using NetworkModel;
using Thrift.Transport;
using Xunit;

public class ModelTests
{
    // A profile holding an inventory, options, career data and a car with an upgrade card goes
    // through the binary save the game writes (TMemoryBuffer.Serialize, as Settings.SaveProfile)
    // and comes back field by field through Profile.Read.
    [Fact]
    public void ProfileSurvivesBinarySave()
    {
        var upgrades = new Upgrades { Engine = new List<UpgradeCard> { new UpgradeCard(0, 2) }, RaceMod = true };
        var car = new Car("car1", 3, upgrades, new List<DragTime> { new DragTime(new List<double> { 10.5, 0, 9.75, 0 }) }, 42.5);
        car.CustomPresetInfo = new CustomPaintInfo(1, 2, 3, 4);
        var career = new CareerData { Fame = 150, TipsShowed = new List<string> { "Slalom2" } };
        career.DailyQuest = new DailyQuestData { Counters = new Dictionary<string, double> { { "race", 2 } } };
        var p = new Profile(new ProfileVersion(5, "uid", false), new Account { TotalRaceCount = 7 }, new List<Car> { car }, "car1",
            new Inventory { Gas = 12.5, AdditionalGasSlots = 2 }, new Options { SoundEnabled = true, MusicEnabled = false },
            new Dictionary<string, LevelStats> { { "L1", new LevelStats("L1", true) { WinCount = 3 } } }, career, "2026-01-01T00:00:00Z",
            new Dictionary<string, TournamentStats> { { "t1", new TournamentStats { Wins = 1 } } },
            new ProgressEvents { Tutorial = new List<int> { 1, 0, 2 }, Sessions = 4 },
            new List<BoosterInfo>(), new Dictionary<string, string> { { "k", "v" } }, "dev", 1);
        p.CurrentTournament = new TournamentInfo("t1", new List<TournamentOpponent>(), -1);

        var back = TMemoryBuffer.DeSerialize<Profile>(TMemoryBuffer.Serialize(p));

        Assert.Equal("uid", back.Version.UniqSaveId);
        Assert.Equal(7, back.Account.TotalRaceCount);
        Assert.Equal(12.5, back.Inventory.Gas);
        Assert.Equal(2, back.Inventory.AdditionalGasSlots);
        Assert.True(back.Options.SoundEnabled);
        Assert.False(back.Options.MusicEnabled);
        Assert.True(back.Options.__isset.musicEnabled);
        Assert.Equal(150, back.CareerData.Fame);
        Assert.Equal(new[] { "Slalom2" }, back.CareerData.TipsShowed);
        Assert.Equal(2, back.CareerData.DailyQuest.Counters["race"]);
        Assert.Null(back.CareerData.AchievementData);
        var c = Assert.Single(back.Cars);
        Assert.Equal("car1", c.Model);
        Assert.Equal(42.5, c.Rating);
        Assert.True(c.Upgrades.RaceMod);
        Assert.False(c.Upgrades.__isset.nitroSystem);
        var card = Assert.Single(c.Upgrades.Engine);
        Assert.Equal(0, card.Category);
        Assert.Equal(2, card.Grade);
        Assert.Equal(new[] { 10.5, 0, 9.75, 0 }, Assert.Single(c.DragTimes).TypeTime);
        Assert.Equal(4, c.CustomPresetInfo.OriginalPresetId);
        Assert.True(back.Stats["L1"].IsWon);
        Assert.Equal(3, back.Stats["L1"].WinCount);
        Assert.Equal(1, back.Tournaments["t1"].Wins);
        Assert.Equal(-1, back.CurrentTournament.InVersus);
        Assert.Equal(new[] { 1, 0, 2 }, back.ProgressEvents.Tutorial);
        Assert.Equal(4, back.ProgressEvents.Sessions);
        Assert.Equal("v", back.Info["k"]);
        Assert.Equal(1, back.LangSelected);
    }
}
