/*
 * Drives the map screen. It shows the selected pin's title, description, picture, rewards, level
 * counter and difficulty, and it turns button presses into races, tournaments, shop or garage
 * visits and prize collection. MapSelector supplies the current map and pin. Map changes, map
 * listeners and the difficulty toggle all call Repaint, which rebuilds every widget's visibility
 * from currentPin, currentLevelData and the car-class check. The static fields prevMapIdx,
 * initialSwipe and cachedPinMode outlive the component, so the chosen map and pin mode survive
 * leaving and re-showing the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class MapScreen : IScreen
{
	public MapSelector mapSelector;

	[Space(10)]
	public UIButton raceButton;
	public GameObject raceButtonFX;
	public UIButton garageButton;
	public UIButton shopButton;
	public UIButton upgradeShopButton;
	public UIButton getPrizeButton;
	public UIButton blackMarketButton;
	public UIButton workshopButton;

	[Space(10)]
	public UILabel title;
	public UILabel description;
	public GameObject championshipDesc;
	public UILabel distanceLabel;
	public UILabel wrongCarClassLabel;
	public UILabel bossRaceLabel;
	public UITexture levelPicture;
	public GameObject difficultyIndicator;
	public ToggleSelector difficultySelector;

	[Space(10)]
	public UIWidget rewardGroup;

	[Space(10)]
	public LevelsCounter levelsCounter;
	public LevelsCounter levelsCounterBkg;
	public UILabel levelsCounterLabel;
	public UISprite levelsCounterFx;

	[Space(10)]
	public MusicController tournamentMusic;

	public DailyProgressBar dailyProgressBar;
	public TournamentBar tournamentBar;

	[Header("TVOS")]
	[SerializeField]
	private GameObject arrowLeft;
	[SerializeField]
	private GameObject arrowRight;

	[Header("Pins")]
	public MapPinBlackMarket blackMarketPin;
	public MapPinWorkShop workshopPin;
	public MapPinSplitScreen splitPin;
	public MapBarColorManager mapBarColor;

	[Space(10)]
	[Header("GS Online")]
	[SerializeField]
	private DialogBoxText TextDialogErrorTempAccount;

	public string dragText = "DRAGRACE {0}";
	public string slalomText = "SLALOM";
	public string tutorialText = "TUTORIAL";
	public string wrongCarClassText = "{0} REQUIRED";
	public string notDealerConsole = "Участники, использующие игровые приставки с маркировкой «Демонстрационный образец» не допускаются к соревнованию";

	public event Action OnRepaint;

	/// <summary>
	/// Pin selected on the map that mapSelector currently shows; it may be null, which Repaint and
	/// the race button handle by returning early.
	/// </summary>
	public MapPin currentPin
	{
		get { return mapSelector.currentMap.currentPin; }
	}

	/// <summary>
	/// Toggle i maps to levelsSequence[i], so the selected toggle index must stay within the
	/// sequence; Repaint hides toggles beyond its length.
	/// </summary>
	public LevelData.Difficulty difficulty
	{
		get { return currentPin.levels.levelsSequence[difficultySelector.selected].difficulty; }
	}

	/// <summary>
	/// Chooses the level to show and race. Slalom picks by the selected difficulty, DailyRace by
	/// progress, and every other mode takes the last available level with no difficulty filter;
	/// with no pin the result is null.
	/// </summary>
	public LevelData currentLevelData
	{
		get
		{
			if (currentPin != null)
			{
				if (currentPin.gameMode == MapPin.GameMode.Slalom)
				{
					return currentPin.levels.LastAvailableLevel(difficulty);
				}
				else if (currentPin.gameMode == MapPin.GameMode.DailyRace)
				{
					// Counts wins among played entries up to the first unplayed one, where a
					// played loss adds nothing but does not stop the count. The last element is
					// never examined, so res is at most Count - 1. Example: (played, won),
					// (played, lost), (unplayed) gives res 1.
					int res = 0;
					NetworkModel.DailyRace dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
					for(int i = 0;i < dailyRace.Elements.Count - 1; ++i)
					{
						if (dailyRace.Elements[i].Played == false)
						{
							break;
						}
						else if (dailyRace.Elements[i].Result == true)
						{
							res++;
						}
					}
					return currentPin.levels.levelsSequence[res];
				}
				else
				{
					return currentPin.levels.LastAvailableLevel(LevelData.Difficulty.Nothing);
				}
			}
			return null;
		}
	}

	[Space(10)]
	public List<RewardLabel> rewardLabels = new List<RewardLabel>();

	[Space(10)]
	public List<UIWidget> difficultyIcons = new List<UIWidget>();
	public float difficultyStep = 0.1f;

	public static int prevMapIdx = -1;
	public static bool initialSwipe = true;

	/// <summary>
	/// A tournament needs the class of its first sequence level until Championship.TutorPassed,
	/// then accepts any class; other modes use the current level's class, or All when there is no
	/// level.
	/// </summary>
	private InfoCarData.CarClass needCarClass
	{
		get
		{
			MapPin pin = currentPin;
			if (pin != null && pin.gameMode == MapPin.GameMode.Tournament)
				return Championship.TutorPassed ? InfoCarData.CarClass.All : pin.levels.levelsSequence[0].carClass;
			else
				return currentLevelData ? currentLevelData.carClass : InfoCarData.CarClass.All;
		}
	}

	/// <summary>
	/// True when the pin accepts any class or the player's current car has the required class; most
	/// of Repaint's visibility rules are gated on this.
	/// </summary>
	public bool carClassCheck
	{
		get { return needCarClass == InfoCarData.CarClass.All || needCarClass == InfoCarData.CurrentCarClass(); }
	}

	void Awake()
	{
		mapSelector.OnMapChaged += OnMapChanged;

		foreach (var map in mapSelector.maps)
		{
			map.AddListener(Repaint);
		}

		raceButton.onClick.Add(new EventDelegate(OnRaceButtonClick));
		getPrizeButton.onClick.Add(new EventDelegate(OnGetPrize));

		difficultySelector.AddListener(Repaint);

		// The workshop button only records the workshop pin mode, so the same pin is reselected
		// when this screen is activated again.
		workshopButton.AddOnClick(new EventDelegate(this.CachePin));

		shopButton.onClick.Add(new EventDelegate(() =>
		{
			GotoShop();
		}));

		garageButton.AddOnClick(new EventDelegate(() =>
		{
			OnClickGarage();
		}));


		// The bar is activated and given this screen here, before the first Repaint from OnEnable
		// calls UpdateRaceButton on it.
		tournamentBar.gameObject.SetActive(true);
		tournamentBar.mapScreen = this;
	}

	void Start()
	{
		// prevMapIdx is static, so this branch runs only until some Start has set it. It shows the
		// highest available map with its initial pin, and initialSwipe makes Update swallow the
		// resulting index change instead of treating it as a swipe.
		if (prevMapIdx == -1)
		{
			mapSelector.currentIdx = mapSelector.maxAvailableMap;
			initialSwipe = true;
			mapSelector.currentMap.SetInitPin(true);
		}
		// Recording the index now keeps Update from reading the first frame as a swipe.
		prevMapIdx = mapSelector.currentIdx;


		UpdateArrows();

		difficultySelector.ResetSelector();
	}

	/// <summary>
	/// The toggle is reset before repainting so the new map's pin isn't read with the previous
	/// map's toggle index.
	/// </summary>
	public void OnMapChanged()
	{
		difficultySelector.ResetSelector();
		Repaint();
		UpdateCareerOnSelectMap();
	}

	/// <summary>
	/// On TV builds, the left arrow is hidden on the first map and the right arrow on the highest
	/// available map.
	/// </summary>
	private void UpdateArrows()
	{
		if (Settings.TvVersion)
		{
			arrowLeft.SetActive(mapSelector.currentIdx != 0);
			arrowRight.SetActive(mapSelector.maxAvailableMap != mapSelector.currentIdx);
		}
	}

	/// <summary>
	/// Writes the selected map into the career data. Chapter is 1-based (index 2 gives chapter 3),
	/// and MaxChapter never decreases. Each mode's progress becomes the completed-level count of
	/// the pin using that mode on this map; if two pins share a mode, the later one wins.
	/// </summary>
	private void UpdateCareerOnSelectMap()
	{
		int n = mapSelector.currentIdx;
		NetworkModel.CurrentChapter currentChapter = Settings.Instance.profile.CareerData.CurrentChapter;
		currentChapter.Chapter = (n + 1);
		currentChapter.MaxChapter = Mathf.Max(mapSelector.maxAvailableMap + 1, currentChapter.MaxChapter);
		// Zeroing first makes modes with no pin on this map report 0 instead of a previous map's
		// count.
		for (LevelsSequence.RaceEventMode e = LevelsSequence.RaceEventMode.Story; e < LevelsSequence.RaceEventMode.RuntimeLast; ++e)
		{
			currentChapter.ModeProgress[(int)e] = 0;
		}
		for (int cnt = mapSelector.maps[n].pins.Count, i = 0; i < cnt; ++i)
		{
			MapPin pin = mapSelector.maps[n].pins[i];
			// Pins without a sequence, or whose mode index is outside ModeProgress, are skipped so
			// the list is never indexed past its end.
			if (pin.levels && ((int)pin.levels.mode < currentChapter.ModeProgress.Count))
			{
				currentChapter.ModeProgress[(int)pin.levels.mode] = pin.levels.GetCompletedLevels().Count;
			}
		}
	}

	void OnEnable()
	{
		Repaint();

		UpdateCareerOnSelectMap();

		// Each delayed event is offered to the maps in order until one accepts it. Accepted events
		// are removed only after the loop, since removing inside the foreach would break the
		// enumeration. Events that no map accepts stay for a later enable.
		if (Settings.Instance.profile.ProgressEvents.DelayedEvents.Count > 0)
		{
			List<int> done = new List<int>();
			foreach (int e in Settings.Instance.profile.ProgressEvents.DelayedEvents)
			{
				foreach (MapLevelSelector map in mapSelector.maps)
				{
					if (map.ProcessEvent((GameEvents.Event)e))
					{
						done.Add(e);
						break;
					}
				}
			}
			foreach (int e in done)
			{
				Settings.Instance.profile.ProgressEvents.DelayedEvents.Remove(e);
			}
		}
	}

	/// <summary>
	/// Shows at most one reward group. A negative index picks the label whose rewardTypes equal, as
	/// a set, the distinct types of the rewards, so two Money rewards match a label listing only
	/// Money. The money label shows the sum of the Money rewards only.
	/// </summary>
	void SetRewardLabels(List<Reward> rewards, int rewardIdx = -1)
	{
		if (rewardIdx < 0)
		{
			HashSet<Reward.Type> uniqueTypes = new HashSet<Reward.Type>();
			foreach (Reward r in rewards)
			{
				if (!uniqueTypes.Contains(r.type))
					uniqueTypes.Add(r.type);
			}
			// FindIndex gives -1 when no label matches, and the range check below then leaves
			// every group hidden.
			rewardIdx = rewardLabels.FindIndex((RewardLabel label)=>{
				return uniqueTypes.SetEquals(label.rewardTypes);
			});
		}

		for (int i = 0; i < rewardLabels.Count; ++i)
		{
			rewardLabels[i].group.SetActive(false);
		}

		if(rewards.Count == 0)
		{
			return;
		}

		if (rewardIdx >=0 && rewardIdx < rewardLabels.Count)
		{
			rewardLabels[rewardIdx].group.SetActive(true);
			var money = Reward.GetSumReward(
				rewards
				.Where(x=>x.type == Reward.Type.Money)
				.ToList()
			);

			var l = rewardLabels[rewardIdx].moneyLabel;
			if(l)
			{
				l.text = new Money(money.money,0).ToString(" ");
			}
		}
	}

	/// <summary>
	/// Later steps override earlier ones. The race button, reward group and shop and garage buttons
	/// are first set from the class check, then hidden for the upgrade shop. The race button is
	/// hidden again when a pin's rewards are ready, so reordering these steps changes what shows.
	/// </summary>
	void Repaint()
	{
		if (currentPin == null)
		{
			return;
		}

		MapPin pin = currentPin;
		title.text = pin.chapterName;
		// Only an exact MapPinTournament shows the championship block, because GetType is compared
		// rather than using is; subclasses get the plain description.
		if (currentPin.GetType() == typeof(MapPinTournament))
		{
			championshipDesc.SetActiveSafe(true);
			description.SetActiveSafe(false);
		}
		else
		{
			championshipDesc.SetActiveSafe(false);
			description.SetActiveSafe(true);
			description.text = pin.description;
		}

		// Difficulty toggles appear only for slalom with a matching class; each toggle is shown if
		// its index exists in the sequence and is labelled with that level's raceTitle.
		if (carClassCheck && currentLevelData && pin.gameMode == MapPin.GameMode.Slalom)
		{
			difficultySelector.gameObject.SetActive(true);
			for (int i = 0; i < difficultySelector.toggles.Count; ++i)
			{
				difficultySelector.toggles[i].gameObject.SetActive(i < pin.levels.levelsSequence.Count);
				if (i < pin.levels.levelsSequence.Count)
				{
					var level = pin.levels.levelsSequence[i];
					difficultySelector.toggles[i].GetComponentInChildren<UILabel>().text = level.raceTitle;
				}
			}
		}
		else
		{
			difficultySelector.gameObject.SetActive(false);
		}

		LevelData level1 = currentLevelData;
		if (level1)
		{
			levelPicture.mainTexture = level1.picture;
		}

		if (level1)
		{
			if (pin.gameMode == MapPin.GameMode.Tournament)
			{
				// Tournaments always use the last reward label instead of matching by reward type.
				SetRewardLabels(level1.rewards, rewardLabels.Count - 1);
			}
			else
			{
				SetRewardLabels(level1.rewards, -1);
			}
		}
		else
		{
			SetRewardLabels(new List<Reward>());
		}

		// For Ladder and Story pins, the background counter is filled to the maximum and the front
		// counter to the completed count. The label shows the next level capped at the maximum: 7
		// of 10 done reads 8/10, and 10 of 10 reads 10/10.
		bool showLevelsCounter = carClassCheck && (pin.gameMode == MapPin.GameMode.Ladder || pin.gameMode == MapPin.GameMode.Story);
		levelsCounter.gameObject.SetActive(showLevelsCounter);
		levelsCounterBkg.gameObject.SetActive(showLevelsCounter);
		levelsCounterLabel.gameObject.SetActive(showLevelsCounter);
		levelsCounterFx.gameObject.SetActive(showLevelsCounter);
		if (showLevelsCounter)
		{
			int maxCount = pin.levels.levelsSequence.Count;
			int completeCount = pin.levels.GetCompletedLevels().Count;

			levelsCounterBkg.maxLevels = maxCount;
			levelsCounterBkg.completeLevels = maxCount;
			levelsCounter.maxLevels = maxCount;
			levelsCounter.completeLevels = completeCount;
			int levelNum = Mathf.Min(completeCount + 1, maxCount);
			levelsCounterLabel.text = string.Format("{0}/{1}", levelNum, maxCount);
			// Because Min caps levelNum at maxCount, the effect stays on whenever the counter is
			// shown.
			levelsCounterFx.gameObject.SetActive(levelNum <= maxCount);
		}

		rewardGroup.gameObject.SetActive(
			carClassCheck
			&& pin.gameMode != MapPin.GameMode.BlackMarket
			&& pin.gameMode != MapPin.GameMode.Workshop
			&& pin.gameMode != MapPin.GameMode.OnlineLadder
			&& pin.gameMode != MapPin.GameMode.ATV
			&& !(pin.gameMode == MapPin.GameMode.Tournament)
			);

		// Visibility comes from the tournament bar, which is given the class check, while
		// isEnabled follows the check on its own, so a wrong class shows a disabled button.
		raceButton.gameObject.SetActive(
			tournamentBar.UpdateRaceButton(carClassCheck)
			&& pin.gameMode != MapPin.GameMode.BlackMarket
			&& !(pin.gameMode == MapPin.GameMode.Workshop)
			);
		raceButton.isEnabled = carClassCheck;
		wrongCarClassLabel.gameObject.SetActive(!carClassCheck);
		// Tutorial levels use icon 0, and other levels use their race difficulty's enum value as
		// the icon index. A value of -1, for daily races or levels that hide difficulty, hides
		// every icon, the indicator and the distance label.
		int diffIdx = -1;
		if (level1 && level1.showDifficultyInMenu && pin.gameMode != MapPin.GameMode.DailyRace)
		{
			diffIdx = level1.raceType == LevelData.RaceType.Tutorial ? 0 : (int)level1.GetRaceDifficulty();
		}
		for (int i = 0; i < difficultyIcons.Count; ++i)
		{
			difficultyIcons[i].gameObject.SetActive(carClassCheck && i == diffIdx);
		}

		difficultyIndicator.SetActive(carClassCheck && level1 != null && diffIdx >= 0);
		distanceLabel.gameObject.SetActive(carClassCheck && level1 != null && diffIdx >= 0);
		distanceLabel.text = GetRaceNameText(level1);
		bossRaceLabel.gameObject.SetActive(carClassCheck && level1 != null && level1.raceType == LevelData.RaceType.Custom);

		// If the player owns any car of the required class, the garage button is offered,
		// otherwise the shop; both appear only when the current car fails the check.
		bool foundCar = false;
		foreach (var car in Settings.Instance.profile.Cars)
		{
			if (InfoCarData.CarClassByName(car.Model) == needCarClass)
			{
				foundCar = true;
				break;
			}
		}
		garageButton.gameObject.SetActive(!carClassCheck && foundCar);
		shopButton.gameObject.SetActive(!carClassCheck && !foundCar);

		if (!carClassCheck)
		{
			wrongCarClassLabel.text = string.Format(LocaleContainer.Process(wrongCarClassText), InfoCarData.CarClassToShotName(needCarClass).ToUpper());
		}

		bool hasUpdgrade = pin.gameMode == MapPin.GameMode.UpgradeShop;
		upgradeShopButton.gameObject.SetActive(hasUpdgrade);
		if (hasUpdgrade)
		{
			wrongCarClassLabel.gameObject.SetActive(false);
			raceButton.gameObject.SetActive(false);
			rewardGroup.gameObject.SetActive(false);
			shopButton.gameObject.SetActive(false);
			garageButton.gameObject.SetActive(false);
		}

		getPrizeButton.gameObject.SetActive(false);
		// A pin carrying rewards at full progress swaps the race button for the prize button and
		// shows the pin's own rewards instead of the level's.
		if (carClassCheck && currentPin is IHaveRewards && currentPin.progress01 >= 1f)
		{
			getPrizeButton.gameObject.SetActive(true);
			tournamentBar.UpdateRaceButton(false);
			raceButton.gameObject.SetActive(false);
			SetRewardLabels((currentPin as IHaveRewards).rewards);
		}

		dailyProgressBar.gameObject.SetActive(carClassCheck && pin.gameMode == MapPin.GameMode.DailyRace);
		workshopButton.gameObject.SetActive(pin.gameMode == MapPin.GameMode.Workshop);

		UpdateArrows();
		mapBarColor.Show(pin);

		// Fires last so listeners see the finished state.
		if (OnRepaint != null)
		{
			OnRepaint();
		}
	}

	/// <summary>
	/// Finds the map whose tournament pin has the stored tournament's name and restores that
	/// tournament. It pushes the interrupted-restore screen or the underground screen depending on
	/// the result, and nothing when the result is unrecoverable. If no map matches, the stored
	/// tournament is cleared and an error is logged.
	/// </summary>
	public void RestoreTournment()
	{
		NetworkModel.TournamentInfo tournament = Settings.Instance.profile.CurrentTournament;
		List<MapLevelSelector> maps = mapSelector.maps;
		foreach (MapLevelSelector map in maps)
		{
			MapPinTournament pin = map.GetPinByMode(MapPin.GameMode.Tournament) as MapPinTournament;
			if (pin != null && pin.tournamentData.name == tournament.Tournament)
			{
				TournamentData data = map.GetCurrentTournament();
				Tournament.RestoreResult mode = Tournament.RestoreTournament(data, tournamentMusic);
				switch (mode)
				{
					case Tournament.RestoreResult.Interrupted:
						RestoreFromInterupted curScr = ScreenController.instance.PushScreen<RestoreFromInterupted>();
						if (curScr)
						{
							curScr.data = data;
							curScr.tournamentMusic = tournamentMusic;
						}
						break;
					case Tournament.RestoreResult.Restored:
						ScreenController.instance.PushScreen<UndergroundScreen>();
						break;
					case Tournament.RestoreResult.Unrecoverable:
						break;
				}
				return;
			}
		}
		Settings.Instance.profile.CurrentTournament = null;
		Debug.LogError("Unable restore tournament for " + tournament.Tournament);
	}

	/// <summary>
	/// Starts only once the league (when that feature is on) or the championship has started, and
	/// shows a message while the league tournament is locked. The price is one ticket unless force
	/// is set; when spending fails, the bank opens with that price.
	/// </summary>
	public void StartTournament(bool force)
	{
		if (LeaguesManager.featureEnabled)
		{
			if(!LeaguesManager.instance.started)
			{
				Debug.LogError("MapScreen. cann`t start Tournament because champ is not started!");
				return;
			}
			if (LeaguesManager.instance.tournamentLocked)
			{
				MsgBox.Show(LeaguesManager.instance.userNotAllowedMessage, "Идет финал!");
				return;
			}
		}
		else if ((Championship.Instance == null) || !Championship.Instance.Started)
		{
			Debug.LogError("MapScreen. cann`t start Tournament because champ is not started!");
			return;
		}

		// The map index is the current class's offset from Youth, so a class one step above Youth
		// uses maps[1]; class order must match map order.
		int mapIdx = InfoCarData.CurrentCarClass() - InfoCarData.CarClass.Youth;
		TournamentData data = mapSelector.maps[mapIdx].GetCurrentTournament();
		Money a = data.GetTournamentPrice();
		string currency = "ticket";
		if (force || a.SpendIt(Money.SpendType.Tournament, currency, 1))
		{
			Tournament gameplay = Tournament.StartNewTournament(data, tournamentMusic, force);
			if (gameplay != null)
			{
				ScreenController.instance.PushScreen<UndergroundScreen>();
			}
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.StartTournament, a);
		}
	}

	/// <summary>
	/// ATV pins go to their own screen before any level is needed. Online ladder passes the level
	/// and chapter to LadderInit. Other modes first ask for a second car when more than one is
	/// required and none are chosen, otherwise they spend gas and load the level's scene.
	/// </summary>
	void OnRaceButtonClick()
	{
		MapPin pin = currentPin;
		if (pin == null) { return; }
		if (pin.gameMode == MapPin.GameMode.ATV)
		{
			ScreenController.instance.PushScreen("ATV_select_gamemode");
			return;
		}
		LevelData level = currentLevelData;
		if (level == null) { return; }

		// The pin mode is cached before leaving so Activate can reselect it on return.
		this.CachePin();
		if (pin.gameMode == MapPin.GameMode.Tournament)
		{
			StartTournament(false);
		}
		else if (pin.gameMode == MapPin.GameMode.OnlineLadder)
		{
			Settings.Instance.levelData = level;
			Settings.Instance.levelData.levelsSequence = pin.levels;
			LadderInit.selectedInfo = new LadderInit.SelectedLevelInfo
			{
				selectedLevel = level,
				selectedSequence = pin.levels,
				selectedChapter = mapSelector.currentIdx
			};

			LadderInit screen = ScreenController.instance.GetScreen<LadderInit>();
			screen.PrepareScreen();
		}
		else
		{
			Settings.Instance.levelData = level;
			Settings.Instance.levelData.levelsSequence = pin.levels;
			if (level.requirePlayerCars > 1 && level.playerCars.Count == 0)
			{
				SecondCarSelect screen = ScreenController.instance.GetScreen<SecondCarSelect>();
				if (screen != null)
				{
					SecondCarSelect.currentLevel = level;
					ScreenController.instance.PushScreen(screen);
				}
			}
			else
			{
				// If gas can't be spent, the popup's callback re-runs this whole handler, so every
				// check repeats after refuelling.
				if (!GasData.SpendGasForRace())
				{
					GasPopup.Show(()=>
					{
						OnRaceButtonClick();
					});
					return;
				}

				PlaySoundCarStarter.Play();
				if (pin.gameMode == MapPin.GameMode.DailyRace)
				{
					DailyRaceController.PrepareDaily();
				}
				ActionButton.LoadScene(level.sceneName, level);
			}
		}

		// Reached only when no branch returned early, so the ATV, missing-level and out-of-gas
		// paths record nothing.
		StoreRaceTypeForStats();
	}

	/// <summary>
	/// Drag races put their distance into the localised template: 1/2 and 1/4 mile are listed, and
	/// any other distance shows 1. Slalom and tutorial use fixed texts; other types and a null
	/// level give an empty string.
	/// </summary>
	private string GetRaceNameText(LevelData level)
	{
		if (!level)
		{
			return string.Empty;
		}
		switch (level.raceType)
		{
			case LevelData.RaceType.Drag:
				switch (level.dragDistance)
				{
					case LevelData.DragDistance.mile_1_2:
						return string.Format(dragText.Process(), "1/2");
					case LevelData.DragDistance.mile_1_4:
						return string.Format(dragText.Process(), "1/4");
				}
				return string.Format(dragText.Process(), "1");

			case LevelData.RaceType.Slalom:
				return slalomText;
			case LevelData.RaceType.Tutorial:
				return tutorialText;
		}
		return string.Empty;
	}

	public string CurrentMapId()
	{
		var mapSelector = this.mapSelector;
		return mapSelector.currentMap.MapId();
	}

	void GotoShop()
	{
		ShopMenu shop = ScreenController.instance.PushScreen<ShopMenu>();
		shop.SelectCarClass(needCarClass);
	}

	/// <summary>
	/// Each frame refreshes the bars, then detects swipes by comparing against prevMapIdx. The
	/// first change after startup, and any change while prevMapIdx is -1, only records the index.
	/// Moving to a lower index selects the new map's last active pin and a higher one its first, so
	/// going from map 2 to map 1 lands on map 1's last pin.
	/// </summary>
	private void Update()
	{
		tournamentBar.UpdateBar(raceButton);
		if (carClassCheck)
		{
			dailyProgressBar.UpdateBar(currentPin, raceButton);
			dailyProgressBar.Repaint();
		}
		else
		{
			dailyProgressBar.SetActive(currentPin != null && currentPin.gameMode == MapPin.GameMode.OnlineLadder);
		}
			

		if (mapSelector.currentIdx != prevMapIdx)
		{
			if (initialSwipe)
			{
				initialSwipe = false;
				prevMapIdx = mapSelector.currentIdx;
				return;
			}

			if (prevMapIdx == -1)
			{
				prevMapIdx = mapSelector.currentIdx;
				return;
			}

			if (mapSelector.currentIdx < prevMapIdx)
			{
				mapSelector.currentMap.SelectLastActive();
			}
			else
			{
				mapSelector.currentMap.SelectFirstActive();
			}

			prevMapIdx = mapSelector.currentIdx;
		}
	}

	/// <summary>
	/// The rewards are handed to the display screen before it is pushed, then applied to the
	/// profile, and finally the pin is told they were collected.
	/// </summary>
	void OnGetPrize()
	{
		var rewardable = currentPin as IHaveRewards;
		if (rewardable != null)
		{
			UpgradeShopShow screenShop = ScreenController.instance.GetScreen<UpgradeShopShow>();
			var rewards = rewardable.rewards;
			screenShop.rewards = rewards;
			ScreenController.instance.PushScreen<UpgradeShopShow>();

			LevelData.ApplyRewards(rewards);
			rewardable.OnCollected();
		}
	}

	/// <summary>
	/// A progress popup stays up while a rating update runs, and the cached pin mode is reselected
	/// on every activation.
	/// </summary>
	public override void Activate()
	{
		base.Activate();

		if (Settings.Instance.IsRatingUpdating)
		{
			StartCoroutine(WaitForUpgrade());
		}

		RestoreCachedPin();
	}

	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		this.CachePin();
	}

	IEnumerator WaitForUpgrade()
	{
		ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);
		while (Settings.Instance.IsRatingUpdating)
		{
			yield return null;
		}
		ProgressPopup.Hide();
	}

	public void OnClickGarage()
	{
		CarListScreen.selectClassOnStart = needCarClass;
		ScreenController.instance.PushScreen<CarListScreen>();
	}

	/// <summary>
	/// currentPin is dereferenced, so it must not be null here.
	/// </summary>
	void CachePin()
	{
		CachePin(currentPin.gameMode);
	}

	/// <summary>
	/// After selecting by mode, the cache is refreshed from whichever pin ended up selected.
	/// </summary>
	public void RestoreCachedPin()
	{
		if (mapSelector && mapSelector.currentMap)
		{
			mapSelector.currentMap.SelectPinByMode(cachedPinMode);
			this.CachePin();
		}
	}

	public static void CachePin(MapPin.GameMode gameMode)
	{
		cachedPinMode = gameMode;
	}

	public void EnableRaceButtonFX(bool state)
	{
		raceButtonFX.SetActive(state);
	}

	/// <summary>
	/// Only these race modes are written to LastRaceType; any other mode leaves the previous value.
	/// </summary>
	void StoreRaceTypeForStats()
	{
		switch (currentPin.gameMode)
		{
			case MapPin.GameMode.Story:
			case MapPin.GameMode.Ladder:
			case MapPin.GameMode.Slalom:
			case MapPin.GameMode.Tournament:
			case MapPin.GameMode.DailyRace:
			case MapPin.GameMode.StoryBoss:
				Settings.Instance.profile.SetInfo("LastRaceType", currentPin.gameMode.ToString());
				break;
		}
	}

	/// <summary>
	/// Static, so it survives screen instances; until the first cache it holds the enum's zero
	/// value.
	/// </summary>
	static MapPin.GameMode cachedPinMode;
	static Func<Reward, bool> bes;

	#region RewardLabel

	/// <summary>
	/// One reward display group; SetRewardLabels compares rewardTypes as a set against the types of
	/// the rewards.
	/// </summary>
	[Serializable]
	public class RewardLabel
	{
		public UILabel moneyLabel;
		public GameObject group;
		public List<Reward.Type> rewardTypes = new List<Reward.Type>();
	}

	#endregion RewardLabel

	#region DifficultyButton

	[Serializable]
	public class DifficultyButton
	{
		public LevelData.Difficulty difficulty;
		public UILabel button;
	}

	#endregion DifficultyButton
}
