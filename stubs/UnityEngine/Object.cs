// Stands in for UnityEngine.Object: names, the "destroyed equals null" comparison, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.Host;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal string m_Name;
        [NonSerialized] internal bool m_Destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.s_ToDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        // There is one scene and it is never unloaded, so every object already outlives scene loads.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        // Copies the object's whole tree with its components' fields; references into the tree point at the copies.
        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is Component c ? c.gameObject : original as GameObject;
            if (src == null)
            {
                // Objects that are neither a GameObject nor a Component are copied shallowly here,
                // so their reference fields are shared with the original; Unity copies their
                // serialized data.
                var o = (Object)original.MemberwiseClone();
                o.m_Name = original.m_Name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(src, map, pairs);
            copy.m_Name = src.m_Name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, Engine.ViewSet(p.Key));
            if (parent != null) copy.transform.SetParent(parent, false);
            Engine.Wake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.m_Name, false);
            go.m_Active = src.m_Active; go.layer = src.layer; go.m_Tag = src.m_Tag;
            map[src] = go;
            foreach (var sc in src.m_Components)
            {
                Component dc = sc is Transform && sc.GetType() == go.m_Components[0].GetType() ? go.m_Components[0]
                    : go.Attach((Component)Activator.CreateInstance(sc.GetType(), true), false);
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
            }
            foreach (Transform child in src.transform)
                CopyTree(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        // Unity copies what it serializes: public or [SerializeField] fields (every field of the engine's own types),
        // plus here the members a view file set. Runtime listeners, delegates and other objects keep the copy's own.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, HashSet<MemberInfo> viewSet)
        {
            bool engine = from.GetType().Assembly == typeof(Object).Assembly;
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    bool inView = viewSet != null && viewSet.Contains(f);
                    if (!(engine || t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true) || inView)) continue;
                    object v;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, 0, out v)) f.SetValue(to, v);
                }
            if (viewSet != null)
            {
                foreach (var m in viewSet)
                    if (m is PropertyInfo p) p.SetValue(to, Remap(p.GetValue(from), map));
                Engine.ViewSetOf((Object)to).UnionWith(viewSet);
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object r;
            return v is Object o && map.TryGetValue(o, out r) ? r : v;
        }

        static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null value stays null in the copy, while Unity's serializer turns a null field of
            // a [Serializable] class into a fresh instance.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object) { result = Remap(v, map); return true; }
            // Past depth 7 the copy keeps its own value here; Unity's serializer stops at a depth
            // of 10.
            if (v is Delegate || depth > 7) return false;
            if (v is UnityEventBase) { result = Activator.CreateInstance(v.GetType(), true); return true; }
            var vt = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; if (CopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1, out e)) na.SetValue(e, i); }
                result = na; return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var item in (IList)v) { object e; CopyValue(item, vt.GetGenericArguments()[0], map, depth + 1, out e); nl.Add(e); }
                result = nl; return true;
            }
            if (!vt.IsSerializable || typeof(IEnumerable).IsAssignableFrom(vt)) return false;
            result = Activator.CreateInstance(vt, true);
            for (var t = vt; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object e;
                    if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out e))
                        f.SetValue(result, e);
                }
            return true;
        }
    }
}
