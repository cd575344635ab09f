/*
 * Lists players a member can invite, either to the team or, in furniture mode, to use a piece of
 * furniture. Open stores the mode, furniture UID and map ID in static fields before the scene is
 * found or loaded, so OnUIResLoaded and ClickInvite read the values from the latest Open call. In
 * team mode a tab click asks NewTeamManager for a role list, and UpdateRoleList draws the stored
 * result into reusable rows. In furniture mode the rows come directly from the players in the
 * active scene. Row portraits are tracked in m_teamList so OnPicDownloadHandler can swap in
 * downloaded head pictures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Network;
using Network.ServerConfig;
using Network.Packets;
using Network.Messages;
using Database;
using Locale;
using PelnoTra;
using Fellow;
using Guild;
using Friends;
using Furniture;

public class NewTeamRecommendPanel : UIScene
{
    private NewTeamManager mgr;
    private GameObject tmp;
    private GameObject nearBtn;
    private GameObject recommendBtn;
    private GameObject friendBtn;
    private GameObject guildBtn;
    /// <summary>
    /// Maps each player ID to its row Transform for portrait updates. UpdateRoleList rebuilds it
    /// from scratch, while ShowNearbyPlayerList only adds to it.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> m_teamList = new List<NewFriendChatPanel.ChatInfoTrans>();
    private string m_Bg1Str = "Base_Bg4_1";
    private string m_Bg2Str = "Base_Bg4_4";
    private GameObject m_CloseBtn;
    private UIGrid grid;
    private UIScrollView scorll;
    /// <summary>
    /// Players of the active scene; used only in furniture mode.
    /// </summary>
    private List<Player> m_nearbyPlayerList = new List<Player>();
    private UILabel tips;
    private UILabel tittle;

    /// <summary>
    /// Tab type of the last role list request, starting at 1. ClickRequestRoleList compares against
    /// it to skip repeat requests.
    /// </summary>
    private int requestType = 1;

    public static NewTeamRecommendPanel Open(ulong furnitureId = 0, int mID = 0)
    {
        // Example: after Open() has left team mode, Open(42) sets isFurnitureInvite and
        // modeChanged, so an open team-mode panel is closed and a furniture-mode one loads in its
        // place. Only a change of mode forces this; a different mapID alone reuses the open
        // instance and its prefab.
        bool modeChanged = isFurnitureInvite != (furnitureId != 0);
        isFurnitureInvite = (furnitureId != 0);
        furnitureUid = furnitureId;
        mapID = mID;

        NewTeamRecommendPanel s = UIManager.Instance.FindUISceneByType<NewTeamRecommendPanel>(false);
        if (s != null && modeChanged)
        {
            s.OnClosed();
            s = null;
        }
        if (s == null)
        {
            // A mapID of 0 loads the recommend prefab; any other value loads the invite-friends
            // prefab.
            if (mapID == 0)
            {
                s = UIManager.Instance.OpenScene<NewTeamRecommendPanel>("UI/Panel/NewTeamPanel/NewTeamRecommendPanel", true, true);
            }
            else
            {
                s = UIManager.Instance.OpenScene<NewTeamRecommendPanel>("UI/Panel/NewTeamPanel/NewTeamInvitefriendsPanel", true, true);
            }
        }
        else
        {
            // Reactivating an existing instance skips OnUIResLoaded; a mode change reopens the
            // panel above instead.
            s._rootGameObject.SetActive(true);
        }
        return s;
    }

    public static void Close()
    {
        NewTeamRecommendPanel s = UIManager.Instance.FindUISceneByType<NewTeamRecommendPanel>(false);
        if (s != null)
        {
            s.OnClosed();
        }
    }

    protected override void OnUIResLoaded()
    {
        // Caches widgets and routes all four tabs to one handler. The initial list then depends on
        // the static mode set by Open.
        mgr = Singleton<NewTeamManager>.Instance;
        tmp = _rootTransform.Find("tmp").gameObject;
        nearBtn = _rootTransform.Find("SwitchButton/Near").gameObject;
        recommendBtn = _rootTransform.Find("SwitchButton/Recommend").gameObject;
        friendBtn = _rootTransform.Find("SwitchButton/Friend").gameObject;
        guildBtn = _rootTransform.Find("SwitchButton/Guild").gameObject;
        m_CloseBtn = _rootTransform.Find("close").gameObject;
        grid = _rootTransform.Find("panel/grid").GetComponent<UIGrid>();
        scorll = _rootTransform.Find("panel").GetComponent<UIScrollView>();
        UIEventListener.Get(m_CloseBtn).onClick += delegate(GameObject o)
        {
            OnClosed();
        };
        UIEventListener.Get(nearBtn).onClick = ClickRequestRoleList;
        UIEventListener.Get(recommendBtn).onClick = ClickRequestRoleList;
        UIEventListener.Get(friendBtn).onClick = ClickRequestRoleList;
        UIEventListener.Get(guildBtn).onClick = ClickRequestRoleList;

        tips = _rootTransform.Find("tips").GetComponent<UILabel>();
        // Furniture mode offers only the Near tab, retitles the panel and fills the list locally
        // without a server request.
        if (isFurnitureInvite)
        {
            nearBtn.GetComponent<UIToggle>().SetValue(true);
            recommendBtn.SetActive(false);
            friendBtn.SetActive(false);
            guildBtn.SetActive(false);
            tittle = _rootTransform.Find("tittle").GetComponent<UILabel>();
            tittle.text = TextManager.GetText_S(TextDef.sleep_invitetitle);
            Scene scene = WorldState.activeScene;
            m_nearbyPlayerList = scene.entities.listPlayer;
            ShowNearbyPlayerList();
        }
        else
        {
            // Team mode opens on the friend tab and requests that list.
            mgr.RequestRoleList((int)DirectionType.Friend);
            friendBtn.GetComponent<UIToggle>().value = true;
        }
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    void ClickRequestRoleList(GameObject tabBtn)
    {
        // Maps the clicked tab to its DirectionType and requests a list only when it differs from
        // requestType. Clicking the current tab again sends nothing, and an unrecognised button
        // leaves requestType unchanged.
        int index = requestType;
        if (tabBtn == nearBtn)
        {
            if (requestType != (int)DirectionType.Near)
            {
                requestType = (int)DirectionType.Near;
            }
        }
        else if (tabBtn == recommendBtn)
        {
            if (requestType != (int)DirectionType.Recommend)
            {
                requestType = (int)DirectionType.Recommend;
            }
        }
        else if (tabBtn == friendBtn)
        {
            if (requestType != (int)DirectionType.Friend)
            {
                requestType = (int)DirectionType.Friend;
            }
        }
        else if (tabBtn == guildBtn)
        {
            if (requestType != (int)DirectionType.Guild)
            {
                requestType = (int)DirectionType.Guild;
            }
        }

        if (index != requestType)
        {
            mgr.RequestRoleList(requestType);
        }
    }

    public void UpdateRoleList(int type)
    {
        // Draws the list stored under type in mgr.serchPlayers. Rows are grid children named by
        // index and reused across calls; a row is created from the tmp template only when missing.
        // If there is no entry for type, every row is hidden and the empty-list tip is set.
        tips.text = "";
        List<OnlineMemberSnapshot> infos = null;
        if (mgr.serchPlayers.ContainsKey(type))
        {
            infos = mgr.serchPlayers[type];
        }
        scorll.ResetPosition();
        if (infos == null)
        {
            ClearRoleList(type);
            grid.repositionNow = true;
            return;
        }
        m_teamList.Clear();
        int index = 0;
        for (int i = 0; i < infos.Count; ++i)
        {
            OnlineMemberSnapshot info = infos[i];
            Transform t = grid.transform.Find(i.ToString());
            if (t == null)
            {
                t = NGUITools.AddChild(grid.gameObject, tmp).transform;
                t.name = i.ToString();
            }
            t.gameObject.SetActive(true);
            // Odd rows show the background: row 0 plain, row 1 shaded, row 2 plain.
            t.Find("Bg").gameObject.SetActive(!(i % 2 == 0));

            UISprite icon = t.Find("head/icon").GetComponent<UISprite>();
            UISprite careerIcon = t.Find("careerIcon").GetComponent<UISprite>();
            PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, icon);
            careerIcon.spriteName = PlayerCareer.GetCareerIcon(info.m_career);

            t.Find("Name").GetComponent<UILabel>().text = info.m_playerName;
            t.Find("Power").GetComponent<UILabel>().text = String.Format(TextManager.GetText_S(TextDef.team_string_18), info.m_force);
            t.Find("friendFlag").gameObject.SetActive(info.m_friendState == 1);
            t.Find("guildFlag").GetComponent<UISprite>().enabled = (info.m_guildID > 0 && info.m_guildID == Singleton<GuildManager>.Instance.guildID);
            t.Find("guildFlag/label").GetComponent<UILabel>().text = string.IsNullOrEmpty(info.m_guildName) ? "" : info.m_guildName;
            t.Find("level").GetComponent<UILabel>().text = info.m_level.ToString();

            // A reused row's button is reset to white and clickable and rebound to this row's
            // snapshot, undoing any greying from an earlier invite.
            GameObject inviteBtn = t.Find("invitationBtn").gameObject;
            inviteBtn.GetComponent<UISprite>().color = Color.white;
            inviteBtn.GetComponent<BoxCollider>().enabled = true;
            UICustomDataHolder.Get(inviteBtn).data = info;
            UIEventListener.Get(inviteBtn).onClick = ClickInvite;
            index++;

            NewFriendChatPanel.ChatInfoTrans info1 = new NewFriendChatPanel.ChatInfoTrans(info.m_playerID, t);
            if (!m_teamList.Contains(info1))
            {
                m_teamList.Add(info1);
            }
            // Called directly so a picture the manager already holds shows at once.
            OnPicDownloadHandler(info.m_playerID);
        }
        // Here index equals infos.Count, so only rows left over from a longer earlier list are
        // hidden. With an empty list, index 0 also sets the empty-list tip.
        ClearRoleList(type,index);
        grid.repositionNow = true;
    }

    /// <summary>
    /// Set by Open and read by the instance. They are static so Open can decide, before touching
    /// any instance, whether the open one must be replaced.
    /// </summary>
    private static bool isFurnitureInvite = false;
    private static ulong furnitureUid;
    private static int mapID = 0;

    private void ShowNearbyPlayerList()
    {
        // Rows are named by position in m_nearbyPlayerList, and null entries and the local player
        // are skipped, so row names can have gaps; index counts only the rows drawn. Power is left
        // blank and every row shows the friend flag. If no row is drawn, the nobody tip appears.
        int index = 0;
        for (int i = 0; i < m_nearbyPlayerList.Count; i++)
        {
            Player player = m_nearbyPlayerList[i];
            if (player != null && !player.IsLocalPlayer())
            {
                Transform t = grid.transform.Find(i.ToString());
                if (t == null)
                {
                    t = NGUITools.AddChild(grid.gameObject, tmp).transform;
                    t.name = i.ToString();
                }
                t.gameObject.SetActive(true);
                t.Find("Bg").gameObject.SetActive(!(i % 2 == 0));

                UISprite icon = t.Find("head/icon").GetComponent<UISprite>();
                UISprite careerIcon = t.Find("careerIcon").GetComponent<UISprite>();
                PlayerCareer.SetHeadIcon(player.props.GetBaseProp<int>(RolebaseAttribute.Race), player.props.GetBaseProp<int>(RolebaseAttribute.Sex),
                    player.props.GetBaseProp<int>(RolebaseAttribute.Career), player.props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID), icon);
                careerIcon.spriteName = PlayerCareer.GetCareerIcon(player.props.GetBaseProp<int>(RolebaseAttribute.Career));

                t.Find("Name").GetComponent<UILabel>().text = player.props.GetBaseProp<string>(RolebaseAttribute.Name);
                t.Find("Power").GetComponent<UILabel>().text = "";
                t.Find("friendFlag").gameObject.SetActive(true);
                t.Find("guildFlag").GetComponent<UISprite>().enabled = (player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID) > 0 &&
                    player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID) == Singleton<GuildManager>.Instance.guildID);
                t.Find("guildFlag/label").GetComponent<UILabel>().text = string.IsNullOrEmpty(player.props.GetBaseProp<string>(RolebaseAttribute.GuildName)) ?
                    "" : player.props.GetBaseProp<string>(RolebaseAttribute.GuildName);
                t.Find("level").GetComponent<UILabel>().text = player.props.GetBaseProp<int>(RolebaseAttribute.Level).ToString();

                GameObject inviteBtn = t.Find("invitationBtn").gameObject;
                inviteBtn.GetComponent<UISprite>().color = Color.white;
                inviteBtn.GetComponent<BoxCollider>().enabled = true;
                // Stores the Player itself, which ClickInvite casts back in furniture mode.
                UICustomDataHolder.Get(inviteBtn).data = player;
                UIEventListener.Get(inviteBtn).onClick = ClickInvite;
                NewFriendChatPanel.ChatInfoTrans info1 = new NewFriendChatPanel.ChatInfoTrans(player.props.id, t);
                if (!m_teamList.Contains(info1))
                {
                    m_teamList.Add(info1);
                }
                OnPicDownloadHandler(player.props.id);
                index++;
            }
        }
        if (index == 0)
        {
            tips.gameObject.SetActive(true);
            tips.text = TextManager.GetText_S(TextDef.sleep_nobody);
        }
    }

    private void ClearRoleList(int type, int index = 0)
    {
        // Hides rows named index through childCount minus one. The tip is set only when nothing
        // was drawn. Near, friend and guild each have a text, and guild also checks whether the
        // local player has a guild. The recommend tab has no branch, so its tip is left as it was.
        for (int i = index; i < grid.transform.childCount; ++i)
        {
            Transform t = grid.transform.Find(i.ToString());
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
        }
        if (index == 0)
        {
            if (type == (int)DirectionType.Near)
            {
                tips.text = TextManager.GetText_S(TextDef.team_string_23);
            }
            else if (type == (int)DirectionType.Friend)
            {
                tips.text = TextManager.GetText_S(TextDef.team_string_24);
            }
            else if (type == (int)DirectionType.Guild && Singleton<GuildManager>.Instance.guildID > 0)
            {
                tips.text = TextManager.GetText_S(TextDef.team_string_25);
            }
            else if (type == (int)DirectionType.Guild && Singleton<GuildManager>.Instance.guildID <= 0)
            {
                tips.text = TextManager.GetText_S(TextDef.rank_my_guild_is_null);
            }
        }
    }

    void ClickInvite(GameObject inviteBtn)
    {
        // The button's data holder carries a Player in furniture mode and an OnlineMemberSnapshot
        // otherwise; a holder of the other type does nothing.
        if (isFurnitureInvite)
        {
            Player player = UICustomDataHolder.Get(inviteBtn).data as Player;
            if (null != player)
            {
                // Sends the furniture invite, shows a low-priority prompt with the player's name,
                // and closes the panel.
                Singleton<FurnitureDataManager>.Instance.ReqInviteUseFurniture(furnitureUid, player.props.id);
                string roleName = player.props.GetBaseProp<string>(RolebaseAttribute.Name);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, String.Format(TextManager.GetText_S(TextDef.sleep_invitesent), roleName), null, null, 0, MsgPriority.Low);
                Close();
                return;
            }
        }
        else
        {
            OnlineMemberSnapshot teamInfo = UICustomDataHolder.Get(inviteBtn).data as OnlineMemberSnapshot;
            if (null == teamInfo)
            {
                return;
            }
            // With a map ID and no current team, the invite carries the map ID and the panel
            // closes. Otherwise a plain team invite is sent and only this row's button is greyed,
            // so it cannot be clicked again until the list is redrawn.
            if (mapID != 0 && mgr.myTeamInfo == null)
            {
                mgr.RequestTeamOp(TEAM_OP_C2S.INVITE_TEAM_WITH_MAP_C2S, teamInfo.m_playerID, (ulong)mapID);
                Close();
                return;
            }
            mgr.RequestTeamOp(TEAM_OP_C2S.INVITE_TO_TEAM_C2S, teamInfo.m_playerID, 0);
            inviteBtn.GetComponent<UISprite>().color = Color.grey;
            inviteBtn.GetComponent<BoxCollider>().enabled = false;
        }
    }

    protected void OnClosed()
    {
        // The close button, the furniture invite and the map invite all close the scene through
        // here, via the static Close or directly.
        UIManager.Instance.CloseScene(this, true);
    }

    //图片下完成后回调
    private void OnPicDownloadHandler(ulong id)
    {
        // Acts only on IDs listed in m_teamList. It looks under the row's head child: a ready
        // picture replaces the sprite icon, otherwise the sprite icon shows and the texture is
        // hidden.
        if (m_teamList.Count > 0)
        {
            for (int i = 0; i < m_teamList.Count; ++i)
            {
                if (id == m_teamList[i].sendId)
                {
                    Texture2D texture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(m_teamList[i].sendId, true, true);
                    UITexture t = m_teamList[i].trans.FindChild("head/Texture").GetComponent<UITexture>();
                    GameObject icon = m_teamList[i].trans.FindChild("head/icon").gameObject;
                    if (texture != null && t != null)
                    {
                        icon.SetActive(false);
                        t.gameObject.SetActive(true);
                        t.mainTexture = texture;
                    }
                    else
                    {
                        icon.SetActive(true);
                        t.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected override void OnPreDestroy()
    {
        // Removes the handler added in OnUIResLoaded so the manager stops calling into this panel;
        // skipped when the manager instance is null.
        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
    }
}
