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
            Assert.DoesNotContain("RedPointManager: check of", m_game.GameErrors);
        }

        /// <summary>From the world back to the role screen, as after a drop: back to login, then in again.</summary>
        internal static void BackToRoleScreen(GameFixture m_game)
        {
            m_game.Server.Command("drop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ReconnectTipsPanel"), 10), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("ReconnectTipsPanel/Btn1"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20), m_game.Host.DescribeScreens());
            m_game.Host.Frames(5);
            if (!m_game.Host.Find("ServerListPanel/Bottom/Offset/Agree").GetComponent<UIToggle>().value) m_game.Host.Click("ServerListPanel/Bottom/Offset/Agree");
            Assert.True(m_game.Host.Click("ServerListPanel/Bottom/Offset/EnterGame"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("SelectPlayerPanel/BottomRight/EnterButton") != null, 20), m_game.Host.DescribeScreens());
            m_game.Host.Frames(2);
        }

        [Fact]
        public void Job2_CreateASecondRoleFromTheRoleScreen()
        {
            m_game.EnterWorld();
            BackToRoleScreen(m_game);
            m_game.Server.EnterGap = 300; // the map change and the select result frames apart, map change first
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/CreateButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/CGBG/TopRight/SkipButton") != null, 10), m_game.Host.DescribeScreens());
            m_game.Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male"), 10));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            // A taken name: the server refuses it and the game says so.
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "That name is taken.", 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Second");
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestCreatePlayer", mark));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens() + m_game.ServerLog.Substring(mark));
            Assert.Equal("Second", m_game.Label("MainPanel/TopLeft/MyHeadOffset/Name"));

            // Back on the role screen both roles are listed, the new one selected; it is deleted
            // again and Hero, the first, goes in.
            BackToRoleScreen(m_game);
            UnityEngine.Transform rows = m_game.Host.Find("SelectPlayerPanel/Left/PlayerList").transform;
            Assert.Equal("Second", m_game.Label("SelectPlayerPanel/Anchor/Name"));
            Assert.True(rows.GetChild(1).Find("Icon").gameObject.activeInHierarchy && rows.GetChild(2).Find("Add").gameObject.activeInHierarchy);
            Assert.False(m_game.Host.Find("SelectPlayerPanel/Left/Clone").activeSelf); // the row template shows no extra icon
            // Hero picked, then Second again: only the row picked stays lit.
            UICamera.Notify(rows.GetChild(0).Find("Icon").gameObject, "OnClick", null);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Hero", 5), m_game.Host.DescribeScreens());
            UICamera.Notify(rows.GetChild(1).Find("Icon").gameObject, "OnClick", null);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Second", 5), m_game.Host.DescribeScreens());
            Assert.True(rows.GetChild(1).Find("Icon").GetComponent<UIToggle>().value && !rows.GetChild(0).Find("Icon").GetComponent<UIToggle>().value);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Left/Delete"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("DeletePlayerPanel/Anchor/BtnOk/Label") == "Delete", 5), m_game.Host.DescribeScreens());
            Assert.Equal("Cancel", m_game.Label("DeletePlayerPanel/Anchor/BtnCancel/Label"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("DeletePlayerPanel/Anchor/BtnOk"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Hero" && !rows.GetChild(1).Find("Icon").gameObject.activeSelf, 5), m_game.Host.DescribeScreens());
            Assert.DoesNotContain("Second", m_game.Server.RoleNames());
            m_game.EnterWorld();
            m_game.Server.EnterGap = 0;
        }
    }
}
