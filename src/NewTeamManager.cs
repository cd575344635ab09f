/*
 * Keeps the client's copy of the player's team and reacts to team messages from the game server,
 * refreshing whichever team panels are currently open. Initialize registers one OnNetMessage
 * overload per server message type and caches localized category strings, and Uninitialize
 * disposes that registration. The handlers replace or patch myTeamInfo and keep the leader at
 * index 0 of the member list. They then push the result to open panels, the HUD and the in-copy
 * progress panels through UpdateTeamFasterPanel. The Request methods build client-to-server
 * messages and send them through Networker, and replies arrive later through the handlers rather
 * than as return values. IsLeader, IsTeamMember and GetMemberInfo return false or null while
 * myTeamInfo is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Priveza;
using Common;
using Daily;
using Database;
using Locale;
using PelnoTra;
using HUDSys;
using Network;
using Network.Messages;

/// <summary>
/// Reached through Singleton&lt;NewTeamManager&gt;.Instance. Initialize must run before any handler
/// can fire, because the message binding happens there.
/// </summary>
public class NewTeamManager : Singleton<NewTeamManager>
{
    public const int MaxTeamMemberCount = 4;
    /// <summary>
    /// Last full team snapshot from the server, where null means no team is held. The leave, join,
    /// base-update and member-extras handlers change this object in place rather than replacing it.
    /// </summary>
    public Network.Messages.GS2U_MyTeamInfo myTeamInfo = null;

    /// <summary>
    /// Map list that the retry button of the match-failed dialog resends. It is cleared by a team
    /// snapshot, by a team reset and by ClearData.
    /// </summary>
    public List<ushort> quickMatchMapID = new List<ushort>();
    /// <summary>
    /// Pending invitations, holding at most one per inviter, kept newest first by SortInviteByTime.
    /// </summary>
    public List<InviteInfo> invites = new List<InviteInfo>();
    /// <summary>
    /// Role search results keyed by the query type sent in RequestRoleList. Each reply replaces
    /// that key's whole list.
    /// </summary>
    public Dictionary<int, List<OnlineMemberSnapshot>> serchPlayers = new Dictionary<int, List<OnlineMemberSnapshot>>();

    /// <summary>
    /// Set true only by a quick-match reply with result 2 while the hall panel is open. It is
    /// cleared by team snapshots, base updates, the other match results while the hall is open, and
    /// ClearData.
    /// </summary>
    public bool isInMatch = false;
    /// <summary>
    /// Starts false, so the first team snapshot after ClearData refreshes an open team panel but
    /// does not open one. Every MyTeamInfo and TeamReset sets it true, so later snapshots do open
    /// the panel.
    /// </summary>
    public bool needOpenTeamPanel = false;

    /// <summary>
    /// These recruit timers are only reset to 0 by ClearData within this class.
    /// </summary>
    public float sysRecruitStartTime = 0;
    public float guildRecruitStartTime = 0;

    /// <summary>
    /// Copy map of the team. It is taken from each full snapshot, and from base updates that change
    /// the map while the team panel is open.
    /// </summary>
    public int lastMapID = 0;

    public const string NoticeLeaderFlag = "NoticeLeader_";

    /// <summary>
    /// Localized category names, filled once by Initialize and returned by CopyTypeStr.
    /// </summary>
    private string copyHero = "";
    private string copyChallenge = "";
    private string leisureActivities = "";
    private string competitiveActivities = "";
    private string copyGod = "";
    private string copyDefence = "";
    private string slimeSecret = "";
    private string copyDrama = "";
    private string date = "";

    /// <summary>
    /// Read by the TeamReset handler: for reasons 2 or 3, the hall panel reopens only when this is
    /// true.
    /// </summary>
    public bool isExitTeamFromTeamPanel = false;

    /// <summary>
    /// Server id of the local player's own member row. It is updated from full snapshots, member
    /// joins and member extras.
    /// </summary>
    public uint mServerID = 0;

    /// <summary>
    /// Raised only from the member-extras handler, and it passes the live member list of
    /// myTeamInfo.
    /// </summary>
    public delegate void TeamInfoChanged(List<Network.Messages.TeamMemberInfo> teamInfos);
    public TeamInfoChanged OnTeamInfoChanged;

    /// <summary>
    /// Holds the message bindings; disposing it ends delivery to the handlers.
    /// </summary>
    private Network.NetMessageReg m_msgReg = null;
    /// <summary>
    /// Guards Initialize and Uninitialize so bindings are made at most once per initialization and
    /// are only torn down after being made.
    /// </summary>
    private bool m_isInit = false;
    public override void Initialize()
    {
        if (m_isInit == false)
        {
            RegistMsg();
            m_isInit = true;

            copyHero = TextManager.GetText_S(TextDef.UI_copy_hero);
            copyChallenge = TextManager.GetText_S(TextDef.UI_copy_challenge);
            copyDrama = TextManager.GetText_S(TextDef.UI_copy_drama);
            leisureActivities = TextManager.GetText_S(TextDef.team_string_26);
            competitiveActivities = TextManager.GetText_S(TextDef.team_string_27);
            copyGod = TextManager.GetText_S(TextDef.team_string_40);
            copyDefence = TextManager.GetText_S(TextDef.team_string_41);
            slimeSecret = TextManager.GetText_S(TextDef.team_string_46);
            date = TextManager.GetText_S(TextDef.team_string_52);
        }
    }

    public override void Uninitialize()
    {
        if(m_isInit == true)
        {
            UnRegistMsg();
            m_isInit = false;
        }
    }

    private void RegistMsg()
    {
        // Each Bind picks the OnNetMessage overload that matches its type argument through C#
        // overload resolution. Adding a message type therefore needs both a Bind entry here and a
        // handler overload.
        m_msgReg = new Network.NetMessageReg(
            Network.NetMessageReg.Bind<Network.Messages.GS2U_MyTeamInfo>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_InviteUJoinTeam>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TeammateStartCopymapAck>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_QueryTeamListAck>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TeamReset>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TeammateLeave>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_UpdateTeamInfo>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_QuickTeamMatchAck>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_QueryRoleListAck>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_UpdateMemberExInfo>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_NewMemberJoin>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_TeamLeaderStartCopymap>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_ReceiveNotice>(this.OnNetMessage),
            Network.NetMessageReg.Bind<Network.Messages.GS2U_QueryTeamListThisLineAck>(this.OnNetMessage));
    }

    private void UnRegistMsg()
    {
        if(m_msgReg != null)
        {
            m_msgReg.Dispose();
        }
        m_msgReg = null;
    }

    //清除本地组队数据
    public void ClearData()
    {
        // Resets every field to its start value, including needOpenTeamPanel, so the next team
        // snapshot behaves like the first one. The cached localized strings and the message
        // bindings stay in place.
        myTeamInfo = null;
        quickMatchMapID.Clear();
        invites.Clear();
        serchPlayers.Clear();

        // Hides the invite badge on the main panel because the invite list was just emptied.
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if(mainPanel)
        {
            mainPanel.ShowTeamInvite(false, 0);
        }
        isInMatch = false;
        needOpenTeamPanel = false;
        sysRecruitStartTime = 0;
        guildRecruitStartTime = 0;
        lastMapID = 0;
        isExitTeamFromTeamPanel = false;

        mServerID = 0;
    }

    private void OnNetMessage(Network.Messages.GS2U_MyTeamInfo msg)
    {
        // Invite and match state is cleared before the null checks, so even an incomplete snapshot
        // drops pending invites and quick-match maps.
        isInMatch = false;
        invites.Clear();    //清除组队邀请
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if(mainPanel)
        {
            mainPanel.ShowTeamInvite(false, 0);
        }
        quickMatchMapID.Clear();

        // A message that lacks its base or its member list leaves myTeamInfo as it was.
        if (msg == null)
        {
            return;
        }
        if (msg.m_base == null)
        {
            return;
        }
        if (msg.m_infos == null)
        {
            return;
        }
        lastMapID = msg.m_base.m_copyMapID;
        // Reorders msg.m_infos in place so the leader sits at index 0 before the list is stored.
        SortTeamInfo(msg.m_base.m_leaderID, msg.m_infos);
        myTeamInfo = msg;

        //服务器id,用于屏蔽同服玩家
        if(msg.m_infos != null)
        {
            // Scans for the local player's row; the first match supplies mServerID and ends the
            // loop.
            ulong id = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            for (int i = 0; i < msg.m_infos.Count; i++)
            {
                if (id == msg.m_infos[i].m_playerID)
                {
                    mServerID = msg.m_infos[i].m_serverID;
                    break;
                }
            }
        }

        // Once a team snapshot arrives, an open hall panel is closed.
        NewTeamHallPanel panel = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(false);
        if(panel)
        {
            NewTeamHallPanel.Close();
        }

        // An open team panel is re-initialized. Otherwise the panel is opened on the team's copy
        // map, but only when needOpenTeamPanel is already set. Example: with no panel open, the
        // first snapshot after ClearData opens nothing and sets the flag, and the next snapshot
        // opens the panel.
        NewTeamPanel newTeamPanel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        if(newTeamPanel)
        {
            newTeamPanel.Init();
        }
        else if(needOpenTeamPanel)
        {
            NewTeamPanel.Open(true, msg.m_base.m_copyMapID);
        }
        if (!needOpenTeamPanel)
        {
            needOpenTeamPanel = true;
        }
        // Pushes the new roster to the progress panels with head icons refreshed, then asks the
        // HUD manager to refresh.
        UpdateTeamFasterPanel(msg, true);
		HUDManager.GetInstance.TriggerRefrashHUDType();
    }

    private void OnNetMessage(Network.Messages.GS2U_InviteUJoinTeam msg)
    {
        if (msg == null)
        {
            return;
        }

        // The invite is stamped with the current server time, so ordering follows arrival at this
        // client.
        ulong curTime = GameTime.GetCurServeTime;
        InviteInfo invite = new InviteInfo(curTime, msg);
        // An older invite from the same inviter is dropped so each inviter appears once. Removing
        // only the first match is enough because the list never holds two entries from one
        // inviter.
        for (int i = 0; i < invites.Count; i++)
        {
            if (invites[i].info.m_inviterPlayerID == msg.m_inviterPlayerID)
            {
                invites.RemoveAt(i);
                break;
            }
        }
        invites.Add(invite);
        // Sorts newest first: for example, invites stamped 100 and 250 end up as [250, 100].
        invites.Sort(SortInviteByTime);
        int inviteCount = invites == null ? 0 : invites.Count;

        NewTeamInvitationPanel panel = UIManager.Instance.FindUISceneByType<NewTeamInvitationPanel>(false);
        // With the invitation panel closed, the main panel badge shows the count. With it open,
        // the panel refreshes its list instead and the badge is left as it is.
        if (panel == null)
        {
            MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (mainPanel)
            {
                mainPanel.ShowTeamInvite(true, inviteCount);
            }
        }
        else
        {
            panel.UpdateInvite();
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_TeammateStartCopymapAck msg)
    {
        if (msg == null)
        {
            return;
        }
        // A zero m_isAgree closes the quick-start panel and leads back to the team panel. Any
        // nonzero value only updates that member's head icon on an open quick-start panel.
        if(msg.m_isAgree == 0)
        {
            NewTeamQuickStartPanel panel = UIManager.Instance.FindUISceneByType<NewTeamQuickStartPanel>(false);
            if(panel)
            {
                NewTeamQuickStartPanel.Close();
            }

            // Without a held team, the team panel is opened with false, team op 1 is sent with id
            // 0, and the handler stops there.
            if(myTeamInfo == null)
            {
                NewTeamPanel.Open(false);
                Singleton<NewTeamManager>.Instance.RequestTeamOp(1, 0);
                return;
            }
            else
            {
                // A prompt naming the member appears only when the sender is someone other than
                // the local player and is found in the roster.
                if (msg.m_playerID != LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
                {
                    if (myTeamInfo.m_infos != null)
                    {
                        for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
                        {
                            if (myTeamInfo.m_infos[i].m_playerID == msg.m_playerID)
                            {
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.team_string_45), myTeamInfo.m_infos[i].m_playerName), null, null, 0, MsgPriority.Low, true, true);
                                break;
                            }
                        }
                    }
                }
            }

            NewTeamPanel.Open();
        }
        else
        {
            NewTeamQuickStartPanel panel = UIManager.Instance.FindUISceneByType<NewTeamQuickStartPanel>(false);
            if(panel)
            {
                panel.UpdateHeadIconState(msg.m_playerID);
            }
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_QueryTeamListAck msg)
    {
        // The loading indicator is hidden before the null check, so it stops even when the reply
        // is missing.
        NewTeamHallPanel panel = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(false);
        if(panel)
        {
            panel.ShowLoading(false);
        }
        if (msg == null)
        {
            return;
        }
        if(msg.m_teamSnapshot != null)
        {
            // Each snapshot's member list is reordered leader-first in place before the hall
            // receives it. Every snapshot here must carry a base and a member list.
            for (int i = 0; i < msg.m_teamSnapshot.Count; i++)
            {
                SortHallTeamInfo(msg.m_teamSnapshot[i].m_base.m_leaderID, msg.m_teamSnapshot[i].m_members);
            }
        }
        if (panel)
        {
            // On the hall's first fill, the update is deferred through DelayUpdateTeams; later
            // replies update it at once.
            if(panel.IsFirst)
            {
                panel.DelayUpdateTeams(msg.m_teamSnapshot);
            }
            else
            {
                panel.UpdateTeams(msg.m_teamSnapshot);
            }
            
        }
    }

    private void OnNetMessage(GS2U_TeamReset msg)
    {
        // myTeamInfo is nulled before UpdateTeamFasterPanel runs, so the progress panels are
        // handed null.
        quickMatchMapID.Clear();
        myTeamInfo = null;
        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        if(panel)
        {
            NewTeamPanel.Close();
        }
        UpdateTeamFasterPanel(myTeamInfo, true);

        CopyPanel copyPanel = UIManager.Instance.FindUISceneByType<CopyPanel>(false);
        if (copyPanel)
        {
            copyPanel.SetupSampleTeamState();
        }
		HUDManager.GetInstance.TriggerRefrashHUDType();
        //退出队伍后,应该去掉teamTalk
        MainPanel mainpanel = Singleton<SinglePanelMgr>.Instance.TryGetMainPanel();
        // The channel is switched only when it is not already muted.
        if (mainpanel != null && Singleton<YMTalkManager>.Instance.CurChannel != YMTalkManager.TalkChannel.Mute_Channel)
        {
            mainpanel.main_YMTalkFunc.UpdateChannel(YMTalkManager.TalkChannel.Mute_Channel);
        }

        // Reason codes 2 and 3 reopen the hall, but only if the player left through the team
        // panel.
        if (msg.m_reason == 2 || msg.m_reason == 3)
        {
            if (isExitTeamFromTeamPanel)
            {
                NewTeamHallPanel.Open();
            }
        }

        // Makes sure the next MyTeamInfo opens the team panel, even right after a ClearData.
        if (!needOpenTeamPanel)
        {
            needOpenTeamPanel = true;
        }
    }

    private void OnNetMessage(GS2U_TeammateLeave msg)
    {
        if (msg == null)
        {
            return;
        }
        if(myTeamInfo == null)
        {
            return;
        }
        if(myTeamInfo.m_infos == null)
        {
            return;
        }
        // Removes only the first row with the leaving id; an id that is not found leaves the
        // roster unchanged.
        for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
        {
            if (myTeamInfo.m_infos[i].m_playerID == msg.m_teammateID)
            {
                myTeamInfo.m_infos.RemoveAt(i);
                break;
            }
        }

        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        // Rows are redrawn only when a non-leader left. This line reads myTeamInfo.m_base, so the
        // held snapshot must carry a base.
        if (msg.m_teammateID != myTeamInfo.m_base.m_leaderID && panel)
        {
            panel.UpdatePlayers(true);
        }
        if(panel)
        {
            panel.SetMatchState();
        }
        // Progress panels and the HUD are refreshed even when no team panel is open.
        UpdateTeamFasterPanel(myTeamInfo, true);
		HUDManager.GetInstance.TriggerRefrashHUDType();
    }

    private void OnNetMessage(GS2U_UpdateTeamInfo msg)
    {
        // isInMatch is cleared even when the update is then ignored.
        isInMatch = false;
        if(msg == null)
        {
            return;
        }
        if(myTeamInfo == null)
        {
            return;
        }
        // Both flags are computed before m_base is overwritten; after the assignment, the
        // comparisons would always match. Example: with held leader 10 and message leader 12,
        // isNewLeader is true and the roster is reordered so member 12 comes first.
        bool isNewLeader = !(msg.m_base.m_leaderID == myTeamInfo.m_base.m_leaderID);
        bool isNewMap = !(msg.m_base.m_copyMapID == myTeamInfo.m_base.m_copyMapID);
        // Only the base is replaced; member rows keep their existing data.
        myTeamInfo.m_base = msg.m_base;
        if(isNewLeader)
        {
            SortTeamInfo(myTeamInfo.m_base.m_leaderID, myTeamInfo.m_infos);
        }

        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        if(panel)
        {
            if(isNewLeader)
            {
                SortTeamInfo(myTeamInfo.m_base.m_leaderID, myTeamInfo.m_infos);
                panel.UpdateChangeLeader();
            }
            else
            {
                panel.UpdatePlayers(false);
            }
            if(isNewMap)
            {
                // lastMapID follows map changes only while the team panel is open.
                lastMapID = msg.m_base.m_copyMapID;
                panel.UpdateCurrentCopyLabel(msg.m_base.m_copyMapID);
            }
            panel.SetMatchState();
        }
        UpdateTeamFasterPanel(myTeamInfo, true);
    }

    private void OnNetMessage(Network.Messages.GS2U_QuickTeamMatchAck msg)
    {
        NewTeamHallPanel hallPanel = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(false);
        // Results 0 and 1 leave isInMatch false and result 2 sets it true. isInMatch and the
        // hall's match display change only when the hall panel is open.
        if (msg.m_result == 0)
        {
            if (hallPanel)
            {
                isInMatch = false;
                hallPanel.UpdateMatchState(msg.m_startTime);
            }
        }
        else if (msg.m_result == 1)
        {
            if (hallPanel)
            {
                isInMatch = false;
                hallPanel.UpdateMatchState(msg.m_startTime);
            }
            // Result 1 also shows a two-button dialog. The first button has an empty delegate and
            // the second retries the match.
            ButtonInformation button1 = new ButtonInformation();
            button1.buttonName = TextManager.GetText_S(TextDef.team_string_06);
            button1.buttonDelegate = (GameObject o2) =>
                {
                };
            ButtonInformation button2 = new ButtonInformation();
            button2.buttonName = TextManager.GetText_S(TextDef.team_string_07);
            button2.buttonDelegate = (GameObject o3) =>
                {
                    // The lambda reads quickMatchMapID when the button is pressed, so it uses the
                    // list as it is at that moment rather than when the dialog opened.
                    if (quickMatchMapID.Count > 0)
                    {
                        RequestQuickTeamMatch(quickMatchMapID);
                    }
                    else
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_03), null, null, 0, MsgPriority.Low, true, true);
                    }
                };
            string noticeString = TextManager.GetText_S(TextDef.team_string_08);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, noticeString, button1, button2, 0, MsgPriority.Low, true, true);
        }
        else if (msg.m_result == 2)
        {
            if (hallPanel)
            {
                isInMatch = true;
                hallPanel.UpdateMatchState(msg.m_startTime);
            }
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_QueryRoleListAck msg)
    {
        if(msg == null)
        {
            return;
        }
        // Replaces or adds the list for this query type, discarding any older result for the same
        // type. The panel is then told which type changed.
        if (serchPlayers.ContainsKey(msg.m_queryType))
        {
            serchPlayers[msg.m_queryType] = msg.m_playerList;
        }
        else
        {
            serchPlayers.Add(msg.m_queryType, msg.m_playerList);
        }
        NewTeamRecommendPanel panel = UIManager.Instance.FindUISceneByType<NewTeamRecommendPanel>(false);
        if(panel)
        {
            panel.UpdateRoleList(msg.m_queryType);
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_UpdateMemberExInfo msg)
    {
        if(msg == null)
        {
            return;
        }

        // Read once before the loop, to spot the local player's own row.
        ulong myId = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        if(myTeamInfo != null)
        {
            if(myTeamInfo.m_infos != null)
            {
                for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
                {
                    // Only the first row with a matching id is patched, and listeners and panels
                    // are notified once, from inside that match.
                    if (myTeamInfo.m_infos[i].m_playerID == msg.m_infoEx.m_playerID)
                    {
                        myTeamInfo.m_infos[i].m_actionPoint = msg.m_infoEx.m_actionPoint;
                        myTeamInfo.m_infos[i].m_mapInstanceID = msg.m_infoEx.m_mapInstanceID;
                        myTeamInfo.m_infos[i].m_mapID = msg.m_infoEx.m_mapID;
                        // The narrowing cast to byte keeps the low 8 bits, so percentages from 0
                        // to 100 pass through unchanged.
                        myTeamInfo.m_infos[i].m_hpPercent = (byte)msg.m_infoEx.m_hpPercent;
                        myTeamInfo.m_infos[i].m_level = msg.m_infoEx.m_level;
                        myTeamInfo.m_infos[i].m_force = msg.m_infoEx.m_force;
                        myTeamInfo.m_infos[i].m_copyMapLeftCount = msg.m_infoEx.m_copyMapLeftCount;
                        myTeamInfo.m_infos[i].m_code = msg.m_infoEx.m_code;
                        myTeamInfo.m_infos[i].m_assistMapID = msg.m_infoEx.m_assistMapID;
                        myTeamInfo.m_infos[i].m_serverID = msg.m_infoEx.m_serverID;
                        myTeamInfo.m_infos[i].m_copyMapStar = msg.m_infoEx.m_copyMapStar;
                        if(myTeamInfo.m_infos[i].m_playerID == myId)
                        {
                            mServerID = msg.m_infoEx.m_serverID;
                        }
                        // These stat updates pass updateHead as false, unlike the roster changes,
                        // which refresh heads.
                        UpdateTeamFasterPanel(myTeamInfo, false);
                        if(OnTeamInfoChanged != null)
                        {
                            OnTeamInfoChanged(myTeamInfo.m_infos);
                        }
                        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
                        if(panel)
                        {
                            panel.UpdatePlayers(false);
                        }
                        break;
                    }
                }
            }
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_NewMemberJoin msg)
    {
        if(msg == null)
        {
            return;
        }
        if(msg.m_info == null)
        {
            return;
        }
        // The new row is appended only when a team with a member list is held, otherwise it is
        // dropped. mServerID is still taken below if the row is the local player's.
        if(myTeamInfo != null)
        {
            if(myTeamInfo.m_infos != null)
            {
                myTeamInfo.m_infos.Add(msg.m_info);
            }
        }
        if(msg.m_info.m_playerID == LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
        {
            mServerID = msg.m_info.m_serverID;
        }

        // Appending can put the leader anywhere, so the list is reordered leader-first again.
        if (myTeamInfo != null && myTeamInfo.m_base != null && myTeamInfo.m_infos != null)
        {
            SortTeamInfo(myTeamInfo.m_base.m_leaderID, myTeamInfo.m_infos);
        }
        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        if(panel)
        {
            panel.UpdatePlayers(true);
            panel.SetMatchState();
        }
        UpdateTeamFasterPanel(myTeamInfo, true);
		HUDManager.GetInstance.TriggerRefrashHUDType();
    }

    private void OnNetMessage(Network.Messages.GS2U_TeamLeaderStartCopymap msg)
    {
        // The quick-start panel opens only when the held team has at least two members.
        if (myTeamInfo != null && myTeamInfo.m_infos != null && myTeamInfo.m_infos.Count > 1)
        {
            NewTeamQuickStartPanel.Open();
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_ReceiveNotice msg)
    {
        if(msg == null)
        {
            return;
        }
        // Only the leader sees notices, and only while no notice panel is already open; a notice
        // arriving during that time is not shown.
        if(!IsLeader())
        {
            return;
        }
        NoticeLeaderPanel panel = UIManager.Instance.FindUISceneByType<NoticeLeaderPanel>(false);
        if(panel == null)
        {
            NoticeLeaderPanel.Open(msg);
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_QueryTeamListThisLineAck msg)
    {
        if(msg == null)
        {
            return;
        }
        NewTeamHallPanel panel = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(false);
        // Nearby teams are shown only in an open hall; otherwise the reply is ignored.
        if (panel != null)
        {
            panel.OpenNearbyPanel(msg.m_teamSnapshot);
        }
    }

    /// <summary>
    /// Every team operation goes through this single message. The other two overloads cast their
    /// type to byte, so a uint above 255 keeps only its low 8 bits, and 256 becomes 0.
    /// </summary>
    public void RequestTeamOp(byte type, ulong id, ulong paraml = 0)
    {
        Network.Messages.U2GS_TeamOp teamMsg = new Network.Messages.U2GS_TeamOp();
        teamMsg.m_operateType = type;
        teamMsg.m_operatedID = id;
        teamMsg.m_param1 = paraml;
        Network.Networker.Instance.SendMessage(teamMsg);
    }
    public void RequestTeamOp(TEAM_OP_C2S type, ulong id = 0, ulong paraml = 0) { RequestTeamOp((byte)type, id, paraml); }
    public void RequestTeamOp(uint type, ulong id = 0, ulong paraml = 0) { RequestTeamOp((byte)type, id, paraml); }

    /// <summary>
    /// The list object is attached to the message as it is. The reply comes back through the
    /// QueryTeamListAck handler.
    /// </summary>
    public void RequestQueryTeamList(List<int> m_mapIDList)
    {
        Network.Messages.U2GS_QueryTeamList teamMsg = new Network.Messages.U2GS_QueryTeamList();
        teamMsg.m_mapIDList = m_mapIDList;
        Network.Networker.Instance.SendMessage(teamMsg);
    }

    /// <summary>
    /// No result is returned here; the outcome arrives through the QuickTeamMatchAck handler.
    /// </summary>
    public void RequestQuickTeamMatch(List<ushort> m_mapIDList)
    {
        Network.Messages.U2GS_QuickTeamMatch msg = new Network.Messages.U2GS_QuickTeamMatch();
        msg.m_mapList = m_mapIDList;
        Network.Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// m_isAgree is forwarded to the server unchanged, together with the inviter's id.
    /// </summary>
    public void ReqeustAccetpInvite(byte m_isAgree, ulong m_inviterPlayerID)
    {
        Network.Messages.U2GS_AckInviteJoinTeam teamMsg = new Network.Messages.U2GS_AckInviteJoinTeam();
        teamMsg.m_isAgree = m_isAgree;
        teamMsg.m_inviterPlayerID = m_inviterPlayerID;
        Network.Networker.Instance.SendMessage(teamMsg);
    }

    /// <summary>
    /// Results come back through QueryRoleListAck and are stored in serchPlayers under the same
    /// type.
    /// </summary>
    public void RequestRoleList(int type)
    {
        Network.Messages.U2GS_QueryRoleList msg = new Network.Messages.U2GS_QueryRoleList();
        msg.m_queryType = type;
        Network.Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// Sends a message with no fields set, and stores nothing locally.
    /// </summary>
    public void NoticeLeader()
    {
        Network.Messages.U2GS_NoticeLeader msg = new Network.Messages.U2GS_NoticeLeader();
        Network.Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// Matches a daily type against each listed value in turn and returns its cached label. Any
    /// type that is not listed falls back to the drama label. Example: DailyType_Copy2 returns the
    /// slimeSecret text.
    /// </summary>
    public string CopyTypeStr(int copyType)
    {
        if (copyType == (int)DailyType.DailyType_Copy1)
        {
            return copyHero;
        }
        else if (copyType == (int)DailyType.DailyType_Copy4)
        {
            return copyChallenge;
        }
        else if(copyType == (int)DailyType.DailyType_Activity)
        {
            return leisureActivities;
        }
        else if(copyType == (int)DailyType.DailyType_Arena)
        {
            return competitiveActivities;
        }
        else if(copyType == (int)DailyType.DailyType_GodCopy)
        {
            return copyGod;
        }
        else if(copyType == (int)DailyType.DailyType_Defence)
        {
            return copyDefence;
        }
        else if(copyType == (int)DailyType.DailyType_Copy2)
        {
            return slimeSecret;
        }
        else if(copyType == (int)DailyType.DailyType_Date)
        {
            return date;
        }
        else
        {
            return copyDrama;
        }
    }

    /// <summary>
    /// Returns the name of the member whose id equals the leader id. When no member matches or the
    /// member list is null, it returns the empty initial value. team.m_base must not be null.
    /// </summary>
    public string GetLeaderName(Network.Messages.TeamSnapshot team)
    {
        string leaderName = "";
        if(team.m_members != null)
        {
            for (int i = 0; i < team.m_members.Count; i++)
            {
                if(team.m_members[i].m_playerID == team.m_base.m_leaderID)
                {
                    leaderName = team.m_members[i].m_playerName;
                    break;
                }
            }
        }
        return leaderName;
    }

    /// <summary>
    /// Swaps the leader's row into index 0 in place; the other rows do not keep their order.
    /// Example: with leader 7, [3, 5, 7] swaps index 2 with index 0, giving [7, 5, 3]. An empty
    /// list, or one without the leader, is left unchanged, and the list itself must not be null.
    /// </summary>
    public void SortTeamInfo(ulong leaderID, List<Network.Messages.TeamMemberInfo> infos)
    {
        for (int i = 0; i < infos.Count; i++)
        {
            if(infos[i].m_playerID == leaderID)
            {
                Network.Messages.TeamMemberInfo leaderInfo = infos[i];
                infos[i] = infos[0];
                infos[0] = leaderInfo;
            }
        }
    }

    /// <summary>
    /// Performs the same leader-first swap as SortTeamInfo, for the member snapshots of a hall
    /// team.
    /// </summary>
    public void SortHallTeamInfo(ulong leaderID, List<Network.Messages.TeamMemberSnapshot> infos)
    {
        for (int i = 0; i < infos.Count; i++)
        {
            if (infos[i].m_playerID == leaderID)
            {
                Network.Messages.TeamMemberSnapshot leaderInfo = infos[i];
                infos[i] = infos[0];
                infos[0] = leaderInfo;
            }
        }
    }

    /// <summary>
    /// Compares the second argument to the first, giving descending time so the newest invite sorts
    /// first.
    /// </summary>
    public int SortInviteByTime(InviteInfo i_1, InviteInfo i_2)
    {
        return i_2.time.CompareTo(i_1.time);
    }

    /// <summary>
    /// True only when a team with a base is held and its leader id equals the local role id.
    /// </summary>
    public bool IsLeader()
    {
        if (myTeamInfo == null || myTeamInfo.m_base == null)
        {
            return false;
        }
        else
	    {
            if (myTeamInfo.m_base.m_leaderID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
            {
                return true;
            }
	    }
        return false;
    }

    /// <summary>
    /// Hands the same snapshot, which may be null, to each of the three progress panels that is
    /// open; closed panels are skipped.
    /// </summary>
    private void UpdateTeamFasterPanel(GS2U_MyTeamInfo msg, bool updateHead = true)
    {
        TeamFasterPanel fasterPanel = UIManager.Instance.FindUISceneByType<TeamFasterPanel>(false);
        if (fasterPanel)
        {
            fasterPanel.SetTeamMember(msg, updateHead);
        }

        CopyProcessPanel copyProcess = UIManager.Instance.FindUISceneByType<CopyProcessPanel>(false);
        if (copyProcess)
        {
            copyProcess.SetTeamMember(msg, updateHead);
        }

        ActivityProcessPanel activityProcess = UIManager.Instance.FindUISceneByType<ActivityProcessPanel>(false);
        if(activityProcess)
        {
            activityProcess.SetTeamMember(msg, updateHead);
        }
    }

    /// <summary>
    /// Compares the value against both the player id and the member code, so a caller may pass
    /// either one.
    /// </summary>
    public bool IsTeamMember(ulong idORcode)
    {
        if(myTeamInfo != null)
        {
            if(myTeamInfo.m_infos != null)
            {
                for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
                {
                    if(myTeamInfo.m_infos[i].m_playerID == idORcode || myTeamInfo.m_infos[i].m_code == idORcode)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 队伍是否存在指定id的队员,并且是否在同一地图同一房间
    /// </summary>
    public bool IsInSameMap(ulong id)
    {
        // The local player always counts as being in the same map, even when no team is held.
        if(id == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
        {
            return true;
        }
        TeamMemberInfo myInfo = GetMemberInfo(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
        TeamMemberInfo targetInfo = GetMemberInfo(id);
        // Both players must be in the held roster, and both map id and map instance id must match.
        // The same map in another instance returns false.
        if(myInfo != null && targetInfo != null)
        {
            if(myInfo.m_mapID == targetInfo.m_mapID && myInfo.m_mapInstanceID == targetInfo.m_mapInstanceID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A linear search that returns the live row, so changing the returned object changes
    /// myTeamInfo.
    /// </summary>
    public Network.Messages.TeamMemberInfo GetMemberInfo(ulong id)
    {
        if (myTeamInfo != null)
        {
            if (myTeamInfo.m_infos != null)
            {
                for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
                {
                    if (myTeamInfo.m_infos[i].m_playerID == id)
                    {
                        return myTeamInfo.m_infos[i];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 副本-》组队弹窗
    /// </summary>
    public void AskLeaveTeamToCopy(ulong mapID)
    {
        // The confirm button sends the leave-team-to-copy operation with the map id as the
        // operated id; the cancel button has no delegate.
        ButtonInformation button1 = new ButtonInformation();
        ButtonInformation button2 = new ButtonInformation();
        button1.buttonName = TextManager.Instance.GetText(TextDef.C_4);
        button2.buttonName = TextManager.Instance.GetTextCancel();

        button1.buttonDelegate = (GameObject o) =>
        {
            RequestTeamOp((byte)TEAM_OP.TEAM_OP_LEAVE_TEAM_TO_COPY, mapID);
        };
        string message = TextManager.GetText_S(TextDef.team_string_09);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message, button1, button2, 0, MsgPriority.Low, true, true);
    }

    /// <summary>
    /// 系统推荐 -》 前往组队广场
    /// </summary>
    public void ToTeam(int mapID)
    {
        // With no team, this opens the hall filtered to mapID. A leader opens the team panel on
        // mapID, while a member opens it with default arguments and mapID is ignored.
        if (myTeamInfo == null)
        {
            NewTeamHallPanel.Open(mapID);
        }
        else
        {
            //自己是队长
            if (myTeamInfo.m_base.m_leaderID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
            {
                NewTeamPanel.Open(true, mapID);
            }
            else//队员
            {
                NewTeamPanel.Open();
            }
        }
    }

    /// <summary>
    /// 取得系统推荐中的第一个副本
    /// </summary>
    public int GetFirstCopy()
    {
        // Candidates are daily entries whose config exists, whose level is below 1000, and whose
        // team map exists with a nonzero teamtype. btnType 0 goes to the PVE list and any other
        // value goes to PVP.
        List<CfgDailyInterface> dailysPVE = new List<CfgDailyInterface>();
        List<CfgDailyInterface> dailysPVP = new List<CfgDailyInterface>();
        List<DailyInfo> dailys = Singleton<DailyManager>.Instance.m_dailyInfo;
        for (int i = 0; i < dailys.Count; i++)
        {
            var cfgDaily = CfgDailyInterface.Get((int)dailys[i].type);

            if (cfgDaily == null || cfgDaily.level >= 1000)
            {
                continue;
            }

            int mapIDForTeam = Singleton<DailyManager>.Instance.GetMapIdByTypeForTeam(dailys[i].type);
            Cfgmapsetting mapInfo = Cfgmapsetting.Get(mapIDForTeam);
            if (mapInfo == null)
            {
                continue;
            }

            if (mapInfo.teamtype == 0)
            {
                continue;
            }

            if (dailys[i].btnType == 0)
            {
                dailysPVE.Add(cfgDaily);
            }
            else
            {
                dailysPVP.Add(cfgDaily);
            }
        }

        // Sorting by ascending level puts the lowest-level entry at index 0. Example: PVE levels
        // [30, 10] sort to [10, 30], and the team map of the level 10 entry is returned. PVP is
        // used only when no PVE entry qualified.
        dailysPVE.Sort(SortDaily);
        dailysPVP.Sort(SortDaily);

        if(dailysPVE.Count > 0)
        {
            return Singleton<DailyManager>.Instance.GetMapIdByTypeForTeam((DailyType)dailysPVE[0].id);
        }
        else if(dailysPVP.Count > 0)
        {
            return Singleton<DailyManager>.Instance.GetMapIdByTypeForTeam((DailyType)dailysPVP[0].id);
        }
        else
        {
            // As a fallback, scans difficulty groups 0, 6 and 9 in that order, each in dictionary
            // enumeration order, and returns the first map with a nonzero teamtype. If none is
            // found, it returns 0.
            int[] hardTypes = { 0, 6, 9 };
            foreach (var type in hardTypes)
            {
                Dictionary<int, List<Database.Copy.CopyData>> difficult = Database.Copy.difficultys(type);
                foreach (var item in difficult)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (item.Value[i].m_map.teamtype != 0)
                        {
                            return item.Value[i].m_map.id;
                        }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Orders by ascending level, for use with List.Sort.
    /// </summary>
    private int SortDaily(CfgDailyInterface daily1, CfgDailyInterface daily2)
    {
        return daily1.level.CompareTo(daily2.level);
    }

    /// <summary>
    /// 人物升级时判断申请组队副本并弹窗
    /// </summary>
    public void LevelCopy()
    {
        ButtonInformation button1 = new ButtonInformation();
        ButtonInformation button2 = new ButtonInformation();
        button1.buttonName = TextManager.Instance.GetText(TextDef.C_4);
        button2.buttonName = TextManager.Instance.GetTextCancel();

        // The confirm button hides m_wakeTemp on the skill control when present, then sends a
        // leave-copy request with the Exit_Discond type. The cancel button makes the revival panel
        // active again.
        button1.buttonDelegate = (GameObject o) =>
        {
            MainPanel mainPanel = Singleton<SinglePanelMgr>.Instance.TryGetMainPanel();
            if (mainPanel != null && mainPanel.m_controlSkill != null)
            {
                mainPanel.m_controlSkill.m_wakeTemp.SetActive(false);
            }
            
            Network.Messages.U2GS_LeaveCopyMap leavemsg = new Network.Messages.U2GS_LeaveCopyMap();
            leavemsg.m_type = (byte) CommonDefineManager.ExitCopyType.Exit_Discond;
            Network.Networker.Instance.SendMessage(leavemsg);
        };
        button2.buttonFunc = () => { RevivalPanel.SetPanelActive(true); };

        string noticeString = TextManager.GetText_S(TextDef.team_string_10);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, noticeString, button1, button2, 0, MsgPriority.Low, true, true);
    }

    /// <summary>
    /// 判断玩家是否为队伍内助战
    /// </summary>
    public bool IsAssit(ulong id, ushort mapID)
    {
        // True only when the player is in the roster and that row's assist map id equals mapID.
        if(myTeamInfo == null)
        {
            return false;
        }
        if(myTeamInfo.m_infos == null)
        {
            return false;
        }
        for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
        {
            if(myTeamInfo.m_infos[i].m_playerID == id && mapID == myTeamInfo.m_infos[i].m_assistMapID)
            {
                return true;
            }
        }
        return false;
    }

    //初始化副本数据
    public void InitDailyData(out List<CfgDailyInterface> dailysPVE, out List<CfgDailyInterface> dailysPVP, out List<CfgDailyInterface> dailysGod, out List<CfgDailyInterface> dailysDefence, out List<CfgDailyInterface> dailySlime)
    {
        // New lists are created on every call, so each caller gets its own results.
        List<CfgDailyInterface> dailysPVE_ = new List<CfgDailyInterface>();
        List<CfgDailyInterface> dailysPVP_ = new List<CfgDailyInterface>();
        List<CfgDailyInterface> dailysGod_ = new List<CfgDailyInterface>();
        List<CfgDailyInterface> dailysDefence_ = new List<CfgDailyInterface>();
        List<CfgDailyInterface> dailysSlime_ = new List<CfgDailyInterface>();
        List<DailyInfo> dailys = Singleton<DailyManager>.Instance.m_dailyInfo;
        for (int i = 0; i < dailys.Count; i++)
        {
            var cfgDaily = CfgDailyInterface.Get((int)dailys[i].type);

            if (cfgDaily == null || cfgDaily.level >= 1000)
            {
                continue;
            }

            int mapIDForTeam = Singleton<DailyManager>.Instance.GetMapIdByTypeForTeam(dailys[i].type);
            Cfgmapsetting mapInfo = Cfgmapsetting.Get(mapIDForTeam);
            if (mapInfo == null)
            {
                continue;
            }
            if (mapInfo.teamtype == 0)
            {
                continue;
            }
            // The first matching rule wins. Type 1 with subtype 1 goes to god, type 1 with subtype
            // 1013 goes to slime, and subtype 1008 with any type goes to defence; other maps are
            // dropped. The filtering above matches GetFirstCopy.
            if(mapInfo.type == 1 && mapInfo.subtype == 1)
            {
                dailysGod_.Add(cfgDaily);
            }
            else if (mapInfo.type == 1 && mapInfo.subtype == 1013)
            {
                dailysSlime_.Add(cfgDaily);
            }
            else if (mapInfo.subtype == 1008)
            {
                dailysDefence_.Add(cfgDaily);
            }
        }
        // Each bucket is sorted by ascending level before being handed out.
        dailysGod_.Sort(SortDaily);
        dailysDefence_.Sort(SortDaily);

        dailysPVE_.Sort(SortDaily);
        dailysPVP_.Sort(SortDaily);

        dailysSlime_.Sort(SortDaily);

        dailysPVE = dailysPVE_;
        dailysPVP = dailysPVP_;
        dailysGod = dailysGod_;
        dailysDefence = dailysDefence_;
        dailySlime = dailysSlime_;
    }
}
