using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Effects shown at a car's wheels (e.g. sparks or smoke when it is stopped hard): one effect for the
/// front pair, one for the rear pair.
/// </summary>
public class WheelsFx : MonoBehaviour
{
    public FxSet frontEffect;
    public FxSet rearEffect;

    /// <summary>Starts both pairs; the caller stops the returned containers.</summary>
    public List<FxContainer> Activate(CarDragRace car)
    {
        var result = ActivateFront(car);
        result.AddRange(ActivateRear(car));
        return result;
    }

    public List<FxContainer> ActivateFront(CarDragRace car)
    {
        return Start(frontEffect, car.wheelFL, car.wheelFR);
    }

    public List<FxContainer> ActivateRear(CarDragRace car)
    {
        return Start(rearEffect, car.wheelRL, car.wheelRR);
    }

    private static List<FxContainer> Start(FxSet effect, params Transform[] wheels)
    {
        var result = new List<FxContainer>();
        if (effect == null)
            return result;
        foreach (var wheel in wheels)
        {
            if (wheel == null)
                continue;
            var fx = new FxContainer(wheel);
            fx.Start(effect.gameObject);
            result.Add(fx);
        }
        return result;
    }
}
