/*
 * Keeps the client's copy of the word-collecting event: server sync messages replace the stored
 * state and reward list. Reward acknowledgements open an item display, fire OnExChangeCallBack and
 * flag the CollectFont red point for recheck. Initialize must run first, since it registers both
 * message handlers and the backpack-change subscription; Uninitialize disposes and unsubscribes
 * them. CheckRedPointCollectFont decides the red point from daily claim counters and bag contents,
 * and is muted by isPanelOpened, which the panel sets on destroy and relevant item changes clear.
 */
using System.Collections.Generic;
using Common;
using Goods;
using Network;
using UnityEngine;
using Network.Messages;
using Daily;
using Database;
using Game;

/// <summary>
/// 网络消息管理器
/// </summary>
public class CollectFontManager : Singleton<CollectFontManager>
{
    #region CallBack
    public delegate void ExChangeCallBack();
    #endregion
    #region CallBack
    /// <summary>
    /// Last synced event state; null until the first sync arrives, so readers such as the panel
    /// must handle null.
    /// </summary>
    private collectionWords_State m_state = null;
    private List<collectionWords_RewardCfg> m_listRewardCfg;
    public collectionWords_State CollectionWords
    {
        get { return m_state; }
    }
    public List<collectionWords_RewardCfg> ListReward
    {
        get { return m_listRewardCfg; }
    }
    #endregion
    //判断面板是否已打开
    public bool isPanelOpened;
    /// <summary>
    /// Called after a successful reward claim; the panel subscribes its refresh here.
    /// </summary>
    public ExChangeCallBack OnExChangeCallBack;

    #region void
    /// <summary>
    /// 初始化委托函数
    /// </summary>
    protected NetMessageReg m_msgReg = null;
    public override void Initialize()
    {
        base.Initialize();
        // The registration object is created only once, so repeated Initialize calls do not bind
        // the message handlers twice.
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(new[]
			{
					NetMessageReg.Bind<GS2U_CollectionWords_Sync>(Recv_InitCollectFont),
                    NetMessageReg.Bind<GS2U_RequestCollectionWordsAwardAck>(OnNetMessage)
			});
        }
        Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
    }
    /// <summary>
    /// 卸载
    /// </summary>
    public override void Uninitialize()
    {
        base.Uninitialize();
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
    }
    
    /// <summary>
    /// 登录 初始化数据
    /// </summary>
    public void EnterToLoginInitData()
    {
    }
    public void BackToLoginClearData()
    {
    }
    /// <summary>
    /// 请求领取拼字奖励
    /// </summary>
    public void RequstGetReward(int id)
    {
        U2GS_RequestCollectionWordsAward msg = new U2GS_RequestCollectionWordsAward();
        // The matching acknowledgement is handled by OnNetMessage.
        msg.m_requestAwardID = (uint)id;
        Networker.Instance.SendMessage(msg);
    }
    /// <summary>
    /// 接收拼字服务端数据
    /// </summary>
    private void Recv_InitCollectFont(GS2U_CollectionWords_Sync msg)
    {
        // A sync replaces both the state and the reward list wholesale.
        if (msg != null)
        {
            m_state = msg.m_state;
            m_listRewardCfg = msg.m_listRewardCfg;
        }
    }
    /// <summary>
    /// 响应领取奖励
    /// </summary>
    private void OnNetMessage(GS2U_RequestCollectionWordsAwardAck msg)
    {
        // Failed claims and acknowledgements arriving before any sync are ignored; otherwise the
        // reward whose id matches is shown, and the loop stops at the first match.
        if (msg.m_isSuccess && m_listRewardCfg != null)
        {
            for (int i = 0; i < m_listRewardCfg.Count; i++)
            {
                collectionWords_RewardCfg reward = m_listRewardCfg[i];
                if (reward.m_id == msg.m_requestAwardID)
                {
                    List<ShowItemInfo> list_show_item = new List<ShowItemInfo>();
                    for (int k = 0; k < reward.m_listReward.Count; k++)
                    {
                        ShowItemInfo item = new ShowItemInfo();
                        item.id = reward.m_listReward[k].m_itemID;
                        item.num = reward.m_listReward[k].m_count;
                        list_show_item.Add(item);
                    }
                    ItemShowPanel.OpenWithList(list_show_item, false, 0, true);
                    if (OnExChangeCallBack != null)
                    {
                        OnExChangeCallBack();
                    }
                    Singleton<RedPointManager>.Instance.MarkRedPointChange((RedPointType.CollectFont));
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 拼字红点
    /// </summary>
    public bool CheckRedPointCollectFont()
    {
        if (ListReward == null || ListReward.Count == 0) return false;
        for(int i = 0;i<ListReward.Count;i++)
        {
            collectionWords_RewardCfg award = ListReward[i];
            // A reward is claimable when its daily claim count is below m_collect_num and the bag
            // holds at least the required count of every needed item. For example, with
            // m_collect_num 3 and 1 claim so far, needing 2 of an item while holding 1, it is not
            // claimable.
            int count = Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailyType_EveryDay_Get_CollectWordsAward, award.m_id);
            if(count < award.m_collect_num)
            {
                bool enough = true;
                for (int j = 0; j < award.m_listNeed.Count;j++ )
                {
                    itemIdAndCount item = award.m_listNeed[j];
                    int m_count = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(item.m_itemID);
                    if(m_count < item.m_count)
                    {
                        enough = false;
                        break;
                    }
                }
                // The first claimable reward decides the result: the red point lights only while
                // isPanelOpened is false.
                if (enough) return !isPanelOpened;
            }
        }
        return false;
    }
    #endregion

    #region 拼字红点
    private void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        GoodsInfoBase goodsInfo = null;
        // The update names a bag and slot; the goods now in that slot are looked up, and an empty
        // slot leaves goodsInfo null.
        BackpackInfo backpackInfo = Singleton<BackpackInfoManager>.Instance.GetBackpackInfoByType((ContainerType)bagType);
        backpackInfo.m_goodsOfIndex.TryGetValue(sortId, out goodsInfo);
        if (goodsInfo != null)
        {
            Cfgitem cfg = Cfgitem.Get((int)goodsInfo.m_id);
            if (cfg != null)
            {
                if (cfg.itemType == 55)                 //拼字
                {
                    // A change to an item of type 55 re-enables the red point by clearing
                    // isPanelOpened, then asks for a recheck.
                    Singleton<CollectFontManager>.Instance.isPanelOpened = false;
                    Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.CollectFont);
                }
            }
        }
    }
    #endregion
}
