using Xunit;

namespace Game.Tests
{
    /// <summary>Friends and social jobs (JOBS.md 31-44).</summary>
    [Collection("game")]
    public class FriendsTests
    {
        private const string Panel = "NewFriendsPanel/PanelOffset/Anchor/";
        private readonly GameFixture m_game;

        public FriendsTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        /// <summary>Answers any message box left open (cancel where it has one), so the next one is ours.</summary>
        private void DismissBoxes()
        {
            for (int i = 0; i < 5 && m_game.Host.Find("MessageBoxPanel") != null; i++)
            {
                if (!m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button2")) m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                m_game.Host.Frames(3);
            }
        }

        private int OpenFriends()
        {
            NewFriendsPanel.Close();
            m_game.Host.Frames(2);
            int mark = m_game.Mark();
            NewFriendsPanel.Open();
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<NewFriendsPanel>() != null, 5), m_game.GameErrors);
            return mark;
        }

        [Fact]
        public void BrowseTheFriendTempAndBlackLists()
        {
            int mark = OpenFriends();
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Temp_Request", mark));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/BlackList"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Black_Request", mark), m_game.GameErrors);

            Network.Messages.GS2U_Friend2FormalReset_Sync list = new Network.Messages.GS2U_Friend2FormalReset_Sync();
            list.m_count = 1;
            list.m_listInfo.Add(Friend(96, "Pal"));
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => FriendsManager.Instance.friendListInfo != null
                && FriendsManager.Instance.friendListInfo.m_listInfo.Exists(f => f.m_base.m_simple.m_id == 96), 5), m_game.GameErrors);
        }

        [Fact]
        public void SearchForAPlayerByName()
        {
            OpenFriends();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/addBtn"));
            Assert.True(m_game.Host.Type(Panel + "addPanel/up/Input", "Other"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/up/Button"), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Search_Request", mark), m_game.GameErrors);
            Assert.Contains("m_name=Other", m_game.ServerLog.Substring(mark));

            // The answer lists the player; its add button asks them to be a friend.
            Network.Messages.GS2U_Friend2Search_Ack found = new Network.Messages.GS2U_Friend2Search_Ack();
            found.m_listInfo.Add(Friend(95, "Other").m_base);
            m_game.Server.Broadcast(found);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Panel + "addPanel/down/panel/grid").transform.childCount > 0, 5), m_game.GameErrors);
            UnityEngine.Transform row = m_game.Host.Find(Panel + "addPanel/down/panel/grid").transform.GetChild(0);
            mark = m_game.Mark();
            UICamera.Notify(row.Find("addBtn").gameObject, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=95", m_game.ServerLog.Substring(mark));
        }
    
        [Fact]
        public void AddAFriendFromThePlayerMenu()
        {
            MutualPanel.Open("Other", 77, 0, (uint)(MutualPanel.TOption.AddFriend | MutualPanel.TOption.BlackList));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MutualPanel/Anchor/Option/AddFriend"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
        }
    
        [Fact]
        public void BlacklistAPlayerFromThePlayerMenu()
        {
            DismissBoxes();
            MutualPanel.Open("Other", 78, 0, (uint)MutualPanel.TOption.BlackList);
            Assert.True(m_game.Host.Click("MutualPanel/Anchor/Option/BlackList"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Ban_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=78", m_game.ServerLog.Substring(mark));
        }
    
        private static Network.Messages.Friend2InfoFormal Friend(ulong id, string name)
        {
            Network.Messages.Friend2InfoFormal f = new Network.Messages.Friend2InfoFormal();
            f.m_base = new Network.Messages.Friend2InfoBase();
            f.m_base.m_simple = new Network.Messages.Friend2InfoSimple { m_id = id, m_name = name, m_level = 30, m_career = 1 };
            return f;
        }

        [Fact]
        public void DeleteAFriend()
        {
            DismissBoxes();
            NewFriendInfoPanel.Open(Friend(91, "Pal"), TFriendType.EFriendType_Friend);
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Button/btns/7Del"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Del_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=91", m_game.ServerLog.Substring(mark));
        }

        [Fact]
        public void LikeAFriend()
        {
            NewFriendInfoPanel.Open(Friend(92, "Buddy"), TFriendType.EFriendType_Friend);
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Title/likeBtn"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2FormalOP_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=92", m_game.ServerLog.Substring(mark));
        }

        [Fact]
        public void StartAPrivateChatWithAFriend()
        {
            NewFriendsPanel.Close();
            m_game.Host.Frames(2);
            NewFriendInfoPanel.Open(Friend(93, "Mate"), TFriendType.EFriendType_Friend, false);
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Button/btns/Chat"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2WantChat_Request", mark), m_game.GameErrors);
        }
    
        [Fact]
        public void OldFriendScreenSearchSendsNothing()
        {
            // The old screen's search and list requests are empty in the program: nothing goes out.
            FriendsPanel.Open();
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<FriendsPanel>() != null, 5), m_game.GameErrors);
            Assert.True(m_game.Host.Type("FriendsPanel/Anchor/Content4/Anchor/Input", "Other"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("FriendsPanel/Anchor/Content4/Anchor/Button"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.False(m_game.WaitForClientMessage("U2GS_Friend2Search_Request", mark, 1f));
            FriendsPanel.Close();
        }
    
        [Fact]
        public void AddAllRecommendedFriends()
        {
            Network.Messages.GS2U_Friend2Recommend_Ack push = new Network.Messages.GS2U_Friend2Recommend_Ack();
            push.m_isPush = true;
            push.m_listInfo.Add(Friend(97, "Newbie").m_base);
            m_game.Server.Broadcast(push);
            Assert.True(m_game.Host.RunUntil(() => FriendsManager.Instance.pushListInfo != null, 5), m_game.GameErrors);
            PushFriendPanel.Open();
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("PushFriendPanel/Anchor/Common/oneKeyAgreeCommonBtn"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=97", m_game.ServerLog.Substring(mark));
        }
    }
}
