using UnityEngine;

/// <summary>
/// A place where a route splits or joins another: at this object the first spline (route1) and the second
/// (route2) meet, at posOnRoute1/posOnRoute2 (0..1 of each). Traffic agents on one of them cross over to the
/// other when they pass the point (Switch); cars are sent over by CarController.CheckRearrange (JustReached) and
/// RearrangeController, along a curve shaped by curveParam/curveParam2 or the key points p1/p2.
/// </summary>
public class RouteChange : MonoBehaviour
{
    /// <summary>An agent's state for one route change: whether it already crossed over.</summary>
    public class RouteChangeInfo
    {
        public bool switched;
    }

    public CachedSpline route1;
    public CachedSpline route2;
    [SerializeField] TrackPoint point1;
    [SerializeField] TrackPoint point2;

    /// <summary>Metres along the new route the crossing curve ends after the switch point.</summary>
    public float switchLength = 10f;
    [Range(0f, 1f)] public float curveParam = 0.5f;
    public float curveParam2 = 0.5f;
    public bool useKeypoints;
    public Transform p1;
    public Transform p2;
    public AnimationCurve additionalRotation;
    public float angleSpeed = 180f;
    public WheelsFx fxs;

    float PosOn(CachedSpline route, TrackPoint point)
    {
        if (point && point.spl == route)
            return point.posP;
        return route ? route.GetPositionOnSpline(transform.position).globalPosition : 0f;
    }

    public float posOnRoute1 { get { return PosOn(route1, point1); } }
    public float posOnRoute2 { get { return PosOn(route2, point2); } }

    public RouteChangeInfo InitAgent()
    {
        return new RouteChangeInfo();
    }

    static bool Between(float p, float a, float b)
    {
        return a <= b ? a < p && p <= b : b <= p && p < a;
    }

    /// <summary>The route to cross to when a move from prevPos to currPos on track passed this point; null otherwise.</summary>
    public CachedSpline JustReached(float prevPos, float currPos, CachedSpline track)
    {
        if (track && track == route1 && Between(posOnRoute1, prevPos, currPos))
            return route2;
        if (track && track == route2 && Between(posOnRoute2, prevPos, currPos))
            return route1;
        return null;
    }

    /// <summary>
    /// Moves an agent that just passed the point (pos went from prevPos) onto the other route: way, pos and
    /// direction become those on the other route, switchLength metres past the point in the way the agent drives
    /// (the direction flips when the other route runs the opposite way). True when it switched.
    /// </summary>
    public bool Switch(ref CachedSpline way, ref float pos, ref TrackDirection direction, float prevPos, float splineSpeed,
        Vector3 prevPosition, ref RouteChangeInfo info)
    {
        if (info == null)
            info = InitAgent();
        if (info.switched || !way)
            return false;
        var target = JustReached(prevPos, pos, way);
        if (!target)
            return false;
        float from = way == route1 ? posOnRoute1 : posOnRoute2;
        float to = target == route1 ? posOnRoute1 : posOnRoute2;

        // The agent's heading in the world, against the other route's direction at the point.
        Vector3 p, tanFrom, tanTo;
        way.GetPositionOnSpline(from, out p, out tanFrom);
        target.GetPositionOnSpline(to, out p, out tanTo);
        float moving = pos >= prevPos ? 1f : -1f;
        bool same = Vector3.Dot(tanFrom * moving, tanTo) >= 0f;

        float sign = same ? 1f : -1f;
        float ahead = target.Length > 0f ? switchLength / target.Length : 0f;
        pos = Mathf.Clamp01(to + moving * sign * ahead);
        if (!same)
            direction = direction == TrackDirection.REVERSE ? TrackDirection.ORIGINAL : TrackDirection.REVERSE;
        way = target;
        info.switched = true;
        return true;
    }
}
