using System;
using System.Collections.Generic;
using Database;
using PelnoTra;

/// <summary>
/// The definition of a skill as the client plays it: the config row's data (m_baseData) plus
/// what the client derives for targeting and use (search type, aoe, damage type, cooldown).
/// Built by SkillManager.GetSkillProto from the skill table.
/// </summary>
public class SkillProtoClient
{
    public SkillBaseData m_baseData = new SkillBaseData();
    public int m_id;
    public int m_cd;
    public int m_level = 1;
    public SkillType m_skillType;
    public TargetSearchType m_targetSearchType;
    public TargetType m_targetType;
    public AOEType m_isAoe;
    public DamageType m_damageType;
    public SkillSchool m_school;
    public WeaponType m_needWeaponType;
    public bool m_isHandClick;

    public SkillProtoClient()
    {
    }

    public SkillProtoClient(Cfgskill cfg)
    {
        if (cfg == null) return;
        m_id = cfg.id;
        m_baseData.SkillID = cfg.SkillID != 0 ? cfg.SkillID : cfg.id;
        m_baseData.SkillName = cfg.SkillName;
        m_baseData.SkillIcon = cfg.SkillIcon;
        m_baseData.SkillInfo = cfg.SkillInfo;
        m_baseData.SkillAttackSfx = cfg.SkillAttackSfx;
        m_baseData.SkillBeAtkSfx = cfg.SkillBeAtkSfx;
        m_baseData.SkillMissileSfx = cfg.SkillMissileSfx;
        m_baseData.ChargeSfx = cfg.ChargeSfx;
        m_baseData.BaseLevel = cfg.BaseLevel;
        m_baseData.Unnormal = cfg.Unnormal;
        m_skillType = (SkillType)cfg.SkillType;
        m_isAoe = AOEType.Single;
    }
}

/// <summary>
/// The per-skill data the skill phases, targeting and effects read. Fields the skill table
/// has are filled from it; the rest keep these defaults (a melee single-target skill).
/// </summary>
public class SkillBaseData
{
    public int SkillID;
    public string SkillName = string.Empty;
    public string SkillIcon = string.Empty;
    public string SkillInfo = string.Empty;
    public string SkillAction = "attack";
    public string ChargeAction = "skillcast";
    public string SkillAttackSfx = string.Empty;
    public string SkillBeAtkSfx = string.Empty;
    public string SkillMissileSfx = string.Empty;
    public string SkillMissileSlot = "Bip01";
    public string SkillAbsorbSfxSlot = "Bip01";
    public string SkillBeAtkSlots = "Bip01";
    public string ChargeSfx = string.Empty;
    public string ChargeSfxSlots = "Bip01";
    public List<string> m_attackSfxSlots = new List<string>();
    public SFXBindType AttackSfxBind;
    public SFXBindType ChargeSfxBind;
    public float AttackSfxScal = 1f;
    public float BeAtkSfxScal = 1f;
    public float AbsorbSfxScal = 1f;
    public float ChargeSfxScal = 1f;
    public float AttackSfxDur;
    public string ActionSound = string.Empty;
    public string AttackSound = string.Empty;
    public string ChargeSound = string.Empty;
    public string MissileSound = string.Empty;
    public string AbsorbSound = string.Empty;
    public string BeAtkSound = string.Empty;
    /// <summary>Reach in meters.</summary>
    public float Ranger = 2f;
    public float AoeRange;
    public float AoeAngle;
    /// <summary>0 and 2: the skill needs no target.</summary>
    public int TriggerTarget = 1;
    public int CostEnergy;
    public int CostCourage;
    public int MaxEffectCount = 1;
    /// <summary>Seconds the skill's phases last together.</summary>
    public int DurationTimes = 1;
    public float CastFactor;
    public float m_skillMoveDistance;
    public int BaseLevel;
    public int Use_Spec;
    public int Unnormal;
}
