/*
 * Runs a team-finding hall screen in the Unity NGUI interface: a left list of dungeons the player
 * can pick, grouped under collapsible headers, and a right list of open teams for the picked
 * dungeons, plus a nearby-teams popup and a quick-match button. Picking a dungeon updates the
 * panel's own map list and the manager's quick-match list, then asks the server for teams. A
 * 10-second loading countdown runs in OnUpdate until a team list arrives or the wait runs out.
 * OnUIResLoaded must run first, because it finds every widget, wires the buttons, builds the
 * dungeon list and subscribes to head-picture downloads, which OnPreDestroy removes again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using Network.Messages;
using Locale;
using Network;
using Database;
using Friends;
using Guild;

/// <summary>
/// 新队伍组队大厅
/// </summary>
public class NewTeamHallPanel : MaximizeBasePanel
{
    #region 

    /// <summary>
    /// Shared team manager, set in OnUIResLoaded; it holds the quick-match map list, the match
    /// flag, the last map ID and all team requests, so it keeps its state across openings of the
    /// panel.
    /// </summary>
    private NewTeamManager mgr;

    private GameObject matchBtn;  //快速匹配按钮
    private UILabel matchLabel;  //快速匹配按钮Label
    private GameObject creatTeamBtn;//创建队伍按钮
    private GameObject updateBtn;
    private GameObject nearbyBtn;  //附近按钮
    private UILabel updateBtnLabel;

    private GameObject tmp;  //队伍模版
    private GameObject copyTmp;//副本模版
    private GameObject copyTittleTmp;//副本类型模版
    private UIGrid copyGrid;
    private UIScrollView copyScroll;
    private UIGrid teamGrid;//组队列表
    private UIScrollView teamScroll;

    private GameObject loading;  //loading界面
    private GameObject loadTips;  //旋转中提示信息。
    private GameObject maskPanel; //系统匹配的时候遮罩面板
    private GameObject maskObj; //遮罩点击事件
    private GameObject noTeamTips; //暂时没有，请稍候重试
    private UILabel tipsPoint; //副本匹配中... ...
  
    private bool isUpdateTipsPoint; //副本匹配中提示信息显示
    private bool isUpdateCDTime; //CD倒计时
    /// <summary>
    /// Seconds the refresh button stays disabled after a click; OnUpdate counts down from this
    /// value against updateStartTime.
    /// </summary>
    private float updateCDTime = 5f;  //刷新CD
    private float updateStartTime; //当前开始刷新时间

    /// <summary>
    /// True from ShowLoading(true) until ShowLoading(false); while set, ClickCopy ignores clicks
    /// and OnUpdate runs the 10-second timeout.
    /// </summary>
    public bool isCountDown;  //倒计时多久出组队列表
    private float starTime; //开始倒计时的时间， 如果是0表示没有开始倒计时

    /// <summary>
    /// Static so that Open can store it before the panel exists; InitCopy reads it to preselect
    /// that dungeon and then sets it back to 0.
    /// </summary>
    private static int requestMapID;

    //附近队伍面板
    private Transform nearbyPanel;
    private UIGrid nearbyGrid;
    private UIScrollView nearbyScroll;
    private GameObject nearbyClose;
    private GameObject nearbyTips;

    /// <summary>
    /// Time.time when the current dot cycle started; OnUpdate resets it every 4 * delayTime
    /// seconds.
    /// </summary>
    private float matchFlag; //匹配中提示信息的计时起点
    
    /// <summary>
    /// Map IDs currently picked in the dungeon list; sent with every team-list query and changed
    /// together with mgr.quickMatchMapID in ClickCopy.
    /// </summary>
    private List<int> mapID = new List<int>();
    /// <summary>
    /// Length of one dot step of the matching hint; at 0.5 a full ". . ." cycle takes 2 seconds.
    /// </summary>
    public float delayTime = 0.5f;
    private float showTipsTime = 5f;  //显示旋转中的提示信息时间
    private float endTipsTime = 10f;  //结束倒计时时间
    private string levelStr = "";

    private string m_Bg1Str = "Base_Bg4_1";
    private string m_Bg2Str = "Base_Bg4_4";


    //日常界面副本信息, 只需要获取一次，不应该每次重新读表
    private List<CfgDailyInterface> dailysPVE = new List<CfgDailyInterface>();
    private List<CfgDailyInterface> dailysPVP = new List<CfgDailyInterface>();
    private List<CfgDailyInterface> dailysGod = new List<CfgDailyInterface>();
    private List<CfgDailyInterface> dailysDefence = new List<CfgDailyInterface>();
    private List<CfgDailyInterface> dailysSlime = new List<CfgDailyInterface>();
    /// <summary>
    /// Pairs of player ID and member-slot transform for the main team list; OnPicDownloadHandler
    /// uses them to put a downloaded head picture into the right slot.
    /// </summary>
    List<NewFriendChatPanel.ChatInfoTrans> m_teamList = new List<NewFriendChatPanel.ChatInfoTrans>();
    /// <summary>
    /// Same pairing for the nearby popup, read by OnPicDownloadHandler2 and cleared when that popup
    /// closes.
    /// </summary>
    List<NewFriendChatPanel.ChatInfoTrans> m_teamListForNearby = new List<NewFriendChatPanel.ChatInfoTrans>();
    /// <summary>
    ///  第一次执行
    /// </summary>
    private bool isFirst = true;
    /// <summary>
    /// Stays true until the first delayed team update in UpdateSerchTeam has run.
    /// </summary>
    public bool IsFirst
    {
        get { return isFirst; }
    }
    #endregion

    #region
    /// <summary>
    /// Asks the friends manager for its lists and records the requested map, then either opens the
    /// scene from its prefab path or shows the instance that already exists. requestMapID has to be
    /// stored before the scene opens so InitCopy can read it.
    /// </summary>
    public static NewTeamHallPanel Open(int mapID = 0)
    {
        //一键组队
        Singleton<FriendsManager>.Instance.RequestAllListByType(0);

        requestMapID = mapID;
        NewTeamHallPanel instance = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(true);
        if (instance == null)
        {
            instance = UIManager.Instance.OpenScene<NewTeamHallPanel>("UI/Panel/NewTeamPanel/NewTeamHallPanel", true, true);
        }
        else
        {
            instance.gameObject.SetActive(true);
        }
        return instance;
    }
    /// <summary>
    /// Does nothing when no instance is found; otherwise closes the scene through OnClosed.
    /// </summary>
    public static void Close()
    {

        NewTeamHallPanel instance = UIManager.Instance.FindUISceneByType<NewTeamHallPanel>(false);
        if (instance != null)
        {
            instance.OnClosed();
        }
    }

    /// <summary>
    /// Called every frame; runs three separate timers: the team-list timeout, the refresh button
    /// cooldown and the animated dots of the matching hint.
    /// </summary>
    public override void OnUpdate()
    {
        //倒计时组队列表
        if (isCountDown)
        {
            // After 10 seconds with no team list, the selection flag of the last clicked dungeon
            // is flipped back, loading is hidden (which also clears isCountDown) and a prompt is
            // shown. The early return skips the other timers for that frame.
            if (Time.time - starTime >= endTipsTime)
            {
                if (currentClickCopy != null)
                {
                    GameObject selObj = currentClickCopy.transform.Find("flag").gameObject;
                    selObj.SetActive(!selObj.activeSelf);
                }
                ShowLoading(false);

                //组队列表倒计时10秒，没有返回组队列表
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_01),
                    null, null, 0, MsgPriority.Low, true, true);
                return;
            }
            // Between 5 and 10 seconds of waiting the extra loading hint appears; for example 6
            // seconds after ShowLoading(true) it is switched on once.
            if (!loadTips.activeSelf && Time.time - starTime >= showTipsTime && Time.time - starTime < endTipsTime)
            {
                loadTips.SetActive(true);
            }
        }

        //刷新倒计时
        if (isUpdateCDTime)
        {
            // Remaining cooldown is 5 minus the time passed; once it reaches 0 the button gets its
            // normal text, collider and colour back.
            if ((updateCDTime - (Time.time - updateStartTime)) <= 0)
            {
                isUpdateCDTime = false;
                updateStartTime = 0;
                updateBtnLabel.text = TextManager.Instance.GetText(TextDef.guildtask_ui_click2);
                updateBtn.GetComponent<BoxCollider>().enabled = true;
                updateBtn.GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                string cdStr = TextManager.Instance.GetText(TextDef.orphans_strings_13);
                // The remaining seconds are cut to an int, so 3.7 seconds left shows as 3 and the
                // label reads 0 during the final second.
                updateBtnLabel.text = string.Format(cdStr, (int)(updateCDTime - (Time.time - updateStartTime)));
            }
        }

       //快速匹配提示信息
        if(isUpdateTipsPoint)
        {
            // With delayTime 0.5, elapsed 0.5 to 1 shows one dot, 1 to 1.5 two, 1.5 to 2 three,
            // and at 2 or more the text clears and the cycle restarts. Below 0.5 the text is left
            // as it was.
            if (Time.time - matchFlag >= delayTime && (Time.time - matchFlag < 2 * delayTime))
            {
                tipsPoint.text = ".";
            }
            else if (Time.time - matchFlag >= 2 * delayTime && (Time.time - matchFlag < 3 * delayTime))
            {
                tipsPoint.text = ". .";
            }
            else if (Time.time - matchFlag >= 3 * delayTime && (Time.time - matchFlag < 4 * delayTime))
            {
                tipsPoint.text = ". . .";
            }
            else if (Time.time - matchFlag >= 4 * delayTime)
            {
                tipsPoint.text = "";
                matchFlag = Time.time;
            }
        }
    }

    /// <summary>
    /// Finds every widget under the panel, wires the button handlers, copies the saved quick-match
    /// maps into mapID and queries their teams, asks for the match state, builds the dungeon list
    /// and subscribes to head-picture downloads. InitCopy needs mgr, the grids and the templates,
    /// so it has to come after these lookups.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Transform panel = m_panelOffset.FindChild("NewTeamHallPanel");

        UIWidget maskWidget = panel.Find("target").GetComponent<UIWidget>();
        UIRoot root = Common.UIManager.Instance.root.GetComponent<UIRoot>();
        // The mask is stretched to the whole screen in UI units; with pixelSizeAdjustment 1.5 and
        // a 1280-pixel-wide screen it becomes 1920 wide.
        maskWidget.width = (int)(root.pixelSizeAdjustment * ScreenTool.width);
        maskWidget.height = (int)(root.pixelSizeAdjustment * ScreenTool.height);

        levelStr = TextManager.GetText_S(TextDef.level);
        mgr = NewTeamManager.Instance;
        // Cleared every time the hall opens; the flag is only set back to true elsewhere.
        mgr.isExitTeamFromTeamPanel = false;
        maskPanel = panel.Find("left/copy/maskPanel").gameObject;
        maskObj = panel.Find("left/copy/maskPanel/mask").gameObject;
       
        tipsPoint = panel.Find("left/copy/maskPanel/tips/point").GetComponent<UILabel>();

        noTeamTips = panel.Find("right/right/tips").gameObject;
        // Clicks on the mask that covers the dungeon list during matching only show a prompt, so
        // the selection can't change while a match runs.
        UIEventListener.Get(maskObj).onClick = (obj) =>
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_02),
                    null, null, 0, MsgPriority.Low, true, true);
        };

        loading = panel.Find("center/loading").gameObject;
        loadTips = panel.Find("center/loading/tips").gameObject;
        matchBtn = panel.Find("rightBottom/matchBtn").gameObject;
        matchLabel = panel.Find("rightBottom/matchBtn/Label").GetComponent<UILabel>();
        // Works as a toggle: when not matching it starts a quick match with the picked maps, or
        // shows a prompt if none are picked; while matching it sends a cancel request.
        UIEventListener.Get(matchBtn).onClick = (obj) =>
        {
            if (!mgr.isInMatch)
            {
                if (mgr.quickMatchMapID.Count == 0)
                {
                    //没有选中的副本选择队伍的时候提示你先选择队伍
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_03),
                        null, null, 0, MsgPriority.Low, true, true);
                    
                    return;
                }

                mgr.RequestQuickTeamMatch(mgr.quickMatchMapID);
            }
            else
            {
                mgr.RequestTeamOp((uint)TeamOpCodes.Teamop_CancelQuickTeam);
            }
        };

        creatTeamBtn = panel.Find("rightBottom/creatTeamBtn").gameObject;
        // Closes the hall and opens the team panel, then creates a team either with no map or with
        // one picked map chosen at random. Range is exclusive at the top, so with mapID [3, 7] the
        // index is 0 or 1.
        UIEventListener.Get(creatTeamBtn).onClick = (obj) =>
        {
            OnClosed();
            NewTeamPanel.Open(false, 0);
            if (mapID.Count == 0)
            {
                Singleton<NewTeamManager>.Instance.RequestTeamOp((uint)TeamOpCodes.Teamop_Create);
                return;
            }
            int index = UnityEngine.Random.Range(0, mapID.Count);
            Singleton<NewTeamManager>.Instance.RequestTeamOp((uint)TeamOpCodes.Teamop_Create, (ulong)mapID[index]);
        };

        updateBtn = panel.Find("leftBottom/updateBtn").gameObject;
        nearbyBtn = panel.Find("leftBottom/nearbyBtn").gameObject;
        updateBtnLabel = panel.Find("leftBottom/updateBtn/Label").GetComponent<UILabel>();
        // A refresh only happens when maps are picked; the button is disabled and greyed and its
        // cooldown starts in OnUpdate before the query goes out.
        UIEventListener.Get(updateBtn).onClick = (obj) =>
        {
            if (mapID.Count > 0)
            {
                updateBtn.GetComponent<BoxCollider>().enabled = false;
                updateBtn.GetComponent<UISprite>().color = Color.grey;
                updateStartTime = Time.time;
                isUpdateCDTime = true;
                mgr.RequestQueryTeamList(mapID);
            }
        };

        // Sends a request for the teams on the current line; this handler builds nothing itself.
        UIEventListener.Get(nearbyBtn).onClick += (obj) =>
        {
            U2GS_QueryTeamListThisLine req = new U2GS_QueryTeamListThisLine();
            Networker.Instance.SendMessage(req);
        };

        nearbyPanel = panel.Find("nearbyPanel");
        nearbyGrid = panel.Find("nearbyPanel/panel/grid").GetComponent<UIGrid>();
        nearbyScroll = panel.Find("nearbyPanel/panel").GetComponent<UIScrollView>();
        nearbyClose = panel.Find("nearbyPanel/close").gameObject;
        nearbyTips = panel.Find("nearbyPanel/bgs/tips").gameObject;
        // Closing the popup clears its picture list, resets the scroll and removes every row.
        // Child 0 is destroyed on each pass because DestroyImmediate shifts the remaining children
        // down, and the count is read once before the loop. The popup is hidden by scaling it to
        // zero, not by deactivating it.
        UIEventListener.Get(nearbyClose).onClick += (obj) =>
        {
            m_teamListForNearby.Clear();
            nearbyScroll.ResetPosition();
            Transform tran = null;
            for (int i = 0, j = nearbyGrid.transform.childCount; i < j; i++)
            {
                tran = nearbyGrid.transform.GetChild(0);
                if (tran != null)
                {
                    DestroyImmediate(tran.gameObject);
                }
            }
            nearbyGrid.Reposition();
            nearbyPanel.localScale = Vector3.zero;
        };


        tmp = panel.Find("center/panel/tmp").gameObject;
        copyTmp = panel.Find("left/copy/copyTmp").gameObject;
        copyTittleTmp = panel.Find("left/copy/tittleTmp").gameObject;
        copyGrid = panel.Find("left/copy/panel/grid").GetComponent<UIGrid>();
        copyScroll = panel.Find("left/copy/panel").GetComponent<UIScrollView>();
        teamGrid = panel.Find("right/right/panel/grid").GetComponent<UIGrid>();
        teamScroll = panel.Find("right/right/panel").GetComponent<UIScrollView>();

        // The panel starts from the manager's saved quick-match maps, converted from ushort to
        // int, so a reopened hall shows teams for the same dungeons.
        mapID.Clear();
        if (mgr.quickMatchMapID.Count > 0)
        {
            for (int i = 0; i < mgr.quickMatchMapID.Count; i++)
            {
                mapID.Add(mgr.quickMatchMapID[i]);
            }
            mgr.RequestQueryTeamList(mapID);
        }

        mgr.RequestTeamOp((uint)TeamOpCodes.Teamop_GetCopyMatchState);
        InitCopy();

        // Both handlers stay subscribed until OnPreDestroy; each checks its own list, so one
        // download event can update rows in both lists.
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler2;
    }

    /// <summary>
    /// Fills the nearby popup with a fresh row cloned from the team template for each team that
    /// fits. A null list shows only the empty hint. The list is sorted in place by copy map ID, so
    /// the caller's list order changes.
    /// </summary>
    public void OpenNearbyPanel(List<TeamSnapshot> infoList)
    {
        if (infoList == null)
        {
            nearbyTips.SetActive(true);
            nearbyPanel.localScale = Vector3.one;
            return;
        }
        infoList.Sort((TeamSnapshot t1, TeamSnapshot t2) =>
        {
            return t1.m_base.m_copyMapID.CompareTo(t2.m_base.m_copyMapID);
        });
        nearbyTips.SetActive(infoList.Count <= 0);
        TeamSnapshot team = null;
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        for (int i = 0; i < infoList.Count; i++)
        {
            team = infoList[i];
            Cfgmapsetting mapSetting = Cfgmapsetting.Get(team.m_base.m_copyMapID);
            // Skips teams that are full; for example, with a teamtype of 3 a team with 3 members
            // is not listed. A teamtype of 0 never counts as full.
            if (mapSetting != null && team.m_members != null && mapSetting.teamtype > 0 && team.m_members.Count >= mapSetting.teamtype)
            {
                continue;
            }
            // Also skips teams whose dungeon needs a higher level than the player has.
            if (mapSetting != null && mapSetting.playerEnter_MinLevel > level)
            {
                continue;
            }
            
            Transform tmpTran;
            tmpTran = tmpTran = NGUITools.AddChild(nearbyGrid.gameObject, tmp).transform;
            // Rows are named and striped by their index in the sorted input list, not by the
            // number of rows made, so skipped teams leave gaps in the names.
            tmpTran.name = i.ToString();
            tmpTran.gameObject.SetActive(true);
            GameObject joinBtn = tmpTran.Find("joinBtn").gameObject;
            UICustomDataHolder.Get(joinBtn).data = team;
            // The team snapshot is stored on the join button so ClickJoin can read it back.
            UIEventListener.Get(joinBtn).onClick += this.ClickJoin;
            tmpTran.Find("drag").GetComponent<UIDragScrollView>().scrollView = nearbyScroll;

            tmpTran.Find("Bg").gameObject.SetActive(i % 2 != 0);
            tmpTran.Find("copyName").GetComponent<UILabel>().text = mapSetting != null ? mapSetting.show_name : "";
            tmpTran.Find("Name").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.team_string_05), mgr.GetLeaderName(team));
            tmpTran.Find("level").GetComponent<UILabel>().text = mapSetting != null ? mapSetting.playerEnter_MinLevel.ToString() : "";

            UpdatePlayer(team, tmpTran.Find("players"),
                tmpTran.Find("friendFlag").gameObject,
                tmpTran.Find("guildFlag").gameObject, m_teamListForNearby);
        }
        nearbyGrid.Reposition();
        nearbyPanel.localScale = Vector3.one;
    }

    /// <summary>
    /// Waits one second, then clears the template's anchors and hides it before filling the team
    /// list, so rows cloned later have no anchors and the template itself is not shown.
    /// </summary>
    private IEnumerator UpdateSerchTeam(List<TeamSnapshot> infoList)
    {
        yield return new WaitForSeconds(1);
        isFirst = false;
        ResetTmp(tmp.transform);
        tmp.SetActive(false);
        UpdateTeams(infoList);
    }

    /// <summary>
    /// 跟新匹配状态
    /// </summary>
    /// <param name="startTime">开始匹配的时间，0表示没有在匹配</param>
    public void UpdateMatchState(ulong startTime)
    {
        // The button text is reset only when not matching; while matching, MatchTime overwrites it
        // every second with the elapsed time.
        if (!mgr.isInMatch)
        {
            matchLabel.text = TextManager.GetText_S(TextDef.crossServer_Arena_Start);
        }
        maskPanel.SetActive(mgr.isInMatch);
        isUpdateTipsPoint = mgr.isInMatch;
        matchFlag = mgr.isInMatch ? Time.time : 0;
        mStartTime = startTime;
        if (startTime > 0)
        {
            // Repeats every second starting at once; it is stopped when a start time of 0 arrives
            // and in OnPreDestroy.
            InvokeRepeating("MatchTime",0,1f);
        }
        else
        {
            CancelInvoke("MatchTime");
        }
    }
    //队伍开始匹配时间控制
    private ulong mStartTime;
    private void MatchTime()
    {
        if (mStartTime > 0)
        {
            // Shows the current time minus the start time; for example 1060 - 1000 shows 60.
            matchLabel.text = string.Format(TextManager.GetText_S(TextDef.activity_limited_strings_3), GameTime.GetCurTime - mStartTime);
        }
    }

    /// <summary>
    /// Passing a null Transform to SetAnchor removes the anchor from each of the five named widgets
    /// of the row template.
    /// </summary>
    private void ResetTmp(Transform t)
    {
        Transform rect = null;
        t.transform.Find("drag").GetComponent<UIWidget>().SetAnchor(rect);
        t.transform.Find("Name").GetComponent<UILabel>().SetAnchor(rect);
        t.transform.Find("copyName").GetComponent<UILabel>().SetAnchor(rect);
        t.transform.Find("joinBtn").GetComponent<UISprite>().SetAnchor(rect);
        t.transform.Find("players").GetComponent<UIWidget>().SetAnchor(rect);
    }


    /// <summary>
    /// The team list is filled only after the one-second wait in UpdateSerchTeam.
    /// </summary>
    public void DelayUpdateTeams(List<TeamSnapshot> infoList)
    {
        StartCoroutine(UpdateSerchTeam(infoList));
    }

    /// <summary>
    /// 跟新队伍
    /// </summary>
    /// <param name="infoList"></param>
    public void UpdateTeams(List<TeamSnapshot> infoList)
    {
        if (infoList == null)
        {
            noTeamTips.SetActive(true);
            for (int i = 0; i < teamGrid.transform.childCount; i++)
            {
                Transform t = teamGrid.transform.Find(i.ToString());
                if (t != null)
                {
                    t.gameObject.SetActive(false);
                }
            }
            teamGrid.repositionNow = true;
            return;
        }
        noTeamTips.SetActive(infoList.Count <= 0);
        teamScroll.ResetPosition();

        TeamSnapshot team = null;
        m_teamList.Clear();
        int realCount = 0;
        for (int i = 0; i < infoList.Count; i++)
        {
            team = infoList[i];
            Transform tmpTran = teamGrid.transform.Find(i.ToString());
            if (tmpTran == null)
            {
                tmpTran = NGUITools.AddChild(teamGrid.gameObject, tmp).transform;
                tmpTran.name = i.ToString();
            }
            tmpTran.gameObject.SetActive(true);
            tmpTran.localScale = Vector3.one;
            GameObject joinBtn = tmpTran.Find("joinBtn").gameObject;
            UICustomDataHolder.Get(joinBtn).data = team;
            // Assigned with = because rows are reused; adding again would stack a second join
            // handler on the same button.
            UIEventListener.Get(joinBtn).onClick = this.ClickJoin;

            Cfgmapsetting mapSetting = Cfgmapsetting.Get(team.m_base.m_copyMapID);


            tmpTran.Find("Bg").gameObject.SetActive(i % 2 != 0);
            tmpTran.Find("copyName").GetComponent<UILabel>().text = mapSetting != null ? mapSetting.show_name : "";
            tmpTran.Find("Name").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.team_string_05), mgr.GetLeaderName(team));
            tmpTran.Find("level").GetComponent<UILabel>().text = mapSetting != null ? mapSetting.playerEnter_MinLevel.ToString() : "";

            UpdatePlayer(team, tmpTran.Find("players"),
                tmpTran.Find("friendFlag").gameObject,
                tmpTran.Find("guildFlag").gameObject, m_teamList);
            realCount++;
        }
        // realCount ends equal to infoList.Count; any rows left over from a longer earlier list
        // are hidden here rather than destroyed.
        for (int i = realCount; i < teamGrid.transform.childCount; i++)
        {
            Transform t = teamGrid.transform.Find(i.ToString());
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
        }
        teamGrid.repositionNow = true;

    }

    /// <summary>
    /// Sets the row's two flags from one member: the friend flag wins and clears the guild flag.
    /// The guild flag is shown only for a nonzero guild ID equal to the player's own. Returns true
    /// only for a friend, and UpdatePlayer uses that to stop checking later members.
    /// </summary>
    private bool SetFriendAndGuildFlag(TeamMemberSnapshot info, GameObject friendFlag, GameObject guildFlag)
    {

        if (Singleton<FriendsManager>.Instance.IsMyFriendByRoleId(info.m_playerID))
        {
            guildFlag.SetActive(false);
            friendFlag.SetActive(true);
            return true;
        }
        else
        {
            //如果是公会成员,显示公会标识
            if (info.m_guildID != 0 && info.m_guildID == Singleton<GuildManager>.Instance.guildID)
            {
                guildFlag.SetActive(true);
                friendFlag.SetActive(false);
            }
            else
            {
                guildFlag.SetActive(false);
                friendFlag.SetActive(false);
            }

        }

        return false;

    }

    /// <summary>
    /// Fills the member slots under parent, named "0", "1", …, from team.m_members in order; slots
    /// with no member get an empty level and the "None" sprite. When m_members is null the slots
    /// keep whatever they showed before.
    /// </summary>
    private void UpdatePlayer(TeamSnapshot team, Transform parent, GameObject friendFlag, GameObject guildFlag, List<NewFriendChatPanel.ChatInfoTrans> list)
    {
        if (team.m_members == null)
        {
            return;
        }
        bool isFriend = false;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform tran = parent.Find(i.ToString());
            UISprite icon = tran.Find("icon").GetComponent<UISprite>();
            UILabel level = tran.Find("level").GetComponent<UILabel>();
            if (team.m_members.Count > i)
            {
                TeamMemberSnapshot info = team.m_members[i];
                level.text = info.m_level.ToString();
              
                PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, icon);
                // Each filled slot is registered with its player ID in the given list, and the
                // matching handler is called right away, so a head picture that is already
                // available replaces the class icon without waiting for a download event.
                NewFriendChatPanel.ChatInfoTrans tmpInfo = new NewFriendChatPanel.ChatInfoTrans(info.m_playerID, tran);
                if (!list.Contains(tmpInfo))
                {
                    list.Add(tmpInfo);
                }
                if (list == m_teamList)
                {
                    OnPicDownloadHandler(info.m_playerID);
                }
                else
                {
                    OnPicDownloadHandler2(info.m_playerID);
                }

                if (!isFriend)
                {
                    // Keeps the guild flag on once an earlier member turned it on, because
                    // SetFriendAndGuildFlag clears it for a non-guild member. So the flag ends up
                    // showing if any member is in the player's guild, unless a friend is found,
                    // which shows the friend flag instead and ends the checks.
                    bool guildShown = i > 0 && guildFlag.activeSelf;
                    isFriend = SetFriendAndGuildFlag(info, friendFlag, guildFlag);
                    if (!isFriend && guildShown)
                    {
                        guildFlag.SetActive(true);
                    }
                }
            }
            else
            {
                level.text = "";
                icon.spriteName = "None";
            }
        }
    }

    /// <summary>
    /// Reads the team stored on the button and asks the manager to move the player into that team
    /// by its team ID; a missing or wrong-type value does nothing.
    /// </summary>
    private void ClickJoin(GameObject joinBtn)
    {
        TeamSnapshot info = UICustomDataHolder.Get(joinBtn).data as TeamSnapshot;
        if (info == null)
        {
            return;
        }
        mgr.RequestTeamOp((uint)TeamOpCodes.Teamop_TransferToTarget, info.m_base.m_teamID);
    }

    #region
    /// <summary>
    /// Builds the dungeon list section by section: PVE, PVP, date stages, God, elemental defence,
    /// slime, challenge and the rank groups. Each builder may return the row it selected, and the
    /// list scrolls to the first such row. Only the first ClickCopy reaches its body, because it
    /// starts the loading countdown and later calls return while isCountDown is set.
    /// </summary>
    private void InitCopy()
    {
        int section = 0;
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        //用来统计所有tittle以及其生成的位置，离顶部最大的tittle则作为相应的选项
        List<Transform> tittles = new List<Transform>();
        Transform tittle = null;
        // The daily config lists are loaded once per panel instance; a reload happens only if any
        // of them is still empty.
        if (dailysPVE.Count == 0 || dailysPVP.Count == 0 || dailysGod.Count == 0 || dailysDefence.Count == 0 || dailysSlime.Count == 0)
        {
            mgr.InitDailyData(out dailysPVE, out dailysPVP, out dailysGod, out dailysDefence, out dailysSlime);
        }
        // section is 1 only for the PVE section, so with no saved choice and no last map, the first
        // PVE dungeon is auto-selected.
        section++;
        CreatDailyCopy(dailysPVE, TeamCopyType.NormalDaily, level, requestMapID, section, out tittle);
        tittles.Add(tittle);

        section++;
        CreatDailyCopy(dailysPVP, TeamCopyType.AthleticDaily, level, requestMapID, section, out tittle);
        tittles.Add(tittle);

        section++;
        CreatDailyForDate(level, requestMapID, section, out tittle);
        tittles.Add(tittle);

        section++;
        CreatDailyCopy(dailysGod, TeamCopyType.God, level, requestMapID, section, out tittle);
        tittles.Add(tittle);
        section++;
        CreatDailyCopy(dailysDefence, TeamCopyType.ElementalDefense, level, requestMapID, section, out tittle);
        tittles.Add(tittle);
        section++;
        CreatDailyCopy(dailysSlime, TeamCopyType.SlimeSecret, level, requestMapID, section, out tittle);
        tittles.Add(tittle);

        // section arrives here as 6 and the challenge and rank builders increase only their own
        // copy of it.
        CreatChallengeCopy(level, section, out tittle);
        tittles.Add(tittle);


        CreatHellCopy(level, section, out tittle);
        tittles.Add(tittle);
        // Cleared after one build so that later openings without a map argument fall back to the
        // saved or last map.
        requestMapID = 0;
        copyGrid.Reposition();

        for (int i = 0; i < tittles.Count; i++)
        {
            tittle = tittles[i];
            if (tittle != null)
            {
                // Moves the scroll view by the row's y position and sets the clip offset to the
                // negative of the new y, so the content stays where it was drawn and the view
                // shows the row. For a row at y = -300, the view's y goes up by 300.
                // RestrictWithinBounds then pulls it back in range if it went past the end of the
                // list.
                Vector3 pos = new Vector3(copyScroll.transform.localPosition.x, copyScroll.transform.localPosition.y - tittle.localPosition.y, copyScroll.transform.localPosition.z);
                copyScroll.transform.localPosition = pos;
                copyScroll.panel.clipOffset = new Vector2(copyScroll.panel.clipOffset.x, -pos.y);
                copyScroll.UpdatePosition();
                copyScroll.RestrictWithinBounds(true,false,true);
                break;
            }
        }
    }

    /// <summary>
    /// Header rows store a TeamCopyInfo marked as a header, with map 0, their type and shown set to
    /// true; clicking one calls ClickCopyTittle to hide or show rows of the same type.
    /// </summary>
    private Transform CreatCopyTittle(string objName, string name, int type)
    {
        GameObject tmpObj = NGUITools.AddChild(copyGrid.gameObject, copyTittleTmp);
        tmpObj.SetActive(true);
        tmpObj.name = objName;
        tmpObj.transform.Find("Label").GetComponent<UILabel>().text = name;
        UICustomDataHolder.Get(tmpObj).data = new TeamCopyInfo(true, 0, type, true, "");
        UIEventListener.Get(tmpObj).onClick = ClickCopyTittle;

        return tmpObj.transform;
    }

    /// <summary>
    /// Builds a rank-group dungeon row, or returns null if the star count is below the map's rank
    /// or the player's level is too low. Because of that early return, rows made here have the lock
    /// hidden and the select object active.
    /// </summary>
    private GameObject CreatCopyForHell(string objName, int starLevel, int level, Cfgmapsetting map, int type, out GameObject selObj)
    {
        selObj = null;
        if (starLevel < map.rank || level < map.playerEnter_MinLevel)
        {
            return null;
        }
        GameObject tmpObj = NGUITools.AddChild(copyGrid.gameObject, copyTmp);
        tmpObj.SetActive(true);
        tmpObj.name = objName;

        UILabel label = tmpObj.transform.Find("Label").GetComponent<UILabel>();
        UILabel selectLabel = tmpObj.transform.Find("select/flag/Label").GetComponent<UILabel>();
        label.text = map.show_name;
        SetCopyName(label, label.text, tmpObj);
        selectLabel.text = label.text;

        GameObject lockObj = tmpObj.transform.Find("lock").gameObject;
        lockObj.SetActive((starLevel < map.rank || level < map.playerEnter_MinLevel));
        GameObject selObj1 = tmpObj.transform.Find("select").gameObject;
        // The same info is stored on the select object, which ClickCopy reads, and on the row,
        // which ShowCopy reads when a header is toggled.
        UICustomDataHolder.Get(selObj1).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UICustomDataHolder.Get(tmpObj).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UIEventListener.Get(selObj1).onClick = ClickCopy;
        selObj1.SetActive((starLevel >= map.rank && !(level < map.playerEnter_MinLevel)));
        selObj = selObj1;
        return tmpObj;
    }

    /// <summary>
    /// Builds a dungeon row labelled "【min level + level text】name", or returns null below the
    /// map's minimum level. The select child gets the ClickCopy handler and is returned through
    /// selObj.
    /// </summary>
    private GameObject CreatCopy(string objName,int level, Cfgmapsetting map, int type, out GameObject selObj)
    {
        selObj = null;
        if (level < map.playerEnter_MinLevel)
        {
            return null;
        }
        GameObject tmpObj = NGUITools.AddChild(copyGrid.gameObject, copyTmp);
        tmpObj.SetActive(true);
        tmpObj.name = objName;

        UILabel label = tmpObj.transform.Find("Label").GetComponent<UILabel>();
        UILabel selectLabel = tmpObj.transform.Find("select/flag/Label").GetComponent<UILabel>();
        label.text = "【" + map.playerEnter_MinLevel + levelStr + "】" + map.show_name;
        SetCopyName(label, label.text, tmpObj);
        selectLabel.text = label.text;

        GameObject lockObj = tmpObj.transform.Find("lock").gameObject;
        lockObj.SetActive((level < map.playerEnter_MinLevel));
        GameObject selObj1 = tmpObj.transform.Find("select").gameObject;
        UICustomDataHolder.Get(selObj1).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UICustomDataHolder.Get(tmpObj).data = new TeamCopyInfo(false, map.id, type, false, map.show_name);
        UIEventListener.Get(selObj1).onClick = ClickCopy;
        selObj1.SetActive((level >= map.playerEnter_MinLevel));
        // Date-stage maps also need a valid appointment (valid == 1); without one the row is
        // locked and its select object hidden, so it can't be picked.
        if (type == (int)TeamCopyType.DateStage)
        {
            //日常战斗特别处理
            DateUndergroundManager.AppointmentDataInfo appInfo = Singleton<DateUndergroundManager>.Instance.GetAppointmentDataInfoByMap(map.id);
             bool isValid1 = (appInfo != null && appInfo.valid == 1);
            if (!lockObj.activeSelf)
                lockObj.SetActive(!isValid1);

            if (selObj1.activeSelf)
                selObj1.SetActive(isValid1);
        }

        selObj = selObj1;

        return tmpObj;
    }

    /// <summary>
    /// Shows the "point" marker on the row and its selected label when the text may not fit, taking
    /// each character as one font size wide. With width 200, font size 20 and 12 characters, 240
    /// &gt; 200 turns it on.
    /// </summary>
    private void SetCopyName(UILabel label, string text, GameObject copyObj)
    {
        copyObj.transform.Find("point").gameObject.SetActive(label.width < text.ToCharArray().Length * label.fontSize);
        copyObj.transform.Find("select/flag/point").gameObject.SetActive(label.width < text.ToCharArray().Length * label.fontSize);

    }

    /// <summary>
    /// 创建副本
    /// </summary>
    /// <param name="dailys">该标签的副本信息</param>
    /// <param name="type">组队标签类型</param>
    private void CreatDailyCopy(List<CfgDailyInterface> dailys, TeamCopyType type, int level, int mRequestMapID, int section, out Transform targetTran)
    {
        targetTran = null;
        int typeInter = (int)type;
        for (int i = 0; i < dailys.Count; i++)
        {
            if (i == 0)
            {
                // The header is made even if none of this section's maps pass the level check.
                CreatCopyTittle(typeInter.ToString(), mgr.CopyTypeStr(typeInter), typeInter);
            }
            CfgDailyInterface daily = dailys[i];

            foreach (var element in daily.mapid_team)
            {
                var mapid = element[1];
                Cfgmapsetting map = Cfgmapsetting.Get(mapid);

                if (level >= map.playerEnter_MinLevel)
                {
                    GameObject selObj = null;
                    GameObject newCopy = CreatCopy(map.id.ToString(), level, map, typeInter, out selObj);
                    if (newCopy == null)
                    {
                        continue;
                    }

                    if (mRequestMapID == 0)
                    {
                        if (mgr.quickMatchMapID.Count > 0)
                        {
                            newCopy.transform.Find("select/flag").gameObject.SetActive(
                                (level >= map.playerEnter_MinLevel)
                                && mgr.quickMatchMapID.Contains((ushort)map.id));
                        }
                        else
                        {
                            if (mgr.lastMapID > 0)
                            {
                                if (mgr.lastMapID == mapid)
                                {
                                    ClickCopy(selObj);
                                    targetTran = selObj.transform.parent;
                                }
                            }
                            else
                            {
                                if (section == 1)
                                {
                                    ClickCopy(selObj);
                                }
                            }
                        }

                    }
                    else
                    {
                        if (map.id == mRequestMapID)
                        {
                            // The saved picks are cleared before the requested map is clicked, so
                            // it ends up as the only pick.
                            mgr.quickMatchMapID.Clear();
                            mapID.Clear();
                            ClickCopy(selObj);
                            targetTran = selObj.transform.parent;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same selection rules as CreatDailyCopy for the appointment maps of date stages, except that
    /// the header is made only once the first map passes the level check.
    /// </summary>
    private void CreatDailyForDate(int level, int mRequestMapID, int section, out Transform targetTran)
    {
        targetTran = null;
        int  type = (int)TeamCopyType.DateStage;

        List<DateUndergroundManager.AppointmentDataInfo> appoInfos = Singleton<DateUndergroundManager>.Instance.AppointmentDateInfos;
        bool hasTittle = false;
        for (int i = 0; i < appoInfos.Count; i++)
        {
            int mapid = appoInfos[i].cfg.mapid;

            Cfgmapsetting map = Cfgmapsetting.Get(mapid);

            if (level >= map.playerEnter_MinLevel)
            {

                if (!hasTittle)
                {
                    CreatCopyTittle(type.ToString(), mgr.CopyTypeStr(type), type);
                    hasTittle = true;
                }
                GameObject selObj = null;
                GameObject newCopy = CreatCopy(map.id.ToString(), level, map, type, out selObj);
                if (newCopy == null)    continue;

                if (mRequestMapID == 0)
                {
                    if (mgr.quickMatchMapID.Count > 0)
                    {
                        newCopy.transform.Find("select/flag").gameObject.SetActive(
                            (level >= map.playerEnter_MinLevel)
                            && mgr.quickMatchMapID.Contains((ushort)map.id));
                    }
                    else
                    {
                        if (mgr.lastMapID > 0)
                        {
                            if (mgr.lastMapID == mapid)
                            {
                                targetTran = selObj.transform.parent;
                                ClickCopy(selObj);
                            }
                        }
                        else
                        {
                            if (section == 1)
                            {
                                ClickCopy(selObj);
                            }
                        }
                    }
                }
                else
                {
                    if (map.id == mRequestMapID)
                    {
                        mgr.quickMatchMapID.Clear();
                        mapID.Clear();
                        ClickCopy(selObj);
                        targetTran = selObj.transform.parent;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Adds challenge dungeons of difficulty 3 or less that allow teams (teamtype not 0) and fit
    /// the player's level, making the header the first time one qualifies. It reads the static
    /// requestMapID directly; rows are named after the dictionary key.
    /// </summary>
    private void CreatChallengeCopy(int level, int section, out Transform targetTran)
    {
        targetTran = null;
        int type = (int)TeamCopyType.ChallengeCopy;
        
        var data = Database.Copy.difficultys(type);
        if (data != null)
        {
            foreach (var element in data)
            {
                for (int i = 0; i < element.Value.Count; i++)
                {
                    if (element.Value[i].m_map.teamtype == 0)
                    {
                        continue;
                    }
                    if (level < element.Value[i].m_map.playerEnter_MinLevel || element.Value[i].m_map.difficulty > 3)
                    {
                        continue;
                    }
                    section++;
                    Transform tittle = copyGrid.transform.Find(type.ToString());
                    if (tittle == null)
                    {
                        tittle = CreatCopyTittle(type.ToString(), mgr.CopyTypeStr(type), type);
                    }
                    GameObject selObj = null;

                    GameObject newCopy = CreatCopy(element.Key.ToString(), level, element.Value[i].m_map, type, out selObj);

                    if (newCopy == null)
                    {
                        continue;
                    }
                    if (requestMapID == 0)
                    {
                        if (mgr.quickMatchMapID.Count > 0)
                        {
                            newCopy.transform.Find("select/flag").gameObject.SetActive(
                                (level >= element.Value[i].m_map.playerEnter_MinLevel)
                                && mgr.quickMatchMapID.Contains((ushort)element.Value[i].m_map.id));
                        }
                        else
                        {
                            if (mgr.lastMapID > 0)
                            {
                                if (mgr.lastMapID == element.Value[i].m_map.id)
                                {
                                    ClickCopy(selObj);
                                    targetTran = selObj.transform.parent;
                                }
                            }
                            else
                            {
                                if (section == 1)
                                {
                                    ClickCopy(selObj);
                                }
                            }
                        }

                    }
                    else
                    {
                        if (element.Value[i].m_map.id == requestMapID)
                        {
                            mgr.quickMatchMapID.Clear();
                            mapID.Clear();
                            ClickCopy(selObj);
                            targetTran = selObj.transform.parent;
                        }
                    }
                }
            }
        }


    }

    /// <summary>
    /// Adds rank-group dungeons that allow teams and whose rank is within the group's stars plus
    /// one. Each difficulty and group pair gets its own header, found or made by name, and the same
    /// selection rules as the other builders apply.
    /// </summary>
    private void CreatHellCopy(int level, int section, out Transform targetTran)
    {
        targetTran = null;
        var data = Database.Copy.InstanceGroup_RankCopyDic();
        string tittleKey = "";
        string tittleMsg = "";
        int tittlePosKey = 0;
        int starCount = 0;
        int maxCount = 0;
        Database.Copy.CopyData copyData = null;
        Dictionary<int, Database.Copy.CopyData> groupCopys = null;
        foreach (var element in data)
        {
            groupCopys = element.Value;
            maxCount = groupCopys.Count;
            // One more than the stars already earned, so a group with 2 stars opens maps up to
            // rank 3.
            starCount = Singleton<CopyManager>.Instance.GetInstanceGroupStar(element.Key) + 1;

            // Group entries are read by keys 1 to Count.
            for (int i = 1; i <= maxCount; i++)
            {
                copyData = groupCopys[i];
                if (copyData == null)
                {
                    continue;
                }
                if (copyData.m_map.teamtype == 0)
                {
                    continue;
                }
                if (starCount < copyData.m_map.rank || level < copyData.m_map.playerEnter_MinLevel)
                {
                    continue;
                }
                section++;

                // Difficulty 2 and group 5 give the header name "25" and the type 2 * 10 + 5 = 25.
                // That type is stored on the header and its rows, so toggling the header hides or
                // shows just that group.
                tittleKey = copyData.m_map.difficulty + "" + copyData.m_map.Instance_group;
                tittlePosKey = copyData.m_map.difficulty * 10 + copyData.m_map.Instance_group;
                Transform tittle = copyGrid.transform.Find(tittleKey);
                if (tittle == null)
                {
                    tittleMsg = copyData.m_map.desc + TextManager.GetText_S(TextDef.difficulty_strings_6);
                    tittle = CreatCopyTittle(tittleKey, tittleMsg, tittlePosKey);
                }
                GameObject selObj = null;

                GameObject newCopy = CreatCopyForHell(tittleKey, starCount, level, copyData.m_map, tittlePosKey, out selObj);

                if (newCopy == null)
                {
                    continue;
                }
                if (requestMapID == 0)
                {
                    if (mgr.quickMatchMapID.Count > 0)
                    {
                        newCopy.transform.Find("select/flag").gameObject.SetActive(
                            (level >= copyData.m_map.playerEnter_MinLevel)
                            && (starCount >= copyData.m_map.rank)
                            && mgr.quickMatchMapID.Contains((ushort)copyData.m_map.id));
                    }
                    else
                    {
                        if (mgr.lastMapID > 0)
                        {
                            if (mgr.lastMapID == copyData.m_map.id)
                            {
                                ClickCopy(selObj);
                                targetTran = selObj.transform.parent;
                            }
                        }
                        else
                        {
                            if (section == 1)
                            {
                                ClickCopy(selObj);
                            }
                        }
                    }

                }
                else
                {
                    if (copyData.m_map.id == requestMapID)
                    {
                        mgr.quickMatchMapID.Clear();
                        mapID.Clear();
                        ClickCopy(selObj);
                        targetTran = selObj.transform.parent;
                    }
                }
            }
        }
    }

    #endregion
    /// <summary>
    /// Flips the rows under a header. isShow starts true, so the first click hides the rows and
    /// turns the arrow 180 degrees; the next click shows them and turns it back to 0.
    /// </summary>
    private void ClickCopyTittle(GameObject tittleObj)
    {
        TeamCopyInfo tci = UICustomDataHolder.Get(tittleObj).data as TeamCopyInfo;
        if (tci == null)
        {
            return;
        }

        ShowCopy(tci, !tci.isShow);
        tittleObj.transform.FindChild("arrow").localEulerAngles = tci.isShow ? new Vector3(0f, 0f, 180f) : new Vector3(0f, 0f, 0f);
        tci.isShow = !tci.isShow;
    }

    /// <summary>
    /// Changes only dungeon rows whose type matches the header's; other headers and rows stay as
    /// they are. The grid is laid out again on its next update.
    /// </summary>
    private void ShowCopy(TeamCopyInfo tci, bool isShow)
    {
        for (int i = 0; i < copyGrid.transform.childCount; i++)
        {
            TeamCopyInfo ctci = UICustomDataHolder.Get((copyGrid.transform.GetChild(i)).gameObject).data as TeamCopyInfo;
            if (ctci != null && !ctci.isTittle && tci.copyType == ctci.copyType)
            {
                (copyGrid.transform.GetChild(i)).gameObject.SetActive(isShow);
            }
        }
        copyGrid.repositionNow = true;
    }

    private GameObject currentClickCopy;  //真正的副本选项
    /// <summary>
    /// Toggles one dungeon in both mapID and mgr.quickMatchMapID, with the "flag" child as the
    /// on/off marker, then queries teams for the new set. Clicks during the loading countdown are
    /// ignored, so only one query is out at a time. copyObj is the row's "select" object, and
    /// OnUpdate flips its flag back if the query times out.
    /// </summary>
    private void ClickCopy(GameObject copyObj)
    {
        if (isCountDown)
        {
            return;
        }
        ShowLoading(true); //选择副本，就出现loading界面

        currentClickCopy = copyObj;
        GameObject flag = copyObj.transform.Find("flag").gameObject;
        bool flagState = flag.activeSelf;

        TeamCopyInfo info = UICustomDataHolder.Get(copyObj).data as TeamCopyInfo;
        if (info == null)
        {
            return;
        }
        if (flagState)
        {
            // The checks before Remove and Add keep each list free of duplicates; the manager list
            // holds the IDs as ushort.
            if (mapID.Contains(info.mapID))
            {
                mapID.Remove(info.mapID);
            }

            if (mgr.quickMatchMapID.Contains((ushort)info.mapID))
            {
                mgr.quickMatchMapID.Remove((ushort)info.mapID);
            }
        }
        else
        {
            if (!mapID.Contains(info.mapID))
            {
                mapID.Add(info.mapID);
            }
            if (!mgr.quickMatchMapID.Contains((ushort)info.mapID))
            {
                mgr.quickMatchMapID.Add((ushort)info.mapID);
            }
        }
        flag.SetActive(!flagState);

        // When the last pick is removed, no query is sent; loading stops at once and every team
        // row is hidden.
        if (mapID.Count == 0)
        {
            //选择的副本全部取消
            //把组队列表清空
            ShowLoading(false);

            teamScroll.ResetPosition();
            for (int i = 0; i < teamGrid.transform.childCount; i++)
            {
                teamGrid.transform.Find(i.ToString()).gameObject.SetActive(false);
            }

            return;
        }

        //由于取消的选择也要变更队伍列表，所以放到最后请求
        mgr.RequestQueryTeamList(mapID);
    }


    /// <summary>
    /// Starting sets starTime and isCountDown for the timeout in OnUpdate and keeps the extra hint
    /// hidden until 5 seconds have passed; stopping clears both and hides the loading view.
    /// </summary>
    public void ShowLoading(bool isShow)
    {
        if (isShow)
        {
            //开始倒计时时间
            starTime = Time.time;
            isCountDown = true;

            loading.SetActive(true);
            loadTips.SetActive(false);
        }
        else
        {
            //取消倒计时
            starTime = 0;
            isCountDown = false;

            loading.SetActive(false);
            loadTips.SetActive(false);
        }
    }

    /// <summary>
    /// For every main-list slot registered for this player, shows the head picture if one is
    /// returned and the slot has a texture widget; otherwise it shows the class icon again.
    /// </summary>
    private void OnPicDownloadHandler(ulong id)
    {

        if (m_teamList.Count > 0)
        {
            for (int i = 0; i < m_teamList.Count; i++)
            {
                if (id == m_teamList[i].sendId)
                {
                    Texture2D texture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(m_teamList[i].sendId, true, true);
                    UITexture uiTexture = m_teamList[i].trans.FindChild("Texture").GetComponent<UITexture>();
                    GameObject spriteObj = m_teamList[i].trans.FindChild("icon").gameObject;
                    if (texture != null && uiTexture != null)
                    {
                        spriteObj.SetActive(false);
                        uiTexture.gameObject.SetActive(true);
                        uiTexture.mainTexture = texture;
                    }
                    else
                    {
                        spriteObj.SetActive(true);
                        uiTexture.gameObject.SetActive(false);
                    }

                }
            }
        }
    }
    /// <summary>
    /// Same as OnPicDownloadHandler but for the slots of the nearby popup.
    /// </summary>
    private void OnPicDownloadHandler2(ulong id)
    {

        if (m_teamListForNearby.Count > 0)
        {
            for (int i = 0; i < m_teamListForNearby.Count; i++)
            {
                if (id == m_teamListForNearby[i].sendId)
                {
                    Texture2D texture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(m_teamListForNearby[i].sendId, true, true);
                    UITexture uiTexture = m_teamListForNearby[i].trans.FindChild("Texture").GetComponent<UITexture>();
                    GameObject spriteObj = m_teamListForNearby[i].trans.FindChild("icon").gameObject;
                    if (texture != null && uiTexture != null)
                    {
                        spriteObj.SetActive(false);
                        uiTexture.gameObject.SetActive(true);
                        uiTexture.mainTexture = texture;
                    }
                    else
                    {
                        spriteObj.SetActive(true);
                        uiTexture.gameObject.SetActive(false);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Closes this scene through the UI manager; used by Close and before opening the team panel.
    /// </summary>
    protected void OnClosed()
    {
        UIManager.Instance.CloseScene(this, true);
    }
    /// <summary>
    /// Removes both download handlers so the head-picture manager no longer calls this panel, and
    /// stops the repeating match-time update.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler2;
        }
        CancelInvoke("MatchTime");
    }

    #endregion
}
