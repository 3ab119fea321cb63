/*
 * Runs the car upgrade screen. The player picks a category, places parts into slots through
 * UpgradePartSelector and CarUpgradeSlots, sees the total price and installs the parts, or first
 * buys a turbo or nitro system when the category needs one. Repaint is the central refresh for
 * every widget on the screen. It runs on enable, on a category change, when the slot list changes
 * and after an install. InstallIt spends the money, swaps cards between the player's stock and the
 * fixed upgrades, writes the upgrades back to the current car and saves. A blueprint panel sells
 * missing blueprint parts for premium money, and Select throttles repeated directional input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CarX;
using UnityEngine;

public class UpgradeScreen : IScreen {
	public UpgradeCategorySelector upgradeCategorySelector;
	public UpgradePartSelector upgradePartSelector;
	public CarUpgradeSlots carUpgradeSlots;

	/// <summary>
	/// Repaint looks these up by the current category; a category with no entry leaves both labels
	/// empty.
	/// </summary>
	public List < CategoryDescription > categoryDescriptions = new List < CategoryDescription >();
	public List < LevelData > needCompleteLevelsForFreeDemount = new List < LevelData >();

	private CarInfoDesk carInfoDesk => CarInfoDesk.Instance;

	private InfoCarData.CarClass carClass => InfoCarData.CurrentCarClass();

	//buy system
	[Header("Buy system")]
	public UIButton buySystemButton;
	public UILabel buySystemPrice;
	public UILabel buySystemPriceGold;
	public UIWidget buySystemGroup;
	public UILabel systemTurboName;
	public UILabel systemNitroName;

	//install
	[Header("Install")]
	public UIWidget installGroup; //группа с кнопкой и нет деталлей
	public UIButton installButton;
	public UILabel installButtonLabel;
	public UIWidget noPartsGroup;

	public UIButton raceBtn;
	public UIWidget noSelectLabel; //label with "Drag item"

	public UIButton upgradeToRace;

    [Header("blueprint logic")]
    public GameObject blueprintPanelNoBuy;
    public UILabel blueprintCountLabelNoBuy;
    public GameObject blueprintPanel;
	public UILabel blueprintCountLabel;
	public UILabel blueprintPrice;
	public UIButton blueprintBuyButton;
	public UIButton blueprintUpgradeButton;
	
	[Header("Pins")]
	public MapPinBlackMarket pinBlackMarket;
	public MapPinWorkShop pinWorkShop;
	
	[Header("Category")]
	public UILabel categoryNameLabel;
	public UILabel categoryDescriptionLabel;

	public CarParamsView carParamsView;

	public bool tutorialInstallUpgrade;
	public bool tutorialSelectCategory;
	private EventDelegate OnExitDelegate;

	public KeyCode keyCodeLeft;
	public KeyCode keyCodeRight;
	public KeyCode keyCodeApply;
	public KeyCode keyCodeBuySystem;
	public KeyCode keyCodeCategoryLeft;
	public KeyCode keyCodeCategoryRight;

	public string axisPartSelectName;
	public string axisPartSelectName2;
	private UIAxesList.AxesName axisPartSelect;
	private UIAxesList.AxesName axisPartSelect2;

	/// <summary>
	/// Used only by Select to run auto-repeat: a pause flag, whether a repeat is under way, and its
	/// direction.
	/// </summary>
	private bool selectPaused, selectStarted;
	private bool selectDirection;

    private const bool SELECT_RIGHT = false;
    private const bool SELECT_LEFT = true;

	private int categoryToggle;
	private int slotToggle;

	/// <summary>
	/// Holds one instantiated, inactive car per model name, so UpdateCarParamsView loads and
	/// instantiates each model only once.
	/// </summary>
	private Dictionary < string, Tuple < Car, CarDesc > > cache = new Dictionary < string, Tuple < Car, CarDesc > >();

	private UpgradeData2.UpgradeGrade selectedgrade;
	/// <summary>
	/// Index of the part toggle that OnEnable and OnExit reselect, and that Repaint reads when
	/// placing the selected part.
	/// </summary>
	private int selectedId;

	/// <summary>
	/// While true, Repaint puts the selected part's grade into the selected slot, and the back
	/// button leaves this mode before leaving the screen.
	/// </summary>
	bool upgradeSelected = InputWrapper.isJoystickConnected;
	
	private bool notActiveScreen;

	/// <summary>
	/// Seconds between repeated moves while input is held, and the longer wait before the repeat
	/// starts.
	/// </summary>
	private float pauseTime     = 0.1f;
	private float longPauseTime = 0.85f;

    private delegate void Selection ();

    public event Action OnNitroInstall, OnTurboInstall;

    [Serializable]
    public class CategoryDescription {
        public UpgradeData2.UpgradeCategory category;
        public string title;
        public string description;
    }

    /// <summary>
    /// True when the category is Induction without a turbo, or Nitro without a nitro system; the
    /// screen then sells the system instead of parts.
    /// </summary>
    private bool needSystem
    {
        get
        {
            if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction)
                return !carUpgradeSlots.fixedUpgrades.turboCharged;

            if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro)
                return !carUpgradeSlots.fixedUpgrades.nitroSystem;

            return false;
        }
    }

    void Awake()
    {
        // Both buttons call InstallIt, which decides between buying the system and installing
        // parts by checking needSystem.
        installButton.onClick.Add(new EventDelegate(OnClick_Install));

        buySystemButton.onClick.Add(new EventDelegate(OnClick_Install));

        upgradeCategorySelector.AddListener(OnCategoryChanged);
        carUpgradeSlots.onUpgradeListChanged.Add(new EventDelegate(Repaint));

        if (upgradeToRace) upgradeToRace.onClick.Add(new EventDelegate(OnUpgradeToRace));

        raceBtn.onClick.Add(new EventDelegate(GotoMap));

        blueprintBuyButton.onClick.Add(new EventDelegate(OnBuyButtonPressed));
        blueprintUpgradeButton.onClick.Add(new EventDelegate(OnUpgradeButtonPressed));


        axisPartSelect = UIAxesList.GetAxesByName(axisPartSelectName);
		    axisPartSelect2 = UIAxesList.GetAxesByName(axisPartSelectName2);
    }

    void OnClick_Install()
    {
        InstallIt();
    }

    void OnEnable()
    {
        upgradeSelected = false;
        // Picks the category with the fewest installed parts, repaints, then resets the animators
        // of the visible part toggles.
        SelectCategoryUpgradesMin();
        Repaint();

        foreach (var toggle in upgradePartSelector.toggles) {
            if (!toggle.gameObject.activeInHierarchy) continue;

		        var animator = toggle.GetComponent < Animator >();
		        animator.SetBool("reset", true);
		    }

		    upgradePartSelector.Select(selectedId);
    }

    public override void OnPush()
    {
        var levelSharedData = Settings.Instance.SharedData;
        // A category passed in shared data is popped, so it is used once and then removed.
        if (levelSharedData.Contains("UpgradeCategory"))
            upgradeCategorySelector.currentCategory = levelSharedData.Pop < UpgradeData2.UpgradeCategory > ("UpgradeCategory");
    }

    void Start()
    {
        carUpgradeSlots.OnRepaintCost += RepaintCost;
        // The delegate is made once so that the same instance can be added in Activate and removed
        // in OnLoseFocus.
        OnExitDelegate = new EventDelegate(OnExit);
    }

    public override void OnLoseFocus()
    {
        // On TV the base focus handling is used, and the desk's back ActionButton is switched off
        // while this screen is active; on other builds OnExit is attached to the back button only
        // while focused.
        if (Settings.TvVersion) {
            base.OnLoseFocus();
            CarInfoDesk.Instance.backButton.GetComponent < ActionButton >().enabled = true;
        } else {
            carInfoDesk.backButton.onClick.Remove(OnExitDelegate);
        }
    }

    public override void Activate()
    {
        if (Settings.TvVersion) {
            base.Activate();
            CarInfoDesk.Instance.backButton.GetComponent < ActionButton >().enabled = false;
        } else {
            carInfoDesk.backButton.onClick.Add(OnExitDelegate);
        }
    }

    void OnExit()
    {
        // Back pops the top screen if another screen is current. Otherwise it first leaves
        // part-selection mode: it clears the slot selection and the pending slot list. Only when
        // no part is selected does it pop this screen.
        if (ScreenController.instance.currentScreen != name) {
            ScreenController.instance.PopScreen(1);
        } else if (upgradeSelected) {
            upgradeSelected = false;
            upgradePartSelector.Select(selectedId);
            if (!upgradePartSelector.toggles[selectedId].gameObject.activeInHierarchy) {
                upgradePartSelector.SelectPrev();
            }
            carUpgradeSlots.Select(-1);
            carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
            Repaint();
        } else {
            carUpgradeSlots.Select(-1);
            ScreenController.instance.PopScreen(1);
        }
    }

    void OnDisable()
    {
        // Resets the slots so that parts placed but not installed do not stay when the screen
        // closes.
        carUpgradeSlots.ResetSlots();
    }

    /// <summary>
    /// Adds the price of each slot in the current category that holds a grade; example: parts at
    /// 100 and 250 give 350. When a system is needed, only the system price is returned.
    /// </summary>
    public Money GetCurrentUpgradesCost()
    {
        UpgradeData2.UpgradeCategory currentCategory = this.upgradeCategorySelector.currentCategory;
        List<NetworkModel.UpgradeCard> values = this.carUpgradeSlots.upgradeList.values(currentCategory);
        bool raceMod = this.carUpgradeSlots.fixedUpgrades.raceMod;
        string model = Settings.Instance.currentCar.Model;
        Money rhs = new Money();
        for (int i = 0; i < values.Count; i++)
        {
            UpgradeData2.UpgradeGrade grade = (UpgradeData2.UpgradeGrade)values[i].Grade;
            if (grade != UpgradeData2.UpgradeGrade.Nothing)
            {
                rhs += UpgradeData2.GetPartPrice(currentCategory, grade, model, raceMod, false);
            }
        }
        if (this.needSystem)
        {
            return UpgradeData2.GetSystemPrice(currentCategory, model, raceMod);
        }
        return rhs;
    }


    public Money GetSelectedUpgradeCost()
    {
        // Returns an empty Money when the grade is below zero or the selected toggle has no
        // UpgradePart.
        if (selectedgrade < 0)
            return new Money();

        var categoryUpgrade = upgradeCategorySelector.currentCategory;
        var raceMod = carUpgradeSlots.fixedUpgrades.raceMod;
        var model = Settings.Instance.currentCar.Model;

        var part = upgradePartSelector.toggles[upgradePartSelector.selected].GetComponent < UpgradePart >();
        if (part == null) {
            return new Money();
        }

        var gradeSelectedToInstall = part.grade;
        return UpgradeData2.GetPartPrice(categoryUpgrade, gradeSelectedToInstall, model, raceMod, false);
    }

    private void RepaintCost()
    {
        Money cost = GetCurrentUpgradesCost();

        // The install group shows only when there is a cost and no system is needed; the race
        // button shows whenever the install group is hidden.
        installGroup.gameObject.SetActive(!cost.nothing && !needSystem);
        // With a joystick, the install button only appears after a part has been selected.
        var isActive = (upgradeSelected || !InputWrapper.isJoystickConnected);
        installButton.gameObject.SetActive(isActive);
        raceBtn.gameObject.SetActive(!installGroup.gameObject.activeSelf);
        installButtonLabel.text = cost.ToString(" ", true);
    }

    private void Repaint()
    {
        upgradeCategorySelector.Repaint();
        upgradePartSelector.Repaint();

        // The slot list is cleared and the part selector repainted before the selected grade goes
        // into the selected slot, so counts are read with no pending part.
        if (upgradeSelected) {
            carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
            upgradePartSelector.Repaint();

            carUpgradeSlots.upgradeList.SetUpgrade(
                upgradeCategorySelector.currentCategory,
                upgradePartSelector.toggles[selectedId].GetComponent < UpgradePart >().grade,
                carUpgradeSlots.selected
            );
        }
		
		UpdateCarParamsView();
		
        if (needSystem) {
			carUpgradeSlots.gameObject.SetActive(false);
			buySystemGroup.gameObject.SetActive(true); 
			
			// The price label matches the currency that is above zero; if both are, the gold label
			// wins because its block runs last.
			Money currentPrice = GetCurrentUpgradesCost();
			if (currentPrice.common > 0)
			{
				buySystemPrice.gameObject.SetActive(true);
				buySystemPriceGold.gameObject.SetActive(false);
				buySystemPrice.text = GetCurrentUpgradesCost().ToString(" ", false);
			}

			if (currentPrice.premium > 0)
			{
				buySystemPrice.gameObject.SetActive(false);
				buySystemPriceGold.gameObject.SetActive(true);
				buySystemPriceGold.text = GetCurrentUpgradesCost().ToString(" ", false);
			}


			systemNitroName.gameObject.SetActive(upgradeCategorySelector.currentCategory ==
												UpgradeData2.UpgradeCategory.Nitro);
			systemTurboName.gameObject.SetActive(upgradeCategorySelector.currentCategory ==
												UpgradeData2.UpgradeCategory.Induction);
		} else {
			buySystemGroup.gameObject.SetActive(false);
			carUpgradeSlots.gameObject.SetActive(true);
			carUpgradeSlots.Repaint();
		}

		//names for categories		
		var description = categoryDescriptions.Find(a => a.category == upgradeCategorySelector.currentCategory);
		categoryNameLabel.text        = description != null ? description.title : string.Empty;
		categoryDescriptionLabel.text = description != null ? description.description : string.Empty;
		
		RepaintCost();


		var freeCardsCnt = 0;
		var freeCardVals = upgradePartSelector.freeCards.Values;
		foreach (var val in freeCardVals) {
			freeCardsCnt += val;
		}

		// A part held by a drag counts as one card, so the no-parts group stays hidden while
		// dragging the last one.
		var cntDragableCards = freeCardsCnt + (upgradePartSelector.dragPart ? 1 : 0);
		noPartsGroup.gameObject.SetActive(cntDragableCards == 0);
		noSelectLabel.gameObject.SetActive(false);
		
		// The black market pin also waits until the black market tutorial has been shown.
		pinBlackMarket.gameObject.SetActive(pinBlackMarket.isAvailable && TutorialPresentAfterFirstSlalomWithBlackMarket.isBlackMarketShowed);
		pinWorkShop.gameObject.SetActive(pinWorkShop.isAvailable);
		ValidateBlueprintPanel(true);
	}

	/// <summary>
	/// Sends an InstallUpgrade game event with the car, fame level, and story and division progress
	/// as chapter_progress strings.
	/// </summary>
	private void EmitFlurryEvents()
	{
		var evts = new List < Tuple < string, string > >
		{
			new Tuple < string, string >("Car", Settings.Instance.profile.CurrentCar),
			new Tuple < string, string >("Lvl", Fame.instance.level.ToString()),
			new Tuple < string, string >("StoryRace", Career.currentChapter + "_" +
													Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
			new Tuple < string, string >("DivisionRace", Career.currentChapter + "_" +
														Career.CurrentProgress(LevelsSequence.RaceEventMode.Division))
		};

		GameEvents.Push(GameEvents.Event.InstallUpgrade, evts, false);
	}

    public bool InstallIt()
    {
        UpgradeData2.UpgradeCategory currentCategory = this.upgradeCategorySelector.currentCategory;

        UpgradeData2.UpgradeList fixedUpgrades = this.carUpgradeSlots.fixedUpgrades;
        List<NetworkModel.UpgradeCard> list = this.carUpgradeSlots.upgradeList.values(currentCategory);
        Money currentUpgradesCost = this.GetCurrentUpgradesCost();
        string type = currentCategory.ToString().ToLower();

        // If the money cannot be spent, the bank opens with the needed cost and nothing is
        // changed.
        if (!currentUpgradesCost.SpendIt(Money.SpendType.InstallParts, type, 1))
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.InstallUpgrade, currentUpgradesCost);
            return false;
        }

        this.upgradeSelected = false;

        EmitFlurryEvents();
        // Buying a system sets its flag and raises its event; the part loop below still runs for
        // any placed cards.
        if (this.needSystem)
        {
            if (currentCategory == UpgradeData2.UpgradeCategory.Induction)
            {
                fixedUpgrades.turboCharged = true;
                    if (OnTurboInstall != null)
			                 this.OnTurboInstall();
            }
            else if (currentCategory == UpgradeData2.UpgradeCategory.Nitro)
            {
                fixedUpgrades.nitroSystem = true;
                if (OnNitroInstall != null)
			             this.OnNitroInstall();
            }
        }
        // Each placed card is taken from the player's stock; only if that succeeds does the card
        // already fixed in that slot go back to stock and the new one take its place. Example:
        // placing Silver over a fixed Common spends one Silver and returns one Common.
        for (int i = 0; i < list.Count; i++)
        {
            NetworkModel.UpgradeCard upgradeCard = list[i];
            if (upgradeCard.Grade != 0)
            {
                if (Settings.Instance.SpendUpgradeCard(carClass, (UpgradeData2.UpgradeCategory)upgradeCard.Category, (UpgradeData2.UpgradeGrade)upgradeCard.Grade))
                {
                    NetworkModel.UpgradeCard upgradeCard2 = fixedUpgrades.values(currentCategory)[i];
                    if (upgradeCard2.Grade != 0)
                    {
                        Settings.Instance.AddUpgradeCard(carClass, (UpgradeData2.UpgradeCategory)upgradeCard2.Category, (UpgradeData2.UpgradeGrade)upgradeCard2.Grade);
                    }
                    fixedUpgrades.values(currentCategory)[i] = upgradeCard;
                }
            }
        }
        // Pending slots are cleared once their cards are fixed, so they are not priced or
        // installed again.
        this.carUpgradeSlots.upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
        Settings.Instance.currentCar.Upgrades = fixedUpgrades.ToNetworkModel();
        // Zeroes the first four entries of each drag time's TypeTime list, adding entries when the
        // list is exactly that long; an empty list ends with four zeros.
        for (int i = 0; i < 4; i++)
        {
            foreach (NetworkModel.DragTime dragTime in Settings.Instance.currentCar.DragTimes)
            {
                List<double> typeTime = dragTime.TypeTime;
                if (typeTime.Count == i)
                {
                    typeTime.Add(0.0);
                }
                else
                {
                    typeTime[i] = 0.0;
                }
            }
        }

        HapticIntegration.PlayUpgradeEffect();
        // The rating update comes before the profile save and repaint, and onInstallParts fires
        // last with the slot list.
        Settings.Instance.UpdateRating(Settings.Instance.currentCar, Settings.TimeType.Basic, -1f, true, 0.02f);
        Settings.Instance.SaveProfile();
        this.Repaint();
        EventsServer.onInstallParts.Invoke(list);

        return true;
    }
	
	/// <summary>
	/// Works out the car stats twice: once from the installed upgrades and once with the pending
	/// slot cards laid over them. The parameter view shows both, along with the nitro torque and
	/// duration before and after.
	/// </summary>
	public void UpdateCarParamsView()
	{
		Tuple < Car, CarDesc > car;
		var model = Settings.Instance.currentCar.Model;
		// On a cache miss the car is instantiated and made active long enough to read its
		// description, then made inactive before it is stored.
		if (!cache.TryGetValue(model, out car)) {
			var go        = GameAssetLoader.Instance.LoadCarX(model) as GameObject;
			var instaceGo = Instantiate(go);
			instaceGo.name = go.name;
			instaceGo.SetActive(true);
			var carX = instaceGo.GetComponent < Car >();
			carX.GetCarDesc(out var descr);
			car = Tuple.Create(carX, descr);
			instaceGo.SetActive(false);
			cache[model] = car;
		}

		var upgradeList = new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades);
		var result      = UpgradeData2.ApplyUpgrades(car._2, car._1.name, upgradeList, null);
		var prevNitroTorque = result.nitroTorque;
		var prevNitroDuration = result.nitroDuration;
		car._1.SetCarDesc(result.carDescr, true);
		carParamsView.carDesc = car._1;

		for (UpgradeData2.UpgradeCategory i = UpgradeData2.UpgradeCategory.Engine;
			 i <= UpgradeData2.UpgradeCategory.Nitro;
			 ++i) {
			var vals = carUpgradeSlots.upgradeList.values(i);
			for (int j = vals.Count, n = 0; n < j; ++n) {
				var card = vals[n];
				// A pending card replaces the installed one only in slots where a grade has been
				// placed.
				if (card.Grade != 0) {
					upgradeList.values(i)[n] = card;
				}
			}
		}

		// Previewing Induction or Nitro always assumes the system is present, so its effect
		// appears in the new stats.
		upgradeList.turboCharged |=
			upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction;
		upgradeList.nitroSystem |=
			upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro;

		result = UpgradeData2.ApplyUpgrades(car._2, car._1.name, upgradeList, null);
		car._1.SetCarDesc(result.carDescr, true);
		carParamsView.newCarDesc = car._1;
		carParamsView.Repaint();
		
		carParamsView.SetupNitroTorque(car._1, prevNitroTorque, result.nitroTorque);
		carParamsView.SetupNitroDuration(prevNitroDuration, result.nitroDuration);
	}

	public void GotoMap()
	{
		// Stops running coroutines first, so repeated presses do not start two navigations.
		StopAllCoroutines();
		StartCoroutine(_GotoMap());
	}

	IEnumerator _GotoMap()
	{

        // While a rating update is running, a progress popup stays up and the wait is checked on
        // every fixed update.
        if (Settings.Instance.IsRatingUpdating)
        {
            ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
            while (Settings.Instance.IsRatingUpdating)
            {
                yield return new WaitForFixedUpdate();
            }
            ProgressPopup.Hide();
        }
		
		var screenController = ScreenController.instance;

		// Returns to the map if it is already in the stack; otherwise it goes back to the garage
		// and pushes a new map.
		if (screenController.ScreenInStack < MapScreen > ())
		{
			screenController.PopScreenTo < MapScreen > ();
		}
		else
		{
			screenController.PopScreenTo < GarageMenu > ();
			screenController.PushScreen < MapScreen > (true, true);
		}
	}
	
	/// <summary>
	/// Picks, among categories with an available grade, the one with the fewest installed parts,
	/// and a tie keeps the earlier one. Example: Engine with 2 and Tires with 0 selects Tires. If
	/// no category qualifies, the current one is kept.
	/// </summary>
	public void SelectCategoryUpgradesMin()
	{
		var selectedCategory = UpgradeData2.UpgradeCategory.Engine;
		var minAvailableUpgrades = int.MaxValue;
		foreach (var category in upgradeCategorySelector.categories)
		{
			if (UpgradeData2.GetAvailableUpgrade(category) == UpgradeData2.UpgradeGrade.Nothing)
				continue;

			var count = carUpgradeSlots.fixedUpgrades.CountNot(category, UpgradeData2.UpgradeGrade.Nothing);
			if (count < minAvailableUpgrades)
			{
				selectedCategory = category;
				minAvailableUpgrades = count;
			}
		}

		if (minAvailableUpgrades != int.MaxValue)
			upgradeCategorySelector.currentCategory = selectedCategory;
	}

	private void OnCategoryChanged () {
		// The slots and the drag are reset before the repaint, so parts from the old category are
		// not shown or priced.
		carUpgradeSlots.ResetSlots();
		upgradePartSelector.ResetDragPart();
		Repaint();
	}

	private void OnUpgradeToRace()
	{
		ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
	}

	private void ValidateBlueprintPanel(bool bluePrintPanelEnabled)
	{
		// Race-mod cars never show either blueprint panel. Gotcha-only cars get the count-only
		// panel, which has no buy button.
		if (Settings.Instance.currentCar.Upgrades.RaceMod || !bluePrintPanelEnabled)
		{
			blueprintPanel.SetActive(false);
			blueprintPanelNoBuy.SetActive(false);
			return;
		}

		var gotchaOnlyCar = CarBlueprints.GotchaOnlyCar(null);

		blueprintPanelNoBuy.SetActive(gotchaOnlyCar);
		blueprintPanel.SetActive(!gotchaOnlyCar);
		
		var curCount = CarBlueprints.GetBlueprintPartsCollected(null);
		var maxCount = CarBlueprints.GetBlueprintPartsRequired(null);

		var blueprintCount = gotchaOnlyCar ? blueprintCountLabelNoBuy : blueprintCountLabel;
		blueprintCount.text = curCount + "/" + maxCount;

		// Once the collected parts reach the required count (for example 5/5), the upgrade button
		// replaces the buy button.
		if (curCount >= maxCount)
		{
			blueprintBuyButton.gameObject.SetActive(false);
			blueprintUpgradeButton.gameObject.SetActive(true);
		}
		else
		{
			blueprintUpgradeButton.gameObject.SetActive(false);
			if (gotchaOnlyCar)
			{
				blueprintBuyButton.gameObject.SetActive(false);
				
			}
			else
			{
				blueprintBuyButton.gameObject.SetActive(true);
				blueprintPrice.text = GetCurrentCarPrice().ToStringPremium(true);
			}
		}
	}

	private Money GetCurrentCarPrice()
	{
		var currentCarInfo = InfoCarData.instance.CarInfoByName(Settings.Instance.currentCar.Model);
		// The price is the car's premium price, with nothing in common money.
		return new Money(0, currentCarInfo.pricePremium);
	}

	private void GoToShop()
	{
		ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
		ScreenController.instance.PushScreen < ShopMenu > (true, true);
	}

	private void OnBuyButtonPressed()
	{
		Money cost = GetCurrentCarPrice();

		// On success every blueprint part is filled, the profile saved and the shop opened for
		// this car; otherwise the bank opens with the price.
		if (cost.SpendIt(Money.SpendType.Blueprint, null, 1))
		{
			CarBlueprints.FillAllBlueprintParts(null);
			Settings.Instance.SaveProfile();

			GoToShop();
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BluePrintBuyUpgrade, cost);
		}
	}	

	private void OnUpgradeButtonPressed()
	{
		GoToShop();
	}

	/// <summary>
	/// Blocks repeats for the given time, then clears the flag; Select checks it before acting
	/// again.
	/// </summary>
	private IEnumerator PauseSelection (float time) {
		selectPaused = true;
		yield return new WaitForSeconds(time);
		selectPaused = false;
	}

	private void Select(Selection onSelect, bool direction)
	{

		// A first press or a change of direction acts at once and holds the repeat for
		// longPauseTime (0.85 s). While held in the same direction, it acts again each time the
		// pause ends, every pauseTime (0.1 s).
		if (!selectStarted || selectDirection != direction)
		{
			StartCoroutine(PauseSelection(longPauseTime));

			onSelect();

			selectStarted = true;
			selectDirection = direction;
			RepaintCost();
		}
		else if (!selectPaused)
		{
			onSelect();
			StartCoroutine(PauseSelection(pauseTime));
		}
	}
}
