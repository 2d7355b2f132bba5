// Stand-in for the Unity player's internals (not a Unity API): the registry of live objects, script message
// dispatch by name, activation (Awake/OnEnable/OnDisable), the Start queue and destruction. Used by the other
// stand-in classes and by EngineHost.
// Messages are found by name at any access level, walking up the class hierarchy (the most-derived declaration
// wins; overrides dispatch virtually, so each message is called once). `Reset` is never a message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy,
            OnTriggerEnter, OnTriggerExit;
        public bool HasTick;

        internal MessageSet(Type t)
        {
            Awake = Find(t, "Awake", false);
            OnEnable = Find(t, "OnEnable", false);
            Start = Find(t, "Start", false);
            Update = Find(t, "Update", false);
            FixedUpdate = Find(t, "FixedUpdate", false);
            LateUpdate = Find(t, "LateUpdate", false);
            OnDisable = Find(t, "OnDisable", false);
            OnDestroy = Find(t, "OnDestroy", false);
            OnTriggerEnter = Find(t, "OnTriggerEnter", true);
            OnTriggerExit = Find(t, "OnTriggerExit", true);
            MethodInfo tick = t.GetMethod("EngineTick", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                null, new[] { typeof(float), typeof(float) }, null);
            HasTick = tick != null && tick.DeclaringType != typeof(Component);
        }

        static MethodInfo Find(Type t, string name, bool colliderArg)
        {
            for (Type k = t; k != null && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (colliderArg ? ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(Collider)) : ps.Length == 0)
                        return m;
                }
            }
            return null;
        }
    }

    internal static class Runtime
    {
        internal static int NextId;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Component> FixedList = new List<Component>();
        internal static readonly List<Component> UpdateList = new List<Component>();
        internal static readonly List<Component> LateList = new List<Component>();
        internal static readonly List<Component> TickList = new List<Component>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Component> PendingStart = new List<Component>();
        internal static readonly List<(Object obj, double at)> PendingDestroy = new List<(Object, double)>();
        static readonly Dictionary<Type, MessageSet> s_Messages = new Dictionary<Type, MessageSet>();
        static readonly object[] s_OneArg = new object[1];

        // ---- scenes ----
        internal static readonly List<SceneData> LoadedScenes = new List<SceneData>();
        internal static readonly Stack<SceneData> Building = new Stack<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
        internal static readonly Dictionary<int, (string name, Action build)> Registered = new Dictionary<int, (string, Action)>();

        internal static SceneData SceneForNewObject()
        {
            if (Building.Count > 0) return Building.Peek();
            if (LoadedScenes.Count == 0) LoadedScenes.Add(new SceneData("Untitled", -1));
            return LoadedScenes[0];
        }

        internal static MessageSet Messages(Type t)
        {
            if (!s_Messages.TryGetValue(t, out MessageSet m)) s_Messages[t] = m = new MessageSet(t);
            return m;
        }

        /// <summary>Calls a message; an exception is reported (and, if requested, rethrown) like Unity logs it.</summary>
        internal static object Send(Component c, MethodInfo m, object arg = null)
        {
            if (m == null) return null;
            try
            {
                if (arg == null) return m.Invoke(c, null);
                return m.Invoke(c, new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                EngineHost.ReportException(e.InnerException ?? e, c, m.Name);
            }
            return null;
        }

        // ---- creation ----
        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            RegisterComponent(c);
            return c;
        }

        internal static void RegisterComponent(Component c)
        {
            Components.Add(c);
            MessageSet ms = Messages(c.GetType());
            if (ms.Start == null) c.m_Started = true;
            if (ms.FixedUpdate != null) FixedList.Add(c);
            if (ms.Update != null) UpdateList.Add(c);
            if (ms.LateUpdate != null) LateList.Add(c);
            if (ms.HasTick) TickList.Add(c);
            if (c is Collider col) Colliders.Add(col);
        }

        internal static bool NeedsRectTransform(Type t)
        {
            for (Type k = t; k != null; k = k.BaseType)
                if (k.Name == "UIBehaviour" && k.Namespace == "UnityEngine.EventSystems") return true;
            return false;
        }

        internal static void EnsureRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform) return;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform ch in rt.m_Children) ch.m_Parent = rt;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            RegisterComponent(rt);
        }

        // ---- activation ----
        /// <summary>The object and its descendants that are active in the hierarchy (pre-order); go must be active.</summary>
        internal static List<GameObject> CollectActive(GameObject go)
        {
            var list = new List<GameObject>();
            CollectActive(go, list);
            return list;
        }

        static void CollectActive(GameObject go, List<GameObject> into)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return;
            into.Add(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) CollectActive(ch.m_GameObject, into);
        }

        internal static void CollectAll(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) CollectAll(ch.m_GameObject, into);
        }

        /// <summary>go just became active in the hierarchy: Awake (first time) and OnEnable on everything below.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in CollectActive(go))
                foreach (Component c in g.m_Components.ToArray())
                    ActivateComponent(c);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed || c.m_GameObject == null || !c.m_GameObject.activeInHierarchy) return;
            MessageSet ms = Messages(c.GetType());
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, ms.Awake);
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            if (c is Behaviour b)
            {
                if (!b.m_Enabled || b.m_Live) return;
                b.m_Live = true;
                Send(c, ms.OnEnable);
            }
            QueueStart(c);
        }

        /// <summary>These objects were active in the hierarchy and no longer are: OnDisable, coroutines stop.</summary>
        internal static void Deactivated(List<GameObject> was)
        {
            foreach (GameObject g in was)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is Behaviour b && b.m_Live)
                    {
                        b.m_Live = false;
                        Send(c, Messages(c.GetType()).OnDisable);
                    }
                    if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
                }
        }

        internal static void QueueStart(Component c)
        {
            if (c.m_Started || c.m_StartQueued) return;
            c.m_StartQueued = true;
            PendingStart.Add(c);
        }

        static bool Alive(Component c) =>
            !c.m_Destroyed && !c.m_PendingDestroy && c.m_GameObject != null && !c.m_GameObject.m_PendingDestroy
            && c.m_GameObject.activeInHierarchy;

        internal static bool ReceivesUpdates(Component c) =>
            c.m_Started && c.m_Awoken && Alive(c) && (!(c is Behaviour b) || b.m_Enabled);

        /// <summary>Start for every queued component that is active and enabled (repeats for components created
        /// by a Start); the others wait until they are.</summary>
        internal static void RunPendingStarts()
        {
            var waiting = new List<Component>();
            for (int round = 0; round < 100 && PendingStart.Count > 0; round++)
            {
                Component[] batch = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (Component c in batch)
                {
                    if (c.m_Destroyed || c.m_Started) { c.m_StartQueued = false; continue; }
                    if (!Alive(c) || (c is Behaviour b && !b.m_Enabled)) { waiting.Add(c); continue; }
                    c.m_StartQueued = false;
                    c.m_Started = true;
                    object r = Send(c, Messages(c.GetType()).Start);
                    if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
            PendingStart.AddRange(waiting);
        }

        internal static void CallAll(List<Component> list, Func<MessageSet, MethodInfo> pick)
        {
            foreach (Component c in list.ToArray())
                if (ReceivesUpdates(c) && (Application.isPlaying || c.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                    Send(c, pick(Messages(c.GetType())));
        }

        internal static void TickAll(float dt, float udt)
        {
            foreach (Component c in TickList.ToArray())
            {
                if (!c.m_Awoken || !Alive(c) || (c is Behaviour b && !b.m_Enabled)) continue;
                try { c.EngineTick(dt, udt); }
                catch (Exception e) { EngineHost.ReportException(e, c, "EngineTick"); }
            }
        }

        /// <summary>Trigger message to every script on the collider's object (disabled scripts too).</summary>
        internal static void SendTrigger(Collider self, Collider other, bool enter)
        {
            // Trigger messages go only to the scripts on this collider's own object. Unity also
            // sends them to the scripts on the object that holds the attached Rigidbody when that
            // is a parent.
            GameObject go = self.m_GameObject;
            if (go == null || go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_Awoken) continue;
                MessageSet ms = Messages(c.GetType());
                Send(c, enter ? ms.OnTriggerEnter : ms.OnTriggerExit, other);
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            if (delay <= 0f)
            {
                obj.m_PendingDestroy = true;
                PendingDestroy.Add((obj, 0));
            }
            else PendingDestroy.Add((obj, Time.s_Time + delay));
        }

        /// <summary>End of frame: destroys what is due.</summary>
        internal static void ProcessDestroys()
        {
            if (PendingDestroy.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < PendingDestroy.Count; i++)
            {
                if (PendingDestroy[i].at <= Time.s_Time + 1e-9)
                {
                    due.Add(PendingDestroy[i].obj);
                    PendingDestroy.RemoveAt(i--);
                }
            }
            foreach (Object o in due) DestroyNow(o);
            Compact();
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivated(CollectActive(go));
                var all = new List<GameObject>();
                CollectAll(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c.m_Awoken && !c.m_Destroyed) Send(c, Messages(c.GetType()).OnDestroy);
                Transform parent = go.m_Transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.m_Transform);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
                    }
                }
                s_NeedCompact = true;
            }
            else if (o is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the Transform of '" + c.name + "' is not allowed; destroy the GameObject.");
                    return;
                }
                if (c is Behaviour b && b.m_Live)
                {
                    b.m_Live = false;
                    Send(c, Messages(c.GetType()).OnDisable);
                }
                if (c.m_Awoken) Send(c, Messages(c.GetType()).OnDestroy);
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
                if (c is MonoBehaviour mb) Coroutines.StopOwner(mb);
                s_NeedCompact = true;
            }
            else o.m_Destroyed = true;
        }

        static bool s_NeedCompact;

        internal static void Compact()
        {
            if (!s_NeedCompact) return;
            s_NeedCompact = false;
            Objects.RemoveAll(g => g.m_Destroyed);
            Components.RemoveAll(c => c.m_Destroyed);
            FixedList.RemoveAll(c => c.m_Destroyed);
            UpdateList.RemoveAll(c => c.m_Destroyed);
            LateList.RemoveAll(c => c.m_Destroyed);
            TickList.RemoveAll(c => c.m_Destroyed);
            Colliders.RemoveAll(c => c.m_Destroyed);
            PendingStart.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (Object.IsNull(go)) return;
            // The mark goes on the root of whatever object is passed, so a child keeps its whole
            // hierarchy across a Single load. Unity instead logs a warning for anything that is
            // not a root object or a component on one.
            go.m_Transform.root.m_GameObject.m_Scene = DontDestroyScene;
        }

        // ---- find ----
        internal static IEnumerable<Object> EnumerateFindable(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject g in Objects.ToArray())
                    if (!g.m_Destroyed && g.activeInHierarchy) yield return g;
                yield break;
            }
            foreach (Component c in Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject != null && c.m_GameObject.activeInHierarchy)
                    yield return c;
        }

        /// <summary>Roots in creation order.</summary>
        internal static List<GameObject> Roots()
        {
            var roots = new List<GameObject>();
            foreach (GameObject g in Objects)
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null) roots.Add(g);
            return roots;
        }

        /// <summary>Forgets every object without running messages (EngineHost.ResetWorld).</summary>
        internal static void ForgetAll()
        {
            foreach (GameObject g in Objects)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
            Objects.Clear(); Components.Clear(); FixedList.Clear(); UpdateList.Clear(); LateList.Clear();
            TickList.Clear(); Colliders.Clear(); PendingStart.Clear(); PendingDestroy.Clear();
            LoadedScenes.Clear(); Building.Clear(); Registered.Clear();
            DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
            s_NeedCompact = false;
        }
    }
}
