using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The skills of each career as the skill screens show them (SkillProtoShow, built from the
/// Cfgskill rows of the career), the career's unique skill (Unnormal 3), and skill descriptions:
/// a description holds {0}, {1}, {2} where the values of the skill's data row for a level go
/// (Cfgskill_effect row SkillData + level - 1: Param1, Param2, Param3).
/// </summary>
public class SkillPanelLogic : Singleton<SkillPanelLogic>
{
    /// <summary>Unnormal value of a career's unique skill.</summary>
    public const int UniqueSkillMark = 3;

    private readonly Dictionary<int, List<SkillProtoShow>> m_careerSkills = new Dictionary<int, List<SkillProtoShow>>();

    /// <summary>The skills of a career (null when it has none), in skill id order.</summary>
    public List<SkillProtoShow> GetSkillProtoShowByCareer(int career)
    {
        List<SkillProtoShow> list;
        if (m_careerSkills.TryGetValue(career, out list))
            return list;
        Cfgskill[] all = Cfgskill.GetAll();
        if (all == null)
            return null;
        list = new List<SkillProtoShow>();
        for (int i = 0; i < all.Length; i++)
        {
            Cfgskill cfg = all[i];
            if (cfg == null || cfg.Career != career)
                continue;
            SkillProtoShow show = new SkillProtoShow();
            show.m_skillID = (uint)cfg.SkillID;
            show.m_skillName = cfg.SkillName;
            show.m_skillIcon = cfg.SkillIcon;
            show.m_skillDesc = NewReplaceString(cfg.SkillInfo == "0" ? "" : cfg.SkillInfo, cfg.SkillData, Math.Max(1, cfg.BaseLevel));
            show.m_skillShortDesc = cfg.SkillInfo_sp;
            show.m_skillType = (SkillType)cfg.SkillType;
            show.m_baseLevel = cfg.BaseLevel;
            show.m_level = (uint)Math.Max(1, cfg.BaseLevel);
            show.m_unNormal = cfg.Unnormal;
            list.Add(show);
        }
        list.Sort((a, b) => a.m_skillID.CompareTo(b.m_skillID));
        if (list.Count == 0)
            list = null;
        m_careerSkills[career] = list;
        return list;
    }

    /// <summary>The unique skill of a career, or null.</summary>
    public SkillProtoClient GetUniqueSkillByCareer(int career)
    {
        List<SkillProtoShow> list = GetSkillProtoShowByCareer(career);
        if (list == null)
            return null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_unNormal == UniqueSkillMark)
                return Singleton<SkillManager>.Instance.GetSkillProto(list[i].m_skillID);
        }
        return null;
    }

    /// <summary>
    /// A skill description with the values of its data row for a level in place of {0}, {1},
    /// {2}; offset moves to a later row; colored shows the values in green.
    /// </summary>
    public static string NewReplaceString(string info, int skillData, int level, int offset = 0, bool colored = true)
    {
        if (string.IsNullOrEmpty(info))
            return string.Empty;
        Cfgskill_effect row = skillData > 0 ? Cfgskill_effect.Get(skillData + Math.Max(0, level - 1) + offset) : null;
        string[] values = row == null
            ? new string[] { "", "", "" }
            : new string[] { row.Param1.ToString(), row.Param2.ToString(), row.Param3.ToString() };
        return Regex.Replace(info, @"\{(\d)\}", m =>
        {
            int index = m.Groups[1].Value[0] - '0';
            string value = index < values.Length ? values[index] : "";
            return colored && value.Length > 0 ? "[00ff00]" + value + "[-]" : value;
        });
    }

    /// <summary>A skill description without its data values (the places are left out).</summary>
    public static string ReplaceString(string info)
    {
        return NewReplaceString(info, 0, 1, 0, false);
    }
}
