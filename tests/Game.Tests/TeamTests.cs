using Xunit;

namespace Game.Tests
{
    /// <summary>Team jobs (JOBS.md 49-57).</summary>
    [Collection("game")]
    public class TeamTests
    {
        private const string Hall = "NewTeamHallPanel/PanelOffset/NewTeamHallPanel/";
        private readonly GameFixture m_game;

        public TeamTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        private void OpenHall()
        {
            // The server's clock, as a live server syncs it after entering (the hall's dates read it).
            m_game.Server.Command("GS2U_SyncServerTime m_time=" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            m_game.Host.Frames(3);
            NewTeamHallPanel.Open();
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<NewTeamHallPanel>() != null, 5), m_game.GameErrors);
        }

        [Fact]
        public void CreateATeam()
        {
            OpenHall();
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "rightBottom/creatTeamBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            Assert.Contains("m_operateType=" + (uint)TeamOpCodes.Teamop_Create + " ", m_game.ServerLog.Substring(mark));

            ulong me = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            Network.Messages.GS2U_MyTeamInfo team = new Network.Messages.GS2U_MyTeamInfo();
            team.m_base = new Network.Messages.TeamBaseInfo { m_teamID = 5, m_leaderID = me };
            team.m_infos.Add(new Network.Messages.TeamMemberInfo { m_playerID = me, m_playerName = "Hero", m_level = 1 });
            m_game.Server.Broadcast(team);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null && NewTeamManager.Instance.myTeamInfo.m_base.m_teamID == 5, 5), m_game.GameErrors);
            m_game.Server.Command("GS2U_TeamReset");
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo == null, 5), m_game.GameErrors);
        }

        [Fact]
        public void BrowseTheTeamsOfThisLine()
        {
            OpenHall();
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "leftBottom/nearbyBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryTeamListThisLine", mark), m_game.GameErrors);

            // The answer lists a team of this line; its join button asks to join it.
            Network.Messages.TeamSnapshot team = new Network.Messages.TeamSnapshot();
            team.m_base = new Network.Messages.TeamBaseInfo { m_teamID = 7, m_leaderID = 70 };
            team.m_members.Add(new Network.Messages.TeamMemberSnapshot { m_playerID = 70, m_playerName = "Leader", m_level = 20 });
            Network.Messages.GS2U_QueryTeamListThisLineAck ack = new Network.Messages.GS2U_QueryTeamListThisLineAck();
            ack.m_teamSnapshot.Add(team);
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Hall + "nearbyPanel/panel/grid/0/joinBtn") != null, 5), m_game.GameErrors);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "nearbyPanel/panel/grid/0/joinBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            Assert.Contains("m_operatedID=7 ", m_game.ServerLog.Substring(mark));
        }
    
        [Fact]
        public void AnswerATeamInvitation()
        {
            m_game.Server.Command("GS2U_InviteUJoinTeam m_inviterName=Leader m_inviterPlayerID=88");
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.invites.Count > 0, 5), m_game.GameErrors);
            NewTeamInvitationPanel.Open();
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamInvitationPanel/Anchor/Grid/88/BtnAccept"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_AckInviteJoinTeam", mark), m_game.GameErrors);
            Assert.Contains("m_inviterPlayerID=88", m_game.ServerLog.Substring(mark));
            Assert.Empty(NewTeamManager.Instance.invites);
        }
    
        [Fact]
        public void InviteFriendsOrGuildMembers()
        {
            int mark = m_game.Mark();
            NewTeamRecommendPanel.Open();
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRoleList", mark), m_game.GameErrors);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamRecommendPanel/SwitchButton/Guild"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRoleList", mark), m_game.GameErrors);
        }
    }
}
