/*
 * Controller for the engine warm-up phase. While active, it listens for gas events and each frame
 * sets the throttle to the pressure squared while gas is held, and passes the engine rpm fraction
 * to haptics. On deactivation it stops listening, turns the warm-up haptic event off, and records
 * stats when registerStats is set.
 */
using UnityEngine;

public class WarmUp : CarController
{
    public float accelUpSpeed = 1.5f;
    public float accelDownSpeed = 0.5f;

    private bool isGasPressed = false;
    private float pressure;

    public override void OnWarmUp()
    {
        base.OnWarmUp();
        // Clears the held flag at the start of each warm-up.
        isGasPressed = false;
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);

        if (state)
        {
            // Subscribes on activation; the matching Remove runs on deactivation.
            proxy.Add(EventIds.GAS, OnGaz);
            HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_POWER);
        }
        else
        {
            HapticIntegration.SetEvent(HapticIntegration.GameEvent.Warmup, false);
            if (registerStats)
            {
                this.stats.OnWarmComplete(this.car);
            }
            proxy.Remove(EventIds.GAS, OnGaz);
        }

        if (car != null)
        {
            car.SetForceTyreSound(state);
        }
    }

    private void Update()
    {
        if (car != null)
        {
            // Squaring the pressure gives finer control at light pressure: 0.5 becomes 0.25.
            car.carX.accelerate = isGasPressed ? pressure * pressure : 0f;
			// Sends the rpm as a fraction of the limiter. For example, 6000 of 8000 gives 0.75.
			HapticIntegration.SetEvent (HapticIntegration.GameEvent.Warmup, true, car.carX.rpm / car.carX.engineRevLimiter);
        }

    }


    private void OnGaz(EventIds id, bool isDown, float pressure)
    {
        // Stores the values for Update. A release clears the flag, which sets the throttle to 0.
        this.isGasPressed = isDown;
        this.pressure = pressure;
    }
}
