/*
 * Watches for cars added to the profile and, on the next frame, shows a popup offering upgrades
 * when CarRating returns upgrades for the new car with a higher rating. The event handler only
 * records the car name and a flag, and Update does the lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfferUpgradeLikeBestCar : MonoBehaviour
{
	public List<string> ignoreScreens = new List<string>();

	string newCarName;
	bool checkCar;

	void Start()
	{
		Settings.Instance.OnAddCar += this.AddCar;
	}

	void OnDestroy()
	{
		if (Settings.Instance)
		{
			Settings.Instance.OnAddCar -= this.AddCar;
		}
	}

	/// <summary>
	/// Nothing is recorded without a ScreenController or on an ignored screen; a second add before
	/// Update overwrites the name, so only the last car is checked.
	/// </summary>
	void AddCar(string carName)
	{
		if (ScreenController.instance == null || this.ignoreScreens.Contains(ScreenController.instance.currentScreen))
			return;

		this.newCarName = carName;
		this.checkCar = true;
	}

	void Update()
	{
		if (this.checkCar)
		{
			this.checkCar = false;
			var car = Settings.Instance.profile.Cars.Find(a => a.Model == this.newCarName);
			var upgradeData = CarRating.GetUpgradesLikeBestCar(this.newCarName, car.Upgrades.RaceMod);
			// The popup is shown only when the suggested upgrades rate higher than the car's
			// current rating.
			if (upgradeData != null && upgradeData.raiting > car.Rating)
			{
				var carUpgradePopup = ScreenController.instance.GetScreen<NewCarUpgradePopup>();
				carUpgradePopup.carName = this.newCarName;
				carUpgradePopup.upgradeData = upgradeData;
				ScreenController.instance.PushPopup(carUpgradePopup);
			}
		}
	}
}
