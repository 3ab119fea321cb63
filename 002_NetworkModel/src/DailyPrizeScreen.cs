/*
 * Shows the daily streak when pushed, and on button press collects the prize and pops itself. The
 * label's initial text is used as the format string and is filled with the 1-based day.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyPrizeScreen : IScreen
{
    [SerializeField] private UILabel dayLabel;
    [SerializeField] private Animator animatorReward;
    [SerializeField] private UIButton collectBtn;
    [SerializeField] private List<Animator> animatorDayList;
    
    private string dayLabelFormat;

    private void Awake()
    {
        collectBtn.AddOnClick(new EventDelegate(onCollectClick));
        // This is read once here, before Repaint overwrites the label text.
        dayLabelFormat = dayLabel.text;
    }

    public override void OnPush()
    {
        Repaint();
    }

    void Repaint()
    {
        int countDay = DailyPrizeManager.instance.CurrentDay;
        dayLabel.text = string.Format(dayLabelFormat, countDay);
        
        animatorReward.SetInteger("DayCount", countDay);
        
        // The day animators are 0-based: on day 3, entries 0 and 1 get Complete, entry 2 gets
        // Active and the rest get Lock.
        int currentDay = countDay - 1;
        for (int i = 0; i < animatorDayList.Count; i++)
        {
            string stateName = "Complete";
            if (i == currentDay)
            {
                stateName = "Active";
            } else if (i > currentDay)
            {
                stateName = "Lock";
            }
            animatorDayList[i].SetTrigger(stateName);
        }
    }

    private void onCollectClick()
    {
        DailyPrizeManager.instance.CollectPrize();
        ScreenController.instance.PopScreen();
    }
}
