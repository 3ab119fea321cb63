/*
 * Lets the player pick two cars to race together against the two opponents of the static
 * currentLevel, then starts that race. OnEnable sets car1 to the current chapter car, and car2 to
 * the Kristi car if owned or else the best-rated other chapter car. BuildCarList fills the list in
 * a fixed order: owned chapter cars, the Kristi car, then unowned unlocked chapter cars.
 * ownCarsNum marks the Kristi index, which OnSelectCar, UpdateButtons, GetKristi and BuyCar all
 * test. Picking in the list replaces car2, and paying for Kristi sets a profile flag that OnRace
 * clears once Kristi races. Repaint refreshes icons, buttons and the difficulty icon.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class SecondCarSelect : IScreen
{
	/// <summary>
	/// This must be set before the screen is enabled, because OnEnable returns early without it.
	/// OnRace replaces it with a working copy.
	/// </summary>
	public static LevelData currentLevel = null;

	public string kristiCar = "mini_jcv";
	public int kristiPaint = 6;

	public UndergroundOpponentList.OpponentIcon playerCar1Icon, playerCar2Icon;
	public UILabel playerCars;
	public UndergroundOpponentList.OpponentIcon opponentCar1Icon, opponentCar2Icon;
	public UILabel opponentCars;
	public UIButton switchCars;

	public CarList availableCars;
	public UILabel price, kristiPriceLabel, saveOnUpgradesLabed;

	public ObscuredInt kristiCarPrice = 20;

	public GameObject buyCarGroup, buyRaceGroup, raceGroup;
	public UIButton buyButton, raceButton, oneRaceButton;


	/// <summary>
	/// Precache items keyed by car id, filled once in Awake. Shop cars missing from it keep the
	/// list's default rating.
	/// </summary>
	Dictionary<string, CarInfoPrecache.Item> shopCarRatings = new Dictionary<string, CarInfoPrecache.Item>();
	/// <summary>
	/// Install cost text for each unowned chapter car id. BuildCarList fills it and OnSelectCar
	/// reads it.
	/// </summary>
	Dictionary<string, string> saveOnUpgrades = new Dictionary<string, string>();

	string playerName1, playerName2;
	string playerCarsFormat, opponentCarsFormat;

	public CarInfoPrecache precache, kristiPrecache;
	UpgradeData2.UpgradeGrade installUpgrades;

	public List<UIWidget> diffiIcons;

	/// <summary>
	/// A fixed index of 1, used alike for DragTimes, precache raceTimes and opponent ratings.
	/// </summary>
	static int CurrentDistance { get { return 1; } }

	/// <summary>
	/// Writes go straight to the profile without saving; a later SaveProfile, such as the one in
	/// OnRace, persists them.
	/// </summary>
	bool kristiCarOwned
	{
		get { return Settings.Instance.profile.ProgressEvents.KristiCarOwned; }
		set { Settings.Instance.profile.ProgressEvents.KristiCarOwned = value; }
	}

	SelectedCar car1, car2;
	/// <summary>
	/// Each overload builds a display opponent with the caller's name, the same fixed flags and
	/// zero fields. They differ only in where model, paint, rating and class come from.
	/// </summary>
	static NetworkModel.TournamentOpponent Create(NetworkModel.Car car, string name, InfoCarData.CarClass cls)
	{
		return new NetworkModel.TournamentOpponent(car.Model, name, false, false, 0, car.Rating, null, car.PaintId, 0, 0, (int)cls);
	}

	NetworkModel.TournamentOpponent oppCar1, oppCar2;

	static NetworkModel.TournamentOpponent Create(string model, int paintId, float rating, string name, InfoCarData.CarClass cls)
	{
		return new NetworkModel.TournamentOpponent(model, name, false, false, 0, rating, null, paintId, 0, 0, (int)cls);
	}

	static NetworkModel.TournamentOpponent Create(LevelData.OpponentCar car, string name)
	{
		// Level opponents are rated by Opponents for their set time at CurrentDistance, and they
		// take the current car class.
		return new NetworkModel.TournamentOpponent(car.car, name, false, false, 0, Opponents.Instance.GetRating(car.car, CurrentDistance, car.Time), null, car.PresetId, 0, 0, (int)InfoCarData.CurrentCarClass());
	}

	private void Awake()
	{
		playerName1 = InfoCarData.instance.driverNames.PlayerNameOrNick;
		playerName2 = InfoCarData.instance.driverNames.fixedNames[0];

		switchCars.AddOnClick(new EventDelegate(SwitchCars));

		availableCars.selectedCarDelegates.Add(new EventDelegate(delegate()
		{
			OnSelectCar();
		}));

		// The object is switched off here, so OnEnable's setup runs only when the screen is next
		// activated.
		gameObject.SetActive(false);
		foreach (CarInfoPrecache.Item item in precache.cache)
		{
			shopCarRatings[item.carId] = item;
		}

		installUpgrades = precache.installUpgrades;

		kristiPriceLabel.text = kristiCarPrice.ToString();

		buyButton.onClick.Add(new EventDelegate(BuyCar));
		oneRaceButton.onClick.Add(new EventDelegate(GetKristi));
		raceButton.onClick.Add(new EventDelegate(OnRace));
	}

	bool selectedKristi = false, selectedOwn = false;

	/// <summary>
	/// Example: with three owned chapter cars, indices 0 to 2 are owned, 3 is the Kristi car and 4
	/// onward are for sale. doNotSort keeps this order, and after two frames Repaint(true) selects
	/// car2 in the new list.
	/// </summary>
	IEnumerator<YieldInstruction> BuildCarList()
	{
		List<InfoCarData.CarInfo> chapterCars = InfoCarData.instance.carInfo.FindAll(c => (!InfoCarData.IsLocked(c.id)) && (c.carClass == InfoCarData.CarClass.Chapter1 || c.carClass == InfoCarData.CarClass.Chapter2));

		List<NetworkModel.Car> playerCars = Settings.Instance.profile.Cars.FindAll(c =>
		{
			var cls = InfoCarData.instance.CarInfoByName(c.Model).carClass;
			return cls == InfoCarData.CarClass.Chapter1 || cls == InfoCarData.CarClass.Chapter2;
		});

		List<CarList.CarData> availableCars = new List<CarList.CarData>(chapterCars.Count + playerCars.Count + 1);
		foreach (var c in playerCars)
		{
			CarList.CarData cd = new CarList.CarData(c.Model, c.PaintId);
			cd.forcedRating = (float)c.Rating;
			availableCars.Add(cd);
			// Owned models are removed by id, so a model the player owns is never offered for
			// sale, whatever its paint.
			chapterCars.RemoveAll(cc => cc.id == c.Model);
		}

		{
			CarList.CarData cd = new CarList.CarData(kristiCar, kristiPaint);
			cd.forcedRating = kristiPrecache.cache.Find(c => c.carId == kristiCar).rating;
			availableCars.Add(cd);
		}

		bool playerCarIsRace = Settings.Instance.currentCar.Upgrades.RaceMod;
		var refUpgrades = UpgradeData2.UpgradeList.CreateUpgrades(precache.installUpgrades);

		for (int i = 0; i < chapterCars.Count; i++)
		{
			CarList.CarData cd = new CarList.CarData(chapterCars[i].id, 1);
			CarInfoPrecache.Item item;
			if (shopCarRatings.TryGetValue(chapterCars[i].id, out item))
				cd.forcedRating = item.rating;
			availableCars.Add(cd);
			// The saving shown is the common cost of installing precache.installUpgrades on that
			// car, priced with the current car's RaceMod flag, e.g. "1500$".
			saveOnUpgrades[chapterCars[i].id] = string.Format("{0}$", (int)UpgradeData2.GetPartsInstallPrice(refUpgrades, chapterCars[i].id, playerCarIsRace).common);
		}

		// This count is also the Kristi car's index in the list.
		this.ownCarsNum = playerCars.Count;

		this.availableCars.doNotSort = true;
		this.availableCars.cars = availableCars;
		yield return null;
		yield return null;
		Repaint(true);
	}

	int ownCarsNum = 0;
	void OnSelectCar()
	{
		// A pick equal to car1 or car2 leaves both cars as they are. If it matches car1, the buy
		// groups are hidden; if it matches car2, they keep the last computed state.
		var same1 = availableCars.currentCar.SameCar(car1.convertedInfo.Car, car1.convertedInfo.PaintId);
		var same2 = availableCars.currentCar.SameCar(car2.convertedInfo.Car, car2.convertedInfo.PaintId);
		if (same1 || same2)
		{
			UpdateButtons(false, same1);
			return;
		}

		// Example: with ownCarsNum 3, index 3 is the Kristi slot and counts as owned only while
		// kristiCarOwned. Index 2 is an owned profile car, rebuilt from the profile so its
		// upgrades and times apply.
		bool cmn = availableCars.currentIdx == ownCarsNum;
		int idx = availableCars.currentIdx;
		bool isOwn = idx < ownCarsNum || (cmn && kristiCarOwned);

		if (isOwn && cmn == false)
		{
			car2 = new SelectedCar(Settings.Instance.GetMyCar(availableCars.currentCar.name));
		}
		else
		{
			// Shop cars and the Kristi car are built from list data, and isKristi is set only for
			// the Kristi slot.
			car2 = new SelectedCar(availableCars.currentCar.name, availableCars.currentCar.presetId, availableCars.currentCar.forcedRating, cmn);
		}

		// Price and saving labels are filled only for shop cars, whose ids BuildCarList put in
		// saveOnUpgrades.
		if (!isOwn && !car2.isKristi)
		{
			var info = InfoCarData.instance.CarInfoByName(availableCars.currentCar.name);
			price.text = ((int)info.pricePremium).ToString();
			saveOnUpgradesLabed.text = saveOnUpgrades[car2.convertedInfo.Car];
		}

		Repaint(isOwn);
	}

	/// <summary>
	/// This acts only on the Kristi slot while Kristi is not owned. If the spend fails, the bank
	/// opens with the amount needed.
	/// </summary>
	void GetKristi()
	{
		if (kristiCarOwned || availableCars.currentIdx != ownCarsNum)
			return;
		var money = new Money(0, kristiCarPrice);
		if (money.SpendIt(Money.SpendType.Car))
		{
			kristiCarOwned = true;
			Repaint(true);
		}
		else
		{
			var controller = ScreenController.instance;
			controller.ShowBank(ScreenController.Transition2Bank.GetKristi, money);
		}
	}

	void BuyCar()
	{
		var info = InfoCarData.instance.CarInfoByName(availableCars.currentCar.name);
		int price = (int)info.pricePremium;
		// Owned slots and cars with no premium price are skipped.
		if (availableCars.currentIdx < ownCarsNum || price <= 0)
			return;

		var money = new Money(0, price);
		if (money.SpendIt(Money.SpendType.Car))
		{
			string carName = availableCars.currentCar.name;
			int presetId = availableCars.currentCar.presetId;
			Settings.Instance.AddCar(carName, availableCars.currentCar.presetId, installUpgrades);
			Settings.Instance.SaveProfile();
			// The bought car moves to the old Kristi index and ownCarsNum grows by one, so owned
			// cars stay below ownCarsNum and Kristi sits at it. SelectCar re-finds the car by name
			// and paint because its index changed.
			availableCars.MoveCar(availableCars.currentIdx, ownCarsNum);
			ownCarsNum++;
			availableCars.SelectCar(carName, presetId);
			// car2 is rebuilt from the profile, so it refers to the new profile car with its
			// installed upgrades.
			car2 = new SelectedCar(Settings.Instance.GetMyCar(availableCars.currentCar.name));
			Repaint(true);
		}
		else
		{
			var controller = ScreenController.instance;
			controller.ShowBank(ScreenController.Transition2Bank.EstafetaBuyCar, money);
		}
	}

	/// <summary>
	/// The Kristi car races with the precached upgrade set, and any other car with its profile
	/// car's upgrades. The display rating becomes the runtime rating.
	/// </summary>
	void AddCar(SelectedCar car, string playerName1)
	{
		LevelData.OpponentCar player1 = new LevelData.OpponentCar("player", car.convertedInfo.Car, playerName1);
		player1.DefinePaint = true;
		player1.PresetId = car.convertedInfo.PaintId;
		player1.upgrades = new UpgradeData2.UpgradeList(car.isKristi ? UpgradeData2.UpgradeList.CreateUpgrades(kristiPrecache.installUpgrades) : car.playerCar.Upgrades);
		player1.RuntimeRating = (float)car.convertedInfo.FakeRating;
		currentLevel.playerData.Add(player1);
	}

	void OnRace()
	{
		if (!GasData.SpendGasForRace())
		{
		    // If no gas can be spent, the gas popup gets a callback that retries OnRace.
		    GasPopup.Show(()=>{ OnRace();});

			return;
		}

		// The copy takes the edits to playerData and levelsSequence, so the level it was made from
		// is left as it was. The copy survives the scene load and is listed in destroyOnLoad. Its
		// name is reset because Instantiate adds a clone suffix.
		LevelData temp = Instantiate(currentLevel);

		GarageInitializer.destroyOnLoad.Add((temp.gameObject));
		temp.name = currentLevel.name;
		currentLevel = temp;
		DontDestroyOnLoad(currentLevel.gameObject);

		currentLevel.levelsSequence = Settings.Instance.levelData.levelsSequence;
		Settings.Instance.levelData = currentLevel;

		PlaySoundCarStarter.Play(string.Empty);
		currentLevel.playerData.Clear();

		// Names follow the Kristi car: it always races as playerName2 and the other car as
		// playerName1. Without Kristi, car1 gets playerName1.
		AddCar(car1, car1.isKristi ? playerName2 : playerName1);

		AddCar(car2, car1.isKristi ? playerName1 : playerName2);

		// Racing the Kristi car uses up the paid access, so GetKristi must be paid again next
		// time.
		if (car1.isKristi || car2.isKristi)
			Settings.Instance.profile.ProgressEvents.KristiCarOwned = false;

		Settings.Instance.SaveProfile();
		ActionButton.LoadScene(currentLevel.sceneName, currentLevel);
	}

	/// <summary>
	/// playerCar is set only for profile cars. Time and AddCar use it and isKristi to choose their
	/// data source.
	/// </summary>
	struct SelectedCar
	{
		public NetworkModel.Car playerCar;
		public bool isKristi;
		public InfoCarData.CarClass cls;
		public NetworkModel.TournamentOpponent convertedInfo;

		public SelectedCar(NetworkModel.Car r)
		{
			playerCar = r;
			cls = InfoCarData.instance.CarInfoByName(r.Model).carClass;
			convertedInfo = Create(r, "player", cls);
			isKristi = false;
		}

		public SelectedCar(string model, int paintId, float rating, bool isCristi)
		{
			playerCar = null;
			isKristi = isCristi;
			cls = InfoCarData.instance.CarInfoByName(model).carClass;
			convertedInfo = Create(model, paintId, rating, "player", cls);
		}
	}

	/// <summary>
	/// Swaps which car runs first. The icons and the names OnRace assigns follow the new order.
	/// </summary>
	void SwitchCars()
	{
		SelectedCar temp = car1;
		car1 = car2;
		car2 = temp;
		Repaint(true);
	}

	/// <summary>
	/// Expects at least one chapter car in the profile, a second one unless Kristi is owned, and at
	/// least two opponents in currentLevel.
	/// </summary>
	void OnEnable()
	{
		if (!currentLevel)
			return;
		List<NetworkModel.Car> chapterPlayerCars = Settings.Instance.profile.Cars.FindAll(c =>
		{
			var cls = InfoCarData.instance.CarInfoByName(c.Model).carClass;
			return cls == InfoCarData.CarClass.Chapter1 || cls == InfoCarData.CarClass.Chapter2;
		});

		List<NetworkModel.Car> othercars = new List<NetworkModel.Car>(chapterPlayerCars);
		int idx = othercars.FindIndex(c => c.Model == Settings.Instance.profile.CurrentCar);
		// When the current car is not a chapter car, FindIndex gives -1 and the first chapter car
		// is used.
		idx = idx > -1 ? idx : 0;
		car1 = new SelectedCar(othercars[idx]);
		othercars.RemoveAt(idx);

		// Sorts by rating, highest first. The difference is scaled by 10 and truncated, so ratings
		// within 0.1 compare equal: 5.25 against 5.2 gives (int)0.5 = 0.
		othercars.Sort((NetworkModel.Car c1, NetworkModel.Car c2) => (int)(10 * (c2.Rating - c1.Rating)));

		if (kristiCarOwned)
			car2 = new SelectedCar(kristiCar, kristiPaint, kristiPrecache.cache.Find(c => c.carId == kristiCar).rating, true);
		else
			car2 = new SelectedCar(othercars[0]);

		oppCar1 = Create(currentLevel.opponentData[0], currentLevel.opponentData[0].storyName);
		oppCar2 = Create(currentLevel.opponentData[1], currentLevel.opponentData[1].storyName);

		// The labels' original format strings are kept, so every enable formats from the
		// placeholders.
		if (playerCarsFormat == null)
			playerCarsFormat = playerCars.text;
		if (opponentCarsFormat == null)
			opponentCarsFormat = opponentCars.text;
		playerCars.text = string.Format(playerCarsFormat, LocaleContainer.Process(playerName1), LocaleContainer.Process(playerName2));
		opponentCars.text = string.Format(opponentCarsFormat, LocaleContainer.Process(currentLevel.opponentData[0].storyName), LocaleContainer.Process(currentLevel.opponentData[1].storyName));
		// Repainting before the coroutine shows the picks at once; BuildCarList repaints again
		// after filling the list.
		Repaint(true);
		StartCoroutine(BuildCarList());
	}

	public override void Activate()
	{
		Repaint(true);
	}

	void Set(UndergroundOpponentList.OpponentIcon icon, NetworkModel.TournamentOpponent opData)
	{
		// Skips Setup when the icon already shows this car.
		if (icon.SameCar(opData))
			return;
		icon.Setup(opData);
	}

	void Repaint(bool ownCar)
	{
		// The switch button's parent is shown only when the caller passes true, which it does for
		// an owned car2.
		switchCars.transform.parent.gameObject.SetActive(ownCar);
		Set(playerCar1Icon, car1.convertedInfo);
		Set(playerCar2Icon, car2.convertedInfo);
		// Keeps the list's highlight on car2, so UpdateButtons reads its flags from car2's index.
		availableCars.SelectCar(car2.convertedInfo.Car, car2.convertedInfo.PaintId);

		Set(opponentCar1Icon, oppCar1);
		Set(opponentCar2Icon, oppCar2);

		UpdateButtons(true);
		// A new difficulty check starts on every repaint.
		StartCoroutine(SetRaceDifficulty());
	}

	void UpdateButtons(bool newCar = true, bool sameAsFirst = false)
	{
		if (newCar)
		{
			selectedKristi = availableCars.currentIdx == ownCarsNum;
			selectedOwn = availableCars.currentIdx < ownCarsNum || (selectedKristi && kristiCarOwned);
		}

		if (newCar || sameAsFirst == false)
		{
			buyCarGroup.SetActive(!selectedOwn && !selectedKristi);
			buyRaceGroup.SetActive(!selectedOwn && selectedKristi);
		}
		else
		{
			buyCarGroup.SetActive(false);
			buyRaceGroup.SetActive(false);
		}

		raceGroup.SetActive(selectedOwn);
	}

	float Time(SelectedCar car)
	{
		// Profile cars use their stored first drag time at CurrentDistance; other cars use the
		// Kristi precache or the shop precache.
		if (car.playerCar != null)
			return (float)car.playerCar.DragTimes[CurrentDistance].TypeTime[0];
		else
		{
			CarInfoPrecache pc = car.isKristi ? kristiPrecache : precache;
			var item = pc.cache.Find(c => c.carId == car.convertedInfo.Car);
			return item.raceTimes[CurrentDistance];
		}
	}

	/// <summary>
	/// Example: with the two cars totalling 20 s and a window from 1 to 3, opponents totalling 24 s
	/// give Easy, 22 s give Hard, and 21 s or less give Extreme.
	/// </summary>
	IEnumerator SetRaceDifficulty()
	{
		// Waits until any rating update is finished before reading times.
		while (Settings.Instance.IsRatingUpdating)
		{
			yield return null;
		}

		float oppTime = 0;
		foreach (var opp in currentLevel.opponentData)
		{
			oppTime += opp.Time;
		}

		float time = Time(car1) + Time(car2);

		var timeStep = LevelDataCommon.Instance.Get(LevelData.RaceType.Drag, currentLevel.RaceDistance);
		LevelData.RaceDifficulty diff = LevelData.RaceDifficulty.Easy;
		if( time + timeStep.to < oppTime )
			diff = LevelData.RaceDifficulty.Easy;
		else if(time + timeStep.from < oppTime && oppTime <= time + timeStep.to )
			diff = LevelData.RaceDifficulty.Hard;
		else
			diff = LevelData.RaceDifficulty.Extreme;

		for(int i = 0; i < diffiIcons.Count; ++i)
		{
			// Only the icon whose list index equals the difficulty's enum value is shown.
			diffiIcons[i].gameObject.SetActive(i == (int)diff);
		}
	}
}
