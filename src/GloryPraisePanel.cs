/*
 * Shows a list of activity reward tiers whose state depends on the player's progress. Awake
 * requests the activity data, and while the panel is enabled it listens for player info responses.
 * The first response builds the panel through Initialize and later ones go through
 * OnPlayerInfoChange. Both split the tiers into claimable, not yet claimable and claimed lists
 * with GetActivityState, sort each list by business id and draw them in that order into reused or
 * newly added rows. The player info sits in a static field so the static GetActivityState can read
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Database;
using Foundation;
using GameDefine;
using Network.Messages;
using UnityEngine;

public class GloryPraisePanel : MonoBehaviour
{
    public enum ActivityState
    {
        CannotGet = 0,
        CanGet = 1,
        Getted = 2,
    };

    private UITexture m_titleBG;
    private UITexture m_title;
    private Transform m_list;
    private Transform m_node;
    private Transform m_itemNode;

    /// <summary>
    /// Shared static state: GetActivityState returns CannotGet while this is null, and each handled
    /// response replaces it.
    /// </summary>
    public static GS2U_BusinessPlayerInfo m_curPlayerInfo;

    private bool m_isOpen = false;

    private List<OperationActivity.OperationActivityInfo> m_curCannotGetList;
    private List<OperationActivity.OperationActivityInfo> m_curCanGetList;
    private List<OperationActivity.OperationActivityInfo> m_curGettedList;
    /// <summary>
    /// Starts non-null; Initialize overwrites it with the manager's data for the type, which may be
    /// null.
    /// </summary>
    private List<OperationActivity.OperationActivityInfo> m_curInfoList = new List<OperationActivity.OperationActivityInfo>();
    public OperationActivity.OperationActivityType m_curType = OperationActivity.OperationActivityType.GloryPraise;

    void Awake()
    {
        m_titleBG = transform.Find("TitleBG").GetComponent<UITexture>();
        m_title = transform.Find("TitleBG/Title").GetComponent<UITexture>();
        m_list = transform.Find("Rewards/List");
        m_node = m_list.Find("Copy");
        m_itemNode = m_node.Find("List/tmp");
        m_node.gameObject.SetActive(false);
        m_itemNode.gameObject.SetActive(false);

        Singleton<OperationActivity.OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivity.OperationActivityType.GloryPraise);
    }

    void OnEnable()
    {
        // The handler is attached only while the panel is enabled, so a response that arrives
        // while it is disabled is not handled; the request itself is sent once, in Awake.
        Singleton<OperationActivity.OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += OnPlayerBusinessInfoHandle;
    }

    void OnDisable()
    {
        Singleton<OperationActivity.OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= OnPlayerBusinessInfoHandle;
    }

    void OnPlayerBusinessInfoHandle(OperationActivity.OperationActivityType type, GS2U_BusinessPlayerInfo info)
    {
        // The first response builds the panel and later ones refresh it. m_isOpen stays false when
        // Initialize returns early because there is no data.
        if (m_isOpen == false)
        {
            Initialize(type, info);
            m_isOpen = m_curInfoList != null;
        }
        else
        {
            OnPlayerInfoChange(type, info);
        }
    }

    void OnDestroy()
    {
    }

    private System.DateTime zero = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));

    string[] textureName = new string[] { "Tittle_1", "Tittle_2" };
    public void Initialize(OperationActivity.OperationActivityType type, GS2U_BusinessPlayerInfo list)
    {
        // Hides every existing row so that only the rows MainListShow activates are visible.
        PanelTool.HideAllChild(m_list);
        m_curType = type;
        m_curInfoList = Singleton<OperationActivity.OperationActivityManager>.Instance.GetDataByType(type);
        if (m_curInfoList == null)
            return;
        m_curPlayerInfo = list;
        // The title texture name depends on the type: GloryPraise uses the first entry of
        // textureName and any other type uses the second.
        string name = type == OperationActivity.OperationActivityType.GloryPraise ? textureName[0] : textureName[1];

        LoadTexture(m_titleBG, "Textures/Recharge/Title_0");
        LoadTexture(m_title, "Textures/Recharge/" + name);

        // The first entry's m_pic holds two names separated by '|': the first goes to the title
        // and the second to the title background. With m_picType 1 they are read as local file
        // paths, otherwise as paths under Textures/Recharge.
        string[] pic = m_curInfoList[0].business.m_pic.Split('|');
        if (m_curInfoList[0].business.m_picType == 1)
        {
            StartCoroutine(LoadLocalTexture(m_title, pic[0]));
            StartCoroutine(LoadLocalTexture(m_titleBG, pic[1]));
        }
        else
        {
            LoadTexture(m_title, "Textures/Recharge/" + pic[0]);
            LoadTexture(m_titleBG, "Textures/Recharge/" + pic[1]);
        }

        DivideInfo();
        MainListShow();
    }

    public IEnumerator LoadLocalTexture(UITexture mTexture, string filePath)
    {
        WWW www = new WWW("file://" + filePath);
        yield return www;
        if (mTexture != null)
        {
            mTexture.mainTexture = www.texture;
        }
        else
        {
            UnityEngine.Object.Destroy(www.texture);
        }
    }

    private void LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D object3d = retObject as Texture2D;
            if (bgTexture != null && object3d != null)
            {
                bgTexture.mainTexture = object3d;
            }
            else
            {
                TextureLoader.UnloadTexture(ref object3d);
            }
        });
    }

    /// <summary>
    /// An entry is Getted once its claimed count reaches the configured m_claimNum. Otherwise it is
    /// CanGet when the player's m_claimGold meets the threshold, or for the spend type when the
    /// player's spending in the entry's coin type meets m_claimConsume.
    /// </summary>
    public static ActivityState GetActivityState(Business curBusiness, OperationActivity.OperationActivityType type)
    {
        // Worked example: if the player's m_claimNum list has an entry for this id with count 1
        // and the business allows 1 claim, then 1 >= 1 gives Getted. With no matching entry the
        // count stays 0, so a business whose m_claimNum is 0 is always Getted. When several
        // entries match, the last one wins.
        uint costValue = 0;
        if (m_curPlayerInfo == null)
            return ActivityState.CannotGet;
        if (m_curPlayerInfo.m_claimNum != null)
        {
            m_curPlayerInfo.m_claimNum.ForEach((go) =>
            {
                if (go.m_id == curBusiness.m_id)
                    costValue = go.m_claimNum;
            });
        }
        if (costValue >= curBusiness.m_claimNum)
            return ActivityState.Getted;

        if (type == OperationActivity.OperationActivityType.GloryPraise)
        {
            // For example, 500 player gold against a threshold of 300 gives CanGet, while 200
            // gives CannotGet.
            if (m_curPlayerInfo.m_claimGold >= curBusiness.m_claimGold)
                return ActivityState.CanGet;
            else
                return ActivityState.CannotGet;
        }
        else if (type == OperationActivity.OperationActivityType.RechargeRebate)
        {
            uint value = 0;
            // The player's consumption is looked up by coin type; with no matching entry the value
            // stays 0, so only a threshold of 0 passes.
            if (m_curPlayerInfo.m_claimConsume != null)
            {
                m_curPlayerInfo.m_claimConsume.ForEach((go) =>
                {
                    if (go.m_coinType == curBusiness.m_claimConsumeType)
                        value = go.m_value;
                });
            }
            if (value >= curBusiness.m_claimConsume)
                return ActivityState.CanGet;
            else
                return ActivityState.CannotGet;
        }
        else
        {
            return ActivityState.CannotGet;
        }
    }

    private void DivideInfo()
    {
        // The three lists are rebuilt from scratch on every call, so tiers move between groups as
        // the player info changes.
        m_curCanGetList = new List<OperationActivity.OperationActivityInfo>();
        m_curCannotGetList = new List<OperationActivity.OperationActivityInfo>();
        m_curGettedList = new List<OperationActivity.OperationActivityInfo>();
        m_curInfoList.ForEach(info =>
        {
            switch (GetActivityState(info.business, m_curType))
            {
                case ActivityState.CanGet:
                    m_curCanGetList.Add(info);
                    break;
                case ActivityState.CannotGet:
                    m_curCannotGetList.Add(info);
                    break;
                case ActivityState.Getted:
                    m_curGettedList.Add(info);
                    break;
            }
        });
        m_curCanGetList.Sort(SortInfo);
        m_curCannotGetList.Sort(SortInfo);
        m_curGettedList.Sort(SortInfo);
    }

    private int SortInfo(OperationActivity.OperationActivityInfo r1, OperationActivity.OperationActivityInfo r2)
    {
        // Orders by ascending business id within each group.
        return (int)(r1.business.m_id - r2.business.m_id);
    }

    private void EveryNodeShow(OperationActivity.OperationActivityInfo curInfo, int listId, ActivityState state)
    {
        Business curBusiness = curInfo.business;
        uint id = curBusiness.m_id;
        List<OperationActivity.Item> itemList = curInfo.itemList;
        GameObject listItem = null;
        // Row n uses child n+1 of the list, so the first child is never used as a row; when there
        // are not enough children, a copy of the template row m_node is added.
        if (listId + 1 < m_list.childCount)
            listItem = m_list.GetChild(listId + 1).gameObject;
        else
            listItem = NGUITools.AddChild(m_list.gameObject, m_node.gameObject);
        listItem.SetActive(true);

        // The BG object is shown only on odd rows, and because listId keeps counting across all
        // three groups the backgrounds alternate over the whole list.
        listItem.transform.Find("BG").gameObject.SetActive(listId % 2 == 1);

        string progress;
        // Only GloryPraise fills the description: m_des is a format string that gets the threshold
        // as {0} and a progress text as {1}, for example "(500/300)" for 500 gold against 300.
        if (m_curType == OperationActivity.OperationActivityType.GloryPraise)
        {
            progress = "(" + m_curPlayerInfo.m_claimGold + "/" + curBusiness.m_claimGold + ")";
            listItem.transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text = string.Format(curBusiness.m_des, curBusiness.m_claimGold, progress);
        }
        GameObject goods = listItem.transform.Find("List").gameObject;
        for (int i = 0; i < itemList.Count; i++)
        {
            // Item slots are reused the same way as rows: item i goes into child i+1 when that
            // child exists, otherwise a new slot is added.
            if (i + 1 < goods.transform.childCount)
                AddItemList(goods, itemList[i].itemId, itemList[i].itemNum, goods.transform.GetChild(i + 1));
            else
                AddItemList(goods, itemList[i].itemId, itemList[i].itemNum);
        }

        ResetGridOrScrollView(goods.transform);

        UIButtonDefine btn_get = listItem.transform.Find("LeftInfo/NotGet").GetComponent<UIButtonDefine>();
        GameObject claimed = listItem.transform.Find("LeftInfo/CanGet").gameObject;
        GameObject received = listItem.transform.Find("LeftInfo/Geted").gameObject;
        // Exactly one of the three LeftInfo objects is active for each state; only CanGet gets a
        // click handler, with the business id stored as the listener parameter for ClickGet.
        switch (state)
        {
            case ActivityState.CanGet:
                received.SetActive(false);
                claimed.SetActive(false);
                btn_get.gameObject.SetActive(true);
                UIEventListener.Get(btn_get.gameObject).parameter = (object)id;
                UIEventListener.Get(btn_get.gameObject).onClick = ClickGet;
                break;
            case ActivityState.CannotGet:
                received.SetActive(false);
                claimed.SetActive(true);
                btn_get.gameObject.SetActive(false);
                break;
            case ActivityState.Getted:
                received.SetActive(true);
                claimed.SetActive(false);
                btn_get.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// 添加物品显示，优先使用已有物品
    /// </summary>
    private void AddItemList(GameObject list, int itemId, int itemNum, Transform node = null)
    {
        // An item with id 0, amount 0 or no Cfgitem config is skipped, and a reused slot passed in
        // is then left as it was.
        if (itemId == 0 || itemNum == 0)
            return;
        Cfgitem curCfgitem = Cfgitem.Get(itemId);
        if (curCfgitem == null)
            return;
        Transform newNode = node == null ? NGUITools.AddChild(list, m_itemNode.gameObject).transform : node;
        newNode.gameObject.SetActive(true);

        UISprite icon = newNode.Find("icon").GetComponent<UISprite>();
        newNode.Find("num").GetComponent<UILabel>().text = itemNum.ToString();
        UIResourPath.SetAllIcon(ResourceType.Item, icon, curCfgitem.iconPath.ToString());
        UISprite bg = newNode.Find("iconBg").GetComponent<UISprite>();
        UIResourPath.SetQualityBgGrid(bg, curCfgitem.quality);

        // The item id is attached to the quality background so that ClickItem can read it back and
        // open the item tip.
        Goods.ItemInfo goodsInfo = new Goods.ItemInfo();
        goodsInfo.m_id = (uint)curCfgitem.id;
        Common.UICustomDataHolder.Get(bg.gameObject).data = goodsInfo;
        UIEventListener.Get(bg.gameObject).onClick = ClickItem;
    }

    private void MainListShow()
    {
        // tmpCount runs across all three loops, so row indices are continuous: claimable rows
        // first, then unclaimable rows, then claimed rows.
        int tmpCount = 0;
        for (int i = 0; i < m_curCanGetList.Count; i++)
        {
            EveryNodeShow(m_curCanGetList[i],tmpCount, ActivityState.CanGet);
            tmpCount++;
        }
        for (int i = 0; i < m_curCannotGetList.Count; i++)
        {
            EveryNodeShow(m_curCannotGetList[i],tmpCount, ActivityState.CannotGet);
            tmpCount++;
        }
        for (int i = 0; i < m_curGettedList.Count; i++)
        {
            EveryNodeShow(m_curGettedList[i],tmpCount, ActivityState.Getted);
            tmpCount++;
        }

        ResetGridOrScrollView(m_list);
    }

    private void ResetGridOrScrollView(Transform list)
    {
        if (list == null)
            return;
        UIGrid grid = list.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        UIScrollView scrollView = list.GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    private void ClickItem(GameObject icon)
    {
        Goods.GoodsInfoBase info = Common.UICustomDataHolder.Get(icon).data as Goods.GoodsInfoBase;
        if (info != null)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)info.m_id, icon, true);
        }
    }

    private void OnRecharge(GameObject go)
    {
        RechargeData.RequstBuy("", TRechargeType.cash, true);
    }

    private void ClickGet(GameObject btn)
    {
        if (UIEventListener.Get(btn) == null)
            return;
        // The parameter holds the business id, boxed as a uint by EveryNodeShow, so the unboxing
        // cast matches its type.
        Singleton<OperationActivity.OperationActivityManager>.Instance.RequestGetGift((uint)UIEventListener.Get(btn).parameter);
    }

    private void OnClick_GoRecharge(GameObject go)
    {
        RechargeData.RequstBuy("", TRechargeType.cash, true);
    }

    private void OnPlayerInfoChange(OperationActivity.OperationActivityType type, GS2U_BusinessPlayerInfo info)
    {
        // Responses for another activity type are ignored; a matching one replaces the shared
        // player info, regroups and redraws the rows, and marks the Welfare red point as changed.
        if (type == m_curType)
        {
            m_curPlayerInfo = info;
            DivideInfo();
            MainListShow();
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Welfare);
        }
    }
}
