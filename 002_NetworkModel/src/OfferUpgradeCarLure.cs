/*
 * Runs a paid, time-limited offer for a completed mission, which grants upgrade cards, mod flags,
 * a race paint preset, full race blueprint parts and bonus money for the car chosen when the offer
 * starts. Check decides whether the offer may appear. StartOffer writes a profile record keyed by
 * id that every later method reads. TryBuyOffer asks the store for the product and stamps
 * StartPurchase. The store's Apply or Cancel callback, or a later WaitPurchase that finds an
 * unspent product balance, completes the purchase, and most state changes are saved and reported
 * to the parent OfferUpgradeCar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class OfferUpgradeCarLure : MonoBehaviour, IOffer
{
	/// <summary>
	/// Its name must be a key in the profile Stats for the offer to show, and its carClass picks
	/// both the car class checked and the class the cards are credited to.
	/// </summary>
	public LevelData mission;
	/// <summary>
	/// Holds the cards for each category plus the raceMod, turboCharged and nitroSystem flags that
	/// ApplyOffer copies onto the car.
	/// </summary>
	public UpgradeData2.UpgradeList modsList = new UpgradeData2.UpgradeList(false);
	/// <summary>
	/// Seconds from StartOffer to the stored end date.
	/// </summary>
	public int timeLimitation;
	public Money addMoney = new Money();
	/// <summary>
	/// The store item whose local balance is the proof that a purchase arrived; one unit is
	/// consumed per grant.
	/// </summary>
	public ShopProduct product;
	/// <summary>
	/// The MoneyPacks of this and premiumMoney turn soft and premium currency amounts into a
	/// real-money estimate in GetSavingPrice.
	/// </summary>
	public ShopDescription commonMoney;
	public ShopDescription premiumMoney;
	/// <summary>
	/// Prices for single and ten-card iron and platinum packs, used to value the cards.
	/// </summary>
	public BlackMarketPacks blackMarketPacks;

	public bool isOnlyForTestEnabled = true;
	/// <summary>
	/// WaitPurchase keeps reporting a pending purchase while fewer than this many seconds have
	/// passed since StartPurchase.
	/// </summary>
	const int timePurchaseSecond = 300; // 5 минут

	public bool doCheatOffer; // Только для теста

	/// <summary>
	/// The GameObject name is the profile key, so two offers with the same name share one record.
	/// </summary>
	public string id
	{
		get { return this.name; }
	}

	/// <summary>
	/// Both accessors dereference the record, so they need StartOffer to have run first; the setter
	/// saves the profile at once.
	/// </summary>
	public bool wasShowed
	{
		get
		{
			return this.GetOfferData().WasShowed;
		}
		set
		{
			this.GetOfferData().WasShowed = value;
			Settings.Instance.SaveProfile();
		}
	}

	public bool Check() // Проверяет можно ли отобразить данный оффер
	{
		if (!Settings.Instance.profile.Stats.ContainsKey(this.mission.name))
		{
			return false; // Уровень не пройден
		}

		if (InfoCarData.CurrentCarClass() != this.mission.carClass)
		{
			return false; // Выбранная машина не того класса
		}

		// The mission's parent may carry a LevelsSequence; without one the chapter and date checks
		// are skipped.
		var levelsSequence = this.mission.transform.parent.GetComponent<LevelsSequence>();
		if (levelsSequence != null && levelsSequence.ChapterIsCompleted())
		{
			return false; // Глава уровня уже пройдена, оффер просто не актуален
		}

		if (levelsSequence)
		{
			// Pay_date is read as milliseconds since the Unix epoch, and the offer is hidden when
			// that date is later than the chapter's first-level date.
			var playerNUBStartDate = new DateTime(1970, 1, 1).AddMilliseconds(Settings.Instance.profile.Analytics.PaymentBase.Pay_date);
			var chapterStartDate = levelsSequence.GetLevelFirstDate();
			if (chapterStartDate.HasValue)
			{
				if (chapterStartDate.HasValue && playerNUBStartDate > chapterStartDate)
				{
					return false;
				}
			}
		}

		var carClass = this.mission.carClass;
		// Any car of the mission's class with the race mod blocks the offer, not only the selected
		// car.
		foreach (var car in Settings.Instance.profile.Cars)
		{
			if (InfoCarData.CarClassByName(car.Model) == carClass && car.Upgrades.RaceMod == true)
			{
				return false; // На машине в автопарке были улучшения
			}
		}

		var carName = Settings.Instance.currentCar.Model;
		// Only the selected car's blueprint is checked; any race or street parts block the offer.
		var blueprint = Settings.Instance.profile.Blueprints.Find(a => a.Car == carName);
		if (blueprint != null)
		{
			if (blueprint.RaceParts > 0 || blueprint.StreetParts > 0)
			{
				return false; // Части чертежа уже получены
			}
		}

		return true;
	}

	public void StartOffer()
	{
		// The offer binds to the car selected now, and its model is stored so ApplyOffer later
		// targets that car even if the player switches.
		var nCar = Settings.Instance.currentCar;
		// Settings.customPresetId stays as the preset when the car has no visual settings or no
		// race-only preset.
		var presetId = Settings.customPresetId;
		var cVisualSettings = CarVisualSettings.LoadSettingsByCarName(nCar.Model);
		if (cVisualSettings != null)
		{
			var racePresets = MicroLinq.Where(cVisualSettings.Presets, preset => preset.RaceOnly);
			var preset = MicroLinq.Random(racePresets);
			if (preset != null)
				presetId = preset.Id;
		}

		// Start and end are stored as UTC ticks, with end = start + timeLimitation seconds, so
		// 3600 gives an end one hour later.
		var now = UnbiasedTime.Instance.Now().ToUniversalTime();
		var endDate = now.AddSeconds(this.timeLimitation);
		var newOffer = new NetworkModel.OfferData(this.id, nCar.Model, presetId, now.Ticks, endDate.Ticks, false, false, 0);
		var d = Settings.Instance.profile.OfferData;
		// Restarting replaces any earlier record with this id as a whole.
		if (d.ContainsKey(this.id))
		{
			d[this.id] = newOffer;
		}
		else
		{
			d.Add(this.id, newOffer);
		}

		Settings.Instance.SaveProfile();
	}

	/// <summary>
	/// Returns null until StartOffer has stored a record; TryBuyOffer, Cancel, ApplyOffer and the
	/// wasShowed accessors use the result without checking.
	/// </summary>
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
		// Offline, no store request is made: the network message is shown and false is returned.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MsgBox.ShowMsgBoxNetworkNotReachable(null);
			return false;
		}
		// Apply and Cancel are handed to the store as its success and failure callbacks;
		// StartPurchase is stamped afterwards to mark the purchase as pending.
		ShopDescription.PurchaseVirtualGood(this.product.productMarketId, string.Empty, this.Apply, this.Cancel);

		var offerData = this.GetOfferData();
		offerData.StartPurchase = UnbiasedTime.Instance.Now().Ticks;
		Settings.Instance.SaveProfile();
		this.GetComponentInParent<OfferUpgradeCar>().OnUpdateOfferLure(this);

		return true;
	}

	public bool WaitPurchase()
	{
		var offerData = this.GetOfferData();
		// Nothing is pending without a record, after acceptance, or once Cancel or CancelPurchase
		// has reset StartPurchase to 0.
		if (offerData == null || offerData.Accept || offerData.StartPurchase == 0)
			return false;

		// A positive balance means the item arrived but was never consumed, so the grant is
		// finished here.
		if (this.product.GetItem().GetBalance() >= 1)
		{
			this.Apply(null);
			return true;
		}

		var startPurchase = new DateTime(offerData.StartPurchase);
		var unbiasedNow = UnbiasedTime.Instance.Now();
		// Both sides use the same unconverted Now(): a purchase started 120 s ago is still
		// pending, one started 301 s ago is not.
		return (unbiasedNow - startPurchase).TotalSeconds < timePurchaseSecond; // 5 минут прошло не закрывая оффер
	}

	public void Cancel(string pductId, ShopDescription.ErrorReason reason)
	{
		var offerData = this.GetOfferData();
		// Resetting StartPurchase to 0 ends the pending state seen by WaitPurchase.
		offerData.StartPurchase = 0;
		Settings.Instance.SaveProfile();
		this.GetComponentInParent<OfferUpgradeCar>().OnUpdateOfferLure(this);
	}

	public void Apply(NetworkModel.VirtualGood vg)
	{
		// ApplyOffer runs before Take(1), so a later call made after the unit was taken finds no
		// balance and does nothing.
		if (this.product.GetItem().GetBalance() <= 0)
			return; // не было покупки
		this.ApplyOffer();
		this.product.GetItem().Take(1);
	}

	void ApplyOffer()
	{
		var offerData = this.GetOfferData();
		// Uses the car recorded at StartOffer, not the currently selected car.
		var carName = offerData.CarName;
		// Visits each category from Engine up to but not including Count.
		for (var category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Count; category++)
		{
			var cards = this.modsList.values(category);
			for (var i = 0; i < cards.Count; i++)
			{
				// Cards with grade Nothing are slots left empty in the list and grant nothing.
				var grade = (UpgradeData2.UpgradeGrade)cards[i].Grade;
				if (grade != UpgradeData2.UpgradeGrade.Nothing)
				{
					// Каждая карта начисляется отдельно
					Settings.Instance.AddUpgradeCard(this.mission.carClass, category, grade);
				}
			}
		}

		var car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);
		// The flags are assigned, not merged, so a false in modsList clears a flag the car already
		// had.
		car.Upgrades.RaceMod = this.modsList.raceMod;
		car.Upgrades.TurboCharged = this.modsList.turboCharged;
		car.Upgrades.NitroSystem = this.modsList.nitroSystem;

		var cVisualSettings = CarVisualSettings.LoadSettingsByCarName(carName);
		if (cVisualSettings != null)
		{
			// The paint changes only when the stored preset id exists for this car; custom decals
			// are then dropped and the shared CustomDecalSet is cleared.
			var preset = cVisualSettings.GetPresetById(offerData.PresetId);
			if (preset != null)
			{
				car.CustomDecals = null;
				car.CustomPresetInfo = new NetworkModel.CustomPaintInfo(preset.PaintId, preset.WheelPaintId, preset.DecalSetId, preset.Id);
				car.PaintId = offerData.PresetId;
				cVisualSettings.CustomDecalSet.Clear();
			}
		}

		var blueprint = Settings.Instance.profile.Blueprints.Find(a => a.Car == carName);
		if (blueprint == null)
		{
			blueprint = new NetworkModel.Blueprint(car.Model, 0, 0);
			Settings.Instance.profile.Blueprints.Add(blueprint);
		}

		// Race parts are set to the car's full blueprintCount; street parts are left as they are.
		blueprint.RaceParts = (int)InfoCarData.instance.CarInfoByName(car.Model).blueprintCount;

		Money.AddIt(this.addMoney);
		offerData.Accept = true;
		// The offered car becomes the current car before the save, and the rating is recomputed
		// afterwards.
		Settings.Instance.profile.CurrentCar = car.Model;
		Settings.Instance.SaveProfile();
		Settings.Instance.UpdateRating(car, Settings.TimeType.Basic);

		this.GetComponentInParent<OfferUpgradeCar>().OnUpdateOfferLure(this);
	}

	/// <summary>
	/// Greedily prices gamePrice in real money by sorting the packs by currency amount and walking
	/// from the largest down, buying whole packs and rounding up only at the smallest. For example,
	/// with packs of 1000 and 100 and a gamePrice of 2350, it takes 2 large packs to leave 350,
	/// then ceil(3.5) = 4 small packs, and returns twice the large price plus four times the small
	/// one.
	/// </summary>
	double GetMarketPriceForMoney(List<MoneyPack> lstPack, double gamePrice)
	{
		double result = 0;
		var indexs = new List<int>();
		for (int i = 0; i < lstPack.Count; i++)
			indexs.Add(i);
		// Sorts the indices by integer amount in ascending order, so index 0 is then the smallest
		// pack.
		indexs.Sort((x, y) => ((int)lstPack[x].currencyAmount).CompareTo((int)lstPack[y].currencyAmount));

		for (int i = indexs.Count - 1; i >= 0; i--)
		{
			var pack = lstPack[indexs[i]];

			float n = 0;
			// Only the smallest pack rounds up, so any remainder is still covered by a whole pack.
			if (i == 0)
				n = Mathf.Ceil((float)gamePrice / (int)pack.currencyAmount);
			else
				n = Mathf.Floor((float)gamePrice / (int)pack.currencyAmount);
			float price = 0;
			var curr = string.Empty;
			price = ShopDescription.GetPriceByItemFloat(pack.GetItem(), out curr); // Переводим в доллары
			// A store price of zero falls back to the pack's defaultPrice.
			if (price <= Mathf.Epsilon)
				price = pack.defaultPrice;

			result += price * n;
			gamePrice -= (int)pack.currencyAmount * n;
			// Stops once the amount is covered, so a gamePrice of 0 adds nothing and stops after
			// the largest pack.
			if (gamePrice <= 0)
				break;
		}

		return result;
	}

	/// <summary>
	/// Returns null without a record. Otherwise it adds the car's premium price, addMoney and the
	/// card pack costs, converts common and premium currency separately into real money, subtracts
	/// the offer's price, and formats the result with no decimals followed by a currency sign.
	/// </summary>
	public string GetSavingPrice()
	{
		var d = GetOfferData();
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
				// Race and above are priced as platinum cards, lower non-Nothing grades as iron.
				if (grade >= UpgradeData2.UpgradeGrade.Race)
				{
					++numPlatinumCard;
				} else if (grade > UpgradeData2.UpgradeGrade.Nothing)
				{
					++numIronCard;
				}
			}
		}

		// The integer division already floors, so numIron10 is the number of whole ten-packs and
		// the remainder is priced as singles.
		var numIron10 = Mathf.FloorToInt(numIronCard / this.blackMarketPacks.ironX10.count);
		numIronCard = numIronCard - numIron10 * this.blackMarketPacks.ironX10.count;
		addPrice += this.blackMarketPacks.ironX10.price * numIron10;
		addPrice += this.blackMarketPacks.ironX1.price * numIronCard;

		// Platinum cards are split the same way into ten-packs and singles.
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

		// The result is negative when the offer costs more than the estimate; "F0" rounds, so 24.6
		// − 1.99 = 22.61 becomes "23".
		var resPrice = marketPrice - offerPrice;
		var res = resPrice.ToString("F0");
		// A missing currency becomes "$", and a currency longer than one character is placed on a
		// new line.
		if (currency == string.Empty)
			currency = "$";
		if (currency.Length > 1)
			res += "\n";
		res += currency;

		return res;
	}

	public void OpenOfferPopup()
	{
		ScreenController.instance.PushScreen<UpgradeCarLurePopup>(true, true);
	}

	/// <summary>
	/// Activation changes nothing here; the end date is fixed by StartOffer.
	/// </summary>
	public void OnActivated()
	{
	}

	/// <summary>
	/// Clears a pending purchase without saving the profile or notifying the parent.
	/// </summary>
	public void CancelPurchase()
	{
		var offerData = this.GetOfferData();
		if (offerData == null || offerData.Accept)
			return;
		offerData.StartPurchase = 0;
	}
}
