using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// The pet territory history screen (UI/Panel/MountAndPet/PetTerritoryRecordPanel): the
    /// records the server sends (GS2U_QueryTerritoryHistory_Ack), a row each with the other
    /// player, the time, won or lost and the rewards. Its two tabs ask for the player's plunders
    /// (m_attackOrDefense false) or the plunders of the player's territories (true); a newer answer
    /// while it is open replaces the rows.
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
            UIEventListener.Get(rootTransform.Find("Anchor/Tabs/Attack").gameObject).onClick = go => Singleton<MAndPManager>.Instance.RequestQueryTerritoryHistoryRecord(false);
            UIEventListener.Get(rootTransform.Find("Anchor/Tabs/Defense").gameObject).onClick = go => Singleton<MAndPManager>.Instance.RequestQueryTerritoryHistoryRecord(true);
            UpdatePanel(s_history);
        }

        /// <summary>Shows a (newer) history on the tab of its kind.</summary>
        public void UpdatePanel(GS2U_QueryTerritoryHistory_Ack msg)
        {
            if (msg.m_listHistory == null) // an answer with no rows reads as null
                msg.m_listHistory = new List<TerritoryHistoryInfo>();
            s_history = msg;
            if (!hasLoaded)
                return;
            rootTransform.Find(msg.m_attackOrDefense ? "Anchor/Tabs/Defense" : "Anchor/Tabs/Attack").GetComponent<UIToggle>().value = true;
            UIGrid grid = rootTransform.Find("Anchor/Grid").GetComponent<UIGrid>();
            GameObject rowTmp = rootTransform.Find("Anchor/RowTmp").gameObject;
            GameObject itemTmp = rootTransform.Find("Anchor/ItemTmp").gameObject;
            // Rows are named by index and reused; rows past the list are hidden.
            for (int i = 0; i < msg.m_listHistory.Count; ++i)
            {
                TerritoryHistoryInfo record = msg.m_listHistory[i];
                Transform row = grid.transform.Find(i.ToString());
                if (row == null)
                {
                    row = NGUITools.AddChild(grid.gameObject, rowTmp).transform;
                    row.name = i.ToString();
                }
                row.gameObject.SetActive(true);
                row.Find("Name").GetComponent<UILabel>().text = record.m_name;
                row.Find("Time").GetComponent<UILabel>().text = GameTime.GetTimeMDHM(GameTime.beginAt.AddSeconds(record.m_time));
                row.Find("Win").gameObject.SetActive(record.m_isWin);
                row.Find("Lose").gameObject.SetActive(!record.m_isWin);
                PetTerritoryResultPanel.ShowRewards(row.Find("Items").GetComponent<UIGrid>(), itemTmp, record.m_cfgReward, record.m_rewardCount1, record.m_rewardCount2);
            }
            for (int i = msg.m_listHistory.Count; i < grid.transform.childCount; ++i)
                grid.transform.GetChild(i).gameObject.SetActive(false);
            grid.repositionNow = true;
            rootTransform.Find("Anchor/Empty").gameObject.SetActive(msg.m_listHistory.Count == 0);
        }
    }
}
