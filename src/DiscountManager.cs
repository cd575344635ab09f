/*
 * Client-side state for a group-buy discount shop activity. It registers three server message
 * handlers and turns their payloads into two kinds of entries: goods, each with five items and
 * five discount tiers, and score rewards, each with five awards. It then refreshes the
 * operation-activity UI. Initialize must run before any handler can fire. The open message fills
 * the lists, and the buy and reward acks then patch counts, scores and reward states in place. The
 * Request methods send the matching client messages, and the getters let panels look up entries,
 * pick a tier, format a discount and check for claimable rewards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Network;
using Network.Messages;
using Common;
using PelnoTra;
using OperationActivity;
using Locale;

public class DiscountManager : Singleton<DiscountManager> {

    /// <summary>
    /// Holds the handler registration while m_isInit is true; Initialize and Uninitialize keep the
    /// two in step so handlers are bound at most once.
    /// </summary>
    private NetMessageReg m_msgReg;
    private bool m_isInit;

    /// <summary>
    /// Item id and count pair, used for both goods contents and score-reward contents and turned
    /// into AwardPanel.Award entries when shown.
    /// </summary>
    public class ItemInfo
    {
        public int id;
        public int num;

        public ItemInfo() { }

        public ItemInfo(int _id, int _num)
        {
            id = _id;
            num = _num;
        }
    }

    /// <summary>
    /// One discount tier: discount applies once a purchase count reaches needCount, as chosen by
    /// GetDiscountByCount.
    /// </summary>
    public class DiscountInfo
    {
        public int discount;
        public ulong needCount;

        public DiscountInfo() { }

        public DiscountInfo(int _discount, ulong _needCount)
        {
            discount = _discount;
            needCount = _needCount;
        }
    }

    /// <summary>
    /// goodsInfo keeps the raw server record. leftBuyCount starts at its m_collect_num and is
    /// lowered by personal counts and successful buys. tottleBuyCount is overwritten from server
    /// counts.
    /// </summary>
    public class GroupBuyInfo
    {
        public int id;
        public List<ItemInfo> items;
        public List<DiscountInfo> discounts;
        public GroupBuyGoodsInfo goodsInfo;
        public int leftBuyCount;
        public ulong tottleBuyCount;
    }

    /// <summary>
    /// state is 0 when the score threshold is met, 1 when below it, and 2 once the server lists or
    /// acknowledges the id; the recomputation passes never lower a 2.
    /// </summary>
    public class ScoreAward
    {
        public int id;
        public ulong score;
        public List<ItemInfo> awards;
        public int state;
    }

    public List<GroupBuyInfo> groupBuyInfos = new List<GroupBuyInfo>();
    public List<ScoreAward> scoreAwards = new List<ScoreAward>();
    /// <summary>
    /// Personal score, set by the open message and replaced by each goods buy ack.
    /// </summary>
    public ulong tottalScore;

    public string texturePath = "";
    /// <summary>
    /// All three times are derived in the open-message handler; zero in any of them makes
    /// ActivityValid false, as after ClearData.
    /// </summary>
    public ulong activityStartTime;
    public ulong activityEndTime;
    public ulong getAwardEndTime;

    private bool activityValid = false;
    public bool ActivityValid
    {
        get
        {
            if (activityStartTime <= 0 || activityEndTime <= 0 || getAwardEndTime <= 0)
            {
                return false;
            }
            else
            {
                // The window runs from activityStartTime to getAwardEndTime inclusive, so
                // activityEndTime only has to be nonzero. The result is cached in activityValid,
                // which the open-message handler also reads.
                activityValid = ((activityStartTime <= GameTime.GetCurServeTime && getAwardEndTime >= GameTime.GetCurServeTime) ? true : false);
            }
            return activityValid;
        }
    }

    // ==================================

    public override void Initialize()
    {
        // Guard against double registration when Initialize is called more than once.
        if (!m_isInit)
        {
            RegistMsg();
            m_isInit = true;
        }
    }

    // ==================================

    public override void Uninitialize()
    {
        if (m_isInit)
        {
            UnRegistMsg();
            m_isInit = false;
        }
    }

    // ==================================

	public void ClearData()
	{
        // Returns the data to the state that makes ActivityValid false, but leaves the message
        // handlers registered.
        groupBuyInfos.Clear();
        tottalScore = 0;
        texturePath = "";
        getAwardEndTime = 0;
        activityEndTime = 0;
        scoreAwards.Clear();
        activityValid = false;
        activityStartTime = 0;
	}

    #region Regist and UnRegist Net Msg

    // ==================================

    private void RegistMsg()
    {
        // All three bindings point at OnNetMessage; overload resolution picks the handler for each
        // message type. Disposing m_msgReg removes them again.
        m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
		{
            NetMessageReg.Bind<GS2U_GroupBuyWhenOpen>(OnNetMessage),
            NetMessageReg.Bind<GS2U_GroupBuyRewardBuyAck>(OnNetMessage),
            NetMessageReg.Bind<GS2U_GroupBuyGoodsBuyAck>(OnNetMessage)
        });
    }

    // ==================================
    private void UnRegistMsg()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
        }

        m_msgReg = null;
    }

    #endregion

    #region Net Msg Receive

    // ============ 折扣商店：活动开启数据返回
    private void OnNetMessage(GS2U_GroupBuyWhenOpen msg)
    {
        if (msg == null)
            return;
        texturePath = msg.m_image;
        // Start is the fixed offset plus m_open_time. The two later times add m_limit_time and
        // m_score_add_time scaled by 3600, so m_limit_time 2 and m_score_add_time 1 give end =
        // start + 7200 and award end = end + 3600.
        activityStartTime = 62167219200 + msg.m_open_time;
        activityEndTime = activityStartTime + msg.m_limit_time * 3600;
        getAwardEndTime = activityEndTime + msg.m_score_add_time * 3600;
        // Same test as ActivityValid, run now so the m_state 1 branch below sees the new times.
        activityValid = ((activityStartTime <= GameTime.GetCurServeTime && getAwardEndTime >= GameTime.GetCurServeTime) ? true : false);

        // A null goods list keeps the previous entries; a non-null one replaces all of them.
        if(msg.m_goodsListInfo != null)
        {
            groupBuyInfos.Clear();
            GroupBuyInfo goodsInfo = null;
            for(int i = 0; i < msg.m_goodsListInfo.Count; i++)
            {
                goodsInfo = new GroupBuyInfo();
                goodsInfo.id = msg.m_goodsListInfo[i].m_id;
                goodsInfo.goodsInfo = msg.m_goodsListInfo[i];
                // Every goods gets exactly five item entries and five tier entries in slot order,
                // whatever their values, so later loops and popups always see five.
                goodsInfo.items = new List<ItemInfo>();
                goodsInfo.items.Add(new ItemInfo(msg.m_goodsListInfo[i].m_item1_id, msg.m_goodsListInfo[i].m_item1_num));
                goodsInfo.items.Add(new ItemInfo(msg.m_goodsListInfo[i].m_item2_id, msg.m_goodsListInfo[i].m_item2_num));
                goodsInfo.items.Add(new ItemInfo(msg.m_goodsListInfo[i].m_item3_id, msg.m_goodsListInfo[i].m_item3_num));
                goodsInfo.items.Add(new ItemInfo(msg.m_goodsListInfo[i].m_item4_id, msg.m_goodsListInfo[i].m_item4_num));
                goodsInfo.items.Add(new ItemInfo(msg.m_goodsListInfo[i].m_item5_id, msg.m_goodsListInfo[i].m_item5_num));

                goodsInfo.discounts = new List<DiscountInfo>();
                goodsInfo.discounts.Add(new DiscountInfo(msg.m_goodsListInfo[i].m_rebate1_price, 
                    (ulong)msg.m_goodsListInfo[i].m_rebate1_num));
                goodsInfo.discounts.Add(new DiscountInfo(msg.m_goodsListInfo[i].m_rebate2_price, 
                    (ulong)msg.m_goodsListInfo[i].m_rebate2_num));
                goodsInfo.discounts.Add(new DiscountInfo(msg.m_goodsListInfo[i].m_rebate3_price, 
                    (ulong)msg.m_goodsListInfo[i].m_rebate3_num));
                goodsInfo.discounts.Add(new DiscountInfo(msg.m_goodsListInfo[i].m_rebate4_price, 
                    (ulong)msg.m_goodsListInfo[i].m_rebate4_num));
                goodsInfo.discounts.Add(new DiscountInfo(msg.m_goodsListInfo[i].m_rebate5_price, 
                    (ulong)msg.m_goodsListInfo[i].m_rebate5_num));

                goodsInfo.tottleBuyCount = msg.m_goodsListInfo[i].m_buy_count;
                // Starting value only; the personal goods list below may lower it.
                goodsInfo.leftBuyCount = goodsInfo.goodsInfo.m_collect_num;
                groupBuyInfos.Add(goodsInfo);
            }
            // Keeps goods in ascending id order for display.
            groupBuyInfos.Sort(SortGoodsByID);
        }

        // Rebuilt entries start with state 0. A null reward list keeps the existing entries and
        // their states.
        if(msg.m_rewardListInfo != null)
        {
            scoreAwards.Clear();
            ScoreAward info = null;
            for(int i = 0; i < msg.m_rewardListInfo.Count; i++)
            {
                info = new ScoreAward();
                info.id = msg.m_rewardListInfo[i].m_id;
                info.score = msg.m_rewardListInfo[i].m_score;
                info.awards = new List<ItemInfo>();
                info.awards.Add(new ItemInfo(msg.m_rewardListInfo[i].m_reward1_id,
                    msg.m_rewardListInfo[i].m_reward1_num));
                info.awards.Add(new ItemInfo(msg.m_rewardListInfo[i].m_reward2_id,
                    msg.m_rewardListInfo[i].m_reward2_num));
                info.awards.Add(new ItemInfo(msg.m_rewardListInfo[i].m_reward3_id,
                    msg.m_rewardListInfo[i].m_reward3_num));
                info.awards.Add(new ItemInfo(msg.m_rewardListInfo[i].m_reward4_id,
                    msg.m_rewardListInfo[i].m_reward4_num));
                info.awards.Add(new ItemInfo(msg.m_rewardListInfo[i].m_reward5_id,
                    msg.m_rewardListInfo[i].m_reward5_num));
                scoreAwards.Add(info);
            }
        }

        tottalScore = msg.m_personalScore;

        if(scoreAwards  != null)
        {
            if(msg.m_rewardPersonalListInfo != null)
            {
                // Any reward id in the personal list becomes state 2. Ids with no matching entry
                // are ignored.
                for(int i = 0; i < msg.m_rewardPersonalListInfo.Count; i++)
                {
                    for(int j = 0; j < scoreAwards.Count; j++)
                    {
                        if(msg.m_rewardPersonalListInfo[i] == scoreAwards[j].id)
                        {
                            scoreAwards[j].state = 2;
                        }
                    }
                }
            }
            // Example: personal score 150 with thresholds 100 and 200 gives states 0 and 1, unless
            // an entry is already 2.
            for(int i = 0; i < scoreAwards.Count; i++)
            {
                if(scoreAwards[i].state < 2)
                {
                    scoreAwards[i].state = msg.m_personalScore >= scoreAwards[i].score ? 0 : 1;
                }
            }
            // Sorting by state then score puts reachable rewards first.
            scoreAwards.Sort(SortScoreAward);
        }

        if(groupBuyInfos != null && msg.m_goodsPersonalListInfo != null)
        {
            for(int i = 0; i < msg.m_goodsPersonalListInfo.Count; i++)
            {
                for(int j = 0; j < groupBuyInfos.Count; j++)
                {
                    if(groupBuyInfos[j].id == msg.m_goodsPersonalListInfo[i].m_id)
                    {
                        // Remaining = m_collect_num minus the personal count, floored at 0: 5 and
                        // 3 give 2, while 3 and 5 give 0.
                        groupBuyInfos[j].leftBuyCount = groupBuyInfos[j].goodsInfo.m_collect_num > msg.m_goodsPersonalListInfo[i].m_count ? groupBuyInfos[j].goodsInfo.m_collect_num - msg.m_goodsPersonalListInfo[i].m_count : 0;
                    }
                }
            }
        }

        // State 2 opens the activity panel on the group-buy tab if it exists. State 1 removes that
        // tab once the window has closed, or refreshes a visible discount panel.
        if(msg.m_state == 2)
        {
            OperationActivityPanel oap = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
            if (oap)
            {
                oap.OpenPanel(OperationActivityType.GroupBuy, null);
            }
        }
        else if (msg.m_state == 1)
        {
            OperationActivityPanel oap = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
            if (!activityValid && oap)
            {
                oap.DestroyToggle(OperationActivityType.GroupBuy);
            }
            else if (oap && oap.m_discountPanel && oap.m_discountPanel.gameObject.activeSelf)
            {
                oap.m_discountPanel.UpdatePanel();
            }
        }
    }

    // ============ 折扣商店：积分奖励领取成功
    private void OnNetMessage(GS2U_GroupBuyRewardBuyAck msg)
    {
        if (msg == null)
            return;
        // The popup list stays empty unless a reward entry matches msg.m_id.
        List<AwardPanel.Award> awardList = new List<AwardPanel.Award>();
        AwardPanel.Award award = null;
        if(scoreAwards != null)
        {
            for(int i = 0; i < scoreAwards.Count; i++)
            {
                if(scoreAwards[i].id == msg.m_id)
                {
                    // The acknowledged reward becomes state 2, so it sorts to the end and no
                    // longer counts for CheckCanGetAward.
                    scoreAwards[i].state = 2;
                    for(int j = 0; j < scoreAwards[i].awards.Count; j++)
                    {
                        award = new AwardPanel.Award(scoreAwards[i].awards[j].id, scoreAwards[i].awards[j].num);
                        awardList.Add(award);
                    }
                    scoreAwards.Sort(SortScoreAward);
                    break;
                }
            }
        }
        // Buy counts from the ack overwrite tottleBuyCount for each listed goods id.
        if(groupBuyInfos != null && msg.m_goodsBuyCountListInfo != null)
        {
            for(int i = 0; i < msg.m_goodsBuyCountListInfo.Count; i++)
            {
                for(int j = 0; j < groupBuyInfos.Count; j++)
                {
                    if(groupBuyInfos[j].id == msg.m_goodsBuyCountListInfo[i].m_id)
                    {
                        groupBuyInfos[j].tottleBuyCount = (ulong)msg.m_goodsBuyCountListInfo[i].m_count;
                    }
                }
            }
        }

        OperationActivityPanel panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
        // The reward sub-panel is refreshed only when the discount panel and its score-award view
        // are both active.
        if(panel && panel.m_discountPanel != null && panel.m_discountPanel.gameObject.activeSelf 
            && panel.m_discountPanel.ScrAwardPanel.activeSelf)
        {
            panel.m_discountPanel.UpdateScrAwardPanel(msg.m_id);
            panel.m_discountPanel.UpdateAwardRedPoint();
        }
        if (awardList != null && awardList.Count > 0)
        {
            AwardPanel.Open(awardList, false);
        }
    }

    // ============ 折扣商店：商品购买成功
    private void OnNetMessage(GS2U_GroupBuyGoodsBuyAck msg)
    {
        if (msg == null)
            return;


        RolePropertyComponent dataComp = LPersistentData.props;
        // Lowers the cached diamond balance by m_lockDiamond, floored at 0.
        int diamond = dataComp.GetBaseProp<int>(RolebaseAttribute.Diamond) - msg.m_lockDiamond;
        dataComp.SetBaseProp(RolebaseAttribute.Diamond, diamond < 0 ? 0 : diamond);

        tottalScore = msg.m_scoreNew;
        // Same state recomputation as in the open handler, using the new score.
        for(int i = 0; i < scoreAwards.Count; i++)
        {
            if(scoreAwards[i].state < 2)
            {
                scoreAwards[i].state = tottalScore >= scoreAwards[i].score ? 0 : 1;
            }
        }
        scoreAwards.Sort(SortScoreAward);
        if (groupBuyInfos != null && msg.m_goodsBuyCountListInfo != null)
        {
            for (int i = 0; i < msg.m_goodsBuyCountListInfo.Count; i++)
            {
                for (int j = 0; j < groupBuyInfos.Count; j++)
                {
                    if (groupBuyInfos[j].id == msg.m_goodsBuyCountListInfo[i].m_id)
                    {
                        groupBuyInfos[j].tottleBuyCount = (ulong)msg.m_goodsBuyCountListInfo[i].m_count;
                    }
                }
            }
        }

        List<AwardPanel.Award> awardList = new List<AwardPanel.Award>();
        AwardPanel.Award award = null;
        // Stock and the popup change only on a nonzero buyCode; a failed buy still updates the
        // score and counts above.
        if (groupBuyInfos != null && msg.m_buyCode != 0)
        {
            for (int i = 0; i < groupBuyInfos.Count; i++)
            {
                if (groupBuyInfos[i].id == msg.m_id)
                {
                    // Floored at 0: 2 left with m_goodsNum 3 gives 0.
                    groupBuyInfos[i].leftBuyCount = groupBuyInfos[i].leftBuyCount >= msg.m_goodsNum ? groupBuyInfos[i].leftBuyCount - msg.m_goodsNum : 0;
                    for (int j = 0; j < groupBuyInfos[i].items.Count; j++)
                    {
                        award = new AwardPanel.Award(groupBuyInfos[i].items[j].id, groupBuyInfos[i].items[j].num);
                        awardList.Add(award);
                    }
                    break;
                }
            }
        }

        // On success the panel found in the else branch is reused; otherwise it is looked up
        // below.
        OperationActivityPanel panel = null;
        // buyCode 0 shows the failure prompt. Any other value counts as success, closes the notice
        // panel and shows the bought items below. The item popup opens only on success.
        if(msg.m_buyCode == 0)
        {
            EventSound.play(22);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.group_buy_fail), null, null, 0, MsgPriority.Low, true, true);
        }
        else
        {
            EventSound.play(10);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                TextManager.GetText_S(TextDef.guild_shop_buy), null, null, 0, MsgPriority.Low, true, true);
            panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
            if (panel && panel.m_discountPanel && panel.m_discountPanel.gameObject.activeSelf)
            {
                panel.m_discountPanel.CloseNoticePanel();
            }
        }

        // The discount panel is refreshed after both success and failure so it shows the updated
        // counts and score.
        if (panel == null)
        {
            panel = UIManager.Instance.FindUISceneByType<OperationActivityPanel>(false);
        }
        if(panel && panel.m_discountPanel && panel.m_discountPanel.gameObject.activeSelf)
        {
            panel.m_discountPanel.UpdatePanel();
        }

        if (awardList != null && awardList.Count > 0)
        {
            AwardPanel.Open(awardList, false);
        }
    }
    #endregion

	// ============ 折扣商店：向服务器发起数据请求
    public void RequestOpen()
    {
        U2GS_GroupBuyWhenOpen request = new U2GS_GroupBuyWhenOpen();
        Networker.Instance.SendMessage(request);
    }

	// ============ 折扣商店：向服务器发起商品购买请求
    public void RequestBuy(int id, int num)
    {
        U2GS_GroupBuyGoodsBuyRequest request = new U2GS_GroupBuyGoodsBuyRequest();
        request.m_id = id;
        // num is narrowed to ushort, so callers must pass a value in 0..65535.
        request.m_goodsNum = (ushort)num;
        Networker.Instance.SendMessage(request);
    }

	// ============ 折扣商店：向服务器发起领取积分奖励请求
    public void RequestGetAward(int id)
    {
        U2GS_GroupBuyRewardBuyRequest request = new U2GS_GroupBuyRewardBuyRequest();
        request.m_id = id;
        Networker.Instance.SendMessage(request);
    }

    /// <summary>
    /// Returns the tier discount for count and its tier index. When the id is missing or no tier's
    /// needCount is reached, it returns 100 with index -1.
    /// </summary>
    public int GetDiscountByCount(int id, ulong count, out int index)
    {
        index = -1;
        GroupBuyInfo info = null;
        for(int i = 0; i < groupBuyInfos.Count; i++)
        {
            info = groupBuyInfos[i];
            if(info.id == id && info.discounts != null)
            {
                // Tiers are scanned from last to first, so with needCounts 0,10,50,100,200 and
                // count 60 the scan skips 200 and 100 and returns tier 2.
                for(int j = info.discounts.Count - 1; j >= 0; j--)
                {
                    if(count >= info.discounts[j].needCount)
                    {
                        index = j;
                        return info.discounts[j].discount;
                    }
                }
                return 100;
            }
        }
        return 100;
    }

    public string GetDiscountStr(int discount)
    {
        // The discount is divided by 10 with invariant culture so the separator is always '.', and
        // a trailing .0 is dropped: 85 gives "8.5", 80 gives "8", 100 gives "10".
        string discountStr = ((float)discount / 10f).ToString("0.0", CultureInfo.InvariantCulture);
        string[] discountStrs = discountStr.Split('.');
        discountStr = discountStrs[1] == "0" ? discountStrs[0] : discountStr;
        return discountStr;
    }

    /// <summary>
    /// First goods with the id, or null.
    /// </summary>
    public GroupBuyInfo GetGroupBuyItem(int id)
    {
        for(int i = 0; i < groupBuyInfos.Count; i++)
        {
            if(groupBuyInfos[i].id == id)
            {
                return groupBuyInfos[i];
            }
        }
        return null;
    }

    /// <summary>
    /// First reward entry with the id, or null.
    /// </summary>
    public ScoreAward GetScoreAwardByID(int id)
    {
        if (scoreAwards == null)
            return null;
        for(int i = 0; i < scoreAwards.Count; i++)
        {
            if(scoreAwards[i].id == id)
            {
                return scoreAwards[i];
            }
        }
        return null;
    }

    // ======> 排序 Begin
    private int SortGoodsByID(GroupBuyInfo info1, GroupBuyInfo info2)
    {
       // Ascending goods id.
       return info1.id.CompareTo(info2.id);
    }

    private int SortScoreAward(ScoreAward s1, ScoreAward s2)
    {
        // Ascending state first, then ascending score threshold among entries with equal state.
        int compareValue = s1.state.CompareTo(s2.state);
        if(compareValue == 0)
        {
            compareValue = s1.score.CompareTo(s2.score);
        }
        return compareValue;
    }
    // <====== 排序 End

    // 折扣商店是否有奖励
    public bool CheckCanGetAward()
    {
        // True when any reward is in state 0, meaning its threshold is met and it is not yet in
        // state 2.
        if (scoreAwards == null)
            return false;
        for (int i = 0; i < scoreAwards.Count; i++)
        {
            if (scoreAwards[i].state == 0)
            {
                return true;
            }
        }
        return false;
    }
}
