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
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=1 m_goblin_lottery_free_cd=0");
            m_game.Host.Frames(10);
            JobsF.Sends(m_game, "U2GS_lottery_start", () => JobsF.Click(m_game, "TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_0/btnOnceTime/Bg"));
        }

        [Fact]
        public void ServantLotteryAsksTheResetTime()
        {
            int errors = m_game.GameErrors.Length;
            JobsF.Sends(m_game, "U2GS_RequestLotteryResetTime", () => ForServantRewardPanel.Open(true));
            m_game.Host.Frames(10);
            Assert.True(m_game.GameErrors.Length == errors, m_game.GameErrors.Substring(errors));
        }

        [Fact]
        public void FloatingStoneOpensWhenTheServerAllowsIt()
        {
            Network.Messages.Any_UpdateBitVariant bits = new Network.Messages.Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673711, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            m_game.Host.Frames(10);
            int errors = m_game.GameErrors.Length;
            JobsF.Open<FloatingStonePanel>(m_game, () => FloatingStonePanel.Open());
            Assert.True(m_game.GameErrors.Length == errors, m_game.GameErrors.Substring(errors));
        }
    }
}
