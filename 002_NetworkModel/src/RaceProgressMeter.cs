/*
 * Places one marker per race car along the line from start to finish, using each car's progress
 * from TrackControl. Markers come from separate pools for player cars and opponent cars, and a
 * marker is bound to a car the first time that car is seen. OnEnable hides all markers, clears the
 * bindings and places the markers right away.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceProgressMeter : MonoBehaviour
{
  public Dictionary<CarDragRace, GameObject> markersBind = new Dictionary<CarDragRace, GameObject>();
  TrackControl trackControl;
  Race race;

  int playerCount;
  int opponentCount;

  public List<GameObject> playerMark;
  public List<GameObject> opponentMark;

  public Transform start;
  public Transform finish;

  void Init(GameObject mark, Vector3 point, CarDragRace car)
  {
    mark.SetActive(true);
    mark.transform.localPosition = point;
    if (!markersBind.ContainsKey(car))
    {
      markersBind[car] = mark;
    }
  }

  void OnEnable()
  {
    race = Race.Instance;
    trackControl = TrackControl.Instance;
    playerCount = 0;
    opponentCount = 0;
    foreach (var iMark in playerMark)
      iMark.SetActive(false);
    foreach (var iMark in opponentMark)
      iMark.SetActive(false);
    markersBind.Clear();
    FixedUpdate();
  }

  void FixedUpdate()
  {
    if (!race)
    {
      return;
    }

    for (int i = 0; i < race.cars.Count; ++i)
    {
      CarDragRace car = race.cars[i];
      var progress = trackControl.GetProgress(car);

      Vector3 targetPos = new Vector3(start.localPosition.x, start.localPosition.y, start.localPosition.z);
      // Only x moves, while y and z come from start. With a start x of -100, a finish x of 100 and
      // progress 0.25, x is -50. Mathf.Lerp clamps progress to the range 0 to 1.
      targetPos.x = Mathf.Lerp(start.localPosition.x, finish.localPosition.x, progress);

      if (!markersBind.ContainsKey(car))
      {
        if (car.isPlayerCar)
        {
          Init(playerMark[playerCount], start.localPosition, car);
          ++playerCount;
        }
        else
        {
          Init(opponentMark[opponentCount], start.localPosition, car);
          ++opponentCount;
        }
      }

      markersBind[car].transform.localPosition = targetPos;

    }
  }

}
