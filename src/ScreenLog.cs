using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The on-screen log of development builds: keeps the last lines (shown by the launcher on
/// request) and passes every line to the engine log.
/// </summary>
public static class ScreenLog
{
    public const int MaxLines = 100;

    private static readonly List<string> s_lines = new List<string>();

    /// <summary>
    /// While true the log view hides the UI so it can be read.
    /// </summary>
    public static bool quickHideUIMode = false;

    /// <summary>
    /// The kept lines, oldest first.
    /// </summary>
    public static List<string> lines
    {
        get { return s_lines; }
    }

    private static string Format(string format, object[] args)
    {
        if (format == null)
        {
            return string.Empty;
        }
        if (args == null || args.Length == 0)
        {
            return format;
        }
        try
        {
            return string.Format(format, args);
        }
        catch (FormatException)
        {
            return format;
        }
    }

    private static void Add(string line)
    {
        s_lines.Add(line);
        if (s_lines.Count > MaxLines)
        {
            s_lines.RemoveAt(0);
        }
    }

    public static void Log(string format, params object[] args)
    {
        string text = Format(format, args);
        Add(text);
        Debug.Log(text);
    }

    public static void LogWarning(string format, params object[] args)
    {
        string text = Format(format, args);
        Add("[W] " + text);
        Debug.LogWarning(text);
    }

    public static void LogError(string format, params object[] args)
    {
        string text = Format(format, args);
        Add("[E] " + text);
        Debug.LogError(text);
    }

    /// <summary>
    /// Logs the current call stack.
    /// </summary>
    public static void LogStackTrace()
    {
        Log(Environment.StackTrace);
    }

    public static void Clear()
    {
        s_lines.Clear();
    }
}
