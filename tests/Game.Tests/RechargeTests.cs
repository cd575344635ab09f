using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Recharge and VIP jobs (JOBS.md 176-181). The billing stand-in lists the offers of
    /// assets/paylist.json and refuses every payment.</summary>
    [Collection("game")]
    public class RechargeTests
    {
        private readonly GameFixture m_game;

        public RechargeTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            JobsE.CloseAll(game);
        }

        private static Business Offer(byte id, string name, string platformId)
        {
            return new Business { m_activityType = (byte)OperationActivity.OperationActivityType.RechargeMoney, m_id = id, m_name = name, m_des = name, m_platformItemID = platformId, m_pic = "Pay_0", m_claimNum = 1, m_rewardCoinNum = 10, m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400 };
        }

        [Fact]
        public void TopUpShowsTheOffersAndPayingIsRefused()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673665u, m_bitValue = true });
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673656u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            JobsE.Menu(m_game, "Shop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 3), JobsE.Errors(m_game));
            JobsE.Sends(m_game, "U2GS_RequestBusinessInfo", () => JobsE.Click(m_game, "NewShopPanel/PanelOffset/ShopPanel/RechargeBtn"));
            GS2U_BusinessInfo offers = new GS2U_BusinessInfo();
            offers.m_lists.Add(Offer(1, "A pouch of diamonds", "pay/diamond60"));
            offers.m_lists.Add(Offer(2, "A chest of diamonds", "pay/diamond300"));
            m_game.Server.Broadcast(offers);
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeMoney });
            List<GameObject> rows = null;
            Assert.True(m_game.Host.RunUntil(() => (rows = JobsE.Rows(m_game, "RechargePanel/PanelOffset/List/Grid")).Count == 2
                && rows[1].transform.Find("Title").GetComponent<UILabel>().text == "A chest of diamonds", 3), JobsE.Errors(m_game));
            Assert.Equal("A pouch of diamonds", rows[0].transform.Find("Title").GetComponent<UILabel>().text);
            Assert.Equal("300", rows[1].transform.Find("Diammond").GetComponent<UILabel>().text);
            int mark = m_game.Mark();
            JobsE.ClickObject(m_game, rows[1].transform.Find("BuyBtn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), JobsE.Errors(m_game));
            m_game.Host.Seconds(1);
            Assert.Contains("diamond300", m_game.ServerLog.Substring(mark));
            Assert.Contains("billing not available", m_game.ServerLog.Substring(mark));
            Assert.DoesNotContain("U2GS_RequestRecharge ", m_game.ServerLog.Substring(mark));
        }
    }
}
