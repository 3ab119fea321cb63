/*
 * Plays HUD message animations for the race events of one car. Start registers handlers with
 * StagesManager for near miss, launch and shift events. Each handler ignores cars whose driverName
 * differs from carName, and shift messages also need the static gear flag set through GearState.
 * Messages wait in a queue: only the front one plays, and Update drops it once its Animation stops
 * and then starts the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class Messages : MonoBehaviour {
  public string carName = "player";
  private List<GameObject> messagesToPlay = new List<GameObject>();

  public GameObject perfectLaunchMessage;
  public GameObject perfectShiftMessage;
  public GameObject goodLaunchMessage;
  public GameObject goodShiftMessage;
  public GameObject overRevShiftMessage;
  public GameObject pauseScreen;
  public GameObject nearMiss;

  private StagesManager.EventProcessor nearMissProcessor; 

  /// <summary>
  /// Static, so GearState affects every Messages instance and keeps its value until it is changed
  /// again.
  /// </summary>
  static bool gearState = true;



	void ResolveDependencies () {
	}

  public static void GearState(bool state) {
    gearState = state;
  }
 
  void Start() {
		ResolveDependencies();
    nearMissProcessor = onNearMiss;
		StagesManager.SetupProcessor (nearMissProcessor, StageBase.StageEvent.NearMiss);
		StagesManager.SetupProcessor(OnGoodLaunch, StageBase.StageEvent.GoodLaunch);
		StagesManager.SetupProcessor(OnPerfectLaunch, StageBase.StageEvent.PerfectLaunch);
		StagesManager.SetupProcessor(OnGoodShift, StageBase.StageEvent.GoodShift);
		StagesManager.SetupProcessor(OnPerfectShift, StageBase.StageEvent.PerfectShift);
		StagesManager.SetupProcessor(OnRevShift, StageBase.StageEvent.RevShift);
	}

  private bool isGearEnabled() {
    return gearState;
  }

  private bool OnGoodLaunch(CarDragRace car, StageBase.StageEvent e)
  {
    if (car.driverName == carName)
    {
      PlayMessage(goodLaunchMessage);
    }
    return false;
  }

  private bool OnPerfectLaunch(CarDragRace car, StageBase.StageEvent e)
  {
    if (car.driverName == carName)
    {
      PlayMessage(perfectLaunchMessage);
    }
    return false;
  }

  private bool OnGoodShift(CarDragRace car, StageBase.StageEvent e)
  {
    if(car.driverName == carName && isGearEnabled())
    {
      PlayMessage(goodShiftMessage);
    }
    return false;
  }

  private bool OnPerfectShift(CarDragRace car, StageBase.StageEvent e)
  {
    if (car.driverName == carName && isGearEnabled())
    {
      PlayMessage(perfectShiftMessage);
    }
    return false;
  }

  private bool OnRevShift(CarDragRace car, StageBase.StageEvent e)
  {
    if (car.driverName == carName && isGearEnabled())
    {
      PlayMessage(overRevShiftMessage);
    }
    return false;
  }

  private bool onNearMiss(CarDragRace car, StageBase.StageEvent evn)
  {
    if (car.driverName == carName)
    {
      PlayMessage(nearMiss);
    }
    return false;
  }
  
  /// <summary>
  /// For example, launch message A is queued and starts at once. A shift message B that arrives
  /// while A plays has to wait, and Update starts B after A finishes.
  /// </summary>
  private void PlayMessage(GameObject message) {
    messagesToPlay.Add(message);
    if(!MessageIsPlaying()) 
      PlayMessage();
  }
  private void PlayMessage() {
    if(messagesToPlay.Count > 0)
      messagesToPlay[0].GetComponent<Animation>().Play();
  }
  private bool MessageIsPlaying() {
    return messagesToPlay.Count > 0 && messagesToPlay[0].GetComponent<Animation>().isPlaying;
  }

  void Update() {
    // Every queued object needs an Animation component, and an entry counts as finished as soon as
    // its Animation is not playing.
    if(messagesToPlay.Count > 0 && !MessageIsPlaying()) {
      messagesToPlay.RemoveAt(0);
      PlayMessage();
    }
  }
    
}
