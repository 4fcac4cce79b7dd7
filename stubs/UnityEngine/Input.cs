// Stand-in for the Unity engine's Input: no keyboard, mouse or touch is read. A run may press keys and
// buttons (Input.SetKey, Input.SetMouseButton) and set touches (Input.SetTouches); GetKeyUp and
// GetMouseButtonDown are true in the frame in which the change was made, as Unity's are.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The device's gyroscope: off, and gravity straight down, unless a run sets it.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0f, -1f, 0f);
    }

    public static class Input
    {
        struct Change { public bool Down; public int Frame; }
        static readonly Dictionary<KeyCode, Change> s_Keys = new Dictionary<KeyCode, Change>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        public static Gyroscope gyro { get; } = new Gyroscope();
        /// <summary>Where the mouse is, in screen pixels; a run sets it.</summary>
        public static Vector3 mousePosition { get; set; }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetMouseButton(int button) { return s_Keys.TryGetValue(KeyCode.Mouse0 + button, out Change c) && c.Down; }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>The stand-in's own: presses (down) or releases a key in the current frame.</summary>
        public static void SetKey(KeyCode key, bool down) { s_Keys[key] = new Change { Down = down, Frame = Time.frameCount }; }
        /// <summary>The stand-in's own: presses or releases mouse button 0, 1 or 2 in the current frame.</summary>
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
        /// <summary>The stand-in's own: the touches that touchCount and GetTouch report until changed.</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        /// <summary>Whether the key went down (or up) in this frame.</summary>
        static bool ChangedThisFrame(KeyCode key, bool down) { return s_Keys.TryGetValue(key, out Change c) && c.Down == down && c.Frame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return ChangedThisFrame(key, false); }
        public static bool GetMouseButtonDown(int button) { return ChangedThisFrame(KeyCode.Mouse0 + button, true); }
    }
}
