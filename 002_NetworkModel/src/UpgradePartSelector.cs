/*
 * Shows one part widget for each grade of the current upgrade category that still has cards left,
 * and lets the player take a part by clicking it (TV build) or by dragging a copy of it. freeCards
 * works out the cards left per grade from the free-card and premium-card settings, minus parts
 * already placed in the slots and minus one for a part being dragged. Repaint reads that map,
 * fills the toggles in order, colours each price by whether it can be afforded and hides unused
 * toggles. OnStartDrag clones the pressed widget into dragPart and wires its release to
 * OnReleaseDragPart, which destroys the clone and repaints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradePartSelector : ToggleSelector {
	[SerializeField] private UpgradeScreen upgradeScreen;
	[SerializeField] private UpgradeCategorySelector upgradeCategorySelector;
	[SerializeField] private CarUpgradeSlots carUpgradeSlots;

	/// <summary>
	/// On the TV build this is the toggle's own part; otherwise it is a clone made by OnStartDrag,
	/// destroyed on release or when the next drag starts.
	/// </summary>
	[NonSerialized] public UpgradePart dragPart;

	/// <summary>
	/// Set by OnStartDrag and cleared on release or reset; while it is set, freeCards counts the
	/// dragged part as already used.
	/// </summary>
	public bool startDrag;

	[NonSerialized] public List < EventDelegate > onDragStart = new List < EventDelegate >();
	[NonSerialized] public List < EventDelegate > onDragEnd   = new List < EventDelegate >();

	public event Action < UpgradePart > OnPartClick;

	public List < UILabel > priceLabels = new List < UILabel >();
	public Color greenPrice             = Color.green;
	public Color redPrice               = Color.red;

	private InfoCarData.CarClass carClass => InfoCarData.CurrentCarClass();

	/// <summary>
	/// Values can go below zero, because installed parts are subtracted without a floor. Example: 3
	/// free Common cards with 1 Common placed gives 2, and dragging a Common of this category gives
	/// 1.
	/// </summary>
	public Dictionary < UpgradeData2.UpgradeGrade, int > freeCards {
		get {
			var localFreeCards =
				Settings.Instance.GetFreeUpgradeCardsByClass(carClass.ToString());

			var currentCategory = upgradeCategorySelector.currentCategory;

			var dict = new Dictionary < UpgradeData2.UpgradeGrade, int >();
			// Any grade in this range equal to Nothing is stored as 0 without reading the
			// free-card table.
			for (var grade = UpgradeData2.UpgradeGrade.Common;
				grade < UpgradeData2.UpgradeGrade.Blueprint;
				++grade) {
				// количество установленных деталей
				var count = carUpgradeSlots.upgradeList.Count(currentCategory, grade);

				var value = 0;
				if (grade != UpgradeData2.UpgradeGrade.Nothing) {
					// количество бесплатных деталей в закладке за вычетом количества установленных деталей
					value = localFreeCards[currentCategory][grade] - count;
				}

				dict.Add(grade, value);
			}

			var premiumCards = Settings.Instance.premiumCards;
			// A grade with premium cards gets its value replaced rather than added to, and premium
			// grades outside the first loop's range are added here.
			foreach (var pair in premiumCards[currentCategory]) {
				var grade = pair.Key;
				var cnt   = pair.Value;
				if (cnt == 0) {
					continue;
				}

				if (!dict.ContainsKey(grade)) {
					dict.Add(grade, 0);
				}

				var count = carUpgradeSlots.upgradeList.Count(currentCategory, grade);
				dict[grade] = cnt - count;
			}

			// The dragged part is counted as taken, so its grade shows one card fewer until the
			// drag ends.
			if (startDrag && dragPart && dragPart.category == currentCategory) {
				dict[dragPart.grade]--;
			}

			return dict;
		}
	}

	protected override void Awake () {
		upgradeCategorySelector.AddListener(Repaint);
		// Selected toggles only switch their colliders off when a joystick drives the selection.
		disableCollidersIfSelected = InputWrapper.isJoystickConnected;
	}

	protected override void OnEnable () {
		Repaint();
		// If the repaint hid the selected toggle, the selection moves to the last visible one.
		if (selected >= 0 && selected < toggles.Count &&
			!toggles[selected].gameObject.activeSelf) {
			SelectLastActive();
		}
	}

	/// <summary>
	/// Grades are walked from Silver down to just above Nothing, so widgets fill the toggles left
	/// to right in descending grade order. Example: if Silver has 0 cards and the next two grades
	/// have 2 and 1, toggles 0 and 1 show those grades.
	/// </summary>
	public void Repaint () {
		var carClass     = InfoCarData.CurrentCarClass();
		var currentModel = Settings.Instance.currentCar.Model;

		var cards = freeCards;

		var currentCategory = upgradeCategorySelector.currentCategory;
		var partsCnt        = 0;
		// The price of parts already placed is added to each part price, so a red label means the
		// total would not be affordable.
		var currentPrice    = upgradeScreen.GetCurrentUpgradesCost();
		//выводим части по убыванию, в порядке расположения виджетов в инспекторе
		for (var grade = UpgradeData2.UpgradeGrade.Silver;
		                  (int) grade > (int) UpgradeData2.UpgradeGrade.Nothing; --grade) {
			//если у нас осталось карт этого грейда, выводим виджет в ряд
			var cnt = cards[grade];
			if (cnt <= 0 || partsCnt >= toggles.Count) {
				continue;
			}

			var toggle = toggles[partsCnt];
			// With a joystick the toggle component handles selection; without one, the collider
			// takes touch input.
			toggle.enabled = InputWrapper.isJoystickConnected;
			toggle.GetComponent < Collider >().enabled = !InputWrapper.isJoystickConnected;
			var part = toggle.GetComponent < UpgradePart >();
			part.gameObject.SetActive(true);
			part.category  = currentCategory;
			part.carClass  = carClass;
			part.count     = cnt;
			part.grade     = grade;
			part.isPremium = UpgradeData2.IsPremiumGrade(grade);

			var price = UpgradeData2.GetPartPrice(
				currentCategory, grade, currentModel,
				carUpgradeSlots.fixedUpgrades.raceMod, false);
			var priceLabel = priceLabels[partsCnt];
			priceLabel.text = price.ToString(" ", true);
			var canBuy = (price + currentPrice).CanIbuyIt();

			var animatedColor = priceLabel.GetComponent < AnimatedColor >();
			animatedColor.color = canBuy ? greenPrice : redPrice;

			// The loop counter is copied so that each delegate keeps its own index.
			var buttonIndex = partsCnt;
			if (Settings.TvVersion) {
				// The lists are cleared before adding, so repeated repaints do not stack handlers.
				part.onClick.Clear();
				part.onClick.Add(new EventDelegate(() => {
					OnClick(buttonIndex);
				}));
			} else {
				part.onPress.Clear();
				part.onPress.Add(new EventDelegate(() => {
					OnStartDrag(buttonIndex);
				}));
			}

			part.Repaint();
			++partsCnt;
		}

		// The last three toggles are left out of the hiding loop, so they are never deactivated
		// here.
		const int spaceCnt = 3;
		//others toggles deactivated
		for (int i = partsCnt, cnt = toggles.Count - spaceCnt; i < cnt; ++i) {
			toggles[i].gameObject.SetActive(false);
		}
	}

	private bool needSystem {
		get {
			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Induction) {
				return !carUpgradeSlots.fixedUpgrades.turboCharged;
			}

			if (upgradeCategorySelector.currentCategory == UpgradeData2.UpgradeCategory.Nitro) {
				return !carUpgradeSlots.fixedUpgrades.nitroSystem;
			}

			return false;
		}
	}

	/// <summary>
	/// dragPart is set even when a missing system blocks the OnPartClick event.
	/// </summary>
	private void OnClick (int partIdx) {
		dragPart = toggles[partIdx].GetComponent < UpgradePart >();

		if (needSystem) {
			return;
		}

		OnPartClick?.Invoke(dragPart);
	}

	private void OnReleaseDragPart () {
		startDrag = false;
		if (dragPart) {
			// onDragEnd runs before the clone is destroyed, so listeners can still read dragPart.
			EventDelegate.Execute(onDragEnd);
			Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	private void OnStartDrag (int partIdx) {
		if (dragPart) {
			Destroy(dragPart.gameObject);
		}

		startDrag = true;
		var partSelected = toggles[partIdx].GetComponent < UpgradePart >();
		dragPart              = Instantiate(partSelected.gameObject).GetComponent < UpgradePart >();
		dragPart.name         = "DragPart";
		// The clone sits under the same parent at its local origin; the depth bump below draws it
		// above the row.
		dragPart.transform.parent        = partSelected.transform.parent;
		dragPart.transform.localPosition = Vector3.zero;
		dragPart.transform.localScale    = partSelected.transform.localScale;

		var dragElement = dragPart.gameObject.AddComponent < DragElement >();
		dragElement.onRelease.Clear();
		dragElement.onRelease.Add(new EventDelegate(OnReleaseDragPart));

		var sprites = dragPart.GetComponentsInChildren < UISprite >();
		var labels  = dragPart.GetComponentsInChildren < UILabel >();
		foreach (var sprite in sprites) {
			sprite.depth += 100;
		}

		foreach (var label in labels) {
			label.depth += 100;
		}

		dragPart.isPremium = partSelected.isPremium;
		// The clone always shows a single card, whatever the count on its source widget.
		dragPart.count     = 1;
		dragPart.Repaint();
		// Repaint runs after startDrag is set, so the row already shows one card fewer when
		// onDragStart fires.
		Repaint();
		EventDelegate.Execute(onDragStart);
	}

	/// <summary>
	/// Drops the reference and the drag flag without destroying the object or firing onDragEnd,
	/// then repaints so the counts return.
	/// </summary>
	public void ResetDragPart () {
		if (dragPart) {
			dragPart   = null;
			startDrag  = false;
			Repaint();
		}
	}
}
