using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Collects the client's error reports (exceptions and errors from the engine log, and the ones
/// code passes to LogHandler) to send to the log server. This build has no log server: reports
/// are written to the "Upload" log file and kept in memory (the last MaxReports).
/// </summary>
public static class LogUploader
{
    public const int MaxReports = 50;

    private static bool s_initialized;
    private static readonly List<string> s_reports = new List<string>();

    public static List<string> reports
    {
        get { return s_reports; }
    }

    /// <summary>
    /// Starts listening to the engine log once.
    /// </summary>
    public static void Init()
    {
        if (s_initialized)
        {
            return;
        }
        s_initialized = true;
        Application.logMessageReceived += LogHandler;
    }

    /// <summary>
    /// Records errors, asserts and exceptions; other log types are ignored.
    /// </summary>
    public static void LogHandler(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert)
        {
            return;
        }
        string report = string.Format("{0}: {1}\n{2}", type, condition, stackTrace);
        s_reports.Add(report);
        if (s_reports.Count > MaxReports)
        {
            s_reports.RemoveAt(0);
        }
        // Written straight to the file: ULogFile's error path would log to the engine again
        // and come back here.
        try
        {
            string dir = Application.persistentDataPath + "/Log";
            System.IO.Directory.CreateDirectory(dir);
            System.IO.File.AppendAllText(dir + "/Upload.log", "[" + Utils.GetFormatedLocalTime() + "] " + report + "\n");
        }
        catch (System.Exception)
        {
        }
    }
}
