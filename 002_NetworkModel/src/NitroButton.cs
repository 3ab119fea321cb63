/*
 * A nitro button for the named car. A press, or any nonzero scroll, fires a nitro charge, up to
 * the car's nitroCount uses, and a circle sprite drains while the charge lasts. The collider and
 * the child objects follow whether any uses remain.
 */
using UnityEngine;

public class NitroButton : MonoBehaviour {
  public string playerName = "player";
  private CarDragRace playerCar;
  private CarUpgradeData carUpgrade;
  public UISprite circle;

  private float elapsed;

  private int nitroNum;
  private bool nitroEnabled { get { return nitroNum < maxNitroNum; } }
  private int maxNitroNum { get { return carUpgrade.nitroCount; } }
  private float maxTime { get { return carUpgrade.nitroDuration; } }

  void OnEnable()
  {
    var newPlayerCar = CarDragRace.holder.Resolve(playerName);
    // The use count resets only when a different car is resolved, so re-enabling the button for
    // the same car keeps the charges already used.
    if (playerCar != newPlayerCar)
    {
      playerCar = newPlayerCar;
      carUpgrade = playerCar.GetComponent<CarUpgradeData>();
      nitroNum = 0;
    }
    Reset();
  }
  private bool _appliedByButton;

  void OnPress(bool pressure) 
  {
    if(pressure && playerCar != null  && !playerCar.IsNitroChargeActive && nitroEnabled) {
      nitroNum++;
      playerCar.ApplyNitro(maxTime);
      _appliedByButton = true;
    }
  }
  void OnScroll(float val) {
    if(Mathf.Abs(val) > float.Epsilon)
      OnPress(true);
  }
  void Update() {
    if(_appliedByButton && playerCar != null && playerCar.IsNitroChargeActive) {
      elapsed += Time.deltaTime;
      // The circle drains linearly: with a 2 second duration, 0.5 s elapsed gives a fill of 0.75.
      circle.fillAmount = 1 - elapsed / maxTime;
      if (elapsed >= maxTime)
        Reset();
    } else if (GetComponent<Collider>().enabled != nitroEnabled) 
    {
      Reset();
    }
  }
  private void Reset()
  {
    elapsed = 0;
    circle.fillAmount = 1;
    GetComponent<Collider>().enabled = nitroEnabled;
    for (var i = 0; i < transform.childCount; ++i)
    {
      transform.GetChild(i).gameObject.SetActive(nitroEnabled);
    }
  }
}
