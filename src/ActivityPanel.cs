/*
 * Builds and runs the top-right activity menu, the map name and channel labels, and the leave-map
 * button for the main HUD. OnUIResLoaded caches the scene nodes and defers the rest by three
 * seconds to DelayInit. DelayInit clones one button per selected CfgmainMenu row, splits them into
 * two rows by sort / 100, and then subscribes to game signals. ResetUIVisible is the shared
 * refresh path: it decides which buttons are visible, applies the map-dependent state, lays the
 * rows out with SortActiveBtns and then sizes the row tweens in InitTweenPos from the counts that
 * SortActiveBtns leaves behind. ShowActivity swaps the two rows with chained tweens, and
 * m_isLineOne records which row has slid out. OnPreDestroy cancels the timers and the red point
 * registration, while Destroy separately removes the signal handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Common;

/// <summary>
/// A UIScene whose work starts only after the resource-loaded hook has run. Most members read
/// fields that OnUIResLoaded or DelayInit fill in.
/// </summary>
public class ActivityPanel : UIScene
{

    /// <summary>
    /// Horizontal step between buttons in one row. It is negative, so buttons run leftward from the
    /// row origin. InitTweenPos also uses it to work out how far each row slides.
    /// </summary>
    private const int spacing = -80;
    /// <summary>
    /// Effect depth passed to AddBtnVfx for every ring effect that this panel adds.
    /// </summary>
    private const int SkillEffectDepth = 12;

    /// <summary>
    /// Ties one config row to its cloned button. goRP is the clone's NewMsg child, which
    /// UpdateRedPoint toggles. When needDown and m_isAllDown are both true, SortActiveBtns parks
    /// the button off-screen.
    /// </summary>
    private class MenuBtnInfo
    {
        public Database.CfgmainMenu menu;
        public GameObject obj;
        public bool needDown;
        public GameObject goRP;

        public MenuBtnInfo(Database.CfgmainMenu menu, GameObject obj, bool needDown, GameObject goRP)
        {
            this.menu = menu;
            this.obj = obj;
            this.needDown = needDown;
            this.goRP = goRP;
        }
    }

    private Transform offsettrans;
    private GameObject m_activityNode;
    private UIPanel uipanelActivityNode;
    private Transform m_showActivity;
    /// <summary>
    /// Before m_showActivity is cached, this looks up ShowBtn/Show directly under offsettrans.
    /// </summary>
    public GameObject ShowBtn
    {
        get
        {
            return m_showActivity != null ? m_showActivity.gameObject : offsettrans.FindChild("ShowBtn/Show").gameObject;
        }
    }
    GameObject m_TopFUNCUI;

    private TweenPosition m_activeOneAmin;
    private TweenPosition m_activeTwoAmin;
    /// <summary>
    /// Set true when ShowActivity slides row one out, after which row two is the visible row. While
    /// it is true, ResetFunctionState keeps row one hidden, and the show button's red point mirrors
    /// row one's states.
    /// </summary>
    public bool m_isLineOne;
    /// <summary>
    /// Counts the buttons InitActivity creates. It is only used to decide whether the show button
    /// appears at all.
    /// </summary>
    private int m_totalMenuCount = 0;
    private MenuBtnInfo[] m_topMenuInfo;
    private MenuBtnInfo[] m_hideMenuInfo;
    private GameObject m_topMenuOneParent;
    private GameObject m_topMenuTwoParent;
    /// <summary>
    /// Lazy cache of menu type to button, filled by GetObjByType on its first successful lookup.
    /// </summary>
    private Dictionary<TMenuType, GameObject> allCloneObjext = new Dictionary<TMenuType, GameObject>();
    /// <summary>
    /// Off-screen position for buttons that must stay active but out of sight.
    /// </summary>
    private readonly Vector3 uiImpossiblePos = new Vector3(1000, 0, 0);
    private readonly int maxCount = 5;
    /// <summary>
    /// Caches the nodes by path. The minimap is looked up in MainPanel's TopRight rather than in
    /// this panel, so m_miniMap stays null when no MainPanel exists. The rest of the setup runs
    /// three seconds later, and the timer id is kept so OnPreDestroy can cancel it.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        offsettrans = rootTransform;
        m_TopFUNCUI = offsettrans.FindChild("TopRightFUNCUI").gameObject;
        m_topMenuOneParent = offsettrans.FindChild("TopRightFUNCUI/ActivityClip/MenuOne").gameObject;
        m_activityNode = offsettrans.FindChild("TopRightFUNCUI/ActivityClip").gameObject;
        m_activeOneAmin = m_topMenuOneParent.GetComponent<TweenPosition>();
        m_topMenuTwoParent = offsettrans.FindChild("TopRightFUNCUI/ActivityClip/MenuTwo").gameObject;
        m_activeTwoAmin = m_topMenuTwoParent.GetComponent<TweenPosition>();
        m_showActivity = offsettrans.FindChild("TopRightFUNCUI/ShowBtn/Show");
        m_showActivityRedPoint = offsettrans.FindChild("TopRightFUNCUI/ShowBtn/redPoint");
        uipanelActivityNode = m_activityNode.GetComponent<UIPanel>();
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel)
        {
            m_miniMap = mainPanel.TopRight.FindChild("MapName").gameObject;
        }
        timeindex = TimerUtil.SetTimeOut(3.0f, DelayInit);  //delay to InitActivity
    }

    /// <summary>
    /// Returns if the panel has already closed, or if Unity reports this object as destroyed (this
    /// == null). InitActivity has to run first, because every later step reads m_topMenuInfo.
    /// ResetUIVisible then computes the row counts and tween ends that ShowActivity plays.
    /// </summary>
    void DelayInit()
    {
        if (hasClosed)
        {
            return;
        }
        if (this == null)
        {
            return;
        }
        InitActivity();
        InitDaily();
        SetWelfareState(Singleton<Welfare.WelfareManager>.Instance.GetAllVfxState());
        SetDailyActiveState(Singleton<DailyActiveManager>.Instance.haveNoGetedReward);
        InitEvent();
        ResetUIVisible();
        ShowActivity(null);

        // Registers for every red point type that UpdateRedPoint reads. OnPreDestroy removes the
        // same list.
        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint,
            RedPointType.Welfare, RedPointType.Daily, RedPointType.Treasurehouse,
            RedPointType.Copy, RedPointType.SevenDayTarget, RedPointType.Achievement,
            RedPointType.ThirtyDayTarget, RedPointType.FirstRecharge, RedPointType.OperationAction, RedPointType.CollectFont);
        // UpdateRedPoint does not read its argument, so each of these calls refreshes every button
        // and both row aggregates.
        UpdateRedPoint(RedPointType.Count);
        UpdateRedPoint(RedPointType.ThirtyDayTarget);
        // Static flag that ResetUI and ResetUIVisible check. Nothing in this class clears it.
        Isloaded = true;

        Game.Sig.scene.slot_EnterScene += this.SceneChanged;
        Game.Sig.scene.slot_ChangeMap += OnChangeMap;
        Game.Sig.task.slot_CompleteTask += ResetUIVisible;
        Game.Sig.mission.slot_AddNewAcceptTask += ResetUIVisible;
        Game.Sig.mission.slot_SyncTaskWithServer += ResetUIVisible;
        Game.Sig.property.slot_AttributeChange_int += ResetUIVisible;
        Singleton<OperationActivity.OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += this.SetFirstRechargeIconVisible;
        Game.Sig.OperatorActivity.slot_OnActStateChanged += OnActStateChange;
        Game.Sig.player.slot_PlayerPrompt += OnGoodsPrompt;
        Singleton<ThirtyDaysLandingManager>.Instance.m_SevenDayLoginCallback += ResetUIVisible;
        if (WorldState.activeScene != null)
        {
            WorldMap.RequestCurrentMapLine(WorldState.activeScene.mapId);
        }
        Singleton<OperationActivity.OperationActivityManager>.Instance.RequestPlayerBusinessInfo();
    }

    /// <summary>
    /// Timer ids returned by TimerUtil, starting at -1. OnPreDestroy passes each one to
    /// RemoveTimeOut.
    /// </summary>
    private int timeindex = -1;
    private int timeID = -1;
    private int timeID2 = -1;

    /// <summary>
    /// Cancels the pending timers so that DelayInit, the panel-dirty call and the planes-tips call
    /// do not fire on a destroyed panel. The signal subscriptions are removed only in Destroy.
    /// </summary>
    protected override void OnPreDestroy()
    {
        TimerUtil.RemoveTimeOut(timeindex);
        TimerUtil.RemoveTimeOut(timeID);
        TimerUtil.RemoveTimeOut(timeID2);
        base.OnPreDestroy();
        if (Singleton<RedPointManager>.Instance != null)
        {
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.Welfare, RedPointType.Daily, RedPointType.Treasurehouse, RedPointType.Copy, RedPointType.SevenDayTarget, RedPointType.Achievement, RedPointType.ThirtyDayTarget, RedPointType.FirstRecharge, RedPointType.OperationAction, RedPointType.CollectFont);
        }

    }

    /// <summary>
    /// For each DailyType value from Daily_1 up to, but not including, 108, scans m_dailyInfo for a
    /// matching entry. The scan does not break, so a later duplicate wins. ChangeDailyInfo(type,
    /// -1) is then called for any match, and types with no entry are skipped.
    /// </summary>
    private void InitDaily()
    {
        for (int i = (int)Daily.DailyType.Daily_1; i < 108; i++)
        {
            Daily.DailyInfo dailyInfo = null;
            Daily.DailyType daily = (Daily.DailyType)i;
            for (int j = 0; j < Singleton<Daily.DailyManager>.Instance.m_dailyInfo.Count; j++)
            {
                if (Singleton<Daily.DailyManager>.Instance.m_dailyInfo[j].type == daily)
                {
                    dailyInfo = Singleton<Daily.DailyManager>.Instance.m_dailyInfo[j];
                }
            }
            if (dailyInfo != null)
            {
                Singleton<Daily.DailyManager>.Instance.ChangeDailyInfo(dailyInfo.type, -1);
            }
        }
    }

    private bool m_LineOneRedActive;
    private bool m_LineTwoRedActive;
    private Transform m_showActivityRedPoint;
    /// <summary>
    /// Does nothing until the base class reports the scene loaded, or once the panel is closed.
    /// m_topMenuInfo must already exist, so this relies on DelayInit having run InitActivity first.
    /// </summary>
    void UpdateRedPoint(RedPointType type)
    {
        if (!hasLoaded || hasClosed) { return; };
        for (int i = 0; i < m_topMenuInfo.Length; i++)
        {
            if (m_topMenuInfo[i].menu.id == (int)TMenuType.Welfare)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Welfare));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.LotteryForm)
            {
                // The LotteryForm red point is always on, whatever the manager state.
                m_topMenuInfo[i].goRP.SetActive(true);
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.Daily)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Daily));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.Treasurehouse)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Treasurehouse));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.SevenDayTarget)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.SevenDayTarget));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.ThirtyDayTarget)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.ThirtyDayTarget));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.Achievement)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Achievement));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.FirstCharge)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.FirstRecharge));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.OperationActivity)
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.OperationAction));
            }
            else if (m_topMenuInfo[i].menu.id == (int)TMenuType.Collectword) //集出每日红点
            {
                m_topMenuInfo[i].goRP.SetActive(Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.CollectFont));

            }
        }
        // The row aggregates use fixed red point types: SevenDayTarget or Welfare for row one,
        // Achievement or Treasurehouse for row two. They do not depend on which row those buttons
        // were placed in.
        m_LineOneRedActive = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.SevenDayTarget) || Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Welfare);
        m_LineTwoRedActive = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Achievement) || Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.Treasurehouse);
        // The show button reflects the row that is currently slid out of view.
        if (m_isLineOne)
        {
            m_showActivityRedPoint.gameObject.SetActive(m_LineOneRedActive);
        }
        else
        {
            m_showActivityRedPoint.gameObject.SetActive(m_LineTwoRedActive);
        }
    }

    /// <summary>
    /// Works out the current day as whole elapsed days plus one, and reports the activity over from
    /// day 8 on. For example, an interval of 604800 seconds gives 7 days, so day 8 and true. An
    /// interval of 604799 gives day 7 and false. An interval of zero returns false.
    /// </summary>
    bool IsSevenDayActivityOver()
    {
        ulong interval = GameTime.GetCurTime - Singleton<ThirtyDaysLandingManager>.Instance.m_timeBegin;
        if (interval > 0)
        {
            ulong dayCount = interval / (60 * 60 * 24);
            int currentDay = (int)dayCount + 1;
            if (currentDay > 7)
            {
                return true;
            }
        }
        return false;
    }


    #region 活动
    /// <summary>
    /// Collects config rows whose effect is ntype, gridtype or btntype; both branches add to the
    /// same list. Each row gets a clone of the hidden Clone template, parented to MenuOne when sort
    /// / 100 is 1 and to MenuTwo otherwise. Each clone is recorded in m_topMenuInfo at the same
    /// index as its sorted row.
    /// </summary>
    private void InitActivity()
    {
        Database.CfgmainMenu[] cfgmainMenu = Database.CfgmainMenu.GetAll();
        List<Database.CfgmainMenu> menu = new List<Database.CfgmainMenu>();
        int btntype = 2;
        int ntype = 21;
        int gridtype = 20;
        for (int i = 0; i < cfgmainMenu.Length; i++)
        {
            Database.CfgmainMenu menuCfg = cfgmainMenu[i];
            if (menuCfg != null)
            {
                if (menuCfg.effect == ntype || menuCfg.effect == gridtype)
                {
                    menu.Add(menuCfg);
                }
                else if (menuCfg.effect == btntype)
                {
                    menu.Add(menuCfg);
                }
            }
        }
        GameObject cloneObj = offsettrans.FindChild("TopRightFUNCUI/ActivityClip/Clone").gameObject;
        UISprite iconSprite = cloneObj.transform.FindChild("Icon").GetComponent<UISprite>();
        UILabel nameLabel = cloneObj.transform.FindChild("Name").GetComponent<UILabel>();
        //排序
        menu.Sort((a, b) => a.sort - b.sort);
        m_topMenuInfo = new MenuBtnInfo[menu.Count];
        //添加
        for (int i = 0; i < menu.Count; i++)
        {
            GameObject go;
            // Row choice by integer division. A sort of 105 gives 1 and goes to row one. Sorts of
            // 203 and 99 give 2 and 0, so both go to row two.
            if (menu[i].sort / 100 == 1)
            {
                go = OnAddMenu(menu[i], m_topMenuOneParent, cloneObj, iconSprite, nameLabel);
            }
            else
            {
                go = OnAddMenu(menu[i], m_topMenuTwoParent, cloneObj, iconSprite, nameLabel);
            }
            // Every template clone must have a NewMsg child, because its red point is bound here.
            m_topMenuInfo[i] = new MenuBtnInfo(menu[i], go, false, go.transform.FindChild("NewMsg").gameObject);
            // The SevenDayTarget button is shown or hidden at creation, before the first
            // ResetUIVisible runs.
            if (m_topMenuInfo[i].menu.id == (int)TMenuType.SevenDayTarget)
            {
                if (IsSevenDayActivityOver())
                {
                    m_topMenuInfo[i].obj.SetActive(false);
                }
                else
                {
                    m_topMenuInfo[i].obj.SetActive(true);
                }
            }

            m_totalMenuCount++;
        }

        UIEventListener.Get(m_showActivity.gameObject).onClick += OnClick_ShowActivity;
        // The show button appears only if at least one menu button was created.
        m_showActivity.gameObject.SetActive(m_totalMenuCount > 0);
        // The template is hidden only after all clones exist, so the clones were copied while it
        // was active.
        cloneObj.SetActive(false);
    }

    /// <summary>
    /// Must run after SortActiveBtns, because both row distances come from lineOneCount and
    /// lineTwoCount. With four buttons in row one, its tween runs from x = -218 to -218 + 4 × 80 +
    /// 30 = 132. Row two runs the other way, from its own computed x back to -218.
    /// </summary>
    void InitTweenPos()
    {
        Vector3 rowOneFrom = new Vector3(-218f, 0, 0);
        Vector3 rowOneTo = new Vector3(-218 - lineOneCount * spacing + 30, 0, 0);
        m_activeOneAmin.from = rowOneFrom;
        m_activeOneAmin.to = rowOneTo;
        m_activeOneAmin.duration = 0.4f;

        Vector3 rowTwoFrom = new Vector3(-218 - lineTwoCount * spacing + 30, 0, 0);
        Vector3 rowTwoTo = new Vector3(-218, 0, 0);
        m_activeTwoAmin.from = rowTwoFrom;
        m_activeTwoAmin.to = rowTwoTo;
        m_activeTwoAmin.duration = 0.4f;

        //防止由于更改行数导致的偏移问题。
        if (m_topMenuOneParent != null && m_topMenuTwoParent != null)
        {
            // Snaps both rows to the ends that match row one's current tween direction. Forward
            // means row one is slid out and row two is in place; otherwise the rows sit at their
            // starting positions.
            if (m_activeOneAmin.direction == AnimationOrTween.Direction.Forward)
            {
                m_topMenuOneParent.transform.localPosition = rowOneTo;
                m_topMenuTwoParent.transform.localPosition = rowTwoTo;
            }
            else
            {
                m_topMenuOneParent.transform.localPosition = rowOneFrom;
                m_topMenuTwoParent.transform.localPosition = rowTwoFrom;
            }
        }

        // Cleared before adding, so repeated ResetUIVisible calls do not stack finish handlers.
        m_activeOneAmin.onFinished.Clear();
        // When row one finishes sliding out, row two is activated and slides in, and row one is
        // deactivated. The show button's red point then shows row one's aggregate, and the guide
        // paused in ShowActivity restarts.
        EventDelegate.Add(m_activeOneAmin.onFinished, delegate ()
        {
            if (m_activeOneAmin.direction == AnimationOrTween.Direction.Forward)
            {
                m_activeTwoAmin.gameObject.SetActive(true);
                m_activeTwoAmin.PlayForward();
                m_activeOneAmin.gameObject.SetActive(false);
                m_showActivityRedPoint.gameObject.SetActive(m_LineOneRedActive);
                GuideSys.GuideSysManager.GetInstance().ReStart(this);
            }

        });
        m_activeTwoAmin.onFinished.Clear();
        // When row two finishes sliding back out, row one is reactivated and reversed into view,
        // and the red point shows row two's aggregate. The first charge effect is then loaded
        // again, unless its icon already has two or more children.
        EventDelegate.Add(m_activeTwoAmin.onFinished, delegate () { 
            if (m_activeTwoAmin.direction == AnimationOrTween.Direction.Reverse)
            {
                m_activeOneAmin.gameObject.SetActive(true);
                m_activeOneAmin.PlayReverse();
                m_activeTwoAmin.gameObject.SetActive(false);
                m_showActivityRedPoint.gameObject.SetActive(m_LineTwoRedActive);
                GuideSys.GuideSysManager.GetInstance().ReStart(this);

                // Button objects are named with their menu id in OnAddMenu, so the first charge
                // button can be found by that id as a string.
                Transform firstCharge = m_topMenuOneParent.transform.Find(((int)TMenuType.FirstCharge).ToString());
                if(firstCharge != null)
                {
                    Transform icon = firstCharge.transform.Find("Icon");
                    if (icon.childCount >= 2)
                        return;
                    AddFirstChargeVFX(icon, "VFX/ui/vfx_25_189", 0, Vector3.zero, 50f, icon, true);
                }
            }
                
        }); 
    }

	/// <summary>
	/// Gap before the first button in each row. Active buttons therefore land at x = -25, -105,
	/// -185 and so on.
	/// </summary>
	private float beginOffset = 25f;
    /// <summary>
    /// Writes the name and icon onto the shared template before cloning, so each clone copies its
    /// own text and sprite. The click handler parses the menu id back from the clone's name, so
    /// renaming the clone would break it. Shop opens the shop panel, and every other id goes to
    /// MainMenuPanel.MainMenuFunc.
    /// </summary>
    GameObject OnAddMenu(Database.CfgmainMenu cfg, GameObject parent, GameObject clone, UISprite iconSprite, UILabel nameLabel)
    {
        nameLabel.text = cfg.Name;
        UIResourPath.SetAllSprite(ResourceType.MainMenu, iconSprite, "MenuIcon_" + cfg.icon);
        GameObject go = NGUITools.AddChild(parent, clone);
        go.name = cfg.id.ToString();
        UIEventListener.Get(go).onClick = (_go) =>
        {
            int type = int.Parse(_go.name);
            if (type == (int)TMenuType.Shop)
            {
                NewShopPanel.Open(NewShopPanel.ShopPanelType.ShopPanel);
            }
            else
            {
                MainMenuPanel.MainMenuFunc((TMenuType)type);
            }
        };

        TMenuType menuType = (TMenuType)cfg.id;
        if (menuType == TMenuType.RechargeActivity ||
            menuType == TMenuType.SecretShop ||
            menuType == TMenuType.LotteryForm)
        {
            AddBtnVfx(go, SkillEffectDepth);
        }

        // The first charge button swaps its text label for the FunName sprite and gets its effect
        // in slot 0.
        if (menuType == TMenuType.FirstCharge)
        {
            Transform iconTran = go.transform.Find("Icon");
            go.transform.Find("Name").gameObject.SetActive(false);
            go.transform.Find("FunName").gameObject.SetActive(true);
            go.transform.Find("FunName").GetComponent<UISprite>().spriteName = "Frist_Reserve";
            AddFirstChargeVFX(iconTran, "VFX/ui/vfx_25_189", 0, Vector3.zero, 50f, iconTran, true);
        }
        return go;
    }


    /// <summary>
    /// Effect slots indexed by AddFirstChargeVFX's index. Every call shown here uses slot 0.
    /// </summary>
    VFXBase[] firstRechargeVfxCash = new VFXBase[2];
    /// <summary>
    /// Unloads whatever each slot holds and empties every slot.
    /// </summary>
    void UnloadFirstRechargeVfx()
    {
        for(int i = 0; i < firstRechargeVfxCash.Length; i++)
        {
            if (firstRechargeVfxCash[i] != null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(firstRechargeVfxCash[i]);
            }
            firstRechargeVfxCash[i] = null;
        }
    }

    /// <summary>
    /// Loads asynchronously. If the panel or the target transform is gone when the load finishes,
    /// the effect is unloaded instead of being attached. Otherwise it is parented, matched to the
    /// target's layer, played, scaled and positioned, and its render queue is placed in front of or
    /// behind taget's widget according to isFront. Any effect already in the slot is unloaded
    /// first, so each slot holds at most one live effect. index must be 0 or 1.
    /// </summary>
    void AddFirstChargeVFX(Transform tran, string path, int index, Vector3 pos, float scale = 1f, Transform taget = null, bool isFront = false)
    {
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(path, false, (vfx, arrobj) =>
        {
            if (vfx == null)
            {
                return;
            }
            if (this != null && tran != null)
            {
                vfx.transform.parent = tran;
                Common.UnityUtils.Reset(vfx.transform);
                Common.UnityUtils.SetLayerRecursively(vfx.transform, tran.gameObject.layer, true);
                vfx.Play(true, true, true);
                vfx.transform.localScale = Vector3.one * scale;
                vfx.transform.localPosition = pos;
                vfx.ResetScale();
                if (taget != null)
                {
                    UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, taget.GetComponent<UIWidget>(), isFront);
                }
                if (firstRechargeVfxCash != null && firstRechargeVfxCash[index] != null)
                {
                    Singleton<UniScene.VFXManager>.Instance.Unload(firstRechargeVfxCash[index]);
                }
                firstRechargeVfxCash[index] = vfx;
            }
            else
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(vfx);
            }
        });
    }

    /// <summary>
    /// Toggles the rows. When row one is not in its forward state, it slides out and the first
    /// charge effect that lives in it is unloaded; otherwise row two reverses. The red point stays
    /// hidden during the slide, and the finish handlers in InitTweenPos set it again. The guide is
    /// paused here, and those same handlers restart it.
    /// </summary>
    public void ShowActivity(GameObject go = null)
    {
        if (m_TopFUNCUI != null && m_TopFUNCUI.activeSelf)
        {
            GuideSys.GuideSysManager.GetInstance().Pause(this);
        }
        if (m_activeOneAmin.direction != AnimationOrTween.Direction.Forward)
        {
            UnloadFirstRechargeVfx();
            m_activeOneAmin.PlayForward();
            m_isLineOne = true;
            m_showActivityRedPoint.gameObject.SetActive(false);
        }
        else
        {
            m_activeTwoAmin.PlayReverse();
            m_isLineOne = false;
            m_showActivityRedPoint.gameObject.SetActive(false);
        }
        DirectSetShowActivityBtn();
    }


    /// <summary>
    /// Clicks are dropped whenever OperateCD.OpCdHandle(0, false, 1.5f) returns false.
    /// </summary>
    public void OnClick_ShowActivity(GameObject go = null)
    {

        if (!OperateCD.OpCdHandle(0, false, 1.5f))
        {
            return;
        }
        ShowActivity();



    }

    /// <summary>
    /// Plays the show button's rotation forward when row one is out and in reverse otherwise, so
    /// the button's rotation follows m_isLineOne.
    /// </summary>
    private void DirectSetShowActivityBtn()
    {
        if (m_isLineOne)
        {
            m_showActivity.GetComponent<TweenRotation>().PlayForward();
        }
        else
        {
            m_showActivity.GetComponent<TweenRotation>().PlayReverse();
        }
    }

    int lineOneCount;
    int lineTwoCount;
    /// <summary>
    /// Recounts both rows from zero and places each active button at the next slot in its row, in
    /// array order. Inactive buttons take no slot. Three active row-one buttons end at x = -25,
    /// -105 and -185, leaving lineOneCount at 3. Parked buttons are not counted.
    /// </summary>
    void SortActiveBtns()
    {
        lineOneCount = 0;
        lineTwoCount = 0;

        for (int i = 0; i < m_topMenuInfo.Length; i++)
        {
            if (m_topMenuInfo[i].obj != null && m_topMenuInfo[i].obj.activeSelf)
            {
                if (m_topMenuInfo[i].needDown && m_isAllDown)
                {
                    m_topMenuInfo[i].obj.transform.localPosition = uiImpossiblePos;
                }
                else
                {
                    // Uses the same rule as InitActivity: 1 means row one, and any other quotient,
                    // including 0, goes to row two.
                    int line = m_topMenuInfo[i].menu.sort / 100;
                    switch (line)
                    {
                        case 1:
                            m_topMenuInfo[i].obj.transform.localPosition = new Vector3(spacing * lineOneCount - beginOffset, 0f, 0f);
                            lineOneCount++;
                            break;
                        default:
                            m_topMenuInfo[i].obj.transform.localPosition = new Vector3(spacing * lineTwoCount - beginOffset, 0f, 0f);
                            lineTwoCount++;
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the cached object if there is one. Otherwise it scans m_topMenuInfo and caches the
    /// first button whose id matches. It returns null before InitActivity has run or when no button
    /// has that id, and such misses are not cached.
    /// </summary>
    GameObject GetObjByType(TMenuType type)
    {
        GameObject go = null;
        if (allCloneObjext.TryGetValue(type, out go))
        {
            return go;
        }
        else
        {
            int itype = (int)type;
            if (m_topMenuInfo != null)
            {
                for (int i = 0; i < m_topMenuInfo.Length; i++)
                {
                    if (m_topMenuInfo[i].menu.id == itype)
                    {
                        go = m_topMenuInfo[i].obj;
                        allCloneObjext[type] = go;
                        return go;
                    }
                }
            }
        }
        return null;
    }

    public bool GetDailyOpen()
    {
        return MainMenuPanel.IsMenuActive(TMenuType.Daily);
    }
    #endregion

    /// <summary>
    /// Shared by all instances because it is static, so ResetUI can test it without an instance.
    /// </summary>
    static bool Isloaded;

    #region 其他
    /// <summary>
    /// Wires the minimap, leave-map and exp buttons only when their nodes exist. It then runs
    /// OnChangeMap with the active map's config.
    /// </summary>
    private void InitEvent()
    {
        if (m_miniMap != null)
        {
            UIEventListener.Get(m_miniMap).onClick += delegate (GameObject go)
            {
                if (WorldMap.OpenCheck())
                {
                    var panel = Singleton<SinglePanelMgr>.Instance.worldMapPanel;
                }
            };
            SetMapName();
        }
        var tran = offsettrans.FindChild("LeaveCopyMap");
        if (tran != null)
        {
            m_btnLeaveCopyMap = tran.gameObject;
            UIEventListener.Get(tran.gameObject).onClick += OnClickLeaveCopyMap;
        }
        var trans = offsettrans.FindChild("Expbutton");
        if (trans != null)
        {
            m_btnExp = trans.gameObject;
            UIEventListener.Get(trans.gameObject).onClick += OnClickExpBtn;
        }


        //The local player to call this mesth, but new scene not new , so need to call this func
        var scene = WorldState.activeScene;
        if (scene != null)
        {
            Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(scene.mapId);
            OnChangeMap(map);
        }
    }

    GameObject m_miniMap;
    GameObject m_btnExp;
    /// <summary>
    /// mapId -1 means the active scene's map, or 0 when there is no scene. On a homestead map with
    /// current home info, the home's name is shown instead of the map name. supportEncoding is
    /// enabled so that NGUI markup in the name is interpreted.
    /// </summary>
    public void SetMapName(int mapId = -1)
    {
        var label = m_miniMap.transform.FindChild("BackPanel/Name").gameObject;
        if (label != null)
        {
            UILabel ulabel = label.GetComponent<UILabel>();
            if (ulabel != null)
            {
                ulabel.supportEncoding = true;
                if (mapId == -1)
                {
                    var scene = WorldState.activeScene;
                    mapId = scene == null ? 0 : scene.mapId;
                }

                Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(mapId);
                if (Database.MapUtil.MapIsHomestead(map) && Singleton<HomeManager>.Instance.GetCurrMapHomeInfo() != null)
                {
                    ulabel.text = Singleton<HomeManager>.Instance.GetCurrMapHomeInfo().m_homeName;
                }
                else
                {
                    ulabel.text = WorldMap.GetMapNameByID(mapId);
                }

            }
        }
    }

    /// <summary>
    /// Refreshes the MainPanel's activity panel, but only after some instance has completed
    /// DelayInit.
    /// </summary>
    public static void ResetUI()
    {
        MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        var alFun = mp == null ? null : mp.activityPanel;
        if (alFun != null && Isloaded)
            alFun.ResetUIVisible();
    }

    /// <summary>
    /// Adapter so signals that carry an int can trigger the full refresh.
    /// </summary>
    private void ResetUIVisible(int param)
    {
        ResetUIVisible();
    }

    /// <summary>
    /// Reacts only to first recharge info. It re-evaluates just that button's visibility and then
    /// lays the rows out again.
    /// </summary>
    private void SetFirstRechargeIconVisible(OperationActivity.OperationActivityType type, Network.Messages.GS2U_BusinessPlayerInfo info)
    {
        if (type != OperationActivity.OperationActivityType.FirstRecharge)
            return;
        if (m_topMenuInfo == null)
            return;
        for (int i = 0; i < m_topMenuInfo.Length; i++)
        {
            if (m_topMenuInfo[i].menu.id == (int)TMenuType.FirstCharge)
            {
                SetMenuInfoActice(m_topMenuInfo[i]);
                SortActiveBtns(); //强制刷新菜单。
                break;
            }
        }
    }

    /// <summary>
    /// Acts only for the local player. A PreRecharge change shows the RechargeReturn button when
    /// the value is non-zero and then runs the full refresh. A Level change only refreshes. Other
    /// attributes are ignored.
    /// </summary>
    void ResetUIVisible(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        bool reset = false;
        if (character != null && character.IsLocalPlayer())
        {
            switch (type)
            {
                case RolebaseAttribute.PriProp_PreRecharge:
                    reset = true;
                    var goFreee = GetObjByType(TMenuType.RechargeReturn);
                    if (goFreee != null)
                        goFreee.SetActive(value != 0);
                    break;
                case RolebaseAttribute.Level:
                    reset = true;
                    break;
            }
        }
        if (reset)
            ResetUIVisible();
    }


    /// <summary>
    /// 根据条件判断是否显示
    /// </summary>
    void ResetUIVisible()
    {
        if (!hasLoaded && !Isloaded)
            return;
        InitDaily();
        if (m_topMenuInfo == null)
            return;
        for (int i = 0; i < m_topMenuInfo.Length; i++)
        {
            SetMenuInfoActice(m_topMenuInfo[i]);
        }

        var scene = WorldState.activeScene;
        Database.Cfgmapsetting map = scene == null ? null : Database.Cfgmapsetting.Get(scene.mapId);
        ResetFunctionState(map);
        SortActiveBtns();
        InitTweenPos();
        OnActStateChange(0, false);
    }

    /// <summary>
    /// Works with MenuBtnInfo.needDown in SortActiveBtns to park buttons off-screen.
    /// </summary>
    private bool m_isAllDown = true;
    /// <summary>
    /// Decides one button's visibility by its type. Most types need MainMenuPanel.IsMenuActive, and
    /// several also need a server branch switch. TreasureTower follows only the welfare activity
    /// flag, and SevenDayTarget also turns off after day 7.
    /// </summary>
    private void SetMenuInfoActice(MenuBtnInfo info)
    {
        if (info == null || info.menu == null || info.obj == null)
            return;
        bool condition = true;
        TMenuType type = (TMenuType)info.menu.id;
        switch (type)
        {
            case TMenuType.Rank:
                condition = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameDefines.GlobalIntDef.GD_BranchSwitch.Rank);
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Rank) && condition);
                break;
            case TMenuType.Lottery:
                condition = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameDefines.GlobalIntDef.GD_BranchSwitch.Gemstone_drawing_activity);
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Lottery) && condition);
                break;
            case TMenuType.RechargeActivity:
                condition = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameDefines.GlobalIntDef.GD_BranchSwitch.Recharge_activity);
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.RechargeActivity) && condition);
                break;
            case TMenuType.TreasureTower:
                info.obj.SetActive(Singleton<Welfare.WelfareManager>.Instance.isActivityStart);
                break;
            case TMenuType.SevenDayTarget:
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.SevenDayTarget) && !IsSevenDayActivityOver());
                break;
            case TMenuType.ThirtyDayTarget:
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.ThirtyDayTarget) && Singleton<ThirtyDaysLandingManager>.Instance.GetThirtyDayBtnIcon() != null);
                break;
            case TMenuType.FirstCharge:
                condition = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameDefines.GlobalIntDef.GD_BranchSwitch.First_charge_gift);
                // First charge is hidden when there is no player info. It is also hidden when the
                // player's claimed money is at least the last entry's m_claimMoney and the player
                // has at least as many claims as there are entries. For example, with 3 entries
                // where the last needs 100, a player with 120 claimed and 3 claims is hidden.
                bool isShow = true;
                var dt = Singleton<OperationActivity.OperationActivityManager>.Instance.GetPlayerInfoByType(OperationActivity.OperationActivityType.FirstRecharge);
                if (dt == null)
                {
                    isShow = false;
                }
                var actOpLst = Singleton<OperationActivity.OperationActivityManager>.Instance.GetDataByType(OperationActivity.OperationActivityType.FirstRecharge);
                if (actOpLst != null && actOpLst.Count > 0 && actOpLst[actOpLst.Count - 1] != null && actOpLst[actOpLst.Count - 1].business != null && dt != null)
                {
                    if (actOpLst[actOpLst.Count - 1].business.m_claimMoney <= dt.m_claimMoney && dt.m_claimNum != null && dt.m_claimNum.Count >= actOpLst.Count)
                        isShow = false;
                }

                bool show = condition && isShow;
                // The effect is unloaded along with the hidden button, so the button does not hold
                // an effect while hidden.
                if (!show)
                    UnloadFirstRechargeVfx();
                info.obj.SetActive(show);
                break;
            case TMenuType.Collectword:
                condition = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)GameDefines.GlobalIntDef.GD_BranchSwitch.Gemstone_collect_activity);
                info.obj.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Collectword) && condition);
                break;
            default:
                info.obj.SetActive(MainMenuPanel.IsMenuActive(type));
                // Refreshing the operation activity button also resets the daily gift state and
                // flags its red point for update.
                if (type == TMenuType.OperationActivity)
                {
                    Singleton<OperationActivity.OperationActivityManager>.Instance.ResetState(OperationActivity.OperationActivityType.DailyGift,
                        RedPointType.DailySuperGift, OperationActivity.OperationActivityManager.CRS_DailySuperGift());
                    Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.OperationAction);
                }
                break;
        }
    }


    /// <summary>
    /// MainPanel会调用
    /// </summary>
    public void UpdateLeaveMapBtnState(Database.Cfgmapsetting cfgMap)
    {
        if (m_btnLeaveCopyMap != null)
        {
            m_btnLeaveCopyMap.SetActive(!Database.MapUtil.MapIsGuildGrab(cfgMap) && !Database.MapUtil.MapIsGuildPVPBattle(cfgMap) && cfgMap.type != 0);
        }
        if (m_TopFUNCUI != null)
        {
            m_TopFUNCUI.SetActive(cfgMap.type == 0 && !PanelTool.IsInCross());
        }
    }

    /// <summary>
    /// Updates the boss rank panel first, even when map is null. Row one stays hidden while it is
    /// slid out. The show button appears only on TMapType.Map.
    /// </summary>
    void ResetFunctionState(Database.Cfgmapsetting map)
    {
        this.UpdateBossBattleState(map);

        if (map != null)
        {
            if (m_topMenuOneParent != null)
                m_topMenuOneParent.SetActive((int)map.GetMapType() == 0 && !m_isLineOne);
            if (m_showActivity != null)
                m_showActivity.gameObject.SetActive(map.GetMapType()== Database.TMapType.Map);

            if (m_TopFUNCUI != null)
                m_TopFUNCUI.SetActive((int)map.GetMapType() == 0 && !PanelTool.IsInCross());
            if (m_TopFUNCUI != null && m_TopFUNCUI.activeSelf)
            {
                // Marks the clip panel dirty after 0.1 s, unless the panel has closed by then.
                // Each call overwrites timeID.
                timeID = TimerUtil.SetTimeOut(0.1f, () => { if (hasClosed) return;  if (uipanelActivityNode != null) { uipanelActivityNode.SetDirty(); } });
                Transform firstCharge = m_topMenuOneParent.transform.Find(((int)TMenuType.FirstCharge).ToString());
                if (firstCharge != null)
                {
                    Transform icon = firstCharge.transform.Find("Icon");
                    // The effect is added only when the icon has no children yet and row one is
                    // visible.
                    if (icon.childCount <= 0 && !m_isLineOne)
                    {
                        AddFirstChargeVFX(icon, "VFX/ui/vfx_25_189", 0, Vector3.zero, 50f, icon, true);
                    }
                }
            }
            else
            {
                UnloadFirstRechargeVfx();
            }
        }
    }

    GameObject m_btnLeaveCopyMap = null;
    public GameObject buttonLeaveCopyMap { get { return m_btnLeaveCopyMap; } }

    /// <summary>
    /// When the leave button exists, this updates its visibility, closes any message box while it
    /// is shown, and sets its label for the map type. On a plain map it clears the countdown. On a
    /// planes map it starts a countdown from map.all_time and shows the planes tips one second
    /// later. The channel label is updated even when map is null.
    /// </summary>
    void OnChangeMap(Database.Cfgmapsetting map)
    {
        if (map != null)
        {
            var type = map.GetMapType();
            if (m_btnLeaveCopyMap != null)
            {
                UpdateLeaveMapBtnState(map);
                if (m_btnLeaveCopyMap.activeSelf)
                {
                    Singleton<MessageBoxManager>.Instance.ClosePanel();  //离开一些特殊地图（副本）的时候关闭弹窗
                }
                var btnName = m_btnLeaveCopyMap.transform.FindChild("Label").GetComponent<UILabel>();
                if (btnName)
                {
                    btnName.text = GetLeaveBtnName(type);
                }
                if (type == Database.TMapType.Map)
                {
                    MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
                    if (mp)
                    {
                        mp.SetMainPanelCountDown(false, string.Empty);
                    }
                }
                else if (type == Database.TMapType.Planes)
                {
                    MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
                    if (mp)
                    {
                        mp.SetMainPanelCountDown(true, Singleton<WeaponMaterialManager>.Instance.TransTimeFormat((uint)map.all_time), (uint)map.all_time, true);
                    }
                    timeID2 = TimerUtil.SetTimeOut(1.0f, () =>
                    {
                        if (mp != null && map != null)
                        {
                            mp.ShowPlanesTips(map.subtype == (int)Database.TPlanesType.Guild);
                        }
                    });
                }
            }
            ResetFunctionState(map);

        }
        ChangeMapLine(WorldMap.m_worldLine);
    }

    /// <summary>
    /// Wraps the localized channel text, formatted with the line number, in square brackets.
    /// </summary>
    public void ChangeMapLine(uint Line)
    {
        GameObject go = m_miniMap.transform.FindChild("BackPanel/Channel").gameObject;
        if (go!=null)
        {
            go.GetComponent<UILabel>().text = "[" + string.Format(Locale.TextManager.GetText_S(Locale.TextDef.map_changeChannel), Line.ToString()) + "]";
        }
    }

    /// <summary>
    /// Types other than Copy, Planes and PlayMap keep the id -1, which is passed to GetText_S
    /// unchanged.
    /// </summary>
    string GetLeaveBtnName(Database.TMapType type)
    {
        int textId = -1;
        switch (type)
        {
            case Database.TMapType.Copy:
                textId = 14318;
                break;
            case Database.TMapType.Planes:
                textId = 14319;
                break;
            case Database.TMapType.PlayMap:
                textId = 1867;
                break;
        }
        return Locale.TextManager.GetText_S(textId);
    }


    /// <summary>
    /// Removes the handlers that DelayInit subscribed. OnPreDestroy does not touch these signals.
    /// </summary>
    public void Destroy()
    {
        Game.Sig.scene.slot_EnterScene -= this.SceneChanged;
        Game.Sig.scene.slot_ChangeMap -= OnChangeMap;
        Game.Sig.task.slot_CompleteTask -= ResetUIVisible;
        Game.Sig.mission.slot_AddNewAcceptTask -= ResetUIVisible;
        Game.Sig.mission.slot_SyncTaskWithServer -= ResetUIVisible;
        Game.Sig.property.slot_AttributeChange_int -= ResetUIVisible;
        Game.Sig.OperatorActivity.slot_OnActStateChanged -= OnActStateChange;
        Game.Sig.player.slot_PlayerPrompt -= OnGoodsPrompt;
        if (Singleton<OperationActivity.OperationActivityManager>.Instance != null)
        {
            Singleton<OperationActivity.OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= this.SetFirstRechargeIconVisible;
        }
        if (Singleton<ThirtyDaysLandingManager>.Instance != null)
        {
            if (Singleton<ThirtyDaysLandingManager>.Instance.m_SevenDayLoginCallback != null)
            {
                Singleton<ThirtyDaysLandingManager>.Instance.m_SevenDayLoginCallback -= ResetUIVisible;
            }
        }
    }
    #endregion

    #region 特效
    GameObject m_dailyObjVfx;
    GameObject m_welfareObjVfx;
    GameObject m_dailyActiveVfx;

    /// <summary>
    /// Creates the ring only once. The false case destroys it without clearing the field. The field
    /// compares equal to null once Unity finishes the destroy, after which a later true builds a
    /// new ring.
    /// </summary>
    public void SetDailyState(bool state)
    {
        if (state)
        {
            if (m_dailyObjVfx == null)
                m_dailyObjVfx = AddBtnVfx(GetObjByType(TMenuType.Daily), SkillEffectDepth);
        }
        else
        {
            if (m_dailyObjVfx != null)
                UnityEngine.Object.Destroy(m_dailyObjVfx);
        }
    }
    GameObject m_achieveObjVfx;
    /// <summary>
    /// Unlike the daily and welfare rings, this one is hidden and reshown rather than destroyed.
    /// </summary>
    public void SetAchieveState(bool state)
    {
        if (state)
        {
            if (m_achieveObjVfx == null)
                m_achieveObjVfx = AddBtnVfx(GetObjByType(TMenuType.Achievement), SkillEffectDepth);
            else
                m_achieveObjVfx.SetActive(true);
        }
        else
        {
            if (m_achieveObjVfx != null)
                m_achieveObjVfx.SetActive(false);
        }
    }


    public void SetWelfareState(bool state)
    {
        if (state)
        {
            if (m_welfareObjVfx == null)
                m_welfareObjVfx = AddBtnVfx(GetObjByType(TMenuType.Welfare), SkillEffectDepth);
        }
        else
        {
            if (m_welfareObjVfx != null)
                UnityEngine.Object.Destroy(m_welfareObjVfx);
        }
    }
    public void SetDailyActiveState(bool state)
    {
        if (state)
        {
            if (m_dailyActiveVfx == null)
                m_dailyActiveVfx = AddBtnVfx(GetObjByType(TMenuType.DailyActive), SkillEffectDepth);
        }
        else
        {
            if (m_dailyActiveVfx != null)
                UnityEngine.Object.Destroy(m_dailyActiveVfx);
        }
    }

    /// <summary>
    /// Sizes the ring to the button's widget plus 25 in each dimension, so an 80 × 80 widget gives
    /// 105 × 105. When there is no parent or widget, no size is passed.
    /// </summary>
    GameObject AddBtnVfx(GameObject parentObj, int effectDepth = 0)
    {
        Vector2? size = null;
        if (parentObj != null)
        {
            UIWidget uiwright = parentObj.transform.GetComponent<UIWidget>();
            if (uiwright != null)
            {
                size = new Vector2(uiwright.width + 25, uiwright.height + 25);
            }
        }
        return Singleton<CommonTools.UIBtnEffectTool>.Instance.AddSkillRingAsChild(parentObj, effectDepth, size);
    }

    void SceneChanged(int mapid)
    {
        SetMapName(mapid);
    }
    #endregion

    /// <summary>
    /// Opens the exp panel only when it is not already open.
    /// </summary>
    void OnClickExpBtn(GameObject obj)
    {
        UseExpPanel panel = Common.UIManager.Instance.FindUISceneByType<UseExpPanel>();
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<UseExpPanel>("UI/Panel/UseExpPanel/UseExpPanel", true, true);
        }
    }

    /// <summary>
    /// Hides the revival panel, stops the local player's current action and returns its state
    /// machine to _Begin. It then picks an exit path. A team on a type 1 map leaves through the
    /// team manager. The special modes show their own exit tips, and the arena gives up the
    /// challenge. All other maps get a confirmation dialog.
    /// </summary>
    public static void OnClickLeaveCopyMap(GameObject go)
    {
        RevivalPanel.SetPanelActive(false);
        PelnoTra.Scene world = WorldState.activeScene;
        if (world == null)
        {
            return;
        }
        PelnoTra.LocalPlayer lp = world.GetLocalPlayer();
        if (lp == null)
        {
            return;
        }
        lp.actionCmdController.StopAction();
        lp.fsm.TryTransTo(UniScene.EntityState._Begin, null);


        Database.Cfgmapsetting cfg = Database.Cfgmapsetting.Get(world.mapId);
        if (Singleton<NewTeamManager>.Instance.myTeamInfo != null && cfg.type == 1)
        {
            Singleton<NewTeamManager>.Instance.LevelCopy();
        }
        else if (Singleton<Daily.DailyManager>.Instance.IsDisorderedWorld(cfg))
        {
            Singleton<DisorderedWorldManager>.Instance.ShowOutTip();
        }
        else if (Singleton<Daily.DailyManager>.Instance.IsBikeRaceMap(cfg))
        {
            Singleton<BikeRaceManager>.Instance.ShowOutTip();
        }
        else if (Database.MapUtil.MapIsBattleRoyale(cfg))
        {
            Singleton<BattleRoyaleManager>.Instance.ShowOutTip();
        }
        else if (Singleton<Daily.DailyManager>.Instance.IsGoldCopyMap(cfg))
        {
            Singleton<MaterialCopyManager>.Instance.ShowOutTip();
        }
        else if (Database.MapUtil.MapIsArena(cfg))
        {
            Singleton<ArenaPanelManager>.Instance.OnClick_GiveUpChallenge();
        }
        else
        {

            // Confirm closes revival, hides the wake indicator, clears the player's behaviour
            // blackboard and sends the leave request. Cancel reshows the revival panel that was
            // hidden on entry.
            ButtonInformation btn_Ok = new ButtonInformation();
            ButtonInformation btn_Cancel = new ButtonInformation();
            btn_Ok.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.C_4);
            btn_Ok.buttonDelegate = delegate (GameObject param0)
            {
                RevivalPanel.Close();

                MainPanel mainPanel = Singleton<SinglePanelMgr>.Instance.TryGetMainPanel();
                if (mainPanel != null)
                {
                    if (mainPanel.m_controlSkill != null)
                    {
                        mainPanel.m_controlSkill.m_wakeTemp.SetActive(false);
                    }

                }

                PelnoTra.PlayerController controller = lp.actionCmdController as PelnoTra.PlayerController;
                PelnoTra.PlayerBT.Blackboard blackboard = controller == null ? null : controller.blackboard;
                if (blackboard != null)
                {
                    blackboard.EraseAll();
                }


                //离开副本
                Network.Messages.U2GS_LeaveCopyMap data = new Network.Messages.U2GS_LeaveCopyMap();
                Network.Networker.Instance.SendMessage(data);
            };

            btn_Cancel.buttonName = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.D_4);
            btn_Cancel.buttonFunc = delegate ()
            {
                RevivalPanel.SetPanelActive(true);
            };
            string msg = string.Empty;
            // The text depends on map type. A type 2 Space map formats in the rift_cd value (30 by
            // default) and a newline character. Other type 2 maps, type 3 maps and all the rest
            // each get their own text.
            if (cfg != null && cfg.type == 2)
            {
                if (cfg.subtype == (int)Database.TPlanesType.Space)
                {
                    msg = Locale.TextManager.GetText_S(Locale.TextDef.map_leave_space_holes_comfirm);
                    float time = Goods.GoodsValue.GetFloat("rift_cd", 30f);
                    msg = string.Format(msg, time, '\n');
                }
                else
                {
                    msg = Locale.TextManager.GetText_S(Locale.TextDef.map_leave_plane_comfirm);
                }
            }
            else if (cfg != null && cfg.type == 3)
            {
                msg = Locale.TextManager.GetText_S(Locale.TextDef.map_play_leave_comfirm);
            }
            else
            {
                msg = Locale.TextManager.GetText_S(Locale.TextDef.map_copy_leave_comfirm);
            }

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg,
            btn_Ok, btn_Cancel, 0, MsgPriority.Low);
        }
    }

    #region 野外BOSS
    /// <summary>
    /// Shows the rank panel only while the boss battle flag is 1 and the map is a WildBoss PlayMap.
    /// A map with Belongto above zero is judged by the config it belongs to. Any other case closes
    /// the panel.
    /// </summary>
    public void UpdateBossBattleState(Database.Cfgmapsetting map = null)
    {
        bool showBossRank = false;
        if (WorldState.activeScene != null && Singleton<Daily.DailyManager>.Instance.m_bossBattleInfo != null && Singleton<Daily.DailyManager>.Instance.m_bossBattleInfo.m_flag == 1)
        {
            if (map == null)
                map = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (map != null && map.Belongto > 0)
            {
                map = Database.Cfgmapsetting.Get(map.Belongto);
            }
            if (map != null && map.type == (int)Database.TMapType.PlayMap && map.subtype == (int)Database.TBattleType.WildBoss)
            {
                showBossRank = true;
            }
        }
        {
            if (showBossRank)
                Daily.BossBattleRankPanel.Open();
            else
                Daily.BossBattleRankPanel.Close();
        }
    }
    #endregion

    #region 王城战地图排名
    /// <summary>
    /// true sends a rank request; false closes the rank panel.
    /// </summary>
    public void SetKingWarWorldRankState(bool state)
    {
        if (state)
        {
            Network.Messages.U2GS_RequestActivityMapRank data = new Network.Messages.U2GS_RequestActivityMapRank();
            data.m_type = 5;
            Network.Networker.Instance.SendMessage(data);
        }
        else
        {
            KingWarWorldRankPanel.Close();
        }
    }
    #endregion

    #region 活动倒计时
    /// <summary>
    /// Returns null until the base class reports the scene loaded.
    /// </summary>
    public UILabel GetTimeLabel()
    {
        if (!hasLoaded)
            return null;
        return m_miniMap.transform.FindChild("BackPanel/Time").GetComponent<UILabel>();
    }
    #endregion

    /// <summary>
    /// Neither argument is read. It makes sure a ring named Light exists under the recharge button
    /// whenever RechargeActivityPanel.HasActivty is true, and then shows or hides that ring. Naming
    /// the ring Light lets later calls find it instead of adding another.
    /// </summary>
    void OnActStateChange(int id, bool isOpen)
    {
        var go = GetObjByType(TMenuType.RechargeActivity);
        if (go)
        {
            bool isHave = RechargeActivityPanel.HasActivty();
            var light = go.transform.FindChild("Light");

            if (light == null)
            {
                if (isHave)
                {
                    GameObject vfx = AddBtnVfx(go.gameObject, SkillEffectDepth);
                    if (vfx)
                    {
                        vfx.name = "Light";
                        light = vfx.transform;
                    }
                }
            }
            if (light != null)
            {
                light.gameObject.SetActive(isHave);
            }
        }
    }
    /// <summary>
    /// Enables the NewMsg alpha tween while prompting and disables it otherwise. Buttons with no
    /// NewMsg child are left unchanged.
    /// </summary>
    void OnGoodsPrompt(TMenuType type, bool isPrompt)
    {
        GameObject go = GetObjByType(type);
        if (go != null)
        {
            var newMsg = NGUITools.FindChildComponent<Transform>(go.transform, "NewMsg");
            if (newMsg != null)
            {
                newMsg.localPosition =  isPrompt? promptSrcPos : Vector3.zero;
                newMsg.GetComponent<TweenAlpha>().enabled = isPrompt;
            }
        }
    }
    public void SetTopRightFunShow(bool isShow)
    {
        m_TopFUNCUI.SetActive(isShow);
    }

    Vector3 promptSrcPos = Vector3.zero;
}
