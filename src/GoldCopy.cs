/*
 * Shows the money dungeon's progress from one GS2U_MoneyDungeonInfo message. Open stores the
 * message and an end time, then fills the labels; OnUIResLoaded fills them again once the prefab
 * is loaded. OnUpdate redraws the countdown every frame from the stored end time alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// The money dungeon's progress: the chapter, the time left, and for each monster kind how many
/// of them were killed, as GS2U_MoneyDungeonInfo reports.
/// </summary>
public class GoldCopy : UIScene
{
    public const string ResPath = "UI/Panel/GoldCopy";

    private GS2U_MoneyDungeonInfo m_info;
    private float m_endTime;

    public static GoldCopy Open(GS2U_MoneyDungeonInfo msg)
    {
        GoldCopy panel = SysPanelUtil.Open<GoldCopy>(ResPath);
        panel.m_info = msg;
        // The server's remaining seconds become an absolute end on Time.time. A null message makes
        // the end now, which shows 00:00.
        panel.m_endTime = Time.time + (msg == null ? 0 : msg.m_leftSeconds);
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<GoldCopy>();
    }

    private void Fill()
    {
        // rootTransform can still be null when Open calls Fill before the prefab loads; the call
        // from OnUIResLoaded covers that case.
        if (m_info == null || rootTransform == null)
        {
            return;
        }
        SysPanelUtil.SetText(this, "Chapter", string.Format("{0}/{1}", m_info.m_curChapter, m_info.m_maxChapter));
        SysPanelUtil.SetText(this, "LeftCount", m_info.m_curLeftCount.ToString());
        Transform list = rootTransform.Find("Monsters");
        if (list == null || m_info.m_listMonsterID == null)
        {
            return;
        }
        // The prefab's child rows are reused in order. Rows past the monster list are hidden, and
        // monsters past the last row are not shown.
        for (int i = 0; i < list.childCount; ++i)
        {
            Transform row = list.GetChild(i);
            bool has = i < m_info.m_listMonsterID.Count;
            row.gameObject.SetActive(has);
            if (!has) continue;
            Database.Cfgmonster cfg = Database.Cfgmonster.Get(m_info.m_listMonsterID[i]);
            UILabel name = row.Find("Name") == null ? null : row.Find("Name").GetComponent<UILabel>();
            if (name != null) name.text = cfg == null ? m_info.m_listMonsterID[i].ToString() : cfg.ShowName;
            // The kill and max lists may be null or shorter than the id list. A missing entry
            // reads as 0, giving for example "3/0".
            int kill = m_info.m_listMonsterCountKill != null && i < m_info.m_listMonsterCountKill.Count ? m_info.m_listMonsterCountKill[i] : 0;
            int max = m_info.m_listMonsterCountMax != null && i < m_info.m_listMonsterCountMax.Count ? m_info.m_listMonsterCountMax[i] : 0;
            UILabel count = row.Find("Count") == null ? null : row.Find("Count").GetComponent<UILabel>();
            if (count != null) count.text = string.Format("{0}/{1}", kill, max);
        }
    }

    protected override void OnUIResLoaded()
    {
        Fill();
    }

    public override void OnUpdate()
    {
        // Partial seconds round up and the count stops at 0. For example, 125.3 s left gives 126,
        // shown as 02:06.
        int left = Mathf.Max(0, Mathf.CeilToInt(m_endTime - Time.time));
        SysPanelUtil.SetText(this, "Time", string.Format("{0:D2}:{1:D2}", left / 60, left - left / 60 * 60));
    }
}
