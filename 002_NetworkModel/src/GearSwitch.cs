/*
 * Registers this controller for automatic gear changes when activated, but only if shifting up or
 * down is allowed, and unregisters it when deactivated.
 */
using UnityEngine;

public class GearSwitch : CarController
{
    public float switchThreshold;
    public bool gearDown = true;
    public bool gearUp = true;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            if (gearUp || gearDown)
                car.SetAutoGear(this, gearUp, gearDown);
        }
        else
        {
            car.RemoveAutoGear(this);
        }
    }
}
