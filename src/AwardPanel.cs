using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// The rewards just claimed from an activity: a grid of the items (currencies shown as their
/// item), with a banner for the first-recharge gift. A click closes it.
/// </summary>
public class AwardPanel : UIScene
{
    public const string ResPath = "UI/Panel/AwardPanel";

    /// <summary>One reward: an item id (or a currency's item id) and its count.</summary>
    public class Award
    {
        public int id;
        public int num;

        public Award(int id, int num)
        {
            this.id = id;
            this.num = num;
        }
    }

    private List<Award> m_awards = new List<Award>();
    private bool m_firstRecharge;

    /// <summary>Orders activity reward items as the item table does (by id).</summary>
    public static int SortAward(ActivitySuccessItem a, ActivitySuccessItem b)
    {
        if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
        return a.m_itemID.CompareTo(b.m_itemID);
    }

    public static AwardPanel Open(List<Award> awards, bool firstRecharge)
    {
        AwardPanel panel = SysPanelUtil.Open<AwardPanel>(ResPath);
        panel.m_awards = awards ?? new List<Award>();
        panel.m_firstRecharge = firstRecharge;
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<AwardPanel>();
    }

    private void Fill()
    {
        if (rootTransform == null)
        {
            return;
        }
        Transform banner = rootTransform.Find("FirstRecharge");
        if (banner != null) banner.gameObject.SetActive(m_firstRecharge);
        Transform grid = rootTransform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        foreach (Award award in m_awards)
        {
            GameObject cell = new GameObject("Award" + award.id);
            cell.transform.parent = grid;
            cell.transform.localScale = Vector3.one;
            ItemSet.SetItem(cell, award.id, (uint)Math.Max(0, award.num), false);
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "Bg", Close);
        SysPanelUtil.OnClick(this, "BtnOk", Close);
        Fill();
    }
}
