/*
 * Shows a currency pack or shop product on a button and starts its store purchase when clicked.
 * Repaint fills the labels from moneyPack if one is set, otherwise from product. A click runs a
 * coroutine that checks a static lock, network reachability and the store assets, then sends the
 * purchase. It also starts a timeout coroutine on Settings.Instance that sets the lock and shows a
 * loading icon. The purchase callbacks and the timeout all release the lock and hide the icon
 * through OnOperationEnd.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;



public class MoneyPackButton : MonoBehaviour
{
	
	public class Purchase
	{
		public int id;
		public string receipt;
	}
	
	[SerializeField] private MoneyPack moneyPack;
	[SerializeField] private ShopProduct product;
	
	public UILabel nameLabel;
	public UILabel packAmountLabel;
	public UILabel packAmountLabel2;
	public UILabelLegacy costLabel = null;
	
	private GameObject loading = null;
	
	public MoneyPack MoneyPack
	{
		get{ return moneyPack; }
		set
		{
			moneyPack = value;
			Repaint ();
		}
	}
	
	public const string authenticationErrorText = "You should authorize to proceed.";
	public const string commonErrorText = "Error.";
	public string freePackText="GET";
	public string currency = null;
	
	public List<EventDelegate> onClick = new List<EventDelegate>();
	 
	/// <summary>
	/// Static, so one pending purchase blocks clicks on every MoneyPackButton, and Awake on any new
	/// button resets it.
	/// </summary>
	private static bool purchaseLocked;
	/// <summary>
	/// Counts timeout runs, so each run can tell whether it is still the latest one.
	/// </summary>
	private static int wait_id;
	
	private void Awake()
	{
		Repaint();
		// If several siblings are named icon_loading, the last one found is kept.
		if(transform.parent)
			foreach(Transform tr in transform.parent)
				if(tr.name == "icon_loading")
					loading = tr.gameObject;
		purchaseLocked = false;
	}
	
	private void Repaint()
	{
		if (moneyPack != null)
		{
			nameLabel.text = moneyPack.packName;
			packAmountLabel.text = moneyPack.money.ToString(string.Empty, false);
		}
		else
		{
			nameLabel.text = product.packName;
			packAmountLabel.text = Money.ToStringPremium(product.premium);
			packAmountLabel2.text = Money.ToStringPremium(product.common);
		}
		
		string costLabelText = null;
		var item = moneyPack != null ? moneyPack.GetItem() : product.GetItem();
		// Called only to fill the currency field through out; its return value is discarded.
		ShopDescription.GetPriceByItemFloat(item, out currency);
		costLabelText = ShopDescription.GetPriceByItem(item);
		
		// Fallback when the store gave no price or the pack is a tutorial pack. It shows
		// defaultPrice with two decimals plus defaultCurr (4.99 becomes "4.99 $"), and a money
		// pack priced 0 or less shows freePackText.
		if(string.IsNullOrEmpty(costLabelText) || (moneyPack != null && moneyPack.isTutorPack))
			costLabelText = moneyPack != null ? (moneyPack.defaultPrice > 0 ? moneyPack.defaultPrice.ToString("F2")+defaultCurr : freePackText) : product.defaultPrice.ToString("F2")+defaultCurr;
			
		costLabel.text = costLabelText;
	}
	
	//handle clicks on button
	private void OnClick()
	{
		StartCoroutine(ClickAndWaitForAnimationFinished());
	}

	private IEnumerator ClickAndWaitForAnimationFinished()
	{
		if (purchaseLocked) yield break;  // round shop pack swith block
		// Tutorial packs bypass the store and push no tap event; only the onClick handlers run.
		if (moneyPack != null && moneyPack.isTutorPack)
		{
			EventDelegate.Execute(onClick);
			yield break;
		}
		
		if (ShopDescription.StoreAssets != null)
		{
			// Unity's bool test on moneyPack decides the lookup, so pack stays null for product
			// buttons.
			VirtualCurrencyPack pack = moneyPack ? ShopDescription.Get(moneyPack) : null;
			
			if( pack != null || product != null)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					MsgBox.ShowMsgBoxNetworkNotReachable(null);
					yield break;
				}
			}
			
			//process purchase only if store initialized
			if (pack != null)
			{
				ShopDescription.Purchase(pack, "DR3D money pack "+moneyPack.currencyAmount.ToString(), OnPurchaseGood, OnPurchaseError);
				// Wait timeout for if purchase fail without reason
				Settings.Instance.StartCoroutine(WaitForTimeout(10f));
				// The short wait runs before Money.BeforePurchase is set, and both currency
				// branches set it to true.
				yield return new WaitForSeconds(0.1f);
				
				if(moneyPack.currencyType == Money.Type.Common)
				{
				    Money.BeforePurchase = true;
				}
				if(moneyPack.currencyType == Money.Type.Premium)
				{
					Money.BeforePurchase = true;
				}
			}
			else if(product)
			{
				ShopDescription.PurchaseVirtualGood(product.productMarketId, "Shop product "+product.name, OnPurchaseSpecialProduct, OnPurchaseError);
				// Wait timeout for if purchase fail without reason
				Settings.Instance.StartCoroutine(WaitForTimeout(10f));
			}
			else
			{
			    // Reached when moneyPack has no registered store pack and no product is assigned.
			    Debug.LogError (string.Format("No such money pack registred {0} {1} {2}",
						moneyPack.productMarketId, moneyPack.currencyType, moneyPack.currencyAmount));
			}
		}
		
		// The handlers and tap event run after a purchase was sent, and also when StoreAssets is
		// null.
		EventDelegate.Execute(onClick);
		if (moneyPack)
		{
		    // Premium packs report a gold tap; every other currency type, like products, reports a
		    // mega tap.
		    GameEvents.Push(moneyPack.currencyType == Money.Type.Premium
				? GameEvents.Event.BankGoldPackTap : GameEvents.Event.BankMegaPackTap);
		}
		else if(product)
		{
		    GameEvents.Push(GameEvents.Event.BankMegaPackTap);
		}
	}

	private IEnumerator WaitForTimeout(float timeout)
	{
		int currId = ++wait_id;
		purchaseLocked = true;
		if (loading) loading.SetActive(true);
		yield return new WaitForSeconds(timeout);
		// OnOperationEnd runs after this check in either case, so the lock is cleared and the icon
		// hidden once the timeout ends.
		if(currId == wait_id && purchaseLocked)
		{
			purchaseLocked = false;
		}
		OnOperationEnd();
	}
	
	private void OnPurchaseGood(NetworkModel.VirtualGood vg)
	{
		OnOperationEnd();
	}

	private void OnPurchaseSpecialProduct(NetworkModel.VirtualGood vg)
	{
		// The bought item is consumed only when the callback id matches this button's product; the
		// lock is released either way.
		if(vg.Id == product.productMarketId)
		{
			PurchasableVirtualItem pvi = ShopDescription.findProduct(vg.Id);
			if(pvi != null)
				ShopDescription.ConsumeOne(pvi);
			else
				Debug.LogError("Unknown shop product "+vg.Id);
		}
		OnOperationEnd();
	}

	private void OnPurchaseError(string pductId, ShopDescription.ErrorReason reason)
	{
		OnOperationEnd();
	}
	
	private void OnOperationEnd()
	{
		purchaseLocked = false;
		if (loading) loading.SetActive(false);
	}
	
	/// <summary>
	/// Static, so changing it affects the price text of every button at its next Repaint.
	/// </summary>
	public static string defaultCurr = " $";
}
