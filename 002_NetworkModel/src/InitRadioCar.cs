/*
 * Launches the radio car out of a container truck and then hands it over to track driving.
 * Activation sets the track and parks the delayed controllers. JumpOut then moves the car along
 * the truck's BezierMovement while the camera animates. OnJumpOut restores the collider.
 * ActivateSteering waits for ground contact, adds the controllers, respawns the car behind the
 * player and adds the PursuitAligner. The stage counts as finished, always as a success, once that
 * aligner reaches ALIGN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using dependency;

public class InitRadioCar : CarController
{
    public TrackSteering steering;
    public PursuitAligner aligner;

    public CarRadioChannelFx carRadioChannelFx;

    private CarDragRace playerCar;

    TrackControl trackControl;
    public CachedSpline desiredTrack;
    public float startDelay = 3.0f;
    public List<CarController> delayedControllers = new List<CarController>();
    public FixedCamera cameraController;
    public AnimationCurve heightOffset;
    public AnimationCurve angleOffset;
    public AnimationCurve distanceOffset;
    public AnimationCurve rightOffset;
    public string containerName = "TargetTruck";

    // implicit sync speed between bus and radio car
    public float speedAfterJump = 0.8f;

    public float spawnDistance = 10.0f;
    public float spawnSpeedCoef = 1.3f;

    public AnimationCurve timeScale;
    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            playerCar = CarDragRace.holder.Resolve("player");
            trackControl = TrackControl.Instance;

            int trackId = trackControl.FindTrack(desiredTrack);
            car.SetTrackId(trackId, null);

            // Delayed controllers stay inactive until ActivateSteering adds them to the stage.
            foreach (CarController controller in delayedControllers)
            {
                controller.SetActive(false);
            }

            StartCoroutine(JumpOut());
        }
        else
        {
            // Deactivation only gives up the auto gear that ActivateSteering claimed.
            car.RemoveAutoGear(this);
        }
    }

    /// <summary>
    /// Swaps the camera's point of interest for a new child of the current one. It slides the child
    /// sideways by rightOffset and drives slow motion from timeScale, over the longer of the two
    /// curves' Duration(). Scales of 0.05 or less are skipped, which leaves the last scale in
    /// effect. At the end, slow motion is reset and the old point is restored.
    /// </summary>
    IEnumerator MovePoi(FixedCamera camera)
    {
        GameObject additionalPOi = new GameObject("_Poi_offset");
        Transform poi = additionalPOi.transform;

        Transform prevPoi = camera.SwitchPoi(poi);
        poi.parent = prevPoi;
        poi.localPosition = Vector3.zero;
        poi.localRotation = Quaternion.identity;

        float duration = System.Math.Max(rightOffset.Duration(), timeScale.Duration());
        float timer = 0;
        while (timer < duration)
        {
            yield return null;
            timer += Time.deltaTime;

            Vector3 offset = Vector3.zero;
            offset.x = rightOffset.Evaluate(timer);
            poi.localPosition = offset;

            float ts = timeScale.Evaluate(timer);
            if (ts > 0.05f)
            {
                SloMoManager.Set(this, ts);
            }
        }

        // reset slomo correctly
        SloMoManager.Reset(this);
        
        camera.SwitchPoi(prevPoi);
    }

    /// <summary>
    /// When raceCtrl is set, stage start and completion are reported to stats for the player car.
    /// </summary>
    public override void OnRaceStart()
    {
        base.OnRaceStart();
        if (raceCtrl)
        {
            stats.OnStageStart(playerCar);
        }
    }

    public override void Finished(bool success = true, float deltaTime = 0)
    {
        base.Finished(success, deltaTime);
        if (raceCtrl)
        {
            stats.OnStageComplete(playerCar, success, deltaTime);
        }
    }

    IEnumerator JumpOut()
    {
        yield return new WaitForSeconds(0.1f);
        if (cameraController != null)
        {
            cameraController.SetHO(new FixedCamera.AnimValue(heightOffset));
            cameraController.SetAO(new FixedCamera.AnimValue(angleOffset));
            cameraController.SetDO(new FixedCamera.AnimValue(distanceOffset));
            cameraController.instantRotationSpeed = 0;
            cameraController.StartCoroutine(MovePoi(cameraController));
        }

        // The container is found by containerName. Its BezierMovement carries the car along the
        // truck's path, from the truck's velocity down to speedAfterJump of it: a truck at 20
        // gives 16 with the default 0.8. It then calls OnJumpOut.
        TrafficTarget container = DependencyInjectionExt.ResolveType<TrafficTarget>(this, containerName);
        BezierMovement jumpOut = container.GetComponent<BezierMovement>();

        TrafficAgent traffic = container.gameObject.GetComponent<TrafficAgent>();

        StartCoroutine(jumpOut.PerformMovement(car, traffic.velocity, traffic.velocity * speedAfterJump, traffic.theWay, OnJumpOut));
    }

    void OnJumpOut()
    {
        car.GetComponent<Collider>().enabled = true;

        StartCoroutine(ActivateSteering());
    }

    IEnumerator ActivateSteering()
    {
        if (carRadioChannelFx)
        {
            CarRadioChannelFx fx = (CarRadioChannelFx)Object.Instantiate(carRadioChannelFx);
            fx.source = playerCar.gameObject;
            fx.destination = car.gameObject;
            fx.gameObject.SetActive(true);
        }

        // Waits until at least three wheels touch the ground before taking over gears and
        // controllers.
        while (car.wheelsWithCollision < 3)
        {
            yield return null;
        }

        car.SetAutoGear(this, car);
        
        StageBase stage = StagesManager.CurrentStages()[0];

        foreach (CarController controller in delayedControllers)
        {
            car.AddController(controller, stage);
        }

        car.AddController(steering, stage);
        if (steering)
        {
            steering.checkDirection = false;
        }

        // After startDelay, the car is placed spawnDistance behind the player's nearest point on
        // desiredTrack, facing along the track. Its velocity is spawnSpeedCoef times the player's,
        // so a player at speed 30 puts the car 10 units back at 39.
        yield return new WaitForSeconds(startDelay);

        float dist;
        Vector3 position;
        Vector3 tangent;
        desiredTrack.GetPositionOnSpline(playerCar.transform.position, out dist, out position, out tangent);
        car.transform.position = position - tangent * spawnDistance;
        car.transform.forward = tangent;
        car.rigidbody.velocity = playerCar.rigidbody.velocity * spawnSpeedCoef;
        steering.ResetTrackPosition();

        // checkDirection stays off through the jump and the respawn, and is turned back on only
        // after the aligner is added.
        car.AddController(aligner, stage);
        if (steering != null)
        {
            steering.checkDirection = true;
        }
    }

    /// <summary>
    /// Finished, always as a success, once the aligner has reached ALIGN.
    /// </summary>
    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        succedded = true;
        return aligner.mode == PursuitAligner.Mode.ALIGN;
    }
}
