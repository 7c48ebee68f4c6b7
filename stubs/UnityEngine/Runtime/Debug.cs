// Stand-in for Unity: UnityEngine.Debug. Messages go to the host's log (stdout by default).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Host.Log(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Host.Log(LogType.Error, message);
        }

        /// <summary>
        /// Internal here, whereas Unity's Debug.LogException is public.
        /// </summary>
        internal static void LogException(Exception exception)
        {
            Host.Log(LogType.Exception, exception);
        }
    }

    internal enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
