// Part of the UnityEngine stand-in (Unity engine's native side): calls MonoBehaviour messages found by
// reflection (public or private, inherited), and runs the Awake/OnEnable/OnDisable/OnDestroy cascades.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length == 0 && !c.IsGenericMethod) { m = c; break; }
            s_methods[(type, name)] = m;
            return m;
        }

        internal static object Call(Object b, string name)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.m_awoken) return;
            b.m_awoken = true;
            EngineLoop.s_behaviours.Add(b);
            Call(b, "Awake");
        }

        internal static void Enable(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || b.m_destroyed || b.m_gameObject.m_isAsset) return;
            if (!b.m_awoken) Awake(b);
            if (!b.m_enabledCalled && b.isActiveAndEnabled) { b.m_enabledCalled = true; Call(b, "OnEnable"); }
        }

        internal static void Disable(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || !b.m_enabledCalled) return;
            b.m_enabledCalled = false;
            Call(b, "OnDisable");
        }

        // A component added to an object that is active in the hierarchy.
        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            Awake(b);
            if (b.isActiveAndEnabled) Enable(b);
        }

        // An object (and its active children) that just became active in the hierarchy.
        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy || g.m_isAsset) return;
            foreach (var c in g.m_components.ToArray())
                if (c is MonoBehaviour b && !b.m_destroyed && g.activeInHierarchy)
                {
                    Awake(b);
                    if (b.isActiveAndEnabled) Enable(b);
                }
            foreach (var ch in g.m_transform.m_children.ToArray())
                if (ch.gameObject.m_activeSelf) Activate(ch.gameObject);
        }

        // An object (and its active children) that just left the active hierarchy.
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.m_components.ToArray())
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    b.StopAllCoroutines();
                }
            foreach (var ch in g.m_transform.m_children.ToArray())
                if (ch.gameObject.m_activeSelf) Deactivate(ch.gameObject);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour b)
            {
                Disable(b);
                b.StopAllCoroutines();
                if (b.m_awoken) Call(b, "OnDestroy");
                EngineLoop.s_behaviours.Remove(b);
            }
            c.m_destroyed = true;
        }

        internal static void DestroyObject(GameObject g)
        {
            if (g.m_destroyed) return;
            foreach (var ch in g.m_transform.m_children.ToArray()) DestroyObject(ch.gameObject);
            // all of the object's scripts get OnDisable while its components still exist, then are destroyed
            foreach (var c in g.m_components.ToArray()) if (c is MonoBehaviour b) Disable(b);
            foreach (var c in g.m_components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            g.m_destroyed = true;
            g.m_transform.m_destroyed = true;
            var p = g.m_transform.m_parent;
            if (p != null && !p.m_destroyed) { p.m_children.Remove(g.m_transform); g.m_transform.m_parent = null; }
            EngineLoop.s_objects.Remove(g);
        }
    }
}
