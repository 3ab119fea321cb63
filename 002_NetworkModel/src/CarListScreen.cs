/*
 * Lists the cars in the player's profile and records which one is chosen. Activate rebuilds the
 * list from the profile and, unless returning from the shop, preselects a car a few frames later.
 * Car clicks are delayed and debounced, except for the controller scheme, which applies them at
 * once. A chosen car becomes the profile's current car; on TV the car display is refreshed,
 * otherwise the screen pops. OnPop resets the start class so the next opening defaults to the
 * current car.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarListScreen : IScreen
{
	public event Action<CarList.CarData> OnCarChanged;

	public CarList carList;

	private CarShower carShower;

	public static InfoCarData.CarClass selectClassOnStart;

	public List<AudioClip> backToGarageSounds = new List<AudioClip>();

	private int workerId;

	private void Awake()
    {
		carList.onClick += carList_onClick;

        if (Settings.TvVersion)
		{
			carList.selectedCarDelegates.Add(new EventDelegate(new EventDelegate.Callback(onSelectCar)));
		}
    }

	private void onSelectCar()
	{
		carList_onClick();
	}

	private void carList_onClick()
	{
		if (Settings.TvVersion)
		{
			StartCoroutine(WaitAndSelect());
		}
		else if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
		{
			OnCarChanged_impl();
		}
		else
		{
			StartCoroutine(WaitAndSelect());
		}
	}

	private IEnumerator WaitAndSelect()
	{
		// Each call increments workerId, so after the wait only the latest coroutine still
		// matches: clicks at 0s and 0.3s get ids 1 and 2, and only id 2 applies its selection.
		int currentId = (++this.workerId);
		yield return new WaitForSeconds(0.5f);
		
		if (currentId == this.workerId)
		{
			OnCarChanged_impl();
			if (this.OnCarChanged != null)
			{
				this.OnCarChanged(this.carList.currentCar);
			}
		}
		yield break;
	}

	public override void Activate()
	{
		base.Activate();
		List<CarList.CarData> list = new List<CarList.CarData>();
		foreach (NetworkModel.Car car in Settings.Instance.profile.Cars)
		{
			list.Add(new CarList.CarData(car.Model, car.PaintId));
		}
		this.carList.cars = list;
		// Returning from the shop keeps the existing selection, and the flag is cleared so the
		// next activation preselects again.
		if (!this.carList.clickedOnShop)
		{
			base.StartCoroutine(WaitAndInitCar());
		}
		this.carList.clickedOnShop = false;
	}

	private IEnumerator WaitAndInitCar()
	{
		yield return null;
		yield return null;
		// Immediate centering is enabled only for this initial selection and is turned off one
		// frame later.
		UICenterOnChild.immediate = true;
		this.carList.SelectCar(this.GetCarName(), -1);
		this.UpdateCarShower();
		yield return null;
		UICenterOnChild.immediate = false;
		yield break;
	}

	private string GetCarName()
	{
		string text = string.Empty;
		InfoCarData.CarClass carClass = CarListScreen.selectClassOnStart;
		// Last and None use the profile's current car; any other class picks the first owned car
		// of that class, or an empty string if none matches.
		if (carClass == InfoCarData.CarClass.Last || carClass == InfoCarData.CarClass.None)
		{
			text = Settings.Instance.profile.CurrentCar;
		}
		else
		{
			foreach (NetworkModel.Car car in Settings.Instance.profile.Cars)
			{
				if (InfoCarData.CarClassByName(car.Model) == CarListScreen.selectClassOnStart)
				{
					text = car.Model;
					break;
				}
			}
		}
		return text;
	}

	public override void OnPop()
	{
		base.OnPop();
		CarListScreen.selectClassOnStart = InfoCarData.CarClass.Last;
	}

	private void OnCarChanged_impl()
	{
		if (this.carList.currentCar != null)
		{
			Settings.Instance.profile.CurrentCar = this.carList.currentCar.name;
			if (!Settings.TvVersion)
			{
				ScreenController.instance.PopScreen(1u);
			}
			else
			{
				this.UpdateCarShower();
			}
		}
	}

	private void UpdateCarShower()
	{
		if (this.carShower == null)
		{
			// The resolved shower is cached; if resolution returns null it is retried on the next
			// call.
			this.carShower = CarShower.holder.Resolve(null);
		}
		CarList.CarData currentCar = this.carList.currentCar;
		if (this.carShower != null && currentCar != null)
		{
			int presetId = currentCar.presetId;
			this.carShower.SetCarName(currentCar.name, presetId);
			Settings.Instance.profile.CurrentCar = this.carList.currentCar.name;
		}
	}
}
