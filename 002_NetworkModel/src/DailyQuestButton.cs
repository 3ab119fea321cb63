/*
 * Refreshes daily quests on enable, disabling the button when there are none and showing a mark
 * when any quest has a claimable reward; a click opens the quest screen.
 */
using UnityEngine;

public class DailyQuestButton: MonoBehaviour
{
    public UIButton button;
    public UIWidget markQuestCompleted;

    private void OnEnable()
    {
        DailyQuestManager.instance.CheckQuests();
        button.isEnabled = DailyQuestManager.instance.quests.Count > 0;
        var questForReward = DailyQuestManager.instance.quests.Find(a => a.CanGiveReward());
        markQuestCompleted.gameObject.SetActive(questForReward != null);
    }

    private void OnClick()
    {
        ScreenController.instance.PushScreen<DailyQuestScreen>();
    }
}
