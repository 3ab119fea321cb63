/*
 * Daily-race pin that shows a countdown to the stored race end and resets the daily race when
 * needed. Reading isAvailable has a side effect: the first time the chapter is available it marks
 * the race activated and calls ResetDailyRace, so any reader, including base OnEnable, can trigger
 * it. OnEnable also resets with the timer once every element has been played.
 */
using System;
using System.Linq;
using UnityEngine;

public class MapPinDailyRace : MapPin
{
    public UILabel timeLabelHours;
    public UILabel timeLabelMin;
    public UILabel timeLabelSec;

    public GameObject timerGroup;

    /// <summary>
    /// Locked whenever the settings report the daily race as inactive.
    /// </summary>
    public override bool isLocked { get { return !Settings.Instance.IsDailyRaceActive(); } }
	public override bool isAvailable { get
	{
		bool available = base.isAvailable;

		NetworkModel.DailyRace daily = Settings.Instance.profile.ProgressEvents.DailyRace;

		if (available && !daily.Activated)
		{
			Settings.Instance.profile.ProgressEvents.DailyRace.Activated = true;
			NotificationEventsRunner.ResetDailyRace();
		}

		return available;
	}}
	

    protected override void OnEnable()
    {
        base.OnEnable();

        NetworkModel.DailyRace daily = Settings.Instance.profile.ProgressEvents.DailyRace;

        // All() on an empty element list is true, so a race with no elements also triggers the
        // reset.
        bool allPassed = daily.Elements.All(x => x.Played);

        if (allPassed)
            NotificationEventsRunner.ResetDailyRace(resetTimer: true);
    }

    void Update()
    {
        // LastDailyRaceEnd is compared in UTC ticks against the unbiased clock.
        long timeDifferenceInTicks = Settings.Instance.profile.ProgressEvents.DailyRace.LastDailyRaceEnd - UnbiasedTime.Instance.Now().ToUniversalTime().Ticks;

        if (timeDifferenceInTicks > 0)
        {
            timerGroup.SetActive(true);

            TimeSpan timeSpan = TimeSpan.FromTicks(timeDifferenceInTicks);

            // Hours use TotalHours, so 26 h 5 min 9 s shows as 26:05:09 rather than wrapping at
            // 24.
            timeLabelHours.text = ((int)timeSpan.TotalHours).ToString("D2");
            timeLabelMin.text = timeSpan.Minutes.ToString("D2");
            timeLabelSec.text = timeSpan.Seconds.ToString("D2");
        }
        else
        {
            timerGroup.SetActive(false);
        }
    }
}
