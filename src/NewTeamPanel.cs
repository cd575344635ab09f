/*
 * Drives the team-room screen. The static Open call records a requested map and whether to
 * initialise. OnUIResLoaded then finds every widget, subscribes to friend-list, player-model and
 * head-picture events, and runs Init once team data is wanted. Init and UpdateChangeLeader switch
 * between leader-only and member-only buttons, fill four member slots with 3D previews, and build
 * the copy picker from daily, date, challenge and hell-copy configuration. When the leader picks a
 * copy, a team request is sent and entry counts and purchase costs are refreshed; quick start
 * checks every member before asking to enter. OnUpdate and a once-per-second MatchTime invoke run
 * the cooldowns and timed tips, and OnPreDestroy undoes the subscriptions, camera and invoke.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Common;
using GCGame;
using GCGame.Table;
using Globals;
using Network;
using Network.Messages;
using Guild;
using GCGame.Table.Protocol;
using Database;
using Priveza;
using ProtoBuf;
using Locale;
using static Utils;
using Object = System.Object;
using MessageID = Network.MessageID;
using Friends;
using Multimedia;
using Daily;
using Welfare;

/// <summary>
/// Full-screen panel whose team state lives in the NewTeamManager singleton held in mgr. This class
/// mirrors that state into widgets and forwards button presses as team requests through
/// mgr.RequestTeamOp.
/// </summary>
public class NewTeamPanel : MaximizeBasePanel
{
    #region 方法

    #region 公用

    //path
    string roleBgPath = "Textures/UI/Base_Bg_4";
    string buffLight = "BaseFrame_addition_2";
    string buffGrey = "BaseFrame_addition_1";
    /// <summary>
    /// Localized level suffix, read in OnUIResLoaded. CreatCopy places it after the minimum level
    /// in each copy row label.
    /// </summary>
    private string levelStr = "";

    #region ui组件

    /// <summary>
    /// Shows the entries left for the selected copy, or the infinite text. Written by ClickCopy and
    /// InitBuyCopyEnterTimesData.
    /// </summary>
    UILabel countLabel;
    /// <summary>
    /// Shows action points; Database.Copy.actionPoint of -1 is displayed as 0 here, in Init and in
    /// UpdateActionPoint.
    /// </summary>
    UILabel powerLabel;

    /// <summary>
    /// Clicking addPower opens the vitality purchase dialog. Clicking addCount opens the entry
    /// purchase dialog, and InitBuyCopyEnterTimesData hides addCount when no purchase applies.
    /// </summary>
    GameObject addPower;
    GameObject addCount;

    //friend buff
    UILabel friendBuffLabel;
    GameObject friendBuffIcon;
    GameObject friendBuffBtn;

    GameObject friendBuffHelp;
    GameObject friendBuffHelpMask;
    /// <summary>
    /// Seconds left before the friend-buff help hides. OpenFriendBuffPanel sets it to 3 and
    /// OnUpdate counts it down with Time.deltaTime.
    /// </summary>
    float showFriendBuffHelpTime = 0;

    //guild buff
    UILabel guildBuffLabel;
    GameObject guildBuffIcon;

    //recritPanel
    GameObject recruitPanel;
    GameObject recruitToSys;
    GameObject recruitToGuild;
    /// <summary>
    /// Cooldown in seconds shared by both recruit buttons. The start times are kept on mgr rather
    /// than on this panel.
    /// </summary>
    float recruitCD = 30;

    //btnGrid
    GameObject quickStartBtn;
    GameObject leaveBtn;
    GameObject matchBtn;
    UISprite matchBtnSprit;
    GameObject matchSelect;

    GameObject matchHelpPanel;
    GameObject matchHelpMask;
    GameObject matchHelpBtn;

    GameObject matchTips;
    UILabel matchTipsLabel;

    UIGrid btnGrid;
    GameObject noticeLeaderBtn;

    //name
    GameObject copyTittleBtn;
    //copy
    GameObject copyTmp;
    GameObject copyTittleTmp;
    UIGrid copyGrid;
    UIGrid copyRightGrid;

    GameObject copyPanel;
    UILabel currentSelectCopyLabel;
    UILabel currentSelectpointLabel;
    GameObject currentSelectCopyObj;
    UITexture BgAre;
    /// <summary>
    /// Four member slots: models[i] is the 3D preview shown in players[i]. UpdatePlayers renames
    /// each filled slot transform to the member's player ID, and UpdateModel finds slots by that
    /// name.
    /// </summary>
    PlayerSkinUI[] models = new PlayerSkinUI[4];
    Transform[] players = new Transform[4];
    GameObject copyMask;

    //chatPanel
    private NewteamChatPanel chatPanel;

    //assit
    GameObject assitSwitch;
    GameObject assitHelp;
    GameObject assitSelect;
    GameObject assitHelpPanel;
    GameObject assitCloseHelp;
    GameObject assitTips;
    /// <summary>
    /// Time.time when the assist tip was shown, or 0 while no tip is pending. OnUpdate hides the
    /// tip 5 seconds after this stamp.
    /// </summary>
    float showAssitTipsTime;

    #endregion

    #region 数据

    private NewTeamManager mgr;
    /// <summary>
    /// Static, so the flag set by Open outlives the instance being created. OnUIResLoaded reads it
    /// to decide whether to call Init, and Init sets it when called too early.
    /// </summary>
    private static bool isNeedInit = false;

    /// <summary>
    /// Map the caller asked to open with. InitCopy auto-selects the matching row, and
    /// OpenRecommondPanel resets the value to 0 after 0.3 seconds.
    /// </summary>
    private static int requestMapID = 0;

    /// <summary>
    /// The five category lists start empty. InitCopy fills them through mgr.InitDailyData when any
    /// of them is still empty.
    /// </summary>
    private List<Database.CfgDailyInterface> dailysPVE = new List<Database.CfgDailyInterface>();
    private List<Database.CfgDailyInterface> dailysPVP = new List<Database.CfgDailyInterface>();
    private List<Database.CfgDailyInterface> dailyGod = new List<Database.CfgDailyInterface>();
    private List<Database.CfgDailyInterface> dailyDefence = new List<Database.CfgDailyInterface>();
    private List<Database.CfgDailyInterface> dailysSlime = new List<Database.CfgDailyInterface>();

    private ulong mRoleID;
    /// <summary>
    /// Pairs each member's player ID with that slot's info transform, so that head pictures
    /// downloaded later can be placed by OnPicDownloadHandler.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> teamList = new List<NewFriendChatPanel.ChatInfoTrans>();

    /// <summary>
    /// Maps a purchase-count threshold to its diamond cost for the selected copy.
    /// InitBuyCopyEnterTimesData rebuilds it from map.buycost, and GetBuyTimesCostByTimes reads it.
    /// </summary>
    public Dictionary<int, int> curMapBuyTimesCostMap = new Dictionary<int, int>();
    #endregion

    #endregion

    #region 主界面

    /// <summary>
    /// Static entry point. It records the requested map and whether Init should run, asks the
    /// server for action point info, and then reuses or loads the panel.
    /// </summary>
    public static NewTeamPanel Open(bool needInit = false, int mapID = 0)
    {
        // 日常副本场景不可打开组队界面
        if (WorldState.activeScene != null)
        {
            // When the active scene's map has type 1 the panel is not opened and null is returned,
            // so callers must accept a null result.
            var map = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (map != null && map.type == 1) return null;
        }

        // Stored before loading so that InitCopy and OpenRecommondPanel on the new or reused
        // instance can read it.
        requestMapID = mapID;
        // get action point
        var vit = new U2GS_get_action_point_info();
        // The action point info request is sent on every open, whether the panel is new or reused.
        Network.Networker.Instance.SendMessage(vit);
        isNeedInit = needInit;

        // An existing instance, including an inactive one, is only reactivated here instead of
        // loading the prefab again.
        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<NewTeamPanel>("UI/Panel/NewTeamPanel/NewTeamPanel", true, false);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }

        return panel;
    }

    /// <summary>
    /// Closes through UIManager only if an instance exists; with no panel open nothing happens.
    /// </summary>
    public static void Close()
    {
        NewTeamPanel panel = UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
        if (panel != null)
        {
            panel.OnClosed();
        }
    }

    /// <summary>
    /// Global cap on vitality purchases, compared against Database.Copy.buyTimes by ClickQuickStart
    /// and AddActionPoint.
    /// </summary>
    public static int getMaxActionBuyTimes
    {
        get { return Database.Cfgglobalsetup.GetInt("action_buytime"); }
    }

    /// <summary>
    /// Runs once the prefab is loaded. It finds every widget and wires its click handler,
    /// subscribes to three manager events, loads the background texture, optionally runs Init,
    /// opens the team-room camera and starts the MatchTime repeat.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        // Cached for the PlayerPrefs keys that NoticeLeader writes and SetNoticeBtn reads.
        mRoleID = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);

        base.OnUIResLoaded();

        #region 初始化
        var panelTrans = m_panelOffset.FindChild("NewTeamPanel");
        levelStr = Locale.TextManager.GetText_S(Locale.TextDef.level);//"级";

        mgr = Singleton<NewTeamManager>.Instance;

        countLabel = panelTrans.Find("rightTop/count/value").GetComponent<UILabel>();
        powerLabel = panelTrans.Find("rightTop/power/value").GetComponent<UILabel>();

        addPower = panelTrans.Find("rightTop/power/add").gameObject;
        addCount = panelTrans.Find("rightTop/count/add").gameObject;

        UIEventListener.Get(addCount).onClick = BuyCopyEnterTimes;
        UIEventListener.Get(addPower).onClick = AddActionPoint;

        copyTittleBtn = panelTrans.Find("leftTop/copyTittleBtn").gameObject;
        copyMask = panelTrans.Find("leftTop/copy/mask").gameObject;

        // Only the leader can open the copy picker; other members get a prompt instead.
        UIEventListener.Get(copyTittleBtn).onClick = o =>
        {
            if (!mgr.IsLeader())
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_11), null, null, 0, MsgPriority.Low, true);
                return;
            }
            copyPanel.SetActive(!copyPanel.activeSelf);
        };

        // The mask toggles the picker closed again, with no leader check, since the picker can
        // only be open after the leader opened it.
        UIEventListener.Get(copyMask).onClick = o => { copyPanel.SetActive(!copyPanel.activeSelf); };
        copyTmp = panelTrans.Find("leftTop/copy/copyTmp").gameObject;
        copyTittleTmp = panelTrans.Find("leftTop/copy/tittleTmp").gameObject;
        copyGrid = panelTrans.Find("leftTop/copy/panel/grid").GetComponent<UIGrid>();
        copyRightGrid = panelTrans.Find("leftTop/copy/rightpanel/grid").GetComponent<UIGrid>();

        copyPanel = panelTrans.Find("leftTop/copy").gameObject;
        currentSelectCopyLabel = panelTrans.Find("leftTop/copyTittleBtn/currentCopy").GetComponent<UILabel>();
        currentSelectpointLabel = panelTrans.Find("leftTop/copyTittleBtn/point").GetComponent<UILabel>();

        recruitPanel = panelTrans.Find("bottom/recruitPanel").gameObject;
        recruitToGuild = panelTrans.Find("bottom/recruitPanel/guildBtn").gameObject;
        recruitToSys = panelTrans.Find("bottom/recruitPanel/worldBtn").gameObject;
        // The recruit buttons start hidden for non-leaders. Init and UpdateChangeLeader set their
        // visibility again when team data arrives.
        recruitToGuild.SetActive(mgr.IsLeader());
        recruitToSys.SetActive(mgr.IsLeader());
        // Both recruit buttons share one handler, which tells them apart by comparing the clicked
        // object with each field.
        UIEventListener.Get(recruitToSys).onClick = UIEventListener.Get(recruitToGuild).onClick = ClickRecruit;

        matchBtn = panelTrans.Find("rightBottom/btnGrid/matchBtn").gameObject;

        noticeLeaderBtn = panelTrans.Find("rightBottom/btnGrid/noticeLeaderBtn").gameObject;

        matchBtnSprit = matchBtn.GetComponent<UISprite>();
        matchSelect = panelTrans.Find("rightBottom/btnGrid/matchBtn/select").gameObject;

        matchHelpPanel = panelTrans.Find("rightBottom/btnGrid/matchBtn/helpPanel").gameObject;
        matchHelpMask = panelTrans.Find("rightBottom/btnGrid/matchBtn/helpPanel/mask").gameObject;
        matchHelpBtn = panelTrans.Find("rightBottom/btnGrid/matchBtn/help").gameObject;

        matchTips = panelTrans.Find("leftTop/matchTips").gameObject;
        matchTipsLabel = panelTrans.Find("leftTop/matchTips/label").GetComponent<UILabel>();

        UIEventListener.Get(matchHelpMask).onClick = o => { matchHelpPanel.SetActive(false); };
        UIEventListener.Get(matchHelpBtn).onClick = o => { matchHelpPanel.SetActive(true); };

        btnGrid = panelTrans.Find("rightBottom/btnGrid").GetComponent<UIGrid>();

        UIEventListener.Get(noticeLeaderBtn).onClick = NoticeLeader;
        UIEventListener.Get(matchBtn).onClick = ClickMatch;

        quickStartBtn = panelTrans.Find("rightBottom/btnGrid/quickStartBtn").gameObject;
        quickStartBtn.SetActive(mgr.IsLeader());
        UIEventListener.Get(quickStartBtn).onClick = ClickQuickStart;

        leaveBtn = panelTrans.Find("rightBottom/btnGrid/leaveBtn").gameObject;
        UIEventListener.Get(leaveBtn).onClick = ClickLeave;

        // Slot children are looked up by index name 0 to 3. UpdatePlayers later renames these
        // transforms, and the array keeps the references.
        for (int i = 0; i < 4; i++)
        {
            players[i] = panelTrans.Find("center/members/" + i);
        }

        BgAre = panelTrans.Find("center/Bg2").GetComponent<UITexture>();

        friendBuffBtn = panelTrans.Find("rightTop/friendBuff/bg").gameObject;
        // This listener and the mask listener below are added with += rather than assigned like
        // the others.
        UIEventListener.Get(friendBuffBtn).onClick += OpenFriendBuffPanel;

        friendBuffHelp = panelTrans.Find("rightTop/friendBuff/helpPanel").gameObject;
        friendBuffHelpMask = panelTrans.Find("rightTop/friendBuff/helpPanel/mask").gameObject;
        UIEventListener.Get(friendBuffHelpMask).onClick += o =>
        {
            showFriendBuffHelpTime = 0;
            friendBuffHelp.SetActive(false);
        };

        friendBuffLabel = panelTrans.Find("rightTop/friendBuff/value").GetComponent<UILabel>();
        friendBuffLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_bonus_friends);

        // The field is reassigned to the nested label, so later code sees the nested one. Both
        // labels receive the same text; the guild labels below follow the same pattern.
        friendBuffLabel = panelTrans.Find("rightTop/friendBuff/friendBuff/value").GetComponent<UILabel>();
        friendBuffLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_bonus_friends);

        friendBuffIcon = panelTrans.Find("rightTop/friendBuff/friendBuff").gameObject;
        guildBuffLabel = panelTrans.Find("rightTop/guildBuff/value").GetComponent<UILabel>();
        guildBuffLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_bonus_familys);

        guildBuffLabel = panelTrans.Find("rightTop/guildBuff/guildBuff/value").GetComponent<UILabel>();
        guildBuffLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_bonus_familys);
        guildBuffIcon = panelTrans.Find("rightTop/guildBuff/guildBuff").gameObject;

        // The chat component is added at runtime onto the bottom chat object rather than found on
        // the prefab.
        chatPanel = panelTrans.Find("bottom/chat").gameObject.AddComponent<NewteamChatPanel>();
        assitSwitch = panelTrans.Find("leftTop/assistSwitch").gameObject;
        assitHelp = panelTrans.Find("leftTop/assistSwitch/help").gameObject;
        assitSelect = panelTrans.Find("leftTop/assistSwitch/select").gameObject;
        assitHelpPanel = panelTrans.Find("leftTop/assistSwitch/helpPanel").gameObject;
        assitCloseHelp = panelTrans.Find("leftTop/assistSwitch/helpPanel/mask").gameObject;
        assitTips = panelTrans.Find("leftTop/assitTips").gameObject;

        UIEventListener.Get(assitSwitch).onClick = ClickAssitSwitch;
        UIEventListener.Get(assitHelp).onClick = o => { assitHelpPanel.SetActive(true); };
        UIEventListener.Get(assitCloseHelp).onClick = o => { assitHelpPanel.SetActive(false); };

        #endregion


        // These three subscriptions are removed in OnPreDestroy. Adding one here without removing
        // it there would leave a handler pointing at a destroyed panel.
        Singleton<FriendsManager>.Instance.onUpdateFriendList += CheckFriendBuff;

        Singleton<ArenaPanelManager>.Instance.updatePlayerModel += UpdateModel;

        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;

        LoadTexture(roleBgPath, BgAre);

        // Init runs now only if Open asked for it, or if an earlier Init call arrived before
        // loading finished and set the flag.
        if (isNeedInit)
        {
            Init();
        }

        //打开相机
        UIManager.Instance.OpenCamera(Common.CameraType.NGUITeamRoom);

        // MatchTime runs every second from here until OnPreDestroy cancels it by name, so renaming
        // the method breaks both calls.
        base.InvokeRepeating("MatchTime", 0f, 1.0f);

        UpdateActionPoint();
    }

    /// <summary>
    /// Toggles the friend-buff help. Opening it starts a 3-second auto-hide; closing it clears the
    /// timer so OnUpdate keeps it hidden.
    /// </summary>
    void OpenFriendBuffPanel(GameObject obj)
    {
        if (friendBuffHelp.activeSelf)
        {
            showFriendBuffHelpTime = 0;
            friendBuffHelp.SetActive(false);
            return;
        }

        friendBuffHelp.SetActive(!friendBuffHelp.activeSelf);
        if (friendBuffHelp.activeSelf)
        {
            // OnUpdate counts this down and hides the help when it reaches zero.
            showFriendBuffHelpTime = 3;
        }
        else
        {
            showFriendBuffHelpTime = 0;
        }
    }

    /// <summary>
    /// Toggles whether the local player assists in the team's current copy. It needs a configured
    /// map and sends the change as a team request.
    /// </summary>
    void ClickAssitSwitch(GameObject obj)
    {
        var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        if (map == null) return;

        // Assist is turned off only when both the manager and the checkbox say it is on; any other
        // combination turns it on.
        if (mgr.IsAssit(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), (ushort)map.id) && assitSelect.activeSelf)
        {
            assitTips.SetActive(false);
            showAssitTipsTime = 0;

            assitSelect.SetActive(false);
            // The checkbox is flipped before any server reply, so the widget and manager state can
            // briefly disagree.
            mgr.RequestTeamOp(17, 2, (ulong)map.id);
        }
        else
        {
            assitSelect.SetActive(true);
            mgr.RequestTeamOp(17, 1, (ulong)map.id);
            assitTips.SetActive(true);
            // This timestamp lets OnUpdate hide the tip 5 seconds later.
            showAssitTipsTime = Time.time;
        }
    }

    /// <summary>
    /// Called every second. It clears the match checkmark once the team is searchable and its
    /// search has started; SetMatchState only ever turns the mark on, so this is the path that
    /// turns it off.
    /// </summary>
    void MatchTime()
    {
        if (mgr.myTeamInfo != null)
        {
            if (mgr.myTeamInfo.m_base.m_canBeSearched != 0 && mgr.myTeamInfo.m_base.m_searchStartTime != 0 && matchSelect.activeSelf)
            {
                matchSelect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Full refresh from mgr.myTeamInfo. It sets the current copy label, action points, leader or
    /// member buttons, match state, member slots and copy picker, then starts the recommend check.
    /// </summary>
    public void Init()
    {
        // Called before load finishes or after close, it only sets isNeedInit, so that the next
        // OnUIResLoaded performs the work.
        if (hasClosed || !hasLoaded)
        {
            isNeedInit = true;
            return;
        }
        // 当前副本名字存储
        var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        // A copy map ID with no config, such as 0, leaves the label empty.
        currentSelectCopyLabel.text = map != null ? map.show_name : "";

        powerLabel.text = (Database.Copy.actionPoint == -1 ? 0 : Database.Copy.actionPoint).ToString();

        if (mgr.IsLeader())
        {
            recruitToGuild.SetActive(true);
            recruitToSys.SetActive(true);
            matchBtn.SetActive(true);
            quickStartBtn.SetActive(true);
            noticeLeaderBtn.SetActive(false);
        }
        else
        {
            recruitToGuild.SetActive(false);
            recruitToSys.SetActive(false);
            matchBtn.SetActive(false);
            quickStartBtn.SetActive(false);
            noticeLeaderBtn.SetActive(true);
            // Non-leaders get the notice button, greyed out if this role has already used it for
            // this team ID.
            SetNoticeBtn();
        }

        SetMatchState();

        UpdatePlayers();

        // InitCopy runs before the coroutine below resets requestMapID, which is why the requested
        // map can still be auto-selected in the picker.
        InitCopy();

        // The grid is repositioned after the SetActive calls above so that hidden buttons leave no
        // gaps.
        btnGrid.Reposition();

        StartCoroutine(OpenRecommondPanel());
    }

    /// <summary>
    /// Waits 0.3 seconds and then opens the recommend panel for date, sokoban, pool-party or
    /// treasure maps, but only when the team has already switched to the requested map.
    /// </summary>
    IEnumerator OpenRecommondPanel()
    {
        //wait for 0.3f
        yield return new WaitForSeconds(0.3f);
        // All conditions must hold: the team exists, the requested map is nonzero, and the team's
        // copy equals it.
        if (mgr.myTeamInfo != null && requestMapID == mgr.myTeamInfo.m_base.m_copyMapID && requestMapID != 0)
        {
            int mapID = mgr.myTeamInfo.m_base.m_copyMapID;
            if (MapUtil.MapIsDate(mapID) || MapUtil.MapIsSokoban(mapID) || MapUtil.MapIsPoolParty(mapID) ||
                MapUtil.MapIsFindTreasure(mapID))
            {
                //For Client;Open the invitation team panel Show the recommend team
                NewTeamRecommendPanel.Open(0, 0);
            }
        }
        // Reset on every run, so a later Open without a map does not reuse an old request.
        requestMapID = 0;
    }

    /// <summary>
    /// Safe to call from outside at any time; it writes nothing until the panel has loaded and is
    /// not closed.
    /// </summary>
    public void UpdateActionPoint()
    {
        if (hasLoaded && !hasClosed)
        {
            powerLabel.text = (Database.Copy.actionPoint == -1 ? 0 : Database.Copy.actionPoint).ToString();
        }
    }

    /// <summary>
    /// Repeats Init's button, match, slot and picker refresh without Init's load guard, copy label,
    /// action-point text or recommend check. The widgets must already have been found.
    /// </summary>
    public void UpdateChangeLeader()
    {
        if (mgr.IsLeader())
        {
            recruitToGuild.SetActive(true);
            recruitToSys.SetActive(true);
            matchBtn.SetActive(true);
            quickStartBtn.SetActive(true);
            noticeLeaderBtn.SetActive(false);
        }
        else
        {
            recruitToGuild.SetActive(false);
            recruitToSys.SetActive(false);
            matchBtn.SetActive(false);
            quickStartBtn.SetActive(false);
            noticeLeaderBtn.SetActive(true);
            SetNoticeBtn();
        }

        SetMatchState();

        UpdatePlayers();

        InitCopy();

        btnGrid.Reposition();
    }

    #region load texture

    /// <summary>
    /// Loads a texture asynchronously into the given widget.
    /// </summary>
    void LoadTexture(string path, UITexture texture)
    {
        //加载头像界面文字图片资源
        TextureLoader.AsyncLoadTexture(path, (_texture) =>
        {
            Texture2D texture2d = _texture as Texture2D;
            // If the target widget no longer exists when loading finishes, the loaded texture is
            // released rather than kept.
            if (texture != null)
            {
                texture.mainTexture = texture2d;
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture2d);
            }
        }, 0);
    }

    #endregion

    /// <summary>
    /// Only ever turns the match checkmark on: with 4 or more members, or when the team is not
    /// searchable. MatchTime turns it off.
    /// </summary>
    public void SetMatchState()
    {
        //4人 标志
        if (mgr.myTeamInfo.m_infos.Count >= 4)
        {
            matchSelect.SetActive(true);
        }

        //匹配 标志
        else if (mgr.myTeamInfo.m_base.m_canBeSearched == 0)
        {
            matchSelect.SetActive(true);
        }
    }

    /// <summary>
    /// Sends a guild or world recruit message for the chosen copy and starts that button's
    /// 30-second cooldown.
    /// </summary>
    void ClickRecruit(GameObject recruitBtn)
    {
        // With copy map ID 0, recruiting stops with a prompt.
        if (Singleton<NewTeamManager>.Instance.myTeamInfo.m_base.m_copyMapID == 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_36), null, null, 0, MsgPriority.Low, true);
            return;
        }

        //guild
        if (recruitBtn == recruitToGuild)
        {
            // Guild recruiting needs a positive guild ID; otherwise a prompt is shown and nothing
            // is sent.
            if (Singleton<GuildManager>.Instance.guildID <= 0)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.rank_my_guild_is_null), null, null, 0, MsgPriority.Low, true);
                return;
            }

            // The button is greyed and its collider disabled, and the start time is stored on mgr.
            // OnUpdate re-enables the button once recruitCD seconds have passed.
            mgr.guildRecruitStartTime = Time.time;
            recruitToGuild.GetComponent<UISprite>().color = Color.grey;
            recruitToGuild.GetComponent<BoxCollider>().enabled = false;
            mgr.RequestTeamOp(14, 4);
        }

            //world
        else if (recruitBtn == recruitToSys)
        {
            mgr.sysRecruitStartTime = Time.time;
            recruitToSys.GetComponent<UISprite>().color = Color.grey;
            recruitToSys.GetComponent<BoxCollider>().enabled = false;
            mgr.RequestTeamOp(14, 6);
        }
    }

    /// <summary>
    /// Seconds the match button stays disabled after a click.
    /// </summary>
    float matchCDTime = 3f;

    /// <summary>
    /// Toggles whether the team can be found by matching, then locks the button for matchCDTime
    /// seconds and shows a tip describing the new state.
    /// </summary>
    public void ClickMatch(GameObject obj)
    {
        // A team of 4 or more cannot toggle matching and gets a prompt instead.
        if (mgr.myTeamInfo.m_infos.Count >= 4)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_12), null, null, 0, MsgPriority.Low, true);
            return;
        }

        matchBtnSprit.color = Color.grey;
        matchBtn.GetComponent<BoxCollider>().enabled = false;

        // The searchable flag on mgr is flipped locally without waiting for the server, and the
        // request sent and the tip text follow the new state.
        if (mgr.myTeamInfo.m_base.m_canBeSearched == 0)
        {
            mgr.RequestTeamOp(9, 1);
            mgr.myTeamInfo.m_base.m_canBeSearched = 1;
            matchTipsLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_string_34);
        }
        else
        {
            mgr.RequestTeamOp(9, 0);
            mgr.myTeamInfo.m_base.m_canBeSearched = 0;
            matchTipsLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.team_string_33);
        }

        startMatchTime = Time.time;
        matchCDFlag = true;
        matchTips.SetActive(true);
    }

    /// <summary>
    /// Member-only action that notifies the leader once per team. It needs a configured copy and
    /// remembers the use in PlayerPrefs.
    /// </summary>
    private void NoticeLeader(GameObject obj)
    {
        if (mgr.IsLeader())
        {
            return;
        }

        var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        if (map == null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_51), null, null, 0, MsgPriority.Low, true);
            return;
        }

        mgr.NoticeLeader();

        // The key combines role and team: role 42 in team 7 writes NoticeLeader_42_7 = 1. The
        // button therefore stays grey for that team even after reopening, while a new team ID
        // enables it again.
        PlayerPrefs.SetInt("NoticeLeader_" + mRoleID + "_" + mgr.myTeamInfo.m_base.m_teamID, 1);
        SetNoticeBtn();
    }

    /// <summary>
    /// Greys out and disables the notice button when the PlayerPrefs flag for this role and team is
    /// 1, and enables it otherwise.
    /// </summary>
    private void SetNoticeBtn()
    {
        var sprit = noticeLeaderBtn.GetComponent<UISprite>();
        var box = noticeLeaderBtn.GetComponent<BoxCollider>();
        if (PlayerPrefs.GetInt("NoticeLeader_" + mRoleID + "_" + mgr.myTeamInfo.m_base.m_teamID) == 1)
        {
            //不可点击
            sprit.color = Color.grey;
            box.enabled = false;
        }
        else
        {
            //可点击
            sprit.color = Color.white;
            box.enabled = true;
        }
    }

    /// <summary>
    /// True while the match button is in its cooldown; startMatchTime holds the Time.time of the
    /// click.
    /// </summary>
    bool matchCDFlag = false;
    float startMatchTime = 0;

    /// <summary>
    /// Per-frame timers: the match cooldown, the two recruit cooldowns, the assist tip and the
    /// friend-buff help. Each is checked independently.
    /// </summary>
    public override void OnUpdate()
    {
        //时间 0:匹配
        if (matchCDFlag)
        {
            // Example: a click at Time.time 100 is cleared on the first frame at 103 or later.
            // That frame re-runs SetMatchState, re-enables the button and hides the tip.
            if (Time.time - startMatchTime >= matchCDTime)
            {
                matchCDFlag = false;
                SetMatchState();
                matchBtnSprit.color = Color.white;
                matchBtn.GetComponent<BoxCollider>().enabled = true;
                matchTips.SetActive(false);
            }
        }

        //时间 2:帮会
        if (mgr.guildRecruitStartTime != 0)
        {
            // A recruit start time of 0 means no cooldown is running; ClickRecruit sets it and
            // this resets it.
            if (Time.time - mgr.guildRecruitStartTime >= recruitCD)
            {
                mgr.guildRecruitStartTime = 0;
                recruitToGuild.GetComponent<UISprite>().color = Color.white;
                recruitToGuild.GetComponent<BoxCollider>().enabled = true;
            }
        }

        //时间 3:世界
        if (mgr.sysRecruitStartTime != 0)
        {
            if (Time.time - mgr.sysRecruitStartTime >= recruitCD)
            {
                mgr.sysRecruitStartTime = 0;
                recruitToSys.GetComponent<UISprite>().color = Color.white;
                recruitToSys.GetComponent<BoxCollider>().enabled = true;
            }
        }

        //时间 4:助战切换提示
        if (showAssitTipsTime > 0)
        {
            // The assist tip set by ClickAssitSwitch hides 5 seconds after its timestamp.
            if (Time.time - showAssitTipsTime >= 5)
            {
                showAssitTipsTime = 0;
                assitTips.SetActive(false);
            }
        }

        //时间 5:好友加成tip
        if (showFriendBuffHelpTime > 0)
        {
            // The countdown is in seconds. Whenever it is not positive, the else branch forces the
            // help hidden on every frame, so the help stays visible only while a countdown is
            // running.
            showFriendBuffHelpTime -= Time.deltaTime;
        }
        else
        {
            showFriendBuffHelpTime = 0;
            if (friendBuffHelp.activeSelf)
            {
                friendBuffHelp.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Runs the client-side checks before asking the server to enter the selected copy, and shows
    /// the first problem found as a prompt.
    /// </summary>
    void ClickQuickStart(GameObject obj)
    {
        // OperateCD throttles presses to one per 3 seconds before any check.
        if (!OperateCD.OpCdHandle((int)PacketCD.TEAM_QUICK_ENTER, true, 3f))
            return;


        // Without team info all checks are skipped and the enter request at the end is sent
        // directly.
        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_infos != null)
        {
            var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
            if (map == null)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.team_string_36), null, null, 0, MsgPriority.Low, true);
                return;
            }

            // If the player's own action points are short and purchases remain, the vitality
            // purchase dialog opens instead. When no purchases remain, the member loop still runs.
            if (Database.Copy.actionPoint < map.useVitality && getMaxActionBuyTimes > Database.Copy.buyTimes)
            {
                AddActionPoint(null);
                return;
            }
            string errorString = "";

            Cfgmapsetting otherMap = null;
            Cfgmapsetting otherGroup = null;
            // Checks each member in order and stops at the first failure, showing a message that
            // starts with that member's name. The order of the branches decides which reason is
            // shown when several apply.
            for (int i = 0; i < mgr.myTeamInfo.m_infos.Count; i++)
            {
                bool isAssist = mgr.IsAssit(mgr.myTeamInfo.m_infos[i].m_playerID, (ushort)map.id);
                otherMap = Cfgmapsetting.Get(mgr.myTeamInfo.m_infos[i].m_mapID);
                otherGroup = Cfgmapsetting.Get(mgr.myTeamInfo.m_infos[i].m_groupID);

                // A member whose current map has a type other than 0 blocks entry.
                if (otherMap != null && otherMap.type != 0)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.team_string_13);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                else if (otherGroup != null && otherGroup.type == 2)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.team_string_14);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                else if (map.teamtype < mgr.myTeamInfo.m_infos.Count)
                {
                    // The team-size check does not depend on the member, so it fires on the first
                    // member who passes the earlier checks.
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                        string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_35), map.teamtype), null,
                        null, 0, MsgPriority.Low, true);
                    return;
                }
                //助战信息无体力判断
                else if (!isAssist && map.useVitality > 0 &&
                         mgr.myTeamInfo.m_infos[i].m_actionPoint < map.useVitality)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.skill_noEnoughEnergy);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                //助站信息无次数判断
                else if (!isAssist && mgr.myTeamInfo.m_infos[i].m_copyMapLeftCount <= 0 &&
                         map.daily_entercount != 9999)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.team_string_15);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                //等级判断
                else if (map != null && mgr.myTeamInfo.m_infos[i].m_level < map.playerEnter_MinLevel)
                {
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.equipExchange_levelLower);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                else if (mgr.myTeamInfo.m_infos[i].m_code == 0)
                {
                    // A member with m_code 0 blocks entry; ShowCantEnterCopyTips shows the same
                    // condition in the slot.
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.team_string_16);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
                else if (map != null &&
                         map.subtype == (int) Database.CopyType.CopyType_CircleMission &&
                         map.difficulty >
                         (int) Database.MissionType.MissionType_General &&
                         map.rank > mgr.myTeamInfo.m_infos[i].m_copyMapStar + 1)
                {
                    // Circle-mission copies above General difficulty need m_copyMapStar + 1 to be
                    // at least the map rank. For example, rank 3 needs star 2 or more.
                    errorString = mgr.myTeamInfo.m_infos[i].m_playerName +
                                  Locale.TextManager.GetText_S(Locale.TextDef.team_string_56);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, errorString, null, null, 0,
                        MsgPriority.Low, true);
                    return;
                }
            }

            //日常副本 约会
            if (Database.MapUtil.MapIsForDate(map))
            {
                // Date maps enter through the date system's own request using the appointment's id
                // and never reach the team enter request. When no appointment matches, nothing is
                // sent.
                var info = Singleton<DateUndergroundManager>.Instance.GetAppointmentByMapID(map.id);
                if (info != null)
                {
                    var vit = new U2GS_DateEnter_Request();
                    vit.m_id = (byte) info.id;
                    Network.Networker.Instance.SendMessage(vit);
                }
                return;
            }
        }

        // Reached only when every member passed, or when there was no team info at all.
        mgr.RequestTeamOp(7, 0);
    }

    /// <summary>
    /// Asks for confirmation; only the confirm button sends the leave request.
    /// </summary>
    void ClickLeave(GameObject obj)
    {
        ButtonInformation leftInfo = new ButtonInformation();
        ButtonInformation rightInfo = new ButtonInformation();
        leftInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.C_4);
        rightInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
        leftInfo.buttonDelegate = (o) =>
        {
            // The flag on mgr is set before the request, so the manager can tell that the exit
            // came from this panel.
            mgr.isExitTeamFromTeamPanel = true;
            mgr.RequestTeamOp(8, 0);
        };

        string leaveText = Locale.TextManager.GetText_S(Locale.TextDef.team_string_17);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, leaveText, leftInfo, rightInfo);
    }

    /// <summary>
    /// Redraws the four member slots. With needUpdate it also rebuilds the models, chat links,
    /// equipment requests and friend list, and it always finishes by setting the guild buff icon.
    /// </summary>
    public void UpdatePlayers(bool needUpdate = true)
    {
        if (mgr.myTeamInfo == null)
        {
            return;
        }
        if (mgr.myTeamInfo.m_infos == null)
        {
            return;
        }

        Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        // Filled slots get member data; empty slots show either the add button or a lock,
        // depending on the map's team size.
        for (int i = 0; i < players.Length; i++)
        {
            Transform player = players[i];
            // With needUpdate false, only labels and visibility are refreshed; existing models,
            // chat links and equipment requests are kept.
            if (needUpdate)
            {
                //销毁模型
                if (models[i] != null)
                {
                    models[i].Destroy();
                }
            }

            GameObject info = player.Find("info").gameObject;
            GameObject add = player.Find("add").gameObject;
            GameObject tips = player.Find("tips").gameObject;

            GameObject locked = player.Find("lock").gameObject;

            // Every add button opens the recommend panel and plays the button's sound if it
            // defines one.
            UIEventListener.Get(add).onClick = (o) =>
            {
                var button = o.GetComponent<UIButtonDefine>();
                if (button != null)
                {
                    EventSound.play(button.type);
                }

                NewTeamRecommendPanel.Open(0, 0);
            };

            if (mgr.myTeamInfo.m_infos.Count > i)
            {
                TeamMemberInfo teamMemberInfo = mgr.myTeamInfo.m_infos[i];
                // Renaming the slot to the player ID is how UpdateModel later matches an incoming
                // prop list to this slot.
                player.name = teamMemberInfo.m_playerID.ToString();
                info.SetActive(true);
                add.SetActive(false);
                tips.SetActive(false);

                UILabel copyTips = info.transform.Find("tips").GetComponent<UILabel>();
                // The helper also shows or hides the tip object, depending on whether any reason
                // text was produced.
                copyTips.text = ShowCantEnterCopyTips(teamMemberInfo, mgr.myTeamInfo.m_base.m_copyMapID,
                    copyTips.gameObject);

                //name
                info.transform.Find("Name").GetComponent<UILabel>().text =
                    (mgr.mServerID == teamMemberInfo.m_serverID)
                        ? teamMemberInfo.m_playerName
                        : teamMemberInfo.m_playerName + "[" + Locale.TextManager.GetText_S(Locale.TextDef.team_string_54) + "]";

                info.transform.Find("level").GetComponent<UILabel>().text = teamMemberInfo.m_level.ToString();
                info.transform.Find("Power").GetComponent<UILabel>().text =
                    string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_18), teamMemberInfo.m_force);
                var leader = info.transform.Find("head/leader").gameObject;

                // The crown is shown only on the slot whose player ID matches the team's leader
                // ID.
                leader.SetActive(mgr.myTeamInfo.m_base.m_leaderID == teamMemberInfo.m_playerID);

                PlayerCareer.SetHeadIcon(teamMemberInfo.m_race, teamMemberInfo.m_sex, (int)teamMemberInfo.m_career,
                    teamMemberInfo.m_head, info.transform.Find("head/icon").GetComponent<UISprite>());

                GameObject click = info.transform.Find("click").gameObject;
                UIEventListener.Get(click).onClick = ClickModel;
                UICustomDataHolder.Get(click).data = teamMemberInfo;

                //updatemodel
                if (needUpdate)
                {
                    //chat
                    bool needAdd = false;
                    // An existing entry for this player is pointed at the current slot's info
                    // transform; otherwise a new pair is added.
                    if (teamList != null)
                    {
                        for (int j = 0; j < teamList.Count; j++)
                        {
                            if (teamList[j].sendId == teamMemberInfo.m_playerID)
                            {
                                teamList[j].trans = info.transform;
                                needAdd = true;
                            }
                        }
                    }

                    if (needAdd == false)
                    {
                        NewFriendChatPanel.ChatInfoTrans chatInfoTrans =
                            new NewFriendChatPanel.ChatInfoTrans(teamMemberInfo.m_playerID, info.transform);
                        if (!teamList.Contains(chatInfoTrans))
                        {
                            teamList.Add(chatInfoTrans);
                        }
                    }

                    // A placeholder model without equipment is built first. RequestEquip asks the
                    // server for the member's full props, and UpdateModel, subscribed to
                    // ArenaPanelManager.updatePlayerModel, swaps in the equipped model.
                    InitDefaultModel(i, player, teamMemberInfo);

                    RequestEquip(teamMemberInfo.m_playerID);

                    // Applies a head picture that is already downloaded, if there is one; later
                    // downloads arrive through the onPicDownload subscription.
                    OnPicDownloadHandler(teamMemberInfo.m_playerID);
                }
            }
            else
            {
                // An empty slot drops its model so that no stale member stays on screen.
                if (models[i] != null)
                {
                    models[i].Destroy();
                    models[i] = null;
                }

                // teamList entries are removed by player id, dropping any player no longer in the
                // team.
                if (teamList.Count > i)
                {
                    teamList.RemoveAll(t =>
                    {
                        for (int k = 0; k < mgr.myTeamInfo.m_infos.Count; k++)
                        {
                            if (mgr.myTeamInfo.m_infos[k].m_playerID == t.sendId)
                            {
                                return false;
                            }
                        }
                        return true;
                    });
                }

                info.SetActive(false);
                tips.SetActive(true);
                if (map == null)
                {
                    add.SetActive(true);
                    locked.SetActive(false);
                }
                else
                {
                    // Slot i, counted from 0, is locked when the map's team size is smaller than i
                    // + 1. For example, teamtype 2 locks slots 2 and 3 and leaves slots 0 and 1
                    // addable.
                    if (map.teamtype < (i + 1))
                    {
                        add.SetActive(false);
                        locked.SetActive(true);
                    }
                    else
                    {
                        add.SetActive(true);
                        locked.SetActive(false);
                    }
                }
            }
        }

        // Requests the friend list again; CheckFriendBuff, subscribed to the list update event,
        // then redraws the friend flags and icon.
        if (needUpdate)
        {
            Singleton<FriendsManager>.Instance.RequestAllListByType((int)Friend2Type.FriendType);
        }

        // The guild buff shows as soon as any other member shares the player's nonzero guild ID,
        // and the method returns there. Otherwise the icon is hidden.
        for (int i = 0; i < mgr.myTeamInfo.m_infos.Count; i++)
        {
            if (Singleton<GuildManager>.Instance.guildID != 0 &&
                mgr.myTeamInfo.m_infos[i].m_playerID != PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID) &&
                Singleton<GuildManager>.Instance.guildID == mgr.myTeamInfo.m_infos[i].m_guildID)
            {
                guildBuffIcon.SetActive(true);
                return;
            }
        }
        guildBuffIcon.SetActive(false);
    }

    /// <summary>
    /// Redraws the per-slot friend and guild flags from the friend list and sets the friend buff
    /// icon if any other member is a friend.
    /// </summary>
    void CheckFriendBuff(List<Friend2InfoSimple> allFriends)
    {
        bool hasFriend = false;

        GameObject friendFlag = null;
        GameObject guildFlag = null;

        TeamMemberInfo teamMemberInfo = null;

        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
        if (allFriends != null && mgr.myTeamInfo != null && mgr.myTeamInfo.m_infos != null)
        {
            for (int i = 0; i < mgr.myTeamInfo.m_infos.Count; i++)
            {
                // Indexing players by member position assumes no more than 4 members.
                friendFlag = players[i].Find("info/friendFlag").gameObject;
                guildFlag = players[i].Find("info/guildFlag").gameObject;

                friendFlag.SetActive(false);
                guildFlag.SetActive(false);

                teamMemberInfo = mgr.myTeamInfo.m_infos[i];

                if (teamMemberInfo.m_playerID != props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID))
                {
                    // Friendship takes precedence: a member who is both a friend and a guildmate
                    // shows only the friend flag. The local player's own slot gets neither flag.
                    if (Singleton<FriendsManager>.Instance.IsMyFriendByRoleId(teamMemberInfo.m_playerID))
                    {
                        hasFriend = true;
                        friendFlag.SetActive(true);
                        guildFlag.SetActive(false);
                    }
                    else if (teamMemberInfo.m_guildID != 0 &&
                             teamMemberInfo.m_guildID == Singleton<GuildManager>.Instance.guildID)
                    {
                        friendFlag.SetActive(false);
                        guildFlag.SetActive(true);
                    }
                }
            }
        }

        // With a null list or no team data both loops are skipped and the icon is hidden.
        friendBuffIcon.SetActive(hasFriend);
    }

    /// <summary>
    /// 显示不能加入队伍的提示
    /// </summary>
    /// <param name="info"></param>
    string ShowCantEnterCopyTips(TeamMemberInfo info, int copyID, GameObject tipObj)
    {
        // A member with m_code 0 gets a single fixed text, and the other checks are skipped.
        if (info.m_code == 0)
        {
            tipObj.SetActive(true);
            return Locale.TextManager.GetText_S(Locale.TextDef.team_string_19);
        }

        string tipStr = "";
        var mapCfg = Database.Cfgmapsetting.Get(info.m_mapID);
        // Being inside a map whose type is not 0 takes precedence over having a group ID, and both
        // skip the copy checks below.
        bool isInTeamCopy = mapCfg != null && mapCfg.type != 0;
        if (isInTeamCopy || info.m_groupID > 0)
        {
            //副本中判断
            if (isInTeamCopy)
            {
                tipStr += Locale.TextManager.GetText_S(Locale.TextDef.team_string_43);
            }
            else
            {
                tipStr += Locale.TextManager.GetText_S(Locale.TextDef.team_string_42);
            }
        }
        else
        {
            var map = Database.Cfgmapsetting.Get(copyID);
            if (map != null)
            {
                ////助站信息无体力判断
                if (mgr.IsAssit(info.m_playerID, (ushort)copyID))
                {
                    // Assisting members skip the vitality and count checks, but the level and
                    // circle-mission checks below still apply.
                    tipStr += Locale.TextManager.GetText_S(Locale.TextDef.team_string_31);
                }
                //体力判断
                else if (map.useVitality > 0 && info.m_actionPoint < map.useVitality)
                {
                    tipStr += Locale.TextManager.GetText_S(Locale.TextDef.skill_noEnoughEnergy) + " ";
                }
                //次数判断
                else if (info.m_copyMapLeftCount <= 0 && map.daily_entercount != 9999)
                {
                    // The VIP card adds entries only for copies whose subtype equals the card
                    // effect's Param2, and only while the card is active.
                    var vipCardEffect = Singleton<WelfareManager>.Instance.GetVipCardEffect((int)VipCardEffectType.RaidsCopyExtraCount);
                    if (map.subtype == vipCardEffect.Param2)
                    {
                        var vipOpen = 0;
                        var started = Singleton<WelfareManager>.Instance.CheckVipOpen((int)VipType.VipCard, out vipOpen);
                        // Example: daily count 5 with an active card whose Param1 is 1 produces
                        // "0/6 ", and an inactive card produces "0/5 ".
                        tipStr += "0/" +(map.daily_entercount + (started ? vipCardEffect.Param1 : 0))+ " ";
                    }
                    else
                    {
                        tipStr += "0/" + map.daily_entercount + " ";
                    }
                }
                //等级判断
                if (map.playerEnter_MinLevel > info.m_level)
                {
                    // The level and circle-mission reasons are appended independently of the
                    // branch above, so one member can show several reasons.
                    tipStr += Locale.TextManager.GetText_S(Locale.TextDef.team_string_20) + " ";
                }
                //Challenge Circle Mission
                if (map.subtype == (int) Database.CopyType.CopyType_CircleMission
                    && map.difficulty > (int) Database.MissionType.MissionType_General
                    && map.rank > info.m_copyMapStar + 1)
                {
                    tipStr += Locale.TextManager.GetText_S(Locale.TextDef.team_string_56);
                }
            }
        }

        // The tip object is hidden when no reason applies.
        tipObj.SetActive(!string.IsNullOrEmpty(tipStr));
        return tipStr;
    }

    /// <summary>
    /// Builds a preview model from a prop list. It scans the equipment for the body and weapon IDs,
    /// applies fashion, and parents the model under the given point.
    /// </summary>
    PlayerSkinUI InitModel(GS2U_SendPropList info, GameObject model)
    {
        var equipList = info.m_equipIDList;
        int equipWeapon = 0;
        int equipBody = 0;
        if (equipList != null)
        {
            for (int i = 0; i < equipList.Count; ++i)
            {
                var equip = equipList[i];
                if (equip == null)
                    continue;

                var itemCfg = Database.Cfgequipment.GetFromDict(equip.m_equipID);
                if (itemCfg == null)
                {
                    continue;
                }

                // Type 3 fills equipBody and Type 0 fills equipWeapon. If several items match, the
                // last one in the list wins, and IDs without config are skipped.
                if (itemCfg.Type == 3)
                {
                    equipBody = itemCfg.ID;
                }

                if (itemCfg.Type == 0)
                {
                    equipWeapon = itemCfg.ID;
                }
            }
        }

        PlayerSkinUI mModel = new PlayerSkinUI(info.m_race, info.m_sex, info.m_career,
            info.m_head, equipWeapon, equipBody,
            info.m_wingLevel, UniScene.LayerUtils.UIRole, "");

        // New models start hidden while the panel's hasHide is set, matching OnInsertToList.
        if (hasHide)
            mModel.hideUIModel = true;

        mModel.SetFashion(info.m_fashionIDs);

        // The same offset, rotation and scale argument are used for both placeholders and updated
        // models.
        mModel.SetModelParent(model, model, new Vector3(10f, 180f, 0f), 300);

        return mModel;
    }

    #region ClickCopy

    /// <summary>
    /// Asks the server for a player's full properties; the reply is expected to reach UpdateModel.
    /// </summary>
    void RequestEquip(ulong playerID)
    {
        U2GS_RequestPlayerInfo equipReq = new U2GS_RequestPlayerInfo();
        equipReq.m_roleID = playerID;
        Network.Networker.Instance.SendMessage(equipReq);
    }

    /// <summary>
    /// Builds the copy picker: category titles on the left and copy rows on the right. It
    /// auto-selects the requested or current copy and shows the first category.
    /// </summary>
    void InitCopy()
    {
        // Built only once per panel: when the left grid already has titles, nothing is rebuilt, so
        // later level or config changes show only in a new panel.
        if (this.copyGrid.transform.childCount > 0)
        {
            return;
        }
        int level = WorldState.activeScene.GetLocalPlayer().GetProp_Level();

        // Fills the five daily lists from the manager when any of them is still empty.
        if (dailysPVE.Count == 0
            || dailysPVP.Count == 0
            || dailyGod.Count == 0
            || dailyDefence.Count == 0
            || dailysSlime.Count==0)
        mgr.InitDailyData(out dailysPVE, out dailysPVP, out dailyGod, out dailyDefence, out dailysSlime);

            //副本
            CreatDailyCopy(dailysPVE, TeamCopyType.NormalDaily,
                0, requestMapID, level);

        //竞技场
        CreatDailyCopy(dailysPVP, TeamCopyType.AthleticDaily,
            0, requestMapID, level);

        //约会
        CreatDailyForDate(
            0, requestMapID, level);

        //女神的试炼
        CreatDailyCopy(dailyGod, TeamCopyType.God,
            0, requestMapID, level);

        //元素防卫战
        CreatDailyCopy(dailyDefence, TeamCopyType.ElementalDefense,
            0, requestMapID, level);

        //史莱姆的秘密
        CreatDailyCopy(dailysSlime, TeamCopyType.SlimeSecret,
            0, requestMapID, level);

        //挑战副本
        CreatChallengeCopy(level);

        //曦茫大陆
        CreatHellCopy(level);


        // Clicking the first title shows its copies on the right, so the creation order above
        // decides which category is shown first.
        if (this.copyGrid.transform.childCount > 0)
        {
            ClickCopyTittle(this.copyGrid.transform.GetChild(0).gameObject);
            this.copyGrid.transform.GetChild(0).GetComponent<UIToggle>().SetValue(true);
        }

        // The grids are repositioned on the next update rather than immediately.
        copyGrid.repositionNow = true;
        copyRightGrid.repositionNow = true;
    }

    /// <summary>
    /// Adds a left-side category title. Its TeamCopyInfo marks it as a title with map 0 and the
    /// category type, and ShowCopy uses that type to pick the right-side rows.
    /// </summary>
    GameObject CreatCopyTittle(string objName, string name, int type)
    {
        GameObject tittleObj = NGUITools.AddChild(this.copyGrid.gameObject, copyTittleTmp);
        tittleObj.SetActive(true);
        tittleObj.name = objName;
        tittleObj.transform.Find("Label").GetComponent<UILabel>().text = name;
        tittleObj.transform.Find("tittleTmp/Label").GetComponent<UILabel>().text = name;
        UICustomDataHolder.Get(tittleObj).data = new TeamCopyInfo(true, 0, type, true, "");
        UIEventListener.Get(tittleObj).onClick = ClickCopyTittle;
        return tittleObj;
    }

    /// <summary>
    /// Adds a hell-copy row when the group star and the player's level both meet the map's
    /// requirements, otherwise returns null. These rows always show the infinite entry text.
    /// </summary>
    GameObject CreatCopyForHell(int starLevel, int level, Database.Cfgmapsetting map, string objName, int type)
    {
        if (map == null)
            return null;

        if (starLevel < map.rank || level < map.playerEnter_MinLevel)
            return null;

        GameObject copyObj = NGUITools.AddChild(this.copyRightGrid.gameObject, copyTmp);
        copyObj.SetActive(true);
        copyObj.name = objName;

        UILabel label = copyObj.transform.Find("Label").GetComponent<UILabel>();
        UILabel labelOn = copyObj.transform.Find("select/Label").GetComponent<UILabel>();
        UILabel labelLevel = copyObj.transform.Find("Level").GetComponent<UILabel>();
        UILabel labelTime = copyObj.transform.Find("Time").GetComponent<UILabel>();
        label.text = map.show_name;
        labelOn.text = label.text;
        labelLevel.text = map.playerEnter_MinLevel.ToString();
        labelTime.text = Locale.TextManager.GetText_S(Locale.TextDef.common_wipe_infiniti);

        UICustomDataHolder.Get(copyObj).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UIEventListener.Get(copyObj).onClick = ClickCopy;

        return copyObj;
    }

    /// <summary>
    /// Adds a copy row with its level label and the entries left. It returns null when the player's
    /// level is below the map's minimum, so callers must skip null.
    /// </summary>
    GameObject CreatCopy(string objName, int vipEffect, Database.Cfgmapsetting map, int type, int level)
    {
        if (level < map.playerEnter_MinLevel)
            return null;

        GameObject copyObj = NGUITools.AddChild(this.copyRightGrid.gameObject, copyTmp);
        copyObj.SetActive(true);

        if (type == (int)TeamCopyType.UndergroundDate)
        {
            var appdata = Singleton<DateUndergroundManager>.Instance.GetAppointmentDataInfoByMap(map.id);
            // For date copies the lock shows unless the appointment data exists and has valid ==
            // 1.
            copyObj.transform.Find("lock").gameObject.SetActive(appdata == null || appdata.valid != 1);
        }

        copyObj.name = objName;

        UILabel label = copyObj.transform.Find("Label").GetComponent<UILabel>();
        UILabel labelOn = copyObj.transform.Find("select/Label").GetComponent<UILabel>();
        UILabel labelLevel = copyObj.transform.Find("Level").GetComponent<UILabel>();
        UILabel labelTime = copyObj.transform.Find("Time").GetComponent<UILabel>();
        // For minimum level 30 the label reads 【30, then levelStr, then 】, then show_name.
        label.text = "【"+ map.playerEnter_MinLevel +levelStr + "】" + map.show_name;
        labelOn.text = label.text;
        labelLevel.text = map.playerEnter_MinLevel.ToString();

        if (map != null)
        {
            int mapEnterCount = Singleton<DailyManager>.Instance.GetMapEnterCount(map.id, 1);
            if (map.daily_entercount == 9999)
            {
                assitSwitch.SetActive(map.useVitality > 0);
                labelTime.text = Locale.TextManager.GetText_S(Locale.TextDef.common_wipe_infiniti);
            }
            else
            {
                assitSwitch.SetActive(true);
                var vipCardEffect = Singleton<WelfareManager>.Instance.GetVipCardEffect(vipEffect);
                var started = Singleton<WelfareManager>.Instance.CheckVipOpenByEffect(vipEffect);
                var vipExtraCount =started && vipCardEffect != null? vipCardEffect.Param1:0;
                var extraCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(map.id, 106);
                // Entries left = daily count + bought entries + VIP extra − entries used. For
                // example, 3 + 1 + 1 − 2 shows 3.
                var leftCount = map.daily_entercount + extraCount + vipExtraCount;
                labelTime.text = (leftCount - mapEnterCount).ToString();
            }
        }

        UICustomDataHolder.Get(copyObj).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UIEventListener.Get(copyObj).onClick = ClickCopy;

        return copyObj;
    }

    void SetCopyName(UILabel label, string text, GameObject obj)
    {
        var width = label.width;
        obj.SetActive(width < (text.ToCharArray().Length * label.fontSize));
    }

    /// <summary>
    /// Adds one category title and a row for each team map of the given dailies, auto-selecting the
    /// row that matches the request or the team's current copy.
    /// </summary>
    void CreatDailyCopy(List<Database.CfgDailyInterface> dailys, TeamCopyType type, int vipEffect, int mRequestMapID, int level)
    {
        int _type = (int) type;
        for (int i = 0; i < dailys.Count; i++)
        {
            if (i == 0)
            {
                // One title per category, created together with the first daily entry.
                CreatCopyTittle(_type.ToString(), mgr.CopyTypeStr(_type), _type);
            }

            Database.CfgDailyInterface daily = dailys[i];
            foreach (int[] id in daily.mapid_team)
            {
                // Each mapid_team entry is an int array whose index 1 holds the map ID.
                int level_id = id[1];
                Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(level_id);
                GameObject objCopy = CreatCopy((map.id).ToString(), vipEffect, map, _type, level);
                if (objCopy == null)
                    continue;
                // Without a requested map, the team's current copy is auto-selected; with one,
                // only the requested map is.
                if (mRequestMapID == 0)
                {
                    if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
                        mgr.myTeamInfo.m_base.m_copyMapID == map.id)
                    {
                        ClickCopy(objCopy);
                    }
                }
                else
                {
                    if (map.id == mRequestMapID)
                    {
                        ClickCopy(objCopy);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the date category from the appointment list, one row per appointment map, using the
    /// same auto-select rule as CreatDailyCopy.
    /// </summary>
    void CreatDailyForDate(int vipEffect, int mRequestMapID, int level)
    {
        int type = (int) TeamCopyType.UndergroundDate;

        var appointments = Singleton<DateUndergroundManager>.Instance.AppointmentDateInfos;
        for (int i = 0; i < appointments.Count; i++)
        {
            var mapid = appointments[i].cfg.mapid;
            var map = Database.Cfgmapsetting.Get(mapid);

            // The loop ends at the first appointment whose map needs a higher level than the
            // player, so entries after it are not listed.
            if (map.playerEnter_MinLevel > level)
                return;

            if (i == 0)
            {
                CreatCopyTittle(type.ToString(), mgr.CopyTypeStr(type), type);
            }

            GameObject objCopy = CreatCopy((map.id).ToString(), vipEffect, map, type, level);
            if (objCopy == null)
                continue;

            if (mRequestMapID == 0)
            {
                if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
                    mgr.myTeamInfo.m_base.m_copyMapID == map.id)
                {
                    ClickCopy(objCopy);
                }
            }
            else
            {
                if (map.id == mRequestMapID)
                {
                    ClickCopy(objCopy);
                }
            }
        }
    }

    /// <summary>
    /// Adds circle-mission rows. It skips maps with team type 0, maps above the player's level and
    /// maps harder than Hard, and creates the title only when the first row qualifies.
    /// </summary>
    void CreatChallengeCopy(int lplevel)
    {
        int type = (int) Database.CopyType.CopyType_CircleMission;

        var tempCircleMission = Database.Copy.difficultys((int) Database.CopyType.CopyType_CircleMission);
        if (tempCircleMission != null)
        {
            foreach (var VARIABLE in tempCircleMission)
            {
                for (int j = 0; j < VARIABLE.Value.Count; j++)
                {
                    if (VARIABLE.Value[j].m_map.teamtype == 0 ||
                        VARIABLE.Value[j].m_map.playerEnter_MinLevel > lplevel ||
                        VARIABLE.Value[j].m_map.difficulty > (int) Database.MissionType.MissionType_Hard)
                    {
                        continue;
                    }

                    // The title is looked up by its object name, the category type as a string, so
                    // it is created once.
                    var tittleTrans = this.copyGrid.transform.Find(type.ToString());
                    if (tittleTrans == null)
                    {
                        CreatCopyTittle(type.ToString(), mgr.CopyTypeStr(type), type);
                    }

                    // Challenge rows are named after the dictionary key rather than the map ID.
                    GameObject objCopy = CreatCopy(VARIABLE.Key.ToString(), 6, VARIABLE.Value[j].m_map, type, lplevel);
                    if (objCopy == null)
                        continue;
                    if (requestMapID == 0)
                    {
                        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
                            mgr.myTeamInfo.m_base.m_copyMapID == VARIABLE.Value[j].m_map.id)
                        {
                            ClickCopy(objCopy);
                        }
                    }
                    else
                    {
                        if (VARIABLE.Value[j].m_map.id == requestMapID)
                        {
                            ClickCopy(objCopy);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds hell-copy rows grouped by difficulty and instance group. Each group's unlocked star,
    /// plus one, gates which ranks appear.
    /// </summary>
    void CreatHellCopy(int level)
    {
        //曦茫大陆
        var cfgCopys = Database.Copy.InstanceGroup_RankCopyDic();
        if (cfgCopys != null)
        {
            int instanceCount = 0; //一个难度的总个数
            int star = 0; //星级
            Dictionary<int, Database.Copy.CopyData> cfgCopyDic = null;
            Database.Copy.CopyData cfgCopy = null;
            string parentKey = ""; //key parent
            int type = 0; //type child

            string tittleName = "";

            foreach (var item in cfgCopys)
            {
                cfgCopyDic = item.Value;
                instanceCount = cfgCopyDic.Count;

                // One more than the stored group star, so a group with star 0 shows rank 1 maps.
                star = Singleton<CopyManager>.Instance.GetInstanceGroupStar(item.Key) + 1;
                // Reads keys 1 to Count, so each inner dictionary must be keyed contiguously from
                // 1; a missing key throws.
                for (int j = 1; j <= instanceCount; j++)
                {
                    cfgCopy = cfgCopyDic[j];
                    if (cfgCopy == null || cfgCopy.m_map.teamtype == 0 || star < cfgCopy.m_map.rank ||
                        level < cfgCopy.m_map.playerEnter_MinLevel)
                        continue;

                    // Difficulty 2 with group 3 gives the title name "23" and type 23. The title
                    // and its rows share that type, so ShowCopy can match them.
                    parentKey = cfgCopy.m_map.difficulty + ("" + cfgCopy.m_map.Instance_group);
                    type = cfgCopy.m_map.difficulty * 10 + cfgCopy.m_map.Instance_group;

                    var tittleTrans = this.copyGrid.transform.Find(parentKey);
                    if (tittleTrans == null)
                    {
                        tittleName = cfgCopy.m_map.desc +
                                    Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_6);
                        CreatCopyTittle(parentKey, tittleName, type);
                    }

                    GameObject objCopy = CreatCopyForHell(star, level, cfgCopy.m_map, parentKey, type);
                    if (objCopy == null)
                        continue;
                    if (requestMapID == 0)
                    {
                        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
                            mgr.myTeamInfo.m_base.m_copyMapID == cfgCopy.m_map.id)
                        {
                            ClickCopy(objCopy);
                        }
                    }
                    else
                    {
                        if (cfgCopy.m_map.id == requestMapID)
                        {
                            ClickCopy(objCopy);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clicking another member's model asks the friends manager to look that player up. Clicking
    /// your own model, or one with no data, does nothing.
    /// </summary>
    void ClickModel(GameObject obj)
    {
        TeamMemberInfo tmi = UICustomDataHolder.Get(obj).data as TeamMemberInfo;

        if (tmi == null)
        {
            return;
        }

        var props = PelnoTra.LPersistentData.props;
        if (props == null)
        {
            return;
        }

        if (props.GetBaseProp<ulong>(RolebaseAttribute.RoleID) == tmi.m_playerID)
        {
            return;
        }

        Singleton<FriendsManager>.Instance.ReqestFriendForLook(tmi.m_playerID);
    }

    //点击副本类型
    void ClickCopyTittle(GameObject tittleObj)
    {
        // Only objects carrying TeamCopyInfo react; the title's copyType decides which rows
        // ShowCopy reveals.
        TeamCopyInfo tci = UICustomDataHolder.Get(tittleObj).data as TeamCopyInfo;
        if (tci == null)
        {
            return;
        }
        ShowCopy(tci);
    }

    /// <summary>
    /// Scrolls the right list back to the start, then shows only the non-title rows whose copyType
    /// matches the chosen category and hides every other row that has data.
    /// </summary>
    void ShowCopy(TeamCopyInfo tci)
    {
        this.copyRightGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        for (int i = 0; i < this.copyRightGrid.transform.childCount; i++)
        {
            TeamCopyInfo tcInfo =
                UICustomDataHolder.Get(this.copyRightGrid.transform.GetChild(i).gameObject).data as TeamCopyInfo;
            if (tcInfo != null)
            {
                if (tcInfo.isTittle == false && tci.copyType == tcInfo.copyType)
                {
                    this.copyRightGrid.transform.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    this.copyRightGrid.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        copyRightGrid.Reposition();
    }

    /// <summary>
    /// Sets the current copy label from a map ID. It also shows the overflow point, shows the
    /// assist switch when the copy has limited entries or costs vitality, and checks the switch
    /// from manager state.
    /// </summary>
    public void UpdateCurrentCopyLabel(int mapID)
    {
        var map = Database.Cfgmapsetting.Get(mapID);
        if (map != null)
        {
            currentSelectCopyLabel.text = map.show_name;
            // The point is shown when the label's width is below character count × font size. For
            // example, width 200 with font size 24 and 10 characters gives 240, so it shows.
            currentSelectpointLabel.gameObject.SetActive(currentSelectCopyLabel.width <
                                                         (map.show_name.ToCharArray().Length *
                                                          currentSelectCopyLabel.fontSize));
            assitSwitch.SetActive(map.daily_entercount != 9999 || map.useVitality > 0);
            if (assitSwitch.activeSelf)
            {
                assitSelect.SetActive(mgr.IsAssit(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), (ushort)map.id));
            }
        }
    }

    /// <summary>
    /// Handles a copy row click. It refuses locked date copies and highlights the row, refuses
    /// copies above the player's level, updates the labels and assist switch, and if leader asks to
    /// change the team's copy.
    /// </summary>
    void ClickCopy(GameObject copyObj)
    {
        TeamCopyInfo tci = UICustomDataHolder.Get(copyObj).data as TeamCopyInfo;
        //日常副本 约会
        if (tci != null && tci.copyType == (int)TeamCopyType.UndergroundDate)
        {
            var appdata = Singleton<DateUndergroundManager>.Instance.GetAppointmentDataInfoByMap(tci.mapID);
            // For a locked date copy (valid 0), the config params are joined with 、, so A and B
            // become A、B. They are shown in the prompt, and the row is not selected.
            if (appdata != null && appdata.valid == 0)
            {
                var paramText = "";
                var param = appdata.cfg.param;
                for (int i = 0; i < param.Length; i++)
                {
                    if (i == param.Length - 1)
                    {
                        paramText += param[i];
                    }
                    else
                    {
                        paramText += param[i] + "、";
                    }
                }

                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_53), paramText), null, null, 0,
                    MsgPriority.Low, true);
                return;
            }
        }

        // The highlight is moved before the checks below, so a row refused for level still stays
        // highlighted.
        if (currentSelectCopyObj != null)
        {
            currentSelectCopyObj.transform.Find("select").gameObject.SetActive(false);
        }
        currentSelectCopyObj = copyObj;
        currentSelectCopyObj.transform.Find("select").gameObject.SetActive(true);

        // Clicking the team's current copy only closes the picker.
        if (tci != null && mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
            tci.mapID == mgr.myTeamInfo.m_base.m_copyMapID)
        {
            copyPanel.SetActive(false);
            return;
        }

        int level = WorldState.activeScene.GetLocalPlayer().GetProp_Level();
        if (tci != null)
        {
            var map = Database.Cfgmapsetting.Get(tci.mapID);
            if (map.playerEnter_MinLevel > level)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipExchange_levelLower), null, null, 0, MsgPriority.Low, true);
                return;
            }

            currentSelectCopyLabel.text = tci.copyName;
            currentSelectpointLabel.gameObject.SetActive(currentSelectCopyLabel.width <
                                                         (tci.copyName.ToCharArray().Length *
                                                          currentSelectCopyLabel.fontSize));

            if (map != null)
            {
                int mapEnterCount = Singleton<DailyManager>.Instance.GetMapEnterCount(map.id, 1);
                if (map.daily_entercount == 9999)
                {
                    assitSwitch.SetActive(map.useVitality > 0);
                    countLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.common_wipe_infiniti);
                }
                else
                {
                    assitSwitch.SetActive(true);
                    var extraCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(map.id, 106);
                    // Entries left = daily count + bought entries − entries used. For example, 3 +
                    // 1 − 2 shows 2.
                    var leftCount = map.daily_entercount + extraCount;
                    countLabel.text = (leftCount - mapEnterCount).ToString();
                }
            }
            assitSelect.SetActive(mgr.IsAssit(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), (ushort)map.id));
            // The clicked row's data is written back onto the selected row object.
            UICustomDataHolder.Get(currentSelectCopyObj).data = tci;

            // Only the leader sends the change, and only when the copy differs; others see the
            // selection locally.
            if (mgr.IsLeader() && mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null &&
                mgr.myTeamInfo.m_base.m_copyMapID != tci.mapID)
            {
                mgr.RequestTeamOp(6, (ulong)tci.mapID);

                // The warning is shown after the request when the team already has more members
                // than the new copy allows.
                if (map.teamtype < mgr.myTeamInfo.m_infos.Count)
                {
                    ShowOverNumTips(map.teamtype);
                }
            }

            // Refreshes the entry count, the purchase button and the cost table for the new copy.
            InitBuyCopyEnterTimesData();
        }

        copyPanel.SetActive(false);
    }

    //model
    void InitDefaultModel(int index, Transform tran, TeamMemberInfo tmi)
    {
        // Builds a minimal prop list from the team data, with no equipment or fashion, so the slot
        // shows a basic model until UpdateModel replaces it.
        var info = new GS2U_SendPropList();
        info.m_race = (sbyte) tmi.m_race;
        info.m_sex = (sbyte) tmi.m_sex;
        info.m_head = tmi.m_head;
        info.m_career = tmi.m_career;
        info.m_roleID = tmi.m_playerID;

        models[index] = InitModel(info, tran.transform.Find("Model/Point").gameObject);
    }

    /// <summary>
    /// Replaces the model in the slot whose transform name equals the role ID. Only the first match
    /// is updated, and a prop list for a player not in any slot is ignored.
    /// </summary>
    void UpdateModel(GS2U_SendPropList info)
    {
        //遍历Transform.Name
        Transform tran = null;
        for (int i = 0; i < players.Length; i++)
        {
            tran = players[i];
            if (tran.name != info.m_roleID.ToString())
            {
                continue;
            }

            if (models[i] != null)
            {
                models[i].Destroy();
                models[i] = null;
            }
            models[i] = InitModel(info, tran.transform.Find("Model/Point").gameObject);
            return;
        }
    }

    #endregion

    /// <summary>
    /// Public hook that refreshes the entry count and purchase data for the current copy.
    /// </summary>
    public void UpdateEnterCount()
    {
        InitBuyCopyEnterTimesData();
    }

    /// <summary>
    /// Offers to buy one more entry for the team's copy. It refuses at the map's purchase cap and
    /// offers recharge when neither diamond balance covers the next cost.
    /// </summary>
    void BuyCopyEnterTimes(GameObject go)
    {
        if (mgr.myTeamInfo.m_base == null)
            return;
        var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        if (map == null)
            return;
        // Despite the variable's name, this is the number of entries already bought; it is
        // compared with the map's buytime cap.
        var leftTimes = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(map.id, 106);
        var maxTimes = map.buytime;
        if (leftTimes >= maxTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buymax), null, null, 0,
                MsgPriority.Low, true);
            return;
        }

        var localPlayer = WorldState.activeScene.GetLocalPlayer();
        // The cost is looked up for the next purchase, so after 1 purchase the price for purchase
        // 2 is shown.
        var curCost = GetBuyTimesCostByTimes(leftTimes + 1);
        var bindDiamond = localPlayer.props.GetBaseProp<Int32>(RolebaseAttribute.BindDiamond);
        var unBindDiamond = localPlayer.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond);
        ButtonInformation okData = new ButtonInformation();
        ButtonInformation cancelData = new ButtonInformation();
        cancelData.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

        string buyTimesMsg = "";
        // Either the bound or the unbound balance alone must cover the cost; the two are not added
        // together.
        if (curCost <= bindDiamond || curCost <= unBindDiamond)
        {
            // Example: buytime 3 with 1 bought shows 2 purchases remaining.
            var leftBuyTimes = maxTimes - leftTimes;
            okData.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            okData.buttonDelegate += o =>
            {
                var req = new U2GS_buy_action_count();
                req.m_copyMapID = (ushort) map.id;
                Networker.Instance.SendMessage(req);
            };
            buyTimesMsg = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buy), curCost,
                leftBuyTimes);
        }
        else
        {
            okData.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
            // Assigned rather than added, so the recharge action is the only confirm handler.
            okData.buttonDelegate = o =>
            {
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };
            buyTimesMsg = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            buyTimesMsg = string.Format(buyTimesMsg, curCost);
        }


        // The message type constant groups this dialog as the map purchase box.
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, buyTimesMsg, okData, cancelData,
            (int) MessageType.MapBuyTimesMessageBox);
    }

    /// <summary>
    /// Returns the cost of the last key enumerated that is at or below times. For keys added in
    /// ascending order, {1:10, 3:20, 5:50} with times 4 gives 20. When no key qualifies, index
    /// stays 0 and the cost is 0 unless a key 0 exists.
    /// </summary>
    public int GetBuyTimesCostByTimes(int times)
    {
        var index = 0;
        foreach (var item in curMapBuyTimesCostMap)
        {
            if (item.Key <= times)
            {
                index = item.Key;
            }
        }

        if (curMapBuyTimesCostMap.ContainsKey(index))
        {
            return curMapBuyTimesCostMap[index];
        }

        return 0;
    }


    /// <summary>
    /// Updates the count label and the purchase button for the team's copy, and rebuilds the cost
    /// table whenever the button is shown.
    /// </summary>
    private void InitBuyCopyEnterTimesData()
    {
        // Copy map ID 0 hides the purchase button and leaves the count label as it was.
        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_base != null && mgr.myTeamInfo.m_base.m_copyMapID == 0)
        {
            addCount.SetActive(false);
            return;
        }

        var map = Database.Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
        if (map == null)
        {
            addCount.SetActive(false);
            return;
        }

        var mapEnterCount = Singleton<DailyManager>.Instance.GetMapEnterCount(map.id, 1);
        var extraCount = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(map.id, 106);
        if (map == null)
        {
            addCount.SetActive(false);
            return;
        }

        if (map.daily_entercount == 9999)
        {
            assitSwitch.SetActive(map.useVitality > 0);
            addCount.SetActive(false);
            countLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.common_wipe_infiniti);
            return;
        }

        assitSwitch.SetActive(true);
        var leftCount = map.daily_entercount + extraCount;
        countLabel.text = (leftCount - mapEnterCount).ToString();

        // Once bought entries reach the map's buytime, the button hides and the cost table is not
        // rebuilt.
        if (extraCount >= map.buytime)
        {
            addCount.SetActive(false);
            return;
        }

        addCount.SetActive(true);

        #region buy cost init

        // Each buycost entry is a [threshold, cost] pair; a repeated threshold would make Add
        // throw.
        curMapBuyTimesCostMap.Clear();
        var costItems = map.buycost;
        for (int i = 0; i < costItems.Length; i++)
        {
            curMapBuyTimesCostMap.Add(costItems[i][0], costItems[i][1]);
        }

        #endregion
    }


    /// <summary>
    /// Offers to buy action points. It refuses at the global cap, confirms when either diamond
    /// balance covers the next purchase, and otherwise offers recharge.
    /// </summary>
    void AddActionPoint(GameObject go)
    {
        PelnoTra.LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
        // The cost comes from CopyManager for purchase number buyTimes + 1.
        int curCost = Singleton<CopyManager>.Instance.GetBuyVitCostByTimes(Database.Copy.buyTimes + 1);
        Int32 unBindDiamond = localPlayer.props.GetBaseProp<Int32>(RolebaseAttribute.BindDiamond);
        Int32 bindDiamond = localPlayer.props.GetBaseProp<Int32>(RolebaseAttribute.Diamond);
        // The cap check runs after the cost lookup but before any dialog is shown.
        if (getMaxActionBuyTimes <= Database.Copy.buyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buymax), null, null, 0,
                MsgPriority.Low, true);
            return;
        }

        ButtonInformation okData = new ButtonInformation();
        ButtonInformation cancelData = new ButtonInformation();
        cancelData.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

        string buyTimesMsg = "";
        // As in BuyCopyEnterTimes, either balance alone must cover the cost.
        if (curCost <= unBindDiamond || curCost <= bindDiamond)
        {
            okData.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            okData.buttonDelegate += delegate(GameObject o)
            {
                Network.Messages.U2GS_buy_action_point req = new Network.Messages.U2GS_buy_action_point();
                Network.Networker.Instance.SendMessage(req);
            };
            buyTimesMsg =
                string.Format(
                    Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_vitality_buy_inquiry),
                    curCost, Singleton<CopyManager>.Instance.VitDelta());

            buyTimesMsg = string.Format(buyTimesMsg, curCost);
        }
        else
        {
            okData.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
            okData.buttonDelegate = o =>
            {
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };
            buyTimesMsg = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            buyTimesMsg = string.Format(buyTimesMsg, curCost);
        }

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, buyTimesMsg, okData, cancelData,
            (int) MessageType.VitalityMessageBox);
    }

    //当有玩家的头像下载成功，如果是自己组队的就同步更新
    void OnPicDownloadHandler(ulong id)
    {
        // Checks every teamList entry with the downloaded ID and replaces the sprite icon with the
        // picture when it is available.
        if (teamList.Count > 0)
        {
            for (int i = 0; i < teamList.Count; i++)
            {
                if (id == teamList[i].sendId)
                {
                    Texture2D headIcon = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(teamList[i].sendId,
                        true, true);

                    UITexture head = teamList[i].trans.Find("head/Texture").GetComponent<UITexture>();
                    GameObject icon = teamList[i].trans.FindChild("head/icon").gameObject;

                    // When no picture is available the sprite icon stays in place and the texture
                    // is hidden.
                    if (headIcon != null && head != null)
                    {
                        icon.SetActive(false);
                        head.gameObject.SetActive(true);
                        head.mainTexture = (Texture) headIcon;
                    }
                    else
                    {
                        icon.SetActive(true);
                        head.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    #region OnDestroy

    /// <summary>
    /// Closing goes through UIManager, which ends in OnPreDestroy running the cleanup.
    /// </summary>
    protected void OnClosed()
    {
        UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>
    /// Undoes OnUIResLoaded: removes the three event handlers, closes the team-room camera and
    /// stops the MatchTime repeat. Each singleton is checked first because it may already be gone.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (Singleton<ArenaPanelManager>.Instance != null)
        {
            Singleton<ArenaPanelManager>.Instance.updatePlayerModel -= UpdateModel;
        }

        if (Singleton<FriendsManager>.Instance != null)
        {
            Singleton<FriendsManager>.Instance.onUpdateFriendList -= CheckFriendBuff;
        }

        if (Singleton<Friends.RoleHeadPicManager>.Instance != null)
        {
            Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;

        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(Common.CameraType.NGUITeamRoom);
        }

        // Stopped by name, matching the InvokeRepeating call in OnUIResLoaded.
        base.CancelInvoke("MatchTime");
    }

    #endregion

    /// <summary>
    /// Shows a confirm-only dialog saying the copy allows at most maxMembers members.
    /// </summary>
    void ShowOverNumTips(int maxMembers)
    {
        ButtonInformation okData = new ButtonInformation();
        okData.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
            string.Format(Locale.TextManager.GetText_S(Locale.TextDef.team_string_35), maxMembers), okData, null, 0,
            MsgPriority.Low, true);
    }

    /// <summary>
    /// Hides every live model while the base list insertion hook runs, so the 3D previews do not
    /// draw over other UI.
    /// </summary>
    public override void OnInsertToList()
    {
        base.OnInsertToList();

        if (models != null)
        {
            for (int i = 0; i < models.Length; i++)
            {
                if (models[i] != null)
                {
                    models[i].hideUIModel = true;
                }
            }
        }
    }

    /// <summary>
    /// Makes the models visible again when the panel is removed from the list, reversing
    /// OnInsertToList.
    /// </summary>
    public override void OnRemoveFormList()
    {
        base.OnRemoveFormList();

        if (models != null)
        {
            for (int i = 0; i < models.Length; i++)
            {
                if (models[i] != null)
                {
                    models[i].hideUIModel = false;
                }
            }
        }
    }

    #endregion

    #endregion
}
