/*
 * Keeps client-side state for server-driven operation activities: which activity types are open,
 * the offer entries for each type, and the player's progress per type. It turns that state into
 * red-point flags, a level-up prompt, reward popups and purchase calls. Handlers bound in
 * Initialize drive everything: business lists go through SetData into m_businessDic and
 * m_openActivity, and player info goes through SetPlayerInfo and then CheckRedState. Success
 * messages become award popups. The static CRS_ helpers read the singleton's dictionaries, so
 * their results depend on which messages have already arrived, and statedic holds the per-activity
 * flags that CRS_OperationAction combines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Network.Messages;
using PelnoTra;
using Locale;
using Welfare;
using bn = bnet.PacketDef;
using Codeplex.Configuration;
using Network;
using Game;

using OperationActivity;
namespace OperationActivity
{
    /// <summary>
    /// Singleton; the static CRS_ helpers reach its state through Instance.
    /// </summary>
    public class OperationActivityManager: Singleton<OperationActivityManager>
    {
        /// <summary>
        /// Holds the bindings made in Initialize for the four server message types; it is disposed
        /// and set to null in Uninitialize.
        /// </summary>
        NetMessageReg m_msgReg;

        /// <summary>
        /// Handle returned by TimerUtil.SetTimeOut in Initialize, passed to RemoveTimeOut in
        /// Uninitialize to stop the validity check.
        /// </summary>
        int checkValidTimeID;
        
        /// <summary>
        /// Adding a type that is already present changes nothing, so repeated server lists leave
        /// one entry per type. Removing a type that is not open does nothing; otherwise an open
        /// OperationActivityPanel also drops that type's toggle.
        /// </summary>
        public void AddOpenActivity(OperationActivityType type, bool isServerOpen)
        {

            if (isServerOpen)
            {
                if (!m_openActivity.Contains(type))
                    m_openActivity.Add(type);
            }
            else
            {
                if (m_openActivity.Contains(type))
                {
                    m_openActivity.Remove(type);
                    // The panel is looked up only when a type was actually removed, and nothing
                    // further happens if no panel is showing.
                    var panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>();
                    if (panel != null)
                        panel.DestroyToggle(type);
                }
            }
        }


        /// <summary>
        /// True only for types added through AddOpenActivity and not since removed or cleared by
        /// ClearData.
        /// </summary>
        public bool CheckOpen(OperationActivityType type)
        {
            return m_openActivity.Contains(type);
        }

        /// <summary>
        /// True when at least one activity type is open.
        /// </summary>
        public bool IsFunctionOpen() {
            return (m_openActivity.Count != 0);
        }

        /// <summary>
        /// Open activity types in the order they were first added; SetData adds every type it
        /// receives, and ClearData empties the list.
        /// </summary>
        public List<OperationActivityType> m_openActivity = new List<OperationActivityType>();
        /// <summary>
        /// Latest player progress per activity type; each GS2U_BusinessPlayerInfo replaces the
        /// whole entry for its type.
        /// </summary>
        public Dictionary<OperationActivityType, GS2U_BusinessPlayerInfo> playerinfo = new Dictionary<OperationActivityType, GS2U_BusinessPlayerInfo>();

        public delegate void BusinessInfo(List<Business> info);
        /// <summary>
        /// Called with the raw business list before SetData stores it, so a handler that calls
        /// GetDataByType still sees the previous data.
        /// </summary>
        public BusinessInfo OnBusinessInfoBack;

        public delegate void PlayerBusinessInfo(OperationActivityType type, GS2U_BusinessPlayerInfo info);
        /// <summary>
        /// Called after the info is stored but before the red points are recalculated.
        /// </summary>
        public PlayerBusinessInfo OnPlayerBusinessInfoBack;

        public delegate void ActivitySuccess(OperationActivityType type,GS2U_RechargeSuccess msg);
        /// <summary>
        /// Called for every success message, whether or not it carries items or coins.
        /// </summary>
        public ActivitySuccess OnActivitySuccessBack;

        /// <summary>
        /// Business entries grouped by activity type; it is null until the first business list
        /// arrives and again after ClearData, and in both cases GetDataByType returns null.
        /// </summary>
        Dictionary<OperationActivityType, List<OperationActivityInfo>> m_businessDic;

        /// <summary>
        /// Stores the info for the type; a later message for the same type replaces the earlier
        /// one.
        /// </summary>
        public void SetPlayerInfo(OperationActivityType type,GS2U_BusinessPlayerInfo info)
        {
            if (!playerinfo.ContainsKey(type))
            {
                playerinfo.Add(type, info);
            }
            playerinfo[type] = info;
        }

        /// <summary>
        /// Shows a prompt to buy the growth fund when the new level equals the next growth-fund
        /// claim level. It does nothing unless GrowthFundActive info has arrived with a null
        /// m_claimNum and GrowthFundActive is open.
        /// </summary>
        void OnLevelUp(int level)
        {
            if (!playerinfo.ContainsKey(OperationActivityType.GrowthFundActive)) return;
            if (playerinfo[OperationActivityType.GrowthFundActive].m_claimNum != null) return;
            // The search starts from this value and keeps the smallest claim level not below the
            // current level; if no entry qualifies it stays at 10000, and the prompt needs the
            // level to equal it.
            int needlevel = 10000;
            List<OperationActivityInfo> infolist = GetDataByType(OperationActivityType.GrowthFundGet);
            if (infolist != null)
            {
                for (int i = 0; i < infolist.Count; i++)
                {
                    // The current level is read from LPersistentData, not from the level argument.
                    // Example: claim levels 20, 30 and 40 with current level 30 give needlevel 30,
                    // so a level-up to 30 shows the prompt.
                    if (infolist[i].business.m_claimLevel < needlevel && infolist[i].business.m_claimLevel >= LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level))
                    {
                        needlevel = infolist[i].business.m_claimLevel;
                    }
                }
            }
            if (level == needlevel && CheckOpen(OperationActivityType.GrowthFundActive))
            {
                ButtonInformation btninfo = new ButtonInformation();
                btninfo.buttonName = TextManager.GetText_S(TextDef.bussiness_grow_go_to_buy);
                // Opens the panel on GrowthFundActive only if no OperationActivityPanel is already
                // showing.
                btninfo.buttonFunc = () =>
                {
                    var ope = UIManager.Instance.FindUISceneByType<OperationActivityPanel>();
                    if (ope == null)
                        ope = OperationActivityPanel.Open(OperationActivityType.GrowthFundActive);
                };
                ButtonInformation btninfo2 = new ButtonInformation();
                btninfo2.buttonName = TextManager.GetText_S(TextDef.bussiness_grow_reject);
                // The reject button carries no callback.
                btninfo2.buttonFunc = null;
                // The tip text is formatted with needlevel as its first argument.
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsgNew, string.Format(TextManager.GetText_S(TextDef.bussiness_grow_level_tips), needlevel), btninfo, btninfo2);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that changes it changes the
        /// manager's data; returns null when nothing has arrived for the type.
        /// </summary>
        public List<OperationActivityInfo> GetDataByType(OperationActivityType type)
        {
            if (m_businessDic == null)
                return null;
            if (!m_businessDic.ContainsKey(type))
                return null;
            return m_businessDic[type];
        }

        /// <summary>
        /// Null when no info has arrived for the type since the last ClearData.
        /// </summary>
        public GS2U_BusinessPlayerInfo GetPlayerInfoByType(OperationActivityType type)
        {
            if (playerinfo == null)
                return null;
            if (!playerinfo.ContainsKey(type))
                return null;
            return playerinfo[type];
        }

        /// <summary>
        /// Recomputes red-point state for the type a player info message was about. FirstRecharge
        /// and GloryPraise pass the message to static panel fields instead of storing a flag in
        /// statedic, and both growth fund types share the GrowthFundGet flag. Every type, listed or
        /// not, ends by marking the combined OperationAction red point.
        /// </summary>
        private void CheckRedState(OperationActivityType type, GS2U_BusinessPlayerInfo msg)
        {
            switch (type)
            {
                case OperationActivityType.FirstRecharge:
                    FristRechargePanel.PlayerInfo = msg;
                    RedPointManager.Instance.MarkRedPointChange(RedPointType.FirstRecharge);
                    break;
                case OperationActivityType.GrowthFundActive:
                case OperationActivityType.GrowthFundGet:
                    // Either growth fund message can change this result, since CRS_GrowMoney needs
                    // both infos.
                    ResetState(OperationActivityType.GrowthFundGet, RedPointType.GrowMoney, CRS_GrowMoney());
                    break;
                case OperationActivityType.CumulativeRecharge:
                    ResetState(OperationActivityType.CumulativeRecharge, RedPointType.CumulativeRecharge, CRS_CumulativeRecharge());
                    break;
                case OperationActivityType.RechargeRebate:
                    ResetState(OperationActivityType.RechargeRebate, RedPointType.RechargeRebate, CRS_RechargeRebate());
                    break;
                case OperationActivityType.GloryPraise:
                    GloryPraisePanel.m_curPlayerInfo = msg;
                    Singleton<WelfareManager>.Instance.ChangeDailyInfo(WelfareType.GloryPraise, 0);
                    break;
                case OperationActivityType.DailyGift:
                    ResetState(OperationActivityType.DailyGift, RedPointType.DailySuperGift, CRS_DailySuperGift());
                    break;
            }

            RedPointManager.Instance.MarkRedPointChange(RedPointType.OperationAction);
        }

        /// <summary>
        /// 重新设置该活动的红点状态
        /// </summary>
        public void ResetState(OperationActivityType activitytype, RedPointType redtype, bool state)
        {
            // Inserts or overwrites the flag, then marks the red point so it is re-evaluated;
            // CRS_OperationAction reads these flags.
            if (!statedic.ContainsKey(activitytype))
                statedic.Add(activitytype, state);
            else
                statedic[activitytype] = state;
            RedPointManager.Instance.MarkRedPointChange(redtype);
        }

        /// <summary>
        /// Per-activity red flags written by ResetState; CRS_OperationAction is true when any value
        /// is true.
        /// </summary>
        Dictionary<OperationActivityType, bool> statedic = new Dictionary<OperationActivityType, bool>();

        /// <summary>
        /// 首充红点
        /// </summary>
        public static bool CRS_FirstRecharge()
        {
            // The dot is off whenever the first-charge menu entry is inactive.
            if (!MainMenuPanel.IsMenuActive(TMenuType.FirstCharge))
                return false;
            // The PlayerPrefs key is the role ID followed by today's date as yyMMdd, and a missing
            // key defaults to 1, so the dot shows on each new day until a different value is
            // stored under that day's key.
            int state = PlayerPrefs.GetInt(LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.RoleID) + GameTime.GetCurDateTime.ToString("yyMMdd"), 1);
            return state == 1;
        }

        /// <summary>
        /// 每日活动，可以领取的状态
        /// </summary>
        public static bool CRS_OperationAction()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.OperationActivity))
                return false;
            // FirstRecharge and GloryPraise never write to statedic here, so they do not count
            // toward this result.
            return OperationActivityManager.Instance.statedic.ContainsValue(true);
        }

        /// <summary>
        /// 成长基金领取状态的计算
        /// </summary>
        public static bool CRS_GrowMoney()
        {
            // Both growth fund infos must have arrived; otherwise the result is false.
            GS2U_BusinessPlayerInfo info = OperationActivityManager.Instance.GetPlayerInfoByType(OperationActivityType.GrowthFundActive);
            GS2U_BusinessPlayerInfo info2 = OperationActivityManager.Instance.GetPlayerInfoByType(OperationActivityType.GrowthFundGet);
            if (info == null || info2 == null) return false;
            List<OperationActivityInfo> infolist = OperationActivityManager.Instance.GetDataByType(OperationActivityType.GrowthFundActive);
            List<OperationActivityInfo> list = OperationActivityManager.Instance.GetDataByType(OperationActivityType.GrowthFundGet);
            // Entries are checked only when the GrowthFundActive info has a non-null claim list.
            if (info.m_claimNum != null && list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // An entry counts as claimable when the GrowthFundGet info has no claim record
                    // with its id and the player's level has reached its claim level. The first
                    // such entry returns true. Example: claim levels 10 and 20, a record only for
                    // the level-10 entry, and level 25 means the level-20 entry returns true.
                    ActivityNum state = OperationActivityManager.Instance._Getplayergetgrowmoneystate(info2, (int)list[i].business.m_id);
                    if (state == null&& LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) >= list[i].business.m_claimLevel)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the claim record in info.m_claimNum whose id equals the given id. The loop does
        /// not stop at a match, so with duplicate ids the last one wins; it returns null when none
        /// match or the list is null.
        /// </summary>
        ActivityNum _Getplayergetgrowmoneystate(GS2U_BusinessPlayerInfo info, int id)
        {
            ActivityNum res = null;
            if (info.m_claimNum != null)
            {
                foreach (var one in info.m_claimNum)
                {
                    // The int id is widened to long for the comparison.
                    if (id == (long)one.m_id)
                    {
                        res = one;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// 累计充值红点
        /// </summary>
        public static bool CRS_CumulativeRecharge()
        {
            bool res = false;
            GS2U_BusinessPlayerInfo info = OperationActivityManager.Instance.GetPlayerInfoByType(OperationActivityType.CumulativeRecharge);
            List<OperationActivityInfo> infolist = OperationActivityManager.Instance.GetDataByType(OperationActivityType.CumulativeRecharge);
            // Sets the panel's static player info before asking the panel for each entry's state.
            RechargeRebatePanel.m_curPlayerInfo = info;
            if (infolist != null)
            {
                // ForEach visits every entry even after a match; res becomes true if any entry is
                // CanGet and stays false for a null list.
                infolist.ForEach((OperationActivityInfo info1) =>
                {
                    RechargeRebatePanel.ActivityState state = RechargeRebatePanel.GetActivityState(info1.business, OperationActivityType.CumulativeRecharge);
                    if (state == RechargeRebatePanel.ActivityState.CanGet)
                    {
                        res = true;
                    }
                });
            }

            return res;
        }

        /// <summary>
        /// 充值返利红点
        /// </summary>
        public static bool CRS_RechargeRebate()
        {
            bool res = false;
            GS2U_BusinessPlayerInfo info = OperationActivityManager.Instance.GetPlayerInfoByType(OperationActivityType.RechargeRebate);
            List<OperationActivityInfo> infolist = OperationActivityManager.Instance.GetDataByType(OperationActivityType.RechargeRebate);
            // Same steps as CRS_CumulativeRecharge, using the RechargeRebate info and entries.
            RechargeRebatePanel.m_curPlayerInfo = info;
            if (infolist != null)
            {
                infolist.ForEach((OperationActivityInfo info1) =>
                {
                    RechargeRebatePanel.ActivityState state = RechargeRebatePanel.GetActivityState(info1.business, OperationActivityType.RechargeRebate);
                    if (state == RechargeRebatePanel.ActivityState.CanGet)
                    {
                        res = true;
                    }
                });
            }

            return res;
        }

        /// <summary>
        /// 是否转盘有转盘剩余
        /// </summary>
        public static bool CRS_DialDiamond()
        {
            bool res = false;

            // The result comes entirely from LuckyWheelManager.
            res = LuckyWheelManager.Instance.CheckLuckyWheelRedPoint();

            return res;
        }

        /// <summary>
        /// 是否以领取每日超值礼包
        /// </summary>
        public static bool CRS_DailySuperGift()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.OperationActivity))
                return false;
            // True while the DailySuperGiftAwardCount daily counter reads 0 and the menu entry is
            // active.
            return Daily.DailyManager.Instance.GetDailyCounter(Daily.TDailyCounter.DailySuperGiftAwardCount, 0) == 0;
        }
        /// <summary>
        /// 是否可领取荣耀赞赏
        /// </summary>
        public static bool CRS_GloryPraise()
        {
            List<OperationActivityInfo> infolist = OperationActivityManager.Instance.GetDataByType(OperationActivityType.GloryPraise);
            bool canget = false;
            // No GloryPraise entries means nothing to claim.
            if (infolist == null)
                return false;
            // The early return only skips to the next entry; canget becomes true if any entry is
            // CanGet.
            infolist.ForEach((OperationActivityInfo info1) =>
            {
                GloryPraisePanel.ActivityState state = GloryPraisePanel.GetActivityState(info1.business, OperationActivityType.GloryPraise);
                if (state != GloryPraisePanel.ActivityState.CanGet)
                {
                    return;
                }
                canget = true;
            });

            return canget;
        }


        /// <summary>
        /// Asks the server for six activity types plus the lucky wheel's state. DailyGift is not
        /// requested here; its flag is set from business lists and the super-gift ack.
        /// </summary>
        public void RequestPlayerBusinessInfo()
        {
            RequestBusinessInfo(OperationActivityType.FirstRecharge);
            RequestBusinessInfo(OperationActivityType.GrowthFundActive);
            RequestBusinessInfo(OperationActivityType.GrowthFundGet);
            RequestBusinessInfo(OperationActivityType.CumulativeRecharge);
            RequestBusinessInfo(OperationActivityType.RechargeRebate);
            RequestBusinessInfo(OperationActivityType.GloryPraise);
            LuckyWheelManager.Instance.RequestSelfDialInfo();
        }

        /// <summary>
        /// Only the local player's diamond or bound diamond changes re-request RechargeRebate info;
        /// other attributes and other characters are ignored.
        /// </summary>
        protected virtual void CharacterAttributeChanged(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (owner != null && owner.IsLocalPlayer())
            {
                switch (type)
                {
                    case RolebaseAttribute.Diamond:
                    case RolebaseAttribute.BindDiamond:
                        RequestBusinessInfo(OperationActivityType.RechargeRebate);
                        break;
                }
            }
        }


        /// <summary>
        /// Three activity types listed for toggles shown with a visual effect.
        /// </summary>
        public List<OperationActivityType> ToggoleListWithVFX = new List<OperationActivityType>()
        {
             OperationActivityType.DailyGift,OperationActivityType.CumulativeRecharge ,OperationActivityType.GrowthFundActive,
        };

        /// <summary>
        /// Binds the four overloaded OnNetMessage handlers, subscribes to the level and attribute
        /// signals, and starts the validity timer; Uninitialize undoes each of these steps.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_BusinessInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BusinessPlayerInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RechargeSuccess>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BusinessSupperGift_Ack>(OnNetMessage)

                );

            Sig.property.slot_LevelUpTo += OnLevelUp;
            Game.Sig.property.slot_AttributeChange_int += CharacterAttributeChanged;
            // The timer callback refreshes isValid for each open type that has entries, comparing
            // the first entry's end time with the current game time.
            checkValidTimeID = TimerUtil.SetTimeOut(1f, () =>
            {
                // Stops if the manager has been destroyed or no business list has arrived yet.
                if (this == null) return;
                if (m_businessDic == null) return;
                List<OperationActivityInfo> activelist;
                OperationActivityInfo info;

                for (int i = 0; i < m_openActivity.Count; i++)
                {
                    if (m_businessDic.TryGetValue(m_openActivity[i], out activelist))
                    {
                        if (activelist == null|| activelist.Count==0)
                            continue;
                        info = activelist[0];
                        // Only activelist[0] is updated; other entries keep their isValid value.
                        info.isValid = info.business.m_endTime > GameTime.GetCurTime;
                    }
                }
            }, -1);
        }
        /// <summary>
        /// Unsubscribing here stops later level or attribute signals from reaching this instance.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
            Sig.property.slot_LevelUpTo -= OnLevelUp;
            Game.Sig.property.slot_AttributeChange_int -= CharacterAttributeChanged;
            TimerUtil.RemoveTimeOut(checkValidTimeID);
        }
        protected override void OnReset()
        {
            ClearData();
        }
        /// <summary>
        /// Clears the stored business, open and player data and the login flag; afterwards
        /// GetDataByType and GetPlayerInfoByType return null until the server sends data again.
        /// </summary>
        public void ClearData()
        {
            m_businessDic = null;
            m_openActivity.Clear();
            playerinfo.Clear();
            isLogin = false;
        }

        /// <summary>
        /// 请求活动信息
        /// </summary>
        public void RequestBusinessInfo(OperationActivityType activityType)
        {
            U2GS_RequestBusinessInfo msg = new U2GS_RequestBusinessInfo();
            // The type is sent as a byte, the same width as the m_activityType the handlers cast
            // back.
            msg.m_activityType = (byte)activityType;
            Networker.Instance.SendMessage(msg);
        }
        /// <summary>
        /// 请求领取
        /// </summary>
        public void RequestGetGift(uint id)
        {
            // Sends only the entry id; no local state changes here.
            U2GS_RequestGetGift msg = new U2GS_RequestGetGift();
            msg.m_id = id;
            Networker.Instance.SendMessage(msg);
        }





        /// <summary>
        /// Every message goes through Debug.LogError, whatever its severity.
        /// </summary>
        void MLog(string str)
        {
            Debug.LogError(str);
        }


        /// <summary>
        /// Fetches the platform pay list and pays for the first item whose id matches
        /// busi.m_platformItemID; nothing is paid if the list is null or nothing matches.
        /// </summary>
        public void RequstBuy(Business busi)
        {
            RechargeData.GetPayData(TRechargeType.all,new RechargeData.OnRecvPayList((type,data) =>
            {
                MLog("开始支付流程。。。。。。");
                if (data == null)
                    return;
                MLog("business item id" + busi.m_platformItemID);

                string idstr = "";
                string itemstr = "";

                for (int i = 0; i < data.Count; i++)
                {
                    MLog("平台f：" + data[i].item + "类型：" + data[i].m_type);

                    // Both ids are wrapped in slashes so that only whole slash-separated segments
                    // match. For example, item 12 matches m_platformItemID "12" or "5/12" but not
                    // "123".
                    idstr = "/" + data[i].item + "/";
                    itemstr = "/" + busi.m_platformItemID + "/";
                    if (itemstr.Contains(idstr))
                    {
                        MLog("拿到了：==================");
                        // Stops at the first match, so at most one payment starts per call.
                        RechargeData.Pay(data[i]);
                        break;
                    }
                }


            }));

        }



        #region 消息处理
        void OnNetMessage(GS2U_BusinessInfo msg)
        {
            if (msg == null) return;
            if (msg.m_lists == null) return;

            // Listeners get the raw list before SetData runs.
            if (OnBusinessInfoBack != null)
                OnBusinessInfoBack(msg.m_lists);

            SetData(msg.m_lists);

            // When isLogin is set and OnlinePromotion data exists, the flag is cleared before the
            // server setting is checked, so the cash panel is considered at most once until
            // isLogin is set again.
            if (isLogin  && GetDataByType(OperationActivityType.OnlinePromotion) != null)
            {
                isLogin = false;
                if (!GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673660u))
                    return;
                CashGiftPanel.OpenCashPanel(true);
            }

        }

        void OnNetMessage(GS2U_BusinessPlayerInfo msg)
        {
            // The info is stored first because the CRS_ helpers run by CheckRedState read it back
            // through GetPlayerInfoByType.
            SetPlayerInfo((OperationActivityType)msg.m_activityType,msg);
            if (OnPlayerBusinessInfoBack != null)
            {
                OnPlayerBusinessInfoBack((OperationActivityType)msg.m_activityType, msg);
            }
            CheckRedState((OperationActivityType)msg.m_activityType, msg);
        }

        void OnNetMessage(GS2U_RechargeSuccess msg)
        {
            if (OnActivitySuccessBack != null)
            {
                OnActivitySuccessBack((OperationActivityType)msg.m_activityType, msg);
            }
            // 领取成功;
            if (msg.m_items != null || msg.m_coins != null)
            {
                AwardPanel.Award award = null;
                ActivitySuccessItem item = null;
                List<AwardPanel.Award> awards = new List<AwardPanel.Award>();
                if (msg.m_items!=null)
                {
                    // sort as Config
                    msg.m_items.Sort(AwardPanel.SortAward);

                    for (int i = 0; i < msg.m_items.Count; i++)
                    {
                        item = msg.m_items[i];
                        award = new AwardPanel.Award(item.m_itemID, item.m_num);
                        awards.Add(award);
                    }
                }

                if (msg.m_coins!=null)
                {
                    for (int i=0;i< msg.m_coins.Count;i++)
                    {
                        CoinConsume coinConsume = msg.m_coins[i];
                        // Each coin type is mapped to an item id through ItemSet.GetWealthyItemId,
                        // and its value is cast to int.
                        award = new AwardPanel.Award(ItemSet.GetWealthyItemId((WealthType)coinConsume.m_coinType), (int)coinConsume.m_value);
                        awards.Add(award);
                    }
                }

                if (awards.Count > 0)
                {
                    // Only FirstRecharge passes true to AwardPanel.Open.
                    if (msg.m_activityType == (byte)OperationActivityType.FirstRecharge)
                    {
                        AwardPanel.Open(awards,true);
                    }
                    else
                    {
                        AwardPanel.Open(awards,false);
                    }
                }
            }
        }

        private void OnNetMessage(GS2U_BusinessSupperGift_Ack msg)
        {
            // Recomputes the DailyGift flag from the daily counter, then refreshes the combined
            // dot.
            ResetState(OperationActivityType.DailyGift, RedPointType.DailySuperGift,CRS_DailySuperGift());
            RedPointManager.Instance.MarkRedPointChange(RedPointType.OperationAction);
        }
        #endregion

        /// <summary>
        /// 接收活动信息
        /// </summary>
        void SetData(List<Business> lists)
        {
            // Merges the list into m_businessDic; stored entries missing from the message are
            // kept.
            if (m_businessDic == null)
                m_businessDic = new Dictionary<OperationActivityType, List<OperationActivityInfo>>();

            for (int i = 0; i < lists.Count; i++)
            {
                if (m_businessDic.ContainsKey((OperationActivityType)lists[i].m_activityType))
                {
                    var list = m_businessDic[(OperationActivityType)lists[i].m_activityType];
                    bool isHave = false;
                    for (int j = 0; j < list.Count; j++)
                    {
                        // An entry with the same m_id in the same type is replaced at its position
                        // with a fresh reward list; otherwise it is appended. Example: stored ids
                        // 1 and 2 plus a message with 2 and 3 give 1, the new 2, and 3.
                        if (list[j].business.m_id == lists[i].m_id)
                        {
                            m_businessDic[(OperationActivityType)lists[i].m_activityType][j] = new OperationActivityInfo(lists[i], FormatItemList(lists[i]));
                            isHave = true;
                            break;
                        }
                    }
                    if (!isHave)
                    {
                        m_businessDic[(OperationActivityType)lists[i].m_activityType].Add(new OperationActivityInfo(lists[i], FormatItemList(lists[i])));
                    }
                }
                else
                {
                    m_businessDic.Add((OperationActivityType)lists[i].m_activityType, new List<OperationActivityInfo>());
                    m_businessDic[(OperationActivityType)lists[i].m_activityType].Add(new OperationActivityInfo(lists[i], FormatItemList(lists[i])));
                }
                // An activity the server lists is open; the hub makes its tab from this list.
                AddOpenActivity((OperationActivityType)lists[i].m_activityType, true);
                if (lists[i].m_activityType == (byte)OperationActivityType.DailyGift)
                {
                    ResetState(OperationActivityType.DailyGift, RedPointType.DailySuperGift,CRS_DailySuperGift());
                }
            }
            // The combined dot is marked even when the list is empty.
            RedPointManager.Instance.MarkRedPointChange(RedPointType.OperationAction);
        }

        /// <summary>
        /// 格式化奖励数据
        /// </summary>
        List<Item> FormatItemList(Business info)
        {
            // Turns the ten item slots into a list, skipping slots whose id is 0 and keeping slot
            // order. For example, item1 5 ×2, item2 0 and item3 7 ×1 give [(5,2),(7,1)].
            List<Item> list = new List<Item>();
            if (info.m_item1 != 0)
                list.Add(GetItem(info.m_item1, info.m_num1));
            if (info.m_item2 != 0)
                list.Add(GetItem(info.m_item2, info.m_num2));
            if (info.m_item3 != 0)
                list.Add(GetItem(info.m_item3, info.m_num3));
            if (info.m_item4 != 0)
                list.Add(GetItem(info.m_item4, info.m_num4));
            if (info.m_item5 != 0)
                list.Add(GetItem(info.m_item5, info.m_num5));
            if (info.m_item6 != 0)
                list.Add(GetItem(info.m_item6, info.m_num6));
            if (info.m_item7 != 0)
                list.Add(GetItem(info.m_item7, info.m_num7));
            if (info.m_item8 != 0)
                list.Add(GetItem(info.m_item8, info.m_num8));
            if (info.m_item9 != 0)
                list.Add(GetItem(info.m_item9, info.m_num9));
            if (info.m_item10 != 0)
                list.Add(GetItem(info.m_item10, info.m_num10));
            return list;
        }

        Item GetItem(int itemId, int itemNum)
        {
            return new Item(itemId, itemNum);

        }

        /// <summary>
        /// While true, the next business list that includes OnlinePromotion may open the cash
        /// panel; ClearData and that handler set it to false.
        /// </summary>
        public bool isLogin = false;
    }
}
