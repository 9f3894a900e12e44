/*
 * Static pass-through to Unity's Debug logging: each method forwards its message, or its format
 * string and arguments, unchanged to the matching Debug.Log, LogWarning or LogError call.
 */
using UnityEngine;

public static class DebugConsole
{
    public static void Log(object p_message)
    {
        Debug.Log(p_message);
    }

    public static void LogFormat(string p_format, params object[] p_args)
    {
        Debug.LogFormat(p_format, p_args);
    }

    public static void LogWarning(object p_message)
    {
        Debug.LogWarning(p_message);
    }

    public static void LogWarningFormat(string p_format, params object[] p_args)
    {
        Debug.LogWarningFormat(p_format, p_args);
    }

    public static void LogError(object p_message)
    {
        Debug.LogError(p_message);
    }

    public static void LogErrorFormat(string p_format, params object[] p_args)
    {
        Debug.LogErrorFormat(p_format, p_args);
    }
}
