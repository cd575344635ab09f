// Plain stand-in for the platform helper bridges (namespace PlatformHelper): device id, device
// details, photo picker, battery, analytics (TalkingData). There is no mobile platform here:
// calls log only (Debug.Log) and answer plainly; the photo picker answers with the file the
// setting `photo` names.
using UnityEngine;

namespace PlatformHelper
{
	/// <summary>The device id: made once and kept in PlayerPrefs.</summary>
	public static class SoftID
	{
		const string Key = "PlatformHelper.SoftID";
		static string s_id;

		public static void Init()
		{
			if (s_id != null) return;
			if (PlayerPrefs.HasKey(Key)) s_id = PlayerPrefs.GetString(Key);
			if (string.IsNullOrEmpty(s_id))
			{
				s_id = System.Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(Key, s_id);
				PlayerPrefs.Save();
			}
		}

		public static string id
		{
			get
			{
				if (s_id == null) Init();
				return s_id;
			}
		}
	}

	/// <summary>Device identifiers (none on this machine) and the game's enter/leave reports.</summary>
	public static class MacInfoPlugin
	{
		public static string GetDeviceImie() { return ""; }

		public static string GetDeviceIdfa() { return ""; }

		public static string GetDeviceMac() { return ""; }

		public static void OnEnterGame(params object[] info) { Debug.Log("MacInfoPlugin (stand-in): OnEnterGame " + string.Join(" ", info)); }

		public static void OnLogoutGame() { Debug.Log("MacInfoPlugin (stand-in): OnLogoutGame"); }
	}

	public static class DevicesInfo
	{
		public static void Initialize() { Debug.Log("DevicesInfo (stand-in): Initialize"); }
	}

	public static class MobileInfoInterface
	{
		public static void InitMobileInfoInterface() { Debug.Log("MobileInfoInterface (stand-in): init"); }

		/// <summary>Battery left, 0 to 1: a machine on mains is full.</summary>
		public static float GetBatteryRemain() { return 1f; }
	}

	/// <summary>The photo picker: the player "picks" the image file the setting `photo` names
	/// (under the assets folder, default photo.png); at the next frame its path goes to the
	/// scene's NotifyChoosedPhoto receiver, as the device's picker answers. No file, no answer.</summary>
	public static class DevicesOperator
	{
		public static void ShowPhotoChooseDialog(int width, int height, int index, int quality, bool showCamera = true)
		{
			string path = System.IO.Path.Combine(EngineLoop.AssetsRoot, EngineLoop.Setting("photo", "photo.png"));
			Debug.Log(string.Format("DevicesOperator (stand-in): photo picker {0}x{1} picks {2}", width, height, path));
			if (!System.IO.File.Exists(path)) return;
			PlatformInterface.Post(() =>
			{
				foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
					go.SendMessage("NotifyChoosedPhoto", path, SendMessageOptions.DontRequireReceiver);
			});
		}
	}

	public static class DeviceSetting
	{
		/// <summary>Whether the game may record audio: granted, as on a desktop.</summary>
		public static bool hasAudioRecordPermission(string arg) { return true; }
	}

	/// <summary>TalkingData analytics: log only.</summary>
	public static class TalkingDataInterface
	{
		public enum COINREWARD_TYPE
		{
			REWARD_CoinSourceMail,
		}

		public static void InitTDListener() { Debug.Log("TalkingData (stand-in): init"); }

		public static void tdgaOnReward(double amount, string reason) { Debug.Log("TalkingData (stand-in): reward " + amount + " " + reason); }

		public static void tdgaOnPurchase(string item, int number, double price) { Debug.Log("TalkingData (stand-in): purchase " + item + " x" + number + " " + price); }
	}
}
