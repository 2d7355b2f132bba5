// Stand-ins for UnityEngine.Behaviour (a component that can be enabled/disabled) and UnityEngine.MonoBehaviour
// (a script: receives messages by name, owns coroutines). enabled=false stops Update/FixedUpdate/LateUpdate for
// that component and runs OnDisable; enabled=true runs OnEnable (and Start later if it never ran). Coroutines keep
// running while disabled; they stop when the owner's object is deactivated or the owner is destroyed.
using System.Collections;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Live; // OnEnable ran and OnDisable has not run since

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || !m_Awoken || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
                if (value && !m_Live)
                {
                    m_Live = true;
                    Runtime.Send(this, Runtime.Messages(GetType()).OnEnable);
                    Runtime.QueueStart(this);
                }
                else if (!value && m_Live)
                {
                    m_Live = false;
                    Runtime.Send(this, Runtime.Messages(GetType()).OnDisable);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now; the owner is this behaviour.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
    }
}
