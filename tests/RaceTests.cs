using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A race's stage chain run through the game's own StagesManager in the engine stand-in's player loop.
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
}
