/*
 * Runs a panel for sending a shop item to a friend as a gift and displays its total price. Open
 * stores the item, unit price and currency code, then Init fills the item header. OnUIResLoaded
 * caches widgets, hooks head-picture downloads and asks for friend-list page 0. OpenFriendList
 * rebuilds the rows, and dragging past the bottom requests further pages that UpdateFriendList
 * appends. The buy button checks the balance, requires a selected friend and asks for confirmation
 * before Send issues the purchase request. TPayData is a plain holder of recharge entry fields.
 */
using System;
using System.Collections.Generic;
using Common;
using Friends;
using user_manager;
using Network;
using Network.Messages;
using UICommon;
using UnityEngine;
using ItemInfo = Goods.ItemInfo;


public class PresentPanel : UIScene {

    #region 界面变量

    GameObject friendTmp;
    GameObject friendList;
    Transform friendParent;
    UIPanel friendPanel;
    ItemInfo item = new ItemInfo();
    ItemInfo iteminfo = new ItemInfo();
    GameObject BuyBtn;
    UISprite m_allPriceMoney;
    UILabel m_allPrice;

    //好友列表
    UIScrollView friendScroll;
    /// <summary>
    /// Last full friend-list message; RequestListDown reads its m_count to work out how many pages
    /// exist, and does nothing while it is null.
    /// </summary>
    GS2U_Friend2FormalReset_Sync friendsInfo;
    /// <summary>
    /// Friend the gift goes to: set by clicking a row, or preset to the first online entry when the
    /// list is built.
    /// </summary>
    Friend2InfoFormal selectFriend;
    /// <summary>
    /// Rows that have been registered for head-picture updates, pairing a role id with the row
    /// transform that shows it.
    /// </summary>
    List<NewFriendChatPanel.ChatInfoTrans> m_addFriendsList = new List<NewFriendChatPanel.ChatInfoTrans>();

    Transform m_item;
    UILabel m_itemName;
    UILabel m_itemContent;
    int m_priceNumber;

    /// <summary>
    /// Currency code compared against the int-cast SC_ShopItem_Sync.MoneyTypeCode values in Init,
    /// CheckCostEnough and Send.
    /// </summary>
    byte m_moneyType;
    /// <summary>
    /// Zero-based index of the last friend page loaded, advanced by RequestListDown.
    /// </summary>
    int friendBottomPage;

    /// <summary>
    /// Set to Down while a next-page request is outstanding; UpdateFriendList only appends rows in
    /// that state and always resets it to None.
    /// </summary>
    FriendUpdateType requestType = FriendUpdateType.None;
    /// <summary>
    /// Local y of the lowest row, so appended pages continue 95 units further down.
    /// </summary>
    float friendBottomPosY;

    #endregion

    /// <summary>
    /// Reuses an existing panel instance if one is found, otherwise opens the prefab. The fields
    /// are set before Init because Init reads all three. Init also uses widgets cached by
    /// OnUIResLoaded, so those must be loaded by then.
    /// </summary>
    public static PresentPanel Open(ItemInfo iteminfo, int price, byte moneyType) {
        PresentPanel panel = UIManager.Instance.FindUISceneByType<PresentPanel>();
        if (panel == null)
            panel = UIManager.Instance.OpenScene<PresentPanel>("UI/Panel/Shop/PresentPanel", true, true);
        else {
            panel.gameObject.SetActive(true);
        }
        panel.m_priceNumber = price;
        panel.iteminfo = iteminfo;
        panel.m_moneyType = moneyType;

        panel.Init();
        return panel;
    }

    /// <summary>
    /// Caches widgets by fixed hierarchy paths, so renaming nodes in the prefab breaks these
    /// lookups. The picture-download subscription made here is removed in OnPreDestroy.
    /// </summary>
    protected override void OnUIResLoaded() {
        friendTmp = rootTransform.Find("Anchor/Offset/friendList/friendTmp").gameObject;
        friendList = rootTransform.Find("Anchor/Offset/friendList").gameObject;
        friendParent = rootTransform.Find("Anchor/Offset/friendList/panel/grid").transform;
        friendPanel = rootTransform.Find("Anchor/Offset/friendList/panel").GetComponent<UIPanel>();

        friendScroll = friendPanel.GetComponent<UIScrollView>();
        friendScroll.onDragFinished = OnFriendDragFinished;

        UIEventListener.Get(rootTransform.Find("Anchor/Offset/ButtonClose").gameObject).onClick += OnClose;

        BuyBtn = rootTransform.Find("Anchor/Offset/Buy/ButtonBuy").gameObject;
        m_allPriceMoney = rootTransform.Find("Anchor/Offset/Buy/Icon").GetComponent<UISprite>();
        m_allPrice = rootTransform.Find("Anchor/Offset/Buy/Price").GetComponent<UILabel>();
        UIEventListener.Get(BuyBtn).onClick += OnBuyBtnClick;
        m_item = rootTransform.Find("Anchor/Offset/Head/Item");
        m_itemName = rootTransform.Find("Anchor/Offset/Head/Name").GetComponent<UILabel>();
        m_itemContent = rootTransform.Find("Anchor/Offset/Detail/Panel/Text").GetComponent<UILabel>();

        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
        Singleton<FriendsManager>.Instance.RequestFriendList(0);
    }

    private void Init() {
        base.OnStart();

        Transform background;
        if (iteminfo.m_id < 30000)
            background = ItemSet.SetItem(m_item.gameObject, iteminfo, false).transform;
        else
            background = ItemSet.SetItem(m_item.gameObject, iteminfo, false).transform;

        // The item is stored on the object so OnSelected can read it back and show its tips.
        UICustomDataHolder.Get(m_item.gameObject).data = iteminfo;
        UIEventListener.Get(m_item.gameObject).onClick = OnSelected;

        Database.Cfgitem Citem = Database.Cfgitem.GetFromDict((int)iteminfo.m_id);
        if (Citem != null) {
            m_itemName.text = Citem.name;
            m_itemContent.text = Citem.desc;
        }

        // Total price is unit price times stack count, e.g. a price of 20 with a count of 3 shows
        // "60".
        m_allPrice.text = (m_priceNumber * iteminfo.m_count).ToString();
        m_allPriceMoney.gameObject.SetActive(true);
        // Diamond and bind-diamond codes set their icons; the gold code and any other value leave
        // the icon sprite as it is.
        switch (m_moneyType) {
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Diamond: {
                    UIResourPath.SetMoneyIcon(WealthType.Diamond, m_allPriceMoney);
                    break;
                }
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_BindDiamond: {
                    UIResourPath.SetMoneyIcon(WealthType.BindDiamond, m_allPriceMoney);
                    break;
                }
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Gold:
                    break;
        }
    }

    private void OnSelected(GameObject go) {
        if (go != null) {
            // Reads back the item stored in Init; a missing or non-ItemInfo value shows no tips.
            ItemInfo item = UICustomDataHolder.Get(go).data as ItemInfo;
            if (item != null)
                Singleton<BaseTips>.Instance.TipsPanelShow((int)item.m_id, go, false);
        }
    }

    public void OpenFriendList(GS2U_Friend2FormalReset_Sync msg) {
        // Clears the registered rows and destroys the old row objects. In Unity, Destroy takes
        // effect at the end of the frame, so childCount does not shrink while this loop runs.
        m_addFriendsList.Clear();
        //先清空一次
        for (int i = 0; i < friendParent.childCount; i++) {
            GameObject go = friendParent.GetChild(i).gameObject;
            Destroy(go);
        }

        friendsInfo = msg;

        // The list is shown even when the message or its list is null; in that case it stays
        // empty.
        friendList.SetActive(true);

        if (msg == null)
            return;

        if (msg.m_listInfo == null)
            return;

        friendBottomPage = msg.m_page;
        var infos = msg.m_listInfo;
        // Descending by closeness, with the friend whose id matches the marriage record forced to
        // the top; without a marriage record it is closeness alone.
        infos.Sort((a, b) => {
            if (Singleton<NewMarriageManager>.Instance.marrigaeInfo == null) {
                return b.m_closeness.CompareTo(a.m_closeness);
            }
            if (a.m_base.m_simple.m_id == Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id) {
                return -1;
            }
            if (b.m_base.m_simple.m_id == Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id) {
                return 1;
            }
            return b.m_closeness.CompareTo(a.m_closeness);
        });
        //排序
        bool selected = false;
        for (int i = 0; i < infos.Count; i++) {
            GameObject gridGo = NGUITools.AddChild(friendParent.gameObject, friendTmp);
            gridGo.SetActive(true);
            Transform gridGoTrans = gridGo.transform;
            gridGoTrans.name = i.ToString();
            // Rows are stacked 95 units apart, e.g. the third row (i = 2) sits at y = -190.
            gridGoTrans.localPosition = new Vector3(0, -95 * i, 0);
            if (i == infos.Count - 1)
                friendBottomPosY = gridGoTrans.localPosition.y;

            Transform background = gridGoTrans.Find("Background");
            GameObject backgroundGo = background.gameObject;
            UICustomDataHolder.Get(backgroundGo).data = infos[i];
            // The lambda reads the friend back from the clicked object instead of capturing
            // infos[i], so each row selects its own entry.
            UIEventListener.Get(backgroundGo).onClick = o => {
                selectFriend = UICustomDataHolder.Get(o).data as Friend2InfoFormal;
            };

            // A nonzero m_code counts as online here, matching InitFriend; only the first online
            // friend is preselected and its toggle starts active. If nobody is online, no row is
            // preselected.
            if (!selected && infos[i].m_base.m_code != 0) {
                selectFriend = infos[i];
                UIToggle toggle = backgroundGo.GetComponent<UIToggle>();
                toggle.startsActive = true;
                selected = true;
            }

            InitFriend(infos[i], gridGoTrans);


            var chatInfo = new NewFriendChatPanel.ChatInfoTrans(infos[i].m_base.m_simple.m_id, gridGoTrans);
            // Duplicate checks depend on ChatInfoTrans equality. A newly registered row is passed
            // straight to OnPicDownloadHandler so any picture that is already available shows at
            // once.
            if (!m_addFriendsList.Contains(chatInfo)) {
                m_addFriendsList.Add(chatInfo);
                OnPicDownloadHandler(infos[i].m_base.m_simple.m_id);
            }
        }
    }

    public void UpdateFriendList(GS2U_Friend2FormalReset_Sync msg) {
        List<Friend2InfoFormal> infos = msg.m_listInfo;
        // Orders the page ascending by closeness; when a is the friend matching the marriage
        // record, the comparator reports a as greater.
        infos.Sort((a, b) => {
            if (Singleton<NewMarriageManager>.Instance.marrigaeInfo != null && a.m_base.m_simple.m_id == Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id) {
                return 1;
            }
            return a.m_closeness.CompareTo(b.m_closeness);
        }); //排序

        //请求下一页
        if (requestType == FriendUpdateType.Down) {
            // New rows are named after the existing child count, so names continue the numbering
            // of the rows already shown.
            int index = friendParent.childCount;

            for (int i = 0; i < infos.Count; i++) {
                GameObject gridGo = NGUITools.AddChild(friendParent.gameObject, friendTmp);
                gridGo.SetActive(true);
                Transform gridGoTrans = gridGo.transform;
                gridGoTrans.name = (index + i).ToString();
                // Continues below the previous bottom, e.g. with friendBottomPosY at -190 the
                // first appended row goes to -285 and the next to -380.
                gridGoTrans.localPosition = new Vector3(0, friendBottomPosY - 95 * (i + 1), 0);
                if (i == infos.Count - 1)
                    friendBottomPosY = gridGoTrans.localPosition.y;

                Transform background = gridGoTrans.Find("Background");
                GameObject backgroundGo = background.gameObject;
                UICustomDataHolder.Get(backgroundGo).data = infos[i];
                UIEventListener.Get(backgroundGo).onClick = o => {
                    selectFriend = UICustomDataHolder.Get(o).data as Friend2InfoFormal;
                };

                InitFriend(infos[i], gridGoTrans);
            }
        }
        requestType = FriendUpdateType.None;
    }

    /// <summary>
    /// Returns false and offers recharge when the balance is short. For diamonds only the diamond
    /// balance counts. For bind diamonds the two balances are summed, e.g. 10 diamonds plus 15 bind
    /// diamonds covers a total of 8 × 3 = 24. Any other currency passes unchecked.
    /// </summary>
    private bool CheckCostEnough() {
        switch (m_moneyType) {
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Diamond: {
                    if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) < m_priceNumber * iteminfo.m_count) {
                        ButtonInformation confirm = new ButtonInformation();
                        confirm.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                        confirm.buttonFunc = ComfirmRecharge;
                        ButtonInformation cance = new ButtonInformation();
                        cance.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                        cance.buttonFunc = null;
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.push_mall_diamond), confirm, cance, 0, MsgPriority.Low, true, true);
                        return false;
                    }
                    break;
                }
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_BindDiamond: {
                    if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) + PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond) < m_priceNumber * iteminfo.m_count) {
                        ButtonInformation confirm = new ButtonInformation();
                        confirm.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                        confirm.buttonFunc = ComfirmRecharge;
                        ButtonInformation cance = new ButtonInformation();
                        cance.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                        cance.buttonFunc = null;
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.push_mall_diamond), confirm, cance, 0, MsgPriority.Low, true, true);
                        return false;
                    }
                    break;
                }
            default:
                return true;
        }
        return true;
    }

    /// <summary>
    /// Confirm action of the shortfall prompts: starts a cash recharge purchase.
    /// </summary>
    private void ComfirmRecharge() {
        RechargeData.RequstBuy("", TRechargeType.cash, true);
    }

    /// <summary>
    /// 发送赠送消息
    /// </summary>
    /// <param name="roleID"></param>
    void Send(ulong roleID) {
        // Repeats the balance check at send time, because the balance may change while the
        // confirmation dialog is open. Here the prompt uses MsgType.SystemMsgNew.
        switch (m_moneyType) {
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Diamond: {
                    if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) < m_priceNumber * iteminfo.m_count) {
                        ButtonInformation confirm = new ButtonInformation();
                        confirm.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                        confirm.buttonFunc = ComfirmRecharge;
                        ButtonInformation cance = new ButtonInformation();
                        cance.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                        cance.buttonFunc = null;
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, Locale.TextManager.GetText_S(Locale.TextDef.push_mall_diamond), confirm, cance, 0, MsgPriority.Low, true, true);
                        return;
                    }
                    break;
                }
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_BindDiamond: {
                    if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) + PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond) < m_priceNumber * iteminfo.m_count) {
                        ButtonInformation confirm = new ButtonInformation();
                        confirm.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                        confirm.buttonFunc = ComfirmRecharge;
                        ButtonInformation cance = new ButtonInformation();
                        cance.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                        cance.buttonFunc = null;
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsgNew, Locale.TextManager.GetText_S(Locale.TextDef.push_mall_diamond), confirm, cance, 0, MsgPriority.Low, true, true);
                        return;
                    }
                    break;
                }
        }
        U2GS_ItemBuyRequest req = new U2GS_ItemBuyRequest();
        // The item's uid is narrowed to uint and its count to int for the request fields.
        req.m_db_id = (uint) iteminfo.m_uid;
        req.m_itemid = iteminfo.m_id;
        req.m_itemnum = (int) iteminfo.m_count;
        req.m_tarRoleID = roleID;
        // Only the three known currency codes are copied into the request; for any other code
        // m_moneytype keeps its default.
        switch (m_moneyType) {
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Diamond:
                req.m_moneytype = (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Diamond;
                break;
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_BindDiamond:
                req.m_moneytype = (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_BindDiamond;
                break;
            case (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Gold:
                req.m_moneytype = (int) SC_ShopItem_Sync.MoneyTypeCode.MTC_Gold;
                break;
        }
        Networker.Instance.SendMessage(req);

        // The panel closes right after sending, without waiting for a server reply.
        OnClose(null);
    }

    void OnClose(GameObject go) {
        UIManager.Instance.CloseScene(this);
    }

    /// <summary>
    /// Order of checks: balance first, then friend selection, then a confirmation dialog showing
    /// the friend's name, the count and the item name.
    /// </summary>
    void OnBuyBtnClick(GameObject go) {
        if (!CheckCostEnough())
            return;

        if (selectFriend == null) {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.giveaway_shop_strings_1), null, null);
            return;
        }

        ButtonInformation buttonCancel = new ButtonInformation();
        buttonCancel.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
        // The button labelled with C_4 is the one that carries the Send action; the second button
        // has no action attached.
        buttonCancel.buttonDelegate = (o2 => { Send(selectFriend.m_base.m_simple.m_id);});

        ButtonInformation buttonConfirm = new ButtonInformation();
        buttonConfirm.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.D_4);
        string contentStr = Locale.TextManager.GetText_S(Locale.TextDef.mall_sendfrind);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
            string.Format(contentStr, selectFriend.m_base.m_simple.m_name,
            iteminfo.m_count, m_itemName.text), buttonCancel, buttonConfirm);
    }


    /// <summary>
    /// Fills one friend row. The head icon is grayed and the label shows the last-online tip when
    /// m_code is zero; otherwise the icon stays white and the online text is shown.
    /// </summary>
    void InitFriend(Friend2InfoFormal info, Transform tran) {
        UISprite headIcon = tran.FindChild("headIcon").GetComponent<UISprite>();
        if (headIcon != null) {
            PlayerCareer.SetHeadIcon(info.m_base.m_simple.m_race, info.m_base.m_simple.m_sex, info.m_base.m_simple.m_career, info.m_base.m_simple.m_head, headIcon);
            headIcon.color = info.m_base.m_code != 0 ? Color.white : Color.gray;
        }

        UILabel roleName = tran.FindChild("detail/name").GetComponent<UILabel>();
        if (roleName != null) {
            roleName.text = info.m_base.m_simple.m_name;
        }

        UILabel roleLevel = tran.FindChild("lv").GetComponent<UILabel>();
        if (roleLevel != null) {
            roleLevel.text = info.m_base.m_simple.m_level.ToString();
        }

        UISprite racePic = tran.Find("detail/Carrer").GetComponent<UISprite>();
        if (racePic != null) {
            racePic.spriteName = PlayerCareer.GetCareerIcon(info.m_base.m_simple.m_career, true);
        }

        UISprite sexPic = tran.Find("detail/sex").GetComponent<UISprite>();
        if (sexPic)
            sexPic.spriteName = PlayerCareer.GetSexIcon(info.m_base.m_simple.m_sex);

        UILabel onlineTime = tran.Find("detail/onlineLabel").GetComponent<UILabel>();
        // Last-online time is stored as seconds offset from GameTime.beginAt.
        DateTime lastTime = GameTime.beginAt.AddSeconds(info.m_base.m_timeLastOnline);
        onlineTime.text = info.m_base.m_code != 0 ? Locale.TextManager.GetText_S(Locale.TextDef.guild_lobby_online) : FriendsManager.GetLastOnlineTip(lastTime);
    }

    /// <summary>
    /// A negative vertical constrain offset after a drag is taken as the list being pulled past its
    /// bottom edge, which triggers loading the next page.
    /// </summary>
    void OnFriendDragFinished() {
        Vector3 constraint = friendScroll.panel.CalculateConstrainOffset(friendScroll.bounds.min, friendScroll.bounds.max);
        if (constraint.y < 0) {
            RequestListDown();
        }
    }

    /// <summary>
    /// Exposes whether a next-page request is outstanding, so callers can tell how a list response
    /// will be handled.
    /// </summary>
    public FriendUpdateType RequestType {
        get {
            return requestType;
        }
    }

    /// <summary>
    /// Lazily loads the page size from config, taking the first value of the array. The page count
    /// is a ceiling division, e.g. 25 friends at 10 per page gives 3 pages, indexed 0 to 2. Nothing
    /// is requested once the bottom page reaches the last index.
    /// </summary>
    void RequestListDown() {
        if (friendsInfo == null)
            return;
        if (Singleton<FriendsManager>.Instance.ShowPlayesPerPage == 0)
            Singleton<FriendsManager>.Instance.ShowPlayesPerPage = Database.Cfgglobalsetup.GetIntArray("friend2_formal_page_count")[0];
        int maxPage = friendsInfo.m_count % Singleton<FriendsManager>.Instance.ShowPlayesPerPage == 0 ? friendsInfo.m_count / Singleton<FriendsManager>.Instance.ShowPlayesPerPage : friendsInfo.m_count / Singleton<FriendsManager>.Instance.ShowPlayesPerPage + 1;
        if (friendBottomPage >= maxPage - 1)
            return;

        // The page is pre-incremented and cast to byte, and requestType is set to Down so the
        // response is appended rather than rebuilt.
        Singleton<FriendsManager>.Instance.RequestFriendList((byte) ++friendBottomPage);
        requestType = FriendUpdateType.Down;
    }

    /// <summary>
    /// Called both by the download event and directly when rows are built. For each registered row
    /// with this id it shows the picture texture if one is available, otherwise it falls back to
    /// the career head-icon sprite.
    /// </summary>
    private void OnPicDownloadHandler(ulong id) {
        if (m_addFriendsList.Count > 0) {
            for (int i = 0; i < m_addFriendsList.Count; i++) {
                if (id == m_addFriendsList[i].sendId) {
                    Texture2D texture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(m_addFriendsList[i].sendId, true, true);
                    UITexture uitexture = m_addFriendsList[i].trans.FindChild("Texture").GetComponent<UITexture>();
                    GameObject headIcon = m_addFriendsList[i].trans.FindChild("headIcon").gameObject;
                    if (texture != null && uitexture != null) {
                        headIcon.SetActive(false);
                        uitexture.gameObject.SetActive(true);
                        uitexture.mainTexture = texture;
                    } else {
                        headIcon.SetActive(true);
                        uitexture.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    protected override void OnPreDestroy() {
        base.OnPreDestroy();
        // Unsubscribes so the singleton does not keep calling into this panel after it is
        // destroyed.
        Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
    }
}

/// <summary>
/// Plain data record of one recharge entry (type, id, date range, price, discount, amount, gift
/// flag and descriptive strings), with no behaviour of its own.
/// </summary>
public class TPayData {
    public TRechargeType m_type;
    public int id;                  //id
    public ulong start_date;
    public ulong end_date;
    public string price;
    public float discount_price;
    public int amount;
    public bool hasGift;
    public string name;
    public string item;
    public string category;
    public string description;
    public string item_code;
    public string currency;
}
