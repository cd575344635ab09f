/*
 * Drives the merchant purchase window: it lists the goods handed to SetParameters, shows the
 * picked item's details and cost, lets the player choose a quantity, and sends a buy request over
 * the network. SetParameters passes the goods to a ShopPropItem grid, and the grid calls back into
 * ShowPropInfo when a row is clicked. ShowPropInfo sets m_curItem, m_price and m_maxNum, which
 * every quantity control and ShowMoneyNum then read. Balances are kept as text in the two top
 * money labels: InitMoney fills them, OnWealthChange refreshes them, and SetMaxNum parses them
 * back to cap the quantity. Each frame OnUpdate repeats held add or minus presses and closes the
 * window once the merchant is out of range.
 */
using System;
using System.Collections.Generic;
using Common;
using Database;
using PelnoTra;
using Locale;
using Network.Messages;
using UnityEngine;

public class NPCShopPanel : UIScene
{
    /// <summary>
    /// Distance in world units. ChangeDistance closes the panel once the merchant is farther than
    /// this from the player; it allows the talk distance (PlayerBT: 7, 8 mounted, plus the NPC's
    /// body radius) at which the player opens the shop.
    /// </summary>
    private const float maxDis = 10f;
    /// <summary>
    /// Looked up lazily by ChangeDistance from m_npcCode; both stay null until the active scene
    /// returns them.
    /// </summary>
    private Npc npc;
    private LocalPlayer localPlayer;

	private Transform m_offset;

    private UILabel m_npcName;

    /// <summary>
    /// Grid component added at load time onto the goods list; it builds one clickable clone per
    /// goods entry and reports clicks back through ShowPropInfo.
    /// </summary>
    private ShopPropItem propItem;
    private UILabel m_coin;

    private UILabel m_diamond;

    protected Transform buyInfor;
    private UILabel m_needMoney;
    private UISprite m_moneyBg;
    private GameObject m_buyNum;
    private UILabel m_buyNumLabl;
    private UIInput m_buyNuminput;
    private GameObject m_addButton;
    private GameObject m_minusButton;
    private GameObject m_maxButton;
    private GameObject m_buyButton;
    private GameObject m_closeButton;

    protected Transform showMessage;
    private UILabel m_itemDescribe;
    protected UILabel m_itemName;
    private UISprite m_itemPic;
    private UISprite m_picQuality;
    private UISprite m_picQualityBg;
    private UISprite m_nameBg;
    private UILabel m_type;
    private UILabel m_level;

    /// <summary>
    /// Last state applied by HideBtn, which returns early when the new state matches it; starting
    /// at true means the first call changes nothing when the item allows more than one unit.
    /// </summary>
    private bool isShowBtn = true;
    private UISprite m_addButtonSpr;
    private UISprite m_minusButtonSpr;
    private UISprite m_maxButtonSpr;
    private BoxCollider m_addButtonBox;
    private BoxCollider m_minusButtonBox;
    private BoxCollider m_maxButtonBox;
    private UILabel m_maxButtonLabel;

    /// <summary>
    /// Goods entry last picked in the grid; null until the first pick, and every quantity handler
    /// and OnClick_Buy does nothing while it is null.
    /// </summary>
    protected LookInfoItem m_curItem = null;
    /// <summary>
    /// Stack limit of the picked goods from the item config, or 1 for equipment, kept so
    /// OnWealthChange can rerun SetMaxNum with it.
    /// </summary>
    private int itemMaxCount;
    /// <summary>
    /// True when the money labels show Diamond and BindDiamond (goods of type 103 or 105), false
    /// for Gold and BindGold; OnWealthChange uses it to route each attribute to its label.
    /// </summary>
    private bool m_diamondPair;

    /// <summary>
    /// Scene code of the merchant; while it is zero, ChangeDistance skips the lookup and never
    /// closes the panel.
    /// </summary>
    private ulong m_npcCode;

    /// <summary>
    /// Quantity bounds and unit price of the picked goods; the handlers clamp m_curNum to the range
    /// 1 to m_maxNum when they change it, and the cost shown is m_curNum times m_price.
    /// </summary>
    protected int m_maxNum;
    protected int m_curNum;
    protected uint m_price;

    /// <summary>
    /// curTime is when the add or minus button was last pressed; chanegTime is when a held press
    /// last stepped the count, and ChangeBuyNum uses it to pace the repeats.
    /// </summary>
    private float curTime;
    private float chanegTime;

    /// <summary>
    /// Set while the add or minus button is held down; OnUpdate passes them to ChangeBuyNum each
    /// frame.
    /// </summary>
    protected bool addIsPress;
    protected bool minusIsPress;

    #region 头部相关变量
    private UISprite moneySprite1;
    private UISprite moneySprite2;
    private GameObject hallBtn;
    #endregion

	/// <summary>
	/// Caches each widget by its child path in the loaded layout, wires the button, drag and input
	/// handlers, subscribes to wealth changes and fills the first labels. When no goods have been
	/// picked yet, m_curNum and m_price are still 0, so the first ShowMoneyNum shows a cost of 0
	/// against the Gold balance.
	/// </summary>
	protected override void OnUIResLoaded()
	{
        m_offset = rootTransform.FindChild("Anchor/Offset");

		GameObject tempPropItem = m_offset.FindChild ("Package/Panel/Sprite").gameObject;
        if (tempPropItem != null)
        {
            propItem = tempPropItem.AddComponent<ShopPropItem>();
            if (propItem != null)
            {
                propItem.maxColumns = 2;
                propItem.spacing = 285;
                propItem.padding = 90;
                propItem.SetNPCShopPanel = this;
                // Template row that the grid fills with each entry's data and then clones.
                propItem.targetItem = m_offset.FindChild("_BoxClone").gameObject;
            }
        }
        // Scroll view of the goods list, reset by SetDragAmount after the grid has added all rows.
        scroll = m_offset.FindChild("Package/Panel").GetComponent<UIScrollView>();
        
        m_coin = m_offset.FindChild("Money/Coin").GetComponent<UILabel>();
        hallBtn = m_offset.FindChild("Money/HallButton").gameObject;
        m_diamond = m_offset.FindChild("Money/Diamond").GetComponent<UILabel>();

        buyInfor = m_offset.FindChild("BuyInfo");
        m_addButton = buyInfor.FindChild("AddButton").gameObject;
        m_buyButton = buyInfor.FindChild("BuyButton").gameObject;
        m_minusButton = buyInfor.FindChild("MinusButton").gameObject;
        m_maxButton = buyInfor.FindChild("MaxButton").gameObject;

        m_buyNum = buyInfor.FindChild("BuyNum").gameObject;
        m_buyNumLabl = m_buyNum.transform.GetComponent<UILabel>();
        m_buyNuminput = m_buyNum.transform.GetComponent<UIInput>();

        m_needMoney = buyInfor.FindChild("NeedMoney").GetComponent<UILabel>();
        m_moneyBg = m_needMoney.transform.FindChild("BG").GetComponent<UISprite>();


        showMessage = m_offset.FindChild("ShowMessage");
        m_itemDescribe = showMessage.FindChild("Describe").GetComponent<UILabel>();
        m_itemName = showMessage.FindChild("Name").GetComponent<UILabel>();
        m_nameBg = showMessage.FindChild("Name/BG").GetComponent<UISprite>();
        m_itemPic = showMessage.FindChild("Picture").GetComponent<UISprite>();
        m_picQuality = showMessage.FindChild("Picture/Quality").GetComponent<UISprite>();
        m_picQualityBg = showMessage.FindChild("Picture/QualityBG").GetComponent<UISprite>();
        m_type = showMessage.FindChild("Type").GetComponent<UILabel>();
        m_level = showMessage.FindChild("Level").GetComponent<UILabel>();
        // Currency icons next to the two balances; InitMoney switches them between the gold and
        // diamond sprites.
        moneySprite1 = m_offset.Find("Money/Coin/Sign").GetComponent<UISprite>();
        moneySprite2 = m_offset.Find("Money/Diamond/Sign").GetComponent<UISprite>();

        m_addButtonSpr = m_addButton.GetComponent<UISprite>();
        m_minusButtonSpr = m_minusButton.GetComponent<UISprite>();
        m_maxButtonSpr = m_maxButton.GetComponent<UISprite>();

        m_addButtonBox = m_addButton.GetComponent<BoxCollider>();
        m_minusButtonBox = m_minusButton.GetComponent<BoxCollider>();
        m_maxButtonBox = m_maxButton.GetComponent<BoxCollider>();
        m_maxButtonLabel = m_maxButton.transform.FindChild("Label").GetComponent<UILabel>();

        // Add and minus listen to press and release rather than click, so a short tap steps once
        // and a long hold repeats through OnUpdate.
        UIEventListener.Get(m_addButton).onPress += OnClick_Add;
        UIEventListener.Get(m_minusButton).onPress += OnClick_Minus;
        UIEventListener.Get(m_maxButton).onClick += OnClick_Max;
        UIEventListener.Get(m_buyButton).onClick += OnClick_Buy;
        // Dragging over the number changes it by the horizontal drag delta.
        UIEventListener.Get(m_buyNum).onDrag += OnDrag_BuyNum;
        UIEventListener.Get(hallBtn).onClick += OnHallBtn;
        // Typed numbers go through OnInputChange, which accepts only values in range.
        EventDelegate.Add(m_buyNuminput.onChange, OnInputChange);

        ShowMoneyNum();
        GetBroadcast();
        SetName();
	}
    /// <summary>
    /// 输入框改变
    /// </summary>
    public void OnInputChange()
    {
        short inputNum;
        // short.TryParse rejects values above 32767, and any value over m_maxNum is ignored, so
        // the label keeps the last valid number. Values of zero or below are ignored the same way.
        if (short.TryParse(m_buyNuminput.value, out inputNum) && inputNum >= 1 && inputNum <= m_maxNum)
        {
            m_curNum = inputNum;
            ShowMoneyNum();
        }
    }
    
    /// <summary>
    /// 是否激活显示信息面板
    /// </summary>
    public void SetActiveShowMessage(bool active)
    {
        if (showMessage != null)
            showMessage.gameObject.SetActive(active);
    }

    private UIScrollView scroll;
    /// <summary>
    /// Lets the grid reset the list's scroll position once every row has been added.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        scroll.SetDragAmount(x, y, updateScrollbars);
    }

    /// <summary>
    /// Switches to the general shop: closes the shop container if it is open, closes the player
    /// info panel, then opens the shop panel on its coin tab.
    /// </summary>
    void OnHallBtn(GameObject go)
    {
        NPCShopContainerPanel panel = UIManager.Instance.FindUISceneByType<NPCShopContainerPanel>(false);
        if (panel != null)
            NPCShopContainerPanel.Close();
        PlayerInfo_Panel.PlayerInfoPanel.Close();
        NewShopPanel newShopPanel=NewShopPanel.Open(NewShopPanel.ShopPanelType.ShopPanel);
        newShopPanel.m_shopPanel.OpenCoinTab();
    }
    /// <summary>
    /// Runs both repeat steps every frame, and only the one whose button is held does anything; the
    /// distance check then may close the panel.
    /// </summary>
    public override void OnUpdate()
    {
        ChangeBuyNum(addIsPress, true);
        ChangeBuyNum(minusIsPress, false);
        ChangeDistance();
    }
    //设置名称
    protected void SetName()
    {
        m_buyButton.transform.FindChild("Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.fashion_buy);
    }
    /// <summary>
    /// 获取广播
    /// </summary>
    protected void GetBroadcast()
    {
        // Paired with the removal in OnPreDestroy so the handler does not outlive the panel.
        Game.Sig.property.slot_AttributeChange_int += OnWealthChange;
    }
    /// <summary>
    /// 窗口释放时执行的内容
    /// </summary>
    protected override void OnPreDestroy()
    {
        Game.Sig.property.slot_AttributeChange_int -= OnWealthChange;
    }
    /// <summary>
    /// 设置参数
    /// </summary>
    public void SetParameters(uint npcId,ulong npcCode, List<LookInfoItem> itemList)
    {
        if (propItem != null)
        {
            propItem.Initialize(itemList);
        }
        m_npcCode = npcCode;
        InitMoney(itemList);
    }
    /// <summary>
    /// 初始化左上角货币
    /// </summary>
    /// <param name="itemList"></param>
    private void InitMoney(List<LookInfoItem> itemList)
    {
        // Only the first entry's m_type picks the currency pair for the whole list; a type other
        // than 100, 103 or 105 matches no case and leaves the labels, icons and m_diamondPair as
        // they were.
        if(itemList!=null&&itemList.Count>0)
        {
            int type = itemList[0].m_type;
            switch(type)
            {
                // Type 100 shows Gold and BindGold from LPersistentData.
                case 100:
                    m_coin.text = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold).ToString();
                    m_diamond.text = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindGold).ToString();
                    moneySprite1.spriteName = "Money";
                    moneySprite2.spriteName = "GoldLock";
                    m_diamondPair = false;
                    break;
                // Types 103 and 105 both show Diamond and BindDiamond.
                case 103:
                case 105:
                    m_coin.text = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond).ToString();
                    m_diamond.text = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond).ToString();
                    moneySprite1.spriteName = "Diamond";
                    moneySprite2.spriteName = "Diamond_lock";
                    m_diamondPair = true;
                    break;
            }
        }
        else
        {
            // With no goods, the Gold pair is read from the active scene's local player instead of
            // from LPersistentData.
            m_diamondPair = false;
            InitializeWealth();
        }
    }

    /// <summary>
    /// 点击加按钮
    /// </summary>
    protected void OnClick_Add(GameObject go, bool isPressed)
    {
        if (m_curItem != null)
        {
            if (isPressed)
                curTime = Time.time;
            this.addIsPress = isPressed;
            if (!isPressed)
            {
                if ((Time.time - curTime) <= 0.5)
                {
                    m_curNum++;
                    m_buyNuminput.value = Convert.ToString(m_curNum);
                    m_curNum = m_curNum > m_maxNum ? m_maxNum : m_curNum;
                    ShowMoneyNum();
                }
            }
        }
    }
    /// <summary>
    /// 点击减按钮
    /// </summary>
    protected void OnClick_Minus(GameObject go, bool isPressed)
    {
        if (m_curItem != null)
        {
            if (isPressed)
                curTime = Time.time;
            this.minusIsPress = isPressed;
            if (!isPressed)
            {
                if ((Time.time - curTime) <= 0.5)
                {
                    m_curNum--;
                    m_buyNuminput.value = Convert.ToString(m_curNum);
                    m_curNum = m_curNum < 1 ? 1 : m_curNum;
                    ShowMoneyNum();
                }
            }
        }
    }
    /// <summary>
    /// 点击最大值按钮
    /// </summary>
    protected void OnClick_Max(GameObject go)
    {
        if (m_curItem != null)
        {
            m_curNum = m_maxNum;
            m_buyNuminput.value = Convert.ToString(m_curNum);
            ShowMoneyNum();
        }
    }
    /// <summary>
    /// 拖动购买数量
    /// </summary>
    protected void OnDrag_BuyNum(GameObject go, Vector2 num)
    {
        if (m_curItem != null)
        {
            m_curNum += (int)num.x;
            m_curNum = m_curNum > m_maxNum ? m_maxNum : m_curNum;
            m_curNum = m_curNum < 1 ? 1 : m_curNum;
            m_buyNuminput.value = Convert.ToString(m_curNum);
            ShowMoneyNum();
        }
    }
    /// <summary>
    /// 显示花费金额
    /// </summary>
    protected void ShowMoneyNum()
    {
        m_buyNumLabl.text = Convert.ToString(m_curNum);
        m_needMoney.text = Convert.ToString(m_curNum * m_price);
        int coinNum = LPersistentData.props.GetBaseProp<int>(m_curItem != null && (m_curItem.m_type == 103 || m_curItem.m_type == 105) ? RolebaseAttribute.Diamond : RolebaseAttribute.Gold);
        // The product is taken in long and narrowed to int; for example, 3 units at 30 gives 90.
        int costNum = (int)(m_curNum * (long)m_price);
        string moneyFormat = "";
        // Affordability is checked against Diamond for items of type 103 or 105, otherwise Gold.
        // Green means the player can afford it, red means they cannot.
        if (coinNum >= costNum)
            moneyFormat = "{0}/[00ff00]{1}[-]";
        else
            moneyFormat = "{0}/[ff0000]{1}[-]";
        // Example: Gold 1,200, price 30, count 3 gives a cost of 90, shown green because 1,200 ≥
        // 90; the balance is passed through UIData.GetStrNum with 4 before display.
        m_needMoney.text = string.Format(moneyFormat, UIData.GetStrNum((ulong)coinNum, 4), costNum);
    }

    /// <summary>
    /// 显示道具信息
    /// </summary>
    /// <param name="info"></param>
    public void ShowPropInfo(LookInfoItem info)
    {
        if (info == null)
            return;
        m_curItem = info;
        Cfgitem itemCfg = Cfgitem.GetFromDict(info.m_itemid);
        Database.Cfgequipment equip = Database.Cfgequipment.GetFromDict(info.m_itemid);
        // For items, info.m_quality was already overwritten from the item config when the grid
        // built the row.
        Color color = Goods.GoodsValue.GetColor(info.m_quality);
        if (itemCfg != null)
        {
            UIResourPath.SetAllIcon(ResourceType.Item, m_itemPic, itemCfg.iconPath.ToString());
            m_itemName.text = itemCfg.name;
            itemMaxCount = itemCfg.maxAmount;
            WordwrapUtil.WrappedUILabel(m_itemDescribe, itemCfg.desc);
            SetMaxNum(itemMaxCount, m_curItem.m_type, m_curItem.m_value);
            m_type.text = Goods.GoodsValue.GetItemType(itemCfg.itemType);
        }
        else if (equip != null)
        {
            UIResourPath.SetAllIcon(ResourceType.Equip, m_itemPic, equip.Icon.ToString());
            m_itemName.text = equip.Name;
            m_itemDescribe.text = TextManager.GetText_S(TextDef.shop_content); 
            m_maxNum = 1;
            itemMaxCount = 1;
            m_type.text = Goods.GoodsValue.GetEquipType(equip.Class, equip.Type);
        }
        else
            return;

        m_nameBg.color = color;
        // Each new pick restarts at one unit at this entry's price; HideBtn then greys the
        // quantity buttons if only one unit can be bought.
        m_curNum = 1;
        m_price = info.m_value;
        m_level.text = info.m_useLevel.ToString();
        UIResourPath.GetQualityGrid(m_picQuality, info.m_quality);
        UIResourPath.SetQualityBgGrid(m_picQualityBg, info.m_quality);
        HideBtn();
        ShowMoneyNum();
    }

    /// <summary>
    /// 设置最大值
    /// </summary>
    protected virtual void SetMaxNum(int itemNum, byte type, uint value)
    {
        m_maxNum = itemNum;
        ulong tempMoneyNum = 0;
        ulong totalMoney = 0;
        switch (NPCShop.GetNpcWealthy(type))
        {
            case RolebaseAttribute.Gold:
                // Parses the label text rather than the attribute, so the cap follows whatever
                // InitMoney or OnWealthChange last wrote; text that is not a plain number adds
                // nothing.
                if (ulong.TryParse(m_coin.text, out tempMoneyNum))
                {
                    totalMoney += tempMoneyNum;
                }
                break;
            case RolebaseAttribute.BindGold:
            case RolebaseAttribute.BindDiamond:
                if (ulong.TryParse(m_diamond.text, out tempMoneyNum))
                {
                    totalMoney += tempMoneyNum;
                }
                if (ulong.TryParse(m_coin.text, out tempMoneyNum))
                {
                    totalMoney += tempMoneyNum;
                }
                break;
            default:
                break;
        }
        // Example: labels 1,000 and 200 under BindGold, price 30 and limit 99 give 1,200 / 30 =
        // 40, so m_maxNum becomes 40 with a two-character input limit.
        tempMoneyNum = totalMoney / value;
        m_maxNum = tempMoneyNum > (ulong)m_maxNum ? m_maxNum : (int)tempMoneyNum;
        // Even with too little money the cap stays at 1, so only the red cost in ShowMoneyNum
        // signals that the player cannot pay.
        m_maxNum = m_maxNum > 1 ? m_maxNum : 1;
        // Limits typing to as many digits as m_maxNum has, for example 3 for a cap of 250.
        m_buyNum.GetComponent<UIInput>().characterLimit = m_maxNum.ToString().Length;
        
    }
    /// <summary>
    /// 隐藏按钮
    /// </summary>
    protected void HideBtn()
    {
        bool isShow = false;
        Color c = new Color(0.5f, 0.5f, 0.5f);
        if (m_maxNum > 1)
        {
            c = new Color(1f, 1f, 1f);
            isShow = true;
        }
        if (isShow == isShowBtn)
            return;
        isShowBtn = isShow;
        m_addButtonSpr.color = c;
        m_minusButtonSpr.color = c;
        m_maxButtonSpr.color = c;
        m_addButtonBox.enabled = isShowBtn;
        m_minusButtonBox.enabled = isShowBtn;
        m_maxButtonBox.enabled = isShowBtn;
        m_maxButtonLabel.color = c;
    }
    /// <summary>
    /// 点击购买按钮
    /// </summary>
    /// <param name="go"></param>
    protected virtual void OnClick_Buy(GameObject go)
    {
        if (m_curItem != null)
        {
            ButtonInformation buttonSure = new ButtonInformation();
            ButtonInformation buttonCancel = new ButtonInformation();
            buttonSure.buttonName = TextManager.GetText_S(TextDef.fashion_buy);
            buttonSure.buttonFunc = SureButton;
            buttonCancel.buttonName = TextManager.Instance.GetTextCancel();
            string _msg = TextManager.GetText_S(TextDef.shop_buyTip);

            if (m_curItem.m_type == 103)
            {
                _msg = TextManager.GetText_S(TextDef.needforspeedtext7);
            }
            else if (m_curItem.m_type == 105)
            {
                _msg = TextManager.GetText_S(TextDef.needforspeedtext8);
            }
            string _msg1 = string.Format(_msg, m_curNum, m_itemName.text, m_curNum * m_price);
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, _msg1, buttonSure, buttonCancel, 0, MsgPriority.Low, true, true);
        }
    }
    /// <summary>
    /// 点击确定购买
    /// </summary>
    protected virtual void SureButton()
    {
        PlayerInfo_Panel.PlayerInfoPanel playerInfoPanel = UIManager.Instance.FindUISceneByType<PlayerInfo_Panel.PlayerInfoPanel>(false);
        if (playerInfoPanel != null)
        {
            U2GS_BuyItemAtShopIDRequest shopRequest = new U2GS_BuyItemAtShopIDRequest();
            shopRequest.m_itemid = m_curItem.m_itemid;
            shopRequest.m_shopID = (ulong)Cfgglobalsetup.GetInt("nPC_Shop_ID");
            shopRequest.m_number = (ushort)m_curNum;
            Network.Networker.Instance.SendMessage(shopRequest);
            EventSound.play(EventSound.TEvent.Buy, false);
            m_curNum = 1;
            
            ShowMoneyNum();
            NPCShop.oldBuySortId = m_curItem.m_sortid;
            return;
        }
            
            U2GS_BuyItemAtNpcStoreRequest msg = new U2GS_BuyItemAtNpcStoreRequest();
            msg.m_itemid = m_curItem.m_itemid;
            msg.m_npccode = m_npcCode;
            msg.m_number = (ushort)m_curNum;
            Network.Networker.Instance.SendMessage(msg);
            EventSound.play(EventSound.TEvent.Buy, false);
            m_curNum = 1;
            ShowMoneyNum();

            NPCShop.oldBuySortId = m_curItem.m_sortid;
    }
    /// <summary>
    /// 金额改变
    /// </summary>
    protected void OnWealthChange(Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (character != null)
        {
            if (character.IsLocalPlayer())
            {
                // Each balance updates its label only when it belongs to the pair InitMoney chose.
                if ((type == RolebaseAttribute.Gold && !m_diamondPair) || (type == RolebaseAttribute.Diamond && m_diamondPair))
                {
                    m_coin.text = ((uint)value).ToString();
                    ShowMoneyNum();
                }
                else if ((type == RolebaseAttribute.BindGold && !m_diamondPair) || (type == RolebaseAttribute.BindDiamond && m_diamondPair))
                {
                    m_diamond.text = ((uint)value).ToString();
                }
                if (m_curItem != null)
                {
                    SetMaxNum(itemMaxCount, m_curItem.m_type, m_curItem.m_value);
                }
            }
        }
    }
    /// <summary>
    /// 数据刷新，避免初始化赋值为0或infbig
    /// </summary>
    protected void InitializeWealth()
    {
        Scene tempScene = WorldState.activeScene;
        if (tempScene != null)
        {
            Character tempCharacter = tempScene.GetLocalPlayer();

            if (tempCharacter != null && tempCharacter.props != null)
            {
                m_coin.text = ((uint)tempCharacter.props.GetBaseProp<int>(RolebaseAttribute.Gold)).ToString();
                m_diamond.text = ((uint)tempCharacter.props.GetBaseProp<int>(RolebaseAttribute.BindGold)).ToString();
            }
        }
    }
    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    /// <param name="go"></param>
    protected void OnClick_Close(GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }
    /// <summary>
    /// 加减buyNum
    /// </summary>
    protected void ChangeBuyNum(bool isPress, bool isAdd)
    {
        if (isPress && (Time.time - curTime) > 0.5 && (Time.time - curTime) <= 1.5 && (Time.time - chanegTime) > 0.1)
        {
            if (isAdd)
            {
                m_curNum++;
                m_curNum = m_curNum > m_maxNum ? m_maxNum : m_curNum;
            }
            else
            {
                m_curNum--;
                m_curNum = m_curNum < 1 ? 1 : m_curNum;
            }
            ShowMoneyNum();
            chanegTime = Time.time;
        }
        if (isPress && (Time.time - curTime) > 1.5 && (Time.time - chanegTime) > 0.01)
        {
            if (isAdd)
            {
                m_curNum += 1;
                m_curNum = m_curNum > m_maxNum ? m_maxNum : m_curNum;
            }
            else
            {
                m_curNum -= 1;
                m_curNum = m_curNum < 1 ? 1 : m_curNum;
            }
            ShowMoneyNum();
            chanegTime = Time.time;
        }
    }
    /// <summary>
    /// 一旦距离大于所定距离就关闭面板
    /// </summary>
    protected void ChangeDistance()
    {
        if (npc != null && localPlayer != null)
        {
            if (Vector3.Distance(npc.position, localPlayer.position) > maxDis)
            {
                OnClick_Close(null);
                return;
            }
        }
        else
        {
            if (m_npcCode == 0)
                return;
            Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                npc = scene.Find<Npc>(m_npcCode);
                localPlayer = scene.GetLocalPlayer();
            }
        }
    }
}
