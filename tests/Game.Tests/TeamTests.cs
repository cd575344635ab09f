/*
 * Runs the team screens of the live game client through a shared GameFixture, with xUnit tests
 * that click UI paths and feed server messages. Messages reach the client either as Server.Command
 * strings or as Server.Broadcast of message objects. Each test then checks what the screens show
 * and which client messages reached the server log. Every test starts from Begin, directly or
 * through OpenHall, LeadATeam or OpenTeamScreen, which leaves the player in the world with only
 * the main screens open and no team. A client message is checked by taking Mark() before an
 * action, waiting for the message name after that mark, and searching ServerLog from the mark on.
 * Many tests end by closing their screens and sending a team reset, since the fixture's game state
 * carries from one test to the next.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Team jobs, from the System menu's Team button.</summary>
    [Collection("game")]
    public class TeamTests
    {
        /// <summary>
        /// Path prefix of the team hall's inner panel; the tests append child paths to it for
        /// Host.Find, Host.Click and Label.
        /// </summary>
        private const string Hall = "NewTeamHallPanel/PanelOffset/NewTeamHallPanel/";
        /// <summary>
        /// Prefix of the team view's member places; the tests address a place by a player id (71,
        /// Me) or by a place index (2).
        /// </summary>
        private const string Members = "NewTeamPanel/PanelOffset/NewTeamPanel/center/members/";
        /// <summary>
        /// The game client and the fake server that every test here drives; Begin clears the
        /// screens and the team it keeps between tests.
        /// </summary>
        private readonly GameFixture m_game;

        public TeamTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>The world with only the main screen open, in no team (the server says so).</summary>
        private void Begin()
        {
            // The player must be in the world before the sweep, because the sweep works on the
            // world's open screens.
            m_game.EnterWorld();
            // Closes each open screen but the five the main view keeps, so a screen left by an
            // earlier test can't take a click or cover a label.
            foreach (UIScene s in m_game.Host.OpenScreens())
            {
                // Screens are matched by class name alone, so any screen of another type is
                // closed.
                string n = s.GetType().Name;
                if (n != "MainPanel" && n != "HUDPanel" && n != "ForceChangePanel" && n != "TaskTipsPanel" && n != "TeamFasterPanel") Common.UIManager.Instance.CloseScene(s);
            }
            // The team list beside the task list must be open, because TheTeamListBesideTheTasks
            // and OpenTeamScreen click into TeamFasterPanel.
            if (!m_game.IsOpen("TeamFasterPanel"))
            {
                // A screen closer elsewhere took the team list beside the task list: leaving a plane map brings it
                // back, so the server moves the player into the Gold Vault and back to the town.
                const string menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/";
                // Remembers which menu row shows before the trip, since the map changes can flip
                // it; after the trip the Show button flips it back if it differs.
                bool rowOne = m_game.Host.Find(menu + "ActivityClip/MenuOne").activeInHierarchy;
                // Two moves in order, to map 2401 and then to map 1; each waits up to 30 seconds
                // until a local player exists and the active scene reports that map id.
                foreach (int map in new[] { 2401, 1 })
                {
                    m_game.Server.Command("Any_ChangeMap m_mapId=" + map + " m_x=20 m_y=20 m_lineID=1");
                    // On a timeout the failure message lists the open screens and the game's
                    // errors.
                    Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null
                        && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == map, 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
                }
                // The team list must be back within 5 seconds of the return.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TeamFasterPanel"), 5), m_game.Host.DescribeScreens());
                // Waits 1.6 seconds of game time before the menu row is compared with the one
                // remembered.
                m_game.Host.Seconds(1.6f);
                // Show is clicked only when the row differs from the one at the start, so the menu
                // ends as it began.
                if (m_game.Host.Find(menu + "ActivityClip/MenuOne").activeInHierarchy != rowOne) m_game.Host.Click(menu + "ShowBtn/Show");
            }
            // Reset with reason 0 drops any team an earlier test left; the wait below needs
            // myTeamInfo to become null within 5 seconds.
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            // The current Unix time in seconds is taken anew on each Begin, so each test starts
            // from a fresh server time.
            m_game.Server.Command("GS2U_SyncServerTime m_time=" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo == null, 5));
            // A further 1.6 seconds pass before the caller goes on.
            m_game.Host.Seconds(1.6f);
        }

        /// <summary>System, then Team: with no team the team hall opens.</summary>
        private void OpenHall()
        {
            // Begin leaves the player with no team, the case in which Team opens the hall.
            Begin();
            // The message names the step if the System button can't be clicked.
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"), "no System button");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 5));
            // The Team entry of the main menu; the next line waits up to 5 seconds for the hall.
            Assert.True(m_game.Host.Click("MainMenuPanel/Anchor/Grid/Team"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamHallPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // Two more frames pass before returning, so callers read the hall's labels after it
            // has drawn.
            m_game.Host.Frames(2);
        }

        /// <summary>
        /// The local player's role id, read from the persistent base properties each time; Team
        /// uses it for the player's member, and member places and row paths are named by it.
        /// </summary>
        private static ulong Me
        {
            get { return PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID); }
        }

        /// <summary>The server's team of the player (leader) and a mate (id 71).</summary>
        private static GS2U_MyTeamInfo Team(ulong leader)
        {
            // Builds a new message on each call, so a test can change its copy map or add members
            // without touching another test's team.
            GS2U_MyTeamInfo team = new GS2U_MyTeamInfo();
            // Team id 5; the leader is the argument, which is Me for the player's own team, and 88
            // or 71 for a team the player joined.
            team.m_base = new TeamBaseInfo { m_teamID = 5, m_leaderID = leader };
            // The player's member, named Hero with m_code 1; the views find its place by
            // m_playerID.
            team.m_infos.Add(new TeamMemberInfo { m_playerID = Me, m_playerName = "Hero", m_level = 1, m_career = 101, m_race = 1, m_code = 1, m_force = 500 });
            // Mate is id 71 at level 12 with force 900; CreateATeam reads these back as "12" and
            // "Power 900".
            team.m_infos.Add(new TeamMemberInfo { m_playerID = 71, m_playerName = "Mate", m_level = 12, m_career = 301, m_race = 1, m_sex = 1, m_code = 2, m_force = 900 });
            return team;
        }

        /// <summary>
        /// Polls up to 5 seconds for the text anywhere in DescribeScreens' dump, so a caller can
        /// match a label's path with its quoted text or just a phrase.
        /// </summary>
        private bool Shows(string text)
        {
            return m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5);
        }

        /// <summary>
        /// Create from the hall sends the create operation, and the team screen opens before any
        /// answer; the server's team then fills the member places, and team chat fills the chat
        /// strip.
        /// </summary>
        [Fact]
        public void CreateATeam()
        {
            OpenHall();
            // The hall's idle text is read before any click.
            Assert.Equal("Create team", m_game.Label(Hall + "rightBottom/creatTeamBtn/Label"));
            // The other buttons say what they do before any answer, and the copy list's templates stay hidden.
            Assert.Equal("Start matching", m_game.Label(Hall + "rightBottom/matchBtn/Label"));
            Assert.Equal("Update", m_game.Label(Hall + "leftBottom/updateBtn/Label"));
            Assert.False(m_game.Host.Find(Hall + "left/copy/copyTmp").activeSelf);
            Assert.False(m_game.Host.Find(Hall + "left/copy/tittleTmp").activeSelf);
            Assert.False(m_game.Host.Find("NewTeamHallPanel/PublicUI/MainToggle").activeSelf);
            // Mark records where the server log stands, so the checks below see only messages sent
            // after this point.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "rightBottom/creatTeamBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The trailing space keeps the create code from matching a longer number that starts
            // with the same digits.
            Assert.Contains("m_operateType=" + (uint)TeamOpCodes.Teamop_Create + " ", m_game.ServerLog.Substring(mark));
            // The team screen opens at once; the guild mates' bonus stays dark before any answer.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // Two frames let the team screen build before its guild bonus is checked.
            m_game.Host.Frames(2);
            Assert.False(m_game.Host.Find("NewTeamPanel/PanelOffset/NewTeamPanel/rightTop/guildBuff/guildBuff").activeInHierarchy);
            // The team with the player as leader; the wait passes once Mate's place, found by id
            // 71, shows the name.
            m_game.Server.Broadcast(Team(Me));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Members + "71/info/Name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("12", m_game.Label(Members + "71/info/level"));
            Assert.Equal("Power 900", m_game.Label(Members + "71/info/Power"));
            // The player's place is found by putting Me, the role id, in the path.
            Assert.Equal("Hero", m_game.Label(Members + Me + "/info/Name"));
            // The buttons say what they do; the friends' bonus stays dark with no friend in the team.
            Assert.Equal("Leave team", m_game.Label("NewTeamPanel/PanelOffset/NewTeamPanel/rightBottom/btnGrid/leaveBtn/Label"));
            Assert.False(m_game.Host.Find("NewTeamPanel/PanelOffset/NewTeamPanel/rightTop/friendBuff/friendBuff").activeInHierarchy);
            // The chat strip shows the newest team line's words.
            m_game.Server.Command("GS2U_Chatinfo m_channel=3 m_senderName=Mate m_senderID=71 m_senderLevel=12 m_content=<t=0>,,ready?</t>");
            m_game.Server.Command("GS2U_Chatinfo m_channel=3 m_senderName=Mate m_senderID=71 m_senderLevel=12 m_content=<t=0>,,go</t>");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewTeamPanel/PanelOffset/NewTeamPanel/bottom/chat/Label") == "go", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // Closes the team screen through its static Close and clears the team in the client
            // before the next test.
            NewTeamPanel.Close();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        /// <summary>
        /// A snapshot whose only member is its leader, at level 20; the hall titles a row as the
        /// leader's name followed by "'s team".
        /// </summary>
        private static TeamSnapshot Snapshot(ulong teamID, ulong leader, string name)
        {
            TeamSnapshot team = new TeamSnapshot();
            team.m_base = new TeamBaseInfo { m_teamID = teamID, m_leaderID = leader };
            team.m_members.Add(new TeamMemberSnapshot { m_playerID = leader, m_playerName = name, m_level = 20, m_career = 101 });
            return team;
        }

        /// <summary>
        /// The hall's nearby button asks for this line's teams, and the rows come from the answer.
        /// A team for a copy above the player's level is left out, join sends a transfer to the
        /// team id, and a later answer replaces the earlier rows.
        /// </summary>
        [Fact]
        public void BrowseTheTeamsOfThisLineAndJoinOne()
        {
            OpenHall();
            Assert.False(m_game.Host.Find(Hall + "center/panel/tmp").activeInHierarchy); // no blank team row from the template
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "leftBottom/nearbyBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryTeamListThisLine", mark), m_game.GameErrors);
            GS2U_QueryTeamListThisLineAck ack = new GS2U_QueryTeamListThisLineAck();
            ack.m_teamSnapshot.Add(Snapshot(7, 70, "Leader"));
            ack.m_teamSnapshot.Add(Snapshot(8, 80, "Chief"));
            ack.m_teamSnapshot[0].m_base.m_copyMapID = 2001; // above the player's level: hidden
            // Chief's team keeps copy 2003 and shows; the checks below expect it at grid index 1
            // with no index 0, so a row keeps its place in the answer.
            ack.m_teamSnapshot[1].m_base.m_copyMapID = 2003;
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Hall + "nearbyPanel/panel/grid/1/Name") == "Chief's team", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The hidden team leaves no object at index 0 at all, not just an inactive one.
            Assert.Null(m_game.Host.Find(Hall + "nearbyPanel/panel/grid/0"));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "nearbyPanel/panel/grid/1/joinBtn"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The join carries the team id 8, not the leader id 80.
            Assert.Contains("m_operateType=" + (byte)TEAM_OP.TEAM_OP_TRANSFER_TO_TARGET + " m_operatedID=8 ", m_game.ServerLog.Substring(mark));
            // Closed and asked again, the list shows only the teams of the new answer.
            Assert.True(m_game.Host.Click(Hall + "nearbyPanel/close"));
            Assert.True(m_game.Host.Click(Hall + "leftBottom/nearbyBtn"));
            // A fresh answer that holds only Ann's team, id 9.
            ack = new GS2U_QueryTeamListThisLineAck();
            ack.m_teamSnapshot.Add(Snapshot(9, 90, "Ann"));
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Hall + "nearbyPanel/panel/grid/0/Name") == "Ann's team", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // One child under the grid shows the earlier rows were removed, not hidden; childCount
            // counts inactive children too.
            Assert.Equal(1, m_game.Host.Find(Hall + "nearbyPanel/panel/grid").transform.childCount);
            // Only the hall is closed, because this test made no team.
            NewTeamHallPanel.Close();
        }

        /// <summary>Each named team operation has a code of its own, none of the codes the team
        /// screens send as bare numbers (6 copy, 7 start, 9 search, 14 recruit, 17 helper).</summary>
        [Fact]
        public void EachTeamOperationHasItsOwnCode()
        {
            // The five bare codes first, then each TEAM_OP value; a repeat anywhere makes the set
            // smaller than the list.
            System.Collections.Generic.List<int> codes = new System.Collections.Generic.List<int> { 6, 7, 9, 14, 17 };
            foreach (TEAM_OP op in System.Enum.GetValues(typeof(TEAM_OP))) codes.Add((int)op);
            // For example, if one TEAM_OP member equalled 7, the list would hold 7 twice and the
            // set would count one fewer.
            Assert.Equal(codes.Count, new System.Collections.Generic.HashSet<int>(codes).Count);
            // Three other operation enums must give the same numbers as TEAM_OP for these members,
            // so a code sent through either enum carries the same value.
            Assert.Equal((int)TEAM_OP.TEAM_OP_CANCEL_QUICK_TEAM, (int)TeamOpCodes.Teamop_CancelQuickTeam);
            Assert.Equal((int)TEAM_OP.TEAM_OP_PLAYER_STATE_READY, (int)TEAM_OP_C2S.PLAYER_STATE_READY_C2S);
            Assert.Equal((int)TEAM_OP.TEAM_OP_INVITE_STRANGER, (int)ETeamOpType.NotExist_InviteStrangers);
        }

        /// <summary>
        /// Two invitations are counted on the main screen's bubble. Refusing one sends a refusal
        /// for its inviter, and the bubble then counts one. Accepting the other sends the
        /// acceptance, and the server's team then opens the team view.
        /// </summary>
        [Fact]
        public void AnswerATeamInvitation()
        {
            Begin();
            // No bubble before the first invitation.
            Assert.False(m_game.Host.Find("MainPanel/Bottom/BottomNode/ShowGrid/teamInvite").activeSelf);
            // Inviters 88 and 89; the invitation rows are named by these ids.
            m_game.Server.Command("GS2U_InviteUJoinTeam m_inviterName=Leader m_inviterPlayerID=88");
            m_game.Server.Command("GS2U_InviteUJoinTeam m_inviterName=Chief m_inviterPlayerID=89");
            // The invitation bubble on the main screen counts them and opens them.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MainPanel/Bottom/BottomNode/ShowGrid/teamInvite/value") == "2", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/ShowGrid/teamInvite"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamInvitationPanel"), 5), m_game.GameErrors);
            Assert.True(Shows("Chief"), m_game.Host.DescribeScreens());
            // Three button labels, from row 88, row 89 and the panel, are joined with spaces and
            // checked in one assertion.
            Assert.Equal("Accept Refuse Refuse all", m_game.Label("NewTeamInvitationPanel/Anchor/Grid/88/BtnAccept/Label") + " " + m_game.Label("NewTeamInvitationPanel/Anchor/Grid/89/BtnRefuse/Label") + " " + m_game.Label("NewTeamInvitationPanel/Anchor/BtnRefuseAll/Label"));
            // Refusing Chief leaves one invitation, which the bubble counts once the screen is closed.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamInvitationPanel/Anchor/Grid/89/BtnRefuse"));
            Assert.True(m_game.WaitForClientMessage("U2GS_AckInviteJoinTeam", mark), m_game.GameErrors);
            // m_isAgree=0 marks the refusal; the later accept check looks only for the inviter id.
            Assert.Contains("m_inviterPlayerID=89 m_isAgree=0", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.Click("NewTeamInvitationPanel/Anchor/BtnClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NewTeamInvitationPanel"), 5));
            // The count is read straight after the screen closes, with no wait.
            Assert.Equal("1", m_game.Label("MainPanel/Bottom/BottomNode/ShowGrid/teamInvite/value"));
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/ShowGrid/teamInvite"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamInvitationPanel"), 5), m_game.GameErrors);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamInvitationPanel/Anchor/Grid/88/BtnAccept"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_AckInviteJoinTeam", mark), m_game.GameErrors);
            Assert.Contains("m_inviterPlayerID=88", m_game.ServerLog.Substring(mark));
            // The server puts the player in the leader's team: the team view opens with it.
            m_game.Server.Broadcast(Team(88));
            // Mate's place in the team view shows the view opened with the team led by 88.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Members + "71/info/Name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            NewTeamPanel.Close();
            // Clears the team so the next test starts with none.
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        /// <summary>The team hall's create, then the server's team: the team view with the player leading Mate.</summary>
        private void LeadATeam()
        {
            // Create is clicked without checking its message; the server's team with the player as
            // leader follows straight after.
            OpenHall();
            Assert.True(m_game.Host.Click(Hall + "rightBottom/creatTeamBtn"));
            m_game.Server.Broadcast(Team(Me));
            // Returns once Mate's place shows, so callers begin with the team view open and built.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Members + "71/info/Name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>A mate's card, from their figure in the team view (the server answers the look-up).</summary>
        private void MateCard()
        {
            // Tapping Mate's figure must send the look-up request; the answer with id 71 then
            // fills the card, whose notFriend buttons callers use.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Members + "71/info/click"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2ForLook_Request", mark), m_game.GameErrors);
            m_game.Server.Command("GS2U_Friend2ForLook_Ack m_id=71 m_name=Mate m_level=12 m_relation=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewFriendInfoPanel/Anchor/Info/Name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>
        /// Covers a team the player leads: the help boxes, then a copy pick that sends code 6 and
        /// closes the list, and the entries left shown per copy. It goes on to the size-limit
        /// message, then Make leader (code 5), removing Mate after a confirm (code 4), and leaving
        /// after a confirm (code 8).
        /// </summary>
        [Fact]
        public void PromoteKickAndLeave()
        {
            LeadATeam();
            Assert.False(m_game.Host.Find("NewTeamPanel/PanelOffset/NewTeamPanel/leftTop/matchTips").activeSelf); // the recruit tip waits for Auto match
            // The help boxes and the assist tip wait for their taps; the friend bonus's tap shows its words.
            const string view = "NewTeamPanel/PanelOffset/NewTeamPanel/";
            // Each box is named in the assertion message, so a failure says which one was shown.
            foreach (string box in new[] { "leftTop/assistSwitch/helpPanel", "leftTop/assitTips", "rightBottom/btnGrid/matchBtn/helpPanel", "rightTop/friendBuff/helpPanel", "rightTop/guildBuff/guildBuff" })
                Assert.False(m_game.Host.Find(view + box).activeSelf, box);
            // The friend bonus opens its help through a tap on its background.
            Assert.True(m_game.Host.Click(view + "rightTop/friendBuff/bg"));
            Assert.True(Shows("friendBuff/helpPanel/Label \"Friends in your team raise the experience you earn.\""), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click(view + "rightBottom/btnGrid/matchBtn/help"));
            Assert.True(Shows("matchBtn/helpPanel/Label \"Auto match fills the team's empty places with players who want the same copy.\""), m_game.Host.DescribeScreens());
            // The mask under the match help closes it before the copy list is opened.
            Assert.True(m_game.Host.Click(view + "rightBottom/btnGrid/matchBtn/helpPanel/mask"));
            // The leader picks the team's copy: the list's sections, the God section's copy.
            const string copy = "NewTeamPanel/PanelOffset/NewTeamPanel/leftTop/copy/";
            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/leftTop/copyTittleBtn"));
            // Waits up to 3 seconds for section 8 to exist and be active, since the list is built
            // after the tap.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(copy + "panel/grid/8") != null && m_game.Host.Find(copy + "panel/grid/8").activeInHierarchy, 3), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("God copies", m_game.Label(copy + "panel/grid/8/Label"));
            Assert.Equal("Slime secret realm", m_game.Label(copy + "panel/grid/3/Label"));
            Assert.False(m_game.Host.Find(copy + "tittleTmp").activeSelf || m_game.Host.Find(copy + "copyTmp").activeSelf); // the row templates stay hidden
            // Picking section 8 fills the right panel with its copies, each row named by map id.
            Assert.True(m_game.Host.Click(copy + "panel/grid/8"));
            Assert.Equal("【1 level】Goddess Vigil", m_game.Label(copy + "rightpanel/grid/2010/Label"));
            Assert.False(m_game.Host.Find(copy + "rightpanel/grid/2010/select").activeSelf); // no row marked before the pick
            int picked = m_game.Mark();
            Assert.True(m_game.Host.Click(copy + "rightpanel/grid/2010"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", picked), m_game.GameErrors);
            // Code 6 is the copy pick named in the summary above, with the copy's map id as
            // operatedID.
            Assert.Contains("m_operateType=6 m_operatedID=2010", m_game.ServerLog.Substring(picked));
            Assert.False(m_game.Host.Find(copy.TrimEnd('/')).activeSelf); // the pick closes the list
            // The server takes the pick and counts one entry of it used: the open count drops from 2 to 1.
            const string count = "NewTeamPanel/PanelOffset/NewTeamPanel/rightTop/count/value";
            Assert.Equal("2", m_game.Label(count));
            // The team with copy 2010 goes out first, then the daily counts.
            GS2U_MyTeamInfo vigil = Team(Me);
            vigil.m_base.m_copyMapID = 2010;
            m_game.Server.Broadcast(vigil);
            GS2U_SendPlayerDailyCountList used = new GS2U_SendPlayerDailyCountList();
            used.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = 1, m_dailyID = 2010, m_dailyValue = 1 });
            // 2012 at value 0 leaves its entries untouched; the Dates list later shows 2 for it.
            used.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = 1, m_dailyID = 2012, m_dailyValue = 0 });
            m_game.Server.Broadcast(used);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(count) == "1", 5), m_game.Label(count) + m_game.GameErrors);
            // Two sections picked (God, then Dates): only the last stays lit. The team of two takes the crate garden.
            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/leftTop/copyTittleBtn"));
            Assert.True(m_game.Host.Click(copy + "panel/grid/8"));
            Assert.True(m_game.Host.Click(copy + "panel/grid/10"));
            Assert.Equal("Dates", m_game.Label(copy + "panel/grid/10/Label"));
            // Exactly one toggle in the section grid may be on, and its name must be 10;
            // Assert.Single fails on none or on more than one.
            Assert.Equal("10", Assert.Single(m_game.Host.Find(copy + "panel/grid").GetComponentsInChildren<UIToggle>(), t => t.value).name);
            Assert.Equal("2", m_game.Label(copy + "rightpanel/grid/2012/Time")); // entries left today: the maze's two, the garden's one
            Assert.Equal("1", m_game.Label(copy + "rightpanel/grid/2008/Time"));
            picked = m_game.Mark();
            // Picking 2008 with the two-member team sends code 6 and raises no message box.
            Assert.True(m_game.Host.Click(copy + "rightpanel/grid/2008"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", picked), m_game.GameErrors);
            Assert.Contains("m_operateType=6 m_operatedID=2008", m_game.ServerLog.Substring(picked));
            Assert.False(m_game.IsOpen("MessageBoxPanel"), m_game.Host.DescribeScreens());
            // A third member joins: the starlit pool (two players) is too small for the team, and the game says so.
            GS2U_MyTeamInfo three = Team(Me);
            three.m_infos.Add(new TeamMemberInfo { m_playerID = 72, m_playerName = "Pal", m_level = 5, m_career = 101, m_race = 1, m_code = 3 });
            m_game.Server.Broadcast(three);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Members + "72/info/Name") == "Pal", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/leftTop/copyTittleBtn"));
            Assert.True(m_game.Host.Click(copy + "panel/grid/10"));
            // Copy 2009 is picked with three members; the message box gives the limit.
            Assert.True(m_game.Host.Click(copy + "rightpanel/grid/2009"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "This copy takes at most 2 players.", 5), m_game.Host.DescribeScreens());
            // Dismisses the box before Mate's card opens.
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            MateCard();
            Assert.Equal("Make leader", m_game.Label("NewFriendInfoPanel/Anchor/notFriend/btns/changeLeader/Label"));
            Assert.Equal("Remove from team", m_game.Label("NewFriendInfoPanel/Anchor/notFriend/btns/leave/Label"));
            Assert.False(m_game.Host.Find("NewFriendInfoPanel/Anchor/notFriend/btns/Del").activeInHierarchy); // a mate, not a friend: no Remove friend
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/notFriend/btns/changeLeader"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Make leader sends code 5 with Mate's id.
            Assert.Contains("m_operateType=5 m_operatedID=71", m_game.ServerLog.Substring(mark));

            // The card is opened anew for the remove tap.
            MateCard();
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/notFriend/btns/leave"), m_game.Host.DescribeScreens());
            // Mark is taken after the remove tap and before the confirm, so the operation found
            // must come from the confirm.
            mark = m_game.Mark();
            // The confirm box may take a moment to show, so the click itself is retried until it
            // succeeds, for up to 5 seconds.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Code 4 with Mate's id.
            Assert.Contains("m_operateType=4 m_operatedID=71", m_game.ServerLog.Substring(mark));

            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/rightBottom/btnGrid/leaveBtn"), m_game.Host.DescribeScreens());
            // Leave asks first; the operation is looked for only after the confirm button.
            Assert.True(Shows("Leave the team?"), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Only the code is checked here; the trailing space keeps 8 from matching a longer
            // number.
            Assert.Contains("m_operateType=8 ", m_game.ServerLog.Substring(mark));
            // The server's reset closes the team view, which the wait checks.
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NewTeamPanel"), 5), m_game.Host.DescribeScreens());
        }

        /// <summary>
        /// An empty place in the team view opens the invite list and asks for friends, and the rows
        /// come from the answer in order. Invite sends a team operation for that player, and each
        /// page sends its own list request.
        /// </summary>
        [Fact]
        public void InviteFriendsOrGuildMembers()
        {
            LeadATeam();
            // An empty place of the team view opens the invite list on the friends page.
            int mark = m_game.Mark();
            // Place 2 of the member grid, empty in a team of two; its add button opens the invite
            // list.
            Assert.True(m_game.Host.Click(Members + "2/add"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamRecommendPanel"), 5), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRoleList", mark), m_game.GameErrors);
            // The friend answer; its rows are drawn in list order, with Pal at index 0 and Buddy
            // at index 1.
            GS2U_QueryRoleListAck list = new GS2U_QueryRoleListAck { m_queryType = (int)DirectionType.Friend };
            list.m_playerList.Add(new OnlineMemberSnapshot { m_playerID = 96, m_playerName = "Pal", m_level = 30, m_career = 101 });
            list.m_playerList.Add(new OnlineMemberSnapshot { m_playerID = 97, m_playerName = "Buddy", m_level = 31, m_career = 101 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewTeamRecommendPanel/panel/grid/1/Name") == "Buddy", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Friends", m_game.Label("NewTeamRecommendPanel/SwitchButton/Friend/Label"));
            Assert.Equal("Invite to team", m_game.Label("NewTeamRecommendPanel/tittle"));
            Assert.Equal("Invite", m_game.Label("NewTeamRecommendPanel/panel/grid/1/invitationBtn/Label"));
            Assert.False(m_game.Host.Find("NewTeamRecommendPanel/tmp").activeSelf);
            Assert.Equal("Pal", m_game.Label("NewTeamRecommendPanel/panel/grid/0/Name"));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamRecommendPanel/panel/grid/1/invitationBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Only the invited id, 97, is checked, not the operation code.
            Assert.Contains("m_operatedID=97", m_game.ServerLog.Substring(mark));
            // The first tap on Near asks for the near players, whose rows take the friends' place.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamRecommendPanel/SwitchButton/Near"));
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRoleList", mark), m_game.GameErrors);
            // The Near request carries query type 2; the answer below is marked Near.
            Assert.Contains("m_queryType=2", m_game.ServerLog.Substring(mark));
            list = new GS2U_QueryRoleListAck { m_queryType = (int)DirectionType.Near };
            list.m_playerList.Add(new OnlineMemberSnapshot { m_playerID = 98, m_playerName = "Stranger", m_level = 5, m_career = 101 });
            list.m_playerList.Add(new OnlineMemberSnapshot { m_playerID = 99, m_playerName = "Walker", m_level = 6, m_career = 101 });
            m_game.Server.Broadcast(list);
            // The near rows take indexes 0 and 1, the places the friend rows had.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewTeamRecommendPanel/panel/grid/1/Name") == "Walker", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Stranger", m_game.Label("NewTeamRecommendPanel/panel/grid/0/Name"));
            // The guild page asks for the guild's members.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamRecommendPanel/SwitchButton/Guild"));
            // No answer is sent for the guild page; the test checks only the request and the
            // toggles.
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRoleList", mark), m_game.GameErrors);
            // Only the page shown is lit: Guild, not Friends any more.
            Assert.True(m_game.Host.Find("NewTeamRecommendPanel/SwitchButton/Guild").GetComponent<UIToggle>().value, m_game.Host.DescribeScreens());
            Assert.False(m_game.Host.Find("NewTeamRecommendPanel/SwitchButton/Friend").GetComponent<UIToggle>().value, m_game.Host.DescribeScreens());
            // Both screens close through their static Close before the reset.
            NewTeamRecommendPanel.Close();
            NewTeamPanel.Close();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        /// <summary>
        /// Covers the hall's copy list, picking two copies, and starting then cancelling the quick
        /// match. Each pick asks for the teams of the picked copies, the match answer puts a mask
        /// over the list, and a second tap on the button cancels.
        /// </summary>
        [Fact]
        public void QuickMatchForTwoCopies()
        {
            OpenHall();
            // The hall asks for the stamina it shows: the server's answer, a new role's full 120.
            Assert.True(Shows("PublicUI/TopRight/Vitality/Value \"120\""), m_game.Host.DescribeScreens());
            Assert.False(m_game.Host.Find(Hall + "left/copy/maskPanel").activeInHierarchy); // no matching mask before a match
            const string copies = Hall + "left/copy/panel/grid/";
            // Each section is titled by its kind: the dates, the defence copies (the material copies).
            Assert.Equal("Dates", m_game.Label(copies + "10/Label"));
            Assert.Equal("Defense copies", m_game.Label(copies + "9/Label"));
            Assert.Equal("【1 level】Ore Pit", m_game.Label(copies + "529/Label"));
            // The God and Slime sections list their team copies (rows named by map id).
            Assert.Equal("God copies", m_game.Label(copies + "8/Label"));
            Assert.Equal("【1 level】Goddess Vigil", m_game.Label(copies + "2010/Label"));
            Assert.Equal("Slime secret realm", m_game.Label(copies + "3/Label"));
            Assert.Equal("【1 level】Slime Hollow", m_game.Label(copies + "2011/Label"));
            // The hall asks for the teams of the copy it picks; the server answers with two.
            GS2U_QueryTeamListAck teams = new GS2U_QueryTeamListAck();
            teams.m_teamSnapshot.Add(Snapshot(7, 70, "Leader"));
            teams.m_teamSnapshot.Add(Snapshot(8, 80, "Chief"));
            m_game.Server.Broadcast(teams);
            Assert.True(Shows("Chief's team"), m_game.Host.DescribeScreens());
            // The God and the Slime copy picked: each pick asks for the teams of the picked copies.
            foreach (string copy in new[] { "2010", "2011" })
            {
                // A copy whose flag already shows is left as it is; only unflagged copies are
                // clicked and checked.
                if (m_game.Host.Find(copies + copy + "/select/flag").activeSelf) continue;
                int picked = m_game.Mark();
                Assert.True(m_game.Host.Click(copies + copy + "/select"));
                // Each pick must send U2GS_QueryTeamList after its own mark.
                Assert.True(m_game.WaitForClientMessage("U2GS_QueryTeamList", picked), m_game.GameErrors);
                m_game.Server.Broadcast(teams);
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(copies + copy + "/select/flag").activeSelf
                    && !m_game.Host.Find(Hall + "center/loading").activeSelf, 5)); // the answer ends the loading, which takes no pick
            }
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "rightBottom/matchBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_QuickTeamMatch", mark), m_game.GameErrors);
            // Result 2 with a start five seconds before the client's current time; the button's
            // text must then start with "Matching...".
            m_game.Server.Command("GS2U_QuickTeamMatchAck m_result=2 m_startTime=" + (GameTime.GetCurTime - 5));
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label(Hall + "rightBottom/matchBtn/Label") ?? "").StartsWith("Matching..."), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // While matching, the copies can't be changed; the mask over them says why.
            Assert.Equal("Matching copies", m_game.Label(Hall + "left/copy/maskPanel/tips"));
            // Clicking the mask brings up the words that say why the copies are locked.
            Assert.True(m_game.Host.Click(Hall + "left/copy/maskPanel/mask"));
            Assert.True(Shows("Cancel the matching first to change the copies."));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Hall + "rightBottom/matchBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The second tap on the same button sends the cancel operation, not a second match
            // request.
            Assert.Contains("m_operateType=" + (uint)TeamOpCodes.Teamop_CancelQuickTeam + " ", m_game.ServerLog.Substring(mark));
            // Result 0 with start 0 ends the match, and the button reads Start matching again.
            m_game.Server.Command("GS2U_QuickTeamMatchAck m_result=0 m_startTime=0");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Hall + "rightBottom/matchBtn/Label") == "Start matching", 5), m_game.Host.DescribeScreens());
            NewTeamHallPanel.Close();
        }

        /// <summary>
        /// The leader sets a copy and starts it; the server's call to ready up opens the quick
        /// start screen. A mate's yes lights their head and a no closes the screen, while a date
        /// copy sends the date request instead, as does the leader's OK on a notice. Then, in
        /// Mate's team, Ready sends a team operation.
        /// </summary>
        [Fact]
        public void LeaderStartsTheCopyAndMatesReadyUp()
        {
            LeadATeam();
            // The team is set for the Goblin Cave, everyone able to enter it.
            m_game.Server.Broadcast(new GS2U_action_point_info { m_value = 20 });
            GS2U_MyTeamInfo team = Team(Me);
            // Copy 2001 for the team, with each member at level 20, 20 action points and 3 entries
            // left.
            team.m_base.m_copyMapID = 2001;
            foreach (TeamMemberInfo m in team.m_infos)
            {
                m.m_level = 20;
                m.m_actionPoint = 20;
                m.m_copyMapLeftCount = 3;
            }
            m_game.Server.Broadcast(team);
            // Waits for both the copy id and the action points, so the start tap sees the full
            // team state.
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo.m_base.m_copyMapID == 2001 && Database.Copy.actionPoint == 20, 5));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/rightBottom/btnGrid/quickStartBtn"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Code 7 is the start named in the summary above.
            Assert.Contains("m_operateType=7 ", m_game.ServerLog.Substring(mark));
            // The server asks the team to get ready: the mate's head lights up once they are.
            m_game.Server.Command("GS2U_TeamLeaderStartCopymap");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamQuickStartPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            UISprite mate = m_game.Host.Find("NewTeamQuickStartPanel/Players/71/icon").GetComponent<UISprite>();
            // The mate's head is grey until their yes (m_isAgree=1) turns it white.
            Assert.Equal(UnityEngine.Color.grey, mate.color);
            m_game.Server.Command("GS2U_TeammateStartCopymapAck m_playerID=71 m_isAgree=1");
            Assert.True(m_game.Host.RunUntil(() => mate.color == UnityEngine.Color.white, 5), m_game.GameErrors);
            // A mate who is not ready stops it.
            m_game.Server.Command("GS2U_TeammateStartCopymapAck m_playerID=71 m_isAgree=0");
            // The refusal shows a line naming Mate, and the quick start screen then closes.
            Assert.True(Shows("Mate is not ready to go."), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NewTeamQuickStartPanel"), 5));
            // The team set for the Moonlit Maze, a date: the start asks for the date (appointment 1).
            team.m_base.m_copyMapID = 2012;
            m_game.Server.Broadcast(team);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo.m_base.m_copyMapID == 2012, 5));
            m_game.Host.Seconds(3.1f); // the start's cooldown
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewTeamPanel/PanelOffset/NewTeamPanel/rightBottom/btnGrid/quickStartBtn"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_DateEnter_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=1", m_game.ServerLog.Substring(mark));
            // Mate's notice for the Moonlit Maze names Mate; the leader's OK asks for the date too.
            m_game.Server.Command("GS2U_ReceiveNotice m_mapID=2012 m_sendRoleName=Mate");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticeLeaderPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The notice text names the sender and the copy of m_mapID.
            Assert.Equal("Mate invites you to Moonlit Maze.", m_game.Label("NoticeLeaderPanel/notice"));
            mark = m_game.Mark();
            // OK sends a second date request with id 1.
            Assert.True(m_game.Host.Click("NoticeLeaderPanel/ok"));
            Assert.True(m_game.WaitForClientMessage("U2GS_DateEnter_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=1", m_game.ServerLog.Substring(mark));
            // Closes both screens and clears the team before the player joins Mate's team.
            NoticeLeaderPanel.Close();
            NewTeamPanel.Close();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");

            // In Mate's team the player gets ready when the leader starts.
            Begin();
            // Team(71) makes Mate the leader while the player stays a member.
            m_game.Server.Broadcast(Team(71));
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null, 5));
            m_game.Server.Command("GS2U_TeamLeaderStartCopymap");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamQuickStartPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // As a member the player sees Ready on the button.
            Assert.Equal("Ready", m_game.Label("NewTeamQuickStartPanel/ok/Label"));
            Assert.False(m_game.Host.Find("NewTeamQuickStartPanel/enterTips").activeSelf); // the entering tip waits for Ready
            mark = m_game.Mark();
            // Ready sends a team operation whose operatedID is 1, and the entering tip then shows.
            Assert.True(m_game.Host.Click("NewTeamQuickStartPanel/ok"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            Assert.True(m_game.Host.Find("NewTeamQuickStartPanel/enterTips").activeSelf);
            Assert.Contains("m_operatedID=1", m_game.ServerLog.Substring(mark));
            // Leaves the world with no screens and no team for the next test.
            m_game.CloseScreens();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        /// <summary>
        /// With the team view shut, a notice left unanswered closes by itself within 35 seconds and
        /// sends code 9 with id 1; a second notice still closes after a team reset.
        /// </summary>
        [Fact]
        public void ANoticeLeftUnansweredOpensTheTeamToSearch()
        {
            Begin();
            // The player leads a team closed to search, the team view shut; Mate's notice runs out unanswered.
            m_game.Server.Broadcast(Team(Me));
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null, 5));
            // The team view is closed if it opened with the team, so the notice is the only team
            // screen.
            if (m_game.IsOpen("NewTeamPanel")) Assert.True(m_game.Host.Click("NewTeamPanel/PublicUI/TopLeft/Close"));
            m_game.Server.Command("GS2U_ReceiveNotice m_mapID=2012 m_sendRoleName=Mate");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticeLeaderPanel") && !m_game.IsOpen("NewTeamPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // Mark is taken once the notice shows, so the code 9 operation must come from its
            // timeout.
            int mark = m_game.Mark();
            // Up to 35 seconds for the notice to run out with no tap.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NoticeLeaderPanel"), 35), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Code 9 is the search code of the summary above, with operatedID 1.
            Assert.Contains("m_operateType=9 m_operatedID=1 ", m_game.ServerLog.Substring(mark));
            // A notice whose team breaks up before it runs out closes all the same.
            m_game.Server.Command("GS2U_ReceiveNotice m_mapID=2012 m_sendRoleName=Mate");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticeLeaderPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The reset comes while the notice is open; the wait below allows the full 35 seconds
            // again.
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NoticeLeaderPanel"), 35), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>
        /// Leading a team makes the team view ask for Mate's equipment. The server's prop list then
        /// rebuilds Mate's figure, so the old skin object is destroyed and a new one stands at the
        /// same path.
        /// </summary>
        [Fact]
        public void ViewATeammatesEquipment()
        {
            // Mark comes before LeadATeam, since the equipment request goes out while the team
            // view opens.
            int mark = m_game.Mark();
            LeadATeam();
            // The team view asks for the mate's equipment and dresses their figure again with it.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestPlayerInfo", mark), m_game.GameErrors);
            Assert.Contains("m_roleID=71", m_game.ServerLog.Substring(mark));
            // Keeps the current skin object so the test can later see that it was replaced.
            UnityEngine.GameObject figure = m_game.Host.Find(Members + "71/Model/Point/Skin_0");
            Assert.NotNull(figure);
            // Career, race and sex with two equipment ids; the test checks only that the figure is
            // rebuilt.
            GS2U_SendPropList mate = new GS2U_SendPropList { m_roleID = 71, m_career = 101, m_race = 1, m_sex = 1 };
            mate.m_equipIDList.Add(new PlayerEquip { m_equipID = 40101 });
            mate.m_equipIDList.Add(new PlayerEquip { m_equipID = 40202 });
            m_game.Server.Broadcast(mate);
            // Unity's == makes a destroyed object equal null, so figure == null shows the old skin
            // is gone while Find sees a new one.
            Assert.True(m_game.Host.RunUntil(() => figure == null && m_game.Host.Find(Members + "71/Model/Point/Skin_0") != null, 5), m_game.GameErrors);
            NewTeamPanel.Close();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        /// <summary>
        /// Covers the team tab beside the task list. With no team it offers create, which sends the
        /// create code, and the server's team then fills rows in order with the leader mark on the
        /// player. A row opens the team view, and a reset brings back the no-team part.
        /// </summary>
        [Fact]
        public void TheTeamListBesideTheTasks()
        {
            Begin();
            const string list = "TeamFasterPanel/Anchor/Offset/TeamList/";
            // The team tab beside the task list shows the team list: with no team, create or the hall.
            Assert.True(m_game.Host.Click("TeamFasterPanel/Anchor/Offset/ToggleGroup/Team"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(list + "noteam/creatTeam").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(list + "noteam/creatTeam"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            Assert.Contains("m_operateType=" + (uint)TeamOpCodes.Teamop_Create + " ", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(Team(Me));
            // The rows in their order (a row's name is the old team list's index once it has shown one).
            System.Collections.Generic.List<UnityEngine.Transform> rows = new System.Collections.Generic.List<UnityEngine.Transform>();
            // Each poll clears the list, then collects the active rows that have a Name child; it
            // passes at two rows with Mate second.
            Assert.True(m_game.Host.RunUntil(() =>
            {
                rows.Clear();
                foreach (UnityEngine.Transform row in m_game.Host.Find(list + "team").transform)
                    if (row.gameObject.activeSelf && row.Find("Name") != null) rows.Add(row);
                // Names keep their colour tags in the label text: [FFFFFFFF] before and [-] after.
                return rows.Count == 2 && rows[1].Find("Name").GetComponent<UILabel>().text == "[FFFFFFFF]Mate[-]";
            }, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("[FFFFFFFF]Hero[-]", rows[0].Find("Name").GetComponent<UILabel>().text);
            // The level text is 12 followed by the localized level word, inside the same tags.
            Assert.Equal("[FFFFFFFF]12" + Locale.TextManager.GetText_S(Locale.TextDef.level) + "[-]", rows[1].Find("lv").GetComponent<UILabel>().text);
            Assert.True(rows[0].Find("Leader").gameObject.activeSelf);
            Assert.False(rows[1].Find("Leader").gameObject.activeSelf);
            // The tab's count flag reads 2, one for each member.
            Assert.Equal("2", m_game.Label("TeamFasterPanel/Anchor/Offset/ToggleGroup/Team/countFlag/value"));
            // A row opens the team view.
            m_game.CloseScreens();
            // The row is clicked by its own name, taken from the collected list, since that name
            // is not known in advance.
            Assert.True(m_game.Host.Click(list + "team/" + rows[1].name));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            m_game.CloseScreens();
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            // The reset switches the tab back to its no-team part.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(list + "noteam").activeSelf, 5));
        }

        /// <summary>The server sets the player's level.</summary>
        private void Level(int level)
        {
            // Uses the local player's code for the level-up, with exp 0 of 1000; the wait needs
            // the level prop to match.
            m_game.Server.Command("GS2U_PlayerLevelUp m_code=" + GameUtil.GetLocalPlayer().code + " m_level=" + level + " m_curExp=0 m_maxExp=1000");
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().GetProp_Level() == level, 5));
        }

        /// <summary>At level 10, the team tab beside the task list, then Find team: the team screen.</summary>
        private void OpenTeamScreen()
        {
            // Level 10 is set before Find team; the tests that call this set level 1 again at
            // their end.
            Begin();
            Level(10);
            Assert.True(m_game.Host.Click("TeamFasterPanel/Anchor/Offset/ToggleGroup/Team"));
            Assert.True(m_game.Host.Click("TeamFasterPanel/Anchor/Offset/TeamList/FindTeam"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TeamPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>
        /// The team screen opened through Find team asks for nearby players and nearby teams, and
        /// both answers fill their grids. A repeated answer rebuilds the rows and a portrait lands
        /// on the new row. The tabs switch grids, and the buttons send invite and apply.
        /// </summary>
        [Fact]
        public void NearbyPlayersAndTeamsOnTheTeamScreen()
        {
            // Mark comes before opening, since both queries go out as the screen opens.
            int mark = m_game.Mark();
            OpenTeamScreen();
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            Assert.Contains("m_operateType=" + (byte)TEAM_OP.TEAM_OP_QUERY_NEARBY_PLAYER + " ", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_operateType=" + (byte)TEAM_OP.TEAM_OP_QUERY_NEARBY_TEAM + " ", m_game.ServerLog.Substring(mark));
            GS2U_NearbyPlayer_Ack players = new GS2U_NearbyPlayer_Ack();
            players.m_list.Add(new NotTeamMemberInfo { m_id = 96, m_name = "Pal", m_level = 30, m_career = 101 });
            players.m_list.Add(new NotTeamMemberInfo { m_id = 97, m_name = "Buddy", m_level = 31, m_career = 101 });
            m_game.Server.Broadcast(players);
            GS2U_NearTeamInfo teams = new GS2U_NearTeamInfo();
            teams.m_teamInfoList.Add(new NearTeamInfo { m_teamID = 7, m_leaderID = 70, m_leaderName = "Leader", m_leaderLevel = 20, m_numberOfTeam = 2 });
            teams.m_teamInfoList.Add(new NearTeamInfo { m_teamID = 8, m_leaderID = 80, m_leaderName = "Chief", m_leaderLevel = 25, m_numberOfTeam = 3 });
            m_game.Server.Broadcast(teams);
            // Player rows are named by player id, team rows by leader name.
            const string near = "TeamPanel/Anchor/nearbyplayerPanel/Grid/", nearTeams = "TeamPanel/Anchor/nearbyTeamPanel/Grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(near + "97/name") == "Buddy" && m_game.Label(nearTeams + "Chief/teamNum") == "3", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Pal", m_game.Label(near + "96/name"));
            // Only the end of the level label is checked, the leader level 25.
            Assert.EndsWith("25", m_game.Label(nearTeams + "Chief/level"));
            Assert.Equal("Invite to team", m_game.Label(near + "97/Button/Label"));
            Assert.Equal("Join the team", m_game.Label(nearTeams + "Chief/Button/Label"));
            // The same answer again makes the rows anew; Buddy's portrait then comes and shows on the new row.
            m_game.Server.Broadcast(players);
            m_game.Host.Frames(2);
            // Portrait checksum {9, 7} for role 97, then picture data with the same checksum; the
            // row for 97 then shows its texture and hides the default head.
            U2GS2U_RequestRoleHeadPic heads = new U2GS2U_RequestRoleHeadPic();
            heads.m_heads.Add(new RoleHeadPic { m_roleID = 97, m_md5 = { 9, 7 } });
            m_game.Server.Broadcast(heads);
            GS2U_IdentityPicDownloadData_Sync picture = new GS2U_IdentityPicDownloadData_Sync { m_count = 1, m_md5 = { 9, 7 } };
            // A new 2 by 2 texture encoded as PNG gives the picture bytes.
            picture.m_data.AddRange(new UnityEngine.Texture2D(2, 2).EncodeToPNG());
            m_game.Server.Broadcast(picture);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(near + "97/background/Texture").activeSelf, 5), m_game.GameErrors);
            Assert.False(m_game.Host.Find(near + "97/background/roleHead").activeSelf);
            // The screen opens on the nearby teams; the players' tab shows the players in their place.
            Assert.False(m_game.Host.Find("TeamPanel/Anchor/nearbyplayerPanel").activeInHierarchy);
            Assert.Equal("Players nearby", m_game.Label("TeamPanel/Anchor/Toggle_player/Label"));
            Assert.True(m_game.Host.Click("TeamPanel/Anchor/Toggle_player"));
            m_game.Host.Frames(2);
            Assert.False(m_game.Host.Find("TeamPanel/Anchor/nearbyTeamPanel").activeInHierarchy);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(near + "97/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The player row's button sends TEAM_OP_INVITE with the player id 97.
            Assert.Contains("m_operateType=" + (byte)TEAM_OP.TEAM_OP_INVITE + " m_operatedID=97 ", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.Click("TeamPanel/Anchor/Toggle_team"));
            m_game.Host.Frames(2);
            Assert.False(m_game.Host.Find("TeamPanel/Anchor/nearbyplayerPanel").activeInHierarchy);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(nearTeams + "Chief/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The team row's button sends TEAM_OP_APPLY with the team id 8, not the leader id 80.
            Assert.Contains("m_operateType=" + (byte)TEAM_OP.TEAM_OP_APPLY + " m_operatedID=8 ", m_game.ServerLog.Substring(mark));
            m_game.CloseScreens();
            // Sets the level back to 1 for the tests that follow.
            Level(1);
        }

        /// <summary>
        /// On the team screen, GS2U_TeamInfo fills the member grid, and an offline notice greys
        /// Mate's head. Give-leader confirms and then sends Mate's id, and the row opens a player
        /// menu whose Add friend sends a friend request.
        /// </summary>
        [Fact]
        public void PlayerMenuFromTheTeamList()
        {
            OpenTeamScreen();
            // The server's team of two: a click on the mate's row opens the player menu.
            GS2U_TeamInfo team = new GS2U_TeamInfo { m_teamID = 5, m_leaderID = Me };
            team.m_members.AddRange(Team(Me).m_infos);
            m_game.Server.Broadcast(team);
            const string rows = "TeamPanel/Anchor/Members/Grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(rows + "1/name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Hero", m_game.Label(rows + "0/name"));
            // The server says Mate went offline: Mate's head turns gray.
            m_game.Server.Command("GS2U_TeamMemberOffline m_playerID=71");
            // Polls up to 5 seconds for the head's colour to become gray.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(rows + "1/background/roleHead").GetComponent<UISprite>().color == UnityEngine.Color.gray, 5), m_game.GameErrors);
            // The mate's give-leader button asks first, naming the mate.
            Assert.True(m_game.Host.Click(rows + "1/giveTeam"), m_game.Host.DescribeScreens());
            // The confirm text names Mate.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Make Mate the team leader?", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // Only the id is checked, not the operation code.
            Assert.Contains("m_operatedID=71 ", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.Click(rows + "1"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MutualPanel/Anchor/Name") == "Mate", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MutualPanel/Anchor/Option/AddFriend"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=71", m_game.ServerLog.Substring(mark));
            // A team info with no members goes out, then the screens close and the level returns
            // to 1.
            m_game.Server.Broadcast(new GS2U_TeamInfo());
            m_game.CloseScreens();
            Level(1);
        }
    }
}
