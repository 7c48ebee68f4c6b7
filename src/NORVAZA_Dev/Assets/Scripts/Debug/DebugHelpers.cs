/*
 * Assertion and logging helpers that exist only in builds defining NORVAZA_DEBUG. The Conditional
 * attribute removes every call to them, including evaluation of their arguments, when that symbol
 * is absent. A failed assert throws rather than logs, and the logging methods prefix each message
 * with the level's time-step and update frame indices so entries can be matched to frames.
 */
using System.Diagnostics;
using UnityEngine;
using System;

public static class DebugHelpers
{
    [Conditional("NORVAZA_DEBUG")]
    public static void Assert(bool expression)
    {
        if (!expression)
        {
            // Throwing stops the caller at the failed check instead of letting execution continue
            // with bad state.
            throw new ApplicationException("Assertion failed");
        }
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void Assert(bool expression, string message)
    {
        if (!expression)
        {
            throw new ApplicationException("Assertion failed (" + message + ")");
        }
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(Level.TimeStepFrameIndex + ", " + Level.UpdateFrameIndex + " : " + message);
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void MattLog(object message)
    {
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void ShaneLog(object message)
    {
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void TamirLog(object message)
    {
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(Level.TimeStepFrameIndex + ", " + Level.UpdateFrameIndex + " : " + message);
    }

    [Conditional("NORVAZA_DEBUG")]
    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(Level.TimeStepFrameIndex + ", " + Level.UpdateFrameIndex + " : " + message);
    }
}
