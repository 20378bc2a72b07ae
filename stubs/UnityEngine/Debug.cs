// Stand-in for the Unity engine's Debug log and Input manager: the log goes to standard output,
// and input is what the host sets for the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Writes one line a message to standard output, with its level.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => EngineHost.WriteLog("Log", message?.ToString());

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => EngineHost.WriteLog("Warning", message?.ToString());

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => EngineHost.WriteLog("Error", message?.ToString());

        public static void LogException(Exception exception)
        {
            // Logs only the exception type, the message and the first stack-trace line, where
            // Unity logs the whole trace.
            EngineHost.WriteLog("Exception", exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n')[0].Trim());
        }
    }

    /// <summary>
    /// Keys and named buttons, as the host pressed and released them before this frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> _held = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<string> _up = new HashSet<string>();
        private static readonly List<(string, bool)> _pending = new List<(string, bool)>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static float _pendingScroll;

        public static Vector3 mousePosition { get; internal set; }

        public static Vector2 mouseScrollDelta { get; private set; }

        /// <summary>
        /// An axis that was never set gives 0 here; Unity throws an ArgumentException for an axis
        /// not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float value) ? value : 0f;

        /// <summary>
        /// Gives the same value as GetAxis; in Unity only GetAxisRaw skips the smoothing of
        /// keyboard input.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void SetAxis(string name, float value) => _axes[name] = value;

        internal static void Scroll(float y) => _pendingScroll += y;

        public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());

        /// <summary>
        /// An unknown button name gives false here; Unity throws for a button that is not set up.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => _down.Contains(buttonName);

        public static bool GetButton(string buttonName) => _held.Contains(buttonName);

        public static bool GetButtonUp(string buttonName) => _up.Contains(buttonName);

        internal static void Press(string name) => _pending.Add((name, true));

        internal static void Release(string name) => _pending.Add((name, false));

        internal static void BeginFrame()
        {
            mouseScrollDelta = new Vector2(0f, _pendingScroll);
            _pendingScroll = 0f;
            _down.Clear();
            _up.Clear();
            foreach ((string name, bool pressed) in _pending)
            {
                if (pressed && _held.Add(name))
                {
                    _down.Add(name);
                }
                else if (!pressed && _held.Remove(name))
                {
                    _up.Add(name);
                }
            }
            _pending.Clear();
        }

        internal static void Clear()
        {
            _axes.Clear();
            mousePosition = Vector3.zero;
            _held.Clear();
            _pending.Clear();
            BeginFrame();
        }
    }

    /// <summary>
    /// Keyboard keys.
    /// </summary>
    public enum KeyCode
    {
        /// <summary>
        /// These members are numbered from 0 in order, unlike Unity's KeyCode, which uses character
        /// codes (Backspace is 8, Space is 32), so casts to int differ.
        /// </summary>
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2
    }
}
