/*
 * Tracks the client-side state of two reward schedules: a seven-day goal list and a thirty-day
 * login gift ladder. It also decides whether either schedule has a claimable reward, so the red
 * point can be shown. Initialize registers the server message handlers and loads both config
 * tables. After that, state sync messages fill in claim progress, condition progress and start
 * times, and acknowledgement messages record a claim, refresh any open panel and queue the reward
 * display. The check methods combine this cached state with live player, pet and equipment data,
 * so their answers depend on Initialize and the matching sync messages having run first.
 * BackToLoginClearData resets the cached state, while UnInitialize disposes the handler
 * registration and drops the level-up subscription and the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

public class ThirtyDaysLandingManager : Singleton<ThirtyDaysLandingManager>
{
    /// <summary>
    /// Created once in Initialize and disposed in UnInitialize; null means no handlers are
    /// currently registered.
    /// </summary>
    protected NetMessageReg m_msgReg;
    /// <summary>
    /// Signature of the callback run at the end of each seven-day state sync.
    /// </summary>
    public delegate void DelegateMethod();
    /// <summary>
    /// Seven-day goal ids already claimed: replaced wholesale by the state sync and appended to by
    /// each reward acknowledgement.
    /// </summary>
    public List<ushort> m_alreadyReward = new List<ushort>();
    /// <summary>
    /// Seven-day progress entries, each holding a condition type and its argument list; null until
    /// the first sync, and while null CheckSevenTagertRedPiont returns false.
    /// </summary>
    public List<SevenDayAimUpdate> m_conditions;
    /// <summary>
    /// Seven-day start time, in the same units as GameTime.GetCurTime; the current day is derived
    /// from it in the state sync handler.
    /// </summary>
    public uint m_timeBegin;
    /// <summary>
    /// Thirty-day start time taken from the thirty-day state sync and reset to 0 by
    /// BackToLoginClearData.
    /// </summary>
    public uint m_ThisrtyDaytimeBegin;

    /// <summary>
    /// Both config tables are filled by Initialize; the check methods iterate them, so they need
    /// Initialize to have run first.
    /// </summary>
    public Database.Cfgseven_day_aim[] m_sevenlist;
    public Database.Cfgthirty_day_login_gift[] m_thirty_day_list;
    /// <summary>
    /// One-based day of the seven-day event, computed as elapsed seconds divided by 86400, plus 1;
    /// goals whose day is later than this are skipped.
    /// </summary>
    private int m_curDay;
    /// <summary>
    /// Login day count, refreshed from server setting data each time Reward_checkId runs.
    /// </summary>
    private uint m_loginDays;
    /// <summary>
    /// Player level, cached from persistent props by Reward_checkId just before CheckIsCanGetReward
    /// compares against it.
    /// </summary>
    private int m_Level;
    /// <summary>
    /// Id of the last claimed thirty-day gift. A claimable gift must have exactly this id plus one;
    /// 99 is the reset value, and Reward_checkId also turns 0 into 99.
    /// </summary>
    public ushort m_ThisrtyDayalreadyReward = 99;
    /// <summary>
    /// Invoked after each seven-day state sync has stored its values; cleared by UnInitialize.
    /// </summary>
    public DelegateMethod m_SevenDayLoginCallback;

    /// <summary>
    /// Can run more than once: the registration is built only when absent, the tables are reloaded
    /// each time, and the level-up handler is removed before being added so it is subscribed at
    /// most once.
    /// </summary>
    public override void Initialize()
    {
        if (m_msgReg == null)
        {
            // Each Bind routes one server message type to the OnNetMessage overload whose
            // parameter has that type.
            m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
            {
                NetMessageReg.Bind<GS2U_SevenDayAimUpdate_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SevenDayAimState_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SevenDayAimReward_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ThirtyDayLoginGiftState_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ThirtyDayLoginGift_Ack>(OnNetMessage),
            });
        }
        m_sevenlist = Database.Cfgseven_day_aim.GetAll();
        m_thirty_day_list = Database.Cfgthirty_day_login_gift.GetAll();
        // Removing first means a repeated Initialize does not leave OnLevelUp subscribed twice.
        Game.Sig.property.slot_LevelUpTo -= new Game.SigDef.LevelUpTo(OnLevelUp);
        Game.Sig.property.slot_LevelUpTo += new Game.SigDef.LevelUpTo(OnLevelUp);
        return;
    }

    /// <summary>
    /// Type 1 thirty-day gifts depend on level, so any level-up marks the thirty-day red point for
    /// re-evaluation.
    /// </summary>
    void OnLevelUp(int level)
    {
        RedPointManager.Instance.MarkRedPointChange(RedPointType.ThirtyDayTarget);
        return;
    }

    /// <summary>
    /// Stops at the first gift that passes CheckIsCanGetReward; only an entry whose id follows the
    /// last claimed id can pass.
    /// </summary>
    public bool CheckThirtyDayRedPiontHandler()
    {
        for (int i = 0; i < m_thirty_day_list.Length; i++)
        {
            bool ret = CheckIsCanGetReward(m_thirty_day_list[i]);
            if (ret)
                return true;
        }

        return false;
    }

    /// <summary>
    /// A gift is claimable when it is next in sequence and its threshold is met: type 1 compares
    /// level with value, other types compare login days. For example, a type 2 gift with value 5
    /// fails with 4 login days.
    /// </summary>
    public bool CheckIsCanGetReward(Database.Cfgthirty_day_login_gift lg)
    {
        // Reward_checkId refreshes m_Level and m_loginDays as a side effect, so it must run before
        // the comparisons below read them.
        bool ret = Reward_checkId(lg.id);
        if (ret)
        {
            if (lg.type == 1)
                return m_Level >= lg.value;
            else
                return m_loginDays >= lg.value;
        }

        return false;
    }

    /// <summary>
    /// Accepts only the id immediately after the last claimed one. For example, with 3 claimed, ids
    /// 1 to 3 and 5 onward return false and id 4 returns true.
    /// </summary>
    bool Reward_checkId(int id)
    {
        uint seconds = 0;
        // The login day count is read from server setting data through this key.
        Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)25021, out seconds);
        m_loginDays = seconds;
        // Without persistent props the level cannot be read, so no gift counts as claimable.
        if (PelnoTra.LPersistentData.props == null)
            return false;
        m_Level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        // A stored 0 is treated as 99 from here on. With 99, every id up to 99 is rejected and
        // only id 100 is accepted.
        if (m_ThisrtyDayalreadyReward == 0)
            m_ThisrtyDayalreadyReward = 99;
        if (id <= m_ThisrtyDayalreadyReward)
            return false;
        if (m_ThisrtyDayalreadyReward + 1 == id)
            return true;

        return false;
    }

    /// <summary>
    /// Chooses the gift config for the entry button: the first table entry when the claimed id is
    /// 0, otherwise the entry after the last claimed id, or null when the table has no such id.
    /// </summary>
    public Database.Cfgthirty_day_login_gift GetThirtyDayBtnIcon()
    {
        if (m_ThisrtyDayalreadyReward == 0)
            return m_thirty_day_list[0];

        Database.Cfgthirty_day_login_gift cfg = Database.Cfgthirty_day_login_gift.Get(m_ThisrtyDayalreadyReward + 1);

        if (cfg != null)
            return cfg;

        return null;
    }

    /// <summary>
    /// Claim acknowledgement: stores the claimed id as the new progress, refreshes the open panel,
    /// red point and activity UI, then builds the display list of rewards.
    /// </summary>
    void OnNetMessage(GS2U_ThirtyDayLoginGift_Ack msg)
    {
        m_ThisrtyDayalreadyReward = msg.m_id;
        ThirtyDaysLandingPanel m_Panel = Common.UIManager.Instance.FindUISceneByType<ThirtyDaysLandingPanel>();
        if (m_Panel != null)
        {
            m_Panel.CheckTabBtnRedPoint();
        }
        RedPointManager.Instance.MarkRedPointChange(RedPointType.ThirtyDayTarget);
        ActivityPanel.ResetUI();
        // Each reward row is a pair whose meaning depends on rewardstype; an unknown id skips the
        // whole display.
        Database.Cfgthirty_day_login_gift cfg = Database.Cfgthirty_day_login_gift.Get(msg.m_id);
        if (cfg != null)
        {
            List<Goods.ShowItemInfo> infolist = new List<Goods.ShowItemInfo>();
            Goods.ShowItemInfo info = null;
 
            int i = 0;
			// Career and sex are read once to filter rows; unlike Reward_checkId, this path
			// expects persistent props to be present.
			int percer = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
			int sex = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);

            // Rows here are career then equipment id. Only rows matching the player's career are
            // shown, each with count 1 and quality taken from the equipment config. Rows whose
            // equipment config is missing are left out.
            if (cfg.rewardstype == 1)//职业
            {
				for (i = 0; i < cfg.rewards.Length; i++)
				{
					if (cfg.rewards[i][0] == percer)
					{
						Database.Cfgequipment equipment = Database.Cfgequipment.Get(cfg.rewards[i][1]);
						if (equipment != null)
						{
							info = new Goods.ShowItemInfo();
							info.id = (uint)cfg.rewards[i][1];
							info.num = 1;
							info.quality = (byte)equipment.QualityType;
							infolist.Add(info);

							SpicalShowPanel.Show(equipment);
						}
					}
				}
            }
            else if (cfg.rewardstype == 2)//性别
            {
				// Rows here are sex then fashion id. Every matching row is added with quality 0,
				// but the special display runs only when the fashion config exists.
				for (i = 0; i < cfg.rewards.Length; i++)
				{
					if (cfg.rewards[i][0] == sex)
					{
						info = new Goods.ShowItemInfo();
						info.id = (uint)cfg.rewards[i][1];
						info.num = 1;
						info.quality = 0;
						infolist.Add(info);
						Database.Cfgfashion item = Database.Cfgfashion.Get(cfg.rewards[i][1]);
						if (item != null)
						{
							SpicalShowPanel.Show(item);
						}
					}
				}
            }
            else //道具
            {
				// Rows here are item id then count. Every row is added even when the item config
				// is missing; only the special display depends on it.
				for (i = 0; i < cfg.rewards.Length; i++)
				{
					info = new Goods.ShowItemInfo();
					info.id = (uint)cfg.rewards[i][0];
					info.num = (uint)cfg.rewards[i][1];
					info.quality = 0;
					infolist.Add(info);

					Database.Cfgitem item = Database.Cfgitem.Get(cfg.rewards[i][0]);
					if (item != null)
					{
						SpicalShowPanel.Show(item);
					}
				}
            }

            // Extra rows are item id then count; rows with an unknown item are skipped entirely,
            // and known ones take their quality from the item config.
            for (i = 0; i < cfg.extra_rewards.Length; i++)
            {
                Database.Cfgitem item = Database.Cfgitem.Get(cfg.extra_rewards[i][0]);
                if (item == null)
                    continue;
                info = new Goods.ShowItemInfo();
                info.id = (uint)item.id;
				info.num = (uint)cfg.extra_rewards[i][1];
				info.quality = (byte)item.quality;
				infolist.Add(info);
				SpicalShowPanel.Show(item);
            }
            // Opening the item list is handed to ItemShowOrdinary as a callback rather than done
            // here, and the lambda captures the list built above.
            SpicalShowPanel.ItemShowOrdinary(() => { ItemShowPanel.OpenWithList(infolist, false, 0, true); });
        }
    }

    /// <summary>
    /// Replaces the claimed id and start time wholesale with the server's values, then marks the
    /// thirty-day red point.
    /// </summary>
    void OnNetMessage(GS2U_ThirtyDayLoginGiftState_Sync msg)
    {
        m_ThisrtyDayalreadyReward = msg.m_alreadyReward;
        m_ThisrtyDaytimeBegin = msg.m_timeBegin;

        RedPointManager.Instance.MarkRedPointChange(RedPointType.ThirtyDayTarget);
    }

    //条件更新
    void OnNetMessage(GS2U_SevenDayAimUpdate_Sync msg)
    {
        if (m_conditions == null)
        {
            m_conditions = new List<SevenDayAimUpdate>();
            SevenDayAimUpdate sevenDayUpdate = new SevenDayAimUpdate();
            sevenDayUpdate.m_type = msg.m_type;
            sevenDayUpdate.m_args = msg.m_args;
            m_conditions.Add(sevenDayUpdate);
        }
        else
        {
            bool isCue = false;
            for (int i = 0; i < m_conditions.Count; i++)
            {
                if (m_conditions[i].m_type == msg.m_type)
                {
                    m_conditions[i].m_args = msg.m_args;
                    isCue = true;
                    break;
                }
            }
            if (!isCue)
            {
                SevenDayAimUpdate sevenDayUpdate = new SevenDayAimUpdate();
                sevenDayUpdate.m_type = msg.m_type;
                sevenDayUpdate.m_args = msg.m_args;
                m_conditions.Add(sevenDayUpdate);
            }
        }

        RedPointManager.Instance.MarkRedPointChange(RedPointType.SevenDayTarget);
    }
    //冲7天累登状态
    void OnNetMessage(GS2U_SevenDayAimState_Sync msg)
    {
        m_alreadyReward = msg.m_alreadyReward;
        m_conditions = msg.m_conditions;
        m_timeBegin = msg.m_timeBegin;
        ulong timeSpan = 0;
        // Elapsed time since the start is read through the singleton instance, which is this
        // object. For example, 200000 elapsed gives 200000 / 86400 = 2, so day 3; when elapsed is
        // 0, m_curDay is left unchanged.
        ulong subTime = GameTime.GetCurTime - Singleton<ThirtyDaysLandingManager>.Instance.m_timeBegin;
        if (subTime > 0u)
        {
            timeSpan = subTime;
            ulong numTime = timeSpan / (24 * 60 * 60);
            m_curDay = (int)numTime + 1;
        }

        // Runs after all state is stored, so listeners read the new values.
        if (m_SevenDayLoginCallback != null)
        {
            m_SevenDayLoginCallback();
        }
    }
    //领取奖励
    void OnNetMessage(GS2U_SevenDayAimReward_Ack msg)
    {
        // Creates the list if it is null; a repeated acknowledgement for the same id adds a second
        // copy.
        if (m_alreadyReward == null)
        {
            m_alreadyReward = new List<ushort>();
        }
        m_alreadyReward.Add(msg.m_id);
        SevenDayTagertPanel m_Panel = Common.UIManager.Instance.FindUISceneByType<SevenDayTagertPanel>();
        if (m_Panel != null)
        {
            m_Panel.ReffushPanelState(msg.m_id);
        }
        RedPointManager.Instance.MarkRedPointChange(RedPointType.SevenDayTarget);
        Database.Cfgseven_day_aim cfg = Database.Cfgseven_day_aim.Get(msg.m_id);
        if (cfg != null)
        {
            List<Goods.ShowItemInfo> infolist = new List<Goods.ShowItemInfo>();
            // This first info object is used for the coin row; the item row gets a new one.
            Goods.ShowItemInfo info = new Goods.ShowItemInfo();
            int id = 0;
            int rewardCount = 0;
            // Only the first coin row and the first item row are displayed; any further rows are
            // ignored.
            if (cfg.rewardCoin.Length > 0)
            {
                id = cfg.rewardCoin[0][0];
                rewardCount = cfg.rewardCoin[0][1];
                // The coin type is converted to a displayable item id, and unmapped types give 0.
                info.id = (uint)getCoinItemId(id);
                info.num = (uint)rewardCount;
                info.quality = 0;
                infolist.Add(info);
            }
            if (cfg.rewardItem.Length > 0)
            {
                info = new Goods.ShowItemInfo();
                id = cfg.rewardItem[0][0];
                rewardCount = cfg.rewardItem[0][1];
                info.id = (uint)id;
                info.num = (uint)rewardCount;
                info.quality = 0;
                infolist.Add(info);
                Database.Cfgitem item = Database.Cfgitem.Get(cfg.rewardItem[0][0]);
                if (item != null)
                {
                    SpicalShowPanel.Show(item);
                }
            }
            SpicalShowPanel.ItemShowOrdinary(() => { ItemShowPanel.OpenWithList(infolist, false, 0, true); });
        }
    }
    /// <summary>
    /// Maps coin type to item id through a fixed table of four cases; every other value returns 0.
    /// </summary>
    public int getCoinItemId(int coin)
    {
        switch (coin)
        {
            case 1:
                return 4;
            case 3:
                return 2;
            case 6:
                return 3;
            case 7:
                return 63;
        }

        return 0;
    }

    /// <summary>
    /// Returns true when some goal unlocked by the current day is met and not yet claimed. Each
    /// progress entry is tested against every config. Its type is checked against subType1, then
    /// subType2, then subType3, and only the first slot that matches decides.
    /// </summary>
    public bool CheckSevenTagertRedPiont()
    {
        if (m_sevenlist == null || m_conditions == null)
        {
            return false;
        }
        int i = 0;
        bool canReward = false;
        // Level, pet and equipment checks need a live local player, so without one nothing is
        // reported.
        PelnoTra.LocalPlayer localPlayer = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
        if (localPlayer == null)
        {
            return false;
        }
        int playerlevel = localPlayer.GetProp_Level();
        int closetlevel = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel);
        for (i = 0; i < m_conditions.Count; ++i)
        {
            if (m_conditions[i].m_args == null)
                continue;
            foreach (Database.Cfgseven_day_aim cfg in m_sevenlist)
            {
                // Reset for each config so a result from the previous config cannot carry over.
                canReward = false;
                // Day filter: with m_curDay 2, goals for day 3 and later are skipped.
                if (cfg.day > m_curDay)
                {
                    continue;
                }
                if (m_conditions[i].m_type == cfg.subType1)
                {
                    // Every pair of required and progress values is compared, so a value repeated
                    // in progress counts more than once. For example, args1 [5, 8] with progress
                    // [8, 5, 9] gives matched 2, which meets the goal.
                    if (m_conditions[i].m_type == 1 || m_conditions[i].m_type == 4 || m_conditions[i].m_type == 3)//需要全部
                    {
                        int j = 0;
                        int matched = 0;
                        for (j = 0; j < cfg.args1.Length; j++)
                        {
                            for (int k = 0; k < m_conditions[i].m_args.Count; k++)
                            {
                                if (m_conditions[i].m_args[k] == cfg.args1[j])
                                {
                                    matched++;
                                }
                            }
                        }
                        if (matched >= cfg.args1.Length)
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_args[0] >= cfg.args1[0])
                    {
                        canReward = true;
                    }
                    else
                    {
                        canReward = false;
                    }
                }
                else if (m_conditions[i].m_type == cfg.subType2)
                {
                    // Type 101 reads the player's live level instead of the progress arguments.
                    if (m_conditions[i].m_type == 101)
                    {
                        if (playerlevel >= cfg.args2[0])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 102)
                    {
                        // Counts lit pets of the given quality, where -1 means any quality. For
                        // example, args2 [3, 2] needs two lit pets of quality 3.
                        int quality = cfg.args2[0];
                        int required = cfg.args2[1];
                        int index = 0;
                        for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                        {
                            if (quality == -1 && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight == true)
                            {
                                index++;
                            }
                            else if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight == true && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].Quality == quality)
                            {
                                index++;
                            }
                        }
                        if (index >= cfg.args2[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 106)
                    {
                        // A level of -1 sums every progress value; otherwise the single progress
                        // value at that position is used.
                        int level = cfg.args2[0];
                        int required = cfg.args2[1];
                        int index = 0;
                        if (level == -1)
                        {
                            for (int k = 0; k < m_conditions[i].m_args.Count; k++)
                            {
                                index += m_conditions[i].m_args[k];
                            }
                        }
                        else
                        {
                            index = m_conditions[i].m_args[level];
                        }
                        if (index >= required)
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 105)
                    {
                        // A lower value counts as better here. With threshold 10, progress 7 is
                        // met, while 12 and 0 are not.
                        if (m_conditions[i].m_args[0] <= cfg.args2[0] && m_conditions[i].m_args[0] != 0)//防止判定为完成
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_args[0] >= cfg.args2[0])
                    {
                        canReward = true;
                    }
                    else
                    {
                        canReward = false;
                    }
                }
                else if (m_conditions[i].m_type == cfg.subType3)
                {
                    // Counts equipment star entries at or above args3[0]; args3[1] of them are
                    // required, and null slots are skipped.
                    if (m_conditions[i].m_type == 201)
                    {
                        int canNum = 0;
                        for (int k = 0; k < Singleton<EquipUpStarManager>.Instance.equipStarInfos.Length; k++)
                        {
                            if (Singleton<EquipUpStarManager>.Instance.equipStarInfos[k] != null && Singleton<EquipUpStarManager>.Instance.equipStarInfos[k].m_level >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 202)
                    {
                        int canNum = 0;
                        for (int k = 0; k < Singleton<EquipRefiningManager>.Instance.equipRefines.Count; k++)
                        {
                            if (Singleton<EquipRefiningManager>.Instance.equipRefines[k] != null && Singleton<EquipRefiningManager>.Instance.equipRefines[k].m_level >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 203)
                    {
                        // A part of -1 sums every progress value; otherwise values are summed from
                        // position part minus 1 to the end. For example, part 2 with progress [1,
                        // 4, 3] gives 7.
                        int part = cfg.args3[0];
                        int required = cfg.args3[1];
                        int index = 0;
                        if (part == -1)
                        {
                            for (int k = 0; k < m_conditions[i].m_args.Count; k++)
                            {
                                index += m_conditions[i].m_args[k];
                            }
                        }
                        else
                        {
                            for (int k = part - 1; k < m_conditions[i].m_args.Count; k++)
                            {
                                index += m_conditions[i].m_args[k];
                            }
                        }
                        if (index >= required)
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 205)
                    {
                        // Compares against the closet level read from persistent props.
                        if (closetlevel >= cfg.args3[0])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 206)
                    {

                        // Counts lit pets whose level reaches args3[0]; types 207 and 208 below do
                        // the same with star and rebirth.
                        int canNum = 0;
                        for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight == true && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].level >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }

                    }
                    else if (m_conditions[i].m_type == 207)
                    {
                        int canNum = 0;
                        for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight == true && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].Star >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 208)
                    {
                        int canNum = 0;
                        for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight == true && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].reBorn >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 209)
                    {
                        // Counts progress values at or above args3[0]; type 210 below uses the
                        // same rule.
                        int canNum = 0;
                        for (int k = 0; k < m_conditions[i].m_args.Count; k++)
                        {
                            if (m_conditions[i].m_args[k] >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                    else if (m_conditions[i].m_type == 210)
                    {
                        int canNum = 0;
                        for (int k = 0; k < m_conditions[i].m_args.Count; k++)
                        {
                            if (m_conditions[i].m_args[k] >= cfg.args3[0])
                            {
                                canNum++;
                            }
                        }
                        if (canNum >= cfg.args3[1])
                        {
                            canReward = true;
                        }
                        else
                        {
                            canReward = false;
                        }
                    }
                }

                // A goal with no subtypes is met once its day arrives, but it is reached only
                // inside this loop, so at least one progress entry with arguments must exist.
                if (cfg.subType1 == 0 && cfg.subType2 == 0 && cfg.subType3 == 0)
                {
                    canReward = true;
                }

                // A null claimed list means nothing has been claimed yet.
                if (canReward)
                {
                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward == null)
                    {
                        return true;
                    }
                    if (!Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward.Contains((ushort)cfg.id))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Disposes the registration, unsubscribes the level-up handler and drops the callback; cached
    /// state and tables stay until BackToLoginClearData or the next Initialize.
    /// </summary>
    public void UnInitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        Game.Sig.property.slot_LevelUpTo -= new Game.SigDef.LevelUpTo(OnLevelUp);
        if (m_SevenDayLoginCallback != null)
        {
            m_SevenDayLoginCallback = null;
        }
    }

    /// <summary>
    /// Resets to the same values a new session starts with, including 99 for the thirty-day claim.
    /// The lists are emptied rather than set to null, so later seven-day checks find no progress
    /// and return false.
    /// </summary>
    public void BackToLoginClearData()
    {
        if (m_alreadyReward != null)
        {
            m_alreadyReward.Clear();
        }
        if (m_conditions != null)
        {
            m_conditions.Clear();
        }
        m_timeBegin = 0;
        m_ThisrtyDaytimeBegin = 0;
        m_ThisrtyDayalreadyReward = 99;
        m_curDay = 0;
        m_loginDays = 0;
        m_Level = 0;
    }
}
