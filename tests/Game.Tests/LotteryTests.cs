using Xunit;

namespace Game.Tests
{
    /// <summary>Lottery, box and collection jobs (JOBS.md 199-204).</summary>
    [Collection("game")]
    public class LotteryTests
    {
        private readonly GameFixture m_game;
        public LotteryTests(GameFixture game) { m_game = game; JobsF.EnterWorld(game); }

        [Fact]
        public void TreasureHouseAsksTheLotteryInfo()
        {
            JobsF.Sends(m_game, "U2GS_get_lottery_sys_info", () => TreasurehousePanel.Open());
            Assert.NotNull(m_game.Host.Screen<TreasurehousePanel>());
        }

        [Fact]
        public void ServantLotteryAsksTheResetTime()
        {
            int errors = m_game.GameErrors.Length;
            JobsF.Sends(m_game, "U2GS_RequestLotteryResetTime", () => ForServantRewardPanel.Open(true));
            m_game.Host.Frames(10);
            Assert.True(m_game.GameErrors.Length == errors, m_game.GameErrors.Substring(errors));
        }
    }
}
