// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies and ray queries. There is no simulation step:
// forces change a body's velocities at once, and rays are tested against the box and sphere colliders in the scene.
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
        public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
        float m_Mass = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = Constrain(value, 0); }
        public Vector3 angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = Constrain(value, 3); }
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

        /// <summary>A sleeping body is at rest; there is no simulation to exclude it from.</summary>
        public void Sleep() { m_Velocity = m_AngularVelocity = Vector3.zero; }
        public void WakeUp() { }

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

    /// <summary>What a collision callback is given; made only by whoever reports a contact (no simulation here).</summary>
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
