/*
 * Drives the car's brake from a slider. While the slider is above zero, it brakes by that amount
 * and cuts the throttle. Once the value has stayed unchanged for resetOnUnchegedAfter seconds with
 * no touch, or has dropped to zero, restoreCarAcc gives full throttle, shifts out of neutral and
 * zeroes the slider.
 */
using UnityEngine;
using dependency;

public class BreakController : CarController {
  SliderProxy sliderProxy;
  Swipe swipe;

  public float resetOnUnchegedAfter = 0.1f;
  float prevValue = 0;
  float unchanged = 0;
  
  void Start() {
    this.ResolveObject(out swipe);
    sliderProxy = this.ResolveType<SliderProxy>("break");
  }

  void restoreCarAcc() {
    car.carX.brake = 0;
    car.carX.accelerate = 1;
    if (car.carX.gear == 0) {
      car.carX.GearUp();
    }
    sliderProxy.SetValue(0);
  }

  void Update() {
    if(!sliderProxy)
      return;

    if(sliderProxy.value > Mathf.Epsilon) {
      car.carX.brake = sliderProxy.value;
      car.carX.accelerate = 0;
      
      // The unchanged timer restarts on every slider movement, so only a held value with no touch
      // ends braking.
      if(Mathf.Abs(prevValue - sliderProxy.value) > Mathf.Epsilon) {
        unchanged = 0;
        prevValue = sliderProxy.value;
      } else {
        unchanged += Time.deltaTime;
        if (unchanged >= resetOnUnchegedAfter && swipe.touchCount < 1) {
          restoreCarAcc();
        }
      }
    } else {
      restoreCarAcc();
    }
  }
}
