// Stand-ins for UnityEngine.Physics (queries and trigger events), Ray and RaycastHit. Only colliders that are
// not destroyed and on active objects count; triggers count for queries too. A layer mask selects
// colliders whose gameObject.layer bit (1 << layer) is set; the default mask is every layer. A ray that starts
// inside a collider does not hit it. RaycastAll is sorted by distance.
// Trigger events (after each FixedUpdate pass): a pair of colliders (all are triggers) on different GameObjects
// gets OnTriggerEnter(other) when it starts overlapping and OnTriggerExit(other) when it stops, sent to
// every script on each of the two objects. A pair also "stops" when one collider is
// deactivated or destroyed; then only the side still active receives OnTriggerExit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        /// <summary>
        /// Internal here, along with origin and direction; in Unity, all three are public.
        /// </summary>
        internal Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        internal Vector3 origin => m_Origin;
        internal Vector3 direction => m_Direction;
        public override string ToString() => "Origin: " + m_Origin + ", Dir: " + m_Direction;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>
        /// This covers every layer here. Unity's default raycast mask leaves out the Ignore Raycast
        /// layer, so colliders on that layer are hit here but not in Unity.
        /// </summary>
        const int DefaultRaycastLayers = -1;
        const int AllLayers = -1;

        static bool InMask(Collider c, int mask) => (mask & (1 << (c.m_GameObject.layer & 31))) != 0;

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int mask, bool firstOnly)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-9f || maxDistance < 0f) return hits;
            Vector3 dir = new Vector3(direction.x / len, direction.y / len, direction.z / len);
            foreach (Collider c in Runtime.Colliders.ToArray())
            {
                if (!c.Live || !InMask(c, mask) || !c.GetShape(out Shape s)) continue;
                if (!s.Raycast(origin, dir, maxDistance, out float d, out Vector3 n)) continue;
                var hit = new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = n };
                if (firstOnly && hits.Count > 0)
                {
                    if (d < hits[0].distance) hits[0] = hit;
                }
                else hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, true);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, maxDistance, layerMask, false).ToArray();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var probe = new Shape { center = position, radius = radius, bound = radius };
            var list = new List<Collider>();
            foreach (Collider c in Runtime.Colliders.ToArray())
                if (c.Live && InMask(c, layerMask) && c.GetShape(out Shape s) && Shape.Overlap(probe, s)) list.Add(c);
            return list.ToArray();
        }

        // ---- trigger events ----
        static readonly List<(Collider a, Collider b)> s_Pairs = new List<(Collider, Collider)>();

        static long Key(Collider a, Collider b)
        {
            int x = Math.Min(a.m_InstanceID, b.m_InstanceID), y = Math.Max(a.m_InstanceID, b.m_InstanceID);
            return ((long)x << 32) | (uint)y;
        }

        /// <summary>One physics step: recompute trigger overlaps and send Enter/Exit.</summary>
        internal static void Step()
        {
            var live = new List<Collider>();
            var shapes = new List<Shape>();
            foreach (Collider c in Runtime.Colliders)
                if (c.Live && c.GetShape(out Shape s)) { live.Add(c); shapes.Add(s); }

            // sweep along x over the bounding spheres, then exact tests; pairs kept in creation order
            var order = new int[live.Count];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (p, q) => (shapes[p].center.x - shapes[p].bound).CompareTo(shapes[q].center.x - shapes[q].bound));
            var found = new List<(int i, int j)>();
            for (int oi = 0; oi < order.Length; oi++)
            {
                int i = order[oi];
                float end = shapes[i].center.x + shapes[i].bound;
                for (int oj = oi + 1; oj < order.Length; oj++)
                {
                    int j = order[oj];
                    if (shapes[j].center.x - shapes[j].bound > end) break;
                    Collider a = live[i], b = live[j];
                    // No Rigidbody is needed here. Unity sends trigger messages only when at least
                    // one of the two colliders has a Rigidbody.
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject)) continue;
                    if (Shape.Overlap(shapes[i], shapes[j])) found.Add(i < j ? (i, j) : (j, i));
                }
            }
            found.Sort((p, q) => p.i != q.i ? p.i.CompareTo(q.i) : p.j.CompareTo(q.j));
            var now = new List<(Collider a, Collider b)>();
            var nowKeys = new HashSet<long>();
            foreach (var (i, j) in found)
            {
                now.Add((live[i], live[j]));
                nowKeys.Add(Key(live[i], live[j]));
            }

            var oldKeys = new HashSet<long>();
            foreach (var p in s_Pairs) oldKeys.Add(Key(p.a, p.b));
            List<(Collider a, Collider b)> old = new List<(Collider, Collider)>(s_Pairs);
            s_Pairs.Clear();
            s_Pairs.AddRange(now);

            foreach (var p in old)
                if (!nowKeys.Contains(Key(p.a, p.b)))
                {
                    Runtime.SendTrigger(p.a, p.b, false);
                    Runtime.SendTrigger(p.b, p.a, false);
                }
            foreach (var p in now)
                if (!oldKeys.Contains(Key(p.a, p.b)))
                {
                    Runtime.SendTrigger(p.a, p.b, true);
                    Runtime.SendTrigger(p.b, p.a, true);
                }
        }

        internal static void Reset() => s_Pairs.Clear();
    }
}
