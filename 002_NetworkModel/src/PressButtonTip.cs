/*
 * Keeps a HUD tip in step with a button's ButtonState.enabled flag, showing the tip when the flag
 * is set and hiding it otherwise, and also hides it when this component is disabled.
 */
using UnityEngine;
using dependency;

public class PressButtonTip : MonoBehaviour {
  public GameObject button;
  public HudTip.TipType tipType;

  private ButtonState buttonState;
  private HudTip tip;

  void OnEnable() {
    // Resolves by the type name alone, which is the key a player 0 tip registers under.
    DependencyInjectionExt.ResolveObject<HudTip>(this, out tip, tipType.ToString());
    buttonState = button.GetComponent<ButtonState>();
    if (buttonState == null)
      buttonState = button.gameObject.AddComponent<ButtonState>();
    UpdateVisibility();
  }

  void Update() {
    UpdateVisibility();
  }

  void UpdateVisibility() {
    if (tip == null)
      return;

    //enable from disable
    if (tip.isVisible != buttonState.enabled) {
      if (buttonState.enabled) {
        // A tipTime of 0 stops HudTip from hiding the tip on its own.
        tip.tipTime = 0f;
        tip.Show();
      } else {
        tip.Hide();
      }
    }
  }

  void OnDisable() {
    if (tip != null && tip.isVisible)
      tip.Hide();
  }
}
