using Xunit;

namespace Game.Tests
{
    /// <summary>Operation activity jobs (JOBS.md 182-188).</summary>
    [Collection("game")]
    public class ActivityTests
    {
        private readonly GameFixture m_game;
        public ActivityTests(GameFixture game) { m_game = game; JobsF.EnterWorld(game); }

        [Fact]
        public void ActivityHubOpensOnItsFirstTab()
        {
            int errors = m_game.GameErrors.Length;
            JobsF.Open<OperationActivity.OperationActivityPanel>(m_game, () => OperationActivity.OperationActivityPanel.Open());
            Assert.True(m_game.GameErrors.Length == errors, m_game.GameErrors.Substring(errors));
        }

        [Fact]
        public void FirstRechargeAsksTheBusinessInfo()
        {
            JobsF.Sends(m_game, "U2GS_RequestBusinessInfo", () => OperationActivity.FristRechargePanel.Open());
            Assert.NotNull(m_game.Host.Screen<OperationActivity.FristRechargePanel>());
        }
    }
}
