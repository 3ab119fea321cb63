using System.Collections.Generic;
using dependency;
using UnityEngine;

/// <summary>Which way something runs along a track spline: with its parameter (FORWARD/ORIGINAL/Direct) or against it.</summary>
public enum TrackDirection
{
    FORWARD = 0,
    REVERSE = 1,
    ORIGINAL = FORWARD,
    Direct = FORWARD,
}

/// <summary>
/// The race distance along the tracks: for every track the place nearest the finish, so a position on a track
/// gives the metres left to the finish and back. directionMul (+1/-1) says whether the race runs with the
/// spline parameter.
/// </summary>
public class TrackProgress : MonoBehaviour
{
    CachedSpline[] tracks = new CachedSpline[0];
    float[] finishAt = new float[0];

    void Awake()
    {
        this.RegisterDependency<TrackProgress>();
    }

    void OnDestroy()
    {
        this.UnregisterDependency<TrackProgress>();
    }

    /// <summary>Finds where every track of the control passes the finish (once, or again when rebuild).</summary>
    public void BuildProgress(Vector3 finish, TrackControl control, bool rebuild)
    {
        if (!rebuild && finishAt.Length == control.tracks.Length)
            return;
        tracks = control.tracks;
        finishAt = new float[tracks.Length];
        for (int i = 0; i < tracks.Length; i++)
            finishAt[i] = tracks[i] ? tracks[i].GetPositionOnSpline(finish).globalPosition : -1f;
    }

    bool Known(int track)
    {
        return track >= 0 && track < finishAt.Length && finishAt[track] >= 0f;
    }

    /// <summary>Metres from the position (0..1 of the track) to the finish in the race direction; below 0 past it.</summary>
    public bool Distance(int track, float position, float directionMul, out float distance)
    {
        distance = 0f;
        if (!Known(track))
            return false;
        distance = (finishAt[track] - position) * tracks[track].Length * Mathf.Sign(directionMul);
        return true;
    }

    /// <summary>The position (0..1 of the track) that lies the given metres before the finish.</summary>
    public bool Position(int track, out float position, float directionMul, float distance)
    {
        position = 0f;
        if (!Known(track) || tracks[track].Length <= 0f)
            return false;
        position = finishAt[track] - distance / tracks[track].Length * Mathf.Sign(directionMul);
        return position >= 0f && position <= 1f;
    }

    /// <summary>Metres from the position to the finish whichever way, and the direction (+1/-1) the finish lies in.</summary>
    public bool DistanceByRange(int track, float position, out float distance, out float direction)
    {
        distance = 0f;
        direction = 1f;
        if (!Known(track))
            return false;
        float d = finishAt[track] - position;
        direction = d < 0f ? -1f : 1f;
        distance = Mathf.Abs(d) * tracks[track].Length;
        return true;
    }
}

/// <summary>The effects a track gives: dust/smoke per surface and sparks on collisions (by impact strength).</summary>
public class TrackEffects : MonoBehaviour
{
    [System.Serializable]
    public class SurfaceEffect
    {
        public TrackControl.TrackSurface surface;
        public GameObject particles;
    }

    [System.Serializable]
    public class CollisionEffect
    {
        /// <summary>Least impact speed (along the contact normal) the effect is for.</summary>
        public float minImpact;
        public GameObject particles;
    }

    public List<SurfaceEffect> surfaces = new List<SurfaceEffect>();
    public List<CollisionEffect> collisions = new List<CollisionEffect>();

    void Awake()
    {
        this.RegisterDependency<TrackEffects>();
    }

    void OnDestroy()
    {
        this.UnregisterDependency<TrackEffects>();
    }

    public SurfaceEffect Get(TrackControl.TrackSurface surface)
    {
        return surfaces.Find(s => s.surface == surface);
    }

    /// <summary>The strongest collision effect the impact reaches, or null below them all.</summary>
    public CollisionEffect Get(CarDragRace car, float impact)
    {
        CollisionEffect best = null;
        foreach (var c in collisions)
            if (Mathf.Abs(impact) >= c.minImpact && (best == null || c.minImpact > best.minImpact))
                best = c;
        return best;
    }
}

/// <summary>The road under the cars: its height and normal at a point, or one fixed height for a flat track.</summary>
public interface IRoadCollision
{
    float GetHeight(Vector3 position, out Vector3 normal);
    /// <summary>True (and the height) when the road is flat at one height.</summary>
    bool FixedHeight(out float height);
    /// <summary>The collision one car uses (its own cache).</summary>
    IRoadCollision Instance();
    /// <summary>Lets the last hit be reused while the car stays over the same spot.</summary>
    void SetCollisionCacheState(bool state);
}

/// <summary>
/// The road collision of a scene: rays cast down onto the road layers (or a fixed height when flat). Each car
/// gets its own instance, which may keep its last hit while caching is on.
/// </summary>
public class RoadCollision : MonoBehaviour, IRoadCollision
{
    public bool flat;
    public float height;
    public string[] roadLayers = { "RoadCollision" };
    public float castFrom = 10f;

    class PerCar : IRoadCollision
    {
        readonly RoadCollision owner;
        bool cache;
        Vector3 lastAt, lastNormal = Vector3.up;
        float lastHeight;
        bool hasLast;

        public PerCar(RoadCollision owner) { this.owner = owner; }

        public float GetHeight(Vector3 position, out Vector3 normal)
        {
            if (cache && hasLast && (new Vector3(position.x - lastAt.x, 0f, position.z - lastAt.z)).sqrMagnitude < 0.01f)
            {
                normal = lastNormal;
                return lastHeight;
            }
            lastHeight = owner.GetHeight(position, out lastNormal);
            lastAt = position;
            hasLast = true;
            normal = lastNormal;
            return lastHeight;
        }

        public bool FixedHeight(out float h) { return owner.FixedHeight(out h); }
        public IRoadCollision Instance() { return owner.Instance(); }
        public void SetCollisionCacheState(bool state) { cache = state; hasLast = false; }
    }

    void Awake()
    {
        DependencyInjectionExt.RegisterDependency<IRoadCollision>(this);
    }

    void OnDestroy()
    {
        DependencyInjectionExt.UnregisterDependency<IRoadCollision>(this);
    }

    public float GetHeight(Vector3 position, out Vector3 normal)
    {
        normal = Vector3.up;
        if (flat)
            return height;
        RaycastHit hit;
        if (Physics.Raycast(position + Vector3.up * castFrom, Vector3.down, out hit, castFrom * 2f, Mask()))
        {
            normal = hit.normal;
            return hit.point.y;
        }
        return height;
    }

    int Mask()
    {
        int mask = 0;
        foreach (var l in roadLayers)
        {
            int i = LayerMask.NameToLayer(l);
            if (i >= 0)
                mask |= 1 << i;
        }
        return mask != 0 ? mask : ~0;
    }

    public bool FixedHeight(out float h)
    {
        h = height;
        return flat;
    }

    public IRoadCollision Instance() { return new PerCar(this); }
    public void SetCollisionCacheState(bool state) { }
}

namespace TrackExt
{
    public static class SplineExt
    {
        /// <summary>Where a world point lies on a spline (into from when given); null without a spline.</summary>
        public static CachedSpline.SplinePosition GetPositionOnSpline(CachedSpline spline, Vector3 point, CachedSpline.SplinePosition from)
        {
            return spline ? spline.GetPositionOnSpline(point, from) : null;
        }
    }
}

/// <summary>
/// One end of a stretch where cars may not change from lane <see cref="from"/> to lane <see cref="to"/>: two
/// markers with the same pair of lanes bound the stretch (TrackControl turns them into a break).
/// </summary>
public class TrackRestrictedZone : MonoBehaviour
{
    public CachedSpline from;
    public CachedSpline to;
}

/// <summary>
/// A piece of road surface: its renderer (whose textures and bounds others read) and its mesh as world-space
/// vertices and triangle indices (shadow receivers are built from them).
/// </summary>
public class RoadCollider : MonoBehaviour
{
    public MeshRenderer meshRenderer;
    public MeshFilter meshFilter;

    void Awake()
    {
        if (!meshRenderer)
            meshRenderer = GetComponent<MeshRenderer>();
        if (!meshFilter)
            meshFilter = GetComponent<MeshFilter>();
    }

    Mesh RoadMesh { get { return meshFilter ? meshFilter.sharedMesh : null; } }

    public Vector3[] vertices
    {
        get
        {
            var mesh = RoadMesh;
            if (mesh == null)
                return new Vector3[0];
            var v = mesh.vertices;
            var toWorld = transform.localToWorldMatrix;
            for (int i = 0; i < v.Length; i++)
                v[i] = toWorld.MultiplyPoint(v[i]);
            return v;
        }
    }

    public int[] triangles { get { var mesh = RoadMesh; return mesh != null ? mesh.triangles : new int[0]; } }
}
