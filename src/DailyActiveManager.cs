using System;
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;

/// <summary>
/// The daily activity (liveness) rewards and the resource retrieval of missed activities: whether
/// a liveness reward waits to be claimed, the retrievable resources the server listed (passed on
/// through Sig.player.RefindRes), and the experience last shown for the endless map.
/// </summary>
public class DailyActiveManager : Singleton<DailyActiveManager>
{
    public bool haveNoGetedReward;
    public List<RefindResInfo> RefindResList;
    public int NeverShopExp;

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
            NetMessageReg.Bind<RefindResList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_InitDailyActiveInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_UpdateDailyActiveInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_ReceiveDailyActiveAwardResult>(OnNetMessage));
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
        RefindResList = null;
        haveNoGetedReward = false;
    }

    /// <summary>Back to login: the role's reward mark and retrievable resources are dropped.</summary>
    public void BackToLoginClearData()
    {
        RefindResList = null;
        haveNoGetedReward = false;
        NeverShopExp = 0;
    }

    private void OnNetMessage(RefindResList msg)
    {
        RefindResList = msg.m_resList;
        Game.Sig.player.emit_RefindRes(RefindResList);
    }

    private void OnNetMessage(GS2U_InitDailyActiveInfo msg)
    {
        haveNoGetedReward = msg.m_canReceive;
    }

    private void OnNetMessage(GS2U_UpdateDailyActiveInfo msg)
    {
        haveNoGetedReward = msg.m_canReceive;
    }

    private void OnNetMessage(GS2U_ReceiveDailyActiveAwardResult msg)
    {
        haveNoGetedReward = msg.m_canReceive;
    }
}
