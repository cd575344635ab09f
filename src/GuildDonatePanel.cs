/*
 * Lists the guild members' donation wishes held by GuildManager and lets the player give toward
 * them. UpdateUI reuses grid rows named by index and fills each row from one wish. It stores that
 * wish on the row for the head-picture callback and hides rows past the end of the list. SetMyself
 * fills a separate row for the player's own wish. A timed action clears the manager's wish data
 * and redraws; OnPreDestroy removes that action and the picture subscription. Contributing opens a
 * confirm panel with the amount still missing.
 */
using U3D_Render.CommonView;
using Network;
using Network.Messages;
using Database;
using UnityEngine;
using Common;
using Goods;
using Locale;
using Object = UnityEngine.Object;
using Friends;

/// <summary>
/// 公会捐献-捐赠心愿
/// </summary>
public class GuildDonatePanel : UIScene
{
    GameObject recordBtn;
    GameObject mySelf;
    GameObject tmp;
    UIScrollView scro;
    UIGrid grid;
    GameObject noDataTips;
    Guild.GuildManager mgr;
    ulong mRoleID;
    /// <summary>
    /// Created on first use by SetRecordPanel on the recordPanel object.
    /// </summary>
    public GuildDonateRecordPanel recordPanel;  
    GameObject recordPanelObj;

    protected override void OnUIResLoaded()
    {
        mRoleID = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        mgr = Guild.GuildManager.Instance;
        recordBtn = rootTransform.Find("recordBtn").gameObject;
        mySelf = rootTransform.Find("myself").gameObject;
        tmp = rootTransform.Find("tmp").gameObject;
        noDataTips = rootTransform.Find("tips").gameObject;
        scro = rootTransform.Find("contributePanel").GetComponent<UIScrollView>();
        grid = rootTransform.Find("contributePanel/grid").GetComponent<UIGrid>();

        UIEventListener.Get(recordBtn).onClick = ClickRecordBtn;
        recordPanelObj = rootTransform.Find("recordPanel").gameObject;

        // Matched by the unsubscribe in OnPreDestroy, since the picture manager is not tied to
        // this panel's lifetime.
        RoleHeadPicManager.Instance.onPicDownload += OnPicDownloadHandler;
        // Registered under ActionType.UpdateGuildWish with the same time string that OnPreDestroy
        // passes to RemoveFunc.
        GameTime.AddFunc(ActionType.UpdateGuildWish, () =>{UpdateWish();}, "04:00:00");
        UpdateUI();
    }

    private void UpdateWish()
    {
        // Clears the manager's own wish, the wish list and both history lists, so the redraw that
        // follows shows the empty state.
        mgr.myLoopTask_Get = null;
        mgr.loopTask_GetList.Clear();
        mgr.loopTaskGetNameHistory.Clear();
        mgr.loopTaskGetHistory.Clear();
        UpdateUI();
    } 

    protected override void OnPreDestroy()
    {
        if (RoleHeadPicManager.Instance != null)
        {
            RoleHeadPicManager.Instance.onPicDownload -= OnPicDownloadHandler;
        }       
        GameTime.RemoveFunc(ActionType.UpdateGuildWish, "04:00:00");
        // Drops the member panel's reference to this panel as it is destroyed.
        var mem = UIManager.Instance.FindUISceneByType<Guild.MyGuildMemberPanel>(false);
        if (mem)
        {
            mem.donatePanel = null;
        }
    }

    public void UpdateUI()
    {
        // The empty-list tip is shown only when there are no wishes.
        noDataTips.SetActive(mgr.loopTask_GetList.Count <= 0);
        scro.ResetPosition();
        GuildLoopTask_Get data = null;
        Transform row = null;
        Transform parent = grid.transform;
        GameObject go = null;
        for (int i = 0; i < mgr.loopTask_GetList.Count; i++)
        {
            data = mgr.loopTask_GetList[i];
            // Rows are looked up by index name, so rows made on an earlier call are reused. For
            // example, with three existing rows and five wishes, rows 3 and 4 are cloned from tmp.
            row = parent.Find(i.ToString());
            if (row == null)
            {
                row = NGUITools.AddChild(parent.gameObject, tmp).transform;
                row.name = i.ToString();
            }
            row.gameObject.SetActive(true);
            // Kept on the row so OnPicDownloadHandler can match a downloaded picture to its role.
            UICustomDataHolder.Get(row.gameObject).data = data;
            InitHead(data, row.Find("head/icon").GetComponent<UISprite>(), row.Find("head/Texture").GetComponent<UITexture>());      
            row.Find("guildLevel").GetComponent<UILabel>().text = Guild.MyGuildMemberPanel.GetGuildTitle(data.m_roleGuildLevel);
            row.Find("lv/value").GetComponent<UILabel>().text = data.m_level.ToString();
            row.Find("name").GetComponent<UILabel>().text = data.m_roleName;
            go = row.Find("item/piece").gameObject;
            int quality = 0;
            string iconName = "";
            ResourceType type = ResourceType.Item;
            // IDs below 30000 come from the item table, where itemType 28 shows the piece mark;
            // all other IDs come from the equipment table and hide it.
            if (data.m_itemID < 30000)
            {
                Cfgitem cfg = Cfgitem.Get(data.m_itemID);
                quality = cfg.quality;
                iconName = cfg.iconPath.ToString();
                go.SetActive(cfg.itemType == 28);
            }
            else
            {
                go.SetActive(false);
                type = ResourceType.Equip;
                Cfgequipment cfg = Cfgequipment.Get(data.m_itemID);
                quality = cfg.QualityType;
                iconName = cfg.Icon.ToString();
            }
            // An ItemInfo carrying only the ID is what ClickItem reads back to open tips.
            ItemInfo tInfo = new ItemInfo();
            tInfo.m_id = (uint)data.m_itemID;
            GameObject item = row.Find("item").gameObject;
            UICustomDataHolder.Get(item).data = tInfo;
            UIEventListener.Get(item).onClick = ClickItem;
            // The frame sprite name is built from quality: quality 3 gives Gridbak_3.
            item.GetComponent<UISprite>().spriteName = "Gridbak_" + quality;     
            UIResourPath.SetAllIcon(type, row.Find("item/icon").GetComponent<UISprite>(), iconName);

            int haveCount = BackpackInfoManager.Instance.GetItemCountInBag((int)data.m_itemID);
            row.Find("haveCount/value").GetComponent<UILabel>().text = haveCount.ToString();
            row.Find("process/num").GetComponent<UILabel>().text = string.Concat(data.m_itemM, "/", data.m_itemN);
            // Fraction filled: 4 given of 10 wanted shows 4/10 and a bar at 0.4.
            row.Find("process").GetComponent<UIProgressBar>().value = (float)data.m_itemM / data.m_itemN;
            GameObject btn = row.Find("contributeBtn").gameObject;
            UILabel tips = row.Find("tips").GetComponent<UILabel>();
            // Both branches show the button whenever the player holds at least one; they differ
            // only in which tip appears when the player holds none.
            if (data.m_isGive)
            {
                if (haveCount > 0)
                {
                    btn.SetActive(true);
                    tips.text = "";
                    UICustomDataHolder.Get(btn).data = data;
                    UIEventListener.Get(btn).onClick = ClickContribute;
                }
                else
                {
                    btn.SetActive(false);
                    tips.text = TextManager.GetText_S(TextDef.guild_wishstrings_7);
                }
            }
            else
            {
                if (haveCount <= 0)
                {
                    btn.SetActive(false);
                    tips.text = TextManager.GetText_S(TextDef.marriage_itemnoenough);
                }
                else
                {
                    btn.SetActive(true);
                    tips.text = "";
                    UICustomDataHolder.Get(btn).data = data;
                    UIEventListener.Get(btn).onClick = ClickContribute;
                }
                
            }
        }
        // Rows past the current list are hidden rather than destroyed so they can be reused; five
        // rows and two wishes hides rows 2 to 4.
        if (mgr.loopTask_GetList.Count < parent.childCount)
        {
            Transform unusedRow = null;
            for (int i = mgr.loopTask_GetList.Count; i < parent.childCount; i++)
            {
                unusedRow = parent.Find(i.ToString());
                if (unusedRow)
                {
                    unusedRow.gameObject.SetActive(false);
                }
            }
        }
        grid.Reposition();
        SetMyself();
    }

    void ClickContribute(GameObject btn)
    {
        GuildLoopTask_Get data = UICustomDataHolder.Get(btn).data as GuildLoopTask_Get;
        if (data == null) return;
        // Asks for the remaining amount, wanted minus given: 10 wanted and 4 given asks for 6.
        DonateConfirmPanel.DonateInfo info = new DonateConfirmPanel.DonateInfo(data.m_itemID, data.m_roleName, data.m_itemN - data.m_itemM, data.m_roleID);
        DonateConfirmPanel.Open(info);
    }

    public void SetMyself()
    {
        // With no own wish, the myself row is hidden and nothing else in it is filled.
        if (mgr.myLoopTask_Get == null)
        {
            mySelf.SetActive(false);
            return;
        }
        Transform myRow = mySelf.transform;
        InitHead(mgr.myLoopTask_Get, myRow.Find("head/icon").GetComponent<UISprite>(), myRow.Find("head/Texture").GetComponent<UITexture>());
        myRow.Find("lv/value").GetComponent<UILabel>().text = mgr.myLoopTask_Get.m_level.ToString();
        myRow.Find("name").GetComponent<UILabel>().text = mgr.myLoopTask_Get.m_roleName;
        myRow.Find("guildLevel").GetComponent<UILabel>().text = Guild.MyGuildMemberPanel.GetGuildTitle(mgr.myLoopTask_Get.m_roleGuildLevel);
        GameObject go = myRow.Find("item/piece").gameObject;
        int quality = 0;
        string iconName = "";
        ResourceType type = ResourceType.Item;
        if (mgr.myLoopTask_Get.m_itemID < 30000)
        {
            Cfgitem cfg = Cfgitem.Get(mgr.myLoopTask_Get.m_itemID);
            quality = cfg.quality;
            iconName = cfg.iconPath.ToString();
            go.SetActive(cfg.itemType == 28);
        }
        else
        {
            go.SetActive(false);
            type = ResourceType.Equip;
            Cfgequipment cfg = Cfgequipment.Get(mgr.myLoopTask_Get.m_itemID);
            quality = cfg.QualityType;
            iconName = cfg.Icon.ToString();
        }
        ItemInfo tInfo = new ItemInfo();
        tInfo.m_id = (uint)mgr.myLoopTask_Get.m_itemID;
        GameObject item = myRow.Find("item").gameObject;
        Common.UICustomDataHolder.Get(item).data = tInfo;
        UIEventListener.Get(item).onClick = ClickItem;
        item.GetComponent<UISprite>().spriteName = "Gridbak_" + quality;
        UIResourPath.SetAllIcon(type, myRow.Find("item/icon").GetComponent<UISprite>(), iconName);
        int _haveCount = BackpackInfoManager.Instance.GetItemCountInBag((int)mgr.myLoopTask_Get.m_itemID);
        myRow.Find("haveCount/value").GetComponent<UILabel>().text = _haveCount.ToString();
        myRow.Find("process/num").GetComponent<UILabel>().text = string.Concat(mgr.myLoopTask_Get.m_itemM, "/", mgr.myLoopTask_Get.m_itemN);
        myRow.Find("process").GetComponent<UIProgressBar>().value = (float)mgr.myLoopTask_Get.m_itemM / mgr.myLoopTask_Get.m_itemN;
        UILabel tips = myRow.Find("tips").GetComponent<UILabel>();
        tips.text = "";
        // Once the given count reaches the wanted count, the tip shows the completed text instead
        // of staying blank.
        if (mgr.myLoopTask_Get.m_itemM >= mgr.myLoopTask_Get.m_itemN)
        {
            tips.text = TextManager.GetText_S(TextDef.guild_wishstrings_9);
        }
        mySelf.SetActive(true);
    }

    void ClickItem(GameObject slot)
    {
        GoodsInfoBase info = Common.UICustomDataHolder.Get(slot).data as GoodsInfoBase;
        if (info != null)
        {
            // Uses the same split as the rows. Below 30000 opens item tips by ID; otherwise the
            // equipment config supplies ID and quality, and an unknown equipment ID shows nothing.
            if (info.m_id < 30000)
            {
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)info.m_id, slot, true, null, null, null, true);
            }
            else
            {
                Cfgequipment equip = Cfgequipment.Get((int)info.m_id);
                if (equip != null)
                {
                    Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(equip.ID, equip.QualityType, false, slot);
                }
            }
        }
    }

    void OnPicDownloadHandler(ulong id)
    {
        GuildLoopTask_Get info = null;
        Transform row = null;
        // Scans grid rows by index name and stops at the first row whose stored wish belongs to
        // the downloaded role; the myself row is not checked here.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            row = grid.transform.Find(i.ToString());
            if (row == null) continue;
            info = UICustomDataHolder.Get(row.gameObject).data as GuildLoopTask_Get;
            if (info == null) continue;
            if (id == info.m_roleID)
            {               
                var headPic = RoleHeadPicManager.Instance.GetRoleHeadPic(info.m_roleID, true, true);
                UITexture _headTexture = row.Find("head/Texture").GetComponent<UITexture>();
                GameObject icon = row.FindChild("head/icon").gameObject;
                // Falls back to the career sprite while the picture is still missing.
                if (headPic != null && _headTexture != null)
                {
                    icon.SetActive(false);
                    _headTexture.gameObject.SetActive(true);
                    _headTexture.mainTexture = headPic;
                }
                else
                {
                    icon.SetActive(true);
                    _headTexture.gameObject.SetActive(false);
                }
                return;
            }
        }
    }

    void InitHead(GuildLoopTask_Get info, UISprite icon, UITexture headTex)
    {
        // The career sprite is set first so it is ready whenever no downloaded picture is
        // available.
        PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, icon);
        var headPic = RoleHeadPicManager.Instance.GetRoleHeadPic(info.m_roleID, true, true);
        if (headPic != null)
        {
            icon.gameObject.SetActive(false);
            headTex.gameObject.SetActive(true);            
            headTex.mainTexture = headPic;                      
        }
        else
        {
            icon.gameObject.SetActive(true);
            headTex.gameObject.SetActive(false);
        }
    }

    void ClickRecordBtn(GameObject btn)
    {
        // Plays the button's configured sound if it has a UIButtonDefine, then asks the manager
        // for the donation history.
        UIButtonDefine defin = btn.GetComponent<UIButtonDefine>();
        if(defin != null)
        {
            EventSound.play((int)defin.type);
        }
        mgr.GuildLoopTask_History_Request();
    }

    public void SetRecordPanel()
    {
        recordPanelObj.SetActive(true);
        // The first call attaches the record component to its object; later calls refresh the
        // existing component through UpdateUI.
        if (recordPanel == null)
        {
            recordPanel = recordPanelObj.AddComponent<GuildDonateRecordPanel>();
        }
        else
        {
            recordPanel.UpdateUI();
        }
    }
}
