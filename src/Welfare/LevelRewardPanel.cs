/*
 * Builds one row per level_reward row by cloning a hidden template, names each row after its level
 * so later refreshes reuse it, and redraws every row whenever the LevelReward signal fires. The
 * handler is attached in OnUIResLoaded and detached in OnPreDestroy, and the player's level is
 * read afresh on each redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using Database;
using Game;
using Network;
using Network.Messages;

namespace Welfare
{
    /// <summary>
    /// The level reward page of the welfare screen: one row per level_reward row (its id is the
    /// level it needs). Get claims it (PlayerLevelReward with that level) once the player has the
    /// level; Geted shows the levels the server has recorded (the LevelReward signal).
    /// </summary>
    public class LevelRewardPanel : UIScene
    {
        public const string ViewPath = "UI/Panel/Welfare/LevelRewardPanel";

        private Transform m_grid;
        private GameObject m_item;

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();
            m_grid = rootTransform.Find("List/Grid");
            m_item = m_grid.Find("Item0").gameObject;
            // Item0 is only a template; it stays hidden and the visible rows are its clones.
            m_item.SetActive(false);
            // Must be removed in OnPreDestroy, or the signal would keep calling into a destroyed
            // panel.
            Sig.player.slot_LevelReward += UpdateRows;
            UpdateRows(Singleton<WelfareManager>.Instance.LevelRewardList);
        }

        protected override void OnPreDestroy()
        {
            Sig.player.slot_LevelReward -= UpdateRows;
            base.OnPreDestroy();
        }

        private void UpdateRows(List<byte> received)
        {
            int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            Cfglevel_reward[] rows = Cfglevel_reward.GetAll();
            for (int i = 0; rows != null && i < rows.Length; i++)
            {
                // Narrowed to byte to match the received list and the PlayerLevelReward message,
                // which both carry levels as bytes.
                byte rewardLevel = (byte)rows[i].id;
                // Looking the row up by its level name lets a second refresh update the existing
                // rows instead of adding duplicates.
                Transform row = m_grid.Find(rewardLevel.ToString());
                if (row == null)
                {
                    row = NGUITools.AddChild(m_grid.gameObject, m_item).transform;
                    row.name = rewardLevel.ToString();
                    row.gameObject.SetActive(true);
                }
                bool geted = received != null && received.Contains(rewardLevel);
                row.Find("Name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.day_aim_level), rewardLevel);
                // Get shows only for an unclaimed level the player has reached; at level 30, the
                // row for 40 shows neither Get nor Geted.
                row.Find("Get").gameObject.SetActive(!geted && level >= rewardLevel);
                row.Find("Geted").gameObject.SetActive(geted);
                // Assigning onClick replaces the earlier handler on a reused row. rewardLevel is
                // declared inside the loop, so each handler keeps its own row's level.
                UIEventListener.Get(row.Find("Get").gameObject).onClick = go =>
                {
                    PlayerLevelReward msg = new PlayerLevelReward();
                    msg.m_receiveRewardLevel.Add(rewardLevel);
                    Networker.Instance.SendMessage(msg);
                };
            }
            m_grid.GetComponent<UIGrid>().Reposition();
        }
    }
}
