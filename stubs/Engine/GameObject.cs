// Stand-in for UnityEngine.GameObject: a named, layered, tagged node holding components; its Transform is
// always components[0].
// Transform kind: `new GameObject(name)` gets a plain Transform. `new GameObject(name, typeof(RectTransform), ...)`
// gets a RectTransform instead, and `AddComponent<RectTransform>()` (or adding any UnityEngine.EventSystems.UIBehaviour,
// e.g. a UI Text/Image/Button) replaces a plain Transform by a RectTransform in place (same local pose, parent,
// children; the old Transform object is destroyed). GetComponent<RectTransform>() then returns the transform.
// A new object is active, at the scene root, in the scene being built (or the first loaded scene). `tag` defaults
// to "Untagged"; Camera.main looks for "MainCamera". Find(name) returns active objects only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene; // meaningful on root objects; a child belongs to its root's scene
        int m_Layer;

        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components ?? new Type[0], typeof(RectTransform)) >= 0)
        {
            if (components == null) return;
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(string name, bool rect)
        {
            m_Name = name ?? "";
            m_Scene = Runtime.SceneForNewObject();
            Runtime.Objects.Add(this);
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Runtime.RegisterComponent(m_Transform);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;

        public int layer
        {
            get => m_Layer;
            set => m_Layer = value;
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            if (!value)
            {
                List<GameObject> was = activeInHierarchy ? Runtime.CollectActive(this) : null;
                m_ActiveSelf = false;
                if (was != null) Runtime.Deactivated(was);
            }
            else
            {
                m_ActiveSelf = true;
                if (activeInHierarchy) Runtime.Activate(this);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: not a concrete Component type: " + componentType);
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform) || Runtime.NeedsRectTransform(componentType))
            {
                Runtime.EnsureRectTransform(this);
                if (componentType == typeof(RectTransform)) return m_Transform;
            }
            Component c = Runtime.CreateComponent(this, componentType);
            Cloner.ApplySerializedDefaults(c);
            if (activeInHierarchy) Runtime.ActivateComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>Self first (even if inactive), then descendants depth-first, skipping inactive
        /// subtrees unless includeInactive.</summary>
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(this, includeInactive, list, false);
            return list.ToArray();
        }

        static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> into, bool firstOnly)
        {
            foreach (Component c in go.m_Components)
                if (!c.m_Destroyed && c is T t) { into.Add(t); if (firstOnly) return true; }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                GameObject cg = child.m_GameObject;
                if (cg.m_Destroyed || (!includeInactive && !cg.m_ActiveSelf)) continue;
                if (CollectInChildren(cg, includeInactive, into, firstOnly)) return true;
            }
            return false;
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---- find ----
        /// <summary>The first active object (in creation order) with this name, or null.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.Objects.ToArray())
                if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
