/*
 * Popup that shows rewards five per page and waits for a button click on each page. After the last
 * page it hands every reward to GiftManager.TakeRewards and pops itself. With an empty list there
 * are no pages, so rewards are taken at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GiftScreen : IScreen
{
    public UILabel giftText;
    public UIButton button;
    public GiftSlots[] slots;

    /// <summary>
    /// Set by the button handler and cleared after each page, so each click advances exactly one
    /// page.
    /// </summary>
    private bool clickWasPressed;

    void Awake()
    {
        button.onClick.Add(new EventDelegate(delegate() 
        { 
            clickWasPressed = true; 
        })); 
    }

    public static void Open(List<Reward> rewards, string text = "")
    {
        var screen = ScreenController.instance.GetScreen<GiftScreen>();
        ScreenController.instance.PushPopup(screen);
        screen.StartCoroutine(screen.ShowRewards(rewards, text));
    }

    IEnumerator ShowRewards(List<Reward> rewards, string text)
    {
        giftText.text = text;
        clickWasPressed = false;

        var len = rewards.Count;
        // Pages = ceil(count / 5). For example, 12 rewards give 3 pages holding 5, 5 and 2.
        var pages = Mathf.CeilToInt(len / 5f);

        for (var page = 0; page < pages; ++page)
        {
            var range = new List<Reward>();
            var offset = page * 5;
            for (var i = 0; i < 5; ++i)
            {
                if (offset + i >= len)
                    break;
                range.Add(rewards[offset + i]);
            }
            yield return ShowPage(range);
        }
        GiftManager.instance.TakeRewards(rewards);
        ScreenController.instance.PopScreen();
    }

    IEnumerator ShowPage(List<Reward> rewards)
    {
        HideAll();

        // slots holds one layout per page size, indexed by count - 1, so a 2-reward page uses
        // slots[1].
        var slots = this.slots[rewards.Count - 1];
        slots.SetActiveSafe(true);
        slots.Redraw(rewards);

        while (!clickWasPressed)
        {
            yield return null;
        }
        clickWasPressed = false;
    }

    public void HideAll()
    {
        foreach (var s in slots)
            s.SetActiveSafe(false);
    }
}
