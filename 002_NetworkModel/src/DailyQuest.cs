/*
 * Base daily quest component. It counts events in the profile's daily data under the GameObject's
 * name and pays its rewards once when the count reaches the target. Subclasses feed events through
 * AddNumberEvents and may override availability, counting and rewards. Each change is saved to the
 * profile immediately.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuest : MonoBehaviour
{
    public string questName;
    [Multiline]
    public string questDescription;
    [SerializeField]
    protected int _count;
    [SerializeField]
    private bool _isEnable = true;
    [HideInInspector]
    public ObscuredFloat addMoneyCommonPerCity;
    [HideInInspector]
    public List<Reward> __rewards;

    public bool isEnable
    {
        get { return _isEnable; }
    }

    public virtual int count
    {
        get { return _count; }
    }

    /// <summary>
    /// Builds a new list each call: the configured rewards plus one money reward scaled by the
    /// highest chapter. For example, 100 per city at max chapter 3 gives 300.
    /// </summary>
    public List<Reward> rewards
    {
        get
        {
            List<Reward> _rewards = new List<Reward>(__rewards);
            var r = new Reward(Reward.Type.Money);
            r.money = addMoneyCommonPerCity * Career.maxChapter;
            _rewards.Add(r);
            return _rewards;
        }
    }

    public virtual bool isAvailable
    {
        get { return true; }
    }

    /// <summary>
    /// The GameObject name is the key for both the counter and the reward flag, so two quests with
    /// the same name share progress.
    /// </summary>
    private string key
    {
        get { return name; }
    }

    private NetworkModel.DailyQuestData dailyQuestData
    {
        get
        {
            var _profile = Settings.Instance.profile;
            return _profile.CareerData.DailyQuest;
        }
    }

    protected void AddNumberEvents(int val)
    {
        // Checking quests first lets a daily rollover clear old counters before this increment is
        // added.
        DailyQuestManager.instance.CheckQuests();
        if (!dailyQuestData.Counters.ContainsKey(key))
        {
            dailyQuestData.Counters.Add(key, 0);
        }

        dailyQuestData.Counters[key] += val;
        Settings.Instance.SaveProfile();
    }

    public virtual int GetNumberEvents()
    {
        if (!dailyQuestData.Counters.ContainsKey(key))
        {
            return 0;
        }

        return (int)dailyQuestData.Counters[key];
    }

    public virtual bool IsCompleted()
    {
        return GetNumberEvents() >= count;
    }

    public virtual bool TookReward()
    {
        if (dailyQuestData.GiveReward.ContainsKey(key))
        {
            return dailyQuestData.GiveReward[key];
        }

        return false;
    }

    public virtual bool CanGiveReward()
    {
        if (TookReward())
            return false;

        return IsCompleted();
    }

    /// <summary>
    /// Applies rewards only if the quest is completed and not yet rewarded, then records the flag
    /// so later calls do nothing.
    /// </summary>
    public virtual void GiveReward()
    {
        if (CanGiveReward())
        {
            LevelData.ApplyRewards(rewards);

            if (dailyQuestData.GiveReward.ContainsKey(key))
            {
                dailyQuestData.GiveReward[key] = true;
            }
            else
            {
                dailyQuestData.GiveReward.Add(key, true);
            }
            Settings.Instance.SaveProfile();
        }
    }

    public virtual void ShowQuestOnMap()
    {
    }
}
