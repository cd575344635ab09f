using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Locale;

namespace MountAndPet
{
    /// <summary>
    /// The information page of one pet inside RidePetInfoPanel: name, level, stars, rebirth and
    /// battle value, its attribute and skill pages, and its recycle part. UpdataUI shows a pet;
    /// ReShowAttri redraws the attribute page; ShowLevelUpVfx marks a level up. The static helpers
    /// are shared by the pet lists.
    /// </summary>
    public class MAndPInfoPanel : MAndPInfoBasePanel
    {
        /// <summary>The recycle part of the page: the pet it would recycle.</summary>
        public class RecyclePanel
        {
            public string PetName = string.Empty;
        }

        public RecyclePanel recyclePanel = new RecyclePanel();
        /// <summary>Set when the next redraw plays the star animation.</summary>
        public bool IsShowStarAnima;

        private MAPNode m_data;
        private UILabel m_name;
        private UILabel m_level;
        private UILabel m_reborn;
        private UILabel m_battle;
        private Transform m_stars;
        private GameObject m_levelUpVfx;
        private MAndPAttributePanel m_attribute;
        private MAndPSkillPanel m_skill;

        public MAPNode data { get { return m_data; } }

        private void FindChildren()
        {
            if (m_name != null)
                return;
            m_name = FindLabel("Info/PetName");
            m_level = FindLabel("Info/Level");
            m_reborn = FindLabel("Info/born");
            m_battle = FindLabel("Info/fight");
            m_stars = transform.Find("Info/Star");
            Transform vfx = transform.Find("Info/LevelUpVfx");
            m_levelUpVfx = vfx == null ? null : vfx.gameObject;
            m_attribute = GetComponentInChildren<MAndPAttributePanel>(true);
            m_skill = GetComponentInChildren<MAndPSkillPanel>(true);
        }

        private UILabel FindLabel(string path)
        {
            Transform t = transform.Find(path);
            return t == null ? null : t.GetComponent<UILabel>();
        }

        /// <summary>Shows a pet.</summary>
        public void UpdataUI(MAPNode info)
        {
            FindChildren();
            m_data = info;
            if (info == null)
                return;
            recyclePanel.PetName = info.Name;
            if (m_name != null) m_name.text = info.Name;
            if (m_level != null) m_level.text = "LV." + info.level;
            if (m_reborn != null) m_reborn.text = "(" + GetRebornDes(info.reBorn) + ")";
            if (m_battle != null) m_battle.text = info.BattleValue.ToString();
            SetStartUpInfo(info.Star, m_stars);
            IsShowStarAnima = false;
            if (m_attribute != null) m_attribute.OnUpdatePet(info);
            if (m_skill != null) m_skill.OnUpdatePet(info);
        }

        /// <summary>Redraws the shown pet's attributes.</summary>
        public void ReShowAttri()
        {
            FindChildren();
            if (m_data == null)
                return;
            if (m_battle != null) m_battle.text = m_data.BattleValue.ToString();
            if (m_attribute != null)
                m_attribute.OnUpdatePet(m_data);
        }

        /// <summary>Shows the level-up effect of the page.</summary>
        public void ShowLevelUpVfx()
        {
            FindChildren();
            if (m_levelUpVfx == null)
                return;
            m_levelUpVfx.SetActive(false);
            m_levelUpVfx.SetActive(true);
        }

        /// <summary>The text of a rebirth count.</summary>
        public static string GetRebornDes(byte reborn)
        {
            return string.Format(TextManager.GetText_S(TextDef.pet_reborntext), reborn);
        }

        /// <summary>Lights the first star children of a star row, one per star.</summary>
        public static void SetStartUpInfo(int star, Transform stars)
        {
            if (stars == null)
                return;
            for (int i = 0; i < stars.childCount; i++)
            {
                stars.GetChild(i).gameObject.SetActive(i < star);
            }
        }
    }
}
