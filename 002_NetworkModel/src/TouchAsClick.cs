/*
 * Turns touch input into OnPress notifications on this object through UICamera.Notify, sending
 * true when a touch starts and false when all touches end.
 */
using UnityEngine;

public class TouchAsClick : MonoBehaviour {
  public bool skipInitial;
  public bool tvOnly = true;
  public Joystick.JoysicId joystic = Joystick.JoysicId.All;
  bool previousState = false;
  int finger;

  void Awake() {
    // With tvOnly set, the component runs only on tvOS.
    if (tvOnly && Application.platform != RuntimePlatform.tvOS) {
      this.enabled = false;
    }

    // skipInitial stores the current touch state, so a touch already held at wake-up sends no
    // press.
    if (skipInitial)
      previousState = State();
  }

  private bool ValidJoystic() {
    switch (joystic) {
      case Joystick.JoysicId.Joysic1:
        return Joystick.GetJoysticType(0) == Joystick.JoysticType.Remote;
      case Joystick.JoysicId.Joysic2:
        return Joystick.GetJoysticType(1) == Joystick.JoysticType.Remote;
      case Joystick.JoysicId.All:
        return true;
    }

    return false;
  }

  bool State() {
    for (int i = 0; i < Input.touchCount; ++i) {
      if (Input.touches[i].pressure > Mathf.Epsilon) {
        finger = Input.touches[i].fingerId;
        return true;
      }
    }

    return false;
  }

  void Update() {
    var newState = State();
    if (previousState != newState) {
      if (ValidJoystic()) {
        UICamera.Notify(gameObject, "OnPress", newState);
      }
      // The state is stored even when the joystick check fails, so that change is not sent later.
      previousState = newState;
    }
  }
}
