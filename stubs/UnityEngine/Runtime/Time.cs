// Stand-in for Unity: UnityEngine.Time. Each frame the host runs advances time by a fixed step (1/60 s)
// scaled by timeScale; realtimeSinceStartup advances by the unscaled step.
namespace UnityEngine
{
    public static class Time
    {
        private const float Step = 1f / 60f;

        private static float ms_time;
        private static float ms_deltaTime;
        private static float ms_realtime;
        private static float ms_timeScale = 1f;
        private static int ms_frameCount;

        public static float time { get { return ms_time; } }
        public static float deltaTime { get { return ms_deltaTime; } }
        public static float realtimeSinceStartup { get { return ms_realtime; } }
        public static int frameCount { get { return ms_frameCount; } }

        public static float timeScale
        {
            get { return ms_timeScale; }
            set { ms_timeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame()
        {
            ++ms_frameCount;
            ms_realtime += Step;
            ms_deltaTime = Step * ms_timeScale;
            ms_time += ms_deltaTime;
        }

        internal static void Reset()
        {
            ms_time = 0f;
            ms_deltaTime = 0f;
            ms_realtime = 0f;
            ms_timeScale = 1f;
            ms_frameCount = 0;
        }
    }
}
