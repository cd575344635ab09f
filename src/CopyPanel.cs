/*
 * Builds and drives a maximized NGUI panel that lists dungeon copies and lets the player pick a
 * difficulty. For the chosen copy it shows requirements, entry counts, grade, star info and drops,
 * and sends the enter, buy-entry, buy-action-point and rank requests to the server. Open and
 * OnOpen restore the remembered selection, request server data and call LoadCopys, which fills the
 * list and, after a short coroutine delay, clicks the default entry; that click flows through
 * OnClickCopy and UpdateDiffLevel into OnDifficutyChanged. OnDifficutyChanged sets m_selectCopy,
 * which nearly every other method reads, and resets m_step so OnUpdate replays the detail steps
 * one per frame. Selections survive between openings in the static s_lastSelCopyID, which OnClose
 * fills and OnOpen reads back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Daily;
using Database;
using Goods;
using Locale;
using Network;
using Network.Messages;
using UICommon;
using UnityEngine;
using PelnoTra;
using UniScene;
using Welfare;
using Game;
using ResourceHotSwapRuntime;

/// <summary>
/// Call order: OnUIResLoaded runs Init and registers the detail steps. Open then calls OnOpen and
/// LoadCopys, a delayed OnClickCopy calls UpdateDiffLevel, and OnDifficutyChanged sets
/// m_selectCopy. Methods that dereference m_selectCopy without a check (UpdateRemainCount,
/// BuyCopyEnterTimes, UpdateActionPoint, the devil buttons) assume this chain has already run once.
/// </summary>
class CopyPanel : MaximizeBasePanel
{
    /// <summary>
    /// Static, so it outlives any single panel instance. OnClose copies m_defaultCopyID into it,
    /// OnOpen copies it back, and ClearSelectCopy empties it so the next opening starts with
    /// nothing remembered.
    /// </summary>
    static Dictionary<int, int> s_lastSelCopyID = new Dictionary<int, int>();
    /// <summary>
    /// Maps a copy id to its subtype. UpdateCopyDetail adds an entry each time a copy is selected,
    /// and OnOpen adds one for the requested id.
    /// </summary>
    Dictionary<int, int> m_defaultCopyID = new Dictionary<int, int>();
    private int m_copyGroup = 13;
    private int m_diffGroup = 14;
    const int KMaxStar = 7;
    /// <summary>
    /// Lower bound used by LoadCopyDrops when trimming drop slots. Slots between the last filled
    /// one and this count are destroyed rather than emptied.
    /// </summary>
    const int KMinDropGrid = 10;
    /// <summary>
    /// Number of difficulty buttons, Diff1 to Diff4, that UpdateDiffLevel walks.
    /// </summary>
    public const int KMaxDifficulty = 4;

    public static int getQuickTeamMInLv { get { return GoodsValue.GetInt("teamtalklv", 30); } }

    public static int getMaxActionPoint { get { return GoodsValue.GetInt("player_action_point_max", 120); } }
    /// <summary>
    /// Daily cap on action point purchases. AddActionPoint, CanAddActionAtNoAction, OnOpen and
    /// UpdateBuyTimes compare it with Copy.buyTimes; for example, a cap of 5 with 2 bought leaves
    /// 3.
    /// </summary>
    public static int getMaxActionBuyTimes { get { return Cfgglobalsetup.GetInt("action_buytime"); } }
    public static int getBuyActionPointCost { get { return GoodsValue.GetInt("action_buy", 50); } }


    private List<string> m_difficultys = new List<string>();
    private GameObject m_clickHint;
    Cfgdailyinterface_index ActivityInfo;
    /// <summary>
    /// Set once in OnUIResLoaded and added to the daily total in UpdateRemainCount. It stays 0 when
    /// the activity config has no VIP effect.
    /// </summary>
    int m_vipCount;            //vip次数加成
    /// <summary>
    /// The copy whose details are shown. SetupCopy overwrites it for every list entry it builds, so
    /// after LoadCopys it holds the last built entry until a difficulty is chosen;
    /// OnDifficutyChanged then sets the real selection.
    /// </summary>
    Database.Copy.CopyData m_selectCopy;
    private string m_currentImage;
    private GameObject m_heroGroup;
    private int m_hgOriLen;
    private UISprite m_bar;
    /// <summary>
    /// Subtype for each difficulty button position: Diff1 is 0, Diff2 is 6, Diff3 is 9 and Diff4 is
    /// -1. UpdateDiffLevel uses it to look up red points in newOpenCopys, and GetIndex maps a
    /// subtype back to a position.
    /// </summary>
    private int[] param = new int[] { 0, 6, 9, -1 };
    /// <summary>
    /// Index of the next entry in m_detailSteps to run. UpdateCopyDetail resets it to 0, and
    /// OnUpdate advances it by one each frame until every step has run.
    /// </summary>
    private int m_step = 0;
    private UISprite m_scoreSpr;
    private GameObject m_lastSel = null;
    Transform m_starInfo;
    UILabel m_starText;
    Transform m_clearCopyLock;
    int m_actionPoint;
    UILabel m_actionBuyTimes;
    UILabel m_inCopyUse;

    /// <summary>
    /// Reuses the panel if the UI manager already has one, reactivating its GameObject; otherwise
    /// it loads the prefab. OnOpen runs on every call, so every opening refreshes the list and
    /// requests fresh server data.
    /// </summary>
    public static CopyPanel Open(int defaultCopyID = 0)
    {
        CopyPanel scene = UIManager.Instance.FindUISceneByType<CopyPanel>(true);
        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<CopyPanel>("UI/Panel/Copy/CopyPanel", true, true) as CopyPanel;
        }
        else
            scene.gameObject.SetActive(true);
        scene.OnOpen(defaultCopyID);

        return scene;
    }

    /// <summary>
    /// Saves the current selection through OnClose only if a panel exists. ImproveForcePanel is
    /// closed in either case.
    /// </summary>
    public static void Close()
    {
        CopyPanel panel = UIManager.Instance.FindUISceneByType<CopyPanel>(false);
        if (panel != null)
            panel.OnClose(null);
        
        ImproveFoece.ImproveForcePanel.Close();
    }

    /// <summary>
    /// With the remembered selections gone, the next OnOpen with no id finds nothing under key 9
    /// and falls back to id 0.
    /// </summary>
    public static void ClearSelectCopy()
    {
        s_lastSelCopyID.Clear();
    }

    /// <summary>
    /// Template row that LoadCopys clones when the list grid has fewer children than entries.
    /// </summary>
    Transform m_CopyClone ;//副本克隆实例

    /// <summary>
    /// Runs once the prefab is loaded. The three event subscriptions made here are undone in
    /// OnPreDestroy. m_starInfo must be found before Init, because Init looks up the Reward and
    /// Rank buttons under it.
    /// </summary>
    protected override void OnUIResLoaded() 
    {
        base.OnUIResLoaded();

        Game.Sig.Team.slot_SampleTeamApplySuccess += OnSampleTeamApplySucc;
        Game.Sig.Copy.slot_HightestScoreChanged += OnHightestScoreChanged;
        TeamManager.Instance.m_onTeamMemberChanged += OnTeamMemberChanged;

        enterLabel = m_panelOffset.Find("Copy/Enter/text").GetComponent<UILabel>();
        m_CopyClone = m_panelOffset.Find("Copy/Copys/CopyClone");
        m_starInfo = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/DevilStar");
        m_starText = m_starInfo.Find("Star").GetComponent<UILabel>();
        
        Init();
        m_clickHint = m_panelOffset.FindChild("Copy/Enter/ClickHintEffect").gameObject;
        
        m_defaultCopyID.Clear();
        foreach (KeyValuePair<int, int> pair in s_lastSelCopyID)
        {
            m_defaultCopyID[pair.Value] = pair.Key;
        }

        //VIPCard
        ActivityInfo = Cfgdailyinterface_index.Get(999);
        // A vipShow of 0 skips the bonus and leaves m_vipCount at 0. Otherwise the bonus is the
        // effect's Param1, applied only when CheckVipOpen reports that the required VIP level is
        // met.
        int effectID = ActivityInfo.vipShow;
        if (effectID != 0)
        {
            Cfgvip_card_effect effect = WelfareManager.Instance.GetVipCardEffect(effectID);
            int requireLevel = WelfareManager.Instance.GetVipLevelByEffectId(effectID);
            int vipCardIndex = 0;
            bool vipIsOpen = WelfareManager.Instance.CheckVipOpen(requireLevel, out vipCardIndex);
            m_vipCount = vipIsOpen ? effect.Param1 : 0;
        }

       
        // Order of the per-frame steps: request or reuse the score, load the preview texture, hide
        // the drop statistics grid, fill the drop icons, then process the unlock conditions.
        // Running one per frame spreads the work after each selection.
        m_detailSteps.Add(SetSelectCopyScore);
        m_detailSteps.Add(LoadCopyPreview);
        m_detailSteps.Add(LoadCopyDropsProperty);
        m_detailSteps.Add(LoadCopyDrops);
        m_detailSteps.Add(LoadCopyDiffByPopupList);

	}

    UILabel enterLabel;
    /// <summary>
    /// Actions replayed by OnUpdate after every selection, starting again at index 0 whenever
    /// m_step is reset.
    /// </summary>
    List<Action> m_detailSteps = new List<Action>();
	List<Material> m_dynaUsedMaterials = new List<Material>();
    /// <summary>
    /// Owned by the panel. LoadCopyPreview unloads the previous texture before assigning a new one,
    /// and OnPreDestroy unloads the last one.
    /// </summary>
    Texture2D m_previewTexture;

    /// <summary>
    /// Unhooks everything OnUIResLoaded subscribed and unloads the textures and materials the panel
    /// holds. The TeamManager handler is only removed when the manager instance still exists.
    /// </summary>
    protected override void OnPreDestroy()
    {
        Game.Sig.Copy.slot_HightestScoreChanged -= OnHightestScoreChanged;
        Game.Sig.Team.slot_SampleTeamApplySuccess -= OnSampleTeamApplySucc;
        
        if (TeamManager.Instance != null)
        {
            TeamManager.Instance.m_onTeamMemberChanged -= OnTeamMemberChanged;
        }

		for (int i=0; i<m_dynaUsedMaterials.Count; i++)
		{
			Material material = m_dynaUsedMaterials[i];
			TextureLoader.UnloadMaterial(material);
		}
	
        m_dynaUsedMaterials.Clear();

        if (m_previewTexture != null)
            TextureLoader.UnloadTexture(ref m_previewTexture);
    }

    /// <summary>
    /// Wires the Enter, quick team, clear, buy-times and devil star buttons, and caches the labels
    /// and objects later methods reuse. The quick team label reads as a team action when the player
    /// has no team and as the other text otherwise, the same rule SetupSampleTeamState applies.
    /// </summary>
    void Init()
    {
        GameObject EnterBtn = m_panelOffset.FindChild("Copy/Enter").gameObject;
        UIEventListener EnterLst = UIEventListener.Get(EnterBtn);
        EnterLst.onClick = OnClickEnter;

        GameObject SampleTeamBtn = m_panelOffset.FindChild("Copy/SampleTeam").gameObject;
        Transform SampleTeamT = m_panelOffset.FindChild("Copy/SampleTeam/text");
        UILabel SampleTeamLabel = SampleTeamT.GetComponent<UILabel>();
        SampleTeamLabel.text = NewTeamManager.Instance.myTeamInfo == null ? Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_sample_team) : Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_string_32);
        UIEventListener TeamLst = UIEventListener.Get(SampleTeamBtn);
        TeamLst.onClick = OnClickSampleTeam;

        GameObject ClearBtn = m_panelOffset.FindChild("Copy/Clear").gameObject;
        m_clearCopyLock = ClearBtn.transform.FindChild("Lock");
        UIEventListener ClearLst = UIEventListener.Get(ClearBtn);
        ClearLst.onClick = OnClickClear;

        m_actionBuyTimes = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/BuyTimes").GetComponent<UILabel>();

        //时间
        m_waitTimeLabel = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/WaitTime/Value").GetComponent<UILabel>();
        buyTimesBtn = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/AddTimesButton").gameObject;
        // Uses += where the other buttons assign onClick. Init is only called from OnUIResLoaded,
        // so the handler is added once per load.
        UIEventListener.Get(buyTimesBtn).onClick += BuyCopyEnterTimes;
        gradeSprite = m_panelOffset.FindChild("Copy/PrevBG/gradeSprite").GetComponent<UISprite>();

        quickTeamBtn = m_panelOffset.FindChild("Copy/SampleTeam").gameObject;
        clearBtn = m_panelOffset.FindChild("Copy/Clear").gameObject;
        clearTipGo= m_panelOffset.FindChild("Copy/text").gameObject;

        GameObject HelpBtn = m_starInfo.Find("Reward").gameObject;
        UIEventListener.Get(HelpBtn).onClick += OnClick_DevilReward;

        GameObject RankBtn = m_starInfo.Find("Rank").gameObject;
        UIEventListener.Get(RankBtn).onClick += OnClick_DevilRank;
    }

    UISprite gradeSprite;
    GameObject buyTimesBtn;
    GameObject quickTeamBtn;
    GameObject clearBtn;

    /// <summary>
    /// Fills the difficulty buttons for copy group GroupId: sets sprites, labels, the lock and red
    /// point, and stores a CopyData as each button's click parameter. Buttons beyond the group's
    /// copy count are untoggled and shrunk to zero scale. The button selected afterwards is the
    /// first one, and only when its copy's subtype equals Diff. It is toggled on and passed to
    /// OnDifficutyChanged as though it had been clicked.
    /// </summary>
    void UpdateDiffLevel(int GroupId, int Diff = 0)
    {
        int iMapID = 0;
        int iLevel = WorldState.activeScene.GetLocalPlayer().GetProp_Level();

        List<Copy.CopyData> diffs = Database.Copy.GetCopyDiffs(GroupId);
        diffs.Sort((a, b) => { return a.m_map.subtype < b.m_map.subtype ? 1 : a.m_map.subtype != b.m_map.subtype ? -1 : a.m_map.difficulty < b.m_map.difficulty ? 1 : -1; });
        Transform sel = null;
        string difficultyName = "";

        // Ascending difficulty decides the button order. For example, a group with difficulties 3,
        // 1 and 2 gives Diff1 = 1, Diff2 = 2 and Diff3 = 3, and Diff4 is hidden because i reaches
        // the list count.
        diffs.Sort((a, b) => { return a.m_map.difficulty - b.m_map.difficulty; });
        for (int i = 0; i < KMaxDifficulty; i++)
        {
            Transform diff = m_panelOffset.FindChild("Difficultys/Grid/Diff" + (i + 1));
            if (diff)
            {
                if (i < diffs.Count)
                {
                    Copy.CopyData map = diffs[i];
                    // Copies of subtype 0 or 6 leave their button as it was. It is neither shown
                    // nor hidden here, and it gets no click handler.
                    if (map.m_map.subtype == 0 || map.m_map.subtype == 6)
                    {
                        continue;
                    }

                    // For subtype 9 the sprites and text come from the difficulty number; for
                    // example, difficulty 2 gives "Diff_1_0", "Diff_1_1" and the text key
                    // difficult2. Enum.Parse throws if no TextDef member has that name.
                    if (diffs[i].m_map.subtype == 9)
                    {
                        iMapID = map.m_map.difficulty;
                        diff.FindChild("BG").GetComponent<UISprite>().spriteName = "Diff_" + (iMapID - 1) + "_0";
                        diff.FindChild("Sel").GetComponent<UISprite>().spriteName = "Diff_" + (iMapID - 1) + "_1";
                        Locale.TextDef nameDef = (Locale.TextDef)Enum.Parse(typeof(Locale.TextDef), "difficult" + iMapID);
                        difficultyName = Singleton<Locale.TextManager>.Instance.GetText(nameDef);
                        diff.FindChild("BG/Text").GetComponent<UILabel>().text = difficultyName;
                        diff.FindChild("Sel/Text").GetComponent<UILabel>().text = difficultyName;

                        // At difficulty 4 the button points to the rank copy for the next star. If
                        // that does not exist it uses the current star, and if neither exists it
                        // keeps the plain copy.
                        if (map.m_map.difficulty == 4)
                        {
                            int star = CopyManager.Instance.GetInstanceGroupStar(GroupId);
                            Copy.CopyData rankCfg = Copy.GetInstanceGroupRank(GroupId, star + 1);
                            if (rankCfg == null)
                                rankCfg = Copy.GetInstanceGroupRank(GroupId, star);
                            if (rankCfg != null)
                                map = rankCfg;
                        }
                    }
                    UIEventListener lst = UIEventListener.Get(diff.gameObject);
                    lst.parameter = map;
                    lst.onClick = OnDifficutyChanged;

                    // The red point shows when newOpenCopys holds the subtype mapped to this
                    // button position in param, not the subtype of the copy on the button.
                    diff.Find("redPoint").localScale = CopyManager.Instance.newOpenCopys.ContainsKey(param[i]) ? Vector3.one : Vector3.zero;
                    // Locked when the player's level lies outside the copy's inclusive entry
                    // range; for example, range 20 to 40 with level 45 shows the lock.
                    if (iLevel < map.m_map.playerEnter_MinLevel || iLevel > map.m_map.playerEnter_MaxLevel)
                        diff.Find("Lock").localScale = Vector3.one;
                    else
                        diff.Find("Lock").localScale = Vector3.zero;


                    diff.localScale = Vector3.one;
                    if (map.m_map.subtype == Diff && i == 0)
                        sel = diff;
                }
                else
                {
                    diff.GetComponent<UIToggle>().value = false;
                    diff.localScale = Vector3.zero;
                }
            }
        }

        sel.GetComponent<UIToggle>().SetValue(true);
        OnDifficutyChanged(sel.gameObject);
    }

    /// <summary>
    /// Offers to buy one more daily entry for the selected copy. curMapMaxBuyTimes and
    /// curMapBuyTimesCostMap must already be filled by InitBuyCopyEnterTimesData, which
    /// UpdateRemainCount calls. Buying stops with a prompt once the bought count reaches the cap.
    /// </summary>
    void BuyCopyEnterTimes(GameObject go)
    {
        int buyTimesCount = Daily.DailyManager.Instance.GetBuyMapEnterTimesCount(m_selectCopy.m_map.id, 106);        //已购买次数
        if (buyTimesCount >= curMapMaxBuyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.UI_copy_times_buymax), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        PelnoTra.Player player = WorldState.activeScene.GetLocalPlayer();
        // The cost tier is chosen for the next purchase number. If no tier applies, or the tier is
        // not exactly [useType, amount], no dialog is shown.
        int[] cost = GetBuyTimesCostByTimes(buyTimesCount + 1);
        if (cost != null && cost.Length == 2)
        {
            // cost[0] is a wealth use type, which gives the player's balance, the currency name
            // and its WealthType; cost[1] is the price.
            int currentNum = RoleDefine.GetCoinNumByWealthyUseType(cost[0]);
            string wealthName = RoleDefine.GetNameOfWealthyUseType(cost[0]);
            WealthType wealthType = RoleDefine.GetWealthTypeOfUseType(cost[0]);
            ButtonInformation OKinfo = new ButtonInformation();
            ButtonInformation cancleBtnInfo = new ButtonInformation();
            cancleBtnInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            string Content = "";
            if (cost[1] <= currentNum)
            {
                // Purchases still allowed, shown in the prompt; for example, a cap of 5 with 2
                // bought gives 3.
                int TimesCount = curMapMaxBuyTimes - buyTimesCount;
                OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                OKinfo.buttonDelegate = (GameObject o) =>
                {
                    // The copy id is sent as a ushort, the width the message field uses.
                    var msg = new U2GS_buy_action_count();
                    msg.m_copyMapID = (ushort)m_selectCopy.m_map.id;
                    Networker.Instance.SendMessage(msg);
                };
                Content = string.Format(Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.daily_timesbuy), cost[1], wealthName, TimesCount);
            }
            else   //钻石不够 充值
            {
                if (wealthType == WealthType.Gold)
                {
                    OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.role_gold);
                    OKinfo.buttonFunc = () => { WelfarePanel.Open(WelfareType.MoneyTree); };
                }
                else if (wealthType == WealthType.BindDiamond)
                {
                    OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.consumetype_103);
                    OKinfo.buttonFunc = () => {  };
                }
                else if (wealthType == WealthType.Diamond)
                {
                    OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.recharge);
                    OKinfo.buttonFunc = () => { NewDailyPanel.Open(0,0); };
                }

                OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.recharge);
                OKinfo.buttonFunc = () => { RechargeData.RequstBuy("", TRechargeType.cash, true); };
                Content = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
                Content = string.Format(Content, cost[1], wealthName);
            }

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Content, OKinfo, cancleBtnInfo, 40, MsgPriority.Low, true, true);
        }
    }

    private bool isInSampleTeam()
    {
        return TeamManager.Instance.isInTeam();
    }

    /// <summary>
    /// Returns the button position whose param entry equals the subtype, or 0 when none does; for
    /// example, 9 gives 2 and an unknown value gives 0.
    /// </summary>
    int GetIndex(int diff)
    {
        for (int i = 0; i < param.Length; i++)
        {
            if (param[i] == diff)
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Builds one list row per copy group, using the group's lowest-difficulty copy as its
    /// representative, and orders the rows by copyrand. Rows reuse grid children where possible,
    /// and subtypes 0 and 6 get no row. It then clicks the chosen row after a 0.2 second coroutine
    /// delay and toggles it on.
    /// </summary>
    void LoadCopys(int id)
    {
        Dictionary<int, List<Copy.CopyData>> datas = Copy.CopyGroup;
        List<Copy.CopyData> aSortedList = new List<Copy.CopyData>();
        foreach (KeyValuePair<int, List<Copy.CopyData>> data in datas)
        {
            // List.Sort works in place, so the group lists held by Copy.CopyGroup themselves end
            // up ordered by difficulty.
            if (data.Value.Count > 0)
                data.Value.Sort((a, b) => { return a.m_map.difficulty - b.m_map.difficulty; });
            aSortedList.Add(data.Value[0]);
        }

        // Ascending copyrand gives the row order; for example, values 3, 1 and 2 produce rows 1,
        // 2, 3.
        aSortedList.Sort((a, b) => a.m_map.copyrand - b.m_map.copyrand);
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            PelnoTra.Player player = scene.GetLocalPlayer();
            if (player != null && player.props != null)
            {
                int iLevel = player.props.GetBaseProp<int>(RolebaseAttribute.Level);

                UIScrollView scrollView = m_panelOffset.FindChild("Copy/Copys/List").GetComponent<UIScrollView>();

                UIGrid copyGrid = m_panelOffset.FindChild("Copy/Copys/List/Grid").GetComponent<UIGrid>();
                GameObject defaultObject = null;
                int defaultGroup = 0;
                if (copyGrid != null)
                {
                    // Hide all child objects
                    for (int i = 0; i < copyGrid.transform.childCount; i++)
                    {
                        GameObject child = copyGrid.transform.GetChild(i).gameObject;
                        child.SetActive(false);
                    }
                    int valuecount = 0;
                    for (int j = 0; j < aSortedList.Count; ++j)
                    {
                        Copy.CopyData data = aSortedList[j];
                        if (data.m_map.subtype == 0 || data.m_map.subtype == 6)
                        {
                            continue;
                        }
                        else
                        {
                            GameObject newInstance = null;
                            // Reuse or create object
                            if (j < copyGrid.transform.childCount)
                            {
                                newInstance = copyGrid.transform.GetChild(j).gameObject;
                            }
                            else
                            {
                                newInstance = NGUITools.AddChild(copyGrid.gameObject, m_CopyClone.gameObject);
                            }

                            newInstance.SetActive(true);
                            // SetupCopy also assigns m_selectCopy, so each built row replaces the
                            // current selection until a click picks one.
                            SetupCopy(newInstance, data, iLevel);
                            if ((defaultGroup == 0 && valuecount == 0) || Database.Copy.IsMapInGroup(defaultGroup, data.m_map.subtype))
                                defaultObject = newInstance == null ? null : newInstance;
                            valuecount++;
                        }
                    }

                    // NGUI lays out the grid on its next update rather than immediately.
                    copyGrid.repositionNow = true;
                }
                if (scrollView != null)
                    scrollView.ResetPosition();

               StartCoroutine( Initgrade(defaultObject));
                defaultObject.GetComponent<UIToggle>().SetValue(true);
            }
        }
    }

    /// <summary>
    /// Started on this panel, so Unity stops it if the panel's GameObject is deactivated before the
    /// 0.2 seconds pass.
    /// </summary>
    IEnumerator Initgrade(GameObject go)
    {
        yield return new WaitForSeconds(0.2f);
        OnClickCopy(go);
    }
    /// <summary>
    /// Requests the selected copy's best score at most once per 60 seconds, using m_lastReqTime
    /// stored on the shared CopyData, where 0 means never requested. Inside that window the cached
    /// m_highestScore is applied directly. For example, a request at time 100 is reused on
    /// reselection at 130, and a new request goes out at 170.
    /// </summary>
    void SetSelectCopyScore()
    {
        if (m_selectCopy != null)
        {
            if (m_selectCopy.m_lastReqTime == 0f || Time.time - m_selectCopy.m_lastReqTime > 60f)
            {
                m_selectCopy.m_lastReqTime = Time.time;
                var msg = new U2GS_RequestTargetCopyMapScore();
                msg.m_targetCopyMapID = (uint)m_selectCopy.m_map.id;
                Networker.Instance.SendMessage(msg);
            }else
                OnHightestScoreChanged(m_selectCopy.m_map.id, m_selectCopy.m_highestScore);
        }
    }

    /// <summary>
    /// Records the selection in m_defaultCopyID, colours the level and combat power requirements,
    /// refreshes the entry counts and the Enter label, and resets m_step so OnUpdate replays the
    /// detail steps for the new copy.
    /// </summary>
    void UpdateCopyDetail()
    {
        if (m_selectCopy != null)
        {
            m_defaultCopyID[m_selectCopy.m_map.id] = m_selectCopy.m_map.subtype;
            PelnoTra.Player player = WorldState.activeScene.GetLocalPlayer();
            int iLevel = player.props.GetBaseProp<int>(RolebaseAttribute.Level);

            // True when the player's level is outside the entry range, which turns the level label
            // red.
            bool LevelMax = (m_selectCopy.m_map.playerEnter_MinLevel > iLevel || m_selectCopy.m_map.playerEnter_MaxLevel < iLevel);
            Transform levelTran = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/Level");
            UILabel level = levelTran == null ? null : levelTran.GetComponent<UILabel>();
            if (level != null)
            {
                if (LevelMax){
                    level.color = Color.red;
                }
                else{
                    level.color = Color.green;
                }
                level.text = m_selectCopy.m_map.playerEnter_MinLevel.ToString();//携带等级 
            }

            //战斗力
            m_waitTimeLabel.text = m_selectCopy.m_map.attack.ToString();//最小战力
            ulong fight = player == null ? 0 : player.GetForce(true);
            // Green when the player's force meets the copy's attack requirement; for example,
            // force 12000 against 10000 is green.
            m_waitTimeLabel.color = (int)fight >= m_selectCopy.m_map.attack ? Color.green : Color.red;
            //进入次数
            UpdateRemainCount();

            // Copies with teamtype above 0 show the team-up text, matching OnClickEnter, which
            // sends them to team matching instead of entering.
            enterLabel.text = m_selectCopy.m_map.teamtype > 0 ? Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_up) : Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_string_44);

            m_step = 0;

        }
    }

    /// <summary>
    /// Shows remaining entries as remaining/total, where total is the daily count plus bought
    /// entries plus the VIP bonus. For example, 3 daily, 1 bought and 1 VIP give 5; with 2 entered
    /// and no extra counter that shows 3/5. A daily count of 9999 shows the unlimited text and
    /// hides the buy button. Also refreshes the buy-cost data, the vitality cost label and the team
    /// label.
    /// </summary>
    public void UpdateRemainCount()
    {
        Transform countTran = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/Count");
        UILabel count = countTran == null ? null : countTran.GetComponent<UILabel>();
        if (count != null)
        {
            int cnt = Singleton<Daily.DailyManager>.Instance.GetMapEnterCount(m_selectCopy.m_map.id, 1);           //已进入次数
            int ExtraTimes = Daily.DailyManager.Instance.GetDailyCounter(Daily.TDailyCounter.EnterCopyMap_Vip, m_selectCopy.m_map.id);

            if (m_selectCopy.m_map.daily_entercount == 9999)
            {
                count.text = "[" + "FFFF00" + "]" + Locale.TextManager.GetText_S(Locale.TextDef.common_wipe_infiniti) + "[-]";
                buyTimesBtn.SetActive(false);
            }
            else
            {
                buyTimesBtn.SetActive(true);

                // Must run before BuyCopyEnterTimes, which reads the cap and cost tiers set here.
                InitBuyCopyEnterTimesData();
                int buyTimesCount = Daily.DailyManager.Instance.GetBuyMapEnterTimesCount(m_selectCopy.m_map.id, 106);
                int totalTimes = m_selectCopy.m_map.daily_entercount + buyTimesCount+ m_vipCount;
                // The text uses NGUI colour markup: the remaining count is drawn in yellow and
                // "[-]" ends the colour.
                count.text = "[" + "FFFF00" + "]" + (totalTimes - cnt - ExtraTimes) + "[-]" + "/" + totalTimes;
            }
            
            Transform count_1Tran = m_panelOffset.FindChild("Copy/PrevBG/ShowInfo/Count_1");
            // m_inCopyUse is cached here; UpdateActionPoint writes to it later and does nothing
            // while it is still null.
            m_inCopyUse = count_1Tran == null ? null : count_1Tran.GetComponent<UILabel>();
            if (count != null)
            {
                int VitUse = m_selectCopy.m_map.useVitality;         //副本消耗
                m_inCopyUse.text = "[" + "FFFF00" + "]" + VitUse + "[-]";
            }

            SetupSampleTeamState();
        }
    }

    /// <summary>
    /// Keyed by the purchase number from which a tier applies. Each value is [wealth use type,
    /// price].
    /// </summary>
    public Dictionary<int, int[]> curMapBuyTimesCostMap = new Dictionary<int, int[]>();
    int curMapMaxBuyTimes;
    /// <summary>
    /// Reads the selected copy's buy cap and its buycost rows, each in the form [from-purchase,
    /// useType, price]. A single row whose first value is 0 means no tiers, so the map stays empty.
    /// Rows shorter than 3 are skipped, and a repeated from-purchase value makes Dictionary.Add
    /// throw.
    /// </summary>
    private void InitBuyCopyEnterTimesData()
    {

        curMapMaxBuyTimes = m_selectCopy.m_map.buytime;
        curMapBuyTimesCostMap.Clear();
        int[][] buyCostRows = m_selectCopy.m_map.buycost;
        if (buyCostRows.Length == 1 && buyCostRows[0][0] == 0)
            return;

        for (int i = 0; i < buyCostRows.Length; i++)
        {
            if (buyCostRows[i].Length >= 3)
                curMapBuyTimesCostMap.Add(buyCostRows[i][0], new int[] { buyCostRows[i][1], buyCostRows[i][2] });
        }
    }

    /// <summary>
    /// Returns the tier of the last key in enumeration order that does not exceed times; with rows
    /// listed in ascending order this is the highest tier reached. For example, keys 1, 3 and 5
    /// with times 4 give tier 3. When no key qualifies the index stays 0, so null is returned
    /// unless a key 0 exists.
    /// </summary>
    public int[] GetBuyTimesCostByTimes(int times)
    {
        int arrayIndex = 0;
        foreach (KeyValuePair<int, int[]> pair in curMapBuyTimesCostMap)
        {
            if (pair.Key <= times)
                arrayIndex = pair.Key;
        }

        if (curMapBuyTimesCostMap.ContainsKey(arrayIndex))
            return curMapBuyTimesCostMap[arrayIndex];
        else
            return null;
    }

    UILabel m_waitTimeLabel;
    GameObject m_inShow;
    /// <summary>
    /// Runs at most one detail step per frame and stops once all have run, until UpdateCopyDetail
    /// resets m_step.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_step < m_detailSteps.Count)
            m_detailSteps[m_step++]();
    }

    //副本掉落统计
    void LoadCopyDropsProperty()
    {
        if (m_selectCopy != null)
        {
            UIGrid grid = m_panelOffset.FindChild("Copy/CopyDrops/List/Grid").GetComponent<UIGrid>();
            if (grid != null)
                grid.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any change to the team's members refreshes the quick team label.
    /// </summary>
    void OnTeamMemberChanged(TeamManager.TeamInfo data, ulong whoChanged)
    {
        SetupSampleTeamState();
    }

    /// <summary>
    /// A successful quick-team application refreshes the label and then closes the panel through
    /// the static Close, which saves the selection.
    /// </summary>
    void OnSampleTeamApplySucc()
    {
        SetupSampleTeamState();
        Close();
    }

    public void SetupSampleTeamState()
    {
        UILabel label = m_panelOffset.FindChild("Copy/SampleTeam/text").GetComponent<UILabel>();
        if (label != null)
        {
            label.text = NewTeamManager.Instance.myTeamInfo == null ? Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_sample_team) : Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.team_string_32);
        }
    }

    /// <summary>
    /// Fills drop slots from drop_show, where the first value of each row is an item id. Ids with
    /// no item config are skipped without using a slot, so count tracks filled slots while i,
    /// passed to the grid, stays the row index. Existing children are reused through Set. New ones
    /// get parented, reset to an identity transform, moved to the grid's layer and given the click
    /// handler.
    /// </summary>
    void LoadCopyDrops()
    {
        if (m_selectCopy != null)
        {
            int count = 0;
            UIGrid grid = m_panelOffset.FindChild("Copy/CopyDrops/ListItem/Grid").GetComponent<UIGrid>();
            if (grid != null)
            {
                int[][] drops = m_selectCopy.m_map.drop_show;
                for (int i = 0; i < drops.Length; ++i)
                {
                    Cfgitem mStaticItemData = Cfgitem.GetFromDict(drops[i][0]);
                    if (mStaticItemData == null)
                        continue;
                    GoodGrid good = null;
                    if (grid.transform.childCount > count)
                    {
                        good = grid.transform.GetChild(count).GetComponent<GoodGrid>();
                        good.Set(mStaticItemData, i);
                    }
                    else
                    {
                        good = GoodGrid.Create(mStaticItemData, i);
                        good.gameObject.name = "Grid_" + count;
                        Transform self = good.transform;
                        self.parent = grid.transform;
                        self.localPosition = Vector3.zero;
                        self.localRotation = Quaternion.identity;
                        self.localScale = Vector3.one;

                        good.gameObject.layer = grid.gameObject.layer;
                        good.OnClick = OnClickDrop;
                    }

                    if (good != null)
                    {
                        good.SetBind(false);
                        // Quantities are hidden for every drop, and SetBind(false) is applied to
                        // reused and new slots alike.
                        good.transform.Find("Num").gameObject.SetActive(false);
                    }

                    count++;
                }

                // Destroys the slots from the last filled one up to KMinDropGrid. Object.Destroy
                // takes effect at the end of the frame, so childCount and the child indices do not
                // shift while this loop runs.
                for (int j = count; j < KMinDropGrid; ++j)
                {
                    if (grid.transform.childCount > count)
                        GameObject.Destroy(grid.transform.GetChild(count).gameObject);
                    ++count;
                }
                // Any slot past the destroyed range is cleared with SetEmpty rather than
                // destroyed.
                for (int j = count; j < grid.transform.childCount; ++j)
                {
                    GoodGrid good = grid.transform.GetChild(j).GetComponent<GoodGrid>();
                    good.SetEmpty();
                }

                grid.repositionNow = true;
                // After the grid repositions, OnRepositionDropList resets the drop scroll view.
                grid.onReposition = OnRepositionDropList;
            }

        }
    }

    /// <summary>
    /// Loads the preview image asynchronously; the file name is the copy name with its first three
    /// characters removed. For example, a name "abcXYZ" loads "Image_instance_XYZ". Substring
    /// throws if the name is shorter than three characters.
    /// </summary>
    void LoadCopyPreview()
    {
        if (m_selectCopy != null)
        {
            Transform trans = m_panelOffset.FindChild("Copy/CopyPreview");
            if (trans != null)
            {
                string path = m_selectCopy.m_map.name.Substring(3);
                string texfile = "Textures/Image_instance/Image_instance_" + path;

                Action<UnityEngine.Object> onTextureLoaded = texture =>
                {
                    // The callback may arrive after the panel has closed, so it bails out when the
                    // panel or its state is gone.
                    CopyPanel panel = UIManager.Instance.FindUISceneByType<CopyPanel>(false);
                    if (panel == null || m_selectCopy == null || trans == null || m_dynaUsedMaterials == null)
                        return;

                    UITexture preview = trans.GetComponent<UITexture>();
                    Texture2D loadedTexture = texture as Texture2D;
                    if (preview != null)
                    {
                        if (m_previewTexture != null)
                            TextureLoader.UnloadTexture(ref m_previewTexture);
                        m_previewTexture = loadedTexture;
                        preview.mainTexture = loadedTexture;
                    }
                    else
                    {
                        // With no UITexture to show it on, the loaded texture is unloaded so the
                        // panel does not keep it.
                        TextureLoader.UnloadTexture(ref loadedTexture);
                    }
                };
                TextureLoader.AsyncLoadTexture(texfile, onTextureLoaded, 0);
            }
        }
    }

    void LoadCopyDiffByPopupList()
    {
        if (m_selectCopy != null && m_selectCopy.m_conds != null)
        {
            for (int i = 0; i < m_selectCopy.m_conds.Count; ++i)
            {
                string name;
                string desc;
                string param;
                bool unlock;
                GetConditionDesc(m_selectCopy.m_conds[i], out name, out desc, out param, out unlock);
            }
        }
    }

    /// <summary>
    /// Prepares one list row: a lock when the player's level is outside the entry range, and the
    /// copy description on both the normal and selected labels. The click parameter holds the
    /// Instance_group, which OnClickCopy casts back to int, and UICustomDataHolder holds the
    /// CopyData. Returns null, changing nothing, when either argument is null.
    /// </summary>
    GameObject SetupCopy(GameObject go, Copy.CopyData data, int lv)
    {
        if (go != null && data != null)
        {
            bool bLv = (data.m_map.playerEnter_MinLevel > lv || data.m_map.playerEnter_MaxLevel < lv); // 等级不足

            go.transform.FindChild("Lock").gameObject.SetActive(bLv);
            UILabel label = go.transform.FindChild("BG/Text").GetComponent<UILabel>();
            if (label != null)
            {
                label.text = data.m_map.desc;
            }
            label = go.transform.FindChild("Sel/Text").GetComponent<UILabel>();
            if (label != null)
            {
                label.text = data.m_map.desc;
            }


            m_selectCopy = data;
            UIEventListener lst = UIEventListener.Get(go);
            lst.onClick = OnClickCopy;
            lst.parameter = data.m_map.Instance_group;

            UICustomDataHolder.Get(go).data = data;
            return go;
        }

        return null;
    }

    /// <summary>
    /// Produces the display name, condition text, parameter and unlock state for one copy
    /// condition. All outputs start empty or false. The name is set only for difficulties 0 to 3. A
    /// level condition unlocks at or above the parameter level. An item condition unlocks when at
    /// least one of the item is in the bag, and its parameter is null when the item config is
    /// missing. Task and other conditions keep the defaults.
    /// </summary>
    void GetConditionDesc(Copy.Condition cond, out string name, out string condDesc, out string param, out bool isUnlock)
    {
        name = "";
        condDesc = "";
        param = "";
        isUnlock = false;
        if (cond != null)
        {
            PelnoTra.Player player = WorldState.activeScene.GetLocalPlayer();
            int iLevel = player.props.GetBaseProp<int>(RolebaseAttribute.Level);
            int[] texts = 
                        { 
                            (int)TextDef.UI_copy_cond_name_0, 
                            (int)TextDef.UI_copy_cond_name_1, 
                            (int)TextDef.UI_copy_cond_name_2, 
                            (int)TextDef.UI_copy_cond_name_3 
                        };
            if (texts.Length > cond.m_difficulty && cond.m_difficulty >= 0)
                name = Singleton<Locale.TextManager>.Instance.GetText(texts[cond.m_difficulty]);

            switch (cond.m_cond)
            {
                case Copy.TCondition.Task:
                    break;
                case Copy.TCondition.Level:
                    condDesc = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.attribute_playerLevel_show);
                    param = cond.m_param.ToString();

                    isUnlock = iLevel >= cond.m_param;
                    break;
                case Copy.TCondition.Item:
                    condDesc = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.G_12);
                    Cfgitem cfg = Cfgitem.GetFromDict(cond.m_param);
                    int itemCount = BackpackInfoManager.Instance.GetItemCountInBag(cond.m_param);
                    param = cfg == null ? null : cfg.name;

                    isUnlock = itemCount > 0;
                    break;
                default:
                    return;
            }
        }

    }

    void OnRepositionDropList()
    {
        UIScrollView scrollView = m_panelOffset.FindChild("Copy/CopyDrops/List").GetComponent<UIScrollView>();
        if (scrollView)
            scrollView.ResetPosition();

    }

    Vector3 clearOldPos = new Vector3(150, -242, 0);
    /// <summary>
    /// Tint for the clear button: grey when the selected copy has no top grade, white when it does.
    /// </summary>
    Color hide = new Color(0.5f, 0.5f, 0.5f);
    Color unHide = new Color(1f, 1f, 1f);
    /// <summary>
    /// Shows the clear button and its tip text only for copies of subtype 0; every other subtype
    /// hides both.
    /// </summary>
    void ResetButtonState()
    {
        if (m_selectCopy != null && m_selectCopy.m_map != null)
        {
            m_clearCopyLock.localScale = m_selectCopy.m_map.subtype != 9 && 
                                                       (ItemCheck.GetLevel >= CopyClearPanel.getSweepOpenMinLv &&
                                                       ItemCheck.GetLevel - CopyClearPanel.getSweepLv >= m_selectCopy.m_map.playerEnter_MinLevel) ? 
                                                       Vector3.zero : Vector3.one;


            m_clearCopyLock.gameObject.SetActive(false);

            if (m_selectCopy.m_map.subtype == 0)
            {
                clearBtn.SetActive(true);
                clearTipGo.SetActive(true);
            }
            else
            {
                clearBtn.SetActive(false);
                clearTipGo.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Offers to buy action points at the price of the next purchase, Copy.buyTimes + 1, after
    /// refusing once the daily cap is reached. The purchase counts as affordable when either bound
    /// diamonds or diamonds alone cover the price; for example, a price of 50 with 30 bound and 60
    /// normal is affordable. Otherwise the dialog leads to the cash recharge request.
    /// </summary>
    public void AddActionPoint(GameObject go = null)
    {
        PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
        int nextTimesCost = Singleton<CopyManager>.Instance.GetBuyVitCostByTimes(Copy.buyTimes + 1);
        int currentDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        int currentBindDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
        if (getMaxActionBuyTimes <= Copy.buyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.UI_copy_times_buymax), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        ButtonInformation OKinfo = new ButtonInformation();
        ButtonInformation cancleBtnInfo = new ButtonInformation();
        cancleBtnInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
        string Content = "";
        if (nextTimesCost <= currentBindDiamond || nextTimesCost <= currentDiamond)
        {
            OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            OKinfo.buttonDelegate = (GameObject o) =>
            {
                var msg = new U2GS_buy_action_point();
                Networker.Instance.SendMessage(msg);
            };
            Content = string.Format(Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.UI_copy_vitality_buy_inquiry)
                , nextTimesCost, Singleton<CopyManager>.Instance.VitDelta());
            Content = string.Format(Content, nextTimesCost);
        }
        else
        {
            OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.recharge);
            OKinfo.buttonDelegate = (GameObject o) =>
            {
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };
            Content = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            Content = string.Format(Content, nextTimesCost);
        }

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Content, OKinfo, cancleBtnInfo, 40, MsgPriority.Low, true, true);
    }

    /// <summary>
    /// Runs on Common.Root.coro rather than on this panel, so it still fires if the panel is
    /// inactive. After 0.5 seconds it looks the panel up again and shows the hint only if the panel
    /// still exists.
    /// </summary>
    IEnumerator DelayHintActive()
    {
        yield return new WaitForSeconds(0.5f);
        CopyPanel panel = UIManager.Instance.FindUISceneByType<CopyPanel>(false);
        if (panel != null)
        {
            m_clickHint = panel.m_panelOffset.FindChild("Copy/Enter/ClickHintEffect").gameObject;
            m_clickHint.SetActive(true);
        }
    }

    //打开面板
    private void OnOpen(int defaultCopyID)
    {
        if (defaultCopyID != 0)
        {
            m_clickHint.SetActive(false);
            Common.Root.coro.StartCoroutine(DelayHintActive());
        }
        else
        {
            m_clickHint.SetActive(false);
        }

        m_defaultCopyID.Clear();
        foreach (KeyValuePair<int, int> pair in s_lastSelCopyID)
        {
            m_defaultCopyID[pair.Key] = pair.Value;
        }

        if (defaultCopyID == 0)
            CopyPanel.s_lastSelCopyID.TryGetValue(9, out defaultCopyID);

        Copy.CopyData map = Copy.GetCopy(defaultCopyID);
        // When the id is not a known copy, the id itself is stored as its subtype.
        int nSubtype = map == null ? defaultCopyID : map.m_map.subtype;
        m_defaultCopyID[defaultCopyID] = nSubtype;

        var destroy= new U2GS_get_copy_map_destory_time();
        Networker.Instance.SendMessage(destroy);
        LoadCopys(defaultCopyID);

        //请求体力数据
        var msg = new U2GS_get_action_point_info();
        Networker.Instance.SendMessage(msg);

        //界面数据刷新依赖后台消息
        m_actionBuyTimes.text = (getMaxActionBuyTimes - Copy.buyTimes) + Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.timescount);

    }

    /// <summary>
    /// Rewrites the vitality cost label for the selected copy. The label reference is only set
    /// after UpdateRemainCount has run.
    /// </summary>
    public void UpdateActionPoint()
    {
        int VitUse = m_selectCopy.m_map.useVitality;         //副本消耗
        if (m_inCopyUse != null)
        {
            m_inCopyUse.text = "[" + "FFFF00" + "]" + VitUse + "[-]";
        }
    }

    public void UpdateBuyTimes()
    {
        m_actionBuyTimes.text = (getMaxActionBuyTimes - Copy.buyTimes) + Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.timescount);
    }

    /// <summary>
    /// Copies this instance's selections into the static map before closing, so the next OnOpen can
    /// restore them.
    /// </summary>
    private void OnClose(GameObject go)
    {
        s_lastSelCopyID.Clear();
        foreach (KeyValuePair<int, int> pair in m_defaultCopyID)
        {
            s_lastSelCopyID[pair.Key] = pair.Value;
        }

        m_clickHint.SetActive(false);

        //根据缓存后 销毁UI
        UIManager.Instance.CloseScene(this, true);
    }


    /// <summary>
    /// Clears the controller blackboard and the local player's queued commands, and stops any
    /// running action, before sending the enter request. No earlier command keeps running once the
    /// request is out. Nothing is sent if the scene, controller or local player is missing.
    /// </summary>
    void UserAcceptEnterCopyMap(GameObject go)
    {
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            ActionCmdController cmdController = scene.GetLocalPlayerController();
            if (cmdController != null)
            {
                PlayerController controller = cmdController as PlayerController;

                var blackboard = controller.blackboard;
                blackboard.EraseAll();

                PelnoTra.LocalPlayer localPlayer = scene.GetLocalPlayer();
                if (localPlayer != null)
                {
                    UniScene.ActionCmdController localPlayerCmdController = localPlayer.actionCmdController;
                    if (localPlayerCmdController != null) 
                    {
                        localPlayerCmdController.Clear();
                        if(localPlayerCmdController.IsActionExecuting())
                            localPlayerCmdController.StopAction();
                        var msg = new U2GS_EnterCopyMap();
                        msg.m_copyMapID = (ushort)m_selectCopy.m_map.id;
                        Networker.Instance.SendMessage(msg);
                    }
                }
            }
        }
    }


    void UserAcceptLeaveTeamAndEnterCopyMap(GameObject go)
    {
        TeamManager.Instance.Send_LeaveAwayTeam();
        UserAcceptEnterCopyMap(go);
    }

    /// <summary>
    /// Routes the Enter button. Copies with teamtype above 0 go to team matching, a player without
    /// a team enters directly, and a player in a team is asked to leave it before entering.
    /// </summary>
    void OnClickEnter(GameObject go)
    {
        if (m_selectCopy == null)
            return;

        NewTeamManager mgr = Singleton<NewTeamManager>.Instance;
        if (m_selectCopy.m_map.teamtype > 0)//要求组队才显示
        {
            mgr.ToTeam(m_selectCopy.m_map.id);
            return;
        }

        if (mgr.myTeamInfo == null)
        {
            EnterCopy();
            return;
        }

        mgr.AskLeaveTeamToCopy((ulong)m_selectCopy.m_map.id);
    }

    /// <summary>
    /// True when action points are below the copy's vitality cost and purchases remain; for
    /// example, 5 points against a cost of 10 with 2 of 5 purchases used gives true, and EnterCopy
    /// then offers a purchase instead of entry.
    /// </summary>
    public bool CanAddActionAtNoAction()
    {
        bool canAddVit = false;
        canAddVit = Copy.actionPoint< m_selectCopy.m_map.useVitality && getMaxActionBuyTimes > Copy.buyTimes;
        return canAddVit;
    }

	/// <summary>
	/// Refuses during combat with a prompt. Nothing happens when ResourcePatch.CheckSceneAssetFile
	/// returns false for the copy's scene. When points are short and purchases remain, it opens the
	/// action point purchase; otherwise it shows a confirmation whose accept button calls
	/// UserAcceptEnterCopyMap.
	/// </summary>
	void EnterCopy()
	{
		PelnoTra.Scene scene = WorldState.activeScene;
		if (scene != null)
		{
			PelnoTra.Player player = scene.GetLocalPlayer();

			if (player != null && player.props != null && player.props.IsInCombatState())
			{
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.map_checkChangeMap), null, null, 0, MsgPriority.Low, true, true);
				return;
			}

			if (m_selectCopy != null && ResourcePatch.CheckSceneAssetFile(m_selectCopy.m_map.id, m_selectCopy.m_map.GetLevelName()))
            {
                if (CanAddActionAtNoAction())
                {
                    AddActionPoint();
                }
                else
                {
                    ButtonInformation OKinfo = new ButtonInformation();
                    ButtonInformation CancelInfo = new ButtonInformation();
                    OKinfo.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.I_12);
                    CancelInfo.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                    OKinfo.buttonDelegate = UserAcceptEnterCopyMap;
                    string desc = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.J_12);
                    // The copy name goes before the first full-width question mark, else before
                    // the first ASCII one, else at the end; for example, "Enter?" becomes "Enter[
                    // X ]?".
                    int i = desc.IndexOf('？');
                    if (i < 0)
                    {
                        i = desc.IndexOf('?');
                    }
                    if (i < 0)
                    {
                        i = desc.Length;
                    }

                    desc = desc.Insert(i, "[ " + m_selectCopy.m_map.show_name + " ]");

                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, desc, OKinfo, CancelInfo, 0, MsgPriority.Low, true, true);
                }
            }
		}
    }

    /// <summary>
    /// Without a team it opens the team hall for this copy. A team leader gets the team panel
    /// targeting this copy, and any other member gets the team panel with 0.
    /// </summary>
    void OnClickSampleTeam(GameObject go)
    {
        if (m_selectCopy == null)
            return;

        NewTeamManager mgr = Singleton<NewTeamManager>.Instance;
        if (mgr.myTeamInfo == null)
        {
            NewTeamHallPanel.Open(m_selectCopy.m_map.id);
        }
        else if (mgr.myTeamInfo.m_base.m_leaderID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
        {
            NewTeamPanel.Open(true, m_selectCopy.m_map.id);
        }
        else
        {
            NewTeamPanel.Open(true, 0);
        }
    }

    /// <summary>
    /// Clearing requires the top grade, a flag set only by OnHightestScoreChanged. Subtype 9 copies
    /// are refused with their own prompt; otherwise the clear panel opens for the selected map.
    /// </summary>
    void OnClickClear(GameObject go)
    {
        if (m_selectCopy != null)
        {
            if (!m_curSelectCopyPerfectPass)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.UI_copy_clear_open), null, null, 0, MsgPriority.Low, true, true);
                return;
            }

            if (m_selectCopy.m_map.subtype == 9)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.map_challenge_copy_could_not_clear), null, null, 0, MsgPriority.Low, true, true);
                return;
            }

            CopyClearPanel.Open(m_selectCopy.m_map);
        }
    }
    /// <summary>
    /// True only while the latest grade computed by OnHightestScoreChanged is rank_1.
    /// </summary>
    bool m_curSelectCopyPerfectPass = false;
    GameObject clearTipGo;

    /// <summary>
    /// Handles a list row click. It hides the row's red point and removes this copy, matched by
    /// name and id, from newOpenCopys, dropping the subtype key once its list is empty. It then
    /// rebuilds the difficulty buttons for the row's group, so the first button is selected when
    /// its subtype matches the clicked copy.
    /// </summary>
    void OnClickCopy(GameObject go)
    {
        if (go != null)
        {
            UIEventListener lst = go.transform.GetComponent<UIEventListener>();
            if (lst != null)
            {
                int copygroup = (int)lst.parameter;

                go.transform.Find("redPoint").localScale = Vector3.zero;
                Copy.CopyData data = UICustomDataHolder.Get(go).data as Copy.CopyData;

                if (CopyManager.Instance.newOpenCopys.ContainsKey(data.m_map.subtype))
                {
                    List<Copy.CopyData> aList = CopyManager.Instance.newOpenCopys[data.m_map.subtype];
                    for (int i = 0; i < aList.Count; i++)
                    {
                        if (aList[i].m_map.name == data.m_map.name && aList[i].m_map.id == data.m_map.id)
                        {
                            aList.RemoveAt(i);
                            break;
                        }
                    }
                    if (aList.Count == 0)
                        CopyManager.Instance.newOpenCopys.Remove(data.m_map.subtype);
                }

                int realdiff = GetIndex(data.m_map.subtype);
                m_panelOffset.FindChild("Difficultys/Grid/Diff" + (realdiff + 1) + "/redPoint");

                UpdateDiffLevel(copygroup, data.m_map.subtype);
            }
        }
    }

    /// <summary>
    /// Shows the tip that fits the slot's data type. Item and equipment configs use their ids,
    /// while base goods info uses the instance uid of the item or equipment; other types do
    /// nothing.
    /// </summary>
    void OnClickDrop(GameObject go)
    {
        if (go != null)
        {
            GoodGrid grid = go.transform.GetComponent<GoodGrid>();
            switch (grid.type)
            {
                case GoodGrid.TDataType.EDType_Item:                    //物品
                    if (grid.item != null)
                        Singleton<BaseTips>.Instance.TipsPanelShow(grid.item.id, go, false);
                    break;
                case GoodGrid.TDataType.EDType_Equipment:               //装备
                    if (grid.equip != null)
                        Singleton<BaseTips>.Instance.TipsPanelShow(grid.equip.ID, grid.param, false, go);
                    break;
                case GoodGrid.TDataType.EDType_GoodBaseInfo:            //物品基础信息
                    GoodsInfoBase info = grid.good;
                    ItemInfo item = info as ItemInfo;
                    EquipInfo equip = info as EquipInfo;
                    if (item != null)
                    {
                        Singleton<BaseTips>.Instance.TipsPanelShow(item.m_uid, go);
                    }
                    else if (equip != null)
                    {
                        Singleton<BaseTips>.Instance.TipsPanelShow(equip.m_uid, go);
                    }
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Plays the button's sound when a UIButtonDefine is present. It then takes the CopyData stored
    /// as the click parameter, sets the grade sprite and selection, and refreshes details, button
    /// state and star info in that order.
    /// </summary>
    void OnDifficutyChanged(GameObject go)
    {
        UIButtonDefine define = go.GetComponent<UIButtonDefine>();
        if (define != null)
            EventSound.play(define.type);

        UIEventListener lst = go == null ? null : go.GetComponent<UIEventListener>();
        if (lst)
        {
            Copy.CopyData data = lst.parameter as Copy.CopyData;
            gradeSprite.spriteName = CopyGradeStr(data.m_map.id);
            m_selectCopy = data;
            UpdateCopyDetail();
            ResetButtonState();
            UpdateStarInfo();
        }
    }

    /// <summary>
    /// The star block shows only for grouped copies of subtype 9 at difficulty 4. The number shown
    /// is the current star plus one when a rank config exists for the next star; for example, star
    /// 2 shows 3 if rank 3 exists and 2 otherwise.
    /// </summary>
    void UpdateStarInfo()
    {
        if (m_selectCopy == null)
            return;

        Cfgmapsetting cfg = m_selectCopy.m_map;
        if (cfg.Instance_group == 0 || cfg.subtype != 9 || cfg.difficulty != 4)
        {
            m_starInfo.gameObject.SetActive(false);
            return;
        }

        m_starInfo.gameObject.SetActive(true);

        int star = CopyManager.Instance.GetInstanceGroupStar(cfg.Instance_group);
        Copy.CopyData rankCfg = Copy.GetInstanceGroupRank(cfg.Instance_group, star + 1);
        if (rankCfg != null)
            star = star + 1;
        m_starText.text = star.ToString();

    }

    /// <summary>
    /// Grades from the copy's stored m_highestScore; the score argument is not read. A score of 0
    /// means no grade. Otherwise lower is better: at or below time_1 is rank_1, up to time_2 is
    /// rank_2, and so on, with anything above time_4 being rank_5. For example, time_1 = 60 and
    /// time_2 = 90 with a score of 75 give rank_2. Only rank_1 sets the perfect-pass flag and
    /// whitens the clear button.
    /// </summary>
    void OnHightestScoreChanged(int id, int score)
    {
        m_curSelectCopyPerfectPass = false;
        if (gradeSprite)
        {
            string gradeSpriteName = "";
            Copy.CopyData data = Database.Copy.GetCopy(id);
            Cfgdungeonschallenge availableTimeCfg = Cfgdungeonschallenge.Get(id);
            if (availableTimeCfg != null && data != null)
            {
                if (data.m_highestScore == 0)
                    gradeSpriteName = "";
                else if (data.m_highestScore <= availableTimeCfg.time_1)//评级一
                {
                    gradeSpriteName = "rank_1";
                    m_curSelectCopyPerfectPass = true;
                }
                else if (data.m_highestScore <= availableTimeCfg.time_2)//评级二
                    gradeSpriteName = "rank_2";
                else if (data.m_highestScore <= availableTimeCfg.time_3)//评级三
                    gradeSpriteName = "rank_3";
                else if (data.m_highestScore <= availableTimeCfg.time_4)//评级四
                    gradeSpriteName = "rank_4";
                else//评级五
                    gradeSpriteName = "rank_5";
            }
            gradeSprite.spriteName = gradeSpriteName;
            gradeSprite.transform.gameObject.SetActive(gradeSpriteName.Length > 0);

            (clearBtn.GetComponent<UISprite>()).color = (m_curSelectCopyPerfectPass) ? unHide : hide;
        }
    }

    /// <summary>
    /// Same thresholds as OnHightestScoreChanged, but it only returns the sprite name, giving an
    /// empty string when the config or copy is missing or the score is 0. The clear button and
    /// perfect-pass flag are left unchanged.
    /// </summary>
    string CopyGradeStr(int id)
    {
        string gradeSpriteName = "";
       
        Copy.CopyData data = Database.Copy.GetCopy(id);
        Cfgdungeonschallenge availableTimeCfg = Cfgdungeonschallenge.Get(id);
        if (availableTimeCfg != null && data != null)
        {
            if (data.m_highestScore == 0)
                gradeSpriteName = "";
            else if (data.m_highestScore <= availableTimeCfg.time_1)//评级一
                gradeSpriteName = "rank_1";
            else if (data.m_highestScore <= availableTimeCfg.time_2)//评级二
                gradeSpriteName = "rank_2";
            else if (data.m_highestScore <= availableTimeCfg.time_3)//评级三
                gradeSpriteName = "rank_3";
            else if (data.m_highestScore <= availableTimeCfg.time_4)//评级四
                gradeSpriteName = "rank_4";
            else//评级五
                gradeSpriteName = "rank_5";
        }
        return gradeSpriteName;
    }

    void OnClick_DevilReward(GameObject go)
    {
        DevilRewardPanel.Open(m_selectCopy.m_map.Instance_group);
    }

    void OnClick_DevilRank(GameObject go)
    {
        // Masks the panel for up to 10 seconds while the rank list request for the selected copy's
        // group is outstanding.
        PanelTool.Mask_Panel(10f, true);
        var msg = new U2GS_QueryDevilCopyMapRankList();
        msg.m_instanceGroup = (uint)m_selectCopy.m_map.Instance_group;
        Networker.Instance.SendMessage(msg);
    }

}
