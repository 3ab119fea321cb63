/*
 * Records the last OnPress value and reports enabled as whether a Collider exists and is enabled.
 */
using UnityEngine;
public class ButtonState : MonoBehaviour {
  public bool pressed { get; private set; }

  public bool enabled {
    get { return GetComponent<Collider>() && GetComponent<Collider>().enabled; }
  }

  private void OnPress(bool val) {
    pressed = val;
  }
}
