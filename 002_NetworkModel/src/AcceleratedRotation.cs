using UnityEngine;

public class AcceleratedRotation
{
	private float _angAcceleration;

	private float currentSpeed;

	private float thresholdSpeedComptensation;

	private float thresholdAng;

	private float fromSpeed;

	private float toSpeed;

	public float CurrentSpeed
	{
		get
		{
			return currentSpeed;
		}
	}

	public AcceleratedRotation(float acc, float thresholdSpeedComptensation, float thresholdAng, float fromSpeed = 0f, float toSpeed = 1f)
	{
		_angAcceleration = acc;
		currentSpeed = 0f;
		this.thresholdSpeedComptensation = thresholdSpeedComptensation;
		this.thresholdAng = thresholdAng;
		this.fromSpeed = fromSpeed;
		this.toSpeed = toSpeed;
	}

	/// <summary>
	/// Returns the step speed in degrees per second, or degrees per step when returnAsAngle is set;
	/// setDesired means the caller should snap to desired.
	/// </summary>
	public bool RotationSpeed(Vector3 current, Vector3 desired, float timeDelta, out float speed, out bool setDesired, bool returnAsAngle = false, float currSpeed = 1f)
	{
		// Scales acceleration by currSpeed within fromSpeed..toSpeed; with defaults 0..1 and
		// currSpeed 0.5 it is half of acc. toSpeed equal to fromSpeed divides by zero.
		float num = Mathf.Lerp(0f, _angAcceleration, (Mathf.Min(toSpeed, currSpeed) - fromSpeed) / (toSpeed - fromSpeed));
		Quaternion quaternion = Quaternion.FromToRotation(current, desired);
		// Only the yaw difference is used; it is wrapped into -180..180 so the shorter turn is
		// taken.
		float num2 = quaternion.eulerAngles.y;
		if (num2 > 180f)
		{
			num2 -= 360f;
		}
		else if (num2 < -180f)
		{
			num2 += 360f;
		}
		float num3 = ((num2 < 0f) ? (0f - num) : num);
		float num4 = num2 + currentSpeed * timeDelta;
		float num5 = timeDelta * timeDelta * num * 0.5f;
		setDesired = false;
		// If the remaining angle fits within half a step of acceleration, snap and stop instead of
		// overshooting.
		if (0f - num5 <= num4 && num4 <= num5)
		{
			setDesired = true;
			speed = (returnAsAngle ? num2 : (num2 / timeDelta));
			currentSpeed = 0f;
			return true;
		}
		if (Mathf.Abs(num2) < thresholdAng)
		{
			if (Mathf.Abs(currentSpeed) < thresholdSpeedComptensation)
			{
				setDesired = true;
				currentSpeed = 0f;
				speed = (returnAsAngle ? num2 : (num2 / timeDelta));
				return true;
			}
			// Near the target but still moving: brake against the current motion.
			num3 = ((currentSpeed < 0f) ? num : (0f - num));
		}
		else
		{
			float num6 = currentSpeed;
			// Solves for the time until reaching the target under this acceleration; the smallest
			// non-negative root is picked.
			float num7 = Mathf.Sqrt(num6 * num6 * 0.5f + num2 * num3);
			float a = (0f - num6 + num7) / num3;
			float b = (0f - num6 - num7) / num3;
			if (b >= 0f && a >= 0f)
			{
				a = Mathf.Min(b, a);
			}
			else
			{
				a = Mathf.Max(b, a);
			}
			if (a < 0f)
			{
				// No valid time: choose the deceleration that brings the speed to zero exactly
				// over the remaining angle.
				num3 = 0f - num6 * num6 / (2f * num2);
			}
			else if (a < Mathf.Epsilon)
			{
				num3 = 0f - num3;
			}
			else if (a < timeDelta)
			{
				// Target reached within this step, so acceleration is scaled down to the fraction
				// of the step it applies.
				num3 *= a / timeDelta;
			}
		}
		float num8 = currentSpeed + num3 * timeDelta;
		// Average of old and new speed gives the exact travel under constant acceleration.
		speed = (currentSpeed + num8) * 0.5f * (returnAsAngle ? timeDelta : 1f);
		currentSpeed = num8;
		return true;
	}

	public Vector3 Calculate(Vector3 current, Vector3 desired, float timeDelta)
	{
		float speed;
		bool setDesired;
		if (RotationSpeed(current, desired, timeDelta, out speed, out setDesired) && !setDesired)
		{
			Quaternion quaternion = Quaternion.AngleAxis(speed * timeDelta, Vector3.up);
			return quaternion * current;
		}
		return desired;
	}
}
