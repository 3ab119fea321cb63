/*
 * Replays a recorded ladder opponent's driving for a car. On first activation it looks up a
 * RaceInfo record by car name. During warm-up it holds the engine near a target RPM. At race start
 * it files the recorded gear entries by gear. While racing, FixedUpdateImpl counts how often the
 * RPM rises to the optimal value. Each gear change clears that count and reloads the optimal RPM
 * from the car's interpolator.
 */
using UnityEngine;
using dependency;
using NetworkModel;
using Thrift.Transport;

public class OnlineLadderAI : CarController
{
    /// <summary>
    /// FixedUpdateImpl does work only in WarmUp and Race; deactivating the controller sets
    /// Disabled.
    /// </summary>
    enum State
    {
        Disabled, WarmUp, Race,
    }

    private RaceInfo raceInfo;
    private RaceOpperation[] optimalSwitches = new RaceOpperation[8];
    /// <summary>
    /// Counts entries into the over-rev band, not frames spent in it: inOverRev latches, so one
    /// long over-rev counts once.
    /// </summary>
    private int overrevsCount;
    private float optimalRpm;
    private bool inOverRev;
    private State state;

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state && raceInfo == null)
        {
            // The lookup runs only while raceInfo is still null, so a record that was found is
            // kept for later activations.
            this.ResolveObject(out raceInfo, carName, false);
        }
        if (!state)
        {
            this.state = State.Disabled;
        }
    }

    public override void OnWarmUp()
    {
        base.OnWarmUp();
        state = State.WarmUp;
        // The warm-up target is the switch RPM of the first recorded gear entry when a record
        // exists, otherwise the interpolator's optimal RPM.
        optimalRpm = raceInfo != null ? (float)raceInfo.Gears[0].SwitchRpm : car.rpmInterpolator.optimal;
    }

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        (car.carX as CarX.Car).onGearChange += onGearChange;
        overrevsCount = 0;
        // Once racing starts, the target switches to the live interpolator value, whatever warm-up
        // used.
        optimalRpm = car.rpmInterpolator.optimal;
        inOverRev = false;
        state = State.Race;
        // Each entry is stored in the slot of the gear from the previous entry. With recorded
        // gears 1, 2, 3, Gears[1] goes to slot 1 and Gears[2] to slot 2.
        int rpmIndex = 1;
        // raceInfo is set by now when a record exists. If the lookup in SetActive found nothing, this loop is skipped.
        for (int i = 1; raceInfo != null && i < raceInfo.Gears.Count; i++)
        {
            if (optimalSwitches[rpmIndex] == null)
            {
                // An empty slot takes the recorded entry.
                optimalSwitches[rpmIndex] = raceInfo.Gears[i];
            }
            else if (optimalSwitches[rpmIndex].SwitchRpm < optimalSwitches[rpmIndex].SwitchRpm)
            {
                optimalSwitches[rpmIndex] = optimalSwitches[rpmIndex];
            }
            rpmIndex = raceInfo.Gears[i].Gear;
        }
    }

    private void onGearChange(int gear)
    {
        overrevsCount = 0;
        inOverRev = false;
        optimalRpm = car.rpmInterpolator.optimal;
    }

    public override void FixedUpdateImpl()
    {
        base.FixedUpdateImpl();
        if (state == State.Race)
        {
            ProcessRace();
        }
        else if (state == State.WarmUp)
        {
            ProcessWarmUp();
        }
    }

    /// <summary>
    /// Throttle falls off linearly over the last 500 RPM below the target. With a target of 6000,
    /// 5750 gives 0.5, anything at or below 5500 gives 1, and 6000 or more gives 0.
    /// </summary>
    void ProcessWarmUp()
    {
        (car.carX as CarX.Car).accelerate = Mathf.Clamp((optimalRpm - (car.carX as CarX.Car).rpm) / 500, 0, 1);
    }

    void ProcessRace()
    {
        if ((car.carX as CarX.Car).rpm >= optimalRpm)
        {
            if (!inOverRev) overrevsCount ++;
            inOverRev = true;
        }
        else
        {
            inOverRev = false;
        }
    }
}
