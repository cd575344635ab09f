using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Goods;

/// <summary>
/// Shows a list of items just gained (a grid of item icons with counts, each with its describe
/// under it when it has one); it closes on a click
/// or, when asked, by itself after closeTime seconds.
/// </summary>
public class ItemShowPanel : UIScene
{
    public const string ResPath = "UI/Panel/ItemShowPanel";

    private List<ShowItemInfo> m_items = new List<ShowItemInfo>();
    private float m_closeAt = -1f;

    public static ItemShowPanel OpenWithList(List<ShowItemInfo> items, bool autoClose = false, float closeTime = 0f, bool showTitle = true)
    {
        ItemShowPanel panel = SysPanelUtil.Open<ItemShowPanel>(ResPath);
        panel.m_items = items ?? new List<ShowItemInfo>();
        panel.m_closeAt = autoClose && closeTime > 0f ? Time.time + closeTime : -1f;
        Transform title = panel.rootTransform == null ? null : panel.rootTransform.Find("Title");
        if (title != null) title.gameObject.SetActive(showTitle);
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<ItemShowPanel>();
    }

    private void Fill()
    {
        Transform grid = rootTransform == null ? null : rootTransform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        // Each cell is a copy of the view's Cell, whose Describe is the line under the item.
        GameObject template = rootTransform.Find("Cell").gameObject;
        foreach (ShowItemInfo info in m_items)
        {
            GameObject cell = NGUITools.AddChild(grid.gameObject, template);
            cell.name = "Item" + info.id;
            cell.SetActive(true);
            // The describe (a critical's multiplier, a box); a cell without one shows none.
            bool hasDescribe = !string.IsNullOrEmpty(info.describe);
            UILabel describe = cell.transform.Find("Describe").GetComponent<UILabel>();
            describe.gameObject.SetActive(hasDescribe);
            describe.text = hasDescribe ? info.describe : string.Empty;
            // Ids below 30000 are items; 30000 to 99999 are equipment pieces; 100000 and up are
            // runes, each drawn in its own kind of cell with the quality the caller gave.
            if (info.id < 30000)
            {
                ItemSet.SetItem(cell, (int)info.id, info.num, info.isBind != 0);
            }
            else
            {
                // A rune's or a piece's cell shows its count as an item's does (above 1).
                GameObject box = info.id >= 100000 ? ItemSet.SetRune(cell, (int)info.id, false, info.isBind != 0, info.quality)
                    : ItemSet.SetEquip(cell, (int)info.id, false, info.isBind != 0, info.quality);
                UILabel numLabel = box == null ? null : ItemManagement.GetItemNum(box.transform);
                if (numLabel != null && info.num > 1) { numLabel.enabled = true; numLabel.text = info.num.ToString(); }
            }
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "Bg", Close);
        Fill();
    }

    public override void OnUpdate()
    {
        if (m_closeAt > 0f && Time.time >= m_closeAt)
        {
            Close();
        }
    }
}
