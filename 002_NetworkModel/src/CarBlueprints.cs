/*
 * Tracks per-car blueprint part counts kept in the player profile and decides when those parts
 * complete a car. A car's unlock flag from InfoCarData marks it as gotcha-only (UsingBlueprints)
 * or multiplayer-only. For these cars, the car's modification picks which of the profile entry's
 * two counters is read or incremented: Street parts until the car is owned, Race parts afterwards.
 * GenerateGotcha builds a pool with one entry per missing part. For multiplayer-only cars,
 * CheckMultiplayerBlueprints moves Race parts into Street parts and queues finished cars in
 * carsToGive, which ProcessMultiplayerBlueprints then grants and empties.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CarBlueprints {

	/// <summary>
	/// Car ids waiting to be granted; filled by CheckMultiplayerBlueprints and emptied by
	/// ProcessMultiplayerBlueprints.
	/// </summary>
	public static List<string> carsToGive = new List<string>();
	
	static string ResolveCarModel(string car) {
		// A null argument means the currently selected car, so every method with an optional car
		// works on it by default.
		if (car == null)
			car = Settings.Instance.currentCar.Model;
		return car;
	}

	static System.Collections.Generic.List<NetworkModel.Blueprint> Blueprints
	{
		get { return Settings.Instance.profile.Blueprints; }
	}
	
	public static bool GotchaOnlyCar(string car = null) {
		car = ResolveCarModel(car);
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(car);
		// Gotcha-only is the UsingBlueprints flag alone, while BlueprintsOnlyCar below also counts
		// multiplayer-only cars.
		return info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints;
	}
	
	public static bool BlueprintsOnlyCar(string car = null) {
		car = ResolveCarModel(car);
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(car);
		return info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints || info.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly;
	}
	
	public static bool MultiplayerOnlyCar(string car = null) {
		car = ResolveCarModel(car);
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(car);
		return info.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly;
	}
	
	//Gotcha only cars
	
	public static bool IsGotchaOnlyCarLocked(string car) {
		return !Settings.Instance.profile.UnlockedCars.Contains(car);
	}

	public static void UnlockGotchaOnlyCar(string car) {
		if (GotchaOnlyCar(car) && IsGotchaOnlyCarLocked(car))
			Settings.Instance.profile.UnlockedCars.Add(car);
	}
	
	//Gotcha generation
	
	public static System.Collections.Generic.List<string> GenerateGotcha(InfoCarData.CarClass carClass, bool isGotchaOnly) {
		System.Collections.Generic.List<string> result = new List<string>();
		
		foreach (InfoCarData.CarInfo carInfo in InfoCarData.instance.carInfo) {
            
            if (carInfo.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly)
                continue;

            if (carInfo.carClass != carClass)
				continue;
			
			string car = carInfo.id;
			
			bool currIsGotchaOnly = CarBlueprints.GotchaOnlyCar(car);
			if (currIsGotchaOnly != isGotchaOnly)
				continue;
			
			// One pool entry per missing part, e.g. 10 required and 3 collected adds the car 7
			// times; if collected exceeds required the loop adds nothing.
			int required = CarBlueprints.GetBlueprintPartsRequired(car) - CarBlueprints.GetBlueprintPartsCollected(car);
			for (int i = 0; i < required; i++)
				result.Add(car);
		}
		
		return result;
	}
	
	//Using blueprints
	
	public static InfoCarData.CarModification CarModification(string car = null) {
		car = ResolveCarModel(car);
		// Blueprint-only cars collect Street parts until owned, then Race parts; every other car
		// counts Race parts.
		if (BlueprintsOnlyCar(car)) {
			if (Settings.Instance.HasCar(car))
				return InfoCarData.CarModification.Race;
			else
				return InfoCarData.CarModification.Street;
		}
		return InfoCarData.CarModification.Race;
	}
	
	public static int GetBlueprintPartsCollected(string car = null) {
		car = ResolveCarModel(car);
		
		// The first matching profile entry wins; a car with no entry has collected 0.
		foreach (NetworkModel.Blueprint bp in Blueprints) {
			if (car == bp.Car) {
				var mod = CarModification(car);
				if (mod == InfoCarData.CarModification.Street)
					return bp.StreetParts;
				else if (mod == InfoCarData.CarModification.Race)
					return bp.RaceParts;
			}
		}
		
		return 0;
	}
	
	public static int GetBlueprintPartsRequired(string car = null) {
		car = ResolveCarModel(car);
		
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(car);
		
		if (info != null)
			return (int)info.blueprintCount;

		return 0;
	}
	
	public static bool AddBlueprintPart(string car = null, int count = 1) {
		car = ResolveCarModel(car);

		NetworkModel.Blueprint bp = null;
		foreach (NetworkModel.Blueprint item in Blueprints) {
			if (car == item.Car) {
				bp = item;
				break;
			}
		}
		
		// Creates the profile entry on the first part, so later lookups find it.
		if (bp == null) {
			bp = new NetworkModel.Blueprint(car, 0, 0);
			Blueprints.Add(bp);
		}
		
		var mod = CarModification(car);
		int required = GetBlueprintPartsRequired(car);
		if (mod == InfoCarData.CarModification.Street) {
			bp.StreetParts += count;
			// Returns true once the active counter reaches required, and again on any later call
			// past that point.
			if (bp.StreetParts >= required)
				return true;
		} else if (mod == InfoCarData.CarModification.Race) {
			bp.RaceParts += count;
			if (bp.RaceParts >= required)
				return true;
		}
		return false;
	}
	
	public static bool IsAllPartsCollected(string car = null) {
		return CarBlueprints.GetBlueprintPartsCollected(car) >= CarBlueprints.GetBlueprintPartsRequired(car);
	}
	
	//Crutches
	
	public static void FillAllBlueprintParts(string car = null) {
		// Adds exactly the gap, so 4 of 10 collected adds 6 and the active counter lands on
		// required.
		AddBlueprintPart(car, CarBlueprints.GetBlueprintPartsRequired(car) - CarBlueprints.GetBlueprintPartsCollected(car));
	}
	
	//Multiplayer
	
	public static void ProcessMultiplayerBlueprints() {
		for (int i = 0; i < CarBlueprints.carsToGive.Count; i++) {
			string car = CarBlueprints.carsToGive[i];
			CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(car, true);
			// Grants the car with its first preset not marked RaceOnly and no upgrades.
			int preset = settings.Presets.Find(p => !p.RaceOnly).Id;
			Settings.Instance.AddCar(car, preset, UpgradeData2.UpgradeGrade.Nothing, false);
		}
		// Emptied after the loop, so each queued car is granted once.
		CarBlueprints.carsToGive.Clear();
	}
	
	public static void CheckMultiplayerBlueprints() {
		foreach (NetworkModel.Blueprint bp in Blueprints) {
			if (bp.RaceParts > 0 && !Settings.Instance.HasCar(bp.Car) && MultiplayerOnlyCar(bp.Car)) {
                int reqParts = GetBlueprintPartsRequired(bp.Car);
                if (bp.StreetParts < reqParts) {
                    // Moves only as many Race parts as Street still needs, e.g. Race 5, Street 8,
                    // required 10 moves 2, leaving Street 10 and Race 3, and queues the car.
                    int count = Mathf.Min(bp.RaceParts, reqParts - bp.StreetParts);
                    bp.StreetParts += count;
                    bp.RaceParts -= count;
                    if (bp.StreetParts >= reqParts)
                        CarBlueprints.carsToGive.Add(bp.Car);
                }
			}
		}
	}
}
