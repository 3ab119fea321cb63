/*
 * Popup that asks the player to confirm a move to the next league. When pushed, it fills the text
 * and both league views from the leagues manager. Either button reports the choice through
 * onConfirm and then pops the screen.
 */
using System;
using UnityEngine;

public class ConfirmMoveToNextLeagueScreen : IScreen
{

    [SerializeField] UILabel descLabel;
    [SerializeField] UIButton confirmButton;
    [SerializeField] UIButton cancelButton;
    [SerializeField] UILeaguePrize prevLeague;
    [SerializeField] UILeaguePrize nextLeague;

    /// <summary>
    /// Receives true from the confirm button and false from the cancel button, before the screen is
    /// popped.
    /// </summary>
    public Action<bool> onConfirm;

    void Awake()
    {
        confirmButton.AddOnClick(OnConfirmClcik);
        cancelButton.AddOnClick(OnCancelClick);
    }

    public override void OnPush()
    {
        base.OnPush();
        League current = LeaguesManager.instance.current;
        League next    = LeaguesManager.instance.next;

        string label = string.Format("Поздравляем!\nВы набрали досточно VP для перехода в {0}", next.accusative);

        descLabel.text = label;

        prevLeague.Setup(current);
        nextLeague.Setup(next);
    }

    void OnConfirmClcik()
    {
        onConfirm.SafetyInvoke(true);
        ScreenController.instance.PopScreen();
    }

    void OnCancelClick()
    {
        onConfirm.SafetyInvoke(false);
        ScreenController.instance.PopScreen();
    }
}
