/*
 * Opening the notice sets its text and a close deadline two seconds ahead. The per-frame update
 * closes it once the clock passes that deadline, and a click on the background closes it sooner.
 */
using System;
using UnityEngine;
using Common;

/// <summary>A short notice of a date-game reward (score gained, board reset), closed by a click or after a while.</summary>
public class EggRewardPanel : UIScene
{
    public const string ResPath = "UI/Panel/EggRewardPanel";
    public const float ShowSeconds = 2f;

    private string m_text = string.Empty;
    private float m_closeTime;

    public static EggRewardPanel Open(string text)
    {
        EggRewardPanel panel = SysPanelUtil.Open<EggRewardPanel>(ResPath);
        panel.m_text = text ?? string.Empty;
        panel.m_closeTime = Time.time + ShowSeconds;
        SysPanelUtil.SetText(panel, "Text", panel.m_text);
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<EggRewardPanel>();
    }

    protected override void OnUIResLoaded()
    {
        // Writes the text stored by Open again, so the loaded view shows it whether the view loads
        // before or after Open ran.
        SysPanelUtil.SetText(this, "Text", m_text);
        SysPanelUtil.OnClick(this, "Bg", Close);
    }

    public override void OnUpdate()
    {
        if (Time.time >= m_closeTime)
        {
            Close();
        }
    }
}
