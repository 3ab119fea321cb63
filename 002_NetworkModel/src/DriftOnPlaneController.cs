/*
 * Runs one scripted drift. At race start it switches the car to front drive with a manual gearbox
 * and drift mode, sets the mass to 1000 and opens the throttle. Once speed reaches speedDriftEnter
 * it steers fully, waits timeTurn seconds, then holds clutch and handbrake for timeHandbrake
 * seconds and lets go.
 */
using UnityEngine;

public class DriftOnPlaneController : CarController
{
    public float speedDriftEnter = 100;
    public float angleDriftStart = 15;
    public float angleDriftOut = 45;
    public float timeHandbrake = 3;
    public float timeTurn = 2;
    /// <summary>
    /// This flag is cleared on the first trigger and never set again, so the sequence runs once per
    /// component.
    /// </summary>
    private bool isBeforTurned = true;
    private bool isTurned ;
    private bool isDriftStart;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        car.carX.gearType = CarX.GearType.Front;
        car.carX.gearShifting = CarX.GearShiftType.Manual;

        car.carX.driftMode = true;

        car.rigidbody.mass = 1000;
        car.carX.accelerate = 1f;
        car.carX.clutch = 0f;


    }

    // Update is called once per frame
    void Update()
    {
        if (car != null)
        {
            if (car.carX.speedKMH >= speedDriftEnter && isBeforTurned)
            {
                isTurned = true;
                isBeforTurned = false;
                car.carX.SetSteer(1, true);
            }
            if (isTurned)
            {
                // The public timers count down in place. With the defaults, steering starts at 100
                // km/h, the handbrake phase begins 2 s later and lasts 3 s.
                timeTurn -= Time.deltaTime;
                if (timeTurn <= 0)
                {
                    isTurned = false;
                    isDriftStart = true;
                }
            }
            if (isDriftStart)
            {
                
                car.carX.clutch = 1;
                car.carX.handbrake = 1f;
                
                timeHandbrake -= Time.deltaTime;
                if (timeHandbrake <=0)
                {
                    isDriftStart = false;
                    car.carX.clutch = 0;
                    car.carX.handbrake = 0f;
                }
            }

        }
    }
}
