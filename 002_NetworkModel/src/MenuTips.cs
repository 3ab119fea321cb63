/*
 * Shows one tutorial tip at a time on a shared popup screen and records, by enum name, which tip
 * types have been shown in the saved career profile. ShowMenuTip takes the screen instance off the
 * stack, lets Setup activate the matching tip root and wire its hit zone, then pushes it as a
 * popup. It also saves the shown mark and turns the bank button on only for the Bank tip.
 * HideMenuTip removes the screen and re-enables the bank button, but only for the type currently
 * shown; Update and OnDeactivate both call it.
 */
using UnityEngine;

using System.Collections.Generic;

public class MenuTips : IScreen
{
	/// <summary>
	/// Members are stored and matched in TipsShowed by their ToString name, so renaming one makes
	/// earlier saved entries stop matching.
	/// </summary>
	[System.Serializable]
	public enum TipType
	{
		None = 0,
		Division,                   // 1
		ResultScreen,               // 2
		UpgradeDrop,                // 3
		UpgradeInstall,             // 4
		UpgradeRace,                // 5
		Slalom1,                    // 6
		SecondCareer,               // 7
		UpgradeCategory,            // 8
		UpgradeReplace,             // 9
		RaceDifficultyLess,         // 10
		ResultScreenUpgradeButton,  // 11
		Bank,                       // 12
		BankPresent,                // 13
		UpgradeShop,                // 14
		UpgradeShopPresent,         // 15
		UpgradeShopGotoUpgrades,    // 16
		UnderGround,                // 17
		UnderGroundSelect,          // 18
		UnderGroundVS,              // 19
		UnderGroundBooster,         // 20
		LaunchButtonStart,          // 21
		LaunchButtonCountDown,      // 22
		LaunchButtonPress,          // 23
		Slalom2,                    // 24
		ReactionTime,				// 25
		UndergroundCheapBooster,	// 26
		WheelHeating,				// 27
		BlackMarketPin,				// 28
		BlackMarket,				// 29
		BlackMarketRewardAgain,		// 30
		BlackMarketComplete,		// 31
		WorkshopPin,				// 32
		OnlineLadderPin,			// 33
		UpgradeCategoryInverted,	// 34
		StorymodeUnlocked,			// 35
		ATVPin,						// 36
		CustomizationMap,			// 37
		CustomizationGarage,
		CustomizationMainColor,
		CustomizationStock,
		CustomizationMainDecal,
		CustomizationDecal,
		CustomizationDecalButtonClick,
		CustomizationDecalSelect,
		CustomizationDecalApply,
		CustomizationMainWheels
	}

	[System.Serializable]
	public class MenuTip
	{
		public TipType type;
		public GameObject root;
		public UIButton hitZone;
	}

	/// <summary>
	/// Only Setup sets this. HideMenuTip compares against it, so a request to hide any other type
	/// is ignored.
	/// </summary>
	public TipType  currentTipType { get; protected set; }

	public List<MenuTip> tips = new List<MenuTip>();

	public void Setup(TipType type, EventDelegate callback)
	{
		currentTipType = type;
		// Every root is switched, so only entries of the requested type stay active. Only the
		// first such entry gets the click wiring.
		foreach (MenuTip tip in tips)
			tip.root.SetActive(tip.type == type);

		MenuTip t = tips.Find(tip => tip.type == type);

		if (t.hitZone)
		{
			// Clearing drops handlers from earlier Setup calls. OnClick is added first, so the
			// popup is popped before the caller's callback runs.
			t.hitZone.onClick.Clear();
			t.hitZone.onClick.Add(new EventDelegate(OnClick));
			if (callback != null)
				t.hitZone.onClick.Add(callback);
		}
	}

	private void OnClick()
	{
	    ScreenController.instance.PopScreen();
	}

	void Update()
	{
		if (ScreenController.instance && ScreenController.instance.currentScreen != name)
			HideMenuTip(currentTipType);
	}

	public override void OnDeactivate()
	{
		HideMenuTip(currentTipType);
	}

	public static bool TipIsShowed(TipType tipType)
	{
		return Settings.Instance.profile.CareerData.TipsShowed.Contains(tipType.ToString());
	}

	public static MenuTips ShowMenuTip(TipType type, EventDelegate callback = null)
	{
		MenuTips instance = ScreenController.instance.GetScreen<MenuTips>(true);
		if (instance)
		{
			ScreenController.instance.RemoveScreenFromStack(instance.name);
			instance.Setup(type, callback);
			ScreenController.instance.PushPopup(instance);

            // There is no duplicate check, so each showing appends the name again and saves the
            // profile.
            MarkAsShown(type);

            CarInfoDesk.Instance.bankButtonEnable = type == TipType.Bank;
		}
		return instance.GetComponent<MenuTips>();
	}

	public static void MarkAsShown(TipType type)
	{
		List < string > tips = Settings.Instance.profile.CareerData.TipsShowed;
		tips.Add(type.ToString());
		Settings.Instance.SaveProfile();
	}

	public static void HideMenuTip(TipType type)
	{
		MenuTips instance = ScreenController.instance.GetScreen<MenuTips>(true);
		if (instance && instance.currentTipType == type)
		{
			ScreenController.instance.RemoveScreenFromStack(instance.name);
			CarInfoDesk.Instance.bankButtonEnable = true;
		}
	}
}
