using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows rewards the player has just been given (e.g. for following the game on a social network):
/// slots[n-1] is the layout for n rewards (more than the largest layout are cut); the button closes it.
/// </summary>
public class GetBonusScreen : IScreen
{
    public GiftSlots[] slots;
    public UIButton okButton;

    private void Awake()
    {
        okButton.onClick.Add(new EventDelegate(PopMe));
    }

    /// <summary>The rewards are shown only; they must have been applied already.</summary>
    public static void ShowBonusScreen(List<Reward> rewards)
    {
        var screen = ScreenController.instance.GetScreen<GetBonusScreen>();
        ScreenController.instance.PushPopup(screen);
        screen.Show(rewards);
    }

    private void Show(List<Reward> rewards)
    {
        foreach (var s in slots)
            s.SetActiveSafe(false);
        if (rewards.Count == 0 || slots.Length == 0)
            return;
        int count = Mathf.Min(rewards.Count, slots.Length);
        var layout = slots[count - 1];
        layout.SetActiveSafe(true);
        layout.Redraw(rewards.GetRange(0, count));
    }
}
