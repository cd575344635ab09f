/*
 * Shows a score and a countdown for the date treasure hunt, and moves monster marks on a small
 * map, from server messages. Open and ResetFindTreasure set the countdown's start, the seconds
 * left plus the Time.time they arrived. OnUpdate works out the remaining time from those every
 * frame, while Refresh writes only the score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

/// <summary>
/// The date dungeon's treasure hunt: the score and time left, and the positions of the guarding
/// monsters on a small map, as the server reports them.
/// </summary>
public class DateFindTreasure : UIScene
{
    public const string ResPath = "UI/Panel/DateFindTreasure";

    private int m_score;
    private int m_timeLeft;
    private float m_timeBase;

    public static DateFindTreasure Open(GS2U_DateFindTreasure_Welcome_Sync msg)
    {
        DateFindTreasure panel = SysPanelUtil.Open<DateFindTreasure>(ResPath);
        // With a null message the score and countdown keep whatever values they already had.
        if (msg != null)
        {
            panel.m_score = 0;
            panel.m_timeLeft = msg.m_time;
            panel.m_timeBase = Time.time;
        }
        panel.Refresh();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<DateFindTreasure>();
    }

    /// <summary>Moves the monster marks of the small map.</summary>
    public void ReffushMonsterPos(GS2U_MonsterMoveSync msg)
    {
        Transform map = rootTransform == null ? null : rootTransform.Find("Map");
        if (map == null || msg == null || msg.m_monsterPosList == null)
        {
            return;
        }
        // Mark i follows position i: with 3 marks and 2 positions the third mark is hidden, and
        // positions beyond the number of marks are not shown. The server's x and z become the
        // mark's local x and y.
        for (int i = 0; i < map.childCount; ++i)
        {
            Transform mark = map.GetChild(i);
            bool has = i < msg.m_monsterPosList.Count;
            mark.gameObject.SetActive(has);
            if (has)
            {
                mark.localPosition = new Vector3(msg.m_monsterPosList[i].m_x, msg.m_monsterPosList[i].m_z, 0f);
            }
        }
    }

    public void RefreshSocre(GS2U_Date_FindTreasure_Sync msg)
    {
        m_score = msg.m_score;
        Refresh();
    }

    public void ResetFindTreasure(GS2U_Date_ResetFindTreasure_Sync msg)
    {
        m_score = 0;
        m_timeLeft = msg.m_time;
        m_timeBase = Time.time;
        Refresh();
    }

    private void Refresh()
    {
        SysPanelUtil.SetText(this, "Score", m_score.ToString());
    }

    protected override void OnUIResLoaded()
    {
        Refresh();
    }

    public override void OnUpdate()
    {
        // Elapsed seconds are truncated before subtracting: 90 s received 30.7 s ago shows 60. The
        // value stops at 0.
        int left = Mathf.Max(0, m_timeLeft - (int)(Time.time - m_timeBase));
        SysPanelUtil.SetText(this, "Time", left.ToString());
    }
}
