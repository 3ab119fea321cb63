using System;
using UnityEngine;

/// <summary>
/// Shown when a race needs gas the player doesn't have: refilling the tank for premium money runs
/// the race action that was stopped; closing drops it.
/// </summary>
public class GasPopup : IScreen
{
    public UIButton refillButton;
    public UIButton closeButton;
    public UILabel priceLabel;

    Action onRefilled;

    void OnEnable()
    {
        if (refillButton != null)
        {
            refillButton.onClick.Clear();
            refillButton.onClick.Add(new EventDelegate(OnRefill));
        }
        if (closeButton != null)
        {
            closeButton.onClick.Clear();
            closeButton.onClick.Add(new EventDelegate(OnClose));
        }
        if (priceLabel != null)
            priceLabel.text = InfoCarData.instance.gasData.price.ToStringPremium(false);
    }

    public static void Show(Action onRefilled)
    {
        var controller = ScreenController.instance;
        var popup = controller.GetScreen<GasPopup>(true);
        popup.onRefilled = onRefilled;
        controller.PushScreen<GasPopup>(false, true);
    }

    /// <summary>Pays for a full tank; without enough money the bank opens instead.</summary>
    void OnRefill()
    {
        var gas = InfoCarData.instance.gasData;
        if (!gas.price.SpendIt(Money.SpendType.Fuel))
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RefillGas, gas.price);
            return;
        }
        gas.RefillGas();
        ScreenController.instance.PopScreen();
        var action = onRefilled;
        onRefilled = null;
        // The stopped action runs again from the start, so it spends the gas itself.
        if (action != null)
            action();
    }

    void OnClose()
    {
        onRefilled = null;
        ScreenController.instance.PopScreen();
    }
}
