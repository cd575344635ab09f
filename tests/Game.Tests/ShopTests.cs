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
            NewShopPanel open = game.Host.Screen<NewShopPanel>();
            if (open != null) Common.UIManager.Instance.CloseScene(open);
            game.Host.RunUntil(() => game.Host.Screen<NewShopPanel>() == null, 2);
        }

        [Fact]
        public void BuyInTheMall()
        {
            JobsE.Sends(m_game, "U2GS_MallInfo", () => JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open()));
        }

        [Fact]
        public void ViewTheSecretShop()
        {
            JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open(NewShopPanel.ShopPanelType.SecretShop));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestMysteriousShop", 0), JobsE.Errors(m_game));
            m_game.Server.Broadcast(new GS2U_MysteriousShop { m_residueTime = 3600 });
            Assert.True(m_game.Host.RunUntil(() => Shop.ShopManager.Instance.secretShopResidueTime == 3600, 5), JobsE.Errors(m_game));
        }

        [Fact]
        public void ExchangeResources()
        {
            JobsE.Open<NewShopPanel>(m_game, () => NewShopPanel.Open(NewShopPanel.ShopPanelType.ResExchangePanel));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestExchangeResource", 0), JobsE.Errors(m_game));
        }
    }
}
