/*
 * Runs the cross-server arena team preparation screen, with three team-member slots, a start/ready
 * button and a list of friends who can be invited. When its resources load it clones hidden
 * template rows, fills the slots from CrossServerArenaManager's player data, requests the friend
 * list and subscribes to friend add, remove and change events, which OnPreDestroy unsubscribes.
 * The public methods UpdatePlayerInfo, UpdateIsMatch and InitFriendsInfo refresh the slots, the
 * button and the friend rows from manager state. Click handlers send network messages such as
 * ready, start, cancel match, remove member and invite, and do not change the slots or the button
 * label themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCmd;
using Network.Messages;
using Network;
using Common;
using Locale;
using Goods;

public class ArenaPreparePanel : UIScene {

	/// <summary>
	/// Minimum level a friend needs to appear in the invite list; 45 is passed as the default to
	/// GoodsValue.GetInt when the panel loads.
	/// </summary>
	private int minFriendLv = 45;

	/// <summary>
	/// Fixed three slots; UpdateAllMemberInfo always puts the leader in index 0, and other members
	/// fill 1 and 2.
	/// </summary>
	private TeamItemInfo[]	teamItemInfos	= new TeamItemInfo[MaxItemInfoNum];
	private UILabel         startBtnLab;
	private Transform       startBtnTrs;
	private Vector3         m_startBtnPos = Vector3.zero;
	/// <summary>
	/// Hiding moves the button far off-screen instead of deactivating it, so showing it again only
	/// needs m_startBtnPos.
	/// </summary>
	private Vector3         m_startBtnHidePos = new Vector3(0, 10000, 0);
	private Transform       matchNameTrs;
	private GameObject		cloneItemObj;
	private GameObject		teamItemParentObj;
	private GameObject      cloneFriendObj;
	private GameObject      friendParentObj;

	/// <summary>
	/// Friend rows in display order; SortFriendItem recomputes each row's y position from its index
	/// in this list.
	/// </summary>
	private List<FriendItemInfo> friendItemInfos = new List<FriendItemInfo>();

	const string m_bgPath      = "Textures/UI/tianti_bak";
	const int MaxItemInfoNum = 3;

	/// <summary>
	/// Reuses an instance that is already open by reactivating its root; otherwise it loads the
	/// prefab.
	/// </summary>
	public static ArenaPreparePanel Open () {
		ArenaPreparePanel panel = Common.UIManager.Instance.FindUISceneByType<ArenaPreparePanel> ();
		if (panel == null) {
			panel = Common.UIManager.Instance.OpenScene<ArenaPreparePanel> ("UI/Panel/CrossServerArena/ArenaPreparePanel", true, true);
		} else {
            panel.rootGameObject.SetActive(true);
        }
								
		return panel;
	}

	public static void Close () {
		ArenaPreparePanel panel = Common.UIManager.Instance.FindUISceneByType<ArenaPreparePanel> ();
		if (panel != null) {
			Common.UIManager.Instance.CloseScene (panel);
		}
    }

	protected override void OnUIResLoaded () {
		// Read here so that the level filter is set before any friend rows are built.
		minFriendLv = Goods.GoodsValue.GetInt("arena_AddLevel", minFriendLv);
		
		Transform anchor = rootTransform.FindChild ("Anchor");
        startBtnTrs = anchor.FindChild("TeamPrepare/StartButton");
        m_startBtnPos = startBtnTrs.localPosition;
        startBtnLab = startBtnTrs.FindChild("Name").GetComponent<UILabel>();
        matchNameTrs = anchor.FindChild("TeamPrepare/MatchingSign");

		teamItemParentObj = anchor.FindChild("TeamPrepare/TeamList").gameObject;
		cloneItemObj = teamItemParentObj.transform.FindChild("TeamItem").gameObject;
		// Templates are kept at zero scale so they stay invisible but can still be cloned; clones
		// copy this scale until SetInfo or the friend row layout applies.
		cloneItemObj.transform.localScale = Vector3.zero;

		friendParentObj = anchor.FindChild("Friends/List").gameObject;
		cloneFriendObj = friendParentObj.transform.FindChild("FriendItem").gameObject;
		cloneFriendObj.transform.localScale = Vector3.zero;

        UIEventListener.Get(startBtnTrs.gameObject).onClick += OnClick_Start;
		UIEventListener.Get(anchor.FindChild("ButtonClose").gameObject).onClick += OnClick_Close;
        // Minimize only closes the scene; unlike ButtonClose it does not clear arena data or send
        // a leave message.
        UIEventListener.Get(anchor.FindChild("ButtonMinimize").gameObject).onClick = (go) =>
        {
            UIManager.Instance.CloseScene(this);
        };
		

		InitTeamMemberInfo();

		// Re-requests the page stored in the cached friend list if there is one, otherwise page 0.
		if (Singleton<FriendsManager>.Instance.friendListInfo != null) {
			Singleton<FriendsManager>.Instance.RequestFriendList(Singleton<FriendsManager>.Instance.friendListInfo.m_page);
		} else {
			Singleton<FriendsManager>.Instance.RequestFriendList(0);
		}
		
		InitBgTexture();

		// Each subscription here has a matching removal in OnPreDestroy, so a destroyed panel gets
		// no friend callbacks.
		Game.Sig.Friend.slot_OnFriendInfoChanged += OnFriendChange;
		Singleton<FriendsManager>.Instance.m_onAddSomeone += OnAdd;
		Singleton<FriendsManager>.Instance.m_onDelSomeone += OnRemove;

		Singleton<CrossServerArenaManager>.Instance.UpdateMainPanelShowInfo();
	}

	protected override void OnPreDestroy () {
		Game.Sig.Friend.slot_OnFriendInfoChanged -= OnFriendChange;
		Singleton<FriendsManager>.Instance.m_onAddSomeone -= OnAdd;
		Singleton<FriendsManager>.Instance.m_onDelSomeone -= OnRemove;
	}

	/// <summary>
	/// Leaving the team asks for confirmation only when more than one member is present. Both paths
	/// close the panel, clear the manager's data and send DeleteArenaTeamMember for the local role
	/// with m_isMyself set.
	/// </summary>
	private void OnClick_Close (GameObject go) {
		if(Singleton<CrossServerArenaManager>.Instance.GetArenaPlayerData(false).Count > 1)
		{
			ButtonInformation confirmButton = new ButtonInformation();
			confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
			confirmButton.buttonDelegate = (_go) =>
			{
				Common.UIManager.Instance.CloseScene(this);

				Singleton<CrossServerArenaManager>.Instance.ClearData();
				
				DeleteArenaTeamMember delArenaMember = new DeleteArenaTeamMember();
				delArenaMember.m_id = PelnoTra.LPersistentData.lpRoleId;
				delArenaMember.m_isMyself = true;
				Networker.Instance.SendMessage(delArenaMember);
			};
			
			ButtonInformation cancelButton = new ButtonInformation();
			cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
			
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.crossServer_Arena_LeavePrompt),
			                                                confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
		}
		else
		{
			Common.UIManager.Instance.CloseScene(this);

			Singleton<CrossServerArenaManager>.Instance.ClearData();
			
			DeleteArenaTeamMember delArenaMember = new DeleteArenaTeamMember();
			delArenaMember.m_id = PelnoTra.LPersistentData.lpRoleId;
			delArenaMember.m_isMyself = true;
			Networker.Instance.SendMessage(delArenaMember);
		}
	}

	/// <summary>
	/// The button's action depends on role. A leader who is matching sends CrosArenaMatch with
	/// m_isMatch false; a leader who is not matching starts only when AllPlayerIsPrepare is true
	/// and otherwise sees a prompt. A non-leader sends the opposite of their current ready flag.
	/// Nothing happens if the local role has no player data.
	/// </summary>
	private void OnClick_Start (GameObject go) {
		CrossServerArenaManager.ArenaPlayerData playerData = Singleton<CrossServerArenaManager>.Instance.GetArenaPlayerDataById(PelnoTra.LPersistentData.lpRoleId);
		if (playerData != null) {
			if (playerData.isLeader) {
				if (Singleton<CrossServerArenaManager>.Instance.isMatch) {
					CrosArenaMatch msg = new CrosArenaMatch();
					msg.m_isMatch = false;
					Networker.Instance.SendMessage(msg);
				} else {
					if (Singleton<CrossServerArenaManager>.Instance.AllPlayerIsPrepare()) {
                        Networker.Instance.SendMessage(new U2GS_StartArena());
					} else {
						Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, 
						                                                TextManager.GetText_S(TextDef.crossServer_Arena_someoneNoReady),
						                                                null, null, 0, MsgPriority.Low, true, true);	
					}
				}
			} else {
				ArenaTeamMemberPrepare teamPrepare = new ArenaTeamMemberPrepare();
                teamPrepare.m_id = PelnoTra.LPersistentData.lpRoleId;
				teamPrepare.m_isPrepare = !playerData.isPrepare;
				Networker.Instance.SendMessage(teamPrepare);
			}
		}
	}

	private void InitBgTexture () { 
		// Unity's overloaded equality makes a destroyed panel compare equal to null, so a texture
		// that finishes loading after the panel is gone is unloaded instead of being attached.
		// Attached textures are recorded in the inherited m_dynaUsedTextures.
		TextureLoader.AsyncLoadTexture(m_bgPath, (Object retObject) => {
			Texture2D texture = retObject as Texture2D;
			
			if (this != null) {
				UITexture uiTexture = rootTransform.FindChild("Anchor/TeamPrepare/BG/Texture").GetComponent<UITexture>();
				if (uiTexture != null && texture != null) {
					uiTexture.mainTexture = texture;
				}
				
				m_dynaUsedTextures.Add(texture);
			} else {
				TextureLoader.UnloadTexture(ref texture);
			}
		}, 0);
	}

	/// <summary>
	/// With data, only the slot already showing that id is updated, and if no slot matches nothing
	/// changes. A null argument rebuilds every slot from the manager without asking it to create
	/// data.
	/// </summary>
	public void UpdatePlayerInfo (CrossServerArenaManager.ArenaPlayerData info, bool isMatch) {
		if (info != null) {
			for (int i = 0; i < teamItemInfos.Length; i++) {
				TeamItemInfo item = teamItemInfos[i];
				if (item.playerId == info.id) {
					item.SetInfo(info, Singleton<CrossServerArenaManager>.Instance.LPIsLeader());
					// SetStartLab ignores any info that is not the local player, so updates to
					// other members leave the button alone.
					SetStartLab(info, isMatch);
					break;
				}
			}
		} else {
			UpdateAllMemberInfo (false);
		}
	}

	public void UpdateIsMatch (bool isMatch) {
		// Passes isPrepare as true. A leader's label then depends only on isMatch; a non-leader
		// always gets the cancel text, and the button is hidden while matching.
		SetStartLab(Singleton<CrossServerArenaManager>.Instance.LPIsLeader(), true, isMatch);
	}

	/// <summary>
	/// A missing friend or an m_code of 0 only removes the row. Otherwise the row is removed and
	/// re-added, so it shows the new data, is re-sorted, and is dropped if the level is now below
	/// minFriendLv.
	/// </summary>
	private void OnFriendChange (ulong id) {
		Friend2InfoFormal friendInfo = Singleton<FriendsManager>.Instance.GetFriendInfo(id);
		if (friendInfo == null || friendInfo.m_base.m_code == 0) {
			DeleteFriendItem (id);
		} else {
			DeleteFriendItem (id);
			AddFriendItem (friendInfo);
		}
	}

	/// <summary>
	/// Only normal friends are handled; other friend types never get a row here.
	/// </summary>
	private void OnAdd(ulong friendID, TFriendType type) {
		if (type == TFriendType.Normal) {
			var friendInfo = Singleton<FriendsManager>.Instance.GetFriendInfo(friendID);
			if (friendInfo != null) {
				AddFriendItem (friendInfo);
			}
		}
	}

	private void OnRemove(ulong friendID, TFriendType type) {
		if (type == TFriendType.Normal) {
            DeleteFriendItem (friendID);
		}
	}

#region teamInfo
	private void InitTeamMemberInfo () {
		for (int i = 0; i < teamItemInfos.Length; i++) {
			// Slots are spaced 200 units apart, so indices 0, 1 and 2 sit at x = 0, 200 and 400.
			// If AddChild returns null, that slot entry stays null.
			GameObject go = NGUITools.AddChild(teamItemParentObj, cloneItemObj);
			if (go != null) {
				go.transform.localPosition = new Vector3(200 * i, 0, 0);
				teamItemInfos[i] = new TeamItemInfo(go.transform);
			}
		}

		UpdateAllMemberInfo (true);
	}

	private void UpdateAllMemberInfo (bool needCreat) {
		List<CrossServerArenaManager.ArenaPlayerData> arenaDatas = 
			Singleton<CrossServerArenaManager>.Instance.GetArenaPlayerData(needCreat);

		// Strongest first, so non-leaders fill slots 1 and 2 by force. Example: leader 900, A 500,
		// B 800 gives slot 0 leader, slot 1 B, slot 2 A.
		arenaDatas.Sort((a, b) => {
			return a.force > b.force ? -1 : 1;
		});

		bool isLeader = Singleton<CrossServerArenaManager>.Instance.LPIsLeader();
		
		int index = 1;
		
		// Every slot is hidden first and has its playerId reset to 0, so slots without data after
		// this pass stay empty.
		for (int i = 0; i < teamItemInfos.Length; i++) {
			if (teamItemInfos[i] != null) {
				teamItemInfos[i].Hide();
			}
		}
		
		for (int i = 0; i < arenaDatas.Count; i++) {
			CrossServerArenaManager.ArenaPlayerData info = arenaDatas[i];
			if (info != null) {
				if (info.isLeader) {
					SetTeamItemInfo(0, info, isLeader);
				} else {
					// Once index passes 2, SetTeamItemInfo's range check returns null and extra
					// members are not shown.
					SetTeamItemInfo(index, info, isLeader);
					index++;
				}
			}
		}

		SetStartLab(Singleton<CrossServerArenaManager>.Instance.GetArenaPlayerDataById(PelnoTra.LPersistentData.lpRoleId), 
		            Singleton<CrossServerArenaManager>.Instance.isMatch);
	}

	private TeamItemInfo SetTeamItemInfo (int index, CrossServerArenaManager.ArenaPlayerData data, bool isLeader) {
		TeamItemInfo item = null;
		if (index >= 0 && index < teamItemInfos.Length) {
			item = teamItemInfos[index];			
		}

		if (item != null) {
			item.SetInfo(data, isLeader);
		}

		return item;
	}

	private void SetStartLab (CrossServerArenaManager.ArenaPlayerData info, bool isMatch) {
		if (info != null && info.id == PelnoTra.LPersistentData.lpRoleId) {
			SetStartLab(info.isLeader, info.isPrepare, isMatch);
		}
	}

	/// <summary>
	/// A leader always sees the button, labelled cancel while matching and start otherwise. A
	/// non-leader loses the button while matching, and the label shows cancel when ready and ready
	/// when not.
	/// </summary>
	private void SetStartLab (bool isLeader, bool isPrepare, bool isMatch) {
		if (isLeader) {
            startBtnTrs.transform.localPosition = m_startBtnPos;
            startBtnLab.text = TextManager.GetText_S(isMatch ? TextDef.crossServer_Arena_cancle : TextDef.crossServer_Arena_startArena);
		} else {
            startBtnTrs.transform.localPosition = isMatch ? m_startBtnHidePos : m_startBtnPos;
            startBtnLab.text = TextManager.GetText_S(isPrepare ? TextDef.crossServer_Arena_cancle : TextDef.crossServer_Arena_ready);
		}

        matchNameTrs.localScale = isMatch ? Vector3.one : Vector3.zero;
	}

	/// <summary>
	/// View for one team slot; a playerId of 0 marks the slot as empty, which the click handlers
	/// check.
	/// </summary>
	private class TeamItemInfo {
		public ulong playerId;
		private Transform transform;
		private CrossServerArenaManager.ArenaPlayerData data;
		private UILabel    nameLab;
		private UILabel    levelLab;
		private Transform  closeBtn;
		private UISprite   headSpr;
		private UISprite   stateSpr;
		private UISprite   leaderSpr;
		private UILabel	   forceLab;
		private UILabel    stageValueLab;
		private UILabel    stageNameLab;

		public TeamItemInfo (Transform trs) {
			transform = trs;
			transform.localScale = Vector3.zero;

            nameLab = transform.FindChild("Name").GetComponent<UILabel>();
            levelLab = transform.FindChild("Level").GetComponent<UILabel>();
            closeBtn = transform.FindChild("CloseButton");
            headSpr = transform.FindChild("Head").GetComponent<UISprite>();
            stateSpr = transform.FindChild("State").GetComponent<UISprite>();
            leaderSpr = transform.FindChild("IsLeader").GetComponent<UISprite>();

			forceLab = transform.FindChild("Force").GetComponent<UILabel>();
            stageValueLab = transform.FindChild("StageValue").GetComponent<UILabel>();
			stageNameLab = transform.FindChild("StageName").GetComponent<UILabel>();
		}

		public void SetInfo (CrossServerArenaManager.ArenaPlayerData data, bool isLeader) {
			if (data != null) {
				playerId = data.id;
				transform.localScale = Vector3.one;
				this.data = data;
				
				nameLab.text = data.name;
				levelLab.text = data.level.ToString();
				// The kick button shows only on non-leader members and only when the local player
				// is the leader.
				closeBtn.localScale = (!data.isLeader && isLeader) ? Vector3.one : Vector3.zero;
				
				UIResourPath.GetHeadByCareer(headSpr, data.career);
				
				// The state sprite is always on for the leader and on for other members once they
				// are ready.
				stateSpr.enabled = (data.isPrepare || data.isLeader);
                leaderSpr.enabled = data.isLeader;

				forceLab.text = data.force.ToString();
				stageValueLab.text = data.arenaVal.ToString();
                stageNameLab.text = CrossServerArenaManager.GetArenaDesc((int)data.arenaVal);
				
				// Assigning instead of adding replaces the previous handler, so repeated SetInfo
				// calls do not stack. playerId is read at click time, but isLeader is the value
				// captured at this SetInfo call.
				UIEventListener.Get(closeBtn.gameObject).onClick = (_go) =>
				{
					if (playerId != 0) {
						if (isLeader) {
						    ButtonInformation confirmButton = new ButtonInformation();
						    confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
						    confirmButton.buttonFunc = delegate{
						        DeleteArenaTeamMember delArenaMember = new DeleteArenaTeamMember();
						        delArenaMember.m_id = playerId;
						        delArenaMember.m_isMyself = playerId == PelnoTra.LPersistentData.lpRoleId;
						        Networker.Instance.SendMessage(delArenaMember);
						    };
						    
						    ButtonInformation cancelButton = new ButtonInformation();
						    cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
						    cancelButton.buttonFunc = null;
						    
						    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, 
						                                                    playerId == PelnoTra.LPersistentData.lpRoleId ? TextManager.GetText_S(TextDef.crossServer_Arena_deleteSelf) :
						                                                    TextManager.GetText_S(TextDef.crossServer_Arena_deleteSomeOne),
						                                                    confirmButton, cancelButton, 0, MsgPriority.Low, true, true);
						}	
					}
				};

				// Clicking another player's slot opens the interaction menu; choosing any option
				// except AddFriend closes this panel.
				UIEventListener.Get(transform.FindChild("BG").gameObject).onClick = (_go) =>
				{
					if (playerId != 0 && playerId != PelnoTra.LPersistentData.lpRoleId
                        && data != null) {
						MutualPanel panel = MutualPanel.Open(data.name, playerId, data.code, 527, _go, null);
						if (panel != null) {
							panel.onOption = (MutualPanel.TOption opt, ulong id, ulong code, string name, int ex) => {
								if (opt != MutualPanel.TOption.AddFriend) {
                                    ArenaPreparePanel.Close();
								}
								return false;
							};
						}
					}
				};
			}
		}

		public void Hide () {
			transform.localScale = Vector3.zero;
			playerId = 0;
		}
	}

#endregion

#region friendList
	/// <summary>
	/// Builds rows only for entries with a non-zero m_code, then sorts them once.
	/// </summary>
	public void InitFriendsInfo () {
		GS2U_Friend2FormalReset_Sync listInfo = Singleton<FriendsManager>.Instance.friendListInfo;
		if (listInfo != null && listInfo.m_listInfo != null) {
			for (int i = 0; i < listInfo.m_listInfo.Count; i++) {
				if (listInfo.m_listInfo[i].m_base.m_code != 0) {
					SetFriendItemInfo(listInfo.m_listInfo[i]);
				}
			}
		}
		SortFriendItem ();
	}

	private void SetFriendItemInfo (Friend2InfoFormal friendInfo) {
		// Friends below minFriendLv get no row. A new row is placed at -70 times the current row
		// count, so the fourth row starts at y = -210 until the next sort.
		if (friendInfo != null && friendInfo.m_base.m_simple.m_level >= minFriendLv) {
			GameObject go = NGUITools.AddChild(friendParentObj, cloneFriendObj);
			if (go != null) {
				go.transform.localPosition = new Vector3(0, -70 * friendItemInfos.Count, 0);
				FriendItemInfo info = new FriendItemInfo (go.transform, friendInfo);
				friendItemInfos.Add(info);
			}
		}
	}

	private void SortFriendItem () {
		// Sorts by level, highest first, then by id, lowest first. Example: levels 60 and 50 put
		// 60 first; at equal level, ids 7 and 3 put 3 first.
		friendItemInfos.Sort ((FriendItemInfo a, FriendItemInfo b) => {
			if (a.info.m_base.m_simple.m_level != b.info.m_base.m_simple.m_level) {
				return b.info.m_base.m_simple.m_level - a.info.m_base.m_simple.m_level;
			}
			return a.info.m_base.m_simple.m_id < b.info.m_base.m_simple.m_id ? -1 : 1;
		});

		for (int i = 0; i < friendItemInfos.Count; i++) {
			friendItemInfos[i].transform.localPosition = new Vector3(0, -70 * i, 0);
		}
	}

	/// <summary>
	/// Does not check for an existing row; a change event removes any row for that friend before
	/// calling this.
	/// </summary>
	private void AddFriendItem (Friend2InfoFormal friendInfo) {
		SetFriendItemInfo (friendInfo);
		SortFriendItem ();
	}

	private void DeleteFriendItem (ulong friendID) {
		// Matches rows by m_simple.m_id. The row object is destroyed immediately, and the re-sort
		// then closes the gap in positions.
		FriendItemInfo item = friendItemInfos.Find( t => { return t.info != null && t.info.m_base.m_simple.m_id == friendID; });
		if (item != null) {
			if (item.transform != null) {
				Object.DestroyImmediate(item.transform.gameObject);
			}
			friendItemInfos.Remove(item);
			item = null;
			
			SortFriendItem ();
		}
	}

	private class FriendItemInfo {

		public Transform transform;
		public Friend2InfoFormal info;
		public UILabel nameLab;
		public UISprite careerSpr;
		public GameObject buttonObj;
		/// <summary>
		/// Earliest Time.time at which this row may send another invite; it starts at 0, so the
		/// first click is always allowed.
		/// </summary>
		private float inviteTime;
		
		public FriendItemInfo (Transform trs, Friend2InfoFormal info) {
			transform = trs;
			
			nameLab = trs.FindChild("Name").GetComponent<UILabel>();
			careerSpr = trs.FindChild("Career").GetComponent<UISprite>();
			buttonObj = trs.FindChild("Button").gameObject;
			
			nameLab.text = info.m_base.m_simple.m_name;
			UIResourPath.SetAllSprite(ResourceType.Public, careerSpr, PlayerCareer.GetCareerIcon(info.m_base.m_simple.m_career, true));
			
			this.info = info;
			
			UIEventListener.Get(buttonObj).onClick = (_go) => {
				// The 30-second cooldown is set before the m_code check, so it applies even when
				// no invite is sent. Example: a click at 100 blocks until 130, and a click at 120
				// shows the cooldown prompt.
				if (Time.time > inviteTime) {
					inviteTime = Time.time + 30;
					
					if (info != null && info.m_base.m_code != 0) {
						U2GS_AddArenaTeamMember addMember = new U2GS_AddArenaTeamMember();
						addMember.m_id = info.m_base.m_simple.m_id;
						Networker.Instance.SendMessage(addMember);
					}
				} else {
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, 
					                                                TextManager.GetText_S(TextDef.trade_opCD), 
					                                                null, null, 0, MsgPriority.Low, true, true);
				}
			};

			UIEventListener.Get(transform.gameObject).onClick = (_go) => {
				if (info != null) {
					MutualPanel panel = MutualPanel.Open(info.m_base.m_simple.m_name, info.m_base.m_simple.m_id, info.m_base.m_code, 527, _go, null);
					if (panel != null) {
						panel.onOption = (MutualPanel.TOption opt, ulong id, ulong code, string name, int ex) => {
							if (opt != MutualPanel.TOption.AddFriend) {
                                ArenaPreparePanel.Close();
							}
							return false;
						};
					}
				}
			};
		}
	}
#endregion
}
