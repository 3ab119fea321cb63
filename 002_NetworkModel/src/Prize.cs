/*
 * A prize configured in the inspector: Apply adds the money and gold amounts to the player, adds
 * the crate counts to the static championship result, and saves the profile.
 */
using UnityEngine;

public class Prize : MonoBehaviour
{
	[SerializeField]
	private int _money;
	public int Money
	{
		get { return this._money; }
	}

	[SerializeField]
	private int _gold;
	public int Gold
	{
		get { return this._gold; }
	}

	[SerializeField]
	private int _ironCrates;
	public int IronCrates
	{
		get { return this._ironCrates; }
	}

	[SerializeField]
	private int _platinumCrates;
	public int PlatinumCrates
	{
		get { return this._platinumCrates; }
	}

	public void Apply()
	{
		var money = new Money(this._money, this._gold);
		money.AddIt();
		// Crates are added to the running championship totals, not granted here directly.
		Championship.ChampionshipResult.IronCrates += this._ironCrates;
		Championship.ChampionshipResult.PlatinumCrates += this._platinumCrates;

		Settings.Instance.SaveProfile();
	}
}
