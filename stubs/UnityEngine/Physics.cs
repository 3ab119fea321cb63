// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, ray queries and a plain physics step. Forces
// change a body's velocities at once; each fixed step (Physics.Simulate) moves the non-kinematic bodies by their
// velocities and gravity, tests the box and sphere colliders for overlap, pushes the bodies out of what they hit and
// sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionZ = 8, FreezeRotationZ = 64
    }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None }
    public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2 }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>World-space box around the collider's shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>Ray against this collider alone; hits only if it is enabled and active.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            return Intersect(ray, maxDistance, out hitInfo);
        }
        internal virtual bool Intersect(Ray ray, float maxDistance, out RaycastHit hit) { hit = default; return false; }
        /// <summary>The shape in world space: a box (centre, axes, half sizes) or, with no axes, a sphere of the radius.</summary>
        internal virtual void Shape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float radius)
        {
            c = transform.position; axes = null; half = Vector3.zero; radius = 0f;
        }
        internal bool Hit(Ray ray, float dist, Vector3 normal, out RaycastHit hit)
        {
            hit = new RaycastHit { collider = this, distance = dist, point = ray.origin + ray.direction * dist, normal = normal };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix; Vector3 e = size * 0.5f;
                var b = new Bounds(m.MultiplyPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
        internal override void Shape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float radius)
        {
            var r = transform.rotation; var s = transform.lossyScale;
            c = transform.TransformPoint(center); radius = 0f;
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
        }
        // Slab test in the box's local space, then back to world distance.
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint(ray.origin) - center, d = w2l.MultiplyVector(ray.direction);
            Vector3 e = size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(d[a]) < 1e-9f) { if (o[a] < -e[a] || o[a] > e[a]) return false; continue; }
                float t1 = (-e[a] - o[a]) / d[a], t2 = (e[a] - o[a]) / d[a];
                float s = -1f;
                if (t1 > t2) { var t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = a; sign = s; }
                tmax = Math.Min(tmax, t2);
            }
            if (tmax < Math.Max(tmin, 0f) || axis < 0 && tmin > 0) return false;
            float tl = tmin >= 0 ? tmin : 0f;
            var l2w = transform.localToWorldMatrix;
            Vector3 pw = l2w.MultiplyPoint(o + center + d * tl);
            float dist = (pw - ray.origin).magnitude;
            if (dist > maxDistance) return false;
            var n = Vector3.zero; if (axis >= 0) n[axis] = sign;
            return Hit(ray, dist, tmin >= 0 ? l2w.MultiplyVector(n).normalized : -ray.direction, out hit);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        Vector3 WorldCenter => transform.TransformPoint(center);
        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius));
        internal override void Shape(out Vector3 c, out Vector3[] axes, out Vector3 half, out float r)
        {
            c = WorldCenter; axes = null; half = Vector3.zero; r = WorldRadius;
        }
        internal override bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Vector3 c = WorldCenter, oc = ray.origin - c; float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) t = q <= 0 ? 0 : -1;
            if (t < 0 || t > maxDistance) return false;
            var p = ray.origin + ray.direction * t;
            return Hit(ray, t, q <= 0 ? -ray.direction : (p - c).normalized, out hit);
        }
    }

    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity;
        bool m_Sleeping;
        public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
        float m_Mass = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 velocity { get => m_Velocity; set { m_Velocity = Constrain(value, 0); m_Sleeping = false; } }
        public Vector3 angularVelocity { get => m_AngularVelocity; set { m_AngularVelocity = Constrain(value, 3); m_Sleeping = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        Vector3 worldCenterOfMass => transform.position;

        // Frozen axes (bit 1 << (shift + axis + 1)) keep no velocity.
        Vector3 Constrain(Vector3 v, int shift)
        {
            for (int a = 0; a < 3; a++) if (((int)constraints & (1 << (shift + a + 1))) != 0) v[a] = 0;
            return v;
        }
        Vector3 Delta(Vector3 f, ForceMode mode, float perMass)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / perMass);
                case ForceMode.Impulse: return f / perMass;
                default: return f;
            }
        }

        /// <summary>A sleeping body is at rest and left out of the step until it is woken, pushed or given a velocity.</summary>
        public void Sleep() { m_Velocity = m_AngularVelocity = Vector3.zero; m_Sleeping = true; }
        public void WakeUp() { m_Sleeping = false; }
        internal bool Dynamic => !isKinematic && !m_Destroyed && gameObject.activeInHierarchy;

        /// <summary>One step of a free body: gravity and drag change its velocities (spin held to Unity's 7 rad/s),
        /// which then move and turn it.</summary>
        internal void Step(float dt)
        {
            if (!Dynamic || m_Sleeping) return;
            velocity = (m_Velocity + (useGravity ? Physics.gravity * dt : Vector3.zero)) * Math.Max(0f, 1f - drag * dt);
            var w = m_AngularVelocity * Math.Max(0f, 1f - angularDrag * dt);
            angularVelocity = w.magnitude > 7f ? w.normalized * 7f : w;
            transform.position += m_Velocity * dt;
            float turn = m_AngularVelocity.magnitude * dt;
            if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn * Mathf.Rad2Deg, m_AngularVelocity) * transform.rotation;
        }

        /// <summary>Applies at once what a physics step would: the velocity change for this force (forces over one fixed step).
        /// Kinematic bodies are moved by the code only, so forces do nothing to them.</summary>
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity = m_Velocity + Delta(force, mode, mass); }
        /// <summary>Torque with the body's inertia taken as its mass about every axis.</summary>
        public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity = m_AngularVelocity + Delta(torque, mode, mass); }
        public void AddRelativeTorque(Vector3 torque) => AddRelativeTorque(torque, ForceMode.Force);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => AddTorque(transform.TransformDirection(torque), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForceAtPosition(force, position, ForceMode.Force);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        /// <summary>Push away from the explosion, falling off linearly to nothing at the radius (radius 0: no falloff);
        /// the upwards modifier lowers the apparent centre of the explosion.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) =>
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var center = worldCenterOfMass;
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var dir = center - from; float dist = (center - explosionPosition).magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce(dir.normalized * (explosionForce * k), mode);
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    /// <summary>What a collision message is given: the other collider, the velocity of this body less the other's, the
    /// contact points with their normals pointing from the other collider to this one.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        /// <summary>Texture coordinates come from mesh colliders only; box and sphere hits give zero.</summary>
        public Vector2 textureCoord { get; internal set; }
        public Vector2 textureCoord2 { get; internal set; }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        /// <summary>The pairs of colliders touching after the last step; the value is true for a trigger pair.</summary>
        static Dictionary<(Collider, Collider), bool> s_Touching = new Dictionary<(Collider, Collider), bool>();

        internal static void Forget() => s_Touching.Clear();

        /// <summary>One fixed step (the player loop calls it after the scripts' FixedUpdate): the bodies move, the pairs of
        /// colliders that overlap are found (a trigger pair needs a rigidbody on one side, a collision pair a non-kinematic
        /// one), the bodies are pushed out of each other and lose the speed they had into each other, then OnTrigger and
        /// OnCollision Enter/Stay/Exit go to the scripts on each collider's object and on its rigidbody's object.</summary>
        internal static void Simulate(float dt)
        {
            foreach (var b in Object.FindObjectsOfType<Rigidbody>()) b.Step(dt);
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            var touching = new Dictionary<(Collider, Collider), bool>();
            var messages = new List<Action>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (ra == rb || (trigger ? ra == null && rb == null : !(ra != null && ra.Dynamic) && !(rb != null && rb.Dynamic))) continue;
                    if (!Near(a.bounds, b.bounds)) continue;
                    Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                    if (!Contact.Touch(a, b, (va - vb) * dt, out var n, out var depth, out var points)) continue;
                    var key = (a, b);
                    touching[key] = trigger;
                    string phase = s_Touching.ContainsKey(key) ? "Stay" : "Enter";
                    if (trigger)
                    {
                        messages.Add(() => { Send(a, "OnTrigger" + phase, b); Send(b, "OnTrigger" + phase, a); });
                        continue;
                    }
                    Push(ra, rb, n, depth);
                    var pa = points.Select(p => new ContactPoint { point = p, normal = n, otherCollider = b }).ToArray();
                    var pb = points.Select(p => new ContactPoint { point = p, normal = -n, otherCollider = a }).ToArray();
                    messages.Add(() =>
                    {
                        Send(a, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = va - vb, contacts = pa });
                        Send(b, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = vb - va, contacts = pb });
                    });
                }
            // A pair that stopped touching exits; one whose collider was disabled, deactivated or destroyed just ends, as in Unity.
            foreach (var left in s_Touching.Where(p => !touching.ContainsKey(p.Key)).ToList())
            {
                Collider a = left.Key.Item1, b = left.Key.Item2;
                if (!Present(a) || !Present(b)) continue;
                messages.Add(left.Value ? (Action)(() => { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); })
                    : () => { Send(a, "OnCollisionExit", new Collision { collider = b }); Send(b, "OnCollisionExit", new Collision { collider = a }); });
            }
            s_Touching = touching;
            foreach (var m in messages) m();
        }

        static bool Present(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;
        static bool Near(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        /// <summary>Pushes the non-kinematic bodies apart by the depth (the lighter one further) and takes away the speed
        /// they had into each other (no bounce).</summary>
        static void Push(Rigidbody ra, Rigidbody rb, Vector3 n, float depth)
        {
            float ia = ra != null && ra.Dynamic ? 1f / ra.mass : 0f, ib = rb != null && rb.Dynamic ? 1f / rb.mass : 0f;
            if (ia > 0f) ra.transform.position += n * (depth * ia / (ia + ib));
            if (ib > 0f) rb.transform.position -= n * (depth * ib / (ia + ib));
            float closing = Vector3.Dot((ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero), n);
            if (closing >= 0f) return;
            if (ia > 0f) ra.velocity -= n * (closing * ia / (ia + ib));
            if (ib > 0f) rb.velocity += n * (closing * ib / (ia + ib));
        }

        /// <summary>Sends a message to the scripts on the collider's object and on its rigidbody's object (disabled ones too).</summary>
        static void Send(Collider c, string message, object arg)
        {
            if (!c) return;
            var body = c.attachedRigidbody;
            foreach (var go in body != null && body.gameObject != c.gameObject ? new[] { c.gameObject, body.gameObject } : new[] { c.gameObject })
                if (go) foreach (var mb in go.GetComponents<MonoBehaviour>()) if (!mb.m_Destroyed) Messages.InvokeWith(mb, message, arg);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits.OrderBy(h => h.distance).First() : default;
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => RaycastAll(origin, direction, maxDistance, DefaultRaycastLayers);
        /// <summary>Every enabled, active collider in the loaded scenes that the ray meets within maxDistance.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            if (direction.sqrMagnitude < 1e-12f) return new RaycastHit[0];
            var ray = new Ray(origin, direction.normalized);
            var result = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, maxDistance, out var hit)) result.Add(hit);
            }
            return result.ToArray();
        }
    }
}

namespace UnityEngine
{
    /// <summary>Overlap of two colliders' shapes (boxes by separating axes, spheres by distance).</summary>
    static class Contact
    {
        /// <summary>True when the shapes overlap: the normal from b towards a, how deep they are into each other and where
        /// they touch. Of two boxes, the normal is the axis that kept them apart longest during the motion of a relative to
        /// b in this step (so a fast hit is met on the face it came through), else the axis of least overlap.</summary>
        internal static bool Touch(Collider a, Collider b, Vector3 motion, out Vector3 n, out float depth, out List<Vector3> points)
        {
            a.Shape(out var ca, out var xa, out var ha, out var ra);
            b.Shape(out var cb, out var xb, out var hb, out var rb);
            points = new List<Vector3>();
            if (xa == null && xb == null)
            {
                var d = ca - cb; float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector3.up; depth = ra + rb - dist;
                points.Add(cb + n * rb);
                return depth > 0f;
            }
            if (xa == null || xb == null)
            {
                bool boxIsA = xb == null;
                bool hit = BoxSphere(boxIsA ? ca : cb, boxIsA ? xa : xb, boxIsA ? ha : hb, boxIsA ? cb : ca, boxIsA ? rb : ra, out n, out depth, out var p);
                if (boxIsA) n = -n;
                points.Add(p);
                return hit;
            }
            n = Vector3.zero; depth = 0f;
            var axes = new List<Vector3>(xa); axes.AddRange(xb);
            foreach (var u in xa) foreach (var v in xb) { var c = Vector3.Cross(u, v); if (c.sqrMagnitude > 1e-6f) axes.Add(c.normalized); }
            float least = float.MaxValue, entered = float.MinValue;
            Vector3 leastAxis = Vector3.up, enterAxis = Vector3.up; float enterDepth = 0f;
            for (int k = 0; k < axes.Count; k++)
            {
                var l = axes[k];
                float along = Vector3.Dot(cb - ca, l);
                float o = Radius(xa, ha, l) + Radius(xb, hb, l) - Math.Abs(along);
                if (o <= 0f) return false;
                var toB = along >= 0f ? l : -l;
                float approach = Vector3.Dot(motion, toB);
                if (approach > o && 1f - o / approach > entered) { entered = 1f - o / approach; enterAxis = toB; enterDepth = o; }
                if (k < 6 ? o < least : o < least * 0.95f) { least = o; leastAxis = toB; }
            }
            bool came = entered > float.MinValue;
            n = -(came ? enterAxis : leastAxis); depth = came ? enterDepth : least;
            foreach (var p in Corners(ca, xa, ha)) if (Inside(p, cb, xb, hb)) points.Add(p);
            foreach (var p in Corners(cb, xb, hb)) if (Inside(p, ca, xa, ha)) points.Add(p);
            if (points.Count == 0) points.Add((Support(ca, xa, ha, -n) + Support(cb, xb, hb, n)) * 0.5f);
            return true;
        }

        static float Radius(Vector3[] axes, Vector3 half, Vector3 l) =>
            half.x * Math.Abs(Vector3.Dot(axes[0], l)) + half.y * Math.Abs(Vector3.Dot(axes[1], l)) + half.z * Math.Abs(Vector3.Dot(axes[2], l));
        static Vector3 Support(Vector3 c, Vector3[] axes, Vector3 half, Vector3 dir)
        {
            for (int i = 0; i < 3; i++) c += axes[i] * (half[i] * Math.Sign(Vector3.Dot(axes[i], dir)));
            return c;
        }
        static IEnumerable<Vector3> Corners(Vector3 c, Vector3[] axes, Vector3 half)
        {
            for (int i = 0; i < 8; i++)
                yield return c + axes[0] * ((i & 1) == 0 ? -half.x : half.x) + axes[1] * ((i & 2) == 0 ? -half.y : half.y) + axes[2] * ((i & 4) == 0 ? -half.z : half.z);
        }
        static bool Inside(Vector3 p, Vector3 c, Vector3[] axes, Vector3 half)
        {
            for (int i = 0; i < 3; i++) if (Math.Abs(Vector3.Dot(p - c, axes[i])) > half[i] + 1e-4f) return false;
            return true;
        }
        /// <summary>Box against sphere: the normal from the box towards the sphere's centre, from the box's nearest point
        /// (or its nearest face when the centre is inside).</summary>
        static bool BoxSphere(Vector3 c, Vector3[] axes, Vector3 half, Vector3 s, float r, out Vector3 n, out float depth, out Vector3 point)
        {
            point = c; int face = 0; float room = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float d = Vector3.Dot(s - c, axes[i]);
                point += axes[i] * Mathf.Clamp(d, -half[i], half[i]);
                if (half[i] - Math.Abs(d) < room) { room = half[i] - Math.Abs(d); face = i; }
            }
            var off = s - point; float dist = off.magnitude;
            if (dist > 1e-6f) { n = off / dist; depth = r - dist; return depth > 0f; }
            n = axes[face] * Math.Sign(Vector3.Dot(s - c, axes[face]) + 1e-9f); depth = r + room; point = s;
            return true;
        }
    }
}
