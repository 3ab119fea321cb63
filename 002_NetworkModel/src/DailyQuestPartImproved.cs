/*
 * Daily quest that counts part upgrades: each onUpgradePartImproved event adds one step whatever
 * the car class, category or grade, and only while the component is enabled. It becomes available,
 * and opens the workshop popup, once the workshop chapter is available.
 */
using com.cyrevex.dragracing.protocol;
using UnityEngine;


public class DailyQuestPartImproved : DailyQuest
{
    
    public LevelsSequence workshop;

    public override bool isAvailable
    {
        get { return workshop.ChapterIsAvailable(true); }
    }

    private void OnEnable()
    {
        EventsServer.onUpgradePartImproved += OnUpgradePartImproved;
    }

    private void OnDisable()
    {
        EventsServer.onUpgradePartImproved -= OnUpgradePartImproved;
    }

    private void OnUpgradePartImproved(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        AddNumberEvents(1);
    }

    public override void ShowQuestOnMap()
    {
        if (isAvailable)
            ScreenController.instance.PushPopup<WorkshopScreen>();
    }
}
