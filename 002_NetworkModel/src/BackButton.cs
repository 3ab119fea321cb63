/*
 * Each frame, Escape or joystick button 1 sends OnClick to the button when it is active, enabled
 * and accepts input.
 */
using UnityEngine;
public class BackButton : MonoBehaviour {
  public UIButton button;

  private void Update() {
    if (Joystick.GetKeyDown(KeyCode.Escape) || Joystick.GetKeyDown(KeyCode.JoystickButton1)) {
      if (button.gameObject.activeSelf && button.isEnabled && ScreenController.ScreenInput.GetColliderInput(button.GetComponent<BoxCollider>())) button.gameObject.SendMessage("OnClick");
    }
  }
}
