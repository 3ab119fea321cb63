/*
 * On start, finds the drag race car registered under carName, applies carSettings to it, then
 * recomputes its shift zones.
 */
using UnityEngine;
using CarX;

public class CarDescContainer : MonoBehaviour
{
    public string carName;
    public CarDesc carSettings = new CarDesc();
    void Start()
    {
        CarDragRace car = CarDragRace.holder.Resolve(carName);

        car.carX.SetCarDesc(carSettings, true);
        car.rpmInterpolator.UpdateShiftZones();
    }

}
