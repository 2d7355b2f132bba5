// Stand-in for UnityEngine.Transform: local position/rotation/scale plus parent and children. World values are
// composed up the hierarchy (points go through each parent's translate-rotate-scale exactly; rotation is the product
// of rotations; lossyScale the product of scales, i.e. shear from non-uniform scale is ignored).
// SetParent(p) / parent = p keep the world pose; SetParent(p, false) keeps the local values. Reparenting may
// activate or deactivate the object (OnEnable/OnDisable). Rotate and Translate work in local space (degrees).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// World values are worked out on each read by walking up the parent chain; TransformPoint,
    /// InverseTransformPoint and IsChildOf are internal in this stub, while Unity's Transform
    /// exposes them as public methods.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        internal static Quaternion Norm(Quaternion q)
        {
            double n = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
            if (n < 1e-12) return Quaternion.identity; // new Quaternion() (all zero) is taken as identity
            if (System.Math.Abs(n - 1.0) < 1e-6) return q;
            float k = (float)(1.0 / System.Math.Sqrt(n));
            return new Quaternion(q.x * k, q.y * k, q.z * k, q.w * k);
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = Norm(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : Norm(m_Parent.rotation * m_LocalRotation);
            set
            {
                Quaternion q = Norm(value);
                m_LocalRotation = m_Parent == null ? q : Norm(Quaternion.Inverse(m_Parent.rotation) * q);
            }
        }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 localEulerAngles => m_LocalRotation.eulerAngles;

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            q = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => System.Math.Abs(b) < 1e-12f ? 0f : a / b;

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;
        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException in this stub, unlike
        /// Unity, which throws a UnityException for a child index out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        internal bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (!ReferenceEquals(p, null) && p.m_Destroyed) p = null;
            if (ReferenceEquals(p, m_Parent)) return;
            if (!ReferenceEquals(p, null) && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: '" + p.name + "' is a child of '" + name + "'.");
                return;
            }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            List<GameObject> was = wasActive ? Runtime.CollectActive(go) : null;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!ReferenceEquals(m_Parent, null))
            {
                if (ReferenceEquals(p, null)) go.m_Scene = root.m_GameObject.m_Scene; // a detached object stays in its scene
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if (!ReferenceEquals(p, null)) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = ReferenceEquals(p, null) ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive && !nowActive) Runtime.Deactivated(was);
            else if (!wasActive && nowActive) Runtime.Activate(go);
        }

        // ---- motion ----
        public void Rotate(Vector3 eulers) => Rotate(eulers.x, eulers.y, eulers.z);
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        public void Translate(Vector3 translation) => position = position + rotation * translation;
    }
}
