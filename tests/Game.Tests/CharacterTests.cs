using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Character and equipment jobs (JOBS.md rows 118-133), from MainPanel's buttons.</summary>
    [Collection("game")]
    public class CharacterTests
    {
        private const string Info = "PlayerInfoPanel/PanelOffset/";
        private readonly GameFixture m_game;

        public CharacterTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            JobsD.CloseScreens(game);
        }

        /// <summary>The bag button on MainPanel, then the character screen's tab.</summary>
        private void OpenInfo(string tab)
        {
            JobsD.Click(m_game, "MainPanel/Bottom/BottomNode/BeibaoButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), JobsD.Errors(m_game));
            JobsD.Click(m_game, "PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/" + tab);
        }

        [Fact]
        public void ViewAttributes()
        {
            var props = new GS2U_BattlePropList { m_code = GameUtil.GetLocalPlayer().code };
            props.m_battleProp.Add(new BattleProp { m_index = 1, m_value = 2500 });
            props.m_battleProp.Add(new BattleProp { m_index = 2, m_value = 340 });
            m_game.Server.Broadcast(props);
            m_game.Host.Seconds(0.5f);
            OpenInfo("Attribute");
            Assert.Equal("Health", m_game.Label(Info + "Right/AttributeInfo/List/1/Name"));
            Assert.Equal("2500", m_game.Label(Info + "Right/AttributeInfo/List/1/Value"));
            Assert.Equal("340", m_game.Label(Info + "Right/AttributeInfo/List/2/Value"));
        }
    }
}
