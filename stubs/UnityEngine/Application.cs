// Stand-in for UnityEngine.Application (Unity engine): paths under EngineLoop's folders, platform
// from the "platform" setting (default LinuxPlayer), log callbacks, Quit/OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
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
		public static event LogCallback logMessageReceivedThreaded;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback h = logMessageReceived;
			LogCallback t = logMessageReceivedThreaded;
			try
			{
				if (h != null) h(condition, stackTrace, type);
				if (t != null) t(condition, stackTrace, type);
			}
			catch (Exception e) { Console.Error.WriteLine("log callback failed: " + e.Message); }
		}

		[Obsolete("use logMessageReceived")]
		public static void RegisterLogCallback(LogCallback handler) { logMessageReceived += handler; }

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
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string bundleIdentifier { get { return EngineLoop.Setting("bundleIdentifier", "com.game.client"); } }
		public static string identifier { get { return bundleIdentifier; } }
		public static string version { get { return EngineLoop.Setting("appVersion", "1.0.0"); } }
		public static string productName { get { return EngineLoop.Setting("productName", "Game"); } }
		public static string unityVersion { get { return "5.6.7f1"; } }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static NetworkReachability internetReachability
		{
			get
			{
				NetworkReachability r;
				return Enum.TryParse(EngineLoop.Setting("reachability", "ReachableViaLocalAreaNetwork"), true, out r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Messages_OnApplicationQuit();
			PlayerPrefs.Save();
			EngineLoop.QuitRequested = true;
		}

		static void Messages_OnApplicationQuit()
		{
			foreach (GameObject root in EngineLoop.Roots()) Messages.Broadcast(root.transform, "OnApplicationQuit");
		}
	}
}
