/*
 * Plain data holders. SkillProtoShow carries one skill's display and combat fields, and SkillMark
 * pairs a skill id with a new-mark flag that defaults to 1.
 */
using JsonFx.Json;

public class SkillProtoShow
{
    public uint m_skillID;
    public string m_skillName;
    public string m_skillDesc;
    public string m_skillIcon;
    public SkillType m_skillType;
    public string m_skillShortDesc;
    public uint m_hidden;
    public int m_baseLevel;
    public uint m_level;
    public float m_cd;
    public float m_distance;
    public int m_unNormal;//非普通攻击公式伤害 
    public float[][] m_skillData;//参数值
}

public class SkillMark
{
    public int skillID;
    public int newMark = 1;
}
