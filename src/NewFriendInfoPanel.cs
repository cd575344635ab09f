/*
 * Shows a player-info popup for a friend, temporary contact, server or cross-server player, and
 * wires its buttons to friend, team, chat, gift, red-envelope and home actions. A static Open
 * overload reuses an existing panel or opens the scene, then OnOpen stores the data and calls Init
 * for formal data or InitCross for cross data. The init pass chooses which button group is shown
 * by friend type, shows or hides each button, hooks up click handlers and sizes the backing sprite
 * to the number of visible buttons. The data, the type and the friend-panel flag are kept in
 * static fields, so the handlers and the static CreatChat read whatever the last Open call stored.
 */
using UnityEngine;
using Locale;
using Network;
using Network.Messages;
using Common;
using GwGlobals;

class NewFriendInfoPanel : UIScene
{
	/// <summary>
	/// Set by every Open call before anything else. It controls whether the delete button and the
	/// friend-group chat button are shown.
	/// </summary>
	private static bool isFriendPanel = false;
	/// <summary>
	/// Wraps the base info in a new Friend2InfoFormal and forwards it to the formal overload. Null
	/// data returns null and opens nothing, though the static flag has already been updated.
	/// </summary>
	public static NewFriendInfoPanel Open(Friend2InfoBase data,TFriendType type,bool _isFriendPanel = true)
	{
		isFriendPanel = _isFriendPanel;
		if(data != null)
		{
			Friend2InfoFormal formalData = new Friend2InfoFormal ();
			formalData.m_base = data;
			return Open (formalData,type,isFriendPanel);
		}
		return null;
	}
	public static NewFriendInfoPanel Open(Friend2InfoFormal data,TFriendType type,bool _isFriendPanel = true)
	{
		isFriendPanel = _isFriendPanel;
		if(data != null)
		{
			// One panel instance is shared. A panel that is already open is reactivated and
			// refilled instead of opening a second copy.
			NewFriendInfoPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendInfoPanel> (false);
			if (panel == null) {
				panel = Common.UIManager.Instance.OpenScene<NewFriendInfoPanel> ("UI/Panel/NewFriend/NewFriendInfoPanel",false,true);
				// The z offset is applied only when the scene is newly created. A reused panel
				// keeps its position.
				panel.rootTransform.localPosition = new Vector3 (0, 0, -5);
			} else {
				panel.rootGameObject.SetActive (true);
			}
			// OnOpen runs the init pass on both paths, so every handler and every button's
			// visibility is set again on each open.
			panel.OnOpen (data,type);
			return panel;
		}
		return null;
	}
	/// <summary>
	/// Same flow as the formal overload, but OnOpen with cross data leads to InitCross.
	/// </summary>
	public static NewFriendInfoPanel Open(Friend2InfoCross data,TFriendType type,bool _isFriendPanel = true)
	{
		isFriendPanel = _isFriendPanel;
		if(data != null)
		{
			NewFriendInfoPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendInfoPanel> (false);
			if (panel == null) {
				panel = Common.UIManager.Instance.OpenScene<NewFriendInfoPanel> ("UI/Panel/NewFriend/NewFriendInfoPanel",false,true);
				panel.rootTransform.localPosition = new Vector3 (0, 0, -5);
			} else {
				panel.rootGameObject.SetActive (true);
			}
			panel.OnOpen (data,type);
			return panel;
		}
		return null;
	}
	/// <summary>
	/// Close this instance.
	/// </summary>
	public static void Close()
	{
		// Does nothing if no panel of this type is open.
		NewFriendInfoPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendInfoPanel> (false);
		if(panel != null)
			panel.OnClose ();
	}
	/// <summary>
	/// Static so that the static CreatChat and the handlers can read the last opened target after
	/// this panel has been closed. Each Open overload replaces only one of the two data fields, so
	/// the other keeps the value from an earlier opening.
	/// </summary>
	static Friend2InfoFormal m_data = null;
	static Friend2InfoCross m_Crossdata = null;
	static TFriendType m_type;
	bool m_isLocalPlayer = false;
	/// <summary>
	/// These cache the label's original text as a format template on the first Init. A reused panel
	/// has already had that text overwritten with a formatted value, so the cached template is used
	/// from then on.
	/// </summary>
	string m_formatLevel = null;
	string m_formatForce = null;
	string m_formatGuild = null;
	UILabel likeCount;
	int gridCellHeight;

	void OnOpen(Friend2InfoFormal data,TFriendType type)
	{
		m_data = data;
		m_type = type;
		// Init runs only when an active scene, a local player and its props all exist. Otherwise
		// the stored data is updated but the panel's contents and handlers stay as they were.
		PelnoTra.Scene world = WorldState.activeScene;
		if(world != null)
		{
			PelnoTra.LocalPlayer localPlayer = world.GetLocalPlayer ();
			if(localPlayer != null && localPlayer.props != null)
			{
				ulong roleid = localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
				// Compares the local role ID with the target's ID.
				m_isLocalPlayer = (roleid == m_data.m_base.m_simple.m_id);

				Init ();
			}
		}
	}
	void OnOpen(Friend2InfoCross data,TFriendType type)
	{
		m_Crossdata = data;
		m_type = type;
		PelnoTra.Scene world = WorldState.activeScene;
		if(world != null)
		{
			PelnoTra.LocalPlayer localPlayer = world.GetLocalPlayer ();
			if(localPlayer != null && localPlayer.props != null)
			{
				ulong roleid = localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
				m_isLocalPlayer = (roleid == m_Crossdata.m_id);

				InitCross ();
			}
		}
	}

	void OnClose()
	{
		UIManager.Instance.CloseScene (this);
	}

	void Init()
	{
		// The cell height is always read from the friend group's grid, even when the notFriend
		// group is the one being sized at the end.
		gridCellHeight = (int)rootTransform.Find ("Anchor/Button/btns").GetComponent<UIGrid> ().cellHeight;

		// Exactly one of the two button groups is meant to be visible. Anchor/Button is shown only
		// for Friend, and notFriend only for the four types listed next. A type in neither list
		// shows neither group.
		rootTransform.Find ("Anchor/Button").gameObject.SetActive (m_type == TFriendType.EFriendType_Friend);
		
		// 点击关闭按钮
		UIEventListener.Get (rootTransform.Find ("Anchor/Button/BackSprite").gameObject).onClick = delegate (GameObject o) {
			OnClose();
		};

		rootTransform.Find ("Anchor/notFriend").gameObject.SetActive (m_type == TFriendType.EFriendType_Temp || m_type == TFriendType.EFriendType_None || m_type == TFriendType.EFriendType_Server || m_type == TFriendType.EFriendType_Friend_cross);
		UIEventListener.Get (rootTransform.Find ("Anchor/notFriend/BackSprite").gameObject).onClick = delegate(GameObject o) {
			OnClose ();
		};

		// 赞按钮
		GameObject likeBtn = rootTransform.FindChild("Anchor/Title/likeBtn").gameObject;
		likeBtn.SetActive(m_type != TFriendType.EFriendType_Server);
		likeCount = rootTransform.FindChild ("Anchor/Title/likeBtn/bg/Label").GetComponent<UILabel> ();
		// The click hands the count label and the button sprite to the friends manager along with
		// the target ID and operation code 0.
		likeCount.text = m_data.m_base.m_like.ToString ();
		UIEventListener.Get (likeBtn).onClick = delegate(GameObject o) {
			Singleton<FriendsManager>.Instance.RequestFriendOpration(m_data.m_base.m_simple.m_id, 0, likeCount, likeBtn.GetComponent<UISprite>());
		};
		// If the player has already liked this target, the button is dimmed to half alpha and its
		// collider is disabled, so it cannot be clicked.
		if (m_data.m_base.m_isGiveLike) {
			likeBtn.GetComponent<UISprite> ().alpha = 0.5f;
			likeBtn.GetComponent<BoxCollider> ().enabled = false;
		} else {
			likeBtn.GetComponent<UISprite> ().alpha = 1;
			likeBtn.GetComponent<BoxCollider> ().enabled = true;
		}
		

		// 关闭按钮
		GameObject closeObj = rootTransform.FindChild ("Anchor/Title/Close").gameObject;
		if(closeObj != null)
		{
			UIEventListener listener = UIEventListener.Get(closeObj);
			listener.onClick = OnClose;
		}

		// 点击关闭按钮
		UIEventListener.Get (gameObject).onClick = OnClose;

		UISprite icon = rootTransform.FindChild ("Anchor/Info/playerhead/Icon").GetComponent<UISprite> ();
		{
			// 设置头像
			
			if (icon != null) {
				// After the head sprite is set, the icon is resized to that sprite's native size
				// from its atlas. The icon is tinted gray when m_code is 0 and white otherwise.
				PlayerCareer.SetHeadIcon (m_data.m_base.m_simple.m_race, m_data.m_base.m_simple.m_sex, m_data.m_base.m_simple.m_career, m_data.m_base.m_simple.m_head, icon);
				if(icon.atlas != null)
				{
					UISpriteData data = icon.atlas.GetSprite(icon.spriteName);
					if(data != null)
					{
						icon.width = data.width;
						icon.height = data.height;
					}
				}
				icon.color = m_data.m_base.m_code == 0 ? Color.gray : Color.white;
			}
		}
		
		UILabel name = rootTransform.FindChild ("Anchor/Info/Name").GetComponent<UILabel> ();
		if (name != null) {
			name.text = m_data.m_base.m_simple.m_name;
		}
		
		UILabel level = rootTransform.FindChild ("Anchor/Info/Level").GetComponent<UILabel> ();
		if (level != null) {
			// The label's text is used as a format string with {0} filled by the value. The same
			// cache pattern is used for force and guild.
			if(m_formatLevel == null)
				m_formatLevel = level.text;
			level.text = string.Format(m_formatLevel,m_data.m_base.m_simple.m_level);
		}
		
		UILabel force = rootTransform.FindChild ("Anchor/Info/Force").GetComponent<UILabel> ();
		if (force != null) {
			if(m_formatForce == null)
				m_formatForce = force.text;
			force.text = string.Format(m_formatForce,m_data.m_base.m_force);
		}
		
		UILabel guild = rootTransform.FindChild ("Anchor/Info/Guild").GetComponent<UILabel> ();
		if (guild != null) {
			if(m_formatGuild == null)
				m_formatGuild = guild.text;
			guild.text = string.Format(m_formatGuild,m_data.m_base.m_familyName);
		}
		
		// 按钮
		GameObject btn = null;
		
		// 查看信息
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/1CheckInfo").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/1CheckInfo").gameObject;
		bool isCheckOther = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((int)SaveSettingKeyServer.CanOthersCheck);
		if (btn != null) {
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnCheckInfo;
		}
		// Check-info is always hidden for cross friends. For every other type it follows the
		// CanOthersCheck server setting.
		btn.SetActive (m_type == TFriendType.EFriendType_Friend_cross?false:isCheckOther);
		// 申请入队
		bool teamActive = false;
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/2Team").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/5Team").gameObject;
		if (btn != null) {
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnTeam;
			var scene = WorldState.activeScene;
			if (scene != null) {
				var localPlayer = scene.GetLocalPlayer ();
				if (localPlayer != null && localPlayer.props != null) {
					// Main-menu config entry 10 supplies a level threshold in Parameters, and both
					// players must meet it. For example, with Parameters 20, a local level of 25
					// and a target level of 18, the button is hidden. If the scene, the player
					// props or the config entry is missing, the button's active state is left as
					// it was.
					var team = Database.CfgmainMenu.Get(10);
					if (team != null) {
						int localPlayerLevel = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
						teamActive = localPlayerLevel >= team.Parameters &&
							m_data.m_base.m_simple.m_level >= team.Parameters;
						btn.SetActive(teamActive);
					}
				}
			}
		}
		
		// 删除黑名单
		btn = rootTransform.FindChild ("Anchor/Button/btns/DelBlack").gameObject;
		if(btn != null)
		{
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnDelBlack;
		}
		
		// 私信
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/2Chat").gameObject;
		if(btn != null)
		{
			btn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Friend)&&m_type != TFriendType.EFriendType_Friend_cross);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnChat;
		}
		
		btn = rootTransform.FindChild ("Anchor/Button/btns/Chat").gameObject;
		if(btn != null)
		{
			// In the friend group, chat is offered only when the friends menu is unlocked and the
			// popup was opened with the friend-panel flag set to false.
			btn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Friend)&&!isFriendPanel);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnChat;
		}
		
		btn = rootTransform.FindChild ("Anchor/Button/btns/Mail").gameObject;
		if(btn != null)
		{
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnMail;
		}
		
		// 前往
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/5Go").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/6Go").gameObject;
		if(btn != null)
		{
			// Hidden by default. The button is shown only when marriage info exists and its ID
			// matches this target.
			btn.SetActive(false);
			if(Singleton<NewMarriageManager>.Instance != null && Singleton<NewMarriageManager>.Instance.marrigaeInfo != null)
			{
				btn.SetActive (m_data.m_base.m_simple.m_id == Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id);
			}
			
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnGo;
		}
		
		// 添加好友
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/8Add").gameObject;
		if(btn != null)
		{
			btn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Friend));
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnAdd;
		}
		
		// 删除好友
		btn = rootTransform.FindChild ("Anchor/Button/btns/7Del").gameObject;
		if(btn != null)
		{
			// Delete is shown only when the popup was opened from the friend panel.
			btn.SetActive(isFriendPanel);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnDel;
		}
		
		// 加入黑名单
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/8Black").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/9Black").gameObject;
		if(btn != null)
		{
			btn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Friend)&&m_type != TFriendType.EFriendType_Friend_cross);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnBlack;
		}

		//红包
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/4redPaper").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/4redPaper").gameObject;
		// Red envelopes require that menu to be unlocked and the player not to be in a
		// cross-server context.
		bool isActive = MainMenuPanel.IsMenuActive(TMenuType.RedEnvelope) && !PanelTool.IsInCross(false);
		btn.SetActive(isActive);
		if(btn)
		{
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnRedPaper;
		}
		
		// 举报
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/6report").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/7report").gameObject;
		if(btn)
		{
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnReport;
		}

		//送礼
		int giveGiftLevelLimit = Database.Cfgglobalsetup.GetInt("giveGiftLevel");
		btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/3gift").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/3gift").gameObject;
		if(btn)
		{
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnGift;
			// The level here comes from persistent player data, not from the scene's local player
			// used for the team check. Gifts are also blocked for server and cross-friend types.
			if(!MainMenuPanel.IsMenuActive(TMenuType.Friend)||PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level)<giveGiftLevelLimit||m_type == TFriendType.EFriendType_Server||m_type == TFriendType.EFriendType_Friend_cross)
			{
				btn.SetActive(false);
			}else{
				btn.SetActive(true);
			}
		}

		//队伍按钮
		NewTeamPanel newTeamPanel = Common.UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
		// While the team panel is open, the like button is hidden and the two leader-only actions
		// appear for a leader. Otherwise all four team buttons are hidden in both groups, so none
		// from an earlier opening stays visible.
		if(newTeamPanel)
		{
			//隐藏赞按钮
			likeBtn.SetActive(false);
			//变更队长
			btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/changeLeader").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/changeLeader").gameObject;
			UIEventListener.Get(btn).onClick = ChangeLeader;
			if(Singleton<NewTeamManager>.Instance.IsLeader())
				btn.SetActive(true);
			else
				btn.SetActive(false);

			//队长踢出队伍
			btn = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns/leave").gameObject : rootTransform.FindChild ("Anchor/notFriend/btns/leave").gameObject;
			UIEventListener.Get(btn).onClick = Leave;
			if(Singleton<NewTeamManager>.Instance.IsLeader())
				btn.SetActive(true);
			else
				btn.SetActive(false);
		}
		else
		{
			rootTransform.FindChild ("Anchor/Button/btns/changeLeader").gameObject.SetActive(false);
			rootTransform.FindChild ("Anchor/notFriend/btns/changeLeader").gameObject.SetActive(false);
			rootTransform.FindChild ("Anchor/Button/btns/leave").gameObject.SetActive(false);
			rootTransform.FindChild ("Anchor/notFriend/btns/leave").gameObject.SetActive(false);
		}

		//前往家园按钮
		btn = rootTransform.FindChild ("Anchor/Button/btns/EnterHome").gameObject;
		if(btn != null)
		{
			// The home button is shown only when the home menu is unlocked and the player's own
			// home info exists with a non-zero home ID.
			btn.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Home) && Singleton<HomeManager>.Instance.GetMyHomeInfo() != null && Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeID != 0);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnEnterHome;
		}

		//背板自适应
		UISprite backSprite = m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/BackSprite").GetComponent<UISprite>() : rootTransform.FindChild ("Anchor/notFriend/BackSprite").GetComponent<UISprite>();
		Transform activeBtns = null;
		UIGrid btnGid =  m_type == TFriendType.EFriendType_Friend ? rootTransform.FindChild ("Anchor/Button/btns").GetComponent<UIGrid>() : rootTransform.FindChild ("Anchor/notFriend/btns").GetComponent<UIGrid>();
		if(btnGid)
		{
			// The grid is told to re-layout, but the row count below is taken directly from the
			// children's activeSelf flags.
			btnGid.repositionNow = true;
			activeBtns = btnGid.transform;
		}
		if (activeBtns)
		{
			int childCount = 0;
			for (int i = 0; i < activeBtns.childCount; i ++) {
				if(activeBtns.GetChild(i).gameObject.activeSelf)
					childCount++;
			}
			// The buttons sit two per row, so the row count is the number of visible buttons
			// divided by 2, rounded up. For example, 5 visible buttons give 2 + 1 = 3 rows, and
			// the height becomes 80 + 3 × cellHeight. With a cell height of 60, that is 260.
			int col = childCount / 2 + childCount % 2;
			backSprite.height = BgBaseHeight + col * gridCellHeight;
		}
	}
	/// <summary>
	/// A reduced version of Init for cross-server data. Only the name is filled in, the like button
	/// and nearly every notFriend button are hidden, and only the delete button may remain.
	/// </summary>
	void InitCross()
	{
		gridCellHeight = (int)rootTransform.Find ("Anchor/Button/btns").GetComponent<UIGrid> ().cellHeight;

		rootTransform.Find ("Anchor/Button").gameObject.SetActive (m_type == TFriendType.EFriendType_Friend);


		// 点击关闭按钮
		UIEventListener.Get (rootTransform.Find ("Anchor/Button/BackSprite").gameObject).onClick = delegate (GameObject o) {
			OnClose();
		};

		// EFriendType_Friend_cross is in this list, as in Init. A cross friend opened here
		// gets the notFriend group.
		rootTransform.Find ("Anchor/notFriend").gameObject.SetActive (m_type == TFriendType.EFriendType_Temp || m_type == TFriendType.EFriendType_None || m_type == TFriendType.EFriendType_Server || m_type == TFriendType.EFriendType_Friend_cross);
		UIEventListener.Get (rootTransform.Find ("Anchor/notFriend/BackSprite").gameObject).onClick = delegate(GameObject o) {
			OnClose ();
		};

		UILabel name = rootTransform.FindChild ("Anchor/Info/Name").GetComponent<UILabel> ();
		if (name != null) {
			name.text = m_Crossdata.m_name;
		}
		// 赞按钮
		GameObject likeBtn = rootTransform.FindChild("Anchor/Title/likeBtn").gameObject;
		likeBtn.SetActive(false);

		// 关闭按钮
		GameObject closeObj = rootTransform.FindChild ("Anchor/Title/Close").gameObject;
		if(closeObj != null)
		{
			UIEventListener listener = UIEventListener.Get(closeObj);
			listener.onClick = OnClose;
		}

		// 点击关闭按钮
		UIEventListener.Get (gameObject).onClick = OnClose;


		// 按钮
		GameObject btn = null;
		
		
		// 申请入队

		btn = rootTransform.FindChild ("Anchor/notFriend/btns/1CheckInfo").gameObject;
		btn.SetActive(false);
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/5Team").gameObject;
		btn.SetActive(false);

		// 私信
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/2Chat").gameObject;
		btn.SetActive(false);

		btn = rootTransform.FindChild ("Anchor/notFriend/btns/6Go").gameObject;
		btn.SetActive(false);

		// 添加好友
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/8Add").gameObject;
		btn.SetActive(false);


		// 删除好友
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/Del").gameObject;
		if(btn != null)
		{
			// Delete follows the friend-panel flag as in Init, but it uses the cross-friend delete
			// request, keyed by the cross ID.
			btn.SetActive(isFriendPanel);
			UIEventListener listener = UIEventListener.Get(btn);
			listener.onClick = OnDelCross;
		}

		// 加入黑名单
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/9Black").gameObject;
		btn.SetActive(false);
		//红包
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/4redPaper").gameObject;
		btn.SetActive(false);
		// The friend group's red-envelope button is also hidden here, in addition to the notFriend
		// one.
		btn = rootTransform.FindChild ("Anchor/Button/btns/4redPaper").gameObject;
		btn.SetActive(false);
		
		// 举报
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/7report").gameObject;
		btn.SetActive(false);

		//送礼
		btn = rootTransform.FindChild ("Anchor/notFriend/btns/3gift").gameObject;
		btn.SetActive(false);
		rootTransform.FindChild ("Anchor/notFriend/btns/changeLeader").gameObject.SetActive(false);
		rootTransform.FindChild ("Anchor/notFriend/btns/leave").gameObject.SetActive(false);

		//背板自适应
		UISprite backSprite = rootTransform.FindChild ("Anchor/notFriend/BackSprite").GetComponent<UISprite>();
		Transform activeBtns = null;
		UIGrid btnGid = rootTransform.FindChild ("Anchor/notFriend/btns").GetComponent<UIGrid>();
		if(btnGid)
		{
			btnGid.repositionNow = true;
			activeBtns = btnGid.transform;
		}
		if (activeBtns)
		{
			int childCount = 0;
			for (int i = 0; i < activeBtns.childCount; i ++) {
				if(activeBtns.GetChild(i).gameObject.activeSelf)
					childCount++;
			}
			int col = childCount / 2 + childCount % 2;
			backSprite.height = BgBaseHeight + col * gridCellHeight;
		}
	}
	/// <summary>
	/// The backing sprite's height when no button row is visible. Each visible row adds one grid
	/// cell height to it.
	/// </summary>
	private int BgBaseHeight = 80;
	void OnClose(GameObject go)
	{
		OnClose ();
	}
	void OnCheckInfo(GameObject go)
	{
		OnClose ();
		// The popup is closed before the request is made. The target ID is still available
		// afterwards because m_data is static.
		Singleton<CheckOtherManager>.Instance.RequestOther (m_data.m_base.m_simple.m_id, CheckOtherType.Role);
	}
	void OnTeam(GameObject go)
	{
		// Sends team operation 2 when the player already has team info and 15 otherwise, both
		// keyed by the target's ID.
		if (Singleton<NewTeamManager>.Instance.myTeamInfo != null) {
			Singleton<NewTeamManager>.Instance.RequestTeamOp (2, m_data.m_base.m_simple.m_id);
		} else {
			Singleton<NewTeamManager>.Instance.RequestTeamOp (15, m_data.m_base.m_simple.m_id);
		}
		OnClose ();
	}
	void OnBeTeam(GameObject go)
	{
		Singleton<TeamManager>.Instance.Send_TeamOperate (TeamManager.TTeamOpType.ETeamOpType_ApplyIn, m_data.m_base.m_simple.m_id);
		OnClose ();
	}
	void OnDelBlack(GameObject go)
	{
		Singleton<FriendsManager>.Instance.DelFriendComfirm (m_data.m_base.m_simple.m_id,m_data.m_base.m_simple.m_name);
		OnClose ();
	}
	void OnCrossChat(GameObject go)
	{
		//关闭添加好友界面
		NewFriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if (friendsPanel != null && friendsPanel.AddFriendPanel != null)
		{
			friendsPanel.AddFriendPanel.SetActive (false);
		}
		OnClose ();

		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if (panel == null) {
			Singleton<FriendsManager>.Instance.RequestChatWithOther (m_Crossdata.m_id);
		} else {
			// Cross friends are looked up in the cross list by a child named with their ID. If
			// there is no such entry, nothing further happens.
			Transform trans = panel.crossFriendListGrid.transform.Find (m_Crossdata.m_id.ToString ());
			if(trans == null)
				return;
			Transform selectTrans = trans == null ? null : trans.Find ("select");
			GameObject image = selectTrans == null ? null : selectTrans.gameObject;
			panel.InitCurrentChatFriendInfo (m_Crossdata, image, m_type);
			panel.friendToggle.SetValue (true);
			ApplyFriendPanel apply = Common.UIManager.Instance.FindUISceneByType<ApplyFriendPanel> (false);
			if (apply) {
				ApplyFriendPanel.Close ();
				panel.ShowCrossFriendList ();
			}
		}
	}
	void OnChat(GameObject go)
	{
		//关闭添加好友界面
		NewFriendsPanel friendsPanel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if (friendsPanel != null && friendsPanel.AddFriendPanel != null)
		{
			friendsPanel.AddFriendPanel.SetActive (false);
		}

		OnClose ();
		// For type None with the friends panel open, the temporary list is shown first and
		// CreatChat is passed to run afterwards. Without that panel, a chat request goes to the
		// friends manager. All other types go straight to CreatChat.
		if (m_type == TFriendType.EFriendType_None) {
			NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
			if (panel) {
				panel.ShowTmpFriendList (CreatChat);
			}else
				Singleton<FriendsManager>.Instance.RequestChatWithOther (m_data.m_base.m_simple.m_id);
				

		} else {
			CreatChat ();
		}

	}

	/// <summary>
	/// Static, so it can run as a callback after this popup is gone. It relies on the static m_data
	/// and m_type from the last Open.
	/// </summary>
	public static void CreatChat()
	{
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if (panel == null) {
			Singleton<FriendsManager>.Instance.RequestChatWithOther (m_data.m_base.m_simple.m_id);
		} else {
			// Temporary-list entries are named by the target's ID. A missing entry is created from
			// m_data, so the chat target always has a row to select.
			Transform trans = panel.temporaryFriendGrid.transform.Find (m_data.m_base.m_simple.m_id.ToString ());
			if (trans == null) {
				trans = panel.CreatTmpFriend (m_data);
			}
			Transform selectTrans = trans == null ? null : trans.Find ("select");
			GameObject image = selectTrans == null ? null : selectTrans.gameObject;
			panel.InitCurrentChatFriendInfo (m_data, image, m_type);
			panel.friendToggle.SetValue (true);
			// If the apply-friend panel is open, it is closed and the temporary list is shown
			// again in its place.
			ApplyFriendPanel apply = Common.UIManager.Instance.FindUISceneByType<ApplyFriendPanel> (false);
			if (apply) {
				ApplyFriendPanel.Close ();
				panel.ShowTmpFriendList ();
			}
		}
	}

	void OnMail(GameObject go)
	{
		OnClose ();
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if (panel)
			UIManager.Instance.CloseScene (panel);
	}
	void OnGo(GameObject go)
	{
		ButtonInformation buttonYes = new ButtonInformation();
		ButtonInformation buttonNo = new ButtonInformation();
		buttonYes.buttonName = TextManager.Instance.GetText(TextDef.C_4);
		buttonNo.buttonName = TextManager.Instance.GetTextCancel ();
		
		// The operation (code 3) is sent only after the player confirms in the message panel.
		buttonYes.buttonDelegate = delegate(GameObject o)
		{
			Singleton<FriendsManager>.Instance.RequestFriendOpration(m_data.m_base.m_simple.m_id,3);
			OnClose();
		};
		
		Singleton<SinglePanelMgr>.Instance.MessagePanel (MsgType.SystemMsg, TextManager.GetText_S (TextDef.friend_15), buttonYes, buttonNo);
	}
	void OnAdd(GameObject go)
	{
		Singleton<FriendsManager>.Instance.RequestAddFriend (m_data.m_base.m_simple.m_id);
		OnClose ();
	}
	void OnAddCross(GameObject go)
	{
		Singleton<FriendsManager>.Instance.RequestAddFriend (m_Crossdata.m_id);
		OnClose ();
	}
	void OnDel(GameObject go)
	{
		ButtonInformation buttonYes = new ButtonInformation();
		ButtonInformation buttonNo = new ButtonInformation();
		buttonYes.buttonName = TextManager.Instance.GetText(TextDef.C_4);
		buttonNo.buttonName = TextManager.Instance.GetTextCancel ();
		
		buttonYes.buttonDelegate = delegate(GameObject o)
		{
			Singleton<FriendsManager>.Instance.RequestDeleteFriend(m_data.m_base.m_simple.m_id);
			OnClose();
		};
		// The friend_16 text is used as a format string, with the target's name as {0}.
		string textDelFriend = string.Format(TextManager.GetText_S (TextDef.friend_16), m_data.m_base.m_simple.m_name);
		Singleton<SinglePanelMgr>.Instance.MessagePanel (MsgType.SystemMsg, textDelFriend, buttonYes, buttonNo);
	}
	void OnDelCross(GameObject go)
	{
		ButtonInformation buttonYes = new ButtonInformation();
		ButtonInformation buttonNo = new ButtonInformation();
		buttonYes.buttonName = TextManager.Instance.GetText(TextDef.C_4);
		buttonNo.buttonName = TextManager.Instance.GetTextCancel ();

		buttonYes.buttonDelegate = delegate(GameObject o)
		{
			Singleton<FriendsManager>.Instance.RequestDeleteCrossFriend(m_Crossdata.m_id);
			OnClose();
		};
		string textDelFriend = string.Format(TextManager.GetText_S (TextDef.friend_16), m_Crossdata.m_name);
		Singleton<SinglePanelMgr>.Instance.MessagePanel (MsgType.SystemMsg, textDelFriend, buttonYes, buttonNo);
	}

	void OnBlack(GameObject go)
	{
		Singleton<FriendsManager>.Instance.RequestAddBlack (m_data.m_base.m_simple.m_id);
		OnClose ();
	}

	void OnRedPaper(GameObject go)
	{
		NewFriendsPanel panel = Common.UIManager.Instance.FindUISceneByType<NewFriendsPanel> (false);
		if(panel)
		{
			NewFriendsPanel.Close();
		}
		// This popup is closed before the red-envelope panel opens, and it is given the target's
		// ID.
		UIManager.Instance.CloseScene (this);
		RedEnvelopePanel.Open (RedEnvelopePanel.TotalPageType.RedEnvelope, RedEnvelopePanel.RedEnvelopePageType.Friend, m_data.m_base.m_simple.m_id);
	}
	void OnReport(GameObject go)
	{
	}
	void OnGift(GameObject go)
	{
		Singleton<FriendsManager>.Instance.OpenGift (m_data.m_base.m_simple.m_id);
		OnClose ();
		
	}
	void ChangeLeader(GameObject obj)
	{
		Singleton<NewTeamManager>.Instance.RequestTeamOp (5, m_data.m_base.m_simple.m_id);
		OnClose ();

	}
	void Leave(GameObject obj)
	{
		ButtonInformation buttonYes = new ButtonInformation();
		ButtonInformation buttonNo = new ButtonInformation();
		buttonYes.buttonName = TextManager.Instance.GetText(TextDef.C_4);
		buttonNo.buttonName = TextManager.Instance.GetTextCancel ();
		
		// The confirmation sends team operation 4 for the target and closes this popup.
		buttonYes.buttonDelegate = delegate(GameObject o)
		{
			Singleton<NewTeamManager>.Instance.RequestTeamOp (4, m_data.m_base.m_simple.m_id);
			OnClose();
		};
		string textDelFriend = TextManager.Instance.GetText (TextDef.orphans_strings_14);
		Singleton<SinglePanelMgr>.Instance.MessagePanel (MsgType.SystemMsg, textDelFriend, buttonYes, buttonNo);
	}
	void OnEnterHome(GameObject obj)
	{
		HomeManager HomeManagerInstance = Singleton<HomeManager>.Instance;
		if (HomeManagerInstance == null || HomeManagerInstance.GetMyHomeInfo () == null)
			return;
		// Entering the home needs a closeness of at least the manager's friendLimit. Below that,
		// only a prompt is shown.
		if (m_data.m_closeness<HomeManagerInstance.friendLimit) 
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel (MsgType.SystemPrompt, TextManager.GetText_S (TextDef.home_friendnesslack), null,null);
		} else {
			// While in a team, the same enter-home message is sent only after the player confirms.
			// Without a team, it is sent immediately. Both paths first stop any task pathfinding
			// and then send the target's role ID with flag 1.
			if (Singleton<NewTeamManager>.Instance.myTeamInfo != null)
			{
				ButtonInformation buttonYes = new ButtonInformation();
				ButtonInformation buttonNo = new ButtonInformation();
				string tip = TextManager.GetText_S(TextDef.home_quitteam);
				buttonYes.buttonFunc = delegate() 
				{
					TaskManager.GetInstance().StopFindTaskTarget();
					Network.Messages.U2GS_EnterHome msg = new Network.Messages.U2GS_EnterHome();
					msg.m_roleID = m_data.m_base.m_simple.m_id;
					msg.m_flag = 1;
					Networker.Instance.SendMessage(msg);
				};
				buttonYes.buttonName = TextManager.Instance.GetTextConfirm();
				buttonNo.buttonName = TextManager.Instance.GetTextCancel();
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,tip, buttonYes, buttonNo);
			}
			else
			{
				TaskManager.GetInstance().StopFindTaskTarget();
				Network.Messages.U2GS_EnterHome msg = new Network.Messages.U2GS_EnterHome();
				msg.m_roleID = m_data.m_base.m_simple.m_id;
				msg.m_flag = 1;
				Networker.Instance.SendMessage(msg);
			}
		}
	}
}
