/*
 * Describes one purchasable pack of in-game currency as inspector data: its currency kind and
 * obscured amount, store product ids and offers. It turns the amount into a Money value and looks
 * up its store item through ShopDescription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Soomla.Store;



public class MoneyPack : MonoBehaviour
{
	public bool isTutorPack;
	
	public int uniqItemId;
	public string packName;
	public string description;
	public float defaultPrice;
	public Money.Type currencyType;
	public ObscuredInt currencyAmount;
	
	[SerializeField] private string productMarketId_google_play;
	[SerializeField] private string productMarketId_ios;
	[SerializeField] private string productMarketId_gamekit;
	/// <summary>
	/// Only the Google Play id is returned, on every platform.
	/// </summary>
	public string productMarketId { get { return productMarketId_google_play; } }

	public GameEvents.Event packEvent = GameEvents.Event.Last;
	public GameEvents.Event packGroupEvent = GameEvents.Event.Last;
	
	public enum Offer
	{
	    GasRefill,
	    AdditionalGas
	}
	public List<Offer> offers = new List<Offer>();


public string CurrencyIdInternal
{
	get
	{
		// Any currency type other than Common maps to the premium id.
		return ((currencyType == Money.Type.Common) ? "currency_common_unchecked" : "currency_premium_unchecked");
	}
}

public Money money
{
	get
	{
		// The amount goes into the slot that matches currencyType and the other slot gets 0; for
		// example, Premium with 500 gives Money(0, 500).
		return new Money(currencyType == Money.Type.Common ? (int)currencyAmount : 0, currencyType == Money.Type.Premium ? (int)currencyAmount : 0);
	}
}

public Soomla.Store.PurchasableVirtualItem GetItem()
{
	return ShopDescription.Get(this);
}

}
