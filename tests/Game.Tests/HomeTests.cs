using Network.Messages;
using PelnoTra;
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

        /// <summary>The server tells the client it owns home 7 at level 1.</summary>
        private void HaveHome()
        {
            m_game.Server.Broadcast(new GS2U_HomeInfo { m_ownerID = LPersistentData.lpRoleId, m_homeID = 7, m_homeLvl = 1, m_homeName = "Nest" });
            Assert.True(m_game.Host.RunUntil(() => Singleton<HomeManager>.Instance.HaveHome, 5));
        }

        [Fact]
        public void CreateAHome()
        {
            JobsE.Open<CreateHomePanel>(m_game, () => CreateHomePanel.Open());
            m_game.Host.Find("CreateHomePanel/LblName").GetComponent<UILabel>().text = "Nest";
            JobsE.Sends(m_game, "U2GS_CreateHome", () => JobsE.Click(m_game, "CreateHomePanel/BtnCreate"));
        }

        [Fact]
        public void EnterMyHome()
        {
            JobsE.Sends(m_game, "U2GS_RequestHomeInfo", () => JobsE.Open<HomePanel>(m_game, () => HomePanel.Open()));
            JobsE.Sends(m_game, "U2GS_EnterHome", () => JobsE.Click(m_game, "HomePanel/btns/hangBtn"));
        }

        [Fact]
        public void ViewVisitRecords()
        {
            HaveHome();
            JobsE.Sends(m_game, "U2GS_RequestVisitRecord", () => JobsE.Open<HomeInfoPanel>(m_game, () => HomeInfoPanel.Open()));
        }

        [Fact]
        public void RenameTheHome()
        {
            HaveHome();
            JobsE.Open<HomeEditNamePanel>(m_game, () => HomeEditNamePanel.Open());
            m_game.Host.Find("HomeEditNamePanel/InputName/Label").GetComponent<UILabel>().text = "Burrow";
            JobsE.Sends(m_game, "U2GS_ChangeHomeName", () => JobsE.Click(m_game, "HomeEditNamePanel/okBtn"));
        }

        [Fact]
        public void UpgradeTheHome()
        {
            HaveHome();
            LevelHomePanel panel = JobsE.Open<LevelHomePanel>(m_game, () => LevelHomePanel.Open());
            Transform lines = m_game.Host.Find("LevelHomePanel/Anchor/LevelLine").transform;
            Assert.True(lines.childCount > 0);
            JobsE.Sends(m_game, "U2GS_UpgradeHome", () => JobsE.Click(m_game, "LevelHomePanel/Anchor/LevelLine/" + lines.GetChild(0).name + "/Btn"));
        }

        [Fact]
        public void LeaveAHome()
        {
            HaveHome();
            JobsE.Open<MyRoomPanel>(m_game, () => MyRoomPanel.Open());
            JobsE.Sends(m_game, "U2GS_LeaveCopyMap", () => JobsE.Click(m_game, "MyRoomPanel/Anchor/TopRight/ReturnBtn"));
        }
    }
}
