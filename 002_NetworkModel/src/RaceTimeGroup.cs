/*
 * Shows the race time label when there is no TimeLimit instance and the time limit label when
 * there is one, switching only when that changes.
 */
using UnityEngine;

public class RaceTimeGroup : MonoBehaviour {
  public GameObject raceTimeLabel;
  public GameObject raceTimeLimitLabel;
  private bool prev;

  private bool timeLimitIsActive { get { return TimeLimit.instance != null; } }
  void Start () {
    prev = !timeLimitIsActive;
    Update();
  }
  void Update () {
    if(timeLimitIsActive != prev) {
      raceTimeLabel.SetActive(!timeLimitIsActive);
      raceTimeLimitLabel.SetActive(timeLimitIsActive);
      prev = timeLimitIsActive;
    }
  }
}
