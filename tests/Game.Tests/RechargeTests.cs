using Xunit;

namespace Game.Tests
{
    /// <summary>Recharge and VIP jobs (JOBS.md 176-181). The billing stand-in answers unpaid.</summary>
    [Collection("game")]
    public class RechargeTests
    {
        private readonly GameFixture m_game;
        public RechargeTests(GameFixture game) { m_game = game; JobsF.EnterWorld(game); }

        [Fact]
        public void TopUpIsRefusedAndNothingSent()
        {
            int mark = m_game.Mark();
            Assert.Null(RechargePanel.Open());
            Assert.False(m_game.WaitForClientMessage("U2GS_RequestRecharge", mark, 1f));
            Assert.Null(m_game.Host.Screen<RechargePanel>());
        }

        [Fact]
        public void RechargeActivityTabsAskTheirConfig()
        {
            JobsF.Close<RechargeActivityPanel>(m_game);
            JobsF.Sends(m_game, "U2GS_RequestOPActivityConfList", () => RechargeActivityPanel.Open());
            Assert.NotNull(m_game.Host.Screen<RechargeActivityPanel>());
        }

        [Fact]
        public void AngelInvestmentAsksItsState()
        {
            JobsF.Close<RechargeActivityPanel>(m_game);
            JobsF.Sends(m_game, "U2GS_QueryAngelInvestment", () => RechargeActivityPanel.Open());
        }
    }
}
