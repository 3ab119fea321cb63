/*
 * Decides after each race whether to ask the player to rate the game, and handles the popup's
 * buttons. CheckAndShow counts wins in the saved career data and shows the popup when a threshold
 * is reached. The caller's continuation runs immediately when no popup is shown, and otherwise
 * only from the Later button. The Rate button marks the game as rated once an internet check
 * passes, then opens the store page for the app's package.
 */
using UnityEngine;

using System;
using NetworkModel;

public class RateUsPopup : IScreen {
    /// <summary>
    /// Thresholds read by CheckAndShow: the first popup comes after 8 counted wins, the second
    /// after 7 more, and later ones after 10 wins once 24 hours have passed since the last popup.
    /// </summary>
    public static int hoursBeforeNextPopup = 24;
    public static int firstMessageWins = 8;
    public static int secondMessageWins = 7;
    public static int nextMessageEveryWins = 10;

	public UIButton rateButton;
	public UIButton laterButton;
    public Action cancelCallback;

	void Awake()
	{
		rateButton.AddOnClick(new EventDelegate(OnRateClick));
		laterButton.AddOnClick(new EventDelegate(OnLaterClick));
	}

	void OnRateClick()
	{
        // The rated flag is saved only if the connectivity check succeeds, while the store page
        // opens and the popup closes regardless.
        NetworkHelper.InternetCheck(result =>
        {
            if (result)
            {
                Settings.Instance.profile.CareerData.GameWasRated = true;
                Settings.Instance.SaveProfile();
            }
        });

        OpenAppMarket();

		ScreenController.instance.PopScreen(1u);
	}

	public static void OpenAppMarket()
	{
		// Reads the running activity's package name through the Android Java bridge, so this works
		// only on Android.
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
		string package = currentActivity.Call<string>("getPackageName"); 
		Application.OpenURL(string.Format("market://details?id={0}", package));
	}

	void OnLaterClick()
	{
		ScreenController.instance.PopScreen(1u);

        if (cancelCallback != null)
        {
            cancelCallback();
        }
	}

    /// <summary>
    /// TV builds, tournaments, already-rated games and losses skip the popup. For example, a win
    /// with the counter at 7 and no popup shown yet raises it to 8 and shows the first popup.
    /// </summary>
    public static void CheckAndShow(bool playerWon, Action nextAction)
    {
        if (Settings.TvVersion || Tournament.current != null)
        {
            nextAction();
            return;
        }

        var careerData = Settings.Instance.profile.CareerData;

        if (careerData.GameWasRated || !playerWon)
        {
            nextAction();
            return;
        }

        careerData.RateUsWinCounter += 1;

        // при первых показах мы не будем обращаться к времени из-за накладных расходов на get запрос
        int hoursPassed = hoursBeforeNextPopup;

        // With no saved timestamp, hoursPassed stays at the 24-hour limit, so the time clause
        // never blocks. Otherwise it holds the whole hours since the stored time.
        string rateUsTimestamp = careerData.RateUsTimestamp;

        if (rateUsTimestamp != null && rateUsTimestamp != string.Empty)
        {
            var tsDate = DateTime.Parse(rateUsTimestamp);

            hoursPassed = (int)UnbiasedTime.Instance.Now().Subtract(tsDate).TotalHours;
        }

        bool showRateUsPopup =
            (careerData.RateUsWinCounter >= firstMessageWins && careerData.RateUsPopupCounter == 0) || 
            (careerData.RateUsWinCounter >= secondMessageWins && careerData.RateUsPopupCounter == 1) || 
            (careerData.RateUsWinCounter >= nextMessageEveryWins && hoursPassed >= hoursBeforeNextPopup);

        // The popup also needs internet reachability. nextAction becomes the Later callback, and
        // the win counter resets so the next threshold counts from zero.
        if (showRateUsPopup && NetworkHelper.internetReachability)
        {
            var newDidLoseWindow = ScreenController.instance.PushScreen<RateUsPopup>(false, true);
            newDidLoseWindow.cancelCallback = nextAction;
            careerData.RateUsPopupCounter += 1;
            careerData.RateUsWinCounter = 0;
            careerData.RateUsTimestamp = UnbiasedTime.Instance.Now().ToString();
            Settings.Instance.SaveProfile();
        }
        else
        {
            // Saves the incremented win counter even when no popup appears.
            Settings.Instance.SaveProfile();

            if (nextAction != null)
            {
                nextAction();
            }
        }
    }
}
