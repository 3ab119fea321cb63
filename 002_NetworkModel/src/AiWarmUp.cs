/*
 * Holds the engine just under a target rpm before the start. OnWarmUp engages the clutch, may
 * crank the starter, and sets the target to optimal rpm minus 375, or to the rev limiter times the
 * start zone in test races. FixedUpdateImpl waits for the engine to run, then sets throttle.
 */
using CarX;
using UnityEngine;

public class AiWarmUp: CarController
{
	public int fadingRpm = 500;

	float startRpm;
	
	public override void OnWarmUp()
	{
        if (Race.IsTestRace()) 
            startEngine = false;

		base.OnWarmUp();

		forcedStarter = false;

		CarDesc car_desc = new CarDesc();
		car.carX.GetCarDesc(out car_desc);
		
		startRpm = car.rpmInterpolator.optimal;

		car.carX.clutch = 1f;
		if (Race.IsTestRace())
		{
			if (!car.carX.isEngineWorks)
			{
				car.carX.starter = 1f;
				forcedStarter = true;
			}
			float zone = RaceLite.OpponentsView.StartZone();
			if ( zone > 0f )
			{
				startRpm = (car.carX.engineRevLimiter * zone);
			}
		}
		startRpm -= 375f;

		car.carX.useTC = !Race.IsTestRace() || RaceLite.OpponentsView.UseTC();
	}
	
	bool forcedStarter = false;
	
	public override void FixedUpdateImpl()
	{
		if (forcedStarter)
		{
			if (car.carX.isEngineWorks)
			{
				car.carX.starter = 0f;
				forcedStarter = false;
			}
			else
				return;
		}
		
		// Throttle ramps over a 500 rpm band: target 5625 at 5375 rpm gives 0.5, and at or above
		// target it is 0.
		car.carX.accelerate = Mathf.Clamp((startRpm - car.carX.rpm) / 500, 0f, 1f);
	}
}
