// Plain stand-in for the platform SDK bridge (PlatformInterface): there is no platform SDK here.
// - Sign-in (Login) answers, one frame later, through callback_onLoginSuccess with the account
//   of the setting `account` ("token;userID;userName", all the account).
// - The server list (GetServerList) is fetched over HTTP from the setting `serverListUrl`; the
//   text goes to callback_onGetServerListSuccess, a failure gives callback_onGetServerListFail "".
// - Billing always answers unpaid: Pay answers through callback_onFail with no bill; the pay
//   list holds the offers of the file that the setting `payList` names (default paylist.json).
// - Permissions are granted (as on a desktop); analytics, talk rooms and the rest only log.
// Callbacks run on the main thread, from the player loop, as the SDK's messages do in Unity.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using UnityEngine;

public static class PlatformInterface
{
	public const string AndroidPermission_RecordAudio = "android.permission.RECORD_AUDIO";
	public const string AndroidPermission_Camera = "android.permission.CAMERA";

	public delegate void RequestPermissionHandler(bool granted, string permission, string mark);

	public static Action<string> callback_GetPayList;
	public static Action<string> callback_onLoginSuccess;
	public static Action<string> callback_onLoginFailed;
	public static Action<string> callback_onGetNoticeSuccess;
	public static Action<string> callback_onLogout;
	public static Action<string> callback_onGetPayListSuccess;
	public static Action<string> callback_onSuccess;
	public static Action<string> callback_onFail;
	public static Action<string> callback_onCancel;
	public static Action<string> callback_onGetServerListSuccess;
	public static Action<string> callback_onGetServerListFail;
	public static Action<string> callback_onKeyEvent;
	public static Action<string> callback_onResume;
	public static Action<float> callback_onPaySuccess;

	static event RequestPermissionHandler s_requestPermission;

	static readonly ConcurrentQueue<Action> s_pending = new ConcurrentQueue<Action>();
	static PlatformCallbackPump s_pump;
	static readonly HttpClient s_http = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

	/// <summary>The account that sign-in answers with (setting `account`).</summary>
	public static string Account { get { return EngineLoop.Setting("account", "player"); } }

	/// <summary>The server list address (setting `serverListUrl`).</summary>
	public static string ServerListUrl { get { return EngineLoop.Setting("serverListUrl", "http://127.0.0.1:8080/serverlist"); } }

	static void Log(string what) { Debug.Log("PlatformInterface (stand-in): " + what); }

	/// <summary>Runs the action on the main thread at the next frame, as an SDK message would arrive.</summary>
	internal static void Post(Action action)
	{
		s_pending.Enqueue(action);
		EnsurePump();
	}

	static void EnsurePump()
	{
		if (s_pump != null) return;
		GameObject go = new GameObject("[PlatformSDK stand-in]");
		UnityEngine.Object.DontDestroyOnLoad(go);
		s_pump = go.AddComponent<PlatformCallbackPump>();
	}

	internal static void RunPending()
	{
		Action action;
		while (s_pending.TryDequeue(out action))
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	internal static void PumpGone(PlatformCallbackPump pump)
	{
		if (s_pump == pump) s_pump = null;
	}

	static void Call(Action<string> callback, string value)
	{
		if (callback != null) callback(value);
	}

	// ---- sign-in -------------------------------------------------------------------------------

	public static void initThirdSdk() { Log("initThirdSdk"); }

	/// <summary>Signs in with the account of the settings; the result comes to callback_onLoginSuccess.</summary>
	public static void Login()
	{
		string account = Account;
		Log("Login as " + account);
		Post(() =>
		{
			if (string.IsNullOrEmpty(account)) Call(callback_onLoginFailed, "{\"type\":\"0\"}");
			else Call(callback_onLoginSuccess, account + ";" + account + ";" + account);
		});
	}

	/// <summary>Signs out; callback_onLogout follows, as the SDK's logout does.</summary>
	public static void Logout()
	{
		Log("Logout");
		Post(() => Call(callback_onLogout, ""));
	}

	public static string GetPlatformName() { return "standin"; }

	public static string GetClientId() { return "standin"; }

	/// <summary>The SDK's service addresses: every service at the server list address's folder.</summary>
	public static string GetEveData()
	{
		string url = ServerListUrl;
		string baseUrl = url.EndsWith("serverlist") ? url.Substring(0, url.Length - "serverlist".Length) : (url.EndsWith("/") ? url : url + "/");
		SimpleJSON.JSONClass data = new SimpleJSON.JSONClass();
		foreach (string key in new[] { "status", "auth", "callback", "datacenter_service", "log", "pay", "serverlist" })
			data.Add(key, new SimpleJSON.JSONData(baseUrl));
		return data.ToString();
	}

	/// <summary>Fetches the server list from serverListUrl; the text comes to callback_onGetServerListSuccess.</summary>
	public static void GetServerList(string version)
	{
		string url = ServerListUrl;
		Log("GetServerList from " + url);
		s_http.GetStringAsync(url).ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled || string.IsNullOrEmpty(t.Result))
			{
				string why = t.Exception != null ? t.Exception.GetBaseException().Message : "empty answer";
				s_pending.Enqueue(() =>
				{
					Log("GetServerList failed: " + why);
					Call(callback_onGetServerListFail, "");
				});
			}
			else
			{
				string text = t.Result;
				s_pending.Enqueue(() => Call(callback_onGetServerListSuccess, text));
			}
		});
		// The answer arrives on a worker thread: it only queues, the pump (made here, on the
		// main thread) runs it.
		EnsurePump();
	}

	/// <summary>Asks for the platform's notices; there are none.</summary>
	public static void ReqNotice(string type)
	{
		Log("ReqNotice " + type);
		Post(() => Call(callback_onGetNoticeSuccess, "{\"message\":\"success\",\"data\":[]}"));
	}

	public static void OpenGameCenter() { Log("OpenGameCenter"); }

	/// <summary>Whether the platform shows an exit dialog of its own: it has none.</summary>
	public static int GetExitUI() { return 0; }

	public static void Exit()
	{
		Log("Exit");
		Application.Quit();
	}

	// ---- billing (always unpaid) ---------------------------------------------------------------

	/// <summary>
	/// Asks for the offers of a category ("" for all): those of the JSON file that the setting
	/// `payList` names (under the assets folder, default paylist.json), none without the file.
	/// </summary>
	public static void GetPayList(bool refresh, string category)
	{
		Log("GetPayList " + category);
		string file = System.IO.Path.Combine(EngineLoop.AssetsRoot, EngineLoop.Setting("payList", "paylist.json"));
		SimpleJSON.JSONArray offers = new SimpleJSON.JSONArray();
		SimpleJSON.JSONNode all = System.IO.File.Exists(file) ? SimpleJSON.JSONNode.Parse(System.IO.File.ReadAllText(file)) : null;
		for (int i = 0; all != null && i < all.Count; i++)
		{
			if (category.Length == 0 || string.Equals(all[i]["category"].Value, category, StringComparison.OrdinalIgnoreCase))
				offers.Add(all[i]);
		}
		string json = offers.ToString();
		Post(() => Call(callback_onGetPayListSuccess ?? callback_GetPayList, json));
	}

	/// <summary>Starts a payment: it always fails (no bill), through callback_onFail.</summary>
	public static void Pay(string item, string name, string category, int amount, float price, string currency, string platform, string extra,
		string gold, string guildName, string roleId, string roleLevel, string roleName, string serverId, string serverName, string vipLevel)
	{
		Log(string.Format("Pay {0} ({1}) x{2}: refused, billing is not available", item, name, amount));
		Post(() => Call(callback_onFail, "{\"code\":\"-1\",\"message\":\"billing not available\",\"billNo\":\"\",\"accessToken\":\"\"}"));
	}

	public static void payFeedback(string orderId) { Log("payFeedback " + orderId); }

	public static void PaySuccess(float money) { Log("PaySuccess " + money); }

	public static void getOrderList(object serverId, object roleId) { Log("getOrderList " + serverId + " " + roleId); }

	public static void SetGameGoldBalance(object balance) { Log("SetGameGoldBalance " + balance); }

	// ---- analytics (log only) ------------------------------------------------------------------

	public static void LogMark(int mark) { Log("LogMark " + mark); }

	public static void LogMark(Enum mark) { LogMark(Convert.ToInt32(mark)); }

	public static void SetAreaInfo(object serverId, object serverName) { Log("SetAreaInfo " + serverId + " " + serverName); }

	public static void SetRoleInfo(object roleName, object roleId, object career, object fight, object diamond, object level)
	{
		Log(string.Format("SetRoleInfo {0} {1} {2} {3} {4} {5}", roleName, roleId, career, fight, diamond, level));
	}

	public static void CreatRoleEvent(object roleName, object roleId, object serverId, object serverName, object createTime, object archiveTime)
	{
		Log(string.Format("CreatRoleEvent {0} {1} {2} {3} {4} {5}", roleName, roleId, serverId, serverName, createTime, archiveTime));
	}

	public static void LoginEvent(object serverId) { Log("LoginEvent " + serverId); }

	public static void Server_RoleEvent(params object[] info) { Log("Server_RoleEvent " + string.Join(" ", info)); }

	public static void RoleLevelUpEvent(params object[] info) { Log("RoleLevelUpEvent " + string.Join(" ", info)); }

	// ---- talk rooms (log only) -----------------------------------------------------------------

	public static void JoinTalkRoom(int schema, object roomId, object roleId) { Log("JoinTalkRoom " + schema + " " + roomId + " " + roleId); }

	public static void LeaveTalkRoom() { Log("LeaveTalkRoom"); }

	public static void ExitIMAndTalk() { Log("ExitIMAndTalk"); }

	// ---- permissions (granted) -----------------------------------------------------------------

	public static void AddRequestPermissionEvent(RequestPermissionHandler handler) { s_requestPermission += handler; }

	public static void RemoveRequestPermissionEvent(RequestPermissionHandler handler) { s_requestPermission -= handler; }

	/// <summary>Asks for a permission; it is granted, and the answer comes to the permission handlers.</summary>
	public static void RequestPermission(string permission, string mark)
	{
		Log("RequestPermission " + permission + " (granted)");
		Post(() =>
		{
			RequestPermissionHandler handlers = s_requestPermission;
			if (handlers != null) handlers(true, permission, mark);
		});
	}
}

/// <summary>Runs the stand-in SDK's callbacks from the player loop.</summary>
public class PlatformCallbackPump : MonoBehaviour
{
	protected virtual void Update() { PlatformInterface.RunPending(); }

	protected virtual void OnDestroy() { PlatformInterface.PumpGone(this); }
}
