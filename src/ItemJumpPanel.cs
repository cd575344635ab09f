/*
 * Shows the ways a player can obtain an item or piece of equipment, as one clickable entry per
 * configured source, and opens the chosen source. CheckItemAndJump compares the held amount with
 * the amount needed and, when it falls short, calls ItemJump, which goes through Jump. Jump picks
 * the item or equipment table by ID, then either stores the record for OnUIResLoaded to apply once
 * the panel loads or fills an already open panel directly. SetBaseInfo builds the entries, and
 * each entry's click handler closes the panel and runs the matching main-menu function. The static
 * m_itemID carries the item ID to the shop or exchange panel that gets opened.
 */
using Common;
using Database;
using Goods;

using UnityEngine;

/// <summary>
/// 道具获取途径界面
/// </summary>
public class ItemJumpPanel : UIScene
{
    /// <summary>
    /// Read by OnUIResLoaded to set the title's visibility, so Jump must set it before the panel
    /// finishes loading.
    /// </summary>
    private bool m_showTitle = true;

    /// <summary>
    /// 打开
    /// </summary>
    /// <returns></returns>
    public static ItemJumpPanel Open()
    {
        // Reuses an existing instance and only reactivates its root, so the fields set by an
        // earlier Jump stay on that instance.
        ItemJumpPanel scene = UIManager.Instance.FindUISceneByType<ItemJumpPanel>();
        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<ItemJumpPanel>("UI/Panel/UIToos/ItemJumpPanel", true);
        }
        else
        {            
            scene.rootGameObject.SetActive(true);
        }
        return scene;
    }

    /// <summary>
    /// 检查道具是否足够，如果不足，则调用通用界面
    /// </summary>
    /// <param name="itemId">道具配置ID</param>
    /// <param name="needNum">需要的数量</param>
    /// <param name="panelName">当前UIPanel名称</param>
    /// <returns></returns>
    public static bool CheckItemAndJump(int itemId, int needNum, params UIPanelName[] panelName)
    {
        // A positive itemId is a normal item. A negative one is a negated WealthType: its count is
        // read with the other GetItemNum arguments, and it is then converted to the matching item
        // ID so the jump and the message use a real item record.
        uint heldNum = 0;
        if (itemId > 0)
        {
            heldNum = (uint)BackpackInfoManager.GetItemNum(0, itemId, false);
        }
        else
        {
            heldNum = (uint)BackpackInfoManager.GetItemNum(1, -itemId, true);
            itemId = ItemSet.GetWealthyItemId((WealthType)(-itemId));
        }
        // Example: held 3, needed 5 gives a shortfall, so the source panel opens, or a "not
        // enough" prompt with the item name appears if no panel could be shown.
        if (heldNum < needNum)
        {
            if (ItemJump(itemId, panelName) == false)
            {
                Cfgitem cfg = Cfgitem.GetFromDict(itemId);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, cfg == null ? "" : string.Format(Locale.TextManager.GetText_S(Locale.TextDef.notEnough), cfg.name));
            }
            // Returns true whenever the amount is short, whether or not a panel actually opened,
            // and false when the player has enough.
            return true;
        }
        return false;
    }

    /// <summary>
    /// 跳转道具获取途径
    /// </summary>
    /// <param name="itemId">道具ID</param>
    /// <returns>false表示途径数量为0</returns>
    public static bool ItemJump(int itemId, params UIPanelName[] panelNames)
    {
        return Jump(itemId, true, panelNames);
    }

    /// <summary>
    /// Same as ItemJump, but the title label is hidden.
    /// </summary>
    public static bool ItemJump_0(int itemId, params UIPanelName[] panelNames)
    {
        return Jump(itemId, false, panelNames);
    }

    /// <summary>
    /// Returns false when the record has no ItemJump table or no source is active. When the panel
    /// is still loading, it returns true as soon as one active source exists, and the panel itself
    /// is filled later in OnUIResLoaded.
    /// </summary>
    static bool Jump(int itemId, bool showTitle = true, params UIPanelName[] panelNames)
    {
        bool result = false;
        if (itemId < 0)
        {
            itemId = ItemSet.GetWealthyItemId((WealthType)(-itemId));
        }

        // IDs below 30000 are looked up in the item table. IDs of 30000 and above are looked up in
        // the equipment table.
        if (itemId < 30000)
        {
            Cfgitem itemDb = Cfgitem.GetFromDict(itemId);
            if (itemDb != null && itemDb.ItemJump != null)
            {
                ItemJumpPanel panel = Open();
                if (panel != null)
                {
                    panel.jumpToDailyGoddessTab = (itemId == 33);

                    // The UI is not built yet or the panel has closed, so the record is stored for
                    // OnUIResLoaded. Active sources are counted here so the caller gets an answer
                    // before the entries exist.
                    if (!panel.hasLoaded || panel.hasClosed)
                    {
                        panel.m_showTitle = showTitle;
                        panel.m_itemDb = itemDb;
                        panel.m_panelNames = panelNames;
                        panel.m_isItem = true;

                        int[,] info = null;
                        if (itemDb == null || (info = itemDb.ItemJump) == null)
                        {
                            return false;
                        }
                        int activeCount = 0;
                        for (int i = 0; i < info.GetLength(0); ++i)
                        {
                            if (MainMenuPanel.IsActiveMenuActive(info[i, 0], info[i, 1]))
                            {
                                ++activeCount;
                            }
                        }
                        if (activeCount > 0)
                        {
                            return true;
                        }
                        // No source is active at the current game progress, so the panel that Open
                        // just created is closed again.
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_getPathFail));
                        UIManager.Instance.CloseScene(panel, true);
                        return false;
                    }
                    else
                    {
                        // The panel is already live, so the title is toggled directly and the
                        // entries are rebuilt at once.
                        panel.m_showTitle = showTitle;
                        panel.m_title.gameObject.SetActive(showTitle);
                        result = panel.SetJumpInfo(itemDb, panelNames);
                    }
                }
            }
        }
        else
        {
            Cfgequipment itemDb = Cfgequipment.GetFromDict(itemId);
            if (itemDb != null && itemDb.ItemJump != null)
            {
                ItemJumpPanel panel = Open();
                if (panel != null)
                {
                    panel.jumpToDailyGoddessTab = (itemId == 33);

                    if (!panel.hasLoaded || panel.hasClosed)
                    {
                        panel.m_showTitle = showTitle;
                        panel.m_equipDb = itemDb;
                        panel.m_panelNames = panelNames;
                        panel.m_isItem = false;

                        int[,] info = null;
                        if (itemDb == null || (info = itemDb.ItemJump) == null)
                        {
                            return false;
                        }
                        int activeCount = 0;
                        for (int i = 0; i < info.GetLength(0); ++i)
                        {
                            if (MainMenuPanel.IsActiveMenuActive(info[i, 0], info[i, 1]))
                            {
                                ++activeCount;
                            }
                        }
                        if (activeCount > 0)
                        {
                            return true;
                        }
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_getPathFail));
                        UIManager.Instance.CloseScene(panel, true);
                        return false;
                    }
                    else
                    {
                        panel.m_showTitle = showTitle;
                        panel.m_title.gameObject.SetActive(showTitle);
                        result = panel.SetEquipInfo(itemDb, panelNames);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Runs after the panel's resources are loaded. It caches child references and then applies
    /// whatever Jump stored in m_showTitle, m_isItem and the table records.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        offsetTrs = rootTransform.FindChild("Anchor/Offset");
        itemName = offsetTrs.FindChild("ItemName").GetComponent<UILabel>();
        parent = offsetTrs.FindChild("Tips").gameObject;
        m_parentPos = parent.transform.localPosition;
        clone = offsetTrs.FindChild("Clone").gameObject;
        iconSpr = clone.GetComponent<UISprite>();
        iconName = clone.transform.FindChild("Label").GetComponent<UILabel>();
        bgSpr = offsetTrs.FindChild("Bg").GetComponent<UISprite>();
        m_title = offsetTrs.FindChild("Title").GetComponent<UILabel>();
        // Title visibility is applied here on load, and by Jump when the panel is already
        // open.
        m_title.gameObject.SetActive(m_showTitle);
        UIEventListener.Get(offsetTrs.FindChild("CloseBtn").gameObject).onClick = _go =>
        {
            UIManager.Instance.CloseScene(this, true);
        };
        // m_isItem decides which stored record to use. It is set by the Jump branch that opened
        // the panel.
        if (m_isItem)
        {
            SetJumpInfo(m_itemDb, m_panelNames);
        }
        else
        {
            SetEquipInfo(m_equipDb, m_panelNames);
        }
    }
    /// <summary>
    /// Besides filling the name label, this records the item ID in the static m_itemID, which the
    /// shop and exchange clicks hand on to the next panel.
    /// </summary>
    bool SetJumpInfo(Cfgitem itemDb, params UIPanelName[] panelNames)
    {
        int[,] info = null;
        if (itemDb == null || (info = itemDb.ItemJump) == null)
        {
            return false;
        }
        m_itemID = itemDb.id;

        itemName.text = itemDb.name;
        itemName.color = GoodsValue.GetColor(itemDb.quality);

        return SetBaseInfo(info, panelNames);
    }

    bool SetEquipInfo(Cfgequipment itemDb, params UIPanelName[] panelNames)
    {
        int[,] info = null;
        if (itemDb == null || (info = itemDb.ItemJump) == null)
        {
            return false;
        }

        itemName.text = itemDb.Name;
        itemName.color = GoodsValue.GetColor(itemDb.QualityType);

        return SetBaseInfo(info, panelNames);
    }

    /// <summary>
    /// Rebuilds the row of source entries from info, where each row holds a menu type, a sub-type
    /// and, for some shops, an extra parameter in column 2. It returns false and closes the panel
    /// when no entry could be made.
    /// </summary>
    bool SetBaseInfo(int[,] info, params UIPanelName[] panelNames)
    {
        bool result = false;
        clone.SetActive(true);
        Vector3 v = Vector3.zero;
        // Unity's Destroy takes effect at the end of the frame, so childCount does not shrink
        // during this loop.
        for (int i = 0; i < parent.transform.childCount; ++i)
        {
            Destroy(parent.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < info.GetLength(0); ++i)
        {
            if (MainMenuPanel.IsActiveMenuActive(info[i, 0], info[i, 1]))
            {
                CfgmainMenu cm = CfgmainMenu.Get(info[i, 0]);

                if (cm != null)
                {
                    // The template's icon and label are set first, and then it is cloned, so each
                    // clone keeps the values for its own row.
                    UIResourPath.SetAllSprite(ResourceType.MainMenu, iconSpr, "MenuIcon_" + (cm.icon));

                    iconName.text = cm.Name;

                    GameObject g = NGUITools.AddChild(parent, clone);
                    if (g != null)
                    {
                        UIEventListener al = UIEventListener.Get(g);
                        // The row index is stored on the listener so the click handler can read
                        // which source was chosen.
                        al.parameter = i;
                        UIEventListener clickListener = UIEventListener.Get(g);
                        clickListener.onClick = _go =>
                        {
                            int _i = (int)UIEventListener.Get(_go).parameter;
                            // Closes this panel and the ImproveForcePanel before navigating. It
                            // then checks again that the menu is active, because the state may
                            // have changed since the entry was built.
                            UIManager.Instance.CloseScene(this,true);
                            ImproveFoece.ImproveForcePanel.Close();
                            if (MainMenuPanel.IsActiveMenuActive(info[_i, 0], info[_i, 1]))
                            {  
                                //特殊数据特殊处理
                                if (info[_i, 0] == (int)TMenuType.SHOP)
                                {
                                    // For shops, column 2 and the item ID are passed so the target
                                    // shop can open on that item. m_itemID is then reset so a
                                    // later jump does not reuse it.
                                    if (info[_i, 1] == (int)TShopType.SHOP_ZHOUBIAN)
                                    {
                                        Shop.ShopPanel.SetOpenParam(info[_i, 2], m_itemID);
                                    }
                                    else if (info[_i, 1] == (int)TShopType.SHOP_MISSTERY)
                                    {
                                        Shop.SecretShop.m_openSelectItem = m_itemID;
                                    }

                                    m_itemID = 0;

                                }                                
                                else if (info[_i, 0] == (int)TMenuType.RES_EXCHANGE)
                                {
                                    ResExchangePanel.m_openSelectItemID = m_itemID;
                                    m_itemID = 0;
                                }

                                MainMenuPanel.MainMenuFunc((TMenuType)info[_i, 0], info[_i, 1]);

                                
                            }
                            else
                            {
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_getPathFail));
                            }
                        };
                        // Entries are laid out left to right, 130 units apart: x = 0, 130, 260 and
                        // so on.
                        g.transform.localPosition = v;
                        v.x += 130;
                    }
                }
            }
        }       
        // v stays zero only if no entry was added.
        if (v == Vector3.zero)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_getPathFail));
            UIManager.Instance.CloseScene(this, true);
            result = false;
        }
        else
        {
            result =  true;
        }
        clone.SetActive(false);
        // Example: three entries leave v.x = 390, so the background width is 430. One entry gives
        // 170, which is raised to the minimum of 300.
        int n = (int)v.x + 40;
        bgSpr.width = (n > 300 ? n : 300);
        // 居中显示
        v.x -= 130;
        // After subtracting 130, v.x is the x of the last entry. Moving the container left by half
        // of it centres the row. With three entries they sit at -130, 0 and 130 around the
        // original position.
        parent.transform.localPosition = m_parentPos - v / 2f;
        return result;
    }

    /// <summary>
    /// 执行途径功能
    /// </summary>
    /// <param name="jumpPath"></param>
    public static void JumpFunc(int[,] jumpPath)
    {
        // Runs the menu function of the first active source row and stops there, without showing
        // the panel. It logs an error if no row is active.
        int[,] info = null;
        if ((info = jumpPath) == null)
        {
            return;
        }
        if (info.GetLength(0) <= 0)
        {
            return;
        }

        for (int i = 0; i < info.GetLength(0); ++i)
        {
            if (MainMenuPanel.IsActiveMenuActive(info[i, 0], info[i, 1]))
            {
                ImproveFoece.ImproveForcePanel.Close();

                if (MainMenuPanel.IsActiveMenuActive(info[i, 0], info[i, 1]))
                {
                    MainMenuPanel.MainMenuFunc((TMenuType)info[i, 0], info[i, 1]);
                    return;
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.resource_getPathFail));
                }
            }
        }
        Debug.LogError("ID 为 {0} 的Item似乎没有配置有效的获取途径，或者在目前游戏进度在配置中没有激活的获取途径！");
    }

    /// <summary>
    /// These references are filled in OnUIResLoaded. clone is the hidden template that entries are
    /// copied from, and parent holds those copies.
    /// </summary>
    private Transform offsetTrs = null;
    private UILabel itemName = null;
    private GameObject parent = null;
    private Vector3 m_parentPos = Vector3.zero;
    private GameObject clone = null;
    private UISprite iconSpr = null;
    private UILabel iconName = null;
    private UISprite bgSpr = null;
    public UILabel m_title = null;

    private bool jumpToDailyGoddessTab = false;

    private bool m_isItem = false;

    private UIPanelName[] m_panelNames;
    private Cfgitem m_itemDb;
    /// <summary>
    /// Static, so it is shared by every instance and read by the click handlers after SetJumpInfo
    /// stores it.
    /// </summary>
    static int m_itemID = 0;
    private Cfgequipment m_equipDb;
}
