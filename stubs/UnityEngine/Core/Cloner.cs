// Part of the UnityEngine stand-in (Unity engine's Instantiate): deep-copies a GameObject tree. Serialized
// fields (public or [SerializeField]) of game scripts, and all fields of the stand-ins' own components, are
// copied; references to objects inside the tree point to the copies; [Serializable] classes, arrays and lists
// are deep-copied; delegates (runtime listeners) are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)CopyValue(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcRoot, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, pair.Value, map);
            root.name = srcRoot.name + "(Clone)";
            var rt = root.m_transform;
            rt.m_localPosition = srcRoot.m_transform.position;
            rt.m_localRotation = srcRoot.m_transform.rotation;
            if (parent != null)
            {
                if (position.HasValue) { rt.SetParent(parent, false); rt.position = position.Value; rt.rotation = rotation.Value; }
                else if (worldSpace) rt.SetParent(parent, true);
                else
                {
                    rt.SetParent(parent, false);
                    rt.m_localPosition = srcRoot.m_transform.m_localPosition;
                    rt.m_localRotation = srcRoot.m_transform.m_localRotation;
                }
            }
            else
            {
                if (position.HasValue) { rt.m_localPosition = position.Value; rt.m_localRotation = rotation.Value; }
            }
            foreach (var t in rt.SelfAndDescendants()) EngineLoop.Register(t.gameObject);
            Lifecycle.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var tr = (Transform)Activator.CreateInstance(src.m_transform.GetType(), true);
            var g = new GameObject(src.name, tr);
            g.m_isAsset = false;
            map[src] = g;
            map[src.m_transform] = tr;
            CopyFields(src.m_transform, tr, map);
            g.tag = src.tag; g.layer = src.layer; g.m_activeSelf = src.m_activeSelf;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed || c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = copy;
                g.Attach(copy);
            }
            foreach (var ch in src.m_transform.m_children)
            {
                if (ch.m_destroyed) continue;
                var cg = CloneTree(ch.gameObject, map);
                cg.m_transform.m_parent = g.m_transform;
                g.m_transform.m_children.Add(cg.m_transform);
            }
            return g;
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); } catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Unity's rule for a serialized field of a game script.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            // Nested arrays or lists, such as int[][] or List<List<int>>, and multidimensional
            // arrays pass this check, whereas Unity does not serialize them, so such fields are
            // copied here but are not carried over by Unity's Instantiate.
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return UnityData(t) || UserSerializable(t);
        }

        // The stand-ins' own data classes of UnityEngine (UnityEvent, AnimationCurve...) serialize like Unity's.
        static bool UnityData(Type t) { return IsStandIn(t) && (t.Namespace ?? "").StartsWith("UnityEngine"); }
        static bool UserSerializable(Type t) { return !t.FullName.StartsWith("System.") && t.IsDefined(typeof(SerializableAttribute), false); }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                bool standIn = IsStandIn(f.DeclaringType);
                if (standIn ? (f.IsDefined(typeof(NonSerializedAttribute), false) || f.DeclaringType == typeof(Component)) : !IsSerialized(f)) continue;
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, standIn, false));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool standIn, bool force)
        {
            // A null field stays null here, whereas Unity serializes a null array, list or
            // [Serializable] class field of a game script as an empty or default value, so Unity's
            // clone holds an object there.
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || typeof(Delegate).IsAssignableFrom(t)) return v is Delegate ? null : v;
            if (!force && v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            if (t.IsValueType && (IsStandIn(t) || !UserSerializable(t))) return v;
            // The map keeps references shared: two fields holding one [Serializable] class
            // instance, or a cycle, end up pointing to one copy, whereas Unity serializes such
            // instances inline (without SerializeReference), so each field gets its own copy.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, standIn, false), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in list) if (!(e is Delegate)) nl.Add(CopyValue(e, map, standIn, false));
                return nl;
            }
            if (v is IDictionary dict && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in dict) nd[e.Key] = CopyValue(e.Value, map, standIn, false);
                return nd;
            }
            if (force || UserSerializable(t) || UnityData(t) || (standIn && IsStandIn(t)))
            {
                object n = New(t);
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
