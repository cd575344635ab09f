using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The rewards of a finished round of loop tasks: how many tasks the round had, and whether it was the last round.</summary>
public class GetRewardPanel : UIScene
{
    public const string ResPath = "UI/Panel/GetRewardPanel";

    private List<int> m_taskIDs = new List<int>();
    private List<int> m_levels = new List<int>();

    public static GetRewardPanel Open()
    {
        return SysPanelUtil.Open<GetRewardPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<GetRewardPanel>();
    }

    /// <summary>The tasks of the finished round and the levels their rewards are worked out at.</summary>
    public void SetData(List<int> taskIDs, List<int> levels, bool showAll, bool isLast)
    {
        m_taskIDs = taskIDs ?? new List<int>();
        m_levels = levels ?? new List<int>();
        SysPanelUtil.SetText(this, "Count", m_taskIDs.Count.ToString());
        Transform last = rootTransform == null ? null : rootTransform.Find("Last");
        if (last != null)
        {
            last.gameObject.SetActive(isLast);
        }
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
