/*
 * While enabled, shows the HUD part that HudParts registered under partName. If the part has a
 * BossDistance, it is pointed from the car named carOwner to this object. Disabling hides the part
 * again.
 */
using UnityEngine;

public class HudPartActivator : MonoBehaviour {
  public string partName;
  public string carOwner = "player";


  HudParts.HudUIPart part;

  void OnEnable() {
    part = dependency.DependencyInjectionExt.ResolveType<HudParts.HudUIPart>(this, partName, false);
    var distance = part.part.GetComponent<BossDistance>();
    if(distance) {
      distance.target = gameObject;
      distance.source = CarDragRace.holder.Resolve(carOwner).gameObject;
    }
    part.part.SetActive(true);
  }

  void OnDisable() {
    if(part != null && part.part)
      part.part.SetActive(false);

  }

}
