/*
 * Fills a car stats panel for a car chosen by name. SetCar and OnEnable restart the _Update
 * coroutine; SetCar does so only while the object is active. _Update clears the view, then sets
 * class labels and stock and max ratings from InfoCarData. It loads the car prefab asynchronously
 * and builds a temporary instance to feed carParams, applying race upgrades for race cars. It then
 * repaints and destroys the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopCarParams : MonoBehaviour
{
    [SerializeField]
    private CarParamsView carParams;
    [SerializeField]
    private CarRaitingLabel stockRaiting;
    [SerializeField]
    private CarRaitingLabel maxRaiting;
    [SerializeField]
    private bool isRaceCar;
    [SerializeField]
    private List<CarClassLabel> classLabels = new List<CarClassLabel>();

    public string carName { get; protected set; }

    public void SetCar(string name)
    {
        carName = name;
        // While inactive, only the name is stored; OnEnable later runs the update with it.
        if(gameObject.activeSelf)
        {
            // Stops any earlier update, including the load it started on this component, so an
            // older car cannot overwrite the new one.
            StopAllCoroutines();
            StartCoroutine(_Update());
        }
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(_Update());
    }

    /// <summary>
    /// Resets to an empty view, using CarClass.All as the class value; maxRaiting is optional and
    /// touched only if assigned.
    /// </summary>
    private void Clear()
    {
        carParams.carDesc = null;
        foreach(var label in classLabels)
            label.carClass = InfoCarData.CarClass.All;
        stockRaiting.rating = 0;
        if(maxRaiting)
            maxRaiting.rating = 0;
    }

    private IEnumerator _Update()
    {
        Clear();
        // An empty name leaves the cleared view in place.
        if(carName != string.Empty)
        {
            var carData = InfoCarData.instance.CarInfoByName(carName);
            // An unknown car leaves the cleared view and loads nothing.
            if(carData == null)
                yield break;
            foreach(var label in classLabels)
                label.carClass = carData.carClass;
            // isRaceCar picks the race ratings; otherwise the default ratings are used, for both
            // the stock and the max label.
            stockRaiting.rating = isRaceCar ? carData.raceRaiting.stockRaiting : carData.defaultRaiting.stockRaiting;
            if(maxRaiting)
                maxRaiting.rating = isRaceCar ? carData.raceRaiting.maxRaiting : carData.defaultRaiting.maxRaiting;
            yield return StartCoroutine(GameAssetLoader.Instance.LoadCarXAsync(carName, (lcar) =>
                                                                               {
                                                                                   if(lcar)
                                                                                   {
                                                                                       // An instance is made because the stats are read
                                                                                       // from its Car component; it lives only until
                                                                                       // Repaint has read it.
                                                                                       var carObj = Instantiate(lcar, Vector3.zero, Quaternion.identity) as GameObject;
                                                                                       var car = carObj ? carObj.GetComponent<CarX.Car>() : null;
                                                                                       // car is used without a null check, so the prefab
                                                                                       // must hold a CarX.Car.
                                                                                       car.name = carName;
                                                                                       if(carObj)
                                                                                           carObj.SetActive(true);
                                                                                       // carDesc and newCarDesc receive the same Car
                                                                                       // object, so for race cars both already hold the
                                                                                       // upgraded description when Repaint runs.
                                                                                       carParams.carDesc = car;
                                                                                       if(isRaceCar)
                                                                                       {
                                                                                           // A fresh list with raceMod set is applied to the
                                                                                           // car, and the resulting description replaces the
                                                                                           // car's own.
                                                                                           var upgrList = new UpgradeData2.UpgradeList(false);
                                                                                           upgrList.raceMod = true;
                                                                                           var result = UpgradeData2.ApplyUpgrades(car, upgrList, null);
                                                                                           car.SetCarDesc(result.carDescr, true);
                                                                                       }
                                                                                       carParams.newCarDesc = car;
                                                                                       carParams.Repaint();
                                                                                       // Repaint must come before this, since carParams
                                                                                       // reads the instance being destroyed.
                                                                                       Destroy(carObj);
                                                                                   }
                                                                               }));
        }
    }

    /// <summary>
    /// Toggles only the stats panel; rating and class labels keep their state.
    /// </summary>
    public void Show(bool state)
    {
        carParams.gameObject.SetActive(state);
    }
}
