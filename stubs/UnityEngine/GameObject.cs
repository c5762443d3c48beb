// Stands in for UnityEngine.GameObject: components, activation, layer, tag and Find.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_Active = true;
        [NonSerialized] internal bool m_InScene;
        [NonSerialized] internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool wake)
        {
            m_Name = name;
            m_InScene = !Engine.s_BuildingAsset;
            m_Components.Add(new Transform { m_GameObject = this });
            if (m_InScene) Engine.s_Objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy { get { return m_Active && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = Attach((Component)Activator.CreateInstance(type, true), true);
            return c;
        }

        // Puts a component on this object; a RectTransform takes the place of the plain Transform.
        internal Component Attach(Component c, bool wake)
        {
            c.m_GameObject = this;
            if (c is RectTransform rt && m_Components[0].GetType() == typeof(Transform))
            {
                var old = (Transform)m_Components[0];
                rt.m_Parent = old.m_Parent; rt.m_Children = old.m_Children;
                if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
                foreach (var ch in rt.m_Children) ch.m_Parent = rt;
                rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale; rt.LocalPos = old.m_LocalPosition;
                old.m_Destroyed = true;
                m_Components[0] = rt;
                return rt;
            }
            m_Components.Add(c);
            if (c is MonoBehaviour mb && m_InScene)
            {
                Engine.s_Behaviours.Add(mb);
                if (wake && activeInHierarchy) Engine.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        /// <summary>
        /// On an inactive object this stub returns an empty array, unlike Unity, whose
        /// GetComponents works whatever the object's activation.
        /// </summary>
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var l = new List<T>(); Collect(l, includeInactive, false);
            return l.Count > 0 ? l[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>(); Collect(l, includeInactive, false); return l.ToArray();
        }
        internal void Collect<T>(List<T> list, bool includeInactive, bool selfOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
            if (!selfOnly) foreach (var ch in transform.m_Children) ch.gameObject.Collect(list, includeInactive, false);
        }

        // Finds an active object in the scene by name, or by path "a/b" (a leading '/' means from a root).
        public static GameObject Find(string name)
        {
            foreach (var root in Engine.Roots)
            {
                if (!root.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                    if (root.name != parts[0]) continue;
                    var t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    continue;
                }
                var found = FindIn(root.transform, name);
                if (found != null) return found;
            }
            return null;
        }
        static GameObject FindIn(Transform t, string name)
        {
            if (!t.gameObject.m_Active) return null;
            if (t.name == name) return t.gameObject;
            foreach (var ch in t.m_Children) { var g = FindIn(ch, name); if (g != null) return g; }
            return null;
        }
    }
}
