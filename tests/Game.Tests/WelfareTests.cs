using Xunit;

namespace Game.Tests
{
    /// <summary>Welfare jobs (JOBS.md 189-198).</summary>
    [Collection("game")]
    public class WelfareTests
    {
        private readonly GameFixture m_game;
        public WelfareTests(GameFixture game) { m_game = game; JobsF.EnterWorld(game); }

        [Fact]
        public void MoneyTreeShakes()
        {
            JobsF.Close<Welfare.NewWelfarePanel>(m_game);
            Welfare.NewWelfarePanel.Open(Welfare.WelfareType.MoneyTree);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<Welfare.MoneyTreePanel>() != null, 5),
                "tabs " + Singleton<Welfare.WelfareManager>.Instance.m_dailyInfo.Count + "\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            m_game.Host.Seconds(1.5f);
            JobsF.Sends(m_game, "U2GS_MoneyTree", () => JobsF.Click(m_game, "MoneyTreePanel/Buttons/ButtonThree"));
        }

        [Fact]
        public void OnlineRewardIsClaimed()
        {
            JobsF.Close<Welfare.NewWelfarePanel>(m_game);
            Welfare.NewWelfarePanel.Open(Welfare.WelfareType.OnlineReward);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<Welfare.OnlineRewardPanel>() != null, 5), m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            JobsF.Sends(m_game, "GetPlayerOnlineReward", () => JobsF.Click(m_game, "OnlineRewardPanel/Rewards/List/1/LeftInfo/NotGet"));
        }
    }
}
