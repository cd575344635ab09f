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
        public void WordCollectionRewardIsClaimed()
        {
            Network.Messages.GS2U_CollectionWords_Sync sync = new Network.Messages.GS2U_CollectionWords_Sync { m_state = new Network.Messages.collectionWords_State { m_open_y_m_d = { 2026, 12, 1 } } };
            Network.Messages.collectionWords_RewardCfg award = new Network.Messages.collectionWords_RewardCfg { m_id = 1, m_collect_num = 1 };
            award.m_listNeed.Add(new Network.Messages.itemIdAndCount { m_itemID = 10001, m_count = 1 });
            award.m_listReward.Add(new Network.Messages.CollectWordsReward { m_itemID = 2, m_count = 10 });
            sync.m_listRewardCfg.Add(award);
            m_game.Server.Broadcast(sync);
            m_game.Host.Frames(10);
            JobsF.Open<CollectFontPanel>(m_game, () => CollectFontPanel.Open());
            JobsF.Sends(m_game, "U2GS_RequestCollectionWordsAward", () => JobsF.Click(m_game, "CollectFontPanel/PanelOffset/AwardPanel/list/1/GetBtn"));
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
