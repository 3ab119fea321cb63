using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's countdowns by event. Each timer reads its end from the profile (daily race end,
/// online ladder day, workshop job, boss cooldown) or from Start; value counts down by the device clock and
/// onlineValue by the unbiased (server-based) clock, and only the latter completes a timer.
/// </summary>
public class TimerEventsContainer : MonoBehaviour
{
    public class TimerAction
    {
        readonly TimerEvents type;
        long endUtcTicks;
        bool hasEnd;

        public TimerAction(TimerEvents type)
        {
            this.type = type;
        }

        public bool completed { get; private set; }

        /// <summary>Seconds left by the device clock.</summary>
        public float value
        {
            get { return hasEnd ? (float)TimeSpan.FromTicks(endUtcTicks - DateTime.UtcNow.Ticks).TotalSeconds : 0f; }
        }

        /// <summary>Seconds left by the unbiased clock.</summary>
        public float onlineValue
        {
            get { return hasEnd ? (float)TimeSpan.FromTicks(endUtcTicks - UnbiasedTime.Instance.Now().ToUniversalTime().Ticks).TotalSeconds : 0f; }
        }

        void SetEnd(long utcTicks)
        {
            endUtcTicks = utcTicks;
            hasEnd = true;
            completed = false;
        }

        public void Start(long durationSeconds)
        {
            SetEnd(UnbiasedTime.Instance.Now().ToUniversalTime().Ticks + TimeSpan.FromSeconds(durationSeconds).Ticks);
        }

        public void SetTime(float secondsLeft)
        {
            SetEnd(UnbiasedTime.Instance.Now().ToUniversalTime().Ticks + TimeSpan.FromSeconds(secondsLeft).Ticks);
        }

        /// <summary>Reads the timer's end again from the profile.</summary>
        public void Init()
        {
            var settings = Settings.Instance;
            if (settings == null || settings.profile == null || settings.profile.ProgressEvents == null)
                return;
            var events = settings.profile.ProgressEvents;
            switch (type)
            {
                case TimerEvents.DailyRace:
                    if (events.DailyRace != null && events.DailyRace.LastDailyRaceEnd > 0)
                        SetEnd(events.DailyRace.LastDailyRaceEnd);
                    break;
                case TimerEvents.OnlineLadder:
                    if (events.OnlineLadder != null && events.OnlineLadder.Timer != null)
                    {
                        var start = new DateTime(events.OnlineLadder.Timer.StartTime, DateTimeKind.Local).ToUniversalTime();
                        SetEnd(start.Ticks + TimeSpan.FromSeconds(events.OnlineLadder.Timer.Duration).Ticks);
                    }
                    break;
                case TimerEvents.BossRace:
                    long bossEnd;
                    if (long.TryParse(settings.profile.GetInfo(Settings.bossRaceEndKey), out bossEnd))
                        SetEnd(bossEnd);
                    break;
                case TimerEvents.WorkshopProgress:
                    if (events.Workshop != null && events.Workshop.DoneTime > 0)
                        SetEnd(DateTimeExtensions.FromUnixTimeStampSeconds(events.Workshop.DoneTime).ToUniversalTime().Ticks);
                    break;
            }
            Check();
        }

        /// <summary>Completes the timer once the unbiased clock has passed its end (or it has none).</summary>
        public void Check()
        {
            if (!hasEnd || onlineValue <= 0f)
                completed = true;
        }

        /// <summary>Checks early when the device clock says less than a minute is left.</summary>
        public void PreemptiveCheck()
        {
            if (value < 60f)
                Check();
        }
    }

    static readonly Dictionary<TimerEvents, TimerAction> timers = new Dictionary<TimerEvents, TimerAction>();

    public static TimerAction Get(TimerEvents type)
    {
        TimerAction timer;
        if (!timers.TryGetValue(type, out timer))
        {
            timers[type] = timer = new TimerAction(type);
            timer.Init();
        }
        return timer;
    }

    /// <summary>Re-reads every timer after the global clock was reset.</summary>
    public static void ReInit()
    {
        foreach (var timer in timers.Values)
            timer.Init();
    }

    void Update()
    {
        foreach (var timer in timers.Values)
            if (!timer.completed)
                timer.PreemptiveCheck();
    }
}
