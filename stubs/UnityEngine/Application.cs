// Stand-in for UnityEngine.Application (Unity engine): paths under EngineLoop's folders, platform
// from the "platform" setting (default LinuxPlayer), log callbacks, Quit/OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Application values come from EngineLoop settings and folders rather than from a player. Quit
	/// sends OnApplicationQuit and saves PlayerPrefs before it sets EngineLoop.QuitRequested.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
		Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// as in Unity, logMessageReceived hears the main thread only
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (!EngineLoop.OnMainThread) return;
			LogCallback h = logMessageReceived;
			try
			{
				if (h != null) h(condition, stackTrace, type);
			}
			catch (Exception e) { Console.Error.WriteLine("log callback failed: " + e.Message); }
		}

		static string Dir(string path)
		{
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		/// <summary>The game's data folder: the assets root.</summary>
		public static string dataPath { get { return EngineLoop.AssetsRoot.Replace('\\', '/').TrimEnd('/'); } }
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static string persistentDataPath { get { return Dir(Path.Combine(EngineLoop.DataFolder, "persistent")); } }
		public static string temporaryCachePath { get { return Dir(Path.Combine(EngineLoop.DataFolder, "cache")); } }

		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform p;
				return Enum.TryParse(EngineLoop.Setting("platform", "LinuxPlayer"), true, out p) ? p : RuntimePlatform.LinuxPlayer;
			}
		}

		public static bool isPlaying { get { return true; } }
		public static string bundleIdentifier { get { return EngineLoop.Setting("bundleIdentifier", "com.game.client"); } }
		public static string version { get { return EngineLoop.Setting("appVersion", "1.0.0"); } }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static NetworkReachability internetReachability
		{
			get
			{
				NetworkReachability r;
				return Enum.TryParse(EngineLoop.Setting("reachability", "ReachableViaLocalAreaNetwork"), true, out r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		/// <summary>
		/// This only logs the URL, where Unity hands it to the system browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			EngineLoop.QuitRequested = true;
		}
	}
}
