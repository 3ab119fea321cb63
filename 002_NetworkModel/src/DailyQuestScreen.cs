/*
 * Lists daily quests as rows cloned from a prototype, except the DailyQuestCompletedAll quest,
 * which fills a separate summary block. Repaint refreshes quests through the manager, grows or
 * shrinks the row pool to match the count and sets up each row. It then restarts a timer, driven
 * by the manager's leftTime, that calls Repaint again. The super box button claims the summary
 * quest's reward only when it can be given, and repaints just that block.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestScreen : IScreen
{
    public UIGrid grid;
    public DailyQuestRecord prototype;

    public UILabel allDescriptonLabel;
    public UILabel allProgressLabel;
    public UISprite allProgressBar;
    public UISprite allProgressBarBgk;
    public UIButton getSuperBoxButton;
    public UILabel doneLabel;
    public TimerContainer timer;

    /// <summary>
    /// Row pool reused across repaints; after Repaint, index i holds the row for quests[i].
    /// </summary>
    private List<DailyQuestRecord> questRecords = new List<DailyQuestRecord>();

    private void Awake()
    {
        getSuperBoxButton.onClick.Add(new EventDelegate(GiveAllQuestReward));
    }

    public override void Activate()
    {
        Repaint();
    }

    private void Repaint()
    {
        DailyQuestManager.instance.CheckQuests();

        List<DailyQuest> quests = DailyQuestManager.instance.quests;

        var allQuest = quests.Find(a => a is DailyQuestCompletedAll);
        if (allQuest != null)
        {
            // The manager hands out a new list on each read, so this removes it from this copy only
            // and GiveAllQuestReward still finds it.
            quests.Remove(allQuest);
            RepaintAllQuest(allQuest);
        }
        
        while (questRecords.Count < quests.Count)
        {
            var row = Instantiate(prototype);

            // Appends a 1-based index to the clone's name, so the first row created gets suffix 1
            // and the rows can be told apart in the hierarchy.
            row.name += (questRecords.Count + 1);

            row.transform.parent = grid.transform;
            row.transform.localPosition = Vector3.zero;
            row.transform.localRotation = prototype.transform.localRotation;
            row.transform.localScale = prototype.transform.localScale;

            row.gameObject.SetActive(true);
            questRecords.Add(row);
        }

        while (questRecords.Count > quests.Count)
        {
            // Surplus rows are destroyed from the end, so the rows that remain keep their indexes.
            Destroy(questRecords[questRecords.Count-1].gameObject);
            questRecords.RemoveAt(questRecords.Count-1);
        }


        for (int i = 0; i < quests.Count; ++i)
        {
            questRecords[i].Setup(quests[i]);
        }

        grid.Reposition();

        timer.StartTimer(() => (int)DailyQuestManager.instance.leftTime.TotalSeconds, Repaint, false);
    }

    private void RepaintAllQuest(DailyQuest quest)
    {
        allDescriptonLabel.text = quest.questDescription;

        int curEvents = quest.GetNumberEvents();
        int allEvents = quest.count;

        allProgressLabel.text = string.Format("{0}/{1}", curEvents, allEvents);
        // Fill is the ratio of events to target, e.g. 3 of 5 events gives 0.6.
        allProgressBar.fillAmount = (float)curEvents / (float)allEvents;

        bool isComplete = quest.IsCompleted();
        bool isTook = quest.TookReward();
        
        // The bar shows only while the quest is still in progress. Once it is complete, the claim
        // button replaces the bar until the reward is taken, and then the done label shows.
        allProgressBar.gameObject.SetActive(!isComplete && !isTook);
        allProgressBarBgk.gameObject.SetActive(!isComplete && !isTook);

        getSuperBoxButton.gameObject.SetActive(isComplete && !isTook);
        doneLabel.gameObject.SetActive(isTook);
    }

    private void GiveAllQuestReward()
    {
        var allQuest = DailyQuestManager.instance.quests.Find(a => a is DailyQuestCompletedAll);
        if (allQuest != null)
        {
            if (allQuest.CanGiveReward())
            {
                allQuest.GiveReward();
                RepaintAllQuest(allQuest);
            }
        }
    }
}
