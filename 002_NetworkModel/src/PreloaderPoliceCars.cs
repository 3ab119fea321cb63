/*
 * Preloads police cars at scene start into a pool of sleeping cars. The component is registered
 * for dependency lookup for as long as it lives. The first name in carsToLoad is also loaded as a
 * separate bust officer car, which is neither pooled nor registered with the car holder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using dependency;

public class PreloaderPoliceCars : MonoBehaviour
{
    private List<CarDragRace> _cars = new List<CarDragRace>();

    public List<string> carsToLoad;

    public List<CarDragRace> cars
    {
        get {return _cars;}
    }

    private CarDragRace _bust_officier;
    public CarDragRace bust_officier
    {
        get {return _bust_officier;}
    }

    private int firstFree = 0;

    /// <summary>
    /// Hands out pooled cars in turn and wraps firstFree back to 0 past the end. With three cars,
    /// the calls return indexes 0, 1, 2, 0. Cars are not marked as taken.
    /// </summary>
    public CarDragRace GetUnused() 
    {
        if (firstFree >= _cars.Count)
        {
            firstFree = 0;
        }
        CarDragRace car = _cars[firstFree++];

        return car;
    }

    // Use this for initialization
    void Awake () 
    {
        DependencyInjectionExt.RegisterDependency<PreloaderPoliceCars>(this);
    }
    
    void OnDestroy ()
    {
        DependencyInjectionExt.UnregisterDependency<PreloaderPoliceCars>(this);
    }

    void DisableUseless(CarDragRace car)
    {
        FakeCarPhysic carPhysics = car.GetComponent<FakeCarPhysic>();
        if (carPhysics)
        {
            carPhysics.enabled = false;
        }
    }
    void Start () 
    {
        // This load comes on top of the pooled copy that the loop below makes of the same first
        // name.
        if (carsToLoad.Count > 0)
        {
            _bust_officier = Race.LoadCar(carsToLoad[0], true);
            if (_bust_officier)
            {
                _bust_officier.SleepCar(true);
                _bust_officier.driverName = "bust_officier";
                DisableUseless(_bust_officier);
            }
        }
        int idx = 0;
        foreach(string carToLoad in carsToLoad)
        {
            CarDragRace car = Race.LoadCar(carToLoad, true);
            // Failed loads are skipped without using up an index, so officer numbers stay
            // consecutive.
            if (!car)
            {
                continue;
            }
            DisableUseless(car);
            car.SleepCar(true);
            car.driverName = "officer_" + idx.ToString();
            ++idx;

            CarDragRace.holder.Register(car, car.driverName);
            _cars.Add(car);
        }
	}
}
