/*
 * Lists the skills of the local player's career in a grid, one copy of the hidden "Item" template
 * per skill, with its name and level. Redraw throws away every existing row and rebuilds from
 * SkillPanelLogic. It runs once on Start and again on any level or career change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using PelnoTra;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// The skill page of the player info screen (its "Center/Skill" object): the career's skills
    /// (SkillPanelLogic) by name and level; a level or career change redraws them.
    /// </summary>
    public class RoleSkill : MonoBehaviour
    {
        private Transform m_grid;
        private GameObject m_template;

        void Start()
        {
            m_grid = transform.Find("Grid");
            Transform item = transform.Find("Item");
            m_template = item == null ? null : item.gameObject;
            // The template is hidden so it never shows as a row. The copies are turned on one by
            // one.
            if (m_template != null)
                m_template.SetActive(false);
            Redraw();
        }

        private void Redraw()
        {
            if (m_grid == null || m_template == null || LPersistentData.props == null)
                return;
            // Each old row is detached before Destroy, which only takes effect at the end of the
            // frame. Otherwise the grid would still count the old rows when it repositions below.
            for (int i = m_grid.childCount - 1; i >= 0; i--)
            {
                GameObject old = m_grid.GetChild(i).gameObject;
                old.transform.parent = null;
                Destroy(old);
            }
            List<SkillProtoShow> skills = Singleton<SkillPanelLogic>.Instance.GetSkillProtoShowByCareer(LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
            for (int i = 0; skills != null && i < skills.Count; i++)
            {
                GameObject row = NGUITools.AddChild(m_grid.gameObject, m_template);
                row.SetActive(true);
                // Each row is named after its skill id.
                row.name = skills[i].m_skillID.ToString();
                row.transform.Find("Name").GetComponent<UILabel>().text = skills[i].m_skillName;
                row.transform.Find("Level").GetComponent<UILabel>().text = "LV." + skills[i].m_level;
            }
            UIGrid grid = m_grid.GetComponent<UIGrid>();
            if (grid != null)
                grid.Reposition();
        }

        public void CharacterAttributeChanged(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            // The owner is not checked, so any character's level or career change redraws the
            // list.
            if (type == RolebaseAttribute.Level || type == RolebaseAttribute.Career)
                Redraw();
        }

        public void CharacterAttributeChanged(Character owner, RolebaseAttribute type, ulong value)
        {
        }
    }
}
