/*
 * Offers to resume an interrupted tournament for a premium price read from the booster tables.
 * Paying pops the screen, restores the saved data and the tournament, and pushes the underground
 * screen once restored. A failed spend opens the bank. Leaving clears the saved tournament from
 * the profile and saves it.
 */
using System;
using UnityEngine;

public class RestoreFromInterupted : IScreen
{
	public UIButton ok;
	public UIButton leave;
	public UILabel priceLabel;
	[NonSerialized]
	public TournamentData data;
	[NonSerialized]
	public MusicController tournamentMusic;

	Money restartPrice;
	EventDelegate onAnotherTry;
	EventDelegate onLeave;

	/// <summary>
	/// The delegates are created once and kept, so each enable passes the same instances to
	/// AddOnClick. Any ActionButton components on both buttons are turned off.
	/// </summary>
	void OnEnable()
	{
		if (onAnotherTry == null)
		{
			onAnotherTry = new EventDelegate(BuyAnotherTry);
		}
		if (onLeave == null)
		{
			onLeave = new EventDelegate(Discard);
		}
		ok.AddOnClick(onAnotherTry);
		leave.AddOnClick(onLeave);

		if (!UpgradeData2.dataIsLoaded)
			UpgradeData2.ReloadTables();

		foreach (var btn in ok.GetComponents<ActionButton>())
		{
			btn.enabled = false;
		}
		foreach (var btn in leave.GetComponents<ActionButton>())
		{
			btn.enabled = false;
		}
		restartPrice = new Money(0, (double)UpgradeData2.boosterData.GetValue("RestarAfterRace", "PremiumPrice"));
		priceLabel.text = restartPrice.premium.ToString();
	}

	void BuyAnotherTry()
	{
		// With no saved tournament there is nothing to restore, so the screen just closes.
		if (Settings.Instance.profile.CurrentTournament == null)
		{
			ScreenController.instance.PopScreen();
			return;
		} 

		var spendType = Money.SpendType.Tournament;
		string itemId = "interupted";

		if (restartPrice.SpendIt(spendType, itemId))
		{
			ScreenController.instance.PopScreen();
			// The saved data is restored first (its lost rounds unplayed again), then the tournament is
			// resumed, and once restored the player is sent to the underground screen.
			Tournament.RestoreTournamentData();
			if (Tournament.RestoreTournament(data, tournamentMusic) == Tournament.RestoreResult.Restored)
				ScreenController.instance.PushScreen<UndergroundScreen>(true, true);
		} else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.RestoreInterupted, restartPrice);
		}
	}

	void Discard()
	{
		Settings.Instance.profile.CurrentTournament = null;
		Settings.Instance.SaveProfile();
		ScreenController.instance.PopScreen();
	}
}
