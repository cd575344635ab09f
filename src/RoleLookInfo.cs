/*
 * Builds a popup menu of actions the local player can take on another player: view their info, add
 * them as a friend, invite them to a team, recruit them to a guild, duel, share a mount or open a
 * gift. OnUIResLoaded finds each button under the BtnInfo grid and wires its click handler. Each
 * handler reads the target stored by SetRoleInfo, sends its request and then closes the menu.
 * SetRoleInfo calls SetButton, which uses the button fields set at load, so it must run after
 * resources have loaded. SetButton hides the options that do not apply and sizes the background to
 * the buttons that remain.
 */
using UnityEngine;
using PelnoTra;
using Cmd;
using Common;
using Network.Messages;
using Network;
using Guild;

/// <summary>
/// 查看其他角色的情况的菜单
/// </summary>

public class RoleLookInfo : UIScene
{
    private const int posy = -70;
    private const int posx = 0;
    private Transform offsetTrs;
    private Transform m_btnInfoTrs; //按钮位置信息
    private RemotePlayer remotePlayer;
    private UIGrid m_grid;
    private GameObject friend;
    private GameObject m_lookInfo;
    private GameObject team;
    private GameObject fight;
    private GameObject inviteMount;
    private GameObject inviteGift;
    private UISprite m_BgSpr;
    private UILabel m_nameLab;
    private Transform inviteLegTrs;
    /// <summary>
    /// Set in SetRoleInfo from the local player's cross-server flag; when true, SetButton hides the
    /// gift, duel and mount buttons.
    /// </summary>
    private bool m_isOtherServer;

    #region ui
    protected override void OnUIResLoaded()
    {
        offsetTrs = rootTransform.FindChild("Offset");
        m_btnInfoTrs = offsetTrs.FindChild("BtnInfo");
        m_grid = m_btnInfoTrs.GetComponent<UIGrid>();

        m_BgSpr = offsetTrs.FindChild("BG").GetComponent<UISprite>();
        m_nameLab = offsetTrs.FindChild("lab").GetComponent<UILabel>();
        m_lookInfo = m_btnInfoTrs.FindChild("LookInfo").gameObject;
        // The server setting OpenInfo decides the info button's starting visibility; SetButton
        // reads activeSelf on it, so a button hidden here stays hidden for every target.
        var canLookInfo = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(
            (uint)GameSettingTagEnum.OpenInfo);
        m_lookInfo.SetActive(canLookInfo);
        UIEventListener.Get(m_lookInfo).onClick = (GameObject _go) =>
        {
            if (remotePlayer != null)
            {
                // The view request goes by the target's role ID, and the menu closes even when no
                // target is set.
                CheckOtherManager.Instance.RequestOther(remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), CheckOtherType.Role);
            }
            Close();
        };


        friend = m_btnInfoTrs.FindChild("InviteFriend").gameObject;
        UIEventListener.Get(friend).onClick = (GameObject _go) =>
        {
            if (remotePlayer != null)
            {
                FriendsManager.Instance.RequestAddFriend(remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
            }
            Close();
        };
        team = m_btnInfoTrs.FindChild("InviteTeam").gameObject;
        UIEventListener.Get(team).onClick = (GameObject _go) =>
        {
            // A player who already has a team sends an invite; a player without one sends a create
            // request with the target's ID and 0 as the last argument.
            if (NewTeamManager.Instance.myTeamInfo != null)
            {
                NewTeamManager.Instance.RequestTeamOp((int)TeamOpType.InviteRequest, remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
            }
            else
            {
                NewTeamManager.Instance.RequestTeamOp((int)TeamOpType.CreateRequest, remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), 0);
            }
            Close();
        };
        inviteLegTrs = m_btnInfoTrs.FindChild("Invitelegion");
        int title = GuildManager.Instance.guildTitle;
        // The recruit button is shown and wired only for a guild president or vice chairman. The
        // title is checked once, when resources load.
        if (((TGuildTitle)title == TGuildTitle.tgPresident) || ((TGuildTitle)title == TGuildTitle.tgViceChairman))
        {
            inviteLegTrs.gameObject.SetActive(true);
            UIEventListener.Get(inviteLegTrs.gameObject).onClick = (GameObject _go) =>
            {
                if (remotePlayer != null)
                {
                    U2GS_Recruit msg = new U2GS_Recruit();
                    // The recruit message identifies the target by its code rather than by its
                    // role ID.
                    msg.m_targetCode = remotePlayer.code;
                    Networker.Instance.SendMessage(msg);
                }
                Close();
            };
        }
        else
        {
            inviteLegTrs.gameObject.SetActive(false);
        }
        fight = m_btnInfoTrs.FindChild("InviteDuel").gameObject;
        UIEventListener.Get(fight).onClick = (GameObject _go) =>
        {
            // The duel request is sent only when the scene and the local player both exist and
            // CombatUtil.IsCanDuel allows the pair.
            if (remotePlayer != null && remotePlayer.scene != null)
            {
                var localPlayer = remotePlayer.scene.GetLocalPlayer();
                if (localPlayer != null && CombatUtil.IsCanDuel(localPlayer, remotePlayer))
                {
                    //发送决斗请求
                    U2GS_BattleLearn msg = new U2GS_BattleLearn();
                    msg.m_code = remotePlayer.code;
                    Networker.Instance.SendMessage(msg);
                    // The local player is flagged as being in the duel request interval only after
                    // the message has been sent.
                    localPlayer.props.IsInRequestDuelInterval = true;
                }
            }
            Close();
        };
        inviteMount = m_btnInfoTrs.FindChild("InviteMount").gameObject;
        UIEventListener.Get(inviteMount).onClick = (GameObject _go) =>
        {
            if (remotePlayer != null)
            {
                // In the join-metamorphosis state, a logicScale mismatch between the two players
                // shows a prompt and returns early, so no invite is sent and the menu stays open.
                if (WorldState.activeScene.GetLocalPlayer().pfsm.IsExistState(Cmd.TStatus.TSTATUS_ROLE_JOINMETAMORPHOSIS))
                {
                    if (WorldState.activeScene.GetLocalPlayer().logicScale != remotePlayer.logicScale)
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                        Locale.TextManager.GetText_S(Locale.TextDef.distortion_pet_togeter_text1),
                        null, null, 0, MsgPriority.Low, true, true);
                        return;
                    }
                }
                //发送骑乘邀请
                U2GS_DoublePetMountInvite msg = new U2GS_DoublePetMountInvite();
                msg.m_tarRoleID = remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
                Networker.Instance.SendMessage(msg);
            }
            Close();
        };
        //邀请他人搭福袋的菜单
        inviteGift = m_btnInfoTrs.FindChild("InviteGift").gameObject;
        UIEventListener.Get(inviteGift).onClick = (GameObject _go) =>
        {
            if (remotePlayer != null)
            {
                // The gift panel takes the role ID from GetProp_RoleID, converted to UInt64.
                FriendsManager.Instance.OpenGift(System.Convert.ToUInt64(remotePlayer.GetProp_RoleID()));
            }
            Close();
        };

        // A click on the scene's root object closes the menu without doing anything else.
        UIEventListener.Get(gameObject).onClick = (GameObject _go) =>
        {
            Close();
        };
    }

    /// <summary>
    /// 设置玩家信息， 为显示选项开关，还是玩家名字信息
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="player"></param>
    public void SetRoleInfo(GameObject obj, RemotePlayer player)
    {
        // The click handlers read this field when clicked, so they act on the most recently set
        // player.
        remotePlayer = player;
        //增加一个判断， 当玩家位于跨服时， 不允许进行除发送消息外的下级菜单操作
        m_isOtherServer = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.CrossFlaging) == 1;
        if (m_nameLab != null)
        {
            m_nameLab.text = remotePlayer.props.GetBaseProp<string>(RolebaseAttribute.Name).ToString();
        }
        // Button visibility and background size depend on both the target and the cross-server
        // flag, so they are recomputed after each is set.
        SetButton();

    }

    /// <summary>
    /// 设置按钮的选项
    /// </summary>
    private void SetButton()
    {
        
        LocalPlayer self = WorldState.activeScene.GetLocalPlayer();
        // Counting starts from every child of the grid, and each button hidden below takes one off
        // the count.
        int visibleCount = m_btnInfoTrs.childCount;
     
        //友情福袋选择
        int giveGift = Database.Cfgglobalsetup.GetInt("giveGiftLevel");
        //PK等级限制
        int pkLev = Database.Cfgglobalsetup.GetInt("wildpk_openlevel");
        //好友
        if (!MainMenuPanel.IsMenuActive(TMenuType.Friend))
        {
            friend.SetActive(false);
            visibleCount--;
        }


        // Example: with giveGiftLevel 30, a level 25 player never sees the gift option. The button
        // is also hidden when the friend menu is closed or the player is on another server.
        if      //福袋
        (!MainMenuPanel.IsMenuActive(TMenuType.Friend) ||
            self.GetProp_Level() < giveGift || m_isOtherServer)
        {
            inviteGift.SetActive(false);
            visibleCount--;
        }

        //组队
        if (!MainMenuPanel.IsMenuActive(TMenuType.Team) ||
            FriendsManager.Instance.IsInBlack(remotePlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID)))
        {
            team.SetActive(false);
            visibleCount--;
        }

        //切磋
        if (self.GetProp_Level() < pkLev || m_isOtherServer) 
        {
            fight.SetActive(false);
            visibleCount--;
        }


        //合骑
        bool canMount = true;
        // A mount invite is offered only while the local player is both mounted and
        // double-mounted.
        canMount = self != null && self.mounted && self.doubleMounted;
        if (!canMount || m_isOtherServer)
        {
            inviteMount.SetActive(false);
            visibleCount--;
        }
        // The recruit button is hidden once in OnUIResLoaded, not here, so it is only counted off
        // here to keep visibleCount in step with the grid.
        if (!inviteLegTrs.gameObject.activeSelf)
        { 
            visibleCount--;
        }

        // Viewing info stays hidden if the server setting already turned it off, and is also
        // hidden when the two players' MyServerName values differ.
        if (!m_lookInfo.activeSelf ||
            self.props.GetBaseProp<string>(RolebaseAttribute.MyServerName) !=
            remotePlayer.props.GetBaseProp<string>(RolebaseAttribute.MyServerName))
        {
            m_lookInfo.SetActive(false);
            visibleCount--;
        }
        
        // The remaining active buttons are laid out before the background is sized to match them.
        m_grid.Reposition();
       
        // Two buttons per row: 7 visible buttons give CeilToInt(3.5) = 4 rows, so height = 4 * 80
        // + 72 = 392. A wrong visibleCount leaves the background too short or too tall.
        m_BgSpr.height = Mathf.CeilToInt(visibleCount / 2f) * 80 + 72;

       
    }

    #endregion
    public void Close()
    {
        // UIManager closes this scene; every handler above ends here.
        UIManager.Instance.CloseScene(this);
    }
}
