/*
 * Runs the car shop screen. It shows one car from a class-filtered list, with a street (stock)
 * side and a race-mod side. Each side gets buy, blueprint, upgrade, black-market or race buttons
 * according to the car's unlock rule and what the player owns. Awake wires the buttons and
 * toggles, and OnEnable filters the list. Update polls carList.currentCar; when it changes, Update
 * refreshes the info, race presets and colour selection, and every frame it passes the chosen
 * presets to the two-car display. Purchases go through BuyIt or UpgradeIt. These spend money,
 * write to the Settings profile, save it, leave the screen and push analytics events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing;
using com.cyrevex.dragracing.protocol.championship;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopMenu : IScreen
{
    /// <summary>
    /// Holds the shop's car entries and the selection. Update compares carList.currentCar with
    /// currentCar to detect a change.
    /// </summary>
    public CarList carList;
    /// <summary>
    /// Its toggle indices line up with carClasses: the filter reads the toggle whose value is set,
    /// and the class is chosen by index.
    /// </summary>
    public ToggleSelector classFilter;

    /// <summary>
    /// carColor picks this toggle set or the TvOS one from Settings.TvVersion. The same applies to
    /// the race-preset pair below.
    /// </summary>
    public ToggleSelector carColorMobile;
    public ToggleSelector carColorTvOS;

    public ToggleSelector carRacePresetMobile;
    public ToggleSelector carRacePresetTvOS;

    [Header("left")]
    public GameObject buyCommonGroup;
    public UIButton buyButtonCommon;
    public UILabel buyCommonPriceLabel;
    public ShopCarParams stockCarParams;
    public UIButton leftTapZone;
    public UILabel ownedLabelCommon;
    public UIButton raceButtonCommon;
    /// <summary>
    /// Starts true and is not assigned anywhere else in this class. While it is true, the street
    /// colour toggles show only presets marked Special, or UseInRandom ones when a car has no
    /// Special preset.
    /// </summary>
    private bool UseOnlySpecialStreetCars = true;
    public GameObject comingSoonLeft;
    public GameObject comingSoonChampLeft;

    [Header("right")]
    public GameObject buyPremiumGroup;
    public UIButton buyButtonPremium;
    public UILabel buyPremiumPriceLabel;
    public ShopCarParams raceCarParams;
    public UIButton rightTapZone;
    public UILabel ownedLabelPremium;
    public UILabel messageBuyUpgrade;
    public UIButton raceButtonPremium;
    public GameObject comingSoonRight;
    public GameObject comingSoonChampRight;

    [Header("blueprint")]
    public GameObject blueprintPanelStreet;
    public GameObject blueprintGetStreet;
    public GameObject blackMarketStreet;

    public GameObject blueprintPanelRace;
    public GameObject blueprintGetRace;
    public GameObject blueprintUpgradeRace;
    public GameObject blackMarketRace;

    public string messageCommon = "BUY RACE TYPE";
    public string messageUpgrade = "Upgrade to RACE TYPE";
    public GameObject messageStreetTypeNeeded;

    /// <summary>
    /// Race-only preset ids in the order of the visible carRacePreset toggles, so
    /// carRacePreset.selected indexes into it. It is rebuilt by UpdatePresetList.
    /// </summary>
    List<int> presets;
    /// <summary>
    /// Preset ids for the visible carColor toggles, in toggle order. UpdateInfo rebuilds it, and
    /// GetPresetId and OnPaintSetChange index it with carColor.selected.
    /// </summary>
    List<int> specialStreetPresets = new List<int>();
    [NonSerialized]
    public CarList.CarData currentCar;
    CarShowerTwoCars carShower;
    /// <summary>
    /// Set by UpdateInfo when the car has no Special preset. While it is set, Update stops
    /// replacing the shown street preset with specialStreetPresets[0].
    /// </summary>
    private bool useRandomPresetInstedSpecial = false;

    protected ToggleSelector carColor { get { return Settings.TvVersion ? carColorTvOS : carColorMobile; } }
    protected ToggleSelector carRacePreset { get { return Settings.TvVersion ? carRacePresetTvOS : carRacePresetMobile; } }
    /// <summary>
    /// True only when a championship instance and status exist and the prize with RankInPercent ==
    /// 1 names the current car. currentCar is read only after such a prize is found.
    /// </summary>
    private bool isChampCar
    {
        get
        {
            var res = false;
            var championship = Championship.Instance;
            if (championship != null)
            {
                var status = championship.Status;
                if (status != null)
                {
                    var prize1 = status.Prizes.Find(p => p.RankInPercent == 1);
                    if (prize1 != null && currentCar.name == prize1.Car)
                    {
                        res = true;
                    }
                }
            }
            return res;
        }
    }

    /// <summary>
    /// One-shot flag read by Exit. When set, the next purchase pops a single screen and clears the
    /// flag. Otherwise Exit pops back to GarageMenu.
    /// </summary>
    public static bool PopScreenOnBuy;

    [Serializable]
    public class CarClassToggle
    {
        public UIToggle toggle;
        public InfoCarData.CarClass carClass;
    }
    public List<CarClassToggle> carClasses = new List<CarClassToggle>();
    /// <summary>
    /// Name selected one frame after OnPush, then reset to empty so it applies once.
    /// </summary>
    public static string CarToSelect = string.Empty;

    /// <summary>
    /// blueprintGetRace and blueprintUpgradeRace both route to BuyItPremium, which decides between
    /// upgrading and buying. blueprintGetStreet goes to GetIt for a blueprint unlock.
    /// </summary>
    private void Awake()
    {
        buyButtonCommon.onClick.Add(new EventDelegate(new EventDelegate.Callback(BuyItCommon)));
        buyButtonPremium.onClick.Add(new EventDelegate(new EventDelegate.Callback(BuyItPremium)));
        blueprintGetRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(BuyItPremium)));
        blueprintUpgradeRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(BuyItPremium)));
        blueprintGetStreet.GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(GetIt)));
        var gotoMap = new EventDelegate(new EventDelegate.Callback(GotoMap));
        raceButtonCommon.onClick.Add(gotoMap);
        raceButtonPremium.onClick.Add(gotoMap);

        classFilter.AddListener(() => OnFilter());
        var currentClass = InfoCarData.CurrentCarClass();
        // FindIndex gives -1 when the current class has no entry in carClasses.
        classFilter.selected = carClasses.FindIndex(a => a.carClass == currentClass);
        carColor.AddListener(() => OnPaintSetChange());
        carRacePreset.AddListener(() => OnPresetChange());
        leftTapZone.onClick.Add(new EventDelegate(() => ShowLeftCar()));
        rightTapZone.onClick.Add(new EventDelegate(() => ShowRightCar()));

        // Every buy group, race button and coming-soon marker starts hidden until UpdateInfo picks
        // what to show.
        buyCommonGroup.SetActive(false);
        buyPremiumGroup.SetActive(false);
        raceButtonCommon.gameObject.SetActive(false);
        raceButtonPremium.gameObject.SetActive(false);
        comingSoonChampLeft.SetActive(false);
        comingSoonChampRight.SetActive(false);
        comingSoonLeft.SetActive(false);
        comingSoonRight.SetActive(false);
    }

    /// <summary>
    /// carShower is resolved here, and Update and ShowCar use it afterwards.
    /// </summary>
    private void Start()
    {
        var fade = Camera.main.GetComponent<ScreenFade>();
        fade.FadeIn();
        carShower = CarShowerTwoCars.holder.Resolve("CarShower");

        if (UseOnlySpecialStreetCars)
        {
            // Gives each car a display preset: the first Special one, or else the first
            // UseInRandom one. Cars with no visual settings keep their presetId.
            foreach (var car in carList.cars)
            {
                var settings = CarVisualSettings.LoadSettingsByCarName(car.name, true);
                if (settings == null)
                    continue;
                var preset = settings.Presets.Find(p => p.Special);
                if (preset == null)
                    preset = settings.Presets.Find(p => p.UseInRandom);
                car.presetId = preset.Id;
            }
        }


        // division > -0.1 means an aspect ratio above 1.5. For example, 16:9 gives 1.778 - 1.6 =
        // 0.178, so CameraCenter is moved; 4:3 gives 1.333 - 1.6 = -0.267, so it is left alone.
        float ratio = (float)Screen.width / (float)Screen.height;
        float division = ratio - 1.6f;
        if (division > -0.1f)
        {
            var root = GameObject.Find("Root").transform;
            var cameraCenter = ((Transform)root.GetFirstChildByName("CameraCenter")).transform;

            cameraCenter.localPosition = new Vector3(10.91f, 11.13f, -10.24f);
        }

        // On TV builds the black-market buttons preset the pack BlackMarketScreen opens with: Iron
        // from the street side, Platinum from the race side.
        if (Settings.TvVersion)
        {
            UIEventListener.Get(blackMarketStreet).onClick += (go) => { BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Iron; };
            UIEventListener.Get(blackMarketRace).onClick += (go) => { BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Platinum; };
        }
    }

    /// <summary>
    /// Refilters the list on every enable and returns to the center camera, undoing the side view
    /// ShowCar may have set.
    /// </summary>
    private void OnEnable()
    {
        OnFilter();
        SetCamera(CameraType.Center);
    }

    /// <summary>
    /// Resets the filter to All. Unlike Start, cars with no Special preset keep their current
    /// presetId here. The icons are then refreshed so the list matches the new presets.
    /// </summary>
    public override void OnPush()
    {
        SelectCarClass(InfoCarData.CarClass.All);
        if (UseOnlySpecialStreetCars)
        {
            foreach (var car in carList.cars)
            {
                var settings = CarVisualSettings.LoadSettingsByCarName(car.name, true);
                if (settings == null)
                    continue;
                var preset = settings.Presets.Find(p => p.Special);
                if (preset == null)
                    continue;
                car.presetId = preset.Id;
            }
            carList.UpdateIcons();
        }
        StartCoroutine(WaitAndSelectCar());
    }


    /// <summary>
    /// Delays the CarToSelect selection by one frame.
    /// </summary>
    IEnumerator WaitAndSelectCar()
    {
        yield return null;

        if (!string.IsNullOrEmpty(CarToSelect))
        {
            carList.SelectCar(CarToSelect);
            CarToSelect = string.Empty;
        }
    }

    /// <summary>
    /// A common-money purchase with unlockCar set. BuyIt calls CarBlueprints.UnlockGotchaOnlyCar
    /// only after the spend succeeds, and blueprint-only cars cost zero there.
    /// </summary>
    public void GetIt()
    {
        BuyIt(Money.Type.Common, false, true);
    }

    public void BuyItCommon()
    {
        BuyIt(Money.Type.Common);
    }

    /// <summary>
    /// hasRaceMod is true when the car is owned and its Upgrades.RaceMod is false; that case
    /// upgrades. Otherwise BuyIt runs with premium money and raceMod set. BuyIt returns at once for
    /// a car already owned, so an owned race-mod car changes nothing.
    /// </summary>
    public void BuyItPremium()
    {
        var currentCarExist = currentCar != null;
        var hasThisCar = currentCarExist && Settings.Instance.HasCar(currentCar.name);
        var hasRaceMod = hasThisCar && !Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod;

        if (hasRaceMod)
        {
            UpgradeIt();
        }
        else
        {
            BuyIt(Money.Type.Premium, true, false);
        }
    }

    /// <summary>
    /// Spends the premium price first. Only after that does it re-read the owned car and return if
    /// the car is missing or already race-modded. A negative race preset id falls back to the car's
    /// PaintId.
    /// </summary>
    private void UpgradeIt()
    {
        var carData = carList.currentCar;
        if (carData == null)
            return;
        var money = new Money(0, (double)carData.info.pricePremium);
        var enough = money.SpendIt(Money.SpendType.Car, GetEventPrefixForCar(carData.name));
        if (enough)
        {
            var car = Settings.Instance.GetMyCar(carData.name);
            if (car == null || car.Upgrades.RaceMod)
                return;
            var carVs = CarVisualSettings.LoadSettingsByCarName(carData.name, true);
            int presetId = GetPresetId(true);
            if (presetId < 0)
                presetId = car.PaintId;

            var preset = carVs.GetPresetById(presetId);
            // Records the chosen preset's paint, wheel paint, decal set and id as the car's custom
            // preset info before the upgrade is applied.
            car.CustomPresetInfo = new NetworkModel.CustomPaintInfo(preset.PaintId, preset.WheelPaintId, preset.DecalSetId, preset.Id);

            // Any preset other than the custom one replaces the player's own decals and rims. Note
            // this clears them on the upgraded car, the owned entry for carData.
            if (presetId != Settings.customPresetId)
            {
                if (car.CustomDecals != null)
                {
                    car.CustomDecals.LeftLayer.Clear();
                    car.CustomDecals.RightLayer.Clear();
                    car.CustomDecals.TopLayer.Clear();
                }
                if (car.CustomWheelPaint != null)
                    car.CustomWheelPaint.RimId = CarWheels.StockRimId;
            }

            // The profile is saved only after the upgrade, so the preset info and cleared decals
            // are saved with it.
            Settings.Instance.UpgradeCarToRace(carData.name, presetId);

            Settings.Instance.SaveProfile();
            UpdateInfo();
            Exit();
            EmitFlurryEvents();
        }
        else
        {
            // On failure the bank is opened with the amount that was asked for, tagged as a shop
            // upgrade.
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ShopUpgrade, money);
        }
    }

    /// <summary>
    /// Builds "&lt;class label&gt;_&lt;car name&gt;". For example, if classMap gives "C" for the
    /// car's class and the name is "Foo", the result is "C_Foo". Both spend calls use it as the
    /// event prefix.
    /// </summary>
    public static string GetEventPrefixForCar(string carName)
    {
        return string.Format("{0}_{1}", CarClassLabel.classMap[InfoCarData.CarClassByName(carName)], carName);
    }

    void Exit()
    {
        if (PopScreenOnBuy)
        {
            PopScreenOnBuy = false;
            ScreenController.instance.PopScreen();
        }
        else ScreenController.instance.PopScreenTo<GarageMenu>();
    }

    /// <summary>
    /// Does nothing if no car is selected or the car is already owned. raceMod picks the race
    /// preset and marks the car race-modded when it is added. unlockCar also unlocks a
    /// blueprint-only car.
    /// </summary>
    void BuyIt(Money.Type moneyType, bool raceMod = false, bool unlockCar = false)
    {
        var carData = carList.currentCar;
        if (carData == null)
            return;

        if (Settings.Instance.HasCar(carData.name))
            return;


        // While the warning has not been flagged as shown, and the player has map progress, owns
        // no Chapter2 car and picks a non-Chapter2 car, the purchase waits for a popup. Confirming
        // re-enters BuyIt with the same arguments. Either answer drops the callback.
        if (!WarningAnotherCarClass.isPopUpShowed)
        {
            var someCarAvailable = ScreenController.instance.GetScreen<MapScreen>().mapSelector.maxAvailableMap > 0;
            var alreadyBoughtCarOfSameClass = Settings.Instance.profile.Cars.Find(c => InfoCarData.CarClassByName(c.Model) == InfoCarData.CarClass.Chapter2) != null;
            var selectedIsOfSameClass = InfoCarData.CarClassByName(carData.name) == InfoCarData.CarClass.Chapter2;
            if (someCarAvailable && !alreadyBoughtCarOfSameClass && !selectedIsOfSameClass)
            {
                WarningAnotherCarClass warningPopUp = ScreenController.instance.PushPopup<WarningAnotherCarClass>();
                warningPopUp.OnResult = (result) =>
                {
                    if (result.ConfirmResult)
                    {
                        BuyIt(moneyType, raceMod, unlockCar);
                    }
                    warningPopUp.OnResult = null;
                };

                return;
            }
        }

        // Premium purchases cost pricePremium and common ones cost priceCommon. Blueprint-only
        // cars override both with zero, so SpendIt is still called but charges nothing.
        var money = moneyType == Money.Type.Premium ?
            new Money(0, (double)carData.info.pricePremium) :
            new Money((float)carData.info.priceCommon, 0);

        if (CarBlueprints.BlueprintsOnlyCar(carData.name))
            money = new Money(0, 0);

        var enough = money.SpendIt(Money.SpendType.Car, GetEventPrefixForCar(carData.name));
        if (enough)
        {
            if (unlockCar)
                CarBlueprints.UnlockGotchaOnlyCar(carData.name);

            // Adds the car with no upgrade grade and makes it the profile's current car. The
            // preset info is then written to Settings.Instance.currentCar, after CurrentCar holds
            // this name.
            var presetId = GetPresetId(raceMod);
            Settings.Instance.AddCar(carData.name, presetId, UpgradeData2.UpgradeGrade.Nothing, raceMod);
            Settings.Instance.profile.CurrentCar = carData.name;
            var visualSettings = CarVisualSettings.LoadSettingsByCarName(carData.name, true);
            var preset = visualSettings.GetPresetById(presetId);
            Settings.Instance.currentCar.CustomPresetInfo = new NetworkModel.CustomPaintInfo(preset.PaintId, preset.WheelPaintId, preset.DecalSetId, preset.Id);
            Settings.Instance.SaveProfile();
            UpdateInfo();
            Exit();
            EmitFlurryEvents();
        }
        else
        {
            // The bank transition shows why money was short: an unlock takes priority, then a
            // race-mod purchase, then a common purchase.
            var transition = unlockCar ? ScreenController.Transition2Bank.ShopUnlock :
                    raceMod ? ScreenController.Transition2Bank.ShopRaceMod : ScreenController.Transition2Bank.ShopCommon;
            ScreenController.instance.ShowBank(transition, money);
        }
    }
    /// <summary>
    /// Sends a BuyCar event with car, level, story and division progress. It then sends a
    /// class-specific event with the first three parameters only, for Chapter1 to Chapter6 cars.
    /// Other classes get only BuyCar. It reads carList.currentCar, so it runs after the purchase
    /// has been applied.
    /// </summary>
    private void EmitFlurryEvents()
    {
        var parameters = new List<Tuple<string, string>>(){
                new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
                new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
                new Tuple<string, string>("StoryRace", string.Concat(Career.currentChapter, '_',Career.CurrentProgress(LevelsSequence.RaceEventMode.Story))),
                new Tuple<string, string>("DivisionRace", string.Concat(Career.currentChapter, '_',Career.CurrentProgress(LevelsSequence.RaceEventMode.Division)))
            };

        GameEvents.Push(GameEvents.Event.BuyCar, parameters);
        parameters.Clear();

        parameters = new List<Tuple<string, string>>(){
                new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
                new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
                new Tuple<string, string>("StoryRace", string.Concat(Career.currentChapter, '_',Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)))
            };

        if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter1)
            GameEvents.Push(GameEvents.Event.BuyCarC_FT, parameters, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter2)
            GameEvents.Push(GameEvents.Event.BuyCarB_FT, parameters, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter3)
            GameEvents.Push(GameEvents.Event.BuyCarA_FT, parameters, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter4)
            GameEvents.Push(GameEvents.Event.BuyCarM_FT, parameters, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter5)
            GameEvents.Push(GameEvents.Event.BuyCarS_FT, parameters, true);
        else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter6)
            GameEvents.Push(GameEvents.Event.BuyCarE_FT, parameters, true);
    }

    /// <summary>
    /// Makes the shown car the active one only if it is owned. Otherwise the map opens with the
    /// previous current car.
    /// </summary>
    private void GotoMap()
    {
        var hasCar = currentCar != null && Settings.Instance.HasCar(currentCar.name);
        if (hasCar)
            Settings.Instance.profile.CurrentCar = currentCar.name;
        ScreenController.instance.PushScreen<MapScreen>(true, true);
    }

    /// <summary>
    /// When the screen becomes active again, it redraws the buttons and race presets for the car
    /// already shown.
    /// </summary>
    public override void Activate()
    {
        if (currentCar != null)
        {
            UpdateInfo();
            UpdatePresetList();
        }
    }

    /// <summary>
    /// Keeps cars of the selected class, or of every class for All, that have a positive common or
    /// premium price. It leaves carList.cars alone when the set is unchanged: with entries A, B
    /// before and after, the counts match and ExceptWith leaves nothing, so it returns early.
    /// </summary>
    public void OnFilter()
    {
        InfoCarData.CarClass carClass = carClasses.Find(a => a.toggle.value).carClass;
        List<CarList.CarData> allow = new List<CarList.CarData>();
        foreach (var ci in InfoCarData.instance.carInfo)
        {
            if (ci.carClass == carClass || carClass == InfoCarData.CarClass.All)
            {
                if (ci.priceCommon > 0 || ci.pricePremium > 0)
                {
                    allow.Add(new CarList.CarData(ci.id, 1));
                }
            }
        }

        var hashSet = new HashSet<CarList.CarData>(allow, new CarList.CarDataComparer());
        hashSet.ExceptWith(carList.cars);

        if (allow.Count == carList.cars.Count && hashSet.Count == 0)
            return;

        carList.cars = allow;
    }

    /// <summary>
    /// A change is taken up only once carShower.carPlaceLeft exists. Until then currentCar stays
    /// stale and UpdateInfo is not called.
    /// </summary>
    void Update()
    {
        if (currentCar != carList.currentCar && carShower.carPlaceLeft)
        {
            currentCar = carList.currentCar;
            UpdateInfo();
            UpdatePresetList();
            UpdateColorList();
        }


        // Runs every frame. When the stored street preset is not Special, the first special preset
        // is shown in its place, unless the car is in UseInRandom fallback mode or has no special
        // presets.
        if (carShower != null && currentCar != null)
        {
            var presetId = currentCar.presetId;
            var raceModPresetId = currentCar.racePresetId;
            var settings = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            if (UseOnlySpecialStreetCars && !settings.GetPresetById(presetId).Special)
            {
                if (specialStreetPresets.Count > 0 && !useRandomPresetInstedSpecial)
                    presetId = specialStreetPresets[0];
            }

            carShower.SetCarName(currentCar.name, presetId, raceModPresetId);
        }
    }

    /// <summary>
    /// Clamps the stored preset index into the car's preset range. For example, index 7 with 4
    /// presets selects toggle 3.
    /// </summary>
    void UpdateColorList()
    {
        if (currentCar != null)
        {
            var carVisualSettings = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            carColor.selected = Mathf.Clamp(currentCar.presetIdx, 0, carVisualSettings.Presets.Count - 1);
        }
    }

    /// <summary>
    /// Writes the count as "collected/required", for example "3/10".
    /// </summary>
    void SetBlueprintCountText(GameObject blueprintPanel, int collected, int required)
    {
        var label = blueprintPanel.GetComponentInChildren<UILabel>();
        label.text = collected.ToString() + "/" + required.ToString();
    }

    /// <summary>
    /// The championship marker on the left needs an unowned car; the one on the right needs an
    /// owned car. The plain coming-soon marker on each side shows only when that side's
    /// championship marker is off, so the order of these calls matters. With the all-false defaults
    /// the &amp;&amp; chains stop before HasCurrentCar, so a null currentCar is tolerated.
    /// </summary>
    private void SelectWarningMessage(bool selectMultiplayerOnly = false, bool selectStreetTypeNeeded = false, bool hasCar = false, bool hasRace = false)
    {
        comingSoonChampLeft.SetActive(selectMultiplayerOnly && !hasCar && Championship.TutorPassed && !HasCurrentCar && isChampCar);
        comingSoonLeft.SetActive(selectMultiplayerOnly && !hasCar && !comingSoonChampLeft.activeSelf);
        comingSoonChampRight.SetActive(selectMultiplayerOnly && !hasRace && Championship.TutorPassed && HasCurrentCar && isChampCar);
        comingSoonRight.SetActive(selectMultiplayerOnly && !hasRace && !comingSoonChampRight.activeSelf);
        messageStreetTypeNeeded.SetActive(selectStreetTypeNeeded);
    }

    /// <summary>
    /// Both panels show the same collected/required pair. Text is written only into a panel that is
    /// shown.
    /// </summary>
    private void SelectBlueprintPanel(bool selectStreet = false, bool selectRace = false, int collected = 0, int required = 0)
    {
        blueprintPanelStreet.SetActive(selectStreet);
        if (selectStreet)
            SetBlueprintCountText(blueprintPanelStreet, collected, required);
        blueprintPanelRace.SetActive(selectRace);
        if (selectRace)
            SetBlueprintCountText(blueprintPanelRace, collected, required);
    }

    /// <summary>
    /// The price label is written only when the buy group is shown, so currentCar is read only
    /// then. The black-market button also needs its MapPinShop to report isAvailable.
    /// </summary>
    private void SelectMainButtonStreet(bool selectBuy = false, bool selectBlackMarket = false, bool selectGet = false, bool selectRace = false)
    {
        buyButtonCommon.gameObject.SetActive(selectBuy);
        buyCommonGroup.SetActive(selectBuy);
        if (selectBuy)
        {
            var price = currentCar.info.priceCommon;
            buyCommonPriceLabel.text = Money.ToStringCommon(price);
        }
        blackMarketStreet.SetActive(selectBlackMarket && blackMarketStreet.GetComponent<MapPinShop>().isAvailable);
        blueprintGetStreet.SetActive(selectGet);
        raceButtonCommon.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// Same pattern as the street side. The premium price label is filled only when the buy group
    /// is shown.
    /// </summary>
    private void SelectMainButtonRace(bool selectBuy = false, bool selectGet = false, bool selectUpgrade = false, bool selectBlackMarket = false, bool selectRace = false)
    {
        buyButtonPremium.gameObject.SetActive(selectBuy);
        buyPremiumGroup.SetActive(selectBuy);
        if (selectBuy)
        {
            var price = currentCar.info.pricePremium;
            buyPremiumPriceLabel.text = new Money(0, (double)price).ToStringPremium(true);
        }
        blueprintGetRace.SetActive(selectGet);
        blueprintUpgradeRace.SetActive(selectUpgrade);
        blackMarketRace.SetActive(selectBlackMarket && blackMarketRace.GetComponent<MapPinShop>().isAvailable);
        raceButtonPremium.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// Both properties dereference currentCar, so callers check for null first.
    /// </summary>
    bool HasCurrentCar { get { return Settings.Instance.HasCar(currentCar.name); } }
    bool HasRaceModCurrentCar { get { return HasCurrentCar && Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod; } }

    /// <summary>
    /// Street side: buy when not owned, race button when owned without race mod, nothing once
    /// race-modded. Race side, before race mod: with 10/10 blueprints it offers upgrade if owned
    /// and get if not; with 4/10 it offers the premium buy. After race mod it shows the race
    /// button. Only the race blueprint panel is ever shown here.
    /// </summary>
    private void UpdateInfoCommonCars()
    {
        var myCurrentCarName = currentCar.name;
        var collected = CarBlueprints.GetBlueprintPartsCollected(myCurrentCarName);
        var required = CarBlueprints.GetBlueprintPartsRequired(myCurrentCarName);

        if (!HasCurrentCar)
        {
            SelectMainButtonStreet(true, false, false, false);
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else
        {
            SelectMainButtonStreet();
        }

        if (!HasRaceModCurrentCar)
        {
            if (collected >= required)
            {
                if (HasCurrentCar)
                    SelectMainButtonRace(false, false, true, false, false);
                else
                    SelectMainButtonRace(false, true, false, false, false);
            }
            else
            {
                SelectMainButtonRace(true, false, false, false, false);
            }
        }
        else
        {
            SelectMainButtonRace(false, false, false, false, true);
        }

        var needBlueprintPanelRace = !HasRaceModCurrentCar;
        SelectBlueprintPanel(false, needBlueprintPanelRace, collected, required);
        SelectWarningMessage();
    }

    /// <summary>
    /// Blueprint-only cars have no buy buttons. Street side: get when blueprints are complete,
    /// black market otherwise. The race side appears only for owned cars: upgrade with full
    /// blueprints, black market without them, race button after race mod. The street blueprint
    /// panel and street-type notice show while the car is unowned.
    /// </summary>
    private void UpdateInfoGotchaOnlyCars()
    {
        var myCurrentCarName = currentCar.name;
        var collected = CarBlueprints.GetBlueprintPartsCollected(myCurrentCarName);
        var required = CarBlueprints.GetBlueprintPartsRequired(myCurrentCarName);

        if (!HasCurrentCar)
        {
            if (collected >= required)
            {
                SelectMainButtonStreet(false, false, true, false);
            }
            else
            {
                SelectMainButtonStreet(false, true, false, false);
            }
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else
        {
            SelectMainButtonStreet();
        }

        if (HasCurrentCar)
        {
            if (!HasRaceModCurrentCar)
            {
                if (collected >= required)
                {
                    SelectMainButtonRace(false, false, true, false, false);
                }
                else
                {
                    SelectMainButtonRace(false, false, false, true, false);
                }
            }
            else
            {
                SelectMainButtonRace(false, false, false, false, true);
            }
        }
        else
        {
            SelectMainButtonRace();
        }

        if (!HasCurrentCar)
        {
            SelectBlueprintPanel(true, false, collected, required);
        }
        else if (!HasRaceModCurrentCar)
        {
            SelectBlueprintPanel(false, true, collected, required);
        }
        else
        {
            SelectBlueprintPanel();
        }

        if (!HasCurrentCar)
        {
            SelectWarningMessage(false, true);
        }
        else
        {
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Multiplayer-only cars never get buy or black-market buttons. Get appears on the street side
    /// only for an unowned car with full blueprints. Upgrade appears on the race side only for an
    /// owned car with full blueprints. An available action counts as having that side, so the
    /// coming-soon marker hides there.
    /// </summary>
    private void UpdateInfoMultiplayerOnlyCars()
    {
        var myCurrentCarName = currentCar.name;
        var collected = CarBlueprints.GetBlueprintPartsCollected(myCurrentCarName);
        var required = CarBlueprints.GetBlueprintPartsRequired(myCurrentCarName);

        var hasCarForStreet = HasCurrentCar;
        var hasCarForRace = HasRaceModCurrentCar;
        var blueprintInStreetNeedingBlueprint = false;
        var blueprintInRaceNeedingBlueprint = false;

        if (hasCarForRace)
        {
            SelectMainButtonStreet();
        }
        else if (hasCarForStreet)
        {
            SelectMainButtonStreet(false, false, false, true);
        }
        else if (collected >= required)
        {
            blueprintInStreetNeedingBlueprint = true;
            SelectMainButtonStreet(false, false, true);
        }
        else
        {
            SelectMainButtonStreet();
        }

        if (hasCarForRace)
        {
            SelectMainButtonRace(false, false, false, false, true);
        }
        else if (hasCarForStreet && collected >= required)
        {
            blueprintInRaceNeedingBlueprint = true;
            SelectMainButtonRace(false, false, true, false, false);
        }
        else
        {
            SelectMainButtonRace();
        }


        SelectBlueprintPanel(blueprintInStreetNeedingBlueprint, blueprintInRaceNeedingBlueprint, collected, required);

        var blipshow = hasCarForStreet || blueprintInStreetNeedingBlueprint;
        SelectWarningMessage(true, false, blipshow, hasCarForRace || blueprintInRaceNeedingBlueprint);
    }

    /// <summary>
    /// The local hasRaceModCurrentCar is true when the car is owned and not race-modded. Tracing it
    /// through, ownedLabelCommon shows for an owned stock car and ownedLabelPremium for a
    /// race-modded one. An unlockFlag outside the three handled values leaves the buttons as they
    /// were.
    /// </summary>
    void UpdateInfo()
    {
        var currentCarExist = currentCar != null;
        var hasCurrentCar = currentCarExist && HasCurrentCar;

        var hasRaceModCurrentCar = hasCurrentCar && !HasRaceModCurrentCar;

        carColor.gameObject.SetActive(currentCarExist);
        if (currentCarExist)
        {
            if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.InShopCommonPremium)
            {
                UpdateInfoCommonCars();
            }
            else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints)
            {
                UpdateInfoGotchaOnlyCars();
            }
            else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly)
            {
                UpdateInfoMultiplayerOnlyCars();
            }

            if (ownedLabelCommon)
            {
                ownedLabelCommon.gameObject.SetActive(hasCurrentCar && hasRaceModCurrentCar);
            }
            if (ownedLabelPremium)
            {
                ownedLabelPremium.gameObject.SetActive(hasCurrentCar && !hasRaceModCurrentCar);
            }

            // In special mode, presetCounter walks the preset list once across all toggles, and
            // each toggle takes the next matching preset. For example, with presets [plain,
            // special A, plain, special B] and 3 toggles, toggle 0 shows A and toggle 1 shows B.
            // Toggle 2 is hidden, and specialStreetPresets becomes [A.Id, B.Id].
            var carVisualSettings = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            int presetCounter = 0;
            specialStreetPresets.Clear();
            for (int i = 0; i < carColor.toggles.Count; i++)
            {
                var toggle = carColor.toggles[i];
                if (!UseOnlySpecialStreetCars && i < carVisualSettings.Presets.Count && carVisualSettings.Presets[presetCounter].PaintId != Settings.customPresetId)
                {
                    toggle.gameObject.SetActive(true);
                    toggle.GetComponent<AnimatedColor>().color = carVisualSettings.GetCarPaintById(carVisualSettings.Presets[i].PaintId).palette[0];
                }
                else if (UseOnlySpecialStreetCars)
                {
                    useRandomPresetInstedSpecial = false;
                    System.Func<CarVisualPreset, bool> checker = p => p.Special;
                    var availablePreset = carVisualSettings.Presets.Find(p => p.Special);
                    if (availablePreset == null)
                    {
                        useRandomPresetInstedSpecial = true;
                        checker = p => p.UseInRandom;
                    }

                    while (presetCounter < carVisualSettings.Presets.Count && !checker(carVisualSettings.Presets[presetCounter]))
                    {
                        presetCounter++;
                    }

                    if (presetCounter < carVisualSettings.Presets.Count && checker(carVisualSettings.Presets[presetCounter]))
                    {
                        toggle.gameObject.SetActive(true);
                        toggle.GetComponent<AnimatedColor>().color = carVisualSettings.GetCarPaintById(carVisualSettings.Presets[presetCounter].PaintId).palette[0];
                        specialStreetPresets.Add(carVisualSettings.Presets[presetCounter].Id);
                        Debug.Log("Preset " + carVisualSettings.Presets[presetCounter].Id + " has been added");
                        presetCounter++;
                    }
                    else
                        toggle.gameObject.SetActive(false);
                }
                else
                    toggle.gameObject.SetActive(false);
            }

            // The stats panels on both sides are filled for the shown car and then made visible.
            stockCarParams.SetCar(currentCar.name);
            raceCarParams.SetCar(currentCar.name);

            stockCarParams.gameObject.SetActive(true);
            raceCarParams.gameObject.SetActive(true);

        }
        else
        {
            // With no car, the all-false defaults hide every button, panel and marker.
            SelectMainButtonRace();
            SelectMainButtonStreet();
            SelectBlueprintPanel();
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Hides the first five race toggles and fills them with at most five RaceOnly presets from the
    /// car's paint data. An owned car without race mod also gets the custom preset as an extra
    /// entry. A racePresetId of 0 is replaced by the first listed preset. The selection becomes -1
    /// when the id is not in the list.
    /// </summary>
    void UpdatePresetList()
    {
        if (presets == null)
            presets = new List<int>();

        if (carList.currentCar == null)
            return;

        var settings = CarVisualSettings.LoadSettingsByCarName(carList.currentCar.name, true);
        presets.Clear();

        var counter = 0;
        for (int i = 0; i < 5; i++)
            carRacePreset.toggles[i].gameObject.SetActive(false);

        foreach (var preset in carList.currentCar.paintData.Presets)
        {
            if (preset.RaceOnly)
            {
                presets.Add(preset.Id);
                var toggle = carRacePreset.toggles[counter++];

                toggle.GetComponent<AnimatedColor>().color = settings.GetCarPaintById(settings.GetPresetById(preset.Id).PaintId).palette[0]; ;
                toggle.GetComponent<AnimatedColor>().color.a = 1f; ;
                toggle.gameObject.SetActive(true);
                if (counter >= 5)
                    break;
            }
        }

        if (HasCurrentCar && !HasRaceModCurrentCar)
        {
            presets.Add(Settings.customPresetId);
            carRacePreset.toggles[counter].gameObject.SetActive(true);
            carRacePreset.toggles[counter].GetComponent<AnimatedColor>().color = settings.GetCarPaintById(settings.GetPresetById(Settings.customPresetId).PaintId).palette[0]; ;
        }

        if (currentCar.racePresetId == 0)
            currentCar.racePresetId = presets[0];

        carRacePreset.selected = presets.FindIndex(0, presets.Count, p => p == currentCar.racePresetId);
    }

    /// <summary>
    /// The race side returns the stored race preset id. In special mode the street side returns
    /// specialStreetPresets at the selected colour. An out-of-range index, for example selection 2
    /// with 2 entries, throws, is logged, and falls back to carList.currentCar.presetId.
    /// </summary>
    int GetPresetId(bool raceOnly)
    {
        if (raceOnly)
            return carList.currentCar.racePresetId;


        try
        {
            if (UseOnlySpecialStreetCars)
                return specialStreetPresets[carColor.selected];
        }
        catch (Exception e)
        {
            Debug.LogError("Shop " + e.Message);

        }
        return carList.currentCar.presetId;
    }

    /// <summary>
    /// In special mode, the selection is stored only when it indexes a listed special preset.
    /// Otherwise it is ignored.
    /// </summary>
    void OnPaintSetChange()
    {
        if (UseOnlySpecialStreetCars)
        {
            if (carList.currentCar != null && carColor.selected < specialStreetPresets.Count)
            {
                carList.currentCar.presetId = specialStreetPresets[carColor.selected];
                Debug.Log("Selected Preset " + specialStreetPresets[carColor.selected]);
            }
        }
        else
            carList.SetPaintIdx(carColor.selected);
    }

    /// <summary>
    /// Ignores -1 and any index beyond presets, so a stale toggle selection cannot store an
    /// unlisted preset.
    /// </summary>
    void OnPresetChange()
    {
        if (carList.currentCar != null)
        {
            if (carRacePreset.selected >= 0 && carRacePreset.selected < presets.Count)
                carList.currentCar.racePresetId = presets[carRacePreset.selected];
        }
    }

    /// <summary>
    /// The selection becomes -1 when the class has no entry in carClasses.
    /// </summary>
    public void SelectCarClass(InfoCarData.CarClass carClass)
    {
        classFilter.selected = carClasses.FindIndex(a => a.carClass == carClass);
    }

    /// <summary>
    /// Uses the first sceneData entry whose scene object is active. Only the camera controller at
    /// index (int)camType is turned on and all the others are turned off, so a missing index leaves
    /// no camera controller active.
    /// </summary>
    void SetCamera(CameraType camType)
    {
        var initer = GarageInitializer.Instance;
        if (initer)
        {
            var scene = initer.sceneData.Find(a => a.scene.activeSelf);
            if (scene != null)
            {
                for (int i = 0; i < scene.cameraControllers.Count; i++)
                {
                    scene.cameraControllers[i].gameObject.SetActive(i == (int)camType);
                }
            }
        }
    }

    /// <summary>
    /// The values serve as camera-controller indices: Center 0, Left 1, Right 2.
    /// </summary>
    public enum CameraType
    {
        Center,
        Left,
        Right
    }

    /// <summary>
    /// Does nothing until a car model has been placed under carPlaceLeft. Otherwise it switches to
    /// the matching side camera before pushing the car view, and OnEnable restores the center
    /// camera later.
    /// </summary>
    void ShowCar(bool isLeft)
    {
        if (carShower.carPlaceLeft.GetAllChildren().Count == 0)
            return;

        SetCamera(isLeft ? CameraType.Left : CameraType.Right);
        ScreenController.instance.PushScreen<CarViewMenu>(true);
    }

    public void ShowLeftCar()
    {
        ShowCar(true);
    }

    public void ShowRightCar()
    {
        ShowCar(false);
    }
}
