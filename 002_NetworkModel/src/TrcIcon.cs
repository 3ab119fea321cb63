/*
 * Swaps a HUD icon to its active sprite while either of two chosen wheels has w minus w0 above a
 * threshold, and passes the same result to the haptics. OnEnable picks the two wheels by the car's
 * gear type: both rear, both front, or one front and one rear for any other type.
 */
using UnityEngine;

public class TrcIcon : MonoBehaviour {
  private CarDragRace playerCar;

  CarX.IWheel wheel1;
  CarX.IWheel wheel2;

  public UISprite icon;

  public UISprite iconActive;
  public string playerName = "player";

  float factor = 3.8f;

  void OnEnable() {
    playerCar = CarDragRace.holder.Resolve(playerName);
    if (playerCar.carX.gearType == CarX.GearType.Rear) {
      wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelRB);
      wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelRR);
    } else if (playerCar.carX.gearType == CarX.GearType.Front) {
      wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelFB);
      wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelFR);
    } else {
      wheel1 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelFB);
      wheel2 = playerCar.carX.GetWheel(CarX.WheelIndex.WheelRB);
    }

    icon.enabled = true;
    iconActive.enabled = false;
  }

  void Update() {
    if (wheel1 != null && wheel2 != null) {
      var dw = Mathf.Max(wheel1.w - wheel1.w0, wheel2.w - wheel2.w0);
      // The icon is active when the larger difference exceeds 3.8 and no shift is in progress; for
      // a difference of 5, the haptic value passed below is -1.2.
      var active = (factor < dw) && !playerCar.carX.isShifting;
      icon.enabled = !active;
      iconActive.enabled = active;
      if (!playerCar.onStart)
        HapticIntegration.SetEvent(HapticIntegration.GameEvent.Slip, active, factor - dw);

      HapticIntegration.UpdateVehicleSpining(active);
    }
  }
}
