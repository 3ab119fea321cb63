
/// <summary>
/// Shows the reaction-time tip after a lost launch race in a tournament when the player's reaction
/// time exceeds the first opponent's. It checks each result screen until the tip is recorded. A
/// tournament with freeRestart of zero instead marks the tip shown and ends the coroutine.
/// </summary>
public class TutorialReactionTime : TutorialBase
{
    protected override System.Collections.IEnumerator Activate()
    {
        while (!TipWasShowed(MenuTips.TipType.ReactionTime))
        {
            yield return StartCoroutine(WaitForScreen<ResultScreen>());

            var screen = ScreenController.instance.GetScreen<ResultScreen>(true);
            if (!screen.raceResult && screen.activated && screen.isLaunch && Tournament.current)
            {
                if (Tournament.current && Tournament.current.tournamentData.freeRestart == 0)
                {
                    MenuTips.MarkAsShown(MenuTips.TipType.ReactionTime);
                    yield break;
                }

                var raceState = RaceStats.Instance;
                var player = raceState.GetCarStats("player");
                var opponent = raceState.GetCarStats("opponent1");

                if (player.reactionTime > opponent.reactionTime)
                {
                    MenuTips.ShowMenuTip(MenuTips.TipType.ReactionTime);
                    ScreenInputSupport.SetInput(screen, true);
                }
            }
            yield return null;
        }
    }
}
