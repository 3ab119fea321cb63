/*
 * Black-market pin that is never completed and, each frame, shows freeGroup only while the pin is
 * usable and ShowFree reports a free crate.
 */
using UnityEngine;

public class MapPinBlackMarket : MapPin
{
	[SerializeField]
	GameObject freeGroup;

	public override bool isCompleted 
	{ 
		get
		{
			return false;
		}
	}

	void Update()
	{
		bool isLocked = !isAvailable || this.isLocked;
		if (freeGroup)
			freeGroup.SetActive(!isLocked && ShowFree());
	}

	public static bool ShowFree()
	{
		// True if either timer is complete or any of the three crate counts is positive.
		return BlackMarketTimer.instance.IsIronTimerComplete || BlackMarketTimer.instance.IsPlatinumTimerComplete || Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates > 0 || Championship.ChampionshipResult.IronCrates > 0 || Championship.ChampionshipResult.PlatinumCrates > 0;
	}
}
