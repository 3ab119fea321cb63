/*
 * One row in the daily quest list. Setup stores the quest's name and fills labels, icons and
 * reward markers from a DailyQuest. Each button looks the quest up again by that name through
 * DailyQuestManager, so Setup must run before either is clicked. The quest button closes the top
 * screen and shows the quest on the map. The reward button claims the reward, refreshes the row's
 * buttons and, if any reward is an upgrade card, opens the black market reward screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestRecord: MonoBehaviour
{
    [Serializable]
    public class Icon
    {
        public GameObject icon;
        public string questName;
    }

    public UILabel descriptionLabel;
    public UILabel progressLabel;
    public UILabel moneyLabel;
    public UISprite uncommonPartSprite;
    public UISprite streetPartSprite;
    public UIButton questButton;
    public UIButton getRewardButton;
    public UISprite okSprite;
    /// <summary>
    /// Each entry pairs an icon object with a quest name; Setup activates only the entries whose
    /// name equals the quest's name.
    /// </summary>
    public List<Icon> icons = new List<Icon>();

    private string questName;

    private void Awake()
    {
        questButton.onClick.Add(new EventDelegate(ShowQuest));
        getRewardButton.onClick.Add(new EventDelegate(GiveReward));
    }

    private void ShowQuest()
    {
        var quest = DailyQuestManager.instance.GetQuest(questName);
        if (quest)
        {
            ScreenController.instance.PopScreen(1);
            quest.ShowQuestOnMap();
        }
    }

    private void GiveReward()
    {
        var quest = DailyQuestManager.instance.GetQuest(questName);
        if (quest)
        {
            quest.GiveReward();
            RepaintButtons(quest);
            if (quest.rewards.Find(a => a.IsUpgradeCard) != null)
            {
                var blackMarket = ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
                blackMarket.SetQuestReward(quest);
            }
        }
    }

    public void Setup(DailyQuest quest)
    {
        questName = quest.name;

        foreach (var icon in icons)
        {
            icon.icon.SetActive(questName == icon.questName);
        }

        descriptionLabel.text = quest.questDescription;
        // Progress is capped at the target count, so a quest needing 5 events that has seen 7
        // reads 5/5.
        progressLabel.text = string.Format("{0}/{1}", Mathf.Min(quest.GetNumberEvents(), quest.count), quest.count);

        var moneyRewards = quest.rewards.FindAll(a => a.type == Reward.Type.Money);
        float totalMoney = 0;
        foreach (var mr in moneyRewards)
        {
            totalMoney += (float)mr.money;
        }

        moneyLabel.text = new Money(totalMoney, 0).ToStringCommon();
        // Money rewards are summed, so rewards of 100 and 50 show 150; the label is hidden when
        // the total is zero.
        moneyLabel.gameObject.SetActive(totalMoney > 0);

        var uncommonCar = quest.rewards.Find(a => a.upgradeGrade == UpgradeData2.UpgradeGrade.Uncommon);
        uncommonPartSprite.gameObject.SetActive(uncommonCar != null);
        var streetCar = quest.rewards.Find(a => a.upgradeGrade == UpgradeData2.UpgradeGrade.Street);
        streetPartSprite.gameObject.SetActive(streetCar != null);

        RepaintButtons(quest);
    }

    private void RepaintButtons(DailyQuest quest)
    {
        bool isCompletedQuest = quest.IsCompleted();
        bool canGiveReward = quest.CanGiveReward();

        // There are three exclusive states. An unfinished quest shows the quest button, a
        // completed one with a claimable reward shows the reward button, and a completed, claimed
        // one shows the ok mark.
        questButton.gameObject.SetActive(!isCompletedQuest);
        getRewardButton.gameObject.SetActive(isCompletedQuest && canGiveReward);
        okSprite.gameObject.SetActive(isCompletedQuest && !canGiveReward);
    }
}
