/*
 * Shows the daily guard-goddess dungeon entries for DailyType.Daily_1, with one cloned list item
 * per configured row, each carrying its copy-map id as the click parameter. Start loads the
 * background, builds the list and preselects the row that matches the player's level, then
 * computes the remaining entries and binds the main button. With entries left, that button enters
 * through team creation, by leaving the current team or by a direct enter request. With none left,
 * it offers to buy another entry at a tiered cost from curMapBuyTimesCostMap, which
 * UpdateTimeCount fills. Selecting an item rebuilds the reward grid for its map. Textures that
 * finish loading are recorded in m_dynaUsedTextures so that Destroy can unload them.
 */
using Common;
using Daily;
using System;
using System.Collections.Generic;
using UICommon;
using UnityEngine;

public class GuardGoddessPanel : MaximizeBasePanel
{
    /// <summary>
    /// Returns an already-open panel if one exists; otherwise it opens the prefab.
    /// </summary>
    public static GuardGoddessPanel Open()
    {
        GuardGoddessPanel mPanel = UIManager.Instance.FindUISceneByType<GuardGoddessPanel>();
        if (mPanel == null)
        {
            mPanel = UIManager.Instance.OpenScene<GuardGoddessPanel>("UI/Panel/DailyPanel/GuardGoddessPanel");
        }
        return mPanel;
    }
    void Start()
    {
        m_quickTeamBtn = m_panelOffset.FindChild("ButtonOpen");
        m_quickTeamBtnLab = m_panelOffset.FindChild("ButtonOpen/Label").GetComponent<UILabel>();
        m_awardList = m_panelOffset.FindChild("Buttom/List");
        m_opentime = m_panelOffset.FindChild("Time").GetComponent<UILabel>();
        m_listOffect = m_panelOffset.FindChild("List/Offset");
        m_item = m_panelOffset.FindChild("Item");   
        m_copyLevel = m_item.FindChild("Level").GetComponent<UILabel>();
        m_copyName = m_item.FindChild("Name").GetComponent<UILabel>();
        LoadTexTure();
        InitRightList();
        UpdateTimeCount();
        // The map id comes from the click parameter of whichever list item is currently selected,
        // so m_selectItem must be set by InitRightList or by a click before this button is used.
        UIEventListener.Get(m_quickTeamBtn.gameObject).onClick = go =>
        {
            int guardGoddessMapID = (int)UIEventListener.Get(m_selectItem).parameter;
            if (m_openCount > 0)
            {
                NewTeamManager teamMgr = Singleton<NewTeamManager>.Instance;
                // The entry path runs only after DailyManager has finished its resource step for
                // this map.
                Singleton<DailyManager>.Instance.NeedUpdateResource(guardGoddessMapID, delegate()
                {
                    Database.Cfgmapsetting CfgmapSet = Database.Cfgmapsetting.Get(guardGoddessMapID);
                    if (CfgmapSet != null)
                    {
                        // A positive teamtype means the map is entered through team matching, so
                        // the player is sent to team setup after the minimum-level check.
                        if (CfgmapSet.teamtype > 0)//创建新队伍还是加入队伍
                        {
                            if (WorldState.activeScene.GetLocalPlayer().GetProp_Level() < CfgmapSet.playerEnter_MinLevel)
                            {
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                                    Locale.TextManager.GetText_S(Locale.TextDef.equipExchange_levelLower),
                                    null, null, 0, MsgPriority.Low, true, true);
                                return;
                            }
                            teamMgr.ToTeam(guardGoddessMapID);
                        }
                        else
                        {
                            // A player who is already in a team is asked to leave it before
                            // entering a solo copy; a player with no team sends the enter request
                            // straight away.
                            if (teamMgr.myTeamInfo != null)
                            {
                                if (WorldState.activeScene.GetLocalPlayer().GetProp_Level() < CfgmapSet.playerEnter_MinLevel)
                                {
                                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                                        Locale.TextManager.GetText_S(Locale.TextDef.equipExchange_levelLower),
                                        null, null, 0, MsgPriority.Low, true, true);
                                    return;
                                }                        
                                teamMgr.AskLeaveTeamToCopy((ulong)guardGoddessMapID);
                            }
                            else
                            {
                                Network.Messages.U2GS_EnterCopyMap t = new Network.Messages.U2GS_EnterCopyMap();
                                t.m_copyMapID = (ushort)guardGoddessMapID;
                                Network.Networker.Instance.SendMessage(t);
                            }
                        }
                    }
                });              
            }
            else
            {
                // With no entries left, the same button turns into the purchase flow for the
                // selected map.
                ClickAddOPenCount(guardGoddessMapID);
            }
        };
    }
    private Transform m_quickTeamBtn;
    private UILabel m_quickTeamBtnLab;
    private Transform m_awardList;
    private Transform m_listOffect;
    private Transform m_item;
    private GameObject m_selectItem;
    private UILabel m_opentime;
    private UILabel m_copyName;
    private UILabel m_copyLevel;
    /// <summary>
    /// These are rows of the Daily_1 map list. Element 0 of each row is the required player level
    /// and element 1 is the copy-map id.
    /// </summary>
    private int[][] m_copyList;
    private WildBossSelectEd editor;
    private int[] m_textureName;
    private int m_openCount;
    const string copydifflit = "CopyLevel_Light_{0}";
    const string copydiffdrak = "CopyLevel_{0}";
    const string texload = "Textures/DailyPanelImage/{0}";
    const string modelBgPath = "Textures/UI/Base_Bg_24";

    private void LoadTexTure()
    {
        m_textureName = Database.Cfgglobalsetup.GetIntArray("goddess_textures");
        AddTextureBg(modelBgPath, m_panelOffset.FindChild("Texture").GetComponent<UITexture>());
    }
    //购买次数
    private void ClickAddOPenCount(int mapID)
    {
        var mapData = Database.Cfgmapsetting.Get(mapID);
        if (mapData == null)
        {
            return;
        }
        var buyTimes = mapData.buytime;
        var curBuyTimes = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(mapID, (int)TimesBuyType.TBT_GuardGodess);
        if (curBuyTimes >= buyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                                        Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buymax),
                                        null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        var info = WorldState.activeScene.GetLocalPlayer();
        var cost = GetBuyTimesCostByTimes(curBuyTimes + 1);
        // A cost has two elements: a wealth use type, which gives the currency, and an amount. Any
        // other shape shows no dialog.
        if (cost != null && cost.Length == 2)
        {
            var hasMoney = RoleDefine.GetCoinNumByWealthyUseType(cost[0]);
            var type = RoleDefine.GetWealthTypeOfUseType(cost[0]);
            var typeName = RoleDefine.GetNameOfWealthyUseType(cost[0]);
            var leftTopBtn = new ButtonInformation();
            var leftDownBtn = new ButtonInformation();
            leftDownBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            string tips = "";
            // When the held amount covers the price, confirming only sends the buy request. The
            // entry count shown here is refreshed when UpdateTimeCount runs again.
            if (cost[1] <= hasMoney)
            {
                var leftTimes = buyTimes - curBuyTimes;
                leftTopBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                leftTopBtn.buttonFunc = delegate()
                {
                    Network.Messages.U2GS_buy_action_count t = new Network.Messages.U2GS_buy_action_count();
                    t.m_copyMapID = (ushort)mapID;
                    Network.Networker.Instance.SendMessage(t);
                };
                tips = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.daily_timesbuy), cost[1], typeName, leftTimes);
            }
            else
            {
                //提示货币不足
                if (type == WealthType.Gold)
                {
                    leftTopBtn.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.role_gold);
                    leftTopBtn.buttonFunc = delegate()
                    {
                        Welfare.WelfarePanel.Open(Welfare.WelfareType.MoneyTree);
                    };
                }
                else if (type == WealthType.BindDiamond)
                {
                    leftTopBtn.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.consumetype_103);
                    leftTopBtn.buttonFunc = delegate()
                    {

                    }; 
                }
                else if (type == WealthType.Diamond)
                {
                    leftTopBtn.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
                    leftTopBtn.buttonFunc = delegate()
                    {
                        NewDailyPanel.Open(Daily.DailyNewType.MonthCard, 0);
                    };//charge
                }
                leftTopBtn.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
                leftTopBtn.buttonFunc = delegate()
                {
                    RechargeData.RequstBuy("", TRechargeType.cash, true);
                };//charge

                // The not-enough tip is formatted with the price and the currency name.
                tips = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
                tips = string.Format(tips, cost[1], typeName);
            }
            // The prompt carries the confirm or top-up button and a cancel button at low priority.
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, tips,
                                        leftTopBtn, leftDownBtn, 40,
                                        MsgPriority.Low, true, true);
        }
    }
    /// <summary>
    /// This maps the purchase ordinal at which a price tier begins to that tier's {use type,
    /// amount}.
    /// </summary>
    public Dictionary<int, int[]> curMapBuyTimesCostMap = new Dictionary<int, int[]>();
    /// <summary>
    /// The loop keeps the key of the last entry it visits whose key is at most times. With keys 1,
    /// 3 and 5 visited in that order and times 4, it ends at 3. When no key qualifies, key 0 is
    /// looked up, which gives null unless a tier starts at 0.
    /// </summary>
    public int[] GetBuyTimesCostByTimes(int times)
    {
        var length = 0;
        foreach (var kv in curMapBuyTimesCostMap)
        {
            if (kv.Key <= times)
            {
                length = kv.Key;
            }
        }
        return curMapBuyTimesCostMap.ContainsKey(length) ? curMapBuyTimesCostMap[length] : null;
    }

    /// <summary>
    /// Each buycost row is {starting ordinal, use type, amount}. A single row that starts at 0
    /// means the map has no purchase tiers, so the dictionary is left empty. A duplicate starting
    /// ordinal would make Add throw.
    /// </summary>
    private void InitBuyCopyEnterTimesData(Database.Cfgmapsetting map)
    {
        if (map == null)
        {
            return;
        }
        curMapBuyTimesCostMap.Clear();
        var curMapBuyCost = map.buycost;
        if (curMapBuyCost.Length == 1)
        {
            if (curMapBuyCost[0][0] == 0)
            {
                return;
            }
        }

        for (var i = 0; i < curMapBuyCost.Length; i++)
        {
            curMapBuyTimesCostMap.Add(curMapBuyCost[i][0], new int[2] { curMapBuyCost[i][1], curMapBuyCost[i][2] });
        }
    }

    /// <summary>
    /// Remaining entries are the daily allowance plus purchases minus uses. An allowance of 2 with
    /// 1 purchase and 2 uses leaves 1, so the button reads team up.
    /// </summary>
    public void UpdateTimeCount()
    {
        var cfg = Database.CfgDailyInterface.Get((int)DailyType.Daily_1);
        int count = Singleton<DailyManager>.Instance.GetMapEnterCountByType(DailyType.Daily_1);
       var coppID= Singleton<Daily.DailyManager>.Instance.GetMapIdByType(DailyType.Daily_1);
       var buyTimes = Singleton<DailyManager>.Instance.GetBuyMapEnterTimesCount(coppID, (int)TimesBuyType.TBT_GuardGodess);
       var buyCoinTimes = Database.Cfgmapsetting.Get(coppID).buytime;
        if (cfg != null)
        {
            m_opentime.gameObject.SetActive(false);
            // When the allowance is 0, the count label stays hidden and m_openCount keeps its
            // previous value.
            if (cfg.num != 0)
            {
                m_openCount = cfg.num + buyTimes - count;
                var MapSet = Database.Cfgmapsetting.Get(Singleton<DailyManager>.Instance.GetMapIdByType(DailyType.Daily_1));
                InitBuyCopyEnterTimesData(MapSet);
                m_opentime.gameObject.SetActive(true);
                m_opentime.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guildResidentRemainCount), m_openCount, cfg.num);
                m_quickTeamBtnLab.text = m_openCount > 0 ? Locale.TextManager.GetText_S(
                                                       Locale.TextDef.team_up) : Locale.TextManager.GetText_S(
                                                       Locale.TextDef.buy_times);
            }

            // The button also stays visible with no entries left while purchases remain, so it can
            // offer a purchase.
            m_quickTeamBtn.gameObject.SetActive((m_openCount) > 0 || buyCoinTimes>buyTimes);
        }
    }


    /// <summary>
    /// Difficulties 1 to 4 each pick a texture name; any other value falls back to the difficulty 1
    /// texture.
    /// </summary>
    private string GetTexName(int i)
    {
        string texName = "Luna_Kind1";
        switch (i)
        {
            case 1:
                {
                    texName = "Luna_Kind1";
                    break;
                }
            case 2:
                {
                    texName = "Luna_Night1";
                    break;
                }
            case 3:
                {
                    texName = "Luna_War1";
                    break;
                }
            case 4:
                {
                    texName = "Luna_Wisdom1";
                    break;
                }
        }
        return texName;
    }
    /// <summary>
    /// 难度文字
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    private string GetDiffStr(int i)
    {
        string diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_1);
        switch (i)
        {
            case 1:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_1);
                    break;
                }
            case 2:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_2);
                    break;
                }
            case 3:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_3);
                    break;
                }
            case 4:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_4);
                    break;
                }
            case 5:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_5);
                    break;
                }
            case 6:
                {
                    diffText = Locale.TextManager.GetText_S(Locale.TextDef.difficulty_strings_6);
                    break;
                }
        }
        return diffText;
    }
    /// <summary>
    /// The template item's labels are filled before each clone, so every copy carries its own level
    /// and name. Each row whose level requirement the player meets overwrites the selection, which
    /// leaves the last qualifying row selected. With rows at 30, 50 and 70 and a player at level
    /// 55, index 1 is selected.
    /// </summary>
    private void InitRightList()
    {
        int curLvIndex = 0;//当前等级匹配的地图index

        m_copyList = Database.CfgDailyInterface.Get((int)DailyType.Daily_1).mapid;
        if (m_copyList == null)
            return;
        int curPlayerLv = WorldState.activeScene.GetLocalPlayer().GetProp_Level();
        for (int i = 0; i < m_copyList.Length; i++)
        {
            int[] copyRow = m_copyList[i];
            m_copyLevel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_refining_level), copyRow[0].ToString());
            var MapSet = Database.Cfgmapsetting.Get(copyRow[1]);
            m_copyName.text = GetDiffStr(MapSet.difficulty) + MapSet.show_name;//副本名
            string textureUrl = string.Format(texload, GetTexName(MapSet.difficulty));
            GameObject copyItem = GameObject.Instantiate(m_item.gameObject) as GameObject;
            UITexture mainTex = copyItem.transform.FindChild("Texture").GetComponent<UITexture>();
            AddTextureBg(textureUrl, mainTex);
            UITexture selectTex = copyItem.transform.FindChild("Selected").GetComponent<UITexture>();
            AddTextureBg(textureUrl, selectTex);
            copyItem.transform.parent = m_listOffect;
            Common.UnityUtils.Reset(copyItem.transform);
            UIEventListener listener = UIEventListener.Get(copyItem);
            listener.parameter = copyRow[1];
            listener.onClick = CopyItemOnClick;
            if (curPlayerLv >= copyRow[0])
            {
                m_selectItem = copyItem;
                curLvIndex = i;
            }
        }
        // The selector component is added to the list container if it is not already there. It is
        // placed at the level-matched index, and its action routes to the same handler as a direct
        // click.
        editor =Common.UnityUtils.RequireComponent<WildBossSelectEd>(m_listOffect.gameObject);
        editor.spaceH = 30;
        editor.spaceW = 550;
        editor.Scale = 4;
        editor.Index = curLvIndex;
        editor.OnAction = SelectBoss;
    }

    void SelectBoss(int Index, GameObject Obj)
    {
        CopyItemOnClick(Obj);
    }

    /// <summary>
    /// 副本条目点击回调
    /// </summary>
    /// <param name="go"></param>
    private void CopyItemOnClick(GameObject go)
    {
        // The clicked item's toggle is switched on before the map id is checked, and a parameter
        // of 0 leaves the reward list unchanged.
        go.GetComponent<UIToggle>().value = true;
        int mapID = 0;
        mapID = (int)UIEventListener.Get(go).parameter;
        if (mapID == 0)
            return;
        if (m_awardList.transform.childCount > 0)
        {
            // Object.Destroy takes effect only at the end of the frame, so childCount stays the
            // same while this loop runs and every old grid is removed.
            for (int i = 0; i < m_awardList.transform.childCount; i++)
            {
                var itemChih = m_awardList.transform.GetChild(i).gameObject;
                if (itemChih != null)
                {
                    GameObject.Destroy(itemChih);
                }
            }
        }

        m_selectItem = go;
        Database.Cfgmapsetting reward = Database.Cfgmapsetting.Get(mapID);
        //前奖励
        int[][] FirstReward = reward.drop_show;
        // Each drop_show row gives an item id in element 0. Ids missing from the item table are
        // skipped but keep their slot, because x is 100 times the row index; for example, row 2
        // sits at x 200.
        for (int i = 0; i < FirstReward.Length; i++)
        {
            Database.Cfgitem globalItem = Database.Cfgitem.GetFromDict(FirstReward[i][0]);
            if (globalItem != null)
            {
                GoodGrid gg = null;
                gg = GoodGrid.Create(globalItem, 0);
                gg.gameObject.name = "Grid_" + i;
                Transform t = gg.transform;
                t.parent = m_awardList.transform;
                t.localPosition = Vector3.zero;
                t.localRotation = Quaternion.identity;
                t.localScale = Vector3.one;
                gg.gameObject.layer = m_awardList.gameObject.layer;
                UIEventListener.Get(gg.gameObject).parameter = globalItem.id;
                gg.OnClick = OnSelected;
                gg.transform.localPosition = new Vector3(100 * i, 0, 0);
            }
        }
    }
    /// <summary>
    /// 奖励系数详情
    /// </summary>
    /// <param name="go"></param>
    private void OnSelected(GameObject go)
    {
        if (go != null)
        {
            int itemid = (int)UIEventListener.Get(go).parameter;
            if (itemid != 0)
                Singleton<BaseTips>.Instance.TipsPanelShow(itemid, go);
        }
    }
    /// <summary>
    /// The load is asynchronous, so the panel or the target texture may already be gone when it
    /// completes. In that case the texture is unloaded at once; otherwise it is recorded for
    /// Destroy to release.
    /// </summary>
    private void AddTextureBg(string modelBg, UITexture uiTexture)
    {
        TextureLoader.AsyncLoadTexture(modelBg, (retObject) =>
        {
            var useTexture = retObject as Texture2D;
            if (this != null && useTexture != null && uiTexture != null)
            {
                uiTexture.mainTexture = useTexture;
                m_dynaUsedTextures.Add(useTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref useTexture);
            }
        }, (int)LoadResPriority.RES_HIGHEST);
    }

    /// <summary>
    /// Every recorded texture that is still non-null is unloaded, then the list is cleared so a
    /// second call has nothing left to release.
    /// </summary>
    private void Destroy()
    {
        for (int i = 0; i < m_dynaUsedTextures.Count; ++i)
        {
            Texture2D texure = m_dynaUsedTextures[i];
            if (texure != null)
            {
                TextureLoader.UnloadTexture(ref texure);
                continue;
            }
        }
        m_dynaUsedTextures.Clear();
    }
}
