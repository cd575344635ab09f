using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The client's version: app and resource version, package level, developer switch and the
/// server list URL. LoadFileContain reads the packaged "version.txt" of the data folder;
/// LoadFile then applies the writable copy an update left in the persistent folder. Both files
/// hold key=value lines (appVersion, resVersion, pkgLevel, developer, serverListURL); the
/// setting "serverListUrl" overrides the file's URL.
/// </summary>
public class LocalVersion : Singleton<LocalVersion>
{
    public const string FileName = "version.txt";

    public string appVersion = "1.0.0";
    public string resVersion = "1.0.0";
    /// <summary>
    /// How many resource updates the package already contains; 99 means all of them.
    /// </summary>
    public int pkgLevel = 0;
    /// <summary>
    /// Development build: test server lists and extra messages.
    /// </summary>
    public bool developer = false;
    private string m_serverListURL = string.Empty;
    private bool m_loaded;

    public string serverListURL
    {
        get { return UnityEngine.EngineLoop.Setting("serverListUrl", m_serverListURL); }
    }

    /// <summary>
    /// Reads the packaged version file once.
    /// </summary>
    public void LoadFileContain()
    {
        if (m_loaded)
        {
            return;
        }
        m_loaded = true;
        Apply(Application.dataPath + "/" + FileName);
    }

    /// <summary>
    /// Applies the version file at path, or the persistent folder's copy when path is empty.
    /// </summary>
    public void LoadFile(string path)
    {
        LoadFileContain();
        if (string.IsNullOrEmpty(path))
        {
            path = Application.persistentDataPath + "/" + FileName;
        }
        Apply(path);
    }

    private void Apply(string path)
    {
        if (!File.Exists(path))
        {
            return;
        }
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            int eq = line.IndexOf('=');
            if (eq <= 0)
            {
                continue;
            }
            values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        string v;
        if (values.TryGetValue("appVersion", out v))
        {
            appVersion = v;
        }
        if (values.TryGetValue("resVersion", out v))
        {
            resVersion = v;
        }
        int level;
        if (values.TryGetValue("pkgLevel", out v) && int.TryParse(v, out level))
        {
            pkgLevel = level;
        }
        if (values.TryGetValue("developer", out v))
        {
            developer = v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
        }
        if (values.TryGetValue("serverListURL", out v))
        {
            m_serverListURL = v;
        }
    }
}
