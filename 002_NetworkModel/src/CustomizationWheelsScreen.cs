/*
 * Previews and sells wheel rims on the displayed car. OnPush snapshots the car's current rim id
 * and colour. OnRimChange writes the picked rim and colour into the custom wheel paint and
 * reapplies the custom preset for a preview. OnPop restores the snapshot and the car's own preset
 * unless BuyIt completed. BuyIt charges the price, stores the new wheel paint on the car, switches
 * it to the custom preset and saves the profile.
 */
using UnityEngine;

/// <summary>
/// Rims shop: the rims are listed (rimList); the chosen one is shown on the car, buying it for its
/// price fits it to the car (its custom wheel paint). Leaving without buying puts the car's rims back.
/// </summary>
public class CustomizationWheelsScreen : IScreen
{
    public RimList rimList;
    public UIButton buyButton;
    public UILabel commonPriceLabel;
    public UILabel premiumPriceLabel;

    private CarShower carShower;
    private bool bought;
    private Color saveColor;
    private string saveRimId;

    /// <summary>
    /// Looked up on every access through carShower, so it can't be used before OnPush has set
    /// carShower.
    /// </summary>
    private WheelPaintDesc customWheels
    {
        get { return carShower.carVisual.settings.GetWheelPaintById(Settings.customPresetId); }
    }

    private void Awake()
    {
        buyButton.onClick.Add(new EventDelegate(BuyIt));
        rimList.selectedRimDelegates.Add(new EventDelegate(OnRimChange));
    }

    public override void OnPush()
    {
        base.OnPush();
        carShower = CarShower.holder.Resolve();
        bought = false;
        var wheels = Settings.Instance.currentCar.CustomWheelPaint;
        // A car without custom wheels is snapshotted as the stock rim id in grey.
        saveRimId = wheels != null ? wheels.RimId : CarWheels.StockRimId;
        saveColor = wheels != null ? new Color((float)wheels.R, (float)wheels.G, (float)wheels.B) : Color.gray;
        Repaint();
    }

    public override void OnPop()
    {
        base.OnPop();
        if (bought || carShower == null)
            return;
        customWheels.RimId = saveRimId;
        customWheels.Color = saveColor;
        carShower.carVisual.ApplyPreset(Settings.Instance.currentCar.PaintId);
    }

    private Color selectedColor
    {
        get
        {
            var rim = rimList.selectedRim;
            var colors = rim != null ? rim.GetColors() : null;
            int idx = rim != null ? rim.selectedIdx : 0;
            // Grey is the fallback when no rim is selected, the rim has no colours, or selectedIdx
            // is out of range, e.g. index 3 with 3 colours.
            return colors != null && idx >= 0 && idx < colors.Length ? colors[idx] : Color.gray;
        }
    }

    private void OnRimChange()
    {
        if (carShower != null && !string.IsNullOrEmpty(rimList.selectedRimId))
        {
            customWheels.RimId = rimList.selectedRimId;
            customWheels.Color = selectedColor;
            carShower.carVisual.ApplyPreset(Settings.customPresetId);
        }
        Repaint();
    }

    private void Repaint()
    {
        var price = rimList.GetPriceById(rimList.selectedRimId);
        commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
        // Only one price label is visible: a premium above zero shows the premium label, otherwise
        // the common label is shown with its dollar sign removed.
        commonPriceLabel.gameObject.SetActive(price.premium <= 0);
        premiumPriceLabel.text = price.ToStringPremium(true);
        premiumPriceLabel.gameObject.SetActive(price.premium > 0);
        // Buying is offered only for a rim that differs from the saved one, so re-selecting the
        // car's current rim disables the button.
        buyButton.isEnabled = !string.IsNullOrEmpty(rimList.selectedRimId) && rimList.selectedRimId != saveRimId;
    }

    private void BuyIt()
    {
        string rimId = rimList.selectedRimId;
        var price = rimList.GetPriceById(rimId);
        // When spending fails the bank opens with this price and the car is left unchanged.
        if (!price.SpendIt(Money.SpendType.DesignExterior, "wheels"))
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationWheel, price);
            return;
        }
        var car = Settings.Instance.currentCar;
        Color c = selectedColor;
        car.CustomWheelPaint = new NetworkModel.WheelPaint(1, c.r, c.g, c.b, rimId);
        // The rims belong to the custom preset, which the car now wears.
        if (car.CustomPresetInfo != null)
            car.CustomPresetInfo.WheelPaintId = Settings.customPresetId;
        car.PaintId = Settings.customPresetId;
        // The snapshot and the bought flag are updated before the screen is popped, so OnPop keeps
        // the purchase instead of restoring the old rim.
        saveRimId = rimId;
        saveColor = c;
        bought = true;
        Settings.Instance.SaveProfile();
        ScreenController.instance.PopScreen();
    }
}
