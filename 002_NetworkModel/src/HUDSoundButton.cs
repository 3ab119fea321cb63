/*
 * A two-state button that swaps between an on object and an off object when clicked, then raises
 * OnBtnClick so that listeners can read the new value.
 */
using System;
using UnityEngine;

public class HUDSoundButton : MonoBehaviour
{
    [SerializeField]
    private GameObject on;
    [SerializeField]
    private GameObject off;

  public event System.Action OnBtnClick;

  bool _value;

    void Awake()
    {
        GetComponent<UIEventListener>().onClick += onBtnClick;
    }

    void onBtnClick(GameObject go)
    {
      value = !value;
      if (OnBtnClick != null)
        OnBtnClick();
    }


  /// <summary>
  /// Setting the value from code also updates the visuals, but only a click raises OnBtnClick.
  /// </summary>
  public bool value
    {
        get { return _value; }
        set
        {
      Activate(value);
      _value = value;
        }
    }

    private void Activate(bool activate)
    {
      on.SetActive(activate);
      off.SetActive(!activate);
    }
}
