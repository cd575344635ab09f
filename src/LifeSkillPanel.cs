/*
 * Drives a full-screen life-skill panel. A main toggle picks a skill type, which becomes
 * m_curPage. For that type the panel builds a list of level groups and their products from config
 * tables. Picking a product stores it in m_selectInfo and fills in its materials, level
 * requirement and spirit cost. Gather-style pages send the player out through OnClick_Go. Crafting
 * pages run a timed progress bar in OnUpdate that sends UseLifeSkill when it fills, then wait for
 * the reward event. Open may run before the UI has loaded, so the requested page is stored and
 * applied by ApplyInitPage once both have happened. Manager events are subscribed in InitEvent and
 * removed in OnPreDestroy.
 */
using Common;
using Database;
using Goods;
using Locale;
using Network.Messages;
using System;
using System.Collections.Generic;
using TaskSys;
using UICommon;
using UniScene;
using UnityEngine;

/// <summary>
/// 生活技能界面
/// </summary>
public class LifeSkillPanel : MaximizeBasePanel
{
    /// <summary> 当前页 </summary>
    private LifeSkillType m_curPage;

    /// <summary>
    /// Long-press direction for the count buttons: 1 while Add is held, -1 while Sub is held, 0
    /// when released. OnPress_AddNum and OnPress_SubNum set it, and OnUpdate reads it.
    /// </summary>
    private int m_numState;
    /// <summary>
    /// Seconds the current press has lasted. It is reset to 0 when a press starts, and it only
    /// grows while m_numState is not 0.
    /// </summary>
    private float m_pressTime;
    /// <summary>
    /// Hold time in seconds before auto-repeat begins. m_pressTime is not reset after this point,
    /// so once 2 seconds pass the count steps on every frame until release.
    /// </summary>
    private float m_interval = 2f;

    //-------------------共用------------------------
    /// <summary> 元素父物体 </summary>
    private Transform m_subList;

    /// <summary> 母Item </summary>
    private GameObject m_mainItemClone;

    /// <summary> 子Item </summary>
    private GameObject m_subItemClone;

    /// <summary> 选中的母Item </summary>
    private GameObject m_selectMainItem;

    /// <summary> 当前页面 </summary>
    private UILabel m_pageTitle;

    /// <summary> 等级 </summary>
    private UILabel m_skillLevel;

    /// <summary> 进度条 </summary>
    private UIProgressBar m_expBar;

    /// <summary> 经验值 </summary>
    private UILabel m_expValue;

    /// <summary> 等级过低 </summary>
    private GameObject m_levelLow;

    //-------------------种类------------------------
    /// <summary> 信息节点 </summary>
    private Transform m_infoNode;

    /// <summary> 各种节点 </summary>
    private Transform[] m_nodes;

    /// <summary> 通用节点 </summary>
    private Transform m_normalNode;

    /// <summary> 钓鱼节点 </summary>
    private Transform m_fishingNode;

    /// <summary> 打猎节点 </summary>
    private Transform m_huntingNode;

    /// <summary> 采集节点 </summary>
    private Transform m_miningNode;

    /// <summary> 烹饪节点 </summary>
    private Transform m_cookingNode;

    /// <summary> 打制节点 </summary>
    private Transform m_makingNode;

    /// <summary> 当前配置 </summary>
    private Cfglifeskill_info m_selectInfo;

    //----------------------生产---------------------
    /// <summary> 选择界面 </summary>
    private Transform m_subPageMaking;

    /// <summary>
    /// Description line on the quantity page, built by SetMakingPage from the product name and its
    /// group size.
    /// </summary>
    private UILabel m_makingDesc;
    /// <summary>
    /// Quantity input. Each handler writes the clamped m_curNum back into it.
    /// </summary>
    private UIInput m_makingNum;
    /// <summary>
    /// Upper bound on the quantity, computed by SetStuffs from materials in the bag and from
    /// spirit.
    /// </summary>
    private int m_maxNum;
    /// <summary>
    /// Chosen quantity, kept between 1 and m_maxNum by the handlers. It is sent to UseLifeSkill
    /// when the making bar fills.
    /// </summary>
    private int m_curNum;
    /// <summary>
    /// Parent object for the crafting preview model shown inside the loading overlay.
    /// </summary>
    private GameObject m_model;
    /// <summary>
    /// Preview model built by LoadModel. It is destroyed before each rebuild and again in
    /// OnPreDestroy.
    /// </summary>
    private PlayerSkinUI m_playerModel;

    /// <summary>
    /// Result page that OnGiveReword shows for cooking and making rewards.
    /// </summary>
    private Transform m_subPageMakingResult;

    /// <summary>
    /// Overlay shown while the making bar runs and while waiting for the server reply.
    /// </summary>
    private GameObject m_makingLoading;
    private UIProgressBar m_makingProgress;
    /// <summary>
    /// Length of the making bar in seconds, read from GetSkillCD when making starts.
    /// </summary>
    private float m_makingCD;
    /// <summary>
    /// Seconds elapsed since making started. Divided by m_makingCD, it gives the bar value.
    /// </summary>
    private float m_makingTime;
    /// <summary>
    /// True while the bar is filling. It is cleared when the bar fills or when the player cancels.
    /// </summary>
    private bool m_begingMaking;

    /// <summary>
    /// Set once UseLifeSkill has been sent. The overlay then stays up for at most 1 second, or
    /// until OnGiveReword clears it.
    /// </summary>
    private bool m_waitingMsg;
    /// <summary>
    /// Seconds spent waiting for the reply. It is reset to 0 at the moment the request is sent.
    /// </summary>
    private float m_waitTime;

    //-------------------钓鱼/采矿----------------------
    private UILabel m_dailyExp;
    /// <summary>
    /// Explanation of the daily experience limit, toggled by the Help button and its background.
    /// </summary>
    private UILabel m_helpText;

    //-------------------捕猎----------------------
    /// <summary> 体力 </summary>
    private UILabel m_spiritValue;

    /// <summary>
    /// Label on the page that shows the spirit cost of the selected product.
    /// </summary>
    private UILabel m_spiritCost;
    /// <summary>
    /// Player's current spirit, read from the base property at load time and on every attribute
    /// change for the local player.
    /// </summary>
    private int m_curSpiritValue;
    /// <summary>
    /// Spirit cost of the selected product, taken from energy_cost. OnClick_Go and OnClick_Make
    /// compare it with m_curSpiritValue, and SetStuffs uses it as a divisor.
    /// </summary>
    private int m_curSpiritCost;

    //----------------------红点----------------------
    /// <summary> 红点 </summary>
    private GameObject m_cookRedPoint;

    /// <summary>
    /// Red point on the Making toggle, shown when CheckCanOutput reports that making is possible.
    /// </summary>
    private GameObject m_makeRedPoint;

    //----------------------体力----------------------
    private GameObject m_spiritNode;
    /// <summary>
    /// Button that opens the spirit purchase panel.
    /// </summary>
    private GameObject m_spiritAdd;

    /// <summary>
    /// Current state of the hunting auto switch. SetCount reloads it from the manager, and a click
    /// on the switch sets it from the toggle.
    /// </summary>
    private bool m_autoHunt;
    /// <summary>
    /// Set only when the player clicks the auto-hunt switch, so OnPreDestroy writes the setting
    /// back only in that case.
    /// </summary>
    private bool m_needSaveAutoHunt;

    /// <summary>
    /// Folder prefix for the hand-tool models that LoadModel attaches to the preview.
    /// </summary>
    private string m_toolModelRoot = "Prefab/role/lifeskilltool/";

    /// <summary>
    /// 打开
    /// </summary>
    public static LifeSkillPanel Open(LifeSkillType type)
    {
        // Reuses a panel that already exists if one is found. Otherwise it loads the prefab.
        LifeSkillPanel panel = UIManager.Instance.FindUISceneByType<LifeSkillPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<LifeSkillPanel>("UI/Panel/LifeSkill/LifeSkillPanel", true);
        }
        else
        {
            // An existing panel may be hidden, so it is activated again before the page is
            // applied.
            panel.gameObject.SetActive(true);
        }

        // Stores the requested type. If the UI is not loaded yet, ApplyInitPage returns early and
        // OnLoadPanelUI applies the type later.
        panel.InitPage(type);
        return panel;
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public static void Close()
    {
        // Closes only when a panel is found. Otherwise the call does nothing.
        LifeSkillPanel panel = UIManager.Instance.FindUISceneByType<LifeSkillPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>
    /// Caches every child by its hierarchy path. Each Find path here must match the prefab, or
    /// later code dereferences a missing node.
    /// </summary>
    protected override void OnLoadPanelUI()
    {
        // 打开角色镜头
        UIManager.Instance.OpenCamera(Common.CameraType.Life);

        m_subList = m_panelOffset.Find("SubList/List");
        m_mainItemClone = m_panelOffset.Find("SubList/MainItem").gameObject;
        m_subItemClone = m_panelOffset.Find("SubList/SubItem").gameObject;

        m_normalNode = m_panelOffset.Find("Normal");
        m_pageTitle = m_normalNode.Find("Title").GetComponent<UILabel>();
        m_skillLevel = m_normalNode.Find("Level").GetComponent<UILabel>();
        m_expBar = m_normalNode.Find("Exp").GetComponent<UIProgressBar>();
        m_expValue = m_normalNode.Find("Exp/Value").GetComponent<UILabel>();

        m_infoNode = m_normalNode.Find("Info");
        m_levelLow = m_infoNode.Find("LevelLow").gameObject;

        Transform pages = m_panelOffset.Find("Pages");
        m_fishingNode = pages.Find("Fishing");
        m_huntingNode = pages.Find("Hunting");
        m_miningNode = pages.Find("Mining");
        m_cookingNode = pages.Find("Cooking");
        m_makingNode = pages.Find("Making");

        m_spiritNode = pages.Find("Spirit").gameObject;

        // Code elsewhere indexes this array with (int)m_curPage. The node at index i must
        // therefore be the page for the LifeSkillType whose value is i.
        m_nodes = new Transform[]{m_normalNode, m_fishingNode, m_huntingNode, m_miningNode, m_cookingNode, m_makingNode};

        m_subPageMaking = m_panelOffset.Find("SubPage_Making");
        m_makingDesc = m_subPageMaking.Find("Desc").GetComponent<UILabel>();
        m_makingNum = m_subPageMaking.Find("Num").GetComponent<UIInput>();

        m_subPageMakingResult = m_panelOffset.Find("SubPage_MakingResult");

        m_makingLoading = m_panelOffset.Find("MakingLoading").gameObject;
        m_makingProgress = m_makingLoading.transform.Find("Bar").GetComponent<UIProgressBar>();
        m_model = m_makingLoading.transform.Find("Model").gameObject;

        m_dailyExp = m_normalNode.Find("DailyExp").GetComponent<UILabel>();
        m_helpText = m_dailyExp.transform.Find("HelpText").GetComponent<UILabel>();

        // Red points live under the base class's toggle list, found by the toggle names Cooking
        // and Making.
        m_cookRedPoint = m_mainToggleList.Find("Cooking/Prompt").gameObject;
        m_makeRedPoint = m_mainToggleList.Find("Making/Prompt").gameObject;

        _LoadTexture(m_panelOffset.Find("BG/Texture").GetComponent<UITexture>(), "Textures/UI/Base_Bg_54");

        Transform right = m_publicUI.Find("TopRight");
        m_spiritAdd = right.Find("Spirit/Add").gameObject;
        m_spiritValue = right.Find("Spirit/Value").GetComponent<UILabel>();
        m_spiritCost = pages.Find("Spirit/Num").GetComponent<UILabel>();

        // Spirit is shown as current value over the Energy_limit1 of the growth row for the
        // player's level.
        m_curSpiritValue = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue);
        m_spiritValue.text = m_curSpiritValue + "/" + CfgIndexGrowth.Get(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level)).Energy_limit1;

        // Covers the case where InitPage ran before loading finished. If InitPage has not run yet,
        // setData is false and nothing happens.
        ApplyInitPage();
    }

    /// <summary>
    /// 界面刷新时调用
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        //长按按钮自动增减数值
        float time = Time.deltaTime;
        // Press time grows only while a button is held. Release sets m_numState to 0, which stops
        // the stepping even though m_pressTime keeps its value.
        if (m_numState != 0)
        {
            m_pressTime += time;
        }

        if (m_pressTime > m_interval)
        {
            if (m_numState == 1)
            {
                // The handlers ignore their GameObject argument, so null is passed here.
                OnClick_AddNum(null);
            }
            else if (m_numState == -1)
            {
                OnClick_SubNum(null);
            }
        }

        //制造进度
        if (m_begingMaking)
        {
            m_makingTime += time;
            // Example: with a CD of 3 seconds, after 1.5 seconds the bar value is 0.5. The bar
            // fills at 3 seconds.
            m_makingProgress.value = m_makingTime / m_makingCD;

            if (m_makingProgress.value >= 1f)
            {
                // The request goes out only once, when the bar fills. The panel then moves from
                // making to waiting, with the wait timer reset.
                Singleton<LifeSkillManager>.Instance.UseLifeSkill(m_curPage, 0, m_selectInfo.poolid, m_curNum);
                m_begingMaking = false;
                m_waitingMsg = true;
                m_waitTime = 0f;
            }

            // The preview model is advanced by hand each frame, but only while the bar is running.
            if (m_playerModel != null)
            {
                m_playerModel.Update();
            }
        }

        //等待协议返回
        if (m_waitingMsg)
        {
            m_waitTime += time;
            // After 1 second with no reply the overlay is hidden anyway. If a reward arrives
            // first, OnGiveReword hides it sooner.
            if (m_waitTime > 1f)
            {
                m_waitingMsg = false;
                m_makingLoading.SetActive(false);
            }
        }
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();

        if (m_playerModel != null)
        {
            m_playerModel.Destroy();
        }

        // The manager singleton may already be gone during teardown, so the handlers are removed
        // only when it still exists.
        if (Singleton<LifeSkillManager>.Instance != null)
        {
            Singleton<LifeSkillManager>.Instance.OnGiveReword -= OnGiveReword;
            Singleton<LifeSkillManager>.Instance.OnUpdateSkillInfo -= OnUpdateSkillInfo;
            Singleton<LifeSkillManager>.Instance.OnUpdateUseingCount -= OnUpdateUseingCount;
        }
        // 关闭角色镜头
        UIManager.Instance.CloseCamera(Common.CameraType.Life);

        // The auto-hunt choice is saved only when the player changed the switch during this
        // panel's lifetime.
        if (m_needSaveAutoHunt)
        {
            Singleton<LifeSkillManager>.Instance.SetAutoHuntState(m_autoHunt);
        }
    }

    /// <summary>
    /// 初始化事件
    /// </summary>
    protected override void InitEvent()
    {
        // The Buy and Go buttons on the fishing, hunting and mining pages share one handler each.
        // Those handlers branch on m_curPage.
        base.InitEvent();
        //钓鱼
        UIEventListener.Get(m_fishingNode.Find("Buy").gameObject).onClick = OnClick_Buy;
        UIEventListener.Get(m_fishingNode.Find("Go").gameObject).onClick = OnClick_Go;
        //打猎
        UIEventListener.Get(m_huntingNode.Find("Buy").gameObject).onClick = OnClick_Buy;
        UIEventListener.Get(m_huntingNode.Find("Go").gameObject).onClick = OnClick_Go;
        UIEventListener.Get(m_huntingNode.Find("Switch").gameObject).onClick = OnClick_ChangeAutoHuntState;
        //烹饪
        UIEventListener.Get(m_cookingNode.Find("Make").gameObject).onClick = OnClick_Make;
        //采矿
        UIEventListener.Get(m_miningNode.Find("Buy").gameObject).onClick = OnClick_Buy;
        UIEventListener.Get(m_miningNode.Find("Go").gameObject).onClick = OnClick_Go;
        //打制
        UIEventListener.Get(m_makingNode.Find("Make").gameObject).onClick = OnClick_Make;
        //钓鱼/采矿 经验上限
        UIEventListener.Get(m_normalNode.Find("DailyExp/Help").gameObject).onClick = OnClick_ShowDailyExpHelpInfo;
        UIEventListener.Get(m_normalNode.Find("DailyExp/HelpText/BG").gameObject).onClick = OnClick_HideDailyExpHelpInfo;

        //数量选择界面
        UIEventListener.Get(m_subPageMaking.Find("Sub").gameObject).onClick = OnClick_SubNum;
        // Sub and Add carry both a click and a press handler. A tap steps once, and holding starts
        // the long-press timing read by OnUpdate.
        UIEventListener.Get(m_subPageMaking.Find("Sub").gameObject).onPress = OnPress_SubNum;
        UIEventListener.Get(m_subPageMaking.Find("Add").gameObject).onClick = OnClick_AddNum;
        UIEventListener.Get(m_subPageMaking.Find("Add").gameObject).onPress = OnPress_AddNum;
        UIEventListener.Get(m_subPageMaking.Find("Max").gameObject).onClick = OnClick_MaxNum;
        // Text typed into the quantity box is clamped by OnInputChanged on every change.
        m_makingNum.onChange.Add(new EventDelegate(OnInputChanged));

        UIEventListener.Get(m_subPageMaking.Find("Cancel").gameObject).onClick = OnClick_CloseMakingPage;
        UIEventListener.Get(m_subPageMaking.Find("Close").gameObject).onClick = OnClick_CloseMakingPage;
        UIEventListener.Get(m_subPageMaking.Find("OK").gameObject).onClick = OnClick_SureMake;
        //等待界面
        UIEventListener.Get(m_makingLoading.transform.Find("Cancel").gameObject).onClick = OnClick_CancelMake;

        //结果界面
        UIEventListener.Get(m_subPageMakingResult.Find("Close").gameObject).onClick = OnClick_CloseMakingResultPage;
        UIEventListener.Get(m_subPageMakingResult.Find("OK").gameObject).onClick = OnClick_CloseMakingResultPage;

        // These subscriptions are paired with the removals in OnPreDestroy.
        Singleton<LifeSkillManager>.Instance.OnGiveReword += OnGiveReword;
        Singleton<LifeSkillManager>.Instance.OnUpdateSkillInfo += OnUpdateSkillInfo;
        Singleton<LifeSkillManager>.Instance.OnUpdateUseingCount += OnUpdateUseingCount;

        UIEventListener.Get(m_spiritAdd).onClick = OnClick_AddSpirit;
        UIEventListener.Get(m_spiritValue.gameObject).onClick = OnClick_ShowTime;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    protected override void InitData()
    {
        base.InitData();
        // Fills the daily experience limit label from the manager's current daily value.
        m_dailyExp.text = string.Format(TextManager.GetText_S(TextDef.lifeskill_explimt), Singleton<LifeSkillManager>.Instance.GetDailyExp());
        m_helpText.text = TextManager.GetText_S(TextDef.lifeskill_explimtinfo);
    }

    protected override bool CheckFunction(bool isMain, GameObject go)
    {
        // Matches the toggle's name against the names of LifeSkillType values 0 to 5. Only the
        // five types listed here return their menu's active state. Any other name returns false.
        for (var i = 0; i < 6; i++)
        {
            if (go.name.Equals(((LifeSkillType)i).ToString()))
            {
                switch ((LifeSkillType)i)
                {
                    case LifeSkillType.Fishing:
                        return MainMenuPanel.IsMenuActive(TMenuType.Fishing);
                    case LifeSkillType.Hunting:
                        return MainMenuPanel.IsMenuActive(TMenuType.Hunting);
                    case LifeSkillType.Mining:
                        return MainMenuPanel.IsMenuActive(TMenuType.Mining);
                    case LifeSkillType.Cooking:
                        return MainMenuPanel.IsMenuActive(TMenuType.Cooking);
                    case LifeSkillType.Making:
                        return MainMenuPanel.IsMenuActive(TMenuType.Making);
                }
            }
        }
        return false;
    }

    protected override void OnClick_MainToggle(GameObject go)
    {
        base.OnClick_MainToggle(go);
        var name = go.name;
        // The toggle name must equal a LifeSkillType name. If nothing matches, m_curPage keeps its
        // previous value.
        for (var i = 0; i < 6; i++)
        {
            if (name.Equals(((LifeSkillType)i).ToString()))
            {
                m_curPage = (LifeSkillType)i;
                break;
            }
        }

        // The title is copied from the base class's page label, and then the item list is rebuilt
        // for the new page.
        m_pageTitle.text = m_pageName.text;
        SetSubList();
    }

    protected override void CharacterAttributeChanged(PelnoTra.Character owner, RolebaseAttribute type, int value, bool relativeValue)
    {
        base.CharacterAttributeChanged(owner, type, value, relativeValue);
        // Only spirit changes on the local player matter here, and only after loading, because the
        // labels are cached in OnLoadPanelUI.
        if (hasLoaded && owner != null && owner.IsLocalPlayer() && type == RolebaseAttribute.PriProp_SpiritValue)
        {
            m_curSpiritValue = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue);
            m_spiritValue.text = m_curSpiritValue + "/" + CfgIndexGrowth.Get(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level)).Energy_limit1;
            // Spirit limits how many can be made, so materials and m_maxNum are recomputed.
            SetStuffs();
        }
    }

    /// <summary>
    /// True once InitPage has recorded a requested page. ApplyInitPage uses it together with
    /// hasLoaded.
    /// </summary>
    private bool setData;
    /// <summary>
    /// Requested page, defaulting to Fishing until Open supplies one.
    /// </summary>
    private LifeSkillType initType = LifeSkillType.Fishing;

    private void InitPage(LifeSkillType type)
    {
        initType = type;
        setData = true;

        ApplyInitPage();
    }

    private void ApplyInitPage()
    {
        // This needs both a loaded UI and a requested page. Whichever of OnLoadPanelUI or InitPage
        // runs second does the work.
        if (!hasLoaded || hasClosed || !setData)
        {
            return;
        }
        m_curPage = initType;
        string key = initType.ToString();

        Transform toggle = m_mainToggleList.Find(key);
        if (toggle != null)
        {
            // Setting the toggle only changes how it looks, so the click handler is called
            // directly to switch the page.
            toggle.GetComponent<UIToggle>().value = true;
            OnClick_MainToggle(toggle.gameObject);
        }

        SetRedPoint();
    }

    private void SetSubList()
    {
        Transform node = null;

        // Each child is detached and destroyed at once, so childCount falls and the loop ends with
        // an empty list.
        while (m_subList.childCount > 0)
        {
            node = m_subList.GetChild(0);
            node.parent = null;
            UnityEngine.Object.DestroyImmediate(node.gameObject);
        }

        // Builds one flat list. Each level group gets a main item whose parameter is its int
        // skill_level, followed by its visible products, whose parameter is their
        // Cfglifeskill_info. OnClick_MainItem depends on this main-then-products order.
        List<Cfglifeskill> skillDatas = Cfglifeskill.GetSkillDatasByType((int)m_curPage);
        Cfglifeskill_info info = null;
        int index = 1;
        string btnName = Singleton<LifeSkillManager>.Instance.GetSubName(m_curPage);

        for (int i = 0; i < skillDatas.Count; i++)
        {
            node = UnityEngine.Object.Instantiate<GameObject>(m_mainItemClone, m_subList).transform;
            node.gameObject.SetActive(true);
            UnityUtils.Reset(node);
            // Main items are named and labelled with a 1-based index. For example, the third group
            // is named 3, and its label is the GetSubName format with 3 filled in.
            node.name = index.ToString();

            node.Find("Name").GetComponent<UILabel>().text = string.Format(btnName, index);
            UIEventListener.Get(node.gameObject).onClick = OnClick_MainItem;
            UIEventListener.Get(node.gameObject).parameter = skillDatas[i].skill_level;

            //ID列表
            int[] skillID = skillDatas[i].product;
            // A group with no products keeps its main item but hides it.
            if (skillID.Length == 0)
            {
                node.gameObject.SetActive(false);
            }
            for (int j = 0; j < skillID.Length; j++)
            {
                info = Cfglifeskill_info.Get(skillID[j]);
                // Products with ifshow 0, and products with no item config, get no list entry.
                if (info.ifshow == 0) //不显示
                {
                    continue;
                }

                var itemInfo = Cfgitem.Get(info.item_id);
                if (itemInfo == null)
                {
                    continue;
                }

                node = UnityEngine.Object.Instantiate<GameObject>(m_subItemClone, m_subList).transform;
                node.gameObject.SetActive(true);
                UnityUtils.Reset(node);
                UILabel label = node.Find("Name").GetComponent<UILabel>();
                label.text = itemInfo.name;
                label = node.Find("Select/Name").GetComponent<UILabel>();
                label.text = itemInfo.name;
                UIEventListener.Get(node.gameObject).parameter = info;
                UIEventListener.Get(node.gameObject).onClick = OnClick_SubItem;

                // Product entries start hidden and appear only when their main item is expanded.
                node.gameObject.SetActive(false);
            }

            index++;
        }

        ResetGridOrScrollView(m_subList);

        // Auto-selects the group for the player's current skill level. It expands that group, and
        // if the next child is a product entry it selects that product too.
        object param = null;
        for (int i = 0; i < m_subList.childCount; i++)
        {
            param = UIEventListener.Get(m_subList.GetChild(i).gameObject).parameter;
            // An int parameter marks a main item. Product entries carry a Cfglifeskill_info.
            if (param.GetType() == typeof(int))
            {
                if (Singleton<LifeSkillManager>.Instance.GetSkillLevel(m_curPage) == (int)param)
                {
                    OnClick_MainItem(m_subList.GetChild(i).gameObject);
                    m_subList.GetChild(i).GetComponent<UIToggle>().value = true;

                    if (i + 1 < m_subList.childCount && UIEventListener.Get(m_subList.GetChild(i + 1).gameObject).parameter is Cfglifeskill_info)
                    {
                        m_subList.GetChild(i + 1).GetComponent<UIToggle>().value = true;
                        OnClick_SubItem(m_subList.GetChild(i + 1).gameObject);
                    }
                }
            }
        }

        SetNormalInfo();
    }

    private void SetNormalInfo()
    {
        // Shows level and experience when the manager has info for this type. Otherwise the labels
        // keep their old values.
        LifeSkillInfo skillInfo = Singleton<LifeSkillManager>.Instance.GetSkillInfo(m_curPage);
        if (skillInfo != null)
        {
            m_skillLevel.text = skillInfo.m_level.ToString();
            Cfglifeskill skillData = Cfglifeskill.GetSkillDataByTypeAndLevel((int)m_curPage, skillInfo.m_level);
            // A required experience of 0 marks the top level. The bar is shown full with MAX.
            if (skillData.skill_exp == 0)
            {
                m_expValue.text = "MAX";
                m_expBar.value = 1f;
            }
            else
            {
                m_expValue.text = skillInfo.m_exp + "/" + skillData.skill_exp;
                // Example: 30 experience with 120 required shows 30/120 and sets the bar to 0.25.
                m_expBar.value = (float)skillInfo.m_exp / skillData.skill_exp;
            }

            SetCount();
        }
    }

    private void SetCount()
    {
        UILabel numLabel = null;
        // Only the fishing, hunting and mining pages have a count label, found under their own
        // page node.
        if (m_curPage == LifeSkillType.Fishing || m_curPage == LifeSkillType.Hunting || m_curPage == LifeSkillType.Mining)
        {
            numLabel = m_nodes[(int)m_curPage].Find("Num").GetComponent<UILabel>();
        }

        if (numLabel != null)
        {
            numLabel.text = ":" + Singleton<LifeSkillManager>.Instance.GetCount(m_curPage);
        }

        if (m_curPage == LifeSkillType.Hunting)
        {
            // The hunting switch is reloaded from the manager each time counts refresh.
            m_autoHunt = Singleton<LifeSkillManager>.Instance.IsAutoHuntOpen();
            m_nodes[(int)m_curPage].Find("Switch").GetComponent<UIToggle>().value = m_autoHunt;
        }
    }

    /// <summary>
    /// The item id is stored on the widget so that OnClick_ShowTips can read it back when the
    /// widget is clicked.
    /// </summary>
    private void AddTipsData(GameObject go, int itemID)
    {
        UIEventListener listener = UIEventListener.Get(go);
        listener.onClick = OnClick_ShowTips;
        listener.parameter = itemID;
    }

    private void SetPageInfo()
    {
        // Icon, quality frame, name, required level and description come from the item config. If
        // there is no config, only the level warning below is updated.
        Cfgitem itemData = Cfgitem.GetFromDict(m_selectInfo.item_id);
        if (itemData != null)
        {
            UISprite icon = m_infoNode.Find("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());

            UISprite iconBg = icon.transform.Find("BG").GetComponent<UISprite>();
            UIResourPath.SetQualityBgGrid(iconBg, itemData.quality);

            AddTipsData(icon.gameObject, m_selectInfo.item_id);

            UILabel label = m_infoNode.Find("Name").GetComponent<UILabel>();
            label.text = itemData.name;

            label = m_infoNode.Find("Level").GetComponent<UILabel>();
            label.text = m_selectInfo.level.ToString();

            label = m_infoNode.Find("Desc/Desc").GetComponent<UILabel>();
            label.text = itemData.desc;

            SetStuffs();
        }

        // The warning shows when the player's skill level is below the selected product's required
        // level.
        m_levelLow.SetActive(Singleton<LifeSkillManager>.Instance.GetSkillLevel(m_curPage) < m_selectInfo.level);
    }

    private void SetStuffs()
    {
        // Chooses this page's node by the enum value, through m_nodes.
        Transform node = m_nodes[(int)m_curPage];

        Transform list = node.Find("List");
        // The action button and spirit node are shown only when the player's level meets the
        // product's requirement.
        bool showBtn = m_selectInfo.level <= Singleton<LifeSkillManager>.Instance.GetSkillLevel(m_curPage);
        string btnName = "Go";
        // Crafting pages use a Make button and rebuild their material rows. The other pages use
        // Go.
        if (m_curPage == LifeSkillType.Cooking || m_curPage == LifeSkillType.Making)
        {
            btnName = "Make";

            PanelTool.HideAllChild(list);
        }

        node.Find(btnName).gameObject.SetActive(showBtn);
        m_spiritNode.SetActive(showBtn);

        int[][] ary = m_selectInfo.stuff;
        // With no list or no material entries it returns early, and m_maxNum keeps its previous
        // value.
        if (list == null || ary == null)
        {
            return;
        }

        // Starts at int.MaxValue and is lowered by each material row. For example, 7 in the bag
        // with 2 needed gives 3, and 50 spirit at a cost of 10 gives 5, so the result is 3.
        int canMakingNum = int.MaxValue;
        int[] param = null;

        CloneItemsForList(list, m_selectInfo.stuff.Length, (child, index) =>
        {
            param = ary[index];
            if (m_curPage == LifeSkillType.Making)
            {
                // On the making page, entries with fewer than two values are hidden and do not
                // limit the quantity.
                if (param == null || param.Length < 2)
                {
                    child.gameObject.SetActive(false);
                    return;
                }
            }

            Cfgitem itemData = Cfgitem.GetFromDict(param[0]);
            // An entry with exactly two values and no item config is hidden and does not limit the
            // quantity.
            if (itemData == null && param.Length == 2)
            {
                child.gameObject.SetActive(false);
                return;
            }

            child.gameObject.SetActive(true);

            //设置材料
            UISprite icon = child.Find("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());
            AddTipsData(icon.gameObject, itemData.id);

            UISprite iconBg = child.Find("BG").GetComponent<UISprite>();
            UIResourPath.SetQualityBgGrid(iconBg, itemData.quality);

            UILabel label = child.Find("Num").GetComponent<UILabel>();
            int count = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(itemData.id);
            // Shows count in the bag over the amount needed per make.
            label.text = count + "/" + m_selectInfo.stuff[index][1];

            // For each row, the quantity is limited by whole batches of this material and by whole
            // spirit costs.
            canMakingNum = UnityEngine.Mathf.Min(canMakingNum, count / m_selectInfo.stuff[index][1], m_curSpiritValue / m_curSpiritCost);

            node.Find(btnName).gameObject.SetActive(showBtn);
            m_spiritNode.SetActive(showBtn);
        }, true);

        m_maxNum = canMakingNum;
    }

    private void SetMakingPage()
    {
        // The quantity page always opens at 1.
        m_curNum = 1;
        m_makingNum.value = m_curNum.ToString();

        int[] getNum = m_selectInfo.get_num;
        // A group size note is added only when get_num[0] is above 1.
        m_makingDesc.text = string.Format(TextManager.GetText_S(Locale.TextDef.lifeskill_mix), "[" + m_selectInfo.name + "]") + (getNum[0] > 1 ? "(" + string.Format(TextManager.GetText_S(Locale.TextDef.cook_group_num), getNum[0]) + ")" : "");
    }

    private void SetMakingResultPage(GS2U_GiveRewardAck msg)
    {
        // Fills the result page from state the manager holds after a reward: gained experience and
        // whether the level went up.
        UILabel label = m_subPageMakingResult.Find("Title").GetComponent<UILabel>();
        label.text = Singleton<LifeSkillManager>.Instance.GetSkillTypeString(m_curPage);

        label = m_subPageMakingResult.Find("Level").GetComponent<UILabel>();
        label.text = Singleton<LifeSkillManager>.Instance.GetSkillLevel(m_curPage).ToString();

        label = m_subPageMakingResult.Find("Exp/Value").GetComponent<UILabel>();
        label.text = "Exp+ " + Singleton<LifeSkillManager>.Instance.addExp;

        UIProgressBar progress = m_subPageMakingResult.Find("Exp").GetComponent<UIProgressBar>();
        // The result bar copies the main experience bar, which SetNormalInfo last set.
        progress.value = m_expBar.value;

        m_subPageMakingResult.Find("LevelUp").gameObject.SetActive(Singleton<LifeSkillManager>.Instance.isLevelUp);

        label = m_subPageMakingResult.Find("Result").GetComponent<UILabel>();
        label.text = Singleton<LifeSkillManager>.Instance.GetSkillTypeString(m_curPage);

        Cfgitem itemData;
        // Only the first reward entry is shown. With no entries, a system prompt is shown instead
        // of the item.
        if (msg.m_infos != null)
        {
            //设置结果材料
            itemData = Cfgitem.GetFromDict(msg.m_infos[0].m_itemID);
            label = m_subPageMakingResult.Find("Name").GetComponent<UILabel>();
            label.text = itemData.name;
            UISprite icon = m_subPageMakingResult.Find("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());
            AddTipsData(icon.gameObject, itemData.id);
            label = m_subPageMakingResult.Find("Num").GetComponent<UILabel>();
            label.text = "x" + msg.m_infos[0].m_itemNum;
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.common_PetBattle_Loose), null, null, 0, MsgPriority.Low, true);
        }
    }

    private void SetRedPoint()
    {
        // Red points reflect whether the manager reports that cooking or making can currently
        // produce output.
        m_cookRedPoint.SetActive(Singleton<LifeSkillManager>.Instance.CheckCanOutput(LifeSkillType.Cooking));
        m_makeRedPoint.SetActive(Singleton<LifeSkillManager>.Instance.CheckCanOutput(LifeSkillType.Making));
    }

    // 普通物品获得回调
    private void OnGiveReword(GS2U_GiveRewardAck msg)
    {
        // Events can arrive before the UI is cached, and they are ignored until then.
        if (!hasLoaded)
        {
            return;
        }

        if ((int)m_curPage == msg.m_type)
        {
            // The result page opens only for a crafting reward that matches the current page.
            // Product info is refreshed first so that material counts are current.
            if (m_curPage == LifeSkillType.Cooking || m_curPage == LifeSkillType.Making)
            {
                m_subPageMakingResult.gameObject.SetActive(true);

                SetPageInfo();
                SetMakingResultPage(msg);
            }
        }

        // Every reward, whatever its type, ends the wait and hides the overlay.
        m_makingLoading.SetActive(false);
        m_waitingMsg = false;

        SetRedPoint();
    }

    // 等级信息
    private void OnUpdateSkillInfo(GS2U_UpdateLifeSkill msg)
    {
        if (!hasLoaded)
        {
            return;
        }

        // Level and experience are refreshed only when the update is for the page being shown.
        if ((int)m_curPage == msg.m_info.m_type)
        {
            SetNormalInfo();
        }
    }

    private void OnUpdateUseingCount(LifeSkillType type)
    {
        if (!hasLoaded)
        {
            return;
        }

        // Counts are refreshed only for the page being shown.
        if (m_curPage == type)
        {
            SetCount();
        }
    }

    private void LoadModel()
    {
        // The preview is built only when a local player exists. Any earlier model is destroyed
        // first so that only one exists.
        PelnoTra.LocalPlayer player = PelnoTra.LPersistentData.localPlayer;
        if (player != null)
        {
            if (m_playerModel != null)
            {
                m_playerModel.Destroy();
                m_playerModel = null;
            }

            string normalAnim = null;

            string weaponPath1 = null;
            string weaponPath2 = null;

            // Cooking plays the cooking animation with a tool in each hand. Every other page plays
            // make with a hammer in the right hand and nothing in the left.
            if (m_curPage == LifeSkillType.Cooking)
            {
                normalAnim = "cooking";

                weaponPath1 = m_toolModelRoot + "w_chanzi";
                weaponPath2 = m_toolModelRoot + "w_guo";
            }
            else
            {
                normalAnim = "make";

                weaponPath2 = m_toolModelRoot + "w_chuizi";
            }

            // The preview copies the player's race, sex, career, head, equipment, breastplate and
            // wing level, and is drawn on the UI role layer.
            m_playerModel = new PlayerSkinUI(player.GetProp_Race(), player.GetProp_Sex(), (int)player.GetProp_Career(),
                player.GetProp_BaseHead(), player.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin),
                player.props.GetBaseProp<int>(RolebaseAttribute.Breastplate), player.props.GetBaseProp<int>(RolebaseAttribute.WingLevel),
                LayerUtils.UIRole, normalAnim);

            m_playerModel.normalAnim = normalAnim;

            // Fashion is applied, the model is parented under m_model turned 180 degrees, and then
            // the hand tools are attached.
            m_playerModel.SetFashion(player.GetProp_FashionList());
            m_playerModel.SetModelParent(m_model, m_model, new Vector3(0, 180, 0), 450);

            m_playerModel.skin.SetSkinPath(SkinComponentsType.RightHand, weaponPath2);
            m_playerModel.skin.SetSkinPath(SkinComponentsType.LeftHand, weaponPath1);
        }
    }

    /// <summary>
    /// 点击母项
    /// </summary>
    private void OnClick_MainItem(GameObject go)
    {
        // Clicking the open main item again collapses it. Clicking another one moves the highlight
        // to that item.
        bool toggle = false;
        if (m_selectMainItem != null)
        {
            m_selectMainItem.transform.Find("Select").gameObject.SetActive(false);
        }
        if (m_selectMainItem == go)
        {
            toggle = true;
            m_selectMainItem = null;
        }
        else
        {
            m_selectMainItem = go;
            m_selectMainItem.transform.Find("Select").gameObject.SetActive(true);
        }

        GameObject selected = null;
        GameObject item;
        bool show = false;
        Cfglifeskill_info info;
        // One pass over the flat list. Products after the clicked main item are shown until the
        // next main item, and all others are hidden. For [M1, S1a, S1b, M2, S2a], clicking M2
        // hides S1a and S1b and shows S2a.
        for (int i = 0; i < m_subList.childCount; i++)
        {
            item = m_subList.GetChild(i).gameObject;
            info = UIEventListener.Get(item).parameter as Cfglifeskill_info;
            if (info != null)
            {
                // When collapsing, every product entry is hidden, whatever show says.
                item.SetActive(toggle ? false : show);
                if (show && selected == null)
                {
                    // The first product shown under the clicked group becomes the default
                    // selection.
                    selected = item;
                }
            }
            else
            {
                if (item == go)
                {
                    show = true;
                }
                else if (show)
                {
                    show = false;
                }
            }
        }

        // A product is auto-selected only when a group was expanded and it has at least one shown
        // product.
        if (m_selectMainItem != null && selected != null)
        {
            selected.GetComponent<UIToggle>().value = true;
            OnClick_SubItem(selected);
        }
        ResetGridOrScrollView(m_subList);
    }

    private void OnClick_SubItem(GameObject go)
    {
        Cfglifeskill_info info = UIEventListener.Get(go).parameter as Cfglifeskill_info;
        // Main items carry an int parameter and are ignored here.
        if (info == null)
        {
            return;
        }

        m_selectInfo = info;

        // The selected product's spirit cost feeds the spirit checks and the quantity limit.
        m_curSpiritCost = m_selectInfo.energy_cost;
        m_spiritCost.text = m_curSpiritCost.ToString();

        SetPageInfo();
    }

    private void OnClick_Buy(UnityEngine.GameObject go)
    {
        LifeSkillBuyPanel.Open(m_curPage);
    }

    private void OnClick_ShowTips(GameObject go)
    {
        int itemID = (int)UIEventListener.Get(go).parameter;
        // An item id of 0 shows no tips.
        if (itemID != 0)
        {
            Singleton<BaseTips>.Instance.TipsPanelShow(itemID, go);
        }
    }

    /// <summary>
    /// Picks a random target for fishing and mining trips.
    /// </summary>
    private System.Random m_rand = new System.Random();

    //钓鱼/采矿 / 狩猎
    private void OnClick_Go(UnityEngine.GameObject go)
    {
        PelnoTra.LocalPlayer player = PelnoTra.LPersistentData.localPlayer;
        // When the local player's state machine reports state id 32, a prompt is shown and nothing
        // else happens.
        if (player != null && player.fsm.GetCurrentState().GetId() == 32u)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(TextDef.lifeskill_ing), null, null, 0, MsgPriority.Low, true);
            return;
        }
        // Too little spirit for the selected product opens the spirit purchase panel instead.
        if (m_curSpiritValue < m_curSpiritCost)
        {
            LifeSkillBuySpiritPanel.Open(false);
            return;
        }

        if (m_curPage == LifeSkillType.Fishing || m_curPage == LifeSkillType.Mining)
        {
            if (Singleton<LifeSkillManager>.Instance.GetCount(m_curPage) > 0)
            {
                // Picks a random entry from target and moves toward that NPC. The panel closes
                // once the move is issued.
                int index = m_rand.Next(0, m_selectInfo.target.Length);

                Singleton<Daily.DailyManager>.Instance.MoveToNpcById(m_selectInfo.target[index]);
                Close();
            }
            else
            {
                // With no count left, a dialog is shown whose buy button opens the purchase panel
                // for this page.
                ButtonInformation buyBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();

                string text = TextManager.GetText_S((m_curPage == LifeSkillType.Fishing ? TextDef.lifeskill_no_enough_1 : TextDef.lifeskill_no_enough_2));
                buyBtn.buttonName = Locale.TextManager.GetText_S(TextDef.fashion_buy);
                buyBtn.buttonFunc = () =>
                {
                    LifeSkillBuyPanel.Open(m_curPage);
                };
                cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, buyBtn, cancelBtn, 0, MsgPriority.Low, true);
            }
        }
        else if (m_curPage == LifeSkillType.Hunting)
        {
            if (Singleton<LifeSkillManager>.Instance.GetCount(m_curPage) > 0)
            {
                TaskSys.Task task;
                // If a hunting task exists and its ID matches get_way[1], that task is executed,
                // and the panel closes only if execution succeeds.
                if (Singleton<TaskManager>.Instance.hasHuntingTask(out task))
                {
                    if (task.ID == m_selectInfo.get_way[1])
                    {
                        if (Singleton<TaskManager>.Instance.ExecuteTask(m_selectInfo.get_way[1]))
                        {
                            Close();
                            return;
                        }
                    }
                    else
                    {
                        // If a different hunting task exists, the player must confirm giving it up
                        // before GoHunting runs.
                        ButtonInformation confirmBtn = new ButtonInformation();
                        confirmBtn.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                        confirmBtn.buttonFunc = () =>
                        {
                            task.GiveUp();
                            GoHunting();
                        };
                        ButtonInformation cancelBtn = new ButtonInformation();
                        cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();

                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.hunt_acceptother), confirmBtn, cancelBtn, 0, MsgPriority.Low, true);
                        return;
                    }
                }
                else
                {
                    GoHunting();
                }
            }
            else
            {
                ButtonInformation buyBtn = new ButtonInformation();
                ButtonInformation cancelBtn = new ButtonInformation();

                string text = TextManager.GetText_S(TextDef.lifeskill_no_enough_3);
                buyBtn.buttonName = Locale.TextManager.GetText_S(TextDef.fashion_buy);
                buyBtn.buttonFunc = () =>
                {
                    LifeSkillBuyPanel.Open(m_curPage);
                };
                cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, buyBtn, cancelBtn, 0, MsgPriority.Low, true);
            }
        }
    }

    private void GoHunting()
    {
        // Sends one hunting use for the selected pool and closes on success. On failure it opens
        // the purchase panel if buys remain, or shows a prompt.
        if (Singleton<LifeSkillManager>.Instance.UseLifeSkill(LifeSkillType.Hunting, 0, m_selectInfo.poolid, 1))
        {
            Close();
        }
        else
        {
            if (Singleton<LifeSkillManager>.Instance.GetLastBuyTimes(m_curPage) > 0)
            {
                LifeSkillBuyPanel.Open(m_curPage);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_15), null, null, 0, MsgPriority.Low, true);
            }
        }
    }

    /// <summary>
    /// 烹饪
    /// </summary>
    private void OnClick_Make(GameObject go)
    {
        // Spirit is checked before materials. The quantity page opens only when at least one can
        // be made.
        if (m_curSpiritValue < m_curSpiritCost)
        {
            LifeSkillBuySpiritPanel.Open(false);
            return;
        }

        if (m_maxNum > 0)
        {
            m_subPageMaking.gameObject.SetActive(true);
            SetMakingPage();
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.prompt_materialNotEnough), null, null, 0, MsgPriority.Low, true);
        }
    }

    private void OnClick_CloseMakingPage(GameObject go)
    {
        m_subPageMaking.gameObject.SetActive(false);
    }

    private void OnPress_SubNum(GameObject go, bool isPress)
    {
        // A press starts timing from 0 in the subtract direction. Release clears the direction.
        if (isPress)
        {
            m_numState = -1;
            m_pressTime = 0f;
        }
        else
        {
            m_numState = 0;
        }
    }

    private void OnPress_AddNum(GameObject go, bool isPress)
    {
        if (isPress)
        {
            m_numState = 1;
            m_pressTime = 0f;
        }
        else
        {
            m_numState = 0;
        }
    }

    private void OnClick_SubNum(GameObject go)
    {
        //最少1个
        m_curNum = UnityEngine.Mathf.Max(1, --m_curNum);
        m_makingNum.value = m_curNum.ToString();
    }

    private void OnClick_AddNum(GameObject go)
    {
        //最多能合成的数量
        m_curNum = UnityEngine.Mathf.Min(m_maxNum, ++m_curNum);
        m_makingNum.value = m_curNum.ToString();
    }

    private void OnClick_MaxNum(GameObject go)
    {
        m_curNum = m_maxNum;
        m_makingNum.value = m_curNum.ToString();
    }

    private void OnInputChanged()
    {
        int inputNum;
        // Text that cannot be parsed gives 0, which is raised to 1. For example, with a maximum of
        // 5, typing 12 gives 5.
        int.TryParse(m_makingNum.value, out inputNum);
        m_curNum = UnityEngine.Mathf.Min(m_maxNum, UnityEngine.Mathf.Max(1, inputNum));
        m_makingNum.value = m_curNum.ToString();
    }

    private void OnClick_SureMake(GameObject go)
    {
        // Starts the timed flow only. The server request is sent by OnUpdate when the bar fills.
        m_makingLoading.SetActive(true);
        m_begingMaking = true;
        m_makingProgress.value = 0f;
        m_makingTime = 0f;
        // The bar length comes from the manager's CD for the current page and is read again on
        // each start.
        m_makingCD = Singleton<LifeSkillManager>.Instance.GetSkillCD(m_curPage);

        //播放制作动画
        LoadModel();

        m_subPageMaking.gameObject.SetActive(false);
    }

    private void OnClick_CancelMake(GameObject go)
    {
        // Cancelling before the bar fills means UseLifeSkill is never sent.
        m_makingLoading.SetActive(false);
        m_begingMaking = false;
    }

    private void OnClick_CloseMakingResultPage(GameObject go)
    {
        m_subPageMakingResult.gameObject.SetActive(false);
    }

    private void OnClick_ShowDailyExpHelpInfo(GameObject go)
    {
        m_helpText.gameObject.SetActive(true);
    }

    private void OnClick_HideDailyExpHelpInfo(GameObject go)
    {
        m_helpText.gameObject.SetActive(false);
    }

    private void OnClick_AddSpirit(GameObject go)
    {
        LifeSkillBuySpiritPanel.Open(true);
    }

    private void OnClick_ShowTime(UnityEngine.GameObject go)
    {
        LifeSkillSpiritTimePanel.Open();
    }

    /// <summary>
    /// 改变自动狩猎设置
    /// </summary>
    private void OnClick_ChangeAutoHuntState(GameObject go)
    {
        // Takes the toggle's value after the click and marks it to be saved when the panel is
        // destroyed.
        m_autoHunt = go.GetComponent<UIToggle>().value;
        m_needSaveAutoHunt = true;
    }
}
