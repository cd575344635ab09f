using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The pet territory history screen (UI/Panel/MountAndPet/PetTerritoryRecordPanel): the
    /// exploit and plunder records the server sends (GS2U_QueryTerritoryHistory_Ack); a newer
    /// answer while it is open replaces them.
    /// </summary>
    public class PetTerritoryRecordPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/PetTerritoryRecordPanel";

        private static GS2U_QueryTerritoryHistory_Ack s_history;

        public GS2U_QueryTerritoryHistory_Ack history { get { return s_history; } }

        public static PetTerritoryRecordPanel Open(GS2U_QueryTerritoryHistory_Ack msg)
        {
            s_history = msg;
            return UIManager.Instance.OpenScene<PetTerritoryRecordPanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            PetTerritoryRecordPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryRecordPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
            UpdatePanel(s_history);
        }

        /// <summary>Shows a (newer) history.</summary>
        public void UpdatePanel(GS2U_QueryTerritoryHistory_Ack msg)
        {
            s_history = msg;
            if (!hasLoaded)
                return;
            rootTransform.Find("Anchor/Empty").gameObject.SetActive(msg == null);
        }
    }
}
