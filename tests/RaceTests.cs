using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A race's stage chain run through the game's own StagesManager in the engine stand-in's player loop; the hidden race
// behind a car's rating.
public class RaceTests
{
    static T Stage<T>(string name) where T : StageBase
    {
        var go = new GameObject(name);
        var s = go.AddComponent<T>();
        go.SetActive(false);   // stages wait inactive until activated
        return s;
    }

    // Welcome -> Countdown -> RaceStage (with the level's time limit) -> RaceOver: the stages follow each other,
    // a processor that takes an event keeps it from the stage, and the time running out ends the race with
    // TimeEnded then RaceOver before the last stage starts.
    [Fact]
    public void StagesRunInOrderAndRaiseTheirEvents()
    {
        PlayerLoop.Reset();
        var welcome = Stage<Welcome>("Welcome");
        var countdown = Stage<Countdown>("Countdown");
        countdown.counerInitialValue = 1;
        var race = Stage<RaceStage>("Race");
        race.gameObject.AddComponent<TimeLimit>().data.timeout = 0.5f;
        var over = Stage<RaceOver>("RaceOver");
        welcome.next = countdown; countdown.next = race; race.next = over;

        var log = new List<string>();
        string current = null;
        StagesManager.EventProcessor record = (car, e) => { log.Add(e + "@" + current); return false; };
        StagesManager.SetupProcessor(record, StageBase.StageEvent.TimeEnded);
        StagesManager.SetupProcessor(record, StageBase.StageEvent.RaceOver);
        StagesManager.SetupProcessor((car, e) => { log.Add("taken " + e); return true; }, StageBase.StageEvent.BossDefeated);

        welcome.activate();
        float raceStart = 0, countdownStart = 0;
        for (int i = 0; i < 200; i++)
        {
            var stages = StagesManager.CurrentStages();
            var name = stages.Count > 0 ? stages[0].GetType().Name : "none";
            if (name != current)
            {
                log.Add(name);
                current = name;
                if (name == "Countdown") countdownStart = Time.time;
                if (name == "RaceStage")
                {
                    raceStart = Time.time;
                    StagesManager.ProcessEvent(StageBase.StageEvent.BossDefeated);   // taken: the race goes on
                }
            }
            PlayerLoop.Step();
        }

        Assert.Equal(new[] { "Welcome", "Countdown", "RaceStage", "taken BossDefeated", "TimeEnded@RaceStage", "RaceOver@RaceStage", "RaceOver" }, log);
        Assert.InRange(raceStart - countdownStart, 0.75f, 0.85f);         // counted 1 s less the 0.2 s offset
        Assert.Single(StagesManager.CurrentStages());
        Assert.True(over.gameObject.activeSelf);
        Assert.False(race.gameObject.activeSelf);
        Assert.False(race.stageActive);
    }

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
