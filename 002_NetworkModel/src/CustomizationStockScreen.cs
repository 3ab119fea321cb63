/// <summary>
/// Stock paint shop: the car's ready-made paint presets are listed (carColor); picking one shows it on the
/// car, buying it for the car's stock paint price makes it the car's paint. Leaving without buying puts
/// the car's own paint back.
/// </summary>
public class CustomizationStockScreen : IScreen
{
    public CarColorList carColor;
    public UIButton buyButton;
    public UILabel commonPriceLabel;
    public UILabel premiumPriceLabel;
    public PaintPrice paintPrice;

    private CarShower carShower;
    /// <summary>
    /// Set only by a successful BuyIt and reset on each push; OnPop reads it to decide whether the
    /// shown car gets its saved paint back.
    /// </summary>
    private bool bought;

    private string carName
    {
        get { return Settings.Instance.currentCar.Model; }
    }

    private void Awake()
    {
        // Wired in Awake, so each listener is added once per component rather than on every push
        // of the screen.
        buyButton.onClick.Add(new EventDelegate(BuyIt));
        carColor.AddListener(OnPresetChange);
    }

    public override void OnPush()
    {
        base.OnPush();
        // Resolved again on every push; it may be null, and each use checks for that.
        carShower = CarShower.holder.Resolve();
        bought = false;
        carColor.carName = carName;
        // The list starts on the car's own paint, so Repaint leaves the buy button off until
        // another preset is picked.
        carColor.presetId = Settings.Instance.currentCar.PaintId;
        Repaint();
    }

    public override void OnPop()
    {
        base.OnPop();
        // After a purchase the saved paint id already equals the preset on show, so nothing needs
        // restoring.
        if (!bought && carShower != null)
            carShower.UpdatePaintId(Settings.Instance.currentCar.PaintId);
    }

    private void OnPresetChange()
    {
        // With a negative selection the preview and the labels are left as they were.
        if (carColor.selected < 0)
            return;
        if (carShower != null)
            carShower.UpdatePaintId(carColor.presetId);
        Repaint();
    }

    private Money GetPrice()
    {
        // The price depends only on the car model, so every preset of a car costs the same
        // stockPrice.
        return new Money(paintPrice.GetPriceByName(carName).stockPrice);
    }

    private void Repaint()
    {
        var price = GetPrice();
        // Exactly one price label is visible: the premium one when premium is above zero,
        // otherwise the common one with "$" removed.
        commonPriceLabel.text = price.ToStringCommon(true).Replace("$", string.Empty);
        commonPriceLabel.gameObject.SetActive(price.premium <= 0);
        premiumPriceLabel.text = price.ToStringPremium(true);
        premiumPriceLabel.gameObject.SetActive(price.premium > 0);
        // Only another preset than the car's own can be bought.
        buyButton.isEnabled = carColor.selected >= 0 && carColor.presetId != Settings.Instance.currentCar.PaintId;
    }

    private void BuyIt()
    {
        var price = GetPrice();
        // When the spend fails, the bank opens with this price and nothing is saved; the screen
        // stays pushed.
        if (!price.SpendIt(Money.SpendType.DesignExterior, "stock"))
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationStock, price);
            return;
        }
        // The paint id and bought are set before PopScreen, so OnPop keeps the bought preset on
        // the car.
        Settings.Instance.currentCar.PaintId = carColor.presetId;
        bought = true;
        Settings.Instance.SaveProfile();
        GameEvents.Push(GameEvents.Event.BuyStyling, new System.Collections.Generic.List<Tuple<string, string>>
        {
            new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
            new Tuple<string, string>("Type", "StockPaint"),
            new Tuple<string, string>("Lvl", Fame.instance.level.ToString())
        });
        ScreenController.instance.PopScreen();
    }
}
