using System;
using System.Collections.Generic;
using Database;
using PelnoTra;

/// <summary>
/// The client prototype of a skill that SkillManager keeps per skill id: its config row
/// (m_baseData) and what combat reads from it: cool-down, level, kind, school, how it picks its
/// targets, its area and damage kinds, and the weapon it needs.
/// </summary>
public class SkillProtoClient
{
    public Cfgskill m_baseData;
    /// <summary>Cool-down in seconds.</summary>
    public float m_cd;
    public int m_level;
    public SkillType m_skillType;
    public SkillSchool m_school;
    public TargetSearchType m_targetSearchType;
    public TargetType m_targetType;
    public AOEType m_isAoe;
    public DamageType m_damageType;
    public WeaponType m_needWeaponType;

    public SkillProtoClient()
    {
    }

    public SkillProtoClient(Cfgskill baseData)
    {
        m_baseData = baseData;
        if (baseData != null)
        {
            m_skillType = (SkillType)baseData.SkillType;
            m_level = Math.Max(1, baseData.BaseLevel);
        }
    }

    public uint SkillID
    {
        get { return m_baseData == null ? 0u : (uint)m_baseData.SkillID; }
    }
}
