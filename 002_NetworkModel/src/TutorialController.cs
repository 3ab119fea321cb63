/*
 * Runs the tutorial race for the player car. After loading finishes, StartImpl resolves the
 * opponent, HUD elements and hint tips and hides the pause button. OnWarmUp and OnRaceStart then
 * move a small state machine from countdown to race. In the race state, each frame shows gear,
 * nitro and lane hints, enables the matching controls, and pushes tutorial events for the first
 * gear shifts and lane changes. While a hint is up, it drives slow motion and a post-process
 * effect from the hintTimeScale curve, and it keeps the opponent at or below maxAiGear.
 */
using System;

using UnityEngine;

using dependency;

public class TutorialController : CarController {
    private enum State {
        Welcome,
        CountDown,
        Race,
    }

    public int maxGearHint = 3;
    public float nitroTimeout = 1f;
    public float nitroRearrangeTimeout = 1f;
    public float gearTimeout = 2f;

    [UnityEngine.SerializeField]
    PostProcessorParams pparams;

    public int nitroGear = 2;
    public int maxAiGear = 3;
    public float greenZoneTipTimeout = 3f;
    public AnimationCurve hintTimeScale;

    State state;

    private Race race;

    private bool nitroUsed;

    private HudTip gasTip;
    private HudTip gearTip;
    private HudTip nitroTip;
    private HudTip leftTip;
    private HudTip rightTip;
    private HudTip greenZoneTip;
    private HudTip overRevTip;

    private CarRpmInterpolator carRpm;

    private HUDControlsShow hudControls;

    private int lastDesiredTrack;
    private int lastGear;

    private float gearSwitchedElapsed;
    private float rearrangeElapsed;

    private float greenZoneTipElapsed;
    private float timeScaleElapsed;

    private CarDragRace opponent;

    private CarX.IWheel wheel;

    private bool started;
    private bool rpmRedy;
    private int gearsShift = 0;
    private int rearranges = 0;
    private bool lastNeedNitro = false;

    void Start() {
        if(LoadingScreen.loadingInProgress) {
            // While a loading screen runs, setup waits for it to finish; Update does nothing until
            // started is set.
            LoadingScreen.onLoadFinish += StartImpl;
        } else StartImpl();
    }

    void StartImpl() {
        race = Race.Instance;
        opponent = CarDragRace.holder.Resolve("opponent1");

        DependencyInjectionExt.ResolveObject<HUDControlsShow>(this, out hudControls, string.Empty, true);

        ActionButton pauseBtn; DependencyInjectionExt.ResolveObject<ActionButton>(this, out pauseBtn, "pauseBtn", true);
        if(pauseBtn) pauseBtn.gameObject.SetActive(false);

        gasTip = HudTip.GetTip(HudTip.TipType.PressStartHand, car.playerCarId);
        gearTip = HudTip.GetTip(HudTip.TipType.PressGearHand, car.playerCarId);
        nitroTip = HudTip.GetTip(HudTip.TipType.NitroHand, car.playerCarId);
        leftTip = HudTip.GetTip(HudTip.TipType.GoLeft, car.playerCarId);
        rightTip = HudTip.GetTip(HudTip.TipType.GoRight, car.playerCarId);
        greenZoneTip = HudTip.GetTip(HudTip.TipType.GreenZone, car.playerCarId);
        overRevTip = HudTip.GetTip(HudTip.TipType.OverRev, car.playerCarId);

        carRpm = car.rpmInterpolator;

        // A rear wheel is read for Classic gear cars and a front wheel otherwise; it feeds the
        // speed check before a gear hint.
        wheel = car.carX.gearType == CarX.GearType.Classic ?
                    car.carX.GetWheel(CarX.WheelIndex.RL) :
                    car.carX.GetWheel(CarX.WheelIndex.FL);

        PlayerAdviserHud adviseHud; DependencyInjectionExt.ResolveObject<PlayerAdviserHud>(this, out adviseHud, car.playerCarId.ToString(), true);
        if(adviseHud) adviseHud.enabled = false;

        if(hudControls) hudControls.isTutorial = true;

        StagesManager.SetupProcessor(FlyOverEnd, StageBase.StageEvent.StartFlyOverEnd);

        started = true;
    }

    bool FlyOverEnd(CarDragRace car, StageBase.StageEvent sevent) {
        gasTip.Show();
        return false;
    }

    public override void OnRaceStart() {
        state = State.Race;
        gasTip.Hide();

        NorviDexGameEvents.LogEvent(GameEvents.Event.TutorialRace1Start, true);
    }

    public override void OnWarmUp() {
        if(!gasTip.isVisible) {
            gasTip.Show();
        }

        state = State.CountDown;
    }

    private void SetGearState(bool state) {
        // Returns early when visibility already matches, so GEAR is added or removed only on a
        // real change.
        if(state == gearTip.isVisible) return;

        gearTip.isVisible = state;

        if(state) race.enabledControls.Add(Race.Controls.GEAR);
        else race.enabledControls.Remove(Race.Controls.GEAR);
    }

    void Update() {
        if(!started) return;
        switch(state) {
            case State.Welcome:
                break;
            case State.CountDown:
                break;
            case State.Race:
                greenZoneTip.isVisible = false;
                overRevTip.isVisible = false;

                // A gear hint is considered only up to gear 4 and until it is ready; every gear
                // change clears rpmRedy below.
                var needGear = !rpmRedy && car.carX.gear <= 4;

                if(needGear) {
                    // The car is ready when the shift grade is GOOD or rpm is within
                    // greenZoneWidth below optimal, and only gearTimeout seconds after the last
                    // shift.
                    rpmRedy = ((carRpm.ShiftGrade == Grade.GOOD)
                               || (carRpm.rpm > carRpm.optimal - carRpm.greenZoneWidth)) && gearSwitchedElapsed > gearTimeout;

                    if(rpmRedy) {
                        var wheelRadius = wheel.w * wheel.radius;
                        var speedMps = car.carX.speedMPS;

                        // When car speed is under 0.8 of wheel.w * wheel.radius, the hint is
                        // withheld and the check repeats next frame.
                        if(speedMps / wheelRadius < 0.8f)
                            rpmRedy = false;
                        else
                            SetGearState(rpmRedy);
                    }
                }

                nitroUsed |= car.IsNitroChargeActive;

                // The nitro hint shows in any gear above nitroGear, or in nitroGear once both the
                // shift timeout and the time since last sharing the opponent's lane have passed.
                var needNitro = car.carX.gear > nitroGear || 
                    (car.carX.gear == nitroGear && gearSwitchedElapsed >= nitroTimeout && rearrangeElapsed >= nitroRearrangeTimeout);

                nitroTip.isVisible = !nitroUsed && needNitro;

                if(car.desiredTrack.trackId != lastDesiredTrack) {
                    // Only changes away from a valid track count. The first two push
                    // TutorialRace1Right and the next enum value, which relies on consecutive
                    // event ids.
                    if(lastDesiredTrack >= 0) {
                        if(rearranges < 2) {
                            GameEvents.Push((GameEvents.Event)(GameEvents.Event.TutorialRace1Right + rearranges));
                            rearranges++;
                        }
                    }
                    leftTip.isVisible = false;
                    rightTip.isVisible = false;
                }
                break;
        }

        lastDesiredTrack = car.desiredTrack.trackId;

        if(lastGear != car.carX.gear) {

            // lastGear starts at 0, so the first gear reading is not counted. The next four
            // changes push Shift1 and the following three event ids.
            if(gearsShift < 4 && lastGear > 0) {
                GameEvents.Push((GameEvents.Event)(GameEvents.Event.TutorialRace1Shift1 + gearsShift));
                gearsShift++;
            }

            lastGear = car.carX.gear;
            gearSwitchedElapsed = 0;

            rpmRedy = false;
            SetGearState(rpmRedy);
        }

        // rearrangeElapsed therefore measures the time since the car last shared the opponent's
        // lane.
        if(car.desiredTrack.trackId == opponent.desiredTrack.trackId) rearrangeElapsed = 0;

        rearrangeElapsed += Time.deltaTime;
        gearSwitchedElapsed += Time.deltaTime;

        bool needSlowDown;

        var showGreenZoneTip = greenZoneTip.isVisible && (greenZoneTipElapsed < greenZoneTipTimeout);

        // needSlowDown is assigned inside this expression: it is true when the gear hint is up and
        // no shift is under way.
        var needTimeScaleState = (needSlowDown = gearTip.isVisible && !car.carX.isShifting)
                                 || (nitroTip.isVisible) || (leftTip.isVisible) || (rightTip.isVisible);

        
        // The nitro event fires on the frame the nitro hint disappears.
        if(!nitroTip.isVisible && lastNeedNitro)
            GameEvents.Push(GameEvents.Event.TutorialRace1Nitro);

        lastNeedNitro = nitroTip.isVisible;

        if(nitroTip.isVisible && !race.enabledControls.Contains(Race.Controls.NITRO)) race.enabledControls.Add(Race.Controls.NITRO);

        if(needTimeScaleState) {
            var needAnim = pparams != null;

            if(needSlowDown) {
                var hiLo = carRpm.optimal - carRpm.greenZoneWidth;
                // The curve position follows rpm. With optimal 6000 and width 1000, hiLo is 5000,
                // and rpm 5250 gives clamp01(500/1000) = 0.5 of the curve duration.
                timeScaleElapsed = Mathf.Clamp01(2f * (carRpm.rpm - hiLo) / carRpm.greenZoneWidth) * hintTimeScale.Duration();
                needAnim &= carRpm.rpm > hiLo;
            } else timeScaleElapsed += Time.unscaledDeltaTime;

            if(needAnim) {
                if(!pparams.IsPlaying) pparams.Activate(true);

                // Elapsed time is doubled here, so the factor reaches 1 halfway through the curve.
                pparams.SetFactor(timeScaleElapsed / hintTimeScale.Duration() * 2f);
            } else if(pparams && pparams.IsPlaying) {
                pparams.PopParams(PostProcessor.instance);
            }

        } else if(!showGreenZoneTip) {
            // With no hint showing, this resets once: elapsed time goes to 0 and the post-process
            // params are popped.
            if(timeScaleElapsed > 0f) {
                timeScaleElapsed = 0f;
                if(pparams && pparams.IsPlaying) {
                    pparams.PopParams(PostProcessor.instance);
                }
            }
        }

        var timeScale = hintTimeScale.Evaluate(timeScaleElapsed);
        // Very small scales snap to exactly 0.
        if(timeScale < 0.001) timeScale = 0f;
        SloMoManager.Set(this, timeScale);

        if(opponent.carX.gear > maxAiGear) {
            // Steps the opponent down at most one gear per frame until it is at or below
            // maxAiGear.
            opponent.carX.GearDown();
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        // Clears this controller's slow-motion entry so the time scale does not stay lowered after
        // destruction.
        SloMoManager.Reset(this);
    }

    public override void Finished(bool success = true, float timeDelta = 0f) {
        base.Finished(success, timeDelta);
        NorviDexGameEvents.LogEvent(GameEvents.Event.TutorialRace1Finish, success);
    }
}
