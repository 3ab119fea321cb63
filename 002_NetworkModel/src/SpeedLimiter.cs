/*
 * Holds a car near fixedSpeedMPH and can briefly weaken acceleration after the race starts. A
 * value of zero or less turns limiting off, and overSpeed stays at -1.
 */
using System.Collections;
using UnityEngine;
using CarX;

public class SpeedLimiter : CarController
{
    public float fixedSpeedMPH;
    public float reducedAccDuration;
    public bool forcedBrake;
    public AnimationCurve brakes;

    public float reducedAcc = 1.0f;

    float overSpeed = -1;

    public override void OnRaceStart()
    {
        base.OnRaceStart();

        if (reducedAccDuration > Mathf.Epsilon)
            StartCoroutine(ReduceAcc());
    }

    /// <summary>
    /// The first yield delays the change by one frame; after reducedAccDuration full acceleration
    /// returns.
    /// </summary>
    IEnumerator ReduceAcc()
    {
        yield return null;
        car.carX.accelerate = reducedAcc;
        yield return new WaitForSeconds(reducedAccDuration);
        car.carX.accelerate = 1.0f;
    }

    void Update()
    {
        overSpeed = -1;
        if (fixedSpeedMPH > 0)
        {
			// On moving ground, speed is the forward part of velocity relative to the ground,
			// converted from m/s to mph by 2.237.
			var speedMPH = car.movingGround != null ? 
				Vector3.Dot(car.rigidbody.velocity - car.movingGround.velocity, car.transform.forward) * 2.237f :
				car.carX.speedMPH;
            overSpeed = speedMPH - fixedSpeedMPH;
            // More than 5 mph over the limit means full brake and no throttle; otherwise
            // SpeedAligner takes over.
            if (overSpeed > 5)
            {
                car.carX.accelerate = 0;
                car.carX.brake = 1;
            }
            else
            {
                car.carX.brake = 0;
                SpeedAligner.SetSpeed(car, speedMPH, fixedSpeedMPH);
            }
        }
    }

    void FixedUpdate()
    {
        if (forcedBrake && overSpeed > 0)
        {
            // The braking force is read from the curve by overspeed in mph and scaled by mass.
            car.rigidbody.AddForce(-car.transform.forward * brakes.Evaluate(overSpeed) * car.rigidbody.mass);
        }
    }
}
