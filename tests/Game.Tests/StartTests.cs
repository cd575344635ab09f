using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 8: a new player starts the program on this machine and gets into the game.</summary>
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture m_game;

        public StartTests(GameFixture game)
        {
            m_game = game;
        }

        [Fact]
        public void NewPlayerGoesFromServerListThroughRoleCreationIntoTheWorld()
        {
            m_game.EnterWorld();

            Assert.Equal("Local", m_game.SeenServerName);
            Assert.True(m_game.SeenCreateScreen, "no create-role screen for an account without roles");
            Assert.Contains("-> U2GS_RequestCreatePlayer ", m_game.ServerLog);
            Assert.Contains("Hero", m_game.Server.RoleNames());
            Assert.Contains("-> U2GS_SelPlayerEnterGame ", m_game.ServerLog);
            Assert.Equal("Hero", m_game.Label("MainPanel/TopLeft/MyHeadOffset/Name"));
            Assert.Equal("1", m_game.Label("MainPanel/TopLeft/MyHeadOffset/Level"));
            Assert.DoesNotContain("[Exception]", m_game.GameErrors);
        }
    }
}
