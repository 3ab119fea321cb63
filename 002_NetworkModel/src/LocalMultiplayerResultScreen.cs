/*
 * Result screen shown after each race of a local two-player series. Activate looks up both
 * players' stats in RaceStats by the names in Race.SplitPlayerNames. A side wins only with a
 * completed run and the fastest time among all completed runs. Each win adds to that side's
 * counter in SplitCarsTexturesHolder. The screen then shows each car's outcome and texture and
 * starts countdown timers that hide the Next button until the left timer ends. Leaving loads the
 * Garage scene. When the holder reports the series completed, the shared "Screen" value is first
 * set to the final result screen.
 */
using System;
using UnityEngine;

public class LocalMultiplayerResultScreen : IScreen
{
    [SerializeField]
    private CarTextureWinScreen carLeft;
    [SerializeField]
    private CarTextureWinScreen carRight;
    [Space(10)]
    [SerializeField]
    public UIButton nextBtn;
    [Space(10)]
    [SerializeField]
    private TimerContainer timerLeft;
    [SerializeField]
    private TimerContainer timerRight;
    [Space(10)]
    [SerializeField]
    private UILabel winsLeftTxt;
    [SerializeField]
    private UILabel winsRightTxt;
    [SerializeField]
    private UILabel loseLeftTxt;
    [SerializeField]
    private UILabel loseRightTxt;
    /// <summary>
    /// Passed to each timer's StartTimer as its duration.
    /// </summary>
    [SerializeField]
    private int timeout = 5;

    /// <summary>
    /// Raised only through the left timer's completion; the right timer has no callback.
    /// </summary>
    public event Action OnTimerComplete;

    private RaceStats raceStats { get { return RaceStats.Instance; } }

    private void Awake()
    {
        nextBtn.AddOnClick(new EventDelegate(LoadGarage));
    }

    public void LoadGarage()
    {
        // Replaces the top "Screen" entry in SharedData with the final result screen's name. Pop
        // comes before Push so the stack does not grow.
        if (SplitCarsTexturesHolder.Instance.isCompleted)
        {
            string lastScreen = ScreenController.GetName<LocalMultiplayerFinalResultScreen>();
            Settings.Instance.SharedData.Pop<string>("Screen");
            Settings.Instance.SharedData.Push<string>("Screen", lastScreen);
        }

        ActionButton.LoadScene("Garage", Settings.Instance.levelData, Settings.Instance.levelData.comicsOnLose);
    }

    /// <summary>
    /// Hides both timers, which brings back the Next button, before notifying listeners.
    /// </summary>
    private void TimerLeft_OnComplete()
    {
        ShowTimer(timerLeft, TimerLeft_OnComplete, false);
        ShowTimer(timerRight, null, false);
        if (OnTimerComplete != null)
            OnTimerComplete();
    }
    
    public override void Activate()
    {
        base.Activate();
        // Hides the HUD and the regular result screen if they exist, since they would overlap this
        // screen.
        HudParts hudParts = ScreenController.instance.GetScreen<HudParts>(false);
        if (hudParts)
            hudParts.gameObject.SetActive(false);
        ResultScreen resultScreen = ScreenController.instance.GetScreen<ResultScreen>(false);
        if (resultScreen)
            resultScreen.gameObject.SetActive(false);

        LevelData levelData = Settings.Instance.levelData;

        var statLeft = raceStats.GetCarStats(Race.SplitPlayerNames[0]);
        var statRight = raceStats.GetCarStats(Race.SplitPlayerNames[1]);

        // Each side is judged against every car in raceStats.stats, so both sides can lose. This
        // happens, for example, when neither finishes without crashing.
        bool leftWin = isWiner(statLeft, raceStats.stats);
        bool rightWin = isWiner(statRight, raceStats.stats);

        SplitCarsTexturesHolder.Instance.winsLeft += leftWin ? 1 : 0;
        SplitCarsTexturesHolder.Instance.winsRight += rightWin ? 1 : 0;

        SetStats(carLeft, statLeft, SplitCarsTexturesHolder.Instance.carTextureLeft, leftWin);
        SetStats(carRight, statRight, SplitCarsTexturesHolder.Instance.carTextureRight, rightWin);

        ShowTimer(timerLeft, TimerLeft_OnComplete, true);
        ShowTimer(timerRight, null, true);

        winsLeftTxt.text = SplitCarsTexturesHolder.Instance.winsLeft.ToString();
        winsRightTxt.text = SplitCarsTexturesHolder.Instance.winsRight.ToString();

        // Each lose label mirrors the opponent's win count. For example, with a score of 2 to 1,
        // loseLeftTxt shows 1.
        if (loseLeftTxt)
        {
            loseLeftTxt.text = winsRightTxt.text;
        }
        if (loseRightTxt)
        {
            loseRightTxt.text = winsLeftTxt.text;
        }
    }

	/// <summary>
	/// The Next button is hidden while a timer shows and restored when it hides. A missing timer
	/// leaves the button unchanged.
	/// </summary>
	private void ShowTimer(TimerContainer timer, Action onComplete, bool show)
	{
		if (timer)
		{
			timer.gameObject.SetActive(show);
			nextBtn.gameObject.SetActive(!show);
			if (show)
				timer.StartTimer(timeout, onComplete, true);
		}
	}

    private void SetStats(CarTextureWinScreen playerRecord, RaceStats.CarStats stats, Texture texture, bool win)
    {
        playerRecord.SetCarNameByID(stats.carName);
        playerRecord.SetRaceResult(GetRaceResultType(stats, win));
        playerRecord.SetTexture(texture);
    }

    /// <summary>
    /// Win takes priority. A loss shows as Crash when the car crashed and as Lose otherwise.
    /// </summary>
    public static CarTextureWinScreen.RaceResultType GetRaceResultType(RaceStats.CarStats stats, bool win)
    {
        if (win)
            return CarTextureWinScreen.RaceResultType.Win;

        // A loss is a crash if the car crashed, otherwise a plain loss.
        return stats.crashed ? CarTextureWinScreen.RaceResultType.Crash : CarTextureWinScreen.RaceResultType.Lose;
    }

    /// <summary>
    /// A run counts only when it did not crash and was marked successful.
    /// </summary>
    public static bool isCompleteRace(RaceStats.CarStats stats)
    {
        return !stats.crashed && stats.success;
    }

    /// <summary>
    /// Starts from stat and keeps any completed run with a strictly lower raceTime. A tie therefore
    /// leaves stat as best. The final check compares driver names, not references. For example,
    /// with completed times 10.2 and 9.8, only the 9.8 driver gets true.
    /// </summary>
    public static bool isBestTime(RaceStats.CarStats stat, System.Collections.Generic.Dictionary<CarDragRace, RaceStats.CarStats> stats)
    {
        if (!isCompleteRace(stat))
            return false;

        var bestStat = stat;
        foreach (RaceStats.CarStats s in stats.Values)
        {
            if (isCompleteRace(s) && s.raceTime < bestStat.raceTime)
                bestStat = s;
        }

        return bestStat.driverName == stat.driverName;
    }

    private bool isWiner(RaceStats.CarStats stat, System.Collections.Generic.Dictionary<CarDragRace, RaceStats.CarStats> stats)
    {
        return isCompleteRace(stat) && isBestTime(stat, stats);
    }
}
