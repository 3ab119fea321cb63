using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The hidden race behind a car's rating.
public class RaceTests
{
    // Job 45: an upgraded car's rating comes from the hidden race the game loads (Opponents/RaceLite with the car's
    // CarDragLite model): one race per nitro switch at the half mile, then one over the longest distance. The quarter
    // and half give the rating, the opponents table's for these upgrades; the longer distances are timed in the same
    // run, and the profile is saved; nothing logs an error on the way.
    [Fact]
    public void UpgradedCarRatingComesFromTheHiddenRace()
    {
        var settings = TestGame.NewPlayer();
        var car = settings.AddCar("street_sedan", 1);
        var upgrades = new UpgradeData2.UpgradeList(false) { turboCharged = true, nitroSystem = true };
        for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Count; category++)
            upgrades.SetUpgrade(category, UpgradeData2.UpgradeGrade.Common, 0);
        car.Upgrades = upgrades.ToNetworkModel();
        var table = Opponents.Instance.CarsRaitingData.Find(d => d.name == "street_sedan").raitingByUpgrade[0];
        Assert.Equal(1, table.upgradeGrade);   // one common part of each kind, turbo and nitro
        Assert.Equal(1, table.upgradeNum);

        var errors = new List<string>();
        ApplicationEventDispatcher.OnLogError += (text, stack, type) => errors.Add(text);

        settings.UpdateRating(car, Settings.TimeType.Last, -1f, false);
        Assert.True(PlayerLoop.RunUntil(() => !settings.IsRatingUpdating, 200));

        Assert.NotNull(RaceLite.Instance);
        Assert.Empty(errors);   // e.g. none from a finish set up before the track's markers woke
        float quart = (float)car.DragTimes[Opponents.Distance.Quart].TypeTime[0], half = (float)car.DragTimes[Opponents.Distance.Half].TypeTime[0];
        Assert.InRange(quart, 10f, Opponents.Instance.GetPlayerTime("street_sedan", Opponents.Distance.Quart, 0, false, false) - 0.2f);
        Assert.InRange(half, 15f, Opponents.Instance.GetPlayerTime("street_sedan", Opponents.Distance.Half, 0, false, false) - 0.2f);
        Assert.Equal(Opponents.GetRating(quart, half), car.Rating, 3);
        Assert.InRange(car.Rating, table.raiting - 5, table.raiting + 5);
        var longer = Enumerable.Range(3, Opponents.Distance.Lengths.Length - 3).OrderBy(i => Opponents.Distance.Lengths[i])
            .Select(i => car.DragTimes[i].TypeTime[0]).ToList();
        Assert.True(longer[0] > half);
        Assert.Equal(longer.OrderBy(t => t), longer);
        Object.DestroyImmediate(settings);
        Assert.Equal(car.Rating, Settings.Instance.GetMyCar("street_sedan").Rating, 3);
    }
}
