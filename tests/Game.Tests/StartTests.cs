using UniScene;
using Xunit;

namespace Game.Tests
{
    /// <summary>A new player starts the program on this machine and gets into the game.</summary>
    [Collection("game")]
    public class StartTests
    {
        private readonly GameFixture m_game;

        public StartTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>Whether the toggle at the path is on.</summary>
        private bool Lit(string path)
        {
            return m_game.Host.Find(path).GetComponent<UIToggle>().value;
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
            // The map's clock counts its turns (day_night_interval, 600 s) from the server's time, and at
            // its next turn shows that time as the day and night's hour (a game day is 8 hours).
            TimeIntervalConter turn = GameTime.lstInterCounter[0];
            Assert.True(turn.m_beginTime + 600 > GameTime.GetCurTime, turn.m_beginTime + " " + GameTime.GetCurTime);
            ulong at = System.Math.Max(turn.m_beginTime, GameTime.GetCurTime);
            string hour = System.TimeSpan.FromSeconds((int)(turn.m_beginTime % 28800 * 1.5)).ToString().Substring(0, 5);
            m_game.Server.Broadcast(new Network.Messages.GS2U_SyncServerTime { m_time = (uint)at });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MainPanel/TopRight/MapName/BackPanel/Time") == hour, 8), m_game.Label("MainPanel/TopRight/MapName/BackPanel/Time") + " " + hour);
            // The main screen's clock reads the server's time, and follows it on its 10-second refresh.
            const string clock = "MainPanel/BottomLeft/MiniSystemInfo/ServerTmeInfo/TimeInfo_Label";
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m_game.Server.Broadcast(new Network.Messages.GS2U_SyncServerTime { m_time = (uint)(now + 3 * 3600) });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(clock).StartsWith(GameTime.GetCurDateTime.ToString("HH:mm")) && GameTime.GetCurTime >= (ulong)(now + 3 * 3600), 15), m_game.Label(clock));
            m_game.Server.Broadcast(new Network.Messages.GS2U_SyncServerTime { m_time = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            Assert.True(m_game.Host.RunUntil(() => GameTime.GetCurTime < (ulong)(now + 3600), 5));
            // Back at login with two servers listed: the list's tabs light one at a time, and so do its
            // rows (the picked server's); picking a server closes the list. Their login server's port
            // has nothing listening, so the login is refused.
            int loginPort = m_game.Server.Settings.LoginPort;
            m_game.Server.Settings.LoginPort = GameFixture.FreePort();
            m_game.Server.Command("servers Local,Second");
            try { TwoServers(); RefusedLogin(); }
            finally { m_game.Server.Command("servers Local"); m_game.Server.Settings.LoginPort = loginPort; }
            m_game.EnterWorld();
        }

        /// <summary>The login server refuses the connection: the box counts each attempt
        /// in place of the last, and after the fifth the game gives up and says so.</summary>
        private void RefusedLogin()
        {
            const string Box = "MessageBoxPanel/Anchor/Offset/Label";
            if (!Lit("ServerListPanel/Bottom/Offset/Agree")) m_game.Host.Click("ServerListPanel/Bottom/Offset/Agree");
            Assert.True(m_game.Host.Click("ServerListPanel/Bottom/Offset/EnterGame"));
            for (int n = 1; n <= 5; n++)
            {
                string attempt = "Connecting to the server...\nConnection attempt[" + n + "]";
                Assert.True(m_game.Host.RunUntil(() => m_game.Label(Box) == attempt, 10), m_game.Label(Box) + " " + n);
                Assert.Equal("Cancel", m_game.Label("MessageBoxPanel/Anchor/Offset/Button/Label"));
            }
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Box) == "Could not connect to the server.", 10), m_game.Label(Box));
            Assert.Equal("OK", m_game.Label("MessageBoxPanel/Anchor/Offset/Button/Label"));
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("MessageBoxPanel"), 5), m_game.Host.DescribeScreens());
        }

        /// <summary>The row of the server list showing the name (its plain name label).</summary>
        private UnityEngine.Transform ServerRow(string name)
        {
            foreach (UnityEngine.Transform row in m_game.Host.Find("ServerListPanel/Anchor/Offset/ServerList").transform)
                if (row.gameObject.activeSelf && row.Find("Name").GetComponent<UILabel>().text == name) return row;
            return null;
        }

        private void TwoServers()
        {
            m_game.Server.Command("drop");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("ReconnectTipsPanel/Btn1"), 10), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("ServerListPanel/Bottom/Offset/Server"), 20), m_game.Host.DescribeScreens());
            const string Tabs = "ServerListPanel/Anchor/Offset/Toggles/";
            Assert.Equal("Played", m_game.Label(Tabs + "HavePlayer/Text"));
            Assert.Equal("Recommended", m_game.Label(Tabs + "Recommend/Text"));
            Assert.Equal("Enter game", m_game.Label("ServerListPanel/Bottom/Offset/EnterGame/Label"));
            Assert.True(m_game.Host.Click(Tabs + "Recommend"));
            Assert.True(m_game.Host.Click(Tabs + "00001"));
            Assert.False(m_game.Host.Find(Tabs + "Recommend").GetComponent<UIToggle>().value);
            Assert.False(m_game.Host.Find(Tabs + "Recommend/Check").activeInHierarchy); // its lit label only while picked
            Assert.True(m_game.Host.Find(Tabs + "00001/Check").activeInHierarchy);
            const string List = "ServerListPanel/Anchor/Offset/ServerList/";
            Assert.True(m_game.Host.RunUntil(() => ServerRow("Second") != null, 5), m_game.Host.DescribeScreens());
            m_game.Host.Frames(3);
            Assert.True(ServerRow("Local").Find("SelectBG").gameObject.activeInHierarchy, m_game.Host.DescribeScreens()); // the server played last, picked
            Assert.False(ServerRow("Second").Find("SelectBG").gameObject.activeInHierarchy);
            Assert.Equal("Second", ServerRow("Second").Find("SelectBG/Name").GetComponent<UILabel>().text);
            Assert.True(m_game.Host.Click(List + ServerRow("Second").name));
            Assert.Equal("Second", m_game.Label("ServerListPanel/Bottom/Offset/Server"));
            Assert.True(m_game.Host.Click("ServerListPanel/Bottom/Offset/Server"));
            Assert.True(ServerRow("Second").Find("SelectBG").gameObject.activeInHierarchy);
            Assert.False(ServerRow("Local").Find("SelectBG").gameObject.activeInHierarchy);
            Assert.True(m_game.Host.Click(List + ServerRow("Local").name));
            Assert.Equal("Local", m_game.Label("ServerListPanel/Bottom/Offset/Server"));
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

        /// <summary>Hero with a team, a guild, runes, a month card, a goddess card, an
        /// achievement's progress, the copy-chat achievement done and an unanswered friend flight goes
        /// back to login; a second role, Beta, sees none of them: her chat link walks her, her copied
        /// line is reported, her friend flight goes and her level-up tap gets the tip. Beta is deleted
        /// again and Hero goes in.</summary>
        [Fact]
        public void ASecondRoleKeepsNothingOfTheFirst()
        {
            m_game.EnterWorld();
            ulong me = PelnoTra.LPersistentData.lpRoleId;
            Network.Messages.GS2U_MyTeamInfo team = new Network.Messages.GS2U_MyTeamInfo { m_base = new Network.Messages.TeamBaseInfo { m_teamID = 5, m_leaderID = me } };
            team.m_infos.Add(new Network.Messages.TeamMemberInfo { m_playerID = me, m_playerName = "Hero", m_level = 1, m_career = 101, m_race = 1, m_code = 1 });
            team.m_infos.Add(new Network.Messages.TeamMemberInfo { m_playerID = 71, m_playerName = "Mate", m_level = 12, m_career = 101, m_race = 1, m_code = 2 });
            m_game.Server.Broadcast(team);
            m_game.Server.Broadcast(new Network.Messages.GS2U_JoinGuild_Sync { m_guildID = 7, m_guildName = "Knights" });
            Network.Messages.GS2U_RuneInfoList runes = new Network.Messages.GS2U_RuneInfoList();
            runes.m_runeList.Add(new Network.Messages.RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_level = 1 });
            runes.m_runeList.Add(new Network.Messages.RuneInfo { m_runeUID = 7002, m_runeID = 100002, m_level = 1 });
            m_game.Server.Broadcast(runes);
            int begin = (int)GameTime.GetCurTime - 86500;
            Network.Messages.Any_UpdateVariant card = new Network.Messages.Any_UpdateVariant();
            card.m_updateVariantList.Add(new Network.Messages.VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardBeginTime, m_value = begin });
            card.m_updateVariantList.Add(new Network.Messages.VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime, m_value = begin + 30 * 86400 });
            card.m_updateVariantList.Add(new Network.Messages.VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay, m_value = 1 << 16 });
            m_game.Server.Broadcast(card);
            // Luna at level 2 and an achievement's progress; a friend's flight the server never answers.
            Network.Messages.GS2U_WakeInfoList cards = new Network.Messages.GS2U_WakeInfoList();
            cards.m_wakeInfoList.Add(new Network.Messages.WakeInfo { m_cardID = 1, m_level = 2, m_activeProgress = 10000, m_unlockStateMax = 3 });
            m_game.Server.Broadcast(cards);
            Network.Messages.GS2U_AchieveScheduleList achieved = new Network.Messages.GS2U_AchieveScheduleList();
            achieved.m_scheduleList.Add(new Network.Messages.AchieveSchedule { m_achieveID = 1, m_scheduleCompleteID = 1, m_scheduleCompleteNum = 12 });
            achieved.m_scheduleList.Add(new Network.Messages.AchieveSchedule { m_achieveID = 4, m_scheduleCompleteID = 1, m_scheduleCompleteNum = 1, m_scheduleRewardID = 1 }); // Echo done: his copies go unreported
            m_game.Server.Broadcast(achieved);
            // Rival's duel invite waits behind Ann's; the quiz ranks Hero third with 15.
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=71 m_name=Ann");
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=77 m_name=Rival");
            Network.Messages.GS2U_AnswerRank quiz = new Network.Messages.GS2U_AnswerRank();
            foreach (string who in new[] { "Ann 30", "Bob 25", "Hero 15" })
                quiz.m_rankList.Add(new Network.Messages.ActivityAnswerRankData { m_name = who.Split(' ')[0], m_value = int.Parse(who.Split(' ')[1]), m_rank = quiz.m_rankList.Count + 1 });
            m_game.Server.Broadcast(quiz);
            m_game.Server.Broadcast(new Network.Messages.GS2U_MyAnswerRank { m_myRank = new Network.Messages.ActivityAnswerRankData { m_name = "Hero", m_rank = 3, m_scroe = 15 } });
            Assert.True(m_game.Host.RunUntil(() => Singleton<PeopleAnswerManager>.Instance.m_meRank.m_scroe == 15 && (m_game.Label("MessageBoxPanel/Anchor/Offset/Label") ?? "").Contains("Ann"), 5), m_game.GameErrors);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null && Singleton<Guild.GuildManager>.Instance.guildID == 7
                && Singleton<Rune.RuneManager>.Instance.listRuneInfo.Count == 2 && Singleton<TransformManager>.Instance.listWakeInfo.Count == 1, 5), m_game.GameErrors);
            int mark = m_game.Mark();
            m_game.Server.Command("GS2U_returnFriendPos m_mapID=" + (PelnoTra.WorldState.activeScene.mapId == 2 ? 1 : 2) + " m_x=40 m_y=30");
            Assert.True(m_game.WaitForClientMessage("U2GS_DigTransferMap", mark), m_game.GameErrors);

            BackToRoleScreen(m_game);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/CreateButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/CGBG/TopRight/SkipButton") != null, 10), m_game.Host.DescribeScreens());
            m_game.Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male"), 10));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Beta");
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(1.6f);

            // Beta's second box is her own, not Hero's waiting duel invite.
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=72 m_name=Cat");
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=73 m_name=Dee");
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label("MessageBoxPanel/Anchor/Offset/Label") ?? "").Contains("Cat"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label("MessageBoxPanel/Anchor/Offset/Label") ?? "").Contains("Dee"), 5), m_game.Host.DescribeScreens());
            HomeTestHelpers.Sends(m_game, "U2GS_BattleLearnAck m_code=73", () => m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            // The quiz: no ranking and no place of Hero's.
            m_game.Server.Command("GS2U_SendAnswerData m_state=2 m_questionTime=20 m_roomID=0 m_waitTime=0");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("AllPeopleAnswerPanel/PanelOffset/left/meTmp/Name") == "Beta", 5), m_game.Host.DescribeScreens());
            Assert.Equal("0", m_game.Label("AllPeopleAnswerPanel/PanelOffset/left/meTmp/Score"));
            Assert.Equal(0, m_game.Host.Find("AllPeopleAnswerPanel/PanelOffset/left/copy/panel/grid").transform.childCount);
            HomeTestHelpers.CloseAll(m_game);

            // Team: the team hall, not Hero's team.
            HomeTestHelpers.Menu(m_game, "Team");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamHallPanel"), 5), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.CloseAll(m_game);
            // Guild: the list asked for, with Create.
            m_game.Host.Seconds(1.6f);
            HomeTestHelpers.Sends(m_game, "U2GS_GuildList", () => HomeTestHelpers.Menu(m_game, "Guild"));
            Network.Messages.GS2U_GuildList list = new Network.Messages.GS2U_GuildList { m_pageNumber = 1, m_maxPageNumber = 1 };
            list.m_guildList.Add(new Network.Messages.GuildInfo { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 2, m_memberNumber = 3, m_maxMemberNumber = 20 });
            list.m_guildList.Add(new Network.Messages.GuildInfo { m_guildID = 8, m_guildName = "Owls", m_guildLevel = 1, m_memberNumber = 5, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("OtherGuildPanel/List/List/8/apply") != null && m_game.Host.Find("OtherGuildPanel/List/List/8/apply").activeSelf, 5), HomeTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Find("OtherGuildPanel/BtnCreate").activeSelf);
            HomeTestHelpers.CloseAll(m_game);
            // Runes: eight empty cells.
            m_game.Server.Broadcast(new Network.Messages.GS2U_RuneGrid { m_playerGridCurr = 8, m_playerGridMax = 8, m_petGridCurr = 8, m_petGridMax = 8 });
            m_game.Host.Seconds(1.6f);
            CharacterTestHelpers.Menu<Rune.RunePanel>(m_game, "Rune");
            UnityEngine.Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            Assert.True(m_game.Host.RunUntil(() => grid.childCount == 8, 3), HomeTestHelpers.Errors(m_game));
            for (int i = 0; i < grid.childCount; i++) Assert.Equal(0UL, grid.GetChild(i).GetComponent<Rune.RuneBagItem>().runeUID);
            HomeTestHelpers.CloseAll(m_game);
            // Welfare: no month card, no days left.
            const string Welfare = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/MenuOne/2";
            for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(Welfare) != null && m_game.Host.Find(Welfare).activeInHierarchy, 2); i++)
                m_game.Host.Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            HomeTestHelpers.Click(m_game, Welfare);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("NewWelfarePanel/Anchor/Tabs/MonthCard") != null, 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "NewWelfarePanel/Anchor/Tabs/MonthCard");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RechargeMonthCard/Level/Progress/Val") == "0/30", 3), HomeTestHelpers.Errors(m_game));
            Assert.False(m_game.Host.Find("RechargeMonthCard/Time").activeSelf);
            HomeTestHelpers.CloseAll(m_game);
            // A chat line's position link here: Beta walks up to it.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=<t=7>," + PelnoTra.WorldState.activeScene.mapId + ",[40,30]</t>");
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat"), m_game.Host.DescribeScreens());
            UILabel link = null;
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChatPanel") && (link = System.Array.Find(m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").GetComponentsInChildren<UILabel>(), l => l.text.StartsWith("["))) != null, 5), m_game.Host.DescribeScreens());
            UICamera.Notify(link.gameObject, "OnClick", null);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => (GameUtil.GetLocalPlayer().position2d - new UnityEngine.Vector2(40, 30)).magnitude <= 5.5f, 30), GameUtil.GetLocalPlayer().position2d + m_game.GameErrors);
            // A line copied from its channel icon is reported: Echo is not done for Beta.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Dee m_senderID=79 m_senderLevel=13 m_content=hello");
            UILabel dee = null;
            Assert.True(m_game.Host.RunUntil(() => (dee = System.Array.FindLast(m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").GetComponentsInChildren<UILabel>(), l => l.text == "Dee")) != null, 5), m_game.Host.DescribeScreens());
            HomeTestHelpers.Sends(m_game, "U2GS_CopyChat", () => UICamera.Notify(dee.transform.parent.Find("Sprite").gameObject, "OnClick", null));
            Assert.Equal("hello", m_game.Host.Find("ChatPanel/Anchor/Input-Panel/BtnNode/Input").GetComponent<UIInput>().value);
            m_game.Host.Type("ChatPanel/Anchor/Input-Panel/BtnNode/Input", "");
            HomeTestHelpers.CloseAll(m_game);
            // A friend's position: Beta's flight goes.
            mark = m_game.Mark();
            m_game.Server.Command("GS2U_returnFriendPos m_mapID=" + (PelnoTra.WorldState.activeScene.mapId == 2 ? 1 : 2) + " m_x=40 m_y=30");
            Assert.True(m_game.WaitForClientMessage("U2GS_DigTransferMap", mark), m_game.GameErrors);
            // Goddess: none met yet.
            CharacterTestHelpers.Menu<TransformPanel>(m_game, "TransformP");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("TransformPanel/PageGoddess/List/2/LblName") == "Aurora", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Complete the task The Elder's Call to meet Luna.", m_game.Label("TransformPanel/PageGoddess/TipInfo/Value"));
            Assert.False(m_game.Host.Find("TransformPanel/PageGoddess/Btn/GoddessGoFight").activeSelf);
            // Level up: Luna is not awakened for Beta, nothing is sent.
            mark = m_game.Mark();
            CharacterTestHelpers.Click(m_game, "TransformPanel/PageGoddess/SpBg/BtnLevelUp");
            Assert.Equal("Awaken the goddess first.", m_game.Label("SystemPromptPanel/Anchor/Label"));
            m_game.Host.Frames(5);
            Assert.DoesNotContain("U2GS_OnKeyUpWakeInfo", m_game.ServerLog.Substring(mark));
            HomeTestHelpers.CloseAll(m_game);
            // Achievements: none of Hero's progress (Beta's own list has not come).
            HomeTestHelpers.Menu(m_game, "Achievement");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("AchievementPanel"), 5), HomeTestHelpers.Errors(m_game));
            m_game.Host.Frames(10);
            Assert.DoesNotContain("List/Grid/1/Progress \"12/10\"", m_game.Host.DescribeScreens());
            Assert.DoesNotContain("List/Grid/4/Progress \"Completed\"", m_game.Host.DescribeScreens());
            HomeTestHelpers.CloseAll(m_game);

            // Beta deleted, Hero goes in again.
            BackToRoleScreen(m_game);
            Assert.Equal("Beta", m_game.Label("SelectPlayerPanel/Anchor/Name"));
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Left/Delete"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("DeletePlayerPanel/Anchor/BtnOk"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Hero", 5), m_game.Host.DescribeScreens());
            m_game.EnterWorld();
        }

        [Fact]
        public void CreateASecondRoleFromTheRoleScreen()
        {
            m_game.EnterWorld();
            BackToRoleScreen(m_game);
            m_game.Server.EnterGap = 300; // the map change and the select result frames apart, map change first
            // The role screen's buttons and the career picker's choices say what they are.
            Assert.Equal("Enter game", m_game.Label("SelectPlayerPanel/BottomRight/EnterButton/Label"));
            Assert.Equal("Create role", m_game.Label("SelectPlayerPanel/Bottom/CreateButton/Label"));
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/CreateButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/CGBG/TopRight/SkipButton") != null, 10), m_game.Host.DescribeScreens());
            m_game.Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male"), 10));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            // A second career picked after going back: only that career stays lit.
            const string careers = "CreatePlayerPanel/CareerPanel/Center/Careers/";
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomLeft/Back"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click(careers + "Magician/Female"), 5));
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomLeft/Back"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(careers + "Magician") != null, 5));
            Assert.Equal("Mage", m_game.Label(careers + "Magician/Label"));
            Assert.Equal("Female", m_game.Label(careers + "Magician/Female/Label"));
            Assert.Equal("Ranger", m_game.Label(careers + "Bravo/Label"));
            Assert.True(Lit(careers + "Magician") && !Lit(careers + "Warrior"));
            Assert.True(m_game.Host.Click(careers + "Magician/Female"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            // The sex, race and head pickers light one choice each: Male and back to Female, and so on.
            const string diy = "CreatePlayerPanel/DIYPanel/TopRight/Offset/";
            foreach (string[] pick in new[] { new[] { "SexGroup/Male", "SexGroup/Female" }, new[] { "RaceGroup/Spirit", "RaceGroup/Human" }, new[] { "HeadList/List/1", "HeadList/List/2" } })
            {
                Assert.True(m_game.Host.Click(diy + pick[0]));
                m_game.Host.Frames(2);
                Assert.True(m_game.Host.Click(diy + pick[1]));
                m_game.Host.Frames(2);
                Assert.True(Lit(diy + pick[1]) && !Lit(diy + pick[0]), pick[1] + "\n" + m_game.Host.DescribeScreens());
            }
            Assert.Equal("Spirit", m_game.Label(diy + "RaceGroup/Spirit/Label"));
            Assert.Equal("Create", m_game.Label("CreatePlayerPanel/DIYPanel/BottomRight/Next/Label"));
            // A taken name: the server refuses it and the game says so.
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Hero");
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "That name is taken.", 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Second");
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestCreatePlayer", mark));
            Assert.Contains("m_career=201 m_head=2 m_name=Second m_race=1 m_sex=0", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && m_game.Label("MainPanel/TopLeft/MyHeadOffset/Name") == "Second", 60), m_game.Host.DescribeScreens() + m_game.ServerLog.Substring(mark));
            // A female Magician (sex 0, human) is drawn with the women's body and head.
            EntitySkin skin = GameUtil.GetLocalPlayer().skin;
            Assert.True(m_game.Host.RunUntil(() => skin.GetPath(SkinComponentsType.Body) != null && skin.GetPath(SkinComponentsType.Head) != null, 10), m_game.GameErrors);
            Assert.Equal("Prefab/role/role_2_f", skin.GetPath(SkinComponentsType.Body));
            Assert.Equal("Prefab/role/head_02_hf", skin.GetPath(SkinComponentsType.Head));
            // The equipment list on entering: the wand (no off-hand) and the gown are drawn, the default off-hand gone.
            var worn = new Network.Messages.GS2U_InitEquip();
            worn.m_equipList.Add(new Network.Messages.EquipItemInfo { m_itemUID = 9301, m_itemID = 50101, m_containerType = 6, m_index = 0 });
            worn.m_equipList.Add(new Network.Messages.EquipItemInfo { m_itemUID = 9302, m_itemID = 50202, m_containerType = 6, m_index = 3 });
            m_game.Server.Broadcast(worn);
            Assert.True(m_game.Host.RunUntil(() => skin.GetPath(SkinComponentsType.RightHand) == "Prefab/role/wand_01", 5), skin.GetPath(SkinComponentsType.RightHand) + m_game.GameErrors);
            Assert.Null(skin.GetPath(SkinComponentsType.LeftHand));
            Assert.Equal("Prefab/role/body_201_f", skin.GetPath(SkinComponentsType.Body));
            // A wing (slot 9, its stage as the id) in the list is drawn; a later list without it takes it off.
            int errs = m_game.GameErrors.Length;
            worn.m_equipList.Add(new Network.Messages.EquipItemInfo { m_itemUID = 9303, m_itemID = 1, m_containerType = 6, m_index = 9 });
            m_game.Server.Broadcast(worn);
            Assert.True(m_game.Host.RunUntil(() => skin.GetPath(SkinComponentsType.Wing) == "Prefab/role/wing/wing_1_1", 5), skin.GetPath(SkinComponentsType.Wing) + m_game.GameErrors);
            worn.m_equipList.RemoveAt(2);
            m_game.Server.Broadcast(worn);
            Assert.True(m_game.Host.RunUntil(() => string.IsNullOrEmpty(skin.GetPath(SkinComponentsType.Wing)), 5), skin.GetPath(SkinComponentsType.Wing) + m_game.GameErrors);
            Assert.Equal("Prefab/role/wand_01", skin.GetPath(SkinComponentsType.RightHand));
            Assert.Equal("", m_game.ErrorsSince(errs));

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
            Assert.True(m_game.Host.Find("SelectPlayerPanel/Bottom/RenameButton").activeInHierarchy); // Hero may still rename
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

        /// <summary>The beginner guide (GuideSys): a new role is led by its two steps, System on the
        /// main screen as it enters (once, though it went to a copy and back first), then Skill once
        /// the System menu opens, met again while not followed (the menu closed, the link dropped);
        /// the server keeps its progress, so back at login and in again the role is not led again.</summary>
        [Fact]
        public void TheGuideLeadsANewRoleOnce()
        {
            const string Box = "GuideSysPanel/Anchor/UIAction/DialogBox";
            const string Arrow = "GuideSysPanel/Anchor/UIAction/ArrowTip";
            m_game.EnterWorld();
            BackToRoleScreen(m_game);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/CreateButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/CGBG/TopRight/SkipButton") != null, 10), m_game.Host.DescribeScreens());
            m_game.Host.Click("CreatePlayerPanel/CGBG/TopRight/SkipButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("CreatePlayerPanel/CareerPanel/Center/Careers/Warrior/Male"), 10));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("CreatePlayerPanel/DIYPanel/BottomRight/Next") != null, 10));
            m_game.Host.Type("CreatePlayerPanel/DIYPanel/Bottom/Player_Name/Input", "Pupil");
            Assert.True(m_game.Host.Click("CreatePlayerPanel/DIYPanel/BottomRight/Next"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens());
            int errs = m_game.GameErrors.Length;

            // Entering: step 1001's words, with its arrow, on the System button.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Box) != null && m_game.Host.Find(Box).activeInHierarchy, 10), m_game.Host.DescribeScreens());
            Assert.Equal("Tap System to open the menu of all your functions.", m_game.Label(Box + "/Label"));
            Assert.True(m_game.Host.Find(Arrow).activeInHierarchy);
            Assert.Equal(1001, GuideSys.GuideSysManager.GetInstance().IsDoingGuideAction());
            // Into a copy and back to map 1 before System: one tap of System leads on to the second
            // step, which points at the menu's Skill (1001 shows no second time).
            foreach (int map in new[] { 2001, 1 })
            {
                m_game.Server.Command("Any_ChangeMap m_mapId=" + map + " m_x=20 m_y=20 m_lineID=1");
                Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == map, 15), m_game.Host.DescribeScreens());
            }
            System.Func<bool> skillStep = () => m_game.IsOpen("MainMenuPanel") && m_game.Label(Box + "/Label") == "Tap Skill to see your skills and learn new ones."
                && m_game.Host.Find(Box).activeInHierarchy && m_game.Host.Find(Arrow).activeInHierarchy;
            GameServer.Role pupil = m_game.Server.FindRole(PelnoTra.LPersistentData.lpRoleId);
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
            Assert.True(m_game.Host.RunUntil(skillStep, 5), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(2f);
            Assert.True(skillStep(), m_game.Host.DescribeScreens());
            // The menu closed with Skill not tapped: the step is met on the menu's next opening.
            Assert.True(m_game.Host.Click("MainMenuPanel/Anchor/BtnClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("MainMenuPanel") && !m_game.Host.Find(Box).activeInHierarchy, 5), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
            Assert.True(m_game.Host.RunUntil(skillStep, 5), m_game.Host.DescribeScreens());
            // The link drops while it shows: the server keeps it as the step under way, and after
            // Back to login and Enter the menu's opening shows it again.
            Assert.True(m_game.Host.RunUntil(() => { lock (pupil.Variables) return pupil.Variables[35008] == 1002; }, 5), m_game.ServerLog);
            BackToRoleScreen(m_game);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/BottomRight/EnterButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
            Assert.True(m_game.Host.RunUntil(skillStep, 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MainMenuPanel/Anchor/Grid/Skill"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel") && !m_game.Host.Find(Box).activeInHierarchy, 5), m_game.Host.DescribeScreens());
            // Both steps done: the server keeps the role's progress as the game saved it.
            Assert.True(m_game.Host.RunUntil(() => { lock (pupil.Variables) return pupil.Variables[35007] == 1002; }, 5), m_game.ServerLog);
            Assert.Equal("", m_game.ErrorsSince(errs));

            // Back at login and in again: no step leads the role now.
            BackToRoleScreen(m_game);
            Assert.Equal("Pupil", m_game.Label("SelectPlayerPanel/Anchor/Name"));
            Assert.True(m_game.Host.Click("SelectPlayerPanel/BottomRight/EnterButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld, 60), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(4f);
            Assert.False(m_game.Host.Find(Box) != null && m_game.Host.Find(Box).activeInHierarchy, m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 5));
            m_game.Host.Seconds(1f);
            Assert.False(m_game.Host.Find(Box) != null && m_game.Host.Find(Box).activeInHierarchy, m_game.Host.DescribeScreens());
            Assert.Equal(-1, GuideSys.GuideSysManager.GetInstance().IsDoingGuideAction());

            // Pupil deleted, Hero goes in again.
            BackToRoleScreen(m_game);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Left/Delete"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("DeletePlayerPanel/Anchor/BtnOk"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Hero", 5), m_game.Host.DescribeScreens());
            m_game.EnterWorld();
        }
    }
}
