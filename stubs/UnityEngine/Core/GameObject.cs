// Stand-in for UnityEngine.GameObject (Unity engine): active state with the OnEnable/OnDisable cascade,
// components (AddComponent, GetComponent*), tag, layer, Find over active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal Transform m_transform;
        internal bool m_isAsset;                 // part of a loaded prefab: no life cycle, not in the scene
        internal string m_scene;                 // the scene it belongs to while it is a root object
        internal static bool s_creatingAsset;

        /// <summary>
        /// Any string is accepted and stored here, whereas Unity throws a UnityException when the
        /// tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, (Type[])null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null) foreach (var t in components) rect |= typeof(RectTransform).IsAssignableFrom(t) || NeedsRect(t);
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
            if (s_creatingAsset) m_isAsset = true; else EngineLoop.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        // For Instantiate and the prefab loader: an object around a given transform, not (yet) in the scene.
        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            m_transform = transform;
            Attach(transform);
            m_isAsset = true;
        }

        static bool NeedsRect(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 == typeof(RectTransform)) return true;
            return false;
        }

        internal void Attach(Component c) { c.m_gameObject = this; m_components.Add(c); }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_destroyed || value == m_activeSelf) return;
            bool parentActive = m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy;
            m_activeSelf = value;
            if (!parentActive) return;
            if (value) Lifecycle.Activate(this); else Lifecycle.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_transform is RectTransform)) return SwapToRect();
                return m_transform;
            }
            // Only the first type of each RequireComponent attribute (m_Type0) is added here,
            // whereas Unity also adds the second and third types. Nothing checks
            // DisallowMultipleComponent either, so a second copy of such a component is attached
            // where Unity refuses it.
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null && !r.m_Type0.IsAbstract) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (activeInHierarchy && !m_isAsset) Lifecycle.Activate(c);
            return c;
        }

        RectTransform SwapToRect()
        {
            var old = m_transform;
            var rt = new RectTransform();
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            rt.m_children.AddRange(old.m_children);
            foreach (var ch in rt.m_children) ch.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            old.m_children.Clear(); old.m_parent = null; old.m_destroyed = true;
            rt.m_gameObject = this;
            m_components[0] = rt;
            m_transform = rt;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true); return l.ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        void Collect<T>(List<T> into, bool deep, bool includeInactive)
        {
            if (!includeInactive && deep && !activeInHierarchy) return;
            foreach (var c in m_components) if (!c.m_destroyed && c is T x) into.Add(x);
            if (deep) foreach (var ch in m_transform.m_children) ch.gameObject.Collect(into, true, includeInactive);
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineLoop.s_objects)
            {
                if (g.m_destroyed || !g.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    var path = name.TrimStart('/');
                    if (name.StartsWith("/") && g.m_transform.m_parent != null) continue;
                    int i = path.IndexOf('/');
                    if (g.name == path.Substring(0, i)) { var t = g.m_transform.Find(path.Substring(i + 1)); if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
                }
                else if (g.name == name) return g;
            }
            return null;
        }
    }
}
