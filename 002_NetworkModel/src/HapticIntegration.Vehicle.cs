/*
 * Connects a drag-race car to the DR4x4 vibration mode. It creates the vehicle wrapper and pulse
 * generator, and records the racing stage and wheel-spin state that FixedUpdate passes to them.
 */
using CarX;
using UnityEngine;

public partial class HapticIntegration : MonoBehaviour
{
	/// <summary>
	/// Selects the pulse rule in VehicleVibrationApi.vibrateLogic.
	/// </summary>
	public enum RacingStage
	{
		STAGE_FINISH,
		STAGE_STARTING_RACE,
		STAGE_RACE,
		STAGE_POWER,
		STAGE_BURNOUT
	};

	public static void InitVehicleVibra(CarDragRace car) {
        if (!_instance) return;
        // In Patterns mode no vehicle objects are created, so FixedUpdate produces no vehicle
        // pulses.
        if(_instance.vibraMode == VibraMode.DR4x4)
        {
            _instance.rstage = RacingStage.STAGE_STARTING_RACE;
            _instance.vehicle = new VehicleVibrationApi.Vehicle(car);
            _instance.vehicleVibra = new VehicleVibrationApi();
        }
	}

    private VehicleVibrationApi vehicleVibra = null;
    private VehicleVibrationApi.Vehicle vehicle = null;
    private RacingStage rstage;

    public static void UpateStage(RacingStage stage) {
        if (!_instance) return;
		_instance.rstage = stage;
	}

    public static void UpdateVehicleSpining(bool state) {
        if (!_instance) return;
        if(null != _instance.vehicle)
            _instance.vehicle.UpdateSpining(state);
    }

    public static bool HasVibra() {
        // Before the first Awake there is no worker, so this reports vibration as available.
        if(executor == null) {
            Debug.Log("Vibra - no executor");
            return true;
        }
        return Worker.HasVibra();
    }
}
