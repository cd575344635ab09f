using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The king war mirror: its health and the players attacking it.</summary>
public class KingAttributePanel : UIScene
{
    public const string ResPath = "UI/Panel/KingAttributePanel";

    public static KingAttributePanel Open()
    {
        return SysPanelUtil.Open<KingAttributePanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<KingAttributePanel>();
    }

    private uint m_mirrorHp;

    /// <summary>Shows the repaired mirror's health.</summary>
    public void UpdateMirrorHp(Network.Messages.GS2U_KingBattleRepairMirror msg)
    {
        if (msg == null)
        {
            return;
        }
        m_mirrorHp = msg.m_hp;
        SysPanelUtil.SetText(this, "Hp", m_mirrorHp.ToString());
    }

    /// <summary>Fills the screen again from the last values.</summary>
    public void InitPanelData()
    {
        SysPanelUtil.SetText(this, "Hp", m_mirrorHp.ToString());
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
