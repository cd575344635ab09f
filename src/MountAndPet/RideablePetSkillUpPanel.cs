/*
 * Open stores the pet in the static s_pet, then either redraws an already open screen or opens a
 * new one, whose OnUIResLoaded wires the close button, hides the row template, subscribes to skill
 * changes and draws the rows. UpdateSkills redraws in three cases: when the manager reports a
 * skill change for the same pet object, when the number of rows differs from the number of skills
 * in a frame, and when Open is called again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The skill level-up screen of a pet (UI/Panel/MountAndPet/RideablePetSkillUpPanel): one row
    /// per skill of the pet with its level; a row's button asks to raise that skill (pet skill
    /// operation 2). The rows are redrawn when the pet's skills change.
    /// </summary>
    public class RideablePetSkillUpPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/RideablePetSkillUpPanel";
        /// <summary>Pet skill operation that raises a skill.</summary>
        public const ushort OpUpgrade = 2;

        /// <summary>
        /// Static so that Open can set it before the scene exists; OnUIResLoaded then reads it.
        /// </summary>
        private static MAPNode s_pet;
        private Transform m_grid;
        private GameObject m_template;

        public static RideablePetSkillUpPanel Open(MAPNode pet)
        {
            s_pet = pet;
            // An open screen is reused for the new pet instead of opening a second copy.
            RideablePetSkillUpPanel panel = UIManager.Instance.FindUISceneByType<RideablePetSkillUpPanel>(false);
            if (panel != null)
            {
                panel.UpdateSkills();
                return panel;
            }
            return UIManager.Instance.OpenScene<RideablePetSkillUpPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            RideablePetSkillUpPanel panel = UIManager.Instance.FindUISceneByType<RideablePetSkillUpPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            m_grid = rootTransform.Find("Anchor/Grid");
            m_template = rootTransform.Find("Anchor/Item").gameObject;
            // The template stays hidden as a source to clone; each clone is made active.
            m_template.SetActive(false);
            MAndPManager.Instance.OnUpdatePetSkill += OnUpdatePetSkill;
            UpdateSkills();
        }

        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
            // The manager may already be gone at teardown, so it is checked before unsubscribing.
            if (null != MAndPManager.Instance)
                MAndPManager.Instance.OnUpdatePetSkill -= OnUpdatePetSkill;
        }

        private void OnUpdatePetSkill(MAPNode info)
        {
            // Compared by reference, so a different MAPNode object for the same pet does not
            // redraw here.
            if (info == s_pet)
                UpdateSkills();
        }

        /// <summary>
        /// For example, a pet with 3 skills and a grid of 2 rows is redrawn on that frame.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            // The pet's skill list is replaced when the server sends the pet anew.
            if (s_pet != null && m_grid != null && m_grid.childCount != s_pet.SkillList.Count)
                UpdateSkills();
        }

        /// <summary>Redraws one row per skill of the pet.</summary>
        public void UpdateSkills()
        {
            if (m_grid == null || s_pet == null)
                return;
            for (int i = m_grid.childCount - 1; i >= 0; i--)
            {
                GameObject old = m_grid.GetChild(i).gameObject;
                // Destroy takes effect only at the end of the frame, so the row is detached first
                // to keep childCount and Reposition from counting it.
                old.transform.parent = null;
                Destroy(old);
            }
            for (int i = 0; i < s_pet.SkillList.Count; i++)
            {
                PetSkillBaseInfo skill = s_pet.SkillList[i];
                GameObject row = NGUITools.AddChild(m_grid.gameObject, m_template);
                row.SetActive(true);
                row.name = skill.m_petSkillId.ToString();
                Cfgskill cfg = Cfgskill.Get((int)skill.m_petSkillId);
                // Without a skill config the row shows the skill id, which is also the row's name.
                row.transform.Find("Name").GetComponent<UILabel>().text = cfg == null ? row.name : cfg.SkillName;
                row.transform.Find("Level").GetComponent<UILabel>().text = "LV." + skill.m_petSkillLv;
                GameObject btn = row.transform.Find("BtnUp").gameObject;
                // The skill is captured per row, and s_pet is read when the button is clicked.
                UIEventListener.Get(btn).onClick = go =>
                    Singleton<MAndPManager>.Instance.RequestPetSkill(OpUpgrade, s_pet.ID, skill.m_petSkillId);
            }
            UIGrid grid = m_grid.GetComponent<UIGrid>();
            if (grid != null)
                grid.Reposition();
        }
    }
}
