// Stand-in for the engine's Input, Event and KeyCode: the state is fed by the host (Engine.Click,
// Engine.Key, Engine.PressButton, ...) and takes effect at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Press and Release keep held, down and up sets of prefixed ids. BeginFrame clears the
    /// per-frame sets and events, runs deferred releases, then runs queued host actions. AddEvent
    /// queues GUI events at the current mouse position.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12,
        mouseDown = 0, repaint = 7
    }

    public sealed class Event
    {
        public static Event current { get; internal set; }

        public EventType type;
        public KeyCode keyCode;
        public char character;
        public int button;
        public Vector2 delta;
        public bool alt;
        internal Vector2 screenPosition;

        /// <summary>The mouse in the current GUI space (GUI.matrix and scroll views undone).</summary>
        public Vector2 mousePosition
        {
            get { return (Vector2)GUI.matrix.inverse.MultiplyPoint3x4(screenPosition) - GUI.offset; }
        }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
        /// <summary>
        /// This also marks Repaint and Layout events as used, where Unity logs an error and leaves
        /// them as they are.
        /// </summary>
        public void Use() { type = EventType.Used; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Action> queued = new List<Action>(), releases = new List<Action>();
        internal static readonly List<Event> events = new List<Event>();
        static Vector2 mouse;   // GUI space of the screen: y grows downwards

        public static Vector3 mousePosition { get { return new Vector3(mouse.x, Screen.height - mouse.y, 0f); } }
        public static string inputString { get; private set; }
        public static bool anyKey { get { return held.Count > 0; } }

        /// <summary>A set axis value, else the arrow (and WASD) keys for Horizontal and Vertical, as the default input settings map them.</summary>
        public static float GetAxis(string name)
        {
            float v;
            if (axes.TryGetValue(name, out v) && v != 0f) return v;
            if (name == "Horizontal") return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
            if (name == "Vertical") return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
            return 0f;
        }
        /// <summary>
        /// Unity eases Horizontal and Vertical toward the keys over several frames; here the value
        /// changes at once, so GetAxis and GetAxisRaw always agree.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetButton(string name) { return held.Contains("b:" + name); }
        public static bool GetButtonDown(string name) { return down.Contains("b:" + name); }
        public static bool GetButtonUp(string name) { return up.Contains("b:" + name); }
        public static bool GetKey(KeyCode k) { return held.Contains("k:" + k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains("k:" + k); }
        public static bool GetMouseButton(int b) { return held.Contains("m:" + b); }
        public static bool GetMouseButtonUp(int b) { return up.Contains("m:" + b); }

        internal static KeyCode Key(string name)
        {
            name = name.Trim();
            if (name.Length == 1 && char.IsLetter(name[0])) name = name.ToUpperInvariant();
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            if (name == "enter") name = "Return";
            if (name == "space") name = "Space";
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        // ---- fed by the host through Engine ----

        internal static void Queue(Action a) { queued.Add(a); }
        internal static void Press(string id) { down.Add(id); held.Add(id); }
        internal static void Release(string id) { if (held.Remove(id)) up.Add(id); }
        internal static void ReleaseNextFrame(string id) { releases.Add(() => Release(id)); }
        internal static void NextFrame(Action a) { releases.Add(a); }
        internal static void SetAxis(string name, float value) { axes[name] = value; }
        internal static void MoveMouse(Vector2 guiPosition)
        {
            mouse = guiPosition;
        }
        internal static void AddEvent(EventType type, KeyCode key, char character)
        {
            events.Add(new Event { type = type, keyCode = key, character = character, screenPosition = mouse });
            if (character != '\0') inputString += character;
        }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear(); events.Clear(); inputString = "";
            Action[] r = releases.ToArray(); releases.Clear();
            foreach (Action a in r) a();
            Action[] q = queued.ToArray(); queued.Clear();
            foreach (Action a in q) a();
        }
        internal static void EndFrame() { }
        internal static Vector2 guiMouse { get { return mouse; } }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); axes.Clear(); queued.Clear(); releases.Clear(); events.Clear();
            mouse = new Vector2(-1000f, -1000f); inputString = "";
        }
    }
}
