// Stands in for the engine's physics: ray casts against box and sphere colliders, and trigger
// messages from overlap tests each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct ContactPoint
    {
        public Collider otherCollider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    /// <summary>What OnCollisionEnter receives. No collision messages are sent: the engine sends
    /// them only where a rigid body takes part, and the game has none.</summary>
    public class Collision
    {
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public static class Physics
    {
        // the pairs (by instance ids, lower first) that overlapped at the last step
        static Dictionary<(int, int), (Collider, Collider)> _touching = new Dictionary<(int, int), (Collider, Collider)>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() { Engine.FixedStep += Step; }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.Components)
                    if (c is Collider col && col.Live) list.Add(col);
            }
            return list;
        }

        /// <summary>The nearest collider along the ray within maxDistance whose object's layer is in
        /// the mask; triggers are hit too.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                if (!c.Hit(ray, out d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return hitInfo.collider != null;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
                return Vector3.Distance(sa.WorldCenter, sb.WorldCenter) <= sa.WorldRadius + sb.WorldRadius;
            if (a is BoxCollider ba && b is SphereCollider s1) return Vector3.Distance(ba.ClosestPoint(s1.WorldCenter), s1.WorldCenter) <= s1.WorldRadius;
            if (b is BoxCollider bb && a is SphereCollider s2) return Vector3.Distance(bb.ClosestPoint(s2.WorldCenter), s2.WorldCenter) <= s2.WorldRadius;
            return a.bounds.Intersects(b.bounds);
        }

        static void Step()
        {
            var cols = LiveColliders();
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Overlap(a, b)) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) { var t = a; a = b; b = t; }
                    now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
                }
            var messages = new List<(string, Collider, Collider)>();
            foreach (var p in now)
                messages.Add((_touching.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter", p.Value.Item1, p.Value.Item2));
            // a pair that stopped overlapping while both stay live leaves; a collider that was
            // disabled, deactivated or destroyed sends nothing, as in the engine
            foreach (var p in _touching)
                if (!now.ContainsKey(p.Key) && p.Value.Item1.Live && p.Value.Item2.Live)
                    messages.Add(("OnTriggerExit", p.Value.Item1, p.Value.Item2));
            _touching = now;
            foreach (var (message, a, b) in messages)
            {
                SendTo(a, message, b);
                SendTo(b, message, a);
            }
        }

        static void SendTo(Collider self, string message, Collider other)
        {
            if (self.IsDestroyed) return;
            foreach (var c in self.gameObject.Components.ToArray())
                if (c is MonoBehaviour && !c.IsDestroyed) Engine.Send(c, message, other, true);
        }
    }
}
