using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network;
using Network.Messages;

/// <summary>
/// The local player's marriage: the spouse and the intimacy (closeness) gathered
/// (GS2U_MarriageBaseInfo_Sync), the wedding ring (stage, level and experience,
/// GS2U_MarriageRingUp_Sync) and the couple skills (GS2U_MarriageSkill_Sync,
/// GS2U_MarriageSkillUp_Ack). Raising the ring or a skill spends closeness (U2GS_MarriageRingUp,
/// U2GS_MarriageSkillUp). The ring rows (Cfgweddingring) hold the experience of each level of a
/// stage; the skill rows (Cfgspouseskill) the experience of each level of a skill group.
/// </summary>
public class NewMarriageManager : Singleton<NewMarriageManager>
{
    /// <summary>The ring offered with a proposal.</summary>
    public enum RingType
    {
        None = 0,
        Silver,
        Gold,
        Diamond,
    }

    public delegate void UpdateCloseness(uint closeness);
    public delegate void UpdateCurrentSkill(bool isUpgradeSkill, SkillInfoForMarraige skill);
    public delegate void UpdateRing(GS2U_MarriageRingUp_Sync msg);

    public UpdateCloseness onUpdateCloseness;
    public UpdateCurrentSkill onUpdateCurrentSkill;
    public UpdateRing onUpateRing;

    /// <summary>The marriage; m_id is the spouse's role id, 0 when not married.</summary>
    public GS2U_MarriageBaseInfo_Sync marrigaeInfo;
    /// <summary>The wedding ring; null before the server sends it.</summary>
    public GS2U_MarriageRingUp_Sync ringInfo;
    /// <summary>The couple skills.</summary>
    public List<SkillInfoForMarraige> skillInfo = new List<SkillInfoForMarraige>();

    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
            {
                NetMessageReg.Bind<GS2U_MarriageBaseInfo_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MarriageRingUp_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MarriageSkill_Sync>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MarriageSkillUp_Ack>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MarriageBreak_Ack>(OnNetMessage),
            });
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        marrigaeInfo = null;
        ringInfo = null;
        skillInfo.Clear();
    }

    /// <summary>Back to login: the role's marriage, ring and couple skills are dropped.</summary>
    public void BackToLoginClearData()
    {
        marrigaeInfo = null;
        ringInfo = null;
        skillInfo.Clear();
    }

    public bool IsMarried()
    {
        return marrigaeInfo != null && marrigaeInfo.m_id != 0;
    }

    /// <summary>True when the role is the local player's spouse.</summary>
    public bool IsMyCouple(ulong roleId)
    {
        return IsMarried() && marrigaeInfo.m_id == roleId;
    }

    #region ring

    /// <summary>The ring row of a stage and level, or null.</summary>
    public Cfgweddingring GetRingCfg(long stage, long level)
    {
        Cfgweddingring[] all = Cfgweddingring.GetAll();
        if (all == null)
            return null;
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i] != null && all[i].stage == stage && all[i].level == level)
                return all[i];
        }
        return null;
    }

    /// <summary>The experience needed from level 1 of a stage through the given level.</summary>
    public uint GetCurrentTotalExp(int stage, int level)
    {
        uint total = 0;
        for (int l = 1; l <= level; l++)
        {
            Cfgweddingring cfg = GetRingCfg((uint)stage, (uint)l);
            if (cfg != null)
                total += (uint)cfg.exp;
        }
        return total;
    }

    /// <summary>
    /// True when the ring is at the last level of its stage with all the stage's experience: the
    /// next raise moves it to level 1 of the next stage.
    /// </summary>
    public bool IsRingUpStage(long stage, long level, long exp)
    {
        if (GetRingCfg(stage, level + 1) != null)
            return false;
        if (GetRingCfg(stage + 1, 1) == null)
            return false;
        return exp >= GetCurrentTotalExp((int)stage, (int)level);
    }

    /// <summary>The highest couple skill level the current ring allows.</summary>
    public int GetRingTotalLevel()
    {
        if (ringInfo == null)
            return 0;
        Cfgweddingring cfg = GetRingCfg(ringInfo.m_topNew, ringInfo.m_lvNew);
        return cfg == null ? 0 : cfg.levelLimit;
    }

    /// <summary>Spends up to closeness of intimacy on the ring.</summary>
    public void RequestRingUp(uint closeness)
    {
        U2GS_MarriageRingUp msg = new U2GS_MarriageRingUp();
        msg.m_closeness = closeness;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>True when the ring can be raised now: married, not at its top, closeness enough.</summary>
    public bool CanRingUpgrade()
    {
        if (!IsMarried() || ringInfo == null)
            return false;
        Cfgweddingring cfg = GetRingCfg(ringInfo.m_topNew, ringInfo.m_lvNew);
        if (cfg == null)
            return false;
        bool isMax = cfg.id == Cfgweddingring.rowCount && ringInfo.m_expNew >= cfg.exp;
        return !isMax && marrigaeInfo.m_closeness >= cfg.intimacy;
    }

    #endregion

    #region skills

    /// <summary>The rows of a skill group, by level.</summary>
    private List<Cfgspouseskill> GetGroup(int group)
    {
        List<Cfgspouseskill> list = new List<Cfgspouseskill>();
        Cfgspouseskill[] all = Cfgspouseskill.GetAll();
        if (all != null)
        {
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null && all[i].group == group)
                    list.Add(all[i]);
            }
        }
        list.Sort((a, b) => a.skilllevel.CompareTo(b.skilllevel));
        return list;
    }

    /// <summary>
    /// The level row a skill group has reached with this much experience: each level's exp is
    /// taken in turn; rest is the experience gathered into the level reached.
    /// </summary>
    public Cfgspouseskill GetSkillByGroupIDAndExp(int group, int exp, ref float rest)
    {
        List<Cfgspouseskill> rows = GetGroup(group);
        if (rows.Count == 0)
            return null;
        float left = exp;
        for (int i = 0; i < rows.Count - 1; i++)
        {
            if (left < rows[i].exp)
            {
                rest = left;
                return rows[i];
            }
            left -= rows[i].exp;
        }
        rest = left;
        return rows[rows.Count - 1];
    }

    public Cfgspouseskill GetSkillByGroupIDAndLevel(int group, int level)
    {
        List<Cfgspouseskill> rows = GetGroup(group);
        return rows.Find(r => r.skilllevel == level);
    }

    public int GetSkillMaxLevel(int group)
    {
        List<Cfgspouseskill> rows = GetGroup(group);
        return rows.Count == 0 ? 0 : rows[rows.Count - 1].skilllevel;
    }

    /// <summary>Spends up to closeness of intimacy on a skill group.</summary>
    public void RequestSkillUp(uint closeness, uint group)
    {
        U2GS_MarriageSkillUp msg = new U2GS_MarriageSkillUp();
        msg.m_closeness = closeness;
        msg.m_group = group;
        Networker.Instance.SendMessage(msg);
    }

    /// <summary>
    /// True when a couple skill can be raised now: married, below its top level and the ring's
    /// limit, closeness enough for its current level.
    /// </summary>
    public bool CanSkillUpgrade()
    {
        if (!IsMarried() || skillInfo == null)
            return false;
        int ringLimit = GetRingTotalLevel();
        for (int i = 0; i < skillInfo.Count; i++)
        {
            float rest = 0;
            Cfgspouseskill cfg = GetSkillByGroupIDAndExp((int)skillInfo[i].m_id, (int)skillInfo[i].m_exp, ref rest);
            if (cfg == null || cfg.skilllevel >= GetSkillMaxLevel(cfg.group) || cfg.skilllevel >= ringLimit)
                continue;
            if (marrigaeInfo.m_closeness >= cfg.intimacy)
                return true;
        }
        return false;
    }

    #endregion

    #region answers

    void OnNetMessage(GS2U_MarriageBaseInfo_Sync msg)
    {
        marrigaeInfo = msg;
        if (onUpdateCloseness != null)
            onUpdateCloseness(msg.m_closeness);
        MarkRedPoints();
    }

    void OnNetMessage(GS2U_MarriageRingUp_Sync msg)
    {
        ringInfo = msg;
        if (onUpateRing != null)
            onUpateRing(msg);
        MarkRedPoints();
    }

    void OnNetMessage(GS2U_MarriageSkill_Sync msg)
    {
        skillInfo = msg.m_skillList ?? new List<SkillInfoForMarraige>();
        MarkRedPoints();
    }

    /// <summary>
    /// A skill gained experience: it replaces the kept one; the screen redraws the whole skill
    /// when its level changed, else only its experience bar.
    /// </summary>
    void OnNetMessage(GS2U_MarriageSkillUp_Ack msg)
    {
        SkillInfoForMarraige skill = msg.m_skill;
        if (skill == null)
            return;
        bool levelUp = false;
        int index = skillInfo.FindIndex(s => s.m_id == skill.m_id);
        if (index >= 0)
        {
            float rest = 0;
            Cfgspouseskill before = GetSkillByGroupIDAndExp((int)skillInfo[index].m_id, (int)skillInfo[index].m_exp, ref rest);
            Cfgspouseskill after = GetSkillByGroupIDAndExp((int)skill.m_id, (int)skill.m_exp, ref rest);
            levelUp = before != after;
            skillInfo[index] = skill;
        }
        else
        {
            levelUp = true;
            skillInfo.Add(skill);
        }
        if (marrigaeInfo != null)
        {
            marrigaeInfo.m_closeness = msg.m_closeness;
            if (onUpdateCloseness != null)
                onUpdateCloseness(msg.m_closeness);
        }
        if (onUpdateCurrentSkill != null)
            onUpdateCurrentSkill(levelUp, skill);
        MarkRedPoints();
    }

    /// <summary>The marriage ended: no spouse, ring or skills any more.</summary>
    void OnNetMessage(GS2U_MarriageBreak_Ack msg)
    {
        marrigaeInfo = new GS2U_MarriageBaseInfo_Sync();
        ringInfo = null;
        skillInfo = new List<SkillInfoForMarraige>();
        MarkRedPoints();
    }

    private void MarkRedPoints()
    {
        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.MarriageRingUpgrade, RedPointType.MarriageSkillUpgrade);
    }

    #endregion
}
