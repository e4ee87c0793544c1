using System;
using UnityEngine;

/// <summary>
/// Logging wrapper used by the scenario code. Errors carry a tag naming the subsystem, written
/// in front of the message, e.g. "[SCENARIO] ...".
/// </summary>
public static class UDebug
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string tag, string message)
    {
        Debug.LogError(string.Format("[{0}] {1}", tag, message));
    }

    public static void LogErrorFormat(string tag, string format, params object[] args)
    {
        LogError(tag, string.Format(format, args));
    }

    public static void LogException(Exception exception)
    {
        Debug.LogException(exception);
    }

    public static void Assert(bool condition, string message)
    {
        Debug.Assert(condition, message);
    }
}

/// <summary>
/// Tags for UDebug.LogError.
/// </summary>
public static class TAGConstants
{
    public const string SCENARIO = "SCENARIO";
}
