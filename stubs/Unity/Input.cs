// Stand-in for Input: the state the host or a test sets (keys, mouse buttons, axes, mouse
// position); a key or button set down counts as "down" in the next frame only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private class State
        {
            public bool down;
            public int changedFrame = -1;
        }

        private static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool anyKey { get { foreach (State s in keys.Values) if (s.down) return true; return false; } }
        public static string inputString { get; set; } = "";

        /// <summary>Host call: presses or releases a key (or Mouse0-2) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!keys.TryGetValue(key, out State s)) keys[key] = s = new State();
            if (s.down == down) return;
            s.down = down;
            s.changedFrame = Time.frameCount + 1;
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        /// <summary>Host call: the value GetAxis and GetAxisRaw give for the axis.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void ResetState()
        {
            keys.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
        }

        private static State Get(KeyCode k) => keys.TryGetValue(k, out State s) ? s : new State();

        public static bool GetKey(KeyCode key) => Get(key).down;
        public static bool GetKeyDown(KeyCode key) { State s = Get(key); return s.down && s.changedFrame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { State s = Get(key); return !s.down && s.changedFrame == Time.frameCount; }
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// An axis never set gives 0 here, with no smoothing, unlike Unity, which throws for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out float v) ? v : 0;
        public static float GetAxisRaw(string axis) => Mathf.Sign(GetAxis(axis)) * Mathf.Ceil(Mathf.Abs(GetAxis(axis)));
        public static bool GetButton(string button) => GetAxis(button) != 0;
        /// <summary>
        /// This is true in every frame while the axis is non-zero, unlike Unity's GetButtonDown,
        /// which is true only in the frame the button goes down.
        /// </summary>
        public static bool GetButtonDown(string button) => GetAxis(button) != 0;

        private static KeyCode Parse(string name)
        {
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0])) return KeyCode.Alpha0 + (n[0] - '0');
            if (n == "enter") return KeyCode.Return;
            return Enum.TryParse(n, true, out KeyCode k) ? k : throw new ArgumentException($"Input Key named: {name} is unknown");
        }
    }
}
