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

        /// <summary>Puts the top-right menu back on its first row, as the other tests find it.</summary>
        private void RowOne()
        {
            m_game.CloseScreens();
            if (m_game.Host.Find(Menu + "ActivityClip/MenuOne").activeInHierarchy) return;
            Click(Menu + "ShowBtn/Show");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Menu + "ActivityClip/MenuOne").activeInHierarchy, 5));
            m_game.Host.Seconds(1); // the row's tween ends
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
            RowOne();
        }
    }
}
