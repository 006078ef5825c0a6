// Stand-in for the Unity engine: input (a device held by InputDevice's setters), key codes and the cursor.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, C = 99, G = 103, H = 104, P = 112,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    // Held controls, keyed by "k:<KeyCode>", "m:<button>" or "b:<name>", and their edges with the frame count
    // at the change: an edge is seen during the next frame only (whether set between frames or inside one).
    public static class InputDevice
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly Dictionary<string, int> down = new Dictionary<string, int>(), up = new Dictionary<string, int>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetKey(KeyCode key, bool isDown) { Set("k:" + key, isDown); }
        public static void SetMouseButton(int button, bool isDown) { Set("m:" + button, isDown); }
        public static void SetButton(string name, bool isDown) { Set("b:" + name, isDown); }
        public static void SetAxis(string name, float value) { axes[name] = value; }

        static void Set(string control, bool isDown)
        {
            if (isDown ? held.Add(control) : held.Remove(control)) (isDown ? down : up)[control] = Time.frameCount;
        }

        internal static bool Edge(Dictionary<string, int> edges, string control)
        {
            int frame;
            return edges.TryGetValue(control, out frame) && frame + 1 == Time.frameCount;
        }

        static void Prune(Dictionary<string, int> edges)
        {
            foreach (KeyValuePair<string, int> e in new List<KeyValuePair<string, int>>(edges))
            {
                if (e.Value + 1 <= Time.frameCount) edges.Remove(e.Key);
            }
        }

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHooks.EndFrame += () => { Prune(down); Prune(up); };
            EngineHooks.Reset += () =>
            {
                held.Clear(); down.Clear(); up.Clear(); axes.Clear();
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            };
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return InputDevice.held.Contains("k:" + key); }
        public static bool GetKeyDown(KeyCode key) { return InputDevice.Edge(InputDevice.down, "k:" + key); }
        public static bool GetMouseButtonDown(int button) { return InputDevice.Edge(InputDevice.down, "m:" + button); }
        public static bool GetMouseButtonUp(int button) { return InputDevice.Edge(InputDevice.up, "m:" + button); }
        public static bool GetButton(string name) { return InputDevice.held.Contains("b:" + name); }
        public static bool GetButtonDown(string name) { return InputDevice.Edge(InputDevice.down, "b:" + name); }
        public static bool GetButtonUp(string name) { return InputDevice.Edge(InputDevice.up, "b:" + name); }

        public static float GetAxis(string name)
        {
            float v;
            // An axis that was never set reads 0 here. Unity throws an ArgumentException for an
            // axis that is not set up, and likewise for an unknown button name.
            return InputDevice.axes.TryGetValue(name, out v) ? v : 0f;
        }

        /// <summary>
        /// Gives the same value as GetAxis. In Unity, GetAxis smooths key-driven axes by
        /// sensitivity and gravity, while GetAxisRaw does not.
        /// </summary>
        public static float GetAxisRaw(string name) { return GetAxis(name); }
    }
}
