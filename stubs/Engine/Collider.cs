// Stand-ins for UnityEngine.Collider, SphereCollider and BoxCollider: shapes for trigger overlaps and Physics
// queries (see Physics.cs). There is no rigid-body simulation.
// Every collider is a trigger (the game only uses trigger colliders). A sphere's world radius is
// radius * the largest |lossyScale| component; a box is an oriented box (rotation, size * lossyScale). Both are
// centred on their object (center is zero). Colliders take part only while not destroyed and on an active object.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool Live => !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;

        internal virtual bool GetShape(out Shape s) { s = default; return false; }
    }

    public class SphereCollider : Collider
    {
        Vector3 m_Center;
        float m_Radius = 0.5f;

        /// <summary>
        /// Unlike Unity, where SphereCollider.center can be set, this stub gives center no setter,
        /// so it stays zero and the sphere is always centred on its object's origin.
        /// </summary>
        public Vector3 center => m_Center;
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override bool GetShape(out Shape s)
        {
            Transform t = transform;
            Vector3 ls = t.lossyScale;
            float k = Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
            s = new Shape { center = t.TransformPoint(m_Center), radius = Math.Abs(m_Radius) * k };
            s.bound = s.radius;
            return true;
        }
    }

    /// <summary>
    /// Unlike Unity's BoxCollider, which has a settable center, this stub has no center member:
    /// GetShape always centres the box on TransformPoint(Vector3.zero), the object's origin.
    /// </summary>
    public class BoxCollider : Collider
    {
        Vector3 m_Size = Vector3.one;

        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override bool GetShape(out Shape s)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 h = Vector3.Scale(m_Size, t.lossyScale) * 0.5f;
            s = new Shape
            {
                isBox = true,
                center = t.TransformPoint(Vector3.zero),
                half = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)),
                ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward,
            };
            s.bound = s.half.magnitude;
            return true;
        }
    }

    /// <summary>A collider in world space: a sphere (center, radius) or an oriented box (center, axes, half).</summary>
    internal struct Shape
    {
        public bool isBox;
        public Vector3 center, half, ax, ay, az;
        public float radius, bound;

        Vector3 Axis(int i) => i == 0 ? ax : i == 1 ? ay : az;
        float Half(int i) => i == 0 ? half.x : i == 1 ? half.y : half.z;

        public static bool Overlap(in Shape a, in Shape b)
        {
            Vector3 d = b.center - a.center;
            float rr = a.bound + b.bound;
            if (d.sqrMagnitude > rr * rr) return false;
            if (!a.isBox && !b.isBox) return true;
            if (a.isBox && !b.isBox) return SphereBox(b, a);
            if (!a.isBox && b.isBox) return SphereBox(a, b);
            return BoxBox(a, b);
        }

        static bool SphereBox(in Shape s, in Shape b)
        {
            Vector3 d = s.center - b.center;
            float dist2 = 0f;
            for (int i = 0; i < 3; i++)
            {
                float p = Vector3.Dot(d, b.Axis(i)), h = b.Half(i);
                float e = p > h ? p - h : p < -h ? p + h : 0f;
                dist2 += e * e;
            }
            return dist2 <= s.radius * s.radius;
        }

        static bool BoxBox(in Shape a, in Shape b)
        {
            Vector3 t = b.center - a.center;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? a.Axis(i) : i < 6 ? b.Axis(i - 3) : Vector3.Cross(a.Axis((i - 6) / 3), b.Axis((i - 6) % 3));
                if (l.sqrMagnitude < 1e-8f) continue;
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++)
                {
                    ra += a.Half(k) * Math.Abs(Vector3.Dot(a.Axis(k), l));
                    rb += b.Half(k) * Math.Abs(Vector3.Dot(b.Axis(k), l));
                }
                if (Math.Abs(Vector3.Dot(t, l)) > ra + rb + 1e-5f) return false;
            }
            return true;
        }

        /// <summary>Entry point of a ray (dir normalized) within maxDistance; a ray starting inside never hits.</summary>
        public bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = Vector3.zero;
            if (!isBox)
            {
                Vector3 m = origin - center;
                float b = Vector3.Dot(m, dir), c = m.sqrMagnitude - radius * radius;
                if (c <= 0f) return false;
                float disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) return false;
                dist = t;
                normal = (origin + dir * t - center).normalized;
                return true;
            }
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 n = Vector3.zero;
            Vector3 rel = origin - center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Axis(i);
                float o = Vector3.Dot(rel, axis), dd = Vector3.Dot(dir, axis), h = Half(i);
                if (Math.Abs(dd) < 1e-9f)
                {
                    if (Math.Abs(o) > h) return false;
                    continue;
                }
                float t1 = (-h - o) / dd, t2 = (h - o) / dd;
                Vector3 n1 = -axis;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n1 = axis; }
                if (t1 > tmin) { tmin = t1; n = n1; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0f || tmin > maxDistance) return false;
            dist = tmin;
            normal = n;
            return true;
        }
    }
}
