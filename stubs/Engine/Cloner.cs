// Stand-in for Unity's object serialization as far as the scripts see it: Instantiate's deep copy and the
// serialized defaults of a fresh component (not a Unity API).
// Which fields: for script classes (outside this assembly) the fields Unity serializes: public or [SerializeField],
// not static/const/readonly/[NonSerialized], of a serializable kind (primitive, enum, string, struct,
// UnityEngine.Object, [Serializable] class, engine class such as AnimationCurve/UnityEvent, or an array/List of
// these). Other fields (private state, delegates, dictionaries, interfaces) keep their constructor defaults.
// For engine classes (this assembly) every instance field is copied.
// How: value types and strings as they are; UnityEngine.Object references that point into the copied hierarchy
// are remapped to the copy, others kept; arrays and Lists are copied element by element; [Serializable] and engine
// classes are copied field by field (same rules); delegates are re-bound to the copy when their target is inside
// the hierarchy; dictionaries of engine classes are copied entry by entry, sets shallowly; anything else is shared.
// Serialized defaults (AddComponent): null serialized fields become "" (string), empty arrays/Lists, a new
// instance ([Serializable] classes, AnimationCurve, other engine classes with a parameterless constructor).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // reads the [Serializable]/[NonSerialized] flags, as Unity does

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_PlainStruct = new Dictionary<Type, bool>();
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsBookkeeping(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(object)
            || t == typeof(ValueType);

        static bool IsEngine(Type t) => t.Assembly == s_Engine;

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !t.IsArray && t != typeof(string)
            && (IsEngine(t) || ((t.Attributes & TypeAttributes.Serializable) != 0
                                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal)));

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Is a field of this type serialized by Unity (for script classes)?</summary>
        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return !t.IsGenericType || IsEngine(t);
            // A jagged array or a List of arrays or Lists is accepted here, because only the outer
            // rank and then the element type are checked; Unity does not serialize such nested
            // collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (IsList(t)) return SerializableType(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        /// <summary>The fields copied for objects of this type (see the header).</summary>
        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type k = type; k != null && !IsBookkeeping(k); k = k.BaseType)
            {
                bool engine = IsEngine(k);
                foreach (FieldInfo f in k.GetFields(Inst))
                {
                    if (f.IsLiteral || f.IsStatic) continue;
                    if (engine) { list.Add(f); continue; }
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!SerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            FieldInfo[] arr = list.ToArray();
            s_Fields[type] = arr;
            return arr;
        }

        static bool PlainStruct(Type t)
        {
            if (s_PlainStruct.TryGetValue(t, out bool plain)) return plain;
            s_PlainStruct[t] = true; // guards recursion
            plain = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if (ft.IsPrimitive || ft.IsEnum || ft.IsPointer) continue;
                if (ft.IsValueType && PlainStruct(ft)) continue;
                plain = false;
                break;
            }
            s_PlainStruct[t] = plain;
            return plain;
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null) return CopyPlainObject(original);

            var ctx = new Context();
            GameObject copy = ctx.Shell(srcGo);
            foreach (var pair in ctx.Components) ctx.CopyFields(pair.Key, pair.Value);
            copy.m_Name = srcGo.m_Name + "(Clone)";

            Transform st = srcGo.m_Transform, ct = copy.m_Transform;
            if (!ReferenceEquals(parent, null) && !parent.m_Destroyed)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
                if (worldSpace)
                {
                    ct.position = st.position;
                    ct.rotation = st.rotation;
                }
            }
            else
            {
                ct.m_LocalPosition = st.position;
                ct.m_LocalRotation = st.rotation;
            }
            if (pos.HasValue) ct.position = pos.Value;
            if (rot.HasValue) ct.rotation = rot.Value;

            if (copy.activeInHierarchy) Runtime.Activate(copy);
            return (Object)ctx.Map(original);
        }

        static Object CopyPlainObject(Object original)
        {
            Object copy = original.ShallowCopy();
            copy.m_InstanceID = ++Runtime.NextId;
            copy.m_Destroyed = false;
            copy.m_PendingDestroy = false;
            var ctx = new Context();
            ctx.Copied[original] = copy;
            foreach (FieldInfo f in Fields(original.GetType())) f.SetValue(copy, ctx.CopyValue(f.GetValue(original), true));
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }

        sealed class Context
        {
            public readonly Dictionary<object, object> Copied = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            public readonly List<KeyValuePair<Component, Component>> Components = new List<KeyValuePair<Component, Component>>();

            public object Map(object o) => o != null && Copied.TryGetValue(o, out object m) ? m : o;

            /// <summary>Creates the copy's objects, transforms and (not yet filled) components, without messages.</summary>
            public GameObject Shell(GameObject src)
            {
                Transform st = src.m_Transform;
                var go = new GameObject(src.m_Name, st is RectTransform);
                go.m_ActiveSelf = src.m_ActiveSelf;
                go.layer = src.layer;
                go.tag = src.tag;
                Transform t = go.m_Transform;
                t.m_LocalPosition = st.m_LocalPosition;
                t.m_LocalRotation = st.m_LocalRotation;
                t.m_LocalScale = st.m_LocalScale;
                if (st is RectTransform srt) ((RectTransform)t).CopyRectFrom(srt);
                Copied[src] = go;
                Copied[st] = t;
                foreach (Component c in src.m_Components)
                {
                    if (c.m_Destroyed || c is Transform) continue;
                    Component nc = Runtime.CreateComponent(go, c.GetType());
                    if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                    Copied[c] = nc;
                    Components.Add(new KeyValuePair<Component, Component>(c, nc));
                }
                foreach (Transform ch in st.m_Children)
                {
                    if (ch.m_GameObject.m_Destroyed) continue;
                    GameObject cc = Shell(ch.m_GameObject);
                    cc.m_Transform.m_Parent = t;
                    t.m_Children.Add(cc.m_Transform);
                    cc.m_Scene = null;
                }
                return go;
            }

            public void CopyFields(object src, object dst)
            {
                foreach (FieldInfo f in Fields(src.GetType()))
                    f.SetValue(dst, CopyValue(f.GetValue(src), IsEngine(f.DeclaringType)));
            }

            public object CopyValue(object v, bool engine)
            {
                // A null field stays null in the copy; Unity's own serialization round trip gives
                // "" for a null string, an empty array or List, and a new instance for a null
                // [Serializable] class field.
                if (v == null) return null;
                Type t = v.GetType();
                if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
                if (v is Object o) return Map(o);
                if (v is Delegate d) return Rebind(d);
                if (t.IsValueType)
                {
                    if (PlainStruct(t)) return v;
                    object box = RuntimeHelpers.GetObjectValue(v); // v is already a fresh box from GetValue
                    foreach (FieldInfo f in Fields(t)) f.SetValue(box, CopyValue(f.GetValue(box), IsEngine(f.DeclaringType)));
                    return box;
                }
                if (Copied.TryGetValue(v, out object done)) return done;
                if (t.IsArray)
                {
                    var a = (Array)v;
                    if (a.Rank != 1) return a.Clone();
                    Type et = t.GetElementType();
                    if (et.IsPrimitive || et.IsEnum || et == typeof(string) || (et.IsValueType && PlainStruct(et)))
                        return Copied[v] = a.Clone();
                    Array na = Array.CreateInstance(et, a.Length);
                    Copied[v] = na;
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), engine), i);
                    return na;
                }
                if (IsList(t))
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    Copied[v] = nl;
                    foreach (object e in (IList)v) nl.Add(CopyValue(e, engine));
                    return nl;
                }
                if (IsSerializableClass(t))
                {
                    object n = New(t);
                    // The copy is recorded before its fields are filled, so every later reference
                    // to the same source instance reuses it and shared references survive the
                    // copy. Unity serializes plain [Serializable] classes inline, by value, so
                    // after its Instantiate two fields that shared one instance hold two separate
                    // ones.
                    Copied[v] = n;
                    CopyFields(v, n);
                    return n;
                }
                if (engine && v is IDictionary dict && t.IsGenericType)
                {
                    try
                    {
                        object comparer = t.GetProperty("Comparer")?.GetValue(v);
                        var nd = (IDictionary)(comparer != null ? Activator.CreateInstance(t, comparer) : Activator.CreateInstance(t));
                        Copied[v] = nd;
                        foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, true)] = CopyValue(e.Value, true);
                        return nd;
                    }
                    catch (Exception) { }
                }
                if (engine && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>))
                {
                    try { return Copied[v] = Activator.CreateInstance(t, v, t.GetProperty("Comparer").GetValue(v)); } catch (Exception) { }
                }
                return v;
            }

            Delegate Rebind(Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Delegate p = part;
                    if (part.Target is Object target && Copied.TryGetValue(target, out object nt))
                    {
                        try { p = Delegate.CreateDelegate(part.GetType(), nt, part.Method); } catch (Exception) { p = part; }
                    }
                    result = Delegate.Combine(result, p);
                }
                return result;
            }
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- serialized defaults ----
        internal static void ApplySerializedDefaults(Component c) => FillDefaults(c, 0);

        static void FillDefaults(object obj, int depth)
        {
            if (depth > 7) return;
            for (Type k = obj.GetType(); k != null && !IsBookkeeping(k); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(Inst))
                {
                    if (f.IsLiteral || f.IsStatic || f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Type ft = f.FieldType;
                    if (ft.IsValueType || f.GetValue(obj) != null) continue;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (IsSerializableClass(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = Activator.CreateInstance(ft, true);
                        if (!IsEngine(ft)) FillDefaults(v, depth + 1);
                    }
                    if (v != null) f.SetValue(obj, v);
                }
            }
        }
    }
}
