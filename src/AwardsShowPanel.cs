/*
 * Open stores the rows and fills the grid at once, and OnUIResLoaded fills it again once the view
 * exists. Fill does nothing while the root or its Grid child is missing. Fill clears the grid,
 * adds one item cell per reward of each row (the row's items before its coins), and then lets
 * UIGrid lay the cells out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>The rewards of a day of the seven-day targets: the reward items and coins of its rows.</summary>
public class AwardsShowPanel : UIScene
{
    public const string ResPath = "UI/Panel/AwardsShowPanel";

    private List<Cfgseven_day_aim> m_rows = new List<Cfgseven_day_aim>();

    public static AwardsShowPanel Open(List<Cfgseven_day_aim> rows)
    {
        AwardsShowPanel panel = SysPanelUtil.Open<AwardsShowPanel>(ResPath);
        panel.m_rows = rows ?? new List<Cfgseven_day_aim>();
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<AwardsShowPanel>();
    }

    private void Fill()
    {
        Transform grid = rootTransform == null ? null : rootTransform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        // Old cells are removed first, so filling a second time does not show the rewards twice.
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        foreach (Cfgseven_day_aim row in m_rows)
        {
            AddRewards(grid, row.rewardItem, false);
            AddRewards(grid, row.rewardCoin, true);
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    /// <summary>Each reward is [id, count]; a coin's id is its wealth type.</summary>
    private static void AddRewards(Transform grid, int[][] rewards, bool coins)
    {
        if (rewards == null) return;
        foreach (int[] reward in rewards)
        {
            // A reward with fewer than two numbers has no count and is skipped.
            if (reward == null || reward.Length < 2) continue;
            // For a coin reward such as [wealth type, 500], the cell shows that wealth type's
            // item. For an item reward, the first number is the item id itself.
            int id = coins ? ItemSet.GetWealthyItemId((WealthType)reward[0]) : reward[0];
            GameObject cell = new GameObject("Reward" + id);
            cell.transform.parent = grid;
            cell.transform.localScale = Vector3.one;
            // A negative count is shown as 0.
            ItemSet.SetItem(cell, id, (uint)Math.Max(0, reward[1]), false);
        }
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "Bg", Close);
        Fill();
    }
}
