/*
 * Runs three independent launch-start tutorials side by side, each in its own coroutine started by
 * Activate, which then returns at once. Each loop continues while its tip's shown count is below
 * two and acts only when the current level's start type is Launch. The first tip appears after the
 * welcome flyover, the second during the countdown with a colour-shifting arrow, and the third
 * once the race stage begins. Each dims the HUD through ActivateHUD and removes its tip screen
 * when its phase ends.
 */
using UnityEngine;

public class TutorialLaunch : TutorialBase
{
    public PostProcessorParams blackWhitePostProcess;
    public System.Collections.Generic.List<Color> launchArrowColors = new System.Collections.Generic.List<Color>();


    /// <summary>
    /// Tracks only the start tip; the countdown and press tips check their own counts in their
    /// loops.
    /// </summary>
    public static bool TipNotCompleted()
    {
        return TipShowedCount(MenuTips.TipType.LaunchButtonStart) < 2;
    }

    protected override System.Collections.IEnumerator Activate()
    {
        StartCoroutine(LaunchButtonTutorial_1());
        StartCoroutine(LaunchButtonTutorial_2());
        StartCoroutine(LaunchButtonTutorial_3());
        yield break;
    }

    System.Collections.IEnumerator LaunchButtonTutorial_1()
    {
        while (TipNotCompleted())
        {
            yield return StartCoroutine(WaitForStage<Welcome>());

            // Waits out any loading in progress before reading the level's start type and race
            // objects.
            while (LoadingScreen.loadingInProgress)
            {
                yield return null;
            }

            //define if this is launch race
            var isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
            if (isLaunchRace)
            {
                var race = Race.Instance;
                race.TutorUndergroundLaunch = true;
                // All controls are cleared during the flyover; only gas is added back once the tip
                // is up.
                race.enabledControls.Clear();
                var welcomeStage = StagesManager.CurrentStages().Find(st => st is Welcome) as Welcome;
                // The first follower of the welcome stage carries the flyover camera, and the tip
                // is held back until its flight finishes.
                var camera = welcomeStage.StageFollower(0).GetComponent<CutSceneCameraFlyover>();
                while (!camera.isFinished())
                {
                    yield return null;
                }

                var tips = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonStart);
                ActivateHUD(false);
                blackWhitePostProcess.PushParams(PostProcessor.instance);
                
                 race.enabledControls.Add(Race.Controls.GAS);

                yield return StartCoroutine(WaitForNotStage<Welcome>());

                // Once the welcome stage has ended, the black-and-white push is undone and the tip
                // screen removed; the HUD comes back a frame later.
                blackWhitePostProcess.PopParams(PostProcessor.instance);
                ScreenController.instance.RemoveScreenFromStack(tips.name);
                yield return null;
                ActivateHUD(true);
            }
        }

    }
    System.Collections.IEnumerator LaunchButtonTutorial_2()
    {
        while (TipShowedCount(MenuTips.TipType.LaunchButtonCountDown) < 2)
        {
            yield return StartCoroutine(WaitForStage<Welcome>());

            yield return StartCoroutine(WaitForStage<Countdown>());

            var isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
            if (isLaunchRace)
            {
                var tips = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonCountDown);
                ActivateHUD(false);
                var tipArrow = tips.transform.Find("Camera/All/LaunchButtonCountDown/Container/arrow_anim/arrow");
                var race = Race.Instance;
                var countdown = StagesManager.CurrentStages().Find(st => st is Countdown) as Countdown;
                // Runs every frame of the countdown, and the launch control is removed on each
                // frame so it stays unavailable until the counter reaches zero.
                while (countdown.Counter > 0)
                {
                    if (tipArrow && launchArrowColors.Count > 0)
                    {
                        // t falls from 1 to 0 as the countdown runs; with 4 colors, t of 0.5 gives
                        // Lerp 2, index 2. At t of 1 the index is held at the last
                        // color.
                        float t = countdown.Counter / countdown.counerInitialValue;
                        int idx = Mathf.Min(Mathf.FloorToInt(Mathf.Lerp(0, launchArrowColors.Count, t)), launchArrowColors.Count - 1);
                        var color = launchArrowColors[idx];
                        tipArrow.GetComponent<AnimatedColor>().color = color;                       
                    }

                    race.enabledControls.Remove(Race.Controls.LAUNCH);
                    yield return null;
                }
                ScreenController.instance.RemoveScreenFromStack(tips.name);
                ActivateHUD(true);
            }
        }
    }
    System.Collections.IEnumerator LaunchButtonTutorial_3()
    {
        while (TipShowedCount(MenuTips.TipType.LaunchButtonPress) < 2)
        {
            yield return StartCoroutine(WaitForStage<Welcome>());

            yield return StartCoroutine(WaitForStage<RaceStage>());

            var isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
            if (isLaunchRace)
            {
                var tips = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonPress);
                ActivateHUD(false);
                blackWhitePostProcess.PushParams(PostProcessor.instance);
                // The half-second wait comes before slow motion is set to zero. The post process
                // and slow motion are reset only after the player car leaves its start state.
                yield return new WaitForSeconds(0.5f);
                SloMoManager.Set(this, 0f, false);
                CarDragRace car = CarDragRace.holder.Resolve("player");
                while (car.onStart)
                {
                    yield return null;
                }
                blackWhitePostProcess.PopParams(PostProcessor.instance);
                SloMoManager.Reset(this, false);

                ScreenController.instance.RemoveScreenFromStack(tips.name);
                ActivateHUD(true);
            }
        }
    }
    /// <summary>
    /// Toggles the info desk back button and the HUD pause together. HUD input stays accepted
    /// either way, and the HUD part is skipped if that screen is absent.
    /// </summary>
    private void ActivateHUD(bool activate)
    {
        CarInfoDesk.Instance.backButtonEnable = activate;
        CarInfoDesk.Instance.UpdateBackBtnGroup();
        var hudParts = ScreenController.instance.GetScreen<HudParts>(false);

        if (hudParts)
        {
            hudParts.input.inputAccept = true;
            hudParts.ActivatePause(activate);
        }
    }

}
