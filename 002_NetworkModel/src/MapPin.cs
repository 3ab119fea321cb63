/*
 * Drives one selectable pin on a chapter map. It reads chapter state from its LevelsSequence, and
 * in OnEnable it fills the title, the progress bar, the completion animation and a character icon.
 * It enables its toggle and collider only while the chapter is available and not completed. Pins
 * with a locatorName hide their widgets in Awake, then one frame after Start or re-enable show
 * them again, anchor the widget to the named attach point and read its angle. Selecting the toggle
 * goes through OnSelect and OnClick to OnClickAction, and subclasses override the availability,
 * lock, completion and progress properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class MapPin : MonoBehaviour
{
	public enum GameMode
	{
		Story,
		Ladder,
		Slalom,
		Tournament,
		Tutorial,
		UpgradeShop,
		DailyRace,
		StoryBoss,
		Workshop,
		OnlineLadder,
		BlackMarket,
		SplitScreen,
		ATV,
	}

	public string locatorName; 

	public Transform locator;

	public event Action OnClickAction;

	public GameMode gameMode = GameMode.Story;
	public UILabel title;
	public UISprite succeedBar;
	public LevelsSequence levels;

	/// <summary>
	/// Availability is left to the sequence, with ignoreHiddenState passed through.
	/// </summary>
	public virtual bool isAvailable { get { return levels.ChapterIsAvailable(ignoreHiddenState); } } 
	public virtual bool isLocked { get { return false; } }
	/// <summary>
	/// Slalom pins never report completed, and a sequence with enableLastLevel set stays open even
	/// when all of its levels are done.
	/// </summary>
	public virtual bool isCompleted { get { return gameMode != GameMode.Slalom && levels.ChapterIsCompleted() && !levels.enableLastLevel; } }

	public Animator animator;

	public string chapterName
	{
		get
		{
			return levels.chapterName;
		}
	}
	
	public string description
	{
		get
		{
			return levels.description;
		}
	}
	
	public virtual float progress01
	{
		get
		{
			// Fraction of completed levels, e.g. 3 of 12 gives 0.25.
			return (float)levels.GetCompletedLevels().Count/(float)levels.levelsSequence.Count;
		}
	}

	public UITexture icon;
	public UITexture iconShadow;
	public MapPaintData mapPaintData;

	private float _angel;
	public float Angel 
	{
		// Reading the angle attaches the locator first if it is still null, so _angel is filled
		// from AttachPoint before it is returned.
		get
		{
			if (locator == null)
				AttachLocator();

			return _angel;
		}
		set
		{
			_angel = value;
		}
	}


	public bool ignoreHiddenState;
	
	UIToggle _toggle;
	public UIToggle toggle
	{
		get
		{
			return _toggle;
		}
	}
	 
	private UIWidget _widget;
	protected UIWidget cachedWidget
	{
		get
		{
			if (_widget == null) 
				_widget = GetComponent<UIWidget>();
			return _widget;
		}
		set
		{
			_widget = value;
		}
	}

	protected virtual void Awake()
	{
		_toggle = GetComponent<UIToggle>();
		// The change callback is added only if the toggle is enabled at Awake; OnEnable later
		// switching it on does not add it.
		if (_toggle && _toggle.enabled)
			_toggle.onChange.Add(new EventDelegate(() => OnSelect(_toggle.value)));

		// Located pins stay invisible until WaitAndAttachLocator has anchored them, so they are
		// not drawn before they have their position.
		if (!string.IsNullOrEmpty(locatorName))
			SetVisible(false);
	}

	void SetVisible(bool activate)
	{
		var renderers = GetComponentsInChildren<UIWidget>();
		foreach (var each in renderers)
		{
			each.enabled = activate;
		}
	}

	void Start()
	{
		StartCoroutine(WaitAndAttachLocator());
	}

	protected virtual void OnEnable()
	{
		if (title)
			title.text = chapterName;
		
		if (succeedBar)
			succeedBar.fillAmount = progress01;

		if (animator)
			animator.SetBool("complete", isCompleted);

		if (isAvailable && icon != null && mapPaintData != null)
		{
			LevelData data = levels.LastAvailableLevel(LevelData.Difficulty.Nothing);
			if (data != null)
			{
				LevelData.Comics.PersonList imageName = data.personOnMap;
				// These two characters are shown with the DaFly pin texture.
				if (imageName == LevelData.Comics.PersonList.FettyWap || imageName == LevelData.Comics.PersonList.Monty)
					imageName = LevelData.Comics.PersonList.DaFly;
				if (iconShadow != null)
					iconShadow.mainTexture = mapPaintData.GetTexNameForPin(imageName);

				icon.mainTexture = mapPaintData.GetTexNameForPin(imageName);
			}

		}

		if (_toggle)
			_toggle.enabled = isAvailable && !isCompleted;
		
		var _collider = GetComponent<Collider>();
		if (_collider)
			_collider.enabled = isAvailable && !isCompleted;

		if (locator)
		{
			// On re-enable with a known locator, widgets are hidden again and re-attached after a
			// frame.
			SetVisible(false);
			StartCoroutine(WaitAndAttachLocator());
		}
	}

	protected void OnDisable()
	{
		
		Transform unused = null;
		// Clears the anchor while disabled; AttachLocator sets it again on the next attach.
		cachedWidget.SetAnchor(unused);
	}

	void AttachLocator()
	{
		locator = AttachPoint.GetTransformByName(locatorName);
		cachedWidget.SetAnchor(locator);
		Angel = AttachPoint.GetAngle(locatorName);
	}

	IEnumerator WaitAndAttachLocator()
	{
		// Waits one frame before showing and anchoring.
		yield return null;
		SetVisible(true);
		if (!string.IsNullOrEmpty(locatorName)) 
			AttachLocator();
	}

	void OnSelect(bool selected)
	{
		if (selected)
			OnClick();
	}

	void OnClick()
	{
		if (_toggle)
		{
			// On the OnSelect path the toggle is already on, so this assignment is skipped there.
			if (!_toggle.value)
				_toggle.value = true;
		}

		if (OnClickAction != null)
			OnClickAction();
	}
}
