/*
 * Runs the wing upgrade screen. It shows a ring of twelve slots per stage, an experience bar, and
 * the rewards for the current level. Players feed chosen items to the wing, which sends rise
 * requests to the server, and they can preview and dress the wing models unlocked so far. OnStart
 * wires the widgets and calls InitData. InitData reads the wing, dress and score properties,
 * rebuilds the ring, the model list and the level display, and UpdateLevel refreshes everything
 * else for a new level. Shared fields tie the parts together: the selected item id, the shown and
 * dressed model levels, and the cached ring sprites. OnUpdate runs both the connecting-line fill
 * animation and the timed automatic item use.
 */
using System.Collections.Generic;
using Common;
using Common.CommonHelper;
using UnityEngine;
using Game;
using Network;
using Network.Messages;
using Goods;
using PelnoTra;
using System;
using Locale;
using Res;
using UICommon;
using SceneWidget;
using UniScene;
using UniScene.VFX;
using Database;
using Object = UnityEngine.Object;

/// <summary>
/// 翅膀界面
/// </summary>
public class WingPanel : UIScene
{
    #region 静态参数
    /// <summary>
    /// Clip played in a loop on a freshly loaded wing model, and only when the model's Animation
    /// component has a clip by this name.
    /// </summary>
    private const string m_wingModelAniName = "idle";
    /// <summary>
    /// Slots per ring and levels per stage: GetDisLevel maps a level to a slot from 1 to 12, and
    /// CheckEquipWing computes the stage as (level - 1) / 12 + 1, so level 13 starts stage 2.
    /// </summary>
    public const int m_ringLevelMax = 12;
    /// <summary>
    /// Length in seconds of the connecting-line fill animation that UpdateConnecting starts and
    /// OnUpdate advances.
    /// </summary>
    private const float m_fillConnectingTime = 0.5f;
    /// <summary>
    /// Sentinel for the countdown field meaning no connecting animation is running; OnUpdate
    /// compares against it exactly, so the value must stay distinct from any real countdown value.
    /// </summary>
    private const float m_fillConnectingUnAbleTime = -100f;
    /// <summary>
    /// Formatted with a slot index and a child name, for example slot 3 and "icon" give
    /// "level3_slot/icon".
    /// </summary>
    private const string slotStr = "level{0}_slot/{1}";
    /// <summary>
    /// Formatted with a slot index and a child name, for example slot 3 and "exp_slot" give
    /// "exp_slot3/exp_slot" for the line leading to that slot.
    /// </summary>
    private const string connctingStr = "exp_slot{0}/{1}";
    private const string slotPath = "level_exp";
    private const string iconPath = "icon";
    private const string expPath = "exp_slot";
    /// <summary>
    /// Prefab paths loaded synchronously through ResManager and instantiated each time a row, skill
    /// entry or popup is built.
    /// </summary>
    private const string propPath = "UI/Panel/wing/PropItem";
    private const string skillPath = "UI/Panel/wing/SkillItem";
    private const string itemSelectPanelPath = "UI/Panel/wing/ItemSelectPanel";
    private const string moreSkillPanelPath = "UI/Panel/wing/SeeMoreSkillPanel";
    private const string startSignPath = "xingzuo{0}";
    /// <summary>
    /// A non-positive id marks a currency instead of an item: CheckItem negates it, so -2 becomes
    /// wealth type 2, and UpdateMoney passes it to the cost label.
    /// </summary>
    private const int wealthType = -2;
    private const int needItemNum = 1;
    private const int skillNowWidth = 217;
    private const int skillShowWidth = 273;
    /// <summary>
    /// Shared duration for the experience-change tween and for the press-use countdown in
    /// UpdatePressUse.
    /// </summary>
    private const float m_pressUseIntervalConst = 0.3f;

    //翅膀模型特效
    private List<uint> m_levelEffectIds = new List<uint>();
    //无蓄力自动升级三个按钮
    private Transform[] m_batchOp = new Transform[3];

    /// <summary>
    /// Ring slot shown by the last UpdateLevel call, written at its end; PlayVFX reads it to find
    /// the slot the fountain effect attaches to. It starts at -1 before any update.
    /// </summary>
    private int m_preLevel = -1;

    #endregion

    #region 成员变量
    //左
    private Transform m_wingRing;
    private UILabel m_nowDetailedExp;
    private UIProgressBar m_nowDetailedExpProgress;
    private UISprite m_levelNowIcon;
    private UISprite m_levelNextIcon;
    /// <summary>
    /// Counts down from the fill duration toward zero while a connecting line animates, and holds
    /// the sentinel otherwise.
    /// </summary>
    private float m_fillConnectingTimeMark = m_fillConnectingUnAbleTime;
    /// <summary>
    /// World position for the wing model, converted by WingPos from the UI anchor into the 3D
    /// camera space.
    /// </summary>
    private Vector3 m_wingModelPos = Vector3.zero;
    private Vector3 m_wingModelAngles = new Vector3(-0f, 0f, -0f);

    //右
    private UILabel m_levelUpMoney;
    private UILabel m_expChange;
    /// <summary>
    /// Offset and scale the floating experience label tweens to, from zero and from unit scale
    /// respectively.
    /// </summary>
    private Vector3 m_expChangeToPos = new Vector3(0f,60f,0);
    private Vector3 m_expChangeToScale = new Vector3(2.5f, 2.5f, 2.5f);
    private Transform m_right;
    private UILabel m_powerLabel;
    private Transform m_addItemPoint;

    /// <summary>
    /// Layout for the skill and property rows: each row is placed one step below the previous, so
    /// skill row 2 sits at y = 0 - 200 and property row 2 at y = -26 - 90 = -116.
    /// </summary>
    private Vector3 m_skillInitPos = new Vector3(0f, 0f, 0f);
    private Vector3 m_skillDisPos = new Vector3(0f,100f,0f);
    private Vector3 m_propInitPos = new Vector3(0f, -26f, 0f);
    private Vector3 m_propDisPos = new Vector3(0f,45f,0f);
    private Vector3 m_moreSkillPanelPos = new Vector3(0f, 0f, 0f);
    private Vector3 m_moreSkillInitPos = new Vector3(-141f, 95f, 0f);

    /// <summary>
    /// True until the first CheckEquipWing call. Until then InitData picks the shown model level
    /// from the dressed one, and CheckEquipWing only records the stage.
    /// </summary>
    private bool isFirstOpenPanel = true;
    //飞翅膀元素
    private UISprite m_fillLevelSprite;
    /// <summary>
    /// Connecting-line sprite that OnUpdate animates. UpdateConnecting and UpdateLevel's ring
    /// refresh move it between slots.
    /// </summary>
    private UISprite m_connectingSprite;
    private Transform m_skillPanelPoint;
    private Transform m_skillList;
    private Transform m_propList;
    private Transform m_itemList;

    private Transform m_itemSelect;
    //翅膀模型 
    private Transform m_wingModel;
    //点击飞翅膀按钮时就有的模型
    private Transform m_wingModelPoint;

    //飞翅膀VFX
    public Transform m_iconVFX;
    
    //翅膀模型的资源映射 
    private int m_wingModelIndex;
    //是否升级满级
    private bool m_isMax = false;
    //私有变量
    //选中物品的Id 
    private int m_selectItemId = 0;
    /// <summary>
    /// Item currently highlighted by OnSelectState. It is cleared when the selection popup closes,
    /// because that item is destroyed with the popup.
    /// </summary>
    private GameObject m_selectItemGo;
    private Transform m_itemsBG;
    //用来长按监测
    private bool m_isPressToUse;
    /// <summary>
    /// Countdown for press-to-use, reset to the press interval each time it runs out.
    /// </summary>
    private float m_pressUseIntervalMark;

    private BindVFXContainer m_vfxCont;


    /// <summary>
    /// Handle of the single glow effect on the current ring slot, where 0 means none. PlayLevelVFX
    /// unloads it before playing a new one, and OnPreDestroy unloads it on teardown.
    /// </summary>
    private uint m_curVfxID = 0;

    private UILabel m_openText;
    private GameObject m_dressButton;
    private GameObject m_hideButtonUp;
    private GameObject m_hideButtonDown;
    private Transform m_showList;
    /// <summary>
    /// One int array per wing model for the player's race. Element 1 is the icon id and element 2
    /// is the wing level that model needs. Row i belongs to show level i + 1, so every lookup uses
    /// m_curShowLevel - 1.
    /// </summary>
    private List<int[]> m_showModels;
    //玩家实际翅膀等级
    private int m_wingLevel;
    //玩家穿戴的翅膀等级
    private int m_curDressLevel;
    //玩家正在查看的翅膀等级
    private int m_curShowLevel;

    //自动加经验
    private Transform m_autoBtn;
    /// <summary>
    /// Auto mode: OnUpdate adds m_updateTime each frame and tries one item use whenever it reaches
    /// m_autoInterval.
    /// </summary>
    private bool m_isAuto;
    private float m_autoInterval;
    private float m_updateTime;

    /// <summary>
    /// Stage recorded at the previous CheckEquipWing call, used to detect when the player enters a
    /// new stage.
    /// </summary>
    private int preStage;

    /// <summary>
    /// Original icon tints, captured on the first ring fill and indexed 1 to 12 with index 0
    /// unused, so slots ahead of the current one can be restored to them.
    /// </summary>
    private Color[] m_ringIconColors;

    #endregion
    /// <summary>
    /// 界面打开后执行加载时间
    /// </summary>
    protected override void OnStart()
    {
        //获取组件
        Transform content = NGUITools.FindChild(rootTransform, "Anchor/Offset");
        // All later lookups are relative to these anchors, and most of them dereference the result
        // directly, so the prefab must contain every named child.
        Transform leftPoint = NGUITools.FindChild(content, "Left/Exp");
        m_wingModelPoint = NGUITools.FindChild(content, "Left/WingModel");
        m_nowDetailedExp = NGUITools.FindChildComponent<UILabel>(leftPoint, "ExpDislay/ExpDesc");

        m_nowDetailedExpProgress = NGUITools.FindChildComponent<UIProgressBar>(leftPoint, "ExpDislay/ExpProgress");
        m_expChange = NGUITools.FindChildComponent<UILabel>(leftPoint, "Level_next/DisPlay");
        m_levelNowIcon = NGUITools.FindChildComponent<UISprite>(leftPoint, "Level_now/Icon");
        m_levelNextIcon = NGUITools.FindChildComponent<UISprite>(leftPoint, "Level_next/Icon");


        m_wingRing = NGUITools.FindChild(content, "Left/WingRing");

        m_right = NGUITools.FindChild(content, "Right");
        m_skillPanelPoint = NGUITools.FindChild(m_right, "SkillPoint");
        m_skillList = NGUITools.FindChild(m_skillPanelPoint, "SkillList");
        m_propList = NGUITools.FindChild(m_right, "PropList/Panel");
        m_itemList = NGUITools.FindChild(m_right, "ItemAdd/ListPoint");
        m_itemSelect = NGUITools.FindChild(m_right, "ItemSelect");
        m_itemsBG = NGUITools.FindChild(m_right, "ItemAdd/BG");

        m_powerLabel = NGUITools.FindChildComponent<UILabel>(content, "Left/WingPower");

        m_levelUpMoney = NGUITools.FindChildComponent<UILabel>(m_right, "MoneyCost/Num");
        m_addItemPoint = NGUITools.FindChild(m_right, "ItemAdd/PanelPoint");

        m_openText = NGUITools.FindChild(content, "OpenText").GetComponent<UILabel>();
        m_dressButton = NGUITools.FindChild(content, "Dress").gameObject;
        m_hideButtonUp = NGUITools.FindChild(content, "Dress/Up").gameObject;
        m_hideButtonDown = NGUITools.FindChild(content, "Dress/Down").gameObject;

        m_autoBtn = NGUITools.FindChild(m_right, "ExpAdd/Auto");

        //穿戴翅膀按钮面板
        m_showList = content.Find("ShowList/List");

        //无蓄力自动升级按钮
        Transform point = NGUITools.FindChild(m_right, "ItemAdd/ListPoint1");
        // Up to three batch buttons named "0" to "2". A click on one selects the item in the same
        // row of the item list, and a missing child leaves its entry null, which later checks
        // skip.
        for (int i = 0; i < 3; i++)
        {
            Transform child = NGUITools.FindChild(point, i.ToString());
            if (child != null)
            {
                m_batchOp[i] = child;
                // Handlers are added with += here. The popup and item handlers later in the class
                // use =, which replaces any earlier handler.
                UIEventListener.Get(child.gameObject).onClick += OnClick_SelectItem;
            }
        }

        //注册事件
        UIEventListener.Get(NGUITools.FindChild(content, "Dress").gameObject).onClick += OnClick_Dress;

        UIEventListener.Get(NGUITools.FindChild(m_right, "ItemAdd/Button").gameObject).onClick += OnClick_AddItem;

        UIEventListener.Get(NGUITools.FindChild(m_right, "ExpAdd/1").gameObject).onClick += OnClick_AddExp;

        UIEventListener.Get(m_autoBtn.gameObject).onClick += OnClick_AutoAddExp;
        UIEventListener.Get(NGUITools.FindChild(m_right, "ExpAdd/Auto/Stop/Mask").gameObject).onClick += go =>{};

        UIEventListener.Get(NGUITools.FindChild(m_right, "SkillPoint/SeeMore").gameObject).onClick += OnClick_SeeMoreSkill;


        // Closing goes through UIManager, which leads to OnPreDestroy, where the camera, effects,
        // model and property subscription are released.
        UIEventListener.Get(NGUITools.FindChild(content, "Close_Button").gameObject).onClick += go =>
        {
            UIManager.Instance.CloseScene(this);
        };
        UIEventListener.Get(content.Find("ShowList/Up").gameObject).onClick += OnClick_ChangeShowWing;

        // The item list panel is the parent of the list point; this button shows it and a click on
        // its background hides it again.
        UIEventListener.Get(m_itemSelect.Find("ItemAdd").gameObject).onClick += go => {
            m_itemList.parent.gameObject.SetActive(true);
        };
        UIEventListener.Get(m_itemsBG.gameObject).onClick += go =>
        {
            m_itemList.parent.gameObject.SetActive(false);
        };
        //初始化数据
        InitData();

        // Loads the background texture asynchronously; the callback checks that the panel still
        // exists before using it.
        LoadTexture();

        //打开摄像头
        UIManager.Instance.OpenCamera(Common.CameraType.WingCamera);

        FillStr();

        // Updates the dress buttons when the local player's fashion flag changes. OnPreDestroy
        // removes this handler.
        Sig.property.slot_AttributeChange_int += OnDressWing;
    }

    private void FillStr()
    {
        // Sets the title text from the localized text table.
        Transform content = NGUITools.FindChild(rootTransform, "Anchor/Offset");
        NGUITools.FindChildComponent<UILabel>(content, "Background/Tittle").text = TextManager.GetText_S(TextDef.wingTitle);
    }

    protected override void OnPreDestroy()
    {
        // The managers may already be gone during teardown, so each release is guarded by a null
        // check on the instance.
        if (UIManager.Instance != null)
            UIManager.Instance.CloseCamera(Common.CameraType.WingCamera);

        //关闭翅膀点亮特效
        ClearLevelVFX();

        if (m_curVfxID != 0 && VFXManager.Instance != null)
            VFXManager.Instance.Unload(m_curVfxID);
        // Detached from the panel before being unloaded, so destroying the panel does not also
        // destroy the pooled model.
        if (m_wingModel != null)
        {
            m_wingModel.parent = null;
            GameAssetsLoader.Unload(ref m_wingModel);
        }

        Sig.property.slot_AttributeChange_int -= OnDressWing;

    }

    /// <summary>
    /// 获取显示等级
    /// </summary>
    private int GetDisLevel(int nowLevel)
    {
        // Maps a level to its ring slot. Level 15 gives 3, level 12 gives 0, which becomes 12, and
        // a final level (exp of -1) always shows slot 12, whatever the remainder.
        int disLevel = nowLevel % m_ringLevelMax;
        Cfgwing wing = Cfgwing.Get(nowLevel);
        if (disLevel == 0 || (wing != null && wing.exp == -1))
        {
            disLevel = m_ringLevelMax;
        }

        return disLevel;
    }

    private void LoadTexture()
    {
        string path = "Textures/UI/BG_Wings";
        // The Unity null check on this tells whether the panel was destroyed before the load
        // finished. If so, the texture is unloaded at once; otherwise it is assigned and
        // registered with the scene's dynamic texture list.
        TextureLoader.AsyncLoadTexture(path, (Object retObject) =>
        {
            Texture2D t2d = retObject as Texture2D;
            if (this)
            {
                UITexture BG = NGUITools.FindChildComponent<UITexture>(rootTransform, "Anchor/Offset/Background/Frame/Textbak");
                if (BG != null && t2d != null)
                {
                    BG.mainTexture = t2d;

                }
                AddDynaUsedTextures(t2d);
            }
            else
            {
                TextureLoader.UnloadTexture(ref t2d);
            }
            
        });
    }

    /// <summary>
    /// 查看翅膀属性列表
    /// </summary>
    private void OnClick_SeeMoreSkill(GameObject go)
    {
        // Each click creates a new popup under the skill point. A click on its Mask detaches and
        // destroys the popup root, which is the Mask's parent.
        GameObject moreSkillPanel = null;
        Object res = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(moreSkillPanelPath);
        if (res != null)
        {
            moreSkillPanel = Instantiate(res) as GameObject;
            Transform tran = moreSkillPanel.transform;
            tran.parent = m_skillPanelPoint;
            tran.localPosition = m_moreSkillPanelPos;
            tran.localScale = Vector3.one;

            //点击空白处关闭面板
            UIEventListener.Get(NGUITools.FindChild(tran, "Mask").gameObject).onClick = btn =>
            {
                Transform panelRoot = btn.transform.parent;
                panelRoot.parent = null;
                Destroy(panelRoot.gameObject);
            };

            //填充属性列表
            InitMoreSkillList(NGUITools.FindChild(tran, "Panel"));
        }
    }

    /// <summary>
    /// 初始化属性列表
    /// </summary>
    private void InitMoreSkillList(Transform parent)
    {
        // Gathers every positive skill id from all wing levels, keeping first-seen order and
        // dropping duplicates, and builds one entry per id.
        int skillId = 0;
        List<int> skillIds = new List<int>();
        foreach (var wing in Cfgwing.GetAll())
        {
            for (int i = 0; wing != null && i < wing.wing_skillID.Length; i++)
            {
                skillId = wing.wing_skillID[i];
                if (skillId > 0 && !skillIds.Contains(skillId))
                {
                    skillIds.Add(skillId);
                }
            }
        }
        for (int i = 0; i < skillIds.Count; i++)
        {
            skillId = skillIds[i];
            GameObject skillItem = null;
            Object res = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(skillPath);
            if (res != null)
            {
                skillItem = Instantiate(res) as GameObject;
                Transform tran = skillItem.transform;
                tran.parent = parent;
                // Entries stack downward 100 units apart from the start point, so the third entry
                // (i = 2) lands at (-141, -105).
                tran.localPosition = m_moreSkillInitPos - m_skillDisPos * i;
                tran.localScale = Vector3.one;

                UILabel label = NGUITools.FindChildComponent<UILabel>(tran, "Desc");
                // Description label widened for the popup layout before InitSkillItem fills it.
                label.width = skillShowWidth;

                InitSkillItem(skillItem, skillId);
            }
        }
    }

    /// <summary>
    /// 打开往翅膀中添加物品的面板
    /// </summary>
    private void OnClick_AddItem(GameObject go)
    {
        // The popup is placed at a fixed spot under the right column. It lists every item usable
        // at the current level, because a null existing-id list makes InitItemList add all of
        // them.
        GameObject selectPanel = null;
        Object res = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(itemSelectPanelPath);
        if (res != null)
        {
            selectPanel = Instantiate(res) as GameObject;
            Transform tran = selectPanel.transform;
            tran.parent = m_right;
            tran.localPosition = new Vector3(277, -228, 0);

            tran.localScale = Vector3.one;

            //点击空白处或者取消或者添加丹落之后选中面板关闭
            UIEventListener.Get(NGUITools.FindChild(tran, "Bg").gameObject).onClick = OnClick_CloseSelectPanel;
            // Both the Bg and Button close handlers destroy go.transform.parent, so both must be
            // direct children of the popup root.
            UIEventListener.Get(NGUITools.FindChild(tran, "Button").gameObject).onClick = OnClick_CloseSelectPanel;

            //填充物品列表
            InitItemList(NGUITools.FindChild(tran, "Panel").gameObject, null);
        }
    }

    /// <summary>
    /// 关闭物品选中面板
    /// </summary>
    private void OnClick_CloseSelectPanel(GameObject go)
    {
        // The highlighted item belongs to the popup being destroyed, so the reference is dropped
        // first. The slot display is then rebuilt for the current selection.
        m_selectItemGo = null;
        Destroy(go.transform.parent.gameObject);
        SetSelectedItemToShow();
    }

    private void SetSelectedItemToShow()
    {
        // Removes the old display in reverse, detaching each child first so it leaves the
        // hierarchy at once, then builds one item for m_selectItemId with its bag count.
        if (m_addItemPoint.childCount > 0)
        {
            for (int i = m_addItemPoint.childCount - 1; i >= 0; i--)
            {
                Transform trans = m_addItemPoint.GetChild(i);
                trans.parent = null;
                Destroy(trans.gameObject);
            }
        }
        uint countInBag = (uint)BackpackInfoManager.Instance.GetItemCountInBag(m_selectItemId);
        GameObject selectedItem = ItemSet.SetItem(m_addItemPoint.gameObject, m_selectItemId, countInBag, false, false);
        if (selectedItem != null)
        {
            // A 100x100 collider makes the icon clickable, and the drag component forwards drags
            // to the scroll view. A click reopens the selection popup.
            selectedItem.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
            UnityUtils.RequireComponent<UIDragScrollView>(selectedItem);

            selectedItem.transform.localPosition = Vector3.zero;
            selectedItem.name = m_selectItemId.ToString();

            VisualWhenItemZeroOrOne(countInBag, selectedItem.transform);

            UIEventListener.Get(selectedItem).onClick = OnClick_AddItem;
        }
    }

    /// <summary>
    /// 更新材料数量
    /// </summary>
    public void UpdateSelectItemNum()
    {
        // Refreshes the bag count on every usable-item row. Each row's Item child carries its item
        // id in the data holder set by InitItemList.
        if (m_itemList.childCount > 0)
        {
            for (int i = 0; i < m_itemList.childCount; ++i)
            {
                Transform tran = m_itemList.GetChild(i);
                Transform item = NGUITools.FindChild(tran, "Item");
                int itemId = (int)Common.UICustomDataHolder.Get(item.gameObject).data;
                uint countInBag = (uint)BackpackInfoManager.Instance.GetItemCountInBag(itemId);

                VisualWhenItemZeroOrOne(countInBag, tran);

                NGUITools.FindChildComponent<UILabel>(tran, "Item/Num").text = countInBag.ToString();

                //添加到批量操作里面
                if (i < m_batchOp.Length && m_batchOp[i] != null)
                {
                    Cfgitem itemInfo = Cfgitem.Get(itemId);
                }
                // The selected item also has a copy under the ItemSelect point, built by
                // SelectItemToAddExp as its first child, so that copy's count is refreshed too.
                if (itemId == m_selectItemId)
                {
                    tran = m_itemSelect.Find("Point").GetChild(0);

                    item = NGUITools.FindChild(tran, "Item");

                    countInBag = (uint)BackpackInfoManager.Instance.GetItemCountInBag(itemId);

                    VisualWhenItemZeroOrOne(countInBag, tran);

                    NGUITools.FindChildComponent<UILabel>(tran, "Item/Num").text = countInBag.ToString();


                    Cfgitem itemInfo = Cfgitem.Get(itemId);
                    Cfgwing wing = Cfgwing.Get(m_wingLevel);
                }
            }
        }
    }

    /// <summary>
    /// 初始化选择道具道具
    /// </summary>
    private void InitItemList(GameObject parent, List<int> existItemIdList)
    {

        // Set when at least one new row is built, so rows are repositioned only when something was
        // added.
        bool isChange = false;

        // Reads the level from WingPanelLogic rather than from the stored wing level, so the
        // usable items follow that logic object's current level.
        int wingLevel = WingPanelLogic.Instance.nowLevel;
        //统计批量使用的经验
        int batchExp = 0;

        Cfgwing wing = Cfgwing.Get(wingLevel);
        //添加可使用的物品列表
        if (wing != null && wing.use_itemID != null)
        {
            // Declared outside the loop, so every press handler below captures this one variable;
            // each handler reloads the id from the data holder before using it.
            int itemId = 0;

            for (int i = 0; i < wing.use_itemID.Length; i++)
            {
                itemId = wing.use_itemID[i];
                if (itemId > 0)
                {
                    // A null list means build every usable item; otherwise ids already shown in
                    // the list are skipped, so only newly usable items get rows.
                    if (existItemIdList == null || !existItemIdList.Contains(itemId))
                    {
                        isChange = true;

                        GameObject itemBG = ItemSet.SetItemBg(parent.gameObject, -1, 0, 0, 0, null);
                        itemBG.name = itemId.ToString();
                        //获取持有数量 
                        uint itemNum = (uint)BackpackInfoManager.Instance.GetItemCountInBag(itemId);

                        //统计批量使用的经验
                        if (i < m_batchOp.Length && m_batchOp[i] != null)
                        {
                            Cfgitem itemInfo = Cfgitem.Get(itemId);
                            m_batchOp[i].Find("Label").GetComponent<UILabel>().text = itemInfo.name;
                            batchExp += itemInfo.useParam1 * (int)itemNum;
                        }

                        GameObject itemObject = ItemSet.SetItem(itemBG, itemId, itemNum, false, false);
                        if (itemObject != null)
                        {
                            itemObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
                            UnityUtils.RequireComponent<UIDragScrollView>(itemObject);
                            itemObject.name = "Item";

                            // The item id is stored on the object so click handlers, the batch
                            // buttons and the count refresh can read it back.
                            Common.UICustomDataHolder.Get(itemObject).data = itemId;

                            //选中物品状态
                            if (m_selectItemId == itemId)
                            {
                                OnSelectState(itemObject);
                            }

                            VisualWhenItemZeroOrOne(itemNum, itemObject.transform);

                            // Pressing shows the item tip, highlights the item and hides the
                            // prompt. Releasing only clears the press-to-use flag.
                            UIEventListener.BoolDelegate dele = (GameObject _go, bool isPress) =>
                            {
                                if (isPress)
                                {
                                    if (_go != null)
                                    {
                                        itemId = (int)Common.UICustomDataHolder.Get(_go).data;
                                        Singleton<BaseTips>.Instance.TipsPanelShow(itemId, _go.transform.Find("Icon").gameObject, false);
                                        OnSelectState(_go);

                                        m_itemSelect.Find("Prompt").gameObject.SetActive(false);
                                    }
                                }
                                else
                                {
                                    m_isPressToUse = false;
                                }
                            };

                            UIEventListener.Get(itemObject).onPress = dele;
                            int playerClosetExper = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore);
                            Cfgitem itemMsg = Cfgitem.Get(itemId);
                            Cfgwing wingInfo = Cfgwing.Get(WingPanelLogic.Instance.nowLevel);
                            // The prompt shows when the level is not final and the batch
                            // experience counted so far covers the rest of this level. For
                            // example, a need of 1000 with a score of 700 leaves 300, so a
                            // batchExp of 400 shows it. The last row built decides the final
                            // state.
                            m_itemSelect.Find("Prompt").gameObject.SetActive((wingInfo.exp == -1 || batchExp < (wingInfo.exp - playerClosetExper)) ? false : true);
                        }
                    }
                }
            }
        }

        if (isChange)
        {
            ReSortItems(parent);
        }
    }

    /// <summary>
    /// Lays rows out four per line, 135 apart across and 85 per line, so row 5 goes to (135, 85).
    /// </summary>
    private void ReSortItems(GameObject parent)
    {
        if (parent != null)
        {
            Transform tran = parent.transform;
            int childCount = tran.childCount;

            for (int i = 0; i < childCount; i++)
            {
                Transform childTran = tran.GetChild(i);
                childTran.localPosition = new Vector3(135 * (i % 4), 85 * (i / 4), 0);
            }
        }
    }
    /// <summary>
    /// 选择想要经验的物品
    /// </summary>
    private void SelectItemToAddExp(int itemId)
    {
        // An id of 0 is ignored and leaves the current selection unchanged.
        if (itemId != 0)
        {
            m_selectItemId = itemId;
            Transform tran = m_itemSelect.Find("Point");
            // There is no increment: each pass removes child 0, and detaching lowers childCount,
            // so the loop ends once the point is empty.
            for (int i = 0; i < tran.childCount; )
            {
                Transform child = tran.GetChild(0);
                child.parent = null;
                Destroy(child.gameObject);
            }

            GameObject itemBG = ItemSet.SetItemBg(tran.gameObject, -1, 0, 0, 0, null);
            itemBG.name = itemId.ToString();

            uint countInBag = (uint)BackpackInfoManager.Instance.GetItemCountInBag(itemId);

            GameObject go = ItemSet.SetItem(itemBG, itemId, countInBag, false, false);
            if (go != null)
            {
                // A smaller 80x80 collider than the list rows; the bag count is shown the same way
                // as in the list.
                go.AddComponent<BoxCollider>().size = new Vector3(80, 80, 0);
                UnityUtils.RequireComponent<UIDragScrollView>(go);

                go.name = "Item";

                VisualWhenItemZeroOrOne(countInBag, go.transform);
            }
        }
    }
    /// <summary>
    /// 单个物品数量为1或者0的时候
    /// </summary>
    private void VisualWhenItemZeroOrOne(uint itemCount, Transform itemRoot)
    {
        if (itemRoot != null)
        {
            // Only counts of 0 and 1 are forced visible here, on "Item/Num" or else on "Num"; for
            // other counts the label stays as the item builder left it. A root with neither label
            // would fail on the enable.
            if (itemCount == 0 || itemCount == 1)
            {
                UILabel countLab = null;
                countLab = NGUITools.FindChildComponent<UILabel>(itemRoot.transform, "Item/Num");
                if (countLab == null)
                {
                    countLab = NGUITools.FindChildComponent<UILabel>(itemRoot.transform, "Num");
                }
                countLab.enabled = true;
                countLab.text = itemCount.ToString();
            }
        }
    }


    /// <summary>
    /// 选择物品高亮
    /// </summary>
    private void OnSelectState(GameObject item)
    {
        // Null or the already highlighted item does nothing. The highlight is the "SelectBg"
        // sibling under the item's parent, so the old one is hidden before the new one is shown.
        if (item != null && item != m_selectItemGo)
        {
            //替换高亮
            if (m_selectItemGo != null)
            {
                GameObject react = NGUITools.FindChild(m_selectItemGo.transform.parent, "SelectBg").gameObject;
                if (react != null)
                {
                    react.gameObject.SetActive(false);
                }
            }
            GameObject now = NGUITools.FindChild(item.transform.parent, "SelectBg").gameObject;
            if (now != null)
            {
                now.gameObject.SetActive(true);
            }

            m_selectItemGo = item;
        }
    }
    /// <summary>
    /// 增加经验
    /// </summary>
    private void OnClick_AutoAddExp(GameObject go)
    {
        // Each click flips auto mode and tries one use at once. If that use fails, auto mode is
        // forced off and the item source panel opens. OnUpdate also calls this with null when an
        // automatic use fails, which flips auto mode back off.
        m_isAuto = !m_isAuto;

        //判断第一次点击
        if (!AddExp(1))
        {
            m_isAuto = false;
            ItemJumpPanel.ItemJump(m_selectItemId, new UIPanelName[] { UIPanelName.WingPanel });
        }

        m_updateTime = 0;
        // The interval is read again on every click, from the goods value "wing_interval", with
        // 0.33 seconds as the fallback.
        m_autoInterval = GoodsValue.GetFloat("wing_interval", 0.33f);

        // Exactly one of the Begin and Stop icons is visible, matching the new auto state.
        m_autoBtn.Find("Begin").gameObject.SetActive(!m_isAuto);
        m_autoBtn.Find("Stop").gameObject.SetActive(m_isAuto);
    }

    private void OnClick_AddExp(GameObject go)
    {
        // AddExp also returns false after showing its own messages. The source panel opens only if
        // the level is not final, an item is selected, and the player's level meets the item's
        // level, which leaves the shortage cases.
        if (!AddExp(1) && !m_isMax && m_selectItemId != 0)
        {
            Cfgitem itemInfo = Cfgitem.GetFromDict(m_selectItemId);
            if (itemInfo != null && itemInfo.level <= PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level))
            {
                ItemJumpPanel.ItemJump(m_selectItemId, new UIPanelName[] { UIPanelName.WingPanel });
            }
        }
    }
    /// <summary>
    /// 增加经验
    /// </summary>
    private bool AddExp(int itemCount)
    {
        // Returns true only when a rise request was sent. The order of checks is: final level
        // (prompt), missing level config (silent), no selection, item level above the player's,
        // unknown item, then money and item stock.
        bool ret = false;

        if (m_isMax)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.common_reach_top_level), null,null,0, MsgPriority.Low, true, true);
            return ret;
        }

        // With no config for the current level, the method returns false without any message.
        Cfgwing wing = Cfgwing.Get(Singleton<WingPanelLogic>.Instance.nowLevel);
        if (wing != null)
        {
            //没有选中物品
            if (m_selectItemId == 0)
            {
                ButtonInformation button = new ButtonInformation();
                button.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();

                string tip = TextManager.GetText_S(TextDef.selectItem);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tip, button,null, 0, MsgPriority.Low, true, true);
                return ret;
            }

            Cfgitem itemInfo = Cfgitem.GetFromDict(m_selectItemId);
            if (itemInfo != null)
            {
                if (itemInfo.level > PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level))
                {
                    ButtonInformation button = new ButtonInformation();
                    button.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();

                    string tip = TextManager.GetText_S(TextDef.levelNotEnoughToUseItem);
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tip, button, null,0, MsgPriority.Low, true, true);
                    return ret;
                }
            }
            else
            {
                ButtonInformation button = new ButtonInformation();
                button.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();

                string tip = TextManager.GetText_S(TextDef.itemUnValid);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tip, button, null,0, MsgPriority.Low, true, true);
                return ret;
            }

            //检测是否可以使用
            if (!CheckItem(wealthType, wing.cast_money) && !CheckItem(m_selectItemId, needItemNum))
            {
                // Sent only when neither the currency cost nor the single needed item is short.
                // The count comes from the caller, and every call in this class passes 1.
                U2GS_WingRise defMsg = new U2GS_WingRise();
                defMsg.m_itemID = (uint)m_selectItemId;
                defMsg.m_itemNum = (uint)itemCount;
                defMsg.m_firstBind = 0;
                Networker.Instance.SendMessage(defMsg);

                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// 检测物品是否足够
    /// </summary>
    /// <returns>true物品不够</returns>
    private bool CheckItem(int itemId, int needNum)
    {
        // Returns true when the stock is short. Positive ids are counted in the bag with mode 0.
        // Other ids are treated as a currency whose type is the negated id, counted with mode 1.
        uint itemNum = 0;
        if (itemId > 0)
        {
            itemNum = (uint)Goods.BackpackInfoManager.GetItemNum(0, itemId, false);
        }
        //钱
        else
        {
            itemNum = (uint)Goods.BackpackInfoManager.GetItemNum(1, -itemId, true);
            itemId = ItemSet.GetWealthyItemId((WealthType)(-itemId));
        }

        // The uint count and the int need are compared as long values, so a negative need always
        // counts as enough.
        bool ret = itemNum < needNum;

        return ret;
    }

    private void OnClick_SkillTip(GameObject go)
    {
        // Reads back the skill id that InitSkillItem stored on the object.
        int skillId = (int)Common.UICustomDataHolder.Get(go).data;
        SkillDetailPanel.Open(skillId, TextManager.GetText_S(TextDef.common_owned), go);
    }

    private void OnClick_Dress(GameObject go)
    {
        if (PelnoTra.LPersistentData.props != null)
        {
            // A model that needs a higher wing level than the player has cannot be dressed; the
            // player gets a prompt and no request is sent.
            if (m_showModels[m_curShowLevel - 1][2] > PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel))
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.wingfail),
                    null,null, 0, MsgPriority.Low, true, true);
                return;
            }
            U2GS_ChangeWingLevel msg = new U2GS_ChangeWingLevel();
            //如果选中的翅膀已经是装备的翅膀则脱掉
            msg.m_level = (uint)(m_curDressLevel == m_curShowLevel ? 0 : m_curShowLevel);
            Networker.Instance.SendMessage(msg);
        }
    }
    
    private void ComfirmOneTouchUp()
    {
        // The one-touch rise request carries no fields.
        U2GS_WingRiseOneTouch msg = new U2GS_WingRiseOneTouch();
        Networker.Instance.SendMessage(msg);
    }
    private void OnClick_SelectItem(GameObject go)
    {
        // Batch buttons are named by row index. int.Parse and GetChild throw if the name is not a
        // number or the list has fewer rows.
        int index = int.Parse(go.name);
        GameObject item = m_itemList.GetChild(index).Find("Item").gameObject;
        SelectItemToAddExp((int)Common.UICustomDataHolder.Get(item).data);
        OnSelectState(item);

        // After picking, the item list panel and the prompt are hidden.
        m_itemList.parent.gameObject.SetActive(false);
        m_itemSelect.Find("Prompt").gameObject.SetActive(false);
    }

    private void OnClick_Batch(GameObject go)
    {
        Cfgwing wing = Cfgwing.Get(Singleton<WingPanelLogic>.Instance.nowLevel);
        if (wing != null)
        {
            int batchIndex = 0;
            // Unlike the select handler, a bad name or a missing row is skipped here instead of
            // throwing.
            if (int.TryParse(go.name, out batchIndex) && m_itemList != null && m_itemList.childCount > batchIndex)
            {
                Transform batchRow = m_itemList.GetChild(batchIndex);
                Transform item = NGUITools.FindChild(batchRow, "Item");
                int itemId = (int)Common.UICustomDataHolder.Get(item.gameObject).data;

                // The one-touch dialog opens only when both the currency check and the item check
                // pass; otherwise the check call handles the shortage.
                if (!ItemJumpPanel.CheckItemAndJump(wealthType, wing.cast_money,
                        new UIPanelName[] { UIPanelName.WingPanel }))
                {
                    //是否有物品
                    if (!ItemJumpPanel.CheckItemAndJump(itemId, needItemNum,
                        new UIPanelName[] { UIPanelName.WingPanel }))
                    {
                        WingOneTouch.Open(itemId);
                    }
                }
            }
        }
    }



    /// <summary>
    /// 数据初始化
    /// </summary>
    public void InitData()
    {
        // Returns at once until the scene has finished loading, so calls made earlier do nothing
        // and do not later run by themselves.
        if (!hasLoaded)
        {
            return;
        }

        WingPos();
        // The stored wing level comes from the closet-level property and the dressed level from
        // the wing-level property, where 0 means nothing is dressed.
        m_wingLevel = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel);
        m_curDressLevel = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.WingLevel);

        if (this.isFirstOpenPanel)
        {
            // The shown model is chosen only on the first open, defaulting to model 1 when nothing
            // is dressed, so later refreshes keep what the player is browsing.
            m_curShowLevel = m_curDressLevel == 0 ? 1 : m_curDressLevel;//翅膀模型显示层级
        }

        // The model list must be built before UpdateLevel, because UpdateLevel indexes
        // m_showModels with the shown level.
        InitAll(m_wingLevel);

        //更新翅膀模型列表
        UpdateModelList();

        UpdateLevel(m_wingLevel, true);

        UpdateHideState();
    }

    private void WingPos()
    {
        // Called on every InitData, so the model position follows the UI anchor after a refresh.
        m_wingModelPos = UIHelps.GetPositionFromUICameraTo3DCamera(m_wingModelPoint.position);
    }
    /// <summary>
    /// 初始化
    /// </summary>
    private void InitAll(int level)
    {
        // The ring comes first, so the cached slot sprite points at the current slot before
        // UpdateExp fills it from the score.
        InitFillWingRing(level);

        int playerExper = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore);
        UpdateLevelDetail(GetDisLevel(level), level);
        UpdateExp(playerExper, level);
    }

    /// <summary>
    /// 初始化载入
    /// </summary>
    private void InitFillWingRing(int nowLevel)
    {
        // For level 15 the slot is 3: slots 1 and 2 are drawn full, slot 3 glows, and slots 4 to
        // 12 get their original tint and empty fills.
        int disLevel = GetDisLevel(nowLevel);
        // Only the first fill captures the icon tints; later fills would otherwise capture the
        // white that earlier passes applied.
        bool firstFill = m_ringIconColors == null;
        if (firstFill)
        {
            m_ringIconColors = new Color[m_ringLevelMax + 1];
        }

        //填满当前层
        for (int i = 1; i <= m_ringLevelMax; i++)
        {
            UISprite icon = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(slotStr, i, iconPath));//"level{0}_slot/icon"
            UISprite fillLevel = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(slotStr, i, slotPath));
            
            UISprite connecting = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(connctingStr, i, expPath));
            // A slot missing any of its three sprites is skipped entirely.
            if (fillLevel != null && connecting != null && icon != null)
            {
                if (firstFill)
                {
                    m_ringIconColors[i] = icon.color;
                }
                // Slots before the current position are drawn complete; the current slot gets the
                // glow effect and its fill is set later from experience; later slots are cleared.
                if (i < disLevel)
                {
                    icon.color = Color.white;
                    fillLevel.fillAmount = 1;
                    connecting.fillAmount = 1;
                }
                else if (disLevel == i)
                {
                    PlayLevelVFX(icon.transform);
                }
                else
                {
                    icon.color = m_ringIconColors[i];
                    fillLevel.fillAmount = 0;
                    connecting.fillAmount = 0;
                }
            }
        }

        // Caches the current slot's fill and connecting sprites for the experience fill, the max
        // display and the connecting animation.
        m_fillLevelSprite = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(slotStr, disLevel, slotPath));
        m_connectingSprite = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(connctingStr, disLevel, expPath));
    }

    
    /// <summary>
    /// 升级
    /// </summary>
    public void UpdateLevel(int nowLevel, bool isInit = false)
    {
        //需要播放一次新阶段的ICON亮的效果
        int disLevel = GetDisLevel(nowLevel);

        // The config for this level decides the final-level case and feeds the rewards, the item
        // list and the costs.
        Cfgwing wing = Cfgwing.Get(nowLevel);

        // On entering slot 1 of a new stage, and when not at the final level, InitAll rebuilds the
        // ring and the experience display. Other level changes refresh the ring and the level
        // detail only. During init both are skipped, because InitData has just run InitAll.
        if (!isInit && IsNewStage(disLevel) && !IsWingMax(wing))
        {
            InitAll(nowLevel);
        }
        else if(!isInit)
        {
            if (m_preLevel > disLevel)
            {
                m_preLevel = 1;
            }
            InitFillWingRing(nowLevel);
            UpdateLevelDetail(disLevel, nowLevel);
        }
        // The stage label, skills, properties and cost are refreshed on every call, including
        // init.
        UpdateStageDesc(wing);

        UpdateGetSkillList(wing);

        UpdateGetPropList(wing);

        UpdateMoney(nowLevel);
        // Runs before the model update, because it may switch the shown level to a newly reached
        // stage, which the next line then loads.
        CheckEquipWing(nowLevel);

        // Needs m_showModels filled and m_curShowLevel between 1 and its count.
        UpdateWingModel(m_showModels[m_curShowLevel - 1][2]);

        UpdateUseItemList(wing);

        // Reaching the final level sets the max flag, which blocks further item use and experience
        // updates.
        if (IsWingMax(wing))
        {
            WingMaxDisplay(isInit);
        }
        UpdateWingPower(nowLevel);
        // Stored for PlayVFX, which attaches its effect to this slot.
        m_preLevel = disLevel;
    }


    /// <summary>
    /// 新开阶段时，当TA以前没有开启过任何一个阶段时，提醒玩家只有开启翅膀，才能生效，并且自动穿戴幻化翅膀
    /// </summary>
    private void CheckEquipWing(int wingLv)
    {
        // The first call only records the stage, so opening the panel never triggers the new-stage
        // behavior.
        if (isFirstOpenPanel)
        {
            // Level 12 gives stage 1 and level 13 gives stage 2.
            preStage = (wingLv - 1) / m_ringLevelMax + 1;
            isFirstOpenPanel = false;
            return;
        }

        int wingStage = (wingLv - 1) / m_ringLevelMax + 1;

        // This reacts only when the stage changed and the dressed level is below the new stage.
        // The new stage becomes the shown model. If a wing is dressed, the server is also asked to
        // dress it and its toggle is set.
        if (preStage != wingStage && m_curDressLevel < wingStage)
        {
            preStage = wingStage;
            m_curShowLevel = wingStage;

            //翅膀未穿戴则只更新显示
            if (m_curDressLevel != 0)
            {
                U2GS_ChangeWingLevel msg = new U2GS_ChangeWingLevel();
                msg.m_level = (uint)wingStage;
                Networker.Instance.SendMessage(msg);

                Transform child = m_showList.GetChild(m_curShowLevel - 1);
                child.GetComponent<UIToggle>().SetValue(true);
            }

            // The halo plays at a fixed world position with scale 0.4, and it is unloaded if the
            // panel was destroyed before loading finished.
            VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_102", false, (vfx_halo, arrObj) =>
            {
                if (vfx_halo == null) return;

                if (this == null)
                {
                    VFXManager.Instance.Unload(vfx_halo);
                    return;
                }

                vfx_halo.transform.SetLayerRecursively(LayerUtils.UITop, true);
                vfx_halo.transform.position = new Vector3(-0.36f, -0.02f, 0f);
                vfx_halo.SetScaleSize(0.4f);
                vfx_halo.Play(true, true);

            });
        }
    }

    /// <summary>
    /// 升阶喷泉特效
    /// </summary>
    public void PlayVFX()
    {
        // The effect attaches to the fill sprite of the slot stored by the last UpdateLevel call.
        m_iconVFX = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(slotStr, m_preLevel, slotPath)).transform;
        VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_55", false, (vfx_halo, arrObj) =>
        {
            if (vfx_halo == null) return;

            // The attach target comes back through arrObj[0]. If it is gone or the panel is
            // destroyed, the effect is unloaded instead of played.
            if (arrObj[0] == null || this == null)
            {
                VFXManager.Instance.Unload(vfx_halo);
                return;
            }

            vfx_halo.transform.SetLayerRecursively(LayerUtils.UITop, true);
            vfx_halo.transform.parent = arrObj[0] as Transform;
            vfx_halo.transform.localPosition = Vector3.zero;
            vfx_halo.SetScaleSize(20f);
            vfx_halo.Play(true, true);

        }, m_iconVFX);
    }


    public void PlayStageVFX()
    {
        // Creates the container once, and only when the model anchor exists.
        if (m_wingModelPoint != null && m_vfxCont == null)
        {
            m_vfxCont = new BindVFXContainer();
        }
    }
    private void PlayLevelVFX(Transform trans)
    {
        if (trans != null)
        {
            // Only one slot glow exists at a time, so any previous glow is unloaded before a new
            // one is requested.
            if (m_curVfxID != 0)
            {
                VFXManager.Instance.Unload(m_curVfxID);
                m_curVfxID = 0;
            }
            // The loaded instance is unloaded at once, and the glow is then played with PlayAt at
            // the slot's position, scaled to 16 times the slot's world scale.
            VFXManager.Instance.LoadVFX<VFXffect>("ui/vfx_25_68", true, (vfx, arr) =>
            {
                if (vfx != null)
                {
                    VFXManager.Instance.Unload(vfx);
                }
                // If another glow started while this one was loading, it is unloaded here, so only
                // the latest glow stays.
                if (this != null)
                {
                    if (m_curVfxID != 0)
                    {
                        VFXManager.Instance.Unload(m_curVfxID);
                    }
                    m_curVfxID = VFXManager.Instance.PlayAt("ui/vfx_25_68", trans.position, LayerUtils.UITop, null, 1f, trans.lossyScale.x * 16f);
                }
            });
        }
    }

    private void ClearLevelVFX()
    {
        // Ids are unloaded only while the manager exists, but the list is cleared either way.
        if (VFXManager.Instance != null)
        {
            for (int i = 0; i < m_levelEffectIds.Count; i++)
            {
                VFXManager.Instance.Unload(m_levelEffectIds[i]);
            }
        }
        m_levelEffectIds.Clear();
    }

    /// <summary>
    /// 取消长按使用经验
    /// </summary>
    private void ReSetPress()
    {
        // Also called when a removed item row was the selected one.
        m_isPressToUse = false;
    }

    //更新翅膀属性 战斗力
    private void UpdateWingPower(int nowLevel)
    {
        // The power label shows the fight value that WingPanelLogic computes for this level.
        m_powerLabel.text = Singleton<WingPanelLogic>.Instance.GetWingFightValue(nowLevel).ToString();
    }

    private bool IsWingMax(Cfgwing wing)
    {
        // An exp of -1 marks the final level; a missing config does not count as final.
        bool rst = wing != null && wing.exp == -1;

        return rst;
    }

    private bool IsNewStage(int disLevel)
    {
        // Slot 1 is the first slot of a stage.
        return disLevel == 1 ? true : false;
    }
    /// <summary>
    /// 升到最大值时候显示内容和按钮状态
    /// </summary>
    private void WingMaxDisplay(bool isInit)
    {
        // Nothing in this class clears the flag again, so once set, item use shows the top-level
        // prompt and UpdateExp returns early.
        m_isMax = true;

        m_fillLevelSprite.fillAmount = 1;
        m_nowDetailedExpProgress.value = 1;
        m_nowDetailedExp.text = "MAX";

        m_levelUpMoney.text = "-/-";

        NGUITools.FindChildComponent<UISprite>(m_fillLevelSprite.transform.parent, iconPath).color = Color.white;

        // When the current slot is 12, InitFillWingRing only adds the glow there, so on init the
        // last connecting line is filled here.
        if (isInit)
        {
            UISprite connecting = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(connctingStr, m_ringLevelMax, expPath));
            connecting.fillAmount = 1;
        }
    }

    /// <summary>
    /// 更新可使用的物品
    /// </summary>
    private void UpdateUseItemList(Cfgwing wing)
    {
        // Rows are named by item id. Rows whose id is not usable at the new level are destroyed,
        // and the surviving ids are passed on so InitItemList only adds rows for newly usable
        // items.
        if (m_itemList != null && wing != null)
        {
            List<int> ids = new List<int>();

            //反向循环
            for (int i = m_itemList.childCount - 1; i >= 0; --i)
            {
                // The loop runs in reverse, so destroying a row does not shift the rows still to
                // be visited.
                Transform tran = m_itemList.GetChild(i);
                int id = 0;
                //是不能使用的物品或没有的物品
                if (!int.TryParse(tran.name, out id) || !wing.ContainUseItem(id))
                {
                    // Removing the selected item's row cancels press-to-use but keeps the selected
                    // id.
                    if (m_selectItemId == id)
                    {
                        ReSetPress();
                    }
                    tran.parent = null;
                    Destroy(tran.gameObject);
                }
                else
                {
                    ids.Add(id);
                }
            }

            InitItemList(m_itemList.gameObject, ids);
        }
    }

    /// <summary>
    /// 更新角色翅膀
    /// </summary>
    private void UpdateWingModel(int wingLevel)
    {
        // The level passed in is a model's level from the show list, not the player's wing level.
        Cfgwing wing = Cfgwing.Get(wingLevel);
        Scene scene = WorldState.activeScene;
        LocalPlayer player = scene.GetLocalPlayer();

        if (wing != null)
        {
            int race = player.GetProp_Race();
            // An unchanged model index returns early, which also skips the hide-state refresh at
            // the end.
            if (m_wingModelIndex != 0 && m_wingModelIndex == wing.GetWingModelIDByRace(race))
            {
                return;
            }
            m_wingModelIndex = wing.GetWingModelIDByRace(race);
            if (m_wingModel != null)
            {
                m_wingModel.parent = null;
                // The old model is released before the new load starts, so nothing is shown while
                // the load runs.
                GameAssetsLoader.Unload(ref m_wingModel);
            }
            string resPath = RoleLoader.EntityInfo.GetWingResourcePath(m_wingModelIndex, player.GetProp_Race());
            // If the prefab does not exist, the index is still updated but no model is loaded.
            if (ResourcesUtils.ExistAsset(resPath, AssetsUtils.m_extPrefab))
            {
                ResManager.Instance.LoadAssetsFromPool(resPath, GameObjectPool.rolePool,
                    (trans, retPath, arr) =>
                    {
                        if (trans == null)
                        {
                            GameAssetsLoader.Unload(trans);
                            return;
                        }
                        // A late callback is dropped if the panel is gone or a newer call has
                        // changed the model index, so only the latest request is shown.
                        if (this == null || m_wingModelIndex != wing.GetWingModelIDByRace(race))
                        {
                            GameAssetsLoader.Unload(trans);
                            return;
                        }
                        if (m_wingModel != null)
                        {
                            m_wingModel.parent = null;
                            GameAssetsLoader.Unload(ref m_wingModel);
                        }
                        m_wingModel = trans;

                        // The model is placed beside the model anchor at the converted world
                        // position, scaled per race, and put on the UI role layer so the wing
                        // camera draws it.
                        trans.parent = this.m_wingModelPoint.parent;

                        float wingFactor = wing.GetWingModelScaleByRace(race);
                        trans.localScale = Vector3.one * wingFactor;
                        trans.position = m_wingModelPos;
                        trans.localEulerAngles = m_wingModelAngles;

                        NGUITools.SetLayer(trans.gameObject, LayerUtils.UIRole);
                        UnityEngine.Animation anim = trans.GetComponent<UnityEngine.Animation>();
                        if (anim != null && anim.GetClip(m_wingModelAniName) != null)
                        {
                            anim.Play(m_wingModelAniName);
                            anim.wrapMode = WrapMode.Loop;
                        }
                    }, 0);
            }
        }
        // Also refreshes the dress buttons whenever the model is reloaded.
        UpdateHideState();
    }

    /// <summary>
    /// 更新级数详细
    /// </summary>
    private void UpdateLevelDetail(int disLevel, int nowLevel)
    {
        // Shows the score against this level's need and the current and next slot icons.
        Cfgwing wing = Cfgwing.Get(nowLevel);
        if (wing != null)
        {
            int playerExp = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore);

            UpdateNowExp(playerExp, wing.exp);

            m_levelNowIcon.spriteName = string.Format(startSignPath, disLevel);
            int nextStart = disLevel + 1;
            // The next icon wraps around the ring, so slot 12 points to slot 1.
            m_levelNextIcon.spriteName = string.Format(startSignPath, nextStart > m_ringLevelMax ? nextStart - m_ringLevelMax : nextStart);
        }
    }

    /// <summary>
    /// 更新阶数
    /// </summary>
    private void UpdateStageDesc(Cfgwing wing)
    {
        if (wing != null)
        {
            UILabel label = NGUITools.FindChildComponent<UILabel>(rootTransform, "Anchor/Offset/Left/WingLevel");
            // The stage label shows the config's display number rather than the raw level.
            label.text = string.Format(TextManager.GetText_S(TextDef.stage), wing.shownumber);
        }
    }

    /// <summary>
    /// 更新获得技能
    /// </summary>
    private void UpdateGetSkillList(Cfgwing wing)
    {
        // Existing entries are reused. When the level has more skills than entries, the missing
        // ones are created at 100 units per index. When it has fewer or equal, the extra entries
        // are hidden.
        if (wing != null && wing.wing_skillID != null)
        {
            int length = wing.wing_skillID.Length;
            int childCount = m_skillList.childCount;
            int skillId = 0;
            //大于已有
            if (length > childCount)
            {
                for (int i = 0; i < length; i++)
                {
                    skillId = wing.wing_skillID[i];
                    // Non-positive ids get no entry; in the second branch such a row is made
                    // active but keeps its previous contents.
                    if (skillId > 0)
                    {
                        if (i < childCount)
                        {
                            Transform tran = m_skillList.GetChild(i);
                            tran.gameObject.SetActive(true);
                            InitSkillItem(tran.gameObject, skillId); 
                        }
                        else
                        {
                            GameObject skillItem = null;
                            Object res = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(skillPath);
                            if (res != null)
                            {
                                skillItem = Instantiate(res) as GameObject;
                                Transform tran = skillItem.transform;
                                tran.parent = m_skillList;
                                tran.localPosition = m_skillInitPos - m_skillDisPos * i;
                                tran.localScale = Vector3.one;
                                InitSkillItem(skillItem, skillId); 
                            }
                        }
                    }
                }
            }
            //等于小于已有
            else
            {
                for (int i = 0; i < childCount; i++)
                {
                    if (i < length)
                    {
                        Transform tran = m_skillList.GetChild(i);
                        tran.gameObject.SetActive(true);

                        skillId = wing.wing_skillID[i];
                        if (skillId > 0)
                        {
                            InitSkillItem(tran.gameObject, skillId);
                        }                        
                    }
                    else
                    {
                        m_skillList.GetChild(i).gameObject.SetActive(false);
                    }
                }    
            }
        }
    }

    private void InitSkillItem(GameObject go, int skillId)
    {
        if (go != null)
        {
            // The id is stored even when the skill proto is missing, in which case the texts and
            // icon keep their earlier values.
            Common.UICustomDataHolder.Get(go).data = skillId;

            Transform tran = go.transform;
            SkillProtoClient proto = SkillManager.Instance.GetSkillProto((uint)skillId);
            if (proto != null)
            {
                NGUITools.FindChildComponent<UILabel>(tran, "Name").text = proto.m_baseData.SkillName;
                NGUITools.FindChildComponent<UILabel>(tran, "Desc").text = proto.m_baseData.SkillInfo;
                UIResourPath.SetAllIcon(ResourceType.Skill, NGUITools.FindChildComponent<UISprite>(tran, "Icon/Skill_Icon"),
                        proto.m_baseData.SkillIcon.ToString());
            }
        }

    }
    private void UpdateGetPropList(Cfgwing wing)
    {
        if (wing != null && wing.Property != null)
        {
            // Next-level values appear only when a config for level + 1 exists; at the final level
            // every next row hides.
            bool showNext = false;
            Cfgwing nextWing = Cfgwing.Get(wing.level + 1);
            if (nextWing != null)
            {
                showNext = true;
            }

            int length = wing.Property.Length;
            int childCount = m_propList.childCount;

            int[] item = null;
            int[] nextItem = null;
            for (int i = 0; i < length; i++)
            {
                GameObject propItem = null;
                if (i < childCount)
                {
                    // Rows are found by name, so each row is named with its index when it is built
                    // or reused.
                    propItem = m_propList.FindChild(i.ToString()).gameObject;
                    propItem.SetActive(true);
                }
                else
                {
                    Object res = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(propPath);
                    if (res != null)
                    {
                        propItem = Instantiate(res) as GameObject;
                        Transform tran = propItem.transform;
                        tran.parent = m_propList;
                        tran.localPosition = m_propInitPos - m_propDisPos * i;
                        tran.localScale = Vector3.one;
                    }
                }
                propItem.name = i.ToString();
                item = wing.Property[i];
                if (showNext)
                {
                    // Reads the next level's entry at the same index, so the next level's property
                    // list must be at least this long.
                    nextItem = nextWing.Property[i];    
                }
                // An empty entry leaves the row active with whatever it showed before.
                if (item.Length > 0)
                {
                    InitPropItem(propItem, item, nextItem); 
                }
            }
            // Rows beyond this level's property count are hidden, not destroyed, so later levels
            // can reuse them.
            for (int i = length; i < childCount; i++)
            {
                m_propList.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    private void InitPropItem(GameObject go, int[] item, int[] nextItem)
    {
        // Each entry is [property id, value, type]. Entries with fewer than three values are
        // ignored.
        if (go != null && item != null && item.Length > 2)
        {
            int id = 0; int propValue = 0; int type = 0;
            int nextNum = 0;
            id = item[0]; propValue = item[1]; type = item[2];
            if (nextItem != null)
            {
                nextNum = nextItem[1];   
            }
            Transform tran = go.transform;
            tran.parent = m_propList;
            tran.localScale = new Vector3(1, 1, 1);
            tran.gameObject.layer = m_propList.gameObject.layer;
            Database.CfgbattlePropInfo prop = Database.CfgbattlePropInfo.Get(id);
            if (prop != null)
            {
                NGUITools.FindChildComponent<UILabel>(tran, "Desc").text = prop.desc;
                UILabel labelNow = NGUITools.FindChildComponent<UILabel>(tran, "Value");
                // The Next part shows the next level's full value, not the increase, and is hidden
                // when that value is 0.
                tran.Find("Next").gameObject.SetActive(!nextNum.Equals(0));
                UILabel labelNext = tran.Find("Next/Value").GetComponent<UILabel>();

                if (type == 0)
                {
                    labelNow.text = string.Format("+{0}", propValue);
                    labelNext.text = string.Format("{0}", nextNum);
                }
                else
                {
                    // A non-zero type is a percentage stored in hundredths, so 1250 displays as
                    // "+12.5%".
                    labelNow.text = string.Format("+{0}%", propValue / 100f);
                    labelNext.text = string.Format("{0}%", nextNum / 100f);
                }
            }
        }
    }

    /// <summary>
    /// 完成升级填圆
    /// </summary>
    private void UpdateConnecting(Cfgwing wing, int disLevel)
    {
        // Completes the old slot, caches the new slot's fill sprite, and marks the current
        // connecting line full. It then picks the next line to animate: slot 12's line at the
        // final level, otherwise the line of the slot before, and for slot 1 it keeps the current
        // one.
        if (m_fillLevelSprite != null)
        {
            m_fillLevelSprite.fillAmount = 1;
            NGUITools.FindChildComponent<UISprite>(m_fillLevelSprite.transform.parent, iconPath).color = Color.white;
        }

        m_fillLevelSprite = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(slotStr, disLevel, slotPath));
        m_connectingSprite.fillAmount = 1;

        if (IsWingMax(wing))
        {
            m_connectingSprite = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(connctingStr, m_ringLevelMax, expPath));
        }
        else if (disLevel > 1)
        {
            m_connectingSprite = NGUITools.FindChildComponent<UISprite>(m_wingRing, string.Format(connctingStr, disLevel - 1, expPath));
        }

        // Arming the countdown makes OnUpdate animate the chosen connecting line over half a
        // second.
        m_fillConnectingTimeMark = m_fillConnectingTime;
    }

    //升级道具经验变化条
    public void UpdateMoney(int level)
    {
        Cfgwing wing = Cfgwing.Get(level);
        if (wing != null)
        {
            // The cost label is filled through the currency marker, using this level's cast_money.
            UILabelTool.SetMaterial(m_levelUpMoney, wealthType, wing.cast_money, 0);
        }
    }
    //升级道具经验变化条
    public void UpdateExp(int nowExp, int winglevel)
    {
        // After the final level the MAX display stays untouched.
        if (m_isMax)
        {
            return;
        }

        Cfgwing wing = Cfgwing.Get(winglevel);
        if (wing != null)
        {
            int levelExp = wing.exp;

            UpdateNowExp(nowExp, levelExp);//玩家当前级数

            UpdeteRingExp(nowExp, levelExp);
        }
    }

    public void ShowExpChange(int disExp)
    {
        // The label reads "+ 30" or "- 30". It then flies up 60 units and scales to 2.5 over 0.3
        // seconds, and is emptied when the scale tween finishes.
        m_expChange.text = disExp >= 0 ? "+ " : "- ";
        m_expChange.text += Math.Abs(disExp);
        TweenPosition tp = m_expChange.GetComponent<TweenPosition>();
        tp.ResetToBeginning();
        tp.from = Vector3.zero;
        tp.to = m_expChangeToPos;
        tp.duration = m_pressUseIntervalConst;
        tp.PlayForward();
        TweenScale ts = m_expChange.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.from = Vector3.one;
        ts.to = m_expChangeToScale;
        ts.duration = m_pressUseIntervalConst;
        ts.PlayForward();

        // Adds the finish handler once; repeat calls keep a single entry.
        EventDelegate.Add(ts.onFinished, ShowExpChangeFinish);
    }

    private void ShowExpChangeFinish()
    {
        m_expChange.text = string.Empty;
    }

    /// <summary>
    /// 更新进度条数值
    /// </summary>
    private void UpdateNowExp(int nowExp, int levelExp)
    {
        m_nowDetailedExp.text = string.Format("{0}/{1}", nowExp, levelExp);
        // The ratio is clamped to 0..1, so 250 of 1000 gives 0.25. The -1 need at the final level
        // gives 0 here, which WingMaxDisplay then overrides with MAX and a full bar.
        m_nowDetailedExpProgress.value = Mathf.Clamp(nowExp / (float)levelExp, 0, 1);
    }

    /// <summary>
    /// 更新飞翅膀进度条
    /// </summary>
    private void UpdeteRingExp(int nowExp, int levelExp)
    {
        if (m_fillLevelSprite != null)
        {
            // The cached slot fill uses the same clamped ratio as the bar.
            m_fillLevelSprite.fillAmount = Mathf.Clamp(nowExp / (float)levelExp, 0, 1);
        }
    }

    private void OnDressWing(Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Only changes to the local player's fashion flag refresh the buttons.
        if (character != null && character.IsLocal() && type == RolebaseAttribute.FashionFlag)
        {
            UpdateHideState();
        }
    }

    private void OnClick_ChangeShowWing(GameObject go)
    {
        // "Up" steps to the previous model and "Down" to the next, clamped to 1 and the model
        // count. A numeric name comes from a list row and selects that row directly, as index plus
        // one.
        bool nextLevel = true;
        if (go.name.Equals("Up"))
        {
            nextLevel = false;
        }
        else if (go.name.Equals("Down"))
        {
            nextLevel = true;
        }
        else
        {
            int level = 0;
            // Row names are set to their index in UpdateModelList, so row 2 shows model level 3's
            // entry.
            if (int.TryParse(go.name, out level))
            {
                m_curShowLevel = level + 1;
                UpdateWingModel(m_showModels[level][2]);
                m_showList.GetChild(level).GetComponent<UIToggle>().value = true;
            }
            return;
        }

        // Stepping past either end keeps the current model but still reloads it and sets its
        // toggle.
        if (nextLevel && m_curShowLevel < m_showModels.Count)
        {
            m_curShowLevel++;
        }
        else if (!nextLevel && m_curShowLevel > 1)
        {
            m_curShowLevel--;
        }
        UpdateWingModel(m_showModels[m_curShowLevel - 1][2]);
        m_showList.GetChild(m_curShowLevel - 1).GetComponent<UIToggle>().value = true;
    }

    private void UpdateHideState()
    {
        // A model whose needed level is above the player's wing level hides the dress button and
        // shows the unlock text, formatted with the shown level minus one.
        if (m_showModels[m_curShowLevel - 1][2] > PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel))
        {
            m_dressButton.SetActive(false);
            m_openText.gameObject.SetActive(true);
            m_openText.text = string.Format(TextManager.GetText_S(TextDef.wingjihuo), m_curShowLevel - 1);
        }
        else
        {
            m_dressButton.SetActive(true);
            m_openText.gameObject.SetActive(false);
            // Up shows while the viewed model is not the dressed one, and Down shows while it is.
            bool dress = !(m_curDressLevel == m_curShowLevel);
            m_hideButtonUp.SetActive(dress);
            m_hideButtonDown.SetActive(!dress);
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override void OnUpdate()
    {
        // The connecting fill grows from 0 to 1 as the countdown runs: 0.2 seconds in, with 0.3
        // left, the fill is 0.4. When the countdown ends, the line is set full and the sentinel
        // stops the animation.
        if (m_fillConnectingTimeMark != m_fillConnectingUnAbleTime)
        {
            if (m_fillConnectingTimeMark > 0)
            {
                if (m_connectingSprite != null)
                {
                    m_fillConnectingTimeMark -= Time.deltaTime;

                    m_connectingSprite.fillAmount = Mathf.Clamp((m_fillConnectingTime - m_fillConnectingTimeMark) / m_fillConnectingTime, 0, 1);
                }
            }
            else
            {
                m_connectingSprite.fillAmount = 1;
                m_fillConnectingTimeMark = m_fillConnectingUnAbleTime;
            }
        }

        // In auto mode one item use is tried each interval. The first failure turns auto mode off
        // through the click handler.
        if (m_isAuto)
        {
            m_updateTime += Time.deltaTime;
            if (m_updateTime >= m_autoInterval)
            {
                m_updateTime = 0;
                if (!AddExp(1))
                {
                    OnClick_AutoAddExp(null);
                }
            }
        }
    }


    private void UpdatePressUse()
    {
        // Runs only while pressing with an item selected; each time the countdown expires it
        // restarts at 0.3 seconds.
        if (m_isPressToUse && m_selectItemId != 0)
        {
            if (m_pressUseIntervalMark > 0)
            {
                m_pressUseIntervalMark -= Time.deltaTime;
                return;
            }
            else
            {
                m_pressUseIntervalMark = m_pressUseIntervalConst;
            }
        }
    }
    public void UpdateModelList()
    {
        // Rebuilt from the race's model table each time, reusing existing rows and cloning the
        // first row for extra ones, so the list must start with at least one row.
        m_showModels = Cfgwing.GetAllModelByRace(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Race));

        GameObject modelRow = null;
        for (int i = 0; i < m_showModels.Count; i++)
        {
            if (i < m_showList.childCount)
            {
                modelRow = m_showList.GetChild(i).gameObject;
                modelRow.SetActive(true);
            }
            else
            {
                modelRow = UnityEngine.Object.Instantiate(m_showList.GetChild(0).gameObject);
                modelRow.transform.parent = m_showList;
            }
            UnityUtils.Reset(modelRow.transform);
            // Rows are named by index, so the click handler can map a row back to its model.
            modelRow.name = i.ToString();
            UISprite icon = modelRow.transform.Find("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, m_showModels[i][1].ToString());

            // A lock shows on models whose needed level is above the player's wing level, and the
            // dressed marker on the row at dressed level minus one.
            modelRow.transform.Find("Lock").gameObject.SetActive(m_showModels[i][2] > m_wingLevel);
            modelRow.transform.Find("OnDress").gameObject.SetActive(i + 1 == m_curDressLevel);
            UIEventListener.Get(modelRow).onClick = OnClick_ChangeShowWing;
        }

        UIGrid grid = m_showList.GetComponent<UIGrid>();
        if (grid != null)
        {
            // The grid repositions the rows after any are added or reactivated.
            grid.Reposition();
        }
    }

    public void ResetModelList(int level)
    {
        // Ignored until the scene has loaded. Otherwise it moves the dressed marker to the given
        // level.
        if (!base.hasLoaded)
        {
            return;
        }
        if (m_curDressLevel > 0)
        {
            m_showList.GetChild(m_curDressLevel - 1).Find("OnDress").gameObject.SetActive(false);
        }
        // Levels outside 1 to the model count, including 0, mean no wing is dressed.
        if (level > 0 && level <= m_showModels.Count)
        {
            m_curDressLevel = level;
            m_showList.GetChild(m_curDressLevel - 1).Find("OnDress").gameObject.SetActive(true);
        }
        else
        {
            m_curDressLevel = 0;
        }

        // The prompt text depends on whether a wing is now dressed, and the dress buttons are
        // refreshed afterwards.
        string tip = m_curDressLevel == 0 ? TextManager.GetText_S(TextDef.wingHideTip1) : TextManager.GetText_S(TextDef.wingHideTip2);

        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, tip, null, null, 0, MsgPriority.Low, true, true);

        UpdateHideState();
    }
}
