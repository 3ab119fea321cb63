/*
 * Decides whether a championship announce popup is due and shows it. ShowEnumerator runs as a
 * coroutine. It checks availability, waits until the map screen is on top, and records the
 * announce in the saved championship result. It then pushes ChampionshipAnnounceScreen and waits
 * until the popup leaves the screen stack.
 */
using System.Collections;
using UnityEngine;

public static class ChampionshipAnnounceManager
{
    /// <summary>
    /// While this is true, the availability check returns false.
    /// </summary>
    public static bool isShowedChampionshipAnnounce = false;

    public static bool isAnounceChampionshipAvailable
    {
        get
        {
            if (LeaguesManager.featureEnabled)
            {
                return false;
            }
            
            var champResult = Championship.ChampionshipResult;
            var champ = Championship.Instance;

            // While a championship runs, the announce is due once per championship day. Before it
            // starts, the announce is due only if one has not already been shown before this
            // championship and WillBeAnnounced is false. Note that the getter itself resets
            // CurrentAnnounceDay in that case.
            if (champ.Started)
            {
                if (champResult.CurrentAnnounceDay == champ.Status.Day)
                {
                    return false;
                }
            }
            else
            {
                //reset current announce after end champ
                champResult.CurrentAnnounceDay = -1;

                if (champResult.IsShowedAnnounceBeforeChampionship || Championship.Instance.WillBeAnnounced)
                {
                    return false;
                }
            }

            return !ChampionshipAnnounceManager.isShowedChampionshipAnnounce;
        }
    }

    public static IEnumerator ShowEnumerator()
	{
		yield return Championship.WAIT_FOR_SECOND;

		var screenController = ScreenController.instance;
        var championship = Championship.Instance;
        var champResult = Championship.ChampionshipResult;

        if (isAnounceChampionshipAvailable)
        {
            // wait map screen
            while (!ScreenController.instance.IsTop<MapScreen>())
            {
                yield return Championship.WAIT_FOR_SECOND;
            }
            yield return Championship.WAIT_FOR_SECOND;

            yield return Championship.WAIT_FOR_SECOND;

            // The flags are set and the profile is saved before the popup is pushed. As a result,
            // a later availability check returns false even while the popup is still open.
            isShowedChampionshipAnnounce = true;
            champResult.IsShowedAnnounceBeforeChampionship = !championship.Started;
            champResult.CurrentAnnounceDay = championship.Status.Day;
            Settings.Instance.SaveProfile();
                

			yield return new WaitForSeconds(0.1f);
            
			screenController.PushPopup<ChampionshipAnnounceScreen>();

			while (screenController.ScreenInStack<ChampionshipAnnounceScreen>())
			{
				yield return Championship.WAIT_FOR_SECOND;
			}
		}
    }
}
