/*
 * Drains a circular fill while the button is held. Once turboTime of held time has passed, it
 * reports a release to the EventProxy listener and deactivates itself and the circle. Letting go
 * pauses the drain without resetting it.
 */
using UnityEngine;

public class TurboButton : MonoBehaviour {
  public UISprite circle;
  public float turboTime;
  public float fillFrom;
  public float fillTo;

  private float elapsed = 0;
  private bool pressed = false;

  void Start() {
    Reset();
    pressed = false;
    circle.gameObject.SetActive(true);
  }

  void OnPress(bool isDown) {
    pressed = isDown;
  }

  void Update() {
    if (pressed) {
      elapsed += Time.deltaTime;

      // Gives the fraction left: turboTime 4 and elapsed 1 give 0.75, so with fillFrom 0 and
      // fillTo 1 the circle shows 0.75.
      var time = Mathf.Clamp01(1.0f - elapsed / turboTime);

      circle.fillAmount = time * (fillTo - fillFrom) + fillFrom;

      if (time <= 0.0f) {
        var proxy = gameObject.GetComponent<EventProxy>();
        if (proxy && proxy.listener) {
          proxy.listener.OnPress(proxy.id, false);
        }

        gameObject.SetActive(false);
        circle.gameObject.SetActive(false);
      }
    }
  }

  void OnDisable() {
    var proxy = gameObject.GetComponent<EventProxy>();
    if (proxy && proxy.listener) {
      proxy.listener.OnPress(proxy.id, false);
    }
  }

  private void Reset() {
    elapsed = 0;
    circle.fillAmount = 1.0f;
    gameObject.SetActive(true);
    circle.gameObject.SetActive(true);
  }

}
