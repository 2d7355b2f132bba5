// Stand-in for UnityEngine.Input (+ Touch, KeyCode): no device is read; the host sets the state with the Set*
// methods. GetKeyDown is true only during the first frame (RunFrame) after SetKey(.., true) pressed the key.
// GetAxis returns 0 for any axis name that was never set (Unity would throw for an undefined axis).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Touch(int fingerId, Vector2 position) { this.fingerId = fingerId; this.position = position; }
        public Vector2 position { get; }
        public int fingerId { get; }
    }

    /// <summary>Key codes; JoystickButton0..JoystickButton18 are consecutive.</summary>
    public enum KeyCode
    {
        None = 0,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
        JoystickButton18,
    }

    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_Acceleration;
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<string> s_Held = new HashSet<string>();
        static readonly HashSet<string> s_Pressed = new HashSet<string>();   // pressed since the last frame began
        static readonly HashSet<string> s_DownNow = new HashSet<string>();   // GetKeyDown true during this frame
        static readonly HashSet<int> s_Mouse = new HashSet<int>();
        static string[] s_Joysticks = new string[0];

        static string K(KeyCode k) => "#" + (int)k;
        /// <summary>
        /// A string name and a KeyCode are stored as separate entries, so a key set by KeyCode is
        /// never seen by GetKeyDown(string), nor a named key by GetKey or GetKeyDown(KeyCode). Any
        /// name is accepted and lower-cased. Unity maps both forms to the same physical key and
        /// throws for an unknown key name.
        /// </summary>
        static string K(string name) => (name ?? "").ToLowerInvariant();

        // ---- read by the scripts ----
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Vector3 acceleration => s_Acceleration;
        public static float GetAxis(string axisName) => axisName != null && s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKey(KeyCode key) => s_Held.Contains(K(key));
        public static bool GetKeyDown(KeyCode key) => s_DownNow.Contains(K(key));
        public static bool GetKeyDown(string name) => s_DownNow.Contains(K(name));
        public static bool GetMouseButton(int button) => s_Mouse.Contains(button);
        public static string[] GetJoystickNames() => (string[])s_Joysticks.Clone();

        // ---- host-side setters ----
        public static void SetTouches(params Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
        public static void SetAcceleration(Vector3 value) { s_Acceleration = value; }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        public static void SetKey(KeyCode key, bool down) => SetKeyState(K(key), down);
        public static void SetKey(string name, bool down) => SetKeyState(K(name), down);
        public static void SetMouseButton(int button, bool down) { if (down) s_Mouse.Add(button); else s_Mouse.Remove(button); }
        public static void SetJoystickNames(params string[] names) { s_Joysticks = names == null ? new string[0] : (string[])names.Clone(); }

        static void SetKeyState(string key, bool down)
        {
            if (down) { if (s_Held.Add(key)) s_Pressed.Add(key); }
            else s_Held.Remove(key);
        }

        internal static void BeginFrame()
        {
            s_DownNow.Clear();
            s_DownNow.UnionWith(s_Pressed);
            s_Pressed.Clear();
        }

        internal static void EndFrame() => s_DownNow.Clear();

        internal static void Clear()
        {
            s_Touches = new Touch[0];
            s_Acceleration = default;
            s_Axes.Clear(); s_Held.Clear(); s_Pressed.Clear(); s_DownNow.Clear(); s_Mouse.Clear();
            s_Joysticks = new string[0];
        }
    }
}
