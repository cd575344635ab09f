/*
 * Shows the login server picker: a list of game servers grouped into tabs (servers with a role,
 * recommended ones, and fixed-size pages of all servers) and a bottom bar showing the chosen
 * server. The static Open stores the server list in a static field; once the panel's UI loads,
 * InitData sorts that list, builds one page tab per eight servers, fills the first non-empty list
 * and picks a selection. Clicking a row updates the shared selection, and the login button writes
 * that selection to player settings before handing over to LoginLogic. Role head pictures are
 * refreshed through a download event subscribed on load and removed before destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using GameLogic;
using JsonFx.Json;
using Protocol;
using System;
using Friends;
using Locale;

public class ServerListPanel : UIScene
{
    /// <summary>
    /// Row count per page under the All tab; it drives both the page count in InitData and the
    /// slice taken in GetServers.
    /// </summary>
    private const int KMaxServerPerGroup = 8;

    /// <summary>
    /// Static, so Open can set it before any instance exists; the instance reads it in InitData and
    /// GetServers.
    /// </summary>
    private static List<ServerInfo> m_servers;
    private Transform m_serverTrans;
    private Transform m_toggleTrans;
    ServerInfo m_selected;
    int m_pageCount;
    /// <summary>
    /// Together with m_curPage, this records what the list currently shows so SetServerList can
    /// skip a redundant rebuild. The initial UnDefind value never matches a requested type, so the
    /// first call always builds.
    /// </summary>
    TServerType m_curType = TServerType.UnDefind;
    int m_curPage = -1;
    /// <summary>
    /// Stays 0 when the saved default server is not found in m_servers.
    /// </summary>
    int m_defualtServerID;

    Transform m_allNode;
    Transform m_selectNode;


    UILabel m_serverName;
    UISprite m_serverStateIcon;
    UILabel m_serverStateDesc;
    UIToggle m_agree;

    /// <summary>
    /// Sprite names for the state icon on each list row; the m_selectState fields below are the
    /// matching sprites for the bottom bar.
    /// </summary>
    string m_stateNormal = "Sign_Server_1";
    string m_stateHot = "Sign_Server_2";
    string m_stateDebug = "Sign_Server_0";


    string m_selectStateFlu = "State_Flu";
    string m_selectStateHot = "State_Crowd";
    string m_selectStateDebug = "State_Off";

    // 排序选项
    enum TSortType
    {
        /// <summary>
        /// None and End only bound the valid range when a configured number is cast to this enum in
        /// SortServer.
        /// </summary>
        None = -1,
        IDInc,
        IDDec,
        OpenTimeInc,
        OpenTimeDec,
        NameInc,
        NameDec,
        RoleInc,
        End,
    }

    // 分区排序选项
    enum TAreaSortType
    {
        /// <summary>
        /// AreaDec is 0, so it is the default both when nothing is configured and when the
        /// configured value is out of range.
        /// </summary>
        None = -1,
        AreaDec,
        AreaInc,
        End,
    }

    // 服务器列表类型
    enum TServerType
    {
        UnDefind = 0,
        HavePlayer,
        Recommend,
        All,
    }

    UILabel m_version;
    UILabel m_resVersion;


    public static ServerListPanel Open(List<ServerInfo> servers)
    {
        // With no servers there is nothing to pick, so a system message is shown and no panel is
        // opened.
        if (servers == null || servers.Count == 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                TextManager.GetText_S(TextDef.login_getGSOnlineFailed));
            return null;
        }

        // Stored before the panel is found or opened, so the list is already set when
        // OnUIResLoaded runs InitData.
        m_servers = servers;
       ServerListPanel panel = UIManager.Instance.FindUISceneByType<ServerListPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ServerListPanel>("UI/Panel/LoginProccessPanel/ServerListPanel");
        }
        else
        {
            // 保持重开界面后服务器列表处于重新加载时的状态
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        ServerListPanel panel = UIManager.Instance.FindUISceneByType<ServerListPanel>();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        // Nodes are looked up before InitEvent and InitData, which both depend on these
        // references.
        m_allNode = _rootTransform.Find("Anchor/Offset");
        m_serverTrans = m_allNode.Find("ServerList");
        m_toggleTrans = m_allNode.Find("Toggles");

        m_selectNode = _rootTransform.Find("Bottom/Offset");
        m_serverName = m_selectNode.Find("Server").GetComponent<UILabel>();
        m_serverStateIcon = m_selectNode.Find("Server/Icon").GetComponent<UISprite>();
        m_serverStateDesc = m_selectNode.Find("Server/State").GetComponent<UILabel>();
        m_agree = m_selectNode.Find("Agree").GetComponent<UIToggle>();

        m_version = _rootTransform.Find("BottomRight/Offset/Version").GetComponent<UILabel>();
        m_resVersion = _rootTransform.Find("BottomRight/Offset/ResVersion").GetComponent<UILabel>();
        InitEvent();
        InitData();
        // Removed again in OnPreDestroy, so the manager does not keep calling into a destroyed
        // panel.
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        // The singleton may already be gone during shutdown, so it is checked before
        // unsubscribing.
        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
    }

    void InitEvent()
    {
        UIEventListener.Get(_rootTransform.Find("BottomLeft/Back").gameObject).onClick += OnClick_Back;
        // Assigned with = rather than +=, so it replaces any handler already on that button.
        UIEventListener.Get(m_allNode.Find("Close").gameObject).onClick = OnClick_CloseServerList;
        GameObject btnLogin = m_selectNode.FindChild("EnterGame").gameObject;
        UIEventListener.Get(btnLogin).onClick += OnClick_Login;
        UIEventListener.Get(m_selectNode.Find("Server").gameObject).onClick += OnClick_ChangeServer;
        UIEventListener.Get(m_toggleTrans.Find("HavePlayer").gameObject).onClick += OnClick_HavePlayer;
        UIEventListener.Get(m_toggleTrans.Find("Recommend").gameObject).onClick += OnClick_Recommend;
        UIEventListener.Get(_rootTransform.Find("TopLeft/Offset/Notice").gameObject).onClick += OnClick_Notice;
    }

    void InitData()
    {
        // Sorting comes first because page slices in GetServers are taken from m_servers by index.
        SortServer(m_servers);

        string defaultServerId = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.GPS_DefaultServerID);
        int id = 0;
        // If the setting is empty or not a number, id stays 0.
        int.TryParse(defaultServerId, out id);

        // Rounds up: for example 20 servers give 20 / 8 = 2 with remainder 4, so 3 pages.
        m_pageCount = m_servers.Count / KMaxServerPerGroup;
        if (m_servers.Count % KMaxServerPerGroup != 0)
        {
            m_pageCount++;
        }

        for (int i = 0; i < m_servers.Count; ++i)
        {
            if (m_servers[i].id == id)
            {
                m_defualtServerID = m_servers[i].id;
                break;
            }
        }

        SetPages();

        List<ServerInfo> recordServers = LoginModuleEx.GetRecordServer();
        // Players with recorded servers start on the HavePlayer tab; otherwise they start on
        // Recommend.
        if (recordServers != null && recordServers.Count > 0)
        {
            SetServerList(TServerType.HavePlayer);
        }
        else
        {
            SetServerList(TServerType.Recommend);
        }

        // SetServerList returns before choosing anything when the tab is empty, so the first page
        // of all servers is used as the fallback.
        if (m_selected == null)
        {
            SetServerList(TServerType.All, 0);
        }

        SetSelectServer();

        m_version.text = "CV" + Singleton<LocalVersion>.Instance.appVersion;
        m_resVersion.text = "GV" + Singleton<LocalVersion>.Instance.resVersion;
    }

    /// <summary>
    /// Switches from the list view to the bottom bar and paints the chosen server's name, icon and
    /// state text. NGUI color tags wrap the text, and "[-]" ends the color.
    /// </summary>
    void SetSelectServer()
    {
        m_allNode.gameObject.SetActive(false);
        m_selectNode.gameObject.SetActive(true);

        if (m_selected != null)
        {
            m_serverName.text = m_selected.name;

            string iconName = "";
            string stateText = "";
            string color = "[ffffff]"; //默认白色

            // Hidden, test and debug servers all show as closed. This check comes first, so a hot
            // label on such a server is ignored.
            if (m_selected.status == TServerState.hide
                || m_selected.status == TServerState.test
                || m_selected.status == TServerState.debug)
            {
                iconName = m_selectStateDebug;
                color = "[737373]";//灰
                stateText = color + TextManager.GetText_S(TextDef.Server_Close) + "[-]";
            }
            else if (m_selected.labaels.Contains(TServerLabel.full)
                || m_selected.labaels.Contains(TServerLabel.hot))
            {
                iconName = m_selectStateHot;
                color = "[ff0000]";//红色
                stateText = color + TextManager.GetText_S(TextDef.Server_Hot) + "[-]";
            }
            else
            {
                iconName = m_selectStateFlu;
                color = "[00cc44]";//绿色
                stateText = color + TextManager.GetText_S(TextDef.difficult1) + "[-]";
            }

            m_serverStateIcon.spriteName = iconName;
            m_serverStateDesc.text = stateText;
        }
    }

    /// <summary>
    /// Reads the sort mode from a configured value; 0, as well as any value outside the enum range,
    /// gives ascending id order. The list is sorted in place, so the caller's list changes.
    /// </summary>
    public static void SortServer(List<ServerInfo> servers)
    {
        TSortType sortType = TSortType.IDInc;
        int t = Goods.GoodsValue.GetInt("server_list_sort_type", 0);
        if (t > (int)TSortType.None && t < (int)TSortType.End)
        {
            sortType = (TSortType)t;
        }

        switch (sortType)
        {
            case TSortType.IDInc:
                // Explicit three-way comparison returning 1, -1 or 0 rather than subtraction, so
                // no difference can overflow.
                servers.Sort((a, b) => { return a.id > b.id ? 1 : (a.id < b.id ? -1 : 0); });
                break;
            case TSortType.IDDec:
                servers.Sort((a, b) => { return a.id > b.id ? -1 : (a.id < b.id ? 1 : 0); });
                break;
            case TSortType.OpenTimeInc:
                servers.Sort((a, b) => { return a.releaseData > b.releaseData ? 1 : (a.releaseData < b.releaseData ? -1 : 0); });
                break;
            case TSortType.OpenTimeDec:
                servers.Sort((a, b) => { return a.releaseData > b.releaseData ? -1 : (a.releaseData < b.releaseData ? 1 : 0); });
                break;
            case TSortType.NameInc:
                servers.Sort((a, b) => { return string.Compare(a.name, b.name); });
                break;
            case TSortType.NameDec:
                servers.Sort((a, b) => { return -string.Compare(a.name, b.name); });
                break;
            // For each position whose server has no login record, every later server that has a
            // record is swapped into that position as it is found. Afterwards the saved default
            // server, if any, is swapped to index 0.
            case TSortType.RoleInc:
                for (int i = 0; i < servers.Count - 1; ++i)
                {
                    LoginServerRecord record = LoginModuleEx.GetRecord(servers[i].id);
                    if (record == null)
                    {
                        for (int j = i; j < servers.Count; ++j)
                        {
                            LoginServerRecord laterRecord = LoginModuleEx.GetRecord(servers[j].id);
                            if (laterRecord != null)
                            {
                                ServerInfo temp = servers[j];
                                servers[j] = servers[i];
                                servers[i] = temp;
                            }
                        }
                    }
                }
                string defaultServerId = PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.GPS_DefaultServerID);
                int id = 0;
                if (int.TryParse(defaultServerId, out id))
                {
                    for (int i = 0; i < servers.Count; ++i)
                    {
                        if (servers[i].id == id)
                        {
                            ServerInfo temp = servers[0];
                            servers[0] = servers[i];
                            servers[i] = temp;
                            break;
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// HavePlayer returns LoginModuleEx's record list directly, and Recommend filters m_servers by
    /// the recommend label; page is ignored for both. Any other type takes one page slice. A page
    /// at or beyond m_pageCount gives an empty list.
    /// </summary>
    List<ServerInfo> GetServers(TServerType type, int page)
    {
        List<ServerInfo> servers = new List<ServerInfo>();

        if (type == TServerType.HavePlayer)
        {
            servers = LoginModuleEx.GetRecordServer();
        }
        else if (type == TServerType.Recommend)
        {
            for (int i = 0; i < m_servers.Count; ++i)
            {
                if (m_servers[i].CheckLable(TServerLabel.recommend))
                {
                    servers.Add(m_servers[i]);
                }
            }
        }
        else if (page < m_pageCount)
        {
            int beginIdx = page * KMaxServerPerGroup;
            // The last page may be short: with 20 servers, page 2 starts at 16, and 16 + 8 exceeds
            // 20, so the count is 20 - 16 = 4.
            int count = beginIdx + KMaxServerPerGroup <= m_servers.Count ? KMaxServerPerGroup : m_servers.Count - beginIdx;
            servers = m_servers.GetRange(beginIdx, count);
        }
        return servers;
    }

    void SetPages()
    {
        // The first two children of the toggle container are not page tabs; page p uses child p +
        // 2. Child 0 is cloned when more tabs are needed.
        TAreaSortType sortType = TAreaSortType.AreaDec;
        int t = Goods.GoodsValue.GetInt("server_list_area_sort_type", 0);
        if (t > (int)TAreaSortType.None && t < (int)TAreaSortType.End)
        {
            sortType = (TAreaSortType)t;
        }

        int p = 0;
        for (; p < m_pageCount; p++)
        {
            GameObject toggle = null;
            if (p + 2 < m_toggleTrans.childCount)
            {
                toggle = m_toggleTrans.GetChild(p + 2).gameObject;
            }
            else
            {
                toggle = GameObject.Instantiate(m_toggleTrans.GetChild(0).gameObject, m_toggleTrans);
            }
            toggle.SetActive(true);
            UnityUtils.Reset(toggle.transform);

            // 通过控制pageCount的名称来达到区服倒序排序的目的，也多少倒序都可以
            if (sortType == TAreaSortType.AreaDec)
            {
                // For example, with 3 pages the tabs are named 00003, 00002 and 00001 for pages 0,
                // 1 and 2. Labels still read page p + 1.
                toggle.name = string.Format("{0:D5}", m_pageCount - p);
            }
            else
            {
                toggle.name = string.Format("{0:D5}", p);
            }

            UIEventListener lis = UIEventListener.Get(toggle);
            lis.onClick = OnClick_Page;
            // OnClick_Page reads this index back to choose the slice.
            lis.parameter = p;

            UILabel label = toggle.transform.FindChild("Text").GetComponent<UILabel>();
            string pageName = string.Format(TextManager.GetText_S(TextDef.login_serverListGroupName), (p + 1).ToString());
            label.text = pageName;

            label = toggle.transform.Find("Check/Text").GetComponent<UILabel>();
            label.text = pageName;
        }
        // Hides tabs left over from an earlier, larger page count instead of destroying them.
        for (; p + 2 < m_toggleTrans.childCount; p++)
        {
            m_toggleTrans.GetChild(p + 2).gameObject.SetActive(false);
        }
        //toggle数量发生变化后,会导致scrollView无法正确显示.所以重置检查更新一下.
        m_toggleTrans.GetComponent<UIGrid>().Reposition();
        m_toggleTrans.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// page is -1 for the HavePlayer and Recommend tabs, which ignore it. Rows are pooled: all are
    /// hidden first, reused by index and cloned from child 0 when there are more servers than rows.
    /// </summary>
    void SetServerList(TServerType dispType, int page = -1)
    {
        if (m_curType == dispType && m_curPage == page)
        {
            return;
        }

        for (int i = 0; i < m_serverTrans.childCount; i++)
        {
            m_serverTrans.GetChild(i).gameObject.SetActive(false);
        }

        // The type and page are recorded before the empty check, so repeating a request for an
        // empty list is also skipped.
        m_curType = dispType;
        m_curPage = page;

        List<ServerInfo> servers = GetServers(m_curType, m_curPage);
        if (servers.Count == 0)
        {
            return;
        }

        GameObject selectItem = null;
        for (int i = 0; i < servers.Count; i++)
        {
            GameObject item = null;
            if (i < m_serverTrans.childCount)
            {
                item = m_serverTrans.GetChild(i).gameObject;
            }
            else
            {
                item = GameObject.Instantiate(m_serverTrans.GetChild(0).gameObject, m_serverTrans);
            }

            item.SetActive(true);
            UnityUtils.Reset(item.transform);
            SetServerInfo(item, servers[i], i);

            UIEventListener lis = UIEventListener.Get(item);
            lis.onClick = OnClick_Server;
            lis.parameter = servers[i];

            // The saved default server gets the toggle when it appears in this list. m_selected is
            // overwritten here and on the fallback below.
            if (servers[i].id == m_defualtServerID)
            {
                selectItem = item;
                m_selected = servers[i];
            }
        }
        
        // select the first server if no default server is specified.
        if (selectItem == null || m_selected == null)
        {
            selectItem = m_serverTrans.GetChild(0).gameObject;
            m_selected = servers[0];
        }

        UIToggle toggle = selectItem.GetComponent<UIToggle>();
        toggle.value = true;

        m_serverTrans.GetComponent<UIGrid>().Reposition();
        m_serverTrans.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Fills one pooled row. The object name joins the index, server id, open time and name with
    /// underscores. The toggle is reset to off so a reused row does not keep an old check mark.
    /// </summary>
    void SetServerInfo(GameObject go, ServerInfo serverInfo, int idx)
    {
        if (go != null && serverInfo != null)
        {
            go.name = string.Format("{0}_{1:D5}_{2}_{3}", idx, serverInfo.serverid, serverInfo.openTime, serverInfo.name);
            UILabel name = go.transform.FindChild("Name").GetComponent<UILabel>();
            name.text = serverInfo.displayName;

            name = go.transform.FindChild("SelectBG/Name").GetComponent<UILabel>();
            name.text = serverInfo.displayName;

            UIToggle toggle = UnityUtils.RequireComponent<UIToggle>(go);
            toggle.optionCanBeNone = true;
            toggle.value = false;

            UISprite stateIcon = go.transform.FindChild("State").GetComponent<UISprite>();
            string icon = m_stateDebug;

            // The same state rules as SetSelectServer, but using the row sprites.
            if (serverInfo.status == TServerState.hide || serverInfo.status == TServerState.test || serverInfo.status == TServerState.debug)
            {
                icon = m_stateDebug;
            }
            else if (serverInfo.labaels.Contains(TServerLabel.full) || serverInfo.labaels.Contains(TServerLabel.hot))
            {
                icon = m_stateHot;
            }
            else
            {
                icon = m_stateNormal;
            }

            stateIcon.spriteName = icon;

            go.transform.Find("New").gameObject.SetActive(serverInfo.labaels.Contains(TServerLabel.New));

            UISprite head = go.transform.Find("Head").GetComponent<UISprite>();

            GameObject headSelectBg = go.transform.Find("SelectBG/Select").gameObject;

            //头像设置
            LoginServerRecord record = LoginModuleEx.GetRecord(serverInfo.id);
            // The head appears only when this server has a login record with a positive latest
            // role id. The role id is stored as the head's event parameter, which
            // OnPicDownloadHandler matches against downloaded pictures.
            if (head != null && record != null && record.m_latestRoleID > 0)
            {
                head.gameObject.SetActive(true);
                headSelectBg.SetActive(true);//头像选中高亮背景图(放在此处是为了避免多占draw call，只有有头像时才显示)
                PlayerCareer.SetHeadIcon(record.m_latestRoleRace, record.m_latestRoleSex, record.m_latestRoleCarrer, record.m_latestRoleHead, head);
                UIEventListener.Get(head.gameObject).parameter = record.m_latestRoleID;
                // Runs the picture check at once for this role, so the head is refreshed now and
                // not only when a later download event arrives.
                OnPicDownloadHandler(record.m_latestRoleID);
            }
            else if (head != null)
            {
                head.gameObject.SetActive(false);
                headSelectBg.gameObject.SetActive(false);
            }
        }
    }

    void OnClick_Login(GameObject go)
    {
        // Login does nothing until the agreement toggle is checked.
        if (m_agree.value == false)
            return;

        // SystemInfo.systemMemorySize is in megabytes. Below 2560 a warning is shown, and login
        // only proceeds through its confirm button.
        if (SystemInfo.systemMemorySize < 2560)
        {
            ButtonInformation confirmButton = new ButtonInformation();
            confirmButton.buttonName = TextManager.GetText_S(TextDef.C_4);
            confirmButton.buttonFunc = null;
            confirmButton.buttonDelegate = delegate(GameObject _go)
            {
                DoLogin();
            };
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
               TextManager.GetText_S(TextDef.low_Equipment_tips), confirmButton, null,
               0, MsgPriority.Low, true, true);

            MessageBoxPanel panel = UIManager.Instance.FindUISceneByType<MessageBoxPanel>();
            if (panel != null && panel.buttonTwo != null)
            {
                // Hides the message box's second button, so confirming and continuing is the only
                // button choice.
                panel.buttonTwo.SetActive(false);
            }
        }
        else
        {
            DoLogin();
        }
    }

    void DoLogin()
    {
        if (m_selected != null)
        {
            if (GameLoginModule.TargetServerAvailable(m_selected))
            {
                // Stored under the keys that InitData and SortServer read on the next open, so
                // this choice becomes the remembered default.
                PlayerSetting.SavePlayerSettings(GamePlayerSettings.GPS_ServerIP, m_selected.ip);
                PlayerSetting.SavePlayerSettings(GamePlayerSettings.GPS_ServerPort, m_selected.port);
                PlayerSetting.SavePlayerSettings(GamePlayerSettings.GPS_DefaultServerID, m_selected.serverid);
                Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo = m_selected.lsInfo;

                Singleton<LoginLogic>.Instance.LoginLS();
                UIManager.Instance.CloseScene(this);
            }
            else
            {
                // For an unavailable server, a maintenance message is shown; its button reopens
                // the picker from LoginModuleEx.servers.
                ButtonInformation confirmButton = new ButtonInformation();
                confirmButton.buttonName = TextManager.GetText_S(TextDef.C_4);
                confirmButton.buttonDelegate = delegate(GameObject _go)
                {
                    ServerListPanel.Open(LoginModuleEx.servers);
                };
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                    TextManager.GetText_S(TextDef.login_serverAccessUnavailable_Maintenance), confirmButton, null,
                    0, MsgPriority.Low, true, true);
            }
        }
        // Runs whatever the outcome, so the picker also closes when the server is unavailable or
        // nothing is selected.
        Close();
    }

    void OnClick_Back(GameObject go)
    {
        // Clears the default-server flag before returning to the start screen.
        Singleton<LoginLogic>.Instance.loginInfo.useDefaultServer = false;
        LoginLogic.QuitToStartGame(null);
        UIManager.Instance.CloseScene(this);
    }

    void OnClick_HavePlayer(GameObject go)
    {
        SetServerList(TServerType.HavePlayer);
        // Setting the toggle after rebuilding keeps the tab highlight in step with the list shown.
        go.GetComponent<UIToggle>().SetValue(true);
    }

    void OnClick_Recommend(GameObject go)
    {
        SetServerList(TServerType.Recommend);
        go.GetComponent<UIToggle>().SetValue(true);
    }

    void OnClick_Page(GameObject go)
    {
        UIEventListener lis = UIEventListener.Get(go);
        // The page index set on this tab by SetPages.
        int page = (int)lis.parameter;
        SetServerList(TServerType.All, page);
        go.GetComponent<UIToggle>().SetValue(true);
    }

    void OnClick_Server(GameObject go)
    {
        if (go == null)
            return;

        UIEventListener lis = UIEventListener.Get(go);
        // The ServerInfo attached to this row by SetServerList.
        ServerInfo serverInfo = (ServerInfo)lis.parameter;
        m_selected = serverInfo;

        SetSelectServer();
    }

    void OnClick_CloseServerList(GameObject go)
    {
        m_allNode.gameObject.SetActive(false);
        m_selectNode.gameObject.SetActive(true);
    }

    void OnClick_ChangeServer(GameObject go)
    {
        m_allNode.gameObject.SetActive(true);
        m_selectNode.gameObject.SetActive(false);
    }

    void OnClick_Notice(GameObject go)
    {
        StartGameNoticePanel nv = StartGameNoticePanel.Open(false);
        Singleton<GameNoticeData>.Instance.ReadDownLoadedLoginNoticeText(GameNoticeData.noticeMessage);
        string msg = GameNoticeData.startGameNoticeMessage;
        nv.ShowContent(msg);
    }

    /// <summary>
    /// Scans the visible rows for heads whose stored role id matches the downloaded one. Inactive
    /// heads are skipped because their parameter is set only when a head is shown.
    /// </summary>
    void OnPicDownloadHandler(ulong id)
    {
        if (m_serverTrans.childCount <= 0)
        {
            return;
        }

        for (int i = 0; i < m_serverTrans.childCount; i++)
        {
            GameObject go = m_serverTrans.GetChild(i).Find("Head").gameObject;
            if (go.activeSelf)
            {
                ulong roleId = (ulong)UIEventListener.Get(go.gameObject).parameter;

                if (id == roleId)
                {
                    Texture2D roleTex = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(roleId, true, false);
                    UITexture texTexture = go.transform.FindChild("Texture").GetComponent<UITexture>();
                    UISprite roleSprite = go.GetComponent<UISprite>();

                    // Shows the downloaded texture when both it and its holder exist; otherwise it
                    // falls back to the career sprite set in SetServerInfo.
                    if (roleTex != null && texTexture != null)
                    {
                        roleSprite.enabled = false;
                        texTexture.gameObject.SetActive(true);
                        texTexture.mainTexture = roleTex;
                    }
                    else
                    {
                        roleSprite.enabled = true;
                        texTexture.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
