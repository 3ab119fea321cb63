/*
 * Keeps a pool of 49 clones of a template part card and, on each repaint, fills them in order with
 * every category and grade that still has cards left for the current car class, hiding the unused
 * clones. Available counts come from merging free cards with nonzero premium counts, then
 * subtracting what the slots already hold and one more for a card being dragged. On TV builds
 * cards are picked through a toggle selector and clicked, which raises onClick while enabled.
 * Elsewhere they sit in a wrapped scroll view, and a drag spawns a floating copy that raises
 * onDragStart and onDragEnd. Every drag, release, reset and click ends in Repaint so the pool
 * reflects the new counts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class WorkShopPartSelector : MonoBehaviour
{
	public event System.Action onDragStart;
	public event System.Action onDragEnd;

	public event System.Action<UpgradePart> onClick;

	public List<UpgradePart> partList { get; private set; }

	[SerializeField]
	private WorkShopSlots workShopSlots;

	[SerializeField]
	private UIWrapContent wrapContent;
	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UpgradePart firstPart;

	[SerializeField]
	public ToggleSelector toggleSelector;

	[SerializeField]
	private PlaySound2 playSound;

	bool _enable = false;

	/// <summary>
	/// Setting this also turns the toggle selector on or off and registers the object with screen
	/// input; PartOnClick ignores clicks while it is false.
	/// </summary>
	public bool Enable
	{
		get
		{
			return _enable;
		}
		set
		{
			_enable = value;
			if (toggleSelector) toggleSelector.enabled = _enable;

			ScreenController.ScreenInput.SetInput(gameObject, _enable);
		}
	}

	private void Awake()
	{
		if (Settings.TvVersion)
		{
			wrapContent.enabled = false;
			toggleSelector.enabled = true;
		}
		else
		{
			wrapContent.enabled = true;
			toggleSelector.enabled = false;
		}

		// Saved so EnableScroll can restore wheel scrolling after zeroing it during a drag.
		scrollAmount = scrollView.scrollWheelFactor;

		// Pool size: Repaint puts each shown card into the next clone by index, so it never
		// creates cards beyond these.
		int limit = 49;
		partList = new List<UpgradePart>(limit);

		for (int i = 0; i < limit; i++)
		{
			var go = Instantiate(firstPart.gameObject);
			go.name += i;
			// Clones share the template's parent and scale, so they live in the same scroll or
			// toggle container.
			go.transform.parent = firstPart.transform.parent;
			go.transform.localScale = firstPart.transform.localScale;
			partList.Add(go.GetComponent<UpgradePart>());
		}

		ResetSlotsPosition();     // Rasporedi prazne slotove za novi sadrzaj

		firstPart.gameObject.SetActive(false);
		UpdatePosition();
        foreach (var part in partList)
        {
			part.gameObject.SetActive(false);
		}

		if (toggleSelector)
		{
			toggleSelector.AddListener(OnToggleSelected);
		}

	}

	private void Start()
	{
		if (Settings.TvVersion == false)
			partList.ForEach(part => part.RemoveComponent<AnimatorState>());
	}

	public Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>> freeCards    // free cards dictionary combined with premiumCards dictionary
	{
		get
		{
			var result = new Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>>();            // Initialize combined dictionary
			var freeCards = Settings.Instance.GetFreeUpgradeCardsByClass(workShopSlots.carClass.ToString());        // Get free cards dictionary by class
			foreach (var freeCategory in freeCards)
			{
				// The inner dictionaries are the same objects returned by
				// GetFreeUpgradeCardsByClass, so the premium counts below are written into them.
				result.Add(freeCategory.Key, freeCategory.Value);
			}

			var premiumDict = Settings.Instance.premiumCards;                      // Filled premium cards dictionary
																				   // Now we should combine two dictionaries free cards and premium cards
																				   // add or modify free cards elements
			foreach (var category in result.Keys)
			{
				foreach (var pair in premiumDict[category])
				{
					var grade = pair.Key;
					var premiumCount = pair.Value;
					if (premiumCount == 0) continue;

					if (result[category].ContainsKey(grade) == false)
						result[category].Add(grade, 0);

					result[category][grade] = premiumCount;
				}
			}
			return result;
		}
	}

	public void ResetSlotsPosition()
	{
		for (int i = 0; i < partList.Count; i++)
		{
			var part = partList[i];
			var position = firstPart.transform.localPosition;
			// Lays clones out 350 units apart along x from the template, clone i at template x +
			// 350·i.
			position.x += i * 350;
			part.transform.localPosition = position;
		}
	}

	private void OnEnable()
	{
		ResetSlotsPosition();
		Repaint();
	}

	private void OnToggleSelected()
	{
		// Centers the selected toggle and blocks its input until centering finishes. It then
		// checks the left slot and leaves only the selected toggle's collider on.
		if (toggleSelector && toggleSelector.current)
		{
			var centerOn = toggleSelector.current.GetComponent<UICenterOnClick>();
			centerOn.OnClick();
			ScreenInputSupport.SetInput(toggleSelector.current, false);
			centerOn.onFinished = () => ScreenInputSupport.SetInput(toggleSelector.current, true);
			workShopSlots.CheckLeftSlotForUpgradable(toggleSelector.current.GetComponent<UpgradePart>());
			UpdateColliders();
		}
	}

	public void ResetSelector()
	{
		StartCoroutine(WaitAndReset());
	}

	/// <summary>
	/// Selection starts only after three frames. immediate makes centering snap instead of animate,
	/// and it is turned back off one frame later.
	/// </summary>
	IEnumerator WaitAndReset()
	{
		yield return null;
		yield return null;
		yield return null;
		if (toggleSelector)
		{
			toggleSelector.selected = 0;
			UICenterOnChild.immediate = true;
			if (toggleSelector.current)
				OnToggleSelected();

			yield return null;
			UICenterOnChild.immediate = false;
		}
	}
	public void Repaint()
	{
		var carClass = workShopSlots.carClass;
		var index = 0;

		var cards = freeCards;

		// Grade is the outer loop, so shown cards are ordered by grade first and category second.
		for (var grade = UpgradeData2.UpgradeGrade.Common; (int)grade < 8; ++grade)            // Loop cards grades
		{
			for (var category = UpgradeData2.UpgradeCategory.Engine; (int)category < 7; ++category)                // Loop cards categories
			{
				// Example: 3 cards owned, 1 already in the slots and the same kind being dragged
				// gives 3 − 1 − 1 = 1 shown. Zero or less hides the pairing.
				var count = cards[category][grade] - workShopSlots.ExistInStackCount(category, grade);                // Available cards minus already used units
				var needMinus = dragPart && dragPart.category == category && dragPart.grade == grade;
				if (needMinus) --count;


				if (count > 0)
				{
					partList[index].isPremium = UpgradeData2.IsPremiumGrade(grade);
					partList[index].carClass = carClass;
					partList[index].category = category;
					partList[index].grade = grade;
					partList[index].count = count;

					// Copies index so each lambda captures its own value; capturing index itself
					// would see its final value at click time.
					int i = index;
					if (Settings.TvVersion)
					{
						// UpdateColliders, run after RebuildSelector or a selection, turns back on
						// only the selected toggle's collider.
						partList[index].GetComponent<Collider>().enabled = false;       // Collider enable if part is selected
						partList[index].onClick.Clear();
						partList[index].onClick.Add(new EventDelegate(() => PartOnClick(partList[i])));
					}
					else
					{
						partList[index].onDrag.Clear();
						partList[index].onDrag.Add(new EventDelegate(() => OnStartDrag(partList[i])));

					}

					partList[index].Repaint();
					partList[index].gameObject.SetActive(true);
					++index;
				}
			}

		}

		// Clones past the last filled index hide so counts that dropped to zero disappear.
		for (int i = index; i < partList.Count; i++)
			partList[i].gameObject.SetActive(false);

		if (toggleSelector)
			toggleSelector.RebuildSelector(UpdateColliders);

		UpdatePosition();
	}

	void UpdateColliders()
	{
		if (Settings.TvVersion)
		{
			for (int i = 0; i < toggleSelector.toggles.Count; i++)
			{
				var toggle = toggleSelector.toggles[i];
				toggle.GetComponent<Collider>().enabled = toggleSelector.selected == i;
			}
		}
	}

	private void UpdatePosition()
	{
		if (Settings.TvVersion == false)
		{
			if (wrapContent)
				wrapContent.SortBasedOnScrollMovement();

			if (scrollView)
				scrollView.ResetPosition();
		}
	}

	private void OnReleaseDragPart()
	{
		// Restores scrolling and raises onDragEnd. Destroying the copy and clearing dragPart
		// before Repaint gives back the one card subtracted for the drag.
		if (dragPart)
		{
			EnableScroll(true);
			if (onDragEnd != null) onDragEnd();

			Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	private void EnableScroll(bool state)
	{
		if (scrollView)
		{
			scrollView.scrollWheelFactor = state ? scrollAmount : 0;
			// Zero wheel factor plus mShouldMove false keeps the list still while a part is
			// dragged.
			scrollView.mShouldMove = state;
		}
	}



	[System.NonSerialized]
	public UpgradePart dragPart;
	float scrollAmount;

	private void OnStartDrag(UpgradePart upgradePart)
	{
		Vector2 delta = UICamera.currentTouch.totalDelta;

		// If the drag is more than three times as wide as it is tall, leave it to the scroll view
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) * 3)
			return;

		// Only one floating copy exists at a time; a new drag replaces the old one.
		if (dragPart) Destroy(dragPart.gameObject);

		dragPart = Instantiate(upgradePart.gameObject).GetComponent<UpgradePart>();
		// The copy loses UIDragScrollView so dragging it does not scroll the list. Its own UIPanel
		// at depth 100 draws it apart from the list's panel.
		dragPart.RemoveComponent<UIDragScrollView>();       // Remove drag scroll component
		dragPart.name = "DragPart";
		dragPart.transform.parent = transform.parent;
		dragPart.transform.localPosition = Vector3.zero;
		dragPart.transform.localScale = upgradePart.transform.localScale;

		var dradElement = dragPart.gameObject.AddComponent<DragElement>();
		dradElement.onRelease.Clear();
		dradElement.onRelease.Add(new EventDelegate(OnReleaseDragPart));
		dradElement.gameObject.AddComponent<UIPanel>().depth = 100;

		// The floating copy always represents a single card.
		dragPart.count = 1;
		dragPart.Repaint();

		EnableScroll(false);
		// Runs after dragPart is set so the dragged kind shows one fewer in the list.
		Repaint();

		if (onDragStart != null) onDragStart();
	}

	/// <summary>
	/// Same cleanup as releasing a drag, but onDragEnd is not raised.
	/// </summary>
	public void ResetDragPart()
	{
		if (dragPart)
		{
			EnableScroll(true);
			Destroy(dragPart.gameObject);
			dragPart = null;
			Repaint();
		}
	}

	private void PartOnClick(UpgradePart part)
	{
		if (Enable == false) return;

		if (onClick != null) onClick(part);
		if (playSound) playSound.OnPress(true);
		Repaint();
	}

	private void OnValidate()
	{
		workShopSlots.MustBeNotNull(string.Empty);
		scrollView.MustBeNotNull(string.Empty);
		firstPart.MustBeNotNull(string.Empty);
	}
}
