/*
 * Writes each log message both to the engine console and, as a time-stamped line, to a per-folder
 * file under the persistent data folder. Every public method first builds the text with Format and
 * then hands it to the matching Debug call and to Write, which appends "[time] LEVEL text" to
 * "<folder>.log". Calls without a folder go to "Common.log", and enum folders use the member's
 * name as the file name. One lazily created shared instance serves callers, and its lock
 * serializes the file appends.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Log folders (files) of ULogFile.
    /// </summary>
    public enum ULogFolderEnum
    {
        RunningLog,
        UpdateLaunchFlow,
        AssetsLog,
    }

    /// <summary>
    /// Writes the client's logs: every line goes to the engine log and is appended, with the time,
    /// to "Log/&lt;folder&gt;.log" under the persistent data folder (folder "Common" for Log,
    /// LogWarning and LogError). The file writes never throw.
    /// </summary>
    public class ULogFile
    {
        /// <summary>
        /// Folder names used by the callers of LogEx.
        /// </summary>
        public static class CommonLogType
        {
            /// <summary>
            /// Names the same file as ULogFolderEnum.RunningLog, since enum folders are written
            /// under their member name.
            /// </summary>
            public const string csRunningLog = "RunningLog";
        }

        private static ULogFile s_sharedInstance;
        private readonly object m_lock = new object();

        public static ULogFile sharedInstance
        {
            get
            {
                // The instance is created on first access and then reused.
                if (s_sharedInstance == null)
                {
                    s_sharedInstance = new ULogFile();
                }
                return s_sharedInstance;
            }
        }

        /// <summary>
        /// Folder of the log files.
        /// </summary>
        public string logFolder
        {
            get { return Application.persistentDataPath + "/Log"; }
        }

        /// <summary>
        /// Returns an empty string for a null format. With no arguments the format is returned
        /// unchanged, so "a {0}" stays literal.
        /// </summary>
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
                // On a bad format the arguments are appended after it with spaces: "x {1}" with
                // "a" gives "x {1} a".
                StringBuilder sb = new StringBuilder(format);
                for (int i = 0; i < args.Length; i++)
                {
                    sb.Append(' ').Append(args[i]);
                }
                return sb.ToString();
            }
        }

        private void Write(string folder, string level, string text)
        {
            try
            {
                // The lock keeps appends from different threads from interleaving within the one
                // file.
                lock (m_lock)
                {
                    string dir = logFolder;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    // Each entry is one line, for example "[time] WARNING text", ending in a bare
                    // "\n".
                    File.AppendAllText(Path.Combine(dir, folder + ".log"),
                        string.Format("[{0}] {1} {2}\n", global::Utils.GetFormatedLocalTime(), level, text));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null message is formatted as "{0}" with a null argument and so is written as empty
        /// text.
        /// </summary>
        public void Log(object message)
        {
            LogEx("Common", "{0}", message);
        }

        public void Log(string format, params object[] args)
        {
            LogEx("Common", format, args);
        }

        public void LogWarning(string format, params object[] args)
        {
            LogWarningEx("Common", format, args);
        }

        public void LogError(string format, params object[] args)
        {
            LogErrorEx("Common", format, args);
        }

        public void LogException(Exception e)
        {
            Debug.LogException(e);
            // A null exception is still written to the file, as the text "null".
            Write("Common", "EXCEPTION", e == null ? "null" : e.ToString());
        }

        public void LogEx(string folder, string format, params object[] args)
        {
            string text = Format(format, args);
            Debug.Log(text);
            Write(folder, "INFO", text);
        }

        public void LogWarningEx(string folder, string format, params object[] args)
        {
            string text = Format(format, args);
            Debug.LogWarning(text);
            Write(folder, "WARNING", text);
        }

        public void LogErrorEx(string folder, string format, params object[] args)
        {
            string text = Format(format, args);
            Debug.LogError(text);
            Write(folder, "ERROR", text);
        }

        /// <summary>
        /// Wrapping the argument in an array keeps an array argument as the single {0} value rather
        /// than spreading it into several arguments.
        /// </summary>
        public void LogEx<T>(string folder, string format, T arg)
        {
            LogEx(folder, format, new object[] { arg });
        }

        public void LogWarningEx<T>(string folder, string format, T arg)
        {
            LogWarningEx(folder, format, new object[] { arg });
        }

        public void LogErrorEx<T>(string folder, string format, T arg)
        {
            LogErrorEx(folder, format, new object[] { arg });
        }

        /// <summary>
        /// folder.ToString() gives the member name, so RunningLog writes "RunningLog.log".
        /// </summary>
        public void LogEx(ULogFolderEnum folder, string format, params object[] args)
        {
            LogEx(folder.ToString(), format, args);
        }

        public void LogWarningEx(ULogFolderEnum folder, string format, params object[] args)
        {
            LogWarningEx(folder.ToString(), format, args);
        }

        public void LogErrorEx(ULogFolderEnum folder, string format, params object[] args)
        {
            LogErrorEx(folder.ToString(), format, args);
        }
    }
}
