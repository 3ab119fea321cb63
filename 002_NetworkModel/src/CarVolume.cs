/*
 * Finishes a stage once the car named carName enters the volume collider. The trigger flag is
 * cleared on each activation, and CheckFinished returns it as both finished and success.
 */
using UnityEngine;

public class CarVolume : CarController {
	public Collider volume;
  bool triggered = false;

  public override void SetActive(bool state) {
    base.SetActive(state);
    if(state) {
      triggered = false;
      volume.SetupTriggerReaction(OnTrigger);
    } else {
      volume.UnsetupTriggerReaction(OnTrigger);      
    }
  }

	void OnTrigger(Collider coll) {
    var car = coll.GetComponent<CarDragRace>();
		if(car != null && car.driverName == carName) {
      triggered = true;
    }
	}

  public override bool CheckFinished(TrackControl track, out bool succedded) {
		base.CheckFinished(track, out succedded);
    succedded = triggered;
    return succedded;
  }
}
