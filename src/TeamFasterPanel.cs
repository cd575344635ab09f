/*
 * Drives a compact team sidebar: once the UI prefab loads it caches nodes and wires buttons, then
 * draws up to four member slots and routes clicks to team panels or to confirmation dialogs that
 * send team operations. Two renderers exist: one takes NewTeamManager's GS2U_MyTeamInfo, and the
 * other takes TeamManager.TeamInfo and is reached through TeamManager's member-changed event while
 * m_isShow is true. Both rebuild TeamList, which pairs player IDs with slot transforms, and
 * OnPicDownloadHandler scans it to swap class icons for downloaded head pictures. The
 * subscriptions made in OnUIResLoaded are removed in OnPreDestroy, and the static Open and Close
 * reuse one instance through UIManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ASpeedGame.Data.GameMode;
using ASpeedGame.Data.PlayersMap;
using ASpeedGame.Data.TeamGameMode;
using ASpeedGame.Data.TeamInvite;
using Common;
using Common.CommonHelper;
using Config;
using Friends;
using GameLoader.IO.JsonRes;
using GameLoader.IO.JsonRes.GameObjInfo;
using Locale;
using Network;
using Network.Messages;

using ResData = DBC.ResourceMgr.ResData;
using Global = Config.Global;
using ProfessionConfigure = ASpeedGame.Data.Profession.ProfessionConfigure;

using UniScene.VFX;
using JsonFx.Json;


public class TeamFasterPanel : UIScene
{
    /// <summary>
    /// Sizes m_members and m_memberHpBar and the prefab lookups Member0..Member3, and caps when the
    /// invite and add-member buttons appear.
    /// </summary>
    const int MaxMemberNum = 4;
    /// <summary>
    /// Resource path that ShowPlanesMargin loads asynchronously into the margin overlay's
    /// UITexture.
    /// </summary>
    private const string texturePath="Default/Texture/ef_huanjin01";
    /// <summary>
    /// Flipped by OnClick_HideAllPanel to choose which target position the slide tween plays
    /// toward.
    /// </summary>
    bool m_hideAllPanel = false;
    public TweenPosition m_hideAnmi;

    /// <summary>
    /// Gates OnTeamMemChanged, so TeamManager updates are ignored while false; set by IsShow along
    /// with the Offset node. It is separate from isShow, which ApplyShow uses for the Anchor node.
    /// </summary>
    private bool m_isShow = true;

    Transform m_teamBtn;
    Transform m_teamList;

    GameObject m_showTeamPanel;//显示组队面板
    GameObject m_leaveTeam;//离开组队
    GameObject m_addMember;//增加队员

    Transform m_subUI;
    Transform subUIGrid;
    /// <summary>
    /// In the TeamInfo path, each slot's GameObject name is overwritten with that member's index in
    /// TeamManager's member list, and the sub-menu handlers parse that name back.
    /// </summary>
    Transform[] m_members;
    UIProgressBar[] m_memberHpBar;
    bool m_isShowSubUI = false;
    /// <summary>
    /// The slot the sub-menu acts on; its name is parsed as an index into
    /// TeamManager.Instance.m_teamInfo.m_members. When null, the sub-menu buttons only close the
    /// menu.
    /// </summary>
    Transform m_curSubUIOwner;

    GameObject creatTeamBtn;
    GameObject teamHallBtn;
    GameObject noTeam;
    GameObject team;
    GameObject invitationBtn;
    GameObject matchFlag;
    UIGrid teamGrid;

    GameObject memberCountFlag;
    UILabel memberCountLabel;
    GameObject noTeam_matchFlag;

    /// <summary>
    /// Localized level suffix appended after the level number in member labels; it is loaded first
    /// in OnUIResLoaded, before anything is drawn.
    /// </summary>
    private string levelStr = "";

    /// <summary>
    /// Rebuilt from scratch on every SetTeamMember call, so OnPicDownloadHandler only touches slots
    /// that are currently shown.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> TeamList = new List<NewFriendChatPanel.ChatInfoTrans>();

    //vfx
    private BindVFXContainer m_vfxPlayer;

    public GameObject m_margin;

    /// <summary>
    /// Optional callback run after every Team toggle click that reaches the end of the handler.
    /// </summary>
    public Action actionCloseTaskTips = null;

	public TweenPosition GetTp()
	{
		return this.m_hideAnmi;
	}

	/// <summary>
	/// Ignored before the prefab has loaded, since the lookup below needs rootTransform.
	/// </summary>
	public void SwitchVisible(bool visible)
	{
		if(!this.hasLoaded)
			return;
		this.rootTransform.FindChild("Anchor/Offset/TeamList").gameObject.SetActive(visible);
    }
    /// <summary>
    /// Runs once when the prefab is ready and ends by collapsing the team list and applying isShow,
    /// so the panel starts collapsed even if SwitchShow was called earlier.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        this.levelStr = TextManager.GetText_S(TextDef.level);

        this.m_vfxPlayer = new BindVFXContainer();

        Transform offset = this.rootGameObject.transform.FindChild("Anchor/Offset").transform;
        // The Offset node's tween is the slide animation that OnClick_HideAllPanel retargets and
        // GetTp hands out.
        this.m_hideAnmi = offset.GetComponent<TweenPosition>();

        m_teamBtn = offset.FindChild("ToggleGroup/Team");
        m_teamList = offset.FindChild("TeamList");
        // A first click only expands the list. A click while the list is already open also opens
        // the full team panel, or the team hall when there is no team. The hall path can return
        // early with a locked-menu prompt, and then the list is not re-shown and the callback does
        // not run.
        UIEventListener.Get(m_teamBtn.gameObject).onClick += (go) =>
        {
            if (m_teamList.gameObject.activeSelf)//如果队伍界面是打开的
            {
                if (Singleton<NewTeamManager>.Instance.myTeamInfo == null)//如果没有队伍
                {
                    //开启队伍大厅
                    if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28));
                        return;
                    }
                    NewTeamHallPanel.Open();
                }
                else
                {
                    NewTeamPanel.Open();
                }
            }

            SwitchVisible(true);
            if (this.actionCloseTaskTips != null)
            {
                this.actionCloseTaskTips();
            }
        };
        // The member-count badge on the toggle is shown only while NewTeamManager reports a team.
        this.memberCountFlag = this.rootTransform.Find("Anchor/Offset/ToggleGroup/Team/countFlag").gameObject;
        this.memberCountLabel = this.rootTransform.Find("Anchor/Offset/ToggleGroup/Team/countFlag/value").GetComponent<UILabel>();

        this.creatTeamBtn = this.rootTransform.Find("Anchor/Offset/TeamList/noteam/creatTeam").gameObject;
        this.teamHallBtn = this.rootTransform.Find("Anchor/Offset/TeamList/noteam/teamHall").gameObject;
        this.noTeam = this.rootTransform.Find("Anchor/Offset/TeamList/noteam").gameObject;
        this.team = this.rootTransform.Find("Anchor/Offset/TeamList/team").gameObject;
        this.teamGrid = this.rootTransform.Find("Anchor/Offset/TeamList/team").GetComponent<UIGrid>();
        this.invitationBtn = this.rootTransform.Find("Anchor/Offset/TeamList/team/InvitationBtn").gameObject;
        this.matchFlag = this.rootTransform.Find("Anchor/Offset/TeamList/team/InvitationBtn/matchFlag").gameObject;
        this.noTeam_matchFlag = this.rootTransform.Find("Anchor/Offset/TeamList/noteam/matchFlag").gameObject;

        // These three handlers use = and replace any earlier click handler instead of adding one.
        // Each first checks that the Team menu is unlocked and shows the team_string_28 prompt
        // otherwise.
        UIEventListener.Get(this.invitationBtn).onClick = obj =>
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28));
                return;
            }
            NewTeamRecommendPanel.Open(0ul);
        };
        UIEventListener.Get(this.creatTeamBtn).onClick = obj =>
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28));
                return;
            }
            // The panel opens before the request is sent; OnClick_Member uses the same pair of
            // calls when the player has no team.
            NewTeamPanel.Open(false);
            Singleton<NewTeamManager>.Instance.RequestTeamOp(1, 0ul, 0ul);
        };
        UIEventListener.Get(this.teamHallBtn).onClick = obj =>
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Team))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28));
                return;
            }
            NewTeamHallPanel.Open();
        };

        m_showTeamPanel = m_teamList.FindChild("FindTeam").gameObject;
        // FindTeam and AddMember share OnClick_FindTeam, so both carry the same level check.
        UIEventListener.Get(m_showTeamPanel).onClick += OnClick_FindTeam;

        m_leaveTeam = m_teamList.FindChild("LeaveTeam").gameObject;
        UIEventListener.Get(m_leaveTeam).onClick += OnClick_Leave;

        m_addMember = m_teamList.FindChild("AddMember").gameObject;
        UIEventListener.Get(m_addMember).onClick += OnClick_FindTeam;

        // Every slot must exist in the prefab as team/Member{i} with an HpBar child, because a
        // missing child makes this loop throw.
        m_members = new Transform[MaxMemberNum];
        m_memberHpBar = new UIProgressBar[MaxMemberNum];
        for (int i = 0; i < MaxMemberNum; ++i)
        {
            m_members[i] = m_teamList.FindChild("team/Member" + i.ToString());
            UIEventListener.Get(m_members[i].gameObject).onClick += OnClick_Member;
            m_memberHpBar[i] = m_members[i].FindChild("HpBar").GetComponent<UIProgressBar>();
        }

        // The sub-menu's inner SubUI grid holds five buttons that act on m_curSubUIOwner, and its
        // Leave button shares OnClick_Leave with the LeaveTeam button.
        m_subUI = m_teamList.FindChild("SubUI");
        subUIGrid = m_subUI.FindChild("SubUI");
        UIEventListener.Get(subUIGrid.FindChild("ReMove").gameObject).onClick += OnClick_ReMove;
        UIEventListener.Get(subUIGrid.FindChild("Leader").gameObject).onClick += OnClick_ReSetLeader;
        UIEventListener.Get(subUIGrid.FindChild("Talk").gameObject).onClick += OnClick_TalkTO;
        UIEventListener.Get(subUIGrid.FindChild("AddFriend").gameObject).onClick += OnClick_AddFriend;
        UIEventListener.Get(subUIGrid.FindChild("Leave").gameObject).onClick += OnClick_Leave;
        m_subUI.gameObject.SetActive(false);

        // Both subscriptions are undone in OnPreDestroy.
        Singleton<TeamManager>.Instance.m_onTeamMemberChanged += OnTeamMemChanged;

        Singleton<RoleHeadPicManager>.Instance.onPicDownload += this.OnPicDownloadHandler;

        SwitchVisible(false);
        this.ApplyShow();
    }
    /// <summary>
    /// The flag is stored even before load, so ApplyShow at the end of OnUIResLoaded still applies
    /// a value set early.
    /// </summary>
    public void SwitchShow(bool show)
    {
        this.isShow = show;
        this.ApplyShow();
    }
    private void ApplyShow()
    {
        // Skipped once the scene is closed or before load; the stored isShow is applied later.
        if (this.hasClosed || !this.hasLoaded)
            return;
        Transform trans = this.rootTransform.FindChild("Anchor");
        trans.gameObject.SetActive(this.isShow);
    }

    /// <summary>
    /// A null team shows the no-team node and takes the match flag from NewTeamManager.isInMatch.
    /// Otherwise members fill slots in server order and any extra slots are hidden. Members past
    /// MaxMemberNum are not drawn, because the loop is bounded by m_members.
    /// </summary>
    public void SetTeamMember(GS2U_MyTeamInfo myTeamInfo, bool updateHead)
    {
        TeamList.Clear();
        if (myTeamInfo == null)
        {
            noTeam.SetActive(true);
            team.SetActive(false);
            this.memberCountFlag.SetActive(false);
            this.noTeam_matchFlag.SetActive(Singleton<NewTeamManager>.Instance.isInMatch);
            return;
        }
        // Example: with 3 members, slots 0 to 2 are filled, slot 3 is hidden, the badge reads 3,
        // and the invite button shows because 3 < 4.
        int memberCount = myTeamInfo.m_infos.Count;
        this.memberCountFlag.SetActive(true);
        this.memberCountLabel.text = memberCount.ToString();
        for (int i = 0; i < m_members.Length; i++)
        {
            if (memberCount > i)
            {
                TeamMemberInfo teamMemberInfo = myTeamInfo.m_infos[i];
                m_members[i].gameObject.SetActive(true);
                UILabel memberLevel = m_members[i].Find("lv").GetComponent<UILabel>();
                UILabel memberName = m_members[i].Find("Name").GetComponent<UILabel>();
                //下线 
                if (teamMemberInfo.m_code == 0)
                {
                    memberLevel.text = "[929292FF]" + teamMemberInfo.m_level + this.levelStr + "[-]";
                    m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.grey;
                    memberName.text = "[929292FF]" + teamMemberInfo.m_playerName + "[-]";
                    m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.grey;
                    m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.grey;
                    m_members[i].Find("Leader").GetComponent<UISprite>().color = Color.grey;
                }
                //队员不再同地图
                else if (!Singleton<NewTeamManager>.Instance.IsInSameMap(teamMemberInfo.m_playerID))
                {
                    memberLevel.text = "[929292FF]" + teamMemberInfo.m_level + this.levelStr + "[-]";
                    m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.grey;
                    memberName.text = "[929292FF]" + teamMemberInfo.m_playerName + "[-]";
                    m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.white;
                    m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.white;
                    m_members[i].Find("Leader").GetComponent<UISprite>().color = Color.white;
                }
                //队员同地图
                else
                {
                    memberLevel.text = "[FFFFFFFF]" + teamMemberInfo.m_level + this.levelStr + "[-]";
                    m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.white;
                    memberName.text = "[FFFFFFFF]" + teamMemberInfo.m_playerName + "[-]";
                    m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.white;
                    m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.white;
                    m_members[i].Find("Leader").GetComponent<UISprite>().color = Color.white;
                }
                // The leader mark shows only on the slot whose player ID equals the team's leader
                // ID. The tinting above still applies to it while hidden.
                m_members[i].FindChild("Leader").gameObject.SetActive(teamMemberInfo.m_playerID == myTeamInfo.m_base.m_leaderID);
                PlayerCareer.SetHeadIcon(teamMemberInfo.m_race, teamMemberInfo.m_sex, (int)teamMemberInfo.m_career, teamMemberInfo.m_head, m_members[i].FindChild("Icon").GetComponent<UISprite>());
                // The server percentage 0..100 becomes the bar's 0..1 range; for example, 75 gives
                // 0.75.
                m_memberHpBar[i].value = teamMemberInfo.m_hpPercent / 100f;

                NewFriendChatPanel.ChatInfoTrans chatInfo = new NewFriendChatPanel.ChatInfoTrans(teamMemberInfo.m_playerID, m_members[i]);
                if (!TeamList.Equals(chatInfo))
                {
                    TeamList.Add(chatInfo);
                }
                // When updateHead is set, the head-picture lookup runs for this member right away
                // instead of waiting for a download event.
                if (updateHead)
                {
                    this.OnPicDownloadHandler(teamMemberInfo.m_playerID);
                }
            }
            else
            {
                m_members[i].gameObject.SetActive(false);
            }
        }
        this.invitationBtn.SetActive(memberCount < MaxMemberNum);
        // The match flag needs both free room and the server's m_canBeSearched equal to 1.
        this.matchFlag.SetActive(myTeamInfo.m_infos.Count < MaxMemberNum && myTeamInfo.m_base.m_canBeSearched == 1);
        this.noTeam.SetActive(false);
        this.team.SetActive(true);
        // Slot visibility changed, so the grid is asked to lay its children out again.
        this.teamGrid.repositionNow = true;
    }

    /// <summary>
    /// refrashTeamInfo is polled every frame; the no-team branch of SetTeamMember(TeamInfo) sets
    /// it, and it clears itself once GameUtil.GetLocalPlayer returns a player.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
		if(this.refrashTeamInfo != null)
		this.refrashTeamInfo();
    }

    Action refrashTeamInfo = null;
    /// <summary>
    /// Each unsubscribe is guarded by a null check on its singleton instance.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        if (Singleton<TeamManager>.Instance != null)
            Singleton<TeamManager>.Instance.m_onTeamMemberChanged -= OnTeamMemChanged;
        if (Singleton<RoleHeadPicManager>.Instance != null)
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= this.OnPicDownloadHandler;
    }

    /// <summary>
    /// Each call flips m_hideAllPanel and replays the tween forward. Only its target changes:
    /// m_inPos when hiding and m_outPos when showing.
    /// </summary>
    void OnClick_HideAllPanel(GameObject go)
    {
        m_hideAllPanel = !m_hideAllPanel;

        if (m_hideAllPanel)
        {
            m_hideAnmi.to = m_inPos;
            m_hideAnmi.PlayForward();
        }
        else
        {
            m_hideAnmi.to = m_outPos;
            m_hideAnmi.PlayForward();
        }
    }

    private bool isShow = true;
    /// <summary>
    /// The two positions differ only in x (100 versus -120), so the slide is horizontal by 220
    /// units.
    /// </summary>
    Vector3 m_outPos = new Vector3(100f, 95f, 0f);
    Vector3 m_inPos = new Vector3(-120f, 95f, 0f);

    /// <summary>
    /// Redraws from the whole TeamInfo whoever changed, and is skipped while m_isShow is false, so
    /// a hidden list keeps its old contents until the next change.
    /// </summary>
    public void OnTeamMemChanged(TeamManager.TeamInfo data, ulong whoChanged)
    {
        if (m_isShow == true)
        {
            SetTeamMember(data);
        }
    }

    /// <summary>
    /// Draws TeamManager data without the local player. It walks data.m_members, skips the local
    /// role ID while reading leader status from that index, and packs the others into slots from 0.
    /// Each slot's name is the source index, so a slot's position and its name can differ. Example:
    /// with [A, me, B], slot 0 is named "0" for A and slot 1 is named "2" for B, and idx ends at 2.
    /// </summary>
    public void SetTeamMember(TeamManager.TeamInfo data)
    {
        TeamList.Clear();
        bool isLeader = false;
        // Null data or slots that are not yet built take the no-team branch.
        if (data != null && m_members != null && m_members[0] != null)
        {
            TeamManager.TeamMember mem = null;
            int idx = 0;
            for (int i = 0; i < data.m_members.Count; i++)
            {
                mem = data.m_members[i];
                // The local role ID is read from PelnoTra.LPersistentData props on every pass of
                // the loop.
                if (mem.m_playerID == PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID))
                {
                    isLeader = Singleton<TeamManager>.Instance.IsMemberLeader(i);
                    continue;
                }
                m_members[idx].name = i.ToString() ;
                m_members[idx].FindChild("Name").GetComponent<UILabel>().text = mem.m_playerName;
                m_members[idx].FindChild("Icon").GetComponent<UISprite>().spriteName = PlayerCareer.GetCareerIcon(mem.m_career, true);
                m_memberHpBar[idx].value = (float)mem.m_hpPC / 100.0f;
                // Dead shows at 0 HP, and IsOnline shows when the member is offline, which is the
                // negation of m_isOnline.
                m_members[idx].FindChild("Dead").gameObject.SetActive(mem.m_hpPC == 0);
                m_members[idx].gameObject.SetActive(true);
                m_members[idx].FindChild("Leader").gameObject.SetActive(Singleton<TeamManager>.Instance.IsMemberLeader(i));
                m_members[idx].FindChild("IsOnline").gameObject.SetActive(!mem.m_isOnline);

                NewFriendChatPanel.ChatInfoTrans chatInfo = new NewFriendChatPanel.ChatInfoTrans(mem.m_playerID, m_members[idx]);
                if (!TeamList.Contains(chatInfo))
                {
                    TeamList.Add(chatInfo);
                }
                this.OnPicDownloadHandler(mem.m_playerID);
                idx++;
            }
            // Slots after the last filled one are hidden, including all of them when only the
            // local player is in the list.
            for (int i = idx; i < MaxMemberNum; i++)
            {
                if (m_members[i] != null)
                    m_members[i].gameObject.SetActive(false);
            }
            m_showTeamPanel.SetActive(false);
            // Leave shows only when no other member is drawn. Add-member needs the local player to
            // be leader with 1 to 3 others shown.
            m_leaveTeam.SetActive(idx == 0);
            m_addMember.SetActive((isLeader && (idx > 0 && idx < MaxMemberNum)));
            if (m_addMember.activeSelf)
            {
                // Moves the add button one 70-unit row below the last filled slot; for example,
                // two others gives y = -140.
                m_addMember.transform.localPosition = new Vector3(0, -idx * 70.0f, 0);
            }
        }
        else
        {
            // In the no-team state, FindTeam shows, Leave and Add are hidden, every slot is
            // hidden, and the per-frame refrashTeamInfo hook is set.
            m_showTeamPanel.SetActive(true);
            m_leaveTeam.SetActive(false);
			this.refrashTeamInfo = () => 
			{
				PelnoTra.LocalPlayer plr = GameUtil.GetLocalPlayer();
				if (plr == null)
					return;
					this.refrashTeamInfo = null;
			};
            for (int i = 0; i < MaxMemberNum; ++i)
            {
                m_members[i].gameObject.SetActive(false);
            }
            m_addMember.SetActive(false);
        }
        // The sub-menu is closed after every redraw so a menu opened against the previous list is
        // not left showing.
        m_subUI.gameObject.SetActive(false);
    }

    //true 上线, false 下线
    void ChangeOnline(Transform trans, bool bol)
    {
        // Picks up only active UISprite and UILabel components under trans, because
        // GetComponentsInChildren skips inactive ones by default; they are tinted white or grey.
        UISprite[] sprArr = trans.GetComponentsInChildren<UISprite>();
        UILabel[] lblArr = trans.GetComponentsInChildren<UILabel>();

        for (int i = 0; i < sprArr.Length; i++)
        {
            sprArr[i].color = bol ? Color.white : Color.gray;
        }
        for (int i = 0; i < lblArr.Length; i++)
        {
            lblArr[i].color = bol ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// A click on any slot checks NewTeamManager. With no team it opens the team panel and sends
    /// the same request as the create button; otherwise it only opens the team panel.
    /// </summary>
    void OnClick_Member(GameObject go)
    { 
        if (Singleton<NewTeamManager>.Instance.myTeamInfo == null)
        {
            NewTeamPanel.Open(false);
            Singleton<NewTeamManager>.Instance.RequestTeamOp(1, 0ul, 0ul);
        }
        else
        {
            NewTeamPanel.Open();
        }
    }

    /// <summary>
    /// Needs a local player at level 10 or more to open TeamPanel and close the sub-menu. Below
    /// that level it shows the same team_string_28 prompt used for the locked menu.
    /// </summary>
    void OnClick_FindTeam(GameObject go)
    {
        //创建队伍 显示队伍面板
        PelnoTra.LocalPlayer plr = GameUtil.GetLocalPlayer();
        if (plr == null)
            return;
        if (plr != null && plr.GetProp_Level() >= 10)
        {
			TeamPanel.Open();
            m_isShowSubUI = false;
            m_subUI.gameObject.SetActive(false);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_28));
            return;
        }
    }
    /// <summary>
    /// The slot name must be the numeric member index set by SetTeamMember(TeamInfo), or int.Parse
    /// throws. The player name in the prompt is also read when the dialog opens. The sub-menu
    /// closes at once whatever is chosen, and the removal is sent only on Confirm.
    /// </summary>
    void OnClick_ReMove(GameObject go)
    {
		if (m_curSubUIOwner != null)
		{
			ButtonInformation confirmInfo = new ButtonInformation();
			ButtonInformation cancelInfo = new ButtonInformation();
			
			confirmInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
			cancelInfo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
			
			int memomberListIdx = int.Parse(m_curSubUIOwner.name);
			// The member's ID is read when the dialog opens, so Confirm targets the same player.
			var kickId = Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx].m_playerID;
			confirmInfo.buttonFunc = delegate() { 
				Singleton<TeamManager>.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_RemoveMember, kickId);   
			};
			
			string mention = string.Format(Locale.TextManager.GetText_S(TextDef.team_kick_Affirm), Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx].m_playerName);
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, mention, confirmInfo, cancelInfo);
		}
        m_isShowSubUI = false;
        m_subUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Follows the same confirm flow as removal, but sends AwardLeader with the player ID captured
    /// when the dialog opens.
    /// </summary>
    void OnClick_ReSetLeader(GameObject go)
    {
		if (m_curSubUIOwner != null)
		{
			ButtonInformation confirmInfo = new ButtonInformation();
			ButtonInformation cancelInfo = new ButtonInformation();
			
			confirmInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
			cancelInfo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
			
			int memomberListIdx = int.Parse(m_curSubUIOwner.name);
			var leaderId = Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx].m_playerID;
			confirmInfo.buttonFunc = delegate() {
                    Singleton<TeamManager>.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_AwardLeader, leaderId);   
			};
			string mention = string.Format(Locale.TextManager.GetText_S(TextDef.team_Give_leader_Affirm), Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx].m_playerName);
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, mention, confirmInfo, cancelInfo);
		}
        m_isShowSubUI = false;
        m_subUI.gameObject.SetActive(false);
    }
    /// <summary>
    /// Asks FriendsManager for a chat with the chosen member right away, without confirmation, then
    /// closes the sub-menu.
    /// </summary>
    void OnClick_TalkTO(GameObject go)
    {
        if (m_curSubUIOwner != null)
        {
            int memomberListIdx = int.Parse(m_curSubUIOwner.name);
            TeamManager.TeamMember teamMem = Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx];    
            Singleton<FriendsManager>.Instance.RequestChatWithOther(teamMem.m_playerID);
        }
        m_isShowSubUI = false;
        m_subUI.gameObject.SetActive(false);
    }
    /// <summary>
    /// Sends a friend request for the chosen member straight away and closes the sub-menu.
    /// </summary>
    void OnClick_AddFriend(GameObject go)
    {
        if (m_curSubUIOwner != null)
        {
            int memomberListIdx = int.Parse(m_curSubUIOwner.name);
            Singleton<FriendsManager>.Instance.RequestAddFriend(Singleton<TeamManager>.Instance.m_teamInfo.m_members[memomberListIdx].m_playerID);
        }
        m_isShowSubUI = false;
        m_subUI.gameObject.SetActive(false);
    }
    /// <summary>
    /// Needs no target member, so it is shared by the LeaveTeam button and the sub-menu Leave
    /// button; Send_LeaveAwayTeam runs only on Confirm.
    /// </summary>
    void OnClick_Leave(GameObject go)
    {
        ButtonInformation confirmInfo = new ButtonInformation();
        ButtonInformation cancelInfo = new ButtonInformation();

        confirmInfo.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        cancelInfo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();

        confirmInfo.buttonFunc = delegate() { 
			Singleton<TeamManager>.Instance.Send_LeaveAwayTeam();
        };
        string mention = string.Format(Locale.TextManager.GetText_S(TextDef.team_Leave_team_Affirm));
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, mention, confirmInfo, cancelInfo);

        m_isShowSubUI = false;
        m_subUI.gameObject.SetActive(false);
    }

    #region flash
    /// <summary>
    /// The first call builds the Margin object under Offset and loads its texture asynchronously.
    /// Later calls just reactivate it, because ClosePlanesMargin only deactivates it.
    /// </summary>
    public void ShowPlanesMargin()
    {
        if (m_margin == null)
        {
            this.m_margin = new GameObject() ;
            this.m_margin.name = "Margin";
            UIPanel planes = this.rootTransform.GetComponent<UIPanel>();
            // Gets the panel's layer so the same camera draws it as the panel.
            this.m_margin.layer = planes.gameObject.layer;
            Transform offset = this.rootTransform.FindChild("Anchor/Offset");
            this.m_margin.transform.parent = offset;
            this.m_margin.transform.localPosition = Vector3.zero;
            UITexture ut = this.m_margin.AddComponent<UITexture>();
            TeamFasterPanel tPanel = this;
            TextureLoader.AsyncLoadTexture(texturePath, (UnityEngine.Object texture) =>
            {
                Texture2D tex = texture as Texture2D;
                // The texture is applied only when it and the widget are both present; otherwise
                // the loaded texture is unloaded rather than kept.
                if (tex != null && ut != null && tPanel != null)
                {
                    ut.mainTexture = tex;
                    Vector3 size = UIHelps.AutoScaleSuitScreen();
                    ut.width = (int)size.x;
                    ut.height = (int)size.y;
                    ut.pivot = UIWidget.Pivot.TopRight;
                    // Negating Offset's local position places the widget's top-right pivot at the
                    // origin of Offset's parent, cancelling Offset's own shift.
                    this.m_margin.transform.localPosition = new Vector3(-offset.localPosition.x, -offset.localPosition.y, 0);
                    this.m_margin.transform.localScale = Vector3.one;
                    // A depth of -1 draws the margin behind the panel's widgets that have depth 0
                    // or above.
                    ut.depth = -1;
                    base.m_dynaUsedTextures.Add(tex);

                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            }, 0);
        }
        else
        {
            this.m_margin.SetActive(true);
        }
    }

    

    /// <summary>
    /// Runs on each head-picture download event and directly from both renderers. For each TeamList
    /// entry with a matching ID, it shows the cached picture and hides the class icon when a
    /// picture exists, and otherwise falls back to the icon. IDs not shown in a slot are ignored.
    /// </summary>
    private void OnPicDownloadHandler(UInt64 id)
    {
        if (TeamList.Count > 0)
        {
            for (int i = 0; i < TeamList.Count; i++)
            {

                if (id == TeamList[i].sendId)
                {
                    Texture2D texture = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(TeamList[i].sendId, true, true);
                    // Every slot needs both Texture and Icon children for this swap.
                    UITexture uiTex = TeamList[i].trans.FindChild("Texture").GetComponent<UITexture>();
                    GameObject iconGO = TeamList[i].trans.FindChild("Icon").gameObject;
                    if (texture != null && uiTex != null)
                    {
                        iconGO.SetActive(false);
                        uiTex.gameObject.SetActive(true);
                        uiTex.mainTexture = texture;
                    }
                    else
                    {
                        iconGO.SetActive(true);
                        uiTex.gameObject.SetActive(false);
                    }
                }
                else
                {
                    continue;
                }
            }
        }
    }

    public void ClosePlanesMargin()
    {
        if (this.m_margin != null)
        {
            this.m_margin.SetActive(false);
        }
    }
    #endregion
    /// <summary>
    /// Unlike SwitchShow, this toggles Offset and m_isShow. While false, team-change events are
    /// dropped, so the list can stay stale after showing again until the next change.
    /// </summary>
    public void IsShow(bool value)
    {
        Transform trans = this.rootTransform.FindChild("Anchor/Offset");
        trans.gameObject.SetActive(value);
        this.m_isShow = value;
    }
    /// <summary>
    /// Reuses the instance UIManager already holds and reactivates its GameObject, or opens the
    /// prefab at this path; either way the instance is returned.
    /// </summary>
    public static TeamFasterPanel Open()
    {
        TeamFasterPanel i = UIManager.Instance.FindUISceneByType<TeamFasterPanel>();
        if (i == null)
        {
            i = UIManager.Instance.OpenScene<TeamFasterPanel>("UI/Panel/Team/TeamFasterPanel");
        }
		else
		{
			i.gameObject.SetActive(true);
		}
        
        return i;
    }
    /// <summary>
    /// Does nothing when no instance is open.
    /// </summary>
    public static void Close()
    {
        TeamFasterPanel i = UIManager.Instance.FindUISceneByType<TeamFasterPanel>();
        if (i != null)
        {
            UIManager.Instance.CloseScene(i);
        }
    }
}
