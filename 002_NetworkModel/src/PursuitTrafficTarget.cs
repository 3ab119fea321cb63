/*
 * Car input controller that finishes, as a failure, once its car comes within
 * desiredDistanceToTarget of a named traffic target. While active, it shows the BossDistance label
 * from its car to that target.
 */
using UnityEngine;
using dependency;

public class PursuitTrafficTarget : CarInputController
{
    public string targetName;
    public float desiredDistanceToTarget = 50;
    public BossDistance bossDistance;
    float dist2;

    TrafficTarget target;
    void Awake()
    {
        // Squared once (50 gives 2500) so it can be compared with Distance2 in CheckFinished.
        dist2 = Mathf.Pow(desiredDistanceToTarget, 2);
    }

    public override void SetActive(bool state)
    {
        base.SetActive(state);
        if (state)
        {
            // On activation, the resolved BossDistance replaces the one set in the inspector.
            // Deactivation hides the label.
            DependencyInjectionExt.ResolveObject<TrafficTarget>(this, out target, targetName);
            DependencyInjectionExt.ResolveObject<BossDistance>(this, out bossDistance);
        }

        if (bossDistance)
        {
            bossDistance.gameObject.SetActive(state);
            if (state)
            {
                bossDistance.target = target.gameObject;
                bossDistance.source = car.gameObject;
            }
        }
    }

    public override bool CheckFinished(TrackControl track, out bool succedded)
    {
        succedded = false;
        return (target != null && car.transform.position.Distance2(target.transform.position) <= dist2);
    }

    void OnDrawGizmos()
    {
        if (target)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(target.transform.position, desiredDistanceToTarget);

            if (car)
            {
                Gizmos.DrawLine(car.transform.position, target.transform.position);
            }
        }
    }
}
