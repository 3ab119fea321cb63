/*
 * Repeats a wheel-heating hint on drag races outside tournaments until the profile records
 * adviceNum successful burnouts. Each pass waits for the Welcome stage and for loading to end,
 * shows the tip, and waits for the race stage. It then counts a success if the player car's
 * wheelTerm has reached minTerm. A success adds a WheelBurned entry to TipsShowed and saves the
 * profile, so the count persists.
 */
using UnityEngine;

public class TutorialBurnout : TutorialBase
{
    public float minTerm = 0.5f;
    public int adviceNum = 2;

    protected override System.Collections.IEnumerator Activate()
    {
        // Starts from the saved count; e.g. adviceNum 2 with one saved entry needs one more
        // success.
        var wheelsWereBurned = TipShowedCount(wheelBurned);

        var waitForSeconds1 = new WaitForSeconds(1);
        while (wheelsWereBurned < adviceNum)
        {
            yield return StartCoroutine(WaitForStage<Welcome>());
            while (LoadingScreen.loadingInProgress)
                yield return null;
            if (Settings.Instance.levelData && Settings.Instance.levelData.raceType == LevelData.RaceType.Drag &&
                Tournament.current == null)
            {
                var tipMenu = MenuTips.ShowMenuTip(MenuTips.TipType.WheelHeating);
                var hud = ScreenController.instance.GetScreen<HudParts>();
                hud.GetComponent<ScreenController.ScreenInput>().inputAccept = true;
                GameEvents.Push(GameEvents.Event.TutorialBurnoutHint);
                yield return StartCoroutine(WaitForStage<RaceStage>());
                if (tipMenu)
                    ScreenController.instance.RemoveScreenFromStack(tipMenu.name);

                CarDragRace playerCar = CarDragRace.holder.Resolve("player");
                if (playerCar)
                {
                    FakeCarPhysic c = playerCar.GetComponent<FakeCarPhysic>();
                    if (c && c.wheelTerm >= minTerm)
                    {
                        Settings.Instance.profile.CareerData.TipsShowed.Add(wheelBurned);
                        Settings.Instance.SaveProfile();
                        wheelsWereBurned++;
                        GameEvents.Push(GameEvents.Event.TutorialBurnoutSuccess);
                    }
                }
            }
            else
            {
                // Any other level only waits a second before checking again.
                yield return waitForSeconds1;
            }
        }
    }

    private static string wheelBurned = "WheelBurned";
}
