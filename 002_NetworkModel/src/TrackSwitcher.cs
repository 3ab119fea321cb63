/*
 * Keeps this car on the track mirroring the primary car's desired track. After activation, a
 * coroutine checks every frame and moves the car whenever the mapped track differs from its own.
 */
using UnityEngine;
using dependency;
using System.Collections;
using System.Collections.Generic;

public class TrackSwitcher : CarController {
  public List<CachedSpline> tracksList;

  int[] tracksMap;
  public string primaryCarName = "player";
  CarDragRace player;

  /// <summary>
  /// Maps each listed spline to the one at the mirrored list position: with A, B, C, A maps to C, B
  /// to itself and C to A. Unlisted tracks map to -1, meaning no switch.
  /// </summary>
  void DoPrepare() {
    tracksMap = new int[track.TracksNum];

    for(int i = 0; i < track.TracksNum; ++i)
      tracksMap[i] = -1;

    for(int i = 0; i < tracksList.Count; ++i) {
      int ai = track.FindTrack(tracksList[i]);
      int bi = track.FindTrack(tracksList[tracksList.Count - 1 - i]);

      tracksMap[ai] = bi;
    }
  }

  public override void SetActive(bool state) {
    base.SetActive(state);

    if(state) {
      DoPrepare();
      player = CarDragRace.holder.Resolve(primaryCarName);
      StartCoroutine(CheckTrack());

      RadioCarTip tip = this.ResolveType<RadioCarTip>();
      tip.Init(car.transform);
    }
  }

  IEnumerator CheckTrack() {
    while(!isFinished) {
      if(player.desiredTrack.trackId != -1) {
        int t = tracksMap[player.desiredTrack.trackId];
        if(t != -1 && car.desiredTrack.trackId != t)
          car.SetTrackId(t);
      }
      yield return null;
    }
  }
}
