/*
 * Shows one container's slots as a grid of UI cells, where each slot index maps to one cell in
 * mLable, and handles unlocking slots and picking items. Init stores the layout and container type
 * and looks up that container's BackpackInfo, which gives the opened and total slot counts and the
 * goods in each slot. A coroutine walks the slot indices, building each background and drawing any
 * goods, a few slots per frame. A click on an opened cell moves the selection marker and,
 * depending on container type and bag style, opens a tips panel with suited buttons. A click on a
 * locked cell prices every slot up to that one and sends an unlock request once the player
 * confirms.
 */
using Database;
using Goods;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Locale;
using Network;
using Network.Messages;
using UICommon;
using Common;
using System;

public class ItemStorage : ItemManagement
{
    /// <summary>
    /// Cost of unlocking slots in one currency: type picks the currency, and num is the total
    /// amount summed over all slots being opened.
    /// </summary>
    private class OpenBagMoney
    {
        public int type;
        public int num;
        public OpenBagMoney(int type, int num)
        {
            this.type = type;
            this.num = num;
        }
    }

    /// <summary>
    /// Called with the slot index when a Dress cell on a page other than RoleBaseInfo or UnDefine
    /// becomes the new selection.
    /// </summary>
    public delegate void SelectChanged(int sortID);

    /// <summary>
    /// Grid layout used by UpdateBg: maxLine is the number of columns, spacing the horizontal step
    /// and padding the vertical step between rows.
    /// </summary>
    public int maxLine = 5;
    public int spacing = 100;
    public int padding = 100;
    public ContainerType m_type;
    public ItemSet.DressShowPageType m_showPage;
    public GameObject ClickObj { get { return clickObj; } }
    public bool isStorage;

    /// <summary>
    /// Cell objects indexed by slot number; each cell's name is also set to its index, which the
    /// click handlers parse back into the slot.
    /// </summary>
    private List<GameObject> mLable = new List<GameObject>();

    /// <summary>
    /// Next slot the loading coroutine will handle; a field, so progress carries across yielded
    /// frames and is reset by UpdateAll and OnEnable.
    /// </summary>
    private byte loadNum = 0;
    /// <summary>
    /// One past the highest slot whose background has been built; slots below it keep their
    /// background and only get their goods redrawn.
    /// </summary>
    private int loadBgNum = 0;
    /// <summary>
    /// Player level cached in Initialize; used only to draw locked cells as openable or not.
    /// </summary>
    private int curLevel = 0;
    private BackpackInfo backpackInfo = null;
    /// <summary>
    /// Default slot count, subtracted from a slot index to get its Cfgopenbag key.
    /// </summary>
    private int defaultNum = 0;
    /// <summary>
    /// Number of slots the pending unlock covers; set when a locked cell is clicked and read by
    /// SureBtn when the player confirms.
    /// </summary>
    private int openNum = 0;

    public SelectChanged OnSelectChanged;

    /// <summary>
    /// Runs only once until ReSetInitMark clears the flag. The flag is set even when no
    /// BackpackInfo exists for the type, so Initialize is then skipped and later Init calls do
    /// nothing.
    /// </summary>
    public void Init(int _maxLine, int _spacing, int _padding, ContainerType _type,
        ItemSet.DressShowPageType _showPage, bool _isStorage)
    {
        if (hasInit) {
            return;
        }
        hasInit = true;
        maxLine = _maxLine;
        spacing = _spacing;
        padding = _padding;
        m_type = _type;
        m_showPage = _showPage;
        isStorage = _isStorage;
        backpackInfo = BackpackInfoManager.Instance.GetBackpackInfoByType(m_type);
        if (backpackInfo != null) {
            Initialize();
        }
    }

    private bool hasInit;

    public void ReSetInitMark() {
        hasInit = false;
    }

    /// <summary>
    /// The Dress view redraws all backgrounds whenever it is enabled, since its cells depend on
    /// refining, star and gem state; other views keep built backgrounds and only redraw goods.
    /// </summary>
    void OnEnable()
    {
        if (m_type == ContainerType.Item_Location_Dress)
        {
            loadNum = 0;
            loadBgNum = 0;
        }
        StartCoroutine(UpdateAllIEnumerator());
    }

    private void Initialize()
    {
        defaultNum = GoodsValue.GetDefaultBox();
        curLevel = ItemCheck.GetLevel;
    }

    /// <summary>
    /// The cell name holds its slot index. Clicking a locked slot unlocks every slot from the first
    /// locked one up to it, e.g. with 20 opened and slot 22 clicked, openNum is 3 and the cost
    /// covers slots 20, 21 and 22.
    /// </summary>
    void Onclick_OpenLable(GameObject go)
    {
        if (backpackInfo == null) {
            return;
        }
        int index = Convert.ToInt16(go.name);
        // Only the clicked slot's level requirement is checked; a failed check shows the required
        // level, and a missing config stays silent.
        if (!CanOpenBag(index, ItemCheck.GetLevel, true)) {
            return;
        }
        int startBagIndex = backpackInfo.m_openedCount;
        openNum = index - startBagIndex + 1;
        // Passes opened count minus one because GetOpenBagMoney starts at its first argument plus
        // one.
        List<OpenBagMoney> openBagMoney = GetOpenBagMoney(startBagIndex - 1, index);
        ButtonInformation confirmBtn = new ButtonInformation();
        confirmBtn.buttonName = TextManager.Instance.GetTextConfirm();
        confirmBtn.buttonFunc = new EventDelegate.Callback(this.SureBtn);
        ButtonInformation cancelBtn = new ButtonInformation();
        cancelBtn.buttonName = TextManager.Instance.GetTextCancel();
        // The message shows the summed cost per currency and the slot count; only the confirm
        // button has a callback.
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.goods_willCost), GetMoneyDesc(openBagMoney), openNum), confirmBtn, cancelBtn, 0, MsgPriority.Low, true, true);
    }

    /// <summary>
    /// Sends the container type and the count stored by the last locked-cell click, both cast to
    /// byte.
    /// </summary>
    private void SureBtn()
    {
        Network.Messages.OpenNewBagSlot openBagSlot = new Network.Messages.OpenNewBagSlot();
        openBagSlot.m_bagType = (byte)m_type;
        openBagSlot.m_openNum = (byte)openNum;
        Network.Networker.Instance.SendMessage(openBagSlot);
    }

    /// <summary>
    /// Loops over slots startBagIndex+1 to endBagIndex inclusive. With defaultNum 20, slots 20 to
    /// 22 read config keys 1 to 3. Slots with no config add nothing, and costs in the same currency
    /// are merged by AddMoney.
    /// </summary>
    private List<OpenBagMoney> GetOpenBagMoney(int startBagIndex, int endBagIndex)
    {
        List<OpenBagMoney> openBagMoney = new List<OpenBagMoney>();
        for (int i = startBagIndex + 1; i <= endBagIndex; i++) {
            Database.Cfgopenbag cfg = Database.Cfgopenbag.Get(i - defaultNum + 1);
            if (cfg != null) {
                AddMoney(openBagMoney, cfg.needType, cfg.needNum);
            }
        }
        return openBagMoney;
    }

    /// <summary>
    /// Builds a comma-separated list of amount followed by currency name, e.g. two entries give
    /// "300&lt;name A&gt;,10&lt;name B&gt;", starting from the text of
    /// StringUtils.newStringBuilder.
    /// </summary>
    private string GetMoneyDesc(List<OpenBagMoney> money)
    {
        string str = StringUtils.newStringBuilder.ToString();
        for (int i = 0; i < money.Count; i++) {
            if (i > 0 && i < money.Count) {
                str += ",";
            }
            str += money[i].num.ToString();
            str += RoleDefine.GetNameOfWealthyUseType(money[i].type);
        }
        return str.ToString();
    }

    /// <summary>
    /// Adds num to the entry with the same type if one exists, otherwise appends a new entry, so
    /// each currency appears at most once and keeps its first-seen order.
    /// </summary>
    private void AddMoney(List<OpenBagMoney> money, int type, int num)
    {
        for (int i = 0; i < money.Count; i++) {
            if (money[i].type == type) {
                money[i].num += num;
                return;
            }
        }
        OpenBagMoney newMoney = new OpenBagMoney(type, num);
        money.Add(newMoney);
    }

    /// <summary>
    /// Turns num locked cells, starting at the current opened count, into normal cells: hides the
    /// lock overlay and swaps the click handler from unlocking to selecting. Cells out of range or
    /// without a lock overlay are skipped.
    /// </summary>
    public void AddLable(int num)
    {
        if (num <= 0 || backpackInfo == null) {
            return;
        }
        int begin = backpackInfo.m_openedCount;
        int end = begin + num;
        for (int i = begin; i < end; i++) {
            if (i >= mLable.Count || mLable[i] == null || mLable[i].transform.FindChild("LockBg") == null) {
                continue;
            }
            mLable[i].transform.FindChild("LockBg").gameObject.SetActive(false);
            UIEventListener.Get(mLable[i]).onClick -= Onclick_OpenLable;
            UIEventListener.Get(mLable[i]).onClick += OnClick_Cur;
        }
    }

    /// <summary>
    /// Uses the same config key formula as GetOpenBagMoney. Returns false when the slot has no
    /// config or the level is too low; the prompt shows only in the too-low case and only when
    /// prompt is true.
    /// </summary>
    private bool CanOpenBag(int index, int level, bool prompt)
    {
        Database.Cfgopenbag cfg = Database.Cfgopenbag.Get(index - defaultNum + 1);
        if (cfg != null) {
            if (level >= cfg.needlevel) {
                return true;
            } else if (prompt) {
                ButtonInformation closeButton = new ButtonInformation();
                closeButton.buttonName = TextManager.Instance.GetTextConfirm();
                string word = string.Format(TextManager.GetText_S(TextDef.common_ItemStorage_Message1), cfg.needlevel);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, word, closeButton, null, 0, MsgPriority.Low, true, true);
                return false;
            }
        }
        return false;    
    }

    /// <summary>
    /// Takes the reference force for one equipment sort from equipForce and marks each equip-bag
    /// cell of that sort with the difference, e.g. equip force 1200 against 1000 gives 200.
    /// Equipment whose slot index has no cell is skipped.
    /// </summary>
    public void UpdateForceSign(byte sortId)
    {
        int newForce = BackpackInfoManager.equipForce[sortId];
        BackpackInfo info = BackpackInfoManager.Instance.GetBackpackInfoByType(ContainerType.Item_Location_Equip_Bag);
        if(info == null || info.m_goodsOfUid == null) {
            return;
        }
        foreach (GoodsInfoBase infoBase in info.m_goodsOfUid.Values) {
            EquipInfo equipInfo = infoBase as EquipInfo;
            if (equipInfo == null) {
                continue;
            }
            Cfgequipment cfg = Cfgequipment.GetFromDict((int)infoBase.m_id);
            if (cfg != null && (byte)cfg.Type == sortId && equipInfo.m_index < 
                mLable.Count && mLable[(int)equipInfo.m_index]
                != null) {
                ItemSet.SetForceSign(GetForceSignSpr(mLable[(int)equipInfo.m_index].transform),
                    equipInfo.equipForce - newForce);
            }
        }
    }

    /// <summary>
    /// Restarts loading from slot 0. Backgrounds are rebuilt only when needResetBG is true;
    /// otherwise only goods are redrawn. Nothing starts while the object is inactive, and OnEnable
    /// starts the load later.
    /// </summary>
    public void UpdateAll(bool needResetBG = false)
    {
        loadNum = 0;
        if (needResetBG) {
            loadBgNum = 0;
        } 
        if (gameObject.activeInHierarchy) {
            StartCoroutine(UpdateAllIEnumerator());
        }
    }

    /// <summary>
    /// Visits slots in ascending order, so each background is inserted at an index no greater than
    /// the list length. Backgrounds are built only for slots at or past loadBgNum, and goods only
    /// for opened slots. It yields after slots 4, 9, 14 and so on, so five slots are handled per
    /// frame.
    /// </summary>
    private IEnumerator UpdateAllIEnumerator()
    {
        if (backpackInfo != null)
        {
            while (loadNum < backpackInfo.m_allCount)
            {
                if (loadNum >= loadBgNum)
                {
                    loadBgNum = loadNum + 1;
                    UpdateBg(loadNum);
                }
                if (loadNum < backpackInfo.m_openedCount)
                {
                    UpdateOne(loadNum, false);
                }
                if ((loadNum % 5) == 4)
                {
                    yield return new WaitForEndOfFrame();
                }
                loadNum += 1;
            }
        }
    }

    /// <summary>
    /// Destroys any existing cell for this index and builds a new one, then inserts it at the same
    /// index so list positions keep matching slot numbers.
    /// </summary>
    void UpdateBg(byte index)
    {
        RemoveBG(index);
        GameObject bg = null;
        if (index < backpackInfo.m_openedCount)
        {
            // Default values for a cell with no equipment decoration; only the Dress container
            // fills them in.
            int nKey = -1;
            int nRefiningLevel = 0;
            int nUpStarLv = 0;
            InlayGemManager.GemInfo[] gemInfo = null;
            if (m_type == ContainerType.Item_Location_Dress)
            {
                // In the Dress container the slot index is used directly as the equipment part key
                // for the refining, star and gem lookups.
                nKey = index;
                if (CheckEquiped(index))
                {
                    if (m_showPage == ItemSet.DressShowPageType.RoleBaseInfo ||
                        m_showPage == ItemSet.DressShowPageType.Refining)
                    {
                        nRefiningLevel = EquipRefiningManager.Instance.GetLevelByType(nKey);
                    }
                    if (m_showPage == ItemSet.DressShowPageType.RoleBaseInfo ||
                        m_showPage == ItemSet.DressShowPageType.UpStar)
                    {
                        nUpStarLv = EquipUpStarManager.Instance.GetStarLvByType((byte)nKey);
                    }
                    if (m_showPage == ItemSet.DressShowPageType.InlayGem)
                    {
                        gemInfo = InlayGemManager.Instance.GetGemInfoList(nKey);
                    }
                }
            }
            bg = ItemSet.SetItemBg(gameObject, nKey, 0, nUpStarLv, nRefiningLevel, gemInfo,
                ItemSet.LockState.NoLock);
            UIEventListener bgListener = UIEventListener.Get(bg);
            bgListener.onClick += OnClick_Cur;
        }
        else
        {
            // Locked cells use the level cached in Initialize and never prompt; they get the
            // unlock handler instead of the select handler.
            ItemSet.LockState isCanOpen = ItemSet.LockState.NoLock;
            isCanOpen = CanOpenBag(index, curLevel, false) ? ItemSet.LockState.CanOpenLock : ItemSet.LockState.CanNotOpenLock;
            bg = ItemSet.SetItemBg(gameObject, -1, 0, 0, 0, null, isCanOpen);
            UIEventListener bgListener = UIEventListener.Get(bg);
            bgListener.onClick += Onclick_OpenLable;
        }
        bg.name = Convert.ToString(index);
        mLable.Insert(index, bg);
        // Places the cell in a row-major grid. Unary minus binds before the division, e.g. index 7
        // with 5 columns, spacing 100 and padding 100 gives x = 2*100 = 200 and y = (-7/5)*100+1 =
        // -99.
        bg.transform.localPosition = new Vector3(index % maxLine * spacing, -index / maxLine * padding + 1);
    }

    /// <summary>
    /// True when the slot holds goods; used for the Dress container to decide whether to look up
    /// refining, star and gem data.
    /// </summary>
    private bool CheckEquiped(byte sortId)
    {
        GoodsInfoBase goods = null;
        backpackInfo.m_goodsOfIndex.TryGetValue(sortId, out goods);
        if (goods == null) {
            return false;
        }
        return true;   
    }

    /// <summary>
    /// Removes only the goods drawn on the cell and keeps the background unless needRefreshBG is
    /// true. Slots without a cell are skipped, and a slot with no goods ends up as an empty cell.
    /// </summary>
    public void UpdateOne(byte sortId, bool needRefreshBG = false)
    {
        if (needRefreshBG) {
            UpdateBg(sortId);
        }
        RemoveItem(sortId);
        if (backpackInfo == null || sortId >= mLable.Count) {
            return;
        }
        GoodsInfoBase goods = null;
        backpackInfo.m_goodsOfIndex.TryGetValue(sortId, out goods);
        if (goods != null) {
            bool isnew = BackpackInfoManager.Instance.GoodsIsNew(m_type, goods.m_uid);
            EquipInfo equip = goods as EquipInfo;
            ItemInfo item = goods as ItemInfo;
            if (equip != null) {
                ItemSet.SetEquip(mLable[sortId], equip, isnew, true);
            } else if (item != null) {
                // The cast repeats the as-check above; the count shown is the stack size.
                uint itemCount = ((ItemInfo)goods).m_count;
                Cfgitem cfg = Cfgitem.GetFromDict((int)goods.m_id);
                ItemSet.SetItem(mLable[sortId], cfg, itemCount, goods.isBind, isnew, true, false);
                // Cooldown overlays are drawn only in the Bag container, keyed by the item's
                // cdGroup.
                if (cfg != null && m_type == ContainerType.Item_Location_Bag)
                {
                    SetItemCD((ushort)cfg.cdGroup, sortId);
                }
            }
        }
        // Refreshes the action buttons when the redrawn slot is the current selection.
        if (mLable[sortId] == clickObj) {
            SetBackpackButton(sortId);
        }
    }
    
    /// <summary>
    /// Removes the list entry only when it holds a live object, so indices stay aligned for the
    /// Insert in UpdateBg.
    /// </summary>
    private void RemoveBG(byte sortId) {
        if (sortId < mLable.Count) {
            GameObject go = mLable[sortId];
            if (go != null) {
                DestroyImmediate(go);
                mLable.RemoveAt(sortId);
            }
        }
    }

    /// <summary>
    /// Destroys only the goods child found by GetItem; the cell and its background stay.
    /// </summary>
    private void RemoveItem(byte sortId) {
        if (sortId < mLable.Count && mLable[sortId] != null) {
            GameObject go = GetItem(mLable[sortId].transform);
            if (go != null) {
                DestroyImmediate(go);
            }
        }
    }

    /// <summary>
    /// A cooldown type of 0 means no cooldown and leaves the overlay alone; otherwise the overlay
    /// is shown and an ItemCD component is added if missing.
    /// </summary>
    public void SetItemCD(ushort itemType, byte sortId)
    {
        if (itemType > 0 && mLable != null && sortId < mLable.Count &&
            mLable[sortId] != null)
        {
            GameObject cdObj = GetItemCDObj(mLable[sortId].transform);
            if (cdObj != null)
            {
                cdObj.SetActive(true);
                ItemCD cd = cdObj.RequireComponent<ItemCD>();
                cd.SetCD(itemType);
            }
        }
    }

    /// <summary>
    /// Selects a cell from code through the same path as a click, sound and tips included.
    /// </summary>
    public void SetClickObj(GameObject go) {
        OnClick_Cur(go);
    }

    /// <summary>
    /// The slot comes from the cell name. The old cell's marker is hidden and the new one shown.
    /// wasSelected is read before clickObj changes, so it tells a repeat tap on the same cell.
    /// </summary>
    void OnClick_Cur(GameObject go)
    {
        if (go == null) {
            return;
        }
        EventSound.play(EventSound.TEvent.ItemSelect);
        Transform parent = go.transform;
        byte sortId = Convert.ToByte(go.name);
        if (clickObj != null) {
            GameObject temp = GetSelectObj(clickObj.transform);
            temp.SetActive(false);
        }
        GameObject selectObj = GetSelectObj(parent);
        selectObj.SetActive(true);
        bool wasSelected = clickObj == go;
        // The Dress container on pages other than RoleBaseInfo updates the selection only at the
        // end of the method.
        if (m_type != ContainerType.Item_Location_Dress || m_showPage == ItemSet.DressShowPageType.RoleBaseInfo) {
            clickObj = go;
        }
        // In bag style or the Recycle container, a tap on an occupied cell opens tips at once and
        // clears its new-goods mark; a repeat tap returns before clickObj is set again.
        if (BackpackInfoManager.bagStyle || m_type == ContainerType.Item_Location_Recycle)
        {
            if (GetItemTrs(parent) != null) {
                ShowMessage(sortId, go);
                BackpackInfoManager.Instance.DelGoodsPrompt(m_type, sortId);
                GameObject newObj = GetNewObj(parent);
                newObj.SetActive(false);
            }
            if (wasSelected) {
                return;
            }
        }
        else
        {
            // In the other style the first tap only selects and clears the new mark; a second tap
            // on the same cell opens the tips.
            if (GetItemTrs(parent) != null)
            {
                BackpackInfoManager.Instance.DelGoodsPrompt(m_type, sortId);
                GameObject newObj = GetNewObj(parent);
                newObj.SetActive(false);
            }
            if (wasSelected)
            {
                ShowMessage(sortId, go);
            }
            else
            {
                bool hasOnSelectChanged =
                    m_type == ContainerType.Item_Location_Dress &&
                    (m_showPage != ItemSet.DressShowPageType.RoleBaseInfo && m_showPage != ItemSet.DressShowPageType.UnDefine);
                if (hasOnSelectChanged && OnSelectChanged != null)
                {
                    OnSelectChanged(sortId);
                }
            }
            SetBackpackButton(sortId);
        }
        clickObj = go;
    }

    /// <summary>
    /// Chooses the button pair by container type: bag containers get an action plus Remove, bag
    /// containers in storage mode get MoveIn plus Remove, storage containers get MoveOut, and the
    /// Dress container gets Discharge only on RoleBaseInfo. Other types do nothing.
    /// </summary>
    void SetBackpackButton(byte sortId) {
        switch (m_type) {
            case ContainerType.Item_Location_Dress:
                if (m_showPage == ItemSet.DressShowPageType.RoleBaseInfo) {
                    SetBagButton(sortId, UIButtonType.Discharge, UIButtonType.None);
                } else {
                    SetBagButton(sortId, UIButtonType.None, UIButtonType.None);
                }
                break;
            case ContainerType.Item_Location_Bag:
                if (isStorage) {
                    SetStorageButton(sortId, UIButtonType.MoveIn, UIButtonType.Remove);
                } else {
                    SetBagButton(sortId, UIButtonType.Use, UIButtonType.Remove);
                }
                break;
            case ContainerType.Item_Location_Storage:
                SetStorageButton(sortId, UIButtonType.MoveOut, UIButtonType.None);
                break;
            case ContainerType.Item_Location_Equip_Bag:
                if (isStorage) {
                    SetStorageButton(sortId, UIButtonType.MoveIn, UIButtonType.Remove);
                } else {
                    SetBagButton(sortId, UIButtonType.Dress, UIButtonType.Remove);
                }                 
                break;
            case ContainerType.Item_Location_Equip_Storage:
                SetStorageButton(sortId, UIButtonType.MoveOut, UIButtonType.None);
                break;
            case ContainerType.Item_Location_Pet_Bag:
                if (isStorage) {
                    SetStorageButton(sortId, UIButtonType.MoveIn, UIButtonType.Remove);
                } else {
                    SetBagButton(sortId, UIButtonType.Use, UIButtonType.Remove);
                }
               
                break;
            case ContainerType.Item_Location_Pet_Storage:
                SetStorageButton(sortId, UIButtonType.MoveOut, UIButtonType.None);
                break;
            case ContainerType.Item_Location_Material_Bag:
                if (isStorage) {
                    SetStorageButton(sortId, UIButtonType.MoveIn, UIButtonType.Remove);
                } else {
                    SetBagButton(sortId, UIButtonType.Use, UIButtonType.Remove);
                }               
                break;
            case ContainerType.Item_Location_Material_Storage:
                SetStorageButton(sortId, UIButtonType.MoveOut, UIButtonType.None);
                break;
        }
    }

    void SetBagButton(byte sortId, UIButtonType one = UIButtonType.None, UIButtonType two = UIButtonType.None)
    {
        GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(m_type, sortId);
    }

    void SetStorageButton(byte sortId, UIButtonType one = UIButtonType.None, UIButtonType two = UIButtonType.None)
    {
        GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(m_type, sortId);
    }

    /// <summary>
    /// Opens the tips panel for the slot with buttons chosen by container type, storage mode and
    /// the item's config. Container types not listed open no panel.
    /// </summary>
    void ShowMessage(byte sortId, GameObject go)
    {
        switch (m_type)
        {
            case ContainerType.Item_Location_Dress:
                if (m_showPage == ItemSet.DressShowPageType.RoleBaseInfo)
                {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Dress, sortId, go, UIButtonType.Discharge, UIButtonType.Strengthen);
                }
                else
                {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Dress, sortId, go);
                }
                break;
            case ContainerType.Item_Location_Bag:
                if (isStorage) {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.MoveIn);
                } else {
                    // In the Bag container outside storage mode, the buttons depend on the item
                    // config. Goods without a config, or with no matching case, get Use and
                    // Remove.
                    GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(m_type, sortId);
                    if (goods != null) {
                        Cfgitem cfg = Cfgitem.Get((int)goods.m_id);
                        if (cfg != null && cfg.UseJumpPage == 1 &&
                            MountAndPet.MAndPManager.Instance.CurBattleInfo == null) // 跳转界面标记
                        {
                            BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Remove);
                        } else if (cfg != null && cfg.itemType == 7) // 宠物卡片
                        {
                            // The Use button is hidden when the current map's setting counts as a
                            // bike race map; Recover is added only when a pet exchange shop entry
                            // exists for the item.
                            bool hideUseBtn = false;
                            Cfgmapsetting curMapSetting = null;
                            if (WorldState.activeScene != null) {
                                curMapSetting = Cfgmapsetting.Get(WorldState.activeScene.mapId);
                                hideUseBtn = curMapSetting != null && Daily.DailyManager.Instance.IsBikeRaceMap(curMapSetting);
                            }
                            Cfgsourceshop cfgshop = Cfgsourceshop.GetPetExchangeSourceshop(cfg.id);
                            if (cfgshop != null) {
                                if (hideUseBtn) {
                                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Remove, UIButtonType.Recover);
                                } else {
                                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use, UIButtonType.Remove, UIButtonType.Recover);
                                }
                            } else {
                                if (hideUseBtn) {
                                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Remove);
                                } else {
                                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use, UIButtonType.Remove);
                                }
                            }
                        } else if (cfg != null && cfg.itemType == 58) // 帮派宴会报名表
                        {
                            // Shows TakeBack while the guild manager reports the item in play, and
                            // Use otherwise.
                            if (Guild.GuildManager.Instance.IsPlaying(goods)) {
                                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.TakeBack);
                            } else {
                                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use);
                            }
                        } else if (cfg != null && cfg.itemType == 4) // 铁匠铺类材料
                        {
                            BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use, UIButtonType.Remove, UIButtonType.Compose);
                        } else
                        {
                            BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use, UIButtonType.Remove);
                        }
                    } else {
                        BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Bag, sortId, go, UIButtonType.Use, UIButtonType.Remove);
                    }                 
                }
                break;
            case ContainerType.Item_Location_Storage:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Storage, sortId, go, UIButtonType.MoveOut);
                break;
            case ContainerType.Item_Location_Equip_Bag:
                if (isStorage) {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Equip_Bag, sortId, go, UIButtonType.MoveIn);
                } else {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Equip_Bag, sortId, go, UIButtonType.Dress, UIButtonType.Strengthen, UIButtonType.Lock);
                }
                break;
            case ContainerType.Item_Location_Equip_Storage:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Equip_Storage, sortId, go, UIButtonType.MoveOut);
                break;
            case ContainerType.Item_Location_Recycle:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Recycle, sortId, go, UIButtonType.Recover);
                break;
            case ContainerType.Item_Location_Pet_Bag:
                if (isStorage) {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Pet_Bag, sortId, go, UIButtonType.MoveIn);
                } else {
                    GoodsInfoBase goods = BackpackInfoManager.Instance.GetGoodsByIndex(ContainerType.Item_Location_Pet_Bag,
                        sortId);
                    // Empty slots in the pet bag open no tips.
                    if (goods == null) {
                        return;
                    }
                    Cfgitem cfg = Cfgitem.Get((int)goods.m_id);
                    if (cfg.itemType == 28) {
                        Cfgpet cfgpet = Cfgpet.GetPet((int)goods.m_id);
                        MountAndPet.MAPNode petNode = MountAndPet.MAndPManager.Instance.GetInfoByID((ushort)cfgpet.PetID);
                        // need_fragment holds a level at index 0 and a required count at index 1;
                        // only the count is used here.
                        int starLv = cfgpet.need_fragment[0];
                        int need_num = cfgpet.need_fragment[1];                       
                        long heldNum = 0;      
                        heldNum = (long)BackpackInfoManager.GetItemNum(0, (int)goods.m_id);
                        // Compose is offered only when enough are held, the required count is
                        // positive and the pet is not yet lit.
                        if (heldNum >= need_num && need_num > 0 && !petNode.IsLight) {
                            BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Pet_Bag, sortId, go, 
                                UIButtonType.Recover, UIButtonType.PetCompose);
                        } else {
                            BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Pet_Bag, sortId, go, 
                                UIButtonType.Recover);
                        }
                    } else {
                        BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Pet_Bag, sortId, go,
                            UIButtonType.Use, UIButtonType.Remove);
                    }
                }
                break;
            case ContainerType.Item_Location_Pet_Storage:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Pet_Storage, sortId, go, UIButtonType.MoveOut);
                break;
            case ContainerType.Item_Location_Material_Bag:
                if (isStorage) {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Material_Bag, sortId, go, UIButtonType.MoveIn);
                } else {
                    BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Material_Bag, sortId, go,
                         UIButtonType.Use, UIButtonType.Remove, UIButtonType.Compose);
                }
                break;
            case ContainerType.Item_Location_Material_Storage:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Material_Storage, sortId, go, UIButtonType.MoveOut);
                break;
            case ContainerType.Item_Location_Furniture:
                BaseTips.Instance.TipsPanelShow(ContainerType.Item_Location_Furniture, sortId, go, UIButtonType.Use, UIButtonType.Remove);
                break;
        }
    }

    /// <summary>
    /// Returns the cell for a slot, or null when that slot has no cell yet.
    /// </summary>
    public GameObject FindObjByIndex(byte index)
    {
        if (mLable != null && index < mLable.Count) {
            return mLable[index];
        }
        return null;
    }
}
