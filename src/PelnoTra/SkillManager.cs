using System;
using System.Collections.Generic;
using Database;
using PelnoTra;

/// <summary>
/// Skill definitions (SkillProtoClient) built once per skill id from the skill table, and the
/// questions asked about them (assist, lock, trigger, immediate...). Also holds the shared
/// budget that throttles other players' attack effects.
/// </summary>
public class SkillManager : Singleton<SkillManager>
{
    /// <summary>Effects budget: each effect of another player adds Delta; above Max they are skipped. It cools down by Delta per frame.</summary>
    public static float skillVfxTemperature;
    public static float skillVfxTemperatureMax = 10f;
    public static float skillVfxTemperatureDelta = 1f;

    /// <summary>Set when the player levels up until the skill panel has shown the new skills.</summary>
    public bool playerLevelUpFlag;

    readonly Dictionary<uint, SkillProtoClient> m_protos = new Dictionary<uint, SkillProtoClient>();

    public SkillProtoClient GetSkillProto(int skillId)
    {
        return GetSkillProto((uint)skillId);
    }

    public SkillProtoClient GetSkillProto(uint skillId)
    {
        SkillProtoClient proto;
        if (m_protos.TryGetValue(skillId, out proto))
            return proto;
        Cfgskill cfg = Cfgskill.Get((int)skillId);
        if (cfg == null)
            return null;
        proto = new SkillProtoClient(cfg);
        m_protos[skillId] = proto;
        return proto;
    }

    public static void CoolDownVfx()
    {
        skillVfxTemperature = Math.Max(0f, skillVfxTemperature - skillVfxTemperatureDelta);
    }

    /// <summary>Assist skills (Unnormal 2) are shown on the assist buttons and need no enemy.</summary>
    public bool IsAssistSkill(uint skillId)
    {
        SkillProtoClient p = GetSkillProto(skillId);
        return p != null && p.m_baseData.Unnormal == 2;
    }

    public bool IsAssistSkill(int skillId) { return IsAssistSkill((uint)skillId); }

    /// <summary>Skills the player triggers from a button (not passive, not pet skills).</summary>
    public bool IsActiveSkill(SkillType type)
    {
        return (int)type != 0 && type != SkillType.PetSkill;
    }

    /// <summary>Skills with a limited number of uses (Use_Spec 1).</summary>
    public bool IsSkillNumberLimit(uint skillId)
    {
        SkillProtoClient p = GetSkillProto(skillId);
        return p != null && p.m_baseData.Use_Spec == 1;
    }

    public bool IsSkillNumberLimit(int skillId) { return IsSkillNumberLimit((uint)skillId); }

    /// <summary>Skills that need a target to be used (TriggerTarget other than 0 and 2).</summary>
    public bool IsLockSkill(uint skillId)
    {
        SkillProtoClient p = GetSkillProto(skillId);
        return p != null && p.m_baseData.TriggerTarget != 0 && p.m_baseData.TriggerTarget != 2;
    }

    public bool IsLockSkill(int skillId) { return IsLockSkill((uint)skillId); }

    /// <summary>Skills that take a target when one is near but can also be used without (TriggerTarget 2).</summary>
    public bool IsHalfLockSkill(uint skillId)
    {
        SkillProtoClient p = GetSkillProto(skillId);
        return p != null && p.m_baseData.TriggerTarget == 2;
    }

    public bool IsHalfLockSkill(int skillId) { return IsHalfLockSkill((uint)skillId); }

    /// <summary>Skills that need the main hand weapon (cannot be used disarmed).</summary>
    public bool IsNeedMainWeapon(SkillProtoClient proto)
    {
        return proto != null && proto.m_needWeaponType != WeaponType.WeaponNone;
    }

    /// <summary>Skills that fire without a cast phase.</summary>
    public bool IsImmediateSkill(SkillProtoClient proto)
    {
        return proto != null && proto.m_baseData.CastFactor == 0 && proto.m_skillType != SkillType.ST_Spell && proto.m_skillType != SkillType.ST_Channel;
    }

    /// <summary>Skills set off by another skill (not used from a button).</summary>
    public bool IsTriggerSkill(SkillProtoClient proto)
    {
        return proto != null && proto.m_baseData.TriggerTarget == 0 && proto.m_baseData.Unnormal == 1;
    }

    /// <summary>The move distance of a catch or sprint skill (0: the skill moves nobody).</summary>
    public uint IsHaveCatchOrSprintEffect(uint skillId)
    {
        SkillProtoClient p = GetSkillProto(skillId);
        return p != null ? (uint)Math.Max(0f, p.m_baseData.m_skillMoveDistance) : 0u;
    }

    public uint IsHaveCatchOrSprintEffect(int skillId) { return IsHaveCatchOrSprintEffect((uint)skillId); }
}
