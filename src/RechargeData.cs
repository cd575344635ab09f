/*
 * Keeps a static cache of pay-list entries grouped by recharge type, filled from a JSON array that
 * the platform layer returns, and runs the purchase flow around it. GetPayData answers from the
 * cache at once, or stores the callback and asks the platform for the list. OnGetPayList later
 * parses the JSON, fills the cache, runs and removes each pending callback, then asks the server
 * which gift entries are still open. Pay hands one entry to the platform; OnPayCallback, while
 * dealPayCallback is set, forwards the bill number to the server, whose replies update entries and
 * the open panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using SimpleJSON;
using Network;
using Network.Handler;
using Network.Messages;
using PelnoTra;
using Locale;

/// <summary>
/// 订单管理器
/// </summary>
public class RechargeData
{
	#region 金钱标记

	/// <summary>
	/// Returns "$" on every platform, because the first assignment is overwritten before the
	/// return.
	/// </summary>
	public static string GetCashFlag()
	{
		string ret = "￥";
		ret = "$";
		return ret;
	}

	#endregion

	/// <summary>
	/// Sends one client event tagged with the enum's numeric value and the current game time cast
	/// to uint, then logs the send result; nothing here retries a failed send.
	/// </summary>
	public static void ReportEvent(TRechargeEvent evt, string param)
	{
		var msg = new Network.Messages.U2GS_RecClientEvent();
		msg.m_eventID = (uint) evt;
		msg.m_eventTime = (uint) GameTime.GetCurTime;
		msg.m_eventArgs = param;
		var ret = Network.Networker.Instance.SendMessage(msg);
		ULogFile.sharedInstance.Log("ReportEvent:{0},{1}, {2}", evt, param, ret);
	}

	/// <summary>
	/// 本地缓存数据
	/// </summary>
	protected static Dictionary<TRechargeType, OnRecvPayList> s_onRecvPayListCall = new Dictionary<TRechargeType, OnRecvPayList>();
	/// <summary>
	/// A missing key means the list for that type must be fetched from the platform, which is what
	/// GetPayData checks.
	/// </summary>
	private static Dictionary<TRechargeType, List<TPayData>> s_rcData = new Dictionary<TRechargeType, List<TPayData>>();
	/// <summary>
	/// While false, OnPayCallback drops SDK pay callbacks; code outside this class can only write
	/// it, through dealPayCallback.
	/// </summary>
	private static bool s_dealPayCallback = false;

	public static bool dealPayCallback
	{
		set { s_dealPayCallback = value; }
	}

	/// <summary>
	/// Receives the cache's own list instance for the type, so changes the receiver makes to the
	/// list show in the cache.
	/// </summary>
	public delegate void OnRecvPayList(TRechargeType type, List<TPayData> rcdata);

	/// <summary>
	/// 缓存充值列表数据,接收界面
	/// </summary>
	/// <param name="json"></param>
	public static void OnGetPayList(string json)
	{
		// Expects an array of entries; each entry's array index becomes its id, so ids count
		// across all types, e.g. entries 0 (cash) and 1 (another category) land in separate lists
		// with ids 0 and 1.
		JSONNode jn = JSONNode.Parse(json);
		var typeList = new List<TRechargeType>();
		if (jn != null)
		{
			UnityEngine.Debug.Log("payListResult: " + jn.Count);
			for (int i = 0; i < jn.Count; i++)
			{
				
				TPayData payData = new TPayData();
				payData.id = i;
				// Missing fields fall back to empty strings or zero, but a present numeric field
				// that is not a number makes Convert throw, which ends the whole parse.
				payData.item = (jn[i]["item"] == null) ? "" : jn[i]["item"].Value;
				payData.name = (jn[i]["name"] == null) ? "" : jn[i]["name"].Value;
				payData.description = (jn[i]["description"] == null) ? "" : jn[i]["description"].Value;
				payData.item_code = (jn[i]["item_code"] == null) ? "" : jn[i]["item_code"].Value;
				payData.category = (jn[i]["category"] == null) ? "" : jn[i]["category"].Value;
				payData.price = (jn[i]["price"] == null) ? "" : jn[i]["price"].Value;
				payData.end_date = (jn[i]["end_date"] == null) ? 0 : Convert.ToUInt64(jn[i]["end_date"].Value);
				payData.currency = (jn[i]["currency"] == null) ? "" : jn[i]["currency"].Value;
				payData.start_date = (jn[i]["start_date"] == null) ? 0 : Convert.ToUInt64(jn[i]["start_date"].Value);
				payData.amount = (jn[i]["amount"] == null) ? 0 : Convert.ToInt32(jn[i]["amount"].Value);
				payData.discount_price = (jn[i]["discount_price"] == null) ? 0 : Convert.ToSingle(jn[i]["discount_price"].Value);
				// Category is matched case-insensitively against enum names; an unknown or empty
				// category is logged and the entry is filed under cash.
				TRechargeType type = TRechargeType.cash;
				try
				{
					type = (TRechargeType)Enum.Parse(typeof(TRechargeType), payData.category, true);
				} catch(Exception e) {
					 ULogFile.sharedInstance.Log(e.ToString());
				}
				List<TPayData> clidata = null;
				// Entries are appended to any list already cached for the type;
				// RequestRechargeList removes that list before each request so a refetch starts
				// empty.
				if (!s_rcData.TryGetValue(type, out clidata))
				{
					clidata = new List<TPayData>();
					s_rcData.Add(type, clidata);
				}
				clidata.Add(payData);
				// Each type seen in this parse is recorded once, so each pending callback below
				// runs at most once per parse.
				if (!typeList.Contains(type))
				{
					typeList.Add(type);
				}
				UnityEngine.Debug.Log("item code: " + payData.item_code);
			}
		}
		// Only types present in this JSON release their callbacks; a callback waiting on a type
		// with no entries stays registered.
		for (int i = 0; i < typeList.Count; i++)
		{
			OnRecvPayList del = null;
			if (s_onRecvPayListCall.TryGetValue(typeList[i], out del) && del != null)
			{
				// A throwing callback is reported but does not stop the others, and its
				// registration is still removed below.
				try
				{
					del(typeList[i], s_rcData[typeList[i]]);
				}
				catch(Exception ex)
				{
					LogUploader.LogHandler("Exception", StackTraceUtility.ExtractStringFromException(ex), LogType.Error);
					CrashReporter.Report(LogType.Exception, StackTraceUtility.ExtractStringFromException(ex));
				}
				// Removal makes callbacks one-shot: a later GetPayData for this type answers from
				// the cache instead.
				s_onRecvPayListCall.Remove(typeList[i]);
			}
		}
		// Runs after every parse, even of an empty list; the reply reaches
		// OnRespRechargeHasGiftIDList, which sets hasGift on the cash entries just cached.
		QueryGiftState();
	}

	/// <summary>
	/// 处理支付回调
	/// </summary>
	/// <param name="info"></param>
	public static void OnPayCallback(string info)
	{
		// Dropped callbacks are neither reported nor forwarded to the server.
		if (!s_dealPayCallback)
		{
			ULogFile.sharedInstance.LogEx("recharge", "ignore pay callback");
			return;
		}
		// The raw text is reported before parsing, so callbacks without a bill number are still
		// recorded.
		ReportEvent(TRechargeEvent.SDKPayCallback, info);
		JSONNode jn = JSON.Parse(info);
		JSONNode bn = (jn == null) ? null : jn["billNo"];
		// A missing or empty billNo ends the flow without asking the server to credit an order.
		if (bn == null)
		{
			return;
		}
		if(bn.Value.Length == 0)
		{
			return;
		}

		// The server is asked to credit the order named by client id, bill number and access
		// token; the order id is reported after the send to mark this step.
		var msg = new Network.Messages.U2GS_RequestRecharge();
		msg.m_selrifenCilentID = PlatformInterface.GetClientId();
		msg.m_selrifenOrderID = jn["billNo"].Value;
		msg.m_selrifenAccessToken = jn["accessToken"].Value;
		msg.m_extArgs = "";
		var ret = Network.Networker.Instance.SendMessage(msg);
		ULogFile.sharedInstance.Log("U2GS_RequestRecharge:{0}", ret);
		ReportEvent(TRechargeEvent.U2GS_ReqRecharge, msg.m_selrifenOrderID);
	}

	/// <summary>
	/// Sends an empty request; its only effect here is the later OnRespRechargeHasGiftIDList call.
	/// </summary>
	protected static void QueryGiftState()
	{
		var msg = new Network.Messages.U2GS_RequestRechargeHasGiftIDList();
		var ret = Network.Networker.Instance.SendMessage(msg);
		ULogFile.sharedInstance.Log("ReportEvent: send U2GS_RequestRechargeHasGiftIDList: ret = {0}", ret);
	}

	/// <summary>
	/// 通知充值成功
	/// </summary>
	/// <param name="msg"></param>
	public static void OnResponseRechargeAck(GS2U_RequestRechargeAck msg)
	{
		// A null message is still reported, with the text "NULL", but triggers none of the
		// follow-up steps below.
		ReportEvent(TRechargeEvent.GS2U_RespRechargeAck, msg == null ? "NULL" : msg.m_selrifenOrderID);
		ULogFile.sharedInstance.Log("GS2U_RequestRechargeAck: {0}", msg == null ? "NULL":msg.m_selrifenOrderID);
		if (msg != null)
		{
			//购买成功提示
			string hint = TextManager.GetText_S(TextDef.recharge_success);
			//购买的角色的充值反馈接口
			PlatformInterface.payFeedback(msg.m_selrifenOrderID.ToString());
			// After a confirmed recharge the shop seed is reset, the recharge activity panel
			// refreshed and gift state queried again.
			Singleton<Shop.ShopManager>.Instance.ResetSeed();
			RechargeActivityPanel.RefreshGetAll();

			QueryGiftState();
		}
	}

	#region 充值双倍礼包

	/// <summary>
	/// An entry has a gift when some config's pay amount equals the entry's amount and that
	/// config's id is not in the taken list; e.g. amount 30 with config {id 5, payMoney 30} gives
	/// false when taken ids are [5] and true when they are empty.
	/// </summary>
	public static void OnRespRechargeHasGiftIDList(GS2U_RequestRechargeHasGiftIDListAck msg)
	{
		string takes = "";
		if (s_rcData != null && msg != null && msg.m_confIDList != null)
		{
			if (msg.m_takenIDList != null)
			{
				for (int i = 0; i < msg.m_takenIDList.Count; i++)
				{
					// Builds a comma-terminated list for the report only, e.g. ids 3 and 7 give
					// "3,7,".
					takes += msg.m_takenIDList[i] + ",";
				}
			}
			List<TPayData> rcData = null;
			if (s_rcData.TryGetValue(TRechargeType.cash, out rcData))
			{
				for (int i = 0; i < rcData.Count; i++)
				{
					// Find returns the first config with that pay amount, so when several configs
					// share an amount only the first decides the flag.
					var conf = msg.m_confIDList.Find(o => (int)o.m_payMoney == rcData[i].amount);
					rcData[i].hasGift = conf != null && (msg.m_takenIDList == null || !msg.m_takenIDList.Exists(o => o == conf.m_id));
				}
			}
			// The panel is redrawn only if already open; the flags set above are kept in the cache
			// either way.
			RechargePanel pane = UIManager.Instance.FindUISceneByType<RechargePanel>(false);
			if (pane)
			{
				pane.OnGetRechargeHasGiftIDList(msg);
			}
		}
		// Reported even when the message or its config list is null, then with an empty take list.
		ReportEvent(TRechargeEvent.GS2U_RequestRechargeHasGiftIDListAck, "take id list:" + takes);
	}

	#endregion

	#region 对外接口

	/// <summary>
	/// 获取支付列表
	/// </summary>
	/// <param name="type">需要哪种类型的充值列表，all 为全部</param>
	/// <param name="call">回调处理</param>
	public static void GetPayData(TRechargeType type, OnRecvPayList call)
	{
		try
		{
			// all expands into one call per enum value from cash up to but excluding all, each
			// with the same callback, so that callback may run once per type.
			if (type == TRechargeType.all)
			{
				for (var i = TRechargeType.cash; i < TRechargeType.all; ++i)
				{
					GetPayData(i, call);
				}
			}
			else
			{
				List<TPayData> data = null;
				// A cached list answers synchronously; otherwise the callback runs later from
				// OnGetPayList.
				if (s_rcData == null || !s_rcData.TryGetValue(type, out data))
				{
					RequestRechargeList(type, call);
				}
				else
				{
					if (call != null)
						call(type, data);
				}
			}
		}
		catch(Exception ex)
		{
			// Exceptions from the lookup, the request or a synchronously run callback are reported
			// and swallowed, so callers see no failure.
			LogUploader.LogHandler("Exception", StackTraceUtility.ExtractStringFromException(ex), LogType.Error);
			CrashReporter.Report(LogType.Exception, StackTraceUtility.ExtractStringFromException(ex));
		}
	}

	protected static void RequestRechargeList(TRechargeType type, OnRecvPayList call)
	{
		if (s_rcData == null)
		{
			s_rcData = new Dictionary<TRechargeType, List<TPayData>>();
		}
		// Overlapping requests for a type are merged into one multicast delegate, so every waiting
		// caller is called when the list arrives.
		if (s_onRecvPayListCall.ContainsKey(type))
		{
			var call2 = s_onRecvPayListCall[type];
			call2 += call;
			s_onRecvPayListCall[type] = call2;
		}
		else
		{
			s_onRecvPayListCall.Add(type, call);
		}

		//free cache data
		if (s_rcData.ContainsKey(type))
		{
			s_rcData.Remove(type);
		}
		//set for rolelist
		Scene scene = WorldState.activeScene;
		// Area and role info are pushed to the platform only when a scene is active; without one
		// the list request goes out without them.
		if(scene != null)
		{
			if (Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo != null)
				PlatformInterface.SetAreaInfo(Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid, Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name);
			LocalPlayer local = scene.GetLocalPlayer();
			if(local != null)
				PlatformInterface.SetRoleInfo(local.GetProp_Name(), local.GetProp_RoleID(), local.GetProp_Career().ToString(), (int)local.props.GetBaseProp<UInt64>(RolebaseAttribute.PriProp_PlayerForce), local.props.GetBaseProp<int>(RolebaseAttribute.Diamond), local.GetProp_Level());		
		}
		
		// Sends an empty category for all, otherwise the enum name that OnGetPayList later parses
		// back into a type.
		PlatformInterface.GetPayList(true, type == TRechargeType.all ? "" : type.ToString());
	}

	/// <summary>
	/// 清空对应类型充值数据
	/// </summary>
	/// <param name="type">传 all 清除全部</param>
	public static void Clear(TRechargeType type = TRechargeType.all)
	{
		// Only cached lists are dropped; callbacks waiting in s_onRecvPayListCall stay registered.
		if (s_rcData != null)
		{
			if (type == TRechargeType.all)
			{
				s_rcData.Clear();
			}
			else
			{
				s_rcData.Remove(type);
			}
		}
	}

	/// <summary>
	/// 发送支付
	/// </summary>
	/// <param name="data"></param>
	public static void Pay(TPayData data)
	{
		//set for rolelist
		Scene scene = WorldState.activeScene;
		// Repeats the area and role push of RequestRechargeList before the purchase starts.
		if(scene != null)
		{
			if (Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo != null)
				PlatformInterface.SetAreaInfo(Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid, Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name);
			LocalPlayer local = scene.GetLocalPlayer();
			if (local != null)
				PlatformInterface.SetRoleInfo(local.GetProp_Name(), local.GetProp_RoleID(), local.GetProp_Career().ToString(), (int)local.props.GetBaseProp<UInt64>(RolebaseAttribute.PriProp_PlayerForce), local.props.GetBaseProp<int>(RolebaseAttribute.Diamond), local.GetProp_Level());
		}
		
		// A null entry skips the purchase but the role push above has already happened.
		if (data != null)
		{
			string platfrom = "";
			// Sends "ios" or "android" on those players and the enum name on any other runtime.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				platfrom = "ios";
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				platfrom = "android";
			}
			else
			{
				platfrom = Application.platform.ToString();
			}
			ReportEvent(TRechargeEvent.TryPay, data.item + "," + data.name);

			// Without role props, numeric fields and the role name fall back to "0" and the guild
			// name to empty; the server id comes from player settings in every case.
			RolePropertyComponent prop = LPersistentData.props;
			string gold = prop == null ? "0" : prop.GetBaseProp<int>(RolebaseAttribute.Gold).ToString();
			string guildName = prop == null ? "" : prop.GetBaseProp<string>(RolebaseAttribute.GuildName);
			string roleId = prop == null ? "0" : prop.GetBaseProp<UInt64>(RolebaseAttribute.RoleID).ToString();
			string roleLevel = prop == null ? "0" : prop.GetBaseProp<int>(RolebaseAttribute.Level).ToString();
			string roleName = prop == null ? "0" : prop.GetBaseProp<string>(RolebaseAttribute.Name);
			string serverId = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.ServerID);
			string serverName = prop == null ? "0" : prop.GetBaseProp<string>(RolebaseAttribute.ServerName);
			string VipLevel = prop == null ? "0" : prop.GetBaseProp<int>(RolebaseAttribute.Vip).ToString();
			PlatformInterface.Pay(data.item, data.name, data.category, data.amount, data.discount_price, data.currency, platfrom, null, gold, guildName,
				roleId, roleLevel, roleName, serverId, serverName, VipLevel);
		}
	}

	public static void RequstBuy(Business item, TRechargeType rechargeType = TRechargeType.all, bool useRechargePanel = false)
	{
		if (item == null)
		{
			Log("Business item is null!");
			return;
		}
		// Forwards the item's platform id; a null item is logged and ignored before any lookup.
		RequstBuy(item.m_platformItemID, rechargeType, useRechargePanel);
	}

	public static void RequstBuy(string productID, TRechargeType rechargeType = TRechargeType.all, bool useRechargePanel = false)
	{
		// An empty product id is accepted only when the panel is to be opened, where it is
		// normalized to empty and never used for matching.
		if (string.IsNullOrEmpty(productID) && !useRechargePanel)
		{
			Log("ProductID is null!");
			return;
		}
		if(string.IsNullOrEmpty(productID))
		{
			if(useRechargePanel)
			{
				productID="";
			}
		}
		// The callback runs now from the cache or later after the platform reply; for all it may
		// run once per type, searching or opening the panel each time.
		GetPayData(rechargeType, delegate(TRechargeType type,List<TPayData> data)
		{
			Log("Start the flow of payment.");
			if (data == null)
			{
				Log("The list of payment: data == null!");
				return;
			}
			if(data == null || data.Count == 0)
			{
				Log("The list of payment: data.Count == 0!");
				return;
			}
			Log("business item id:"+productID);
			string platformIDStr = "";
			string productIDStr = "";
			if(!useRechargePanel)
			{
				for(int i = 0 ; i < data.Count ; ++i)
				{
					Log("platform："+data[i].item + " type："+data[i].m_type);
					// Both ids are wrapped in slashes and tested for containment, so a
					// '/'-separated product id matches an item equal to any whole segment; e.g.
					// "pack/gem_10" matches item "gem_10" but not "gem_1".
					platformIDStr = "/"+data[i].item+"/";
					productIDStr = "/"+productID+"/";
					if(productIDStr.Contains(platformIDStr))
					{
						Log("Find the data for this payment in list of payment，ready to pay!");
						Pay(data[i]);
						// Only the first match is paid; with no match the flow ends after the log
						// lines.
						break;
					}
				}
			}
			else
			{
				Log("Open UIPanel of paymemt.");
				RechargePanel.Open(rechargeType, data);
			}
		});
	}

	private static void Log(string msg)
	{
		UnityEngine.Debug.Log("RechargeData msg:::"+msg);
	}

	#endregion
}
