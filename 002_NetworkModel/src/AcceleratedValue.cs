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

	/// <summary>
	/// Advances one frame using Time.deltaTime; value is integrated with the speed from before this
	/// frame's acceleration.
	/// </summary>
	public float Update(float desired)
	{
		float num = desired - value;
		float num2 = ((num < 0f) ? (0f - acceleration) : acceleration);
		if (Mathf.Abs(num) < threshold)
		{
			// Close enough and nearly stopped: hold the value without touching speed.
			if (Mathf.Abs(currentSpeed) < acceleration * thresholdSpeedComptensationTime)
			{
				return value;
			}
			num2 = ((currentSpeed < 0f) ? acceleration : (0f - acceleration));
		}
		else
		{
			float num3 = currentSpeed;
			float num4 = Mathf.Sqrt(num3 * num3 * 0.5f + num * num2);
			float num5 = (0f - num3 + num4) / num2;
			float num6 = (0f - num3 - num4) / num2;
			if (num6 >= 0f && num5 >= 0f)
			{
				num5 = Mathf.Min(num6, num5);
			}
			else
			{
				num5 = Mathf.Max(num6, num5);
			}
			if (num5 < 0f - Mathf.Epsilon)
			{
				// Overshoot case: deceleration chosen to stop within the remaining distance num.
				num2 = 0f - num3 * num3 / (2f * num);
			}
			else if (num5 < Mathf.Epsilon)
			{
				num2 = 0f - num2;
			}
		}
		value += currentSpeed * Time.deltaTime;
		float num7 = currentSpeed + num2 * Time.deltaTime;
		currentSpeed = num7;
		return value;
	}
}
