/*
 * Moves a scalar toward a desired value with limited acceleration and a speed kept between calls,
 * using the same snap, brake and quadratic choices as the rotation helper. Each Update call
 * advances by Time.deltaTime.
 */
using UnityEngine;

public class AcceleratedValue
{
	private float acceleration;

	private float currentSpeed;

	private float thresholdSpeedComptensationTime;

	private float threshold;

	private float value;

	public AcceleratedValue(float acc, float thresholdSpeedComptensationTime, float threshold, float value)
	{
		acceleration = acc;
		currentSpeed = 0f;
		this.thresholdSpeedComptensationTime = thresholdSpeedComptensationTime;
		this.threshold = threshold;
		this.value = value;
	}

	public float Update(float desired)
	{
		float distance = desired - value;
		float accel = ((distance < 0f) ? -acceleration : acceleration);
		if (Mathf.Abs(distance) < threshold)
		{
			// Inside threshold and slower than acceleration times the compensation time, the value
			// is held, but currentSpeed is not reset.
			if (Mathf.Abs(currentSpeed) < acceleration * thresholdSpeedComptensationTime)
			{
				return value;
			}
			accel = ((currentSpeed < 0f) ? acceleration : -acceleration);
		}
		else
		{
			float speed = currentSpeed;
			float root = Mathf.Sqrt(speed * speed * 0.5f + distance * accel);
			float time = (-speed + root) / accel;
			float otherTime = (-speed - root) / accel;
			if (otherTime >= 0f && time >= 0f)
			{
				time = Mathf.Min(otherTime, time);
			}
			else
			{
				time = Mathf.Max(otherTime, time);
			}
			if (time < -Mathf.Epsilon)
			{
				// Overshoot case: deceleration chosen to stop within the remaining distance.
				accel = -speed * speed / (2f * distance);
			}
			else if (time < Mathf.Epsilon)
			{
				accel = -accel;
			}
		}
		// The value moves with the speed from before this frame's acceleration is added.
		value += currentSpeed * Time.deltaTime;
		currentSpeed += accel * Time.deltaTime;
		return value;
	}
}
