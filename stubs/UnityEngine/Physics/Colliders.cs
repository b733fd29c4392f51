// Stands in for the engine's colliders: box and sphere shapes in world space, for ray and overlap tests.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }

        internal bool Live { get { return !IsDestroyed && enabled && gameObject.activeInHierarchy; } }

        /// <summary>The distance along the ray (direction normalized) where it enters the shape;
        /// a ray starting inside misses, as the engine's does.</summary>
        internal abstract bool Hit(Ray ray, out float distance);

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        internal Vector3 HalfSize { get { return Abs(Vector3.Scale(transform.lossyScale, size)) * 0.5f; } }

        /// <summary>
        /// This stub computes the box even when the collider is disabled or its object is inactive;
        /// Unity returns an empty bounding box in those cases.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var r = transform.rotation;
                var h = HalfSize;
                var ext = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
                return new Bounds(WorldCenter, ext * 2f);
            }
        }

        /// <summary>The point of the (rotated) box nearest to p.</summary>
        internal Vector3 ClosestPoint(Vector3 p)
        {
            var r = transform.rotation;
            var c = WorldCenter;
            var h = HalfSize;
            var l = Quaternion.Inverse(r) * (p - c);
            l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return c + r * l;
        }

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0f;
            var inv = Quaternion.Inverse(transform.rotation);
            var o = inv * (ray.origin - WorldCenter);
            var d = inv * ray.direction;
            var h = HalfSize;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            distance = near;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal float WorldRadius
        {
            get { var s = Abs(transform.lossyScale); return radius * Math.Max(s.x, Math.Max(s.y, s.z)); }
        }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f)); } }

        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0f;
            var oc = ray.origin - WorldCenter;
            float r = WorldRadius;
            float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - r * r;
            if (c <= 0f || b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }
}
