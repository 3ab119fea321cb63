/*
 * Grades a drag-race launch. During warm-up, a coroutine adds a score each frame based on the RPM
 * shift grade. At race start, a positive score or an earlier GoodLaunch or PerfectLaunch stage
 * event counts as a good start. After timeout seconds, a good start pushes launchEvt with the
 * launch grade, and a bad one pushes badLaunchEvt. If restartOnBadLaunch is set, a bad start also
 * plays a slow-motion and post-process effect and then reloads the current level.
 */
using System.Collections;

using UnityEngine;

public class StartCheck : CarController {
    public float timeout = 2f;
    public float goodZoneFactor = 0.8f;
    public float perfZoneFactor = 1.5f;
    /// <summary>
    /// Negative by default, so time spent outside both zones lowers the accumulated score.
    /// </summary>
    public float outOfZoneFactor = -1f;
    public LevelData.Comics onStartFail;
    public PostProcessorParams onBadStart;
    public AnimationCurve timeScale;
    public bool restartOnBadLaunch;

    public GameEvents.Event badLaunchEvt = GameEvents.Event.Last;
    public GameEvents.Event launchEvt = GameEvents.Event.Last;

    private CarRpmInterpolator carRpm;
    private HudTip gasTip;
    private float accum;

    private bool goodStart;

    private bool inited;
    private bool warmUp;
    private CarRpmInterpolator.ExtGrade launchGrade;

    private void InitCtrl() {
        if(inited) return;

        inited = true;

        gasTip = HudTip.GetTip(HudTip.TipType.PressStartHand, 0);
        goodStart = false;

        // Both launch stage events route to the same processor, which only sets goodStart.
        StagesManager.SetupProcessor(LaunchProcessor, StageBase.StageEvent.GoodLaunch);
        StagesManager.SetupProcessor(LaunchProcessor, StageBase.StageEvent.PerfectLaunch);

        StagesManager.SetupProcessor(FlyOverEnd, StageBase.StageEvent.StartFlyOverEnd);
    }

    public override void SetActive(bool state) {
        base.SetActive(state);
        if(state) {
            InitCtrl();
        }
        // Leaving the active state after warm-up stores the launch grade before warmUp is cleared;
        // OnRaceStart and OnRaceStartCheck report this stored grade.
        if(!state && warmUp) {
            launchGrade = carRpm.GetActionGrade();
        }
        warmUp = false;
    }

    public override void OnWarmUp() {
        base.OnWarmUp();
        gasTip.Show();

        accum = 0f;

        carRpm = car.rpmInterpolator;
        StartCoroutine(CheckRpm());
        warmUp = true;
    }

    public override void OnRaceStart() {
        base.OnRaceStart();
        gasTip.Hide();
        carRpm = null;
        // goodStart may already be true from a launch stage event; otherwise the score decides.
        // For example, 1 s in the perfect zone (+1.5) then 1 s outside (-1) leaves 0.5, which
        // counts as a good start.
        if(!goodStart) {
            goodStart = accum > 0f;
            StartCoroutine(OnRaceStartCheck());
        } else {
            GameEvents.Push(launchEvt, "LaunchResult", launchGrade.ToString());
        }
    }

    private IEnumerator CheckRpm() {
        // Runs once per frame only while car.onStart holds, weighting each frame by its length.
        while(car.onStart) {
            var factor = outOfZoneFactor;

            switch(carRpm.UpdateAndGetShiftGrade()) {
                case Grade.PERFECT:
                    factor = perfZoneFactor;
                    break;
                case Grade.GOOD:
                    factor = goodZoneFactor;
                    break;
            }
            accum += factor * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator OnRaceStartCheck() {
        // The verdict waits timeout seconds of scaled time after the race starts.
        yield return new WaitForSeconds(timeout);

        if(goodStart) {
            GameEvents.Push(launchEvt, "LaunchResult", launchGrade.ToString());
            yield break;
        }

        GameEvents.Push(badLaunchEvt);

        if(restartOnBadLaunch) {
            onBadStart.Activate(true, 0f, false, 0);

            var follower = FixedCamera.holder.Resolve("player");
            if(follower) follower.enabled = false;

            var timer = 0f;

            var duration = timeScale.Duration();
            // Timed with unscaled delta because the loop itself lowers the time scale through
            // SloMoManager.
            while(timer < duration) {
                yield return null;
                timer += Time.unscaledDeltaTime;

                SloMoManager.Set(this, timeScale.Evaluate(timer));

                // The factor is normalised by timeout, not by the curve's duration, so it reaches
                // 1 once timer reaches timeout.
                onBadStart.SetFactor(Mathf.Clamp01(timer / timeout));
            }

            ActionButton.LoadScene(Settings.Instance.levelData.sceneName, Settings.Instance.levelData, onStartFail);
        }
    }

    bool FlyOverEnd(CarDragRace car, StageBase.StageEvent sevent) {
        gasTip.Show();
        return false;
    }
    bool LaunchProcessor(CarDragRace car, StageBase.StageEvent sevent) {
        goodStart = true;
        return false;
    }
}
