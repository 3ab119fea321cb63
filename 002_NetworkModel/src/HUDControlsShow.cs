/*
 * Shows or hides HUD controls every frame to match the current race. Each ControlInfo entry pairs
 * a target transform with the conditions under which it is visible. Start caches Race.Instance,
 * runs Check once, and then builds each entry's bit mask with Init. Update then calls Check each
 * frame: it turns the race's enabled controls into a mask of the same kind and activates a target
 * only if the race type and control bits match and the tutorial rule does not hide it.
 */
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class HUDControlsShow : MonoBehaviour
{
  [System.Serializable]
  public class ControlInfo
  {
    public Transform target;
    public bool isSpecificControl = true;
    public List<Race.Controls> controlType = new List<Race.Controls>();
    public bool showInSpecificRace;
    public Race.RaceType raceType;
    public bool hideInTutorial;

    public ControlInfo()
    {
    }

    public ControlInfo(ControlInfo src)
    {
      target = src.target;
      isSpecificControl = src.isSpecificControl;
      controlType = new List<Race.Controls>(src.controlType);
      showInSpecificRace = src.showInSpecificRace;
      raceType = src.raceType;
      hideInTutorial = src.hideInTutorial;
    }

    internal int mask;

    internal void Init()
    {
      mask = MakeMask(controlType);
    }

    /// <summary>
    /// Sets one bit per control, using the enum's integer value as the bit index; for example,
    /// values 0 and 3 give 1 | 8 = 9. Values of 32 or more are skipped because they do not fit an
    /// int mask, and an empty list gives 0.
    /// </summary>
    public static int MakeMask(List<Race.Controls> controlType)
    {
      int result = 0;
      foreach (var control in controlType)
      {
        var id = (int)control;
        if (id < 32)
        {
          result |= 1 << (int)control;
        }
      }

      return result;
    }
  }

  Race race;

  public List<ControlInfo> controls;

  public bool isTutorial { get; set; }

  /// <summary>
  /// Set only when Awake registered this component, so OnDestroy unregisters exactly what was
  /// registered.
  /// </summary>
  bool registred;
  
  void Awake()
  {
    if (enabled)
    {
      registred = true;
      DependencyInjectionExt.RegisterDependency(this, string.Empty);
    }
  }

  void OnDestroy()
  {
    if (registred)
    {
      DependencyInjectionExt.UnregisterDependency(this, string.Empty);
    }
  }

	// Use this for initialization
	void Start () {
    race = Race.Instance;
    Check();
    foreach (var control in controls)
      control.Init();
  }

  void Check()
  {
    var currentMask = race == null ? 0 : ControlInfo.MakeMask(race.enabledControls.GetList());
    foreach (var control in controls)
    {
      // While there is no race or the target is gone, the entry is left as it is and keeps its
      // current active state.
      if (control.target == null || control.target.gameObject == null ||
          race == null)
      {
        continue;
      }
      
      var activate = true;

      if (control.showInSpecificRace)
      {
        activate &= race.raceType == control.raceType;
      }

      if (control.isSpecificControl)
      {
        // Any shared bit is enough, so a target tied to two controls shows if the race enables
        // either of them.
        activate &= ((currentMask & control.mask) != 0);

          
      }
        
      // Applied last so that it overrides both the race check and the control check.
      if (isTutorial && control.hideInTutorial)
        activate = false;
      
      control.target.gameObject.SetActive(activate);
    }
  }

	// Update is called once per frame
	void Update () {
    Check();
	}
}
