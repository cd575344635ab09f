/*
 * Tests drive the client's operation activity screens against a scripted server. Each test
 * broadcasts a GS2U_BusinessInfo listing the activities, opens the screen from the top-right menu
 * or the menu helper, and waits for the request that opening sends. It then broadcasts the
 * player's own state and checks the labels and the message each click sends. Every check of sent
 * messages first takes m_game.Mark() and then searches ServerLog only from that mark, so messages
 * from earlier steps or earlier tests cannot satisfy it. The activity list is broadcast before the
 * screen opens, so the tabs and rows the test needs already exist.
 */
using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Operation activity jobs, from the main screen's top-right menu.</summary>
    [Collection("game")]
    public class ActivityTests
    {
        /// <summary>
        /// Prefix of the top-right menu's first row. A button is addressed by appending its id, as
        /// in "9" for the activity hub and "8" for the first recharge panel.
        /// </summary>
        private const string Menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/MenuOne/";
        private readonly GameFixture m_game;

        /// <summary>
        /// Runs before each test. The game in the fixture keeps whatever an earlier test left, so
        /// the constructor enters the world and closes all panels to start each test from the main
        /// screen.
        /// </summary>
        public ActivityTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            HomeTestHelpers.CloseAll(game);
        }

        /// <summary>An activity entry as the server lists it, running from now for a day.</summary>
        private static Business Entry(OperationActivity.OperationActivityType type, byte id, string des)
        {
            // m_endTime is now plus 86400 seconds, so the activity runs for one day. m_claimNum 1
            // is the limit a row shows, as in "Bought 0/1". m_pic holds two names separated by
            // '|'. Tests override fields on the returned object where they need other values.
            return new Business { m_activityType = (byte)type, m_id = id, m_des = des, m_name = des, m_claimNum = 1, m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400, m_item1 = 10001, m_num1 = 2, m_pic = "Title_1|Title_0" };
        }

        /// <summary>Waits for a button of the top-right menu's first row, switching the menu back to
        /// that row when an earlier test left the second one shown.</summary>
        private void ShowMenu(string id)
        {
            // The loop makes up to 4 tries. Each try first waits, with a limit of 2, for the
            // button to be active. Only if that wait fails does it click ShowBtn/Show to switch
            // rows. For example, if the second row is showing, the first wait fails, the click
            // switches rows, and the second wait succeeds, which ends the loop.
            for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(Menu + id) != null && m_game.Host.Find(Menu + id).activeInHierarchy, 2); i++)
                m_game.Host.Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            // The loop can end after 4 failed tries without failing the test, so the condition is
            // checked once more here, with the client's errors as the message.
            Assert.True(m_game.Host.Find(Menu + id) != null && m_game.Host.Find(Menu + id).activeInHierarchy, HomeTestHelpers.Errors(m_game));
        }

        /// <summary>Opens the hub from the top-right menu and its tab (the first tab opens by itself),
        /// then waits for the request the tab sends.</summary>
        private void OpenTab(string tab, string request)
        {
            // The mark is taken before anything is clicked, so the search below finds only a
            // request sent by this opening.
            int mark = m_game.Mark();
            ShowMenu("9");
            HomeTestHelpers.Click(m_game, Menu + "9");
            string path = "OperationActivityPanel/PublicUI/TogglesOffset/Toggles/" + tab;
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(path) != null, 3), HomeTestHelpers.Errors(m_game));
            // The toggle is clicked only when it is not already selected, because the first tab is
            // selected as the hub opens.
            if (!m_game.Host.Find(path).GetComponent<UIToggle>().value) HomeTestHelpers.Click(m_game, path);
            // The search is ordinal and starts at the mark, so it needs the exact request text,
            // including its m_activityType value.
            Assert.True(m_game.Host.RunUntil(() => m_game.ServerLog.IndexOf("-> " + request, mark, System.StringComparison.Ordinal) >= 0, 5), request + " not sent; " + HomeTestHelpers.Errors(m_game));
        }

        [Fact]
        public void ClaimARechargeRebateFromTheHub()
        {
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            // In the description, {0} becomes the required amount and {1} becomes the player's
            // progress. With 150 spent, this row reads "Spend 100 diamonds (150/100)".
            // m_claimConsumeType 2 matches the coin type 2 entry of the player state below.
            Business small = Entry(OperationActivity.OperationActivityType.RechargeRebate, 1, "Spend {0} diamonds {1}");
            small.m_claimConsume = 100; small.m_claimConsumeType = 2;
            Business big = Entry(OperationActivity.OperationActivityType.RechargeRebate, 2, "Spend {0} diamonds {1}");
            big.m_claimConsume = 500; big.m_claimConsumeType = 2;
            info.m_lists.Add(small);
            info.m_lists.Add(big);
            // These extra entries give the hub its Lucky wheel and daily gift tabs. The assertions
            // below and the second half of the test rely on them.
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DialDiamond, 1, "Diamond wheel"));
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DailyGift, 1, "Potion pack"));
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DailyGift, 2, "Scroll pack"));
            m_game.Server.Broadcast(info);
            m_game.Host.Frames(5);
            // The request carries the activity type as an int, so the expected text is built from
            // the enum in the same way.
            OpenTab("RechargeRebate", "U2GS_RequestBusinessInfo m_activityType=" + (int)OperationActivity.OperationActivityType.RechargeRebate);
            Assert.Equal("Lucky wheel", m_game.Label("OperationActivityPanel/PublicUI/TogglesOffset/Toggles/DialDiamond/Name"));
            Assert.Equal("Recharge rebate", m_game.Label("OperationActivityPanel/PublicUI/TogglesOffset/Toggles/RechargeRebate/Name"));
            Assert.True(m_game.Host.Find("OperationActivityPanel/PublicUI/TogglesOffset/Toggles/RechargeRebate/Check").activeInHierarchy); // only the picked tab is lit
            Assert.False(m_game.Host.Find("OperationActivityPanel/PublicUI/TogglesOffset/Toggles/DialDiamond/Check").activeInHierarchy);
            GS2U_BusinessPlayerInfo mine = new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeRebate };
            // The player has spent 150 of coin type 2. The coin type 3 entry matches neither row's
            // m_claimConsumeType. Because 150 reaches 100 but not 500, only the first row can be
            // claimed.
            mine.m_claimConsume.Add(new CoinConsume { m_coinType = 2, m_value = 150 });
            mine.m_claimConsume.Add(new CoinConsume { m_coinType = 3, m_value = 0 });
            mine.m_claimNum.Add(new ActivityNum { m_id = 1, m_claimNum = 0 });
            mine.m_claimNum.Add(new ActivityNum { m_id = 2, m_claimNum = 0 });
            m_game.Server.Broadcast(mine);
            const string List = "OperationActivityPanel/PanelOffset/Content/RechargeRebate/Rewards/List";
            List<GameObject> rows = null;
            // rows is assigned inside the condition, so the list used below is the one that was
            // counted as 2.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, List)).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Spend 100 diamonds (150/100)", rows[0].transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text);
            Assert.Equal("Spend 500 diamonds (150/500)", rows[1].transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text);
            // The 500 row has not been reached, so its NotGet object stays hidden. That row shows
            // its CanGet label, "Not reached", instead.
            Assert.False(rows[1].transform.Find("LeftInfo/NotGet").gameObject.activeSelf);
            Assert.Equal("Claim", rows[0].transform.Find("LeftInfo/NotGet/Label").GetComponent<UILabel>().text); // the rows' words
            Assert.Equal("Not reached", rows[1].transform.Find("LeftInfo/CanGet/Label").GetComponent<UILabel>().text);
            int mark = m_game.Mark();
            // Clicking the first row's NotGet asks for the gift of entry id 1, the 100 threshold,
            // as the m_id check below confirms.
            HomeTestHelpers.ClickObject(m_game, rows[0].transform.Find("LeftInfo/NotGet").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestGetGift", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_id=1", m_game.ServerLog.Substring(mark));
            // The daily gift tab: a row per gift, with how many times it was claimed today.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo m_activityType=" + (int)OperationActivity.OperationActivityType.DailyGift, () => HomeTestHelpers.Click(m_game, "OperationActivityPanel/PublicUI/TogglesOffset/Toggles/DailyGift"));
            GS2U_BusinessPlayerInfo claimed = new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.DailyGift };
            // Only gift 2 has a claim count. Gift 1 has no entry, and its row shows 0.
            claimed.m_claimNum.Add(new ActivityNum { m_id = 2, m_claimNum = 1 });
            m_game.Server.Broadcast(claimed);
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "OperationActivityPanel/PanelOffset/Content/DailySuperGift(Clone)/Grid")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            // The row text is joined from the Name, CountName and Count labels, so the assertion
            // checks all three at once.
            Assert.Equal("Potion pack: Claimed today 0", rows[0].transform.Find("Name").GetComponent<UILabel>().text + ": " + rows[0].transform.Find("CountName").GetComponent<UILabel>().text + " " + rows[0].transform.Find("Count").GetComponent<UILabel>().text);
            Assert.Equal("Scroll pack: 1", rows[1].transform.Find("Name").GetComponent<UILabel>().text + ": " + rows[1].transform.Find("Count").GetComponent<UILabel>().text);
        }
    
        [Fact]
        public void GrowthFundShowsItsTiersAndBuyingIsRefused()
        {
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            Business fund = Entry(OperationActivity.OperationActivityType.GrowthFundActive, 1, "Growth fund");
            // m_claimMoney 98 is the price shown as "Buy for 98". m_platformItemID names the store
            // product the buy button asks for.
            fund.m_claimMoney = 98; fund.m_platformItemID = "pay/fund98";
            info.m_lists.Add(fund);
            Business tier1 = Entry(OperationActivity.OperationActivityType.GrowthFundGet, 1, "Reach level 1");
            tier1.m_claimLevel = 1; tier1.m_rewardCoinType = (int)WealthType.BindDiamond; tier1.m_rewardCoinNum = 100;
            Business tier2 = Entry(OperationActivity.OperationActivityType.GrowthFundGet, 2, "Reach level 20");
            tier2.m_claimLevel = 20; tier2.m_rewardCoinType = (int)WealthType.BindDiamond; tier2.m_rewardCoinNum = 300;
            info.m_lists.Add(tier1);
            info.m_lists.Add(tier2);
            m_game.Server.Broadcast(info);
            m_game.Host.Frames(5);
            OpenTab("GrowthFundActive", "U2GS_RequestBusinessInfo m_activityType=" + (int)OperationActivity.OperationActivityType.GrowthFundActive);
            // Player states with no purchase and no claims are sent for both the fund and its
            // tiers after the tab's request. The tier rows therefore read "Not bought".
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.GrowthFundActive });
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.GrowthFundGet });
            const string Page = "OperationActivityPanel/PanelOffset/Content/GrowMoney(Clone)/";
            List<GameObject> rows = null;
            // The grid holds one row per GrowthFundGet entry, in the order of their ids.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, Page + "panel/grid")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Reach level 1", rows[0].transform.Find("des").GetComponent<UILabel>().text);
            Assert.Equal("Reach level 20", rows[1].transform.Find("des").GetComponent<UILabel>().text);
            Assert.Equal("Not bought", rows[1].transform.Find("noget").GetComponent<UILabel>().text);
            Assert.Equal("Buy for 98", m_game.Label(Page + "buybtn/money"));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, Page + "buybtn");
            // Buying sends U2GS_RecClientEvent. After a second, the log must hold "billing not
            // available" and no recharge request. The trailing space in "U2GS_RequestRecharge "
            // stops a longer message name that starts with those words from matching.
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), HomeTestHelpers.Errors(m_game));
            m_game.Host.Seconds(1);
            Assert.Contains("billing not available", m_game.ServerLog.Substring(mark));
            Assert.DoesNotContain("U2GS_RequestRecharge ", m_game.ServerLog.Substring(mark));
        }
    
        [Fact]
        public void GrowthFundTabStaysWhileItsTiersCanBeClaimed()
        {
            // The fund can no longer be bought, but its tiers can still be claimed.
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            Business fund = Entry(OperationActivity.OperationActivityType.GrowthFundActive, 1, "Growth fund");
            // The fund ended 60 seconds ago, while its tier is still running for a day.
            fund.m_claimMoney = 98; fund.m_platformItemID = "pay/fund98"; fund.m_endTime = GameTime.GetCurTime - 60;
            info.m_lists.Add(fund);
            Business tier = Entry(OperationActivity.OperationActivityType.GrowthFundGet, 1, "Reach level 1");
            tier.m_claimLevel = 1; tier.m_rewardCoinType = (int)WealthType.BindDiamond; tier.m_rewardCoinNum = 100;
            info.m_lists.Add(tier);
            // The daily gift entry gives the hub another tab besides the fund's.
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DailyGift, 1, "Potion pack"));
            m_game.Server.Broadcast(info);
            m_game.Host.Seconds(2);
            OpenTab("GrowthFundActive", "U2GS_RequestBusinessInfo m_activityType=" + (int)OperationActivity.OperationActivityType.GrowthFundActive);
            m_game.Host.Seconds(2);
            // After the tab is opened and two more seconds pass, the fund's toggle must still
            // exist.
            Assert.True(m_game.Host.Find("OperationActivityPanel/PublicUI/TogglesOffset/Toggles/GrowthFundActive") != null, HomeTestHelpers.Errors(m_game));
        }

        [Fact]
        public void ClaimTheFirstRechargeGift()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            // This bit variant is broadcast before the activity info and player state, so it is
            // already set when the first recharge panel opens.
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673704u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            Business first = Entry(OperationActivity.OperationActivityType.FirstRecharge, 1, "First recharge");
            // m_claimMoney is the recharge each tier needs: 6 for the first and 30 for the second.
            // m_pic lists six names separated by '|'.
            first.m_claimGold = 60; first.m_claimMoney = 6; first.m_pic = "T1|T2|T3|T4|T5|T6";
            Business second = Entry(OperationActivity.OperationActivityType.FirstRecharge, 2, "Second recharge");
            second.m_claimGold = 300; second.m_claimMoney = 30; second.m_pic = "T1|T2|T3|T4|T5|T6";
            info.m_lists.Add(first);
            info.m_lists.Add(second);
            m_game.Server.Broadcast(info);
            // The player has recharged 10 money and 100 gold. That reaches the first tier's 6 but
            // not the second tier's 30.
            GS2U_BusinessPlayerInfo mine = new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.FirstRecharge, m_claimGold = 100, m_claimMoney = 10 };
            m_game.Server.Broadcast(mine);
            ShowMenu("8");
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo", () => HomeTestHelpers.Click(m_game, Menu + "8"));
            // The player state is sent again after the panel's request, so the opened panel
            // receives it. The label then reads "Recharged 10/6": the player's 10 against the
            // first tier's 6.
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.FirstRecharge, m_claimGold = 100, m_claimMoney = 10 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("FristRechargePanel/Money/value") == "Recharged 10/6", 3), HomeTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "FristRechargePanel/Btn");
            // The panel's button claims the first tier, whose id is 1.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestGetGift", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_id=1", m_game.ServerLog.Substring(mark));
        }
    
        [Fact]
        public void BuyingACashGiftIsRefused()
        {
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.OnlinePromotion, 1, "Online gift"));
            // The loop adds two gift bags with prices 30 × id, which gives 30 and 60. Both use the
            // product "pay/gift30", so the "gift30" check below holds for either bag.
            for (byte id = 1; id <= 2; id++)
            {
                Business gift = Entry(OperationActivity.OperationActivityType.CashGiftBag, id, "Gift bag " + id);
                gift.m_claimMoney = 30 * id; gift.m_platformItemID = "pay/gift30"; gift.m_rewardPackageID = 10001;
                info.m_lists.Add(gift);
            }
            m_game.Server.Broadcast(info);
            m_game.Host.Frames(5);
            // Cash gifts open from the menu helper, not from the top-right row that ShowMenu
            // handles.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo", () => HomeTestHelpers.Menu(m_game, "CashGift"));
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.CashGiftBag });
            const string List = "CashGiftPanel/ListPanel/ListPanel/List/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(List + "2/title/Des") == "Gift bag 2", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Gift bag 1", m_game.Label(List + "1/title/Des"));
            // "Bought 0/1" pairs the empty player state's 0 with the m_claimNum limit of 1 that
            // Entry sets.
            Assert.Equal("Bought 0/1", m_game.Label(List + "1/Des"));
            Assert.Equal("Price 60", m_game.Label(List + "2/Buy"));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, List + "2/Buy");
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), HomeTestHelpers.Errors(m_game));
            m_game.Host.Seconds(1);
            // Clicking bag 2's price sends its product in a client event, and billing then reports
            // that it is not available.
            Assert.Contains("gift30", m_game.ServerLog.Substring(mark));
            Assert.Contains("billing not available", m_game.ServerLog.Substring(mark));
        }
    
        [Fact]
        public void SpinTheLuckyWheel()
        {
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DialDiamond, 1, "Diamond wheel"));
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.DialBindDiamond, 1, "Bound diamond wheel"));
            m_game.Server.Broadcast(info);
            m_game.Host.Frames(5);
            // The wheel tab sends U2GS_SelfDialInfo_Request, not the business info request.
            OpenTab("DialDiamond", "U2GS_SelfDialInfo_Request");
            m_game.Server.Broadcast(new GS2U_SelfDialInfo { m_leftCount = 2 });
            const string Page = "OperationActivityPanel/PanelOffset/Content/LuckyWheelPanel(Clone)/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "Count") == "2", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Spin", m_game.Label(Page + "BtnDraw/Label"));
            Assert.Equal("Spins left", m_game.Label(Page + "CountName")); // the count says what it counts
            HomeTestHelpers.Sends(m_game, "U2GS_LuckyDraw_Request", () => HomeTestHelpers.Click(m_game, Page + "BtnDraw"));
            // The draw result names item 10001 and lowers the remaining count from 2 to 1. The
            // page shows both changes.
            m_game.Server.Broadcast(new GS2U_LuckyDrawResult { m_itemID = 10001, m_leftCount = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "Prize") == "Small Health Potion" && m_game.Label(Page + "Count") == "1", 3), HomeTestHelpers.Errors(m_game));
        }
    
        /// <summary>The group buy as the server states it: open an hour ago for a day, three goods and three score rewards.</summary>
        private static GS2U_GroupBuyWhenOpen GroupBuy(int state)
        {
            // The extra 3600 puts the opening one hour before the server's current time.
            GS2U_GroupBuyWhenOpen open = new GS2U_GroupBuyWhenOpen { m_state = state, m_open_time = GameTime.GetCurServeTime - 62167219200 - 3600, m_limit_time = 24, m_score_add_time = 24 };
            // The goods have ids 1 to 3 and buy counts 40, 12 and 7. The grid names their rows "0"
            // to "2" by position, so row "1" is goods id 2.
            open.m_goodsListInfo.Add(new GroupBuyGoodsInfo { m_id = 1, m_item1_id = 10001, m_item1_num = 5, m_collect_num = 3, m_buy_count = 40 });
            open.m_goodsListInfo.Add(new GroupBuyGoodsInfo { m_id = 2, m_item1_id = 10002, m_item1_num = 5, m_collect_num = 2, m_buy_count = 12 });
            open.m_goodsListInfo.Add(new GroupBuyGoodsInfo { m_id = 3, m_item1_id = 10003, m_item1_num = 1, m_collect_num = 1, m_buy_count = 7 });
            // A score of 150 reaches only the first reward's 100 and falls short of 500 and 900.
            // So only reward 1 shows Claim, and reward 2's button stays hidden.
            open.m_personalScore = 150;
            open.m_rewardListInfo.Add(new GroupBuyRewardInfo { m_id = 1, m_score = 100, m_reward1_id = 10001, m_reward1_num = 2 });
            open.m_rewardListInfo.Add(new GroupBuyRewardInfo { m_id = 2, m_score = 500, m_reward1_id = 10002, m_reward1_num = 2 });
            open.m_rewardListInfo.Add(new GroupBuyRewardInfo { m_id = 3, m_score = 900, m_reward1_id = 10003, m_reward1_num = 1 });
            return open;
        }

        [Fact]
        public void BuyInTheGroupBuy()
        {
            GS2U_BusinessInfo info = new GS2U_BusinessInfo();
            info.m_lists.Add(Entry(OperationActivity.OperationActivityType.GroupBuy, 1, "Group buy"));
            m_game.Server.Broadcast(info);
            // One state is sent before the tab opens, and the GroupBuy(2) state is sent after the
            // tab's request.
            m_game.Server.Broadcast(GroupBuy(1));
            m_game.Host.Frames(5);
            OpenTab("GroupBuy", "U2GS_GroupBuyWhenOpen");
            m_game.Server.Broadcast(GroupBuy(2));
            const string Page = "OperationActivityPanel/PanelOffset/Content/DiscountPanel(Clone)/Grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "1/Name") == "Small Mana Potion", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Small Health Potion", m_game.Label(Page + "0/Name"));
            Assert.Equal("40", m_game.Label(Page + "0/Buyers"));
            Assert.Equal("Buyers Left to buy", m_game.Label(Page + "0/BuyersName") + " " + m_game.Label(Page + "0/LeftName")); // the row's counts say what they count
            Assert.Equal("My score 150", m_game.Label("OperationActivityPanel/PanelOffset/Content/DiscountPanel(Clone)/ScoreName") + " " + m_game.Label("OperationActivityPanel/PanelOffset/Content/DiscountPanel(Clone)/Score"));
            Assert.Equal("Buy", m_game.Label(Page + "1/BtnBuy/Label"));
            int mark = m_game.Mark();
            // Row "1" is the second goods, so the request must carry m_id=2.
            HomeTestHelpers.Click(m_game, Page + "1/BtnBuy");
            Assert.True(m_game.WaitForClientMessage("U2GS_GroupBuyGoodsBuyRequest", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_id=2", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_GroupBuyGoodsBuyAck { m_buyCode = 0, m_id = 2, m_goodsNum = 1, m_scoreNew = 150 }); // the purchase failed
            m_game.Host.Seconds(0.5f);
            Assert.False(m_game.IsOpen("AwardPanel")); // no items shown as received
            // Rows takes the grid's own path, so the trailing slash of Page is removed.
            List<GameObject> goods = HomeTestHelpers.Rows(m_game, Page.TrimEnd('/')); // a row for each of the three goods
            Assert.Equal(3, goods.Count);
            Assert.Equal("Experience Book", goods[2].transform.Find("Name").GetComponent<UILabel>().text);
            Assert.NotEqual(goods[0].transform.localPosition, goods[2].transform.localPosition); // laid out in the grid
            mark = m_game.Mark();
            // This clicks the third row, found through the row list instead of a path, and expects
            // m_id=3.
            HomeTestHelpers.ClickObject(m_game, goods[2].transform.Find("BtnBuy").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_GroupBuyGoodsBuyRequest", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_id=3", m_game.ServerLog.Substring(mark));
            // The score reward rows are named by reward id, "1" to "3", unlike the goods rows,
            // which start at "0".
            const string Awards = "OperationActivityPanel/PanelOffset/Content/DiscountPanel(Clone)/ScoreAward/Grid/";
            Assert.Equal("500", m_game.Label(Awards + "2/Score"));
            Assert.Equal("900", m_game.Label(Awards + "3/Score"));
            Assert.False(m_game.Host.Find(Awards + "2/BtnGet").activeSelf);
            Assert.Equal("Claim", m_game.Label(Awards + "1/BtnGet/Label"));
            // Claiming reward 1 sends its id. The ack then hides the claim button and shows the
            // Got label.
            HomeTestHelpers.Sends(m_game, "U2GS_GroupBuyRewardBuyRequest m_id=1", () => HomeTestHelpers.Click(m_game, Awards + "1/BtnGet"));
            m_game.Server.Broadcast(new GS2U_GroupBuyRewardBuyAck { m_id = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Awards + "1/Got").activeSelf && !m_game.Host.Find(Awards + "1/BtnGet").activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Claimed", m_game.Label(Awards + "1/Got/Label"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("AwardPanel/BtnOk/Label") == "OK", 3), m_game.Host.DescribeScreens()); // the reward popup's button
        }
    }
}
