/*
 * Two UI classes. HistoryArenaRank takes a list of cross-server arena high-rank records through
 * ComponentStart, sorts it newest first, and builds one cloned row per frame under a scroll grid.
 * DailyEnterPanel is the entry screen for a daily activity: Open stores the activity type in the
 * static UIType and shows the panel, OnUIResLoaded finds the nodes and loads the ActivityInfo
 * config for that type, and UpdatePanel switches on the type to fill the bottom sections. Those
 * sections are the description, remaining entries with a buy button, reward icons, a material-copy
 * list, or a random field-monster chase. The enter and team buttons close the panel before sending
 * enter requests or opening team panels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;
using Network;
using Locale;
using Goods;
using Emoji;
using Network.Formatter;
using Network.Handlers;
using FrameWork;
using Protocol;
using ProtoBuf;
using Database;
using static Utils;
using Vip;
using Team;
using BehaviorDesign.Runtime.Tasks.Unity.UnityObject;
using System.Linq;
using Daily;
using Welfare;


/// <summary>
/// Fills a scrolling list of arena high-rank records by filling one hidden template row and cloning
/// it for each record.
/// </summary>
public class HistoryArenaRank : MonoBehaviour
{
    string[] m_rankIconName = new string[] {"rank_rich", "rank_white", "rank_black"};
    /// <summary>
    /// Six labels inside the template row, found by the child names "0" to "5". UpdateRank writes
    /// one record into them before each clone.
    /// </summary>
    UILabel[] m_rankInfoLab = new UILabel[6];
    /// <summary>
    /// Vertical distance between rows. Row n sits at y = -n * 60, so the fourth row (n = 3) sits at
    /// -180.
    /// </summary>
    const float spaceIng = 60f;

    /// <summary>
    /// Index of the next record to turn into a row. It is shared by every UpdateRank run, so
    /// enabling the panel again resumes from it.
    /// </summary>
    int loadNum = 0;

    UILabel m_battleInfoLab;

    UIScrollView m_scrollView;
    GameObject m_rankListParent;
    GameObject m_rankCloneItem;
    

    void Awake()
    {
        m_battleInfoLab = transform.FindChild("Info/Value").GetComponent<UILabel>();

        m_scrollView = transform.FindChild("List").GetComponent<UIScrollView>();
        m_rankListParent = transform.FindChild("List/Grid").gameObject;
        
        // The template is shrunk to zero scale so it stays hidden while serving as the source for
        // every cloned row.
        var rankItem = transform.FindChild("RankItemClone");
        rankItem.localScale = Vector3.zero;
        m_rankCloneItem = rankItem.gameObject;
        
        int length = m_rankInfoLab.Length;
        for (int i = 0; i < length; ++i)
        {
            m_rankInfoLab[i] = rankItem.FindChild(i.ToString()).GetComponent<UILabel>();
        }
    }
    
    List<CrosArenaBattleHighRank> infoList;
    void OnEnable()
    {
        // Restarts row creation each time the object is enabled. UpdateRankInfo stops this
        // coroutine before starting its own on a new list, so only one advances loadNum.
        StartCoroutine(UpdateRank());
    }

    /// <summary>
    /// Writes the record's date, name, server, career, force and arena value into the template
    /// labels, then clones the template into the grid. Each clone carries that record's text. It
    /// waits one frame after each row it adds, and resets the scroll view once every record is
    /// placed.
    /// </summary>
    IEnumerator UpdateRank()
    {
        CrosArenaBattleHighRank record;
        if (infoList != null)
        {
            // OnEnable does not reset loadNum, so enabling the object again only adds records past
            // the last one already shown. A new list given to UpdateRankInfo starts again from zero.
            while (loadNum < infoList.Count)
            {
                record = infoList[loadNum];
                // Null records are skipped, but loadNum still advances, so a later row's position
                // leaves a gap for the skipped one.
                if (record != null)
                {
                    m_rankInfoLab[0].text = GameTime.GetTimeYMD(GameTime.GetDataTimeBySerTime(record.m_time));
                    m_rankInfoLab[1].text = record.m_name;
                    m_rankInfoLab[2].text = Database.Cfgserverstrings.ParseNotice(record.m_servername);
                    m_rankInfoLab[3].text = Goods.GoodsValue.GetEquipCareer(record.m_career);
                    m_rankInfoLab[4].text = record.m_force.ToString();
                    m_rankInfoLab[5].text = record.m_arenaVal.ToString();

                    GameObject rankItemGameObject = NGUITools.AddChild(m_rankListParent, m_rankCloneItem);
                    
                    if (rankItemGameObject != null)
                    {
                        // Rows stack downward from the grid origin, using the record index rather
                        // than the count of rows created.
                        rankItemGameObject.transform.localPosition = new Vector3(0f, -loadNum * spaceIng, 0f);
                        yield return new WaitForEndOfFrame();
                    }
                }
                loadNum++;
            }
        }
        
        
        m_scrollView.ResetPosition();
    }
    

    /// <summary>
    /// Sorts the list newest first by m_time, clears the old rows, restarts from index zero and
    /// updates the summary label. Any running UpdateRank is stopped before a new one starts, so two
    /// runs never share loadNum.
    /// </summary>
    void UpdateRankInfo(List<CrosArenaBattleHighRank> info)
    {
        infoList = info;

        if (info != null)
        {
            info.Sort((a, b) => { return a.m_time > b.m_time ? -1 : 1; });
        }

        ClearItemInfo();
        loadNum = 0;
        SetLpRankDesc(info);
        StopAllCoroutines();
        StartCoroutine(UpdateRank());
    }

    /// <summary>
    /// Object.Destroy is deferred until the end of the frame, so childCount and the child indices
    /// stay stable while this loop walks them.
    /// </summary>
    void ClearItemInfo()
    {
        Transform trans = m_rankListParent.transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            Object.Destroy(trans.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Counts the records whose role id matches the local player. It shows that count in the
    /// summary label, or the localized "not on the rank" text filled with the arena rank name when
    /// the count is zero or the list is null.
    /// </summary>
    void SetLpRankDesc(List<CrosArenaBattleHighRank> info)
    {
        ulong lpRoleId = PelnoTra.LPersistentData.lpRoleId;
        int count = 0;
        if (info != null)
        {
            for (int i = 0; i < info.Count; ++i)
            {
                if (info[i] != null && info[i].m_roleID == lpRoleId)
                {
                    count++;
                }
            }
        }
       
        if (count > 0)
        {
            m_battleInfoLab.text = string.Format("上榜次数{0}", count);
        }
        else
        {
            m_battleInfoLab.text = string.Format(TextManager.GetText_S(TextDef.rank_my_rank_off), TextManager.GetText_S(TextDef.crossServer_Arena_RankName));
        }
    }
    

    /// <summary>
    /// Public entry point that hands a new record list to the panel and rebuilds its rows.
    /// </summary>
    public void ComponentStart(List<CrosArenaBattleHighRank> info)
    {
        UpdateRankInfo(info);
    }
}


/// <summary>
/// Full-screen entry panel for one daily activity. The activity is chosen by the static UIType set
/// in Open, and the panel reads its static config row, ActivityInfo.
/// </summary>
public class DailyEnterPanel : MaximizeBasePanel
{

    /// <summary>
    /// Activity type to show. Open sets it before the scene opens because OnUIResLoaded reads it.
    /// </summary>
    public static int UIType = 0;
    /// <summary>
    /// Config row for the current activity. GetActivityInfo replaces it only when a row is found,
    /// so an unknown type keeps the previous row.
    /// </summary>
    public static Cfgdailyinterface_index ActivityInfo;
    /// <summary>
    /// Material-copy map id chosen in the copy list. btnFindTeamHandler uses it, and zero means
    /// none is chosen.
    /// </summary>
    public static int CurSelectMaterailCopyId = 0;
    /// <summary>
    /// Buy-count cost table for the current map. The key is the purchase number at which a cost
    /// starts. The value is {wealth use type, amount}.
    /// </summary>
    public Dictionary<int, int[]> curMapBuyTimesCostMap = new Dictionary<int, int[]>();

    UILabel pageName;
    UITexture BG;
    Transform Bottom1;
    Transform Bottom2;
    Transform MaterailCopy;
    string des_format;
    string count_format;
    string buycount_format;

    /// <summary>
    /// Extra daily entries granted by an active VIP card. It stays 0 when the activity has no
    /// vipShow effect or the card is not open.
    /// </summary>
    int m_vipCount;
    /// <summary>
    /// Type 4 is refused with a prompt, and null is returned, when the personality-picture server
    /// setting is off. Otherwise the panel already in the scene is reused and reactivated, or a new
    /// one is opened from its prefab path.
    /// </summary>
    public static DailyEnterPanel Open(int type)
    {
        switch (type)
        {
            case 4:
                bool personality = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(GameSettingLocal.PersonalityPicFunc);
                if (personality == false)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc), null, null, 0, MsgPriority.Low, true, true);
                    return null;
                }
                break;
        }

        DailyEnterPanel panel = UIManager.Instance.FindUISceneByType<DailyEnterPanel>();
        UIType = type;

        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<DailyEnterPanel>("UI/Panel/DailyEnterPanel/DailyEnterPanel");
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    /// <summary>
    /// Finds the named nodes under the root, loads the config for UIType, then builds the panel.
    /// The node lookups must come first because IntiPanel writes into them.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        pageName = rootTransform.FindChild("PublicUI/TopLeft/PageName").GetComponent<UILabel>();
        Transform pageBg = rootTransform.FindChild("PanelOffset/BG");
        BG = pageBg.GetComponent<UITexture>();
        Bottom1 = rootTransform.FindChild("PanelOffset/Bottom1");
        Bottom2 = rootTransform.FindChild("PanelOffset/Bottom2");
        MaterailCopy = rootTransform.FindChild("PanelOffset/MaterialCopy");
        GetActivityInfo(UIType);
        IntiPanel();
    }
    void IntiPanel()
    {
        SetPageName();
        SetBG();
        // A non-zero vipShow names a VIP card effect. Its Param1 is added to the entry count only
        // while that card's level is open.
        int vipEffectId = ActivityInfo.vipShow;
        if (vipEffectId != 0)
        {
            Database.Cfgvip_card_effect vipCfg = Singleton<WelfareManager>.Instance.GetVipCardEffect(vipEffectId);
            int vipLevelId = Singleton<WelfareManager>.Instance.GetVipLevelByEffectId(vipEffectId);
            int leftLevelDay = 0;
            bool isVipOpen = Singleton<WelfareManager>.Instance.CheckVipOpen(vipLevelId, out leftLevelDay);
            m_vipCount = isVipOpen ? vipCfg.Param1 : 0;
        }

        UpdatePanel();
    }
    /// <summary>
    /// Only types 4, 30, 31 and 105 configure anything. Any other type shows just the page name and
    /// background.
    /// </summary>
    void UpdatePanel()
    {
        switch (UIType)
        {
            case 4://个性化推荐、更换头像等
                Bottom1.gameObject.SetActive(true);
                GetStringFormat();
                Bottom1.FindChild("Des/Label").GetComponent<UILabel>().text = string.Format(des_format, ActivityInfo.describe_all);
                Bottom1.FindChild("Single").gameObject.SetActive(true);
           
                // btnEnterHandler reads this listener parameter as the map id to enter.
                UIEventListener.Get(Bottom1.FindChild("Single").gameObject).parameter = 520;
                UIEventListener.Get(Bottom1.FindChild("Single").gameObject).onClick = btnEnterHandler;
                SetCount();
                SetAward();
                break;
            case 30://日常：经验副本
                {
                    Bottom1.gameObject.SetActive(true);
                    GetStringFormat();
                    int param1 = 1;
                    string param2 = "1";
                    int lpLevel = PelnoTra.LPersistentData.localPlayer.GetProp_Level();
                    CfgDailyInterface dailyCfg = CfgDailyInterface.Get(ActivityInfo.id);
                    // Each mapid row starts with a minimum player level. The loop scans from the
                    // last row down to find the highest row the player has reached.
                    int[][] mapids = dailyCfg == null ? new int[0][] : dailyCfg.mapid;
                    // For example, with minimum levels {1, 30, 60}: level 45 stops at i = 1,
                    // giving param1 = 2 and param2 = "60" plus the level text. Level 70 gives
                    // param1 = 3 and the max-layer text. A level below every row keeps param1 = 1
                    // and param2 = "1".
                    for (int i = mapids.Length - 1; i >= 0; i--)
                    {
                        if (lpLevel >= mapids[i][0])
                        {
                            param1 = i + 1;
                            if (i + 1 < mapids.Length)
                            {
                                param2 = (mapids[i + 1][0]).ToString() + TextManager.GetText_S(Locale.TextDef.level);
                                break;
                            }
                            param2 = TextManager.GetText_S(Locale.TextDef.copyexp_maxlayer);
                            break;
                        }
                    }

                    // describe_all is itself a format string that takes the current layer and the
                    // next unlock. The result is then placed into the prefab's description
                    // template.
                    string des = string.Format(ActivityInfo.describe_all, param1, param2);
                    Bottom1.FindChild("Des/Label").GetComponent<UILabel>().text = string.Format(des_format, des);
                    Bottom1.FindChild("Single").gameObject.SetActive(true);
                    UIEventListener.Get(Bottom1.FindChild("Single").gameObject).parameter = Daily.DailyManager.Instance.GetMapIdByType(DailyType.CopyExperience);
                    UIEventListener.Get(Bottom1.FindChild("Single").gameObject).onClick = this.btnEnterHandler;
                    SetCount();
                    SetAward();
                    break;
                }
            case 31://日常：材料副本=天衍道场
                Bottom1.gameObject.SetActive(true);
                MaterailCopy.gameObject.SetActive(true);
                GetStringFormat();
                SetCount();
                // The copy list starts with map 528 selected, so the description and rewards show
                // that map before the player picks one.
                EnterMarterailCopy(528);
                break;
            case 105://无尽深渊   根据用户等级随机出野外怪物，点击怪物直接追随怪物
                Bottom2.gameObject.SetActive(true);
                NeverStop();
                break;
        }
    }
    void SetPageName()
    {
        pageName.text = ActivityInfo.name;
    }

    void SetPageName(string namestring)
    {
        pageName.text = namestring;
    }

    /// <summary>
    /// A background list holding only "0" means keep the prefab's default texture. Otherwise the
    /// first entry is loaded as the texture path.
    /// </summary>
    void SetBG()
    {
        string[] bg = ActivityInfo.activity_background;
        if (bg.Length == 1 && bg[0] == "0")
            return;
        else
            _LoadTexture(BG, bg[0]);
    }
    /// <summary>
    /// Shows remaining entries as left/total, where total = base num + bought entries + VIP
    /// entries. For example, num 2, bought 1, VIP 1, used 1 and VIP-used 0 gives "3/4". The buy row
    /// appears only when the map allows purchases and the activity has a base count.
    /// </summary>
    public void SetCount()
    {
        DailyType type = (DailyType)ActivityInfo.id;
        CfgDailyInterface daily = CfgDailyInterface.Get(ActivityInfo.id);
        int countUsed = Singleton<DailyManager>.Instance.GetMapEnterCountByType(type);
        int mapid = Singleton<DailyManager>.Instance.GetMapIdByType(type);
        int vipUsedCount = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.EnterCopyMap_Vip, mapid);
        int buytime = DailyManager.Instance.GetBuyMapEnterTimesCount(mapid, 106);

        Cfgmapsetting map = Cfgmapsetting.Get(mapid);
        int leftNum = daily.num + buytime + m_vipCount - countUsed - vipUsedCount;
        Bottom1.FindChild("Count/Label").GetComponent<UILabel>().text = string.Format("{0}/{1}", leftNum, daily.num + buytime + m_vipCount);

        if (map != null && map.buytime != 0 && ActivityInfo != null && daily.num != 0)
        {
            Bottom1.FindChild("Count/BuyCount").gameObject.SetActive(true);
            // Remaining purchases are the map's buy limit minus those already bought. At zero or
            // below, the add button turns grey and its collider is disabled so it cannot be
            // clicked.
            int buyTimeLeft = map.buytime - buytime;
            Bottom1.FindChild("Count/BuyCount").GetComponent<UILabel>().text = buyTimeLeft.ToString();
            bool canBuy = buyTimeLeft > 0;

            Transform addBtn = Bottom1.FindChild("Count/AddBtn");

            // The cost table is rebuilt here, before the add button is wired, because OnClickAdd
            // reads it when clicked.
            InitBuyCopyEnterTimesData(map);

            addBtn.gameObject.SetActive(true);
            UIEventListener.Get(addBtn.gameObject).onClick = OnClickAdd;
            addBtn.GetComponent<UISprite>().color = canBuy ? Color.white : Color.grey;
            addBtn.GetComponent<BoxCollider>().enabled = canBuy;
        }
    }

    /// <summary>
    /// Removes the previous reward icons, then shows one icon for the first id in each drop_show
    /// row of the map tied to this activity type.
    /// </summary>
    void SetAward()
    {
        for (int j = 0; j < Bottom1.FindChild("Award/Grid").childCount; j++)
        {
            Destroy(Bottom1.FindChild("Award/Grid").GetChild(j).gameObject);
        }

        DailyType type = (DailyType)ActivityInfo.id;
        int mapid = Singleton<DailyManager>.Instance.GetMapIdByType(type);
        Cfgmapsetting map = Cfgmapsetting.Get(mapid); ;

        for (int i = 0; i < map.drop_show.Length; i++)
        {
            int itemID = map.drop_show[i][0];
            showRewardItemList(Bottom1.FindChild("Award/Grid"), itemID, i, 1, true);
        }
    }

    /// <summary>
    /// Same as SetAward, but for a map passed in, as used when switching material copies.
    /// </summary>
    void SetAward(Cfgmapsetting mp)
    {
        for (int j = 0; j < Bottom1.FindChild("Award/Grid").childCount; j++)
        {
            Destroy(Bottom1.FindChild("Award/Grid").GetChild(j).gameObject);
        }

        for (int i = 0; i < mp.drop_show.Length; i++)
        {
            int itemID = mp.drop_show[i][0];
            showRewardItemList(Bottom1.FindChild("Award/Grid"), itemID, i, 1, true);
        }
    }

    /// <summary>
    /// Only ids below 30000 are looked up as items. Any other id, or an id with no item config,
    /// returns without adding an icon. Icons are laid out left to right, 90 units apart.
    /// </summary>
    void showRewardItemList(Transform parent, int itemID, int index, int num = 1, bool isband = true)
    {
        Cfgitem item = null; GoodGrid goodItem = null;
        if (itemID < 30000)
            item = Cfgitem.GetFromDict(itemID);
        if (itemID < 30000 && item != null)
        {
            goodItem = GoodGrid.Create(item, num);
        }

        if (item == null)
            return;

        goodItem.transform.parent = parent;
        goodItem.transform.localPosition = new Vector3(index * 90, 0, 0);
        goodItem.gameObject.name = itemID.ToString();
        goodItem.transform.localScale = Vector3.one;

        // Depths are set so the icon draws above its quality frame, number and background.
        goodItem.transform.Find("Icon").GetComponent<UISprite>().depth = 22;
        goodItem.transform.Find("QualityBG").GetComponent<UISprite>().depth = 21;
        goodItem.transform.Find("Bind").gameObject.SetActive(true);
        goodItem.transform.Find("Num").GetComponent<UILabel>().depth = 21;
        Transform bg = goodItem.transform.Find("BG");
        bg.GetComponent<UISprite>().depth = 21;
    }

    /// <summary>
    /// Handles buying one extra entry. It refuses at the buy limit. Otherwise it looks up the cost
    /// of the next purchase and, if the player has enough of that currency, offers a confirm button
    /// that sends the buy request. If the player lacks enough, it shows a shortfall message with a
    /// recharge button.
    /// </summary>
    void OnClickAdd(GameObject go)
    {
        DailyType type = (DailyType)ActivityInfo.id;
        int mapID = Singleton<DailyManager>.Instance.GetMapIdByType(type);

        Cfgmapsetting map = Cfgmapsetting.Get(mapID);
        if (map == null)
            return;
        int maxBuyTimes = map.buytime;
        int curBoughtTimes = DailyManager.Instance.GetBuyMapEnterTimesCount(mapID, 106);
        if (curBoughtTimes >= maxBuyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.UI_copy_times_buymax), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        WorldState.activeScene.GetLocalPlayer();

        // Purchases are numbered from 1, so the next purchase is the count already bought plus
        // one.
        int[] costArr = GetBuyTimesCostByTimes(curBoughtTimes + 1);

        // The cost array must hold a wealth use type and an amount. If no tier applies, no dialog
        // is shown.
        if (costArr != null && costArr.Length == 2)
        {
            int ownNum = RoleDefine.GetCoinNumByWealthyUseType(costArr[0]);
            string wealthName = RoleDefine.GetNameOfWealthyUseType(costArr[0]);
            WealthType wealthType = RoleDefine.GetWealthTypeOfUseType(costArr[0]);

            ButtonInformation btn1 = new ButtonInformation();
            ButtonInformation btn2 = new ButtonInformation();

            btn2.buttonName = TextManager.Instance.GetTextCancel();
            string des = "";
            if (costArr[1] <= ownNum)
            {
                int timesLeft = maxBuyTimes  - curBoughtTimes;
                btn1.buttonName = TextManager.Instance.GetTextConfirm();
                btn1.buttonFunc = () =>
                {
                    U2GS_buy_action_count buyMessage = new U2GS_buy_action_count();
                    // The request carries the map id narrowed to ushort.
                    buyMessage.m_copyMapID = (ushort)mapID;
                    Networker.Instance.SendMessage(buyMessage);
                };
                des = string.Format(TextManager.GetText_S(TextDef.daily_timesbuy), costArr[1], wealthName, timesLeft);
            }
            else
            {
                if (wealthType == WealthType.Gold)
                {
                    btn1.buttonName = TextManager.GetText_S(TextDef.role_gold);
                    btn1.buttonFunc = () =>
                    {
                        WelfarePanel.Open(WelfareType.MoneyTree);
                    };
                }
                else if (wealthType == WealthType.BindDiamond)
                {
                    btn1.buttonName = TextManager.GetText_S(TextDef.consumetype_103);
                    btn1.buttonFunc = () =>
                    {
                    };
                }
                else if (wealthType == WealthType.Diamond)
                {
                    btn1.buttonName = TextManager.GetText_S(TextDef.recharge);
                    btn1.buttonFunc = () =>
                    {
                        NewDailyPanel.Open(0, 0);
                    };
                }

                //充值
                btn1.buttonName = TextManager.GetText_S(TextDef.recharge);
                // Whichever currency branch ran above, the button ends with the recharge label set
                // just before and this cash-recharge action.
                btn1.buttonFunc = () =>
                {
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                };

                des = TextManager.GetText_S(TextDef.recharge_monthcard_buy_diamond_not_enought);
                des = string.Format(des, costArr[1], wealthName);
            }

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, des, btn1, btn2, 40, MsgPriority.Low, true, true);
        }
    }

    /// <summary>
    /// Keeps the last key, in the dictionary's enumeration order, that is not above times. For
    /// example, with keys 1, 3 and 5 enumerated in that order, times 4 picks 3 and returns that
    /// tier's cost. If no key is that small, key stays 0 and a cost is returned only if a 0 tier
    /// exists.
    /// </summary>
    public int[] GetBuyTimesCostByTimes(int times)
    {
        int key = 0;
        foreach (KeyValuePair<int, int[]> i in curMapBuyTimesCostMap)
        {
            if (i.Key <= times)
                key = i.Key;
        }

        if (curMapBuyTimesCostMap.ContainsKey(key))
            return curMapBuyTimesCostMap[key];
        return null;
    }

    /// <summary>
    /// Each buycost row is read as {starting purchase number, wealth use type, amount}. A single
    /// row starting with 0 leaves the table empty. A repeated starting number would make
    /// Dictionary.Add throw.
    /// </summary>
    void InitBuyCopyEnterTimesData(Cfgmapsetting map)
    {
        if (map == null)
            return;
        curMapBuyTimesCostMap.Clear();
        int[][] data = map.buycost;
        if (data.Length == 1 && data[0][0] == 0)
            return;

        for (int i = 0; i < data.Length; i++)
        {
            curMapBuyTimesCostMap.Add(data[i][0], new int[] { data[i][1], data[i][2] });
        }
    }

    /// <summary>
    /// Selects the given material copy and fills the nine copy buttons, the description and the
    /// rewards. It also shows the team button that the material copy uses instead of a direct enter
    /// button.
    /// </summary>
    void EnterMarterailCopy(int mapid)
    {
        CurSelectMaterailCopyId = mapid;
        SetBtnsName();
        Cfgmapsetting map = Cfgmapsetting.Get(mapid);
        Bottom1.FindChild("Des/Label").GetComponent<UILabel>().text = string.Format(des_format, map.desc);
        SetAward(map);
        Transform teambtn = Bottom1.FindChild("Team");
        teambtn.gameObject.SetActive(true);
        UIEventListener.Get(teambtn.gameObject).onClick = btnFindTeamHandler;
    }
    void SetBtnsName()
    {
        Transform parent = MaterailCopy.FindChild("CopyList");
        parent.gameObject.SetActive(true);
        // The nine buttons map to ids 528 through 536. A copy above the player's level has its
        // button hidden and its cloud cover shown.
        for (int i = 0; i < 9; i++)
        {
            Transform copyItem = parent.FindChild("Item_" + i);
            Cfgmapsetting co = Cfgmapsetting.Get(528 + i);
            copyItem.FindChild("Background/Name").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.element_protect_level), co.playerEnter_MinLevel) + co.show_name;
            UIEventListener.Get(copyItem.gameObject).parameter = 528 + i;
            UIEventListener.Get(copyItem.gameObject).onClick = SelectCopy;
            parent.FindChild("cloud_" + i).gameObject.SetActive(false);
            int level = WorldState.activeScene.GetLocalPlayer().GetProp_Level();
            if(co.playerEnter_MinLevel > level)
            {
                copyItem.gameObject.SetActive(false);
                parent.FindChild("cloud_" + i).gameObject.SetActive(true);
            }
        }

        // The cloud children do not share one naming scheme, so each cover texture is loaded by
        // its own path.
        _LoadTexture(parent.FindChild("cloud_0/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");
        _LoadTexture(parent.FindChild("cloud_1/0").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");
        _LoadTexture(parent.FindChild("cloud_2/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");
        _LoadTexture(parent.FindChild("cloud_3/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_34");
        _LoadTexture(parent.FindChild("cloud_4/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_33");
        _LoadTexture(parent.FindChild("cloud_5/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");
        _LoadTexture(parent.FindChild("cloud_6/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");
        _LoadTexture(parent.FindChild("cloud_7/temp (3)").GetComponent<UITexture>(), "Textures/UI/Base_Bg_34");
        _LoadTexture(parent.FindChild("cloud_8/0").GetComponent<UITexture>(), "Textures/UI/Base_Bg_33");
        _LoadTexture(parent.FindChild("cloud_8/1").GetComponent<UITexture>(), "Textures/UI/Base_Bg_32");

    }
    /// <summary>
    /// Reads the map id stored on the clicked button, then updates the description and rewards
    /// without changing button visibility.
    /// </summary>
    void SelectCopy(GameObject go)
    {
        CurSelectMaterailCopyId = (int)UIEventListener.Get(go).parameter;
        Cfgmapsetting map = Cfgmapsetting.Get(CurSelectMaterailCopyId);
        Bottom1.FindChild("Des/Label").GetComponent<UILabel>().text = string.Format(des_format, map.desc);
        SetAward(map);
    }
    /// <summary>
    /// Closes the panel first, then routes by team state if the player meets the level. With no
    /// team it opens the team hall for the map. A team leader gets the team panel with the map set.
    /// A member gets the plain team panel.
    /// </summary>
    void btnFindTeamHandler(GameObject go)
    {
        Close();
        if (CurSelectMaterailCopyId != 0)
        {
            Cfgmapsetting map = Cfgmapsetting.Get(CurSelectMaterailCopyId);
            if (map != null)
            {
                var lp = WorldState.activeScene.GetLocalPlayer();
                int level = lp.GetProp_Level();

                if (level >= map.playerEnter_MinLevel)
                {
                    NewTeamManager manager = Singleton<NewTeamManager>.Instance;
                    if (manager.myTeamInfo == null)
                    {
                        NewTeamHallPanel.Open(map.id);
                        return;
                    }
                    else if (manager.myTeamInfo.m_base.m_leaderID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
                    {
                        NewTeamPanel.Open(true, map.id);
                        return;
                    }
                    else
                    {
                        NewTeamPanel.Open(true);
                        return;
                    }
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.UI_into_copy_level), map.playerEnter_MinLevel), null, null, 0, MsgPriority.Low, true, true);

                }
            }
        }
    }
    /// <summary>
    /// Closes the panel, then reads the map id from the clicked button. Team-type maps are sent to
    /// the team flow. A player already in a team is asked to leave before entering. Otherwise an
    /// enter request is sent directly. Players below the map's minimum level get a prompt instead.
    /// </summary>
    void btnEnterHandler(GameObject go)
    {
        Close();
        Cfgmapsetting map = Cfgmapsetting.Get((int)go.GetComponent<UIEventListener>().parameter);

        if (map != null)
        {
            var lp = WorldState.activeScene.GetLocalPlayer();
            int level = lp.GetProp_Level();

            if (level >= map.playerEnter_MinLevel)
            {
                NewTeamManager manager = Singleton<NewTeamManager>.Instance;

                if (map.teamtype > 0)
                {
                    manager.ToTeam(map.id);

                    return;
                }
                else if (manager.myTeamInfo != null)
                {
                    manager.AskLeaveTeamToCopy((ulong)map.id);

                    return;
                }
                U2GS_EnterCopyMap Enter = new U2GS_EnterCopyMap();
                Enter.m_copyMapID = (ushort)map.id;
                Networker.Instance.SendMessage(Enter);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.UI_into_copy_level), map.playerEnter_MinLevel), null, null, 0, MsgPriority.Low, true, true);
            }
        }
    }

    /// <summary>
    /// Fills the field-monster section. The experience bar shows GotExpValue / GotExpUpperLimit, so
    /// 300 of 1200 gives 0.25. The map name comes from the level-indexed config, and the button
    /// moves the player toward a randomly picked monster id from that config.
    /// </summary>
    void NeverStop()
    {

        CfgindexFunction indexFunctionCfg = CfgindexFunction.Get(GameUtil.GetLocalPlayer().GetProp_Level());
        Bottom2.FindChild("Exp/Slider").GetComponent<UISlider>().value = (float)Singleton<DailyManager>.Instance.GotExpValue / Singleton<DailyManager>.Instance.GotExpUpperLimit;
        Bottom2.FindChild("Exp/Slider/value").GetComponent<UILabel>().text = string.Format("{0}/{1}", Singleton<DailyManager>.Instance.GotExpValue, Singleton<DailyManager>.Instance.GotExpUpperLimit);
        Bottom2.FindChild("Map/Mapname").GetComponent<UILabel>().text = indexFunctionCfg.map_name;
        Bottom2.FindChild("Hint").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.field_reminder);
        Bottom2.FindChild("Hint1").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.field_reminder_monster);
        UIEventListener.Get(Bottom2.FindChild("Single").gameObject).onClick = (go) =>
        {
            if (indexFunctionCfg != null)
            {
                int[] monsterids = indexFunctionCfg.monster_id;
                // The integer Random.Range excludes its upper bound, so index always falls within
                // the monster id array.
                int index = Random.Range(0, monsterids.Length);
                int monsterId = indexFunctionCfg.monster_id[index];
                DailyManager.Instance.MoveToMonsterById(monsterId);
                Close();
                NewDailyPanel.Close();
            }
        };
	}
    /// <summary>
    /// Captures the prefab label texts as format templates. Each case calls it before overwriting
    /// the Des label, because after that a call would capture the filled-in text instead of the
    /// template.
    /// </summary>
    void GetStringFormat()
    {
        des_format = Bottom1.FindChild("Des/Label").GetComponent<UILabel>().text;
        count_format = Bottom1.FindChild("Count/Label").GetComponent<UILabel>().text;
        buycount_format = Bottom1.FindChild("Count/BuyCount").GetComponent<UILabel>().text;
    }

	void GetActivityInfo(int id)
	{
		Cfgdailyinterface_index dailyActivityCfg = Cfgdailyinterface_index.Get (id);
		if (dailyActivityCfg != null)
			ActivityInfo = dailyActivityCfg;
	}
	/// <summary>
	/// Static, so button handlers and other panels can close whichever instance is open. It does
	/// nothing when none is found.
	/// </summary>
	public static void Close()
    {
        DailyEnterPanel panel = UIManager.Instance.FindUISceneByType<DailyEnterPanel>(false);

        if (panel != null)
            UIManager.Instance.CloseScene(panel);
    }
}
