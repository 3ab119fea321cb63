/*
 * Meta-quest that completes when every other active quest under the manager is completed. On
 * reward it also grants one platinum crate and opens the black market screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestCompletedAll : DailyQuest
{
    public DailyQuestCompletedAll()
    {
    }

    public List<DailyQuest> allQuests
    {
        // The manager returns a new list on each call, so removing this quest changes only the
        // copy. Only active quests are included.
        get
        {
            var _quests = DailyQuestManager.instance.quests;
            _quests.Remove(this);
            return _quests;
        }
    }

    public override int count
    {
        get { return allQuests.Count; }
    }

    public override bool isAvailable
    {
        get { return count > 0; }
    }

    public override int GetNumberEvents()
    {
        int completed = 0;
        foreach (DailyQuest q in allQuests)
        {
            if (q.IsCompleted())
            {
                completed++;
            }
        }

        return completed;
    }

    /// <summary>
    /// With no other active quests, count is 0; this guard stops 0 &gt;= 0 from counting as
    /// complete.
    /// </summary>
    public override bool IsCompleted()
    {
        if (!isAvailable)
            return false;

        return GetNumberEvents() >= count;
    }

    public override void GiveReward()
    {
        if (CanGiveReward())
        {
            base.GiveReward();
            var _profile = Settings.Instance.profile;
            _profile.CareerData.DailyQuest.PlatinumCrates = 1;

            Settings.Instance.SaveProfile();

            ScreenController.instance.PushScreen<BlackMarketScreen>(true, true);
        }
    }
}
