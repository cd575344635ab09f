/*
 * Runs the home-building editor screen. It finds its widgets, builds a furniture catalogue grouped
 * by sub-type, and lets the player pick an item, move it cell by cell with a cursor, rotate it,
 * confirm or delete it, and change the floor and wall. Confirmed pieces are not sent at once: they
 * are staged in the furniture data manager's m_tmpAddList and m_tmpChangeList. When the editor
 * closes, CloseEvent either asks the data manager to save or restores the starting floor, wall and
 * furniture. The piece being moved lives in FurnitureManager.m_curContrlFurniture, reached through
 * m_controlFurn, while m_curSelectFurn holds a piece the cursor picked that is not yet being
 * moved. OnUIResLoaded runs InitData before InitPanel and InitEvent, and OnPreDestroy detaches
 * what those steps attached.
 */
using UnityEngine;

using System.Collections.Generic;
using Goods;
using Common;
using System;
using Furniture;
using Home;
using UI;


public class BuildRoomPanel : UIScene
{
    #region Instance

    /// <summary>
    /// Reuses an instance the UI manager already holds and reactivates its root object, or else
    /// loads the prefab from its resource path. In both cases the panel box colliders are switched
    /// off before the instance is returned.
    /// </summary>
    public static BuildRoomPanel Open()
    {
        BuildRoomPanel buildRoomPanel = UIManager.Instance.FindUISceneByType<BuildRoomPanel>();

        if (buildRoomPanel == null)
        {
            buildRoomPanel = UIManager.Instance.OpenScene<BuildRoomPanel>("UI/Panel/Home/BuildRoomPanel");
        }
        else
        {
            buildRoomPanel.rootGameObject.SetActive(true);
        }
        buildRoomPanel.SetPanelBoxCollider(false);
        return buildRoomPanel;
    }

    /// <summary>
    /// Does nothing when no instance is found. CloseEvent calls this as its last step, so the panel
    /// is only torn down after the staged edits have been saved or rolled back.
    /// </summary>
    public static void Close()
    {
        BuildRoomPanel buildRoomPanel = UIManager.Instance.FindUISceneByType<BuildRoomPanel>();

        if (buildRoomPanel != null)
        {
            UIManager.Instance.CloseScene(buildRoomPanel);
        }
    }

    #endregion

    /// <summary>
    /// Copy of the player's home info, refreshed by UpdateHomeInfo. When the home manager returns
    /// null, the info labels keep whatever text they had.
    /// </summary>
    Network.Messages.GS2U_HomeInfo homeInfo;

    public override UISceneType sceneType
    {
        get { return UISceneType.UI_SCENE_MESSAGE; }
    }
    #region Member
    /// <summary>
    /// Catalogue filter: All lists every furniture row, and CanMake lists only rows whose crafting
    /// materials are in the furniture bag. UptateAllClassPanel loops from 0 to CanMake, so any
    /// added value must stay contiguous with these.
    /// </summary>
    enum TitleClass
    {
        All = 0,
        CanMake = 1,
    }

    /// <summary>
    /// Maps each filter to its localized title. It is filled in InitData and read by the filter
    /// dropdown rows and by the label on the filter button.
    /// </summary>
    Dictionary<TitleClass, string> m_TitleStringDic = new Dictionary<TitleClass, string>();
    /// <summary>
    /// Maps each sub-type to its furniture ids and is rebuilt by UpdateClassPanel. Ids in each list
    /// are ascending because the source rows are sorted before grouping. UpdateFurPanel indexes
    /// this directly, so it must only be given keys present here, or 0.
    /// </summary>
    Dictionary<int, List<int>> m_FurnitureClassDic = new Dictionary<int, List<int>>();
    /// <summary>
    /// Taken in InitData from the id of the last row that Cfghome_level.GetAll returns.
    /// </summary>
    int m_MaxLv;


    /// <summary>
    /// Direction of the arrow button last clicked or currently held. It is set back to None when
    /// the button is released.
    /// </summary>
    MoveDir m_moveDir = MoveDir.None;
    /// <summary>
    /// Adds up frame time while an arrow is held in building mode. OnUpdate wraps it to 0 after 2
    /// seconds, and OnClickDri resets it on every click.
    /// </summary>
    float m_timer = 0;

    FurnitureDataManager m_dataManager;
    FurnitureManager m_manager;
    /// <summary>
    /// Proxy onto the furniture manager's shared held piece, so code reading FurnitureManager sees
    /// the same object. It is null when nothing is being moved.
    /// </summary>
    FurnitureBase m_controlFurn
    {
        get { return m_manager.m_curContrlFurniture; }
        set { m_manager.m_curContrlFurniture = value; }
    }
    UniScene.BaseScene m_scene;

    int m_homeSize;

    //主面板
    int m_unitlength = 4;//每个单位格的长度

    /// <summary>
    /// Cleared when the cursor reports no furniture, or when OnClickSelect promotes the piece to
    /// the held piece.
    /// </summary>
    FurnitureBase m_curSelectFurn;//点击家具设置时候的选中

    //可放置判断光标
    FurnitureCursor m_cursor;

    //分类选择
    TitleClass m_CurtileClass = TitleClass.All;

    /// <summary>
    /// Component added to the furniture list node at load time and initialised before InitData
    /// runs.
    /// </summary>
    HomeFurListPanel m_furListPanel;

    /// <summary>
    /// Floor and wall ids the data manager held when the editor opened. Closing without saving
    /// restores these.
    /// </summary>
    int m_InitwallId = 0;
    int m_InitfloorId = 0;

    /// <summary>
    /// Floor and wall ids picked in this session, with 0 meaning nothing was picked. A save copies
    /// them into the data manager, and UpdateFurPanel uses them to adjust counts.
    /// </summary>
    int m_CurwallId = 0;
    int m_CurfloorId = 0;

    /// <summary>
    /// Sub-type whose items the grid shows, with 0 meaning an empty grid. Refreshes after saves,
    /// bag updates and deletions reuse this value so the same tab stays open.
    /// </summary>
    int m_curSubType = 0;
    #endregion

    #region UI页面查找对象
    Transform m_ReturnBtn;
    Transform m_SaveBtn;

    //InfoPanel
    UILabel m_HomeLvLab;
    UILabel m_HomeNameLab;
    UILabel m_stylishLab;

    Transform m_FurPanelOpenBtn;

    Transform m_FurPanelCloseBtn;
    Transform m_FurPanelTrans;

    //ControlPanel
    Transform m_moveBtnLeft;
    Transform m_moveBtnRight;
    Transform m_moveBtnTop;
    Transform m_moveBtnDown;

    //BuildClassPanel
    Transform m_Allbtn;

    Transform m_ALlClassClone;
    UIPanel m_AllClassPanel;
    Transform m_AllClassTrans;


    //ClassPanel
    Transform m_ClassClone;
    UIPanel m_ClassPanel;

    //FurClont
    Transform m_FurClone;
    UIPanel m_FurPanel;


    Transform m_ClassRightBtn;
    Transform m_ClassLeftBtn;
    //FurPanel

    Transform m_FurInfoPanel;


    //EidtorPanel
    Transform m_EidtorPanel;
    Transform m_SureBtn;
    Transform m_rotationBtn;
    Transform m_DeleteBtn;
    Transform m_SelectBtn;

    //SavePanel
    Transform m_SavePanel;
    Transform m_RecoverBtn;
    Transform m_ConsiderBtn;
    Transform m_SaveSureBtn;

    Transform m_SaveCloseBtn;


    //ReturnPanel
    Transform m_ReturnPanel;
    Transform m_SaveReturnBtn;
    Transform m_NoSaveReturnBtn;
    Transform m_ReturnCloseBtn;
    //邮箱
    Transform m_EmialBtn;

    /// <summary>
    /// Horizontal drag amount of the class scroll view, kept between 0 and 1 by the scroll-button
    /// callbacks.
    /// </summary>
    float m_CurScollowFloat;
    /// <summary>
    /// TimerUtil handles for the two scroll callbacks, -1 until first set. OnPreDestroy removes
    /// both.
    /// </summary>
    int m_timerRIndex = -1;
    int m_timerLIndex = -1;
    /// <summary>
    /// True while a direction button is held down; it gates the timer in OnUpdate.
    /// </summary>
    bool isDriPress = false;



    #endregion

    List<FurnitureBase> m_tmpAddList = new List<FurnitureBase>();
    List<FurnitureBase> m_tmpChangeList = new List<FurnitureBase>();

    #region 函数

    /// <summary>
    /// Every widget is resolved by its hierarchy path under the root. If a node is renamed,
    /// FindChild returns null, and the GetComponent call or event wiring that follows fails.
    /// </summary>
    protected override void OnUIResLoaded()
    {

        #region UI查找
        m_ReturnBtn = _rootTransform.FindChild("Anchor/TopRight/ReturnBtn");
        m_SaveBtn = _rootTransform.FindChild("Anchor/TopRight/SaveBtn");

        m_HomeLvLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Level").GetComponent<UILabel>();
        m_HomeNameLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Name").GetComponent<UILabel>();
        m_stylishLab = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/stylish").GetComponent<UILabel>();
        m_FurPanelOpenBtn = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Toggle/FurnitureBtn");
        m_FurPanelCloseBtn = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Toggle/Trans/CloseBtn");
        m_FurPanelTrans = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Toggle/Trans");

        m_moveBtnLeft = _rootTransform.FindChild("Anchor/BottomLeft/ControlPanel/LBtn");
        m_moveBtnRight = _rootTransform.FindChild("Anchor/BottomLeft/ControlPanel/RBtn");
        m_moveBtnTop = _rootTransform.FindChild("Anchor/BottomLeft/ControlPanel/TBtn");
        m_moveBtnDown = _rootTransform.FindChild("Anchor/BottomLeft/ControlPanel/BBtn");

        // The catalogue widgets share the FurnPanel parent, so they are looked up relative to it.
        var furPanel = _rootTransform.FindChild("Anchor/BottomRight/FurnPanel");
        m_Allbtn = furPanel.FindChild("BuildClass/ClassBtn");
        m_ALlClassClone = furPanel.FindChild("BuildClass/ClassPanel/Clone");
        m_AllClassPanel = furPanel.FindChild("BuildClass/ClassPanel/Panel").GetComponent<UIPanel>();
        m_AllClassTrans = furPanel.FindChild("BuildClass/ClassPanel");
        m_ClassClone = furPanel.FindChild("Class/ClassClone");
        m_ClassPanel = furPanel.FindChild("Class/ClassPanel").GetComponent<UIPanel>();

        m_FurClone = furPanel.FindChild("Class/FurClone");

        m_ClassRightBtn = furPanel.FindChild("Class/RightBtn");
        m_ClassLeftBtn = furPanel.FindChild("Class/LeftBtn");

        m_FurPanel = furPanel.FindChild("Class/FurnPanel").GetComponent<UIPanel>();
        m_FurInfoPanel = _rootTransform.FindChild("Anchor/BottomRight/InfoPanel");

        m_EidtorPanel = _rootTransform.FindChild("Anchor/BottomRight/EditorPanel");
        // The editor buttons are found by child name: "1" is confirm, "2" is delete, "3" is rotate
        // and "4" is select, matching the handlers InitEvent attaches.
        m_SureBtn = m_EidtorPanel.FindChild("1");
        m_rotationBtn = m_EidtorPanel.FindChild("3");
        m_DeleteBtn = m_EidtorPanel.FindChild("2");
        m_SelectBtn = m_EidtorPanel.FindChild("4");


        m_SavePanel = _rootTransform.FindChild("Anchor/Center/1");
        m_RecoverBtn = m_SavePanel.FindChild("LevelLine/ReplyBtn");
        m_ConsiderBtn = m_SavePanel.FindChild("LevelLine/ConsiderBtn");
        m_SaveSureBtn = m_SavePanel.FindChild("LevelLine/SureBtn");
        m_SaveCloseBtn = m_SavePanel.FindChild("CloseBtn");

        m_ReturnPanel = _rootTransform.FindChild("Anchor/Center/2");
        m_SaveReturnBtn = m_ReturnPanel.FindChild("LevelLine/SureBtn");
        m_NoSaveReturnBtn = m_ReturnPanel.FindChild("LevelLine/ReplyBtn");
        m_ReturnCloseBtn = m_ReturnPanel.FindChild("CloseBtn");

        m_EmialBtn = _rootTransform.FindChild("Anchor/BottomRight/Email");
        #endregion


        m_furListPanel = _rootTransform.FindChild("Anchor/TopLeft/RoomInfo/Toggle/Trans/FurniturePanel").gameObject.AddComponent<HomeFurListPanel>();
        m_furListPanel.Init();

        // This order matters. InitData fetches the managers and creates the cursor; InitPanel then
        // reads the data manager's staged lists through UpdateFurPanel, and InitEvent subscribes
        // to the data manager's events.
        InitData();
        InitPanel();
        InitEvent();

        // Sets the static UIMask.forceHide flag and repeats the collider switch that Open also
        // performs.
        UIMask.forceHide = true;
        SetPanelBoxCollider(false);
    }

    /// <summary>
    /// Runs every frame. The counter only advances while building mode is on and an arrow is held,
    /// and it wraps back to 0 once it passes 2 seconds.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_manager.Building && isDriPress)
        {
            m_timer += Time.deltaTime;
            if (m_timer > 2)
            {
                m_timer = 0;
            }
        }
    }

    /// <summary>
    /// Leaves building mode and moves MainPanel's control input back to z 0, since InitPanel pushed
    /// it to 999999. It then detaches every handler InitData and InitEvent attached, so the
    /// singletons stop calling into this destroyed panel.
    /// </summary>
    protected override void OnPreDestroy()
    {
        m_manager.Building = false;
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null && mainPanel.m_controlInput != null)
        {
            Vector3 inputPos = mainPanel.m_controlInput.transform.localPosition;
            mainPanel.m_controlInput.transform.localPosition = new Vector3(inputPos.x, inputPos.y, 0);
        }

        if (m_dataManager != null)
        {
            // This subscription was made in InitData; the other two were made in InitEvent.
            m_dataManager.CursorFindFurniture -= GetFurnitureByCursor;
            m_dataManager.GetSaveResult -= OnSaveResult;
            m_dataManager.FurnitureDeleteList -= DeleteFurHandle;
        }
        Game.Sig.goods.slot_GoodsUpdateOne -= UpdateItem;
        if (Singleton<RedPointManager>.Instance != null)
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.Email);
        // Cancels any scroll callback still pending. RemoveTimeOut is called even when a handle is
        // still -1.
        TimerUtil.RemoveTimeOut(m_timerLIndex);
        TimerUtil.RemoveTimeOut(m_timerRIndex);
    }


    /// <summary>
    /// Caches the managers and the active scene, records the floor and wall to restore, switches
    /// building mode on and fills the filter titles. It then creates a cursor at the data manager's
    /// centre cell for argument 2, with no furniture attached.
    /// </summary>
    void InitData()
    {
        m_dataManager = Singleton<FurnitureDataManager>.Instance;
        m_manager = FurnitureManager.Instance;
        m_scene = WorldState.activeScene;

        m_homeSize = m_dataManager.m_homeSize;
        m_unitlength = 4;


        m_InitwallId = m_dataManager.houseWall;
        m_InitfloorId = m_dataManager.houseFloor;

        Database.Cfghome_level[] lvAll = Database.Cfghome_level.GetAll();
        // Takes the id of the last row that GetAll returns as the maximum level. An empty table
        // would throw IndexOutOfRangeException here.
        m_MaxLv = lvAll[lvAll.Length - 1].id;

        m_manager.Building = true;

        // Cleared first because Dictionary.Add throws on a duplicate key.
        m_TitleStringDic.Clear();
        m_TitleStringDic.Add(TitleClass.All, Locale.TextManager.GetText_S(Locale.TextDef.home_type_all));
        m_TitleStringDic.Add(TitleClass.CanMake, Locale.TextManager.GetText_S(Locale.TextDef.home_type_cando));

        // Subscribed before the cursor is created, so selection reports from the cursor reach
        // GetFurnitureByCursor.
        m_dataManager.CursorFindFurniture += GetFurnitureByCursor;
        m_cursor = m_dataManager.CreateFurnitureCursor(m_dataManager.GetCenterCell(2), null);
    }

    /// <summary>
    /// The Return and Save buttons only open confirmation panels. The real work happens in
    /// OnClickSaveSure, which serves both the save panel's confirm and the return panel's save
    /// button, and in OnClickReturn, which serves the recover and no-save buttons.
    /// </summary>
    void InitEvent()
    {
        #region 按钮
        UIEventListener.Get(m_ReturnBtn.gameObject).onClick += (GameObject _go) => { m_ReturnPanel.gameObject.SetActive(true); ;};
        UIEventListener.Get(m_SaveBtn.gameObject).onClick += OnClickSave;//保存(改变保存)
        UIEventListener.Get(m_FurPanelOpenBtn.gameObject).onClick += (GameObject _go) => { m_FurPanelTrans.gameObject.SetActive(true); };
        UIEventListener.Get(m_FurPanelCloseBtn.gameObject).onClick += (GameObject _go) => { m_FurPanelTrans.gameObject.SetActive(false); };//返回
        // Each arrow stores its MoveDir as the listener parameter, so OnClickDri and OnPressDir
        // serve all four buttons. The click and press handlers are assigned with =, which replaces
        // any handler set earlier.
        UIEventListener.Get(m_moveBtnLeft.gameObject).parameter = MoveDir.Left;
        UIEventListener.Get(m_moveBtnRight.gameObject).parameter = MoveDir.Right;
        UIEventListener.Get(m_moveBtnTop.gameObject).parameter = MoveDir.Up;
        UIEventListener.Get(m_moveBtnDown.gameObject).parameter = MoveDir.Down;

        UIEventListener.Get(m_moveBtnLeft.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnRight.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnTop.gameObject).onClick = OnClickDri;
        UIEventListener.Get(m_moveBtnDown.gameObject).onClick = OnClickDri;

        UIEventListener.Get(m_moveBtnLeft.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnRight.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnTop.gameObject).onPress = OnPressDir;
        UIEventListener.Get(m_moveBtnDown.gameObject).onPress = OnPressDir;


        UIEventListener.Get(m_SureBtn.gameObject).onClick += OnClickSure;
        UIEventListener.Get(m_rotationBtn.gameObject).onClick += OnClickRotate;
        UIEventListener.Get(m_DeleteBtn.gameObject).onClick += OnClickDelete;
        UIEventListener.Get(m_SelectBtn.gameObject).onClick += OnClickSelect;

        // Scroll buttons react to press and release instead of click, so scrolling can start and
        // stop with the finger.
        UIEventListener.Get(m_ClassRightBtn.gameObject).onPress += OnPressRightBtn;
        UIEventListener.Get(m_ClassLeftBtn.gameObject).onPress += OnPressLeftBtn;

        UIEventListener.Get(m_RecoverBtn.gameObject).onClick += OnClickReturn;
        UIEventListener.Get(m_ConsiderBtn.gameObject).onClick += (GameObject _go) => { m_SavePanel.gameObject.SetActive(false); };
        UIEventListener.Get(m_SaveCloseBtn.gameObject).onClick += (GameObject _go) => { m_SavePanel.gameObject.SetActive(false); };
        UIEventListener.Get(m_SaveSureBtn.gameObject).onClick += OnClickSaveSure;

        UIEventListener.Get(m_SaveReturnBtn.gameObject).onClick += OnClickSaveSure;
        UIEventListener.Get(m_NoSaveReturnBtn.gameObject).onClick += OnClickReturn;
        UIEventListener.Get(m_ReturnCloseBtn.gameObject).onClick += (GameObject _go) => { m_ReturnPanel.gameObject.SetActive(false); };
        // Opens the friends panel and switches it straight to its email tab.
        UIEventListener.Get(m_EmialBtn.gameObject).onClick += (GameObject _go) => {
            NewFriendsPanel panel = NewFriendsPanel.Open(null, false, true);
            panel.OpenPanel(NewFriendsPanel.PanelType.Email);
        };
        UIEventListener.Get(m_Allbtn.gameObject).onClick += OnClickAllClass;

        // These data manager events report save results and deletions; OnPreDestroy removes both.
        m_dataManager.GetSaveResult += OnSaveResult;
        m_dataManager.FurnitureDeleteList += DeleteFurHandle;

        // Bag slot updates refresh the item counts and can confirm the held piece automatically
        // through UpdateItem.
        Game.Sig.goods.slot_GoodsUpdateOne += UpdateItem;

        //红点
        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.Email);

        #endregion
    }



    /// <summary>
    /// Pushes MainPanel's control input to z 999999 while the editor is open; OnPreDestroy sets it
    /// back to 0. It also hides the dialogs, the info panel and the Save button, which stays hidden
    /// until a piece is confirmed. The email animation runs only when the mail logic reports a red
    /// point.
    /// </summary>
    void InitPanel()
    {
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null && mainPanel.m_controlInput != null)
        {
            Vector3 inputPos = mainPanel.m_controlInput.transform.localPosition;
            mainPanel.m_controlInput.transform.localPosition = new Vector3(inputPos.x, inputPos.y, 999999);
        }

        m_AllClassTrans.gameObject.SetActive(false);
        m_SaveBtn.gameObject.SetActive(false);
        m_SavePanel.gameObject.SetActive(false);
        m_ReturnPanel.gameObject.SetActive(false);
        m_FurInfoPanel.gameObject.SetActive(false);
        m_EmialBtn.GetComponent<Animation>().enabled = Singleton<MailPanelLogic>.Instance.UpdateRedPoint();

        // Fills the home labels and then builds the catalogue, which also selects the first
        // sub-type tab.
        UpdateHomeInfo();
        UpdateClassPanel();
    }

    /// <summary>
    /// Shows the level, the name and the stylish score as current over the limit, where the limit
    /// comes from the home_level row for the current level. For example, 120 stylish at a level
    /// whose limit is 300 shows "120/300".
    /// </summary>
    void UpdateHomeInfo()
    {
        homeInfo = Singleton<HomeManager>.Instance.GetMyHomeInfo();
        if (homeInfo == null)
            return;
        var level = Database.Cfghome_level.Get((int)homeInfo.m_homeLvl);
        m_HomeLvLab.text = homeInfo.m_homeLvl.ToString();
        m_HomeNameLab.text = homeInfo.m_homeName;
        m_stylishLab.text = string.Format("{0}/{1}", homeInfo.m_stylish, level.stylish_limit);
    }

    /// <summary>
    /// Fills the filter dropdown with every filter except the current one. Existing rows are reused
    /// by index, and a clone of m_ALlClassClone is added when there are too few. For example, with
    /// All current only CanMake gets a row.
    /// </summary>
    void UptateAllClassPanel()
    {
        int count = 0;
        for (int i = 0; i < (int)TitleClass.CanMake + 1; i++)
        {
            if (i != (int)m_CurtileClass)
            {
                Transform childT = null;
                if (count < m_AllClassPanel.transform.childCount)
                {
                    childT = m_AllClassPanel.transform.GetChild(count);
                    count++;
                }
                else
                {
                    GameObject go = NGUITools.AddChild(m_AllClassPanel.gameObject, m_ALlClassClone.gameObject);
                    childT = go.transform;
                }

                string lableStr = "";
                // On a missing key TryGetValue sets the out value to null. InitData adds both
                // keys, so every row gets its text.
                m_TitleStringDic.TryGetValue((TitleClass)i, out lableStr);
                childT.GetComponent<UILabel>().text = lableStr;

                // The row keeps its filter as an int parameter, and OnClickCheckClass casts it
                // back to TitleClass.
                UIEventListener.Get(childT.gameObject).parameter = i;
                UIEventListener.Get(childT.gameObject).onClick = OnClickCheckClass;
            }
        }
    }

    /// <summary>
    /// Rebuilds the catalogue for the current filter. Rows are sorted by sub_type and then id; rows
    /// with sub_type 0 or failing the filter are dropped; the remaining ids are grouped per
    /// sub_type and one toggle tab is shown per group. For example, rows (id 12, sub 3), (id 5, sub
    /// 3) and (id 7, sub 1) give {1:[7], 3:[5,12]}.
    /// </summary>
    void UpdateClassPanel()
    {
        Database.Cfghome_furniture[] allFurniture = Database.Cfghome_furniture.GetAll();
        m_FurnitureClassDic.Clear();

        List<Database.Cfghome_furniture> _list = new List<Database.Cfghome_furniture>(allFurniture);

        // Orders first by sub_type and then by id, returning 0 only when both are equal.
        _list.Sort(delegate (Database.Cfghome_furniture _a, Database.Cfghome_furniture _b)
        {
            if (_a.sub_type < _b.sub_type)
            {
                return -1;
            }
            else if (_a.sub_type > _b.sub_type)
            {
                return 1;
            }
            else
            {
                if (_a.id < _b.id)
                {
                    return -1;
                }
                else if (_a.id > _b.id)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

        });
        //按子类型分组
        for (int i = 0; i < _list.Count; i++)
        {

            // Rows with sub_type 0 never get a tab, which keeps 0 free to mean an empty grid in
            // UpdateFurPanel.
            if (_list[i].sub_type == 0)
            {
                continue;
            }
            if (!CheckClass(_list[i].id))
            {
                continue;
            }

            if (m_FurnitureClassDic.ContainsKey(_list[i].sub_type))
            {
                m_FurnitureClassDic[_list[i].sub_type].Add(_list[i].id);
            }
            else
            {
                List<int> _tmplist = new List<int>();
                _tmplist.Add(_list[i].id);
                m_FurnitureClassDic.Add(_list[i].sub_type, _tmplist);
            }
        }

        // Hides every existing tab first. Tabs for groups still present are shown again below, and
        // the rest stay hidden.
        for (int i = 0; i < m_ClassPanel.transform.childCount; i++)
        {
            m_ClassPanel.transform.GetChild(i).gameObject.SetActive(false);
        }

        GameObject firstClassButton = null;

        //更新分类UI
        foreach (KeyValuePair<int, List<int>> data in m_FurnitureClassDic)
        {

            Transform childT = null;

            // Tabs are found by name, and the name is the group key, so a tab is reused across
            // rebuilds. New clones are renamed to the key a few lines below.
            childT = m_ClassPanel.transform.FindChild(data.Key.ToString());
            if (childT == null)
            {
                GameObject go = NGUITools.AddChild(m_ClassPanel.gameObject, m_ClassClone.gameObject);
                childT = go.transform;
            }
            childT.gameObject.SetActive(true);
            // The text key is "furniture_type_" plus the sub-type, parsed into Locale.TextDef.
            // Enum.Parse throws ArgumentException when no member matches, so every sub-type in the
            // table needs an enum entry.
            string lableStr = "furniture_type_" + data.Key;

            childT.name = data.Key.ToString();


            UILabel childLab;
            // The tab's own label and the label under its Clone child are given the same text.
            childLab = childT.transform.FindChild("Label").GetComponent<UILabel>();
           childLab.text= Locale.TextManager.GetText_S((Locale.TextDef)System.Enum.Parse(typeof(Locale.TextDef), lableStr));
            childLab= childT.transform.FindChild("Clone/Label").GetComponent<UILabel>();
            childLab.text = Locale.TextManager.GetText_S((Locale.TextDef)System.Enum.Parse(typeof(Locale.TextDef), lableStr));
            // Every toggle is cleared here so that only the first group ends up marked.
            childT.GetComponent<UIToggle>().value = false;

            UIEventListener.Get(childT.gameObject).parameter = data.Key;
            UIEventListener.Get(childT.gameObject).onClick = OnClickFurClass;



            // Remembers the first group the dictionary enumerates as the one to open.
            if (firstClassButton == null)
            {
                firstClassButton = childT.gameObject;
            }
        }

        // Opens the first group: UpdateInfoPanel(0) hides the info panel, OnClickFurClass loads
        // that group's items, and its toggle is set. When the filter leaves no groups, the grid is
        // emptied and the sub-type reset to 0.
        if (firstClassButton != null)
        {
            UpdateInfoPanel(0);
            OnClickFurClass(firstClassButton);
            firstClassButton.transform.GetComponent<UIToggle>().SetValue(true);
        }
        else
        {
            UpdateFurPanel(0);
            m_curSubType = 0;
        }


        // Repositions the grid after tabs were shown or hidden, so visible tabs close up.
        m_ClassPanel.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Shows the items of one sub-type with their remaining counts. Every item cell is hidden
    /// first, and a sub-type of 0 stops there. Each id reuses the cell named after it or clones
    /// m_FurClone. Passing needUpdate false keeps the scroll position for in-place refreshes.
    /// </summary>
    void UpdateFurPanel(int subtype, bool needUpdate = true)
    {
        // Children are gathered into a list first and then hidden in a second loop.
        List<GameObject> childList = new List<GameObject>();
        for (int i = m_FurPanel.transform.childCount - 1; i >= 0; i--)
        {
            childList.Add(m_FurPanel.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < childList.Count; i++)
        {
            childList[i].SetActive(false);
        }


        if (subtype == 0)
        {
            return;
        }

        // Throws KeyNotFoundException for a sub-type missing from the dictionary. Callers pass
        // m_curSubType, which is set from a tab's key or is 0.
        List<int> itemList = m_FurnitureClassDic[subtype];

        for (int i = 0; i < itemList.Count; i++)
        {
            // The furniture id is also looked up as an item id in Cfgitem, which supplies the icon
            // and the bag count.
            Database.Cfgitem itema = Database.Cfgitem.Get(itemList[i]);


            Transform _transform = null;
            _transform = m_FurPanel.transform.FindChild(itemList[i].ToString());
            GameObject _go;
            if (_transform == null)
            {
                _go = NGUITools.AddChild(m_FurPanel.gameObject, m_FurClone.gameObject);
                _transform = _go.transform;
                _transform.name = itemList[i].ToString();
            }

            _transform.gameObject.SetActive(true);

            UISprite sp = _transform.transform.FindChild("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, sp, itema.iconPath.ToString());
            UILabel LabCount = _transform.transform.FindChild("Count").GetComponent<UILabel>();
            int count = BackpackInfoManager.GetItemNum((int)ContainerType.enFurBag, itema.id);

            // The shown count is the bag count minus pieces this session has already used up. Here
            // each staged addition with the same id counts as one used.
            int cur = 0;
            for (int j = 0; j < m_dataManager.m_tmpAddList.Count; j++)
            {
                if (m_dataManager.m_tmpAddList[j].m_id == itema.id)
                {
                    cur++;
                }
            }

            // Counts one more as used when this item is the newly picked floor or wall and it
            // differs from the data manager's m_houseFloor or m_houseWall. Because && binds
            // tighter than ||, each side of the || is a separate floor or wall test.
            if (itema.id == m_CurfloorId && m_CurfloorId != m_dataManager.m_houseFloor || itema.id == m_CurwallId && m_CurwallId != m_dataManager.m_houseWall)
            {
                cur++;
            }
            // Gives one back when this item is the house's current floor or wall and a different
            // one has been picked, since the old one would come off.
            if (itema.id == m_dataManager.m_houseFloor && m_CurfloorId != 0 && m_CurfloorId != m_dataManager.m_houseFloor || itema.id == m_dataManager.m_houseWall && m_CurwallId != 0 && m_CurwallId != m_dataManager.m_houseWall)
            {
                cur--;
            }

            LabCount.gameObject.SetActive(true);
            // Clamped at 0. For example, with 3 in the bag, 2 staged and the item picked as the
            // new floor, 3 - 3 shows 0.
            LabCount.text = (count - cur <= 0 ? 0 : count - cur).ToString();


            // The clicked cell passes its furniture id to OnClickFur.
            UIEventListener.Get(_transform.gameObject).parameter = itemList[i];
            UIEventListener.Get(_transform.gameObject).onClick = OnClickFur;
        }


        // The grid is only repositioned and scrolled back to the start on a full refresh, such as
        // a tab click.
        if (needUpdate)
        {
            m_FurPanel.GetComponent<UIGrid>().Reposition();
            m_FurPanel.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// An id of 0 hides the panel. An id with no furniture row returns early and leaves the panel
    /// unchanged. The level shown comes from the life-skill row for the furniture's poolid, or "0"
    /// when there is none.
    /// </summary>
    void UpdateInfoPanel(int FurID)
    {
        if (FurID == 0)
        {
            m_FurInfoPanel.gameObject.SetActive(false);
            return;
        }
        Database.Cfghome_furniture _furCell = Database.Cfghome_furniture.Get(FurID);

        if (_furCell == null)
        {
            return;
        }

        var skillinfo = Database.Cfglifeskill_info.Get(_furCell.poolid);



        m_FurInfoPanel.gameObject.SetActive(true);
        //Name//Level//Info///Info/Info
        UILabel name = m_FurInfoPanel.FindChild("Name").GetComponent<UILabel>();
        UILabel level = m_FurInfoPanel.FindChild("Level").GetComponent<UILabel>();
        UILabel stylish = m_FurInfoPanel.FindChild("Info/stylish").GetComponent<UILabel>();
        UILabel Info = m_FurInfoPanel.FindChild("Info/Info").GetComponent<UILabel>();
        UILabel desc = m_FurInfoPanel.FindChild("Info/Desc").GetComponent<UILabel>();
        name.text = _furCell.name;
        level.text = skillinfo != null ? skillinfo.level.ToString() : "0";

        stylish.text = "+" + _furCell.stylish.ToString();
        Info.text = Singleton<HomeManager>.Instance.GetFurnitureDesByFunction(_furCell.function);

        // The level-requirement line is shown only for furniture that needs a home level,
        // formatted from furniture_function_desc4.
        if (_furCell.home_level > 0)
        {
            desc.gameObject.SetActive(true);
            desc.text = (_furCell.home_level == 0 ? "" : string.Format(Locale.TextManager.GetText_S(Locale.TextDef.furniture_function_desc4), _furCell.home_level));
        }
        else
        {
            desc.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Filter predicate used while building groups. Any value other than the two known filters is
    /// rejected.
    /// </summary>
    bool CheckClass(int FurID)
    {
        switch (m_CurtileClass)
        {
            case TitleClass.All:
                return true;
            case TitleClass.CanMake:
                return CanMake(FurID);
            default:
                return false;
        }
    }

    /// <summary>
    /// The held piece fits only if every cell it covers accepts it, and the first failing cell ends
    /// the check. A piece with an empty cell list passes. Only OnClickSure calls this, and only
    /// while a piece is held.
    /// </summary>
    bool CheckCanPut()
    {
        for (int i = 0; i < m_controlFurn.m_cellList.Count; i++)
        {
            //检查是否在可放置区域//检查是否和其他家具相交//
            if (m_controlFurn.m_cellList[i].CheckCanPutInCurCell(m_controlFurn) == false)
            {
                return false;
            }
        }
        return true;
    }
    //选中一件家具
    void GetFurnitureByCursor(FurnitureBase furn)
    {
        if (furn != null)
        {
            m_EidtorPanel.gameObject.SetActive(true);
            m_curSelectFurn = furn;
        }
        else
        {
            m_EidtorPanel.gameObject.SetActive(false);
            m_curSelectFurn = null;
        }
        UpdateEidtorBtnState();
    }

    /// <summary>
    /// On success it shows the save-ok prompt, refreshes counts without moving the scroll and hides
    /// the info panel. On failure it only shows the save-fail prompt.
    /// </summary>
    void OnSaveResult(bool isSuccess, bool noChange)
    {
        if (isSuccess)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_saveok));
            UpdateFurPanel(m_curSubType, false);
            m_FurInfoPanel.gameObject.SetActive(false);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_savefail));
        }
    }

    /// <summary>
    /// Handles a single bag slot update. If the changed goods share the held piece's id, or no
    /// piece is held and the goods are the picked wall or floor, OnClickSure(null) runs as if
    /// confirm were pressed. Counts are refreshed in every case, and the defaults allow a call
    /// without arguments.
    /// </summary>
    void UpdateItem(byte bagType = 0, byte sortId = 0)
    {
        GoodsInfoBase _good = Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex((ContainerType)bagType, sortId);
        if (_good != null)
        {
            if (m_controlFurn != null)
            {
                if (m_controlFurn.m_id == _good.m_id)
                {
                    OnClickSure(null);

                }
            }
            else if (_good.m_id == m_CurwallId || _good.m_id == m_CurfloorId)
            {
                OnClickSure(null);
            }
        }
        UpdateFurPanel(m_curSubType, false);
    }


    /// <summary>
    /// For email updates it toggles the email button animation and refreshes counts; other red
    /// point types are ignored.
    /// </summary>
    void UpdateRedPoint(RedPointType type)
    {
        switch (type)
        {
            case RedPointType.Email:
                m_EmialBtn.GetComponent<Animation>().enabled = Singleton<MailPanelLogic>.Instance.UpdateRedPoint();
                UpdateFurPanel(m_curSubType, false);

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Confirm, rotate and delete are shown while a piece is held and hidden when a piece is only
    /// selected; with neither, they keep their previous state. Select is shown only when a piece is
    /// selected but not held.
    /// </summary>
    void UpdateEidtorBtnState()
    {

        if (m_controlFurn != null)
        {
            m_SureBtn.gameObject.SetActive(true);
            m_rotationBtn.gameObject.SetActive(true);
            m_DeleteBtn.gameObject.SetActive(true);
        }
        else if (m_curSelectFurn != null)
        {
            m_SureBtn.gameObject.SetActive(false);
            m_rotationBtn.gameObject.SetActive(false);
            m_DeleteBtn.gameObject.SetActive(false);
        }

        if (m_controlFurn == null && m_curSelectFurn != null)
        {
            m_SelectBtn.gameObject.SetActive(true);
        }
        else
        {
            m_SelectBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Whatever uid is reported, the cursor is reset to its own main cell.
    /// </summary>
    void DeleteFurHandle(ulong uid)
    {
        m_cursor.ResetCursorToCell(m_cursor.MainCell);
    }

    /// <summary>
    /// Checks whether the furniture can be crafted. The recipe row is found through poolid, and
    /// each stuff entry reads as [item id, amount]. It returns false when there is no recipe, no
    /// materials or an empty first entry, or when any material is short in the furniture bag; later
    /// empty entries are skipped. For example, stuff [[301,4]] with 3 of 301 returns false.
    /// </summary>
    bool CanMake(int furID)
    {
        Database.Cfghome_furniture _furCell = Database.Cfghome_furniture.Get(furID);

        Database.Cfglifeskill_info poolCell = Database.Cfglifeskill_info.Get(_furCell.poolid);
        if (poolCell == null)
        {
            return false;
        }
        int[][] material = poolCell.stuff;
        if (material == null || material.Length == 0 || material[0].Length == 0)
        {
            return false;
        }
        for (int i = 0; i < material.Length; i++)
        {
            if (material[i].Length == 0)
            {
                continue;
            }
            Database.Cfgitem stuff = Database.Cfgitem.Get(material[i][0]);

            int count = 0;
            count = BackpackInfoManager.GetItemNum((int)ContainerType.enFurBag, stuff.id);


            if (count < material[i][1])
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// True when the furniture bag holds more of this id than are already staged as additions. For
    /// example, 2 in the bag with 2 staged returns false. The base floor and wall ids and unknown
    /// ids always return false.
    /// </summary>
    bool CanPutByBag(int furID)
    {
        Database.Cfghome_furniture _furCell = Database.Cfghome_furniture.Get(furID);

        if (_furCell == null)
        {
            return false;
        }
        if (_furCell.id != (int)furnitureID.IDFloor && _furCell.id != (int)furnitureID.IDWall)
        {
            int count = BackpackInfoManager.GetItemNum((int)ContainerType.enFurBag, _furCell.id);
            int cur = 0;
            for (int j = 0; j < m_dataManager.m_tmpAddList.Count; j++)
            {
                if (m_dataManager.m_tmpAddList[j].m_id == _furCell.id)
                {
                    cur++;
                }
            }
            if (count - cur <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Ends editing. The cursor is unloaded first, then the held piece is settled. A piece already
    /// in the house and not yet staged is staged as a change when its uid is nonzero. A new,
    /// unstaged piece is unloaded, and so is a piece already in the change list.
    /// </summary>
    void CloseEvent(bool isSave = false)
    {
        if (m_cursor != null)
        {
            m_dataManager.UnloadCursor(m_cursor);
            m_cursor = null;
        }

        if (m_controlFurn != null)
        {
            if (!m_dataManager.m_tmpChangeList.Contains(m_controlFurn))
            {
                if (m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
                {
                    if (m_controlFurn.m_uid != 0)
                    {
                        m_dataManager.m_tmpChangeList.Add(m_controlFurn);
                    }
                }
                else
                {
                    m_dataManager.UnloadFurniture(m_controlFurn);
                }
            }
            else
            {
                m_dataManager.UnloadFurniture(m_controlFurn);
            }
            m_controlFurn = null;
        }

        // Saving copies the picked wall and floor into the data manager, where they stay 0 if none
        // was picked, and requests a save. Discarding restores the starting floor and wall and
        // resets all furniture. Either way the panel then closes.
        if (isSave)
        {
            m_dataManager.m_curWall = m_CurwallId;
            m_dataManager.m_curFloor = m_CurfloorId;
            m_dataManager.ReqSaveFurnitureInfo();
        }
        else
        {
            m_dataManager.RefreshFloorOrWall(true, m_InitfloorId, false);
            m_dataManager.RefreshFloorOrWall(false, m_InitwallId, false);
            m_dataManager.ResetAllFurniture();
        }
        Close();
    }



    /// <summary>
    /// Moves one step in m_moveDir, so callers set that field first, as OnClickDri does. With no
    /// held piece, or a held piece that has no skin, only the cursor moves, with flag true.
    /// Otherwise the piece moves and the cursor follows with flag false.
    /// </summary>
    void FurnSkinMove(MoveDir dir)//左上右下
    {
        if (m_controlFurn == null || m_controlFurn.m_skin == null)
        {
            m_cursor.UpdatePos(m_moveDir, true);
        }
        else
        {
            m_controlFurn.UpdatePos(m_moveDir);
            m_cursor.UpdatePos(m_moveDir, false);
        }
    }

    /// <summary>
    /// Moves to a given cell. With no held piece, the cursor goes there. With a held piece, the
    /// data manager checks the cell against the piece's type; on refusal a cannot-place prompt
    /// appears and the piece stays put. On success the piece moves and the cursor's cells are
    /// refreshed.
    /// </summary>
    public void UpdateFurnitureToCell(CellData cell)
    {
        if (m_controlFurn == null || m_controlFurn.m_skin == null)
        {
            m_cursor.SetFurnitureToCell(cell);
        }
        else
        {
            ///提示放置结果
            if (!m_dataManager.CanPutFurnitureIntoCurCell(cell, m_controlFurn.m_type))
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_cantset));
            }
            else
            {
                m_controlFurn.SetFurnitureToCell(cell);
                m_cursor.UpdateCellList();
            }
        }
    }
    #endregion


    #region 控制函数
    /// <summary>
    /// Discards every edit made in this session.
    /// </summary>
    void OnClickReturn(GameObject go)
    {
        CloseEvent(false);
    }

    /// <summary>
    /// Opens the filter dropdown and refills it so that it leaves out the current filter.
    /// </summary>
    void OnClickAllClass(GameObject go)
    {
        m_AllClassTrans.gameObject.SetActive(true);
        UptateAllClassPanel();
    }

    /// <summary>
    /// Applies the filter from the clicked row, shows its title on the filter button and rebuilds
    /// the catalogue, which reopens the first group.
    /// </summary>
    void OnClickCheckClass(GameObject go)
    {
        m_AllClassTrans.gameObject.SetActive(false);
        m_CurtileClass = (TitleClass)UIEventListener.Get(go).parameter;
        string lableStr = "";
        m_TitleStringDic.TryGetValue(m_CurtileClass, out lableStr);
        m_Allbtn.FindChild("Label").GetComponent<UILabel>().text = lableStr;
        UpdateClassPanel();
    }

    /// <summary>
    /// Only opens the save confirmation panel; saving happens in OnClickSaveSure.
    /// </summary>
    void OnClickSave(GameObject go)
    {
        m_SavePanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Without a held piece, the picked floor and wall are reapplied. With one, a piece that fits
    /// is committed if it is already staged, available in the bag or already in the house. A piece
    /// that fits but is unavailable shows furniture tips, and a piece that does not fit is rolled
    /// back.
    /// </summary>
    void OnClickSure(GameObject go)
    {

        if (m_controlFurn != null)
        {
            if (CheckCanPut())
            {
                if (!m_dataManager.m_tmpAddList.Contains(m_controlFurn) && !CanPutByBag(m_controlFurn.m_id) && !m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
                {
                    Singleton<UICommon.BaseTips>.Instance.FurnitureTipsShow(m_controlFurn.m_id);
                }
                else
                {
                    // A piece already in the house goes into the change list, replacing any entry
                    // with the same uid, so each placed piece is staged once.
                    if (m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
                    {
                        FurnitureBase _tmp = m_dataManager.m_tmpChangeList.Find((FurnitureBase _a) =>
                        {
                            if (_a.m_uid == m_controlFurn.m_uid)
                                return true;
                            return false;
                        });

                        if (_tmp == null)
                        {
                            m_dataManager.m_tmpChangeList.Add(m_controlFurn);
                        }
                        else
                        {
                            m_dataManager.m_tmpChangeList.Remove(_tmp);
                            m_dataManager.m_tmpChangeList.Add(m_controlFurn);
                        }
                    }
                    else
                    {
                        // A new piece is appended to the add list, or moved to the end of it if it
                        // was already there.
                        if (m_dataManager.m_tmpAddList.Contains(m_controlFurn))
                        {
                            FurnitureBase _tmp = m_dataManager.m_tmpAddList.Find((FurnitureBase _a) =>
                            {
                                if (m_controlFurn == _a)
                                    return true;
                                return false;
                            });
                            m_dataManager.m_tmpAddList.Remove(_tmp);
                            m_dataManager.m_tmpAddList.Add(m_controlFurn);
                        }
                        else
                        {
                            m_dataManager.m_tmpAddList.Add(m_controlFurn);
                        }
                    }
                    // After committing, the piece is told it was put down and released, the cursor
                    // returns to its main cell, and the Save button appears.
                    m_controlFurn.OnFurniturePut();
                    CellData _cell = m_controlFurn.m_mainCell;
                    m_controlFurn = null;
                    m_manager.m_curContrlFurniture = null;
                    m_cursor.ResetCursorToCell(_cell);

                    m_SaveBtn.gameObject.SetActive(true);
                    m_FurInfoPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                // A placed piece with a uid is reset to its stored state; a new piece is unloaded.
                // The cursor is then reset to the piece's main cell.
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_cantset));
                if (m_controlFurn.m_uid != 0)
                {
                    m_dataManager.ResetFurnitureToUid(m_controlFurn);
                }
                else
                {

                    m_dataManager.UnloadFurniture(m_controlFurn);
                }
                m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell);
                m_controlFurn = null;
                m_FurInfoPanel.gameObject.SetActive(false);
            }
            UpdateFurPanel(m_curSubType, false);
        }
        else
        {
            if (m_CurfloorId != 0)
            {
                m_dataManager.RefreshFloorOrWall(true, m_CurfloorId, false);
            }
            if (m_CurwallId != 0)
            {
                m_dataManager.RefreshFloorOrWall(false, m_CurwallId, false);
            }
        }
    }

    /// <summary>
    /// Only pieces whose Part equals Cupboard rotate, turning 90 degrees per press, after which the
    /// cursor's cell list is refreshed.
    /// </summary>
    void OnClickRotate(GameObject go)
    {
        if (m_controlFurn != null && m_controlFurn.Part == (int)FurnitureRotatePart.Cupboard)
        {
            m_controlFurn.Direction += 90;
            m_cursor.UpdateCellList();
        }
    }

    /// <summary>
    /// Unloads the held piece only if it has a skin, then clears the holder and resets the cursor.
    /// The staged lists are left as they are.
    /// </summary>
    void OnClickDelete(GameObject go)
    {

        if (m_controlFurn != null)
        {
            if (m_controlFurn.m_skin != null)
            {
                m_dataManager.UnloadFurniture(m_controlFurn);
            }
            m_controlFurn = null;

            m_cursor.ResetCursorToCell(m_cursor.MainCell);
        }
        UpdateFurPanel(m_curSubType, false);
    }

    /// <summary>
    /// Promotes the selected piece to the held piece, attaches the cursor to it at its main cell
    /// and refreshes the buttons.
    /// </summary>
    void OnClickSelect(GameObject go)
    {
        if (m_curSelectFurn != null)
        {
            m_controlFurn = m_curSelectFurn;
            CellData _cell = m_controlFurn.m_mainCell;
            m_cursor.ResetCursorToCell(_cell, m_controlFurn);
            m_manager.m_curContrlFurniture = m_controlFurn;
            m_curSelectFurn = null;
            UpdateEidtorBtnState();
        }
    }
    //分类按钮的控制
    void OnPressRightBtn(GameObject go, bool press)
    {
        if (press)
        {
            TimerUtil.RemoveTimeOut(m_timerRIndex);
            m_timerRIndex = TimerUtil.SetTimeOut(0.05f, () =>
            {
                if (this == null) return;
                if (m_ClassPanel == null) return;
                m_CurScollowFloat = m_ClassPanel.GetComponent<UIScrollView>().curDragAmountX;
                m_CurScollowFloat += 0.01f;
                m_CurScollowFloat = m_CurScollowFloat > 1 ? 1 : m_CurScollowFloat;
                m_ClassPanel.GetComponent<UIScrollView>().SetDragAmount(m_CurScollowFloat, 0, false);
            });
        }
        else
        {
            TimerUtil.RemoveTimeOut(m_timerRIndex);
        }

    }
    /// <summary>
    /// Mirror of OnPressRightBtn that scrolls left and clamps at 0.
    /// </summary>
    void OnPressLeftBtn(GameObject go, bool press)
    {
        if (press)
        {
            TimerUtil.RemoveTimeOut(m_timerLIndex);
            m_timerLIndex = TimerUtil.SetTimeOut(0.05f, () =>
            {
                if (this == null) return;
                if (m_ClassPanel == null) return;
                m_CurScollowFloat = m_ClassPanel.GetComponent<UIScrollView>().curDragAmountX;
                m_CurScollowFloat -= 0.01f;
                m_CurScollowFloat = m_CurScollowFloat < 0 ? 0 : m_CurScollowFloat;
                m_ClassPanel.GetComponent<UIScrollView>().SetDragAmount(m_CurScollowFloat, 0, false);
            });
        }
        else
        {
            TimerUtil.RemoveTimeOut(m_timerLIndex);
        }

    }


    //保存点击确定按钮弹出框内
    void OnClickSaveSure(GameObject go)
    {
        if (m_controlFurn != null && m_controlFurn.m_skin != null)
        {
            m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell);
            if (m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
            {
                if (m_controlFurn.m_uid != 0)
                {
                    m_dataManager.ResetFurnitureToUid(m_controlFurn);
                }
            }
            else
            {
                m_dataManager.UnloadFurniture(m_controlFurn);
                m_controlFurn = null;
            }
        }

        // Checks every cell of every staged addition and change. One failure is enough, and the
        // loops keep going. If all cells fit, the edits are saved and the editor closes.
        bool allCellsFit = true;
        for (int i = 0; i < m_dataManager.m_tmpAddList.Count; i++)
        {
            for (int j = 0; j < m_dataManager.m_tmpAddList[i].m_cellList.Count; j++)
            {
                if (!m_dataManager.m_tmpAddList[i].m_cellList[j].CheckCanPutInCurCell(m_dataManager.m_tmpAddList[i]))
                {
                    allCellsFit = false;
                }
            }
        }
        for (int i = 0; i < m_dataManager.m_tmpChangeList.Count; i++)
        {
            for (int j = 0; j < m_dataManager.m_tmpChangeList[i].m_cellList.Count; j++)
            {
                if (!m_dataManager.m_tmpChangeList[i].m_cellList[j].CheckCanPutInCurCell(m_dataManager.m_tmpChangeList[i]))
                {
                    allCellsFit = false;
                }
            }
        }
        if (allCellsFit)
        {
            CloseEvent(true);
        }
        else
        {
            // Otherwise a dialog appears. Its confirm action rolls back all staged changes and
            // additions, resetting house pieces and unloading new ones; no action is assigned to
            // cancel.
            ButtonInformation okButton = new ButtonInformation();
            okButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();


            okButton.buttonFunc = (() =>
            {

                for (int i = 0; i < m_dataManager.m_tmpChangeList.Count; i++)
                {
                    if (m_dataManager.m_houseFurnitureList.Contains(m_dataManager.m_tmpChangeList[i]))
                    {
                        if (m_dataManager.m_tmpChangeList[i].m_uid != 0)
                        {
                            m_dataManager.ResetFurnitureToUid(m_dataManager.m_tmpChangeList[i]);
                        }
                    }
                    else
                    {
                        m_dataManager.UnloadFurniture(m_dataManager.m_tmpChangeList[i]);
                    }
                }



                for (int i = 0; i < m_dataManager.m_tmpAddList.Count; i++)
                {
                    if (m_dataManager.m_houseFurnitureList.Contains(m_dataManager.m_tmpAddList[i]))
                    {
                        if (m_dataManager.m_tmpAddList[i].m_uid != 0)
                        {
                            m_dataManager.ResetFurnitureToUid(m_dataManager.m_tmpAddList[i]);
                        }
                    }
                    else
                    {
                        m_dataManager.UnloadFurniture(m_dataManager.m_tmpAddList[i]);
                    }
                }
            });

            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();


            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.home_levelrequire), okButton, cancelButton);
        }
    }

    /// <summary>
    /// The tab's parameter is its sub-type. The info panel is hidden and the grid fully refreshed,
    /// with the scroll reset.
    /// </summary>
    void OnClickFurClass(GameObject go)
    {
        m_curSubType = (int)UIEventListener.Get(go).parameter;
        m_FurInfoPanel.gameObject.SetActive(false);
        UpdateFurPanel(m_curSubType);

    }

    /// <summary>
    /// Catalogue item click. An unknown id, or a home level below the required one, shows the
    /// level-required prompt. When limit has two values the cap is level times limit[0] plus
    /// limit[1], so level 3 with [2,1] gives 7.
    /// </summary>
    void OnClickFur(GameObject go)
    {
        int _id = (int)UIEventListener.Get(go).parameter;

        int lv = (int)Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeLvl;
        Database.Cfghome_furniture _furdata = Database.Cfghome_furniture.Get(_id);
        if (_furdata == null || lv < _furdata.home_level)
        {

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_levelrequire));

            return;
        }

        int _maxCount = 0;
        if (_furdata.limit!=null && _furdata.limit.Length == 2)
        {
            _maxCount = lv * _furdata.limit[0]+_furdata.limit[1];
        }

        UpdateInfoPanel(_id);



        // Any piece held before this click is given up: a placed piece is reset to its uid state,
        // a new one is unloaded.
        if (m_controlFurn != null && m_controlFurn.m_skin != null)
        {
            m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell);
            if (m_dataManager.m_houseFurnitureList.Contains(m_controlFurn))
            {
                if (m_controlFurn.m_uid != 0)
                {
                    m_dataManager.ResetFurnitureToUid(m_controlFurn);
                }
            }
            else
            {
                m_dataManager.UnloadFurniture(m_controlFurn);
            }
        }


        m_controlFurn = null;
        m_manager.m_curContrlFurniture = null;


        //调整背景格
        if (_furdata.type == (int)furnitureType.Floor || _furdata.type == (int)furnitureType.PutOnWall)
        {
            if (!CanPutByBag(_id))
            {
                string timeStmp = PlayerPrefs.GetString(FurnitureTips.furnitureStr);
                string timeCur = GameTime.GetCurDateTime.ToString("d");
                if (timeCur.Equals(timeStmp))
                {
                    if (CanMake(_id))
                    {
                        Singleton<LifeSkillManager>.Instance.UseLifeSkill(LifeSkillType.Making, 0, _furdata.poolid, 1);
                    }
                    else
                    {
                        Singleton<UICommon.BaseTips>.Instance.FurnitureTipsShow(_furdata.id);
                    }
                }
                else
                {
                    Singleton<UICommon.BaseTips>.Instance.FurnitureTipsShow(_furdata.id);
                }
            }
            else
            {
                m_dataManager.RefreshFloorOrWall(_furdata.type == (int)furnitureType.Floor, _furdata.id, false);
            }

            if (_furdata.type == (int)furnitureType.Floor)
            {
                m_CurfloorId = _furdata.id;
            }
            else
            {
                m_CurwallId = _furdata.id;
            }
            UpdateFurPanel(m_curSubType, false);
        }
        else
        //选择家具
        {
            // A cap of 0 means no limit. Otherwise staged additions and house pieces with this id
            // are counted, and reaching the cap shows the max-count prompt.
            if (_maxCount > 0)
            {
                int cur = 0;

                for (int j = 0; j < m_dataManager.m_tmpAddList.Count; j++)
                {
                    if (m_dataManager.m_tmpAddList[j].m_id == _id)
                    {
                        cur++;
                    }
                }
                for (int j = 0; j < m_dataManager.m_houseFurnitureList.Count; j++)
                {
                    if (m_dataManager.m_houseFurnitureList[j].m_id == _id)
                    {
                        cur++;
                    }
                }
                if (_maxCount <= cur)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_maxcount));
                    return;
                }
            }

            // New furniture starts at the cursor's main cell. If the data manager refuses this
            // furniture type there, the cursor is reset, a prompt appears and nothing is created.
            CellData _cell = null;
            bool option = true;
            _cell = m_cursor.m_mainCell;
            if (m_cursor != null && !m_dataManager.CanPutFurnitureIntoCurCell(m_cursor.m_mainCell, (FurniturePutType)_furdata.type))
            {
                m_cursor.ResetCursorToCell(_cell);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_cantset));

                option = false;
            }

            if (_cell != null)
            {
                if (option)
                {
                    // On creation, the cursor attaches to the new piece, which becomes the held
                    // piece, and the editor panel opens.
                    m_controlFurn = m_dataManager.CreateFurniture(_furdata.id, PelnoTra.LPersistentData.lpRoleId, 0, 0, _cell, false);

                    if (m_controlFurn != null)
                    {
                        m_cursor.ResetCursorToCell(m_controlFurn.m_mainCell, m_controlFurn);
                        m_manager.m_curContrlFurniture = m_controlFurn;

                        m_EidtorPanel.gameObject.SetActive(true);
                    }
                }
            }
        }



        // Runs after both branches so the editor buttons match whether a piece is now held; the
        // early returns above skip it.
        UpdateEidtorBtnState();


    }




    /// <summary>
    /// A single click: takes the direction from the button, moves one step and restarts the hold
    /// timer.
    /// </summary>
    void OnClickDri(GameObject go)
    {
        m_moveDir = (MoveDir)UIEventListener.Get(go).parameter;
        FurnSkinMove(m_moveDir);
        m_timer = 0;
    }

    /// <summary>
    /// Press sets the held flag and direction and shows the button's "Sprite" highlight. Release
    /// clears both and hides the highlight.
    /// </summary>
    void OnPressDir(GameObject go, bool bol)
    {
        if (bol)
        {
            isDriPress = true;
            m_moveDir = (MoveDir)UIEventListener.Get(go).parameter;
            go.transform.FindChild("Sprite").gameObject.SetActive(true);

        }
        else
        {
            isDriPress = false;
            m_moveDir = MoveDir.None;
            go.transform.FindChild("Sprite").gameObject.SetActive(false);
        }
    }
    #endregion

}
