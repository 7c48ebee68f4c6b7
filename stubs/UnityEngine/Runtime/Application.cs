// Stand-in for Unity: UnityEngine.Application, a desktop player run by the host.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string ms_loadedLevelName = string.Empty;
        private static string ms_levelToLoad;
        private static string ms_persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityPlayer", "persistent");
        private static int ms_targetFrameRate = -1;

        public static string loadedLevelName { get { return ms_loadedLevelName; } }

        // True from LoadLevel until the new level is built (the end of the frame).
        public static bool isLoadingLevel { get { return ms_levelToLoad != null; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(ms_persistentDataPath);
                return ms_persistentDataPath;
            }
        }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static int targetFrameRate
        {
            get { return ms_targetFrameRate; }
            set { ms_targetFrameRate = value; }
        }

        // The level is changed at the end of the frame.
        public static void LoadLevel(string name)
        {
            ms_levelToLoad = name;
        }

        // Nothing is opened: the address is recorded for the host, which prints it.
        public static void OpenURL(string url)
        {
            Host.RecordOpenURL(url);
        }

        // The host stops after this frame.
        public static void Quit()
        {
            Host.RecordQuit();
        }

        internal static string TakeLevelToLoad()
        {
            string name = ms_levelToLoad;
            ms_levelToLoad = null;
            return name;
        }

        internal static void SetLoadedLevel(string name)
        {
            ms_loadedLevelName = name;
        }

        internal static void SetPersistentDataPath(string path)
        {
            ms_persistentDataPath = path;
        }

        internal static void Reset()
        {
            ms_loadedLevelName = string.Empty;
            ms_levelToLoad = null;
            ms_targetFrameRate = -1;
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        XBOX360 = 10,
        Android = 11,
        LinuxPlayer = 13
    }
}
