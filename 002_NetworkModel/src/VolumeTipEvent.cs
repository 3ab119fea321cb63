/*
 * Shows a HUD tip for tipTime seconds when a player car enters a trigger volume, and hides it when
 * this component is disabled.
 */
using UnityEngine;

public class VolumeTipEvent : MonoBehaviour {

  public Collider volume;
  public HudTip.TipType tipType;
  HudTip tip;
  bool isVisible;
  public float tipTime = 2f;

  void Start() {
    // While loading is in progress, hooking the trigger and resolving the tip wait until the
    // loading screen finishes.
    if (LoadingScreen.loadingInProgress) {
      LoadingScreen.onLoadFinish += StartImpl;
    } else {
      StartImpl();
    }
  }

  void StartImpl() {
    volume.SetupTriggerReaction(OnEnter);
    dependency.DependencyInjectionExt.ResolveObject<HudTip>(this, out tip, tipType.ToString());
    isVisible = false;
  }

  void OnEnter(Collider c) {
    var car = c.GetComponent<CarDragRace>();
    if (car != null && car.isPlayerCar) {
      isVisible = true;
      if (tip) {
        tip.tipTime = tipTime;
        tip.Show();
      }
    }
  }

  void OnDisable() {
    if (isVisible) {
      if (tip)
        tip.Hide();
      isVisible = false;
    }
  }

  void OnDestroy() {
    volume.UnsetupTriggerReaction(OnEnter, null);
  }
}
