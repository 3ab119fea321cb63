/*
 * Trigger that sets the train speed on an entering car's TrainJumper. ENTER passes trainSpeed
 * divided by CarDragRace.mileToMeter and END passes zero; cars without a TrainJumper are ignored.
 */
using UnityEngine;

public class TrainSwitcher : MonoBehaviour {
  public enum Type {
    ENTER,
    END
  }

  public Type type;
  public float trainSpeed;

  void OnTriggerEnter(Collider trigger) {
    CarDragRace car = trigger.gameObject.GetComponent<CarDragRace>();
    if(car) {
      var trainJumper = car.GetController<TrainJumper>();

      if (!trainJumper)
        return;

      switch(type) {
        case Type.ENTER:
          trainJumper.SetTrainSpeedMPH(trainSpeed / CarDragRace.mileToMeter);
          break;
        case Type.END:
          trainJumper.SetTrainSpeedMPH(0);
          break;
        default:
          break;
      }
    }
  }
}
