// Part of the stand-in for the Unity engine: Input, fed by the player through its static setters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        // Settable here so that the player can feed them.
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0, 0, -1);
        public Vector3 userAcceleration { get; set; }
    }

    /// <summary>
    /// A press or release set between two frames shows as Down/Up during the next frame only
    /// (the frame whose Time.frameCount is one more than when it was set).
    /// </summary>
    public static class Input
    {
        private class State
        {
            public bool held;
            public int downFrame = -1;
            public int upFrame = -1;
        }

        private static Dictionary<KeyCode, State> s_Keys = new Dictionary<KeyCode, State>();
        private static List<Touch> s_Touches = new List<Touch>();
        private static int s_TouchFrame;

        /// <summary>
        /// Mouse position and acceleration have public setters here so the player can feed them,
        /// while in Unity both are read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Gyroscope gyro { get; } = new Gyroscope();

        private static State Get(KeyCode key)
        {
            State s;
            if (!s_Keys.TryGetValue(key, out s))
            {
                s = new State();
                s_Keys[key] = s;
            }
            return s;
        }

        // For the player: press (true) or release (false) a key; mouse buttons are KeyCode.Mouse0..2.
        public static void SetKey(KeyCode key, bool down)
        {
            State s = Get(key);
            if (s.held != down)
            {
                s.held = down;
                if (down)
                {
                    s.downFrame = Time.frameCount + 1;
                }
                else
                {
                    s.upFrame = Time.frameCount + 1;
                }
            }
        }

        public static void SetMouse(Vector3 position, int button, bool down)
        {
            mousePosition = position;
            SetKey(KeyCode.Mouse0 + button, down);
        }

        // For the player: the touches of the next frame. Afterwards Began and Moved turn Stationary
        // and Ended or Canceled touches go.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches = new List<Touch>(touches);
            s_TouchFrame = Time.frameCount + 1;
        }

        public static bool GetKey(KeyCode key) { return Get(key).held; }
        public static bool GetKeyDown(KeyCode key) { return Get(key).downFrame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return Get(key).upFrame == Time.frameCount; }
        public static bool GetKey(string name) { return GetKey(ToKey(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(ToKey(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(ToKey(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Unity's key names: "a", "1", "space", "up", "left shift", ...
        private static KeyCode ToKey(string name)
        {
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            KeyCode key;
            if (Enum.TryParse(n, true, out key) || Enum.TryParse(n + "Arrow", true, out key))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        private static void AgeTouches()
        {
            if (Time.frameCount <= s_TouchFrame)
            {
                return;
            }
            s_TouchFrame = Time.frameCount;
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }

        public static int touchCount
        {
            get { AgeTouches(); return s_Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            AgeTouches();
            return s_Touches[index];
        }
    }
}
