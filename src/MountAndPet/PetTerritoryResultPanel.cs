using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The result of a territory plunder (UI/Panel/MountAndPet/PetTerritoryResultPanel), with the
    /// time left before the player leaves the battle map (UpdateTime, from the battle ticks).
    /// </summary>
    public class PetTerritoryResultPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/PetTerritoryResultPanel";

        private static GS2U_TerritoryPlunder_Ack s_result;
        private UILabel m_time;

        public GS2U_TerritoryPlunder_Ack result { get { return s_result; } }

        public static PetTerritoryResultPanel Open(GS2U_TerritoryPlunder_Ack msg)
        {
            s_result = msg;
            PetTerritoryResultPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryResultPanel>(false);
            if (panel != null)
                return panel;
            return UIManager.Instance.OpenScene<PetTerritoryResultPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            PetTerritoryResultPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryResultPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            m_time = rootTransform.Find("Anchor/Time").GetComponent<UILabel>();
        }

        /// <summary>Shows the seconds left.</summary>
        public void UpdateTime(uint seconds)
        {
            if (m_time != null)
                m_time.text = PetTerritoryPanel.TransTimeFormat(seconds);
        }
    }
}
