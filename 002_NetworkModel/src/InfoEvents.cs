using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Задача класса - отслеживать время загрузки игровых уровней и средний FPS
/// и для каждого уровня отсылать в аналитику события GameEvents.Event.LevelStats
/// </summary>
public class InfoEvents: MonoBehaviour {
  /// <summary>
  /// Flow: Loading, then Last after LevelLoadEnd, then LevelInit after LevelStarted, then LevelPlay
  /// after 5 frames. Only LevelPlay lets PushStats send.
  /// </summary>
  enum State
  {
    Loading = 0,
    LevelInit,
    LevelPlay,
    Last
  }
  
  struct LevelInfo {
    internal float loadTime;  // сколько грузим
    internal float initTime;  // сколько инитимся
    internal float playTime;  // сколько играем
    internal int framesNum;
    internal string levelName;
  }
  
  int loadsNum;
  State state = State.Last;
  LevelInfo linfo = new LevelInfo();
  float startTimestamp;
  int startFrame;
  static InfoEvents _instance;
  
  IEnumerator Start() {
    if (_instance == null) _instance = this;
    yield return null;
    
    GameEvents.Push(GameEvents.Event.HardwareInfo, true, 
                  "Device", SystemInfo.graphicsDeviceName, 
                  "SystemMemorySize", SystemInfo.systemMemorySize.ToString(),
                  "GraphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());
  }
  
  void OnDestroy() {
    if (_instance == this) _instance = null;
  }
  
  /// <summary>
  /// Sends the previous level's stats before its data is overwritten. loadsNum counts every call.
  /// </summary>
  public static void LevelLoadStart(string levelName) {
    if (!_instance) return;
    
    _instance.PushStats();  // пуш со старыми данными, если вдруг не было события, что прошлый уровень стартовал
    
    _instance.loadsNum++;
    _instance.state = State.Loading;
    _instance.linfo.levelName = levelName;
    _instance.startTimestamp = Time.unscaledTime;
  }
  
  public static void LevelLoadEnd() {
    if (!_instance) return;
    
    if (_instance.state == State.Loading) {
      // Unscaled time, so time-scale changes do not distort load time.
      _instance.linfo.loadTime = Time.unscaledTime - _instance.startTimestamp;
      _instance.state = State.Last;   // будем ждать LevelStarted, чтоб узнать формально когда это закончится
    }
  }
  
  public static void LevelStarted() {
    if (!_instance) return;
    
    // Without a LevelLoadEnd call, load time runs up to the level start.
    if (_instance.state == State.Loading)
      _instance.linfo.loadTime = Time.unscaledTime - _instance.startTimestamp;
    
    _instance.StartCoroutine(_instance.LevelStartedCoroutine());
  }
  
  public static void OnRaceComplete() {
    if (!_instance) return;
    
    _instance.SetPlayTime();
  }
  
  IEnumerator LevelStartedCoroutine() {
    startTimestamp = Time.unscaledTime;
    state = State.LevelInit;
    
    // The first 5 frames count as init; initTime is their unscaled duration.
    for (int i = 0; i < 5; i++)
      yield return null;
    
    linfo.initTime = Time.unscaledTime - startTimestamp;
    state = State.LevelPlay;
    // framesNum 0 marks play time as not yet measured; SetPlayTime relies on this.
    linfo.playTime = 0;
    linfo.framesNum = 0;
    startFrame = Time.frameCount;
    startTimestamp = Time.unscaledTime;
    
    // больше ничего не делаем, ждем вызова PushStats
    // или ждем LevelLoadStart с другим уровнем - он сначала вызовет PushStats, данными предыдущего
  }
  
  void SetPlayTime() {
    // Measures once per level: the first call, from race completion or PushStats, fixes the
    // values. If no frames have passed, it measures again on the next call.
    if (linfo.framesNum == 0) {
      linfo.playTime = Time.unscaledTime - startTimestamp;
      linfo.framesNum = Time.frameCount - startFrame;
    }
  }
  
  void PushStats() {
    if (state == State.LevelPlay) {  // если есть информация, что мы играли, то уже можно сказать, что можно отсылать
      SetPlayTime();
      try {
        // AverageFps = framesNum / playTime, e.g. 1800 frames over 60 s gives 30. With playTime 0,
        // float division gives Infinity or NaN rather than throwing.
        GameEvents.Push(GameEvents.Event.LevelStats, 
          "Device", SystemInfo.graphicsDeviceName, 
          "Level", linfo.levelName,
          "LoadTime", linfo.loadTime.ToString(),
          "InitTime", linfo.initTime.ToString(),
          "AverageFps", (linfo.framesNum/linfo.playTime).ToString(),
          "LoadsNum", loadsNum.ToString());
      } catch (System.Exception ex) {
        Debug.LogException(ex);
      }
    }
  }
}
