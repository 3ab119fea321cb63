/*
 * Sends analytics and game events over one race for a car. `OnRaceStart` subscribes to gear
 * changes and, if nitro is installed, to nitro use, then emits the start event. Reactivating the
 * controller after race start counts as the finish: it unsubscribes, judges false start, crash or
 * the win conditions, and pushes finish plus win or lose events. `OnDestroy` sends an "exit"
 * finish if none went out. The flags `finishPushed`, `winPushed` and `loosePushed` limit each
 * event to one push, and setting `winEvt` or `exitEvt` to anything other than `Event.Last`
 * replaces the mode-specific events with these configured ones.
 */
using dependency;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaceStatsEventController : CarController
{
    /// <summary>
    /// `Event.Last` means not set.
    /// </summary>
    public GameEvents.Event winEvt = GameEvents.Event.Last;
    public GameEvents.Event loseEvt = GameEvents.Event.Last;
    public GameEvents.Event exitEvt = GameEvents.Event.Last;
    /// <summary>
    /// When set, the configured win event also reports the upshift count.
    /// </summary>
    public bool addShiftsNum;

    /// <summary>
    /// Grade of each gear change in order; the first two are reported on a loss.
    /// </summary>
    List<CarRpmInterpolator.ExtGrade> gearSwitches = new List<CarRpmInterpolator.ExtGrade>();

    bool raceStarted;
    /// <summary>
    /// Guards `EmitStart` so the start event goes out once.
    /// </summary>
    bool _emit;
    bool _showOnActivate;

    CarRpmInterpolator carRpm;
    CarRpmInterpolator.ExtGrade launchGrade;
    int gearsUp;
    int nitroAt;
    bool nitroAvailable;

    bool finishPushed;
    bool loosePushed;
    bool winPushed;

    /// <summary>
    /// When true, activating the controller emits the start event even before the race starts.
    /// </summary>
    public bool EmitOnActivate
    {
        get
        {
            return _showOnActivate;
        }

        set
        {
            _showOnActivate = value;
        }
    }

    bool tutorEvent { get { return winEvt != GameEvents.Event.Last || exitEvt != GameEvents.Event.Last; } }

    public override void SetActive(bool state)
    {
        // Repeated calls with the same state are ignored, so the finish logic runs only on a real
        // change.
        if (state == isActive)
            return;
        base.SetActive(state);


        if (state && EmitOnActivate)
        {
            EmitStart();
        }


        // Before the race, each activation captures the launch grade reported on a loss.
        if (state && !raceStarted)
        {
            carRpm = car.rpmInterpolator;
            launchGrade = this.carRpm.GetActionGrade();
        }

        // An activation after race start is treated as the end of the race.
        if (raceStarted && state)
        {
            car.carX.onGearChange -= onGearChange;
            if (nitroAvailable)
                car.onNitro -= onNitro;

            if (car.isFalseStart)
                PushFinish("false start");
            else if (car.crashed)
                PushFinish("crash");
            else
            {
                // Win conditions come from the dependency container, resolved from this component.
                var resolver = DependencyInjectionExt.ResolveType<WinConditionalController>(this);
                var win = resolver.CheckWinConditionals();
                PushFinish(win ? "win" : "lose");
                if (win)
                {
                    if (!winPushed)
                    {
                        winPushed = true;
                        PushWin();
                    }
                }
                else
                {
                    if (!loosePushed)
                    {
                        loosePushed = true;
                        PushLoose();
                    }
                }

            }

        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        raceStarted = true;
        gearsUp = 0;
        car.carX.onGearChange += onGearChange;
        // Nitro counts as installed when the upgrade data holds at least one; only then is
        // `onNitro` subscribed.
        nitroAvailable = car.GetComponent<CarUpgradeData>().nitroCount > 0;
        if (nitroAvailable)
            car.onNitro += onNitro;

        EmitStart();
    }

    /// <summary>
    /// Needs a level sequence. Pushes RaceStartChapter with mode, chapter and fuel, then logs a
    /// named event. Division and StreetRaces log only at progress 0, while Story logs every race.
    /// Example: Story progress 2 in chapter 3 gives "StoryStartRace3_Chapter3".
    /// </summary>
    void EmitStart()
    {
        if (_emit)
        {
            return;
        }

        _emit = true;

        var sequence = Sequence();
        if (sequence)
        {

            GameEvents.Push(GameEvents.Event.RaceStartChapter, "GameMode", sequence.mode.ToString(),
    "Chapter", sequence.chapter.ToString(), "Fuel", InfoCarData.instance.gasData.GetAmountInt().ToString());

            var progress = Career.CurrentProgressI(sequence.mode);
            string eventName = string.Empty;
            switch (sequence.mode)
            {
                case LevelsSequence.RaceEventMode.Division:
                    {
                        if (progress == 0)
                        {
                            eventName = string.Format("DivisionStartRace{0}", progress + 1);
                            NorviDexGameEvents.LogEvent(eventName, true);
                        }
                    }
                    break;
                case LevelsSequence.RaceEventMode.Story:
                    {
                        eventName = string.Format("StoryStartRace{0}_Chapter{1}", progress + 1, Career.currentChapter);
                        NorviDexGameEvents.LogEvent(eventName, true);
                    }
                    break;
                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        if(progress == 0)
                        {
                            eventName = string.Format("StreetRaceStartRace{0}", progress + 1);
                            NorviDexGameEvents.LogEvent(eventName, true);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the gear of the latest nitro use; 0 is later reported as "not used".
    /// </summary>
    void onNitro()
    {
        nitroAt = car.carX.gear;
    }

    /// <summary>
    /// Only upshifts in a forward gear add to the count, but every change records a grade.
    /// </summary>
    void onGearChange(int change)
    {
        if (car.carX.gear > 0 && change > 0)
        {
            gearsUp += change;
        }

        gearSwitches.Add(carRpm.GetActionGrade());
    }

    /// <summary>
    /// Clears the finish and lose flags; `winPushed` keeps its default false.
    /// </summary>
    public override void Awake()
    {
        finishPushed = false;
        loosePushed = false;
    }

    /// <summary>
    /// Sends an "exit" finish unless a finish was already pushed.
    /// </summary>
    public override void OnDestroy()
    {
        PushFinish("exit");
    }

    /// <summary>
    /// Without configured events it uses the mode-specific win event; otherwise it pushes `winEvt`
    /// with race time and, if `addShiftsNum` is set, the upshift count.
    /// </summary>
    void PushWin()
    {
        if (!tutorEvent)
        {
            _PushWinCommon();
            return;
        }

        var sts = stats.GetCarStats(car);

        if (addShiftsNum)
        {
            GameEvents.Push(winEvt, "Time", sts.raceTime.ToString(), "Shift number", gearsUp.ToString());
        }
        else
            GameEvents.Push(winEvt, "Time", sts.raceTime.ToString());
    }

    /// <summary>
    /// May be null; every caller checks before use.
    /// </summary>
    LevelsSequence Sequence()
    {
        return Settings.Instance.levelData.levelsSequence;
    }

    string StreetType()
    {
        switch (Settings.Instance.levelData.difficulty)
        {
            case LevelData.Difficulty.Easy:
                return "newbie";
            case LevelData.Difficulty.Medium:
                return "regular";
            case LevelData.Difficulty.Hard:
                return "elite";
        }
        return "none";
    }

    /// <summary>
    /// Tournament events sit in row 4 of `modeEvents`. A win is offset by rounds played minus one;
    /// for example, 3 rounds gives column 1 plus 2. A loss uses column 0 with no offset.
    /// </summary>
    GameEvents.Event TournamentEvt(bool win)
    {
        return GameEvents.modeEvents[4, win ? 1 : 0] + (win ? Tournament.current.RoundPlayed() - 1 : 0);
    }

    /// <summary>
    /// Runs once. It first logs first-race events: Division and StreetRaces at progress 0, and
    /// Underground when no tournament round has been played. It then pushes either `exitEvt` or the
    /// mode-specific finish.
    /// </summary>
    void PushFinish(string result)
    {
        if (finishPushed)
            return;
        finishPushed = true;

        var sequence = Sequence();
        if (sequence)
        {
            var progress = Career.CurrentProgressI(sequence.mode);
            string eventName = string.Empty;
            switch (sequence.mode)
            {
                case LevelsSequence.RaceEventMode.Division:
                    {
                        if (progress == 0)
                        {
                            eventName = string.Format("DivisionFinishRace{0}", progress + 1);
                            NorviDexGameEvents.LogEvent(eventName, true);
                        }
                    }
                    break;

                case LevelsSequence.RaceEventMode.Underground:
                    {
                        if (Tournament.current && Tournament.current.RoundPlayed() == 0)
                        {
                            eventName = "TournamentFinishRace1";
                            NorviDexGameEvents.LogEvent(eventName, true);
                        }
                    }
                    break;

                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        if (progress == 0)
                        {
                            eventName = string.Format("StreetRaceFinishRace{0}", progress + 1);
                            NorviDexGameEvents.LogEvent(eventName, true);
                        }
                    }
                    break;
            }


        }

        if (!tutorEvent)
        {
            _PushFinishCommon(result);
            return;
        }

        GameEvents.Push(exitEvt, "Result", result);
    }

    /// <summary>
    /// Uses column 1 of `modeEvents` indexed by the mode's integer value. StoryBoss also records
    /// the boss win and uses row 6. Modes without a case push nothing.
    /// </summary>
    void _PushWinCommon()
    {
        var sq = Sequence();
        if (sq == null)
            return;


        switch (sq.mode)
        {
            case LevelsSequence.RaceEventMode.StoryBoss:
                Settings.Instance.OnBossWin();
                GameEvents.Push(GameEvents.modeEvents[6, 1], "Chapter", Career.currentChapter.ToString(), "Car", car.carName);
                break;
            case LevelsSequence.RaceEventMode.Story:
            case LevelsSequence.RaceEventMode.Division:
            case LevelsSequence.RaceEventMode.ProStreet:
            case LevelsSequence.RaceEventMode.OnlineLadder:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 1], "ChapterRace", Settings.Instance.levelData.name, "Car", car.carName);
                break;
            case LevelsSequence.RaceEventMode.StreetRaces:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 1], "ChapterRace", Settings.Instance.levelData.name, "Type", StreetType());
                break;
            case LevelsSequence.RaceEventMode.Underground:
                GameEvents.Push(TournamentEvt(true), "Chapter", Career.currentChapter.ToString(),
                    "Boosters", Tournament.current.boosters.AsString(), "Car", car.carName, "Championship", Championship.IsChampionshipDay() ? "true" : "false");
                break;
            case LevelsSequence.RaceEventMode.DailyRaces:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 1], "Chapter", Career.currentChapter.ToString(), "Stage", (DailyRaceController.stage + 1).ToString(), "Car", car.carName);
                break;
        }
    }

    /// <summary>
    /// Uses column 0 of `modeEvents` indexed by mode. Underground also pushes a separate loss event
    /// for any result other than "win".
    /// </summary>
    void _PushFinishCommon(string result)
    {
        var sq = Sequence();
        if (sq == null)
            return;
        switch (sq.mode)
        {
            case LevelsSequence.RaceEventMode.Story:
            case LevelsSequence.RaceEventMode.Division:
            case LevelsSequence.RaceEventMode.ProStreet:
            case LevelsSequence.RaceEventMode.StoryBoss:
            case LevelsSequence.RaceEventMode.OnlineLadder:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 0], "ChapterRace", Settings.Instance.levelData.name, "Result", result);
                break;
            case LevelsSequence.RaceEventMode.StreetRaces:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 0], "ChapterRace", Settings.Instance.levelData.name, "Result", result, "Type", StreetType());
                break;
            case LevelsSequence.RaceEventMode.Underground:
                {
                    GameEvents.Push(TournamentEvt(false),"Chapter", Career.currentChapter.ToString(),
                        "Boosters", Tournament.current.boosters.AsString(), "Result", result);
                    if (result.CompareTo("win") != 0)
                    {
                        GameEvents.Push(GameEvents.Event.RaceLoseUnderground, "Chapter", Career.currentChapter.ToString(),
                        "Boosters", Tournament.current.boosters.AsString(), "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Car", car.carName, "Reson", result, "Championship", Championship.IsChampionshipDay() ? "true":"false");
                    }
                }
                    break;
            case LevelsSequence.RaceEventMode.DailyRaces:
                GameEvents.Push(GameEvents.modeEvents[(int)sq.mode, 0], "Chapter", Career.currentChapter.ToString(), "Stage", (DailyRaceController.stage + 1).ToString(),"Result", result, "Car", car.carName);
                break;
        }
    }

    /// <summary>
    /// Pushes `loseEvt` with race time, then a detailed loss event. That event carries mode,
    /// chapter, time against the level's base time, burnout or racer count, launch and first two
    /// shift grades, and nitro use.
    /// </summary>
    void PushLoose()
    {
        var ld = Settings.Instance.levelData;
        var sts = stats.GetCarStats(car);
        GameEvents.Push(loseEvt, "Time", sts.raceTime.ToString());

        var sequence = Sequence();
        List<Tuple<string, string>> opts = new List<Tuple<string, string>>();
        opts.Add(Tuple.Create("GameMode", sequence ? sequence.mode.ToString() : "unknown"));
        opts.Add(Tuple.Create("Chapter", sequence ? sequence.chapter.ToString() : Career.currentChapter.ToString()));
        opts.Add(Tuple.Create("AiTimeDifference", (sts.raceTime - ld.CurrentRaceBaseTime()).ToString()));
        if (ld.raceType == LevelData.RaceType.Drag)
        {
            string burn = "no";
            float wt = car.GetComponent<FakeCarPhysic>().wheelTerm;
            // Wheel term above epsilon is put into quarters; for example, 0.3 gives "50%", while
            // zero stays "no".
            if (Mathf.Epsilon < wt)
            {
                if (wt < 0.25f) burn = "25%";
                else if (wt < 0.5f) burn = "50%";
                else if (wt < 0.75f) burn = "75%";
                else burn = "100%";
            }

            opts.Add(Tuple.Create("Burnout ", burn));
        }
        else
        {
            // Opponents plus the player's car.
            opts.Add(Tuple.Create("Racers", (ld.opponentData.Count + 1).ToString()));
        }

        opts.Add(Tuple.Create("Launch", launchGrade.ToString()));
        opts.Add(Tuple.Create("Shift1", gearSwitches.Count > 0 ? gearSwitches[0].ToString() : "none"));
        opts.Add(Tuple.Create("Shift2", gearSwitches.Count > 1 ? gearSwitches[1].ToString() : "none"));
        // Example outputs: "not installed", "not used", or "gear3" for nitro fired in third gear.
        opts.Add(Tuple.Create("Nitro", nitroAvailable ? (nitroAt > 0 ? "gear" + nitroAt.ToString() : "not used") : "not installed"));

        GameEvents.Push(
            ld.raceType == LevelData.RaceType.Drag ? GameEvents.Event.RaceLoseChapterDrag : GameEvents.Event.RaceLoseChapterSpeed, opts, false);
    }
}
