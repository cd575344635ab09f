using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Closet jobs (JOBS.md rows 165-167).</summary>
    [Collection("game")]
    public class ClosetTests
    {
        private readonly GameFixture m_game;

        public ClosetTests(GameFixture game)
        {
            m_game = game;
            JobsE.EnterWorld(game);
        }

        [Fact]
        public void OpenTheCloset()
        {
            JobsE.Open<Closet.UI.ClosetPanel>(m_game, () => Closet.UI.ClosetPanel.Open());
            Assert.True(PelnoTra.LPersistentData.props != null, "no props; " + JobsE.Errors(m_game));
        }

        [Fact]
        public void UpgradeTheWardrobe()
        {
            JobsE.Open<Closet.UI.ClosetPanel>(m_game, () => Closet.UI.ClosetPanel.Open());
            JobsE.Click(m_game, "ClosetPanel/PanelOffset/AnchorCenter/LevelUp");
            JobsE.Sends(m_game, "U2GS_FashionRoomLevelUp", () => JobsE.Click(m_game, "ClosetPanel/PanelOffset/LevelUp/levelup"));
        }
    }
}
