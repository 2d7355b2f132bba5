// Stand-in for UnityEngine.Component: something attached to a GameObject. Its name is the GameObject's name.
// EngineTick is the hook the host loop calls once per frame (after LateUpdate) on components of active objects
// (Behaviours only if enabled); engine components (Animator, ParticleSystem, AudioSource) advance their clocks there.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetNameCore() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetNameCore(string value)
        {
            if (m_GameObject != null) m_GameObject.name = value; else m_Name = value ?? "";
        }

        internal virtual void EngineTick(float deltaTime, float unscaledDeltaTime) { }

        public T GetComponent<T>() => m_GameObject != null ? m_GameObject.GetComponent<T>() : default;
        public Component GetComponent(Type type) => m_GameObject?.GetComponent(type);
        public T GetComponentInChildren<T>() => m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(false) : default;
        public T GetComponentInChildren<T>(bool includeInactive) =>
            m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default;
        public T[] GetComponentsInChildren<T>() => m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(false) : new T[0];
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0];
        public T GetComponentInParent<T>() => m_GameObject != null ? m_GameObject.GetComponentInParent<T>() : default;
    }
}
