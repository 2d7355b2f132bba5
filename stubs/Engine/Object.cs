// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares == null
// (==, != and the implicit bool). Instantiate deep-copies (see Cloner.cs); Destroy takes effect at the end of the
// frame (EngineHost.RunFrame); DontDestroyOnLoad marks the object's root; the Find* methods search components
// on active GameObjects (disabled components included), in creation order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal int m_InstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_PendingDestroy;

        public Object() { m_InstanceID = ++Runtime.NextId; }

        public string name
        {
            get => GetNameCore();
            set => SetNameCore(value);
        }

        internal virtual string GetNameCore() => m_Name;
        internal virtual void SetNameCore(string value) { m_Name = value ?? ""; }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return false;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        // Reference identity (a destroyed object also equals null), so List.Remove/Contains stay exact.
        public override bool Equals(object other) => other == null ? m_Destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        // ---- Destroy ----
        /// <summary>Destroys at the end of the current (or next) frame: OnDisable, OnDestroy, then == null.</summary>
        public static void Destroy(Object obj) => Runtime.ScheduleDestroy(obj, 0f);
        public static void DontDestroyOnLoad(Object target) => Runtime.DontDestroyOnLoad(target);

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Runtime.EnumerateFindable(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Runtime.EnumerateFindable(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }
}
