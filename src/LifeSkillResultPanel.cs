/*
 * Opens the result screen of a life skill. It copies the gathered items from LifeSkillManager when
 * the screen opens, then rebuilds a grid of item cells from that copy. Fill runs from Open and
 * again from OnUIResLoaded, because the view may not be loaded yet when Open sets the fields.
 * While rootTransform is null, Fill returns early and the later call fills the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// What a life skill just gathered (fishing, mining, hunting): the items LifeSkillManager
/// collected, copied when the screen opens, and the skill's pool.
/// </summary>
public class LifeSkillResultPanel : UIScene
{
    public const string ResPath = "UI/Panel/LifeSkillResultPanel";

    private LifeSkillType m_type;
    private int m_poolID;
    private readonly List<itemInfo> m_items = new List<itemInfo>();

    public static LifeSkillResultPanel Open(LifeSkillType type, int poolID)
    {
        LifeSkillResultPanel panel = SysPanelUtil.Open<LifeSkillResultPanel>(ResPath);
        panel.m_type = type;
        panel.m_poolID = poolID;
        // Clearing first means a reopened panel shows only this gather's items, not those left
        // from an earlier one.
        panel.m_items.Clear();
        List<itemInfo> got = Singleton<LifeSkillManager>.Instance.getItem;
        if (got != null)
        {
            panel.m_items.AddRange(got);
        }
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<LifeSkillResultPanel>();
    }

    private void Fill()
    {
        if (rootTransform == null)
        {
            return;
        }
        SysPanelUtil.SetText(this, "Type", m_type.ToString());
        Transform grid = rootTransform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        // Old cells are removed before new ones are added, so a refill never shows items twice.
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        foreach (itemInfo item in m_items)
        {
            GameObject cell = new GameObject("Item" + item.m_itemID);
            cell.transform.parent = grid;
            cell.transform.localScale = Vector3.one;
            ItemSet.SetItem(cell, item.m_itemID, (uint)item.m_itemNum, false);
        }
        // Reposition lays out the cells once all of them are under the grid.
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        Fill();
    }
}
