using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// The detail screen of one pet (UI/Panel/MountAndPet/RidePetInfoPanel): its information page
    /// (MAndPInfoPanel) with the attribute page, opened from the pet list and the reborn screen;
    /// the attribute page's ButtonChange opens the pet's training (PetUpProps).
    /// </summary>
    public class RidePetInfoPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/RidePetInfoPanel";

        private static MAPNode s_openData;

        public MAndPInfoPanel m_infoPanel;
        public MAndPInfoPanel M_InfoPanel { get { return m_infoPanel; } }

        public static RidePetInfoPanel Open(MAPNode data)
        {
            s_openData = data;
            RidePetInfoPanel panel = UIManager.Instance.FindUISceneByType<RidePetInfoPanel>(false);
            if (panel == null)
                panel = UIManager.Instance.OpenScene<RidePetInfoPanel>(ViewPath, true, false);
            else if (panel.m_infoPanel != null && data != null)
                panel.m_infoPanel.UpdataUI(data);
            return panel;
        }

        public static void Close()
        {
            RidePetInfoPanel panel = UIManager.Instance.FindUISceneByType<RidePetInfoPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            Transform info = rootTransform.Find("Anchor/InfoPanel");
            m_infoPanel = Common.UnityUtils.RequireComponent<MAndPInfoPanel>((info == null ? rootTransform : info).gameObject);
            m_infoPanel.UpdataUI(s_openData);
            Transform close = rootTransform.Find("Anchor/BtnClose");
            if (close != null)
                UIEventListener.Get(close.gameObject).onClick = go => Close();
            Transform train = rootTransform.Find("Anchor/InfoPanel/Attribute/Up/ButtonChange");
            if (train != null)
                UIEventListener.Get(train.gameObject).onClick = go => PetUpProps.Open(m_infoPanel.data);
            Game.Sig.MountAndPet.slot_OnUpdateOne += OnUpdateOne;
        }

        /// <summary>A change of the shown pet (rebirth, name, stars) redraws the page.</summary>
        private void OnUpdateOne(MAPNode info)
        {
            if (m_infoPanel != null && info != null && m_infoPanel.data != null && m_infoPanel.data.ID == info.ID)
                m_infoPanel.UpdataUI(info);
        }

        /// <summary>The pet screen under it shows its pet's part and model again.</summary>
        protected override void OnPreDestroy()
        {
            Game.Sig.MountAndPet.slot_OnUpdateOne -= OnUpdateOne;
            RidePetPanel pets = UIManager.Instance.FindUISceneByType<RidePetPanel>(false);
            if (pets != null)
                pets.ShowModel(true);
        }
    }
}
