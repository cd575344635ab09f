/*
 * Builds the limited-time activity list. Entries from DailyManager that are limited and active now
 * are paired with their Cfgactivity row, sorted by state, and cloned from a template under the
 * grid. Selecting an item marks it, fills the description and reward slots from its
 * Cfgdailyinterface_index row, and enables the join button for valid entries; joining hands the
 * type to DailyManager and closes the NewDailyPanel host. The static m_SelectDaily, set before the
 * panel loads, lets a guide preselect an item, scroll it into view and pulse its marker for 2.4
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Database;
using Daily;
using Common;
using Hud;

public class LimitDailyPanel : UIScene {
    /// <summary>
    /// Pairs a daily entry with the first Cfgactivity whose DailyInterfaceid matches it;
    /// cfgActivity is null when none matches.
    /// </summary>
    public class LimitDailyInfo {
        public DailyInfo daily;
        public Cfgactivity cfgActivity;

        public  LimitDailyInfo(DailyInfo daily,Cfgactivity activity)
        {
            this.daily = daily;
            this.cfgActivity = activity;
        }
    }
    List<LimitDailyInfo> m_ListLimitDaily = new List<LimitDailyInfo>();

    /// <summary>
    /// Hidden list-item template cloned by InitList.
    /// </summary>
    GameObject tmp;

    UIGrid grid;
    UIScrollView gridScroll;

    GameObject awardTmp;
    UIGrid awardGrid;
    UILabel desc;

    /// <summary>
    /// BG object of the selected item; its parent holds the select marker, and its data holder
    /// holds the DailyInfo.
    /// </summary>
    GameObject currentClickDaily;
    GameObject m_jionBtn;

    //////////////////////////////////////////////
    //  引导用的代码                            //
    //////////////////////////////////////////////
    public static DailyType m_SelectDaily = DailyType.Undefine;
    /// <summary>
    /// Child index of the guided item in the grid, used by GuideList to decide how far to scroll.
    /// </summary>
    int guideindex = 0;
    /// <summary>
    /// Timer id of the guide's restore callback, cancelled in OnPreDestroy.
    /// </summary>
    int guideTimeriD = 0;

    protected override void OnUIResLoaded()
    {
        tmp = rootTransform.Find("tmp").gameObject;
        grid = rootTransform.Find("dailys/grid").GetComponent<UIGrid>();
        m_jionBtn = rootTransform.Find("awards/btn").gameObject;
        gridScroll = rootTransform.Find("dailys").GetComponent<UIScrollView>();
        awardTmp = rootTransform.Find("awards/awards/tmp").gameObject;
        awardGrid = rootTransform.Find("awards/awards/grid").GetComponent<UIGrid>();
        desc = rootTransform.Find("awards/desc/value").GetComponent<UILabel>();
        // Every entry is passed to ChangeDailyInfo with -1 before the filter loop below reads
        // IsDailyActive for it.
        for (int i = 0; i < DailyManager.Instance.m_dailyInfo.Count; i++)
        {
            DailyManager.Instance.ChangeDailyInfo(DailyManager.Instance.m_dailyInfo[i].type, -1);
        }

        for (int i = 0; i < DailyManager.Instance.m_dailyInfo.Count; i++)
        {
            bool active = DailyManager.Instance.IsDailyActive((int)DailyManager.Instance.m_dailyInfo[i].type);
            DailyInfo tmpDaily = DailyManager.Instance.m_dailyInfo[i];
            // Only limited activities that are active now are listed; the others are dropped
            // before sorting.
            if (tmpDaily.isLimitActivity )
            {
                if (active)
                {
                    Cfgactivity activity = GetCfgActivity((int)tmpDaily.type);
                    LimitDailyInfo limitDaily = new LimitDailyInfo(tmpDaily, activity);
                    m_ListLimitDaily.Add(limitDaily);
                }
            }
        }
        m_ListLimitDaily.Sort(SortLimitDaily);
        InitList(m_ListLimitDaily, grid.gameObject, tmp, gridScroll, true);
        
        UIEventListener.Get(m_jionBtn).onClick += ClickJion;

        GuideList();
    }

    /// <summary>
    /// The comparison is reversed, so higher states come first. List.Sort is not stable, so entries
    /// with equal state may appear in any order.
    /// </summary>
    int SortLimitDaily(LimitDailyInfo l1,LimitDailyInfo l2)
    {
        return l2.daily.state.CompareTo(l1.daily.state);
    }
    void InitList(List<LimitDailyInfo> DailyList, GameObject parent, GameObject mTmp, UIScrollView scroll, bool firstClick = false)
    {
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        GameObject go = null;
        Transform trans = null;
        DailyInfo dailyInfo = null;
        for (int i = 0; i < DailyList.Count; i++)
        {
            LimitDailyInfo ld = DailyList[i];
            if (ld.daily.isLimitActivity)
            {
                // Entries without a Cfgdailyinterface_index row, or without a current DailyInfo in
                // DailyManager, are skipped and get no item.
                Cfgdailyinterface_index el = Cfgdailyinterface_index.Get((int)ld.daily.type);
                if (el == null)
                {
                    continue;
                }
                dailyInfo = DailyManager.Instance.GetDailyInfo(ld.daily.type);
                if (dailyInfo == null)
                {
                    continue;
                }
                go = NGUITools.AddChild(parent, mTmp);
                go.SetActive(true);
                go.name = ld.daily.type.ToString();
                trans = go.transform;

                GameObject itemBg = trans.Find("BG").gameObject;
                // BG carries the DailyInfo that ClickDaily, ClickJion and SetOpenSelect read back.
                UICustomDataHolder.Get(itemBg).data = ld.daily;
                UIEventListener.Get(itemBg).onClick = ClickDaily;
                itemBg.GetComponent<UIDragScrollView>().scrollView = scroll;

                CfgDailyInterface dl = CfgDailyInterface.Get((int)ld.daily.type);
                trans.Find("Name").GetComponent<UISprite>().spriteName = string.Format("ActiveName_" + el.activity_icon);
                trans.Find("times/LevelCount/value").GetComponent<UIArrayTexture>().SetStrContent(dl.level.ToString());
                // The grey mask covers entries whose state is below 1. The Type child named after
                // the state is shown when it exists; for example, state 2 enables Type/2.
                trans.Find("mask").gameObject.SetActive(dailyInfo.state < 1);
                UILabel time = trans.Find("times/TimeCount/value").GetComponent<UILabel>();
                time.text = el.begintime;
                Transform t = trans.Find("Type/"+dailyInfo.state);
                if(t != null)
                {
                    t.gameObject.SetActive(true);
                }
                    

                AddTextrue("Textures/DailyPanelImage/Daily_"+el.activity_icon, trans.FindChild("Texture"));

                // The first shown entry is selected by default; a requested guided type then
                // takes the selection.
                if (currentClickDaily == null)
                {
                    ClickDaily(itemBg);
                }
                if (m_SelectDaily == ld.daily.type)
                {
                    ClickDaily(itemBg);
                    // The new item is the grid's last child, so its index is childCount - 1.
                    guideindex = parent.transform.childCount - 1;
                }
            }
        }

        parent.GetComponent<UIGrid>().Reposition();
    }

    void GuideList()
    {
        if (m_SelectDaily == DailyType.Undefine)
            return;

        Transform guideItem = grid.transform.Find(m_SelectDaily.ToString());
        if (guideItem == null)
        {
            m_SelectDaily = DailyType.Undefine;
            return;
        }

        // Items past the fourth are scrolled to: each extra index shifts the list 500 units left,
        // capped at 1329. For example, index 5 moves -1000, and index 7 would move -2000 but is
        // clamped to -1329.
        if (guideindex > 3)
        {
            Vector3 rePos = new Vector3((guideindex - 3) * -500, 0, 0);
            if (rePos.x < -1329)
                rePos.x = -1329;

            gridScroll.MoveRelative(rePos);
        }
        // The guided item is found by its name, which InitList sets to the daily type.
        Transform selectobj = guideItem.FindChild("select");
        // Dragging is disabled while the marker pulses, and the marker is moved under selectpanel
        // for the pulse.
        gridScroll.enabled = false;
        selectobj.GetComponent<TweenScale>().enabled = true;
        // temp keeps the marker's original parent so the timeout can restore it.
        GameObject temp = selectobj.parent.gameObject;
        selectobj.parent = rootTransform.FindChild("selectpanel");

        // After 2.4 s the callback undoes each change made above: the tween stops, dragging is
        // re-enabled, and the marker goes back under its item at scale 1, then is toggled off and
        // on.
        guideTimeriD = TimerUtil.SetTimeOut(2.4f, () =>
        {
            selectobj.GetComponent<TweenScale>().enabled = false;
            gridScroll.enabled = true;
            selectobj.parent = temp.transform;
            selectobj.transform.localScale = new Vector3(1, 1, 1);
            selectobj.gameObject.SetActive(false);
            selectobj.gameObject.SetActive(true);
        }
            );
        // Cleared so later opens of the panel do not repeat the guide; it is also cleared when the
        // guided item is not in the grid.
        m_SelectDaily = DailyType.Undefine;
    }

    void AddTextrue(string path, Transform trans)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D tex = retObject as Texture2D;
            if (tex != null)
            {
                // The load completes later, so the callback first checks that the panel still
                // exists, since Unity's == treats destroyed objects as null. A kept texture is
                // recorded in m_dynaUsedTextures; otherwise it is unloaded at once.
                if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(tex);
                    if (trans != null)
                    {
                        UITexture texture = trans.GetComponent<UITexture>();
                        if (texture != null)
                        {
                            texture.mainTexture = tex;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            }
        });
    }
    /// <summary>
    /// 下一个开启的活动.
    /// </summary>
    /// <returns></returns>
    private void CheckNextOpenDaily(out Cfgdailyinterface_index  nextOpenDaily)
    {
        // Picks the config with the lowest level above the player's level, or null when none is
        // above it. On a tie the earlier one stays: at level 30 with levels 35, 32, 32, the first
        // 32 is chosen.
        nextOpenDaily = null;
        Cfgdailyinterface_index eachDily = null;
        int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        for (int i = 0; i < Cfgdailyinterface_index.DailyList.Count; i++)
        {
            eachDily = Cfgdailyinterface_index.DailyList[i];
            if (eachDily.level > level)
            {
                if (nextOpenDaily == null)
                {
                    nextOpenDaily = eachDily;
                }
                else
                {
                    if (eachDily.level < nextOpenDaily.level)
                    {
                        nextOpenDaily = eachDily;
                    }
                }
            }

        }
    }


    void ClickDaily(GameObject go)
    {
        if (currentClickDaily != null)
        {
            // If the previously selected item has no select child, the click does nothing and the
            // old selection stays.
            if (currentClickDaily.transform.parent.Find("select") == null)
            {
                return;
            }
            currentClickDaily.transform.parent.Find("select").gameObject.SetActive(false);
        }
        currentClickDaily = go;
        go.transform.parent.Find("select").gameObject.SetActive(true);
        DailyInfo daily = UICustomDataHolder.Get(go).data as DailyInfo;

        Cfgdailyinterface_index cIndex = Cfgdailyinterface_index.Get((int)daily.type);
        if (cIndex == null)
        {
            return;
        }

        desc.text = cIndex.describe_all;

        Transform trans = null;
        Cfgitem item=null;
        for (int i = 0; i < cIndex.main_output.Length; i++)
        {
            // Reward slots are children named by index and reused across selections. A missing
            // item hides its slot, and a slot is created from the template only when first needed.
            item = Cfgitem.Get(cIndex.main_output[i]);
            if (item == null)
            {
                trans = awardGrid.transform.Find(i.ToString());
                if (trans != null)
                {
                    trans.gameObject.SetActive(false);
                }
                continue;
            }
            trans = awardGrid.transform.Find(i.ToString());
            if (trans == null)
            {
                trans = NGUITools.AddChild(awardGrid.gameObject, awardTmp).transform;
                trans.name = i.ToString();
            }
            trans.gameObject.SetActive(true);

            UISprite spite = trans.Find("icon").GetComponent<UISprite>();
            trans.Find("iconBg").GetComponent<UISprite>().spriteName = "Gridbak_" + item.quality;
            UIResourPath.SetAllIcon(ResourceType.Item, spite, item.iconPath.ToString());
            Goods.ItemInfo itemInfo = new Goods.ItemInfo();
            itemInfo.m_id = (uint)item.id;
            UICustomDataHolder.Get(spite.gameObject).data = itemInfo;
            UIEventListener.Get(spite.gameObject).onClick = ClickItem;
        }
        // Slots left over from an earlier selection with more rewards are hidden; going from 4
        // rewards to 2 hides slots 2 and 3.
        for (int i = 0; i < awardGrid.transform.childCount; i++)
        {
            Transform slot = awardGrid.transform.GetChild(i);
            int slotIndex;
            if (int.TryParse(slot.name, out slotIndex) && slotIndex >= cIndex.main_output.Length)
            {
                slot.gameObject.SetActive(false);
            }
        }
        awardGrid.Reposition();

        // Invalid entries get a grey join button with its collider off, so it cannot be clicked.
        m_jionBtn.GetComponent<BoxCollider>().enabled = daily.isValid;
        m_jionBtn.GetComponent<UISprite>().color = daily.isValid ? Color.white : Color.gray;
    }

  
    protected override void OnPreDestroy()
    {
        // Cancels the pending guide restore so its callback does not run on destroyed objects.
        TimerUtil.RemoveTimeOut(guideTimeriD);
    }

    void ClickItem(GameObject go)
    {
        // The as cast gives null for data that is not a GoodsInfoBase, and then no tip is shown.
        Goods.GoodsInfoBase item = UICustomDataHolder.Get(go).data as Goods.GoodsInfoBase;
        if (item != null)
        {
            UICommon.BaseTips.Instance.TipsPanelShow((int)item.m_id, go);
        }
    }

    void ClickJion(GameObject go)
    {
        // Acts on the current selection, which InitList sets to the first shown item. The host
        // panel is closed after the type is handed to DailyManager.
        TaskManager.GetInstance().ClearTaskRunningData();
        DailyInfo daily = UICustomDataHolder.Get(currentClickDaily).data as DailyInfo;
        DailyManager.Instance.OnPanelButtonClick(daily.type);
        NewDailyPanel.Close();
    }

    public void SetOpenSelect(DailyType daily)
    {
        // Every item whose type matches gets ClickDaily, so with duplicates the last match stays
        // selected.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            GameObject go = grid.transform.GetChild(i).FindChild("BG").gameObject;
            DailyInfo dailyInfo = UICustomDataHolder.Get(go).data as DailyInfo;
            if (dailyInfo.type == daily)
            {
                ClickDaily(go);
            }
        }
    }

    private Cfgactivity GetCfgActivity(int dailyId)
    {
        // Linear scan that returns the first match, or null.
        Cfgactivity activity = null;
        Cfgactivity[] items = Cfgactivity.GetAll();
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].DailyInterfaceid == dailyId)
            {
                activity = items[i];
                return activity;
            }
        }
        return activity;
    }
}
