/*
 * Guides the boss car into this container once it comes close. A coroutine opens the door at
 * openDist. At goInsideDist it either reports an accident, when the boss is on a different track
 * than the truck, or hands both cars to PursuitAligner controllers and then to a BezierMovement
 * that carries the boss inside. On arrival, OnContainerEnter parks the car as a child of this
 * object, closes the door and raises BossDefeated. BossDistance shows the gap until the door
 * opens.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class CarReceiver : MonoBehaviour
{
    private BossDistance bossDistance;
    public PursuitAligner aligner;
    public PursuitAligner playerAligner;
    public Animation doorAnim;
    public string closeAnimName;

    public string carName = "opponent1";
    public float openDist = 200.0f;
    public float goInsideDist = 60.0f;
    private bool opened = false;
    private CarDragRace car;
    private CarDragRace playerCar;
    private Transform arrows;

	void Start () 
    {
        DependencyInjectionExt.ResolveObject<BossDistance>(this, out bossDistance);
        car = CarDragRace.holder.Resolve(carName);

        if (bossDistance)
        {
            bossDistance.gameObject.SetActive(true);
            bossDistance.target = gameObject;
            bossDistance.source = car.gameObject;
        }

        if (doorAnim)
        {
            doorAnim.Play(closeAnimName);           
        }

        StartCoroutine(CheckDoor());
	}

    /// <summary>
    /// Called by BezierMovement when the boss car has moved in. Zeroing and sleeping the rigidbody
    /// stops the car moving on its own once it is parented to this object.
    /// </summary>
    void OnContainerEnter()
    {
        car.rigidbody.velocity = Vector3.zero;
        car.rigidbody.Sleep();
        car.transform.parent = transform;

        // The door closes and the arrows return to state 0 only if CheckDoor opened them first.
        if (opened)
        {
            opened = false;
            if (doorAnim)
            {
                doorAnim.Play(closeAnimName);
            }
            if (arrows)
            {
                arrows.GetComponent<Animator>().SetInteger("state", 0);
            }
        }
        
        StagesManager.ProcessEvent(StageBase.StageEvent.BossDefeated, playerCar);
    }

    /// <summary>
    /// Replaces the receiver's aligning and track-switching controllers with ctrl, aimed at the
    /// truck's TrafficAgent and named after the receiver's driver. A null ctrl leaves the receiver
    /// unchanged. Target is set before AddController, because PursuitAligner.SetActive reads it
    /// when activated.
    /// </summary>
    void SetupAligner(StageBase stage, PursuitAligner ctrl, CarDragRace receiver, TrafficAgent traffic)
    {
        if (ctrl == null)
        {
            return;
        }

        receiver.DelController<SpeedAlignerToCar>(stage);  // Remove it from control list
        receiver.DelController<PursuitAligner>(stage);     // Remove it from control list and disable
        receiver.DelController<TrackSwitcher>(stage);     // Remove it from control list and disable
        ctrl.carName = receiver.driverName;
        ctrl.Target = traffic;
        receiver.AddController(ctrl, stage);
    }

    private IEnumerator CheckDoor()
    {
        yield return new WaitForSeconds(0.1f);
        // Polls every frame until the boss is within openDist, which is 200 by default.
        while (openDist < bossDistance.Distance)
        {
            yield return null;
        }

        if (bossDistance)
        {
            bossDistance.gameObject.SetActive(false);
        }

        opened = true;
        arrows = transform.parent.Find("Truck_arrows");

        if (doorAnim)
        {
            arrows.GetComponent<Animator>().SetInteger("state", 1);
            doorAnim.Play(doorAnim.clip.name);
        }

        // BossDistance is inactive now and no longer updates Distance, so the gap is measured here
        // directly.
        while (goInsideDist < Vector3.Distance(bossDistance.source.transform.position, bossDistance.target.transform.position))
        {
            yield return null;
        }

        Transform trafficGo = gameObject.transform;
        // searching for truck containing TrafficAgent, while it not found and there is somewhere to search
        while(trafficGo != null && trafficGo.gameObject.GetComponent<TrafficAgent>() == null)
        {
            trafficGo = trafficGo.transform.parent;
        }

        TrafficAgent trafficAgent = trafficGo != null ? trafficGo.gameObject.GetComponent<TrafficAgent>() : null;


        // A boss on a different track than the truck counts as an accident. It is reported after
        // one second, and the coroutine ends without loading the car.
        if (car.desiredTrack.trackId != trafficAgent.TrackId())
        {
            yield return new WaitForSeconds(1);
            StagesManager.ProcessEvent(StageBase.StageEvent.CarAcciedent, playerCar);
            yield break;
        }

        StageBase stage = StagesManager.CurrentStages()[0];

        // Steering controls are removed from the race's enabled controls before the aligners take
        // over both cars.
        EnabledControls controls = Race.Instance.enabledControls;
        controls.Remove(Race.Controls.STEER);
        controls.Remove(Race.Controls.STEER_L);
        controls.Remove(Race.Controls.STEER_R);

        RadioCarTip tip = DependencyInjectionExt.ResolveType<RadioCarTip>(this);
        tip.gameObject.SetActive(false);

        SetupAligner(stage, aligner, car, trafficAgent);

        // setup player car
        playerCar = CarDragRace.holder.Resolve("player");
        // The player joins the boss's track, and its collider is disabled, so it no longer
        // collides with the boss or the truck.
        playerCar.SetTrackId(car.desiredTrack.trackId, null);

        playerCar.GetComponent<Collider>().enabled = false;

        SetupAligner(stage, playerAligner, playerCar, trafficAgent);

        BezierMovement movement = gameObject.GetComponent<BezierMovement>();

        // Waits until the boss is near the movement's start point t0 (Distance2 of 2 or less).
        // Then the aligner is dropped, and BezierMovement alone moves the car from its current
        // velocity to the truck's.
        while (movement.t0.position.Distance2(car.transform.position) > 2)
        {
            yield return null;
        }

        car.DelController(aligner, stage);
        StartCoroutine(movement.PerformMovement(car, car.rigidbody.velocity, trafficAgent.velocity, trafficAgent.theWay, OnContainerEnter));
    }
}
