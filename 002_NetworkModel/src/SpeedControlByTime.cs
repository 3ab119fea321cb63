/*
 * Makes a traffic agent cover the distance to its marker in exactly time seconds. Each frame it
 * asks for the remaining distance divided by the remaining time; for example, 100 left with 4 s to
 * go requests 25. When the time runs out it releases SpeedControl and disables itself.
 */
using UnityEngine;
using dependency;

public class SpeedControlByTime : MonoBehaviour
{
    public SpeedControl control;
    public SpeedControlByProgress.ProgressInfo agentInfo = new SpeedControlByProgress.ProgressInfo();
    public float time = 1;
    public bool initOnStart = true;

    TrackControl trackControl;
    TrafficAgent agent;
    float timeUntil;

    void Start()
    {
        trackControl = TrackControl.Instance;

        this.ResolveObject(out agent, agentInfo.name);
        agentInfo.Init(trackControl);

        timeUntil = time;
        control.StartController(this);
        var agentDist = trackControl.DistanceToFinish(agent);
        // When set, the starting speed is applied at once instead of through acceleration.
        if (initOnStart)
            control.SetVelocityWithoutAcc((agentDist - agentInfo.to) / timeUntil);
    }

    void Update()
    {
        timeUntil -= Time.deltaTime;

        if (timeUntil < 0)
        {
            control.StopController(this);
            enabled = false;
        }
        else
        {
            var agentDist = trackControl.DistanceToFinish(agent);
            control.SetSpeed((agentDist - agentInfo.to) / timeUntil, this);
        }
    }
}
