/*
 * Links two splines through TrackPoint children, each recording where an owner's position projects
 * onto a spline. Rearrange registers with TrackControl when one exists and reports the stored
 * parameter for either of its splines. TrackPoint.Create builds or refreshes these points, and
 * CheckPoints tells whether a pair still matches its splines.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Rearrange : MonoBehaviour
{
    public CachedSpline from;
    public CachedSpline to;

    [SerializeField]
    private TrackPoint fromP;

    [SerializeField]
    private TrackPoint toP;

    [Range(0.01f, 10f)]
    public float activationDistance;

    public enum Mode
    {
        Auto,
        FromTo,
        ToFrom
    }
    public Mode mode;
    public bool trackProgress;
    public bool byCarPosition;

    /// <summary>
    /// Returns fromP's parameter for from, toP's for to, and 0 for any other spline. If from and to
    /// are the same spline, fromP is used.
    /// </summary>
    public float Point(CachedSpline f)
    {
        return f == from ? fromP.posP : f == to ? toP.posP : 0f;
    }

    private void Awake()
    {
        TrackControl tc = TrackControl.Instance;
        if (tc)
        {
            tc.Register(this);
        }
    }

    /// <summary>
    /// Clears whichever stored point matches p, so a point held in both slots clears both.
    /// </summary>
    public void OnDisableP(TrackPoint p)
    {
        if (p == fromP)
            fromP = null;
        if (p == toP)
            toP = null;
    }
}

[ExecuteInEditMode]
public class TrackPoint : MonoBehaviour
{
    [SerializeField]
    internal CachedSpline spl;

    [SerializeField]
    internal float posP;

    [SerializeField]
    internal Vector3 pos;

    [SerializeField]
    internal Rearrange owner;

    [SerializeField]
    internal RouteChange route_owner;

    void Start()
    {

    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Yellow marks the point itself and red marks the nearest spline position, which shows how far
    /// the point sits off the spline.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (!spl)
            return;

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.3f);

        Vector3 tg = spl.GetPointOnSpline(transform.position);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(tg, 0.3f);

    }


    public static void Create(ref TrackPoint tp, CachedSpline spl, Rearrange rrange)
    {
        Create(ref tp, spl, rrange.transform);
        tp.owner = rrange;
    }

    public static void Create(ref TrackPoint tp, CachedSpline spl, RouteChange rchange)
    {
        Create(ref tp, spl, rchange.transform);
        tp.route_owner = rchange;
    }
    /// <summary>
    /// Projects the owner's position onto the spline. Only when tp is null is a new GameObject made
    /// at the projected point and parented to the owner; otherwise the existing point is only
    /// updated.
    /// </summary>
    public static void Create(ref TrackPoint tp, CachedSpline spl, Transform owner)
    {
        Vector3 pos, dir;
        float distance;//Never used
        var posP = spl.GetPositionOnSpline(owner.position, out distance, out pos, out dir);
        if (tp == null)
        {
            GameObject gm = new GameObject("trackPoint_" + spl.gameObject.name);
            gm.transform.position = pos;
            tp = gm.AddComponent<TrackPoint>();
            gm.transform.parent = owner;
        }
        tp.spl = spl;
        tp.posP = posP.globalPosition;
        tp.pos = pos;
    }

    /// <summary>
    /// True only when both points exist and each references exactly its expected spline.
    /// </summary>
    public static bool CheckPoints(TrackPoint fromP, CachedSpline from, TrackPoint toP, CachedSpline to)
    {
        bool hasP = fromP != null;
        bool hasT = toP != null;

        bool fromPsame = hasP && object.ReferenceEquals(fromP.spl, from);
        bool toPsame = hasT && object.ReferenceEquals(toP.spl, to);

        return hasP && hasT && fromPsame && toPsame;
    }
}
