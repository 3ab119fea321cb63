/*
 * Shows the slot-replacement hint on the upgrade screen: each frame it checks whether the selected
 * category has a new part while all fixed slots are full, and if so runs the shared put-in-slot
 * hint with the replace tip type and returns to the upgrade screen. The loop ends once that tip
 * has been shown.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// подсказка "В слоте уже установлено улучшение этого типа перетащите улучшение на слот чтобы завершить замену."
/// </summary>
public class TutorialUpgradeReplace: TutorialBase
{
	// установить улучшение подсказка
	IEnumerator UpgradeScreenInstallUpgrades()
	{
		UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);

		screen.input.inputAccept = false;

		AnimatorState buttonAnimator = screen.installButton.GetComponent<AnimatorState>();
		buttonAnimator.animator.SetBool("fx", true);

		bool clicked = false;
		// A temporary click handler marks the real press; it is removed once seen so later presses
		// are unaffected.
		EventDelegate handle = new EventDelegate(() => { clicked = true; });
		screen.installButton.onClick.Add(handle);
		while (!clicked)
		{
			ScreenInputSupport.SetInput(screen.installButton, true);
			if (Settings.TvVersion) // перемещаемся по подсказке
				yield return SelectControlOnScreenTVOS(screen, screen.installButton.gameObject);
			yield return new WaitForSeconds(0.1f);
		}
		screen.installButton.onClick.Remove(handle);

		ScreenController.instance.PopScreenTo<UpgradeScreen>();

		buttonAnimator.animator.SetBool("fx", false);

		// переходим на экран улучшений, если ещё не перешли
		if (!IsScreen<UpgradeScreen>())
			ScreenController.instance.PopScreenTo<UpgradeScreen>();

		screen.input.inputAccept = true;
	}

	protected override IEnumerator Activate()
	{
		while (!TipWasShowed(MenuTips.TipType.UpgradeReplace))
		{
			yield return StartCoroutine(TutorialBase.WaitForScreen<UpgradeScreen>());

			UpgradeScreen screen = ScreenController.instance.GetScreen<UpgradeScreen>(true);
			CarUpgradeSlots slots = screen.carUpgradeSlots;

			int catIdx = screen.upgradeCategorySelector.selected;
			bool needUpgrade = screen.upgradeCategorySelector.sections[catIdx].iconNew.gameObject.activeSelf;
			bool isFull = screen.carUpgradeSlots.fixedNum >= screen.carUpgradeSlots.fixedUpgrades.maxUpgradeCount;
			List<UIToggle> parts = screen.upgradePartSelector.toggles;
			bool hasPart = (parts.Count > 0 && parts[0].gameObject.activeSelf);
			// Hint only when the category shows its new icon, fixed slots are at their maximum,
			// the first part toggle is visible and nothing is waiting to be installed.
			if (needUpgrade && isFull && hasPart && slots.numToInstall == 0)
			{
				yield return StartCoroutine(TutorialUpgrade.UpgradeScreenTipPutInSlot(MenuTips.TipType.UpgradeReplace));

				ScreenController.instance.PopScreenTo<UpgradeScreen>();
			}
			// Yields a frame per check so the loop does not spin.
			yield return null;
		}
	}
}
