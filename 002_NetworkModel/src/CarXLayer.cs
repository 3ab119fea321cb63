using UnityEngine;

namespace carx_layer
{
    /// <summary>
    /// The wheels' ray tracer on a shaped road: a ray meets the road at the height the road collision gives under
    /// its origin. Every hit is noted on the car (srpoints, and minHeight = the least distance to the road this step).
    /// </summary>
    public class RayTracerWithCollision : CarX.IRayTracer
    {
        readonly IRoadCollision road;
        readonly CarDragRace car;

        public RayTracerWithCollision(IRoadCollision road, CarDragRace car)
        {
            this.road = road;
            this.car = car;
        }

        public bool Trace(Vector3 origin, Vector3 direction, float length, out Vector3 hitPoint)
        {
            Vector3 normal;
            float h = road.GetHeight(origin, out normal);
            if (car)
                car.minHeight = Mathf.Min(car.minHeight, Mathf.Max(0f, origin.y - h));
            if (!FastRayTracer.Hit(origin, direction, length, h, out hitPoint))
                return false;
            if (car)
                car.srpoints.Add(hitPoint);
            return true;
        }
    }

    /// <summary>The wheels' ray tracer on a flat road at one height.</summary>
    public class FastRayTracer : CarX.IRayTracer
    {
        readonly float height;

        public FastRayTracer(float height)
        {
            this.height = height;
        }

        /// <summary>Where a ray from origin along direction crosses the plane y = h within length.</summary>
        internal static bool Hit(Vector3 origin, Vector3 direction, float length, float h, out Vector3 hitPoint)
        {
            hitPoint = origin;
            if (direction.y >= -1e-6f)
                return false;
            float t = (origin.y - h) / -direction.y;
            if (t < 0f || t > length)
                return false;
            hitPoint = origin + direction * t;
            return true;
        }

        public bool Trace(Vector3 origin, Vector3 direction, float length, out Vector3 hitPoint)
        {
            return Hit(origin, direction, length, height, out hitPoint);
        }
    }
}
