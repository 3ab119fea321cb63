/*
 * Generates DR4x4 vibration pulses from car state. FixedUpdate calls vibrateLogic every physics
 * step. When the delay runs out, the racing stage and the car's speed, RPM, spin and nitro flags
 * pick a pulse length in milliseconds and a delay before the next check. vibrate then sends the
 * pulse unless vibration is disabled or paused, and the nested Vehicle class reads these values
 * from the car.
 */
using CarX;
using UnityEngine;

public partial class HapticIntegration : MonoBehaviour
{
	public class VehicleVibrationApi
	{
        /// <summary>
        /// Tuning values for the STAGE_POWER pulse formula in vibrateLogic.
        /// </summary>
        public static float vPowerMinimum = 3;
        public static int vPowerNextVibroDelay = 20;
        public static float vPowerMultiplier = 12;
        public static int vPowerBase = 1500;

        public static int vDefaultNextVibroDelay = 20;
        public static int vDefaultMinimum = 5;
        public static float vDefaultMultiplier = 10;

        private float vibraDelay = 0;
        private bool paused = false;

        public void vibrateLogic(RacingStage stage, Vehicle vehicle, float deltaTime)
		{
			vibraDelay -= deltaTime;
			long time = 0;
            // If no rule fires, the delay stays negative, so the stage is rechecked every step.
            if (vibraDelay <= 0)
			{
                switch (stage)
				{
					case RacingStage.STAGE_FINISH:
						// Example: 150 km/h gives 3 + 150*10/300 = 8 ms, with the next pulse after
						// 50 ms.
						performVibrate(time, 3 + vehicle.getSpeed() * 10 / vehicle.getMaxSpeed(), 50);
						break;
					case RacingStage.STAGE_STARTING_RACE:
						// A 15 ms pulse; the next one comes after 20 + (int)37.5 = 57 ms.
						powerVibrate(time, 15);
						break;
					case RacingStage.STAGE_RACE:
						if(vehicle.isSpining() || vehicle.isOverRev())
						{
							defaultVibration(vehicle, time);
							break;
						}
						else if(vehicle.isNitroOn())
						{
							defaultVibration(vehicle, time);
						}
						break;
					case RacingStage.STAGE_POWER:
					    float sM = vehicle.getMAX_RPM();
					    // Grows as RPM falls below the limit. Example: with a limit of 7000 at
					    // 7000 RPM, 3 + 1500/7000*12 ≈ 5.57 gives a 5 ms pulse with a 33 ms delay;
					    // at 0 RPM the value is ≈ 17.6.
					    float pSpeed = vPowerMinimum + ((sM - vehicle.getRPM() + vPowerBase) / sM) * vPowerMultiplier;
					    if(pSpeed >= 5)
					        powerVibrate(time, pSpeed);
					    // Can fire in the same step as the power pulse; its 20 ms delay then
					    // replaces the power delay.
					    if(vehicle.isSpining())
                            defaultVibration(vehicle, time);
						break;
					case RacingStage.STAGE_BURNOUT:
						if(vehicle.isSpining())
							defaultVibration(vehicle, time);
						break;
				}
			}
		}

		public void vibrate(int milliseconds)
		{
			if (Settings.Instance.vibraEnabled && !paused)
            {
                HapticIntegration.Vibrate(milliseconds);
            }
        }

		private void performVibrate(long time, float vibrateV, int delay)
		{
			vibrate((int)vibrateV);
			// The delay is given in ms and stored in seconds to match deltaTime.
			vibraDelay = delay / 1000f;
		}

		private void powerVibrate(long time, float vPower)
		{
			performVibrate(time, vPower, vPowerNextVibroDelay + (int)(vPower * 2.5f));
		}

		private void defaultVibration(Vehicle t, long time)
		{
            // Example: 3500 of 7000 RPM gives 5 + 5 = 10 ms, with the next pulse after 20 ms.
            performVibrate(time, vDefaultMinimum + (t.getRPM() * vDefaultMultiplier / t.getMAX_RPM()), vDefaultNextVibroDelay);
        }

		public void  enable(bool enable)
		{
			// Only blocks sending; vibrateLogic keeps counting down.
			paused = !enable;
		}
		public class Vehicle
		{
			private CarDragRace car;
			private float maxRpm;
			private CarRpmInterpolator rpm;
			private bool _spining;

			public Vehicle(CarDragRace car)
			{
				this.car = car;
				// The RPM limit is read once, here.
				maxRpm = car.carX.engineRevLimiter;
				rpm = car.rpmInterpolator;
			}

            public bool isSpining() { return _spining; }

            public float getSpeed() { return car.carX.speedKMH; }
            public float getMaxSpeed() { return 300.0f; }
            public bool isNitroOn() { return car.IsTurboChargeActive; }
            public float getMAX_RPM() { return maxRpm; }
            /// <summary>
            /// Prefers the interpolated RPM when an interpolator exists; without one, isOverRev
            /// returns false.
            /// </summary>
            public float getRPM() { return rpm ? rpm.rpm : car.carX.rpm; }
            public bool isOverRev() { return rpm ? (rpm.rpm > rpm.optimal) : false; }
            public void UpdateSpining(bool state) { _spining = state; }
        }
    }
}
