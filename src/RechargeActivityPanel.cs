/*
 * Drives the recharge activity window. It has a list of tabs built from the recharge activity
 * config plus any operator activities the server has sent, and an area that shows one page per
 * tab. Static OnRecv handlers fill a shared activity cache and raise OperatorActivity signals; an
 * open panel listens to those signals and calls ResetUI, which rebuilds the tabs through SetupUI
 * and schedules UpdateLight to refresh the claimable markers. OnUIResLoaded runs before OnStart:
 * it sends the data requests, computes the seven-day countdown in static fields, and maps page
 * types to the page objects and scripts that SetPage shows or creates. OnUpdate ticks the
 * countdown once a second and drops expired operator activities.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Network.Messages;

/// <summary>
/// Recharge activity panel
/// </summary>
public class RechargeActivityPanel : UIScene
{
    /// <summary>
    /// Operator activity data shared by every panel instance, with at most one entry per server
    /// activity type. OnRecv replaces entries, GetData drops entries older than 60 seconds, and
    /// OnUpdate removes entries past their end time.
    /// </summary>
    private static List<TActivityData> s_optActivity = new List<TActivityData>();
    public const string KItemEffect = "UI/Skin/ItemEffect";
    private const int KSecPerDay = 24 * 60 * 60;
    private const int KSecPerHour = 60 * 60;
    /// <summary>
    /// Countdown split into days, hours, minutes and seconds, with _total holding the whole value
    /// in seconds. These fields are static so remainSec can read them without a panel;
    /// OnUIResLoaded sets them and OnUpdate ticks them down.
    /// </summary>
    static int _day = 0;
    static int _hour = 0;
    static int _min = 0;
    static int _sec = 0;
    static int _total = 0;

    private TPageType m_curPage;
    private int m_curParam;
    /// <summary>
    /// Page roots keyed by GetID(page, param). Fixed pages use param 0; operator activity pages use
    /// their activity type as param.
    /// </summary>
    private Dictionary<int, Transform> m_pages = new Dictionary<int, Transform>();
    /// <summary>
    /// Maps each tab's Bg object to its Bg/Sel highlight; SetPage turns on only the highlight whose
    /// key is the chosen Bg.
    /// </summary>
    private Dictionary<GameObject, GameObject> m_selects = new Dictionary<GameObject, GameObject>();
    private float m_timer;
    /// <summary>
    /// Last known claimable state per tab, reset to false by SetupUI. UpdateLight toggles the
    /// matching Vfx object in dictCanGetLight only when the computed state differs from this.
    /// </summary>
    private Dictionary<TPageType, bool> dictCanGet = new Dictionary<TPageType, bool>();
    private Dictionary<TPageType, GameObject> dictCanGetLight = new Dictionary<TPageType, GameObject>();
    /// <summary>
    /// Tab to select on the next SetupUI; None selects the first config row.
    /// </summary>
    private TPageType m_defaultType;
    /// <summary>
    /// Time.time of the last accepted bill query click, used with m_waitTime to allow at most one
    /// query per 60 seconds.
    /// </summary>
    private float m_initTime;
    private float m_waitTime = 60f;

    /// <summary>
    /// Indexed by (int)TPageType. Only OperatorActivity gets a template, which SetPage clones once
    /// per activity type.
    /// </summary>
    private Transform[] m_prefab = new Transform[(int)TPageType.End];
    /// <summary>
    /// Component type that SetPage adds to a page root lacking it, indexed by (int)TPageType.
    /// </summary>
    public static System.Type[] m_pagesType = new System.Type[(int)TPageType.End];
    /// <summary>
    /// Open UI, base
    /// </summary>
    /// <returns></returns>
    public static RechargeActivityPanel Open(TPageType pt = TPageType.None)
    {
        // Reuses an open scene and only re-activates it, so repeated calls do not stack panels.
        // The requested tab is stored and applied on the next SetupUI.
        var panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<RechargeActivityPanel>("UI/Panel/RechargeActivity/RechargeActivityPanel", true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        panel.m_defaultType = pt;
        //2016-5-26 领取玩完活动需要让图标消失 
        s_rechargeActLight = null;
        // The cached icon state has been cleared, so HasActivty returns false until the next
        // GS2U_IconLight arrives. Listeners are then notified with id 0 and false.
        Game.Sig.OperatorActivity.emit_OnActStateChanged(0, false);
        return panel;
    }

    /// <summary>
    /// 充值界面关闭
    /// </summary>
    /// <returns></returns>
    public static void Close()
    {
        RechargeActivityPanel panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        if (panel != null)
        {
            // Goes through OnClose, the same path the close button uses.
            panel.OnClose(null);
        }
    }

    /// <summary>
    /// The currently open instance
    /// </summary>     
    public static RechargeActivityPanel panel
    {
        get
        {
            return Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
        }
    }

    /// <summary>
    /// 刷新全部活动领取按钮
    /// </summary>
    public static void RefreshGetAll()
    {
        // Does nothing when the panel is closed or when its Suggest page has no RechargeSuggest
        // component.
        var pan = panel;
        var suggestPage = pan == null ? null : pan.GetSuggestPage();
        if (suggestPage != null)
        {
            suggestPage.RefreshButtonGetAll();
        }        
    }

    public static void OnRecv(GS2U_IconLight msg)
    {
        // Kept for HasActivty, then forwarded to OperatorActivity listeners.
        s_rechargeActLight = msg;
        Game.Sig.OperatorActivity.emit_OnActStateChanged(msg.m_id, msg.m_light);
    }

    public static void OnRecv(GS2U_RequestChargeOrUseListAck msg)
    {
        // Server text is run through the notice parser before caching, so pages show the parsed
        // name and description.
        msg.m_activityDesc = Database.Cfgserverstrings.ParseNotice(msg.m_activityDesc);
        msg.m_activityName = Database.Cfgserverstrings.ParseNotice(msg.m_activityName);
        // Replaces any earlier entry of the same type, keeping one entry per type. The new entry
        // gets a fresh Time.time stamp, which GetData checks for staleness.
        TActivityData act = s_optActivity.Find(o => o.m_info.m_type == msg.m_type);
        if (act != null)
            s_optActivity.Remove(act);
        // TActivityData's constructor sorts the rule list, so a null list is replaced with an
        // empty one first.
        if (msg.m_ruleInfoList == null)
            msg.m_ruleInfoList = new List<ChargeOrUseRuleInfo>();
        s_optActivity.Add(new TActivityData(Time.time, msg));

		// Open panels react through OnRecvOperatorActivity, which rebuilds the tab list.
		Game.Sig.OperatorActivity.emit_OnRecvActivity((int)msg.m_type);
	}

    public static void OnRecv(GS2U_GetChargeOrUseGiftAck msg)
    {
        // On success the matching rule is marked taken locally, so IsLight stops counting it
        // without waiting for a new list from the server.
        if (msg.m_success)
        {
            TActivityData data = s_optActivity.Find(o => o.m_info.m_type == msg.m_type);
            if (data != null)
            {
                ChargeOrUseRuleInfo url = data.m_info.m_ruleInfoList.Find(o => o.m_ruleID == msg.m_ruleID);
                url.m_hasTake = true;
            }            
			// Listeners such as OnGetRewardAck rebuild the tabs and keep the current page.
			Game.Sig.OperatorActivity.emit_OnRecvGetRewardAck((int)msg.m_type, (int)msg.m_ruleID);
        }
        else
        {
            //2016 - 4 - 29 领取失败提示
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.operator_act_get_faild));
        }
    }

    /// <summary>
    /// Returns cached data for an activity type, or null while a fresh copy is requested. Entries
    /// older than 60 seconds of Time.time are dropped and requested again; a caller that gets null
    /// receives the data later through OnRecv and the OnRecvActivity signal. Example: data cached
    /// at Time.time 100 is returned until 160. A call at 161 removes it, sends
    /// U2GS_RequestOPActivityConfList and returns null.
    /// </summary>
    public static TActivityData GetData(int type)
    {
        TActivityData data = s_optActivity.Find(o => o.m_info.m_type == (byte)type);
        if (data != null && Time.time - data.m_time > 60)
        {
            s_optActivity.Remove(data);
            data = null;
        }

        if (data == null)
        {
            var req = new U2GS_RequestOPActivityConfList();
            req.m_type = (byte)type;
            Network.Networker.Instance.SendMessage(req);
        }

        return data;
    }

    //2016 - 5 - 25 获取活动是否显示
    static GS2U_IconLight s_rechargeActLight = null;
    /// <summary>
    /// True only when the last GS2U_IconLight had id 1 with its light on.
    /// </summary>
    public static bool HasActivty()
    {
        return s_rechargeActLight != null && s_rechargeActLight.m_id == 1 && s_rechargeActLight.m_light;
    }

    /// <summary>
    /// 清除所有可领取的充值活动数据
    /// </summary>
    public static void ClearActivityData()
    {
        s_optActivity.Clear();
    }

    /// <summary>
    /// 每周充值活动剩余时间
    /// </summary>
    public static string remainSec
    {
        get
        {
            // Builds days, hours, minutes and seconds, each number wrapped in an NGUI color tag
            // and followed by its localized unit. Once _total reaches 0, a fixed localized text is
            // returned instead.
            if (_total > 0)
            {
                string val = "[ff0000]" + _day.ToString() + "[-]";
                val += Locale.TextManager.GetText_S(Locale.TextDef.closet_day);
                val += "[ff0000]" + _hour.ToString() + "[-]";
                val += Locale.TextManager.GetText_S(Locale.TextDef.hour);
                val += "[ff0000]" + _min.ToString() + "[-]";
                val += Locale.TextManager.GetText_S(Locale.TextDef.minute);
                val += "[ff0000]" + _sec.ToString() + "[-]";
                val += Locale.TextManager.GetText_S(Locale.TextDef.B_4);

                return val;
            }
            else
            {
                return Locale.TextManager.GetText_S(Locale.TextDef.activity_limited_strings_5);
            }
        }
    }

    /// <summary>
    /// Call this after ui init
    /// </summary>
    protected override void OnUIResLoaded()
    {
        // Empties the shared cache, so the tab list only shows activities the server sends back
        // after the requests below.
        ClearActivityData();
        // These subscriptions are removed in OnPreDestroy. They rebuild the tabs or recompute
        // lights when settings, activity lists or reward results arrive.
        Game.Sig.Setting.slot_RecvSettingInfoEX += OnPrizeLevelChangedEx;
        Game.Sig.OperatorActivity.slot_OnRecvActivity += OnRecvOperatorActivity;
        Game.Sig.OperatorActivity.slot_OnRecvGetRewardAck += OnGetRewardAck;
        // Requests the list for each operator activity type from TType.Start while its int value
        // is below 5. Replies fill the cache through OnRecv.
        for (RechargeOpteratorActivity.TType type = RechargeOpteratorActivity.TType.Start;
             (int)type < 5;
             type++)
        {
            U2GS_RequestOPActivityConfList u2g = new U2GS_RequestOPActivityConfList();
            u2g.m_type = (byte)type;
            Network.Networker.Instance.SendMessage(u2g);
        }

		// The registration is disposed in OnNetMessage after the first reply, or in OnPreDestroy
		// if no reply came.
		msgRegAngelInvestment = new Network.NetMessageReg(
			Network.NetMessageReg.Bind<Network.Messages.GS2U_AngelInvestmentList>(this.OnNetMessage));
		Network.Messages.U2GS_QueryAngelInvestment u2a = new Network.Messages.U2GS_QueryAngelInvestment();
		Network.Networker.Instance.SendMessage(u2a);
        

        // 计算剩余时间
        var player = PelnoTra.WorldState.activeScene.GetLocalPlayer();
        // With no local player, the creation time is taken as 0.
        var roleCreateTime = player == null ? 0 : player.props.GetBaseProp<int>(RolebaseAttribute.PriProp_RoleCreateTime);
        int cur = (int)GameTime.GetCurTime;
        // Seconds since role creation; the countdown is seven days minus this. Example: a delta of
        // 100000 gives _total 504800, _day 5 with 72800 left over, _hour 20, _min (72800 - 72000)
        // / 60 = 13, and _sec 504800 % 60 = 20.
        int delta = cur - roleCreateTime;
        if (delta > 0)
        {
            // If seven days or more have passed, _total is 0 or less and SetupUI hides the
            // countdown-limited tabs.
            _total = 7 * KSecPerDay - delta;
            _day = _total / KSecPerDay;
            _hour = (_total % KSecPerDay) / KSecPerHour;
            _min = (_total % KSecPerDay - _hour * KSecPerHour) / 60;
            _sec = _total % 60;
        }
        else
        {
            // A clock at or before the creation time also hides the countdown-limited tabs.
            _total = 0;
        }


        // The static table maps each page type to the script SetPage attaches; for example,
        // FirstChargeHaoLi gets RechargeFirstPanel.
        m_pagesType[(int)TPageType.Suggest] = typeof(RechargeSuggest);
        m_pagesType[(int)TPageType.FirstCharge] = typeof(Recharge7Day);
        m_pagesType[(int)TPageType.CamulativeCharge] = typeof(RechargeCamulative);
        m_pagesType[(int)TPageType.privilege] = typeof(RechargePrivilegePanel);
        m_pagesType[(int)TPageType.OperatorActivity] = typeof(RechargeOpteratorActivity);
        m_pagesType[(int)TPageType.FirstChargeHaoLi] = typeof(RechargeFirstPanel);
        m_pagesType[(int)TPageType.AngelInvestment] = typeof(AngelInvestmentPanel);
        m_pagesType[(int)TPageType.RechargeDay] = typeof(RechargeDay);

        // Fixed pages are found in the scene and stored under param 0; for example, Suggest is
        // stored at key 100. OperatorActivity has no entry here because its pages are cloned per
        // activity in SetPage.
        m_pages[GetID(TPageType.Suggest)] = rootTransform.FindChild("Anchor/Pages/Suggest");
        m_pages[GetID(TPageType.FirstCharge)] = rootTransform.FindChild("Anchor/Pages/FirstCharge");
        m_pages[GetID(TPageType.CamulativeCharge)] = rootTransform.FindChild("Anchor/Pages/CumulativeCharge");
        m_pages[GetID(TPageType.privilege)] = rootTransform.FindChild("Anchor/Pages/privilege");
        m_pages[GetID(TPageType.FirstChargeHaoLi)] = rootTransform.FindChild("Anchor/Pages/RechargeFirstPanel");
        m_pages[GetID(TPageType.AngelInvestment)] = rootTransform.FindChild("Anchor/Pages/AngelInvestment");
        m_pages[GetID(TPageType.RechargeDay)] = rootTransform.FindChild("Anchor/Pages/RechargeDay");

        // Only OperatorActivity has a template; a null entry means SetPage never clones a page for
        // that type.
        m_prefab[(int)TPageType.Suggest] = null;
        m_prefab[(int)TPageType.FirstCharge] = null;
        m_prefab[(int)TPageType.CamulativeCharge] = null;
        m_prefab[(int)TPageType.privilege] = null;
        m_prefab[(int)TPageType.OperatorActivity] = rootTransform.FindChild("Anchor/Prefab/OptActivity");
        m_prefab[(int)TPageType.AngelInvestment] = null;
        m_prefab[(int)TPageType.RechargeDay] = null;
    }

    void btnGetBillHandler(GameObject go)
    {
        // Ignores clicks that come within m_waitTime seconds of the last accepted one.
        if (Time.time - m_initTime < m_waitTime) return;
        m_initTime = Time.time;
        var currScene = PelnoTra.WorldState.activeScene;
        if (currScene != null) {
            var player = currScene.GetLocalPlayer();
            // Queries the platform order list for the selected server and the local player's role.
            PlatformInterface.getOrderList(
                                Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid, player.GetProp_RoleID());
        }
    }

    /// <summary>
    /// before ui mats distory
    /// </summary>
    protected override void OnPreDestroy()
    {
        // Matches the subscriptions made in OnUIResLoaded, so the destroyed panel stops receiving
        // these signals.
        Game.Sig.Setting.slot_RecvSettingInfoEX -= OnPrizeLevelChangedEx;
        Game.Sig.OperatorActivity.slot_OnRecvActivity -= OnRecvOperatorActivity;
        Game.Sig.OperatorActivity.slot_OnRecvGetRewardAck -= OnGetRewardAck;
		if (msgRegAngelInvestment != null)
		{
			msgRegAngelInvestment.Dispose();
			msgRegAngelInvestment = null;
		}
	}

    private void OnPrizeLevelChangedEx(GameSettingData.GameSettingType type)
    {
        // Any setting change recomputes all claimable markers, because GetLightState reads server
        // setting values.
        UpdateLight();
    }

    /// <summary>
    /// Linear search of the shared cache by activity id; returns null if no entry matches.
    /// </summary>
    private TActivityData GetActivityData(int id)
    {
        for (int i = 0; i < s_optActivity.Count; i++)
        {
            if (s_optActivity[i].m_id == id)
            {
                return s_optActivity[i];
            }
        }

        return null;
    }

    private void OnRecvOperatorActivity(int type)
    {
        // Using the current page as the default means the rebuild reselects the same tab after new
        // data arrives.
        m_defaultType = m_curPage;
        ResetUI();
    }

    private void OnGetRewardAck(int type, int id)
    {
        m_defaultType = m_curPage;
        ResetUI();
    }

    /// <summary>
    /// Call this after update ui
    /// </summary>
    protected override void OnStart()
    {
        // Wires the close button and textures, then builds the tabs for the first time.
        base.OnStart();

        InitEvent();
        ResetUI();
    }
    /// <summary>
    /// Rebuilds the tab list, then asks OnUpdate to run UpdateLight on its second call after this,
    /// once the rebuilt rows and their Vfx objects exist.
    /// </summary>
    public void ResetUI()
    {
        SetupUI();
		needUpdateLightCount = 2;


    }

	/// <summary>
	/// Number of OnUpdate calls left before UpdateLight runs; 0 means nothing is pending.
	/// </summary>
	int needUpdateLightCount = 0;


    /// <summary>
    /// Init ui event listeners
    /// </summary>
    void InitEvent()
    {
        Transform trans = rootTransform.FindChild("Anchor/Close");
        if (trans)
        {
            UIEventListener.Get(trans.gameObject).onClick = OnClose;
        }

        trans = rootTransform.FindChild("Anchor/Frame");
        if (trans)
        {
            // The callback looks the panel up again because it may have closed while the texture
            // loaded. If the panel is open, the texture is tracked in m_dynaUsedTextures;
            // otherwise it is unloaded at once.
            TextureLoader.AsyncLoadTexture("Textures/UI/Mount_bak", (o) =>
            {
                var tex2D = o as Texture2D;
                var panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
                if (panel)
                {
                    panel.m_dynaUsedTextures.Add(tex2D);
                    var frame = panel.rootTransform.FindChild("Anchor/Frame");
                    var ucaf = frame == null ? null : frame.GetComponent<UITexture>();
                    if (ucaf)
                    {
                        ucaf.mainTexture = tex2D;
                        return;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex2D);
                }
            }
            );
        }
        //The first kind of text added textures
        trans = rootTransform.FindChild("Anchor/Pages/MonthCard/Text");
        if (trans)
        {
            // Same pattern as the frame texture, applied to the MonthCard text.
            TextureLoader.AsyncLoadTexture("Textures/UI/QianDao_bak", (o) =>
            {
                var tex2D = o as Texture2D;
                var panel = Common.UIManager.Instance.FindUISceneByType<RechargeActivityPanel>();
                if (panel)
                {
                    panel.m_dynaUsedTextures.Add(tex2D);
                    var frame1 = panel.rootTransform.FindChild("Anchor/Pages/MonthCard/Text");
                    var ucaf1 = frame1 == null ? null : frame1.GetComponent<UITexture>();
                    if (ucaf1)
                    {
                        ucaf1.mainTexture = tex2D;
                        return;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex2D);
                }
            }
            );
        }
    }

    /// <summary>
    /// Packs a page type and a parameter into one key as page * 100 + param. Example:
    /// OperatorActivity (7) with activity type 3 gives 703; Suggest with no parameter gives 100.
    /// Keys stay distinct only while param is below 100.
    /// </summary>
    private int GetID(TPageType page, int param = 0)
    {
        return (int)page * 100 + param;
    }

    /// <summary>
    /// Not invoke when paused
    /// </summary>
    public override void OnUpdate()
    {
		// Counts down from the value ResetUI set and calls UpdateLight once when the count reaches
		// 0.
		if (needUpdateLightCount > 0)
		{
			needUpdateLightCount -= 1;
			if (needUpdateLightCount == 0)
			{
				UpdateLight();
			}
		}

        // Time accumulates until a full second has passed. The countdown then drops by one second
        // and m_timer resets to 0, discarding any fraction.
        m_timer += Time.deltaTime;
        if (_total > 0 && m_timer >= 1.0f) 
        {
            _total--;
            m_timer = 0;
            // Borrows through the fields like a clock. Example: 1 day 0:00:00 becomes 0 days
            // 23:59:59. The day count stops at 0.
            if (--_sec < 0)
            {
                _sec = 59;
                if (--_min < 0)
                {
                    _min = 59;
                    if (--_hour < 0)
                    {
                        _hour = 23;
                        if (_day > 0)
                            --_day;
                    }
                }
            }

            bool shouldRefresh = false;
            uint time = (uint)Network.GameTime.GetCurTime;
            // Removes at most one expired operator activity per tick: its cloned page is destroyed
            // and its key dropped. If that activity was on screen, CamulativeCharge becomes the
            // tab selected on the rebuild.
            for(int i = 0; i < s_optActivity.Count; ++i)
            {
                if (s_optActivity[i].m_info.m_endTime < time)
                {
                    if (m_curPage == TPageType.OperatorActivity && m_curParam == s_optActivity[i].m_info.m_type)
                        m_defaultType = TPageType.CamulativeCharge;
                    Transform expiredPage;
                    if (m_pages.TryGetValue(GetID(TPageType.OperatorActivity, s_optActivity[i].m_info.m_type), out expiredPage) && expiredPage)
                        UnityEngine.Object.Destroy(expiredPage.gameObject);
                    m_pages.Remove(GetID(TPageType.OperatorActivity, s_optActivity[i].m_info.m_type));
                    s_optActivity.RemoveAt(i);
                    shouldRefresh = true;
                    break;
                }
            }

            // A rebuild when the countdown ends hides the countdown-limited tabs.
            if (_total <= 0 || shouldRefresh)
            {
                ResetUI();
            }
        }
    }

    void OnClose(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>
    /// Rebuilds the tab grid. Rows are reused by index, and extra rows are cloned from the grid's
    /// first child, so that child must exist. Config rows come first in ascending sort order,
    /// followed by one row per unexpired cached operator activity. Leftover rows are hidden and the
    /// grid is repositioned.
    /// </summary>
    private void SetupUI()
    {
        Transform trans = rootTransform.FindChild("Anchor/Activities/List/Grid");
        UIGrid grid = trans == null ? null : trans.GetComponent<UIGrid>();
        Transform proto = trans == null ? null : trans.GetChild(0);
        GameObject prefab = (proto == null) ? null : proto.gameObject;
        if (grid)
        {
            int count = 0;
            bool updated = false;
            GameObject setActiveBg = null;
            Database.CfgRechargeActivitie[] cfgs = Database.CfgRechargeActivitie.GetAll();
            // Sorts ascending by sort; equal values compare as 0.
            System.Array.Sort(cfgs, (x, y) => x.sort <= y.sort ? (x.sort >= y.sort ? 0 : -1) : 1);
            m_selects.Clear();
            dictCanGet.Clear();
            dictCanGetLight.Clear();
            for (int i = 0; i < cfgs.Length; ++i)
            {
                int id = cfgs[i].id;
                // Config ids 1, 2 and 3 (Suggest, FirstCharge and FirstChargeHaoLi when cast to
                // TPageType) appear only while the seven-day countdown is running.
                if (id == 1 || id == 2 || id == 3)
                {
                    if (_total <= 0)
                    {
                        Common.ULogFile.sharedInstance.Log("_total "+_total);
                        continue;
                    }
                }

				// Id 6 appears only after OnNetMessage has found an investment with items left.
				if (id == 6 && !showAngelInvestment)
				{
					continue;
				}

                GameObject child = null;
                if (count < grid.transform.childCount)
                {
                    child = grid.transform.GetChild(count).gameObject;
                }
                else
                {
                    child = NGUITools.AddChild(grid.transform.gameObject,prefab);
                }
                child.SetActive(true);
                GameObject currentBg = SetupType(child, cfgs[i]);
                child.name = count.ToString();
                // Each row needs a Bg/Sel child. Each config id must be unique, because both
                // dictionaries reject duplicate keys.
                m_selects.Add(currentBg, child.transform.FindChild("Bg/Sel").gameObject);
                dictCanGet.Add((TPageType)id, false);
                // Picks the first row when no default is set; otherwise picks the row whose config
                // id equals m_defaultType.
                if ((m_defaultType == TPageType.None && count == 0) || (m_defaultType != TPageType.None && (int)m_defaultType == id))
                {
                    setActiveBg = currentBg;
                    updated = true;
                }

                ++count;
            }

            uint curTime = (uint)Network.GameTime.GetCurTime;
            for (int i = 0; i < s_optActivity.Count; ++i)
            {
                // Activities whose end time has passed get no row.
                if (s_optActivity[i].m_info.m_endTime >= curTime)
                {
                    GameObject child = null;
                    if (count < grid.transform.childCount)
                    {
                        child = grid.transform.GetChild(count).gameObject;
                    }
                    else
                    {
                        child = NGUITools.AddChild(grid.transform.gameObject, prefab);
                    }
                    child.SetActive(true);
                    ++count;
                    GameObject currentBg = SetupType(child, s_optActivity[i]);
                    m_selects.Add(currentBg, child.transform.FindChild("Bg/Sel").gameObject);
                    // Operator activities share dictCanGet with page types, keyed by their server
                    // type cast to TPageType. An activity type that equals a config ID already
                    // added keeps the config entry.
                    if (!dictCanGet.ContainsKey((TPageType)s_optActivity[i].m_id))
                        dictCanGet.Add((TPageType)s_optActivity[i].m_id, false);
                    child.name = count.ToString();
                }
            }

            // If no config row matched, setActiveBg is null and OnClickOperatorPage ignores it, so
            // the shown page stays as it was.
            if (updated)
            {
                OnClickPage(setActiveBg);
            }
            else
            {
                OnClickOperatorPage(setActiveBg);
            }

            // Rows left over from a longer earlier list are hidden rather than destroyed, so later
            // rebuilds can reuse them.
            while (count < grid.transform.childCount)
            {
                grid.transform.GetChild(count).gameObject.SetActive(false);
                ++count;
            }

            UIGrid uiGrid = grid.GetComponent<UIGrid>();
            UIScrollView uiScrollView = grid.transform.parent.GetComponent<UIScrollView>();
            if (uiGrid)
            {
                uiGrid.repositionNow = true;
            }
            if (uiScrollView)
            {
                uiScrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// 检查按钮是否能领取
    /// </summary>
    public void UpdateLight(TPageType certainType = TPageType.None)
    {
        // Visits every page type value below End and recomputes only those that have a tab;
        // certainType limits the pass to one type. A changed state toggles that tab's Vfx marker.
        for (int i = 0; i < (int)TPageType.End; ++i)
        {
            TPageType type = (TPageType)i;
            if (dictCanGet.ContainsKey(type))
            {
                if (certainType != TPageType.None && certainType != type) continue;
                bool val = GetLightState(type);
                if (dictCanGet[type] != val)
                {
                    dictCanGet[type] = val;
                    dictCanGetLight[type].SetActive(val);
                }
            }
        }
    }

    /// <summary>
    /// Decides whether a tab has a reward to claim, using server setting values 25008 and 25009,
    /// the config tables or the welfare manager. Types without a case return false.
    /// </summary>
    private bool GetLightState(TPageType type)
    {
        uint game1 = 0;
        uint game2 = 0;
        int best = 0;
        switch (type)
		{
            case TPageType.FirstCharge:
                {
                    var firsts = Database.CfgRechargeFirst.GetAll();
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25008, out game1);
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25009, out game2);
                    // The high 16 bits of game2 are compared with config ids. Any config row with
                    // a larger id whose diamond is at most game1 makes the tab claimable. Example:
                    // game2 0x00020000 gives best 2, so rows with id 3 and up are checked.
                    best = (int)((game2 >> 16) & 0xffff);
                    for (int j = 0; j < firsts.Length; ++j)
                    {
                        if (best < firsts[j].id)
                        {
                            var first = firsts[j];
                            if (first.diamond <= game1)
                            {
                                return true;
                            }
                        }
                    }
                }
                break;
            case TPageType.FirstChargeHaoLi:
                {
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25008, out game1);
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25009, out game2);
                    // Only the first config row counts: the tab is claimable when that row's id is
                    // above best and its diamond is at most game1.
                    best = (int)((game2 >> 16) & 0xffff);

                    var firsts = Database.CfgRechargeFirst.GetAll();
                    var first = firsts[0];
                    uint cost = (uint)first.diamond;
                    // 可领取第一档奖励
                    return first.id > best && cost <= game1;
                }
            case TPageType.CamulativeCharge:
                {
                    var srecharges = Database.CfgRechargeAccumulation.GetAll();
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25008, out game1);
                    Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(25009, out game2);
                    // Uses the low 16 bits of game2, unlike the first-charge cases, which use the
                    // high bits.
                    best = (int)(game2 & 0xffff);
                    for (int j = 0; j < srecharges.Length; ++j)
                    {
                        if (best < srecharges[j].id)
                        {
                            var recharge = srecharges[j];
                            if (recharge.diamond <= game1)
                            {
                                return true;
                            }
                        }
                    }
                }
                break;
            //每日充值活动 红点逻辑
            case TPageType.RechargeDay:
                {
                    // Checks the entries for the welfare manager's dailyDay. Any entry with
                    // diamond at most rechargeMoney and id above getReward makes the tab
                    // claimable.
                    Welfare.WelfareManager wm = Singleton<Welfare.WelfareManager>.Instance;
                    if (wm == null)
                        return false;
                    var rechargeDailys  = Database.CfgDailyrecharge.GetDailyItemByGay(wm.dailyDay);
                    if (rechargeDailys == null)
                        return false;
                    for (int i = 0; i < rechargeDailys.Count; ++i )
                    {
                        var rechargeDaily = rechargeDailys[i];
                        if (rechargeDaily != null && rechargeDaily.diamond <= wm.rechargeMoney
                            && rechargeDaily.id > wm.getReward)
                        {
                            return true;
                        }
                    }
                }break;
		}

		return false;
    }

    /// <summary>
    /// Fills a config row: the label and selected label text, a click handler with the config id as
    /// parameter, the toggle's start state, and a Vfx marker that starts hidden and is registered
    /// for UpdateLight. Returns the Bg object, or null when it is missing.
    /// </summary>
    private GameObject SetupType(GameObject item, Database.CfgRechargeActivitie config)
    {
        GameObject bg = null;
        if (item != null && config != null)
        {
            Transform trans = item.transform.FindChild("Val");
            UILabel txt = trans == null ? null : trans.GetComponent<UILabel>();
            Transform oriTra = item.transform.Find("Bg/Sel/Val");
            UILabel oriTxt = oriTra == null ? null : oriTra.GetComponent<UILabel>();
            if (txt)
            {
                txt.text = config.name;
                oriTxt.text = config.name;
            }
            trans = item.transform.FindChild("Bg");
            if (trans)
            {
                UIEventListener listen = UIEventListener.Get(trans.gameObject);
                listen.parameter = config.id;
                listen.onClick = OnClickPage;
                bg = trans.gameObject;
                UIToggle toggle = trans.GetComponent<UIToggle>();
                if (toggle)
                    toggle.startsActive = ((int)m_curPage == config.id);
            }
            trans = item.transform.FindChild("Vfx");
            if(trans)
            {
                trans.gameObject.SetActive(false);
                dictCanGetLight.Add((TPageType)config.id, trans.gameObject);
            }
        }
        return bg;
    }

    /// <summary>
    /// Fills an operator activity row the same way, with three differences. Its parameter is the
    /// activity id, clicks go to OnClickOperatorPage, and its Vfx starts at IsLight(). An id that
    /// already has a registered marker keeps the earlier Vfx.
    /// </summary>
    private GameObject SetupType(GameObject item, TActivityData activity)
    {
        GameObject bg = null;
        if (item != null && activity != null)
        {
            Transform trans = item.transform.FindChild("Val");
            UILabel txt = trans == null ? null : trans.GetComponent<UILabel>();
            if (txt)
            {
                txt.text = activity.m_info.m_activityName;
            }
            trans = item.transform.FindChild("Bg");
            if (trans)
            {
                UIEventListener listen = UIEventListener.Get(trans.gameObject);
                listen.parameter = activity.m_id;
                listen.onClick = OnClickOperatorPage;
                bg = trans.gameObject;
                UIToggle toggle = trans.GetComponent<UIToggle>();
                if (toggle)
                    toggle.startsActive = (TPageType.OperatorActivity == m_curPage && m_curParam == activity.m_id);
            }
            trans = item.transform.FindChild("Vfx");
            if(trans)
            {
                trans.gameObject.SetActive(activity.IsLight());
                if (!dictCanGetLight.ContainsKey((TPageType)activity.m_id))
                    dictCanGetLight.Add((TPageType)activity.m_id, trans.gameObject);
            }
        }
        return bg;
    }

    /// <summary>
    /// Highlights the row for bg. If the page or param changed, shows only the page whose key is
    /// GetID(page, param). For a valid type with no page yet but a template, clones a page and
    /// stores it. Adds the script from m_pagesType if the page lacks it, and calls SetType with the
    /// activity type on operator pages.
    /// </summary>
    void SetPage(int page, int param = 0, GameObject bg = null)
    {
        foreach (var kv in m_selects)
        {
            kv.Value.SetActive(kv.Key == bg);
        }
        TPageType type = (TPageType)page;
        // Choosing the current tab again only refreshes the highlights.
        if (m_curPage == type && m_curParam == param)
		{
			return;

		}
        m_curParam = param;
        m_curPage = type;
        int id = GetID(m_curPage, m_curParam);
        Transform find = null;
        foreach (var kv in m_pages)
        {
            if (id == kv.Key) find = kv.Value;
            if (kv.Value)
                kv.Value.gameObject.SetActive(id == kv.Key);
        }
        // Excludes None and End, which have no table entries.
        if (page > 0 && page < (int)TPageType.End)
        {
            if (find == null && m_prefab[page] != null)
            {
                Transform prefab = rootTransform.FindChild("Anchor/Pages");
                GameObject go = NGUITools.AddChild(prefab.gameObject, m_prefab[page].gameObject);
                go.SetActive(true);
                find = go.transform;
                m_pages.Add(id, find);
			}
            if (find != null)
            {
                var script = find.GetComponent(m_pagesType[page]);
                if (script == null)
                {
                    var comp = find.gameObject.AddComponent(m_pagesType[page]);
                    if (m_curPage == TPageType.OperatorActivity)
                    {
                        RechargeOpteratorActivity opActivity = comp as RechargeOpteratorActivity;
                        if(opActivity != null)
                        {
                            opActivity.SetType(m_curParam);
                        }
                    }
                }
            }
        }
    }

    private void OnClickPage(GameObject go)
    {
        UIEventListener listen = go == null ? null : go.GetComponent<UIEventListener>();
        if (listen)
        {
            // Remembers the config tab so later rebuilds reselect it.
            m_defaultType = (TPageType)(int)(listen.parameter);
            SetPage((int)(listen.parameter), 0, go);
        }        
    }

    private void OnClickOperatorPage(GameObject go)
    {
        UIEventListener listen = go == null ? null : go.GetComponent<UIEventListener>();
        if (listen)
        {
            // Operator tabs leave m_defaultType unchanged.
            SetPage((int)TPageType.OperatorActivity, (int)(listen.parameter), go);
        }
    }

    /// <summary>
    /// Each page getter returns that page's script, or null when the page key is not in m_pages.
    /// </summary>
    private RechargeSuggest GetSuggestPage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.Suggest), out find);
        if (find != null)
        {
            return find.GetComponent<RechargeSuggest>();
        }
        else
        {
            return null;
        }
    }

    public RechargePrivilegePanel GetPrivilegePage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.privilege), out find);
        if (find != null)
        {
            return find.GetComponent<RechargePrivilegePanel>();
        }
        else
        {
            return null;
        }
    }
	public AngelInvestmentPanel GetAngelInvestmentPage()
	{
		Transform find = null;
		m_pages.TryGetValue(GetID(TPageType.AngelInvestment), out find);
		if (find != null)
		{
			return find.GetComponent<AngelInvestmentPanel>();
		}
		else
		{
			return null;
		}
	}

    public RechargeDay GetRechargeDayPage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.RechargeDay), out find);
        if (find != null)
        {
            return find.GetComponent<RechargeDay>();
        }
        else
        {
            return null;
        }
    }
    public RechargeFirstPanel GetRechargeFirstPage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.FirstChargeHaoLi), out find);
        if (find != null)
        {
            return find.GetComponent<RechargeFirstPanel>();
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Forwards the daily recharge values to the RechargeDay page when it exists.
    /// </summary>
    public void RechargeDailyChange(DayOfWeek day, uint rechargeMoney, uint getReward)
    {
        RechargeDay rechargeday = GetRechargeDayPage();
        if(rechargeday)
        {
            rechargeday.SetRechargeInfo(day, rechargeMoney, getReward);
        }
    }

    public Recharge7Day GetRecharge7DayPage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.FirstCharge), out find);
        if (find != null)
        {
            return find.GetComponent<Recharge7Day>();
        }
        else
        {
            return null;
        }
    }

    public RechargeCamulative GetCamulativeChargePage()
    {
        Transform find = null;
        m_pages.TryGetValue(GetID(TPageType.CamulativeCharge), out find);
        if (find != null)
        {
            return find.GetComponent<RechargeCamulative>();
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Static, so the decision survives closing and reopening the panel; the tab starts hidden.
	/// </summary>
	private static bool showAngelInvestment = false;
	private Network.NetMessageReg msgRegAngelInvestment;
	/// <summary>
	/// Decides whether the angel investment tab shows. A null message hides it, a null list shows
	/// it, and otherwise it shows when any entry has m_leftNumber above 0. A change rebuilds the
	/// tabs. The registration is then disposed, so only the first reply per open is handled.
	/// </summary>
	private void OnNetMessage(Network.Messages.GS2U_AngelInvestmentList msg)
	{
		bool newShowValue = false;

		if (msg == null)
		{
			newShowValue = false;
		}
		else if (msg.m_lists == null)
		{
			newShowValue = true;
		}
		else
		{
			for (int i=0; i<msg.m_lists.Count; ++i)
			{
				if (msg.m_lists[i].m_leftNumber > 0)
				{
					newShowValue = true;
					break;
				}
			}
		}

		if (showAngelInvestment != newShowValue)
		{
			showAngelInvestment = newShowValue;
			ResetUI();
		}

		if (this.msgRegAngelInvestment != null)
		{
			this.msgRegAngelInvestment.Dispose();
			this.msgRegAngelInvestment = null;
		}
	}

    #region Support Data Define

    /// <summary>
    /// Operator activity data with return time
    /// </summary>
    public class TActivityData
    {
        /// <summary>
        /// m_time is the Time.time at receipt and drives GetData's 60-second expiry. m_id copies
        /// the server activity type.
        /// </summary>
        public GS2U_RequestChargeOrUseListAck m_info;
        public float m_time;
        public int m_id;
        public TActivityData(float time, GS2U_RequestChargeOrUseListAck data)
        {
            m_id = data.m_type;
            m_time = time;
            m_info = data;
            // Sorts the rules by ascending m_diamon, so the rule list must be non-null when the
            // constructor runs.
            m_info.m_ruleInfoList.Sort((a, b) => a.m_diamon <= b.m_diamon ? (a.m_diamon != b.m_diamon ? -1 : 0) : 1);
        }
        /// <summary>
        /// True when at least one untaken rule has m_diamon at most m_amountInTime and the current
        /// server time lies between begin and end, both inclusive. Example: an amount of 500 with
        /// an untaken rule of 300 lights during the period.
        /// </summary>
        public bool IsLight()
        {
            uint curTime = (uint)Network.GameTime.GetCurTime;
            bool light = false;
            if (m_info.m_ruleInfoList != null)
            {
                for (int i = 0; i < m_info.m_ruleInfoList.Count; ++i)
                {
                    light |= (!m_info.m_ruleInfoList[i].m_hasTake && m_info.m_amountInTime >= m_info.m_ruleInfoList[i].m_diamon);
                }
            }
            return light && (m_info.m_beginTime <= curTime && m_info.m_endTime >= curTime);
        }
    }

    /// <summary>
    /// Values serve as array indices, as config ids through direct casts, and in GetID keys, so
    /// reordering members changes all of those mappings. End sets the size of the arrays.
    /// </summary>
    public enum TPageType
    {
        None,
        Suggest,
        FirstCharge,
        FirstChargeHaoLi,
        CamulativeCharge,
        privilege,
        AngelInvestment,
        OperatorActivity,
        RechargeDay,
        End
    }

    #endregion
}
