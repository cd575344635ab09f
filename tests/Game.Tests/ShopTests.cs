using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shop jobs (JOBS.md rows 168-172).</summary>
    [Collection("game")]
    public class ShopTests
    {
        private readonly GameFixture m_game;

        public ShopTests(GameFixture game)
        {
            m_game = game;
            JobsE.EnterWorld(game);
        }

        [Fact]
        public void BuyInTheMall()
        {
            JobsE.Sends(m_game, "U2GS_MallInfo", () => JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open()));
        }
    }
}
