/*
 * Builds a panel that lists daily activities and athletic (PvP) activities from configuration,
 * with a detail area for the selected one that shows its description, reward items and a VIP card
 * button. When resources load, it caches its child widgets and fills both lists through InitList.
 * It then asks the server for the player's dark-land state, runs any pending guide scroll, and
 * opens a preselected activity if SetDailyType was called before. Clicking a row's background goes
 * through ClickDaily and refreshes the detail area, while the row's button goes through ClickBtn
 * to the matching activity screen. Rows are reused by their index names, so UpdateList can rebuild
 * both lists without creating duplicate objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Daily;
using Welfare;
using UICommon;
using Locale;
using Goods;
using Network;
using Network.Messages;
using GCGame;

public class DailyListPanel : UIScene
{
    /// <summary>
    /// Maps an activity id to its row's background object. InitList fills it and GuideDaily reads
    /// it to find the guided row. An entry is added only when the id is missing, so after a rebuild
    /// the id keeps the background that was recorded first.
    /// </summary>
    private Dictionary<int, GameObject> BgObjTransDic = new Dictionary<int, GameObject>();
    /// <summary>
    /// Holds the activity id to open once loading finishes; 0 means none.
    /// </summary>
    private int dailyType = 0;
    private GameObject tmp;
    private UIGrid grid;
    private UIScrollView gridScroll;
    private GameObject awardTmp;
    private UIGrid awardGrid;
    private UILabel desc;
    private UIGrid athleticsGrid;
    private UIScrollView athleticsScroll;
    private GameObject vipButton;
    private UILabel vipBtnLabel;
    private UISprite vipBtnSprite;
    /// <summary>
    /// Holds the background of the selected row. ClickDaily uses it to hide the old highlight, and
    /// UpdateList selects it again.
    /// </summary>
    private GameObject currentClickDaily;

    protected override void OnUIResLoaded()
    {
        tmp = rootTransform.Find("tmp").gameObject;
        grid = rootTransform.Find("dailys/grid").GetComponent<UIGrid>();
        gridScroll = rootTransform.Find("dailys").GetComponent<UIScrollView>();
        awardTmp = rootTransform.Find("awards/awards/tmp").gameObject;
        awardGrid = rootTransform.Find("awards/awards/grid").GetComponent<UIGrid>();
        desc = rootTransform.Find("awards/desc/value").GetComponent<UILabel>();
        athleticsGrid = rootTransform.Find("athletics/grid").GetComponent<UIGrid>();
        athleticsScroll = rootTransform.Find("athletics").GetComponent<UIScrollView>();

        vipButton = rootTransform.Find("awards/btn").gameObject;
        vipBtnLabel = rootTransform.Find("awards/btn/label").GetComponent<UILabel>();
        vipBtnSprite = rootTransform.Find("awards/btn/vipIcon").GetComponent<UISprite>();
        UIEventListener.Get(vipButton).onClick += OnClick_GetVip;

        // Only the daily list passes firstClick, so only its first row is selected automatically,
        // and only when no guide is pending.
        InitList(Cfgdailyinterface_index.DailyList, grid.gameObject, tmp, gridScroll, true);
        InitList(Cfgdailyinterface_index.AthleticsList, athleticsGrid.gameObject, tmp, athleticsScroll);
        SpecialHandle();
        // GuideDaily looks up rows in BgObjTransDic, so it must run after both InitList calls have
        // filled it.
        GuideDaily();

        // Resetting dailyType to 0 after use stops a later reload from opening the same activity
        // again.
        if (dailyType != 0)
        {
            ClickBtn(dailyType);
            dailyType = 0;
        }
    }

    public void SetDailyType(int type)
    {
        dailyType = type;
    }


    /// <summary>
    /// Rebuilds both lists without firstClick, then applies ClickDaily again to the stored
    /// selection so the detail area shows refreshed values.
    /// </summary>
    public void UpdateList()
    {
        InitList(Cfgdailyinterface_index.DailyList, grid.gameObject, tmp, gridScroll);
        InitList(Cfgdailyinterface_index.AthleticsList, athleticsGrid.gameObject, tmp, athleticsScroll);
        ClickDaily(currentClickDaily);
    }

    public static int Guideid = -1;   // 强制引导折跳至活动面板内
    /// <summary>
    /// 每日面板折跳效果
    /// </summary>
    private void GuideDaily()
    {
        // A value of -1 means no guide is pending. SetGuideDaily sets the id, and it is reset to
        // -1 below once the guide effect has started.
        if (Guideid == -1)
        {
            return;
        }

        UIScrollView scv;
        Vector3 Vec = new Vector3(0, 0);
        // Entries with ispvp equal to 1 sit in the athletics list and all others in the daily
        // list. The scroll offset comes from the parent row's name, which is its sorted index.
        if (CfgDailyInterface.Get(Guideid).ispvp == 1)
        {
            scv = this.athleticsScroll;
            int Counter = int.Parse(BgObjTransDic[Guideid].transform.parent.gameObject.name);
            if (Counter >= 4)
            {
                // Example: a PvP row at index 5 scrolls by (5 - 3) * 75 = 150 units, while indices
                // 0 to 3 do not scroll.
                Vec = new Vector3(0, (Counter - 3) * 75);   //这是我们的项目的滑动规则
            }
        }
        else
        {
            scv = this.gridScroll;
            int Counter = int.Parse(BgObjTransDic[Guideid].transform.parent.gameObject.name);
            if (Counter >= 6)
            {

                // Example: a daily row at index 7 scrolls by (7 - 5) * 150 = 300 units, while
                // indices 0 to 5 do not scroll.
                Vec = new Vector3(0, (float)(Math.Ceiling(Counter - 5.0) * 150));   //这是我们的项目的滑动规则
            }
        }
        scv.MoveRelative(Vec);

        ClickDaily(BgObjTransDic[Guideid]);
        TweenScale TS = BgObjTransDic[Guideid].transform.parent.FindChild("select").GetComponent<TweenScale>();
        // The row that owns the select highlight, so it can be put back later.
        GameObject ownerRow = TS.transform.parent.gameObject;
        // The highlight is moved under "selectpanel" while its tween plays, and both scroll views
        // are switched off so the lists can't move during the effect.
        TS.transform.parent = rootTransform.FindChild("selectpanel");
        gridScroll.enabled = false;
        athleticsScroll.enabled = false;

        TS.enabled = true;
        // Resetting this here lets later InitList calls auto-select the first row again.
        Guideid = -1;
        // After 2.4 seconds this restores both scroll views and moves the highlight back under its
        // row at unit scale. It then turns the highlight off and on again. The timer id is kept so
        // OnPreDestroy can cancel the callback.
        guideTimeriD = TimerUtil.SetTimeOut(2.4f, delegate()
        {
            TS.enabled = false;
            gridScroll.enabled = true;
            athleticsScroll.enabled = true;
            TS.transform.parent = ownerRow.transform;
            TS.transform.localScale = new Vector3(1, 1, 1);
            TS.gameObject.SetActive(false);
            TS.gameObject.SetActive(true);
        }
        );
    }

    /// <summary>
    /// Stays 0 if no guide has run, and is passed to RemoveTimeOut on destroy in either case.
    /// </summary>
    private int guideTimeriD;

    private Network.NetMessageReg m_msgReg;

    private void SpecialHandle()
    {
        // The registration stays active until OnPreDestroy disposes it. The reply is stored in
        // DarkLandLogic, and ClickBtn reads it later for the dark-land activity.
        m_msgReg = new NetMessageReg(
              NetMessageReg.Bind<GS2U_SelfDarkness>(OnNetMessage)
            );

        U2GS_SelfDarkness msg = new U2GS_SelfDarkness();
        Networker.Instance.SendMessage(msg);
    }

    void OnNetMessage(GS2U_SelfDarkness iMsg)
    {
        DarkLandLogic.Instance.SelfDarkNess = iMsg;
    }

    /// <summary>
    /// Turns one config list into DailyInfo entries, sorts them and writes them into reusable rows
    /// under parent. Flag 0 marks a playable entry, 1 the next one to unlock and 2 an entry that
    /// failed CheckIsValid. Because SortDaily compares flags first, playable rows come first, then
    /// the upcoming one, then failed ones.
    /// </summary>
    private void InitList(List<Database.Cfgdailyinterface_index> cfgList, GameObject parent, GameObject mTmp, UIScrollView scroll, bool firstClick = false)
    {
        #region first next open daily
        Cfgdailyinterface_index nextOpenDaily = null; //下一个要开启的活动
        // The next activity is chosen from DailyList alone, so in the athletics list it matches
        // only if the same id is also listed there.
        CheckNextOpenDaily(out nextOpenDaily);
        #endregion

        int lv = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        List<DailyInfo> dailyList = new List<DailyInfo>();
        Database.Cfgdailyinterface_index cfg = null;
        DailyInfo info = null;
        bool isnextOpen = false;
        for (int j = 0; j < cfgList.Count; j++)
        {
            cfg = cfgList[j];
            // Configs whose level is reached are listed, plus the earliest not-yet-open entry,
            // which gets flag 1 and shows its unlock level.
            if ((cfg.level <= lv || (nextOpenDaily != null && nextOpenDaily.id == cfg.id))
                && DailyManager.DailyServerActive((DailyType)cfg.id))
            {
                // isnextOpen marks the not-yet-open entry admitted above.
                isnextOpen = (nextOpenDaily != null && nextOpenDaily.id == cfg.id);
                info = new DailyInfo();
                info.cfg = cfg;
                // An active_num value other than 0 or 1 leaves flag at its default of 0.
                if (isnextOpen)
                {
                    info.flag = 1;
                }
                else if (cfg.active_num == 0)
                {
                    info.flag = 0;
                }
                else if (cfg.active_num == 1)
                {
                    info.flag = CheckIsValid(cfg) ? 0 : 2;
                }
                dailyList.Add(info);
            }
        }
        #region  sort
        info = null;
        Transform row = null;
        dailyList.Sort(SortDaily);
        #endregion

        for (int j = 0; j < dailyList.Count; j++)
        {
            info = dailyList[j];
            // Rows are children named "0", "1" and so on; a missing row is cloned from the
            // template.
            row = parent.transform.Find(j.ToString());
            if (row == null)
            {
                row = NGUITools.AddChild(parent, mTmp).transform;
                row.name = j.ToString();
            }

            row.gameObject.SetActive(true);
            GameObject bg = row.Find("BG").gameObject;
            UICustomDataHolder.Get(bg).data = info.cfg;
            // Handlers are assigned with = rather than +=, so a rebuilt row replaces its handlers
            // instead of adding more.
            UIEventListener.Get(bg).onClick = ClickDaily;
            bg.GetComponent<UIDragScrollView>().scrollView = scroll;
            row.Find("name").GetComponent<UILabel>().text = info.cfg.name;
            row.Find("btn/label").GetComponent<UILabel>().text = info.cfg.button_string;
            row.Find("icon").GetComponent<UISprite>().spriteName = info.cfg.activity_icon;

            GameObject btn = row.Find("btn").gameObject;
            UICustomDataHolder.Get(btn).data = info.cfg;

            // The button reads its config from the data holder at click time, so a reused row
            // opens whichever activity it shows now.
            UIEventListener.Get(btn).onClick = (GameObject _go) =>
            {
                Cfgdailyinterface_index dataInfo = UICustomDataHolder.Get(_go).data as Cfgdailyinterface_index;
                ClickBtn(dataInfo.id);

            };

            GameObject timesObj = row.Find("times").gameObject;
            UILabel playCountLabel = row.Find("times/playCount/value").GetComponent<UILabel>();
            UILabel buyCountLabel = row.Find("times/buyCount/value").GetComponent<UILabel>();

            GameObject vipCountObj = row.Find("vipCount").gameObject;
            UILabel vipCountLabel = row.Find("vipCount/value").GetComponent<UILabel>();
            UISprite categoryVipSprite = row.Find("vipCount/vipIcon").GetComponent<UISprite>();

            UILabel nextOpenLabel = row.Find("nextTips").GetComponent<UILabel>();

            int vipCount = 0;
            int effectId = info.cfg.vipShow;
            // vipShow is a VIP card effect id; 0 hides the VIP counter.
            vipCountObj.SetActive(effectId != 0);
            if (effectId != 0)
            {
                Cfgvip_card_effect vipEffect = Singleton<WelfareManager>.Instance.GetVipCardEffect(effectId);
                int vipLv = Singleton<WelfareManager>.Instance.GetVipLevelByEffectId(effectId);
                int buyCount = 0;
                bool isOpen = Singleton<WelfareManager>.Instance.CheckVipOpen(vipLv, out buyCount);
                categoryVipSprite.spriteName = Singleton<WelfareManager>.Instance.GetVipIconName(vipLv);
                // The bonus Param1 counts only while the VIP level is open. Example: Param1 3 with
                // the card open and 1 VIP entry used gives "2/3"; with the card closed and no VIP
                // entries it gives "0/3".
                vipCount = isOpen ? vipEffect.Param1 : 0;

                int mapId = Singleton<DailyManager>.Instance.GetMapIdByType((DailyType)info.cfg.id);
                int vipEntered = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.EnterCopyMap_Vip, mapId);
                vipCountLabel.text = (vipCount - vipEntered).ToString() + "/" + vipEffect.Param1;
            }

            timesObj.SetActive(false);
            // The upcoming entry shows its unlock level and hides its button. Other entries show
            // the button, and entry counts only when active_num and id are both positive.
            if (info.flag == 1)
            {
                nextOpenLabel.gameObject.SetActive(true);
                nextOpenLabel.text = string.Format(TextManager.GetText_S(TextDef.pet_assistant_open), info.cfg.level);
                btn.SetActive(false);
            }
            else
            {
                nextOpenLabel.gameObject.SetActive(false);
                btn.SetActive(true);
                if (info.cfg.active_num > 0 && info.cfg.id > 0)
                {
                    // vipCount is passed in so bonus VIP entries add to both the remaining count
                    // and the total.
                    SetDailyCount(info.cfg.id, timesObj, playCountLabel, buyCountLabel, btn, vipCount);
                }
            }

            Transform rewardType = row.Find("rewardType");

            // Reward-type children are first hidden, then only this activity's types are shown.
            for (int i = 0; i < rewardType.childCount; i++)
            {
                rewardType.GetChild(i).gameObject.SetActive(false);
            }
            for (int i = 0; i < info.cfg.rewardtype.Length; i++)
            {
                // Child names match reward type ids, so a type with no matching child is skipped.
                Transform sub = rewardType.Find(info.cfg.rewardtype[i].ToString());
                if (sub != null)
                {
                    sub.gameObject.SetActive(true);
                }
            }

            rewardType.GetComponent<UIGrid>().Reposition();

            if (j == 0)
            {
                if (firstClick == true && Guideid == -1)
                {
                    ClickDaily(bg);
                }
            }
            if (!BgObjTransDic.ContainsKey(info.cfg.id))
            {
                BgObjTransDic.Add(info.cfg.id, bg);
            }
        }

        // Rows left over from a longer earlier build are hidden rather than destroyed.
        for (int i = dailyList.Count; i < parent.transform.childCount; ++i)
        {
            row = parent.transform.Find(i.ToString());
            if (row != null)
            {
                row.gameObject.SetActive(false);
            }
        }
        parent.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 引导使用
    /// </summary>
    public void SetGuideDaily(int id)
    {
        // The value is read by GuideDaily in OnUIResLoaded, so it has to be set before resources
        // finish loading.
        Guideid = id;
    }

    /// <summary>
    /// 设置每日副本的进入次数
    /// </summary>
    private void SetDailyCount(int nType, GameObject timesObj, UILabel playCountLabel, UILabel buyCountLabel, GameObject btn, int vipCount = 0)
    {
        // This local variable hides the field of the same name.
        DailyType dailyType = (DailyType)nType;
        CfgDailyInterface cfg = CfgDailyInterface.Get(nType);

        int passtimes = DailyManager.Instance.GetMapEnterCountByType(dailyType);
        int mapId = DailyManager.Instance.GetMapIdByType(dailyType);
        int vipEntered = DailyManager.Instance.GetDailyCounter(TDailyCounter.EnterCopyMap_Vip, mapId);
        int dailyPass = DailyManager.Instance.GetBuyMapEnterTimesCount(mapId, (int)DailyBuyCounter.DailyCounter);
        Cfgmapsetting mapCfg = Cfgmapsetting.Get(mapId);
        if (mapCfg != null && cfg != null && cfg.num != 0)
        {
            timesObj.SetActive(true);
            // Example: num 3, 1 bought, vipCount 2, 2 normal entries and 1 VIP entry give 3 + 1 +
            // 2 - 2 - 1 = 3 left out of 6. A negative result is clamped to 0.
            int mapTimes = cfg.num + dailyPass + vipCount - passtimes - vipEntered;
            mapTimes = mapTimes <= 0 ? 0 : mapTimes;
            playCountLabel.text = mapTimes + "/" + (cfg.num + dailyPass + vipCount);

            // Purchases left is buytime minus the purchases already made, shown as "0" when none
            // remain.
            int buyTime = mapCfg.buytime - dailyPass;
            buyCountLabel.text = buyTime <= 0 ? "0" : buyTime.ToString();

            // The button stays usable while entries or purchases remain, or when daily_entercount
            // is 0 or 9999. If the check above fails, the button's color and collider are left
            // unchanged and the times group stays hidden.
            bool isCan = mapTimes > 0 || buyTime > 0 || mapCfg.daily_entercount == 0 || mapCfg.daily_entercount == 9999;

            btn.GetComponent<UISprite>().color = isCan ? Color.white : Color.grey;
            btn.GetComponent<BoxCollider>().enabled = isCan;
        }
    }

    /// <summary>
    /// 检查活动次数是否足够且可开放
    /// </summary>
    private bool CheckIsValid(Database.Cfgdailyinterface_index cfg)
    {
        // Uses the same arithmetic as SetDailyCount but without the VIP terms. It stays false when
        // either config is missing or num is 0, before DailyManager's own check is applied.
        bool isCan = false;

        DailyType dailyType = (DailyType)cfg.id;
        CfgDailyInterface mapLib = CfgDailyInterface.Get(cfg.id);
        int passtimes = DailyManager.Instance.GetMapEnterCountByType(dailyType);
        int mapId = DailyManager.Instance.GetMapIdByType(dailyType);
        int dailyPass = DailyManager.Instance.GetBuyMapEnterTimesCount(mapId, (int)DailyBuyCounter.DailyCounter);
        Cfgmapsetting mapenterLib = Cfgmapsetting.Get(mapId);

        if (mapenterLib != null && mapLib != null && mapLib.num != 0)
        {
            int mapTimes = mapLib.num + dailyPass - passtimes;
            int buyTime = mapenterLib.buytime - dailyPass;
            isCan = mapTimes > 0 || buyTime > 0 || mapenterLib.daily_entercount == 0 || mapenterLib.daily_entercount == 9999;
        }

        // isCan is already false when mapLib is null, so mapLib is only read when it exists.
        isCan = isCan && DailyManager.Instance.CheckValid((DailyType)mapLib.id);
        return isCan;
    }

    /// <summary>
    /// 检查未开启活动列表中最早开启的活动
    /// </summary>
    private void CheckNextOpenDaily(out Database.Cfgdailyinterface_index nextOpenDaily)
    {
        // Picks the lowest unlock level above the player's level. Because the test uses strict <,
        // a tie keeps the earlier entry in the list.
        nextOpenDaily = null;
        Database.Cfgdailyinterface_index cfg = null;
        int lv = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        for (int j = 0; j < Database.Cfgdailyinterface_index.DailyList.Count; j++)
        {
            cfg = Database.Cfgdailyinterface_index.DailyList[j];
            if (cfg.level > lv)
            {
                if (nextOpenDaily == null)
                {
                    nextOpenDaily = cfg;
                }
                else if (cfg.level < nextOpenDaily.level)
                {
                    nextOpenDaily = cfg;
                }
            }
        }
    }

    private void ClickDaily(GameObject bg)
    {
        // If the old selection's row has no "select" child, the method returns and keeps the old
        // selection.
        if (currentClickDaily != null)
        {
            if (currentClickDaily.transform.parent.Find("select") == null)
            {
                return;
            }
            currentClickDaily.transform.parent.Find("select").gameObject.SetActive(false);
        }
        currentClickDaily = bg;
        bg.transform.parent.Find("select").gameObject.SetActive(true);
        Cfgdailyinterface_index daily = UICustomDataHolder.Get(bg).data as Cfgdailyinterface_index;
        if (daily == null)
        {
            return;
        }
        // The underground-copy description is formatted with the current layer and the level
        // needed for the next layer.
        if (daily.id == (int)DailyType.UgCopy)
        {
            int layer = 1;
            string curLayerString = "1";
            int lv = PelnoTra.LPersistentData.localPlayer.GetProp_Level();
            CfgDailyInterface cfgLib = CfgDailyInterface.Get(daily.id);
            int[][] mapArr = cfgLib == null ? new int[0][] : cfgLib.mapid;
            // Scans the thresholds from the highest down. Example: thresholds 1, 30 and 60 with
            // player level 45 give layer 2 and the text "60" plus the level suffix. Level 70 gives
            // layer 3 with the max-layer text. Below every threshold, the defaults layer 1 and "1"
            // stay.
            for (int i = mapArr.Length - 1; i >= 0; --i)
            {
                if (lv >= mapArr[i][0])
                {
                    layer = i + 1;
                    if (i + 1 < mapArr.Length)//还未到最高层
                    {
                        curLayerString = mapArr[i + 1][0].ToString() + TextManager.GetText_S(TextDef.level);
                    }
                    else
                    {
                        curLayerString = TextManager.GetText_S(TextDef.copyexp_maxlayer);
                    }
                    break;
                }
            }
            desc.text = string.Format(daily.describe_all, layer, curLayerString);
        }
        else
        {
            desc.text = daily.describe_all;
        }

        Transform slot = null;
        Cfgitem itemData = null;
        // Slots are keyed by output index. An output with no item config leaves its slot in
        // whatever state it had before.
        for (int i = 0; i < daily.main_output.Length; i++)
        {
            itemData = Cfgitem.Get(daily.main_output[i]);
            if (itemData != null)
            {
                slot = awardGrid.transform.Find(i.ToString());
                if (slot == null)
                {
                    slot = NGUITools.AddChild(awardGrid.gameObject, awardTmp).transform;
                    slot.name = i.ToString();
                }
                slot.gameObject.SetActive(true);

                UISprite icon = slot.Find("icon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());

                UISprite iconBg = slot.Find("iconBg").GetComponent<UISprite>();
                UIResourPath.SetQualityBgGrid(iconBg, itemData.quality);

                ItemInfo info = new ItemInfo();
                info.m_id = (uint)itemData.id;
                UICustomDataHolder.Get(icon.gameObject).data = info;
                UIEventListener.Get(icon.gameObject).onClick = ClickItem;
            }
        }

        // Hides the slots past this activity's output count.
        for (int i = daily.main_output.Length; i < awardGrid.transform.childCount; ++i)
        {
            awardGrid.transform.Find(i.ToString()).gameObject.SetActive(false);
        }

        awardGrid.Reposition();

        int effectId = daily.vipShow;

        vipButton.SetActive(effectId != 0);

        if (effectId != 0)
        {
            Cfgvip_card_effect vipEffect = Singleton<WelfareManager>.Instance.GetVipCardEffect(effectId);
            int vipLv = Singleton<WelfareManager>.Instance.GetVipLevelByEffectId(effectId);
            int buyCount = 0;
            // The result is kept in hasCurVip, which OnClick_GetVip uses to decide its response.
            hasCurVip = Singleton<WelfareManager>.Instance.CheckVipOpen(vipLv, out buyCount);
            vipBtnSprite.spriteName = Singleton<WelfareManager>.Instance.GetVipIconName(vipLv);
            vipBtnSprite.color = hasCurVip ? Color.white : Color.gray;
            vipButton.GetComponent<UISprite>().spriteName = hasCurVip ? "Base_Btn_0_3" : "Base_Btn_0_1";
            vipBtnLabel.text = hasCurVip ? TextManager.GetText_S(TextDef.fashion_activate) : TextManager.GetText_S(TextDef.vip_go_to_activate);
        }
    }

    private void ClickItem(GameObject icon)
    {
        // Data that is not a GoodsInfoBase yields null, and then no tip is shown.
        Goods.GoodsInfoBase info = UICustomDataHolder.Get(icon).data as Goods.GoodsInfoBase;
        if (info != null)
        {
            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)info.m_id, icon);
        }
    }

    public void ClickBtn(int cfgid)
    {
        // An id with no config does nothing.
        Cfgdailyinterface_index cfg = Cfgdailyinterface_index.Get(cfgid);
        if (cfg == null)
        {
            return;
        }
        switch (cfg.id)
        {
            case (int)DailyType.Momoguardian: GuardGoddessPanel.Open(); break;
            case (int)DailyType.AiluoYuanxian: DailyEnterPanel.Open(cfg.id); break;
            case (int)DailyType.qiankundog: DailyEnterPanel.Open(cfg.id); break;
            case (int)DailyType.BraveTrials: DailyEnterPanel.Open(cfg.id); break;
            case (int)DailyType.BraveTrialsOld: BraveTrialsPanel.Open(); break;
            case (int)DailyType.UgCopy: DateUndergroundCity.Open(); break;
            case (int)DailyType.WildBoss: WildBossPanel.Open(); break;
            case (int)DailyType.PvpArena: ArenaPanel.Open(); break;
            case (int)DailyType.GCDarkLand:
                // The dark-land state stored by OnNetMessage decides whether to ask the server for
                // camp selection before entering.
                if (DarkLandLogic.Instance.SelfDarkNess.m_isNeedSelectCamp)
                {
                    U2GS_OpenSelectCamp msg = new U2GS_OpenSelectCamp();
                    Networker.Instance.SendMessage(msg);
                }
                else
                {
                    DailyManager.Instance.OnPanelButtonClick((DailyType)cfg.id);
                }
                break;
            case (int)DailyType.NewBraveTrials: DailyEnterPanel.Open(cfg.id); break;
            // Besides forwarding to DailyManager, this case also closes NewDailyPanel.
            case (int)DailyType.MaxTeamCopy: DailyManager.Instance.OnPanelButtonClick((DailyType)cfg.id); NewDailyPanel.Close(); break;
            case (int)DailyType.Qinchuan: DailyEnterPanel.Open(cfg.id); break;
            case 999: CopyPanel.Open(); break;
            default: DailyManager.Instance.OnPanelButtonClick((DailyType)cfg.id); break;

        }
    }

    #region 活动排序

    /// <summary>
    /// Pairs a config entry with the flag that InitList sets and SortDaily orders by.
    /// </summary>
    public class DailyInfo
    {
        public Cfgdailyinterface_index cfg;
        public int flag;
    }

    /// <summary>
    /// Example: flags 0 and 2 put the flag-0 entry first. With equal flags, the lower position
    /// comes first.
    /// </summary>
    private int SortDaily(DailyInfo d1, DailyInfo d2)
    {
        int result = d1.flag.CompareTo(d2.flag);
        if (result == 0)
        {
            result = d1.cfg.position.CompareTo(d2.cfg.position);
        }
        return result;
    }

    #endregion

    /// <summary>
    /// Cancels the pending guide timer and disposes the message registration, so neither callback
    /// runs after the panel is destroyed.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        TimerUtil.RemoveTimeOut(guideTimeriD);
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// Set by ClickDaily for the VIP card of the selected activity.
    /// </summary>
    bool hasCurVip = false;
    public void OnClick_GetVip(GameObject go)
    {
        // When the card is already owned, this shows a prompt instead of opening the VIP card
        // panel.
        if (hasCurVip)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.vip_yet_own), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        Singleton<WelfareManager>.Instance.OpenVipCardPanel();
    }
}
