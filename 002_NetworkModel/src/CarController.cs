/*
 * Base for per-car controllers. SetActive(true) resolves the car, event proxy, stats and track by
 * carName, attaches the controller to the car and, outside test races, starts an engine-restart
 * loop for race controllers. A race then runs OnWarmUp, OnRaceStart and Finished, each copying a
 * CarXsetupData preset onto the car's inputs. With raceCtrl off, only the warm-up preset applies
 * and no stats are sent. Subclasses override CheckFinished and PredictFinish, and CheckRearrange
 * moves the car to another spline when it passes a route change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CarController : PhysicsHandler {
  protected CarDragRace car;

  public RaceStats stats;
  protected TrackControl track;
  public EventsProxy proxy;

  public string carName = string.Empty;
  public bool registerStats = true;

  public bool raceCtrl = false;
  public bool keepAlive = false;

  [System.Serializable]
  public class CarXsetupData {
    public bool setupCarX = true;
    public bool changeGear = true;
    public int gear = 1;
    public float accelerate = 1;
    public float brake;
    public float clutch;

    public CarXsetupData() { }

    public CarXsetupData(bool _setupCarX, bool _changeGear, int _gear, float _accelerate = 1, float _brake = 0, float _clutch = 0) {
      setupCarX = _setupCarX;
      changeGear = _changeGear;
      gear = _gear;
      accelerate = _accelerate;
      brake = _brake;
      clutch = _clutch;
    }

    public void Setup(CarDragRace car) {
      if(setupCarX) {
        if(changeGear)
          car.carX.gear = gear;
        car.carX.accelerate = accelerate;
        car.carX.brake = brake;
        car.carX.clutch = clutch;
      }
    }
  }

  public CarXsetupData carXonRaceStart = new CarXsetupData(true, true, 1, 1.0f, 0f, 0f);
  public CarXsetupData carXonWarmUp = new CarXsetupData(true, true, 1, 0f, 1.0f, 1.0f);
  /// <summary>
  /// Finish brakes fully with no throttle and leaves the gear unchanged.
  /// </summary>
  public CarXsetupData carXonFinish = new CarXsetupData(true, false, 0, 0f, 1.0f, 0f);
  
  protected bool startEngine = true;

  private bool _isGenerated = false;
  private bool _activated = false;
  protected bool isFinished = false;
  protected bool raceFinished = false;

  private bool controllerAdded = false;

  /// <summary>
  /// Called by SetActive(true), so car stays null until the first activation.
  /// </summary>
  protected void ResolveDependencies() {
    car = CarDragRace.holder.Resolve(carName);
    proxy = EventsProxy.holder.Resolve(carName);
    stats = RaceStats.Instance;
    track = TrackControl.Instance;
  }

  public CarDragRace Car {
    get { return car; }
  }

  /// <summary>
  /// Detaches from the car only if SetActive attached it, then clears car.
  /// </summary>
  public virtual void Reset() {
    gameObject.SetActive(false);
    OnDisable();
    if (controllerAdded) {
      controllerAdded = false;
      car.Remove(this);
    }
    car = null;
  }

  public bool IsGenerated {
    get { return _isGenerated; }
    set { _isGenerated = value; }
  }

  /// <summary>
  /// isFinished makes repeat calls no-ops until OnRaceStart, OnWarmUp or SetActive(true) clears it.
  /// </summary>
  public virtual void Finished(bool success = true, float timeDelta = 0) {
    if(!isFinished) {
      RaceFinished();
      isFinished = true;
      if(RaceCtrl()) {
        carXonFinish.Setup(car);
        if(registerStats && stats != null) {
          stats.OnStageComplete(car, success, timeDelta);
        }
      }
    }
  }

  public void RaceFinished() {
    raceFinished = true;
  }

  public bool RaceCtrl() {
    return raceCtrl;
  }

  public bool KeepAlive() {
    return keepAlive;
  }

  public bool IsFinished() {
    return isFinished;
  }

  /// <summary>
  /// Uses activeSelf, so an inactive parent does not make this false; it also needs SetActive(true)
  /// to have run.
  /// </summary>
  public bool isActive {
    get { return gameObject && gameObject.activeSelf && _activated; }
  }

  public virtual bool CheckFinished(TrackControl track, out bool succedded) {
    succedded = true;
    return false;
  }

  public virtual void PredictFinish(TrackControl track, bool playerCrashed) {

  }

  public bool SameCar(CarController reference) {
    return car == reference.car;
  }

  public bool SameCar(CarDragRace rcar) {
    return this.car == rcar;
  }

  public virtual void OnRaceStart() {
    if(RaceCtrl()) {
      carXonRaceStart.Setup(car);
      car.rigidbody.constraints = RigidbodyConstraints.None;

      car.onStart = false;

      if(registerStats && stats != null) {
        stats.OnStageStart(car);
      }
    }
    isFinished = false;
    raceFinished = false;
  }

  /// <summary>
  /// Applied whatever raceCtrl is; a stopped engine gets a half-second starter pulse.
  /// </summary>
  public virtual void OnWarmUp() {
    carXonWarmUp.Setup(car);

    car.onStart = true;
    isFinished = false;
    raceFinished = false;
    
    if(!car.carX.isEngineWorks && startEngine)
      StartCoroutine(StarterOn());
  }

  IEnumerator StarterOn() {
    car.carX.starter = 1;
    yield return new WaitForSeconds(0.5f);
    car.carX.starter = 0;
  }

  /// <summary>
  /// Until finished, checks every 0.1 s and holds the starter for 0.2 s whenever the engine has
  /// stopped.
  /// </summary>
  IEnumerator EngineCheck() {
    while(!isFinished) {
      if(!car.carX.isEngineWorks) {
        car.carX.starter = 1;
        yield return new WaitForSeconds(0.2f);
        car.carX.starter = 0;
      }

      yield return new WaitForSeconds(0.1f);
    }
  }

  public override void FixedUpdateImpl() {
  }

  /// <summary>
  /// controllerAdded keeps Add and Remove paired, so repeated calls register with the car at most
  /// once.
  /// </summary>
  public virtual void SetActive(bool state) {
    if (state) {
      _activated = true;
      isFinished = false;
      ResolveDependencies();
      if (!controllerAdded) {
        controllerAdded = true;
        car.Add(this);
      }
    } else {
      _activated = false;
      if (controllerAdded) {
        controllerAdded = false;
        car.Remove(this);
      }
    }

    gameObject.SetActive(state);
    if(!Race.IsTestRace()) {
      if(state) {
        if(raceCtrl)
          StartCoroutine(EngineCheck());
      }
      else {
        if(raceCtrl)
          StopCoroutine(EngineCheck());
      }
    }
  }

  /// <summary>
  /// Returns the car's position along the new spline, which callers store as prevPos.
  /// </summary>
  internal virtual float PerformRearrange(int newTrack, TrackControl track) {
    float distance;
    Vector3 pos, rot;
    var splinePos = track.GetTrackInfo(car.transform.position, newTrack, out distance, out pos, out rot);
    car.SetTrackId(newTrack, splinePos, distance);
    return splinePos.globalPosition;
  }

  RouteChange RC2RC(RouteChange rc) {return rc;}
  bool RC2Bool(RouteChange rc) {return true;}
  internal bool CheckRearrange(ref List<RouteChange> rearranges, ref float prevPos, float currPos, TrackControl track) {
    return CheckRearrange<RouteChange>(ref rearranges, RC2RC, RC2Bool, ref prevPos, currPos, track);
  }

  public static float TimeScale<T>(T r) {
    return 1;
  }

  /// <summary>
  /// Iterates a copy so entries can be removed mid-loop; disabled entries are skipped, and null
  /// ones are logged and dropped. The first change crossed between prevPos and currPos on the
  /// desired track starts a RearrangeController, is removed, moves the car and returns true with
  /// prevPos on the new spline. A reached spline outside the track keeps its entry. With no switch,
  /// prevPos advances to currPos.
  /// </summary>
  internal bool CheckRearrange<T>(ref List<T> rearranges, Func<T, RouteChange> getter, Func<T, bool> stateGet, ref float prevPos, float currPos, 
    TrackControl track, Func<T, float> timeScale = null, Func<T, RearrangeController.CameraHolder> camera = null,
    Action onFinish = null) {
    foreach(var _r in new List<T>(rearranges)) {
      var r = getter(_r);
      if (!stateGet(_r))
        continue;
      if (r == null) {
        Debug.LogError("Null rearrange, please check rearranges setup.");
        rearranges.Remove(_r);
        continue;
      }
      var spline = r.JustReached(prevPos, currPos, track.Track(car.desiredTrack.trackId));
      if(spline != null) {
        var splineId = track.FindTrack(spline);
        if(splineId == -1) {
          Debug.LogError("Unable switch to non track");
        } else {
          car.GetOrCreate<RearrangeController>().Activate(car, r, timeScale == null ? 1 : timeScale(_r),
            camera == null ? null : camera(_r), 45, onFinish);
          rearranges.Remove(_r);
          prevPos = PerformRearrange(splineId, track);
          return true;
        }
      }
    }
    prevPos = currPos;
    return false;
  }
}
