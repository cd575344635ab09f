/*
 * Shows the money dungeon's result from one message. Open stores the message and fills the label,
 * and OnUIResLoaded binds the leave button and fills it again, because the label may not exist yet
 * when Open runs.
 */
using System;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

/// <summary>The money dungeon's result: the money gained; leaving closes it and leaves the map.</summary>
public class GoldCopyResult : UIScene
{
    public const string ResPath = "UI/Panel/GoldCopyResult";

    private GS2U_MoneyDungeonCopyMapResult m_result;

    public static GoldCopyResult Open(GS2U_MoneyDungeonCopyMapResult msg)
    {
        GoldCopyResult panel = SysPanelUtil.Open<GoldCopyResult>(ResPath);
        panel.m_result = msg;
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<GoldCopyResult>();
    }

    private void Fill()
    {
        // With a null result, the label keeps the prefab's text.
        if (m_result != null)
        {
            SysPanelUtil.SetText(this, "Money", m_result.m_money.ToString());
        }
    }

    private void Leave()
    {
        // The panel closes before the leave request is sent.
        Close();
        Networker.Instance.SendMessage(new U2GS_LeaveCopyMap());
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnLeave", Leave);
        Fill();
    }
}
