/*
 * Drives a pop-up home panel with three views: a home summary, a visit list of friends' homes, and
 * a record log split over three filtered pages. The summary covers owner, level, neighbours,
 * unlocked areas, upgrade cost and the latest log lines. Open creates or reactivates the scene;
 * OnUIResLoaded then binds widgets, subscribes to red-point, head-picture and friend events,
 * requests home and visit data, and draws what HomeManager already holds. HomeManager's visit
 * records feed both ShowNearMsg and the record pages, each line built by GetShowString, while its
 * friend visit pages feed the pooled VisitItem rows. Entering a home from either view first asks
 * the player to quit the team if they are in one, and OnPreDestroy removes every subscription.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// Shown as a pop-up; widget references are found by hierarchy path in OnUIResLoaded and
/// InitVisitUI, so renaming nodes in the prefab breaks those lookups.
/// </summary>
public class HomeInfoPanel : UIScene {
    /// <summary>
    /// The view requested through Open and kept in paneltype; the visit and record views are
    /// switched by the two toggles.
    /// </summary>
    public enum PanelType {
        Info,
        Visit,
        Record
    }

    /// <summary>
    /// Values match VisitRecord.m_opType, which is cast straight to this enum, so the numbers must
    /// stay as they are. A type outside this list gets an empty text from GetShowString and is
    /// hidden on every record page.
    /// </summary>
    private enum ShowRecordType
    {
        Visit = 1, //拜访
        Harvest = 2, //收获
        Cooked = 3, //烹煮
        Pests = 4, //病虫害
        UnHealthy = 5, //植物不健康
        PetExpFull = 6, //仙宠
        PetHungry = 7, //仙宠饥渴
        HomeCanUpLevel = 8, //庄园升级
        HomeOpType_watering = 9,
        HomeOpType_fertilization = 10,
        HomeOpType_removeinsect = 11,
    }

    #region 首页
    GameObject closeBtn;
	
	UILabel familyName;
	GameObject editFamilyName;

	UILabel belong; //所属
	UILabel level; //等级
	UILabel couple; //情侣
	UILabel gorgeousLevel; //华丽度
	UILabel popularityLevel; //人气度
	UILabel leftNeighbor; //左邻
	UILabel rightNeighbor; //右邻

	// 建造信息栏
	UILabel openArea; //已开放区域
	UILabel nextOpenArea; //下一开放区域
	UILabel nextCostGorgeousLevel; // 华丽度
	UILabel nextCostComfortLevel; // 舒适度
	GameObject nextCostHelp; // 帮助
	// 留言
    UIToggle toggleRecord, toggleVisit;
	UIGrid m_btnGrid;
	GameObject m_pickBtn;
	GameObject m_insectBtn;
	GameObject m_petUpBtn;
	
	UIGrid m_netMsggrid;
	GameObject m_netMsgClone;

    /// <summary>
    /// Set by Open after the scene is found or created.
    /// </summary>
    public PanelType paneltype;

	/// <summary>
	/// Filter for record page 1: every record type.
	/// </summary>
	List<ShowRecordType> m_panelArray_1 = new List<ShowRecordType>()
	{
		ShowRecordType.Visit, ShowRecordType.Harvest, ShowRecordType.Cooked, ShowRecordType.Pests, ShowRecordType.UnHealthy,
		ShowRecordType.PetExpFull, ShowRecordType.PetHungry, ShowRecordType.HomeCanUpLevel, ShowRecordType.HomeOpType_watering,
        ShowRecordType.HomeOpType_fertilization, ShowRecordType.HomeOpType_removeinsect
	};
	/// <summary>
	/// Filter for record page 2: every type except Visit.
	/// </summary>
	List<ShowRecordType> m_panelArray_2 = new List<ShowRecordType>() {
		ShowRecordType.Harvest, ShowRecordType.Cooked, ShowRecordType.Pests, ShowRecordType.UnHealthy,
		ShowRecordType.PetExpFull, ShowRecordType.PetHungry, ShowRecordType.HomeCanUpLevel, ShowRecordType.HomeOpType_watering,
        ShowRecordType.HomeOpType_fertilization, ShowRecordType.HomeOpType_removeinsect
	};

	/// <summary>
	/// Filter for record page 3: visits only.
	/// </summary>
	List<ShowRecordType> m_panelArray_3 = new List<ShowRecordType>() { ShowRecordType.Visit };

    public override UISceneType sceneType {
        get {
            return UISceneType.PopUp;
        }
    }

    /// <summary>
    /// Reuses an existing instance by reactivating it instead of loading the prefab again, so a
    /// second call does not create a second panel. The requested view is stored only after the
    /// scene exists.
    /// </summary>
    public static HomeInfoPanel Open(PanelType openType = PanelType.Info) {
        HomeInfoPanel pScene = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(true);
        if ( null == pScene )
        {
            pScene = Common.UIManager.Instance.OpenScene<HomeInfoPanel>("UI/Panel/Home/HomeInfoPanel", true, true);
        }
        else
        {
            pScene.gameObject.SetActive( true );
        }
        pScene.paneltype = openType;
        return pScene;
    }

    /// <summary>
    /// Runs once the prefab is loaded: binds widgets by path and wires handlers, then requests data
    /// and paints whatever the managers already cache.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        closeBtn = rootTransform.Find( "Close_Button" ).gameObject;
        UIEventListener.Get( closeBtn ).onClick = OnClick_Close;

        //家园信息页面
        familyName = rootTransform.Find("info/grid/HomeName/value").GetComponent<UILabel>();
        editFamilyName = rootTransform.Find("info/grid/HomeName/edit").gameObject;
        UIEventListener.Get(editFamilyName).onClick = OpenEditName;

        belong = rootTransform.Find("info/grid/belong/value").GetComponent<UILabel>();
        level = rootTransform.Find("info/grid/level/value").GetComponent<UILabel>();
        couple = rootTransform.Find("info/grid/couple/value").GetComponent<UILabel>();
        gorgeousLevel = rootTransform.Find("info/grid/gorgeousLevel/value").GetComponent<UILabel>();
        popularityLevel = rootTransform.Find("info/grid/popularityLevel/value").GetComponent<UILabel>();
        leftNeighbor = rootTransform.Find("info/grid/leftNeighbor/value").GetComponent<UILabel>();
        rightNeighbor = rootTransform.Find("info/grid/rightNeighbor/value").GetComponent<UILabel>();

        openArea = rootTransform.Find("info/buildInfo/grid/openArea/value").GetComponent<UILabel>();
        nextOpenArea = rootTransform.Find("info/buildInfo/grid/nextOpenArea/value").GetComponent<UILabel>();
        nextCostGorgeousLevel = rootTransform.Find("info/buildInfo/grid/nextCost/gorgeousLevel/value").GetComponent<UILabel>();
        nextCostComfortLevel = rootTransform.Find("info/buildInfo/grid/nextCost/comfortLevel/value").GetComponent<UILabel>();
        nextCostHelp = rootTransform.Find("info/buildInfo/grid/nextCost/help").gameObject;

        m_netMsggrid = rootTransform.Find("info/NearMsg/panel/Grid").GetComponent<UIGrid>();
        m_netMsgClone = rootTransform.Find("info/NearMsg/Clone").gameObject;


        m_btnGrid = rootTransform.Find("info/BtnGrid/grid").GetComponent<UIGrid>();
        m_pickBtn = rootTransform.Find("info/BtnGrid/grid/Pick").gameObject;
        m_insectBtn = rootTransform.Find("info/BtnGrid/grid/Insect").gameObject;
        m_petUpBtn = rootTransform.Find("info/BtnGrid/grid/PetUp").gameObject;

        UIEventListener.Get(m_pickBtn).onClick = PickHandler;
        UIEventListener.Get(m_insectBtn).onClick = InsectHandler;
        UIEventListener.Get(m_petUpBtn).onClick = PetUpHandler;

        GameObject enterBtn = rootTransform.Find("info/BtnEnter").gameObject;
        UIEventListener.Get(enterBtn).onClick = BtnEnterHandler;

        toggleVisit = rootTransform.Find("switchBtns/visit").GetComponent<UIToggle>();
        EventDelegate.Add(toggleVisit.onChange, ToggleChangeHandler);
        toggleRecord = rootTransform.Find("switchBtns/record").GetComponent<UIToggle>();
        EventDelegate.Add(toggleRecord.onChange, ToggleChangeHandler);
        // Pick and insect buttons start visible only when their red points are set; UpdateRedPoint
        // keeps them in step afterwards.
        m_insectBtn.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Home_Insert));
        m_pickBtn.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Home_Pick));
        // Both views are prepared up front so their labels and page transforms exist before any
        // refresh. InitVisitUI also sets mgr, which OnPreDestroy uses.
        InitVisitUI();
        InitRecordUI();


        RolePropertyComponent propRole = LPersistentData.props;
        // Role ID 0 is sent when role properties are not loaded yet.
        Singleton<HomeManager>.Instance.RequestHomeInfo(propRole == null ? 0 : propRole.GetBaseProp<ulong>(RolebaseAttribute.RoleID), true);

        //如果拉取到自己的家园信息，那么就根据得到的roleID 来请求谁来过，需要将信息提示在首页上
        if (Singleton<HomeManager>.Instance.GetMyHomeInfo() != null)
        {
            // Uses the cached home info, whose owner ID picks the home whose visitors are
            // requested; with nothing cached, no record request is sent here.
            U2GS_RequestVisitRecord re = new U2GS_RequestVisitRecord();
            re.m_roleID = Singleton<HomeManager>.Instance.GetMyHomeInfo().m_ownerID;
            Network.Networker.Instance.SendMessage(re);
        }
        // Paints from cached data; UpdateUI returns early while home info is missing.
        UpdateUI();

        // The three types registered here must match those removed in OnPreDestroy. The direct
        // calls below apply the current state once without waiting for a change.
        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.HomeLevelUp, RedPointType.Home_Pick,RedPointType.Home_Insert);
        UpdateRedPoint(RedPointType.HomeLevelUp);
        UpdateRedPoint(RedPointType.Home_Pick);
        UpdateRedPoint(RedPointType.Home_Insert);

        //加载背景
        var BgTexture = rootTransform.Find("info/Texture").GetComponent<UITexture>();
        // The panel can be destroyed before the load finishes, so the callback checks the Unity
        // object and unloads the texture instead of assigning it to a dead widget.
        TextureLoader.AsyncLoadTexture("Textures/UI/Base_Bg_0",
            (UnityEngine.Object retObject) =>
            {
                var orignTexture = retObject as UnityEngine.Texture2D;
                if (orignTexture != null)
                {
                    if (this == null || transform == null)
                    {
                        TextureLoader.UnloadTexture(ref orignTexture);
                    }
                    else
                    {
                        if (BgTexture != null)
                        {
                            BgTexture.mainTexture = orignTexture;
                        }
                    }
                }
            });

        // Head pictures arrive later; OnPicDownloadHandler patches the matching visit rows.
        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    /// <summary>
    /// Undoes the subscriptions made in OnUIResLoaded and InitVisitUI so the singletons stop
    /// calling into this panel.
    /// </summary>
    protected override void OnPreDestroy()
    {
        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;

        Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.HomeLevelUp, RedPointType.Home_Pick, RedPointType.Home_Insert);

        Singleton<HomeManager>.Instance.SaveRecHistoryList();
        Singleton<HomeManager>.Instance.updateFriends -= UpdateVisitList;
        // Empties HomeManager's friendsDic, the dictionary that UpdateVisitList walks, when the
        // panel goes away.
        mgr.friendsDic.Clear();
        Singleton<FriendsManager>.Instance.onUpdateFriendList -= UpdateVisitList;
    }
    #endregion

    /// <summary>
    /// Only the insect and pick types toggle a button. HomeLevelUp matches no case, but the grid is
    /// still repositioned so visible buttons close up without gaps.
    /// </summary>
    void UpdateRedPoint(RedPointType type) {
        switch (type) {
            case RedPointType.Home_Insert: {
                    m_insectBtn.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { type }));
                    break;
                }
            case RedPointType.Home_Pick: {
                    m_pickBtn.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[] { type }));
                    break;
                }
        }
        m_btnGrid.Reposition();

    }

    // 更新数据
    public void UpdateUI() {
        HomeManager hm = Singleton<HomeManager>.Instance;
        if (hm == null) {
            return;
        }

        // Needs both the home info message and the home ID info; without either, nothing is drawn,
        // not even the near messages.
        GS2U_HomeInfo myInfo = hm.GetMyHomeInfo();
        if (myInfo == null || hm.myHomeIdInfo == null) {
            return;
        }



        Database.Cfghome.Get(hm.myHomeIdInfo.cityId);
		// 主人
		belong.text = myInfo.m_ownerName; ;
		// 级别
		level.text = myInfo.m_homeLvl.ToString(); ;
		// 情侣
        couple.text = string.IsNullOrEmpty(myInfo.m_mateName) ? Locale.TextManager.GetText_S(Locale.TextDef.home_norelationship) : myInfo.m_mateName;
		// 华丽度
        gorgeousLevel.text = myInfo.m_stylish.ToString();
		// 人气度
        popularityLevel.text = myInfo.m_popularity.ToString();
		// 左邻
        leftNeighbor.text = string.IsNullOrEmpty(myInfo.m_leftName) ? Locale.TextManager.GetText_S(Locale.TextDef.home_norelationship) : myInfo.m_leftName;
		// 右邻
        rightNeighbor.text = string.IsNullOrEmpty(myInfo.m_rightName) ? Locale.TextManager.GetText_S(Locale.TextDef.home_norelationship) : myInfo.m_rightName;


		// 已开放区域
		string s = "";
        // Lists unlocked area names, skipping rows whose level is 0, joined with "、". For example,
        // returned rows A (level 0), B and C give "B、C".
        List<Database.Cfghome_area> openAreaData = Database.Cfghome_area.GetByMaxHomeLevel((int)myInfo.m_homeLvl);
		for (int i = 0; i < openAreaData.Count; i++) {
            if (openAreaData[i].level == 0) {
				continue;
			}
			if (!string.IsNullOrEmpty(s)) {
				s += "、";
			}
			s += openAreaData[i].name;
		}
		openArea.text = s;

		// 下一开放区域
		s = "";
        // No level row above the current one means the home is at max level, shown as a text
        // instead of an area list.
        Database.Cfghome_level homeUpData = Database.Cfghome_level.Get((int)myInfo.m_homeLvl + 1);
		if (homeUpData == null) 
		{
            s = Locale.TextManager.GetText_S(Locale.TextDef.home_levelmax);
        }
        else 
		{
			// Otherwise only the next level's areas are listed, with the same skip and join.
			openAreaData = Database.Cfghome_area.GetByHomeLevel((int)myInfo.m_homeLvl + 1);
			for (int i = 0; i < openAreaData.Count; i++) 
			{
                if (openAreaData[i].level == 0) 
				{
					continue;
				}
				if (!string.IsNullOrEmpty(s)) 
				{
					s += "、";
				}
				s += openAreaData[i].name;
			}
		}
		nextOpenArea.text = s;

		// 下一家园升级费用
		homeUpData = Database.Cfghome_level.Get((int)myInfo.m_homeLvl);
		if (homeUpData == null) {
			return;
		}
		nextCostGorgeousLevel.text = "";
		RolePropertyComponent propRole = LPersistentData.props;
		int money = propRole.GetBaseProp<int>(RolebaseAttribute.Diamond);
		int moneyBind = propRole.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
		int gold = propRole.GetBaseProp<int>(RolebaseAttribute.Gold);
        // Each cost_coin entry is a [type, amount] pair: type 1 is checked against gold, 2 against
        // diamonds plus bound diamonds, and 3 against diamonds alone; other types are skipped. The
        // amount is wrapped in NGUI colour tags, red when short and green otherwise, closed by
        // "[-]". For example, gold 500 and entry [1, 800] append two spaces, the gold text, then
        // "[ff0000]800[-]".
        for (int i = 0; i < homeUpData.cost_coin.Length; i++) {
			if (homeUpData.cost_coin[i][0] == 1) {// 铜
                nextCostGorgeousLevel.text += "  " + Locale.TextManager.GetText_S(Locale.TextDef.role_gold) + (gold < homeUpData.cost_coin[i][1]?"[ff0000]":"[00ff00]") + homeUpData.cost_coin[i][1] + "[-]";
			}
			else if (homeUpData.cost_coin[i][0] == 2) {// 金
                nextCostGorgeousLevel.text += "  " + Locale.TextManager.GetText_S(Locale.TextDef.consumetype_103) + ((money + moneyBind) < homeUpData.cost_coin[i][1]?"[ff0000]":"[00ff00]") + homeUpData.cost_coin[i][1] + "[-]";
			}
			else if (homeUpData.cost_coin[i][0] == 3) {// 钻石
                nextCostGorgeousLevel.text += "  " + Locale.TextManager.GetText_S(Locale.TextDef.role_diamond) + (money < homeUpData.cost_coin[i][1]?"[ff0000]":"[00ff00]") + homeUpData.cost_coin[i][1] + "[-]";
			}
		}

		// 家园名字
        if (string.IsNullOrEmpty(myInfo.m_homeName)) {
            // With no custom name, the level row's name is shown.
            familyName.text = homeUpData.name;
        }
        else {
            familyName.text = myInfo.m_homeName;
        }
        ShowNearMsg();
    }

    public void ShowNearMsg() {
        //先关掉已经拥有的

        for (int i = 0; i < m_netMsggrid.transform.childCount; i++) {
            // Every existing row is hidden first so rows left from a longer list don't stay
            // visible.
            m_netMsggrid.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (Singleton<HomeManager>.Instance.listVisitRecord == null || Singleton<HomeManager>.Instance.listVisitRecord.Count == 0) {
            return;
        }

        // The row count is the larger of the record count and the existing rows, capped at four.
        // For example, six records and no rows give four new rows named "0" to "3", showing the
        // first four records.
        int rowCount = Singleton<HomeManager>.Instance.listVisitRecord.Count > m_netMsggrid.transform.childCount ? Singleton<HomeManager>.Instance.listVisitRecord.Count : m_netMsggrid.transform.childCount;
        rowCount = rowCount > 4 ? 4 : rowCount;

        Transform child = null;
        UILabel time, value;
        VisitRecord tempData = null;
        for (int i = 0; i < rowCount; i++) {
            // Rows are named by index so FindChild can find them again; missing ones are cloned
            // from the template, and surplus ones are hidden or skipped.
            if (i >= m_netMsggrid.transform.childCount && i < Singleton<HomeManager>.Instance.listVisitRecord.Count) {
                child = NGUITools.AddChild(m_netMsggrid.gameObject, m_netMsgClone.gameObject).transform;
                child.name = i.ToString();
            } else if (i < m_netMsggrid.transform.childCount && i < Singleton<HomeManager>.Instance.listVisitRecord.Count) {
                child = m_netMsggrid.transform.FindChild(i.ToString());
            } else if (i >= Singleton<HomeManager>.Instance.listVisitRecord.Count && i < m_netMsggrid.transform.childCount - 2) {
                child = m_netMsggrid.transform.FindChild(i.ToString());
                child.gameObject.SetActive(false);
                continue;
            } else {
                continue;
            }


			tempData = Singleton<HomeManager>.Instance.listVisitRecord[i];

            // Timestamps are seconds added to GameTime.beginAt; only the hour and minute are shown
            // here.
            DateTime goodDt = GameTime.beginAt.AddSeconds(tempData.m_timestamp);
            // Minutes are zero-padded to two digits, so 9:05 shows as "9:05".
            string strDt = goodDt.Hour + ":" + goodDt.Minute.ToString("00");
            //显示item
            child.gameObject.SetActive(true);
            time = child.FindChild("time").GetComponent<UILabel>();
            time.text = strDt;
            value = child.FindChild("Value").GetComponent<UILabel>();
            // The button flag is not used in this compact list.
            var isShowBtn = false;
            value.text = GetShowString(tempData,out isShowBtn);
        }
        m_netMsggrid.Reposition();
    }

    #region 首页按钮事件

    /// <summary>
    /// Both toggles call this on change. InitVisitUI returns at once after its first run, while
    /// InitRecordUI reruns and refreshes the hot value text each time.
    /// </summary>
    void ToggleChangeHandler() {
        if (toggleVisit.value) {
            InitVisitUI();
        }
        if (toggleRecord.value) {
            InitRecordUI();
        }
    }

    /// <summary>
    /// The three buttons only show a tip text; they don't act on the home.
    /// </summary>
    private void PickHandler(GameObject go)
    {
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_btntips_mature));
    }

    private void InsectHandler(GameObject go)
    {
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_btntips_bugs));
    }

    private void PetUpHandler(GameObject go)
    {
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_btntips_expfull));
    }

    void HomeUpHandler(GameObject go) {
        LevelHomePanel.Open();
	}


     /// <summary>
     /// Needs own home info; a player in a team must first confirm quitting it.
     /// </summary>
     void BtnEnterHandler(GameObject go)
     {

         HomeManager hm = Singleton<HomeManager>.Instance;
         if (hm == null || hm.GetMyHomeInfo() == null)
             return;
         //if a player has team info , can't access to home

         if (Singleton<NewTeamManager>.Instance.myTeamInfo != null)
         {
             // On confirm, pathfinding to a task target is stopped and the team quit request goes
             // out. Then the enter request for the player's own home is sent with m_flag 1, and
             // MainPanel is told to refresh if open. Cancel gets no callback, so nothing is sent.
             ButtonInformation confimation, cancel;
             confimation = new ButtonInformation();
             cancel = new ButtonInformation();
             string quitTeamMsg = Locale.TextManager.GetText_S(Locale.TextDef.home_quitteam);
             confimation.buttonFunc = () =>
             {
                 TaskManager.GetInstance().StopFindTaskTarget();
                 Singleton<NewTeamManager>.Instance.RequestTeamOp((int)TEAM_OP.TEAM_OP_QUIT, 0, 0);
                 var u2gs_enterHome = new Network.Messages.U2GS_EnterHome();
                 u2gs_enterHome.m_roleID = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp <ulong>(RolebaseAttribute.RoleID);
                 u2gs_enterHome.m_flag = 1;
                 Network.Networker.Instance.SendMessage(u2gs_enterHome);
                 MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
                 if (mainPanel != null)
                     mainPanel.DetectionUI();
             };
             confimation.buttonName = Locale.TextManager.Instance.GetTextConfirm();
             cancel.buttonName = Locale.TextManager.Instance.GetTextCancel();
             Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, quitTeamMsg, confimation, cancel);
         }
         else
         {
             // The same steps without the confirmation or the team quit request.
             TaskManager.GetInstance().StopFindTaskTarget();
             var u2gs_enterHome = new Network.Messages.U2GS_EnterHome();
             u2gs_enterHome.m_roleID = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp <ulong>(RolebaseAttribute.RoleID);
             u2gs_enterHome.m_flag = 1;
             Network.Networker.Instance.SendMessage(u2gs_enterHome);
             MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
             if (mainPanel != null)
                 mainPanel.DetectionUI();
         }
     }

    #endregion

    // 关闭
    void OnClick_Close(GameObject go) {
        Common.UIManager.Instance.CloseScene(this);

    }

    /// <summary>
    /// The name editor opens only when home info is cached.
    /// </summary>
    private void OpenEditName(GameObject go)
    {
        HomeManager hm = Singleton<HomeManager>.Instance;
        if (hm == null || hm.GetMyHomeInfo() == null)
            return;
        HomeEditNamePanel.Open();
    }


    #region 记录
    /// <summary>
    /// Looks up the record label and the page transforms on every call; the pages must exist under
    /// "record" in the prefab.
    /// </summary>
    void InitRecordUI() {
        UILabel lbl_info = rootTransform.Find("record/LblInfo").GetComponent<UILabel>();
        // The hot value is only filled in once home info has been loaded.
        if (Singleton<HomeManager>.Instance.GetMyHomeInfo() != null)
            lbl_info.text = Locale.TextManager.GetText_S(Locale.TextDef.home_hotvalue) + Singleton<HomeManager>.Instance.GetMyHomeInfo().m_popularity;
        m_itemClone = rootTransform.FindChild("record/ItemClone");
        m_panelTrans_1 = rootTransform.FindChild("record/Page1/List");
        m_panelTrans_2 = rootTransform.FindChild("record/Page2/List");
        m_panelTrans_3 = rootTransform.FindChild("record/Page3/List");
	}

    private Transform m_rootTrans;
    /// <summary>
    /// Lists of the three record pages, set by InitRecordUI and filled by UpdatePanel.
    /// </summary>
    private Transform m_panelTrans_1, m_panelTrans_2, m_panelTrans_3;
    private Transform m_itemClone;

	/// <summary>
	/// Fills all three pages from the same HomeManager record list, each filtered by its own type
	/// list.
	/// </summary>
	public void UpdateRecordPanel() {
        UpdatePanel(m_panelTrans_1, Singleton<HomeManager>.Instance.listVisitRecord, m_panelArray_1);
        UpdatePanel(m_panelTrans_2, Singleton<HomeManager>.Instance.listVisitRecord, m_panelArray_2);
        UpdatePanel(m_panelTrans_3, Singleton<HomeManager>.Instance.listVisitRecord, m_panelArray_3);
    }

    /// <summary>
    /// Rebuilds one record page in place. The child index arithmetic subtracts two, so two children
    /// of the list are not counted as record rows. Record rows are named by index, cloned from
    /// m_itemClone when missing, and hidden when the list shrinks.
    /// </summary>
    void UpdatePanel(Transform trans, List<VisitRecord> recordlist, List<ShowRecordType> ShowType)
    {
        int i = 0;
        int count = recordlist == null ? 0 : recordlist.Count;
        int rowCount = count > trans.childCount - 2 ? count : trans.childCount;
        Transform child = null;
        UILabel label_cost;
        GameObject btn;

        //上面的浅绿色时间长条
        var childSp_2 = trans.FindChild("SpTitle2");
        //每一个item的实例化对象都应该往上退一格,计数器只用于控制退后了几格
        int backLInenum = 0;
        // Filtered rows don't advance backLInenum, so shown rows stack in 60-unit steps with no
        // gaps.
        for (; i < rowCount; i++) {
            if (i >= trans.childCount - 2 && i < count) {
                child = NGUITools.AddChild(trans.gameObject, m_itemClone.gameObject).transform;
                child.name = i.ToString();
            } else if (i < trans.childCount - 2 && i < count) {
                child = trans.FindChild(i.ToString());
            } else if (i >= count && i < trans.childCount - 2) {
                child = trans.FindChild(i.ToString());
                child.gameObject.SetActive(false);
                continue;
            } else {
                continue;
            }
            // Types not in this page's list are hidden but still keep their index name.
            if (!ShowType.Contains((ShowRecordType)recordlist[i].m_opType)) {
                child.gameObject.SetActive(false);
                continue;
            }
            child.gameObject.SetActive(true);
            label_cost = child.FindChild("LblCost").GetComponent<UILabel>();
            btn = child.FindChild("Btn").gameObject;
            bool isShowBtn = false;
            // Only Visit rows get a visible button.
            label_cost.text = GetShowString(recordlist[i], out isShowBtn);
            //判断当前要不要显示按钮，并更新事件处理器的id
            btn.SetActive(isShowBtn);
            // roleId is copied into a loop-local variable so each row's closure enters the home of
            // its own record. Assigning onClick replaces the handler from the previous refresh
            // instead of adding another.
            var roleId = recordlist[i].m_roleID;
            UIEventListener.Get(btn).onClick = (_go) =>
            {
                RecordBtnOnClick(roleId);
            };
            // Records newer than HomeManager.m_Recordshistorytime sit above the SpTitle2 bar,
            // which moves to just below the last newer row; older rows get 46 extra units to clear
            // it. For example, two newer rows go to -40 and -100 with the bar at -140, and the
            // next older row goes to -206.
            if (Singleton<HomeManager>.Instance.m_Recordshistorytime < recordlist[i].m_timestamp)
            {
                child.localPosition = new Vector3(0, -60 * backLInenum - 40, 0);
                childSp_2.localPosition = new Vector3(0, -60 * backLInenum - 80, 0);
            }
            else
            {
                child.localPosition = new Vector3(0, -60 * backLInenum - 86, 0);
            }
            backLInenum++;
        }
    }

    /// <summary>
    /// Builds one localized log line; dtString is "month/day hour:minute", e.g. "3/7 14:05". Plant
    /// and pet types look up config by m_opParam3 and yield an empty string when the entry is
    /// missing, as do unknown types.
    /// </summary>
    string GetShowString(VisitRecord visitRecord, out bool isShowBtn)
    {
        var showString = "";
        var dt = GameTime.beginAt.AddSeconds(visitRecord.m_timestamp);
        var dtString = dt.Month + "/" + dt.Day + " " + dt.Hour + ":" + dt.Minute.ToString("00");
        Database.Cfghome_plants plantsData;
        Database.Cfgpet petData;
        isShowBtn = false;

        switch ((ShowRecordType)visitRecord.m_opType) {
            case ShowRecordType.Visit: {
                    // A visit carries the visitor's name and is the only type that shows the row
                    // button, which enters that role's home through RecordBtnOnClick.
                    showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log1), dtString, visitRecord.m_roleName);
                    isShowBtn = true;
                }
                break;
            case ShowRecordType.Harvest: {
                    plantsData = Database.Cfghome_plants.Get(visitRecord.m_opParam3);
                    if (plantsData != null) {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log2), dtString, visitRecord.m_roleName, plantsData.name);
                    }
                }
                break;
            case ShowRecordType.Cooked: {
                    plantsData = Database.Cfghome_plants.Get(visitRecord.m_opParam3);
                    if (plantsData != null) {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log3), dtString, plantsData.name);
                    }
                }
                break;
            case ShowRecordType.Pests: {
                    plantsData = Database.Cfghome_plants.Get(visitRecord.m_opParam3);
                    if (plantsData != null) {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log4), dtString, plantsData.name);
                    }
                }
                break;
            case ShowRecordType.UnHealthy:
                {
                    plantsData = Database.Cfghome_plants.Get(visitRecord.m_opParam3);
                    if (plantsData != null)
                    {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log5), dtString, plantsData.name);
                    }
                }
                break;
            case ShowRecordType.PetExpFull: {
                    petData = Database.Cfgpet.Get(visitRecord.m_opParam3);
                    if (petData != null) {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log6), dtString, petData.PetName);
                    }
                }
                break;
            case ShowRecordType.PetHungry: {
                    petData = Database.Cfgpet.Get(visitRecord.m_opParam3);
                    if (petData != null) {
                        showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log7), dtString, petData.PetName);
                    }
                }
                break;
            // Level-up and the three care actions need no config lookup; the care actions include
            // the acting role's name.
            case ShowRecordType.HomeCanUpLevel: {
                showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log8), dtString);
                break;
            }
			case ShowRecordType.HomeOpType_watering: {
				showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log9), dtString,visitRecord.m_roleName);
				break;
			}
			case ShowRecordType.HomeOpType_fertilization: {
				showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log10), dtString,visitRecord.m_roleName);
				break;
			}
			case ShowRecordType.HomeOpType_removeinsect: {
                showString = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.home_log11), dtString,visitRecord.m_roleName);
				break;
			}
        }
        return showString;
    }

    /// <summary>
    /// Enters the home of the given role. As in BtnEnterHandler, a team member must confirm
    /// quitting first, and the quit request is sent before the enter request.
    /// </summary>
    void RecordBtnOnClick(ulong roleID) {
        //判断有没有组队信息，有的话，就弹框提示
        if (Singleton<NewTeamManager>.Instance.myTeamInfo != null)
        {
            ButtonInformation confimation, cancel;
            confimation = new ButtonInformation();
            cancel = new ButtonInformation();
            string quitTeamMsg = Locale.TextManager.GetText_S(Locale.TextDef.home_quitteam);
            confimation.buttonFunc = () =>
            {
                TaskManager.GetInstance().StopFindTaskTarget();
                Singleton<NewTeamManager>.Instance.RequestTeamOp((int)TEAM_OP.TEAM_OP_QUIT, 0, 0);
                Network.Messages.U2GS_EnterHome e = new Network.Messages.U2GS_EnterHome();
                e.m_roleID = roleID;
                e.m_flag = 1;
                Network.Networker.Instance.SendMessage(e);
                MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
                if (mainPanel != null)
                    mainPanel.DetectionUI();
            };
            confimation.buttonName = Locale.TextManager.Instance.GetTextConfirm();
            cancel.buttonName = Locale.TextManager.Instance.GetTextCancel();
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, quitTeamMsg, confimation, cancel);
        }
        else
        {
            TaskManager.GetInstance().StopFindTaskTarget();
            Network.Messages.U2GS_EnterHome e = new Network.Messages.U2GS_EnterHome();
            e.m_roleID = roleID;
            e.m_flag = 1;
            Network.Networker.Instance.SendMessage(e);
        }
    }
    #endregion

    #region 访问

    /// <summary>
    /// Widgets of the visit view, filled once by InitVisitUI.
    /// </summary>
    UILabel lblVisitTitle1, lblVisitTitle2;

    Transform transVisitSpTitle2;
    GameObject itemVisitClone;
    /// <summary>
    /// Pool of rows reused by index across refreshes.
    /// </summary>
    List<VisitItem> listVisitItem;
    UIScrollView scrollView;
    /// <summary>
    /// Guards the one-time setup of the visit view.
    /// </summary>
    bool hasInitVisit = false;

    /// <summary>
    /// Set on every InitVisitUI call, including repeats, and used by UpdateVisitList and
    /// OnPreDestroy.
    /// </summary>
    HomeManager mgr = null;
    /// <summary>
    /// One-time setup of the visit view: binds the title labels, row template and scroll view, then
    /// requests the friend list. UpdateVisitList is subscribed to the friend list event and to
    /// HomeManager's updateFriends; each event's delegate type decides which overload it gets.
    /// </summary>
    void InitVisitUI() {
        mgr = Singleton<HomeManager>.Instance;
        if (hasInitVisit) {
            return;
        }
        hasInitVisit = true;
        UILabel lbl_info = rootTransform.Find("visit/LblInfo").GetComponent<UILabel>();
        if (Singleton<HomeManager>.Instance.GetMyHomeInfo() != null)
            lbl_info.text = Locale.TextManager.GetText_S(Locale.TextDef.home_hotvalue) + Singleton<HomeManager>.Instance.GetMyHomeInfo().m_popularity;
        lblVisitTitle1 = rootTransform.FindChild("visit/Page1/List/SpTitle1/Label").GetComponent<UILabel>();
        lblVisitTitle2 = rootTransform.FindChild("visit/Page1/List/SpTitle2/Label").GetComponent<UILabel>();
        transVisitSpTitle2 = rootTransform.Find("visit/Page1/List/SpTitle2");
        itemVisitClone = rootTransform.Find("visit/Page1/List/Item").gameObject;
        scrollView = rootTransform.FindChild("visit/Page1/List").GetComponent<UIScrollView>();
        scrollView.onDragFinished = OnDragFinished;
        listVisitItem = new List<VisitItem>();


        Singleton<FriendsManager>.Instance.RequestAllListByType((int)FriendsManager.FriendsTabelType.Friends_List);
        Singleton<FriendsManager>.Instance.onUpdateFriendList += UpdateVisitList;

        mgr.updateFriends += UpdateVisitList;
    }
    /// <summary>
    /// Time of the last page request, in Time.time seconds; starting at 0 lets a drag after the
    /// first second send a request.
    /// </summary>
    float lastReqTime = 0;
    void OnDragFinished() {
        // Sends at most one request per second, and only when the drag ends with positive vertical
        // momentum. It asks for the page after HomeManager.currFriendVisitReqPage.
        if (UnityEngine.Time.time - lastReqTime > 1.0f && scrollView.currentMomentum.y > 0) {
            lastReqTime = UnityEngine.Time.time;
            U2GS_HomeVisit visitReq = new U2GS_HomeVisit();
            visitReq.m_paga = Singleton<HomeManager>.Instance.currFriendVisitReqPage;
            visitReq.m_paga += 1;
            Networker.Instance.SendMessage(visitReq);
        }
    }

  	
	/// <summary>
	/// Any friend list update restarts visit paging at page 1; the list passed in is not read.
	/// </summary>
	void UpdateVisitList(List<Friend2InfoSimple> list) {
		U2GS_HomeVisit visitReq = new U2GS_HomeVisit();
		visitReq.m_paga = 1;
		Networker.Instance.SendMessage(visitReq);
	}
	/// <summary>
	/// Lays out every HomeVisit in friendsDic in enumeration order, one row per entry, 98 units
	/// apart. For example, the third row overall (index 2) sits at y = -196. The title shows
	/// HomeManager's total count, not the number of rows drawn.
	/// </summary>
	public void UpdateVisitList() {
        lblVisitTitle2.text = Locale.TextManager.GetText_S(Locale.TextDef.A_6) + "（" + mgr.allFriendVisitCount + "）";
        List<HomeVisit> datas = null;
        int VisitItemIndex = 0;
        foreach (var item in mgr.friendsDic)
        {
            datas = item.Value;
            if (datas != null)
            {
                for (var i = 0; i < datas.Count; i++)
                {
                    VisitItem visitItem = GetVisitItem(VisitItemIndex);
                    visitItem.rootTrans.localPosition = new Vector3(0, VisitItemIndex * (-98));
                    visitItem.SetData(datas[i]);
                    VisitItemIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Returns the pooled row at the index or makes a new one; callers go up from 0, so a new row
    /// lands at that index. The clone is reparented next to the template and its local scale reset
    /// to one, since setting transform.parent keeps the world scale.
    /// </summary>
    VisitItem GetVisitItem(int index) {
        if (listVisitItem.Count > index) {
            return listVisitItem[index];
        }         
        GameObject clone = GameObject.Instantiate(itemVisitClone) as GameObject;
        clone.SetActive(true);
        clone.transform.parent = itemVisitClone.transform.parent;
        clone.transform.localScale = Vector3.one;
        VisitItem item = new VisitItem();
        item.Init(clone.transform);
        listVisitItem.Add(item);
        return item;
    }

    #endregion

    /// <summary>
    /// Checks every pooled row and updates each one whose visit has the downloaded role ID. The
    /// picture replaces the default icon when present; otherwise the default icon stays shown.
    /// </summary>
    private void OnPicDownloadHandler(ulong id)
    {
        Transform trans = null;
        VisitItem item = null;
        for (var i = 0; i < listVisitItem.Count; i++)
        {
            item = listVisitItem[i];
            trans = item.rootTrans;
            if (id == item.homeVisit.m_roleID)
            {
                Texture2D icon = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(item.homeVisit.m_roleID, true, true);
                UITexture HeadTexture = trans.FindChild("HeadTexture").GetComponent<UITexture>();
                GameObject defaultIcon = trans.FindChild("Icon").gameObject;
                if (icon != null && HeadTexture != null)
                {
                    defaultIcon.SetActive(false);
                    HeadTexture.gameObject.SetActive(true);
                    HeadTexture.mainTexture = icon;
                }
                else
                {
                    defaultIcon.SetActive(true);
                    HeadTexture.gameObject.SetActive(false);
                }

            }
        }
    }
}
