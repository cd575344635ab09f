using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lottery, box and collection jobs (JOBS.md 199-206), from the top-right activity menu.</summary>
    [Collection("game")]
    public class LotteryTests
    {
        private const string Menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/";
        private readonly GameFixture m_game;

        public LotteryTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        private void Click(string path)
        {
            m_game.Host.RunUntil(() => m_game.Host.Find(path) != null && m_game.Host.Find(path).activeInHierarchy, 3);
            Assert.True(m_game.Host.Click(path), "no active " + path + "; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        private void Sends(string message, string path)
        {
            int mark = m_game.Mark();
            Click(path);
            Assert.True(m_game.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        private void Shows(string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
        }

        private void BindDiamonds(int n)
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindDiamond, m_value = n });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond) == n, 5));
        }

        /// <summary>The second row of the top-right menu, then a function of it.</summary>
        private void OpenRowTwo(int function)
        {
            // Show swaps the two rows: click it only while row one is up.
            if (!m_game.Host.Find(Menu + "ActivityClip/MenuTwo").activeInHierarchy) Click(Menu + "ShowBtn/Show");
            Click(Menu + "ActivityClip/MenuTwo/" + function);
        }

        [Fact]
        public void Job199_TreasureHouseDraw()
        {
            const string Left = "TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_0/";
            BindDiamonds(0);
            OpenRowTwo(5);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<TreasurehousePanel>() != null && m_game.Host.Screen<TreasurehousePanel>().hasLoaded, 5));
            m_game.Host.Frames(2);
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=1 m_goblin_lottery_free_cd=0");
            Shows("Preview_0/free \"Free\n1/1\"");
            Sends("U2GS_lottery_start", Left + "btnOnceTime/Bg");
            GS2U_lottery_award_items awards = new GS2U_lottery_award_items();
            awards.m_award_item_list.Add(new LotteryAwardItem { m_itemID = 10001 });
            awards.m_award_item_list.Add(new LotteryAwardItem { m_itemID = 10003 });
            awards.m_award_item_list_sp.Add(new LotteryAwardItem { m_itemID = 10002 });
            m_game.Server.Broadcast(awards);
            Shows("Anchor/Grid/Item(Clone)/Name \"Small Health Potion\"");
            Shows("Anchor/Grid/Item(Clone)/Name \"Experience Book\"");
            Click("TreasurehouseRewardPanel/Anchor/BtnClose");
            // No free draw left and no bound diamonds: the game's tip.
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=0 m_goblin_lottery_free_cd=0");
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(Left + "free").activeInHierarchy, 5));
            Click(Left + "btnOnceTime/Bg");
            Shows("Not enough bound diamonds.");
            BindDiamonds(100);
            Click(Left + "btnOnceTime/Bg");
            Shows("Spend 10 diamonds on 1 draw? You also get 1 Small Health Potion.");
            Sends("U2GS_lottery_start", "MessageBoxPanel/Anchor/Offset/Button");
            TreasurehousePanel.Close();
        }

        [Fact]
        public void Job202_WordCollectionReward()
        {
            // The server opens the activity, then sends its two rewards: words 10001 x1 and x3.
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673702, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            // The menu shows the switched-on activity at its next refresh: a level up.
            int level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) + 1;
            GS2U_PropSync up = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            up.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = level });
            m_game.Server.Broadcast(up);
            GS2U_CollectionWords_Sync sync = new GS2U_CollectionWords_Sync { m_state = new collectionWords_State { m_info_1 = "From {0} to {1}", m_info_2 = "Collect the words", m_limit_time = 48 } };
            sync.m_state.m_open_y_m_d.AddRange(new[] { 2026, 5, 1 });
            for (int id = 1; id <= 2; id++)
            {
                collectionWords_RewardCfg award = new collectionWords_RewardCfg { m_id = id, m_collect_num = 5 };
                award.m_listNeed.Add(new itemIdAndCount { m_itemID = 10001, m_count = id == 1 ? 1 : 3 });
                award.m_listReward.Add(new CollectWordsReward { m_itemID = 10003, m_count = (ushort)(10 * id) });
                sync.m_listRewardCfg.Add(award);
            }
            m_game.Server.Broadcast(sync);
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9301");
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9301, m_number = 2 });
            m_game.Server.Broadcast(bag);
            OpenRowTwo(11);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CollectFontPanel"), 5), m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            const string List = "CollectFontPanel/PanelOffset/AwardPanel/list/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(List + "2/GetBtn") != null, 5), m_game.Host.DescribeScreens() + JobsF.Errors(m_game));
            Assert.Equal("From 05/01 04:00 to 05/03 04:00", m_game.Label("CollectFontPanel/PanelOffset/Title/Text0"));
            // Two words in the bag: the first reward can be claimed, the second (three words) not.
            Assert.Equal("[4C4C4C]2/[-][00FF00]1[-]", m_game.Label(List + "1/m_list/10001/count"));
            Assert.Equal("[FF0000]2[-][4C4C4C]/3[-]", m_game.Label(List + "2/m_list/10001/count"));
            Sends("U2GS_RequestCollectionWordsAward", List + "1/GetBtn");
            Assert.Contains("m_requestAwardID=1", m_game.ServerLog);
            m_game.CloseScreens();
        }
    }
}
