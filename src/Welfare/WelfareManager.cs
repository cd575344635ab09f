/*
 * Tracks the player's welfare and reward entries and decides how each one is shown: hidden,
 * grayed, shown, or shown with a highlight effect. Initialize binds server messages to overloaded
 * OnNetMessage handlers and subscribes to attribute changes. Those handlers and the attribute
 * callback update the shared state (sign-in slots, operator activities, level rewards, seven-day
 * mission data, recharge totals). They then go through AddDailyInfo or ChangeDailyInfo, which
 * store a per-type check delegate in m_dailyInfo, re-evaluate it, re-sort the list and push the
 * result to any open welfare or main panel. The Can* methods are those delegates, and each maps
 * server flags, player properties and config tables to a WelfareShowType.
 */
using Common;
using Database;
using Locale;
using System;
using System.Collections.Generic;
using PelnoTra;
using Network;
using Network.Messages;
using Game;
using UnityEngine;
using Daily;

namespace Welfare
{
    public class WelfareManager : Singleton<WelfareManager>
    {
        const uint FriendsLotteryIsClose = 1673607u;
        const uint DailyRechargeIsClose = 1673609u;
        const uint ResUpdateRewardIsClose = 1673610u;
        const uint MonthCardIsClose = 1673612u;
        const uint PaySwitch = 1673617u;
        const uint GrowGiftIsClose = 1673630u;
        const uint VipBuyIsClose = 1673669u;
        const uint GloryPraiseIsClose = 1673674u;
        const ushort GrowGiftStateKey = 25014;

        /// <summary>
        /// Sign-in slots indexed directly by the server's sign type byte. This covers the EveryDay
        /// slot, the MobileBind slot and the Day1..Day7 range scanned by the seven-day helpers. A
        /// sign type of 9 or more would index past the array. The slots are nulled by
        /// ClearCheckInfos.
        /// </summary>
        public SignInInfo[] m_checkInInfo = new SignInInfo[9];
        /// <summary>
        /// One WelfareInfo per (type, param) pair, kept sorted by sortId ascending by
        /// SortAndUpdate. Each entry carries the delegate that recomputes its showType.
        /// </summary>
        public List<WelfareInfo> m_dailyInfo = new List<WelfareInfo>();
        public ulong LeavedExp;
        Dictionary<int, Cfgsigninaward> m_signinAwardModel = new Dictionary<int, Cfgsigninaward>();

        /// <summary>
        /// Operator exchange activities received from the server, in arrival order. Several entries
        /// may share an m_exchangeType, and all of them feed the single welfare entry whose param
        /// equals that type.
        /// </summary>
        public List<GS2U_OperateAct_Exchange> m_operatorActivity = new List<GS2U_OperateAct_Exchange>();

        /// <summary>
        /// Indexed by VIP type value in GetVipIconName. Slot 0 is empty and is never returned
        /// because lower types are rejected first.
        /// </summary>
        string[] vipIconName = new string[4] { "", "Crown_0", "Crown_1", "Crown_2" };

        NetMessageReg m_msgReg;

        /// <summary>
        /// Creates or replaces the welfare entry for a (type, param) pair, so calling it twice for
        /// the same pair keeps one entry. The replacement carries the new check delegate, so the
        /// latest caller decides how that entry is evaluated. It then re-sorts the list and
        /// refreshes the panels. It returns the stored entry, or null when nothing was stored.
        /// </summary>
        public WelfareInfo AddDailyInfo(WelfareType type, CheckIsValid check, int param = 0)
        {
            // RechargeDay entries are never created or replaced through this method; the call
            // returns null before any lookup.
            if (type == WelfareType.RechargeDay)
            {
                return null;
            }
            // A null delegate is rejected so that later ChangeDailyInfo calls can invoke ckeckDel
            // without a null check.
            if (check == null)
            {
                return null;
            }
            WelfareInfo addolInfo = null;
            for (int i = 0; i < m_dailyInfo.Count; i++)
            {
                if (m_dailyInfo[i].type == type && m_dailyInfo[i].param == param)
                {
                    // A fresh WelfareInfo replaces the old object in place rather than being
                    // mutated. A reference a caller held to the previous entry no longer reflects
                    // the list.
                    m_dailyInfo[i] = new WelfareInfo(type, check, param);
                    addolInfo = m_dailyInfo[i];
                    break;
                }
            }
            if (addolInfo == null)
            {
                addolInfo = new WelfareInfo(type, check, param);
                m_dailyInfo.Add(addolInfo);
            }
            SortAndUpdate(addolInfo);
            return addolInfo;
        }

        /// <summary>
        /// Re-runs the stored check delegate of the first entry matching (type, param) and stores
        /// the new showType. It does nothing when no such entry exists, for example before
        /// InitOtherInfo or the relevant server message has added it.
        /// </summary>
        public void ChangeDailyInfo(WelfareType type, int param = 0)
        {
            for (int i = 0; i < m_dailyInfo.Count; i++)
            {
                if (m_dailyInfo[i].type == type && m_dailyInfo[i].param == param)
                {
                    m_dailyInfo[i].showType = m_dailyInfo[i].ckeckDel(type, param);
                    // RechargeDay exits after updating showType, skipping the re-sort, panel
                    // refresh and red-point mark that every other type gets.
                    if (type == WelfareType.RechargeDay)
                    {
                        return;
                    }
                    SortAndUpdate(m_dailyInfo[i]);
                    RedPointManager.Instance.MarkRedPointChange(RedPointType.Welfare);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps m_dailyInfo ordered by ascending sortId, then lets an open NewWelfarePanel redraw
        /// the changed entry. It also recomputes the overall highlight flag for the activity area
        /// of the main panel. Both panel lookups pass false and the results are null-checked, so
        /// this is a no-op for UI that is not open.
        /// </summary>
        void SortAndUpdate(WelfareInfo info)
        {
            m_dailyInfo.Sort((WelfareInfo x, WelfareInfo y) => { return (x.sortId - y.sortId); });
            NewWelfarePanel panel = UIManager.Instance.FindUISceneByType<NewWelfarePanel>(false);
            if (panel != null)
            {
                panel.ChangeCheckState(info);
            }

            bool isOn = GetAllVfxState();
            MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            ActivityPanel ap = mainPanel == null ? null : mainPanel.m_activity;
            if (ap != null)
            {
                ap.SetWelfareState(isOn);
            }
        }

        /// <summary>
        /// Decides whether the welfare button should glow. It is false whenever the Welfare menu is
        /// inactive. Otherwise it is true if any visible entry both wants the effect and currently
        /// evaluates to ShowAndVfx, or if the GoddessRes or GloryPraise red point is on.
        /// </summary>
        public bool GetAllVfxState()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Welfare))
            {
                return false;
            }

            for (int i = 0; i < m_dailyInfo.Count; i++)
            {
                if (IsShowWelfare(m_dailyInfo[i]))
                {
                    if (m_dailyInfo[i].needVfx && m_dailyInfo[i].showType == WelfareShowType.ShowAndVfx)
                    {
                        return true;
                    }
                }

                // These red-point checks sit inside the loop, so with an empty m_dailyInfo they
                // are never consulted and the method returns false.
                if (Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.GoddessRes))
                {
                    return true;
                }

                if (Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.GloryPraise))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when stored meditation experience is at least half of the level's OffLineExpFreeAll
        /// cap. For example, 300 of 500 gives 0.6, which is true, and 200 of 500 gives 0.4, which
        /// is false. It also returns true when there is no active scene or local player.
        /// </summary>
        public bool IsLeaveExpHalfFull()
        {
            if (WorldState.activeScene == null || WorldState.activeScene.GetLocalPlayer() == null)
            {
                return true;
            }

            int Level = WorldState.activeScene.GetLocalPlayer().GetProp_Level();
            int dbLeaveExp = GameUtil.GetLocalPlayer().props.GetBaseProp<int>(RolebaseAttribute.PriProp_MeditationExp);
            int maxExp = CfgindexFunction.Get(Level).OffLineExpFreeAll;
            return ((float)dbLeaveExp / maxExp) >= 0.5f;
        }

        /// <summary>
        /// Looks up only the first entry of the given type regardless of param. For
        /// OperatorActivity, which has one entry per exchange type, only the earliest in sort order
        /// is tested.
        /// </summary>
        public bool IsWlfareOpen(WelfareType type)
        {
            WelfareInfo info = m_dailyInfo.Find((WelfareInfo o) => { return o.type == type; });
            return info != null && IsShowWelfare(info);
        }

        /// <summary>
        /// An entry is visible only when its menu open condition holds and its evaluated showType
        /// is not NoShow. SevenDay, LeavedExp and GoddessRefindRes add an extra live condition on
        /// top, recomputed on every call rather than cached in showType.
        /// </summary>
        bool IsShowWelfare(WelfareInfo info)
        {
            bool isShow = false;

            isShow = MainMenuPanel.IsMenuActive(info.openconditions, info.parameter) && (info.showType != WelfareShowType.NoShow);
            switch (info.type)
            {
                case WelfareType.SevenDay:
                    isShow &= NeedShowSevenDay();
                    break;
                case WelfareType.LeavedExp:
                    isShow &= IsLeaveExpHalfFull();
                    break;
                case WelfareType.GoddessRefindRes:
                    isShow &= TransformManager.Instance.RetrieveResAble();
                    break;
            }
            return isShow;
        }

        /// <summary>
        /// Every server message listed here routes to the matching OnNetMessage overload below. The
        /// attribute hook feeds AttributeChange. Uninitialize must undo both before the manager is
        /// torn down.
        /// </summary>
        public override void Initialize()
        {
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_SignIn>(OnNetMessage),
                NetMessageReg.Bind<EveryDaySignIn>(OnNetMessage),
                NetMessageReg.Bind<SevenDaySignIn>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BindPhoneResult>(OnNetMessage),
                NetMessageReg.Bind<BindPhoneAwardGet>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SyncServerTime>(OnNetMessage),
                NetMessageReg.Bind<GS2U_OperateAct_Exchange>(OnNetMessage),
                NetMessageReg.Bind<GS2U_WorldLevel>(OnNetMessage),
                NetMessageReg.Bind<PlayerLevelReward>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ReceivePlayerLevelRewardResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SevenMissionDataList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SevenMissionDataUpdate>(OnNetMessage),
                NetMessageReg.Bind<GS2U_LotteryForTowerBeginTimeEndTime>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MoneyTreeAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_EveryDayGetPower_Sync>(OnNetMessage)
                );
            Sig.property.slot_AttributeChange_int += AttributeChange;
        }
        public override void Uninitialize()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
            Sig.property.slot_AttributeChange_int -= AttributeChange;
            // Clears all per-player data too, so a later login starts from empty sign-in slots, no
            // entries and unloaded level-reward data.
            UninitializeData();
        }

        /// <summary>
        /// Adds the fixed set of welfare entries at login. The same call also runs on every
        /// GS2U_SignIn, where AddDailyInfo's replace-by-key behavior avoids duplicates.
        /// </summary>
        public void EnterToLoginInitData()
        {
            InitOtherInfo();
        }
        public void UninitializeData()
        {
            ClearCheckInfos();
            m_dailyInfo.Clear();
            // Resetting this flag lets the next AddDailyRecharge reinitialize recharge totals and
            // re-register the daily reset action.
            isInitRechargeDay = false;
            m_signinAwardModel.Clear();
            m_levelRewardList = null;
            m_levelRewardAll = null;
        }

        /// <summary>
        /// Returns the first stored activity with the given exchange ID, or null when none matches.
        /// </summary>
        public GS2U_OperateAct_Exchange GetOptActInfo(int id)
        {
            if (m_operatorActivity != null)
            {
                return m_operatorActivity.Find((GS2U_OperateAct_Exchange o) => { return o.m_exchangeID == id; });
            }
            return null;
        }

        /// <summary>
        /// Returns a new list of every stored activity whose exchange type matches. The list is
        /// empty rather than null when nothing matches.
        /// </summary>
        public List<GS2U_OperateAct_Exchange> GetOptActsInfo(int type)
        {
            List<GS2U_OperateAct_Exchange> acts = new List<GS2U_OperateAct_Exchange>();
            for (int i = 0; i < m_operatorActivity.Count; i++)
            {
                if (m_operatorActivity[i].m_exchangeType == type)
                {
                    acts.Add(m_operatorActivity[i]);
                }
            }
            return acts;
        }

        /// <summary>
        /// Drops every welfare entry tied to a known exchange type and clears the activity list
        /// before asking the server to resend them. Fresh GS2U_OperateAct_Exchange messages then
        /// rebuild both. The removal must run before the clear, because it reads each activity's
        /// m_exchangeType.
        /// </summary>
        public void RefreshOperatorAct()
        {
            for (int i = 0; i < m_operatorActivity.Count; i++)
            {
                m_dailyInfo.RemoveAll(o => o.type == WelfareType.OperatorActivity && o.param == m_operatorActivity[i].m_exchangeType);
            }
            m_operatorActivity.Clear();
            U2GS_OperateExchangeRefresh m = new U2GS_OperateExchangeRefresh();
            Network.Networker.Instance.SendMessage(m);
            // 天天登录发送协议
            U2GS_QuerySevenMissionData qsmd = new U2GS_QuerySevenMissionData();
            Network.Networker.Instance.SendMessage(qsmd);

            // 只获取次数 等级礼包
            List<byte> temp = WelfareManager.Instance.LevelRewardList;
            // A null list means PlayerLevelReward has never been received in this session, so it
            // is requested only once. After UninitializeData it becomes null again.
            if (temp == null)
            {
                PlayerLevelReward plr = new PlayerLevelReward();
                Network.Networker.Instance.SendMessage(plr);
            }
        }

        /// <summary>
        /// The name, content and title are passed through the server-string notice parser before
        /// storage, so later readers see the parsed text. Each message replaces the single entry
        /// for its exchange type. The entry's displayed name is therefore the title of the most
        /// recent message of that type.
        /// </summary>
        void OnNetMessage(GS2U_OperateAct_Exchange msg)
        {
            msg.m_name = Cfgserverstrings.ParseNotice(msg.m_name);
            msg.m_content = Cfgserverstrings.ParseNotice(msg.m_content);
            msg.m_title = Cfgserverstrings.ParseNotice(msg.m_title);

            m_operatorActivity.Add(msg);
            WelfareInfo which = AddDailyInfo(WelfareType.OperatorActivity, new CheckIsValid(CanOperatorActivity), msg.m_exchangeType);
            if (which != null)
            {
                which.name = msg.m_title;
            }
        }

        /// <summary>
        /// Handles the full sign-in snapshot. It first re-adds the fixed entries, then stores each
        /// slot by its sign type. It then adds the EveryDay and MobileBind entries only if their
        /// slots are present. Finally it schedules the daily switch of sign-in states back to
        /// signable.
        /// </summary>
        void OnNetMessage(GS2U_SignIn msg)
        {
            InitOtherInfo();
            if (msg != null && msg.m_info_list != null)
            {
                for (int i = 0; i < msg.m_info_list.Count; i++)
                {
                    m_checkInInfo[(int)msg.m_info_list[i].m_signType] = msg.m_info_list[i];
                }

                bool hasEveryDay = false;
                bool hasMobileBind = false;
                // The flags make each entry get added at most once per message, even if a sign
                // type appears several times in the list.
                for (int k = 0; k < msg.m_info_list.Count; k++)
                {
                    if (!hasEveryDay && msg.m_info_list[k].m_signType == (byte)CheckType.EveryDay)
                    {
                        hasEveryDay = true;
                        AddDailyInfo(WelfareType.EveryDay, new CheckIsValid(CanCheckEveryDay));
                    }
                    if (!hasMobileBind && msg.m_info_list[k].m_signType == (byte)CheckType.MobileBind)
                    {
                        hasMobileBind = true;
                        AddDailyInfo(WelfareType.MobileBind, new CheckIsValid(CanBindMobile));
                    }
                }
                // When run, this marks the daily slot as signable again and advances the first
                // unsigned seven-day slot to signable. A 0 from GetSevenDayCheckState means no
                // unsigned slot was found, so nothing is advanced.
                Action action = () =>
                {
                    ChangeCheckState((int)CheckType.EveryDay, CheckState.Check);
                    int index = GetSevenDayCheckState(CheckState.UnCheck);
                    if (index != 0)
                    {
                        ChangeCheckState(index, CheckState.Check);
                    }
                };
                // Registered with GameTime under ActionType.CheckIn, using the server time from
                // the message and the 4:00:00 mark.
                GameTime.AddFunc(ActionType.CheckIn, msg.m_time, action, "4:00:00");
            }

            //天天登录的任务奖励
            U2GS_QuerySevenMissionData qsmd = new U2GS_QuerySevenMissionData();
            Network.Networker.Instance.SendMessage(qsmd);
        }

        void OnNetMessage(EveryDaySignIn msg)
        {
            ChangeCheckState((int)CheckType.EveryDay, CheckState.Checked);
        }

        void OnNetMessage(SevenDaySignIn msg)
        {
            // m_dayCount is used directly as the slot index, so the server's day count must fall
            // in the Day1..Day7 index range of m_checkInInfo.
            ChangeCheckState(msg.m_dayCount, CheckState.Checked);

        }

        void InitOtherInfo()
        {
            AddFriendsLottery();
            AddMonthCard();
            AddResUpdateReward();
            AddDailyRecharge();
            AddGrowGift();
            AddDailyInfo(WelfareType.OnlineReward, new CheckIsValid(CanOnlineReward));
            AddDailyInfo(WelfareType.GoddessRefindRes, new CheckIsValid(CanRefindRes));
            AddDailyInfo(WelfareType.MoneyTree, new CheckIsValid(CanShowMoneyTreeTarget));
            AddDailyInfo(WelfareType.FoodsGet, new CheckIsValid(CanShowFoodsGets));
            AddDailyInfo(WelfareType.LevelReward, new CheckIsValid(CanLevelReward));
            AddVipCard();
            AddGloryPraise();
        }

        /// <summary>
        /// Returns ShowAndVfx when resources can be retrieved and ShowNoVfx otherwise; it never
        /// hides the entry.
        /// </summary>
        private WelfareShowType CanRefindRes(WelfareType type, int param = 0)
        {
            bool isOpen = TransformManager.Instance.RetrieveResAble();
            if (!isOpen)
            {
                return WelfareShowType.ShowNoVfx;
            }
            return WelfareShowType.ShowAndVfx;
        }

        /// <summary>
        /// Only changes a slot that exists and is in a different state. A repeated message
        /// therefore does not show the success prompt twice. Any index other than EveryDay is
        /// treated as a seven-day slot and refreshes the SevenDay entry.
        /// </summary>
        void ChangeCheckState(int index, CheckState state)
        {
            if (m_checkInInfo != null && m_checkInInfo[index] != null && m_checkInInfo[index].m_signState != (byte)state)
            {
                m_checkInInfo[index].m_signState = (byte)state;
                if (state == CheckState.Checked)
                {
                    SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.prompt_chickinSuccess), null, null);
                }
                if (index == (int)CheckType.EveryDay)
                {
                    ChangeDailyInfo(WelfareType.EveryDay);
                }
                else
                {
                    ChangeDailyInfo(WelfareType.SevenDay);
                }
            }
        }

        void ClearCheckInfos()
        {
            for (int i = 0; i < m_checkInInfo.Length; i++)
            {
                m_checkInInfo[i] = null;
            }
        }

        /// <summary>
        /// Returns the index of the first Day1..Day7 slot in the requested state, scanning from
        /// Day1, or 0 when none match.
        /// </summary>
        int GetSevenDayCheckState(CheckState state)
        {
            if (m_checkInInfo != null)
            {
                int i = (int)CheckType.Day1;
                for (int max = (int)CheckType.Day7; i <= max; i++)
                {
                    if (m_checkInInfo[i] != null && m_checkInInfo[i].m_signState == (byte)state)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// True as soon as any seven-day slot has been received, whatever its state.
        /// </summary>
        public bool NeedShowSevenDay()
        {
            if (m_checkInInfo != null)
            {
                int i = (int)CheckType.Day1;
                for (int max = (int)CheckType.Day7; i <= max; i++)
                {
                    if (m_checkInInfo[i] != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A static field, so its value is shared and survives UninitializeData.
        /// </summary>
        public static float lastGetTime = float.MinValue;

        public void AddFriendsLottery()
        {
            AddDailyInfo(WelfareType.FriedsLottery, new CheckIsValid(CanFriendsLottery));
        }

        public void AddGrowGift()
        {
            AddDailyInfo(WelfareType.GrowGift, new CheckIsValid(CanGetGrowGift));
        }
        public void AddMonthCard()
        {
            AddDailyInfo(WelfareType.MonthCard, new CheckIsValid(CanMonthCard));
        }

        public void AddResUpdateReward()
        {
            AddDailyInfo(WelfareType.ResUpdate, new CheckIsValid(CanResUpdateReward));
        }
        public void AddVipCard()
        {
            AddDailyInfo(WelfareType.VIPCard, new CheckIsValid(CanVipCard));
        }
        public void AddGloryPraise()
        {
            AddDailyInfo(WelfareType.GloryPraise, new CheckIsValid(CanGloryPraise));
        }

        /// <summary>
        /// Highlights when any received seven-day slot is still UnCheck; otherwise, including when
        /// no slots arrived, it grays the entry.
        /// </summary>
        WelfareShowType CanCheckSevenDay(WelfareType type, int param = 0)
        {
            if (m_checkInInfo != null)
            {
                int i = (int)CheckType.Day1;
                for (int max = (int)CheckType.Day7; i <= max; i++)
                {
                    if (m_checkInInfo[i] != null && m_checkInInfo[i].m_signState == (byte)CheckState.UnCheck)
                    {
                        return WelfareShowType.ShowAndVfx;
                    }
                }
            }
            return WelfareShowType.GrayShow;
        }

        /// <summary>
        /// The daily sign-in property is decoded by NewEveryDayPanel.GetSignState, which also
        /// returns the signed total. A normal sign highlights and a replenish sign shows plainly.
        /// Otherwise it looks for an unclaimed cumulative reward for the current month.
        /// </summary>
        WelfareShowType CanCheckEveryDay(WelfareType type, int param = 0)
        {
            WelfareShowType ret = WelfareShowType.GrayShow;
            RolePropertyComponent propert = LPersistentData.props;
            if (propert != null)
            {
                int backgas = propert.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignIn);
                int total = 0;
                int cnt = 0;
                NewEveryDayPanel.SignState state = NewEveryDayPanel.GetSignState(backgas, out total, out cnt);
                if (state == NewEveryDayPanel.SignState.CanSign)
                {
                    ret = WelfareShowType.ShowAndVfx;
                }
                else if (state == NewEveryDayPanel.SignState.ReplenishSign)
                {
                    ret = WelfareShowType.ShowNoVfx;
                }
                else
                {
                    int geted = propert.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignInReward);
                    List<Cfgmonthly_signinaward> monthCfg = Cfgmonthly_signinaward.GetByMonth(GameTime.GetCurDateTime.Month);
                    if (monthCfg != null)
                    {
                        for (int i = 0; i < monthCfg.Count; i++)
                        {
                            Cfgmonthly_signinaward model = monthCfg[i];
                            // Bit total-1 of the reward property marks a claimed cumulative
                            // reward. For example, a reward needing 7 signs checks bit 6 (mask
                            // 64). If the player has signed at least 7 times and bit 6 is 0, the
                            // entry is highlighted.
                            if (model != null && model.total > 0 && total >= model.total
                                && (((geted >> (model.total - 1)) & 0x01) == 0))
                            {
                                ret = WelfareShowType.ShowAndVfx; break;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Highlights while the bind slot is either Unbind or UnCheck. Once it reaches Checked, or
        /// if the slot was never received, the entry is grayed.
        /// </summary>
        WelfareShowType CanBindMobile(WelfareType type, int param = 0)
        {
            if (m_checkInInfo != null)
            {
                int intType = (int)CheckType.MobileBind;
                if (m_checkInInfo[intType] != null)
                {
                    if (m_checkInInfo[intType].m_signState == (byte)CheckState.Unbind 
                        || m_checkInInfo[intType].m_signState == (byte)CheckState.UnCheck)
                    {
                        return WelfareShowType.ShowAndVfx;
                    }
                }
            }
            return WelfareShowType.GrayShow;
        }

        /// <summary>
        /// The server flag read for FriendsLotteryIsClose must be true for the entry to appear.
        /// After that, the lucky coin count decides between highlight and gray.
        /// </summary>
        WelfareShowType CanFriendsLottery(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(FriendsLotteryIsClose);
            if (!isOpen)
            {
                return WelfareShowType.NoShow;
            }

            if (LuckyCoinLogic.Instance.luckyCoinNum > 0)
            {
                return WelfareShowType.ShowAndVfx;
            }
            return WelfareShowType.GrayShow;
        }

        /// <summary>
        /// The server value under GrowGiftStateKey packs two fields. The high 16 bits are a start
        /// flag and the low 16 bits are a received-gift bitmask. For example, 0x00010005 means
        /// started, with gifts 1 and 3 received. Before start the entry is always highlighted.
        /// After start, any gift whose lv is at or below the player's level and whose bit is clear
        /// highlights it; otherwise it is grayed.
        /// </summary>
        WelfareShowType CanGetGrowGift(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(GrowGiftIsClose);
            if (!isOpen)
            {
                return WelfareShowType.NoShow;
            }

            uint signState = 0;
            // The out value is pre-set to 0 and the return value is ignored, so a missing key is
            // read as not started.
            Singleton<GameSettingData>.Instance.TryGetServerDataFromDict(GrowGiftStateKey, out signState);

            ushort giftState = (ushort)(signState & 0xFFFF);
            bool isStart = ((signState >> 16) & 0xFFFF) != 0;

            if (!isStart)
            {
                return WelfareShowType.ShowAndVfx;
            }


            Cfgkoreangift[] growGifts = Cfgkoreangift.GetAll();
            RolePropertyComponent propert = LPersistentData.props;
            if (growGifts != null && propert != null)
            {
                int playerLv = propert.GetBaseProp<int>(RolebaseAttribute.Level);
                for (int i = 0; i < growGifts.Length; i++)
                {
                    Cfgkoreangift growGift = growGifts[i];
                    if (growGift.lv <= playerLv)
                    {
                        if (!IsGiftReceived(giftState, growGifts[i].id))
                        {
                            return WelfareShowType.ShowAndVfx;
                        }
                    }
                }
            }

            return WelfareShowType.GrayShow;
        }

        /// <summary>
        /// Gift id n maps to bit n-1, so ids start at 1. An id of 0 or below gives a negative index
        /// and counts as not received. Ids above 16 fall outside the ushort mask and also count as
        /// not received.
        /// </summary>
        bool IsGiftReceived(ushort giftState, int giftId)
        {
            int index = giftId - 1;
            return index >= 0 && ((giftState >> index) & 1) > 0;
        }

        /// <summary>
        /// Here the flag read for MonthCardIsClose hides the entry when true. Otherwise
        /// RechargeMonthCard.ShowVFX chooses between highlight and plain display.
        /// </summary>
        WelfareShowType CanMonthCard(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(MonthCardIsClose);
            if (isOpen)
            {
                return WelfareShowType.NoShow;
            }

            bool hasAble = RechargeMonthCard.ShowVFX();
            if (!hasAble)
            {
                return WelfareShowType.ShowNoVfx;
            }
            return WelfareShowType.ShowAndVfx;
        }

        /// <summary>
        /// Requires the server flag to be true. While any reward remains uncollected, the entry
        /// highlights only if one can be collected now; once all are collected it is grayed.
        /// </summary>
        WelfareShowType CanResUpdateReward(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(ResUpdateRewardIsClose);
            if (!isOpen)
            {
                return WelfareShowType.NoShow;
            }
            bool hasGet = ResUpdateReward.Getable();

            bool allGeted = ResUpdateReward.IsAllGeted();
            if (!allGeted)
            {
                return hasGet ? WelfareShowType.ShowAndVfx : WelfareShowType.ShowNoVfx;
            }

            return WelfareShowType.GrayShow;
        }

        /// <summary>
        /// Hidden when no mission list has arrived or the server day count exceeds 7. Any unclaimed
        /// mission whose progress has reached its max highlights the entry. When every mission is
        /// claimed, including an empty list since 0 &gt;= 0, it is grayed.
        /// </summary>
        WelfareShowType CanShowSevenDayTarget(WelfareType type, int param = 0)
        {
            if (m_GS2U_SevenMissionDataList == null || m_GS2U_SevenMissionDataList.m_days > 7)
            {
                return WelfareShowType.NoShow;
            }
            int alreadyGeted = 0;
            for (int i = 0; i < m_GS2U_SevenMissionDataList.m_lists.Count; i++)
            {
                if (!m_GS2U_SevenMissionDataList.m_lists[i].m_isFinish && m_GS2U_SevenMissionDataList.m_lists[i].m_number >= m_GS2U_SevenMissionDataList.m_lists[i].m_max)
                {
                    return WelfareShowType.ShowAndVfx;
                }
                if (m_GS2U_SevenMissionDataList.m_lists[i].m_isFinish)
                {
                    alreadyGeted++;
                }
            }

            //都完成
            if (alreadyGeted >= m_GS2U_SevenMissionDataList.m_lists.Count)
            {
                return WelfareShowType.GrayShow;
            }

            return WelfareShowType.ShowNoVfx;
        }

        /// <summary>
        /// A daily counter value of 0 or less highlights the entry; any positive value shows it
        /// plainly.
        /// </summary>
        WelfareShowType CanShowMoneyTreeTarget(WelfareType type, int param = 0)
        {
            int minValue = DailyManager.Instance.GetDailyCounter(TDailyCounter.LuckyDrawItemNum, 1);

            if (minValue <= 0)
                return WelfareShowType.ShowAndVfx;

            return WelfareShowType.ShowNoVfx;
        }

        /// <summary>
        /// IsCanGetsFoods returns false, so this currently always yields ShowNoVfx.
        /// </summary>
        WelfareShowType CanShowFoodsGets(WelfareType type, int param = 0)
        {
            if (!IsCanGetsFoods())
                return WelfareShowType.ShowNoVfx;

            return WelfareShowType.ShowAndVfx;
        }

        /// <summary>
        /// Evaluates only the latest single mission update, not the whole list. It is installed by
        /// the update handler in place of CanShowSevenDayTarget, so m_GS2U_SevenMissionDataUpdate
        /// is set before it runs.
        /// </summary>
        WelfareShowType CanUpdateSevenDayTarget(WelfareType type, int param = 0)
        {
            if (!m_GS2U_SevenMissionDataUpdate.m_isFinish && m_GS2U_SevenMissionDataUpdate.m_number >= m_GS2U_SevenMissionDataUpdate.m_max)
            {
                return WelfareShowType.ShowAndVfx;
            }
            return WelfareShowType.ShowNoVfx;
        }

        /// <summary>
        /// param is the exchange type. The entry is hidden when no stored activity has that type.
        /// It is highlighted when at least one activity of that type has the current time inside
        /// its inclusive start..end window, and shown plainly otherwise. For example, at time 150 a
        /// window of 100..150 counts as open.
        /// </summary>
        WelfareShowType CanOperatorActivity(WelfareType type, int param = 0)
        {
            bool isHave = false;
            bool isOpen = false;
            uint curTime = (uint)GameTime.GetCurTime;
            for (int i = 0; i < m_operatorActivity.Count; i++)
            {
                if (m_operatorActivity[i].m_exchangeType == param)
                {
                    isHave = true;
                    isOpen |= curTime >= m_operatorActivity[i].m_startTime && curTime <= m_operatorActivity[i].m_endTime;
                }
            }
            if (!isHave)
            {
                return WelfareShowType.NoShow;
            }
            if (!isOpen)
            {
                return WelfareShowType.ShowNoVfx;
            }
            return WelfareShowType.ShowAndVfx;
        }

        /// <summary>
        /// Each config reward id n is claimed when bit n-1 of the 64-bit reward property is set. An
        /// unclaimed reward whose time is strictly below the online time highlights the entry. If
        /// nothing is unclaimed, the entry is grayed. If the only unclaimed rewards are not yet
        /// due, it is shown plainly. Missing player properties leave online time 0 and the mask
        /// empty.
        /// </summary>
        WelfareShowType CanOnlineReward(WelfareType type, int param = 0)
        {
            int onlineTime = 0;
            ulong reward = 0;
            ulong one = 1;
            bool isAllGeted = true;
            if (LPersistentData.props != null)
            {
                onlineTime = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_OnLineTime);
                reward = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_OnLineReward);
            }
            Cfgonline_reward[] rewards = Cfgonline_reward.GetAll();
            for (int i = 0; rewards != null && i < rewards.Length; i++)
            {
                Cfgonline_reward model = rewards[i];
                if (model != null && ((reward & (one << (rewards[i].id - 1))) == 0))
                {
                    isAllGeted = false;
                    if (model.time < onlineTime)
                    {
                        return WelfareShowType.ShowAndVfx;
                    }
                }
            }
            if (isAllGeted)
            {
                return WelfareShowType.GrayShow;
            }
            return WelfareShowType.ShowNoVfx;
        }

        /// <summary>
        /// The flag read for VipBuyIsClose shows the entry, without effect, when true and hides it
        /// when false. The entry never highlights.
        /// </summary>
        WelfareShowType CanVipCard(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(VipBuyIsClose);
            if (isOpen)
            {
                return WelfareShowType.ShowNoVfx;
            }
            return WelfareShowType.NoShow;
        }

        /// <summary>
        /// Requires the server flag to be true, then highlights when
        /// OperationActivityManager.CRS_GloryPraise reports true.
        /// </summary>
        WelfareShowType CanGloryPraise(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(GloryPraiseIsClose);
            if (!isOpen)
            {
                return WelfareShowType.NoShow;
            }
            if (OperationActivity.OperationActivityManager.CRS_GloryPraise())
            {
                return WelfareShowType.ShowAndVfx;
            }
            return WelfareShowType.ShowNoVfx;
        }

        void OnNetMessage(GS2U_SyncServerTime msg)
        {
            if (msg != null)
            {
                // Overwrites the game clock with server time. Every time-based check above reads
                // GameTime, so they follow this sync.
                GameTime.SetCurTime = msg.m_time;
            }
        }

        /// <summary>
        /// Caches the first config award of a type whose signtype equals that type. On a miss with
        /// no match it returns null without caching, so the config lookup repeats on every such
        /// call.
        /// </summary>
        public Cfgsigninaward GetSigninAwardModel(int type)
        {
            Cfgsigninaward ret = null;
            if (!m_signinAwardModel.TryGetValue(type, out ret))
            {
                List<Cfgsigninaward> awards = Cfgsigninaward.GetByType(type);
                if (awards != null)
                {
                    for (int i = 0; i < awards.Count; i++)
                    {
                        if (awards[i] != null && awards[i].signtype == type)
                        {
                            m_signinAwardModel[type] = awards[i];
                            return awards[i];
                        }
                    }
                }
            }
            return ret;
        }

        void OnNetMessage(GS2U_BindPhoneResult msg)
        {
            ChangeMobileBindState(CheckType.MobileBind, CheckState.Check);
        }
        void OnNetMessage(BindPhoneAwardGet msg)
        {
            ChangeMobileBindState(CheckType.MobileBind, CheckState.Checked);
        }

        /// <summary>
        /// Unlike ChangeCheckState, this writes the state unconditionally and shows no prompt, then
        /// re-evaluates the MobileBind entry. Nothing happens if the slot was never received.
        /// </summary>
        void ChangeMobileBindState(CheckType type, CheckState state)
        {
            int index = (int)type;
            if (m_checkInInfo != null)
            {
                SignInInfo info = m_checkInInfo[index];
                if (info != null)
                {
                    info.m_signState = (byte)state;
                    ChangeDailyInfo(WelfareType.MobileBind);
                }
            }
        }

        /// <summary>
        /// Highlights when the player's stored meditation experience is positive; otherwise, or
        /// with no player properties, it shows plainly.
        /// </summary>
        WelfareShowType ChangeLeavedExp(WelfareType type, int param = 0)
        {
            if (LPersistentData.props != null)
            {
                if (LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_MeditationExp) > 0)
                {
                    return WelfareShowType.ShowAndVfx;
                }
                return WelfareShowType.ShowNoVfx;
            }
            return WelfareShowType.ShowNoVfx;
        }

        bool isInitRechargeDay = false;
        public uint rechargeMoney = 0;
        public uint getReward = 0;
        public DayOfWeek dailyDay;
        public bool IsCanGetsFoods()
        {
            return false;
        }
        /// <summary>
        /// Runs its body once per session, guarded by isInitRechargeDay. It resets the totals and
        /// records today's weekday, shifted back 4 hours so that times before 4:00 count as the
        /// previous day. It then registers ChangeRechargeDaily(0) with GameTime against the 4:00:00
        /// mark.
        /// </summary>
        void AddDailyRecharge()
        {
            if (!isInitRechargeDay)
            {
                isInitRechargeDay = true;
                getReward = 0;
                rechargeMoney = 0;
                dailyDay = GameTime.GetCurDateTime.AddHours(-4).DayOfWeek;
                AddDailyInfo(WelfareType.RechargeDay, new CheckIsValid(CheRechargeDay));
                Action action = () =>
                {
                    ChangeRechargeDaily(0);
                };
                GameTime.AddFunc(ActionType.Recharge, GameTime.GetCurTime, action, "4:00:00");
            }
        }

        /// <summary>
        /// The flag read for DailyRechargeIsClose hides the entry when true. Otherwise a tier for
        /// today's weekday highlights the entry if the recharge total reaches its diamond amount
        /// and getReward is still below its id. For example, money 20 against tiers (id 1, 10) and
        /// (id 2, 30), with getReward 0, highlights because tier 1 is reached and unclaimed.
        /// </summary>
        WelfareShowType CheRechargeDay(WelfareType type, int param = 0)
        {
            bool isOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(DailyRechargeIsClose);
            if (isOpen)
            {
                return WelfareShowType.NoShow;
            }
            List<CfgDailyrecharge> daily = CfgDailyrecharge.GetDailyItemByGay(dailyDay);
            if (daily != null)
            {
                for (int i = 0; i < daily.Count; i++)
                {
                    if (rechargeMoney >= daily[i].diamond)
                    {
                        if (getReward < daily[i].id)
                            return WelfareShowType.ShowAndVfx;
                    }
                }
            }

            return WelfareShowType.ShowNoVfx;
        }

        /// <summary>
        /// value packs the recharge total above the low 8 bits and the claimed reward id in the low
        /// byte. For example, 0x1403 gives rechargeMoney 20 and getReward 3. If the 4-hour-shifted
        /// weekday differs from the stored one, value is ignored and both totals reset to 0 for the
        /// new day.
        /// </summary>
        public void ChangeRechargeDaily(uint value)
        {
            // Ensures the recharge state and daily reset action exist before this runs, even if
            // the first call comes from outside login.
            AddDailyRecharge();
            DayOfWeek widgetDay = GameTime.GetCurDateTime.AddHours(-4).DayOfWeek;
            if (widgetDay != dailyDay)
            {
                rechargeMoney = 0;
                getReward = 0;
                dailyDay = widgetDay;
            }
            else
            {
                rechargeMoney = value >> 8;
                getReward = value & 0xFF;

            }
            ChangeDailyInfo(WelfareType.RechargeDay);
            RechargeActivityPanel rchp = UIManager.Instance.FindUISceneByType<RechargeActivityPanel>(false);
            if (rchp != null)
            {
                rchp.RechargeDailyChange(widgetDay, rechargeMoney, getReward);
            }
        }

        void OnNetMessage(GS2U_WorldLevel msg)
        {
            if (msg != null)
            {
                // Stores the world level globally first so the main panel's world experience
                // refresh reads the new value.
                PelnoTra.LPersistentData.worldLevel = msg.m_worldLevel;
                MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
                if (mainPanel != null && mainPanel.m_roleAttribute != null)
                {
                    mainPanel.m_roleAttribute.UpdateWorldExp();
                }
            }
        }
        /// <summary>
        /// Claimed level-reward levels from the server. It stays null until the first
        /// PlayerLevelReward arrives, and RefreshOperatorAct relies on that null.
        /// </summary>
        List<byte> m_levelRewardList;
        Cfglevel_reward[] m_levelRewardAll;
        public List<byte> LevelRewardList
        {
            get { return m_levelRewardList; }
        }

        /// <summary>
        /// Replaces the claimed list wholesale with the server's list, then notifies listeners and
        /// re-evaluates the LevelReward entry.
        /// </summary>
        void OnNetMessage(PlayerLevelReward msg)
        {
            m_levelRewardList = msg.m_receiveRewardLevel;

            Sig.player.emit_LevelReward(m_levelRewardList);
            ChangeDailyInfo(WelfareType.LevelReward);
        }
        /// <summary>
        /// Appends a newly claimed level unless it is already present, so duplicate results neither
        /// grow the list nor re-emit the signal. It also creates the list when this result arrives
        /// before the full snapshot.
        /// </summary>
        void OnNetMessage(GS2U_ReceivePlayerLevelRewardResult msg)
        {
            for (int i = 0; m_levelRewardList != null && i < m_levelRewardList.Count; i++)
            {
                if (m_levelRewardList[i] == msg.m_level)
                {
                    return;
                }
            }
            if (m_levelRewardList == null)
            {
                m_levelRewardList = new List<byte>();
            }
            m_levelRewardList.Add(msg.m_level);

            Sig.player.emit_LevelReward(m_levelRewardList);
            ChangeDailyInfo(WelfareType.LevelReward);

        }
        /// <summary>
        /// A full mission list re-installs CanShowSevenDayTarget as the entry's check. This
        /// replaces any single-update check set by the handler below.
        /// </summary>
        void OnNetMessage(GS2U_SevenMissionDataList msg)
        {
            if (msg == null || msg.m_lists == null)
            {
                return;
            }
            else
            {
                m_GS2U_SevenMissionDataList = msg;
                AddDailyInfo(WelfareType.SevendayTarget, new CheckIsValid(CanShowSevenDayTarget));
            }
        }
        void OnNetMessage(GS2U_SevenMissionDataUpdate msg)
        {
            if (msg == null)
            {
                return;
            }
            else
            {
                // An update replaces the entry's check with CanUpdateSevenDayTarget, so until the
                // next full list the entry reflects only this one mission.
                m_GS2U_SevenMissionDataUpdate = msg;
                AddDailyInfo(WelfareType.SevendayTarget, new CheckIsValid(CanUpdateSevenDayTarget));
            }
        }

        void OnNetMessage(GS2U_LotteryForTowerBeginTimeEndTime msg)
        {
            if (msg != null)
            {
                m_LotteryBeginTimeEndTime = msg;

                // The message's begin and end values are added to the current game time, turning
                // them into absolute times that CalculationLotteryTime compares against later.
                m_beginTime = m_LotteryBeginTimeEndTime.m_beginTime + GameTime.GetCurTime;
                m_endTime = m_LotteryBeginTimeEndTime.m_endTime + GameTime.GetCurTime;
            }
        }

        public ulong m_beginTime;
        public ulong m_endTime;
        public bool isActivityStart = false;

        /// <summary>
        /// 翻牌结果
        /// </summary>
        /// <param name="msg"></param>
        void OnNetMessage(GS2U_MoneyTreeAck msg)
        {
            // Both the old and new welfare panels receive the result if open; the MoneyTree entry
            // is then re-evaluated regardless.
            WelfarePanel panel = UIManager.Instance.FindUISceneByType<WelfarePanel>(false);
            NewWelfarePanel newPanel = UIManager.Instance.FindUISceneByType<NewWelfarePanel>(false);
            if (panel != null)
            {
                panel.MoneyTreeCheckState(msg);
            }
            if (newPanel != null)
            {
                newPanel.MoneyTreeCheckState(msg);
            }
            ChangeDailyInfo(WelfareType.MoneyTree);
        }

        /// <summary>
        /// 领取结果
        /// </summary>
        /// <param name="msg"></param>
        void OnNetMessage(GS2U_EveryDayGetPower_Sync msg)
        {
            // The FoodsGets red point is marked only while the panel is open.
            NewWelfarePanel panel = UIManager.Instance.FindUISceneByType<NewWelfarePanel>(false);
            if (panel != null)
            {
                panel.FoodGetsCheckState(msg.m_isGetSuc);

                RedPointManager.Instance.MarkRedPointChange(RedPointType.FoodsGets);
            }
        }

        /// <summary>
        /// Meant to be polled. It resets the activity UI only when the state flips. Outside the
        /// window an active state is turned off. Strictly inside the window an inactive state is
        /// turned on. At exactly the begin time neither branch fires, so the state waits a tick.
        /// For example, with begin 100 and end 200, at time 100 there is no change and at 101 it
        /// turns on.
        /// </summary>
        public void CalculationLotteryTime()
        {
            if (m_endTime < GameTime.GetCurTime || m_beginTime > GameTime.GetCurTime)
            {
                if (isActivityStart)
                {
                    isActivityStart = false;
                    ActivityPanel.ResetUI();
                }
            }
            else if (m_beginTime < GameTime.GetCurTime && m_endTime > GameTime.GetCurTime && !isActivityStart)
            {
                isActivityStart = true;
                ActivityPanel.ResetUI();
            }
        }

        public GS2U_SevenMissionDataList m_GS2U_SevenMissionDataList;
        public GS2U_SevenMissionDataUpdate m_GS2U_SevenMissionDataUpdate;
        public GS2U_LotteryForTowerBeginTimeEndTime m_LotteryBeginTimeEndTime;

        #region 天赋等级礼包
        /// <summary>
        /// 等级礼包
        /// </summary>
        /// <param name="type"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        WelfareShowType CanLevelReward(WelfareType type, int param = 0)
        {
            if (m_levelRewardAll == null)
            {
                m_levelRewardAll = Cfglevel_reward.GetAll();
            }
            int lv = 0;
            if (LPersistentData.props != null)
            {
                lv = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            for (int i = 0; m_levelRewardAll != null && i < m_levelRewardAll.Length; i++)
            {
                int index = m_levelRewardAll[i].id;
                if (lv >= index)
                {
                    bool received = false;
                    for (int j = 0; m_levelRewardList != null && j < m_levelRewardList.Count; j++)
                    {
                        if (m_levelRewardList[j] == index)
                        {
                            received = true;
                            break;
                        }
                    }
                    if (!received)
                    {
                        return WelfareShowType.ShowAndVfx;
                    }
                }
            }
            return WelfareShowType.GrayShow;
        }
        #endregion

        /// <summary>
        /// Linear search of the VIP effect config by effect_id; returns null when absent.
        /// </summary>
        public Cfgvip_card_effect GetVipCardEffect(int effectId)
        {
            Cfgvip_card_effect[] effects = Cfgvip_card_effect.GetAll();
            for (int i = 0; i < effects.Length; i++)
            {
                if (effects[i].effect_id == effectId)
                {
                    return effects[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the effect to its VIP card type, giving 0 when the effect is unknown. That 0 then
        /// fails the range check in CheckVipOpen.
        /// </summary>
        public bool CheckVipOpenByEffect(int effectID)
        {
            int vipType = GetVipLevelByEffectId(effectID);
            int leftDay = 0;
            return CheckVipOpen(vipType, out leftDay);
        }

        /// <summary>
        /// The VIP property for each tier holds an expiry server time. The tier is active when that
        /// time is after the current server time. leftDay counts whole days remaining, rounded
        /// down, and stays 0 whenever false is returned. For example, 200000 seconds left gives 2
        /// days.
        /// </summary>
        public bool CheckVipOpen(int type, out int leftDay)
        {
            leftDay = 0;
            if (type < (int)VIPType.Bronze || type > (int)VIPType.Gold)
            {
                return false;
            }
            RolebaseAttribute at = RolebaseAttribute.PubProp_Start;
            switch (type)
            {
                case (int)VIPType.Bronze:
                    at = RolebaseAttribute.PriProp_Vip1;
                    break;
                case (int)VIPType.Silver:
                    at = RolebaseAttribute.PriProp_Vip2;
                    break;
                case (int)VIPType.Gold:
                    at = RolebaseAttribute.PriProp_Vip3;
                    break;
            }
            long serverTime = (long)PelnoTra.LPersistentData.props.GetBaseProp<ulong>(at);
            if (serverTime > 0)
            {
                long nowTime = (long)GameTime.GetCurServeTime;
                long leftTime = serverTime - nowTime;
                if (leftTime <= 0)
                    return false;
                leftDay = Mathf.FloorToInt((float)(leftTime / (24 * 60 * 60)));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for types outside Bronze..Gold; otherwise the type value is used directly
        /// as the index into the four-entry array.
        /// </summary>
        public string GetVipIconName(int type)
        {
            if (type < (int)VIPType.Bronze || type > (int)VIPType.Gold)
            {
                return null;
            }
            return vipIconName[type];
        }

        /// <summary>
        /// Follows effect to card id to the card's type in the economy config, returning 0 when the
        /// effect is not found.
        /// </summary>
        public int GetVipLevelByEffectId(int effectId)
        {
            Cfgvip_card_effect cardEffect = GetVipCardEffect(effectId);
            if (cardEffect != null)
            {
                return Cfgvip_card_eco.Get(cardEffect.vip_card_id).type;
            }
            return 0;
        }

        /// <summary>
        /// The panel opens on the VIP card tab only when both server flags are true and the Welfare
        /// menu is active. Every other case shows the prompt instead.
        /// </summary>
        public void OpenVipCardPanel()
        {
            bool isBuyOpen = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(VipBuyIsClose);
            bool isPaySwitch = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(PaySwitch);
            if (isBuyOpen && isPaySwitch)
            {
                if (MainMenuPanel.IsMenuActive(TMenuType.Welfare))
                {
                    NewWelfarePanel.Open(WelfareType.VIPCard);
                    return;
                }
            }
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.vip_go_to_tips), null, null);
        }

        /// <summary>
        /// Only local-player changes matter. Level changes re-evaluate the grow gift entry, either
        /// sign-in property updates the daily sign-in entry, and meditation experience updates the
        /// leaved-experience entry. ChangeDailyInfo ignores types that have no entry.
        /// </summary>
        void AttributeChange(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (owner != null && owner.IsLocalPlayer())
            {
                switch (type)
                {
                    case RolebaseAttribute.Level:
                        ChangeDailyInfo(WelfareType.GrowGift);
                        break;
                    case RolebaseAttribute.PriProp_DailySignIn:
                    case RolebaseAttribute.PriProp_DailySignInReward:
                        ChangeDailyInfo(WelfareType.EveryDay);
                        break;
                    case RolebaseAttribute.PriProp_MeditationExp:
                        ChangeDailyInfo(WelfareType.LeavedExp);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
