/*
 * Runs the HUD shown in the player's own home. It shows the home's level, a progress bar against
 * the top configured level, the name and the stylish score against the level's limit, and it shows
 * or hides the upgrade button. OnUIResLoaded finds the widgets, attaches friend and furniture list
 * components, then calls InitPanel and InitEvent in that order. InitEvent subscribes
 * UpdateHomeInfo and the red point handler to manager singletons, and OnPreDestroy removes those
 * subscriptions. Open hides parts of MainPanel; Close and OnPreDestroy restore them. Close can
 * also send a leave-map request.
 */
using US2C_UserProto;
using UnityEngine;
using Locale;

public class MyRoomPanel : UIScene 
{
    /// <summary>
    /// Home info last read by UpdateHomeInfo; it is replaced on every refresh.
    /// </summary>
    private Network.Messages.GS2U_HomeInfo  homeInfo;
    // 最大等级
    private int m_MaxLv;
    // 返回
    private Transform m_ReturnBtn;
    // 建造
    private Transform m_BuildBtn;

    //家的等级
    private UILabel m_HomeLvLab;
    //   等级切换按钮
    private Transform m_HomeLvBtn;
    // 家的等级小红点
    private Transform m_HomeLvRedPoint;
    // 进度条
    private UIProgressBar m_HomeLvBar;
    // 进度条值
    private UILabel m_HomeLvPrsLab;
    // 家的名字
    private UILabel m_HomeNameLab;

    // 家的格调
    private UILabel m_stylishLab;

    // 家具列表打开的按钮
    private Transform m_furListPanelTrans;

    // 好友界面
    private GameObject friendTmp;
    // 家的好友列表
    private HomeFriendListPanel friendListPanel;

    // 家的家具列表界面
    private HomeFurListPanel m_furListPanel;

    // 好友 家具界面obj
    private GameObject friendListObj;
    // 面板的Transform
    private Transform PanelListTrans;
    // 面板的关闭按钮
    private Transform PanelListCloseBtn;

    /// <summary>
    /// Both the first-open and the reuse paths disable the box collider and call
    /// ShowMainPanelByRoom(false) on MainPanel.
    /// </summary>
    public static MyRoomPanel Open() {
        MyRoomPanel panel = Common.UIManager.Instance.FindUISceneByType<MyRoomPanel>();
        if (panel == null) {
            panel = Common.UIManager.Instance.OpenScene<MyRoomPanel>("UI/Panel/Home/MyRoomPanel",true);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        panel.SetPanelBoxCollider(false);
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByRoom(false);
        }
        return panel;
    }
    /// <summary>
    /// Ends any local furniture interaction before the panel closes, then restores MainPanel.
    /// needLeaveMap defaults to true, which also sends U2GS_LeaveCopyMap; passing false closes only
    /// the UI.
    /// </summary>
    public static void Close(bool needLeaveMap = true) {

        Singleton<Furniture.FurnitureDataManager>.Instance.EndLocalFurnitureInteraction();

        MyRoomPanel panel = Common.UIManager.Instance.FindUISceneByType<MyRoomPanel>();
        if (panel != null) {

            Common.UIManager.Instance.CloseScene(panel);
        }
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByRoom(true);
        }

        if (needLeaveMap)
        {
            Network.Messages.U2GS_LeaveCopyMap leaveInfo = new Network.Messages.U2GS_LeaveCopyMap();
            Network.Networker.Instance.SendMessage(leaveInfo);
        }
    }
    public override UISceneType sceneType { get { return UISceneType.Popup; } }
    protected override void OnUIResLoaded() {
            m_ReturnBtn = _rootTransform.FindChild("Anchor/TopRight/ReturnBtn");
            m_BuildBtn = _rootTransform.FindChild("Anchor/TopRight/DecorationBtn");
            // 家园等级相关
            m_HomeLvLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Level").GetComponent<UILabel>();
            m_HomeLvBtn = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/LevelBtn");
            m_HomeLvRedPoint = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/LevelBtn/RedPoint");
            m_HomeLvBar = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/LevelProgress").GetComponent<UIProgressBar>();
            m_HomeLvPrsLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/LevelProgress/Label").GetComponent<UILabel>();
            m_HomeNameLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Name").GetComponent<UILabel>();
            m_stylishLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/stylish").GetComponent<UILabel>();

            // 好友列表相关
            friendTmp = _rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/Trans/FriendsPanel/Clone").gameObject;
            PanelListTrans = _rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/Trans");
            PanelListCloseBtn = _rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/Trans/CloseBtn");
            friendListObj = _rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/Trans/FriendsPanel/Panel").gameObject;
            // The friend list component is added at runtime and initialized with 0, where
            // OtherRoomPanel passes the visited owner's ID.
            friendListPanel = friendListObj.AddComponent<HomeFriendListPanel>();
            friendListPanel.Init(friendTmp, 0);

            // 家具列表相关
            m_furListPanelTrans = _rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/Trans/FurniturePanel");
            m_furListPanel = m_furListPanelTrans.gameObject.AddComponent<HomeFurListPanel>();
            m_furListPanel.Init();
            
            // InitPanel must run before any refresh, because UpdateHomeInfo divides by m_MaxLv,
            // which InitPanel sets.
            InitPanel();
            InitEvent();

            UIMask.forceHide = true;
            
            Singleton<UniScene.VFXManager>.Instance.PreloadPrefab("other/vfx_26_144", true, true);

            // The box collider is turned off here as well as in Open.
            base.SetPanelBoxCollider(false);
    }

    // 初始化面板
    void InitPanel()
    {
        // The last row of the level table is taken as the top level, so the table must be
        // non-empty and ordered by level. An empty array throws here.
        var levels = Database.Cfghome_level.GetAll();
        m_MaxLv = levels[levels.Length - 1].id;
        // Sets the starting red point state; later changes arrive through UpdateRedPoint.
        m_HomeLvRedPoint.gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.HomeLevelUp));
        UpdateHomeInfo();
    }

    // 初始化事件
    void InitEvent()
    {
        UIEventListener.Get(m_ReturnBtn.gameObject).onClick += OnClickReturn;
        UIEventListener.Get(m_BuildBtn.gameObject).onClick += OnClickBuild;
        UIEventListener.Get(m_HomeLvBtn.gameObject).onClick += OnClickHomeLv;
        // These subscriptions are on singletons, so OnPreDestroy removes them. The lambdas below
        // are attached to the panel's own widgets.
        Singleton<HomeManager>.Instance.homeUpLevelHandle += UpdateHomeUpLv;
        Singleton<Furniture.FurnitureDataManager>.Instance.FurnitureUpdateList += UpdateHomeInfo;

        // 加载控制列表是否显示的事件
        UIEventListener.Get(PanelListCloseBtn.gameObject).onClick += (GameObject _go) => { PanelListTrans.gameObject.SetActive(false); };
        UIEventListener.Get(_rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/FriendsBtn").gameObject).onClick += (GameObject _go) =>
        {
            PanelListTrans.gameObject.SetActive(true);
            friendListPanel.Reposition();
        };
        UIEventListener.Get(_rootTransform.Find("Anchor/TopLeft/RoomInfo/Toggle/FurnitureBtn").gameObject).onClick += (GameObject _go) => { PanelListTrans.gameObject.SetActive(true); };

        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.HomeLevelUp);
    }
    // 家升级后刷新
    void UpdateHomeUpLv(int Lv)
    {
        UpdateHomeInfo();
    }

    // 更新家的信息
    void UpdateHomeInfo()
    {
        homeInfo = Singleton<HomeManager>.Instance.GetMyHomeInfo();

        if (homeInfo == null)
        {
            return;
        }
        Database.Cfghome_level updataLv = Database.Cfghome_level.Get((int)homeInfo.m_homeLvl);

        // 改变等级
        m_HomeLvLab.text = homeInfo.m_homeLvl.ToString();
        // The float cast keeps the division from truncating. Level 3 of 10 gives 0.3 and the label
        // 3/10, where integer division would give 0.
        m_HomeLvBar.value = (float)homeInfo.m_homeLvl / m_MaxLv;
        m_HomeLvPrsLab.text = string.Format("{0}/{1}", homeInfo.m_homeLvl, m_MaxLv);
        m_HomeNameLab.text = homeInfo.m_homeName;
        // Stylish is shown against the current level's stylish_limit, so the table needs a row for
        // the current level.
        m_stylishLab.text = string.Format("{0}/{1}", homeInfo.m_stylish, updataLv.stylish_limit);

        // The variable is reused for the next level. If no row exists for level + 1, for example
        // level 10 in a table ending at 10, the upgrade button is hidden.
        updataLv = Database.Cfghome_level.Get((int)homeInfo.m_homeLvl + 1);
        if (updataLv != null)
        {
            m_HomeLvBtn.gameObject.SetActive(true);
        }
        else
        {
            m_HomeLvBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only HomeLevelUp is registered in InitEvent, so other types fall through to the default
    /// case.
    /// </summary>
    void UpdateRedPoint(RedPointType type)
    {
        switch (type)
        {
            case RedPointType.HomeLevelUp:
                m_HomeLvRedPoint.gameObject.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(type));
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// The null checks let teardown go on when a manager singleton no longer exists. MainPanel is
    /// restored here too, so destroying the panel without Close still brings it back.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        UIEventListener.Get(m_ReturnBtn.gameObject).onClick -= OnClickReturn;
        UIEventListener.Get(m_BuildBtn.gameObject).onClick -= OnClickBuild;
        UIEventListener.Get(m_HomeLvBtn.gameObject).onClick -= OnClickHomeLv;

        if (Singleton<HomeManager>.Instance != null)
        {
            Singleton<HomeManager>.Instance.homeUpLevelHandle -= UpdateHomeUpLv;
        }

        if (Singleton<Furniture.FurnitureDataManager>.Instance != null)
        {
            Singleton<Furniture.FurnitureDataManager>.Instance.FurnitureUpdateList -= UpdateHomeInfo;
        }

        if (Singleton<RedPointManager>.Instance != null)
        {
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.HomeLevelUp);
        }

        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByRoom(true);
        }
    }

    // 返回
    void OnClickReturn(GameObject go)
    {
        Close();
    }
    // 建造
    void OnClickBuild(GameObject go)
    {
        ButtonInformation buttonOne = new ButtonInformation();
        ButtonInformation buttonTwo = new ButtonInformation();

        string confirmText = TextManager.GetText_S(TextDef.home_buildconfirm);

        buttonOne.buttonFunc = ()=>
        {
            BuildRoomPanel.Open();
        };

        buttonOne.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        buttonTwo.buttonName = Singleton<TextManager>.Instance.GetTextCancel();

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, confirmText, buttonOne, buttonTwo);
    }
    // 打开等级界面
    void OnClickHomeLv(GameObject go)
    {
        LevelHomePanel.Open();
    }
} 
