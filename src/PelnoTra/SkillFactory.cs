using System;
using System.Collections.Generic;

namespace PelnoTra
{
    /// <summary>
    /// Builds a skill instance with its phases from the skill's definition: a cast (Spell)
    /// phase for spell and channel skills, then the attack phase: Missile when the skill has a
    /// missile effect, Sprint when it moves the caster, an instant hit otherwise.
    /// </summary>
    public static class SkillFactory
    {
        public static Skill Create(uint skillId, uint serial)
        {
            SkillProtoClient proto = Singleton<SkillManager>.Instance.GetSkillProto(skillId);
            if (proto == null)
                return null;
            Skill skill = new Skill(proto, serial);
            if (proto.m_skillType == SkillType.ST_Spell || proto.m_skillType == SkillType.ST_Channel || proto.m_baseData.CastFactor != 0)
                skill.AddState(new Spell(skill));
            if (!string.IsNullOrEmpty(proto.m_baseData.SkillMissileSfx))
                skill.AddState(new Missile(skill));
            else if (proto.m_baseData.m_skillMoveDistance > 0)
                skill.AddState(new Sprint(skill));
            else
                skill.AddState(new SubInstant(skill));
            return skill;
        }

        public static Skill Create(int skillId, int level)
        {
            Skill s = Create((uint)skillId, 0u);
            if (s != null)
                s.level = level;
            return s;
        }
    }
}
