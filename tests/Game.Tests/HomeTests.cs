using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home and furniture jobs (JOBS.md rows 154-164).</summary>
    [Collection("game")]
    public class HomeTests
    {
        private readonly GameFixture m_game;

        public HomeTests(GameFixture game)
        {
            m_game = game;
            JobsE.EnterWorld(game);
        }

        [Fact]
        public void CreateAHome()
        {
            JobsE.Open<CreateHomePanel>(m_game, () => CreateHomePanel.Open());
            m_game.Host.Find("CreateHomePanel/LblName").GetComponent<UILabel>().text = "Nest";
            JobsE.Sends(m_game, "U2GS_CreateHome", () => JobsE.Click(m_game, "CreateHomePanel/BtnCreate"));
        }
    }
}
