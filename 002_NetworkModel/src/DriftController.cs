/*
 * Keeps a car's throttle fully open every frame and binds the handbrake to the hand-brake input
 * event. At race start it rewrites the car description so the mass is 1000.
 */
using UnityEngine;

public class DriftController : CarController
{

    /// <summary>
    /// Subscriptions follow activation: turning on adds the gas and hand-brake handlers, and
    /// turning off removes them.
    /// </summary>
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            proxy.Add(EventIds.GAS, new EventsProxy.OnPressDelegate(OnGaz));
            proxy.Add(EventIds.HAND_BRAKE, new EventsProxy.OnPressDelegate(OnHandBrake));
        }
        else
        {
            proxy.Remove(EventIds.GAS, new EventsProxy.OnPressDelegate(OnGaz));
            proxy.Remove(EventIds.HAND_BRAKE, new EventsProxy.OnPressDelegate(OnHandBrake));
        }
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        CarX.CarDesc carDesk = new CarX.CarDesc();
        car.carX.GetCarDesc(out carDesk);
        // The description is read, changed and written back whole, so every other field keeps its
        // current value.
        carDesk.weight.mass = 1000;
        car.carX.SetCarDesc(carDesk, true);
    }

    private void OnHandBrake(EventIds id, bool isPressed, float pressure)
    {
        if (isPressed)
            car.carX.handbrake = 1f;
        else
            car.carX.handbrake = 0f;
    }

    private void OnGaz(EventIds id, bool isDown, float pressure)
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (car != null)
        {
           
            car.carX.accelerate = 1f;

        }
    }
}
