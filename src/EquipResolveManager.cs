using System;
using System.Collections.Generic;
using Common;
using Database;
using Network;
using Network.Messages;

/// <summary>
/// The resource exchange offers (equipment resolved into resources, exchanged for items): the
/// offers the server listed, and how many more times an offer can be taken today.
/// </summary>
public class EquipResolveManager : Singleton<EquipResolveManager>
{
    private List<ExchangeResource> m_exchange = new List<ExchangeResource>();
    private NetMessageReg m_msgReg;
    private bool m_isInit;

    public override void Initialize()
    {
        if (m_isInit)
        {
            return;
        }
        m_isInit = true;
        m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_ResourceExchangeList>(OnNetMessage));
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
        m_exchange.Clear();
    }

    /// <summary>The offers the server listed (empty until it answered).</summary>
    public List<ExchangeResource> GetExchangeResource
    {
        get { return m_exchange; }
    }

    /// <summary>Exchanges of an offer left today: its limit less today's exchanges (no limit: 1).</summary>
    public int GetRemainCount(Cfgsourceshop info)
    {
        if (info == null)
        {
            return 0;
        }
        ExchangeResource offer = m_exchange.Find(e => e.m_id == info.id);
        int limit = offer == null ? 0 : offer.m_limit;
        if (limit <= 0)
        {
            return 1;
        }
        int used = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.ResourceExchange, info.id);
        return Math.Max(0, limit - used);
    }

    /// <summary>Takes the offers (the list asked for, or the stock after an exchange) and shows them
    /// on the open exchange page.</summary>
    private void OnNetMessage(GS2U_ResourceExchangeList msg)
    {
        m_exchange = msg.m_list ?? new List<ExchangeResource>();
        NewShopPanel shop = UIManager.Instance.FindUISceneByType<NewShopPanel>(false);
        if (shop != null && shop.m_ResExchange != null && shop.m_ResExchange.isActiveAndEnabled)
        {
            shop.m_ResExchange.UpdateAll();
        }
    }
}
