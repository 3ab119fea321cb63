/*
 * Shows a car offered for championship day with its name and texture. It shows either a select
 * button, when the car is owned, or cash and gold buy buttons with their prices. Buying spends the
 * price under the ChampionshipDayCar spend type, adds the car with the preset that matches the
 * chosen mode, and then runs the same path as select. If the spend fails, the bank opens with that
 * price. Selecting makes the car current and returns to the underground screen when it is in the
 * stack. Otherwise it repaints the rules screen and pops one screen.
 */
using UnityEngine;

public class ChampionshipCarPopUP : IScreen
{
    [SerializeField]
    private UITexture carTexture;
    [SerializeField]
    private UILabel carTxt;
    [Space(10f)]
    [SerializeField]
    private UILabel cashLabel;
    [SerializeField]
    private UILabel goldLabel;
    [Space(10f)]
    [SerializeField]
    private UIButton selectBtn;
    [SerializeField]
    private UIButton cashBtn;
    [SerializeField]
    private UIButton goldBtn;

    private string _carID;

    private void Awake()
    {
        selectBtn.AddOnClick(new EventDelegate(selectBtn_onclick));
        cashBtn.AddOnClick(new EventDelegate(cashBtn_onclick));
        goldBtn.AddOnClick(new EventDelegate(goldBtn_onclick));
    }

    private void goldBtn_onclick()
    {
        AddCar(true);
    }

    private void cashBtn_onclick()
    {
        AddCar(false);
    }

    private void selectBtn_onclick()
    {
        // When no return to the underground screen happened, this falls back to refreshing the
        // rules screen and closing this popup.
        if (!UpdateUnderground())
        {
            ChampionshipRulesScreen screen = ScreenController.instance.GetScreen<ChampionshipRulesScreen>(true);
            if (screen != null)
            {
                screen.Repaint();
            }
            ScreenController.instance.PopScreen(1u);
        }
    }

    /// <summary>
    /// The car becomes the profile's current car even when this returns false. It returns true only
    /// when a tournament is current and the underground screen is in the stack. In that case
    /// opponents are prepared again, the stack is popped down to that screen, and it is repainted.
    /// </summary>
    private bool UpdateUnderground()
    {
        Settings.Instance.profile.CurrentCar = _carID;
        if (!Tournament.current)
        {
            return false;
        }
        Tournament.PrepareOpponents(Tournament.current, true);
        if (ScreenController.instance.ScreenInStack<UndergroundScreen>())
        {
            ScreenController.instance.PopScreenTo<UndergroundScreen>();
            UndergroundScreen undergroundScreen = ScreenController.instance.current as UndergroundScreen;
            undergroundScreen.Repaint();
            return true;
        }
        return false;
    }

    /// <summary>
    /// With isRaceMod true the price is premium only and the race-only preset is used. With false
    /// the price is cash only and the first non-race preset is used. The car is added at
    /// UpgradeGrade.Nothing.
    /// </summary>
    private void AddCar(bool isRaceMod)
    {
        InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(_carID);
        Money priceInCash = isRaceMod
            ? new Money(0.0, info.pricePremium)
            : new Money(info.priceCommon, 0.0);
        if (priceInCash.SpendIt(Money.SpendType.ChampionshipDayCar, _carID, 1))
        {
            int id = 0;
            CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(_carID, true);
            id = settings.Presets.Find(p => p.RaceOnly == isRaceMod).Id;
            Settings.Instance.AddCar(_carID, id, UpgradeData2.UpgradeGrade.Nothing, isRaceMod);
            selectBtn_onclick();
        }
        else
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ChampionshipAddCar, priceInCash);
    }

    /// <summary>
    /// The texture loads only when the car ID changes, but the name and buttons are refreshed on
    /// every call. Prices are written only for a car that is not owned.
    /// </summary>
    public void Repaint(string CarID)
    {
        if (_carID != CarID)
        {
            InfoCarData.LoadCarTextureAsync(CarID, carTexture);
            _carID = CarID;
        }
        InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(CarID);
        carTxt.text = info.fullName;
        bool hasCar = Settings.Instance.HasCar(CarID);
        ShowButtons(hasCar);
        if (!hasCar)
        {
            cashLabel.text = Money.ToStringCommon(info.priceCommon);
            goldLabel.text = Money.ToStringPremium(info.pricePremium);
        }
    }

    private void ShowButtons(bool hasCar)
    {
        selectBtn.gameObject.SetActive(hasCar);
        cashBtn.gameObject.SetActive(!hasCar);
        goldBtn.gameObject.SetActive(!hasCar);
    }
}
