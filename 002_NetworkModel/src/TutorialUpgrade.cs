/*
 * Guides the player through installing upgrades and then starting a race. Activate forces the
 * Engine category, then for each category in upgradeList that still has free parts and whose
 * install event is not yet recorded, runs three coroutines in order: choose the category tab, drop
 * a part into a slot, press install. Each waits by polling every 0.1 s for the screen state it
 * expects, and TV builds also move focus to the highlighted control. Afterwards it points at the
 * race button and the story pin on the map. TutorialUpgradeReplace reuses the put-in-slot step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Подсказки для крафта
/// </summary>
public class TutorialUpgrade: TutorialBase
{
	/// <summary>
	/// Categories taught in order; entry i is checked against upgradeEvents[i], so the list may
	/// hold at most three.
	/// </summary>
	public List<UpgradeData2.UpgradeCategory> upgradeList = new List<UpgradeData2.UpgradeCategory>();
	private static WaitForSeconds _waitForSeconds01 = new WaitForSeconds(0.1f);
	private static GameEvents.Event[] upgradeEvents = new[]
	{
		GameEvents.Event.TutorialUpgrade1Install,
		GameEvents.Event.TutorialUpgrade2Install,
		GameEvents.Event.TutorialUpgrade3Install
	};



  /// <summary>
  /// Adds up the free card counts of every entry under the category for the current car class; e.g.
  /// entries 2 and 1 give 3. Returns 0 when the category has none.
  /// </summary>
  public static int GetFreePartUpgradeCount(UpgradeData2.UpgradeCategory category)
  {
    var carClass = InfoCarData.CurrentCarClass();
    var freeCardUpgrades = Settings.Instance.GetFreeUpgradeCardsByClass(carClass.ToString());
    var freeCategoryUpgrades = 0;
    if (freeCardUpgrades.ContainsKey(category))
    {
      foreach (var variable in freeCardUpgrades[category])
      {
        freeCategoryUpgrades += variable.Value;
      }
    }
		
    return freeCategoryUpgrades;
  }
	// положить улучшение в слот подсказка
	public static IEnumerator UpgradeScreenTipPutInSlot(MenuTips.TipType tipType)
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);
		MenuTips.ShowMenuTip(tipType);
		if (Settings.TvVersion)
		{
			GameObject firstUpgradePart = screen.upgradePartSelector.toggles[0].gameObject;
			ScreenController.ScreenInput.SetInput(firstUpgradePart, true);
			yield return SelectControlOnScreenTVOS(screen, firstUpgradePart); // перемещаемся по подсказкам
		}
		else
		{
			// Non-TV builds add input components here so the part list and slots accept drags;
			// they are removed again once the part is placed.
			screen.upgradePartSelector.gameObject.AddComponent<ScreenController.ScreenInput>().inputAccept = true;
			screen.carUpgradeSlots.gameObject.AddComponent<ScreenController.ScreenInput>().inputAccept = true;
		}
		screen.tutorialInstallUpgrade = true;
		screen.upgradeCategorySelector.enableInput = true;
		screen.upgradeToRace.isEnabled = false;

		// Any change in the free slot count, up or down, counts as the part having been placed.
		int saveCount = screen.carUpgradeSlots.freeSlotNum;
		while (saveCount == screen.carUpgradeSlots.freeSlotNum)
			yield return _waitForSeconds01;

		screen.tutorialInstallUpgrade = false;

		if (!Settings.TvVersion)
		{
			screen.upgradePartSelector.RemoveComponent<ScreenController.ScreenInput>();
			screen.carUpgradeSlots.RemoveComponent<ScreenController.ScreenInput>();
		}

		ScreenController.instance.PopScreen(1);
	}

	// выюрать вкладку улучшения в выпадающем окне
	public static IEnumerator UpgradeScreenSelectCategory(UpgradeData2.UpgradeCategory category)
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);
		UpgradeCategorySelector selector = screen.upgradeCategorySelector;
		int catIdx = selector.categories.FindIndex(a => a == category);
		UIToggle catToggle = selector.toggles[catIdx];
		// Does nothing when the category is already selected, so no tip is shown and no screen is
		// popped.
		if (selector.currentCategory != category)
		{
			MenuTips menuTips = MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeCategory);
			MenuTips.MenuTip tip = menuTips.tips.Find(a => a.type == MenuTips.TipType.UpgradeCategory);
			selector.enableInput = true;
			screen.upgradeToRace.isEnabled = false;
			Vector3 pos = catToggle.transform.position;
			// Moves the tip over the category toggle but keeps the tip's own depth.
			pos.z = tip.root.transform.position.z;
			tip.root.transform.position = pos;
			ScreenInputSupport.SetInput(catToggle, true);
			if (Settings.TvVersion)
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(screen, catToggle.gameObject); // перемещаемся по подсказкам
			}

			screen.tutorialSelectCategory = true;
			while (selector.currentCategory != category)
				yield return _waitForSeconds01;

			screen.tutorialSelectCategory = false;
			ScreenController.instance.PopScreen(1);
		}
	}

	// установить улучшение подсказка
	public static IEnumerator UpgradeScreenInstallUpgrades()
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);

		MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeInstall);
		screen.input.inputAccept = false;
		screen.upgradeCategorySelector.enableInput = true;
		screen.upgradeToRace.isEnabled = false;

		AnimatorState buttonAnimator = screen.installButton.GetComponent<AnimatorState>();
		buttonAnimator.animator.SetBool("fx", true);
		ScreenInputSupport.SetInput(screen.raceBtn, false);

		screen.tutorialInstallUpgrade = true;
		if (Settings.TvVersion)  // перемещаемся по подсказке
		{
			yield return null;
			yield return SelectControlOnScreenTVOS(screen, screen.installButton.gameObject);
		}

		// The install button is re-enabled on every pass, so it stays usable until no upgrades are
		// left to install.
		while (screen.carUpgradeSlots.numToInstall > 0)
		{
			ScreenInputSupport.SetInput(screen.installButton, true);
			yield return _waitForSeconds01;
		}

		screen.tutorialInstallUpgrade = false;
		buttonAnimator.animator.SetBool("fx", false);

		// переходим на экран улучшений, если ещё не перешли
		if (!IsScreen<UpgradeScreen>())
			ScreenController.instance.PopScreenTo<UpgradeScreen>();

		screen.input.inputAccept = true;
	}


	protected override IEnumerator Activate()
	{
		while (!TipWasShowed(MenuTips.TipType.UpgradeRace))
		{
			yield return StartCoroutine(WaitForScreen<UpgradeScreen>());

			GameEvents.Push(GameEvents.Event.TutorialUpgradeScreenOpen);
			UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);
			// Setting the category may not take effect in the same frame, so it is reassigned each
			// frame until it reads back Engine.
			while (screen.upgradeCategorySelector.currentCategory != UpgradeData2.UpgradeCategory.Engine)
			{
				screen.upgradeCategorySelector.currentCategory = UpgradeData2.UpgradeCategory.Engine;
				yield return null;
			}

			// менюшка с улучшениями
			for (int i = 0; i < upgradeList.Count; i++)
			{
				UpgradeData2.UpgradeCategory category = upgradeList[i];
				// Skip categories whose install was already recorded or that have no free parts
				// left.
				if (GameEvents.EventState(upgradeEvents[i]))
					continue;
				if (GetFreePartUpgradeCount(category) <= 0)
					continue;

				if (screen.upgradeCategorySelector.currentCategory != category)
				{
					yield return StartCoroutine(UpgradeScreenSelectCategory(category));
					GameEvents.Push(GameEvents.Event.TutorialUpgradeTapChange1, GameEvents.Event.TutorialUpgradeTapChange2);
					// Step numbers run three per category: i = 0 logs 2 and 3 (its tab step is not
					// logged), i = 1 logs 4, 5, 6 and i = 2 logs 7, 8, 9, leaving 10 for the race
					// button.
					if (i >= 1)
						NorviDexGameEvents.LogEvent("UpgradeTutorStep" + (1 + 3 * i));
				}
				yield return StartCoroutine(UpgradeScreenTipPutInSlot(MenuTips.TipType.UpgradeDrop));
				GameEvents.Push(GameEvents.Event.TutorialUpgrade1Drag, GameEvents.Event.TutorialUpgrade2Drag, GameEvents.Event.TutorialUpgrade3Drag);
				NorviDexGameEvents.LogEvent("UpgradeTutorStep" + (2 + 3 * i));
				yield return StartCoroutine(UpgradeScreenInstallUpgrades());
				GameEvents.Push(GameEvents.Event.TutorialUpgrade1Install, GameEvents.Event.TutorialUpgrade2Install, GameEvents.Event.TutorialUpgrade3Install);
				NorviDexGameEvents.LogEvent("UpgradeTutorStep" + (3 + 3 * i));
			}

			// кнопка поехали
			MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeRace);
			NorviDexGameEvents.LogEvent("UpgradeTutorStep10");
			screen.tutorialInstallUpgrade = true;
			ScreenInputSupport.SetInput(screen.raceBtn, true);
			if (Settings.TvVersion)  // перемещаемся по подсказкам
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(screen, screen.raceBtn.gameObject);
			}

			MapScreen map = ScreenController.instance.GetScreen<MapScreen>(true);
			yield return StartCoroutine(WaitForScreen<MapScreen>());

			// Once the map opens, the story pin is selected and all map input is switched off
			// except the race button, which the difficulty tip points at.
			map.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Story);
			screen.tutorialInstallUpgrade = false;
			ScreenInputSupport.SetInput(map, false);

			GameEvents.Push(GameEvents.Event.TutorialUpgradeScreenExit);
			MenuTips.ShowMenuTip(MenuTips.TipType.RaceDifficultyLess);
			NorviDexGameEvents.LogEvent("DifficultyIndicator");
			ScreenInputSupport.SetInput(map.raceButton, true);
			if (Settings.TvVersion)  // перемещаемся по подсказкам
			{
				yield return null;
				yield return SelectControlOnScreenTVOS(map, map.raceButton.gameObject);
			}
		}
	}
}
