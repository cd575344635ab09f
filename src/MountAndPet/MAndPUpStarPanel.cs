/*
 * Opens a single popup for a pet's star rise. Open stores the pet and skill id in static fields,
 * then either redraws a panel that is already open or opens a new one, whose OnUIResLoaded draws
 * the same fields once its layout exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

namespace MountAndPet
{
    /// <summary>
    /// Shown when a pet's star rise released a skill slot (UI/Panel/MountAndPet/MAndPUpStarPanel):
    /// the pet, its new stars and the skill it got.
    /// </summary>
    public class MAndPUpStarPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/MAndPUpStarPanel";

        /// <summary>
        /// These fields are static so the values Open sets reach the panel before its resources
        /// load; a later Open replaces them.
        /// </summary>
        private static MAPNode s_pet;
        private static uint s_skillID;

        public static MAndPUpStarPanel Open(MAPNode pet, uint skillID)
        {
            s_pet = pet;
            s_skillID = skillID;
            MAndPUpStarPanel panel = UIManager.Instance.FindUISceneByType<MAndPUpStarPanel>(false);
            // A panel that is already open is redrawn at once instead of opening a second copy.
            if (panel != null)
            {
                panel.Show();
                return panel;
            }
            return UIManager.Instance.OpenScene<MAndPUpStarPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            MAndPUpStarPanel panel = UIManager.Instance.FindUISceneByType<MAndPUpStarPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            Show();
        }

        private void Show()
        {
            // Nothing is drawn until Open has given a pet.
            if (s_pet == null)
                return;
            rootTransform.Find("Anchor/PetName").GetComponent<UILabel>().text = s_pet.Name;
            MAndPInfoPanel.SetStartUpInfo(s_pet.Star, rootTransform.Find("Anchor/Star"));
            // An unknown skill id leaves the skill name empty.
            Cfgskill skill = Cfgskill.Get((int)s_skillID);
            rootTransform.Find("Anchor/SkillName").GetComponent<UILabel>().text = skill == null ? string.Empty : skill.SkillName;
        }
    }
}
