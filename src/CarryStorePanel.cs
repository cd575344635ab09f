/*
 * Shows a shop list of item and equipment entries received from the shop manager, lets the player
 * pick one and choose a quantity, and sends a confirmed purchase to the server. Loading the UI
 * caches widgets and subscribes to the item-list and attribute-change events. Each received list
 * is sorted and laid out over several frames by a coroutine, which selects the first entry.
 * Selecting an entry fills the detail area and resets the quantity, and every quantity change goes
 * through one clamping setter that refreshes the cost text. Subscriptions and hold-to-repeat
 * timers are removed when the panel is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;
using Shop;
using UnityEngine;
using Locale;
using PelnoTra;
using Goods;
using Database;
using Game;

public class CarryStorePanel : UIScene
{
    /// <summary>
    /// Tells the owner screen (the role's bag) when this panel closes (false); cleared then.
    /// </summary>
    public event Action<bool> OnOpen_Closed;

    /// <summary>
    /// Reuses the panel if the UI manager already knows one, only reactivating it; otherwise it is
    /// loaded from the prefab path. Either way that instance is returned.
    /// </summary>
    public static CarryStorePanel Open()
    {
        var scene = Common.UIManager.Instance.FindUISceneByType<CarryStorePanel>();
        if (scene == null)
        {
            scene =  Common.UIManager.Instance.OpenScene<CarryStorePanel>("UI/Panel/CarryStorePanel/CarryStorePanel");
        }
        else
        {
            scene.gameObject.SetActive(true);
        }
        return scene;
    }

    public static void Close()
    {
        var scene = Common.UIManager.Instance.FindUISceneByType<CarryStorePanel>();
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }

    Transform m_buyInfoTrans;
    Transform m_commodityList;
    Transform m_commodityInfo;
    UISprite m_commodityQuality;
    UISprite m_commodityIcon;
    UILabel m_commodityName;
    UILabel m_commodityLevel;
    UILabel m_commodityType;
    UILabel m_commodityDesc;
    UILabel m_commodityProduct;
    UIInput m_buyNumText;
    UISprite m_costIcon;
    UILabel m_costText;
    GameObject m_selectCommodity;

    int m_itemMaxNum;                 //最多购买数量
    int m_buyNum;                     //购买数量
    int m_costType;                   //消耗类型
    int m_price;                      //消耗数量

    /// <summary>
    /// Timer ids for the held Sub and Add buttons, kept so that releasing the button or destroying
    /// the panel can cancel the repeating timer.
    /// </summary>
    int m_timerIndex_1 = 0;
    int m_timerIndex_2 = 0;

    /// <summary>
    /// Write-only quantity that clamps to at least 1, then to at most m_itemMaxNum, and redraws the
    /// field and cost. The upper bound is applied last: with a max of 99, a value of 120 becomes 99
    /// and 0 becomes 1, but a max of 0 yields 0.
    /// </summary>
    int buyNum
    {
        set
        {
            m_buyNum = value;
            m_buyNum = Mathf.Max(1, m_buyNum);
            m_buyNum = Mathf.Min(m_itemMaxNum, m_buyNum);

            SetNumAndCost();
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        m_buyInfoTrans = _rootTransform.Find("BuyInfo");
        m_commodityList = _rootTransform.Find("CommodityList");
        m_commodityInfo = m_buyInfoTrans.Find("Commodity");
        m_commodityQuality = m_commodityInfo.Find("Quality").GetComponent<UISprite>();
        m_commodityIcon = m_commodityInfo.Find("Icon").GetComponent<UISprite>();
        m_commodityName = m_commodityInfo.Find("Name").GetComponent<UILabel>();
        m_commodityLevel = m_commodityInfo.Find("Level").GetComponent<UILabel>();
        m_commodityType = m_commodityInfo.Find("Type").GetComponent<UILabel>();
        m_commodityDesc = m_commodityInfo.Find("Desc").GetComponent<UILabel>();
        m_commodityProduct = m_commodityInfo.Find("Product").GetComponent<UILabel>();
        m_buyNumText = m_buyInfoTrans.Find("BuyNum/BG").GetComponent<UIInput>();
        Transform cost = m_buyInfoTrans.Find("Cost");
        m_costIcon = cost.Find("Icon").GetComponent<UISprite>();
        m_costText = cost.Find("Value").GetComponent<UILabel>();

        // The purchase area stays hidden until SetCommodityInfo has a selected entry to show.
        m_buyInfoTrans.gameObject.SetActive(false);

        // InitEvent looks up buttons under m_buyInfoTrans and hooks m_buyNumText, so it must run
        // after those fields are set.
        InitEvent();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();

        // Unhooks the handlers added in InitEvent so that the manager and the attribute signal
        // stop calling into a destroyed panel. The shop manager instance is null-checked first
        // because it may be null here.
        if(Singleton<ShopManager>.Instance != null)
            Singleton<ShopManager>.Instance.OnItemListRecv -= InitData;
        Sig.property.slot_AttributeChange_int -= CharacterAttributeChanged;

        TimerUtil.RemoveTimeOut(m_timerIndex_1);
        TimerUtil.RemoveTimeOut(m_timerIndex_2);

        if (OnOpen_Closed != null)
        {
            OnOpen_Closed(false);
        }
        OnOpen_Closed = null;
    }

    void InitEvent()
    {
        Singleton<ShopManager>.Instance.OnItemListRecv += InitData;
        Sig.property.slot_AttributeChange_int += CharacterAttributeChanged;

        UIEventListener.Get(_rootTransform.Find("Title/Close").gameObject).onClick += OnClick_Close;
        UIEventListener.Get(m_buyInfoTrans.Find("Sub").gameObject).onClick += OnClick_SubNum;
        UIEventListener.Get(m_buyInfoTrans.Find("Add").gameObject).onClick += OnClick_AddNum;
        UIEventListener.Get(m_buyInfoTrans.Find("Sub").gameObject).onPress += OnClick_SubNumPress;
        UIEventListener.Get(m_buyInfoTrans.Find("Add").gameObject).onPress += OnClick_AddNumPress;
        UIEventListener.Get(m_buyInfoTrans.Find("Max").gameObject).onClick += OnClick_MaxNum;
        UIEventListener.Get(m_buyInfoTrans.Find("Cost/Add").gameObject).onClick += OnClick_AddCoin;
        UIEventListener.Get(m_buyInfoTrans.Find("Buy").gameObject).onClick += OnClick_Buy;
        // Typing in the quantity field, pressing submit and losing focus each lead either to the
        // quantity setter or to a reset to 1.
        EventDelegate.Add(m_buyNumText.onChange, delegate () { OnDrag_ChangeNum(); });
        EventDelegate.Add(m_buyNumText.onSubmit, delegate () { OnSubmit(); });
        m_buyNumText.SelectCallBack += delegate (bool b) { OnSelect(b); };
    }

    /// <summary>
    /// Called with each item list the shop manager delivers; lists that arrive before the UI has
    /// loaded are dropped. The list is sorted in place, ascending by m_sortid, using the difference
    /// cast to int.
    /// </summary>
    void InitData(List<LookInfoItem> itemList)
    {
        if (!hasLoaded)
            return;

        itemList.Sort(delegate (LookInfoItem a, LookInfoItem b) {
            return (int)(a.m_sortid - b.m_sortid);
        });

        StartCoroutine(LoadAllItem(itemList));
    }

    /// <summary>
    /// Lays the sorted entries onto the grid. Existing children are reused in order, and once they
    /// run out child 0 is cloned as a template, so the grid must hold at least one child. Rows left
    /// over from a longer earlier list are hidden afterwards.
    /// </summary>
    IEnumerator LoadAllItem(List<LookInfoItem> itemList)
    {
        Transform commodity = null;
        LookInfoItem itemInfo = null;
        for (int i = 0; i < itemList.Count; i++)
        {
            itemInfo = itemList[i];

            if (i < m_commodityList.childCount)
            {
                commodity = m_commodityList.GetChild(i);
            }
            else
            {
                commodity = (UnityEngine.Object.Instantiate(m_commodityList.GetChild(0), m_commodityList)as Transform);
            }
            commodity.gameObject.SetActive(true);
            Common.UnityUtils.Reset(commodity);

            Transform commodityIcon = commodity.Find("Icon");
            // A reused row may still hold the icon built for a previous entry, so that icon is
            // destroyed before the new one is set.
            if(commodityIcon.childCount > 0)
                GameObject.Destroy(commodityIcon.GetChild(0).gameObject);
            
            Transform commodityCost = commodity.Find("CostIcon");
            UISprite commodityCostIcon = commodityCost.GetComponent<UISprite>();
            UILabel commodityName = commodity.Find("Name").GetComponent<UILabel>();
            UILabel commodityPrice = commodity.Find("Prices").GetComponent<UILabel>();

            UIEventListener uiEvent = UIEventListener.Get(commodity.gameObject);
            Cfgitem itemCfg = null;

            itemCfg = Cfgitem.GetFromDict(itemInfo.m_itemid);
            // Ids below 30000 that have an item config are drawn as items, and anything else is
            // looked up as equipment. An id found in neither table leaves a blank row with no
            // parameter and has one OnClick_Commodity subscription removed.
            if (itemCfg != null && itemInfo.m_itemid < 30000)
            {
                ItemSet.SetItem(commodityIcon.gameObject, itemCfg.id, 0);
                commodityName.color = GoodsValue.GetColor(itemCfg.quality);
                commodityName.text = itemCfg.name;
                commodityPrice.text = itemInfo.m_value.ToString();

                uiEvent.parameter = itemInfo;
                uiEvent.onClick += OnClick_Commodity;
            }
            else
            {
                Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemInfo.m_itemid);
                if (equipCfg != null)
                {
                    ItemSet.SetEquip(commodityIcon.gameObject, equipCfg.ID, false, false, equipCfg.QualityType);
                    commodityName.color = GoodsValue.GetColor(equipCfg.QualityType);
                    commodityName.text = equipCfg.Name;
                    commodityPrice.text = itemInfo.m_value.ToString();

                    uiEvent.parameter = itemInfo;
                    uiEvent.onClick += OnClick_Commodity;
                }
                else
                {
                    commodityName.text = "";
                    commodityPrice.text = "";
                    uiEvent.parameter = null;
                    uiEvent.onClick -= OnClick_Commodity;
                }
            }

            // The first entry becomes the selection as soon as it is built, so the detail area
            // fills before the rest of the list is done.
            if (i == 0)
            {
                m_selectCommodity = commodity.gameObject;
                SetCommodityInfo();
            }

            // Yields after i = 1, 6, 11 and so on, so the first frame builds rows 0 and 1 and each
            // later frame builds five more.
            if (i%5 == 1)
                yield return new WaitForEndOfFrame();
        }
        for (int i = itemList.Count; i < m_commodityList.childCount; i++)
        {
            m_commodityList.GetChild(i).gameObject.SetActive(false);
        }

        // Grid layout and the scroll reset wait until all rows exist. The first row's toggle is
        // set on to match the selection made at i == 0.
        m_commodityList.GetComponent<UIGrid>().Reposition();
        m_commodityList.GetComponent<UIScrollView>().ResetPosition();
        m_commodityList.GetChild(0).GetComponent<UIToggle>().SetValue(true);
    }

    /// <summary>
    /// Reads the LookInfoItem stored on the selected row and fills the detail area. The item table
    /// is tried first here for any id, with no 30000 limit. Items allow up to maxAmount copies and
    /// equipment only one.
    /// </summary>
    void SetCommodityInfo()
    {
        LookInfoItem info = UIEventListener.Get(m_selectCommodity).parameter as LookInfoItem;
        if (info == null)
            return;

        Cfgitem itemCfg = Cfgitem.GetFromDict(info.m_itemid);
        if (itemCfg != null)
        {
            m_itemMaxNum = itemCfg.maxAmount;

            UIResourPath.SetQualityBgGrid(m_commodityQuality, itemCfg.quality);
            UIResourPath.SetAllIcon(ResourceType.Item, m_commodityIcon, itemCfg.iconPath.ToString());
            m_commodityName.color = Goods.GoodsValue.GetColor(itemCfg.quality);
            m_commodityName.text = itemCfg.name;
            m_commodityLevel.text = info.m_useLevel + "";
            m_commodityType.text = Goods.GoodsValue.GetItemType(itemCfg.itemType);
            m_commodityDesc.text = itemCfg.desc;

            UIResourPath.SetAllIcon(ResourceType.Public, m_costIcon, UIResourPath.GetMoneyIcon(info.m_type));
        }
        else
        {
            Cfgequipment equipCfg = Cfgequipment.GetFromDict(info.m_itemid);
            if (equipCfg != null)
            {
                m_itemMaxNum = 1;

                UIResourPath.SetQualityBgGrid(m_commodityQuality, equipCfg.QualityType);
                UIResourPath.SetAllIcon(ResourceType.Equip, m_commodityIcon, equipCfg.Icon.ToString());
                m_commodityName.color = Goods.GoodsValue.GetColor(equipCfg.QualityType);
                m_commodityName.text = equipCfg.Name;
                m_commodityLevel.text = info.m_useLevel + "";
                m_commodityType.text = Goods.GoodsValue.GetEquipTypeName(equipCfg.Type);
                m_commodityDesc.text = equipCfg.Explain;

                UIResourPath.SetAllIcon(ResourceType.Public, m_costIcon, UIResourPath.GetMoneyIcon(info.m_type));
            }
        }

        // Price and currency come from the shop entry. Setting buyNum to 1 both resets the
        // quantity and redraws the cost for the new entry.
        m_costType = info.m_type;
        m_price = (int)info.m_value;
        buyNum = 1;
        m_buyInfoTrans.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes the quantity into the field and shows the total as cost/balance. The balance is read
    /// only for gold or diamond, so any other currency type shows 0. For a price of 300 and a
    /// quantity of 50 the total is 15000, shown as 1.5 with the ten-thousand text.
    /// </summary>
    void SetNumAndCost()
    {
        m_buyNumText.value = m_buyNum.ToString();

        int tCost = m_buyNum * m_price;

        int tMy = 0;
        if (m_costType == (int)RolebaseAttribute.Gold)
        {
            tMy = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold);
        }
        else if (m_costType == (int)RolebaseAttribute.Diamond)
        {
            tMy = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        }

        string sMy = "";
        // Amounts of 10^8 or more are shown with one decimal plus a localized unit, and amounts of
        // 10^4 or more likewise with another unit; for example 25000 becomes "2.5" followed by the
        // ten-thousand text.
        if (tMy >= Mathf.Pow(10, 8))
        {
            float scaledAmount = (float)tMy / Mathf.Pow(10, 8);
            sMy = scaledAmount.ToString("0.0") + Locale.TextManager.GetText_S(Locale.TextDef.common_hundred_million);
        }
        else if (tMy >= Mathf.Pow(10, 4))
        {
            float scaledAmount = (float)tMy / Mathf.Pow(10, 4);
            sMy = scaledAmount.ToString("0.0") + Locale.TextManager.GetText_S(Locale.TextDef.common_ten_thousand);
        }
        else
        {
            sMy = tMy.ToString();
        }

        string sCost = "";
        if (tCost >= Mathf.Pow(10, 8))
        {
            float scaledAmount = (float)tCost / Mathf.Pow(10, 8);
            sCost = scaledAmount.ToString("0.0") + Locale.TextManager.GetText_S(Locale.TextDef.common_hundred_million);
        }
        else if (tCost >= Mathf.Pow(10, 4))
        {
            sCost = (tCost / Mathf.Pow(10, 4)).ToString("0.0") + Locale.TextManager.GetText_S(Locale.TextDef.common_ten_thousand);
        }
        else
        {
            sCost = tCost.ToString();
        }

        m_costText.text = sCost + "/" + sMy;
    }

    /// <summary>
    /// Refreshes the cost text only when the local player's balance changes in the currency the
    /// current entry is priced in.
    /// </summary>
    void CharacterAttributeChanged(Character owner, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (owner != null && owner.IsLocalPlayer())
        {
            if (type == RolebaseAttribute.Gold)
            {
                if (m_costType == (int)RolebaseAttribute.Gold)
                {
                    SetNumAndCost();
                }
            }
            else if (type == RolebaseAttribute.Diamond)
            {
                if (m_costType == (int)RolebaseAttribute.Diamond)
                {
                    SetNumAndCost();
                }
            }
        }
    }

    void OnClick_Close(GameObject go)
    {
        Close();
    }

    //减少数量点击
    void OnClick_SubNum(GameObject go)
    {
        buyNum = m_buyNum - 1;
    }

    //减少数量长按
    void OnClick_SubNumPress(GameObject go, bool isPress)
    {
        // Holding the button starts a TimerUtil timeout that steps the quantity down by one each
        // time it fires, and release cancels it. The this == null test uses Unity's overloaded
        // comparison, which is true once the panel object is destroyed.
        if (isPress)
        {
            m_timerIndex_1 = TimerUtil.SetTimeOut(0.3f, delegate ()
            {
                if (this == null)
                    return;

                buyNum = m_buyNum - 1;
            }, 9999);
        }
        else
        {
            TimerUtil.RemoveTimeOut(m_timerIndex_1);
        }
    }

    //增加数量点击
    void OnClick_AddNum(GameObject go)
    {
        buyNum = m_buyNum + 1;
    }

    //增加数量长按
    void OnClick_AddNumPress(GameObject go,bool isPress)
    {
        // Works like the Sub press handler but steps the quantity up; the setter stops it at
        // m_itemMaxNum.
        if (isPress)
        {
            m_timerIndex_2 = TimerUtil.SetTimeOut(0.3f, delegate ()
            {
                if (this == null)
                    return;

                buyNum = m_buyNum + 1;
            }, 9999);
        }
        else
        {
            TimerUtil.RemoveTimeOut(m_timerIndex_2);
        }
    }

    //拖动改变数量
    void OnDrag_ChangeNum()
    {
        // TryParse overwrites the initial 1 with 0 when parsing fails. Empty or non-numeric text,
        // like zero or a negative number, therefore clears the field and leaves m_buyNum
        // unchanged. A valid value over the limit is clamped and written back: 500 with a max of
        // 99 shows 99.
        int newValue = 1;
        int.TryParse(m_buyNumText.value,out newValue);

        if (newValue <= 0)
        {
            m_buyNumText.value = "";
            return;
        }

        buyNum = newValue;
    }

    // "提交"按钮调用
    void OnSubmit()
    {
        // An empty field left by OnDrag_ChangeNum is restored to 1 here.
        if (m_buyNumText.value == "")
            buyNum = 1;
    }

    // 选中状态变化时调用
    void OnSelect(bool isSelect)
    {
        // Losing focus is handled like a submit, so the field is not left empty.
        if (!isSelect)
            OnSubmit();
    }

    //最大数量
    void OnClick_MaxNum(GameObject go)
    {
        int tMy = 0;
        if (m_costType == (int)RolebaseAttribute.Gold)
        {
            tMy = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold);
        }
        else if (m_costType == (int)RolebaseAttribute.Diamond)
        {
            tMy = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        }

        // Integer division gives the most whole units the balance covers: 1000 gold at a price of
        // 300 gives 3. A balance below the price gives 0, which the setter raises to 1, and the
        // entry's own maximum still applies.
        int maxNum = tMy / m_price;

        buyNum = maxNum;
    }

    //增加金币
    void OnClick_AddCoin(GameObject go)
    {
        
    }

    //购买
    void OnClick_Buy(GameObject go)
    {
		if (m_selectCommodity == null)
			return;
		
		// These checks stop the dialog when nothing is selected or the selected row is a blank one
		// with no entry.
		LookInfoItem commodityInfo = UIEventListener.Get(m_selectCommodity).parameter as LookInfoItem;
		if(commodityInfo == null)
			return;
		
        ButtonInformation buyBtn = new ButtonInformation();
        ButtonInformation cancelBtn = new ButtonInformation();
        buyBtn.buttonName = TextManager.GetText_S(TextDef.fashion_buy);
        // Runs only when the player confirms. m_buyNum is read at that moment, not when the dialog
        // opened. The shop id comes from the global setup and the count is narrowed to ushort. The
        // quantity is reset to 1 after sending.
        buyBtn.buttonFunc = delegate ()
        {
			U2GS_BuyItemAtShopIDRequest msg = new U2GS_BuyItemAtShopIDRequest();
			msg.m_itemid = commodityInfo.m_itemid;
			msg.m_shopID = (ulong)Database.Cfgglobalsetup.GetInt("nPC_Shop_ID");
			msg.m_number = (ushort)m_buyNum;
            Network.Networker.Instance.SendMessage(msg);

            EventSound.play(EventSound.TEvent.Buy, false);
            buyNum = 1;
        };
        cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();

        // The message template depends on the entry's currency, with a generic one for other
        // types. It is formatted with the quantity, the displayed name and the total price.
        string typeText = TextManager.GetText_S(TextDef.shop_buyTip);
        if (commodityInfo.m_type == (int)RolebaseAttribute.Item)
            typeText = TextManager.GetText_S(TextDef.needforspeedtext7);
        else if (commodityInfo.m_type == (int)RolebaseAttribute.Diamond)
            typeText = TextManager.GetText_S(TextDef.needforspeedtext8);

        string content = string.Format(typeText, m_buyNum, m_commodityName.text, m_buyNum * m_price);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,content, buyBtn, cancelBtn);
    }

    /// <summary>
    /// Clicking the row that is already selected does nothing, so the current quantity is kept.
    /// </summary>
    void OnClick_Commodity(GameObject go)
    {
        if (m_selectCommodity == go)
            return;

        m_selectCommodity = go;
        SetCommodityInfo();
    }
}
