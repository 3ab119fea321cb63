/*
 * Persistent daily quest manager. It resets quest progress once 24 hours have passed since the
 * stored start time and switches each child quest on or off by availability. The start time is
 * kept in profile ticks. A new cycle begins today at the configured hours and minutes, and the
 * counters and reward flags are cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestManager : MonoBehaviour
{
    public static DailyQuestManager instance;
    [Header("Start new quests time")]
    public int hours;
    public int minutes;
    private DateTime startDate;

    public bool isAvailable
    {
        get { return TutorialPresentAfterFirstSlalomWithBlackMarket.isBlackMarketShowed ||
            CheatMenu.unlockAll; }
    }

    /// <summary>
    /// Time until one day after the current start. For example, with a start today at 04:00 and now
    /// 10:00, 18 hours remain.
    /// </summary>
    public TimeSpan leftTime
    {
        get
        {
            var t = startDate.AddDays(1) - UnbiasedTime.Instance.Now();
            return t;
        }
    }

    public List<DailyQuest> quests
    {
        get { return new List<DailyQuest>(GetComponentsInChildren<DailyQuest>()); }
    }

    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        instance = this;
        CheckQuests();
    }

    public void CheckQuests()
    {
        var _now = UnbiasedTime.Instance.Now();
        var _profile = Settings.Instance.profile;
        var dailyData = _profile.CareerData.DailyQuest;
        // Stored ticks of 0 give the earliest DateTime, so the first check always starts a new
        // cycle.
        startDate = new DateTime(dailyData.StartQuestsDate);
        if ((_now - startDate).TotalHours >= 24.0)
        {
            startDate = new DateTime(_now.Year, _now.Month, _now.Day, hours, minutes, 0);
            dailyData.StartQuestsDate = startDate.Ticks;
            dailyData.Counters.Clear();
            dailyData.GiveReward.Clear();
            Settings.Instance.SaveProfile();
        }
        // Includes inactive children so that quests switched off earlier can be switched on again;
        // only the quests list and GetQuest stick to active ones.
        var list = GetComponentsInChildren<DailyQuest>(true);
        foreach (var daily in list)
        {
            daily.gameObject.SetActive(isAvailable && daily.isAvailable && daily.isEnable);
        }
    }

    public DailyQuest GetQuest(string questName)
    {
        return quests.Find(a => a.name == questName);
    }
}
