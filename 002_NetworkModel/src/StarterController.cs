/*
 * Runs the engine starter for 0.2 s each time the controller is activated, then gives full
 * throttle, releases the brake and can set rpm to the rev limiter.
 */
using System.Collections;
using CarX;
using UnityEngine;

public class StarterController : CarController
{
	public bool maxRpmOnStart = true;

	override public void SetActive(bool state)
	{
		base.SetActive(state);
		if (state)
			StartCoroutine("Starter");
		else
			StopCoroutine("Starter");
	}

	IEnumerator Starter()
	{
		car.carX.starter = 1;
		yield return new WaitForSeconds(0.2f);
		car.carX.starter = 0;
		car.carX.accelerate = 1;
		car.carX.brake = 0;
		if(maxRpmOnStart)
			car.carX.rpm = car.carX.engineRevLimiter;
	}
}
