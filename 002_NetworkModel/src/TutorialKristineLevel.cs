/*
 * Shows the result-screen upgrade tip after a race in one of the listed levels, or once any listed
 * level is complete. Each loop waits for the result screen and decides whether to show upgrades.
 * It then waits for the screen to activate and, on a won race, locks input, shows the tip and
 * enables the upgrade button. Finally it waits for a different screen before checking again.
 */
using System.Linq;
using UnityEngine;

public class TutorialKristineLevel : TutorialBase
{
    public System.Collections.Generic.List<LevelData> levels;

    protected override System.Collections.IEnumerator Activate()
    {
        // Names are gathered once up front so each pass can match the current level by name.
        var levelNames = new System.Collections.Generic.List<string>();
        foreach (var lvl in levels) levelNames.Add(lvl.name);

        while ( !TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton))
        {
            yield return StartCoroutine(WaitForScreen<ResultScreen>());
            var showUpgrades = (Settings.Instance.levelData != null && levelNames.Contains(Settings.Instance.levelData.name));
            if (!showUpgrades)
            {
                for (int i = 0; i < levelNames.Count; i++)
                {
                    if (LevelsSequence.LevelIsComplete(levelNames[i]))
                    {
                        showUpgrades = true;
                        break;
                    }
                }
            }

            if (showUpgrades)
            {
                var resultScreen = ScreenController.instance.GetScreen<ResultScreen>(true);
                while (IsScreen<ResultScreen>() && !resultScreen.activated)
                {
                    yield return null;
                }
                if (IsScreen<ResultScreen>())
                {
                    // A lost race leaves the upgrade button disabled and the tip unshown, so the
                    // outer loop tries again after the next result screen.
                    resultScreen.enableUpgradeButton = resultScreen.raceResult;
                    if (resultScreen.raceResult) // show upgrade tip only on race won complete
                    {
                        while (!resultScreen.activated)
                        {
                            yield return null;
                        }

                        ScreenInputSupport.SetInput(resultScreen, false);

                        yield return new WaitForSeconds(0.3f);

                        MenuTips.ShowMenuTip(MenuTips.TipType.ResultScreenUpgradeButton);
                        ScreenInputSupport.SetInput(resultScreen, false);

                        resultScreen.enableUpgradeButton = true;
                        if (Settings.TvVersion)
                            yield return StartCoroutine(SelectControlOnScreenTVOS(resultScreen, resultScreen.buttonUpgrade.gameObject));

                        GSGroupGameEvents.LogEvent("UpgradeTutorStep1", true);

                    }
                }
            }
            yield return StartCoroutine(WaitForAnotherScreen<ResultScreen>());
        }
    }
}
