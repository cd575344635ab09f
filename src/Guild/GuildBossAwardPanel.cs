/*
 * Shows the reward items of one guild boss row as item cells under a "Grid" child. Open stores the
 * row index and fills at once, and OnUIResLoaded wires the close button and fills again. Fill
 * removes the old cells before adding new ones, so filling twice does not duplicate items.
 */
using System;
using UnityEngine;
using Common;
using Database;

namespace Guild
{
    /// <summary>The rewards of a guild boss (its activity reward items), for the boss at a level.</summary>
    public class GuildBossAwardPanel : UIScene
    {
        public const string ResPath = "UI/Panel/GuildBossAwardPanel";

        private int m_index;

        public static GuildBossAwardPanel Open(int index)
        {
            GuildBossAwardPanel panel = SysPanelUtil.Open<GuildBossAwardPanel>(ResPath);
            panel.m_index = index;
            panel.Fill();
            return panel;
        }

        public static void Close()
        {
            SysPanelUtil.Close<GuildBossAwardPanel>();
        }

        private void Fill()
        {
            Cfgguild_boss cfg = Cfgguild_boss.Get(m_index);
            // Before the resource has loaded there is no root or Grid, so Fill draws nothing; the
            // fill in OnUIResLoaded covers that case.
            Transform grid = rootTransform == null ? null : rootTransform.Find("Grid");
            if (grid == null)
            {
                return;
            }
            for (int i = grid.childCount - 1; i >= 0; --i)
            {
                GameObject.Destroy(grid.GetChild(i).gameObject);
            }
            if (cfg == null || cfg.activityreward == null)
            {
                return;
            }
            foreach (int itemId in cfg.activityreward)
            {
                GameObject cell = new GameObject("Item" + itemId);
                cell.transform.parent = grid;
                cell.transform.localScale = Vector3.one;
                // Each cell shows one item with a count of 1.
                ItemSet.SetItem(cell, itemId, 1u, false);
            }
            UIGrid uiGrid = grid.GetComponent<UIGrid>();
            if (uiGrid != null) uiGrid.Reposition();
        }

        protected override void OnUIResLoaded()
        {
            SysPanelUtil.OnClick(this, "BtnClose", Close);
            Fill();
        }
    }
}
