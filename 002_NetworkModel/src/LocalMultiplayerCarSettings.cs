/*
 * Turns serialized local-multiplayer car definitions into NetworkModel.Car objects kept in
 * Settings.Instance.LocalMultiplayerCars. Each definition gives a name, a starting rating, and
 * per-category counts of upgrade grades. These counts are expanded into one upgrade card per unit.
 * InitCars builds the shared list once. When forceRatings is set, it rebuilds the list and starts
 * a coroutine on Settings that recomputes each car's rating in turn. That coroutine copies the
 * result back into ratingRuntime of the definition at the same index, which relies on the list
 * being built from the array in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class LocalMultiplayerCarSettings
{
    /// <summary>
    /// One upgrade grade and how many cards of that grade to grant.
    /// </summary>
    [System.Serializable]
    public class CategoryInfo
    {
        public UpgradeData2.UpgradeGrade grade;
        public int count;
    }

    /// <summary>
    /// An upgrade category and the grade counts to grant in it.
    /// </summary>
    [System.Serializable]
    public class UpgradeInfo
    {
        public UpgradeData2.UpgradeCategory cat = UpgradeData2.UpgradeCategory.Drivetrain;
        public List<CategoryInfo> upgrades = new List<CategoryInfo>();
    }

    /// <summary>
    /// rating is passed to the created car; ratingRuntime is filled later by DoCheckRatings.
    /// </summary>
    [System.Serializable]
    public class CarInfo
    {
        public string carName;
        public float rating;
        public float ratingRuntime;
        public List<UpgradeInfo> categories = new List<UpgradeInfo>();
    }


    /// <summary>
    /// An existing list is kept unless forceRatings is true, so later calls without it change
    /// nothing.
    /// </summary>
    public static void InitCars(CarInfo[] cars, LevelData[] levels, bool forceRatings = false)  {
        if (Settings.Instance.LocalMultiplayerCars != null && !forceRatings)
            return;
        Settings.Instance.LocalMultiplayerCars = new List<NetworkModel.Car>();
        foreach (var car in cars)
        {
            NetworkModel.Car newCar = InitializeCar(car);
            Settings.Instance.LocalMultiplayerCars.Add(newCar);
        }
        if (forceRatings)
            Settings.Instance.StartCoroutine(DoCheckRatings(cars));
    }


    /// <summary>
    /// Expands the grade counts of the first entry for cat into cards. For example, grade counts
    /// {2, 1} give three cards: two of the first grade and one of the second. A car with no entry
    /// for the category gets an empty list.
    /// </summary>
    private static List<NetworkModel.UpgradeCard> Upgrades(CarInfo car, UpgradeData2.UpgradeCategory cat)
    {
        var first = car.categories.Find(c => c.cat == cat);
        List<NetworkModel.UpgradeCard> result = new List<NetworkModel.UpgradeCard>();
        if (first == null)
            return result;

        foreach(var upg in first.upgrades)
            for (int i = 0; i < upg.count; i++)
                result.Add(new NetworkModel.UpgradeCard((int)cat, (int)upg.grade));

        return result;
    }

    private static NetworkModel.Car InitializeCar(CarInfo car)
    {
        // The new car starts at level 1 with one default DragTime and the given rating. The nested
        // initializer sets properties on the Upgrades object passed to the constructor rather than
        // replacing it, marking it RaceMod and filling all seven card lists.
        return new NetworkModel.Car(car.carName, 1, new NetworkModel.Upgrades(), new List<NetworkModel.DragTime>(new NetworkModel.DragTime[] { new NetworkModel.DragTime() }), car.rating) {
            Upgrades = {   RaceMod = true,
                            Engine = Upgrades(car, UpgradeData2.UpgradeCategory.Engine),
                            Induction = Upgrades(car, UpgradeData2.UpgradeCategory.Induction),
                            Drivetrain = Upgrades(car, UpgradeData2.UpgradeCategory.Drivetrain),
                            Intake = Upgrades(car, UpgradeData2.UpgradeCategory.Intake),
                            Tires = Upgrades(car, UpgradeData2.UpgradeCategory.Tires),
                            Weight = Upgrades(car, UpgradeData2.UpgradeCategory.Weight),
                            Nitro = Upgrades(car, UpgradeData2.UpgradeCategory.Nitro)
            }
        };

    }

    /// <summary>
    /// Rates the cars one after another, waiting for each UpdateRatingRoutine before starting the
    /// next.
    /// </summary>
    private static IEnumerator DoCheckRatings(CarInfo[] cars)
    {
        Settings settings = Settings.Instance;
        for (int i = 0; i < settings.LocalMultiplayerCars.Count; i++)
        {
            NetworkModel.Car car = settings.LocalMultiplayerCars[i];
            yield return settings.StartCoroutine(settings.UpdateRatingRoutine(car, Settings.TimeType.Basic, -1, true, 0.02f));
            // Index i matches cars[i] because InitCars has just rebuilt the list from cars in the
            // same order.
            cars[i].ratingRuntime = (float)car.Rating;
        }
    }

}
