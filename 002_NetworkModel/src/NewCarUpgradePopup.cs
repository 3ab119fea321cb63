/*
 * Popup that offers to install a prepared upgrade set on the player's car named carName and
 * charges for it in premium currency only. OnPush finds the car in the profile, shows its current
 * and target rating, computes the price and loads the thumbnail asynchronously. Upgrade spends
 * that price; on success it writes the upgrades to the car, makes it the current car, saves,
 * closes and updates the rating, and otherwise it opens the bank with the same price.
 */
using NetworkModel;
using UnityEngine;

public class NewCarUpgradePopup : IScreen
{
	public CarClassLabel carClass;

	public CarRaitingLabel currentRaiting;

	public CarRaitingLabel nextUpgradedRaiting;

	public UITexture icon;

	public UILabel goodPrince;

	public UIButton upgradeBtn;

	public UIButton cancelBtn;

	[HideInInspector]
	public string carName;

	[HideInInspector]
	public CarRating.UpgradesLikeBestCarAnswer upgradeData;

	private Money price = new Money();

	private void Start()
	{
		upgradeBtn.onClick.Add(new EventDelegate(Upgrade));
	}

	public override void OnPush()
	{
		Car car = Settings.Instance.profile.Cars.Find((Car a) => a.Model == carName);
		carClass.carClass = InfoCarData.CarClassByName(carName);
		currentRaiting.rating = (float)car.Rating;
		nextUpgradedRaiting.rating = (float)upgradeData.raiting;
		price = UpgradeData2.GetPartsInstallPriceFull(upgradeData.list, carName, upgradeData.list.raceMod);
		// The common cost is converted to premium at half a unit per hundred, rounded down. For
		// example, common 25000 gives floor(25000 / 2 / 100) = 125, which is added to any premium
		// cost; common is then zeroed so only premium is charged.
		price.premium += Mathf.Floor((float)price.common / 2f / 100f);
		price.common = 0.0;
		goodPrince.text = price.ToStringPremium(true);
		// The icon stays hidden until the thumbnail callback delivers a texture.
		icon.gameObject.SetActive(false);
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(carName, car.PaintId, delegate(Texture res)
		{
			icon.mainTexture = res;
			icon.gameObject.SetActive(true);
		});
	}

	private void Upgrade()
	{
		if (price.SpendIt(Money.SpendType.OfferUpgradeCar, ShopMenu.GetEventPrefixForCar(carName), 1))
		{
			Car car = Settings.Instance.profile.Cars.Find((Car a) => a.Model == carName);
			car.Upgrades = upgradeData.list.ToNetworkModel();
			// The rating is zeroed before UpdateRating is given the offer's target rating a few
			// lines later.
			car.Rating = 0.0;
			Settings.Instance.profile.CurrentCar = carName;
			Settings.Instance.SaveProfile();
			PopMe();
			Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, (float)upgradeData.raiting, true, 0.02f);
		}
		else
		{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.OfferUpgradeCar, price);
		}
	}
}
