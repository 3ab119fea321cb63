/*
 * Turns a heading toward a desired direction about the world up axis with limited angular
 * acceleration, keeping an angular speed between calls in currentSpeed. RotationSpeed measures the
 * signed yaw gap, then snaps to the target, brakes, or picks an acceleration from a kinematic
 * quadratic; Calculate applies the result as a rotation about Vector3.up. Because currentSpeed
 * persists and each call advances it by timeDelta, one instance should follow one rotating object.
 */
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

	public bool RotationSpeed(Vector3 current, Vector3 desired, float timeDelta, out float speed, out bool setDesired, bool returnAsAngle = false, float currSpeed = 1f)
	{
		// Acceleration scales with currSpeed between fromSpeed and toSpeed; with the defaults 0
		// and 1, currSpeed 0.5 gives half of _angAcceleration.
		float accel = Mathf.Lerp(0f, _angAcceleration, (Mathf.Min(toSpeed, currSpeed) - fromSpeed) / (toSpeed - fromSpeed));
		Quaternion quaternion = Quaternion.FromToRotation(current, desired);
		float angle = quaternion.eulerAngles.y;
		// Euler y lies in 0..360, so 270 becomes -90 and the turn takes the short way round.
		if (angle > 180f)
		{
			angle -= 360f;
		}
		else if (angle < -180f)
		{
			angle += 360f;
		}
		float signedAccel = ((angle < 0f) ? (0f - accel) : accel);
		float nextAngle = angle + currentSpeed * timeDelta;
		float snapWindow = timeDelta * timeDelta * accel * 0.5f;
		setDesired = false;
		// Snap when the angle after one step at current speed is within half of accel times
		// timeDelta squared of zero; speed is reset.
		if (-snapWindow <= nextAngle && nextAngle <= snapWindow)
		{
			setDesired = true;
			speed = (returnAsAngle ? angle : (angle / timeDelta));
			currentSpeed = 0f;
			return true;
		}
		if (Mathf.Abs(angle) < thresholdAng)
		{
			// Close to the target but still spinning fast, brake against the current spin
			// direction.
			if (Mathf.Abs(currentSpeed) < thresholdSpeedComptensation)
			{
				setDesired = true;
				currentSpeed = 0f;
				speed = (returnAsAngle ? angle : (angle / timeDelta));
				return true;
			}
			signedAccel = ((currentSpeed < 0f) ? accel : -accel);
		}
		else
		{
			float startSpeed = currentSpeed;
			float root = Mathf.Sqrt(startSpeed * startSpeed * 0.5f + angle * signedAccel);
			// a and b are candidate times from the quadratic; the smaller is kept when both are
			// non-negative, otherwise the larger.
			float a = (-startSpeed + root) / signedAccel;
			float b = (-startSpeed - root) / signedAccel;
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
				// A negative time switches to the constant deceleration -v²/(2·angle).
				signedAccel = -startSpeed * startSpeed / (2f * angle);
			}
			else if (a < Mathf.Epsilon)
			{
				signedAccel = -signedAccel;
			}
			else if (a < timeDelta)
			{
				// If the candidate time is shorter than one step, acceleration is scaled down by
				// that fraction of the step.
				signedAccel *= a / timeDelta;
			}
		}
		float newSpeed = currentSpeed + signedAccel * timeDelta;
		// The reported speed is the mean of the old and new speeds, multiplied by timeDelta when
		// returnAsAngle asks for an angle.
		speed = (currentSpeed + newSpeed) * 0.5f * (returnAsAngle ? timeDelta : 1f);
		currentSpeed = newSpeed;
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
