// Stand-in for UnityEngine.Physics2D, RaycastHit2D and Collision2D (Unity engine). Each frame (EngineLoop.OnPhysics)
// it moves the Rigidbody2Ds, then finds the enabled colliders on active objects whose shapes overlap and sends
// OnTriggerEnter2D/Stay2D/Exit2D (one of the two is a trigger) or OnCollisionEnter2D/Stay2D/Exit2D to every
// MonoBehaviour of both objects (and of the body's object when the collider sits below its Rigidbody2D).
// All layers collide with each other; colliders of one object or one Rigidbody2D don't.
// Raycast, RaycastAll and CircleCast test the same shapes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;

        public Transform transform { get { return collider ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider; }
    }

    public class Collision2D
    {
        public Collider2D collider;       // the other object's collider
        public Collider2D otherCollider;  // this object's collider
        public GameObject gameObject { get { return collider ? collider.gameObject : null; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool queriesStartInColliders = true;
        /// <summary>
        /// Unity's Physics2D.gravity is a public property that game code can set; here it is an
        /// internal field, so only code inside this assembly can change it.
        /// </summary>
        internal static Vector2 gravity = new Vector2(0f, -9.81f);

        class Contact { public Collider2D a, b; public bool trigger; }
        static Dictionary<(int, int), Contact> s_contacts = new Dictionary<(int, int), Contact>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_hooked;

        internal static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            EngineLoop.OnPhysics += Step;
            EngineLoop.OnReset += () => { s_contacts.Clear(); queriesStartInColliders = true; };
        }

        // ---- the step ----

        static void Step()
        {
            // Unity moves bodies in fixed steps of Time.fixedDeltaTime, separate from Update; here
            // each body moves once per step by Time.deltaTime, before the overlap test.
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(Time.deltaTime);

            var cols = LiveColliders();
            int n = cols.Length;
            var min = new Vector2[n];
            var max = new Vector2[n];
            var order = new int[n];
            for (int i = 0; i < n; i++) { cols[i].GetBox(out min[i], out max[i]); order[i] = i; }
            Array.Sort(order, (x, y) => min[x].x.CompareTo(min[y].x));

            var now = new Dictionary<(int, int), Contact>();
            var events = new List<(string, Contact)>();
            for (int oi = 0; oi < n; oi++)
            {
                int i = order[oi];
                for (int oj = oi + 1; oj < n && min[order[oj]].x < max[i].x; oj++)
                {
                    int j = order[oj];
                    Collider2D a = cols[i], b = cols[j];
                    // Unity reports contacts only when at least one of the two colliders has a
                    // Rigidbody2D; this stub pairs any two overlapping colliders on different
                    // objects, including two static ones.
                    if (a.gameObject == b.gameObject || min[j].y >= max[i].y || min[i].y >= max[j].y || !Overlaps(a, b)) continue;
                    var body = a.attachedRigidbody;
                    if (body && body == b.attachedRigidbody) continue; // parts of one body don't touch each other
                    if (a.m_id > b.m_id) { var t = a; a = b; b = t; }
                    var key = (a.m_id, b.m_id);
                    bool trigger = a.isTrigger || b.isTrigger;
                    Contact old;
                    if (s_contacts.TryGetValue(key, out old) && old.trigger == trigger) { now[key] = old; events.Add(("Stay2D", old)); continue; }
                    var c = new Contact { a = a, b = b, trigger = trigger };
                    now[key] = c;
                    if (old != null) { s_contacts.Remove(key); events.Add(("Exit2D", old)); }
                    events.Add(("Enter2D", c));
                }
            }
            foreach (var kv in s_contacts)
                if (!now.ContainsKey(kv.Key)) events.Insert(0, ("Exit2D", kv.Value));
            s_contacts = now;

            foreach (var (phase, c) in events)
            {
                string name = (c.trigger ? "OnTrigger" : "OnCollision") + phase;
                Send(c.a, c.b, name, c.trigger);
                Send(c.b, c.a, name, c.trigger);
            }
        }

        static void Send(Collider2D self, Collider2D other, string name, bool trigger)
        {
            if (!self.gameObject || !self.gameObject.activeInHierarchy) return; // a deactivated object (a pickup taken earlier in the step) gets no callbacks
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
            SendTo(self.gameObject, name, arg);
            var body = self.attachedRigidbody;
            if (body && body.gameObject != self.gameObject) SendTo(body.gameObject, name, arg);
        }

        static void SendTo(GameObject g, string name, object arg)
        {
            foreach (var b in g.GetComponents<MonoBehaviour>())
            {
                if (!b) continue;
                var m = FindMethod(b.GetType(), name, arg.GetType());
                if (m == null) continue;
                try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            MethodInfo found;
            if (s_methods.TryGetValue((type, name), out found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ps = m.GetParameters();
                    if (m.Name == name && (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))) { found = m; break; }
                }
            return s_methods[(type, name)] = found;
        }

        // ---- shapes ----

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            Vector2 ca, cb; float ra, rb;
            bool ac = a.GetCircle(out ca, out ra), bc = b.GetCircle(out cb, out rb);
            if (ac && bc) return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
            if (ac) return Contains(b, ca, ra);
            if (bc) return Contains(a, cb, rb);
            // Unity tests a rotated box against its true shape; here two boxes touch when their
            // world-space bounding boxes overlap, so a rotated box reaches farther near its
            // corners than it does in Unity.
            Vector2 amin, amax, bmin, bmax;
            a.GetBox(out amin, out amax);
            b.GetBox(out bmin, out bmax);
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y;
        }

        // Whether a circle (a point when radius is 0) overlaps the collider's shape.
        static bool Contains(Collider2D col, Vector2 p, float radius)
        {
            Vector2 c; float r;
            if (col.GetCircle(out c, out r)) return (p - c).sqrMagnitude < (r + radius) * (r + radius);
            Vector2 min, max;
            col.GetBox(out min, out max);
            var q = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
            return (p - q).sqrMagnitude < radius * radius || (radius == 0f && q == p);
        }

        // Sweeps a circle of the given radius (0 for a ray) against one collider; false if it misses.
        static bool Cast(Collider2D col, Vector2 origin, float radius, Vector2 dir, float distance, out RaycastHit2D hit)
        {
            hit = default(RaycastHit2D);
            float enter, exit = float.PositiveInfinity;
            Vector2 normal;
            Vector2 c; float r;
            if (col.GetCircle(out c, out r))
            {
                r += radius;
                Vector2 oc = origin - c;
                float b = Vector2.Dot(oc, dir), cc = oc.sqrMagnitude - r * r;
                if (cc <= 0f) enter = float.NegativeInfinity;
                else
                {
                    float disc = b * b - cc;
                    if (disc < 0f || b > 0f) return false;
                    enter = -b - Mathf.Sqrt(disc);
                }
                normal = (origin + dir * Mathf.Max(enter, 0f) - c).normalized;
            }
            else
            {
                Vector2 min, max;
                col.GetBox(out min, out max);
                // Unity sweeps the true circle, which rounds the box's corners. Growing the box by
                // the radius on each side keeps the corners square, so a circle passing near a
                // corner can report a hit that Unity would not.
                min -= new Vector2(radius, radius);
                max += new Vector2(radius, radius);
                enter = float.NegativeInfinity;
                normal = Vector2.zero;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                    if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) { var t = t1; t1 = t2; t2 = t; }
                    if (t1 > enter) { enter = t1; normal = axis == 0 ? new Vector2(-Mathf.Sign(d), 0f) : new Vector2(0f, -Mathf.Sign(d)); }
                    exit = Mathf.Min(exit, t2);
                }
                if (enter > exit || exit < 0f) return false;
            }
            if (enter < 0f)
            {
                if (!queriesStartInColliders) return false;
                enter = 0f;
                normal = -dir;
            }
            if (enter > distance) return false;
            hit.collider = col;
            hit.distance = enter;
            hit.normal = normal;
            hit.point = origin + dir * enter - normal * radius;
            return true;
        }

        static Collider2D[] LiveColliders() { return Array.FindAll(Object.FindObjectsOfType<Collider2D>(), c => c.enabled); }

        static float Axis(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        static List<RaycastHit2D> CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            foreach (var col in LiveColliders())
            {
                RaycastHit2D hit;
                if ((layerMask & (1 << col.gameObject.layer)) != 0 && Cast(col, origin, radius, dir, distance, out hit)) hits.Add(hit);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = CastAll(origin, 0f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, 0f, direction, distance, layerMask).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = CastAll(origin, radius, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }
    }
}
