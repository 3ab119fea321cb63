/*
 * Runs a drag-race launch. During warm-up it starts the lights, pulls the driving controllers and
 * several controls out of the race stage, keeps the warm-up controllers running into it, and picks
 * an opponent delay that grows with the player's average past reaction. A LAUNCH press before race
 * start is a false start: a red light, a short forced roll, then a false-start screen or game
 * over. A press after race start undoes every warm-up change, records the reaction time, and
 * removes this controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CarX;
using dependency;
using UnityEngine;

public class LaunchController : CarController
{
    /// <summary>
    /// The lights start counting 0.1 s below the countdown's initial value.
    /// </summary>
    private const float timeOffset = 0.1f;
    /// <summary>
    /// Only the latest 12 reaction times are kept, each capped at WorstReaction. ExpectedReaction
    /// is subtracted from their mean before it delays the opponent.
    /// </summary>
    public static int ReactionsHistorySize = 12;
    public static float WorstReaction = 0.5f;
    public static float ExpectedReaction = 0.1f;
    private Race race;
    private Svetofor svetofor;
    private bool isSvetofor3d;
    private bool launchEnabled;
    public bool badStart { get; private set; }
    private StageBase raceStage;
    private float opponentsReactionThreshold = 1f;
    private float oppDelayTime;
    private CarDragRace opponent;
    private Countdown countdown;

    /// <summary>
    /// Controls switched off in the race stage until launch. Only those that were on get listed in
    /// toRestore, so a good start turns back on only those.
    /// </summary>
    private Race.Controls[] pauseControls = new[]
    {
        Race.Controls.GEAR,
        Race.Controls.STEER,
        Race.Controls.NITRO,
        Race.Controls.BRAKE,
    };

    /// <summary>
    /// The default control is forced on during the countdown if it is missing, and listed in
    /// toRemove so it can be taken off again.
    /// </summary>
    private Race.Controls[] prolongControls = new[]
    {
        default(Race.Controls),
    };

    private System.Type[] pauseTypes = new[]
    {
        typeof(CarInputController),
        typeof(JumpBalancer),
    };

    private System.Type[] prolongTypes = new[]
    {
        typeof(WarmUp)
    };

    List<Race.Controls> toRestore = new List<Race.Controls>();
    List<Race.Controls> toRemove = new List<Race.Controls>();
    List<CarController> toProlong = new List<CarController>();
    List<CarController> toPause = new List<CarController>();
    private OpponentStartDelay opponentDelay = new OpponentStartDelay();

    /// <summary>
    /// The same pause and prolong bookkeeping for the opponent's AI, applied only when the opponent
    /// delay is positive.
    /// </summary>
    class OpponentStartDelay
    {
        public List<CarController> toProlong = new List<CarController>();
        public List<CarController> toPause = new List<CarController>();
        public static System.Type[] pauseTypes = new[]
        {
            typeof(AiDrag),
        };

        public static System.Type[] prolongTypes = new[]
        {
            typeof(AiWarmUp)
        };
    }

    private static void PauseControls(IControllersHolder holder, List<CarController> toPause, System.Type[] pauseTypes)
    {
        // Only the first controller of each type is moved. List.Find gives null when none matches,
        // and that type is then skipped.
        foreach (var type in pauseTypes)
        {
            CarController ctrl = holder.Controllers().Find((ctrl1) => type.IsInstanceOfType(ctrl1));
            if (ctrl)
            {
                toPause.Add(ctrl);
                holder.Controllers().Remove(ctrl);
            }
        }
    }

    private static void ProlongControls(StageBase raceStage, CarDragRace car, List<CarController> toProlong,
        System.Type[] prolongTypes)
    {
        foreach (var type in prolongTypes)
        {
            CarController ctrl = car.GetController(type);
            if (ctrl)
            {
                toProlong.Add(ctrl);
                raceStage.controllers.Add(ctrl);
            }
        }
    }


    private bool firstInit = true;

    public override void OnWarmUp()
    {
        launchEnabled = false;
        badStart = false;
        var reactions = Reactions;
        var meanTime = 0f;
        // Mean past reaction, which stays 0 when the history is empty. A mean of 0.35 s gives
        // addTime 0.25, a mean of 1 s is capped at 0.5, and a mean under 0.1 gives 0.
        for (var i = 0; i < reactions.Count; i++)
        {
            meanTime += (float) reactions[i];
        }

        if (reactions.Count > 0)
            meanTime /= reactions.Count;
        var addTime = UnityEngine.Mathf.Clamp(meanTime - ExpectedReaction, 0f, WorstReaction);
        var delay = Settings.Instance.levelData.opponentsStartDelay;

        // In a tournament, the opponent's base delay comes from its own reaction range, plus a
        // fixed offset in the underground launch tutorial. Otherwise it comes from the level's
        // delay range.
        if (Tournament.current)
        {
            var opponentOffset = 0f;
            if (Race.Instance.TutorUndergroundLaunch)
            {
                opponentOffset = Tournament.current.tournamentData.timeOffsetOnLaunchTutor;
            }
            oppDelayTime = opponentOffset + UnityEngine.Random.Range((float) Tournament.current.opponentData.MinReaction, (float) Tournament.current.opponentData.MaxReaction);
        }
        else
        {
            oppDelayTime = UnityEngine.Random.Range(delay.from, delay.to);
        }

        oppDelayTime += addTime;
        opponentsReactionThreshold = delay.reactionThreshold;


        // A Countdown stage must be among the current stages, or the next line fails on null.
        // raceStage is the stage that follows the countdown.
        countdown = StagesManager.CurrentStages().Find((a) => a as Countdown) as Countdown;
        svetofor.StartCounting(countdown.counerInitialValue - timeOffset);
        countdown.showNumbers = false;
        raceStage = countdown.next;
        PauseControls(raceStage, toPause, pauseTypes);
        ProlongControls(raceStage, car, toProlong, prolongTypes);
        opponent = CarDragRace.holder.Resolve("opponent1");
        if (oppDelayTime > UnityEngine.Mathf.Epsilon)
        {
            foreach (var generator in raceStage.generators)
            {
                PauseControls(generator, opponentDelay.toPause, OpponentStartDelay.pauseTypes);
            }

            if (opponent)
            {
                ProlongControls(raceStage, opponent, opponentDelay.toProlong, OpponentStartDelay.prolongTypes);
            }
        }

        // Edits the race stage's enabled controls and records each change so GoodStart can reverse
        // it.
        EnabledControls enabled = countdown.next.controls;

        foreach (var eachPauses in pauseControls)
        {
            if (enabled.Contains(eachPauses))
            {
                toRestore.Add(eachPauses);
                enabled.Remove(eachPauses);
            }
        }

        foreach (var eachProlong in prolongControls)
        {
            if (enabled.Contains(eachProlong)) continue;
            toRemove.Add(eachProlong);
            enabled.Add(eachProlong);
        }
    }

    /// <summary>
    /// From here on, a LAUNCH press counts as a good start. Stats get a stage start for the
    /// player's car at most once, when any paused controller has registerStats set.
    /// </summary>
    public override void OnRaceStart()
    {
        launchEnabled = true;
        foreach (CarController eachPause in toPause)
        {
            if (eachPause.registerStats)
            {
                stats.OnStageStart(car);
                break;
            }
        }

        if (oppDelayTime > UnityEngine.Mathf.Epsilon && opponent)
        {
            opponent.StartCoroutine(StartOpp(oppDelayTime));
        }
    }

    /// <summary>
    /// Starts the opponent's stats at once. After delayTime seconds it drops the prolonged AI
    /// warm-up controllers and adds the paused AI controllers back to the opponent in the race
    /// stage.
    /// </summary>
    private IEnumerator StartOpp(float delayTime)
    {
        foreach (CarController eachPause in opponentDelay.toPause)
        {
            if (eachPause.registerStats)
            {
                stats.OnStageStart(opponent);
                break;
            }
        }

        yield return new WaitForSeconds(delayTime);

        foreach (var eachPerson in opponentDelay.toProlong)
        {
            opponent.DelController(eachPerson, raceStage);
        }

        foreach (var eachWasted in opponentDelay.toPause)
        {
            CarController value = UnityEngine.Object.Instantiate(eachWasted.gameObject).GetComponent<CarController>();
            value.carName = car.driverName;
            opponent.AddController(eachWasted, raceStage);
        }
    }


    /// <summary>
    /// The lights are resolved only on the first activation, preferring the one registered as 3d.
    /// LAUNCH is then added to every current stage, and SVETOFOR too when the lights are not the 3d
    /// ones. Deactivating removes both from all stages and from the race's current controls.
    /// </summary>
    public override void SetActive(bool state)
    {
        if (state)
        {
            if (firstInit)
            {
                base.SetActive(state);
                race = Race.Instance;
                DependencyInjectionExt.ResolveObject(this, out svetofor, "3d", true);
                isSvetofor3d = svetofor != null;
                if(!isSvetofor3d)
                    DependencyInjectionExt.ResolveObject(this, out svetofor, string.Empty, false);
                firstInit = false;
            }
            SetupControlsToStages(true, false, Race.Controls.LAUNCH);
            if (!isSvetofor3d)
            {
                SetupControlsToStages(true, false, Race.Controls.SVETOFOR);
            }
            proxy.Add(EventIds.LAUNCH, OnLaunch);
        }
        else
        {
            SetupControlsToStages(false, true, Race.Controls.LAUNCH, Race.Controls.SVETOFOR);
            proxy.Remove(EventIds.LAUNCH, OnLaunch);
        }
    }

    private void SetupControlsToStages(bool setIt, bool forceCurrent, params Race.Controls[] controls)
    {
        // Adds or removes each given control on every current stage, which must each carry an
        // EnabledControls component. forceCurrent also applies the change to race.enabledControls,
        // which is set on the first activation.
        foreach (var stage in StagesManager.CurrentStages())
        {
            EnabledControls control = stage.GetComponent<EnabledControls>();
            foreach (var toSet in controls)
            {
                if (setIt)
                {
                    control.Add(toSet);
                }
                else
                {
                    control.Remove(toSet);
                }
            }
        }

        if (forceCurrent)
        {
            EnabledControls control = race.enabledControls;
            foreach (var toSet in controls)
            {
                if (setIt)
                {
                    control.Add(toSet);
                }
                else
                {
                    control.Remove(toSet);
                }
            }
        }
    }

    private void OnLaunch(EventIds id, bool isDown, float pressure)
    {
        // Reacts only to the press, not the release, and only while the car is still on the start
        // line.
        if (id == EventIds.LAUNCH && isDown && car.onStart)
        {
            if (launchEnabled)
            {
                GoodStart();
            }
            else
            {
                BadStart();
            }
        }
    }

    private void BadStart()
    {
        badStart = true;
        svetofor.RedLight();
        // When the lights are not the 3d ones, SVETOFOR is also enabled in the stage after the
        // race stage. LAUNCH is removed from all stages and from the current set.
        if (raceStage.next != null && !isSvetofor3d)
        {
            raceStage.next.controls.Add(Race.Controls.SVETOFOR);
        }

        SetupControlsToStages(false, true, Race.Controls.LAUNCH);
        stats.OnStageComplete(car, false, 0f);
        car.StartCoroutine(BadStartProcessing());
        if (opponent)
            opponent.StartCoroutine(BadStartProcessingByOpponent());
    }

    private IEnumerator BadStartProcessingByOpponent()
    {
        // With more countdown left than the reaction threshold, the opponent waits the threshold
        // and stops. Otherwise it waits out the countdown, then rolls in first gear for 1.1 s
        // before braking. With a threshold of 1, a counter of 3 takes the first path and a counter
        // of 0.5 the second.
        if (countdown.Counter > opponentsReactionThreshold)
        {
            yield return new WaitForSeconds(opponentsReactionThreshold);
            opponent.GetController<AiWarmUp>().SetActive(false);
            opponent.carX.accelerate = 0f;
            stats.OnStageComplete(opponent, true, 0f);
            yield break;
        }

        yield return new WaitForSeconds(countdown.Counter);
        stats.OnStageComplete(opponent, true, 0f);
        var fake = opponent.GetComponent<FakeCarPhysic>();
        if (fake)
        {
            fake.enabled = false;
            fake.mainWheelLeft.frictionMultiplier = 1f;
            fake.mainWheelRight.frictionMultiplier = 1f;
        }
        opponent.GetController<AiWarmUp>().SetActive(false);
        opponent.onStart = false;
        opponent.carX.accelerate = 1f;
        opponent.carX.gear = 1;
        opponent.carX.brake = 0f;
        opponent.carX.handbrake = 0f;
        yield return new WaitForSeconds(1.1f);
        opponent.carX.accelerate = 0f;
        opponent.carX.gear = 0;
        opponent.carX.handbrake = 1f;
        opponent.carX.brake = 1f;
    }

    private IEnumerator BadStartProcessing()
    {
        // Marks the player's car as a false start, rolls it forward in first gear for 1.5 s, then
        // brakes for 2 s before this controller turns off. In a tournament the false start is
        // counted and its screen shown; otherwise the first current stage ends the game.
        SetupControlsToStages(false, true, default(Race.Controls));
        stats.GetCarStats(car).falseStart = true;
        car.isFalseStart = true;
        car.GetController<WarmUp>().SetActive(false);
        car.onStart = false;
        car.carX.accelerate = 1f;
        car.carX.gear = 1;
        car.carX.handbrake = 0f;
        car.carX.brake = 0f;
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(1);
        car.carX.accelerate = 0f;
        car.carX.gear = 0;
        car.carX.handbrake = 1f;
        car.carX.brake = 1f;
        yield return new WaitForSeconds(2);
        SetActive(false);
        if (Tournament.current)
        {
            Tournament.current.falseStartCount++;
            ScreenController.instance.PushScreen<FalseStartScreen>(true, true);
        }
        else
            StagesManager.CurrentStages()[0].GameOver();
    }

    private void GoodStart()
    {
        // The car leaves the line and every warm-up change is reversed. This controller then takes
        // itself out of the race stage, and GEAR and NITRO are switched on everywhere.
        car.onStart = false;
        car.carX.accelerate = 1f;
        car.carX.gear = 1;
        car.carX.brake = 0f;
        SetActive(false);
        foreach (CarController eachController in toProlong)
        {
            car.DelController(eachController, raceStage);
        }

        foreach (CarController eachController in toPause)
        {
            car.AddController(eachController, raceStage);
        }

        foreach (var eachRestored in toRestore)
        {
            race.enabledControls.Add(eachRestored);
        }

        foreach (var eachRemoved in toRemove)
        {
            race.enabledControls.Remove(eachRemoved);
        }
        car.DelController(this, raceStage);

        SetupControlsToStages(true, true, Race.Controls.GEAR);
        SetupControlsToStages(true, true, Race.Controls.NITRO);
        var stats = this.stats.GetCarStats("player");
        // The reaction is clamped to 0..0.5 s and appended. A 13th entry pushes out the oldest.
        var reaction = UnityEngine.Mathf.Clamp(stats.reactionTime, 0f, WorstReaction);
        var reactions = Reactions;
        reactions.Add(reaction);
        if (reactions.Count > ReactionsHistorySize)
            reactions.RemoveAt(0);
    }

    /// <summary>
    /// Returns the profile's own list, so adding to it changes the profile data directly.
    /// </summary>
    private static List<double> Reactions
    {
        get { return Settings.Instance.profile.ProgressEvents.LaunchPlayerReactions; }
    }

    public static LaunchController SetupLaunchController(StageBase stage)
    {
        // Builds the controller on a new, inactive GameObject for the player, with car setup
        // turned off for warm-up, race start and finish. It registers the controller with the
        // given stage, and with the next stage if there is one.
        var overrideLaunchController = new UnityEngine.GameObject().AddComponent<LaunchController>();
        overrideLaunchController.raceCtrl = true;
        overrideLaunchController.carXonFinish.setupCarX =
            overrideLaunchController.carXonWarmUp.setupCarX =
                overrideLaunchController.carXonRaceStart.setupCarX = false;
        overrideLaunchController.carName = "player";
        overrideLaunchController.gameObject.SetActive(false);
        stage.controllers.Add(overrideLaunchController);
        if (stage.next)
            stage.next.controllers.Add(overrideLaunchController);
        return overrideLaunchController;
    }
}
