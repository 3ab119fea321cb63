/*
 * Walks the player through the tournament screens as one coroutine of four steps run in order:
 * picking opponents, the booster hint on the versus screen, a free booster purchase, and a final
 * hint on the tournament screen. Each step is skipped once its tip type has been shown. While a
 * step runs, input is switched on only for the highlighted controls, TV builds move focus to them,
 * and an event is logged.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Подсказки для турнира
/// </summary>
public class TutorialUnderground: TutorialBase
{
	protected override IEnumerator Activate()
	{
		// выбор оппонентов
		while (!TipWasShowed(MenuTips.TipType.UnderGroundSelect))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundScreen>());
			UndergroundScreen screen = ScreenController.instance.GetScreen<UndergroundScreen>(true);
			// All screen input is switched off first, then just the race button, opponent list and
			// its toggles are switched back on; if opponents are not ready, the loop waits for the
			// screen again.
			screen.GetComponent<ScreenController.ScreenInput>().inputAccept = false;
			InfoCarData.instance.gasData.RefillGas(); // для этой подсказки нужен бензин
			if (Tournament.current && Tournament.current.opponentsRedy)
			{
				MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundSelect);
				ScreenInputSupport.SetInput(screen.raceButton, true);
				screen.opponentList.enableInput = true;
				ScreenController.ScreenInput.SetInput(screen.opponentList.gameObject, true);
				foreach (var icon in screen.opponentList.icons)
					ScreenInputSupport.SetInput(icon.toggle, true);
				if (Settings.TvVersion)
					yield return SelectControlOnScreenTVOS(screen, screen.raceButton);
				NorviDexGameEvents.LogEvent("TournamentSelectOpponent");
			}
		}

		// подсказка о бустере
		while (!TipWasShowed(MenuTips.TipType.UnderGroundVS))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundVsScreen>());
			UndergroundVsScreen sreen = ScreenController.instance.GetScreen<UndergroundVsScreen>(true);
			// The booster hint is shown only for races above Easy when the tournament holds no
			// Nitromethane yet; either way the loop waits for the player to leave this screen
			// before checking again.
			bool isHard = (sreen.currentLevelData.GetRaceDifficulty() != LevelData.RaceDifficulty.Easy);
			bool alreadyHaveBooster = Tournament.current.boosters.Contains(BoosterData.Type.Nitromethane);
			if (isHard && !alreadyHaveBooster)
			{
				sreen.Repaint();
				MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundVS);
				ScreenInputSupport.SetInput(sreen.boosterButton, true);
				ScreenController.ScreenInput.SetInput(sreen.boosterButton.gameObject, true);
				if (Settings.TvVersion)
					yield return SelectControlOnScreenTVOS(sreen, sreen.boosterButton);
				NorviDexGameEvents.LogEvent("TournamentVS");
			}
			yield return StartCoroutine(WaitForAnotherScreen<UndergroundVsScreen>());
		}

		// подсказка о покупке бустера
		System.Action<GameObject, string, bool> setVisibility = (obj, childName, isVisible) =>
		{
			Transform tr = obj.transform.Find(childName);
			if (tr)
				tr.gameObject.SetActive(isVisible);
		};

		if (!TipWasShowed(MenuTips.TipType.UnderGroundBooster))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundBoosterScreen>());
			MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundBooster);
			NorviDexGameEvents.LogEvent("TournamentBooster");

			UndergroundBoosterScreen screen = ScreenController.instance.GetScreen<UndergroundBoosterScreen>(true);
			UIButton buyBtn = screen.cells[0].buyButton;
			// The button's own handlers are copied and cleared so the tutorial click only sets
			// clicked and the booster is granted by AddRound below; the copy is put back
			// afterwards.
			List<EventDelegate> save = new List<EventDelegate>(buyBtn.onClick);
			buyBtn.onClick.Clear();
			bool clicked = false;
			// Selection 0 matches cells[0], whose buy button the hint uses.
			screen.toggleSelector.selected = 0;
			screen.toggleSelector.enableInput = true;
			buyBtn.onClick.Add(new EventDelegate(() => { clicked = true; } ));

			ScreenController.ScreenInput.SetInput(buyBtn.gameObject, true);
			ScreenInputSupport.SetInput(buyBtn, true);
			if (Settings.TvVersion)
				yield return SelectControlOnScreenTVOS(screen, buyBtn);

			// Swaps the price visuals for the free-claim label while the hint is up; reversed
			// after the click.
			setVisibility(buyBtn.gameObject, "button_icon", false);
			setVisibility(buyBtn.gameObject, "button_txt", false);
			setVisibility(buyBtn.gameObject, "button_get", true);

			while (!clicked)
				yield return null;

			Tournament.current.boosters.AddRound(BoosterData.Type.Nitromethane);
			setVisibility(buyBtn.gameObject, "button_icon", true);
			setVisibility(buyBtn.gameObject, "button_txt", true);
			setVisibility(buyBtn.gameObject, "button_get", false);
			buyBtn.onClick.Clear();
			buyBtn.onClick = save;
			screen.Repaint();
			ScreenController.instance.PopScreen(1);
		}

		// экран за бензином
		if (!TipWasShowed(MenuTips.TipType.UndergroundCheapBooster))
		{
			yield return StartCoroutine(WaitForScreen<UndergroundScreen>());
			MenuTips.ShowMenuTip(MenuTips.TipType.UndergroundCheapBooster);
			ScreenInputSupport.SetInput(ScreenController.instance.GetScreen<UndergroundScreen>(true), true);

			// ждем пока экран сменится
			bool screenHasChanged = false;
			// Any change to the screen stack ends the wait; the handler is removed afterwards so
			// it does not keep firing.
			EventDelegate onScreenChanged = new EventDelegate(() => { screenHasChanged = true; });
			ScreenController.instance.onScreenStackChanged.Add(onScreenChanged);
			while (!screenHasChanged)
				yield return null;
			ScreenController.instance.onScreenStackChanged.Remove(onScreenChanged);

			MenuTips.HideMenuTip(MenuTips.TipType.UndergroundCheapBooster);
			NorviDexGameEvents.LogEvent("TournamentCheapBooster");
		}
	}
}
