// Stand-in for UnityEngine.Input, Time and Debug. The host sets what is held before each frame; a Down is true
// only in the frame its press starts. Debug writes to stderr.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, E = 101, I = 105, O = 111, Q = 113, R = 114, T = 116, U = 117, W = 119, Y = 121, Mouse0 = 323 }

    public static class Input
    {
        private static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        private static HashSet<string> s_held = new HashSet<string>();
        private static HashSet<string> s_wasHeld = new HashSet<string>();

        public static Vector3 mousePosition;

        /// <summary>Host: what is held this frame. Buttons by name ("Fire1"), keys by KeyCode name, mouse button 0 as Mouse0.</summary>
        public static void SetHeld(IEnumerable<string> held, float horizontal)
        {
            s_held = new HashSet<string>(held);
            s_axes["Horizontal"] = horizontal;
        }

        internal static void EndFrame()
        {
            s_wasHeld = new HashSet<string>(s_held);
        }

        public static float GetAxis(string name)
        {
            return s_axes.TryGetValue(name, out float v) ? v : 0f;
        }

        public static bool GetButton(string name)
        {
            return s_held.Contains(name);
        }

        public static bool GetButtonDown(string name)
        {
            return s_held.Contains(name) && !s_wasHeld.Contains(name);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return GetButtonDown(key.ToString());
        }

        public static bool GetMouseButton(int button)
        {
            return GetButton("Mouse" + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetButtonDown("Mouse" + button);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            System.Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            System.Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            System.Console.Error.WriteLine("Exception: " + exception);
        }
    }
}
