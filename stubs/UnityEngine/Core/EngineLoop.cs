// Stand-in for Unity's player loop (Unity engine): one Step is one frame of simulated time. Holds the live
// objects, behaviours, coroutines and pending destroys. Other stand-ins hook in via OnPhysics/OnUpdate/OnReset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameStep { get; set; } = 1f / 30f;
        public static event Action OnPhysics;
        public static event Action OnUpdate;
        public static event Action OnReset;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> s_destroys = new List<(Object, float)>();
        internal static bool s_inEndOfFrame;

        internal static void Register(GameObject g) { g.m_scene = SceneManagement.SceneManager.s_active; s_objects.Add(g); }

        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (var g in s_objects.ToArray())
            {
                if (g.m_destroyed || g.m_isAsset || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) { s_destroys.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject g) Lifecycle.DestroyObject(g);
            else if (obj is Transform tr) Debug.LogError("Can't destroy Transform component of '" + tr.name + "'.");
            else if (obj is Component c)
            {
                Lifecycle.DestroyComponent(c);
                c.gameObject?.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        public static void Step()
        {
            Time.Advance(FrameStep);
            Input.NextFrame();
            OnPhysics?.Invoke();

            foreach (var b in s_behaviours.ToArray())
                if (!b.m_started && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    if (Lifecycle.Call(b, "Start") is System.Collections.IEnumerator e) b.StartCoroutine(e);
                }
            foreach (var b in s_behaviours.ToArray())
                if (b.m_started && b.isActiveAndEnabled) Lifecycle.Call(b, "Update");
            OnUpdate?.Invoke();

            foreach (var c in s_coroutines.ToArray()) if (c.Ready(false)) c.Advance();

            foreach (var b in s_behaviours.ToArray())
                if (b.m_started && b.isActiveAndEnabled) Lifecycle.Call(b, "LateUpdate");

            s_inEndOfFrame = true;
            foreach (var c in s_coroutines.ToArray()) if (c.Ready(true)) c.Advance();
            s_inEndOfFrame = false;

            for (int i = 0; i < s_destroys.Count; i++)
            {
                var d = s_destroys[i];
                if (Time.time + 1e-5f < d.due) continue;
                s_destroys.RemoveAt(i--);
                if (Object.Alive(d.obj)) DestroyNow(d.obj);
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Reset()
        {
            foreach (var g in s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent == null) Lifecycle.DestroyObject(g);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            Time.ResetClock();
            Input.ResetState();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScenes();
            OnReset?.Invoke();
        }
    }

    // Stand-in for UnityEngine.Time (Unity engine): simulated time, advanced only by EngineLoop.Step.
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This advances only by the frame step, so it stays equal to unscaledTime and is frozen
        /// within a frame. In Unity it is wall-clock time since startup and moves on between reads.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    // Stand-in for UnityEngine.Debug (Unity engine): messages go to standard output.
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        /// <summary>
        /// The body is empty and the arguments are ignored, so nothing is drawn, whereas Unity
        /// draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        /// <summary>
        /// Like DrawLine, each DrawRay overload has an empty body, whereas Unity draws a ray from
        /// start along dir in the Scene view, lasting duration seconds where that is given.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
