using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The countdown to the next free attribute point, with the points waiting to be added.</summary>
public class AddPointCountDownPanel : UIScene
{
    public const string ResPath = "UI/Panel/AddPointCountDownPanel";

    /// <summary>Points to add and the server time (seconds) of the last free point.</summary>
    public int m_cutpoint;
    public ulong m_lastaddutc;
    private float m_endTime;

    public static AddPointCountDownPanel Open()
    {
        return SysPanelUtil.Open<AddPointCountDownPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<AddPointCountDownPanel>();
    }

    /// <summary>Starts counting down to the next point from the last one (interval: setup "addpoint_interval").</summary>
    public void BegainCountDown()
    {
        int interval = Goods.GoodsValue.GetInt("addpoint_interval", 3600);
        long left = (long)m_lastaddutc + interval - (long)GameTime.GetCurServeTime;
        m_endTime = Time.time + Mathf.Max(0, left);
        SysPanelUtil.SetText(this, "Point", m_cutpoint.ToString());
    }

    public override void OnUpdate()
    {
        int left = Mathf.Max(0, Mathf.CeilToInt(m_endTime - Time.time));
        SysPanelUtil.SetText(this, "Time", string.Format("{0:D2}:{1:D2}", left / 60, left - left / 60 * 60));
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        // The server's answer (Scene's GS2U_action_point_info reader) fills the count and starts the countdown.
        Network.Networker.Instance.SendMessage(new Network.Messages.U2GS_get_action_point_info());
    }
}
