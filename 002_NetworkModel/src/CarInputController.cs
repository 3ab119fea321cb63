/*
 * Player input controller. While active, it subscribes to gear and steering events on the car's
 * event proxy, sets up automatic gears if asked, and feeds a redzone haptic signal each frame from
 * the car's rpm interpolator. CheckFinished records progress before and after each check so that
 * Finished can take off the part of the last fixed step spent past the line. Lane changes come
 * from left and right presses or from a signed swipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarInputController : CarController {
  public bool autoGearUp;
  public bool autoGearDown;
  public bool invertLeftRight;

  public AlternativeFinish finish;

  float _progressBefore = 0;
  float _progressAfter = 0;

  CarRpmInterpolator rpm;

  public override void OnRaceStart() {
    base.OnRaceStart();

    if(registerStats) {
      stats.OnReaction(car);
    }

    _progressBefore = 0;
    _progressAfter = 0;

    car.carX.autoClutch = true;
    HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_RACE);
  }

  /// <summary>
  /// Returns early when already in the requested state, so handlers are never subscribed twice.
  /// </summary>
  public override void SetActive(bool state) {
    if (isActive == state)
      return;
    base.SetActive(state);
    if(state) {
      proxy.Add(EventIds.GEAR, OnGear);
      proxy.Add(EventIds.GEAR_DOWN, OnGearDown);
      proxy.Add(EventIds.LEFT, OnMove);
      proxy.Add(EventIds.RIGHT, OnMove);
      proxy.Add(EventIds.SWIPE_REARRANGE, OnMove);

      rpm = car.rpmInterpolator;

      if(autoGearUp || autoGearDown)
        car.SetAutoGear(this, autoGearUp, autoGearDown);
    } else {
      car.RemoveAutoGear(this);

      HapticIntegration.SetEvent(HapticIntegration.GameEvent.Redzone, false, 0);

      if(proxy) {
        proxy.Remove(EventIds.GEAR, OnGear);
        proxy.Remove(EventIds.GEAR_DOWN, OnGearDown);
        proxy.Remove(EventIds.LEFT, OnMove);
        proxy.Remove(EventIds.RIGHT, OnMove);
        proxy.Remove(EventIds.SWIPE_REARRANGE, OnMove);
      }
    }
  }

  void OnGear(EventIds id, bool isDown, float pressure) {
    if(isDown)
      car.carX.GearUp();
  }

  void OnGearDown(EventIds id, bool isDown, float pressure) {
    if(isDown)
      car.carX.GearDown();
  }

  /// <summary>
  /// An already finished car stays finished. Otherwise an AlternativeFinish decides if one is set,
  /// else progress reaching 1.
  /// </summary>
  public override bool CheckFinished(TrackControl track, out bool succedded) {
    float progress = track.GetProgress(car.obstacle);

    _progressBefore = _progressAfter;
    _progressAfter = progress;

    succedded = true;
    return isFinished ? true : finish != null ? finish.Finished(car.obstacle.TrackId(), car.obstacle.Position(), out succedded) : progress >= 1.0f;
  }

  /// <summary>
  /// Example: progress 0.98 before and 1.02 after gives progr 0.5, so half a fixed step is taken
  /// off timeDelta.
  /// </summary>
  public override void Finished(bool success = true, float timeDelta = 0) {
    HapticIntegration.UpateStage(HapticIntegration.RacingStage.STAGE_FINISH);

    if(_progressAfter > 1.0f) {
      var progr = (_progressAfter - 1.0f) / (_progressAfter - _progressBefore);
      timeDelta -= Time.fixedDeltaTime * progr;
    }
    base.Finished(success, timeDelta);
  }

  /// <summary>
  /// Estimates the remaining time as distance over current speed in m/s. An alternative finish
  /// gives its distance as a fraction, which is scaled by the track length.
  /// </summary>
  public override void PredictFinish(TrackControl track, bool playerCrashed) {
    if(!isFinished) {
      float distance = 0;
      bool success = true;
      if(finish && finish.PredictFinish(car.obstacle.TrackId(), car.obstacle.Position(), out success, out distance)) {
        distance *= track.Track(car.obstacle.TrackId()).Length;
      } else {
        success = true;
        distance = track.DistanceToFinish(car.obstacle);
      }
      Finished(success, distance/car.carX.speedMPS);
    }
  }

  /// <summary>
  /// A swipe's sign picks the direction and its magnitude the amplification; near-zero swipes are
  /// ignored. Only the first neighbour returned is tried. If none is returned, a second query with
  /// smaller arguments runs, without the move animation.
  /// </summary>
  internal virtual void OnMove(EventIds id, bool isPressed, float pressure) {
    if(!isPressed || car.InJump) {
      return;
    }
    float amplification = 1.0f;
    if(id == EventIds.SWIPE_REARRANGE) {
      amplification = Mathf.Abs(pressure);
      if(pressure > Mathf.Epsilon)
        id = EventIds.RIGHT;
      else if(pressure < -Mathf.Epsilon)
        id = EventIds.LEFT;
      else
        return;
    }
    if(invertLeftRight)
      id = id == EventIds.LEFT ? EventIds.RIGHT : EventIds.LEFT;
    var arr = id == EventIds.LEFT ? TrackControl.Arrangement.Left : TrackControl.Arrangement.Right;
    var neighbors = track.AvailableTracks(car.desiredTrack.trackId, car, arr, 1.0f, 0.5f, 1f);
    foreach(var t in neighbors) {
      if(t.available) {
        SetNewTrack(t.trackId, amplification);
        car.AnimateMoving(arr);
      }
      break;
    }
    if(neighbors.Count == 0) {
        neighbors = track.AvailableTracks(car.desiredTrack.trackId, car, arr, 1.0f, 0.2f, 0.4f);
        foreach(var t in neighbors) {
          if(t.available) {
            SetNewTrack(t.trackId, amplification);
          }
          break;
        }
    }
  }

  internal virtual void SetNewTrack(int newTrack, float amplification) {
    car.SetTrackId(newTrack);
    car.desiredTrack.amplificaion = amplification;
  }

  /// <summary>
  /// Intensity is how far rpm sits between optimal and max: optimal 6000, max 8000 and rpm 7000
  /// give 0.5.
  /// </summary>
  void Update() {
    HapticIntegration.SetEvent(HapticIntegration.GameEvent.Redzone, rpm.rpm >= rpm.optimal, (rpm.rpm - rpm.optimal) / (rpm.maxRpm - rpm.optimal));
  }
}
