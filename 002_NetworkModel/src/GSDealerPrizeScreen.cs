/*
 * Offers a one-time prize. On push it shows the prize amounts, or pops itself at once if the
 * profile says the bonus was already received. Taking the prize applies it, pops the screen, then
 * sets that flag and saves the profile, so the prize is not offered again.
 */
using UnityEngine;

public class GSDealerPrizeScreen : IScreen
{
    [SerializeField] private Prize prize;
    [SerializeField] private UILabel cashLabel, goldLabel, ironCratesLabel, platinumCratesLabel;
    [SerializeField] private UIButton getBtn;

    void Awake()
    {
        Clear();
        getBtn.AddOnClick(new EventDelegate(onGetClick));
    }

    private void onGetClick()
    {
        prize.Apply();
        ScreenController.instance.PopScreen();
        Settings.Instance.profile.ProgressEvents.IsRecieveGSBonus = true;
        Settings.Instance.SaveProfile();
    }

    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }


    private void Repaint()
    {
        if (Settings.Instance.profile.ProgressEvents.IsRecieveGSBonus)
        {
            Debug.LogError("User already got prize!");
            Clear();
            ScreenController.instance.PopScreen();
            return;
        }

        cashLabel.text = Money.ToStringCommon(prize.Money);
        goldLabel.text = Money.ToStringPremium(prize.Gold);
        ironCratesLabel.text = string.Format("x{0}", prize.IronCrates);
        platinumCratesLabel.text = string.Format("x{0}", prize.PlatinumCrates);
    }

    private void Clear()
    {
        // Placeholder zeros, shown from Awake until the first repaint and again when a repaint is
        // refused.
        cashLabel.text = goldLabel.text = ironCratesLabel.text = platinumCratesLabel.text = "0";
    }
}
