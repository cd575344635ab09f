/*
 * Runs the team screen: it lists the current team's members, friends, nearby players and nearby
 * teams, and turns clicks into invite, apply, give-leader, kick and leave requests sent through
 * TeamManager. Open finds or creates the scene and calls OnOpened. OnOpened subscribes to
 * TeamManager's change events and to portrait downloads, asks the server for fresh data, and
 * builds the friend and member lists. Each list refresh destroys the grid's rows and instantiates
 * new ones from a prefab. Every row is recorded in m_teamList so that a later portrait download
 * can update it. AfterTeamMemberChanged keeps m_members in step with the two popup lists so that a
 * popup index maps to a player id, and OnUpdate re-evaluates every invite button each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;
using Network.Packets;
using Locale;
using PelnoTra;
using Friends;
using Cherry;
using JsonFx.Json;

public class TeamPanel : UIScene
{
    private const int KMaxMemberNumber = 3;
    /// <summary>
    /// Popup that lists non-leader member names for handing over leadership; an option's index is
    /// the index into m_members.
    /// </summary>
    protected PopupList m_giveTeamOptions;
    /// <summary>
    /// Popup that lists non-leader member names for kicking, indexed the same way as
    /// m_giveTeamOptions.
    /// </summary>
    protected PopupList m_RemoveOptions;
    /// <summary>
    /// Time.time of the last accepted friend-page refresh, used by the two-second throttle in
    /// OnClickPageFriend.
    /// </summary>
    protected float m_lastRequestFriendTime;
    protected float m_lastRequestNearbyTime;
    protected float m_lastRequestNrTeamTime;
    /// <summary>
    /// Local copy of whether others may invite this player; the refuse toggle shows its negation
    /// and OnInviteStateChanged flips it.
    /// </summary>
    protected bool m_isAllowInvite = true;
    /// <summary>
    /// Ids of the non-leader members in team order, filled only while the local player leads;
    /// AfterTeamMemberChanged writes it together with the popup options.
    /// </summary>
    protected List<ulong> m_members = new List<ulong>();
    /// <summary>
    /// Extra option labels passed to MutualPanel; it is cleared and refilled on each member click.
    /// </summary>
    protected List<string> m_optEx = new List<string>();
    /// <summary>
    /// Pairs each row in any of the four lists with the player id whose portrait it shows (the
    /// leader's id for a team row), so OnPicDownloadHandler can find the rows.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> m_teamList = new List<NewFriendChatPanel.ChatInfoTrans>();

    #region UI framework

    /// <summary>
    /// 打开并返回组队面板
    /// </summary>
    public static TeamPanel Open()
    {
        // An existing instance is reactivated instead of opening a second copy of the scene.
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null == panel)
        {
            panel = UIManager.Instance.OpenScene<TeamPanel>("UI/Panel/Team/TeamPanel", true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }

        // OnOpened runs on both paths, so every Open re-requests server data and rebuilds the
        // member list.
        panel.OnOpened();

        return panel;
    }

    /// <summary>
    /// 关闭组队面板
    /// </summary>
    public static void Close()
    {
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null != panel)
        {
            // OnClosed asks UIManager to close the scene; nothing happens when no TeamPanel is
            // found.
            panel.OnClosed();
        }
    }

    protected override void OnUIResLoaded()
    {
        // Seeds the local flag from the manager so the toggle and later flips start from the
        // server's state.
        m_isAllowInvite = TeamManager.Instance.IsAllowedBeInvite();
        //关闭按钮
        GameObject close = rootTransform.FindChild("Anchor/Close").gameObject;
        if (null != close)
        {
            EventDelegate.Add(close.GetComponent<UIButton>().onClick, OnClosed);
        }

        //拒绝组队复选框
        GameObject onlyReplyFriend = rootTransform.FindChild("Anchor/refuseToggle").gameObject;
        if (onlyReplyFriend)
        {
            UIToggle OnlyReplyFriendToggle = onlyReplyFriend.transform.GetComponent<UIToggle>();
            if (OnlyReplyFriendToggle)
            {
                // The toggle means "refuse invites", so it is checked when invites are not
                // allowed.
                OnlyReplyFriendToggle.value = !m_isAllowInvite;
            }
            // The click handler flips m_isAllowInvite instead of reading the toggle, so the two
            // stay in step only because both start from the same value.
            EventDelegate.Add(onlyReplyFriend.GetComponent<UIButton>().onClick, OnInviteStateChanged);
        }

        //转让组长popup-list
        Transform change = rootTransform.FindChild("Anchor/GiveTeam");
        if (null != change)
        {
            m_giveTeamOptions = change.GetComponent<PopupList>();
            m_giveTeamOptions.changed += OnGiveTeamTo;
            // Hidden until AfterTeamMemberChanged decides whether the local player leads the team.
            m_giveTeamOptions.gameObject.SetActive(false);
        }

        //踢出队伍popup-list
        Transform remove = rootTransform.FindChild("Anchor/remove");
        if (null != remove)
        {
            m_RemoveOptions = remove.GetComponent<PopupList>();
            m_RemoveOptions.changed += OnRemoveMember;
            m_RemoveOptions.gameObject.SetActive(false);
        }

        //离开组队按钮
        Transform outTeamButton = rootTransform.FindChild("Anchor/leave");
        if (outTeamButton)
        {
            // OnTeamMemberChanged shows this again on a full rebuild whenever team data exists.
            outTeamButton.gameObject.SetActive(false);
        }

        //好友-页面 
        Transform teamClick = rootTransform.FindChild("Anchor/Toggle_friend");
        if (null != teamClick)
        {
            // The friend tab rebuilds from locally cached friend data, while the two tabs below
            // ask the server and get their rows back through TeamManager events.
            EventDelegate.Add(teamClick.GetComponent<UIButton>().onClick, OnClickPageFriend);
        }
        //邻近玩家－页面 
        teamClick = rootTransform.FindChild("Anchor/Toggle_player");
        if (null != teamClick)
        {
            EventDelegate.Add(teamClick.GetComponent<UIButton>().onClick, OnClickPageNearby);
        }
        //邻近队伍－页面 
        teamClick = rootTransform.FindChild("Anchor/Toggle_team");
        if (null != teamClick)
        {
            EventDelegate.Add(teamClick.GetComponent<UIButton>().onClick, OnClickPageNearbyTeam);
        }
    }

    protected void OnOpened()
    {
        TeamManager.Instance.m_onNearbyPlayerChanged += this.OnNearbyPlayerChanged;
        TeamManager.Instance.m_onTeamMemberChanged += this.OnTeamMemberChanged;
        TeamManager.Instance.m_onNearbyTeamChanged += this.OnNearbyTeamChanged;
        RoleHeadPicManager.Instance.onPicDownload += OnPicDownloadHandler;
        // Replies arrive later through m_onNearbyPlayerChanged and m_onNearbyTeamChanged, which
        // were subscribed just above.
        TeamManager.Instance.Send_RequestNearbyPlayer();
        TeamManager.Instance.Send_RequestNearbyTeam();
        TeamManager.Instance.Send_RequestTeammateForce();
        // This runs before the timestamps are reset, so the friend list is rebuilt only if more
        // than two seconds passed since the stored time. For example, with a stored 0 and
        // Time.time 10 the list is rebuilt.
        OnClickPageFriend();
        // Restarts the two-second throttle for all three tabs from the moment of opening.
        m_lastRequestFriendTime = Time.time;
        m_lastRequestNearbyTime = Time.time;
        m_lastRequestNrTeamTime = Time.time;
        // Passing 0 as whoChanged forces a full rebuild from the current team info. If there is no
        // team, the grid is left empty and the leave button is hidden.
        OnTeamMemberChanged(TeamManager.Instance.m_teamInfo, 0);
    }

    protected void OnClosed()
    {
        UIManager.Instance.CloseScene(this);
    }

    protected override void OnPreDestroy()
    {
        // The singletons are checked first so that teardown does not dereference a manager that no
        // longer exists.
        if (null != TeamManager.Instance)
        {
            TeamManager.Instance.m_onNearbyPlayerChanged -= this.OnNearbyPlayerChanged;
            TeamManager.Instance.m_onTeamMemberChanged -= this.OnTeamMemberChanged;
            TeamManager.Instance.m_onNearbyTeamChanged -= this.OnNearbyTeamChanged;
        }
        if (null != RoleHeadPicManager.Instance)
        {
            RoleHeadPicManager.Instance.onPicDownload -= OnPicDownloadHandler;
        }
    }


    #endregion

    /// <summary>
    /// 转交队长
    /// </summary>
    protected void OnGiveTeamTo(int idx, GameObject go)
    {
        // The popup's index works as an index into m_members because AfterTeamMemberChanged fills
        // both from the same loop in the same order.
        if (idx >= 0 && idx < m_members.Count)
        {
            ButtonInformation button_ok = new ButtonInformation();
            ButtonInformation button_cancel = new ButtonInformation();
            button_ok.buttonName = TextManager.Instance.GetTextConfirm();
            button_cancel.buttonName = TextManager.Instance.GetTextCancel();

            button_ok.buttonFunc = () =>
            {
                // The id is read from m_members only when the player confirms, using whatever id
                // is at idx at that moment.
                TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_AwardLeader, m_members[idx]);
            };

            // The member's name is looked up in the team info and put into the localized
            // confirmation text.
            string content = string.Format(TextManager.GetText_S(TextDef.team_Give_leader_Affirm), TeamManager.Instance.m_teamInfo.GetMember(m_members[idx]).m_playerName);

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, button_ok, button_cancel, 0);
        }
    }

    /// <summary>
    /// 踢出队伍
    /// </summary>
    protected void OnRemoveMember(int idx, GameObject go)
    {
        // Kick counterpart of OnGiveTeamTo, with the same index mapping between the popup and
        // m_members.
        if (idx >= 0 && idx < m_members.Count)
        {
            ButtonInformation button_ok = new ButtonInformation();
            ButtonInformation button_cancel = new ButtonInformation();
            button_ok.buttonName = TextManager.Instance.GetTextConfirm();
            button_cancel.buttonName = TextManager.Instance.GetTextCancel();

            button_ok.buttonFunc = () =>
            {
                TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_RemoveMember, m_members[idx]);
            };

            string content = string.Format(TextManager.GetText_S(TextDef.team_kick_Affirm), TeamManager.Instance.m_teamInfo.GetMember(m_members[idx]).m_playerName);

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, button_ok, button_cancel, 0);
        }
    }

    /// <summary>
    /// Rebuilds the nearby-player grid from a server reply. A null or empty reply returns early, so
    /// the rows already shown stay in place.
    /// </summary>
    protected void OnNearbyPlayerChanged(GS2U_NearbyPlayer_Ack data)
    {
        // Proceeds only while a TeamPanel scene is registered with UIManager.
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null == panel || data == null || data.m_list == null || data.m_list.Count == 0)
        {
            return;
        }

        Transform listGrid = rootTransform.FindChild("Anchor/nearbyplayerPanel/Grid");
        if (null != listGrid)
        {
            foreach (Transform item in listGrid)
            {
                // Unity destroys these at the end of the frame, so they still exist as children
                // while the new rows are added.
                GameObject.Destroy(item.gameObject);
            }

            if (null != data)
            {
                // Nearby players reuse the friend-row prefab, so AddNearbyFriendToList fills the
                // same child paths.
                GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Team/friendList");
                for (int i = 0; i < data.m_list.Count; i++)
                {
                    AddNearbyFriendToList(listGrid, prefab, data.m_list[i]);
                }
            }

            UIGrid ctrl = listGrid.GetComponent<UIGrid>();
            if (null != ctrl)
            {
                // Sets the NGUI flag so the grid lays itself out on its next update, after the
                // destroyed rows are gone.
                ctrl.repositionNow = true;
            }

            UIScrollView view = listGrid.parent.GetComponent<UIScrollView>();
            if (null != view)
            {
                // The scroll view sits on the grid's parent and is reset so the refreshed list
                // starts at its top.
                view.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Rebuilds the nearby-team grid. Unlike the nearby-player list, a null reply or a null list
    /// still clears the grid and leaves it empty.
    /// </summary>
    protected void OnNearbyTeamChanged(GS2U_NearTeamInfo data)
    {
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null == panel)
        {
            return;
        }

        Transform listGrid = rootTransform.FindChild("Anchor/nearbyTeamPanel/Grid");
        if (null != listGrid)
        {
            foreach (Transform item in listGrid)
            {
                GameObject.Destroy(item.gameObject);
            }

            if (null != data && null != data.m_teamInfoList)
            {
                // Each team row gets its apply button and leader details from AddNearbyTeamToList.
                GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Team/nearbyteamList");
                for (int i = 0; i < data.m_teamInfoList.Count; i++)
                {
                    AddNearbyTeamToList(listGrid, prefab, data.m_teamInfoList[i]);
                }
            }

            UIGrid ctrl = listGrid.GetComponent<UIGrid>();
            if (null != ctrl)
            {
                ctrl.repositionNow = true;
            }

            UIScrollView view = listGrid.parent.GetComponent<UIScrollView>();
            if (null != view)
            {
                view.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Applies a downloaded portrait to every tracked row with that id. The same player can appear
    /// in several lists. When there is no picture, the class icon sprite is shown instead. Rows
    /// that a list refresh destroyed are dropped first.
    /// </summary>
    private void OnPicDownloadHandler(ulong id)
    {
        m_teamList.RemoveAll(row => row.trans == null);
        if (m_teamList.Count > 0)
        {
            for (int i = 0; i < m_teamList.Count; i++)
            {
                if (id == m_teamList[i].sendId)
                {
                    Texture2D head = RoleHeadPicManager.Instance.GetRoleHeadPic(m_teamList[i].sendId);
                    UITexture headPic = m_teamList[i].trans.FindChild("background/Texture").GetComponent<UITexture>();
                    GameObject HeadIcon = m_teamList[i].trans.FindChild("background/roleHead").gameObject;

                    if (head != null && headPic != null)
                    {
                        HeadIcon.SetActive(false);
                        headPic.gameObject.SetActive(true);
                        headPic.mainTexture = head;
                    }
                    else
                    {
                        HeadIcon.SetActive(true);
                        headPic.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the member grid. A whoChanged of 0 means a full rebuild, and any other value
    /// refreshes only that player's row. AfterTeamMemberChanged then runs in both cases to resync
    /// the popups.
    /// </summary>
    protected void OnTeamMemberChanged(TeamManager.TeamInfo data, ulong whoChanged)
    {
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null == panel)
        {
            return;
        }

        Transform listGrid = rootTransform.FindChild("Anchor/Members/Grid");
        if (null != listGrid)
        {
            if (0 == whoChanged)
            {
                Transform leaveTransform = rootTransform.FindChild("Anchor/leave");
                if (leaveTransform)
                {
                    // The leave button is shown only when there is team data.
                    leaveTransform.gameObject.SetActive(data != null);
                    UIEventListener eventListener = UIEventListener.Get(leaveTransform.gameObject);
                    eventListener.onClick = OnLeaveTeamClick;
                    eventListener.parameter = (ulong)(data != null ? data.m_leaderID : 0);
                }

                foreach (Transform item in listGrid)
                {
                    // The rows are deactivated at once because Destroy completes only at the end
                    // of the frame, and the immediate Reposition below would otherwise still lay
                    // them out.
                    item.gameObject.SetActive(false);
                    GameObject.Destroy(item.gameObject);
                }

                GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Team/teamList");
                // The leader always takes slot 0 and the others are numbered from 1 in list order.
                // For example, members [A, L, B] with L as leader give A=1, L=0 and B=2.
                int idx = 1;
                if (data != null)
                {
                    for (int i = 0; i < data.m_members.Count; i++)
                    {
                        // Null entries in the member list are skipped and consume no slot number.
                        if (data.m_members[i] != null)
                        {
                            bool bLeader = data.m_members[i].m_playerID == data.m_leaderID;
                            int memberIdx = (bLeader) ? 0 : idx++;
                            AddTeamMemberToList(listGrid, prefab, data.m_members[i], data.m_leaderID, memberIdx);
                        }
                    }
                }
            }
            else
            {
                // This path refreshes one existing row in place, and it uses data without a null
                // check. A non-zero whoChanged therefore requires a non-null data. Rows are named
                // by slot, so the row is found by the player id its click carries.
                Transform trans = null;
                foreach (Transform item in listGrid)
                {
                    UIEventListener rowListener = item.GetComponent<UIEventListener>();
                    // Rows without a listener are skipped. If several rows carry the same id, the
                    // last one found is used.
                    if (null != rowListener && Convert.ToUInt64(rowListener.parameter) == whoChanged)
                    {
                        trans = item;
                    }
                }
                TeamManager.TeamMember member = data.GetMember(whoChanged);
                if (null != trans && member != null)
                {
                    // The row is updated in place, and no rows are added or removed on this path.
                    SetupMember(trans.gameObject, member, data.m_leaderID);
                }
            }
            UIGrid ctrl = listGrid.GetComponent<UIGrid>();
            if (null != ctrl)
            {
                // The grid is laid out immediately here, unlike the other lists, which set
                // repositionNow.
                ctrl.Reposition();
            }
        }

        // This runs even when the grid is missing, so m_members and the popups still follow the
        // team.
        AfterTeamMemberChanged();
    }

    /// <summary>
    /// Rebuilds the friend grid from FriendsManager's cached list. Here it is called only from
    /// OnClickPageFriend.
    /// </summary>
    protected void OnFriendListChanged()
    {
        TeamPanel panel = UIManager.Instance.FindUISceneByType<TeamPanel>(false);
        if (null == panel)
        {
            return;
        }

        Transform listGrid = rootTransform.FindChild("Anchor/friendPanel/Grid");
        if (null != listGrid)
        {
            foreach (Transform item in listGrid)
            {
                GameObject.Destroy(item.gameObject);
            }
            if (null != FriendsManager.Instance.friendListInfo && null != FriendsManager.Instance.friendListInfo.m_listInfo)
            {
                GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Team/friendList");
                for (int i = 0; i < FriendsManager.Instance.friendListInfo.m_listInfo.Count; i++)
                {
                    // Only entries whose base m_code is greater than zero get a row.
                    if (FriendsManager.Instance.friendListInfo.m_listInfo[i].m_base.m_code > 0)
                    {
                        AddFriendToList(listGrid, prefab, FriendsManager.Instance.friendListInfo.m_listInfo[i]);
                    }
                }
            }

            UIGrid ctrl = listGrid.GetComponent<UIGrid>();
            if (null != ctrl)
            {
                ctrl.repositionNow = true;
            }

            UIScrollView view = listGrid.parent.GetComponent<UIScrollView>();
            if (null != view)
            {
                view.ResetPosition();
            }
        }
    }

    protected void OnInviteStateChanged()
    {
        // The new value is sent straight away, and the server's acknowledgement is not awaited
        // before the flag changes.
        m_isAllowInvite = !m_isAllowInvite;
        TeamManager.Instance.Send_ChangeInviteState(m_isAllowInvite);
    }

    /// <summary>
    /// Builds one friend row from the prefab. The row is parented to the grid, its local transform
    /// is reset and its layer is copied so it renders with the panel.
    /// </summary>
    private void AddFriendToList( Transform parent, GameObject prefab, Friend2InfoFormal info )
    {
        GameObject item = GameObject.Instantiate(prefab);
        if ( info != null && null != item)
        {
            item.transform.parent = parent;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.layer = parent.gameObject.layer;

            Friend2InfoSimple simple = info.m_base.m_simple;
            // The row is named by the numeric player id because SetState in OnUpdate parses
            // item.name with Convert.ToUInt64. Rows in the friend and nearby-player grids must
            // keep numeric names.
            item.name = simple.m_id.ToString();

            //邀请按钮
            Transform btn_invite = item.transform.FindChild( "Button" );
            // A friend already on the team gets no invite handler, and the button is hidden.
            if (!TeamManager.Instance.IsTeamMatePlayerID(info.m_base.m_simple.m_id))
            {
                UIEventListener listener = UIEventListener.Get(btn_invite.gameObject);
                listener.onClick = OnInviteFriend;
                // OnInviteFriend reads this back with a (ulong) unboxing cast, which succeeds only
                // if the stored value is a boxed ulong.
                listener.parameter = simple.m_id;
            }
            else
            {
                btn_invite.gameObject.SetActive(false);
            }

            //头像
            UISprite head = item.transform.FindChild("background/roleHead").GetComponent<UISprite>();
            if (head)
            {
                // Sets the class-based head sprite. OnPicDownloadHandler swaps it for a downloaded
                // portrait when one is available.
                PlayerCareer.SetHeadIcon(simple.m_race, simple.m_sex, simple.m_career, simple.m_head, head);
            }

            //昵称
            UILabel name = item.transform.FindChild("name").GetComponent<UILabel>();
            if (name)
            {
                name.text = simple.m_name;
            }

            //级别.心魄
            UILabel level = item.transform.FindChild("level").GetComponent<UILabel>();
            if (level)
            {
                // The localized prefix and the level are joined with a dot, for example prefix +
                // "." + 35.
                level.text = TextManager.GetText_S(TextDef.A_11) + "." + simple.m_level;
            }

            //职业
            UILabel career = item.transform.FindChild("career").GetComponent<UILabel>();
            if (career)
            {
                career.text = PlayerCareer.GetCareerName(simple.m_career);
            }
            NewFriendChatPanel.ChatInfoTrans m_friendTrans = new NewFriendChatPanel.ChatInfoTrans(simple.m_id, item.transform);
            // Contains relies on how ChatInfoTrans defines equality. Rows destroyed by a list
            // refresh stay in m_teamList until the next portrait update drops them.
            if (!this.m_teamList.Contains(m_friendTrans))
            {
                this.m_teamList.Add(m_friendTrans);
            }
            // Called at once so a portrait already cached by RoleHeadPicManager is shown without
            // waiting for a download event.
            OnPicDownloadHandler(simple.m_id);   
        }
    }

    /// <summary>
    /// Builds one nearby-team row whose button applies to join that team.
    /// </summary>
    private void AddNearbyTeamToList(Transform parent, GameObject prefab, NearTeamInfo info)
    {
        GameObject item = GameObject.Instantiate(prefab);
        if (info != null && null != item)
        {
            item.transform.parent = parent;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.layer = parent.gameObject.layer;

            // Named by leader name. This grid is not scanned by OnUpdate, so the name never has to
            // parse as an id.
            item.name = info.m_leaderName;

            Transform btn_invite = item.transform.FindChild("Button");
            UIEventListener listener = UIEventListener.Get(btn_invite.gameObject);
            listener.onClick = OnApplyInTeam;
            // OnApplyInTeam unboxes this as long before converting to ulong, so it works only if
            // m_teamID is boxed as a long.
            listener.parameter = info.m_teamID;

            //头像
            UISprite head = item.transform.FindChild("background/roleHead").GetComponent<UISprite>();
            if (head)
            {
                PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, head);
            }

            //昵称
            UILabel name = item.transform.FindChild("name").GetComponent<UILabel>();
            if (name)
            {
                name.text = info.m_leaderName;
            }

            //级别.心魄
            UILabel level = item.transform.FindChild("level").GetComponent<UILabel>();
            if (level)
            {
                level.text = TextManager.GetText_S(TextDef.A_11) + "." + info.m_leaderLevel;
            }

            //队员数量
            UILabel teamNum = item.transform.FindChild("teamNum").GetComponent<UILabel>();
            if (teamNum)
            {
                // The member count is shown as plain text with no localized prefix.
                teamNum.text = "" + info.m_numberOfTeam;
            }
            // Tracked by the leader's id, so the team row shows the leader's portrait.
            NewFriendChatPanel.ChatInfoTrans m_friendTrans = new NewFriendChatPanel.ChatInfoTrans(info.m_leaderID, item.transform);
            if (!this.m_teamList.Contains(m_friendTrans))
            {
                this.m_teamList.Add(m_friendTrans);
            }    
            OnPicDownloadHandler(info.m_leaderID);   
        }
    }

    /// <summary>
    /// Builds one nearby-player row, laid out like a friend row, but the team check uses IsTeamMate
    /// instead of IsTeamMatePlayerID.
    /// </summary>
    private void AddNearbyFriendToList(Transform parent, GameObject prefab, NotTeamMemberInfo info)
    {
        GameObject item = GameObject.Instantiate(prefab);
        if (info != null && null != item)
        {
            item.transform.parent = parent;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.layer = parent.gameObject.layer;

            // The numeric id is the row name because OnUpdate's SetState parses it.
            item.name = info.m_id.ToString();

            //邀请按钮
            Transform btn_invite = item.transform.FindChild("Button");
            if (!TeamManager.Instance.IsTeamMate(info.m_id))
            {
                UIEventListener listener = UIEventListener.Get(btn_invite.gameObject);
                listener.onClick = OnInviteFriend;
                // Boxed the same way as a friend row, since both rows share OnInviteFriend.
                listener.parameter = info.m_id;
            }
            else
            {
                btn_invite.gameObject.SetActive(false);
            }

            //头像
            UISprite head = item.transform.FindChild("background/roleHead").GetComponent<UISprite>();
            if (head)
            {
                PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, head);
            }

            //昵称
            UILabel name = item.transform.FindChild("name").GetComponent<UILabel>();
            if (name)
            {
                name.text = info.m_name;
            }

            //级别.心魄
            UILabel level = item.transform.FindChild("level").GetComponent<UILabel>();
            if (level)
            {
                level.text = TextManager.GetText_S(TextDef.A_11) + "." + info.m_level;
            }

            //职业
            UILabel career = item.transform.FindChild("career").GetComponent<UILabel>();
            if (career)
            {
                career.text = PlayerCareer.GetCareerName(info.m_career);
            }
            // A player who is both a friend and nearby gets one entry per row, and
            // OnPicDownloadHandler updates each of them.
            NewFriendChatPanel.ChatInfoTrans m_friendTrans = new NewFriendChatPanel.ChatInfoTrans(info.m_id, item.transform);
            if (!this.m_teamList.Contains(m_friendTrans))
            {
                this.m_teamList.Add(m_friendTrans);
            }   
            OnPicDownloadHandler(info.m_id);   
        }
    }

    /// <summary>
    /// Instantiates a member row and hands it to SetupMember. The new object is returned whether or
    /// not setup ran.
    /// </summary>
    private GameObject AddTeamMemberToList( Transform parent, GameObject prefab, TeamManager.TeamMember info, ulong leaderID, int idx )
    {
        GameObject item = GameObject.Instantiate(prefab);
        if (null != item)
        {
            item.transform.parent = parent;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.layer = parent.gameObject.layer;

            // The row is named by its slot index, not by the player id. A partial refresh finds
            // the row by the player id that SetupMember puts on its click.
            item.name = idx.ToString();

            SetupMember(item, info, leaderID);
        }
        return item;
    }

    /// <summary>
    /// Fills a member row. Name, level, head and force fall back to the local player's stored
    /// properties when info is null. A full rebuild and a single-row refresh both end up here, so a
    /// row always shows current data after either path.
    /// </summary>
    private void SetupMember(GameObject item, TeamManager.TeamMember info, ulong leaderID)
    {
        if (null == item)
        {
            return;
        }

        PelnoTra.RolePropertyComponent localPlayer = PelnoTra.LPersistentData.props;
        // Stays true when info is null, and is otherwise set from comparing the local role id with
        // leaderID.
        bool isLpLeader = true;
        bool isLeader = false;
        PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
        ulong localForce = player.GetForce(true);

        if (info != null)
        {
            ulong id = localPlayer.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            isLpLeader = id == leaderID;
            isLeader = info.m_playerID == leaderID;
            if (info.m_playerID == id)
            {
                // Replaces the local player's own force in the shared TeamMember with the live
                // value from the scene's local player.
                info.m_force = localForce;
            }
        }

        //转交队长
        Transform giveTransform = item.transform.FindChild("giveTeam");
        if (giveTransform)
        {
            // This reduces to hiding the button unless info exists, the local player leads, and
            // this row is not the leader. A leader therefore sees give and kick buttons only on
            // other members' rows.
            if (null == info || !isLpLeader || (isLpLeader && isLeader != false))
            {
                giveTransform.gameObject.SetActive(false);
            }
            else
            {
                UIEventListener eventListener = UIEventListener.Get(giveTransform.gameObject);
                eventListener.onClick = OnGiveLeader;
                eventListener.parameter = info.m_playerID;
            }
        }
        //移除队员
        Transform removeTransform = item.transform.FindChild("remove");
        if (removeTransform)
        {
            // Uses the same visibility rule as the give-leader button above.
            if (null == info || !isLpLeader || (isLpLeader && isLeader != false))
            {
                removeTransform.gameObject.SetActive(false);
            }
            else
            {
                UIEventListener eventListener = UIEventListener.Get(removeTransform.gameObject);
                eventListener.onClick = OnRemoveMember;
                eventListener.parameter = info.m_playerID;
            }
        }
        //昵称
        UILabel name = item.transform.FindChild("name").GetComponent<UILabel>();
        if (name)
        {
            name.text = info != null ? info.m_playerName : localPlayer.GetBaseProp<string>(RolebaseAttribute.Name);
        }

        //级别.心魄
        UILabel level = item.transform.FindChild("level").GetComponent<UILabel>();
        if (level)
        {
            // Same "prefix.level" format as the list rows, taking the level from local properties
            // when info is null.
            level.text = TextManager.GetText_S(TextDef.A_11) + "." + (info != null ? info.m_level.ToString() : localPlayer.GetBaseProp<int>(RolebaseAttribute.Level).ToString());
        }

        //是否队长标记
        UISprite isLeaderLable = item.transform.FindChild("team").GetComponent<UISprite>();
        if (null != isLeaderLable)
        {
            // The sprite shows whether this row belongs to the leader. isLeader is false whenever
            // info is null.
            isLeaderLable.spriteName = isLeader ? "Sign_TeamLeader" : "Sign_TeamMember";
        }

        //头像
        int race = info != null ? info.m_race : localPlayer.GetBaseProp<int>(RolebaseAttribute.Race);
        int sex = info != null ? info.m_sex : localPlayer.GetBaseProp<int>(RolebaseAttribute.Sex);
        int career = info != null ? info.m_career : localPlayer.GetBaseProp<int>(RolebaseAttribute.Career);
        int head = info != null ? info.m_head : localPlayer.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);

        UISprite headSprite = item.transform.FindChild("background/roleHead").GetComponent<UISprite>();
        if (headSprite)
        {
            PlayerCareer.SetHeadIcon(race, sex, career, head, headSprite);
            // Offline members are drawn grey, while the local fallback and online members stay
            // white.
            headSprite.color = (info == null || info.m_isOnline) ? Color.white : Color.gray;
        }

        //战斗力
        UILabel forceLable = item.transform.FindChild("Force").GetComponent<UILabel>();
        if (forceLable)
        {
            // The local player's force is used when info is null. Otherwise the member's m_force
            // is used, which was just refreshed if this row is the local player.
            forceLable.text = (null == info) ? localForce.ToString() : info.m_force.ToString();
        }

        if (info != null)
        {
            UISprite memberSprite = item.transform.GetComponent<UISprite>();
            // Adds a collider sized to the row sprite so the whole row is clickable. The
            // listener's player id is also what OnTeamMemberChanged matches when it refreshes a
            // single row.
            BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>(item);
            collider.size = new Vector3(memberSprite.width, memberSprite.height);
            UIEventListener eventListener = UIEventListener.Get(item);
            eventListener.parameter = info.m_playerID;
            eventListener.onClick = OnClickMember;
        }
        // Every member row is registered for portrait updates under its player id, whichever
        // refresh path created it.
        NewFriendChatPanel.ChatInfoTrans m_friendTrans = new NewFriendChatPanel.ChatInfoTrans(info.m_playerID, item.transform);
        if (!this.m_teamList.Contains(m_friendTrans))
        {
            this.m_teamList.Add(m_friendTrans);
        }
        OnPicDownloadHandler(info.m_playerID);
    }

    /// <summary>
    /// Opens the interaction menu for a member row. The player id is read back from the row
    /// listener's parameter.
    /// </summary>
    private void OnClickMember(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener && TeamManager.Instance.m_teamInfo != null)
        {
            ulong id = Convert.ToUInt64(listener.parameter);
            bool bFriend = FriendsManager.Instance.GetFriendInfo(id) != null;
            TeamManager.TeamMember member = TeamManager.Instance.m_teamInfo.GetMember(id);
            if (null != member)
            {
                m_optEx.Clear();
                // The extra "give leader" option appears only when the local player leads and the
                // clicked member is not the leader. OnMutualOption handles it as TOption.Ex.
                if (TeamManager.Instance.isLpLeader() && id != TeamManager.Instance.m_teamInfo.m_leaderID)
                {
                    m_optEx.Add(TextManager.GetText_S(TextDef.team_give_leader));
                }
                // Bit 1 is set only for non-friends, and 2, 4, 8 and 0x200 are always added. For
                // example, a friend gives 0x20E and a non-friend gives 0x20F.
                uint mutualFlags = (uint)((bFriend) ? 0 : 1);
                mutualFlags |= (uint)2 | (uint)4 | (uint)8 | (uint)0x200;
                MutualPanel mutualPanel = MutualPanel.Open(member.m_playerName, id, member.m_code, mutualFlags, go, m_optEx);
                mutualPanel.onOption = this.OnMutualOption;
            }
        }
    }

    /// <summary>
    /// Handles the menu choice. Ex sends the award-leader request and returns true, mail and chat
    /// close this panel and return false, and any other option just returns false.
    /// </summary>
    private bool OnMutualOption(MutualPanel.TOption opt, ulong id, ulong code, string name, int ex)
    {
        //扩展选项
        if (opt == MutualPanel.TOption.Ex)
        {
            TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_AwardLeader, id);
            return true;
        }
        //发邮件／私聊
        else if (opt == MutualPanel.TOption.SendMail ||
            opt == MutualPanel.TOption.Chat)
        {
            OnClosed();
        }
        return false;
    }

    private void OnClickPageFriend()
    {
        // The difference must exceed two seconds. With a last time of 10, a click at 11.5 is
        // ignored and a click at 12.1 rebuilds the list and stamps 12.1.
        if (Time.time - m_lastRequestFriendTime > 2f)
        {
            m_lastRequestFriendTime = Time.time;
            OnFriendListChanged();
        }
    }

    private void OnClickPageNearby()
    {
        if (Time.time - m_lastRequestNearbyTime > 2f)
        {
            m_lastRequestNearbyTime = Time.time;
            // Only a request is sent here, and the grid is rebuilt when OnNearbyPlayerChanged
            // receives the reply.
            TeamManager.Instance.Send_RequestNearbyPlayer();
        }
    }

    private void OnClickPageNearbyTeam()
    {
        if (Time.time - m_lastRequestNrTeamTime > 2f)
        {
            m_lastRequestNrTeamTime = Time.time;
            // Same throttle as the other tabs, and the result arrives through OnNearbyTeamChanged.
            TeamManager.Instance.Send_RequestNearbyTeam();
        }
    }

    private void OnInviteFriend(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            // This unboxing cast requires the stored parameter to be a boxed ulong, as set by the
            // friend and nearby-player rows.
            ulong id = (ulong)listener.parameter;
            TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_Invite, id);
        }
    }

    private void OnApplyInTeam(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            // This unboxing cast requires the stored parameter to be a boxed long, as set by
            // AddNearbyTeamToList.
            long teamId = (long)listener.parameter;
            TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_ApplyIn, (ulong)teamId);
        }
    }

    /// <summary>
    /// Row-button version of giving leadership. The id is read from the button when clicked, not
    /// from m_members when confirmed.
    /// </summary>
    private void OnGiveLeader(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            ButtonInformation button_ok = new ButtonInformation();
            ButtonInformation button_cancel = new ButtonInformation();
            button_ok.buttonName = TextManager.Instance.GetTextConfirm();
            button_cancel.buttonName = TextManager.Instance.GetTextCancel();

            ulong id = (ulong)listener.parameter;

            button_ok.buttonFunc = () =>
            {
                TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_AwardLeader, id);
            };

            // The name comes from the current team info at click time.
            string content = string.Format(TextManager.GetText_S(TextDef.team_Give_leader_Affirm), TeamManager.Instance.m_teamInfo.GetMember(id).m_playerName);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, button_ok, button_cancel, 0);
        }
    }

    /// <summary>
    /// Row-button version of kicking, with the id captured when the button is clicked.
    /// </summary>
    private void OnRemoveMember(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            ButtonInformation button_ok = new ButtonInformation();
            ButtonInformation button_cancel = new ButtonInformation();
            button_ok.buttonName = TextManager.Instance.GetTextConfirm();
            button_cancel.buttonName = TextManager.Instance.GetTextCancel();

            ulong id = (ulong)listener.parameter;

            button_ok.buttonFunc = () =>
            {
                TeamManager.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_RemoveMember, id);
            };

            string content = string.Format(TextManager.GetText_S(TextDef.team_kick_Affirm), TeamManager.Instance.m_teamInfo.GetMember(id).m_playerName);

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, button_ok, button_cancel, 0);
        }
    }

    /// <summary>
    /// Asks for confirmation and then sends the leave request. The leader id stored on the button
    /// is not used here.
    /// </summary>
    private void OnLeaveTeamClick(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener)
        {
            ButtonInformation button_ok = new ButtonInformation();
            ButtonInformation button_cancel = new ButtonInformation();
            button_ok.buttonName = TextManager.Instance.GetTextConfirm();
            button_cancel.buttonName = TextManager.Instance.GetTextCancel();

            button_ok.buttonFunc = () =>
            {
                TeamManager.Instance.Send_LeaveAwayTeam();
            };

            string content = string.Format(TextManager.GetText_S(TextDef.team_Leave_team_Affirm));

            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, button_ok, button_cancel, 0);
        }
    }

    /// <summary>
    /// Recomputes the non-leader member ids and names, which stay empty unless the local player is
    /// in a team and leads it. The popups are rebuilt only when that set of ids differs from
    /// m_members.
    /// </summary>
    private void AfterTeamMemberChanged()
    {
        bool isLeader = false;
        bool bChanged = false;
        List<string> members = new List<string>();
        List<ulong> memberIds = new List<ulong>();
        if (TeamManager.Instance.isInTeam())
        {
            TeamManager.TeamInfo tm = TeamManager.Instance.m_teamInfo;
            LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
            ulong id = player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            ulong leaderId = tm.m_leaderID;
            isLeader = id == leaderId;
            if (isLeader)
            {
                for (int i = 0; i < tm.m_members.Count; i++)
                {
                    // The leader is left out, so both popups list only members who can be given
                    // leadership or kicked.
                    if (tm.m_members[i].m_playerID != leaderId)
                    {
                        members.Add(tm.m_members[i].m_playerName);
                        memberIds.Add(tm.m_members[i].m_playerID);
                    }
                }
            }
        }
        // A different count means a change. Otherwise both directions are checked for a missing
        // id. For example, [A, B] against [A, C] is found changed at B.
        bChanged = m_members.Count != memberIds.Count;
        // Only membership is compared, so the same ids in a new order leave m_members and the
        // popup options as they were.
        if (!bChanged)
        {
            for (int i = 0; i < m_members.Count; i++)
            {
                if (bChanged = !memberIds.Contains(m_members[i]))
                {
                    break;
                }
            }
        }
        if (!bChanged)
        {
            for (int i = 0; i < memberIds.Count; i++)
            {
                if (bChanged = !m_members.Contains(memberIds[i]))
                {
                    break;
                }
            }
        }
        if (bChanged)
        {
            // m_members and the popup options are filled from the same ordered lists, which keeps
            // popup indexes valid in OnGiveTeamTo and OnRemoveMember.
            m_members.Clear();
            for (int i = 0; i < memberIds.Count; i++)
            {
                m_members.Add(memberIds[i]);
            }
            if (null != m_RemoveOptions)
            {
                // The kick popup is shown only to a leader who has at least one other member. A
                // non-leader gets an empty m_members and a hidden popup.
                m_RemoveOptions.gameObject.SetActive(isLeader && m_members.Count > 0);
            }
            if (isLeader && null != m_RemoveOptions)
            {
                m_RemoveOptions.SetOptions(members);
            }

            if (null != m_giveTeamOptions)
            {
                // The give-leader popup stays hidden, but its options are still refreshed for a
                // leader.
                m_giveTeamOptions.gameObject.SetActive(false);
            }
            if (isLeader && null != m_giveTeamOptions)
            {
                m_giveTeamOptions.SetOptions(members);
            }
        }
    }

    /// <summary>
    /// Enables or greys out a row's invite button. Whether the player can be invited is read from
    /// TeamManager for the id parsed from the row's name.
    /// </summary>
    private void SetState(Transform item)
    {
        if (item)
        {
            bool bCanInvite = TeamManager.Instance.IsInviteAble(Convert.ToUInt64(item.name));
            //邀请按钮
            Transform btn_invite = item.FindChild("Button");
            if (null != btn_invite)
            {
                // Disabling the UIButton stops its click from firing. The colour changes below
                // only make that visible.
                btn_invite.GetComponent<UIButton>().enabled = bCanInvite;
            }
            Transform trans = btn_invite.FindChild("Background");
            UISprite sprite = (null == trans) ? null : trans.GetComponent<UISprite>();
            if (null != sprite)
            {
                sprite.color = (bCanInvite) ? Color.white : Color.gray;
            }
            trans = btn_invite.FindChild("Flag");
            sprite = (null == trans) ? null : trans.GetComponent<UISprite>();
            if (null != sprite)
            {
                sprite.color = (bCanInvite) ? Color.white : Color.gray;
            }
            trans = btn_invite.FindChild("Label");
            sprite = (null == trans) ? null : trans.GetComponent<UISprite>();
            if (null != sprite)
            {
                sprite.color = (bCanInvite) ? Color.white : Color.gray;
            }
        }
    }

    /// <summary>
    /// Runs every frame over the friend and nearby-player grids, so an invite button follows
    /// TeamManager's state without a list rebuild.
    /// </summary>
    public override void OnUpdate()
    {
        Transform listGrid = rootTransform.FindChild("Anchor/friendPanel/Grid");
        // Rows destroyed this frame are still children until the frame ends, so they are also
        // checked once more.
        for (int i = 0; i < listGrid.childCount; i++)
        {
            SetState(listGrid.GetChild(i));
        }

        // The nearby-team grid is not scanned, because its rows are named by leader name and not
        // by a numeric id.
        listGrid = rootTransform.FindChild("Anchor/nearbyplayerPanel/Grid");
        for (int i = 0; i < listGrid.childCount; i++)
        {
            SetState(listGrid.GetChild(i));
        }
    }
}
