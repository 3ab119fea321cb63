using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Проверяет статус звуковых эффектов и включает их в требуемый момент.
/// </summary>
public class SoundSettingChecker: MonoBehaviour {
  private AudioSource[] sources;
  private float[] volumes;
  private bool muted;
  private static List<SoundSettingChecker> activeObjects = new List<SoundSettingChecker>();

  /// <summary>
  /// Включает или отключает все немузыкальные звуки игры.
  /// </summary>
  public static void SetSound(bool state) {
    // Walks backwards so an entry removed from the list while this runs does not shift the entries
    // still to visit.
    for(int a = activeObjects.Count - 1; a >= 0; a--) {
      activeObjects[a].UpdateState(state);
    }
  }

  /// <summary>
  /// Запоминает громкость источников и отключает звук, если он выключен в настройках.
  /// </summary>
  private void Awake() {
    sources = gameObject.GetComponents<AudioSource>();
    // A GameObject with no AudioSource is never registered, so SetSound never reaches it and
    // sources stays empty.
    if(sources == null || sources.Length == 0) {
      return;
    }

    activeObjects.Add(this);
    volumes = new float[sources.Length];
    for(int a = sources.Length - 1; a >= 0; a--) {
      volumes[a] = sources[a].volume;
    }

    // Volumes are stored before muting, so the configured level comes back when sound is
    // re-enabled.
    if(!Settings.Instance.soundEnabled) {
      UpdateState(false);
    }
  }

  /// <summary>
  /// Включает или выключает звуки
  /// </summary>
  private void UpdateState(bool state) {
    if(!state && muted) {
      return;
    }
    muted = !state;
    for(int a = sources.Length - 1; a >= 0; a--) {
      if(state) {
        sources[a].volume = volumes[a];
      } else {
        // Muting saves the current volume first; a repeated mute is skipped so the saved level is
        // kept.
        volumes[a] = sources[a].volume;
        sources[a].volume = 0;
      }
    }
  }

  /// <summary>
  /// Удаляет объект из списка активных.
  /// </summary>
  private void OnDestroy() {
    // Static list outlives scenes, so each destroyed object must leave it or SetSound would touch
    // dead components.
    activeObjects.Remove(this);
  }
}
