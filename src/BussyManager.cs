/*
 * Keeps the client side of the consignment trade protocol. Initialize registers one handler per
 * server message, Uninitialize disposes that registration, and the public request methods build
 * U2GS messages and send them through Networker. Query, query-info and operation results are
 * passed straight out through the Game.Sig.trade signals. Reference-item replies are cached in
 * m_lastReferenceItem, and deal records in m_history sorted newest first, before the matching
 * OnReferenceItemBack or OnDealRecordBack callback fires. Callers read the cached data through
 * lastReferenceItem, lastReferenceItemID, historyCount and GetHistoryByIndex.
 */
using Network;
using System;
using System.Collections.Generic;
using Network.Messages;
using Common;

public class BussyManager : Singleton<BussyManager>
{
    /// <summary>
    /// Null until Initialize. The null check there keeps repeated calls from registering twice, and
    /// Uninitialize resets it so a later Initialize registers again.
    /// </summary>
    protected NetMessageReg m_msgReg;

    public delegate void DealRecordBack();
    /// <summary>
    /// Public delegate fields, invoked only after a null check, so no subscriber is required.
    /// </summary>
    public DealRecordBack OnDealRecordBack;

    public delegate void ReferenceItemBack(GS2U_ReferenceItem msg);
    public ReferenceItemBack OnReferenceItemBack;

    GS2U_ReferenceItem m_lastReferenceItem = null;
    public GS2U_ReferenceItem lastReferenceItem{
        get { return m_lastReferenceItem; }
    }

    /// <summary>
    /// Id of the first entry in the last reference reply, or 0 when there is no reply or its list
    /// is null or empty.
    /// </summary>
    public UInt32 lastReferenceItemID{
        get {
            if (m_lastReferenceItem != null && m_lastReferenceItem.m_referenceItems != null && m_lastReferenceItem.m_referenceItems.Count > 0)
            {
                return m_lastReferenceItem.m_referenceItems[0].m_itemID;
            }
            return 0;
        }
    }

    List<DealRecord> m_history = null;
    public int historyCount
    {
        // 0 until a deal-record reply with a non-null list has arrived.
        get { return m_history != null?m_history.Count:0; }
    }

    public override void Initialize()
    {
        base.Initialize();
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_QueryTrade>(OnNetMessage),
                NetMessageReg.Bind<GS2U_QueryTradeInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_OpTradeResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ReferenceItem>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DealRecord>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BuyTradeSuccess>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BuyTradeFaild>(OnNetMessage)
                );
        }
    }

    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    public void BackToLoginClearData()
    {
        
    }

    public DealRecord GetHistoryByIndex(int index){
        // No history yet, or an index that is negative or past the end, gives null instead of
        // throwing.
        if (m_history == null || m_history.Count <= index || index <0){
            return null;
        }
        return m_history[index];
    }
    //------net message---------------
    void OnNetMessage(GS2U_QueryTrade msg)
    {
        if (msg == null)
        {
            return;
        }

        Game.Sig.trade.emit_QueryTradeList.Invoke(msg);
    }

    void OnNetMessage(GS2U_QueryTradeInfo msg)
    {
        if (msg == null)
        {
            return;
        }

        Game.Sig.trade.emit_QueryTradeInfo.Invoke(msg);
    }

    void OnNetMessage(GS2U_OpTradeResult msg)
    {
        if (msg == null)
        {
            return;
        }

        Game.Sig.trade.emit_OpTradeResult.Invoke(msg);
    }

    void OnNetMessage(GS2U_ReferenceItem msg)
    {
        if (msg == null)
        {
            return;
        }

        // The reply is cached before the callback, so handlers can also read it through
        // lastReferenceItem.
        m_lastReferenceItem = msg;
        if (OnReferenceItemBack != null)
        {
            OnReferenceItemBack(msg);
        }
    }

    void OnNetMessage(GS2U_DealRecord msg)
    {
        if (msg == null)
        {
            return;
        }

        // The received list replaces the old history and is sorted in place.
        m_history = msg.m_dealRecord;
        if (m_history != null){
            // Descending by m_dealTime: times 5, 9, 7 end up as 9, 7, 5, so index 0 is the newest
            // record.
            m_history.Sort((Network.Messages.DealRecord a, Network.Messages.DealRecord b)
            =>{
                if (b.m_dealTime > a.m_dealTime)
                    return 1;
                else if (b.m_dealTime < a.m_dealTime)
                    return -1;

                return 0;
            });
        }

        if (OnDealRecordBack != null)
        {
            OnDealRecordBack();
        }
    }
    //购买成功
    void OnNetMessage(GS2U_BuyTradeSuccess msg)
    {
        
    }
    //购买失败
    void OnNetMessage(GS2U_BuyTradeFaild msg)
    {
        
    }
    /// <summary>
    /// 请求查询商品
    /// </summary>
    /// <param name="tradeClass"></param>  1:正常商品 2:直接购买商品 3:自身商品
    /// <param name="itemClass"></param>  0:装备 1:道具 2:全部
    /// <param name="itemTypeList"></param> 指定品级
    /// <param name="itemSubType"></param>
    /// <param name="career"></param>   0:任意|1:氏族|2:神族|3:魔族
    /// <param name="minLevel"></param>
    /// <param name="maxLevel"></param>
    /// <param name="quality"></param>  -1为任意
    /// <param name="showCount"></param>
    /// <param name="opCode"></param>
    public void QueryTrade(int tradeClass, int itemClass, List<sbyte> itemTypeList, int itemSubType, int career, int minLevel, 
        int maxLevel, int quality, int showCount, int opCode = 0)
    {
        // Each argument is narrowed by a cast, so values outside byte or sbyte range wrap. A
        // maxLevel of 200 sent as sbyte becomes -56, while -1 passes through unchanged.
        U2GS_QueryTrade query = new U2GS_QueryTrade();
        query.m_tradeClass = (byte)tradeClass;
        query.m_itemClass = (byte)itemClass;
        query.m_itemTypeList = itemTypeList;
        query.m_itemSubType = (sbyte)itemSubType;
        query.m_career = (short)career;
        query.m_itemList = null;
        query.m_itemLvlMin = (sbyte)minLevel;
        query.m_itemLvlMax = (sbyte)maxLevel;
        query.m_itemQuality = (sbyte)quality;
        query.m_oneNumber = (sbyte)showCount;
        query.m_opCode = 1;
        Networker.Instance.SendMessage(query);
    }

    /// <summary>
    /// 序列排序 sortIndex:排序索引 sortType:排序类型 1:时间递减 2:时间递增 3:价格递减 4:价格递增
    /// </summary>
    public void ResultSort(int sortIndex, int sortType, int pageNumber)
    {
        // sortIndex, sortType and pageNumber are each truncated to a byte.
        U2GS_ResultSort result = new U2GS_ResultSort();
        result.m_sortIndex = (byte)sortIndex;
        result.m_pageNumber = (byte)pageNumber;
        result.m_sortType = (byte)sortType;
        result.m_opCode = 1;
        Networker.Instance.SendMessage(result);
    }

    /// <summary>
    /// 请求下一个数据
    /// </summary>
    public void RquestNextPage(int page)
    {
        U2GS_NextResult nextResult = new U2GS_NextResult();
        nextResult.m_pageNumber = (byte)page;
        nextResult.m_opCode = 1;
        Networker.Instance.SendMessage(nextResult);
    }

    public void RequestDealRecord(int pageNumber){
        U2GS_RequestDealRecord rdr = new U2GS_RequestDealRecord();
        // Sends -1 as the per-page count; the page number is sent as a byte.
        rdr.m_oneNumber = -1;
        rdr.m_pageNumber = (byte)pageNumber;
        rdr.m_opCode = 1;
        Networker.Instance.SendMessage(rdr);
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    public void BuyGoods(QueryTradeList info)
    {
        // A null entry sends nothing. Otherwise the entry's order id and sell type identify the
        // purchase.
        if (info == null)
        {
            return;
        }

        U2GS_TradeBuy buy = new U2GS_TradeBuy();
        buy.m_orderID = info.m_orderID;
        buy.m_tradeClass = info.m_sellType;
        buy.m_opCode = 1;
        Networker.Instance.SendMessage(buy);
    }
    /// <summary>
    /// 请求自身道具
    /// </summary>
    public void RequestSelfTrader()
    {
        // A call blocked by the operation cooldown returns without sending.
        if (!OperateCD.OpCdHandle(7,false,5))
        {
            return;
        }

        U2GS_QuerySelfTrade queryselftrade = new U2GS_QuerySelfTrade();
        //包含：1:正常商品 2:直接购买商品 3:自身商品的总合
        queryselftrade.m_tradeClass = 0;
        queryselftrade.m_opCode = 3;
        Networker.Instance.SendMessage(queryselftrade);
    }
    /// <summary>
    /// 查看同类道具
    /// </summary>
    public void RequestOtherTrader(UInt32 itemID)
    {
        // Same cooldown gate as RequestSelfTrader, under its own slot. The reply arrives through
        // the GS2U_ReferenceItem handler, which caches it.
        if (!OperateCD.OpCdHandle(9, false,5))
        {
            return;
        }

        U2GS_ReferenceItem RefItem = new U2GS_ReferenceItem();
        //寄卖商品类型 1:正常商品 2:   直接购买商品 3:自身商品
        RefItem.m_tradeClass = 2;  
        RefItem.m_itemID = itemID;
        RefItem.m_requestNumber = 4;//请求记录条目即返回的条目
        Networker.Instance.SendMessage(RefItem);
    }
}
