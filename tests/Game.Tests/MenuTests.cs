using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 15: the System menu of the main screen, its functions and the jobs 5-10.</summary>
    [Collection("game")]
    public class MenuTests
    {
        private readonly GameFixture m_game;

        public MenuTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>Clicks System on the main screen, then a function button of the menu.</summary>
        private void Menu(string function)
        {
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"), "no System button");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 5), "the System click opened no menu");
            Assert.True(m_game.Host.Click("MainMenuPanel/Anchor/Grid/" + function), "no menu button " + function);
        }

        /// <summary>Starts a test in the world with only the main screen open, as a player who is
        /// in no team and no guild (the server says so).</summary>
        private void Begin()
        {
            m_game.EnterWorld();
            if (m_game.IsOpen("MainMenuPanel")) m_game.Host.Click("MainMenuPanel/Anchor/BtnClose");
            foreach (UIScene s in m_game.Host.OpenScreens())
            {
                string n = s.GetType().Name;
                if (n != "MainPanel" && n != "HUDPanel" && n != "ForceChangePanel" && n != "TaskTipsPanel") Common.UIManager.Instance.CloseScene(s);
            }
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            Network.Messages.GS2U_PropSync sync = new Network.Messages.GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new Network.Messages.PropSyncItem { m_type = (int)RolebaseAttribute.GuildID, m_value = 0 });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo == null, 5));
        }

        [Fact]
        public void SystemMenuOpensTheTeamHallAndTheGuildListForAPlayerWithoutThem()
        {
            Begin();
            int mark = m_game.Mark();
            Menu("Team");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamHallPanel"), 5), m_game.Host.DescribeScreens());
            Assert.False(m_game.IsOpen("MainMenuPanel"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2SimpleList_Requets", mark));
            Assert.True(m_game.Host.Click("NewTeamHallPanel/PublicUI/TopLeft/Close"));

            Menu("Guild");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("OtherGuildPanel"), 5), m_game.Host.DescribeScreens());
            Assert.Equal("None", m_game.Label("OtherGuildPanel/Top/LblName"));
            Assert.True(m_game.Host.Click("OtherGuildPanel/Static/ButtonClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("OtherGuildPanel"), 2));
        }
    }
}
