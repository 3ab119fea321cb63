/*
 * A HUD screen that, in Awake, publishes its widgets to the dependency container so that other
 * components can resolve them. Unnamed widgets use an empty key, the pause button uses pauseBtn,
 * the go widget uses Go, and each part uses its own name. OnDestroy unregisters the widgets. When
 * the screen is activated or deactivated, it turns input on the pause button on or off, and the
 * button is hidden in online ladder races.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HudParts : IScreen {
  [System.Serializable]
  public class HudUIPart {
    public string name;
    public GameObject part;
  }
  public static bool showOnceTutorFullScreen = false;

  public override bool Optimize {
    get {
      return true;
    }
  }

  public AmmoClip ammoClip;
  public TargetSight targetSight;
  public BossDistance bossDistance;
  public Svetofor svetofor;
  [SerializeField]
  private ActionButton pauseBtn;
  public GoHud go;
  
  public List<HudUIPart> parts;

  ScreenController _screenController;

  void Awake() {
    if(ammoClip)
      dependency.DependencyInjectionExt.RegisterDependency(ammoClip, string.Empty);

    if(targetSight)
      dependency.DependencyInjectionExt.RegisterDependency(targetSight, string.Empty);

    if(bossDistance)
      dependency.DependencyInjectionExt.RegisterDependency(bossDistance, string.Empty);

    if(svetofor)
      dependency.DependencyInjectionExt.RegisterDependency(svetofor, string.Empty);

    if (pauseBtn)
      dependency.DependencyInjectionExt.RegisterDependency(pauseBtn, "pauseBtn");

    if(go)
      dependency.DependencyInjectionExt.RegisterDependency(go, "Go");

    // Part names act as lookup keys, so HudPartActivator finds a part by the name given in this
    // list.
    var count = parts.Count;
    for(var i = 0; i < count; ++i)
      dependency.DependencyInjectionExt.RegisterDependency(parts[i], parts[i].name);

    _screenController = ScreenController.instance;
  }

  void OnDestroy() {
    if (ammoClip)
      dependency.DependencyInjectionExt.UnregisterDependency(ammoClip, string.Empty);

    if (targetSight)
      dependency.DependencyInjectionExt.UnregisterDependency(targetSight, string.Empty);

    if (bossDistance)
      dependency.DependencyInjectionExt.UnregisterDependency(bossDistance, string.Empty);

    if (svetofor)
      dependency.DependencyInjectionExt.UnregisterDependency(svetofor, string.Empty);

    if (pauseBtn)
      dependency.DependencyInjectionExt.UnregisterDependency(pauseBtn, "pauseBtn");

    if (go)
      dependency.DependencyInjectionExt.UnregisterDependency(go, "Go");
  }

  public override void Activate() {
    ActivatePause(true);
  }

  public override void OnDeactivate() {
    ActivatePause(false);
  }

  public void ActivatePause(bool activate) {
    if (pauseBtn) {
      var levelData = Settings.Instance.levelData;

      // Each link is checked because levelData or its levelsSequence may be missing. The button
      // stays visible unless the mode is OnlineLadder.
      if (levelData && levelData.levelsSequence && levelData.levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder) {
        pauseBtn.gameObject.SetActive(false);
      } else {
        pauseBtn.gameObject.SetActive(true);
      }

      // Input is set from activate whether or not the button is visible.
      ScreenController.ScreenInput.SetInput(pauseBtn.gameObject, activate);
    }
  }

}
