/*
 * Client-side hub for the friend system: a singleton that sends friend, chat, identity-card, photo
 * and location requests to the game server and handles the matching replies. It keeps the results
 * in public fields for UI panels to read. Initialize must run first: it binds every reply type to
 * an OnNetMessage overload, and Uninitialize disposes those bindings. Replies update the cached
 * lists (formal, temporary, black, applicant, cross-server), the chat history in cashAllChats and
 * the player's identity card, then forward the change to whichever panel UIManager finds open, to
 * red-point markers or to the public callback fields. Update, fed the frame delta by the caller,
 * counts down add-friend cooldowns, checks for push recommendations, reports the player's position
 * every 60 seconds and drops stale nearby-player caches, while ClearData wipes per-session state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Follow;
using Database;
using Network;
using Network.Messages;
using Locale;
using Common;
using Item;
using Equipment;
using Equipment.Data;
// (using Task; removed: a namespace Task would hide the type TaskSys.Task; nothing from it is used)
// (using Task.Data; removed, as above)
using PVP;
using PVP.Data;
using Pvoe;
using Pvoe.Data;
using Hotkey;
using Hotkey.Data;
using ActorAttackTowerHammer;
using ActorAttackTowerHammer.Data;
using Booth.Data;
using ActorSkipTable;
using ActorSkipTable.Data;
using ActorBilliards;
using Notice;
public class FriendsManager : Singleton<FriendsManager>
{
	/// <summary>
	/// Carries the integer key that sortNearby orders by, smallest first.
	/// </summary>
	public class FriendInfoBaseWithSort
	{
		public int sort;
	}
	public delegate void Delegate_AddSomeone(ulong id,TFriendType type);
	public delegate void Delegate_DelSomeone(ulong id, TFriendType type);
	public delegate void Delegate_OnNearbyChanged();
	public delegate void Delegate_APChanged();
	public delegate void Delegate_LvChanged();
	public delegate void UpdateAllFriendList(List<Friend2InfoSimple> list);
	public delegate void UpdateChat(GS2U_Friend2FormalChat_Ack msg, bool showTime = false, bool showMonth = false);
	public delegate void UpdateCurrentChatLike(ulong id, uint like);
	public delegate void UpdateCurrentChatCharm(ulong giveid, ulong takeid, uint changeValue, uint newValue);
	public delegate void UpdateDownLoadPic(byte[] msg, int index);
	public delegate void UpdateDownLoadPicFaild(int index);
	public delegate void UpdateGift(GS2U_Gift_Ack msg);
	public delegate void UpdateCloseness(Friend2InfoFormal info);
	public delegate void CreatChat();
	public delegate void IDCardInfoChanged(BaseMessage msg);
	public const string StrFlag = "_UploadPhoto_";

	/// <summary>List types of RequestAllListByType: formal friends, temporary, blacklist, applicants.</summary>
	public enum FriendsTabelType
	{
		Friends_List = 0,
		Temp_List = 1,
		Black_List = 2,
		Apply_List = 3,
	}

	protected Dictionary<ulong, FriendInfoBaseWithSort> m_nearbyDict;
	public Delegate_AddSomeone m_onAddSomeone = null;
	public Delegate_DelSomeone m_onDelSomeone = null;
	public Delegate_OnNearbyChanged m_onNearbyChanged = null;
	public Delegate_APChanged m_onAPChanged = null;
	public Delegate_LvChanged m_onLvChanged = null;
	public UpdateAllFriendList onUpdateFriendList = null;
	public UpdateChat onUpdateChat = null;
	public UpdateCurrentChatLike onUpdateCurrentChatLike = null;
	public UpdateCurrentChatCharm onUpdateCurrentChatCharm = null;
	public UpdateGift OnUpdateGift = null;
	public UpdateCloseness onUpdateCurrentChatCloseness = null;
	public CreatChat onCreatChat = null;
	public Friend2InfoBase strangerInfo;
	/// <summary>
	/// Guards Initialize and Uninitialize, so repeated calls neither bind the reply handlers twice
	/// nor dispose them twice.
	/// </summary>
	private bool m_isInit = false;
	private NetMessageReg m_msgReg;

	public bool redPointFlag = false;

	public bool HaveMessage = false;

	public bool HaveApply = false;
	public FriendUpdateType updateType = FriendUpdateType.None;
	/// <summary>
	/// Paging state for the formal, temporary and black lists. The reset handlers set both top and
	/// bottom page to the received page only while updateType is None; otherwise the open panel is
	/// told to merge the page into what it already shows.
	/// </summary>
	public int friendTopPage = 0;
	public int friendBottomPage = 0;
	public float friendTopPosY = 0;
	public float friendBottomPosY = 0;

	public int tmpFriendTopPage = 0;
	public int tmpFriendBottomPage = 0;
	public float tmpFriendTopPosY = 0;
	public float tmpFriendBottomPosY = 0;

	public int blackFriendTopPage = 0;
	public int blackFriendBottomPage = 0;
	public float blackFriendTopPosY = 0;
	public float blackFriendBottomPosY = 0;
	
	public int ShowPlayesPerPage = 0;
	public int tmpShowPlayesPerPage = 0;
	public int blackShowPlayesPerPage = 0;
	
	/// <summary>
	/// Add-friend cooldowns per role id, in seconds. AddApplyedFriend sets them from config and
	/// Update lowers each by one per elapsed second until it reaches zero.
	/// </summary>
	public List<ApplyedFriend> recommendTimeListInfo = new List<ApplyedFriend>();
	public List<Friend2InfoSimple> allFriends = new List<Friend2InfoSimple>();
	public List<Friend2InfoSimple> allTempFriends = new List<Friend2InfoSimple>();
	public List<Friend2InfoSimple> allBlackFriends = new List<Friend2InfoSimple>();
	public List<Friend2InfoSimple> allApplyFriends = new List<Friend2InfoSimple>();
	/// <summary>
	/// Chat history per conversation. The key is the two role ids written out as decimal strings
	/// and joined, in whichever order was stored first, so both directions of a conversation share
	/// one entry.
	/// </summary>
	public Dictionary<string ,NewChatList> cashAllChats = new Dictionary<string ,NewChatList>();
	public List<List<ChatNode>> historyChat = new List<List<ChatNode>>();

	public GS2U_Identity_Ack playerCardInfo;
	public GS2U_Identity_Ack lookedPlayerCardInfo;
	public TFriendType lastTFriendType;

	/// <summary>
	/// Cross-server applicants and friends. The cross handlers replace, sort, merge and filter
	/// these by m_id, and GetApply and IsMyFriendByRoleId read them together with the local lists.
	/// </summary>
	public List<Friend2InfoCross> m_crossApplylistInfo = new List<Friend2InfoCross>();
	public List<Friend2InfoCross> crossFriendListInfo = new List<Friend2InfoCross>();

	/// <summary>
	/// Snapshots of the last page received for each list type. GetFriendInfo, IsInBlack and the
	/// like-count handler search only these pages, not the full lists.
	/// </summary>
	public GS2U_Friend2FormalReset_Sync friendListInfo;
	public GS2U_Friend2TempReset_Sync tempFriendListInfo;
	public GS2U_Friend2BlackReset_Sync blackFriendListInfo;
	public List<Friend2InfoBase> recommendListInfo;
	public List<Friend2InfoBase> pushListInfo;
	public GS2U_Friend2ApplicantReset_Sync applyListInfo;

	ulong m_openTime = GameTime.GetCurTime;
	public uint m_pushIndex=0;

	ulong m_pushLastTime = GameTime.GetCurTime;
	uint m_charm;
	List<GS2U_IdentityCharm_Sync> m_CharmList = new List<GS2U_IdentityCharm_Sync>();

	public GS2U_GiftHistory_Sync m_gifthistory;
	//LBS附近的人
	float m_lbsupdatetime = 0;
	/// <summary>
	/// Refresh limits for the nearby-player cache: seconds between refreshes, and the movement,
	/// measured by CalculationLon_Lat, after which GetLBSList requests again early.
	/// </summary>
	readonly int m_LBSUpdateTime = 60;
	readonly int m_LBSupdateDis = 500;
	public Vector2 m_LBSoldPos = Vector2.zero;
	/// <summary>
	/// Nearby players keyed by the search distance sent in RequestLBSNearFriends. The reply handler
	/// replaces the entry for its distance, and Update clears the whole cache while the LBS view is
	/// not open.
	/// </summary>
	public Dictionary<float, List<LBSRole>> m_LBSFriendsDic = new Dictionary<float, List<LBSRole>>();
	/// <summary>
	/// Seconds accumulated toward Update's one-second cooldown tick and its 60-second push and
	/// position tick, each reset to zero when it fires.
	/// </summary>
	float time = 0;
	float pushupdatetime = 0;
	public IDCardInfoChanged OnIDCardInfoChanged = null;
	/// <summary>
	/// Relation code of the last incoming chat or voice message. -1 means unset; ClearData and the
	/// want-chat reply put it back to -1.
	/// </summary>
	public int chatRelationShip = -1;
	/// <summary>
	/// Role id from the last RequestAddBlack. The confirm button of the ban-with-unban prompt sends
	/// it as the id to ban, then resets it to 0.
	/// </summary>
	ulong addBlackID = 0;

	/// <summary>
	/// Label and button captured by RequestFriendOpration for a like (opType 0). The like reply
	/// writes the new count into the label and greys out the button, then releases both.
	/// </summary>
	UILabel updateLikeLabel;

	UISprite likeBtnSprite;


	/// <summary>
	/// Set by ReqestFriendForLook so the look reply opens the info panel. ReqestFriendForCharm
	/// sends the same request without it, so that reply only refreshes the charm display in the
	/// open chat.
	/// </summary>
	bool InfoPanelOpen = false;
	public bool isInitPlayerCardInfo;
	/// <summary>
	/// Partial incoming voice clips, keyed by sender, receiver and send time concatenated. Chunks
	/// are appended in arrival order until the last one completes the clip.
	/// </summary>
	Dictionary<string, List<byte>> voiceDic = new Dictionary<string, List<byte>>();

	/// <summary>
	/// Runs once per init cycle: clears the old callbacks, resets the push timers, binds the reply
	/// handlers and subscribes to the quit-to-login signal. It also schedules the map plugin
	/// start-up.
	/// </summary>
	public override void Initialize()
	{
		if (!m_isInit)
		{
			// Clear old cached data
			m_onAddSomeone = null;
			m_onDelSomeone = null;
			m_onNearbyChanged = null;
			m_onAPChanged = null;
			m_onLvChanged = null;
			m_openTime = GameTime.GetCurTime;
			m_pushLastTime = GameTime.GetCurTime;
			// Regist msg
			RegistMsg();
			Game.Sig.scene.slot_QuitToLogin += WrapedUninitialize;
			m_isInit = true;
			// The second delegate reports whether the server setting has arrived (is not null);
			// the first starts the map plugin only when that setting is true.
			TimerUtil.AddSpecialAction(()=>{
				if(Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673663u)){
					AMapPlugin.Interface.Init();
				}
			},()=>{
				return Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_BoolNullable(1673663u)!=null;
			});
		}
	}

	/// <summary>
	/// Clears the nearby cache and the list-change callbacks and disposes the handler bindings, so
	/// no reply reaches this object until Initialize runs again. Cached lists stay; ClearData
	/// resets those.
	/// </summary>
	public override void Uninitialize()
	{
		if (m_isInit)
		{
			// Clear caching data
			if (m_nearbyDict != null)
				m_nearbyDict.Clear();
			m_nearbyDict = null;
			m_onAddSomeone = null;
			m_onDelSomeone = null;
			m_onNearbyChanged = null;
			m_onAPChanged = null;
			m_onLvChanged = null;
			// Unregist msg
			UnRegistMsg();
			m_isInit = false;
		}
	}

	/// <summary>
	/// Resets per-session caches, paging state and red-point flags to their start values. It also
	/// removes the local player's map marker through ClearLBS. It does not touch the handler
	/// bindings.
	/// </summary>
	public void ClearData()
	{
		chatRelationShip = -1;
		cashAllChats.Clear();
		historyChat.Clear();
		playerCardInfo = null;
		lookedPlayerCardInfo = null;
		friendListInfo = null;
		tempFriendListInfo = null;
		blackFriendListInfo = null;
		recommendListInfo = null;
		pushListInfo = null;
		applyListInfo = null;
		if (m_crossApplylistInfo != null) {
			m_crossApplylistInfo.Clear ();
		}
		if (crossFriendListInfo != null) {
			crossFriendListInfo.Clear ();
		}
		allFriends.Clear ();
		allTempFriends.Clear ();
		allBlackFriends.Clear ();
		allApplyFriends.Clear ();
		onCreatChat = null;
		redPointFlag = false;
		HaveMessage = false;
		HaveApply = false;
		updateType = FriendUpdateType.None;
		friendTopPage = 0;
		friendBottomPage = 0;
		friendTopPosY = 0;
		friendBottomPosY = 0;
		tmpFriendTopPage = 0;
		tmpFriendBottomPage = 0;
		tmpFriendTopPosY = 0;
		tmpFriendBottomPosY = 0;
		blackFriendTopPage = 0;
		blackFriendBottomPage = 0;
		blackFriendTopPosY = 0;
		blackFriendBottomPosY = 0;
		recommendTimeListInfo.Clear ();
		m_LBSFriendsDic.Clear ();
		ClearLBS ();
	}
	/// <summary>
	/// Every reply type handled below is bound here to its OnNetMessage overload. The registration
	/// object is kept in m_msgReg so that UnRegistMsg can dispose it; a reply type missing from
	/// this list never reaches its handler.
	/// </summary>
	private void RegistMsg()
	{

		m_msgReg = new NetMessageReg(
			NetMessageReg.Bind<GS2U_Identity_Ack>(OnNetMessage),			//获取名片信息
			NetMessageReg.Bind<GS2U_IdentityEditTag_Ack>(OnNetMessage),		//编辑名片标签
			NetMessageReg.Bind<U2GS2U_IdentityEditAge>(OnNetMessage),	//编辑名片年龄
			NetMessageReg.Bind<U2GS2U_IdentityEditBirth>(OnNetMessage),	//编辑名片生日
			NetMessageReg.Bind<U2GS2U_IdentityEditZodiac>(OnNetMessage),	//编辑名片星座
			NetMessageReg.Bind<U2GS2U_IdentityEditBloodType>(OnNetMessage),	//编辑名片血型
			NetMessageReg.Bind<U2GS2U_IdentityEditLocation>(OnNetMessage),	//编辑名片所在地
			NetMessageReg.Bind<U2GS2U_IdentityEditHometown>(OnNetMessage),	//编辑名片家乡
			NetMessageReg.Bind<U2GS2U_IdentityEditSign>(OnNetMessage),		//编辑个性签名
			NetMessageReg.Bind<GS2U_Friend2FormalReset_Sync>(OnNetMessage),	//正式好友列表
			NetMessageReg.Bind<GS2U_Friend2TempReset_Sync>(OnNetMessage),	//临时好友列表	
			NetMessageReg.Bind<GS2U_Friend2BlackReset_Sync>(OnNetMessage),	//黑名单列表
			NetMessageReg.Bind<GS2U_Friend2Recommend_Ack>(OnNetMessage),	//推荐名单
			NetMessageReg.Bind<GS2U_Friend2ApplicantReset_Sync>(OnNetMessage),	//申请列表
			NetMessageReg.Bind<GS2U_Friend2AddFromBlack_Ask>(OnNetMessage),	//从黑名单中添加好友
			NetMessageReg.Bind<GS2U_Friend2BanWithUnban_Ask>(OnNetMessage),	//加入黑名单
			NetMessageReg.Bind<GS2U_Friend2BanFromFormal_Ask>(OnNetMessage),	//好友变为陌生人
			NetMessageReg.Bind<GS2U_Friend2FormalChat_Ack>(OnNetMessage),	//聊天信息
			NetMessageReg.Bind<GS2U_Friend2FormalChatVoice_AckS>(OnNetMessage),	//聊天语音信息包
			NetMessageReg.Bind<GS2U_Friend2FormalChatVoice_AckR>(OnNetMessage),	//聊天语音信息包
			NetMessageReg.Bind<GS2U_Friend2Search_Ack>(OnNetMessage),	//搜索好友回馈
			NetMessageReg.Bind<GS2U_Friend2SimpleList_Ack>(OnNetMessage),	//所有好友发送
			NetMessageReg.Bind<GS2u_Friend2Like_Ack>(OnNetMessage),	//赞
			NetMessageReg.Bind<GS2U_Friend2ForLook_Ack>(OnNetMessage), //查看玩家信息 、魅力信息

			NetMessageReg.Bind<GS2U_Friend2ClosenessChange_Sync>(OnNetMessage),	//刷新共同游玩时间
			NetMessageReg.Bind<GS2U_Friend2MakeFormal_Sync>(OnNetMessage), //成为好友
			NetMessageReg.Bind<GS2U_IdentityEditPic_Ack>(OnNetMessage), //编辑图像

			NetMessageReg.Bind<GS2U_Friend2WantChat_Ack>(OnNetMessage), //发起聊天
			NetMessageReg.Bind<U2GS2U_IdentityEditFace>(OnNetMessage), //更新头像md5

			NetMessageReg.Bind<GS2U_Friend2BanWithUnbanAndDel_Ask>(OnNetMessage), //加入黑名单二次验证

			NetMessageReg.Bind<GS2U_Friend2CrossAll_Sync>(OnNetMessage), //跨服 全部好友  申请
			NetMessageReg.Bind<GS2U_Friend2CrossAdd_Sync>(OnNetMessage), //跨服 申请列表更新
			NetMessageReg.Bind<GS2U_Friend2CrossAdd2Failed_Ack>(OnNetMessage), //跨服 由于对方已经满 删除相关public联系人
			NetMessageReg.Bind<GS2U_Friend2CrossAdd2_Ack>(OnNetMessage), //跨服 远程处理添加好友
			NetMessageReg.Bind<GS2U_Friend2CrossDel_Ack>(OnNetMessage), //跨服 删除好友
			NetMessageReg.Bind<GS2U_Friend2CrossInit_Sync>(OnNetMessage), //跨服 初始化好友列表
			NetMessageReg.Bind<GS2U_IdentityLike_Sync>(OnNetMessage), //跨服 刷新点赞

			NetMessageReg.Bind<GS2U_IdentityCharm_Sync>(OnNetMessage), //跨服 刷新魅力值
			NetMessageReg.Bind<GS2U_GiftHistory_Sync>(OnNetMessage), //跨服 刷礼物
			NetMessageReg.Bind<GS2U_Gift_Ack>(OnNetMessage), //跨服 收到礼物
			NetMessageReg.Bind<GS2U_LBS_BesideRole_Ack>(OnNetMessage) //收取LBS附近的人

			);
	}

	/// <summary>
	/// Removes only its own subscription to the quit-to-login signal, so the subscription added in
	/// Initialize fires once.
	/// </summary>
	private void WrapedUninitialize()
	{
		Game.Sig.scene.slot_QuitToLogin -= WrapedUninitialize;
	}

	/// <summary>
	/// Called by the owner with the elapsed seconds. Three independent accumulators drive a
	/// one-second tick, a 60-second push and position tick, and a cache-expiry tick of
	/// m_LBSUpdateTime seconds.
	/// </summary>
	public void Update (float deltaTime){
		time+=deltaTime;
		if (time>=1) {
			time=0;
			// Each add-friend cooldown drops by one per tick and stops at zero. Example: a
			// cooldown of 3 reads 2, 1, 0 over three ticks and then stays 0.
			for(int i=0;i<recommendTimeListInfo.Count;i++)
			{
				if(recommendTimeListInfo[i].time>0)
				{
					recommendTimeListInfo[i].time-=1;
				}
			}
		}

		pushupdatetime+=deltaTime;
		// Every 60 seconds the push recommendation is checked, but only while a world scene is
		// active.
		if (pushupdatetime>=60) {
			pushupdatetime=0;
			if ((WorldState.activeScene != null))
			{
				GetPushFriends();
			}
			// Distance between the position used for the last nearby request and the current
			// location, in the units of CalculationLon_Lat.
			double distance = CalculationLon_Lat(m_LBSoldPos.x,m_LBSoldPos.y,AMapPlugin.Interface .GetSelfLocation().x,AMapPlugin.Interface.GetSelfLocation().y);
			NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
			// After moving at least m_LBSupdateDis, the nearby cache is dropped, but only if the
			// LBS view is not open, so a list on screen stays intact until it is closed.
			if(distance>=m_LBSupdateDis)
			{
				if(panel==null||panel.lbsFriendsPanel==null)
				{
					m_LBSFriendsDic.Clear();
				}
			}
			UpdateMePosTOServer ();
		}
		m_lbsupdatetime += deltaTime;
		// Independent of movement, the nearby cache expires after m_LBSUpdateTime seconds, again
		// only while the LBS view is not open. GetLBSList also resets this timer when it sends a
		// request.
		if (m_lbsupdatetime > m_LBSUpdateTime) {
			m_lbsupdatetime = 0;
			NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
			if(panel==null||panel.lbsFriendsPanel==null)
			{
				m_LBSFriendsDic.Clear();
			}
		}
	}
	/// <summary>
	/// 获取可以推送的玩家列表。
	/// </summary>
	void GetPushFriends(){
		// Asks the server for push recommendations when the player qualifies. Nothing is sent
		// until the persistent role properties exist.
		if (PelnoTra.LPersistentData.props == null) {
			return; 
		}
		//玩家等级
		int playerLv = PelnoTra.LPersistentData.props.GetBaseProp<int> (RolebaseAttribute.Level);
		//玩家在线时间
		int activeTime=PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_OnLineTime);//当前玩家的活跃时间
		//接受玩家请求的最低等级
		int[] playerLvConfig = Cfgglobalsetup.GetIntArray ("friends_pushlevelmax");
		//领取时间次数
		int[] timeConfig = Cfgglobalsetup.GetIntArray ("friends_pushtime");
		// The player's level must lie within the two configured bounds, inclusive. Example: bounds
		// [10, 50] accept levels 10 through 50.
		if (playerLv < playerLvConfig [0] || playerLv > playerLvConfig [1]) {
			return;
		}
		m_pushLastTime = GameTime.GetCurTime;
		//每天领取的次数
		int timePrizeCount = Singleton<Daily.DailyManager>.Instance.GetDailyCounter (Daily.TDailyCounter.PushFriendCount);
		// Today's push count indexes the configured online-time thresholds. Example: thresholds
		// [600, 1200] and a count of 1 need an online time of at least 1200; a count of 2 is past
		// the array, so no request is sent.
		if (timeConfig.Length > timePrizeCount && activeTime >= timeConfig [timePrizeCount]) {
			m_openTime = GameTime.GetCurTime;
			RequestRecommendFriendList (2, isPush: true);
		}
	}

	/// <summary>
	/// Starts or restarts the add-friend cooldown for a role, using the first value of the
	/// configured cooldown. An existing entry is overwritten rather than added again, so each id
	/// appears at most once.
	/// </summary>
	public void AddApplyedFriend(ulong id)
	{
		int[] mem = Cfgglobalsetup.GetIntArray ("friend2_add_cd");
		int i;
		for(i = 0 ; i < recommendTimeListInfo.Count ; i++){
			if(recommendTimeListInfo[i].id==id){
				recommendTimeListInfo[i].time=mem[0];
				return;
			}
		}
		ApplyedFriend mem2 = new ApplyedFriend ();
		mem2.id = id;
		mem2.time = mem [0];
		recommendTimeListInfo.Add (mem2);
	}
	public void OpenGift(ulong roleId)
	{
		FriendGiftPanel.Open (roleId);
	}
	/// <summary>
	/// Returns the remaining cooldown for a role, or 0 when there is none. Zero also means the
	/// countdown has finished.
	/// </summary>
	public int GetApplyedFriendState(ulong id)
	{
		int i;
		int memNum=0;
		for(i = 0 ; i < recommendTimeListInfo.Count ; i++){
			if(recommendTimeListInfo[i].id == id){
				memNum = recommendTimeListInfo[i].time;
			}
		}
		return memNum;
	}
	/// <summary>
	/// True when the last push reply held at least one player.
	/// </summary>
	public bool GetPushFriendState()
	{
		if (pushListInfo != null && pushListInfo.Count > 0) {
			return true;
		}
		return false;
	}
	private void UnRegistMsg()
	{
		if (m_msgReg != null)
		{
			m_msgReg.Dispose();
		}
		m_msgReg = null;
	}

	/// <summary>
	/// Looks up a friend by id in the current formal page only; friends on other pages are not
	/// found and give null.
	/// </summary>
	public Friend2InfoFormal GetFriendInfo(ulong id)
	{
		if (friendListInfo != null && friendListInfo.m_listInfo != null) {
			for(int i = 0; i < friendListInfo.m_listInfo.Count; ++i){
				if(friendListInfo.m_listInfo[i].m_base.m_simple.m_id == id){
					return friendListInfo.m_listInfo[i];
				}
			}
		}
		return null;
	}
	
	public Friend2InfoFormal GetFriendInfo(string name){
		if (friendListInfo != null && friendListInfo.m_listInfo != null) {
			for(int i = 0; i < friendListInfo.m_listInfo.Count; ++i){
				if(friendListInfo.m_listInfo[i].m_base.m_simple.m_name == name){
					return friendListInfo.m_listInfo[i];
				}
			}
		}
		return null;
	}

	public bool IsInFriend(ulong id)
	{
		return null != GetFriendInfo(id);
	}

	/// <summary>
	/// Matches the blacklist page by exact name; returns null when there is no page or no match.
	/// </summary>
	public Friend2InfoBase GetBlackInfo(string name)
	{
		if (blackFriendListInfo != null && blackFriendListInfo.m_listInfo != null)
		{
			for (int i = 0; i < blackFriendListInfo.m_listInfo.Count; ++i)
			{
				if (name == blackFriendListInfo.m_listInfo[i].m_simple.m_name)
				{
					return blackFriendListInfo.m_listInfo[i];
				}
			}
		}
		return null;
	}
	public bool IsInBlack(ulong id)
	{
		if (blackFriendListInfo != null && blackFriendListInfo.m_listInfo != null)
		{
			for(int i = 0; i < blackFriendListInfo.m_listInfo.Count; ++i){
				if(blackFriendListInfo.m_listInfo[i].m_simple.m_id == id){
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Comparison for List.Sort: ascending by sort; equal keys compare as 0.
	/// </summary>
	int sortNearby(FriendInfoBaseWithSort a,FriendInfoBaseWithSort b)
	{
		if (a.sort < b.sort)
			return -1;
		else if (a.sort > b.sort)
			return 1;
		else return 0;
	}

	/// <summary>
	/// Shows a confirm dialog. On confirm it clears the local player's queued actions, stops the
	/// one running, asks the server for the friend's position and closes the friends panel. Cancel
	/// only closes the dialog.
	/// </summary>
	public void FlyToFriendComfirm(ulong playerID, string name)
	{
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
		sureBtn.buttonDelegate = delegate(UnityEngine.GameObject _go)
		{
			PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();

			UniScene.ActionCmdController ac = player.actionCmdController;
			ac.Clear();
			if (ac.IsActionExecuting())
				ac.StopAction();

			U2GS_getFriendPos msg = new U2GS_getFriendPos();
			msg.m_friendID = playerID;
			Networker.Instance.SendMessage(msg);
			FriendsPanel.Close();
		};
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		string msgStr = TextManager.GetText_S(TextDef.map_transfer_to_confirm) + "[" + name + "]?";
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}
	public void RequestBeAdd(ulong id)
	{

	}
	public void ActionPointChange(ulong id, FriendAPOT opType)
	{
		List<ulong> listId = new List<ulong>();
		listId.Add(id);
		ActionPointChange(listId, opType);
	}

	public void ActionPointChange(List<ulong> listId, FriendAPOT opType)
	{

	}

	public void FriendSearch(string name)
	{

	}

	public void RequestSyncList(TFriendType type)
	{

	}

	public void RelationChange(ulong id, FriendFOT opType)
	{

	}

	public void RelationChange(string name, FriendFOT opType)
	{

	}
	public void DelFriendComfirm(ulong playerID, string name)
	{
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		sureBtn.buttonDelegate = delegate(GameObject param0) { };
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.D_4);
		string msgStr = Singleton<TextManager>.Instance.GetText(TextDef.G_6) + "[" + name + "] ?";
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}

	public void BlackFriendComfirm(ulong playerID, string name)
	{
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		sureBtn.buttonDelegate = delegate(GameObject param0) { };
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.D_4);
		string msgStr = string.Format(Singleton<TextManager>.Instance.GetText(TextDef.option_delete_friend_to_black_list), name);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}

	/// <summary>
	/// Confirming calls RequestAddBlack, which records the id the server's later ban-with-unban
	/// prompt needs.
	/// </summary>
	public void AddToBlackListComfirm(ulong playerID, string name)
	{
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
		sureBtn.buttonDelegate = delegate(GameObject param0) { RequestAddBlack(playerID); };
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		string msgStr = Singleton<TextManager>.Instance.GetText(TextDef.H_6) + "[" + name + "] ?";
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}

	#region net

	/// <summary>
	/// New formal-friend page. If the present panel is open, the page goes only to that panel and
	/// friendListInfo is not replaced. Otherwise it is cached and pushed to the friends, arena and
	/// LBS panels.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2FormalReset_Sync msg)
	{
		PresentPanel panel = UIManager.Instance.FindUISceneByType<PresentPanel>();
		if(panel!=null)
		{
			// The present panel merges the page when it already has a request type and builds a
			// fresh list when it has none.
			if(panel.RequestType!=FriendUpdateType.None)
			{
				panel.UpdateFriendList(msg);
			}
			else{
				panel.OpenFriendList(msg);
			}
		}
		else
		{
			friendListInfo = msg;
			// With no update in progress this is a fresh list, so both page bounds start at the
			// received page.
			if(updateType == FriendUpdateType.None)
			{
				friendTopPage = msg.m_page;
				friendBottomPage = msg.m_page;
			}
			NewFriendsPanel panelp = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
			if(panelp)
			{
				if(updateType != FriendUpdateType.None)
					panelp.UpdateFriendList(msg);
				else panelp.InitFriendList(msg);
			}
			ArenaPreparePanel arenaPanel = UIManager.Instance.FindUISceneByType<ArenaPreparePanel>();
			if(arenaPanel)
			{
				arenaPanel.InitFriendsInfo();
			}
			LBSFriendsPanel lbsPanel= UIManager.Instance.FindUISceneByType<LBSFriendsPanel>();
			if(lbsPanel)
			{
				lbsPanel.UpdateLBSShow(LBSFriendsPanel.m_LBSDisLevel[LBSFriendsPanel.m_lbsdisIndex]);
			}
		}
		// Every formal page also triggers a request for the full simple friend list (type 0),
		// which keeps allFriends in step for IsMyFriendByRoleId and the HUD.
		RequestAllListByType(0);
	}
	
	public void RequestFriendList(byte page)
	{
		U2GS_Friend2Formal_Request msg = new U2GS_Friend2Formal_Request();
		msg.m_page = page;
		Networker.Instance.SendMessage(msg);
	}

	public void RequestCrossFriendList()
	{
		U2GS_Friend2CrossAll_Request msg = new U2GS_Friend2CrossAll_Request();
		msg.m_type = 0;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Re-requests the page already cached, or page 0 when nothing is cached yet.
	/// </summary>
	public void RequestAllFriend()
	{
		if(Singleton<FriendsManager>.Instance.friendListInfo!=null)
			Singleton<FriendsManager>.Instance.RequestFriendList(Singleton<FriendsManager>.Instance.friendListInfo.m_page);
		else Singleton<FriendsManager>.Instance.RequestFriendList(0);
	}
	/// <summary>
	/// Caches the temporary-friend page and passes it to the friends panel, as a merge if an update
	/// is in progress and as a fresh list otherwise.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2TempReset_Sync msg)
	{
		tempFriendListInfo = msg;
		if(updateType == FriendUpdateType.None)
		{
			tmpFriendTopPage = msg.m_page;
			tmpFriendBottomPage = msg.m_page;
		}
		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel)
		{
			if(updateType != FriendUpdateType.None)
				panel.UpdateTmpFriendList(msg);
			else panel.InitTmpFriendList(msg);
		}
	}
	
	/// <summary>
	/// Keeps the callback in onCreatChat (ClearData resets it) and requests the given
	/// temporary-friend page.
	/// </summary>
	public void RequestTmpFriendList(byte page,CreatChat creatChat = null)
	{
		onCreatChat = creatChat;
		U2GS_Friend2Temp_Request msg = new U2GS_Friend2Temp_Request();
		msg.m_page = page;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Same flow as the temporary list, for the blacklist page and its paging fields.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2BlackReset_Sync msg)
	{
		blackFriendListInfo = msg;
		if(updateType == FriendUpdateType.None)
		{
			blackFriendTopPage = msg.m_page;
			blackFriendBottomPage = msg.m_page;
		}
		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel)
		{
			if(updateType != FriendUpdateType.None)
				panel.UpdateBlackFriendList(msg);
			else panel.InitBlackFriendList(msg);
		}
	}
	public void RequestBlackList(byte page)
	{
		U2GS_Friend2Black_Request msg = new U2GS_Friend2Black_Request();
		msg.m_page = page;
		Networker.Instance.SendMessage(msg);
	}
	public void RequestRecommendFriendList(byte sex, bool isNear = false,bool isPush = false)
	{
		U2GS_Friend2Recommend_Request msg = new U2GS_Friend2Recommend_Request();
		msg.m_sex=sex;
		msg.m_isNear = isNear;
		msg.m_isPush = isPush;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// A push reply fills pushListInfo and raises the push red point; any other reply replaces
	/// recommendListInfo. A null message clears both. The friends panel is always refreshed from
	/// recommendListInfo, even after a push reply.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2Recommend_Ack msg)
	{
		if (msg == null) {
			recommendListInfo = null;
			pushListInfo = null;
		}
		else {
			if(!msg.m_isPush){
				recommendListInfo = msg.m_listInfo;
			} else {
				pushListInfo=msg.m_listInfo;
				RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.PushFirend });
			}
		}
		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel)
		{
			panel.InitAddFriendList(recommendListInfo);
		}
	}
	/// <summary>
	/// Caches the applicant page, refreshes the applicant panel and the red point on the friends
	/// panel, and sets HaveApply from whether this page has any entries.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2ApplicantReset_Sync msg)
	{
		applyListInfo = msg;
		ApplyFriendPanel panel = UIManager.Instance.FindUISceneByType<ApplyFriendPanel>();
		if(panel != null)
		{
			panel.InitApplyFriendList(msg);
		}

		NewFriendsPanel panelp = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panelp)
		{
			panelp.UpdateApplyRedPoint();
		}
		bool memApply = (msg.m_listInfo != null && msg.m_listInfo.Count > 0) ? true : false;
		HaveApply = memApply;
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });
	}
	
	public void RequestApplyList(byte page)
	{
		U2GS_Friend2Applicant_Request msg = new U2GS_Friend2Applicant_Request();
		msg.m_page = page;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Type 1 asks for cross-server applicants and type 0 (RequestCrossFriendList) for cross-server
	/// friends; the CrossAll reply handler branches on the same values.
	/// </summary>
	public void RequestCrossApplyList()
	{
		U2GS_Friend2CrossAll_Request msg = new U2GS_Friend2CrossAll_Request();
		msg.m_type = 1;
		Networker.Instance.SendMessage(msg);
	}
	public void RequestApply(ulong id, bool isAgree)
	{
		U2GS_Friend2ApplicantUse_Request msg = new U2GS_Friend2ApplicantUse_Request();
		msg.m_id = id;
		msg.m_isAgreed = isAgree;
		Networker.Instance.SendMessage(msg);
	}

	public void RequestCrossApply(ulong id, bool isAgree)
	{
		U2GS_Friend2CrossAdd2_Request msg = new U2GS_Friend2CrossAdd2_Request();
		msg.m_id = id;
		msg.m_isAgreed = isAgree;
		Networker.Instance.SendMessage(msg);
	}
	
	public void OneKeyRequestApply(bool isAgree)
	{
		U2GS_Friend2ApplicantUseOneKey_Request msg = new U2GS_Friend2ApplicantUseOneKey_Request();
		msg.m_isAgreed = isAgree;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Sends the single-applicant cross reply with id 0 and the chosen answer.
	/// </summary>
	public void OneKeyRequestCrossApply(bool isAgree)
	{
		U2GS_Friend2CrossAdd2_Request msg = new U2GS_Friend2CrossAdd2_Request();
		msg.m_id = 0;
		msg.m_isAgreed = isAgree;
		Networker.Instance.SendMessage(msg);
	}

	
	/// <summary>
	/// Sends the add request and starts that role's cooldown, so GetApplyedFriendState turns
	/// non-zero at once.
	/// </summary>
	public void RequestAddFriend(ulong id)
	{
		U2GS_Friend2Add_Request msg = new U2GS_Friend2Add_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
		AddApplyedFriend (id);
	}
	
	/// <summary>
	/// Shows a prompt about a blacklisted role. Confirm sends an agreed add-from-black reply for
	/// the id; cancel sends an unban request for the same id.
	/// </summary>
	public void RequestRemoveBlack(ulong id)
	{
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		sureBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2AddFromBlack_Reply msg = new U2GS_Friend2AddFromBlack_Reply();
			msg.m_id = id;
			msg.m_isAgreed = true;
			Networker.Instance.SendMessage(msg);
		};
		cancelBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2Unban_Request msg = new U2GS_Friend2Unban_Request();
			msg.m_id = id;
			Networker.Instance.SendMessage(msg);
		};
		string msgStr = TextManager.GetText_S (TextDef.friend_24);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}
	/// <summary>
	/// The server asks whether to add a blacklisted role; only confirm sends a reply, so closing
	/// the prompt sends nothing.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2AddFromBlack_Ask msg)
	{
		if (msg == null) return;
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		sureBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2AddFromBlack_Reply msgp = new U2GS_Friend2AddFromBlack_Reply();
			msgp.m_id = msg.m_id;
			msgp.m_isAgreed = true;
			Networker.Instance.SendMessage(msgp);
		};
		string msgStr = TextManager.GetText_S (TextDef.friend_24);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}
	public void RequestDeleteFriend(ulong id)
	{
		U2GS_Friend2Del_Request msg = new U2GS_Friend2Del_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
	}

	public void RequestDeleteCrossFriend(ulong id)
	{
		U2GS_Friend2CrossDel_Request msg = new U2GS_Friend2CrossDel_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
	}
	
	/// <summary>
	/// Records the id before sending, because the server may reply with a ban-with-unban prompt
	/// whose confirm needs this id.
	/// </summary>
	public void RequestAddBlack(ulong id)
	{
		addBlackID = id;
		U2GS_Friend2Ban_Request msg = new U2GS_Friend2Ban_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Server prompt that goes with a ban request. Confirm sends the prompt's id as the id to unban
	/// and the stored addBlackID as the id to ban.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2BanWithUnban_Ask msg)
	{
		if (msg == null) return;
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		sureBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2BanWithUnban_Reply msgp = new U2GS_Friend2BanWithUnban_Reply();
			msgp.m_idUnban = msg.m_id;
			msgp.m_idBan = addBlackID;
			msgp.m_isAgreed = true;
			Networker.Instance.SendMessage(msgp);
			// Cleared after sending so a later prompt does not reuse this id; RequestAddBlack sets
			// it again.
			addBlackID = 0;
		};
		string msgStr = TextManager.GetText_S (TextDef.friend_25);
		
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgStr, sureBtn, cancelBtn);
	}
	/// <summary>
	/// Server prompt for banning a formal friend. Confirm answers with the prompt's id; the
	/// friend's name is placed into the localized text.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2BanFromFormal_Ask msg)
	{
		if (msg == null) return;
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		sureBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2BanWithDel_Reply msgp = new U2GS_Friend2BanWithDel_Reply();
			msgp.m_id = msg.m_id;
			msgp.m_isAgreed = true;
			Networker.Instance.SendMessage(msgp);
		};
		string msgStr = string.Format(Singleton<TextManager>.Instance.GetText(TextDef.friend_26), msg.m_name);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, msgStr, sureBtn, cancelBtn);
	}
	/// <summary>
	/// Server prompt naming a role to unban and one to delete; confirm echoes both ids back with
	/// agreement.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2BanWithUnbanAndDel_Ask msg)
	{
		if (msg == null) return;
		ButtonInformation sureBtn = new ButtonInformation();
		ButtonInformation cancelBtn = new ButtonInformation();
		sureBtn.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
		cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
		sureBtn.buttonDelegate = delegate(GameObject o){
			U2GS_Friend2BanWithUnbanAndDel_Reply msgp = new U2GS_Friend2BanWithUnbanAndDel_Reply();
			msgp.m_idUnban = msg.m_idUnban;
			msgp.m_idDel = msg.m_idDel;
			msgp.m_isAgreed = true;
			Networker.Instance.SendMessage(msgp);
		};
		string msgStr = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.friend_28), msg.m_nameDel);
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, msgStr, sureBtn, cancelBtn);
	}

	public void SerchFriend(string name)
	{
		U2GS_Friend2Search_Request msg = new U2GS_Friend2Search_Request();
		msg.m_name = name;
		Networker.Instance.SendMessage(msg);
	}
	
	/// <summary>
	/// Search results replace recommendListInfo, so the add-friend view and later like updates work
	/// on the search hits. A reply with no list changes nothing.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2Search_Ack msg)
	{
		if (msg == null) return;
		if (msg.m_listInfo == null) {
			return;
		}
		recommendListInfo = msg.m_listInfo;
		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		
		if(panel)
		{
			panel.InitAddFriend(msg.m_listInfo);
		}
	}

	/// <summary>
	/// For likes (opType 0) the label and button are kept so the reply can update them; other
	/// operations only send the request.
	/// </summary>
	public void RequestFriendOpration(ulong id, byte opType, UILabel updateLabel = null, UISprite likeBtn = null)
	{
		if(opType == 0&&updateLabel!=null)
			updateLikeLabel = updateLabel;

		if(opType == 0 && likeBtn != null)
			likeBtnSprite = likeBtn;
		U2GS_Friend2FormalOP_Request msg = new U2GS_Friend2FormalOP_Request();
		msg.m_id = id;
		msg.m_opType = opType;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Like reply. Replies about the local role are ignored, and without a captured label the
	/// handler returns before updating any list.
	/// </summary>
	private void OnNetMessage(GS2u_Friend2Like_Ack msg)
	{
		if (msg == null) return;
		if (msg.m_id == PelnoTra.LPersistentData.lpRoleId) {
			return;
		}

		if(updateLikeLabel == null) return;

		// The new count is written into whichever cached entry has the id: formal page, temporary
		// page and recommendations, first match in each.
		if(friendListInfo!=null&&friendListInfo.m_listInfo!=null)
		{
			for(int i = 0;i<friendListInfo.m_listInfo.Count;++i)
			{
				if(msg.m_id == friendListInfo.m_listInfo[i].m_base.m_simple.m_id)
				{
					friendListInfo.m_listInfo[i].m_base.m_like = msg.m_like;
					break;
				}
			}
		}

		if(tempFriendListInfo!=null && tempFriendListInfo.m_listInfo!=null)
		{
			for(int i = 0;i<tempFriendListInfo.m_listInfo.Count;++i)
			{
				if(msg.m_id == tempFriendListInfo.m_listInfo[i].m_simple.m_id)
				{
					tempFriendListInfo.m_listInfo[i].m_like = msg.m_like;
					break;
				}
			}
		}
		if (recommendListInfo != null) {
			for (int i = 0; i<recommendListInfo.Count; ++i) {
				if (msg.m_id == recommendListInfo [i].m_simple.m_id) {
					recommendListInfo [i].m_like = msg.m_like;
					break;
				}
			}
		}
		// The captured label and button are released after one use, so each like request updates
		// its own widgets once.
		updateLikeLabel.text = msg.m_like.ToString();
		updateLikeLabel = null;
		if(likeBtnSprite != null)
		{
			likeBtnSprite.alpha = 0.5f;
			likeBtnSprite.GetComponent<BoxCollider>().enabled = false;
			likeBtnSprite = null;
		}

		if(onUpdateCurrentChatLike!=null)
		{
			onUpdateCurrentChatLike.Invoke(msg.m_id, msg.m_like);
		}
	}

	/// <summary>
	/// Updates the like count on the player's own card when it is the target, then notifies card
	/// listeners in every case.
	/// </summary>
	private void OnNetMessage(GS2U_IdentityLike_Sync msg)
	{
		if (msg == null) {
			return;
		}

		if (playerCardInfo != null) {
			if (msg.m_tarRoleID == playerCardInfo.m_id) {
				playerCardInfo.m_like = msg.m_valueNew;
			}
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}

	}

	/// <summary>
	/// Every charm change is kept in m_CharmList; only a change aimed at the local role updates
	/// m_charm. Listeners receive giver, target, change and new value.
	/// </summary>
	private void OnNetMessage(GS2U_IdentityCharm_Sync msg)
	{
		if (m_CharmList == null) {
			m_CharmList = new List<GS2U_IdentityCharm_Sync> ();
		}
		m_CharmList.Add (msg);
		if (msg.m_tarRoleID == PelnoTra.LPersistentData.lpRoleId) {
			m_charm = msg.m_valueNew;
		}

		if (onUpdateCurrentChatCharm != null) {
			onUpdateCurrentChatCharm (msg.m_roleID,msg.m_tarRoleID,msg.m_valueUpdate,msg.m_valueNew);
		}
	}

	/// <summary>
	/// Stores the gift history and orders it newest first.
	/// </summary>
	private void OnNetMessage(GS2U_GiftHistory_Sync msg)
	{
		m_gifthistory = msg;
		if (m_gifthistory.m_listHistory != null) {
			// Returns 1 when a is not later than b, so later times come first. Example: times 10
			// and 20 sort as 20, 10.
			m_gifthistory.m_listHistory.Sort ((a,b)=>
				a.m_time <= b.m_time ? 1 : -1);
		}

	}

	/// <summary>
	/// Adds one received or sent gift to the cached history. The history must already exist: the
	/// first branch only creates its lists, not the history object.
	/// </summary>
	private void OnNetMessage(GS2U_Gift_Ack msg)
	{
		if (m_gifthistory.m_listHistory == null) {
			m_gifthistory.m_listHistory = new List<GiftHistory> ();
			m_gifthistory.m_listItemCount = new List<ushort> ();
			m_gifthistory.m_listItemID = new List<ushort> ();
			m_gifthistory.m_nameTables = new List<NameTable> ();
		}
		m_gifthistory.m_listHistory.Add (msg.m_history);
		m_gifthistory.m_listHistory.Sort((a,b)=>
			a.m_time <= b.m_time ? 1 : -1);

		// Name entries from the gift are merged without duplicates, compared with List.Contains.
		for (int i = 0; i < msg.m_nameTables.Count; ++i) {
			if (!m_gifthistory.m_nameTables.Contains (msg.m_nameTables [i])) {
				m_gifthistory.m_nameTables.Add (msg.m_nameTables [i]);
			}
		}


		//统计物品
		if (PelnoTra.LPersistentData.lpRoleId == msg.m_history.m_tarRoleID) {
			// Totals per item id are kept only for gifts the local role received. Example: two
			// gifts of item 7 with counts 3 and 2 give one entry for 7 with total 5; the sum is
			// cast back to ushort.
			if (!m_gifthistory.m_listItemID.Contains (msg.m_history.m_itemID)) {
				m_gifthistory.m_listItemID.Add (msg.m_history.m_itemID);
				m_gifthistory.m_listItemCount.Add(msg.m_history.m_itemCount);
			}
			else {
				var mem = m_gifthistory.m_listItemID.IndexOf ( msg.m_history.m_itemID);

				m_gifthistory.m_listItemCount [mem] =(ushort) (
					(m_gifthistory.m_listItemCount [mem] + msg.m_history.m_itemCount ) );
			}
		}

		if (OnUpdateGift != null) {
			OnUpdateGift (msg);
		}
	}
	/// <summary>
	/// Updates closeness on the matching formal-page entry. The callback gets that entry, or null
	/// when the friend is not on the cached page.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2ClosenessChange_Sync msg)
	{
		if(msg == null) return;
		Friend2InfoFormal friendInfo = null;
		if(friendListInfo!=null&&friendListInfo.m_listInfo!=null)
		{
			for(int i = 0;i<friendListInfo.m_listInfo.Count;++i)
			{
				if(msg.m_id == friendListInfo.m_listInfo[i].m_base.m_simple.m_id)
				{
					friendListInfo.m_listInfo[i].m_closeness = msg.m_closeness;
					friendInfo = friendListInfo.m_listInfo[i];
					break;
				}
			}
		}
		if(onUpdateCurrentChatCloseness!=null)
		{
			onUpdateCurrentChatCloseness(friendInfo);
		}
	}

	/// <summary>
	/// A role that became a formal friend is removed from the recommendations, first match only,
	/// and the add panel is told if it is showing.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2MakeFormal_Sync msg)
	{
		if (msg == null) {
			return;
		}
		int i;
		if (recommendListInfo != null && recommendListInfo.Count > 0) {
			for (i = 0; i < recommendListInfo.Count; i++) {
				if (recommendListInfo[i].m_simple.m_id==msg.m_id) {
					recommendListInfo.Remove(recommendListInfo[i]);
					break;
				}
			}
		}


		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel != null && panel.IsAddPanelActive())
		{
			panel.UpdateAddPanel(msg.m_id);
		}
	}
	
	public void RequestSendFriendChat(ulong id, string chat, uint time)
	{
		U2GS_Friend2FormalChat_Request msg = new U2GS_Friend2FormalChat_Request();
		msg.m_receiverID = id;
		msg.m_content = chat;
		msg.m_time = time;
		Networker.Instance.SendMessage(msg);
	}

	/// <summary>
	/// Text chat reply, for messages both sent and received. It flags unread state when the friends
	/// panel is closed, appends to the conversation history and forwards the message with its
	/// time-display flags.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2FormalChat_Ack msg)
	{
		if (msg == null)
		{
			return;
		}

		NewFriendsPanel panel = UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		// Only messages from others, arriving while the friends panel is closed, select that
		// sender's chat and raise the red point.
		if (panel == null && msg.m_senderID != PelnoTra.LPersistentData.lpRoleId)
		{
			NewFriendsPanel.currentChatID = msg.m_senderID;

			redPointFlag = true;
			HaveMessage = true;
			RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
			chatRelationShip = msg.m_relation;
		}

		// Both key orders are tried so one entry serves both directions. Example: sender 12 and
		// receiver 34 give "1234" and "3412"; whichever exists is used, and a new conversation is
		// stored under the sender-first key.
		string key1 = msg.m_senderID.ToString() + msg.m_receiverID.ToString();
		string key2 = msg.m_receiverID.ToString() + msg.m_senderID.ToString();
		bool isShowTime = false;
		bool showMonth = false;
		// Must run before the message is added, because CompareTime reads the last stored message
		// of the conversation.
		CompareTime(msg.m_time,msg.m_senderID,msg.m_receiverID,ref isShowTime,ref showMonth);
		NewChatInfo chatInfo = new NewChatInfo();
		chatInfo.strChat = msg;
		if (cashAllChats.ContainsKey(key1))
		{
			cashAllChats[key1].ChatInfo.Add(chatInfo);
			// A conversation counts as read when its latest message was sent by the local role;
			// GetNewMsg checks this flag.
			cashAllChats[key1].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
		}
		else if (cashAllChats.ContainsKey(key2))
		{
			cashAllChats[key2].ChatInfo.Add(chatInfo);
			cashAllChats[key2].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
		}
		else
		{
			cashAllChats.Add(key1, new NewChatList());
			cashAllChats[key1].ChatInfo.Add(chatInfo);
			cashAllChats[key1].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
		}
		if(onUpdateChat!=null)
		{
			onUpdateChat.Invoke(msg,isShowTime,showMonth);
		}
	}
	/// <summary>
	/// Sets the display flags by comparing a new message time with the conversation's last text or
	/// voice message. With no history, or a last time of 0, both flags keep their incoming values.
	/// </summary>
	void CompareTime(uint time,ulong senderID,ulong receiverID,ref bool showTime,ref bool showMonth)
	{
		string key1 = senderID.ToString() + receiverID.ToString();
		string key2 = receiverID.ToString() + senderID.ToString();
		NewChatInfo info = null;
		if (cashAllChats.ContainsKey(key1))
		{
			info = cashAllChats[key1].ChatInfo[cashAllChats[key1].ChatInfo.Count - 1];
		}
		else if (cashAllChats.ContainsKey(key2))
		{
			info = cashAllChats[key2].ChatInfo[cashAllChats[key2].ChatInfo.Count - 1];
		}
		if(info!=null)
		{
			uint lastTime = 0;
			if(info.strChat!=null)lastTime = info.strChat.m_time;
			else if(info.voiceChat!=null) lastTime = info.voiceChat.m_time;
			if (lastTime > 0)
			{
				// A gap of 30 minutes or more shows the time. Example: last 1000, new 2800 gives
				// 1800 / 60 = 30, so showTime is true; 2700 gives 28 and false.
				showTime = ((time - lastTime) / 60) >= 30;
				DateTime nowTime = GameTime.beginAt.AddSeconds(time);
				DateTime peTime = GameTime.beginAt.AddSeconds(lastTime);
				// The date is shown when the new message falls in a later year, a later month, or
				// a later day of the same month, with both times counted in seconds from
				// GameTime.beginAt.
				showMonth = (nowTime.Year > peTime.Year) || (nowTime.Month > peTime.Month) || (nowTime.Year == peTime.Year && nowTime.Month == peTime.Month && nowTime.Day > peTime.Day);
			}
		}
	}

	/// <summary>
	/// Sends one chunk of a voice clip; the caller splits the clip and gives each chunk its count
	/// and index.
	/// </summary>
	public void RequestSendFriendVoice(ulong receiverID, uint time, byte count, byte index, List<byte> data,float voiceTime)
	{
		U2GS_Friend2FormalChatVoice_Request msg = new U2GS_Friend2FormalChatVoice_Request();
		msg.m_receiverID = receiverID;
		msg.m_time = time;
		msg.m_count = count;
		msg.m_index = index;
		msg.m_data = data;
		msg.m_duration = voiceTime;
		Networker.Instance.SendMessage(msg);
	}

	/// <summary>
	/// Confirmation of a voice clip the local role sent. The open chat view creates the entry from
	/// the same key parts that the receive path uses.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2FormalChatVoice_AckS msg)
	{
		if (msg == null)
		{
			return;
		}
		string key = msg.m_senderID + "" + msg.m_receiverID + msg.m_time;
		string key1 = msg.m_senderID.ToString() + msg.m_receiverID.ToString();
		string key2 = msg.m_receiverID.ToString () + msg.m_senderID.ToString ();
		bool showTime = false;
		bool showMonth = false;
		CompareTime (msg.m_time, msg.m_senderID, msg.m_receiverID, ref showTime, ref showMonth);
		NewFriendsPanel friendPanel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();

		if (friendPanel != null && friendPanel.chat != null) {
			friendPanel.chat.CreatMyVoice(key, key1.ToString(), key2, showTime, showMonth);
		}
	}

	/// <summary>
	/// Incoming voice chunk. The chunks are joined per clip until the one whose index equals the
	/// count arrives, and the full clip then goes to the chat view and to the history.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2FormalChatVoice_AckR msg)
	{
		if (msg == null)
		{
			return;
		}
		chatRelationShip = msg.m_relation;
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		string key1 = msg.m_senderID.ToString() +  msg.m_receiverID.ToString();
		string key2 = msg.m_receiverID.ToString () + msg.m_senderID.ToString ();
		// Sender, receiver and send time together identify the clip, so chunks of different clips
		// never mix.
		string key = msg.m_senderID + "" + msg.m_receiverID + msg.m_time;
		if (!voiceDic.ContainsKey(key))
		{
			voiceDic.Add(key, new List<byte>());
		}
		for (int i = 0; i < msg.m_data.Count; i++)
		{
			voiceDic[key].Add(msg.m_data[i]);
		}
		// The clip is complete only when the index equals the count. Chunks arriving after that
		// one start a new buffer under the same key.
		if(msg.m_index == msg.m_count)
		{
			byte[] memb = voiceDic[key].ToArray();
			// The buffer is removed once turned into an array, so voiceDic holds only unfinished
			// clips.
			voiceDic.Remove(key);
			NewFriendChatPanel.NewChatAudio aub = new NewFriendChatPanel.NewChatAudio();
			aub.m_data = memb;
			aub.senderID = msg.m_senderID;
			aub.receiverID = msg.m_receiverID;
			aub.m_count = msg.m_count;
			aub.m_time = msg.m_time;
			aub.m_len = msg.m_duration;
			bool memShowTime = false;
			bool memShowMonth = false;
			CompareTime(msg.m_time,msg.m_senderID,msg.m_receiverID,ref memShowTime,ref memShowMonth);
			if (panel != null && panel.chat != null)
			{
				panel.chat.CreatVoice(aub, memShowTime, memShowMonth);
			}
			NewChatInfo chatInfo = new NewChatInfo();
			chatInfo.voiceChat = aub;
			if (cashAllChats.ContainsKey(key1))
			{
				cashAllChats[key1].ChatInfo.Add(chatInfo);
				cashAllChats[key1].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
			}
			else if (cashAllChats.ContainsKey(key2))
			{
				cashAllChats[key2].ChatInfo.Add(chatInfo);
				cashAllChats[key2].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
			}
			else
			{
				cashAllChats.Add(key1, new NewChatList());
				cashAllChats[key1].ChatInfo.Add(chatInfo);
				cashAllChats[key1].isRead = msg.m_senderID == PelnoTra.LPersistentData.lpRoleId;
			}
			// As for text chat, the unread red point is raised only for another's message while
			// the friends panel is closed.
			if (panel == null && msg.m_senderID != PelnoTra.LPersistentData.lpRoleId)
			{
				NewFriendsPanel.currentChatID = msg.m_senderID;

				redPointFlag = true;
				HaveMessage = true;
				RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
			}
			
		}
	}
	
	/// <summary>
	/// Asks for the complete simple list of one type; type values follow FriendsTabelType (0
	/// formal, 1 temporary, 2 black, 3 applicants).
	/// </summary>
	public void RequestAllListByType(byte type)
	{
		U2GS_Friend2SimpleList_Requets msg = new U2GS_Friend2SimpleList_Requets();
		msg.m_type = type;
		Networker.Instance.SendMessage(msg);
	}

	/// <summary>
	/// Collects the full simple lists, which the server may send in parts. A null message or list
	/// clears only allFriends and tells listeners with null; in every case the HUD is refreshed.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2SimpleList_Ack msg)
	{
		if (msg == null || msg.m_listInfo == null)
		{
			if(onUpdateFriendList!=null)onUpdateFriendList(null);
			allFriends.Clear();
			HUDSys.HUDManager.GetInstance.TriggerRefrashHUDType();
			return;
		}
		if (msg.m_type == 0)
		{
			// Part index 0 starts a new list, and later parts are appended. Example: parts 0 and 1
			// with 50 and 20 entries leave 70 entries.
			if (msg.m_index == 0)
			{
				allFriends.Clear();
			}
			for (int i = 0; i < msg.m_listInfo.Count; ++i)
			{
				allFriends.Add(msg.m_listInfo[i]);
			}
			// Only the formal list notifies onUpdateFriendList, and it does so after every part.
			if(onUpdateFriendList!=null)onUpdateFriendList.Invoke(allFriends);
		}
		else if (msg.m_type == 1)
		{
			if (msg.m_index == 0)
			{
				allTempFriends.Clear();
			}
			for (int i = 0; i < msg.m_listInfo.Count; ++i)
			{
				allTempFriends.Add(msg.m_listInfo[i]);
			}
		}
		else if (msg.m_type == 2)
		{
			if (msg.m_index == 0)
			{
				allBlackFriends.Clear();
			}
			for (int i = 0; i < msg.m_listInfo.Count; ++i)
			{
				allBlackFriends.Add(msg.m_listInfo[i]);
			}
		}
		else if (msg.m_type == 3)
		{
			if(msg.m_index == 0)
			{
				allApplyFriends.Clear();
			}
			for (int i = 0; i < msg.m_listInfo.Count; ++i)
			{
				allApplyFriends.Add(msg.m_listInfo[i]);
			}
		}

		HUDSys.HUDManager.GetInstance.TriggerRefrashHUDType();
	}

	/// <summary>
	/// Marks that the reply should open the info panel; the charm variant below sends the same
	/// request without setting the flag.
	/// </summary>
	public void ReqestFriendForLook(ulong id)
	{
		U2GS_Friend2ForLook_Request msg = new U2GS_Friend2ForLook_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);

		InfoPanelOpen = true;
	}
	
	public void ReqestFriendForCharm(ulong id)
	{
		U2GS_Friend2ForLook_Request msg = new U2GS_Friend2ForLook_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
	}
	
	/// <summary>
	/// Builds a basic info record from the look reply. Depending on InfoPanelOpen, it opens the
	/// info panel once and clears the flag, or passes the reply to the open chat for its charm
	/// display.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2ForLook_Ack msg)
	{
		if(msg==null) return;
		Friend2InfoBase mem = new Friend2InfoBase ();
		mem.m_simple = new Friend2InfoSimple ();
		mem.m_simple.m_id = msg.m_id;
		mem.m_simple.m_name = msg.m_name;
		mem.m_simple.m_level = msg.m_level;
		mem.m_like = msg.m_like;
		mem.m_isGiveLike = msg.m_isGiveLike;
		// Relation 0 maps to a formal friend, 5, 6 and 8 to a cross-server friend, and every other
		// value to a temporary friend.
		TFriendType mem3 = msg.m_relation == 0 ? TFriendType.EFriendType_Friend : TFriendType.EFriendType_Temp;
		if (msg.m_relation == 5 || msg.m_relation == 6|| msg.m_relation == 8) {
			mem3 = TFriendType.EFriendType_Friend_cross;
		}
		if (InfoPanelOpen) {
			NewFriendInfoPanel.Open (mem, mem3, false);
			InfoPanelOpen = false;
		} else {
			NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
			if (panel != null&& panel.chat!=null) {
				panel.chat.UpdateCharm(msg);
			}

		}
	}

	/// <summary>
	/// Profile completeness as text, from 5% base. One or more photos add 15, the signature 10, and
	/// hometown, age, location, zodiac, birth month and blood type 5 each, plus 5 per tag. Example:
	/// signature, age and two tags give 5 + 10 + 5 + 10 = 30%.
	/// </summary>
	public string GetCompleteDegree(GS2U_Identity_Ack info)
	{
		if (info == null) {
			return "0%";
		}
		int percent = 5;
		if (info.m_idi_listPic != null && info.m_idi_listPic.Count > 0) {
			if (info.m_idi_listPic [0].m_md5 != null||info.m_idi_listPic [1].m_md5 != null||info.m_idi_listPic [2].m_md5 != null) {
				percent += 15;
			}
		}
		if (!string.IsNullOrEmpty(info.m_idi_sign)) {
			percent +=10;
		}
		if (info.m_idi_hometown1 != 0) {
			percent +=5;
		}
		if (info.m_idi_age != 0) {
			percent +=5;
		}
		if (info.m_idi_location1 != 0) {
			percent +=5;
		}
		if (info.m_idi_zodiac != 0) {
			percent +=5;
		}
		if (info.m_idi_birthmonth != 0) {
			percent +=5;
		}
		if (info.m_idi_bloodType != 0) {
			percent +=5;
		}
		if (info.m_idi_listTag != null) {
			percent +=info.m_idi_listTag.Count * 5;
		}
		return percent + "%";

	}
	/// <summary>
	/// Identity card reply. The local role's card goes to playerCardInfo; any other card becomes
	/// the looked-at card and is shown on the check-other panel.
	/// </summary>
	private void OnNetMessage(GS2U_Identity_Ack msg)
	{
		if(msg == null)
		{
			return;
		}
		// An age of 255 is replaced by the first value of the configured age limit before the card
		// is stored.
		if (msg.m_idi_age == 255) {
			msg.m_idi_age = (byte)Cfgglobalsetup.GetIntArray ("identity_age_limit")[0];
		}
		if(msg.m_id==PelnoTra.LPersistentData.lpRoleId)
		{

			playerCardInfo = msg;

			// Listeners hear about the local card only when RequestCardInfoByID asked with the
			// init flag, and the flag is cleared so only that reply notifies.
			if (isInitPlayerCardInfo) {
				isInitPlayerCardInfo = false;
				if (OnIDCardInfoChanged != null) {
					OnIDCardInfoChanged (msg);
				}
			}
		}
		else{
			lookedPlayerCardInfo = msg;
			Singleton<CheckOtherManager>.Instance.cardInfo = msg;
			CheckOtherPanel panel = Common.UIManager.Instance.FindUISceneByType<CheckOtherPanel>();
			if(panel)
			{
				panel.AddPanelCode<CheckOtherPanel.PanelType>(CheckOtherPanel.PanelType.RoleCard);
			}
		}
	}
	/// <summary>
	/// A null message or null tag list clears the card's tags; listeners are told even when no
	/// local card is cached.
	/// </summary>
	private void OnNetMessage(GS2U_IdentityEditTag_Ack msg)
	{
		if (playerCardInfo != null)
		{
			if (msg == null)
			{
				playerCardInfo.m_idi_listTag = null;
			}
			else
			{
				if (msg.m_idi_listTag == null)
				{
					playerCardInfo.m_idi_listTag = null;
				}
				else
				{
					playerCardInfo.m_idi_listTag = msg.m_idi_listTag;
				}
			}
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	/// <summary>
	/// The edit replies below copy their fields into the local card when it exists and always
	/// notify card listeners.
	/// </summary>
	private void OnNetMessage(U2GS2U_IdentityEditAge msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_age = msg.m_idi_age;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	private void OnNetMessage(U2GS2U_IdentityEditBirth msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_birthmonth = msg.m_idi_birthmonth;
			playerCardInfo.m_idi_birthday = msg.m_idi_birthday;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	private void OnNetMessage(U2GS2U_IdentityEditZodiac msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_zodiac = msg.m_idi_zodiac;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	private void OnNetMessage(U2GS2U_IdentityEditBloodType msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_bloodType = msg.m_idi_bloodType;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	private void OnNetMessage(U2GS2U_IdentityEditLocation msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_location1 = msg.m_idi_location1;
			playerCardInfo.m_idi_location2 = msg.m_idi_location2;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	private void OnNetMessage(U2GS2U_IdentityEditHometown msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_hometown1 = msg.m_idi_hometown1;
			playerCardInfo.m_idi_hometown2 = msg.m_idi_hometown2;
		}

		if (OnIDCardInfoChanged != null) {
			OnIDCardInfoChanged (msg);
		}
	}
	/// <summary>
	/// Unlike the other edit replies, the signature reply notifies listeners only when a local card
	/// is cached.
	/// </summary>
	private void OnNetMessage(U2GS2U_IdentityEditSign msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_sign = msg.m_idi_sign;
			if (OnIDCardInfoChanged != null) {
				OnIDCardInfoChanged (msg);
			}
		}
	}

	/// <summary>
	/// Replaces the photo list on the local card and makes the photo selector reload its pictures.
	/// </summary>
	private void OnNetMessage(GS2U_IdentityEditPic_Ack msg)
	{
		if(msg == null)
		{
			return;
		}
		if(playerCardInfo != null)
		{
			playerCardInfo.m_idi_listPic = msg.m_idi_listPic;
		}

		PhotoSelectPanel panel = Common.UIManager.Instance.FindUISceneByType<PhotoSelectPanel>();
		if(panel!=null)
		{
			panel.InitPic();
		}
	}

	/// <summary>
	/// The flag decides whether the reply for the local role notifies card listeners.
	/// </summary>
	public void RequestCardInfoByID(ulong id,bool _isInitPlayerCardInfo)
	{
		isInitPlayerCardInfo = _isInitPlayerCardInfo;
		U2GS_Identity_Request msg = new U2GS_Identity_Request();
		msg.m_id = id;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Each edit sends a message type that the server echoes back; the matching OnNetMessage
	/// overload then writes the value into playerCardInfo, so the card changes only after the echo.
	/// </summary>
	public void EditAge(byte age)
	{
		U2GS2U_IdentityEditAge msg = new U2GS2U_IdentityEditAge();
		msg.m_idi_age = age;
		Networker.Instance.SendMessage(msg);
	}
	public void EditBirth(byte birthMonth ,byte birthDay )
	{
		U2GS2U_IdentityEditBirth msg = new U2GS2U_IdentityEditBirth();
		msg.m_idi_birthday = birthDay;
		msg.m_idi_birthmonth = birthMonth;
		Networker.Instance.SendMessage(msg);
	}
	public void EditZodiac(byte zodiac)
	{
		U2GS2U_IdentityEditZodiac msg = new U2GS2U_IdentityEditZodiac();
		msg.m_idi_zodiac = zodiac;
		Networker.Instance.SendMessage(msg);
	}
	public void EditBlood(byte blood)
	{
		U2GS2U_IdentityEditBloodType msg = new U2GS2U_IdentityEditBloodType();
		msg.m_idi_bloodType = blood;
		Networker.Instance.SendMessage(msg);
	}
	public void EditHometown(byte province, byte city)
	{
		U2GS2U_IdentityEditHometown msg = new U2GS2U_IdentityEditHometown();
		msg.m_idi_hometown1 = province;
		msg.m_idi_hometown2 = city;
		Networker.Instance.SendMessage(msg);
	}
	public void EditLocation(byte province, byte city )
	{
		U2GS2U_IdentityEditLocation msg = new U2GS2U_IdentityEditLocation();
		msg.m_idi_location1 = province;
		msg.m_idi_location2 = city;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Tags are added and removed with separate request types; the result comes back as a tag-edit
	/// reply carrying the full tag list.
	/// </summary>
	public void AddTab(List<byte> tabs)
	{
		U2GS_IdentityEditTagAdd_Request msg = new U2GS_IdentityEditTagAdd_Request();
		msg.m_idi_listTag = tabs;
		Networker.Instance.SendMessage(msg);
	}
	public void DeleteTab(byte tab)
	{
		U2GS_IdentityEditTagDel_Request msg = new U2GS_IdentityEditTagDel_Request();
		msg.m_idi_tag = tab;
		Networker.Instance.SendMessage(msg);
	}
	public void EditSign(string sign)
	{
		U2GS2U_IdentityEditSign msg = new U2GS2U_IdentityEditSign();
		msg.m_idi_sign = sign;
		Networker.Instance.SendMessage(msg);
	}
	public void EditFace(List<byte> md5)
	{
		U2GS2U_IdentityEditFace msg = new U2GS2U_IdentityEditFace();
		msg.m_idi_face = md5;
		Networker.Instance.SendMessage(msg);
	}
	/// <summary>
	/// Stores the new face value on the local card; without a cached card the update is dropped.
	/// </summary>
	void OnNetMessage(U2GS2U_IdentityEditFace msg)
	{
		if (msg == null) {
			return;
		}
		if (playerCardInfo == null) {
			return;
		}

		playerCardInfo.m_idi_face = msg.m_idi_face;
	}

	/// <summary>
	/// Upload state from the last begin request; kept here, it is not read in this class.
	/// </summary>
	private OpratePhotoInfo currentOprateInfo;
	/// <summary>
	/// Opens a photo upload: sends the photo's md5, total byte count, whether it is an add and the
	/// slot index. The data chunks are sent separately by UploadPhoto.
	/// </summary>
	public void UploadPhotoRequestBegin(Texture2D texture, List<byte> byt, List<byte> md5 , bool isAdd , UITexture textureUI , int index)
	{
		currentOprateInfo = new OpratePhotoInfo(texture , byt , md5 , (uint)PersonalityPanelLogic.picEveryMaxLength , isAdd , textureUI);
		U2GS_IdentityPicUploadBegin_Request msg = new U2GS_IdentityPicUploadBegin_Request();
		msg.m_md5 = md5;
		msg.m_size = (uint)byt.Count;
		Debug.LogError(msg.m_size);
		msg.m_opType = isAdd;
		msg.m_pos = (byte)index;
		Networker.Instance.SendMessage(msg);
	}
	
	/// <summary>
	/// Holds the texture, bytes, md5, chunk size, operation flag and target widget of one photo
	/// upload.
	/// </summary>
	class OpratePhotoInfo
	{
		public List<byte> _md5;
		public uint _size;
		public bool _type;
		public Texture2D _texture;
		public List<byte> _data;
		public UITexture _ui;

		public OpratePhotoInfo()
		{

		}
		public OpratePhotoInfo( Texture2D texture,List<byte> data , List<byte> md5 ,uint size , bool type,UITexture textureUI) 
		{
			this._md5 = md5;
			this._size = size;
			this._type = type;
			this._texture = texture;
			this._data = data;
			this._ui = textureUI;
		}
	}
	/// <summary>
	/// Shows the texture at once and sends the bytes in chunks of at most picEveryMaxLength. Data
	/// of picMaxLength bytes or more is refused with a message, and without a texture nothing is
	/// sent.
	/// </summary>
	public void UploadPhoto(Texture2D texture,List<byte> data,List<byte> md5 ,UITexture textureUI)
	{
		if (texture != null)
		{
			if(data!=null&&data.Count>=PersonalityPanelLogic.picMaxLength)
			{
				CreateConfirmMsgPanel(Locale.TextManager.GetText_S(Locale.TextDef.personality_picTooLarge));
				return;
			}
			if(textureUI!=null)
				textureUI.mainTexture = texture;
			if(data!=null)
			{
				// Example: 2500 bytes with a chunk size of 1000 give 3 chunks of 1000, 1000 and
				// 500 bytes, sent with indexes 0, 1 and 2 and a count of 3.
				int picMemCount = (int)Math.Ceiling(data.Count/(double)PersonalityPanelLogic.picEveryMaxLength);
				int picMemIndex = 0;
				for(int i = 0;i<picMemCount;i++)
				{
					U2GS_IdentityPicUploadData_Request msg = new U2GS_IdentityPicUploadData_Request ();
					// Guards against reading past the end when the computed chunk count exceeds
					// the data left.
					if(data.Count - picMemIndex<=0) return;
					if(data.Count - picMemIndex <=PersonalityPanelLogic.picEveryMaxLength)
					{
						msg.m_data = new List<byte>(data.GetRange(picMemIndex,data.Count - picMemIndex));
					}
					else
					{
						msg.m_data = new List<byte>(data.GetRange(picMemIndex,PersonalityPanelLogic.picEveryMaxLength));
					}
					msg.m_md5 = md5;
					msg.m_count =(byte)picMemCount;
					msg.m_index =(byte)i;
					Networker.Instance.SendMessage(msg);
					picMemIndex+=PersonalityPanelLogic.picEveryMaxLength;
				}
			}

		}
	}

	//请求LBS附近的人
	public void RequestLBSNearFriends(int distance)
	{
		// Asks for nearby roles within the given distance around the current location; the reply
		// is cached under that distance.
		U2GS_LBS_BesideRole_Request msg = new U2GS_LBS_BesideRole_Request ();
		Debug.LogError ("发送请求的范围消息" + distance);
		// The location's x is sent as latitude and y as longitude, the same axes CheckInValid
		// tests against 90 and 180.
		msg.m_lat = AMapPlugin.Interface.GetSelfLocation().x;
		msg.m_lng = AMapPlugin.Interface.GetSelfLocation().y;
		msg.m_dist = distance;
		Networker.Instance.SendMessage(msg);
	}

	/// <summary>
	/// Reports the current location to the server, then logs it if it lies outside valid
	/// coordinates.
	/// </summary>
	public void UpdateMePosTOServer ()
	{
		bool isOpen = AMapPlugin.Interface.GPSIsOpen ();
		U2GS_LBS_Request msg = new U2GS_LBS_Request ();
		// With GPS off, both coordinates are sent as 1000, a value outside the range CheckInValid
		// accepts.
		msg.m_lat = isOpen ? AMapPlugin.Interface.GetSelfLocation ().x : 1000;
		msg.m_lng = isOpen ? AMapPlugin.Interface.GetSelfLocation ().y : 1000;
		Networker.Instance.SendMessage (msg);
		CheckInValid (AMapPlugin.Interface.GetSelfLocation());
	}

	/// <summary>
	/// Returns the cached nearby list for a distance, or an empty list while it sends a request
	/// whose reply fills the cache later. Callers refresh when the reply handler updates the LBS
	/// panel.
	/// </summary>
	public List<LBSRole> GetLBSList(int distance)
	{
		List<LBSRole> _list = new List<LBSRole> ();
		if (m_LBSFriendsDic.Count > 0) {
			// A missing key leaves _list null, which falls through to the request branch below.
			m_LBSFriendsDic.TryGetValue ((float)distance, out _list);
		}
		if (_list != null && _list.Count > 0) {
			return _list;
		} else {
			_list = new List<LBSRole> ();
			LBSFriendsPanel.Log("Manager:" + _list.Count.ToString());
			double distanceNow = CalculationLon_Lat(m_LBSoldPos.x,m_LBSoldPos.y,AMapPlugin.Interface .GetSelfLocation().x,AMapPlugin.Interface.GetSelfLocation().y);
			// An empty cache always triggers a request and records the position and time it was
			// made from.
			if (m_LBSFriendsDic.Count == 0) {
				m_lbsupdatetime = 0;
				m_LBSoldPos = AMapPlugin.Interface.GetSelfLocation ();
				RequestLBSNearFriends (distance);
			}
			// A request is also sent after m_LBSUpdateTime seconds or after moving m_LBSupdateDis.
			// If other distances are cached and neither limit is reached, the empty list returns
			// with no request.
			if (m_lbsupdatetime > m_LBSUpdateTime ||  distanceNow >= m_LBSupdateDis) {
				m_lbsupdatetime = 0;
				m_LBSoldPos = AMapPlugin.Interface.GetSelfLocation ();
				RequestLBSNearFriends (distance);
			}
			CheckInValid (AMapPlugin.Interface.GetSelfLocation());
			return _list;
		}
	}

	/// <summary>
	/// Logs a location whose x lies outside ±90 or whose y lies outside ±180; the value itself is
	/// left unchanged.
	/// </summary>
	void CheckInValid( Vector2 position)
	{
		if (position.x < -90 || position.x > 90 || position.y < -180 || position.y > 180) {
			Debug.LogError ("LBS 距离数据错误：X" + position.x + "  Y" + position.y);
		}
	}

	/// <summary>
	/// Nearby-player reply. It replaces the cache entry for its distance and refreshes the LBS view
	/// and the push panel when they show that distance.
	/// </summary>
	private void OnNetMessage(GS2U_LBS_BesideRole_Ack msg)
	{
		if(msg == null)
		{
			return;
		}
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		// The old entry is removed first because Dictionary.Add throws on an existing key. A reply
		// with no list leaves the distance uncached, so the next GetLBSList for it requests again.
		m_LBSFriendsDic.Remove (msg.m_dist);
		if (msg.m_listRole == null) {
			if (msg.m_dist == LBSFriendsPanel.m_ShowDis) {
				if (panel != null && panel.lbsFriendsPanel!=null) {
					panel.lbsFriendsPanel.UpdateList ();
				}
			}
			return;
		}
		m_LBSFriendsDic.Add (msg.m_dist, msg.m_listRole);
		if(panel!=null && panel.lbsFriendsPanel!=null)
		{
			if (msg.m_dist == LBSFriendsPanel.m_ShowDis) {
				panel.lbsFriendsPanel.UpdateList ();
			} else {
				panel.lbsFriendsPanel.UpdateLBSShow(LBSFriendsPanel.m_LBSDisLevel[LBSFriendsPanel.m_lbsdisIndex]);
			}
		}

		PushFriendPanel lbsPanel= Common.UIManager.Instance.FindUISceneByType<PushFriendPanel>();
		if(lbsPanel != null &&  msg.m_dist == PushFriendPanel.m_ShowDis)
		{
			lbsPanel.UpdateNearPanel();
		}

	}
	/// <summary>
	/// Flat approximation: the straight-line distance between the two points in degrees, converted
	/// to radians and multiplied by 6371004. Example: a difference of 0.001 degrees in one
	/// coordinate gives about 111.2, so m_LBSupdateDis of 500 is about 0.0045 degrees.
	/// </summary>
	public double CalculationLon_Lat(float lat1, float lng1, float lat2, float lng2)
	{
		double distance = 0;
		distance = Math.Sqrt((lat1 - lat2) * (lat1 - lat2) + (lng1 - lng2) * (lng1 - lng2)) / 180 * Mathf.PI * 6371004;
		return distance;
	}

	#endregion


	/// <summary>
	/// Shows a system message with a single confirm button that has no action attached.
	/// </summary>
	public static void CreateConfirmMsgPanel(string msg)
	{
		ButtonInformation btnInfo = new ButtonInformation();
		btnInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
		btnInfo.buttonFunc = null;
		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg, btnInfo, null);
	}
	/// <summary>
	/// Index 2 gives B, 3 gives AB and 4 gives O; any other index, including 0, gives A.
	/// </summary>
	public string GetBloodName(int index)
	{
		string _bloodName = "A";
		if (index == 2) {
			_bloodName = "B";
		} else if (index == 3) {
			_bloodName = "AB";
		} else if (index == 4) {
			_bloodName = "O";
		}
		return _bloodName;
	}

	/// <summary>
	/// Joins province and city names from the area config. A province or city id of 0, or an id
	/// pair not in the config, gives an empty string.
	/// </summary>
	public string GetProvinceAndCity(byte provinceID, byte cityID)
	{
		string _address = "";
		if (provinceID == 0) {
			_address = "";
		} else {
			Cfgidentity_area memReadConfig = cityID == 0 ? null : Cfgidentity_area.GetByProvinceAndCityID (provinceID, cityID);
			string province = memReadConfig == null ? "" : memReadConfig.area1;
			string city = memReadConfig == null ? "" : memReadConfig.area2;
			_address = province + city;
		}
		return _address;
	}

	public void RequestChatWithOther(ulong id)
	{
		U2GS_Friend2WantChat_Request msg = new U2GS_Friend2WantChat_Request ();
		msg.m_id = id;
		Networker.Instance.SendMessage (msg);
	}
	/// <summary>
	/// Reply to a chat request. Relation 2 only shows a prompt. Otherwise the relation is recorded,
	/// the formal list is cached for relation 0, and the chat panel opens on the target's entry.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2WantChat_Ack msg)
	{
		if (msg == null) {
			return;
		}
		bool strangerState = false;
		// Relation 2 shows a system prompt and opens no chat.
		if (msg.m_relation == 2) {
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Locale.TextManager.GetText_S(Locale.TextDef.friend_27), null, null);
			return;
		}
		Friend2InfoFormal memData = null;
		#region 明细赋值
		// Relation 0 rebuilds the formal-page snapshot from the reply and picks the target's entry
		// from it.
		if (msg.m_relation == 0) {
			lastTFriendType = TFriendType.EFriendType_Friend;
			GS2U_Friend2FormalReset_Sync friend2 = new GS2U_Friend2FormalReset_Sync ();
			friend2.m_count = msg.m_count;
			friend2.m_hasAP = msg.m_hasAP;
			friend2.m_listInfo = msg.m_listInfo;
			friend2.m_page = msg.m_page;
			friendListInfo = friend2;
			if (msg.m_listInfo != null) {
				for (int i = 0; i < msg.m_listInfo.Count; i++) {
					if (msg.m_listInfo [i].m_base.m_simple.m_id == msg.m_id) {
						memData = msg.m_listInfo [i];
						break;
					}
				}
			}


		}
		// Relation 5 only records the server friend type; memData stays null for it.
		if (msg.m_relation == 5) {
			lastTFriendType = TFriendType.EFriendType_Server;
		} 
		else if (msg.m_relation == 1 || msg.m_relation == 4 || msg.m_relation == 3) {
			lastTFriendType = TFriendType.EFriendType_Temp;
			if (msg.m_listInfo != null) {
				GS2U_Friend2TempReset_Sync friend1 = new GS2U_Friend2TempReset_Sync ();
				friend1.m_count = msg.m_count;
				friend1.m_page = msg.m_page;
				friend1.m_listInfo = new List<Friend2InfoBase> ();
				for (int i = 0; i < msg.m_listInfo.Count; i++) {
					if (msg.m_id == msg.m_listInfo [i].m_base.m_simple.m_id) {
						memData = msg.m_listInfo [i];
					}
					friend1.m_listInfo.Add (msg.m_listInfo [i].m_base);
				}
			}
			// Relation 4 also keeps the stranger's info and opens the panel in stranger mode.
			if (msg.m_relation == 4) {
				strangerInfo = msg.m_info;
				strangerState = true;
			}
		}
		#endregion
		// Reset so the opened chat starts without a relation from an earlier message.
		chatRelationShip = -1;
		NewFriendsPanel.Open (memData , strangerState);
	}

	/// <summary>
	/// Full cross-server list. Type 1 replaces the applicants and updates HaveApply and red points;
	/// type 0 replaces the friends, sorts them by last online time, latest first, and refreshes the
	/// friends panel.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossAll_Sync msg)
	{
		if (msg.m_type == 1 && msg.m_listAll != null) {
			if (m_crossApplylistInfo == null) {
				m_crossApplylistInfo = new List<Friend2InfoCross> ();
			}	
			m_crossApplylistInfo = msg.m_listAll;
			bool memApply = (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 0) ? true : false;
			HaveApply = memApply;
			RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
			RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });
		}

		if (msg.m_type == 0 && msg.m_listAll != null) {
			if (crossFriendListInfo == null) {
				crossFriendListInfo = new List<Friend2InfoCross> ();
			}
			crossFriendListInfo.Clear ();
			crossFriendListInfo = msg.m_listAll;
			if (crossFriendListInfo != null) {
				crossFriendListInfo.Sort ((a,b)=>
					a.m_timeLastOnline <= b.m_timeLastOnline ? 1 : -1);
			}
			NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
			if(panel)
			{
				panel.InitCrossFriendList(crossFriendListInfo);
			}
		}

	}
	/// <summary>
	/// One cross-server applicant added or changed. Entries with its id are replaced, otherwise it
	/// is appended; ids in m_listDel are then removed and HaveApply is recomputed from the cross
	/// list.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossAdd_Sync msg)
	{
		if (m_crossApplylistInfo == null) {
			m_crossApplylistInfo = new List<Friend2InfoCross> ();
		}


		bool isNewFriend = false;
		int i ;

		if (m_crossApplylistInfo != null) {
			for (i = 0; i < m_crossApplylistInfo.Count; i++) {
				if (m_crossApplylistInfo [i].m_id == msg.m_info.m_id) {
					m_crossApplylistInfo [i] = msg.m_info;
					isNewFriend = true;
				}
			}
		}

		if (!isNewFriend) {
			m_crossApplylistInfo.Add (msg.m_info);
		}

		//如果数据没为空 要 清理相关数据
		if (msg.m_listDel != null) {
			// Keeps only the entries whose id is not listed for deletion, then refills the list in
			// place. Example: applicants 1, 2, 3 with deletion list 2 leave 1, 3.
			List<Friend2InfoCross> listCrossMem = new List<Friend2InfoCross> ();
			for (i = 0; i < m_crossApplylistInfo.Count; i++) {
				if (!msg.m_listDel.Contains (m_crossApplylistInfo [i].m_id)) {
					listCrossMem.Add (m_crossApplylistInfo [i]);
				}
			}
			m_crossApplylistInfo.Clear ();
			m_crossApplylistInfo.AddRange (listCrossMem);
		}

			bool memApply = (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 0) ? true : false;
			HaveApply = memApply;
			RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
			RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });

	}	

	/// <summary>
	/// Removes the listed ids from the cross applicants, recomputes HaveApply and refreshes the
	/// applicant panel with the cross list.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossAdd2Failed_Ack msg)
	{
		if (m_crossApplylistInfo == null) {
			m_crossApplylistInfo = new List<Friend2InfoCross> ();
		}
		
		if (msg.m_listDel.Count > 0) {
			List<Friend2InfoCross> listCrossMem = new List<Friend2InfoCross> ();

			for (int i = 0; i < m_crossApplylistInfo.Count; i++) {
				if (!msg.m_listDel.Contains (m_crossApplylistInfo [i].m_id)) {
					listCrossMem.Add (m_crossApplylistInfo [i]);
				}
			}
			m_crossApplylistInfo.Clear ();
			m_crossApplylistInfo.AddRange (listCrossMem);
		}

		bool memApply = (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 0) ? true : false;
		HaveApply = memApply;
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });

		ApplyFriendPanel panel = Common.UIManager.Instance.FindUISceneByType<ApplyFriendPanel>();
		if (panel != null) {
			panel.InitApplyFriendList(m_crossApplylistInfo);
		}

	}

	/// <summary>
	/// A cross-server friend was added. It is merged into the friend list by id, the list is
	/// re-sorted latest-online first, the role is removed from the applicants, and both panels and
	/// the red points are refreshed.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossAdd2_Ack msg)
	{
		if (msg.m_info == null) {
			return;
		}


		if (crossFriendListInfo == null) {
			crossFriendListInfo = new List<Friend2InfoCross> ();
		}

		int i;
		bool isNewFriend = false;
		if (crossFriendListInfo != null) {
			for (i = 0; i < crossFriendListInfo.Count; i++) {
				if (crossFriendListInfo [i].m_id == msg.m_info.m_id) {
					crossFriendListInfo [i] = msg.m_info;
					isNewFriend = true;
				}
			}
		}
		if (!isNewFriend) {
			crossFriendListInfo.Add (msg.m_info);
		}

		if (crossFriendListInfo != null) {
			crossFriendListInfo.Sort ((a,b)=>
				a.m_timeLastOnline <= b.m_timeLastOnline ? 1 : -1);
		}


		// The new friend's id is filtered out of the applicant list, which is then refilled in
		// place.
		List<Friend2InfoCross> listCrossMem = new List<Friend2InfoCross> ();
		ulong id = msg.m_info.m_id;
		if (m_crossApplylistInfo != null) {
			for (i = 0; i < m_crossApplylistInfo.Count; i++) {
				if (m_crossApplylistInfo [i].m_id != id) {
					listCrossMem.Add (m_crossApplylistInfo [i]);
				}
			}
			m_crossApplylistInfo.Clear ();
			
		} else {
			m_crossApplylistInfo = new List<Friend2InfoCross> ();
		}
		m_crossApplylistInfo.AddRange (listCrossMem);



		ApplyFriendPanel p_panel = Common.UIManager.Instance.FindUISceneByType<ApplyFriendPanel>();
		if (p_panel != null) {
			p_panel.InitApplyFriendList(m_crossApplylistInfo);
		}

		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel)
		{
			panel.InitCrossFriendList(crossFriendListInfo);
		}

		bool memApply = (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 0) ? true : false;
		HaveApply = memApply;
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });


	}
	/// <summary>
	/// Removes every entry with the deleted id, re-sorts by last online time and refreshes the
	/// friends panel.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossDel_Ack msg)
	{

		List<Friend2InfoCross> listCrossMem = new List<Friend2InfoCross> ();

		for (int i = 0; i < crossFriendListInfo.Count; i++) {
			if (crossFriendListInfo[i].m_id != msg.m_id) {
				listCrossMem.Add (crossFriendListInfo [i]);
			}
		}
		crossFriendListInfo.Clear ();
		crossFriendListInfo.AddRange (listCrossMem);

		if (crossFriendListInfo != null) {
			crossFriendListInfo.Sort ((a,b)=>
				a.m_timeLastOnline <= b.m_timeLastOnline ? 1 : -1);
		}
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if(panel)
		{
			panel.InitCrossFriendList(crossFriendListInfo);
		}
	}

	/// <summary>
	/// Initial cross-server state. It replaces both lists, sorts friends latest-online first,
	/// removes duplicate applicants and sets HaveApply and the red points.
	/// </summary>
	private void OnNetMessage(GS2U_Friend2CrossInit_Sync msg)
	{

		if (m_crossApplylistInfo == null) {
			m_crossApplylistInfo = new List<Friend2InfoCross> ();
		}

		if (crossFriendListInfo == null) {
			crossFriendListInfo = new List<Friend2InfoCross> ();
		}

		crossFriendListInfo = msg.m_listCross;
		if (crossFriendListInfo != null) {
			crossFriendListInfo.Sort ((a,b)=>
				a.m_timeLastOnline <= b.m_timeLastOnline ? 1 : -1);
		}

		m_crossApplylistInfo = msg.m_listApply;


		List<Friend2InfoCross> listCrossMem = new List<Friend2InfoCross> ();
		bool isRepeat = false;
		// Duplicates are dropped by id, keeping the first occurrence. Example: ids 4, 7, 4 become
		// 4, 7; lists of one entry are left as they are.
		if (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 1) {
			for (int i = 0; i < m_crossApplylistInfo.Count; i++) {
				isRepeat = false;
				for (int j = 0; j < listCrossMem.Count; j++) {
					if (m_crossApplylistInfo [i].m_id == listCrossMem [j].m_id) {
						isRepeat = true;
					}
				}
				if (!isRepeat) {
					listCrossMem.Add (m_crossApplylistInfo [i]);
				}
			}
			m_crossApplylistInfo.Clear ();
			m_crossApplylistInfo.AddRange (listCrossMem);
			
		} 

		bool memApply = (m_crossApplylistInfo != null && m_crossApplylistInfo.Count > 0) ? true : false;
		HaveApply = memApply;
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.Friend });
		RedPointManager.Instance.MarkRedPointChange(new RedPointType[] { RedPointType.ApplayFriend });
	}

	/// <summary>
	/// Total applicants, local page plus cross-server list; a missing list counts as 0.
	/// </summary>
	public int GetApply()
	{
		int mem1 = 0;
		int mem2 = 0;
		if (applyListInfo != null && applyListInfo.m_listInfo != null) {
			mem1 = applyListInfo.m_listInfo.Count;
		}
		if (m_crossApplylistInfo != null) {
			mem2 = m_crossApplylistInfo.Count;
		}
		return mem1 + mem2;
	}

	/// <summary>
	/// Recomputes HaveMessage: true if any conversation's latest message came from someone else.
	/// </summary>
	public bool GetNewMsg()
	{
		HaveMessage = false;
		foreach (KeyValuePair<string, NewChatList> a in cashAllChats)
		{
			if(!a.Value.isRead)
			{
                HaveMessage = true;
			}
		}
        return HaveMessage;
	}

	/// <summary>
	/// True when either the local applicant page or the cross-server applicant list has entries.
	/// </summary>
	public bool UpdateApplayRedPoint()
	{
		bool memData1 = false;
		bool memData2 = false;
		if (applyListInfo != null && applyListInfo.m_listInfo != null) {
			memData1 = applyListInfo.m_listInfo.Count > 0;
		}

		if (m_crossApplylistInfo != null) {
			memData2 = m_crossApplylistInfo.Count > 0;
		}

		if (!memData1 ) {
			return memData2;
		}
		return true;

	}
	
	public bool UpdateRedPoint()
	{
		return GetNewMsg();
	}
	/// <summary>
	/// Text for how long ago a role was last online. A different month or year, or 7 or more days,
	/// show 7 days; 1 to 6 days show that count; the same day shows hours, then minutes; anything
	/// else shows 1 minute. Example: now 15th 10:00, last 15th 07:30 gives 3 hours.
	/// </summary>
	public static string GetLastOnlineTip(DateTime dt)
	{
		string time = "";
		DateTime nowTime = GameTime.GetCurDateTime;
		if (nowTime.Year > dt.Year)
		{
			time = string.Format(Locale.TextManager.GetText_S(TextDef.partner_show_days), 7);
		}
		else if (nowTime.Year == dt.Year)
		{
			if (nowTime.Month > dt.Month)
			{
				time = string.Format(Locale.TextManager.GetText_S(TextDef.partner_show_days), 7);
			}
			else if (nowTime.Month == dt.Month)
			{
				if (dt.Month == nowTime.Month && nowTime.Day - dt.Day >= 7)
				{
					time = string.Format(Locale.TextManager.GetText_S(TextDef.partner_show_days), 7);
				}
				else if (dt.Month == nowTime.Month && nowTime.Day - dt.Day < 7 && nowTime.Day - dt.Day > 0)
				{
					time = string.Format(Locale.TextManager.GetText_S(TextDef.partner_show_days), nowTime.Day - dt.Day);
				}
				else if (dt.Month == nowTime.Month && nowTime.Day == dt.Day && nowTime.Hour - dt.Hour > 0)
				{
					time = string.Format(Locale.TextManager.GetText_S(TextDef.partner_show_hours), nowTime.Hour - dt.Hour);
				}
				else if (dt.Month == nowTime.Month && nowTime.Day == dt.Day && nowTime.Hour == dt.Hour && nowTime.Minute - dt.Minute > 0)
				{
					time = string.Format(Locale.TextManager.GetText_S(TextDef.friend_17), nowTime.Minute - dt.Minute);
				}
				else
				{
					time = string.Format(Locale.TextManager.GetText_S(TextDef.friend_17), 1);
				}
			}
			else
			{
				time = string.Format(Locale.TextManager.GetText_S(TextDef.friend_17), 1);
			}
		}
		else
		{
			time = string.Format(Locale.TextManager.GetText_S(TextDef.friend_17), 1);
		}
		return time;
	}

	public MailPanel GetMail()
	{
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel>();
		if (panel != null && panel.mail != null)
		{
			return panel.mail;
		}
		else return null;
	}

	/// <summary>
	/// Checks the full simple friend list and the cross-server friend list, not just the cached
	/// formal page.
	/// </summary>
	public bool IsMyFriendByRoleId(ulong roleId)
	{
		bool memIsin = false;
		if (allFriends != null) {
			for (int i = 0; i < allFriends.Count; i++) {
				if (allFriends [i].m_id == roleId) {
					memIsin = true;
				}
			}
		}
		if (crossFriendListInfo != null) {
			for (int i = 0; i < crossFriendListInfo.Count; i++) {
				if (crossFriendListInfo [i].m_id == roleId) {
					memIsin = true;
				}
			}
		}
		return memIsin;
	}

	/// <summary>
	/// Repacks a role id: low 31 bits user id, next 13 zone id, next 10 server id, into user,
	/// server, zone order from high bits to low. Example: user 5, zone 2, server 1 give (5 &lt;&lt;
	/// 23) | (1 &lt;&lt; 13) | 2 = 41951234.
	/// </summary>
	public static long getShortUID(long oldUID)
	{
		int unique = 10;
		int zoneIdCount = 13;
		int uidCount = 31;
		//低位31位 (uid   2^31-1)
		long uidReal = oldUID & 0x7fffffff;
		//中位13位 (zoneId 2^13-1)
		long zoneIdReal = (oldUID >> uidCount) & 0X1fff;
		//高位10位 (server 2^10-1)
		long serverReal = (oldUID >> (zoneIdCount + uidCount)) & 0x3ff;
		return (uidReal << (unique + zoneIdCount)) | (serverReal << zoneIdCount) | zoneIdReal;
	}

	/// <summary>
	/// Places the local player's marker on the map at the current location, with the player's head
	/// picture as its image.
	/// </summary>
	public void InitLBS()
	{
		
		PelnoTra.LocalPlayer player = PelnoTra.LPersistentData.localPlayer;

		Texture2D _headTex = Friends.RoleHeadPicManager.Instance.GetRoleHeadPic (PelnoTra.LPersistentData.lpRoleId, needReq: true);
		// Without a downloaded head picture, the race, sex and career icon is drawn into a sprite,
		// rendered into a 100 by 100 texture, and the temporary sprite is destroyed.
		if (_headTex == null) {
			UISprite headSprite = UISpriteEx.CreateTemUISprite ();
			Texture2D tex = new Texture2D (100, 100);
			RenderTexture tempRT = null;
			PlayerCareer.SetHeadIcon(player.GetProp_Race(), player.GetProp_Sex(), (int)(player.GetProp_Career()), player.GetProp_BaseHead(), headSprite);
			tempRT = UISpriteEx.CreateRTfromSpriteSize (headSprite);
			UISpriteEx.Convert2Texture (headSprite, tempRT);
			UITextureEx.CopyRT2Tex2D (tempRT, tex);
			_headTex = tex;
			UnityEngine.Object.Destroy(headSprite.gameObject);
		}
		Debug.LogError ("自己GetSelfLocation" + AMapPlugin.Interface.GetSelfLocation ());
		AMapPlugin.Interface.CreateMarker(player.code,player.GetProp_Name(), true, true, player.GetProp_Sex() == (int)Sex.Male, player.GetProp_Level(), 0, AMapPlugin.Interface.GetSelfLocation(), _headTex);
	}

	/// <summary>
	/// Removes the local player's map marker when both the map plugin and the local player exist.
	/// </summary>
	public void ClearLBS()
	{
		if (AMapPlugin.Interface != null && PelnoTra.LPersistentData.localPlayer != null) {
			AMapPlugin.Interface.RemoveMarker (PelnoTra.LPersistentData.localPlayer.code);
		}
	}
}
