/*
 * Controller for a train section. Race start hooks turbo state into desiredSpeed, points the QTE
 * cameras at the car and makes the car jump when a rearrange finishes. Each fixed step applies the
 * gap brake while gapTime runs and pushes the car upward during a jump.
 */
using UnityEngine;

public class TrainJumper: QteInputController {
  public float speed;
  public float desiredSpeed;
  public float turboSpeed;

  public float switchAfter = 0.5f;

  public FixedCamera camera2setup;
  public SmoothSwitch switcher;

  public AnimationCurve jumpForce;
  public float initialPause = 2;
  public float jumpCoeff = 2000;
  public float jumpDuration = 0.1f;
  float jumpTimer;


  public void SetTrainSpeedMPH(float speed) {
    this.speed = speed;
  }

  /// <summary>
  /// desiredSpeed is the train speed plus scaled turbo: speed 20, turboSpeed 10 and state 0.5 give
  /// 25.
  /// </summary>
  void OnTurboState(float state) {
    desiredSpeed = speed + state * turboSpeed;
  }

  public override void OnRaceStart() {
    TurboJump tj = car.GetController<TurboJump>();
    if (tj) {
      tj.Add(OnTurboState);
    }

    base.OnRaceStart();

    if (switcher == null)
      switcher = gameObject.GetComponent<SmoothSwitch>();

    if (qte != null) {
      qte.InitCamHolder(new QteManager.QteCamHolder(car.transform, car.transform));
      qte.SetCameraListeners(null, null, qte.RRCamera);
      qte.SetRearrangeListeners(null, OnRearrangeFinish);
    }

    if (registerStats && stats != null) {
      stats.OnStageStart(car);
    }
    var upgradeData = car.GetComponent<CarUpgradeData>();
  }

  float RRTimeScale(RearrangeInfo r) {
    return r.timeScale;
  }

  RouteChange RRRoute(RearrangeInfo r) {
    return r.rearrange;
  }

  bool RI2State(RearrangeInfo r) {
    return r.rearrange;    
  }

  void FixedUpdate() {
    float dt = Time.fixedDeltaTime;
    if(isFinished)
      return;

    if(gapTime > Mathf.Epsilon) {
      gapTime -= dt;
      if(gapTime <= Mathf.Epsilon)
        gapValue = 0;
      car.carX.brake = gapValue;
      car.carX.accelerate = 0;
    } else {
      car.carX.brake = 0;
    }

    // jumpTimer falls from 1 by dt/jumpDuration. With jumpDuration 0.1 and dt 0.02, the force
    // lasts five steps, sampling the curve at 0, 0.2, 0.4, 0.6 and 0.8.
    if (jumpTimer > 0) {
      car.rigidbody.AddForce(Vector3.up * jumpForce.Evaluate(1 - jumpTimer) * jumpCoeff);
      jumpTimer -= dt / jumpDuration;
    }
  }

  void OnRearrangeFinish() {
    jumpTimer = 1;
  }
}
