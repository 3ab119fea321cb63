/*
 * Provides two coroutines for championship results. The first waits, pushes the championship end
 * screen unless that screen is invalid or an underground prize screen is already in the stack,
 * then keeps running until the end screen leaves the stack. The second requests start-of-session
 * extra bonuses at most once and credits each one to the player's money.
 */
using System.Collections;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;

public static class ChampionshipPrizeManager
{
    public static IEnumerator ShowChampPrizeScreenEnumerator()
    {
        yield return Championship.WAIT_FOR_SECOND;
        var screenController = ScreenController.instance;
		if (!GSChampionshipEndScreen.isValid || screenController.ScreenInStack<UndergroundPrizeScreen>()) yield break;
        yield return new WaitForSeconds(0.5f);
        screenController.PushScreen<GSChampionshipEndScreen>(true);
        
        // Polling keeps the coroutine alive while the screen is open, so a caller that yields on
        // it resumes only after the screen is closed.
        while (screenController.ScreenInStack<GSChampionshipEndScreen>())
        {
            yield return Championship.WAIT_FOR_SECOND;
        }
    }

    public static IEnumerator CheckExtraBonusEnumerator()
    {
        // The static flag is set before the wait, so a second call made during the wait also exits
        // and the request is sent once.
        if (isSendOnThisRun)
            yield break;
        isSendOnThisRun = true;
        yield return Championship.WAIT_FOR_SECOND;
        Championship.Instance.GetExtraBonusInfo(onGetExtraBonusInfo);
    }

    private static void onGetExtraBonusInfo(GetExtraBonusOnStartResponse respone)
    {
        if (respone != null && respone.BonusList != null)
        {
            for (int i = 0; i < respone.BonusList.Count; i++)
            {
                var bonus = respone.BonusList[i];
                // Each bonus becomes one Money value of cash and gold that is added on its own; a
                // null response or a null list adds nothing.
                var result = new Money(bonus.Cash, bonus.Gold);
                Money.AddIt(result);
            }
        }
    }

    /// <summary>
    /// Nothing shown here resets it, so it stays set for as long as the static class lives.
    /// </summary>
    private static bool isSendOnThisRun = false;
}
