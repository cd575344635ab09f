using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Trading market jobs (JOBS.md rows 173-175).</summary>
    [Collection("game")]
    public class TradeTests
    {
        private readonly GameFixture m_game;

        public TradeTests(GameFixture game)
        {
            m_game = game;
            JobsE.EnterWorld(game);
        }

        [Fact]
        public void BrowseListings()
        {
            JobsE.Sends(m_game, "U2GS_QueryTrade", () => JobsE.Open<Bussiness.BussyPanel>(m_game, () => Bussiness.BussyPanel.Open()));
            JobsE.Sends(m_game, "U2GS_ResultSort", () => JobsE.Click(m_game, "BussyPanel/PanelOffset/Buy/Goods/Titles/Price/Sort"));
        }

        [Fact]
        public void SellingAsksForTheVipCard()
        {
            JobsE.Open<Bussiness.BussyPanel>(m_game, () => Bussiness.BussyPanel.Open());
            GameObject tips = m_game.Host.Find("BussyPanel/PanelOffset/VipTips");
            JobsE.Click(m_game, "BussyPanel/PanelOffset/VipTips/Close");
            Assert.False(tips.activeSelf);
            JobsE.Click(m_game, "BussyPanel/PublicUI/TogglesOffset/Toggles/Sell");
            Assert.True(m_game.Host.RunUntil(() => tips.activeSelf, 2), JobsE.Errors(m_game));
        }
    }
}
