/*
 * Decides frame by frame which driving hints one player sees, based on the race stage and the
 * player car's state. Start resolves the car and starts a coroutine that polls for the tips, and
 * Update stays idle until that polling finishes. After that, Update runs one timer per hint in
 * unscaled time. Each timer grows while its condition holds, drops to zero otherwise, and shows
 * its hint once it passes its delay. The static states array is shared by every instance, and
 * GearState lets other code block the four gear-related hints.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class PlayerAdviserHud : MonoBehaviour {
  #region Gas

  [Header("Gas button")]
  public float tipDelayGasButtonOnStart;
  float gasElapsed;
  HudTip pressStartTip;

  #endregion

  #region Nitro

  [Header("Nitro button")]
  public float tipDelayNitroButton;
  float nitroElapsed;
  HudTip pressNitroTip;
  public int tipNitroGear = 3;
  public int tipNitroGearSlalom = 4;

  #endregion

  #region Gear

  [Header("Gear button")]
  public float tipDelayGearButton;
  public AnimationCurve timeSlowdown = new AnimationCurve();
  public bool useHand;
  public bool useSlowdown;

  int lastGear;
  float gearElapsed;
  HudTip pressGearTip;
  HudTip pressGearHandTip;
  HudTip readyTip;
  HudTip shifUpTip;

  public bool timeReset;

  #endregion

  #region Launch

  [Header("Launch button")]
  public float tipDelayLaunchButton;
  float launchElapsed;
  HudTip pressLaunchTip;

  #endregion

  #region Show states

  /// <summary>
  /// Indexed by TipType; Awake resets every entry to true, so any GearState(false) made before an
  /// instance wakes is undone.
  /// </summary>
  static bool[] states = new bool[(int)HudTip.TipType.Last];

  static public void GearState(bool state) {
    states[(int)HudTip.TipType.PressGear] = state;
    states[(int)HudTip.TipType.PressGearHand] = state;
    states[(int)HudTip.TipType.ShiftUp] = state;
    states[(int)HudTip.TipType.Ready] = state;

  }

  #endregion

  [Header("Split screen info")]
  public int playerId;

  private CarDragRace playerCar;

  void Awake() {
    // A second player's adviser runs only in split screen.
    if (playerId > 0 && !Settings.SplitScreen) {
      this.enabled = false;
      return;
    }

    for (int i = 0; i < (int)HudTip.TipType.Last; i++)
      states[i] = true;

    dependency.DependencyInjectionExt.RegisterDependency(this, playerId.ToString());
  }

  void OnDestroy() {
    dependency.DependencyInjectionExt.UnregisterDependency(this, playerId.ToString());
  }

  //stage script hash
  string stagesHash;

  void Start() {
    raceType = Settings.Instance.levelData.raceType;
    StartCoroutine(TryToInit());
    // Player 0 uses the key "player", and player 2 uses "player2".
    playerCar = CarDragRace.holder.Resolve("player" + (playerId > 0 ? playerId.ToString() : string.Empty));
  }

  System.Collections.IEnumerator TryToInit() {
    inited = false;
    // Only the PressStart tip ends the loop, so the other tips may still be null afterwards; every
    // use below checks them.
    while (pressStartTip == null) {
      pressStartTip = HudTip.GetTip(HudTip.TipType.PressStart, playerId);
      pressNitroTip = HudTip.GetTip(HudTip.TipType.Nitro, playerId);
      pressGearTip = HudTip.GetTip(HudTip.TipType.PressGear, playerId);
      pressGearHandTip = HudTip.GetTip(HudTip.TipType.PressGearHand, playerId);
      readyTip = HudTip.GetTip(HudTip.TipType.Ready, playerId);
      shifUpTip = HudTip.GetTip(HudTip.TipType.ShiftUp, playerId);
      pressLaunchTip = HudTip.GetTip(HudTip.TipType.Launch, playerId);

      yield return null;
    }

    inited = true;
  }

  //stage timer
  float stageElapsed = 0f;
  bool firstUpdate;

  void OnEnable() {
    firstUpdate = true;
  }

  LevelData.RaceType raceType;

  bool inited;

  void Update() {
    // Skips the first frame after each enable, as well as every frame before the tips are found.
    if (firstUpdate || !inited) {
      firstUpdate = false;
      return;
    }

    var welcome = false;
    var countdown = false;
    bool raceOver = false;

    foreach (var s in StagesManager.CurrentStages()) {
      welcome |= s as Welcome != null;
      raceOver |= s as RaceOver != null;
      countdown |= s as Countdown != null;
    }

    //race is in progress
    var greenStage = !welcome && !countdown && !raceOver;

    if (!playerCar)
      return;

    var ri = playerCar.rpmInterpolator;

    // Counts time on the welcome or countdown screen while the accelerator is released.
    if ((welcome || countdown) && playerCar.carX.accelerate <= Mathf.Epsilon) {
      gasElapsed += Time.unscaledDeltaTime;
    } else {
      gasElapsed = 0f;
    }

    if (pressStartTip) {
      if (welcome) {
        pressStartTip.isVisible = gasElapsed > tipDelayGasButtonOnStart;
      } else {
        pressStartTip.isVisible = false;
      }
    }

    //nitro button
    var nitroCount = playerCar.GetComponent<CarUpgradeData>().nitroCount;
    // Slalom races suggest nitro in a different gear, 4 by default instead of 3.
    var tipNitroGear = raceType == LevelData.RaceType.Slalom ? this.tipNitroGearSlalom : this.tipNitroGear;
    {
      if (greenStage && nitroCount > 0 && playerCar.carX.gear == tipNitroGear && playerCar.nitroUsed == 0) {
        nitroElapsed += Time.unscaledDeltaTime;
      } else {
        nitroElapsed = 0f;
      }

      if (pressNitroTip) {
        pressNitroTip.isVisible = nitroElapsed > tipDelayNitroButton;
      }
    }

    //gear button
    {
      // The timer runs only while the gear matches the one recorded at the last reset and rpm sits
      // above the lower edge of the green zone; with optimal 6000 and width 800 that edge is 5600.
      // Any gear change resets the timer once and records the new gear.
      if (greenStage && playerCar.carX.gear == lastGear && playerCar.carX.gear > 0
         && ri.rpm > ri.optimal - ri.greenZoneWidth / 2f && !playerCar.carX.isShifting) {
        gearElapsed += Time.unscaledDeltaTime;
      } else {
        lastGear = playerCar.carX.gear;
        gearElapsed = 0f;
      }

      var gearTipVisible = gearElapsed > tipDelayGearButton;

      if (pressGearTip) {
        pressGearTip.isVisible = gearTipVisible && states[(int)HudTip.TipType.PressGear];
      }

      if (useHand && pressGearHandTip != null) {
        pressGearHandTip.isVisible = gearTipVisible && states[(int)HudTip.TipType.PressGearHand];
      }

      // timeReset makes SloMoManager.Reset run once when the slowdown stops, rather than every
      // frame.
      if (useSlowdown && gearTipVisible) {
        SloMoManager.Set(this, timeSlowdown.Evaluate(gearElapsed));
        timeReset = false;
      } else if (!timeReset) {
        timeReset = true;
        SloMoManager.Reset(this);
      }

      var slalomVisible = this.raceType == LevelData.RaceType.Slalom
        && greenStage && !playerCar.carX.isShifting
        && playerCar.carX.gear > 0;

      if (shifUpTip) {
        shifUpTip.isVisible = slalomVisible && gearTipVisible
                              && states[(int)HudTip.TipType.ShiftUp];
      }

      if (readyTip) {
        // Ready shows before the shift hint is due, using a wider band: optimal 6000 and width 800
        // give a threshold of 4400.
        readyTip.isVisible = slalomVisible && !gearTipVisible
                             && ri.rpm > ri.optimal - ri.greenZoneWidth * 2
                             && states[(int)HudTip.TipType.Ready];
      }
    }

    //launch button
    {
      // The launch hint counts while the race is on and the car is still at the start.
      if (greenStage && playerCar.onStart) {
        launchElapsed += Time.unscaledDeltaTime;
      } else {
        launchElapsed = 0f;
      }

      if (pressLaunchTip) {
        pressLaunchTip.isVisible = launchElapsed > tipDelayLaunchButton;
      }
    }
  }

}
