/*
 * Drives the material-dungeon selection panel: Awake caches the UI nodes, wires the buttons and
 * calls initPanel, which fills up to four slots from the configured map IDs and selects one
 * through btnSelectCopyHandler. Each slot carries its map config in its UIEventListener.parameter,
 * and m_curSelectItem is the shared state every button handler reads back to find the current map.
 * Selecting a map refreshes the entry counter, descriptions and reward icons, and rebuilds
 * curMapBuyTimesCostMap, which ClickAdd then uses to price purchases. UpdateCount recomputes the
 * counter for the current selection without rebuilding the rest.
 */
#region
using UnityEngine;
using System.Collections.Generic;
using Daily;
using PelnoTra;
using Network.Messages;
using Locale;
using Network;
#endregion
public class MaterialCopy : MonoBehaviour
{
    private Transform m_CopyList;
    private Transform m_RewordList;

    /// <summary>
    /// The four selectable slots, Item_0 to Item_3 in order; initPanel fills at most this many
    /// maps.
    /// </summary>
    private List<Transform> m_listItem;
    private UILabel m_title;
    private Transform m_Desc;
    private UILabel m_Name;
    private UILabel m_Condition;
    private UILabel m_Reword;
    private UILabel m_num;
    private GameObject m_add;
    /// <summary>
    /// The slot currently chosen, null until initPanel selects one; its UIEventListener.parameter
    /// holds the Cfgmapsetting that every handler reads.
    /// </summary>
    private GameObject m_curSelectItem;
    /// <summary>
    /// Local player level, captured once in initPanel; the lock icons and the level gates in the
    /// enter and team handlers compare against this cached value.
    /// </summary>
    private int m_level;
    private UILabel enterLabel;

    /// <summary>
    /// Caches nodes and wires clicks before calling initPanel, which needs m_listItem,
    /// m_RewordList, m_num, m_add and enterLabel already assigned.
    /// </summary>
    void Awake()
    {
        m_listItem = new List<Transform>();
        m_CopyList = transform.Find("CopyList");
        m_listItem.Add(m_CopyList.Find("Item_0"));
        m_listItem.Add(m_CopyList.Find("Item_1"));
        m_listItem.Add(m_CopyList.Find("Item_2"));
        m_listItem.Add(m_CopyList.Find("Item_3"));

        m_RewordList = transform.Find("Desc/RewordList");
        m_title = transform.Find("Desc/Title").GetComponent<UILabel>();

        m_Desc = transform.Find("Desc");
        m_Name = transform.Find("Desc/Name").GetComponent<UILabel>();
        m_Condition = transform.Find("Desc/Condition").GetComponent<UILabel>();
        m_Reword = transform.Find("Desc/Reword").GetComponent<UILabel>();

        m_num = transform.Find("Desc/num").GetComponent<UILabel>();
        m_add = transform.Find("Desc/add").gameObject;
        UIEventListener.Get(m_add).onClick = ClickAdd;
        enterLabel = transform.Find("Enter/Label").GetComponent<UILabel>();
        UIEventListener.Get(transform.Find("FindTeam").gameObject).onClick = btnFindTeamHandler;
        // The team button caption is chosen once, from whether the player had a team when the
        // panel woke.
        transform.Find("FindTeam/Label").GetComponent<UILabel>().text = Singleton<NewTeamManager>.Instance.myTeamInfo == null ? Locale.TextManager.GetText_S(Locale.TextDef.team_sample_team) : Locale.TextManager.GetText_S(Locale.TextDef.team_string_32);
        UIEventListener.Get(transform.Find("Enter").gameObject).onClick = btnEnterHandler;
        initPanel();
    }
    /// <summary>
    /// Offers to buy one more entry for the selected map. Example with buytime 5 and 2 already
    /// bought: the next purchase is number 3, priced by GetBuyTimesCostByTimes(3), and the dialog
    /// reports 3 purchases left.
    /// </summary>
    private void ClickAdd(GameObject go)
    {
        if (m_curSelectItem == null)
        {
            return;
        }
        Database.Cfgmapsetting map = m_curSelectItem.GetComponent<UIEventListener>().parameter as Database.Cfgmapsetting;
        if (map == null)
        {
            return;
        }
        var cfg = Database.Cfgmapsetting.Get(map.id);

        if (cfg == null)
        {
            return;
        }
        int maxTimes = cfg.buytime;
        int currBuyEnterTimes = DailyManager.Instance.GetBuyMapEnterTimesCount(map.id, 106);

        // Stops at the configured purchase cap; AddBuyActive hides the add button under the same
        // condition.
        if (currBuyEnterTimes >= maxTimes)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buymax));
            return;
        }
        var lp = WorldState.activeScene.GetLocalPlayer();
        int buyTimesCost = GetBuyTimesCostByTimes(currBuyEnterTimes + 1);
        int diamond = lp.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        int bindDiamond = lp.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
        ButtonInformation leftButton = new ButtonInformation();
        ButtonInformation rightButton = new ButtonInformation();
        rightButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
        string content = "";
        // Either balance alone must cover the price; the two are not summed. With cost 30, bound
        // 20 and regular 10, the recharge branch runs.
        if (buyTimesCost <= bindDiamond || buyTimesCost <= diamond)
        {
            int lastTimes = maxTimes - currBuyEnterTimes;
            leftButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            leftButton.buttonDelegate = (o) =>
            {
                // Registers this panel with DailyManager before the buy request goes out;
                // OnDisable clears the reference again.
                Singleton<DailyManager>.Instance.currentMaterialCopy = this;
                var msg = new U2GS_buy_action_count();
                // The map id is narrowed to ushort for the message field.
                msg.m_copyMapID = (ushort)map.id;
                Networker.Instance.SendMessage(msg);
            };
            content = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.daily_timesbuy), buyTimesCost, lastTimes);
        }
        else//钻石不足
        {
            leftButton.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
            leftButton.buttonDelegate = o =>
            {
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };
            content = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            content = string.Format(content, buyTimesCost);
        }
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, content, leftButton, rightButton, 40);
    }

    /// <summary>
    /// Tiered price lookup: keeps the last key in enumeration order that is at or below times and
    /// returns its cost, so with tiers inserted in ascending order it picks the highest tier
    /// reached. With buycost {{1,10},{3,20}}, times 2 gives 10 and times 4 gives 20. Times 0, or an
    /// empty map, leaves index at 0, which is not a key, so the cost is 0.
    /// </summary>
    public int GetBuyTimesCostByTimes(int times)
    {
        int index = 0;
        foreach (var item in curMapBuyTimesCostMap)
        {
            if (item.Key <= times)
            {
                index = item.Key;
            }
        }
        if (curMapBuyTimesCostMap.ContainsKey(index))
        {
            return curMapBuyTimesCostMap[index];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Maps purchase number to price; InitBuyCopyEnterTimesData refills it for the map on every
    /// selection.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, int> curMapBuyTimesCostMap = new System.Collections.Generic.Dictionary<int, int>();

    /// <summary>
    /// Rebuilds the tier map from buycost rows of [purchase number, cost]. A single row whose first
    /// value is 0 means no tiers and leaves the map empty; a repeated first value would make Add
    /// throw.
    /// </summary>
    private void InitBuyCopyEnterTimesData(Database.Cfgmapsetting map)
    {
        curMapBuyTimesCostMap.Clear();
        int[][] buyList = map.buycost;
        if (buyList.Length == 1 && buyList[0][0] == 0)
            return;
        for (int i = 0; i < buyList.Length; i++)
        {
            curMapBuyTimesCostMap.Add(buyList[i][0], buyList[i][1]);
        }
    }
    /// <summary>
    /// Routes the enter button; below the map's minimum level it only shows a prompt.
    /// </summary>
    private void btnEnterHandler(GameObject go)
    {
        if (m_curSelectItem != null)
        {
            Database.Cfgmapsetting map = m_curSelectItem.GetComponent<UIEventListener>().parameter as Database.Cfgmapsetting;
            if (map != null)
            {
                if (m_level >= map.playerEnter_MinLevel)
                {
                    var nm = Singleton<NewTeamManager>.Instance;
                    // Team maps go through the team manager, and a solo map while in a team asks
                    // to leave the team first. Otherwise the enter request is sent directly.
                    if (map.teamtype > 0)
                    {
                        nm.ToTeam(map.id);
                    }
                    else if (nm.myTeamInfo != null)//离开队伍
                    {
                        nm.AskLeaveTeamToCopy((ulong)map.id);
                    }
                    else
                    {
                        Network.Messages.U2GS_EnterCopyMap msg = new U2GS_EnterCopyMap();
                        msg.m_copyMapID = (ushort)map.id;
                        Network.Networker.Instance.SendMessage(msg);
                    }
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.UI_into_copy_level), map.playerEnter_MinLevel));
                }
            }
        }
    }
    /// <summary>
    /// Opens team UI for the selected map after the same level gate as entering. Without a team,
    /// the team hall opens for this map; the leader gets the team panel preset to the map, and
    /// other members get it with 0.
    /// </summary>
    void btnFindTeamHandler(GameObject go)
    {
        if (m_curSelectItem != null)
        {
            Database.Cfgmapsetting map = m_curSelectItem.GetComponent<UIEventListener>().parameter as Database.Cfgmapsetting;
            if (map != null)
            {
                if (m_level >= map.playerEnter_MinLevel)
                {
                    var nm = Singleton<NewTeamManager>.Instance;
                    if (nm.myTeamInfo == null)
                    {
                        NewTeamHallPanel.Open(map.id);
                    }
                    else
                    {
                        if (nm.myTeamInfo.m_base.m_leaderID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
                        {
                            NewTeamPanel.Open(true, map.id);
                        }
                        else
                        {
                            NewTeamPanel.Open(true, 0);
                        }
                    }
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.UI_into_copy_level), map.playerEnter_MinLevel));
                }
            }
        }
    }
    void Start()
    {
    }
    void OnEnable()
    {
    }
    /// <summary>
    /// Drops the reference ClickAdd stored, so DailyManager does not keep pointing at a disabled
    /// panel.
    /// </summary>
    void OnDisable()
    {
        if (DailyManager.Instance != null)
        {
            DailyManager.Instance.currentMaterialCopy = null;
        }
    }

    /// <summary>
    /// Fills slots from the materialCopyMapID list, up to the slot count; each filled slot gets its
    /// lock or icon, its name, a click handler and its map as the listener parameter. Returns
    /// before any of this when there is no active scene.
    /// </summary>
    private void initPanel()
    {
        int[] enter = Database.Cfgglobalsetup.GetIntArray("materialCopyMapID");
        PelnoTra.Scene scene = WorldState.activeScene;

        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer m_lp = scene.GetLocalPlayer();
        m_level = m_lp.GetProp_Level();
        GameObject first = null;
        for (int i = 0; i < enter.Length && i < m_listItem.Count; i++)
        {
            Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(enter[i]);
            if (map != null)
            {
                var trans = m_listItem[i];
                var lockGo = trans.Find("Background/lock").gameObject;
                var iconGo = trans.Find("Background/Sprite").gameObject;
                lockGo.SetActive(m_level < map.playerEnter_MinLevel);
                iconGo.SetActive(!lockGo.activeSelf);

                // The loop overwrites first, so the last unlocked slot is selected: at level 30
                // with minimum levels 10, 20 and 40, slot 1 is chosen. With none unlocked, slot 0
                // is selected.
                if (m_level >= map.playerEnter_MinLevel)
                {
                    first = trans.gameObject;
                }

                UILabel name = trans.Find("Background/Name").GetComponent<UILabel>();
                name.text = map.show_name;
                UIEventListener.Get(trans.gameObject).onClick = btnSelectCopyHandler;
                trans.gameObject.GetComponent<UIEventListener>().parameter = map;
            }
        }
        btnSelectCopyHandler(first == null ? m_listItem[0].gameObject : first);
    }

    /// <summary>
    /// Recomputes only the entry counter and the add button for the current selection.
    /// </summary>
    public void UpdateCount()
    {
        if (m_curSelectItem == null)
        {
            return;
        }
        Database.Cfgmapsetting map = m_curSelectItem.GetComponent<UIEventListener>().parameter as Database.Cfgmapsetting;
        Database.CfgDailyInterface dailyInterFace = Database.CfgDailyInterface.Get(31);
        if (map != null && dailyInterFace != null)
        {
            int numbder = DailyManager.Instance.GetDailyCounter(TDailyCounter.EnterCopyMapGroup, map.daily_entercount_group);
            int count = DailyManager.Instance.GetBuyMapEnterTimesCount(map.id, 106);
            // Shows base allowance plus purchases minus entries used, or 0 once the used count
            // exceeds the base. Example: allowance 3, used 1 and bought 2 gives 4, displayed as
            // 4/3.
            numbder = (map.daily_entercount - numbder) < 0 ? 0 : map.daily_entercount + count - numbder;
            m_num.text = string.Format("{0}:{1}/{2}", Locale.TextManager.GetText_S(Locale.TextDef.specialinstancedaynumber), numbder, map.daily_entercount);
            AddBuyActive(map.id);
        }
    }

    /// <summary>
    /// Shows the add button only while purchases for this map are below its buytime cap.
    /// </summary>
    void AddBuyActive(int id)
    {
        Database.Cfgmapsetting cfg = Database.Cfgmapsetting.Get(id);
        if (cfg == null)
            return;
        int maxTimes = cfg.buytime;
        int currBuyEnterTimes = DailyManager.Instance.GetBuyMapEnterTimesCount(id, 106);
        m_add.gameObject.SetActive(currBuyEnterTimes < maxTimes);
    }

    /// <summary>
    /// Changes the selection: clicking the current slot does nothing, the previous slot shrinks
    /// back to normal scale and the new one is enlarged.
    /// </summary>
    private void btnSelectCopyHandler(GameObject go)
    {
        if (m_curSelectItem == go)
        {
            return;
        }
        if (m_curSelectItem != null)
        {
            m_curSelectItem.transform.localScale = Vector3.one;
        }
        go.transform.localScale = new Vector3(1.1f, 1.1f, 0);

        Database.Cfgmapsetting map = go.GetComponent<UIEventListener>().parameter as Database.Cfgmapsetting;
        // The daily-interface entry 31 supplies the shared description text; without it the
        // details below are not refreshed, but the selection still changes.
        Database.CfgDailyInterface dailyInterFace = Database.CfgDailyInterface.Get(31);

        enterLabel.text = map.teamtype > 0 ? Locale.TextManager.GetText_S(Locale.TextDef.team_up) : Locale.TextManager.GetText_S(Locale.TextDef.team_string_44);
        if (map != null && dailyInterFace != null)
        {
            int numbder = DailyManager.Instance.GetDailyCounter(TDailyCounter.EnterCopyMapGroup, map.daily_entercount_group);
            int count = DailyManager.Instance.GetBuyMapEnterTimesCount(map.id, 106);
            // Same remaining-entries formula as UpdateCount.
            numbder = (map.daily_entercount - numbder) < 0 ? 0 : map.daily_entercount + count - numbder;
            m_num.text = string.Format("{0}:{1}/{2}", Locale.TextManager.GetText_S(Locale.TextDef.specialinstancedaynumber), numbder, map.daily_entercount);
            AddBuyActive(map.id);
            UILabel Title = m_Desc.transform.Find("Title").GetComponent<UILabel>();
            Title.text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstancepurname) + map.show_name;

            Title = m_Desc.transform.Find("Desc").GetComponent<UILabel>();
            Title.text = dailyInterFace.txt;

            Title = m_Desc.transform.Find("Purpose").GetComponent<UILabel>();
            Title.text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstancepurname) + map.desc;

            Title = m_Desc.transform.Find("Name").GetComponent<UILabel>();
            Title.text = Locale.TextManager.GetText_S(Locale.TextDef.specialinstancepurname) + map.show_name;

            Title = m_Desc.transform.Find("Condition").GetComponent<UILabel>();
            Title.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.specialinstancecondition), map.playerEnter_MinLevel);

            int i = 0;
            // Unity's Destroy is deferred to the end of the frame, so childCount stays stable
            // while this forward loop runs.
            for (i = 0; i < m_RewordList.childCount; ++i)
            {
                GameObject.Destroy(m_RewordList.GetChild(i).gameObject);
            }

            // Only the first value of each drop_show row, the item id, is used; i also sets the
            // icon's horizontal position.
            for (i = 0; i < map.drop_show.Length; ++i)
            {
                int itemid = map.drop_show[i][0];
                showRewardItemList(m_RewordList, itemid, i);
            }
            // Rebuilt here so that ClickAdd always prices the map that is now selected.
            InitBuyCopyEnterTimesData(map);
        }
        // Assigned last so the checks at the top compare against, and reset, the previous slot.
        m_curSelectItem = go;
    }

    /// <summary>
    /// Builds one reward icon; IDs of 30000 and above, or IDs without an item config, produce
    /// nothing. Icons are spaced 90 units apart by index. The icon is drawn at depth 22, above the
    /// quality frame, count and background at 21, and the bind marker is always shown.
    /// </summary>
    private void showRewardItemList(Transform parent, int itemID, int index, int num = 1, bool isband = true)
    {
        Database.Cfgitem cfgItem = null;
        GoodGrid itemBtn = null;
        bool needShowItem = itemID < 30000;
        if (needShowItem)
        {
            cfgItem = Database.Cfgitem.GetFromDict(itemID);
        }
        if (needShowItem && cfgItem != null)
        {
            itemBtn = GoodGrid.Create(cfgItem, num);
        }
        if (cfgItem == null)
        {
            return;
        }
        itemBtn.transform.parent = parent;
        itemBtn.transform.localPosition = new Vector3(index * 90, 0, 0);
        itemBtn.gameObject.name = itemID.ToString();
        itemBtn.transform.localScale = Vector3.one;

        var IconTf = itemBtn.transform.Find("Icon");
        var iconSprite = IconTf.GetComponent<UISprite>();
        iconSprite.depth = 22;

        var qualityBGTf = itemBtn.transform.Find("QualityBG");
        UISprite iconQuality = qualityBGTf.GetComponent<UISprite>();
        iconQuality.depth = 21;

        var bandTf = itemBtn.transform.Find("Bind");
        bandTf.gameObject.SetActive(true);

        var numTf = itemBtn.transform.Find("Num");
        var num1Label = numTf.GetComponent<UILabel>();
        num1Label.depth = 21;

        Transform bgTransform = itemBtn.transform.Find("BG");
        bgTransform.GetComponent<UISprite>().depth = 21;
    }
}
