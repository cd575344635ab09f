using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Database
{
	/// <summary>
	/// The client's global settings (ConfigManager.global): "Path.To.Key = value" lines of the text
	/// file global.txt beside config.bt ('#' starts a comment). Readers enter a section with
	/// PushPath("Root.Debug"), read keys relative to it with GetString, and leave it with PopPath.
	/// </summary>
	public class GlobalConfig
	{
		private readonly Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.Ordinal);
		private readonly Stack<string> m_paths = new Stack<string>();

		public static GlobalConfig Load(string file)
		{
			GlobalConfig cfg = new GlobalConfig();
			if (File.Exists(file))
			{
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw;
					int hash = line.IndexOf('#');
					if (hash >= 0)
						line = line.Substring(0, hash);
					int eq = line.IndexOf('=');
					if (eq <= 0)
						continue;
					cfg.m_values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
			}
			return cfg;
		}

		public string currentPath
		{
			get { return m_paths.Count > 0 ? m_paths.Peek() : ""; }
		}

		/// <summary>
		/// Enters a section; a path is absolute ("Root.Debug").
		/// </summary>
		public void PushPath(string path)
		{
			m_paths.Push(path ?? "");
		}

		public void PopPath()
		{
			if (m_paths.Count > 0)
				m_paths.Pop();
		}

		public void SetString(string key, string value)
		{
			m_values[FullKey(key)] = value;
		}

		/// <summary>
		/// The value of key in the current section, or "" when it is not set (logged as a warning
		/// when warnIfMissing).
		/// </summary>
		public string GetString(string key, bool warnIfMissing = true)
		{
			string value;
			if (m_values.TryGetValue(FullKey(key), out value))
				return value;
			if (warnIfMissing)
				Debug.LogWarning("GlobalConfig: no value for " + FullKey(key));
			return "";
		}

		private string FullKey(string key)
		{
			string path = currentPath;
			return string.IsNullOrEmpty(path) ? key : path + "." + key;
		}
	}
}
