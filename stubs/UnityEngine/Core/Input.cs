// Stand-in for UnityEngine.Input (Unity engine): keys, mouse and gyroscope read by the game; the host and
// tests set them for the next frame, and EngineLoop.Step turns them into this frame's state.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_next = new HashSet<KeyCode>(), s_oneFrame = new HashSet<KeyCode>();
        static bool s_mouse, s_mouseDown, s_mouseNext;
        static Vector3 s_mouseNextPosition;
        static Gyroscope s_gyro = new Gyroscope();

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && s_mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }
        public static Vector3 mousePosition { get; private set; }
        public static Gyroscope gyro { get { return s_gyro; } }

        // Host/test side: what the next frame sees.
        public static void PressKey(KeyCode key) { s_next.Add(key); s_oneFrame.Add(key); }
        public static void SetMouse(Vector3 position, bool leftButtonHeld) { s_mouseNextPosition = position; s_mouseNext = leftButtonHeld; }

        internal static void NextFrame()
        {
            s_down.Clear();
            foreach (var k in s_next) if (!s_held.Contains(k)) s_down.Add(k);
            s_held.Clear(); s_held.UnionWith(s_next);
            foreach (var k in s_oneFrame) s_next.Remove(k);
            s_oneFrame.Clear();
            s_mouseDown = s_mouseNext && !s_mouse;
            s_mouse = s_mouseNext;
            mousePosition = s_mouseNextPosition;
        }

        internal static void ResetState()
        {
            s_held.Clear(); s_down.Clear(); s_next.Clear(); s_oneFrame.Clear();
            s_mouse = s_mouseDown = s_mouseNext = false;
            mousePosition = s_mouseNextPosition = Vector3.zero;
            s_gyro = new Gyroscope();
        }
    }

    // Stand-in for UnityEngine.Gyroscope (Unity engine): only the switch; SystemInfo says there is none.
    public class Gyroscope
    {
        public bool enabled { get; set; }
    }

    // Stand-in for UnityEngine.KeyCode (Unity engine): the keys the game reads, plus the common ones (Unity's values).
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
