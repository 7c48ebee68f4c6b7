// Stand-in for Unity: UnityEngine.Screen. The window is 1024x768 until the game changes the resolution, which
// takes effect at the end of the frame, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Screen
    {
        private static int ms_width = 1024;
        private static int ms_height = 768;
        private static bool ms_fullScreen;
        private static bool ms_showCursor = true;
        private static ScreenOrientation ms_orientation = ScreenOrientation.LandscapeLeft;
        private static readonly Resolution ms_desktop = new Resolution(1920, 1080);
        private static readonly Resolution[] ms_resolutions = DefaultResolutions();
        private static Resolution? ms_pending;
        private static bool ms_pendingFullScreen;

        public static int width { get { return ms_width; } }
        public static int height { get { return ms_height; } }

        /// <summary>
        /// Read-only in this stub; in Unity, Screen.fullScreen can also be set, which switches the
        /// display between windowed and full screen.
        /// </summary>
        public static bool fullScreen
        {
            get { return ms_fullScreen; }
        }

        public static bool showCursor
        {
            get { return ms_showCursor; }
            set { ms_showCursor = value; }
        }

        public static ScreenOrientation orientation
        {
            get { return ms_orientation; }
            set { ms_orientation = value; }
        }

        // The display's own mode when windowed, the current mode in full screen.
        public static Resolution currentResolution
        {
            get { return ms_fullScreen ? new Resolution(ms_width, ms_height) : ms_desktop; }
        }

        // The full-screen modes the display supports, smallest first.
        public static Resolution[] resolutions
        {
            get { return (Resolution[])ms_resolutions.Clone(); }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            ms_pending = new Resolution(width, height);
            ms_pendingFullScreen = fullscreen;
        }

        internal static void EndFrame()
        {
            if (ms_pending.HasValue)
            {
                ms_width = ms_pending.Value.width;
                ms_height = ms_pending.Value.height;
                ms_fullScreen = ms_pendingFullScreen;
                ms_pending = null;
            }
        }

        private static Resolution[] DefaultResolutions()
        {
            List<Resolution> modes = new List<Resolution>();
            int[] sizes = { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 };
            for (int i = 0; i < sizes.Length; i += 2)
            {
                modes.Add(new Resolution(sizes[i], sizes[i + 1]));
            }
            return modes.ToArray();
        }

        internal static void Reset()
        {
            ms_width = 1024;
            ms_height = 768;
            ms_fullScreen = false;
            ms_showCursor = true;
            ms_orientation = ScreenOrientation.LandscapeLeft;
            ms_pending = null;
        }
    }

    /// <summary>
    /// Width and height can't be set from outside here, and there is no refreshRate; Unity's
    /// Resolution lets both be set and also carries a refresh rate.
    /// </summary>
    public struct Resolution
    {
        private int m_width;
        private int m_height;

        internal Resolution(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public int width { get { return m_width; } }
        public int height { get { return m_height; } }

        public override string ToString() { return m_width + " x " + m_height; }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }
}
