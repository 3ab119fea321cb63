/*
 * Stabilises a car that rolls while airborne. Each fixed step counts time with at most two wheels
 * in contact. While airborne and at least minHeight from the track spline, a roll between 5° and
 * 355° at speed starts a barrel. During a barrel, torque first keeps the roll going, then damps
 * it, while forces pull the car toward the spline and turn its heading toward the spline's.
 */
using UnityEngine;
using CarX;

public class BarrelRoll : CarController
{
	float jumpElapsed = 0;
	float jumpStartTimeout = 0;

	/// <summary>
	/// With the zero timeout this is true from the first step with two or fewer wheels touching.
	/// </summary>
	bool inJump {
		get 
		{
			return jumpElapsed > jumpStartTimeout;
		}
	}

	float minHeight = 1f;
	public float minSpeedKMH = 50f;
	float needStartRotation = 5f;
	bool started = false;

	public bool inBarrel { get { return started; } }
	bool isFirstBarrel = false;

	Vector3 rotation;
	float rotationDir;

	public override void FixedUpdateImpl()
	{
		if (car) 
		{
			if (car.wheelsWithCollision <= 2)
			{
				jumpElapsed += Time.deltaTime;
			} 
			else 
			{
				jumpElapsed = 0;
			}

			if (inJump) 
			{
				Vector3 linePos;
				Vector3 lineRot;

				float nmod;
				track.GetTrackInfo(car.transform.position, car.desiredTrack.trackId, out nmod, out linePos, out lineRot);

				// Distance from the car to its track's spline point, compared with minHeight,
				// which is 1.
				float distance = car.transform.position.Distance2(linePos); 

				if (distance >= minHeight && !started)
				{
					StartBarrel();
				} 
				else if (distance < minHeight && started)
				{
					StopBarrel();
				}

				if (started)
				{
					rotation = car.transform.rotation.eulerAngles;
					float needSpeed = 360f - needStartRotation;

					// In the first barrel phase, the spin continues in rotationDir while roll
					// stays between 5° and 355°, scaled down as roll grows. For example, roll 90°
					// with rotationDir 1 gives k 0.75.
					if (isFirstBarrel 
						&& rotation.z > needStartRotation 
						&& rotation.z < needSpeed)
					{
							// На старте плавно доворачиваем до 0 градусов
							float rot = rotationDir > 0f ? rotation.z : 360f - rotation.z;
							float k = 1f - rot / 360f;

							Vector3 torque = rotationDir * car.transform.forward * k;
							car.rigidbody.AddTorque(torque, ForceMode.VelocityChange);

					} else {

						// Once the roll leaves that range, the phase ends for good. Pitch and yaw
						// spin are damped by a fixed factor and roll spin by the roll angle's
						// distance from 0°.
						isFirstBarrel = false;

						Vector3 torque = car.rigidbody.angularVelocity;
						float temp = 5f;
						torque.x *= Time.deltaTime * temp;
						torque.y *= Time.deltaTime * temp;

						float rot = rotation.z < 180f ? rotation.z : 360f - rotation.z;
						torque.z *= Time.deltaTime * rot;

						car.rigidbody.AddTorque(-torque, ForceMode.VelocityChange);
					}

					// Пружинкой вытягиваем машину вдоль сплайна
					Vector3 linePos2 = linePos;
					linePos2.y = 0f;

					Vector3 carPos = car.transform.position;
					carPos.y = 0f;

					Vector3 toPos = linePos2 - carPos;
					car.rigidbody.AddForce(toPos * car.rigidbody.mass, ForceMode.Force);

					// Выравниваем машину
					Vector3 rot2 = lineRot;
					rot2.y = 0f;

					Vector3 rot3 = car.transform.forward;
					rot3.y = 0f;

					// Only the Y component survives, so the torque acts purely about the vertical
					// axis.
					Vector3 dif = rot2 - rot3;
					dif.x = 0f;
					dif.z = 0f;
					car.rigidbody.AddTorque(dif * car.rigidbody.mass, ForceMode.Force);
				}
			} 
			else if (started) 
			{
				StopBarrel();
			}
		}
	}

	void StartBarrel()
	{
		if (started)
			return;
		
		rotation = car.transform.rotation.eulerAngles;
		bool canStart = rotation.z > needStartRotation && rotation.z < 360f - needStartRotation;

		if (canStart && car.carX.speedKMH >= minSpeedKMH)
		{
			enabled = true;
			started = true;
			isFirstBarrel = true;

			// The starting roll's half of the range picks the spin direction used in the first
			// phase.
			rotationDir = rotation.z < 180f ? 1f : -1f;
		}
	}

	void StopBarrel()
	{
		if (started)
		{
			started = false;
		}
	}
}
