/*
 * Popup for an OfferUpgradeCarLure taken from OfferManager.currentOffer; it closes at once when
 * the current offer is of another type. OnPush shows the money reward and the race-part count and
 * loads a thumbnail of the offer's car in the offer's paint preset. It also starts every timer
 * counting down to the end date and shows the store and saving prices. It then marks the offer as
 * shown and logs it. Every get button tries the purchase and closes on success, while the later
 * button only logs.
 */
using System;
using NetworkModel;
using UnityEngine;

public class UpgradeCarLurePopup : IScreen
{
	public UITexture icon;

	public UILabel dollar;

	public UILabel gold;

	public UILabel upgradeNum;

	public Animator rewardAnimator;

	public UILabelLegacy savingLbl;

	public UILabelLegacy priceRealLbl;

	public TimerContainer[] timers;

	public UIButton[] getButtons;

	public UIButton laterButton;

	private OfferUpgradeCarLure data;

	private void Awake()
	{
		foreach (UIButton button in getButtons)
		{
			button.onClick.Add(new EventDelegate(ByuOffer));
		}
		laterButton.onClick.Add(new EventDelegate(onLaterClick));
	}

	public override void OnPush()
	{
		data = OfferManager.instance.currentOffer as OfferUpgradeCarLure;
		if (data == null)
		{
			PopMe();
			return;
		}
		Car car = Settings.Instance.profile.Cars.Find((Car a) => a.Model == data.GetOfferData().CarName);
		dollar.text = data.addMoney.ToStringCommon(false);
		gold.text = data.addMoney.ToStringPremium(true);
		int racePartCount = 0;
		for (UpgradeData2.UpgradeCategory upgradeCategory = UpgradeData2.UpgradeCategory.Engine; upgradeCategory < UpgradeData2.UpgradeCategory.NonAssemble; upgradeCategory++)
		{
			racePartCount += data.modsList.Count(upgradeCategory, UpgradeData2.UpgradeGrade.Race);
		}
		upgradeNum.text = "x" + racePartCount;
		rewardAnimator.SetInteger("Chapter", 3 + Mathf.Clamp(racePartCount, 0, 1));
		int presetId = data.GetOfferData().PresetId;
		CarVisualSettings carVisualSettings = CarVisualSettings.LoadSettingsByCarName(car.Model, true);
		// Falls back to the car's own paint when the car has no visual settings or the offer's
		// preset id is not among them.
		if (carVisualSettings == null || carVisualSettings.GetPresetById(presetId) == null)
		{
			presetId = car.PaintId;
		}
		icon.gameObject.SetActive(false);
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(car.Model, presetId, delegate(Texture res)
		{
			icon.mainTexture = res;
			icon.gameObject.SetActive(true);
		});
		DateTime endDate = new DateTime(data.GetOfferData().EndDate);
		foreach (TimerContainer timerContainer in timers)
		{
			// Each timer gets its own delegate, but all of them read the same endDate captured
			// once.
			timerContainer.StartTimer(delegate
			{
				DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
				return (int)endDate.Subtract(now).TotalSeconds;
			});
		}
		string currencySymbol;
		float price = ShopDescription.GetPriceByItemFloat(data.product.GetItem(), out currencySymbol);
		// A store price below float.Epsilon falls back to the product's defaultPrice.
		if (price < float.Epsilon)
		{
			price = data.product.defaultPrice;
		}
		priceRealLbl.text = $"{price.ToString("F2")} {currencySymbol}";
		string savingPrice = data.GetSavingPrice();
		// An empty saving text is replaced by a fixed fallback string.
		if (string.IsNullOrEmpty(savingPrice))
		{
			savingPrice = "1.00$";
		}
		savingLbl.text = savingPrice;
		data.wasShowed = true;
		GSGroupGameEvents.LogEvent("OfferShow", true);
	}

	private void ByuOffer()
	{
		if (data.TryBuyOffer())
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
