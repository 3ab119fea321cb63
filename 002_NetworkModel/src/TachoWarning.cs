/*
 * Lights tachometer lamps from the shift grade that the player car's rpm interpolator returns each
 * frame. Update maps the grade to a state, and setting state redraws the lamps at once by setting
 * sprite alpha. The yellow lamps fill one by one, Green lights them all, and Red lights only the
 * red ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class TachoWarning : MonoBehaviour {
  private CarDragRace playerCar;

  public List<GameObject> lights = new List<GameObject>();
  public List<GameObject> redLights = new List<GameObject>();
  public GameObject warningMessage;

  public string playerName = "player";

  public enum State {
    None,
    Yellow1,
    Yellow2,
    Green,
    Red
  };

  private State _state;
  public State state {
    get { return _state; }
    set {
      _state = value;
      UpdateState();
    }
  }

  void OnEnable() {
    playerCar = CarDragRace.holder.Resolve(playerName);
    UpdateState();
  }

  /// <summary>
  /// Yellow1 and Yellow2 index lights 0 to 2 directly, so the list needs at least three entries.
  /// </summary>
  void UpdateState() {
    switch (_state) {
      case State.None:
      SetLigths(lights, false);
      SetLigths(redLights, false);
      break;

      case State.Yellow1:
      lights[0].GetComponent<UISprite>().alpha = 1f;
      lights[1].GetComponent<UISprite>().alpha = 0f;
      lights[2].GetComponent<UISprite>().alpha = 0f;
      SetLigths(redLights, false);
      break;

      case State.Yellow2:
      lights[0].GetComponent<UISprite>().alpha = 1f;
      lights[1].GetComponent<UISprite>().alpha = 1f;
      lights[2].GetComponent<UISprite>().alpha = 0f;
      SetLigths(redLights, false);
      break;

      case State.Green:
      SetLigths(lights, true);
      SetLigths(redLights, false);
      break;

      case State.Red:
      SetLigths(lights, false);
      SetLigths(redLights, true);
      break;

      default:
      break;
    }
  }

  void SetLigths(List<GameObject> ligthsLst, bool isLighting) {
    foreach (GameObject ligth in ligthsLst) {
      ligth.GetComponent<UISprite>().alpha = isLighting ? 1f : 0f;
    }
  }

  public void Update() {
    var ri = playerCar.rpmInterpolator;

    var k = ri.UpdateAndGetShiftGrade();
    if (k == Grade.PERFECT)
      state = State.Green;
    else if (k == Grade.BAD)
      state = State.Red;
    else if (k == Grade.GOOD)
      state = State.Yellow2;
    else {
      // Without a graded result, Yellow1 shows when rpm is within a fraction of maxRpm below
      // optimal: about 0.41 at the start and 0.11 otherwise. With maxRpm 8000 and optimal 6000
      // while driving, the threshold is about 5120.
      float epsilon = (playerCar.onStart ? 1.41f : 1.11f) - 1f;

      bool isYellou1 = ri.rpm >= ri.optimal - epsilon * ri.maxRpm;
      state = isYellou1 ? State.Yellow1 : State.None;
    }
  }
}
