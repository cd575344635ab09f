/*
 * Hosts a tabbed window of operation activities: it builds one tab per open activity, asks the
 * server for that activity's data when a tab is clicked, and shows the matching page when the
 * reply arrives. The static Open records the requested tab in mType, which OnUIResLoaded reads
 * once the panel's assets are loaded; tab clicks go to OnClick_MainToggle, which sends a request,
 * and the replies come back through OpenPanel via the manager event subscribed in OnStart. Pages
 * other than the built-in recharge page are created from prefabs on first use and then reused.
 * Red-point badges, a one-shot validity check that removes expired tabs, and tab effects are set
 * up on load and torn down in OnPreDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Messages;
using JsonFx.Json;
using Common;
using System;
using Locale;
using UniScene;
using Res;


namespace OperationActivity
{
    public class OperationActivityPanel : MaximizeBasePanel
    {
        /// <summary>
        /// Requested tab carried from the static Open into the instance, because a newly opened
        /// panel reads it only later, in OnUIResLoaded. OnPreDestroy resets it to Undefine so a
        /// later Open without a type starts on the default tab.
        /// </summary>
        static OperationActivityType mType;

        /// <summary>
        /// Reuses a live instance if one is found and otherwise loads the scene. The requested type
        /// is stored in mType before either branch, so both paths see it.
        /// </summary>
        public static OperationActivityPanel Open(OperationActivityType type = OperationActivityType.Undefine)
        {
            mType = type;
            OperationActivityPanel panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(true);
            if (panel == null)
            {
                panel = UIManager.Instance.OpenScene<OperationActivityPanel>("UI/Panel/OperationActivity/OperationActivityPanel", true, false);
            }
            else
            {
                // When the panel already exists it is reactivated and switched to the requested
                // tab, if one was given.
                panel.gameObject.SetActive(true);
                if (type != OperationActivityType.Undefine)
                {
                    panel.SetOpenPage(type);
                }
            }
            return panel;
        }

        public static void Close()
        {
            OperationActivityPanel panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel, true);
            }
        }

        RechargeRebatePanel m_rechargeRebatePanel;  // 充值返利
        public DailySuperGift m_dailySuperGift;  // 每日超值
        public LuckyWheelPanel m_luckyWheel;
        public DiscountPanel m_discountPanel;
        public GrowMoney m_growMoney;
        int checkValidToggleTime;

        /// <summary>
        /// Runs once the panel's assets exist. The recharge page is a child of the prefab, so it
        /// gets its component here rather than being instantiated later. Each red-point type is
        /// pushed once so badges are right before any update arrives. The validity check is delayed
        /// by one second and its timer id is kept so OnPreDestroy can cancel it.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            m_rechargeRebatePanel = m_panelOffset.Find("Content/RechargeRebate").gameObject.AddComponent<RechargeRebatePanel>();
            
            // OpenPage walks togglelist, so it must point at the same container AddToggle fills.
            togglelist = m_mainToggleList;

            UIEventListener.Get(m_publicUI.FindChild("TopLeft/Close").gameObject).onClick += OnClick_Close;
            RedPointManager.Instance.AddRedPointUpdateUI(UpdatePanelRedState, RedPointType.GrowMoney,
                RedPointType.CumulativeRecharge, RedPointType.RechargeRebate, RedPointType.DialDiamond,RedPointType.DailySuperGift);
            UpdatePanelRedState(RedPointType.GrowMoney);
            UpdatePanelRedState(RedPointType.CumulativeRecharge);
            UpdatePanelRedState(RedPointType.RechargeRebate);
            UpdatePanelRedState(RedPointType.DialDiamond);
            UpdatePanelRedState(RedPointType.DailySuperGift);
            SetOpenPage(mType);
            checkValidToggleTime = TimerUtil.SetTimeOut(1f, CheckValidToggle);
        }

        /// <summary>
        /// OpenPanel is only reached through this event, so the page is shown when the server
        /// replies, not when the tab is clicked.
        /// </summary>
        protected override void OnStart()
        {
            OperationActivityManager.Instance.OnPlayerBusinessInfoBack += OpenPanel;
        }

        /// <summary>
        /// Maps a badge type to the tab showing it. For example GrowMoney maps to GrowthFundActive,
        /// because CreateDynamicToggle adds the growth-fund tab under that type. A type not listed
        /// stays Undefine, matches no tab's parameter, and changes nothing.
        /// </summary>
        public void UpdatePanelRedState(RedPointType type)
        {
            OperationActivityType OptType = OperationActivityType.Undefine;
            switch (type)
            {
                case RedPointType.GrowMoney:
                    OptType = OperationActivityType.GrowthFundActive;
                    break;
                case RedPointType.CumulativeRecharge:
                    OptType = OperationActivityType.CumulativeRecharge;
                    break;
                case RedPointType.RechargeRebate:
                    OptType = OperationActivityType.RechargeRebate;
                    break;
                case RedPointType.DialDiamond:
                    OptType = OperationActivityType.DialDiamond;
                    break;
                case RedPointType.DailySuperGift:
                    OptType = OperationActivityType.DailyGift;
                    break;
            }
            Transform tabTran = null;
            // Tabs are matched by the activity type in their event parameter, not by child name.
            // If several tabs matched, the last one would win.
            for (int i = 0; i < m_mainToggleList.childCount; i++)
            {
                if (m_mainToggleList.transform.GetChild(i) != null
                    && UIEventListener.Get(m_mainToggleList.transform.GetChild(i).gameObject).parameter != null
                    && (OperationActivityType)UIEventListener.Get(m_mainToggleList.transform.GetChild(i).gameObject).parameter == OptType)
                {
                    tabTran = m_mainToggleList.transform.GetChild(i);
                }
            }
            if (tabTran != null)
            {
                tabTran.FindChild("Prompt").gameObject.SetActive(RedPointManager.Instance.GetRedPointState(type));
            }
        }

        /// <summary>
        /// Adds tabs in a fixed order, which becomes their order on screen. An empty open-activity
        /// list leaves only what the base class creates.
        /// </summary>
        protected override void CreateDynamicToggle()
        {
            base.CreateDynamicToggle();
            List<OperationActivityType> aList = OperationActivityManager.Instance.m_openActivity;
            if(aList.Count == 0)
            {
                return;
            }
            // Either dial activity gets a single tab, always stored as DialDiamond, so later
            // lookups and DestroyToggle only ever see that type.
            if (aList.Contains(OperationActivityType.DialDiamond) || aList.Contains(OperationActivityType.DialBindDiamond))
            {
                AddToggle(OperationActivityType.DialDiamond, TextManager.GetText_S(TextDef.bussiness_binfeng_des6));
            }
            
            if (aList.Contains(OperationActivityType.CumulativeRecharge) && IsValidToggle(OperationActivityType.CumulativeRecharge))
            {
                // This tab also needs a server-side setting, read from GameSettingData, to be
                // true.
                bool rechargeToast = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673656u);
                if (rechargeToast)
                {
                    // 日常充值
                    AddToggle(OperationActivityType.CumulativeRecharge, TextManager.GetText_S(TextDef.bussiness_binfeng_des4));
                }
            }
            
            if (aList.Contains(OperationActivityType.DailyGift) && IsValidToggle(OperationActivityType.DailyGift))
            {
                // 钻石直购
                AddToggle(OperationActivityType.DailyGift, TextManager.GetText_S(TextDef.bussiness_binfeng_des1));
            }

            // Growth fund gets one tab, typed GrowthFundActive, if either the buy or the claim
            // phase has valid data.
            if ((aList.Contains(OperationActivityType.GrowthFundActive) && IsValidToggle(OperationActivityType.GrowthFundActive)) 
                || (aList.Contains(OperationActivityType.GrowthFundGet) && IsValidToggle(OperationActivityType.GrowthFundGet)))
            {
                // 成长基金
                AddToggle(OperationActivityType.GrowthFundActive, TextManager.GetText_S(TextDef.bussiness_binfeng_des3));
            }
            if (aList.Contains(OperationActivityType.RechargeRebate) && IsValidToggle(OperationActivityType.RechargeRebate))
            {
                // 现金返利
                AddToggle(OperationActivityType.RechargeRebate, TextManager.GetText_S(TextDef.bussiness_binfeng_des5));
            }
            
            // Group buy's validity comes from DiscountManager, not from the per-type activity
            // data.
            if (aList.Contains(OperationActivityType.GroupBuy) && DiscountManager.Instance.ActivityValid)
            {
                // 团购折扣
                AddToggle(OperationActivityType.GroupBuy, TextManager.GetText_S(TextDef.group_buy_name));
            }
        }

        
        /// <summary>
        /// Only the first entry of the type's data list decides validity. A null or empty list
        /// counts as invalid.
        /// </summary>
        private bool IsValidToggle(OperationActivityType type)
        {
            List<OperationActivityInfo> infoList = OperationActivityManager.Instance.GetDataByType(type);
            if (infoList != null && infoList.Count > 0 && infoList[0].isValid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once from the timer set in OnUIResLoaded. Casting to UnityEngine.Object makes the
        /// comparison use Unity's destroyed-object check, so a panel closed before the timer fires
        /// does nothing.
        /// </summary>
        private void CheckValidToggle()
        {
            if ((UnityEngine.Object)this == null)
            {
                return;
            }
            OperationActivityInfo info = null;
            List<OperationActivityInfo> infoList = null;
            OperationActivityType type = OperationActivityType.Undefine;
            for (int i = 0; i < OperationActivityManager.Instance.m_openActivity.Count; i++)
            {
                type = OperationActivityManager.Instance.m_openActivity[i];
                // These types are not judged here: the dial tabs and the group-buy tab have no
                // per-type data check in this panel.
                if (type == OperationActivityType.DialDiamond || type == OperationActivityType.DialBindDiamond || type == OperationActivityType.GroupBuy)
                {
                    continue;
                }
                infoList = OperationActivityManager.Instance.GetDataByType(type);
                if (infoList == null)
                {
                    DestroyToggle(type);
                    continue;
                }
                if (infoList.Count == 0)
                {
                    DestroyToggle(type);
                    continue;
                }
                info = infoList[0];
                // An invalid GrowthFundActive entry is kept while the claim phase is still valid,
                // matching the either-phase rule used when the tab was created.
                if (!info.isValid && !(type == OperationActivityType.GrowthFundActive && IsValidToggle(OperationActivityType.GrowthFundGet)))
                {
                    DestroyToggle(type);
                }
            }
        }

        /// <summary>
        /// Removes a tab by its GameObject name, which AddToggle set to type.ToString(). If no tab
        /// has that name, for example GrowthFundGet, which never has its own tab, it returns before
        /// touching pages or selection.
        /// </summary>
        public void DestroyToggle(OperationActivityType type)
        {
            Transform tran = m_mainToggleList.Find(type.ToString());
            if (tran != null)
            {
                // The tab is detached and destroyed immediately, so by the time OpenPage picks a
                // fallback, it is no longer among the children it counts and indexes.
                tran.parent = null;
                UnityEngine.Object.DestroyImmediate(tran.gameObject);
            }
            else
            {
                return;
            }
            switch (type)
            {
                // Both recharge types share the one built-in recharge page, which is part of the
                // prefab, so it is hidden rather than destroyed.
                case OperationActivityType.CumulativeRecharge:
                case OperationActivityType.RechargeRebate:
                    if (m_rechargeRebatePanel != null)
                    {
                        m_rechargeRebatePanel.gameObject.SetActive(false);
                    }
                    break;
                // Pages made from prefabs in OpenPanel are destroyed. Their fields then read as
                // null to Unity, so the page would be rebuilt if the type were opened again.
                case OperationActivityType.DailyGift:
                    if (m_dailySuperGift != null)
                    {
                        UnityEngine.Object.Destroy(m_dailySuperGift.gameObject);
                    }
                    break;
                case OperationActivityType.DialDiamond:
                    if (m_luckyWheel != null)
                    {
                        UnityEngine.Object.Destroy(m_luckyWheel.gameObject);
                    }
                    break;
                case OperationActivityType.GroupBuy:
                    if (m_discountPanel != null)
                    {
                        UnityEngine.Object.Destroy(m_discountPanel.gameObject);
                    }
                    break;
                case OperationActivityType.GrowthFundActive:
                case OperationActivityType.GrowthFundGet:
                    if (m_growMoney != null)
                    {
                        UnityEngine.Object.Destroy(m_growMoney.gameObject);
                    }
                    break;
                case OperationActivityType.CashGiftBag:
                    break;
                case OperationActivityType.DialBindDiamond:
                    break;
            }
            // Passing Undefine matches no tab, so OpenPage falls back to the first remaining tab.
            // If no tabs are left, nothing is opened.
            SetOpenPage(OperationActivityType.Undefine);
            SetTogglePos();
        }

        /// <summary>
        /// Main tabs are enabled only when the manager reports their activity open. A tab without a
        /// parameter, and every sub tab, is treated as unavailable.
        /// </summary>
        protected override bool CheckFunction(bool isMain, GameObject go)
        {
            if (isMain)
            {
                if (UIEventListener.Get(go) == null)
                {
                    return false;
                }
                if (UIEventListener.Get(go).parameter == null)
                {
                    return false;
                }
                return OperationActivityManager.Instance.CheckOpen((OperationActivityType)UIEventListener.Get(go).parameter);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Undoes what OnStart and OnUIResLoaded registered: the reply event, the same five
        /// red-point types, the pending validity timer and any cached effects. The manager
        /// instances are checked first and skipped if already gone.
        /// </summary>
        protected override void OnPreDestroy()
        {
            mType = OperationActivityType.Undefine;
            if (OperationActivityManager.Instance != null)
            {
                OperationActivityManager.Instance.OnPlayerBusinessInfoBack -= OpenPanel;
            }
            if (RedPointManager.Instance != null)
            {
                RedPointManager.Instance.RemoveRedPointUpdateUI(UpdatePanelRedState, RedPointType.GrowMoney,
                    RedPointType.CumulativeRecharge, RedPointType.RechargeRebate, RedPointType.DialDiamond,RedPointType.DailySuperGift);
            }
            TimerUtil.RemoveTimeOut(checkValidToggleTime);
            UnLoadAllVfx();
        }

        // 打开页签
        OperationActivityType m_curOpenType;
        GameObject m_curOpenPanel;

        /// <summary>
        /// Tab to select on the next OpenPage. AddToggle fills it with the first added type only if
        /// nothing was requested.
        /// </summary>
        public OperationActivityType m_firstToggle;
        /// <summary>
        /// setData marks that a selection was requested, so an OpenPage that runs before any
        /// request stays idle.
        /// </summary>
        void SetOpenPage(OperationActivityType type)
        {
            m_firstToggle = type;
            setData = true;
            OpenPage();
        }

        public Transform togglelist;
        bool setData = false;
        /// <summary>
        /// Does nothing until the base class reports the panel loaded and not closed. It selects
        /// the tab whose parameter equals m_firstToggle and opens it as if clicked.
        /// </summary>
        void OpenPage()
        {
            if (!hasLoaded || hasClosed || !setData)
            {
                return;
            }

            for (int i = 0;i < togglelist.childCount;i++)
            {
                if (UIEventListener.Get(togglelist.GetChild(i).gameObject).parameter != null
                    && (OperationActivityType)UIEventListener.Get(togglelist.GetChild(i).gameObject).parameter == m_firstToggle)
                {
                    togglelist.GetChild(i).GetComponent<UIToggle>().SetValue(true);
                    OnClick_MainToggle(togglelist.GetChild(i).gameObject);  // 点击开启页面
                    return;
                }
            }
            // Falls back to the first tab when at least one toggle is left.
            if (togglelist.childCount == 0)
            {
                return;
            }
            togglelist.GetChild(0).GetComponent<UIToggle>().SetValue(true);
            OnClick_MainToggle(togglelist.GetChild(0).gameObject);  // 点击开启页面
        }

        /// <summary>
        /// Clones the tab template under the main toggle list. The GameObject name is set for
        /// DestroyToggle's lookup, and the parameter is set for every type-based match in this
        /// panel.
        /// </summary>
        void AddToggle(OperationActivityType type, string toggleName)
        {
            GameObject toggle = NGUITools.AddChild(m_mainToggleList.gameObject, m_mainToggleClone);
            toggle.name = type.ToString();
            UIEventListener.Get(toggle.gameObject).parameter = type;
            toggle.transform.Find("Name").GetComponent<UILabel>().text = toggleName;
            UILabel title = toggle.transform.Find("Check/Name").GetComponent<UILabel>();
            title.text = toggleName;
            title.effectStyle = UILabel.Effect.None;
            // Colours are written as 0–255 channel values divided by 255, because Unity's Color
            // takes 0–1 floats. For example 49/255 is about 0.19.
            title.color = new Color(49.0f / 255, 39.0f / 255, 37.0f / 255);
            // Highlighted types get an effect plus an outlined, lighter title, overriding the
            // plain style set just above.
            if (OperationActivityManager.Instance.ToggoleListWithVFX.Contains(type))
            {
                //添加特效
                AddVfx(toggle.transform, "VFX/ui/vfx_25_203", Vector3.zero, 60f, needCashVfx: true, tagetTran: toggle.transform.FindChild("Check"), isFront: false);
                title.effectStyle = UILabel.Effect.Outline;
                title.effectColor = new Color(219.0f / 255, 77.0f / 255, 0.0f);
                title.color = new Color(1, 251.0f / 255, 226.0f / 255, 1);
            }
            
            if (m_firstToggle == OperationActivityType.Undefine)
            {
                m_firstToggle = type;
            }

        }

        /// <summary>
        /// Set on each new tab request and cleared once a reply is handled, so stray replies do not
        /// switch pages.
        /// </summary>
        bool isclick = true;
        List<VFXBase> vfxBase = new List<VFXBase>();
        /// <summary>
        /// Releases only the effects AddVfx cached. Entries that Unity already destroyed are
        /// skipped.
        /// </summary>
        void UnLoadAllVfx()
        {
            for (int i = 0; i < vfxBase.Count; i++)
            {
                if (vfxBase[i] != null)
                {
                    VFXManager.Instance.Unload(vfxBase[i]);
                }
            }
            vfxBase.Clear();
        }
        //动画显示并设置特效
        void AddVfx(Transform m_raceVfxRoot, string path, Vector3 pos, float scale = 1f, bool needCashVfx = true, Transform tagetTran = null, bool isFront = false)
        {
            VFXManager.Instance.LoadVFX<VFXffect>(path, false, (vfx, arrobj) =>
            {
                // The panel may have been destroyed while loading. In that case the loaded effect
                // is unloaded at once instead of being attached to a dead parent.
                if (vfx != null && this != null)
                {
                    vfx.transform.parent = m_raceVfxRoot;
                    vfx.transform.name = "effect";
                    vfx.transform.Reset();
                    vfx.transform.SetLayerRecursively(m_raceVfxRoot.gameObject.layer, true);
                    vfx.Play(true, true, true);
                    vfx.transform.localScale = Vector3.one * scale;
                    vfx.transform.localPosition = pos;
                    vfx.ResetScale();
                    if (needCashVfx)
                    {
                        vfxBase.Add(vfx);
                    }
                    if (tagetTran != null)
                        UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, tagetTran.GetComponent<UIWidget>(), isFront);
                }
                else if (vfx != null)
                {
                    VFXManager.Instance.Unload(vfx);
                }
            }, new object[0]);
        }

        void OnClick_Close(GameObject go)
        {
            Close();
        }

        /// <summary>
        /// Sends a data request for the clicked tab; the page itself opens later in OpenPanel.
        /// Clicking the tab that is already open sends nothing.
        /// </summary>
        protected override void OnClick_MainToggle(GameObject go)
        {
            base.OnClick_MainToggle(go);
            if (UIEventListener.Get(go) == null)
            {
                return;
            }
            if (UIEventListener.Get(go).parameter == null)
            {
                return;
            }
            if (m_curOpenType == (OperationActivityType)UIEventListener.Get(go).parameter)
            {
                return;
            }
            isclick = true;
            // Dial and group-buy data are requested from their own managers instead of through
            // RequestBusinessInfo.
            if ((OperationActivityType)UIEventListener.Get(go).parameter == OperationActivityType.DialDiamond)
            {
                LuckyWheelManager.Instance.RequestSelfDialInfo();
                return;
            }
            if ((OperationActivityType)UIEventListener.Get(go).parameter == OperationActivityType.GroupBuy)
            {
                DiscountManager.Instance.RequestOpen();
                return;
            }
            OperationActivityManager.Instance.RequestBusinessInfo((OperationActivityType)UIEventListener.Get(go).parameter);
        }

        /// <summary>
        /// Reply handler that shows the page for type, using info from the server.
        /// </summary>
        public void OpenPanel(OperationActivityType type, GS2U_BusinessPlayerInfo info)
        {
            // Replies are accepted only after a click, except GrowthFundGet. The growth-fund page
            // needs both the buy and claim replies, and the claim reply can come after isclick was
            // cleared by the buy reply.
            if (!isclick && type != OperationActivityType.GrowthFundGet)
            {
                return;
            }
            if (m_curOpenType == type)
            {
                return;
            }
            // A GrowthFundGet reply completes the growth-fund page rather than replacing it, so
            // the current page is left visible.
            if (m_curOpenPanel != null && type != OperationActivityType.GrowthFundGet)
            {
                m_curOpenPanel.SetActive(false);
            }

            switch (type)
            {
                case OperationActivityType.CumulativeRecharge:
                case OperationActivityType.RechargeRebate:
                    m_curOpenPanel = m_rechargeRebatePanel.gameObject;
                    m_rechargeRebatePanel.gameObject.SetActive(true);
                    // The shared recharge page is reinitialised with the type, so one component
                    // serves both recharge activities.
                    m_rechargeRebatePanel.Initialize(type, info);
                    break;
                case OperationActivityType.DailyGift:
                    if (m_dailySuperGift == null)
                    {
                        // The first reply builds the page synchronously from its prefab under
                        // Content and passes the claim count through SetActivityNum. Later replies
                        // reuse the page and pass the count through Init.
                        var prefab = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/OperationActivity/DailySuperGift", null);
                        var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                        go.transform.parent = m_panelOffset.Find("Content");
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        m_dailySuperGift = go.AddComponent<DailySuperGift>();
                        m_dailySuperGift.SetActivityNum(info.m_claimNum);

                    }
                    else
                    {
                        m_dailySuperGift.Init(info.m_claimNum);
                    }
                    m_curOpenPanel = m_dailySuperGift.gameObject;
                    m_dailySuperGift.gameObject.SetActive(true);
                    break;
                case OperationActivityType.DialDiamond:
                    if (m_luckyWheel == null)
                    {
                        var prefab = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/LuckyWheelPanel/LuckyWheelPanel", null);
                        var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                        go.transform.parent = m_panelOffset.Find("Content");
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        m_luckyWheel = go.AddComponent<LuckyWheelPanel>();
                    }
                    else
                    {
                        m_luckyWheel.UpdteWheelPanel();
                    }
                    m_curOpenPanel = m_luckyWheel.gameObject;
                    m_luckyWheel.gameObject.SetActive(true);
                    break;
                case OperationActivityType.GroupBuy:
                    if (m_discountPanel == null)
                    {
                        var prefab = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/DiscountPanel/DiscountPanel", null);
                        var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                        go.transform.parent = m_panelOffset.Find("Content");
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        m_discountPanel = go.AddComponent<DiscountPanel>();
                    }
                    else
                    {
                        m_discountPanel.UpdatePanel();
                    }
                    m_curOpenPanel = m_discountPanel.gameObject;
                    m_discountPanel.gameObject.SetActive(true);
                    break;
                case OperationActivityType.GrowthFundActive:
                    // Growth fund stores each reply in a static slot on GrowMoney and shows the
                    // page only when both slots are filled. Replies can come in either order:
                    // whichever arrives second creates or reuses the page.
                    GrowMoney.PlayerinfoForBuy = info;
                    if (null!= GrowMoney.PlayerinfoForGet)
                    {
                        if (m_growMoney == null)
                        {
                            var prefab = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/OperationActivity/GrowMoney", null);
                            var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                            go.transform.parent = m_panelOffset.Find("Content");
                            go.transform.localScale = Vector3.one;
                            go.transform.localPosition = Vector3.zero;
                            m_growMoney = go.AddComponent<GrowMoney>();
                        }
                        m_curOpenPanel = m_growMoney.gameObject;
                        m_growMoney.gameObject.SetActive(true);
                    }
                    break;
                case OperationActivityType.GrowthFundGet:
                    GrowMoney.PlayerinfoForGet = info;
                    if (null != GrowMoney.PlayerinfoForBuy)
                    {
                        if (m_growMoney == null)
                        {
                            var prefab = ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/OperationActivity/GrowMoney", null);
                            var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
                            go.transform.parent = m_panelOffset.Find("Content");
                            go.transform.localScale = Vector3.one;
                            go.transform.localPosition = Vector3.zero;
                            m_growMoney = go.AddComponent<GrowMoney>();
                        }
                        m_curOpenPanel = m_growMoney.gameObject;
                        m_growMoney.gameObject.SetActive(true);
                    }
                    break;
                case OperationActivityType.CashGiftBag:
                    break;
                case OperationActivityType.DialBindDiamond:
                    break;
            }
            // Recorded even when the growth-fund page was not yet shown. A repeat reply of the
            // same type is then ignored, and clearing isclick closes the gate until the next
            // click.
            m_curOpenType = type;
            isclick = false;
        }
    }
}
