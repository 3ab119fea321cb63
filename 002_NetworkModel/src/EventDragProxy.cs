using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Relays drag and press events to every listener; destroyed entries are skipped, and listeners
/// without a handler raise no error.
/// </summary>
public class EventDragProxy : MonoBehaviour {
  public List<GameObject> listeners = new List<GameObject>();

  private void OnDrag(Vector2 delta) {
    foreach (var obj in listeners) {
      if (obj) obj.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
  }

  private void OnPress(bool isDown) {
    foreach (var obj in listeners) {
      if (obj) obj.SendMessage("OnPress", isDown, SendMessageOptions.DontRequireReceiver);
    }
  }
}
