// Stand-in for Unity: UnityEngine.Input, fed by the host. Events the host queues are applied together at the
// start of the next frame; "down"/"up" states last that one frame. Positions are in pixels, origin bottom-left.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static Vector3 ms_mousePosition;
        private static readonly bool[] ms_mouseHeld = new bool[3];
        private static readonly HashSet<KeyCode> ms_keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ms_keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<string> ms_buttonsDown = new HashSet<string>();
        private static readonly HashSet<string> ms_buttonsUp = new HashSet<string>();
        private static readonly HashSet<string> ms_buttonsHeld = new HashSet<string>();
        private static readonly Dictionary<string, float> ms_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get { return ms_mousePosition; } }

        public static bool anyKey
        {
            get { return ms_keysHeld.Count > 0 || ms_buttonsHeld.Count > 0 || ms_mouseHeld[0] || ms_mouseHeld[1] || ms_mouseHeld[2]; }
        }

        // A desktop player lies on its side and has no touch screen.
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetKeyDown(KeyCode key) { return ms_keysDown.Contains(key); }

        internal static bool GetMouseButton(int button) { return button >= 0 && button < 3 && ms_mouseHeld[button]; }

        // Virtual buttons: "Fire1".."Fire3" are the mouse buttons, others (e.g. "XBox A") are pressed by name.
        public static bool GetButtonDown(string buttonName) { return ms_buttonsDown.Contains(buttonName); }
        /// <summary>
        /// An undefined button name gives false here and in GetButtonDown, where Unity throws an
        /// ArgumentException instead.
        /// </summary>
        public static bool GetButtonUp(string buttonName) { return ms_buttonsUp.Contains(buttonName); }

        // Axes are set by the host; "Mouse ScrollWheel" comes from the wheel and lasts one frame.
        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set gives 0 here, whereas Unity throws an ArgumentException
            // for a name that is not a defined axis.
            return ms_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        // ---- fed by the engine's frame from the host's queue ----

        internal static void BeginFrame()
        {
            ms_keysDown.Clear();
            ms_buttonsDown.Clear();
            ms_buttonsUp.Clear();
            ms_axes.Remove("Mouse ScrollWheel");
        }

        internal static void SetAxis(string name, float value)
        {
            ms_axes[name] = value;
        }

        internal static void SetMousePosition(Vector3 position)
        {
            ms_mousePosition = position;
        }

        internal static void SetMouseButton(int button, bool down)
        {
            ms_mouseHeld[button] = down;
            SetButton("Fire" + (button + 1), down);
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                if (ms_keysHeld.Add(key))
                {
                    ms_keysDown.Add(key);
                }
            }
            else
            {
                ms_keysHeld.Remove(key);
            }
        }

        internal static void SetButton(string name, bool down)
        {
            if (down)
            {
                if (ms_buttonsHeld.Add(name))
                {
                    ms_buttonsDown.Add(name);
                }
            }
            else if (ms_buttonsHeld.Remove(name))
            {
                ms_buttonsUp.Add(name);
            }
        }

        internal static void Reset()
        {
            ms_mousePosition = Vector3.zero;
            ms_mouseHeld[0] = ms_mouseHeld[1] = ms_mouseHeld[2] = false;
            ms_keysHeld.Clear();
            ms_buttonsHeld.Clear();
            ms_axes.Clear();
            BeginFrame();
        }
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
        public int tapCount { get; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum DeviceOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        S = 115,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }
}
