using System;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The lucky wheel of the activity hub: the player's draws left and the last prize, from the
/// server's wheel state and draw results; the hub's red point shows while draws are left.
/// </summary>
public class LuckyWheelManager : Singleton<LuckyWheelManager>
{
    public int leftDrawCount;
    public int lastPrizeItemID;

    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_SelfDialInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LuckyDrawResult>(OnNetMessage));
    }

    public override void Uninitialize()
    {
        if (!m_isInit)
        {
            return;
        }
        m_isInit = false;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>Back to login: the role's draws left and last prize are dropped.</summary>
    public void BackToLoginClearData()
    {
        leftDrawCount = 0;
        lastPrizeItemID = 0;
    }

    public void RequestSelfDialInfo()
    {
        Networker.Instance.SendMessage(new U2GS_SelfDialInfo_Request());
    }

    public void RequestDraw()
    {
        if (leftDrawCount > 0)
        {
            Networker.Instance.SendMessage(new U2GS_LuckyDraw_Request());
        }
    }

    public bool CheckLuckyWheelRedPoint()
    {
        return leftDrawCount > 0;
    }

    private void RefreshPanel()
    {
        OperationActivity.OperationActivityPanel panel = UIManager.Instance.FindUISceneByType<OperationActivity.OperationActivityPanel>(false);
        if (panel != null && panel.m_luckyWheel != null)
        {
            panel.m_luckyWheel.UpdteWheelPanel();
        }
    }

    private void OnNetMessage(GS2U_SelfDialInfo msg)
    {
        leftDrawCount = msg.m_leftCount;
        // The hub's wheel tab asked for this state: its page opens with it (as the group buy's does).
        OperationActivity.OperationActivityPanel panel = UIManager.Instance.FindUISceneByType<OperationActivity.OperationActivityPanel>(false);
        if (panel != null)
        {
            panel.OpenPanel(OperationActivity.OperationActivityType.DialDiamond, null);
        }
        RefreshPanel();
    }

    private void OnNetMessage(GS2U_LuckyDrawResult msg)
    {
        lastPrizeItemID = msg.m_itemID;
        leftDrawCount = msg.m_leftCount;
        RefreshPanel();
    }
}
