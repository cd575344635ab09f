/*
 * Server messages update the score, the gem list, the selected cell, the countdown and the latest
 * buff name, and most of them redraw the board through Refresh. The countdown is kept as the
 * seconds left at a base time, so OnUpdate works out the shown value every frame without further
 * messages. A gem click only sends a select request. The highlight moves when the Select answer
 * arrives, and a Link or ResetGem message clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The date dungeon's link game: the board of gems, the score, the time left and the active
/// buffs as the server reports them. Clicking a gem selects it (the server answers whether it
/// linked).
/// </summary>
public class EliminatePanel : UIScene
{
    public const string ResPath = "UI/Panel/EliminatePanel";

    private int m_score;
    private int m_timeLeft;
    /// <summary>
    /// Time.time when m_timeLeft was last set; the time still left is m_timeLeft less the whole
    /// seconds since then.
    /// </summary>
    private float m_timeBase;
    private List<int> m_gems = new List<int>();
    /// <summary>
    /// Board index of the selected gem, -1 for none.
    /// </summary>
    private int m_selected = -1;
    private string m_buff = string.Empty;

    public static EliminatePanel Open(GS2U_DateLink_Welcome_Sync msg)
    {
        EliminatePanel panel = SysPanelUtil.Open<EliminatePanel>(ResPath);
        if (msg != null)
        {
            // A new game starts at zero score; with a null message the earlier values stay.
            panel.m_score = 0;
            panel.SetTime(msg.m_time);
            panel.m_gems = msg.m_gemList != null ? new List<int>(msg.m_gemList) : new List<int>();
        }
        panel.Refresh();
        return panel;
    }

    public static void ClosePanel()
    {
        SysPanelUtil.Close<EliminatePanel>();
    }

    private void SetTime(int seconds)
    {
        m_timeLeft = seconds;
        m_timeBase = Time.time;
    }

    public void GS2U_DateLink_MainTime_Sync(GS2U_DateLink_MainTime_Sync msg)
    {
        SetTime(msg.m_time);
        Refresh();
    }

    public void GS2U_DateLink_BuffAddTime_Sync(GS2U_DateLink_BuffAddTime_Sync msg)
    {
        // Adds the buff's seconds to what is left now. For example, 60 seconds set 10.7 s ago plus
        // a 15-second buff gives 60 - 10 + 15 = 65 from now.
        SetTime(m_timeLeft - (int)(Time.time - m_timeBase) + msg.m_time);
        ShowBuff("AddTime");
    }

    public void GS2U_DateLink_BuffBuff_Sync(GS2U_DateLink_BuffBuff_Sync msg)
    {
        ShowBuff("Buff");
    }

    public void GS2U_DateLink_BuffPower_Sync(GS2U_DateLink_BuffPower_Sync msg)
    {
        ShowBuff("Power");
    }

    public void GS2U_DateLink_DeduffBuff_Sync(GS2U_DateLink_DeduffBuff_Sync msg)
    {
        ShowBuff("Debuff");
    }

    public void DateLink_BuffAddScore(GS2U_DateLink_BuffAddScore_Sync msg)
    {
        // Adds to the score here, while the Link message replaces it with the server's total.
        m_score += msg.m_score;
        ShowBuff("AddScore");
    }

    public void DateLink_Link(GS2U_DateLink_Link_Sync msg)
    {
        m_score = msg.m_score;
        if (msg.m_gemList != null)
        {
            m_gems = new List<int>(msg.m_gemList);
        }
        m_selected = -1;
        Refresh();
    }

    public void DateLink_Select(GS2U_DateLink_Select_Ack msg)
    {
        m_selected = msg.m_index;
        Refresh();
    }

    public void DateLink_ResetGem(GS2U_DateLink_ResetGem_Sync msg)
    {
        m_gems = msg.m_gemList != null ? new List<int>(msg.m_gemList) : new List<int>();
        m_selected = -1;
        Refresh();
    }

    private void ShowBuff(string buff)
    {
        m_buff = buff;
        Refresh();
    }

    private void SelectGem(int index)
    {
        U2GS_DateLink_Select_Request msg = new U2GS_DateLink_Select_Request();
        msg.m_index = index;
        Networker.Instance.SendMessage(msg);
    }

    private void Refresh()
    {
        if (rootTransform == null)
        {
            return;
        }
        SysPanelUtil.SetText(this, "Score", m_score.ToString());
        SysPanelUtil.SetText(this, "Buff", m_buff);
        Transform board = rootTransform.Find("Board");
        if (board == null)
        {
            return;
        }
        for (int i = 0; i < board.childCount; ++i)
        {
            Transform cell = board.GetChild(i);
            // A cell shows only for a gem value above zero; cells past the end of the list, or
            // with a value of 0 or less, are hidden.
            bool has = i < m_gems.Count && m_gems[i] > 0;
            cell.gameObject.SetActive(has);
            if (!has) continue;
            UISprite sprite = cell.GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = "Gem_" + m_gems[i];
            Transform sel = cell.Find("Select");
            if (sel != null) sel.gameObject.SetActive(i == m_selected);
            // Copies the loop index so each handler keeps its own cell; assigning onClick replaces
            // the handler from an earlier Refresh instead of adding another.
            int index = i;
            UIEventListener.Get(cell.gameObject).onClick = delegate { SelectGem(index); };
        }
    }

    protected override void OnUIResLoaded()
    {
        Refresh();
    }

    public override void OnUpdate()
    {
        // Clamped at zero, so the label stops at 0 once time runs out.
        int left = Mathf.Max(0, m_timeLeft - (int)(Time.time - m_timeBase));
        SysPanelUtil.SetText(this, "Time", left.ToString());
    }
}
