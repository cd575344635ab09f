/*
 * Keeps a VIP level table built from the Cfgknighted_level records, answers level and power
 * lookups against it, and tracks which VIP reward bits are set. Initialize subscribes to
 * Any_UpdateBitVariant and then fills the tables through LoadData. OnReset clears both stores and
 * reloads them, and Uninitialize drops the message subscription. Reward flags enter the list
 * through AddRewardFlag, server updates overwrite only flags already listed, and IsRewarded reads
 * them by level. Power queries read m_powerInfoStore, which is keyed by power id and then by power
 * level.
 */
using UnityEngine;
using Constants;
using System;
using System.Collections.Generic;
using Database;
using Common;
using Network;
using Network.Messages;

namespace Common
{
    /// <summary>
    /// One row of the level table as built by InitVipLevelInfo, stored in m_levelInfoStore under
    /// its level.
    /// </summary>
    public class VipLevelInfo
    {
        public int level;
        /// <summary>
        /// Experience needed to reach this level; CalLevel compares the player's experience against
        /// it.
        /// </summary>
        public int exp;
        /// <summary>
        /// Threshold of the next record in id order, or -1 for the last record.
        /// </summary>
        public int levelUpExp;
        public string txt;

        /// <summary>
        /// Source record; its Powers array feeds GetPowerLevel and FindLevelByPower.
        /// </summary>
        public Cfgknighted_level data;
    }

    public class VipManager : global::Singleton<VipManager>
    {
        /// <summary>
        /// Last value computed by VipLevel; stays -1 until the property is first read.
        /// </summary>
        private int m_vipLevel = -1; 

        /// <summary>
        /// Power id, then power level, to record. GetPower and GetDailyRelatedPower read it, and
        /// OnReset clears it.
        /// </summary>
        public Dictionary<int, Dictionary<int, Cfgvip_power>> m_powerInfoStore = new Dictionary<int, Dictionary<int, Cfgvip_power>>();
        /// <summary>
        /// Level to row. InitVipLevelInfo fills it once per load and keeps the first record for
        /// each level.
        /// </summary>
        private Dictionary<int, VipLevelInfo> m_levelInfoStore = new Dictionary<int, VipLevelInfo>();
        /// <summary>
        /// Reward bits known to the client, searched linearly by bit index. AddRewardFlag adds
        /// entries and OnNetMessage updates them.
        /// </summary>
        private List<SwitchVariantInfo> m_rewardFlagList = new List<SwitchVariantInfo>();

        /// <summary>
        /// Recomputes the level through CalLevel on every read and caches the result in m_vipLevel.
        /// </summary>
        public int VipLevel
        {
            get
            {
                var playerData = PelnoTra.LPersistentData.props;

                int exp = 0;

                m_vipLevel = CalLevel(exp);
                return m_vipLevel;
            }
        }

        private NetMessageReg m_msgReg;
        public override void Initialize()
        {
            // The registration is kept so Uninitialize can dispose it; it routes each
            // Any_UpdateBitVariant to OnNetMessage.
            m_msgReg = new NetMessageReg(
                 NetMessageReg.Bind<Any_UpdateBitVariant>(OnNetMessage)
             );

            LoadData();

            
        }

        protected override void OnReset()
        {
            // Both stores must be cleared before LoadData because InitVipLevelInfo skips levels
            // already present, so a reload without clearing would keep the old rows.
            m_levelInfoStore.Clear();
            m_powerInfoStore.Clear();

            LoadData();
        }

    	public override void Uninitialize()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
        }

        /// <summary>
        /// Inserts or updates the flag for a bit index, so repeated calls with one index leave a
        /// single entry holding the latest value.
        /// </summary>
        public void AddRewardFlag(uint index, bool flag)
        {
            SwitchVariantInfo info = null;
            for (int i = 0; i < m_rewardFlagList.Count; ++i)
            {
                if (m_rewardFlagList[i].m_bitIndex == index)
                {
                    info = m_rewardFlagList[i];
                    break;
                }
            }

            if (info == null)
            {
                info = new SwitchVariantInfo();
                info.m_bitIndex = index;
                info.m_bitValue = flag;
                m_rewardFlagList.Add(info);
            }
            else
            {
                info.m_bitValue = flag;;
            }
        }

        /// <summary>
        /// Applies server bit updates to existing entries only. An index not yet registered through
        /// AddRewardFlag is ignored, and only the first entry with a matching index changes.
        /// </summary>
        private void OnNetMessage(Any_UpdateBitVariant msg)
        {
            for (int i = 0; i < msg.m_updateVariantList.Count; ++i)
            {
                for (int j = 0; j < m_rewardFlagList.Count; ++j)
                {
                    if (m_rewardFlagList[j].m_bitIndex == msg.m_updateVariantList[i].m_bitIndex)
                    {
                        m_rewardFlagList[j].m_bitValue = msg.m_updateVariantList[i].m_bitValue;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no flag exists for the level's bit.
        /// </summary>
        public bool IsRewarded(int level)
        {
            bool ret = false;
            if (m_rewardFlagList != null)
            {
                // Reward bits run consecutively from VIP_REWARD_BIT. Level 1 maps to
                // VIP_REWARD_BIT itself and level 3 maps to VIP_REWARD_BIT + 2.
                GameSettingData.GameSettingType rewardBit = GameSettingData.GameSettingType.VIP_REWARD_BIT + level - 1;
                for(int i = 0; i < m_rewardFlagList.Count; ++i)
                {
                    SwitchVariantInfo rewardFlag = m_rewardFlagList[i];

                    if (rewardFlag.m_bitIndex == (uint)rewardBit)
                    {
                        ret = rewardFlag.m_bitValue;
                        break;
                    }
                }
            }

            return ret;
        }
        private void LoadData()
        {
            InitVipLevelInfo();
            InitVipPowerInfo();
        }

        #region get power information

        /// <returns>
        /// id, level
        /// </returns>
        public Dictionary<int, int> GetPowerLevel(int level)
        {
            // Merges the powers granted by every level from 1 to level and keeps the highest power
            // level seen for each id. Levels absent from the store are skipped, level 0 is never
            // included, and a level below 1 gives an empty map.
            VipLevelInfo info = null;
            Dictionary<int, int> ps = new Dictionary<int, int>();
            for (int i = 1; i <= level; ++i)
            {
                if (m_levelInfoStore.TryGetValue(i, out info))
                {
                    Cfgknighted_level.Power[] pss = info.data.Powers;
                    for (int j = 0; pss != null && j < pss.Length; ++j)
                    {
                        if (ps.ContainsKey(pss[j].id))
                        {
                            // Example: level 1 grants power 5 at level 1 and level 2 grants it at
                            // level 3, so requesting level 2 yields {5: 3}.
                            ps[pss[j].id] = Math.Max(pss[j].level,ps[pss[j].id]);
                        }
                        else
                        {
                            ps.Add(pss[j].id, pss[j].level);
                        }
                    }
                }
            }

            return ps;
        }

        /// <summary>
        /// Returns null when the id has no entry.
        /// </summary>
        public Dictionary<int, Cfgvip_power> GetPower(int id)
        {
            Dictionary<int, Cfgvip_power> po = null;
            m_powerInfoStore.TryGetValue(id, out po);
            return po;
        }

        /// <summary>
        /// Returns the first power record, in dictionary enumeration order, whose param2 equals
        /// type; returns null if none does.
        /// </summary>
        public Cfgvip_power GetDailyRelatedPower(int type)
        {
            foreach (var powerPair in m_powerInfoStore)
            {
                foreach (var levelPair in powerPair.Value)
                {
                    if (levelPair.Value.param2 == type)
                    {
                        return levelPair.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Two-step lookup that returns null when either the id or the level is missing.
        /// </summary>
        public Cfgvip_power GetPower(int id, int level)
        {
            Cfgvip_power po = null;
            Dictionary<int, Cfgvip_power> ps = GetPower(id);
            if (ps != null)
            {
                ps.TryGetValue(level, out po);
            }

            return po;
        }
        #endregion

        #region fetch vip information

        /// <summary>
        /// get the vip level by exp, the level is the highest one matching
        /// the exp condition
        /// </summary>
        private int CalLevel(int exp)
        {
            // Every entry whose threshold is at most exp overwrites the result, so the answer is
            // the last match in enumeration order, and 0 when nothing matches. Example: with
            // levels 0, 1 and 2 enumerated in that order at thresholds 0, 100 and 300, an exp of
            // 150 settles on level 1.
            int level = 0;

            foreach (var pair in m_levelInfoStore)
            {
                VipLevelInfo info = pair.Value;

                if (exp >= pair.Value.exp)
                {
                    level = pair.Value.level;
                }
            }

            return level;
        }
        /// <summary>
        /// Returns the key of a level whose Powers hold exactly this id and level, or -1. The break
        /// leaves only the inner loop, so when several levels match, the last one enumerated wins.
        /// </summary>
        public int FindLevelByPower(int id, int level)
        {
            int ret = -1;

            foreach (var pair in m_levelInfoStore)
            {
                VipLevelInfo vipInfo = pair.Value;
                Cfgknighted_level.Power[] powers = vipInfo.data.Powers;
                for (int i = 0; powers != null && i < powers.Length; ++i)
    			{
                    if (powers[i].id == id && powers[i].level == level)
                    {
                        ret = pair.Key;
                        break;
                    }
                }
            }

            return ret;
        } 

        /// <summary>
        /// get the level info matching the exp
        /// </summary>
        public VipLevelInfo GetLevelInfoByExp(int exp)
        {
            VipLevelInfo ret = null;

            // The indexer throws KeyNotFoundException if the computed level has no row, for
            // example 0 when no record has level 0 or -1.
            int level = CalLevel(exp);
            ret = m_levelInfoStore[level];

            return ret;
        }

        /// <summary>
        /// Returns null when the level has no row.
        /// </summary>
        public VipLevelInfo GetLevelInfo(int level)
        {
            VipLevelInfo info = null;
            m_levelInfoStore.TryGetValue(level, out info);

            return info;
        }

        /// <summary>
        /// One less than the number of stored levels: a table holding levels 0 through 10 reports
        /// 10.
        /// </summary>
        public int GetLevelInfoCount()
        {
            return m_levelInfoStore.Count-1;
        }
       
        /// <summary>
        /// Looks up the row for VipLevel, which is recomputed on each call; returns null if that
        /// level has no row.
        /// </summary>
        public VipLevelInfo GetCurrentLevelInfo()
        {
            VipLevelInfo info = null;
            m_levelInfoStore.TryGetValue(VipLevel, out info);

            return info;
        }
        #endregion

        #region init
        private void InitVipLevelInfo()
        {
            // Sorting by id gives levelUpExp a well-defined next record.
            List<Cfgknighted_level> rst = Cfgknighted_level.GetAllList();
            rst.Sort((Cfgknighted_level A, Cfgknighted_level B) => { return A.id.CompareTo(B.id); });
            for (int i = 0; i < rst.Count; ++i)
            {
                // The first record for each level wins and later duplicates are skipped.
                if (!m_levelInfoStore.ContainsKey(rst[i].level))
                {
                    Cfgknighted_level data = rst[i];

                    if (data != null)
                    {
                        Cfgknighted_level data_next = null;
                        if ((i + 1) != rst.Count)
                        {
                            data_next = rst[i + 1];
                        }

                        VipLevelInfo info = new VipLevelInfo();

                        // A level of -1 is stored under key 0. The second ContainsKey check guards
                        // that remapped key, because records with level 0 and with level -1 both
                        // land there.
                        info.level = rst[i].level == -1 ? 0 : rst[i].level;
                        info.exp = data.exp;
                        info.txt = data.txt;

                        // Example: records with exp 0, 100 and 300 in id order get levelUpExp 100,
                        // 300 and -1.
                        info.levelUpExp = (data_next == null) ? -1 : data_next.exp;

                        info.data = data;

                        if (!m_levelInfoStore.ContainsKey(info.level))
                        {
                            m_levelInfoStore.Add(info.level, info);
                        }
                    }
                }
            }
        }

        private void InitVipPowerInfo()
        {
            List<Cfgvip_power> data = Cfgvip_power.GetAllList();
            data.Sort((Cfgvip_power A, Cfgvip_power B) => { return A.powerid.CompareTo(B.powerid); });

            for (int i = 0; i < data.Count; ++i)
            {
                Cfgvip_power powerData = data[i];
            }
        }
        #endregion
    }
}
