/*
 * Runs a chain of offers for players with no recorded payment, each started only after its
 * prevOffer has ended. StartOffer stores a record that starts one day ahead with an end ten years
 * away, and removes the records of the listed offers so they can start again. OnActivated later
 * replaces that end with timeLimitation seconds from the first activation. Purchases go through
 * TryBuyOffer, the store's Apply or Cancel callbacks and WaitPurchase, and each step notifies the
 * parent PoorManOfferContainer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PoorManOffer : MonoBehaviour, IOffer
{
	/// <summary>
	/// When set, this offer waits until the previous offer has a record whose EndDate has passed.
	/// </summary>
	public PoorManOffer prevOffer;
	public LevelData mission;
	public UpgradeData2.UpgradeList modsList = new UpgradeData2.UpgradeList(false);
	/// <summary>
	/// 86400 seconds, applied by OnActivated rather than by StartOffer.
	/// </summary>
	public int timeLimitation = 60 * 60 * 24; // в секундах (сутки)
	public Money addMoney = new Money();
	public ShopProduct product;
	public ShopDescription commonMoney;
	public ShopDescription premiumMoney;
	public BlackMarketPacks blackMarketPacks;
	public int timePurchaseSecond = 300; // 5 минут
	public bool doCheatOffer; // Только для теста

	public string id
	{
		get { return this.name; }
	}

	/// <summary>
	/// Like the record itself, both accessors need StartOffer to have run; the setter saves at
	/// once.
	/// </summary>
	public bool wasShowed
	{
		get
		{
			return this.GetOfferData().WasShowed;
		}
		set
		{
			var offerData = this.GetOfferData();
			offerData.WasShowed = value;
			Settings.Instance.SaveProfile();
		}
	}

	/// <summary>
	/// Offers whose records StartOffer removes, so the container can start them again.
	/// </summary>
	public List<PoorManOffer> offersToRestartOnStart;

	public bool Check() // Проверяет можно ли отобразить данный оффер
	{
		if (!Settings.Instance.profile.Stats.ContainsKey(this.mission.name))
		{
			return false; // Уровень не пройден
		}

		var levelsSequence = this.mission.transform.parent.GetComponent<LevelsSequence>();
		if (levelsSequence != null && levelsSequence.ChapterIsCompleted())
		{
			return false; // Глава уровня уже пройдена, оффер просто не актуален
		}

		if (Settings.Instance.profile.Analytics.PaymentBase.Pay_number > 0)
		{
			return false; // не первая платная игра
		}

		if (this.prevOffer != null)
		{
			if (!Settings.Instance.profile.OfferData.ContainsKey(this.prevOffer.id))
			{
				return false; // оффер еще не грузили, нельзя предудщий показать
			}

			var offerData = Settings.Instance.profile.OfferData[this.prevOffer.id];
			var now = UnbiasedTime.Instance.Now().ToUniversalTime();
			// Dates are compared as UTC ticks; while the previous offer's end is still the
			// ten-year placeholder, this check keeps this offer hidden.
			if (now.Ticks < offerData.EndDate)
			{
				return false; // оффер еще идет
			}
		}

		return true;
	}

	public void StartOffer()
	{
		var nCar = Settings.Instance.currentCar;
		var now = UnbiasedTime.Instance.Now().ToUniversalTime().AddDays(1); // всегда через сутки после захода
		var endDateNewCar = now.AddYears(10); // 10 лет (по сути бесконечность), пока не куплено
		// No paint preset is chosen for this offer.
		var newOffer = new NetworkModel.OfferData(this.id, nCar.Model, 0, now.Ticks, endDateNewCar.Ticks, false, false, 0);
		var d = Settings.Instance.profile.OfferData;
		if (d.ContainsKey(this.id))
		{
			d[this.id] = newOffer;
		}
		else
		{
			d.Add(this.id, newOffer);
		}

		// Each item's shown flag is cleared while its record still exists, then the record is
		// removed.
		if (this.offersToRestartOnStart != null)
		{
			for (var i = 0; i < this.offersToRestartOnStart.Count; i++)
			{
				// The null check protects the wasShowed setter, which uses the record; the removal
				// runs in either case.
				if (this.offersToRestartOnStart[i].GetOfferData() != null)
					this.offersToRestartOnStart[i].wasShowed = false;
				Settings.Instance.profile.OfferData.Remove(this.offersToRestartOnStart[i].id);
			}
		}

		Settings.Instance.SaveProfile();
	}

	public NetworkModel.OfferData GetOfferData()
	{
		var d = Settings.Instance.profile.OfferData;
		if (d.ContainsKey(this.id))
		{
			return d[this.id];
		}
		else
		{
			return null;
		}
	}

	public bool TryBuyOffer()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MsgBox.ShowMsgBoxNetworkNotReachable(null);
			return false;
		}
		ShopDescription.PurchaseVirtualGood(this.product.productMarketId, string.Empty, this.Apply, this.Cancel);

		var offerData = this.GetOfferData();
		offerData.StartPurchase = UnbiasedTime.Instance.Now().Ticks;
		Settings.Instance.SaveProfile();
		this.GetComponentInParent<PoorManOfferContainer>().OnUpdateOffer(this);

		return true;
	}

	public bool WaitPurchase()
	{
		var offerData = this.GetOfferData();
		// пауза в минуту на время покупки
		if (offerData == null || offerData.Accept || offerData.StartPurchase == 0
			|| offerData.StartPurchase + System.TimeSpan.FromMinutes(1).Ticks < UnbiasedTime.Instance.Now().Ticks)
			return false;

		// This point is reached only within a minute of StartPurchase: a purchase started 40 s ago
		// continues, one started 70 s ago has already returned false.
		if (this.product.GetItem().GetBalance() >= 1)
		{
			this.Apply(null); // покупка была, но что-то пошло не так с применением
			return true;
		}

		var startPurchase = new DateTime(offerData.StartPurchase);
		var unbiasedNow = UnbiasedTime.Instance.Now();
		return (unbiasedNow - startPurchase).TotalSeconds < this.timePurchaseSecond; // 5 минут прошло не закрывая оффер
	}

	public void Cancel(string pductId, ShopDescription.ErrorReason reason)
	{
		var offerData = this.GetOfferData();
		offerData.StartPurchase = 0;
		Settings.Instance.SaveProfile();
		this.GetComponentInParent<PoorManOfferContainer>().OnUpdateOffer(this);
	}

	/// <summary>
	/// The balance check before ApplyOffer and Take(1) keeps a repeated call from granting again
	/// once the unit has been taken.
	/// </summary>
	public void Apply(NetworkModel.VirtualGood vg)
	{
		if (this.product.GetItem().GetBalance() <= 0)
			return; // не было покупки
		this.ApplyOffer();
		this.product.GetItem().Take(1);
	}

	/// <summary>
	/// Grants cards, mod flags and money only; unlike the lure offer, it sets no paint or
	/// blueprint.
	/// </summary>
	void ApplyOffer()
	{
		var offerData = this.GetOfferData();
		var carName = offerData.CarName;
		for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Count; category++)
		{
			var cards = this.modsList.values(category);
			for (var i = 0; i < cards.Count; i++)
			{
				var grade = (UpgradeData2.UpgradeGrade)cards[i].Grade;
				if (grade != UpgradeData2.UpgradeGrade.Nothing)
				{
					// Каждая карта начисляется отдельно
					Settings.Instance.AddUpgradeCard(this.mission.carClass, category, grade);
				}
			}
		}

		var car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);
		// The flags are assigned, so a false in modsList clears a flag the car already had.
		car.Upgrades.RaceMod = this.modsList.raceMod;
		car.Upgrades.TurboCharged = this.modsList.turboCharged;
		car.Upgrades.NitroSystem = this.modsList.nitroSystem;

		Money.AddIt(this.addMoney);
		offerData.Accept = true;
		Settings.Instance.profile.CurrentCar = car.Model;
		Settings.Instance.SaveProfile();
		Settings.Instance.UpdateRating(car, Settings.TimeType.Basic);

		this.GetComponentInParent<PoorManOfferContainer>().OnUpdateOffer(this);
	}

	double GetMarketPriceForMoney(List<MoneyPack> lstPack, double gamePrice)
	{
		double result = 0;
		var indexs = new List<int>();
		for (int i = 0; i < lstPack.Count; i++)
			indexs.Add(i);
		indexs.Sort((x, y) => ((int)lstPack[x].currencyAmount).CompareTo((int)lstPack[y].currencyAmount));

		for (int i = indexs.Count - 1; i >= 0; i--)
		{
			var pack = lstPack[indexs[i]];

			float n = 0;
			if (i == 0)
				n = Mathf.Ceil((float)gamePrice / (int)pack.currencyAmount);
			else
				n = Mathf.Floor((float)gamePrice / (int)pack.currencyAmount);
			float price = 0;
			var curr = string.Empty;
			price = ShopDescription.GetPriceByItemFloat(pack.GetItem(), out curr); // Переводим в доллары
			if (price <= Mathf.Epsilon)
				price = pack.defaultPrice;

			result += price * n;
			gamePrice -= (int)pack.currencyAmount * n;
			if (gamePrice <= 0)
				break;
		}

		return result;
	}

	public string GetSavingPrice()
	{
		var d = this.GetOfferData();
		if (d == null)
			return null;
		var carInfo = InfoCarData.instance.CarInfoByName(d.CarName);
		var addPrice = new Money(0, carInfo.pricePremium);
		addPrice += this.addMoney;

		var numPlatinumCard = 0;
		var numIronCard = 0;
		for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Count; category++)
		{
			var cards = this.modsList.values(category);
			for (var i = 0; i < cards.Count; i++)
			{
				var grade = (UpgradeData2.UpgradeGrade)cards[i].Grade;
				if (grade >= UpgradeData2.UpgradeGrade.Race)
				{
					++numPlatinumCard;
				} else if (grade > UpgradeData2.UpgradeGrade.Nothing)
				{
					++numIronCard;
				}
			}
		}

		var numIron10 = Mathf.FloorToInt(numIronCard / this.blackMarketPacks.ironX10.count);
		numIronCard = numIronCard - numIron10 * this.blackMarketPacks.ironX10.count;
		addPrice += this.blackMarketPacks.ironX10.price * numIron10;
		addPrice += this.blackMarketPacks.ironX1.price * numIronCard;

		var numPlatinum10 = Mathf.FloorToInt(numPlatinumCard / this.blackMarketPacks.platinumX10.count);
		numPlatinumCard = numPlatinumCard - numPlatinum10 * this.blackMarketPacks.platinumX10.count;
		addPrice += this.blackMarketPacks.platinumX10.price * numPlatinum10;
		addPrice += this.blackMarketPacks.platinumX1.price * numPlatinumCard;

		double marketPrice = 0;
		marketPrice += this.GetMarketPriceForMoney(this.commonMoney.MoneyPacks, addPrice.common);
		marketPrice += this.GetMarketPriceForMoney(this.premiumMoney.MoneyPacks, addPrice.premium);

		var currency = string.Empty;
		float offerPrice = 0; // (ex. 1.99)
		offerPrice = ShopDescription.GetPriceByItemFloat(this.product.GetItem(), out currency); // Переводим в доллары
		if (offerPrice <= Mathf.Epsilon)
			offerPrice = this.product.defaultPrice;

		var resPrice = marketPrice - offerPrice;
		var res = resPrice.ToString("F0");
		if (currency == string.Empty)
			currency = "$";
		if (currency.Length > 1)
			res += "\n";
		res += currency;

		return res;
	}

	public void OpenOfferPopup()
	{
		ScreenController.instance.PushScreen<PoorManOfferPopup>(true, true);
	}

	/// <summary>
	/// Only the first activation, while wasShowed is false, sets the real end date: now + 86400 s
	/// gives exactly one day. The change is not saved here.
	/// </summary>
	public void OnActivated()
	{
		if (this.wasShowed)
			return;
		var now = UnbiasedTime.Instance.Now().ToUniversalTime();
		this.GetOfferData().EndDate = now.AddSeconds(this.timeLimitation).Ticks;
	}

	/// <summary>
	/// Clears the pending purchase and saves, but does not notify the container.
	/// </summary>
	public void CancelPurchase()
	{
		var offerData = this.GetOfferData();
		if (offerData == null || offerData.Accept)
			return;
		offerData.StartPurchase = 0;
		Settings.Instance.SaveProfile();
	}
}
