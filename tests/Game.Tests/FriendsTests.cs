using System;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Friends and social jobs (JOBS.md 31-44), from the social button on the main screen.</summary>
    [Collection("game")]
    public class FriendsTests
    {
        private const string Panel = "NewFriendsPanel/PanelOffset/Anchor/";
        private const string Lists = Panel + "friendPanel/LeftList/";
        private readonly GameFixture m_game;

        public FriendsTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>The world, no stray message box, then the social button; returns the mark before it.</summary>
        private int OpenFriends()
        {
            m_game.EnterWorld();
            NewFriendsPanel.Close();
            for (int i = 0; i < 5 && m_game.Host.Find("MessageBoxPanel") != null; i++)
            {
                if (!m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button2")) m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                m_game.Host.Frames(3);
            }
            m_game.Host.Frames(2);
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat/Social"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewFriendsPanel"), 5), m_game.GameErrors);
            m_game.Host.Frames(2);
            return mark;
        }

        private bool Shows(string text, float seconds = 5)
        {
            return m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), seconds);
        }

        private static Friend2InfoFormal Friend(ulong id, string name)
        {
            Friend2InfoFormal f = new Friend2InfoFormal();
            f.m_base = new Friend2InfoBase();
            f.m_base.m_simple = new Friend2InfoSimple { m_id = id, m_name = name, m_level = 30, m_career = 1 };
            return f;
        }

        /// <summary>The names the rows of a list (Friend, TimeFriend, BlackList) show.</summary>
        private string Rows(string list)
        {
            string names = "";
            foreach (UILabel l in m_game.Host.Find(Lists + list + "/panel").GetComponentsInChildren<UILabel>())
                if (l.name == "name" && l.transform.parent.name == "detail") names += l.text + "|";
            return names;
        }

        [Fact]
        public void BrowseTheFriendTempAndBlackLists()
        {
            int mark = OpenFriends();
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 };
            friends.m_listInfo.Add(Friend(96, "Pal"));
            friends.m_listInfo.Add(Friend(97, "Buddy"));
            m_game.Server.Broadcast(friends);
            Assert.True(m_game.Host.RunUntil(() => Rows("Friend") == "Pal|Buddy|", 5), Rows("Friend") + m_game.GameErrors);

            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/TimeFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Temp_Request", mark), m_game.GameErrors);
            GS2U_Friend2TempReset_Sync temps = new GS2U_Friend2TempReset_Sync { m_count = 2 };
            temps.m_listInfo.Add(Friend(98, "Passer").m_base);
            temps.m_listInfo.Add(Friend(99, "Stranger").m_base);
            m_game.Server.Broadcast(temps);
            Assert.True(m_game.Host.RunUntil(() => Rows("TimeFriend") == "Passer|Stranger|", 5), Rows("TimeFriend") + m_game.GameErrors);

            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/BlackList"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Black_Request", mark), m_game.GameErrors);
            GS2U_Friend2BlackReset_Sync black = new GS2U_Friend2BlackReset_Sync { m_count = 2 };
            black.m_listInfo.Add(Friend(90, "Troll").m_base);
            black.m_listInfo.Add(Friend(89, "Spammer").m_base);
            m_game.Server.Broadcast(black);
            Assert.True(m_game.Host.RunUntil(() => Rows("BlackList") == "Troll|Spammer|", 5), Rows("BlackList") + m_game.GameErrors);

            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/ServerFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2CrossAll_Request", mark), m_game.GameErrors);
            GS2U_Friend2CrossAll_Sync cross = new GS2U_Friend2CrossAll_Sync();
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 80, m_name = "Far", m_level = 20, m_server = "S2" });
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 81, m_name = "Away", m_level = 21, m_server = "S3" });
            m_game.Server.Broadcast(cross);
            Assert.True(m_game.Host.RunUntil(() => Rows("ServerFriend").Contains("Far|") && Rows("ServerFriend").Contains("Away|"), 5), Rows("ServerFriend") + m_game.GameErrors);
            NewFriendsPanel.Close();
        }
    }
}
