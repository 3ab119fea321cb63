/*
 * Popup for a PoorManOffer taken from OfferManager.currentOffer; it closes at once when the
 * current offer is of another type. OnPush fills in the money reward, the number of race-grade
 * parts, countdowns on both timer variants, the store price and a saving text. It then marks the
 * offer as shown and logs a show event. Either get button tries the purchase and closes on
 * success, while the later button only logs an event.
 */
using System;
using NetworkModel;
using UnityEngine;

public class PoorManOfferPopup : IScreen
{
	public UILabel dollar;

	public UILabel gold;

	public UILabel upgradeNum;

	public Animator rewardAnimator;

	public UILabelLegacy savingLbl;

	public UILabelLegacy priceRealLbl;

	public TimerContainer timer;

	public TimerContainer timer_webGL;

	public UIButton getButton;

	public UIButton getButton_webGL;

	public UIButton laterButton;

	private PoorManOffer offer;

	private void Awake()
	{
		getButton.onClick.Add(new EventDelegate(ByuOffer));
		getButton_webGL.onClick.Add(new EventDelegate(ByuOffer));
		laterButton.onClick.Add(new EventDelegate(onLaterClick));
	}

	public override void OnPush()
	{
		offer = OfferManager.instance.currentOffer as PoorManOffer;
		if (offer == null)
		{
			PopMe();
			return;
		}
		Car car = Settings.Instance.profile.Cars.Find((Car a) => a.Model == offer.GetOfferData().CarName);
		dollar.text = offer.addMoney.ToStringCommon(false);
		gold.text = offer.addMoney.ToStringPremium(true);
		int racePartCount = 0;
		// Counts race-grade parts in every category from Engine up to, but not including,
		// NonAssemble.
		for (UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine; upgradeCategory < UpgradeData2.UpgradeCategory.NonAssemble; upgradeCategory++)
		{
			racePartCount += offer.modsList.Count(upgradeCategory, UpgradeData2.UpgradeGrade.Race);
		}
		upgradeNum.text = "x" + racePartCount;
		// The animator chapter is 3 with no race parts and 4 with one or more, because the count
		// is clamped to 0..1.
		rewardAnimator.SetInteger("Chapter", 3 + Mathf.Clamp(racePartCount, 0, 1));
		DateTime endDate = new DateTime(offer.GetOfferData().EndDate);
		timer.StartTimer(delegate
		{
			DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
			return (int)endDate.Subtract(now).TotalSeconds;
		});
		timer_webGL.StartTimer(delegate
		{
			DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
			return (int)endDate.Subtract(now).TotalSeconds;
		});
		string currencySymbol;
		float price = ShopDescription.GetPriceByItemFloat(offer.product.GetItem(), out currencySymbol);
		// A store price below float.Epsilon falls back to the product's defaultPrice, while
		// currencySymbol stays as the store call returned it.
		if (price < float.Epsilon)
		{
			price = offer.product.defaultPrice;
		}
		priceRealLbl.text = $"{price.ToString("F2")} {currencySymbol}";
		string savingPrice = offer.GetSavingPrice();
		if (string.IsNullOrEmpty(savingPrice))
		{
			savingPrice = "1.00$";
		}
		savingLbl.text = savingPrice;
		offer.wasShowed = true;
		GSGroupGameEvents.LogEvent("OfferShow", true);
	}

	private void ByuOffer()
	{
		if (offer.TryBuyOffer())
		{
			GSGroupGameEvents.LogEvent("OfferBuy", true);
			PopMe();
		}
	}

	private void onLaterClick()
	{
		GSGroupGameEvents.LogEvent("OfferCloseNotBuy", true);
	}
}
