/*
 * Drives the guild features of the running game as a player would. Each test sets the client's
 * state by broadcasting made-up server messages through the shared fixture's server, clicks screen
 * paths through the host, and then checks two things: the open screens' text and the messages the
 * client sent. A message check takes a mark of the server log before the action and searches only
 * after it. All tests share one engine, one hero and one server, so whatever a test leaves (open
 * screens, map, level, config values, game clock) reaches the next one. NoGuildAndList, InGuild
 * and Wishes bring the hero into the starting states most tests need.
 */
using System;
using System.Collections.Generic;
using Guild;
using Network.Messages;
using PelnoTra;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The "game" collection gives every test here the one GameFixture and runs these tests one
    /// after another with the other game tests, which a single engine per process requires.
    /// </summary>
    [Collection("game")]
    public class GuildTests
    {
        /// <summary>
        /// The shared fixture: its Server sends the test's messages, its Host runs frames and
        /// clicks, and its logs hold what both sides did.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test. Begin brings
        /// the hero into the world, or only closes leftover screens when already there, and moves
        /// the error baseline, so GuildTestHelpers.Errors in any failure message of this test lists
        /// only what this test caused.
        /// </summary>
        public GuildTests(GameFixture game)
        {
            m_game = game;
            GuildTestHelpers.Begin(game);
        }

        /// <summary>
        /// The server-log mark is taken inside GuildTestHelpers.Sends before act runs, so only a
        /// message sent by act or later counts. It waits at most 5 seconds, then writes a dump and
        /// fails with the errors since Begin.
        /// </summary>
        private void Sends(string message, Action act)
        {
            GuildTestHelpers.Sends(m_game, message, act);
        }

        /// <summary>
        /// Two frames pass before the click, so a screen the previous step opened has laid out its
        /// children. It fails when the path is missing or inactive, and the message lists the open
        /// screens.
        /// </summary>
        private void Click(string path)
        {
            GuildTestHelpers.Click(m_game, path);
        }

        /// <summary>Runs until the open screens show this text (a label or a tip).</summary>
        private void Shows(string text)
        {
            // The match is a plain substring of DescribeScreens, so a short suffix such as Name
            // "Owls" matches a label of that name on any open screen, and a path with its quoted
            // text must be written as DescribeScreens renders them. It polls for up to 5 seconds,
            // then fails with the errors and the screens.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5),
                "no \"" + text + "\" shown; errors:\n" + GuildTestHelpers.Errors(m_game) + "screens:\n" + m_game.Host.DescribeScreens());
        }

        /// <summary>Closes the screens earlier tests left open, as the player would.</summary>
        private void CloseStray()
        {
            // Closed are only screens whose type is in the Guild namespace, whose type name starts
            // with Guild, or that are message boxes. Others, such as the rank, shop and task
            // screens, stay open, so the tests that open them close them with their own buttons.
            foreach (UIScene scene in m_game.Host.OpenScreens())
                if (scene.GetType().Namespace == "Guild" || scene.GetType().Name.StartsWith("Guild") || scene is MessageBoxPanel) Common.UIManager.Instance.CloseScene(scene);
            // Two frames let the closes take effect before the next step looks for screens or
            // clicks.
            m_game.Host.Frames(2);
        }

        /// <summary>The hero in no guild clicks System, Guild: the server sends the first of two pages, two guilds, which opens the guild list.</summary>
        private void NoGuildAndList()
        {
            // Leftover guild screens are closed first, so the guild list that opens below is the
            // one the checks read.
            CloseStray();
            // The hero's guild is cleared twice: in the GuildID property synced for the local
            // player's code, and in the join state. With both at 0, System, Guild asks for the
            // guild list; UpgradeGuild sets both to 7 and gets U2GS_OpenGuildForm instead.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.GuildID, m_value = 0 });
            m_game.Server.Broadcast(sync);
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            // Every System click in this class comes after the same 1.6 seconds of running.
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            // This mark is taken before the Guild click and kept to the end of the method. Sends
            // below takes its own mark, so this one is still needed for the final wait, which
            // looks for the details request the list sends when it selects its first guild.
            int mark = m_game.Mark();
            Sends("U2GS_GuildList", () => Click("MainMenuPanel/Anchor/Grid/Guild"));
            // Page 1 of 2: the list then knows a second page exists, which lets the drag in
            // BrowseGuildsAndApply ask for page 2.
            GS2U_GuildList list = new GS2U_GuildList { m_pageNumber = 1, m_maxPageNumber = 2 };
            list.m_guildList.Add(new GuildInfo { m_guildID = 7, m_guildName = "Knights", m_leaderName = "Ann", m_guildLevel = 2, m_memberNumber = 3, m_maxMemberNumber = 20 });
            list.m_guildList.Add(new GuildInfo { m_guildID = 8, m_guildName = "Owls", m_leaderName = "Bea", m_guildLevel = 1, m_memberNumber = 5, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(list);
            // List rows are named by guild ID, so guild 8 is List/List/8. Top/LblName reads None
            // while the hero has no guild; after InGuild the same label reads the guild's name.
            Shows("List/List/8/Lbl1 \"Owls\"");
            Shows("Top/LblName \"None\"");
            // Pooled rows may be left over from earlier lists. With two guilds sent, no active row
            // may have an empty name label, and the row's name is the assert message, to tell
            // which one.
            foreach (UnityEngine.Transform row in m_game.Host.Find("OtherGuildPanel/List/List").transform) // no blank row
                Assert.False(row.gameObject.activeSelf && row.Find("Lbl1").GetComponent<UILabel>().text == "", row.name);
            // The buttons say what they do; a row offers Apply alone.
            Shows("List/List/8/apply/Label \"Apply\"");
            // The applied mark (applyed) stays hidden until the server acknowledges an
            // application.
            Assert.False(m_game.Host.Find("OtherGuildPanel/List/List/8/applyed").activeSelf);
            Assert.Equal("Quick join", m_game.Label("OtherGuildPanel/BtnJoin/Label"));
            Assert.Equal("Create guild", m_game.Label("OtherGuildPanel/BtnCreate/Label"));
            // The first guild listed is selected: its details are asked for.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestGuildInfo_Request", mark, 5f));
        }

        /// <summary>The server puts the hero in guild 7 and sends its form, which opens the guild screen.</summary>
        private void InGuild(int level = 1, int title = 9)
        {
            // Leftover guild screens are closed first, so the guild screen that opens is fresh.
            CloseStray();
            // Only the join sync and the form are sent here. The hero's GuildID property keeps
            // whatever an earlier test set. Defaults are level 1 and title 9, which MemberList
            // reads as President and which RecruitAPlayer and GuildBossBuff use for the
            // president's case.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 7, m_guildName = "Knights" });
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = level, m_guildTitle = title, m_memberNumber = 3, m_maxMemberNumber = 20, m_liveness = 500, m_resource = 6000 });
            // The guild's name in Top/LblName shows the form was handled and the guild screen is
            // open.
            Shows("Top/LblName \"Knights\"");
        }

        [Fact]
        public void BrowseGuildsAndApply()
        {
            NoGuildAndList();
            // This form answers the details request for the selected guild. On the list screen it
            // fills the description with its notice, and the hero stays without a guild.
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_notice = "Hello", m_memberNumber = 3 });
            Shows("Top/LblDesc \"Hello\"");
            Sends("U2GS_RequestJoinGuild", () => Click("OtherGuildPanel/List/List/8/apply"));
            Assert.Contains("m_guildID=8", m_game.ServerLog);
            // The acknowledgement swaps row 8's Apply button for the applied mark. The guild
            // screen must not open, since only an application was made.
            m_game.Server.Broadcast(new GS2U_RequestJoinGuild_Ack { m_guildID = 8 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("OtherGuildPanel/List/List/8/applyed").activeSelf, 5), GuildTestHelpers.Errors(m_game));
            Assert.False(m_game.Host.Find("OtherGuildPanel/List/List/8/apply").activeSelf);
            Assert.Null(m_game.Host.Screen<MyGuildPanel>());
            // Dragging the list up past its end asks for page 2; its rows follow the first two.
            UnityEngine.GameObject row = m_game.Host.Find("OtherGuildPanel/List/List/8");
            // Press, an upward drag of 600 and a release are sent straight to row 8, with no
            // camera involved. Dragging past the end of a list that knows of a second page sends
            // the page 2 request Sends waits for.
            Sends("U2GS_GuildList", () =>
            {
                UICamera.Notify(row, "OnPress", true);
                UICamera.Notify(row, "OnDrag", new UnityEngine.Vector2(0, 600));
                UICamera.Notify(row, "OnPress", false);
            });
            Assert.Contains("m_requestPageNumber=2", m_game.ServerLog);
            GS2U_GuildList page = new GS2U_GuildList { m_pageNumber = 2, m_maxPageNumber = 2 };
            page.m_guildList.Add(new GuildInfo { m_guildID = 11, m_guildName = "Wolves", m_leaderName = "Cid", m_guildLevel = 1, m_memberNumber = 4, m_maxMemberNumber = 20 });
            page.m_guildList.Add(new GuildInfo { m_guildID = 12, m_guildName = "Bears", m_leaderName = "Dan", m_guildLevel = 1, m_memberNumber = 2, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(page);
            Shows("List/List/12/Lbl1 \"Bears\"");
            Shows("List/List/11/Lbl1 \"Wolves\"");
            // y reads a row's local height, and height is the step between the first two rows.
            // With row 7 at 0 and row 8 at -60, height is 60, so page 2's rows must sit at -120
            // and -180, just under row 8 with no gap. The floats are compared exactly.
            Func<string, float> y = id => m_game.Host.Find("OtherGuildPanel/List/List/" + id).transform.localPosition.y;
            float height = y("7") - y("8");
            Assert.Equal(y("7") - 2 * height, y("11")); // no blank rows between the pages
            Assert.Equal(y("7") - 3 * height, y("12"));
            Sends("U2GS_RequestJoinGuild", () => Click("OtherGuildPanel/List/List/12/apply"));
            // The request names the clicked row's guild, 12. The acknowledgement then lights that
            // row's applied mark.
            Assert.Contains("m_guildID=12", m_game.ServerLog);
            m_game.Server.Broadcast(new GS2U_RequestJoinGuild_Ack { m_guildID = 12 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("OtherGuildPanel/List/List/12/applyed").activeSelf, 5), GuildTestHelpers.Errors(m_game));
            Click("OtherGuildPanel/Static/ButtonClose");
            // A second visit, the server now listing two other guilds: only their rows show.
            m_game.Host.Seconds(1.6f);
            // The list is opened afresh. Its answer holds two other guilds only, so the rows for
            // 7, 8, 11 and 12 must all be inactive now.
            Click("MainPanel/BottomLeft/System");
            Sends("U2GS_GuildList", () => Click("MainMenuPanel/Anchor/Grid/Guild"));
            GS2U_GuildList again = new GS2U_GuildList { m_pageNumber = 1, m_maxPageNumber = 1 };
            again.m_guildList.Add(new GuildInfo { m_guildID = 21, m_guildName = "Hawks", m_leaderName = "Eve", m_guildLevel = 1, m_memberNumber = 4, m_maxMemberNumber = 20 });
            again.m_guildList.Add(new GuildInfo { m_guildID = 22, m_guildName = "Foxes", m_leaderName = "Fay", m_guildLevel = 1, m_memberNumber = 2, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(again);
            Shows("List/List/22/Lbl1 \"Foxes\"");
            List<string> rows = new List<string>();
            // Active rows are collected as "name label" in sibling order, so the equality checks
            // both which rows show and their order.
            foreach (UnityEngine.Transform r in m_game.Host.Find("OtherGuildPanel/List/List").transform)
                if (r.gameObject.activeSelf) rows.Add(r.name + " " + r.Find("Lbl1").GetComponent<UILabel>().text);
            Assert.Equal(new[] { "21 Hawks", "22 Foxes" }, rows);
            Sends("U2GS_RequestJoinGuild", () => Click("OtherGuildPanel/List/List/22/apply"));
            Assert.Contains("m_guildID=22", m_game.ServerLog);
            Click("OtherGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void QuickJoin()
        {
            NoGuildAndList();
            // Quick join sends a request with no guild chosen. The server's join sync then puts
            // the hero in guild 8 before its acknowledgement arrives.
            Sends("U2GS_Guild_FastJoin_Request", () => Click("OtherGuildPanel/BtnJoin"));
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 8, m_guildName = "Owls" });
            // The acknowledgement is broadcast inside act, after Sends took its mark, and it makes
            // the client ask for the guild's form.
            Sends("U2GS_OpenGuildForm", () => m_game.Server.Broadcast(new GS2U_Guild_FastJoin_Ack()));
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 8, m_guildName = "Owls", m_guildLevel = 1, m_memberNumber = 6, m_maxMemberNumber = 20 });
            // 6/20 is the form's member number over its maximum. The list screen must be gone once
            // the guild screen opens.
            Shows("Top/LblNum \"6/20\"");
            Assert.Null(m_game.Host.Screen<OtherGuildPanel>());
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void CreateGuild()
        {
            NoGuildAndList();
            Click("OtherGuildPanel/BtnCreate");
            // Only the ending "]500" is checked; what comes before the bracket may be anything.
            Assert.EndsWith("]500", m_game.Label("CreateGuildPanel/BtnCreate/cost/value")); // the Diamond cost, guild_createCost's first entry
            Assert.Equal("Create", m_game.Label("CreateGuildPanel/BtnCreate/Label"));
            // No name: the game's own tip.
            Click("CreateGuildPanel/BtnCreate");
            // With the name empty, Create sends nothing and shows the tip read from the game's own
            // text table, so this check follows any change of that text.
            Shows(Locale.TextManager.GetText_S(Locale.TextDef.guild_entername));
            m_game.Host.Type("CreateGuildPanel/Top/LblName", "Lions");
            // The typed name is sent as m_guildName.
            Sends("U2GS_CreateGuild", () => Click("CreateGuildPanel/BtnCreate"));
            Assert.Contains("m_guildName=Lions", m_game.ServerLog);
            // As in QuickJoin, the join sync comes first. Then a GuildOpResult with default fields
            // makes the client ask for its form, and the answer replaces the create screen with
            // the guild screen.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 9, m_guildName = "Lions" });
            Sends("U2GS_OpenGuildForm", () => m_game.Server.Broadcast(new GS2U_GuildOpResult()));
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 9, m_guildName = "Lions", m_guildLevel = 1, m_memberNumber = 1, m_maxMemberNumber = 20 });
            Shows("Top/LblName \"Lions\"");
            Assert.Null(m_game.Host.Screen<CreateGuildPanel>());
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void ApplyFromRank()
        {
            CloseStray();
            // Only the join state is cleared here, not the GuildID property. The rank screen opens
            // from System, Rank.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            Click("MainMenuPanel/Anchor/Grid/Rank");
            // The rank screen's top bar reads Rankings and its MainToggle stays hidden.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<RankPanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            Assert.Equal("Rankings", m_game.Label("RankPanel/PublicUI/TopLeft/PageName"));
            Assert.False(m_game.Host.Find("RankPanel/PublicUI/MainToggle").activeSelf);
            // The Guild tab asks for the guild ranking; the server sends two guilds.
            UnityEngine.GameObject tab = null;
            // The tab labels may be filled in after the screen opens, so the search for a label
            // reading Guild is repeated until one is found. The tab is that label's parent, and if
            // several labels read Guild the last one found wins.
            Assert.True(m_game.Host.RunUntil(() =>
            {
                foreach (UILabel label in m_game.Host.Find("RankPanel/PublicUI/TogglesOffset/Toggles").GetComponentsInChildren<UILabel>())
                    if (label.text == "Guild") tab = label.transform.parent.gameObject;
                return tab != null;
            }, 5), GuildTestHelpers.Errors(m_game));
            // The mark is taken before OnClick is sent straight to the tab object. Later searches
            // start here, so requests from earlier tests don't count.
            int mark = m_game.Mark();
            UICamera.Notify(tab, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestRank", mark, 5f), GuildTestHelpers.Errors(m_game));
            // Only tabs with a NameSelected child are counted, and exactly one of them, the Guild
            // tab, may show it active.
            int lit = 0; // only the picked tab shows its lit name
            foreach (UnityEngine.Transform t in m_game.Host.Find("RankPanel/PublicUI/TogglesOffset/Toggles").transform)
                if (t.Find("NameSelected") != null && t.Find("NameSelected").gameObject.activeSelf) lit++;
            Assert.Equal(1, lit);
            Assert.True(tab.transform.Find("NameSelected").gameObject.activeSelf);
            // The request after the mark carries type 8, the same type the answer below uses.
            Assert.Contains("m_type=8", m_game.ServerLog.Substring(mark));
            // Each entry carries its guild's ID in m_rankValue3 (7 and 8) besides a role ID (941
            // and 942). The apply request checked later must carry m_guildID=8, the second entry's
            // m_rankValue3 and not its role ID.
            GS2U_SendRank rank = new GS2U_SendRank { m_type = 8 };
            rank.m_datas.Add(new RankInfo { m_rankSort = 1, m_name = "Knights", m_roleID = 941, m_rankValue1 = 3, m_rankValue3 = 7, m_career = 101, m_race = 1 });
            rank.m_datas.Add(new RankInfo { m_rankSort = 2, m_name = "Owls", m_roleID = 942, m_rankValue1 = 2, m_rankValue3 = 8, m_career = 101, m_race = 1 });
            m_game.Server.Broadcast(rank);
            Shows("Name \"Owls\"");
            // A click selects the Owls' row, a second one offers to apply.
            Click("RankPanel/PanelOffset/Rank/List/Grid/RankItem(Clone)/Bg");
            // Both clicks hit the same path. The first selects the row; the second opens the
            // player menu (MutualPanel) with the guild's name and an Apply to join option.
            Click("RankPanel/PanelOffset/Rank/List/Grid/RankItem(Clone)/Bg");
            Shows("Anchor/Name \"Owls\"");
            Shows("Option/ApplyInGuild \"Apply to join\"");
            Sends("U2GS_RequestJoinGuild", () => Click("MutualPanel/Anchor/Option/ApplyInGuild"));
            // The search starts after the mark, so an m_guildID=8 from an earlier test's request
            // doesn't count.
            Assert.Contains("m_guildID=8", m_game.ServerLog.Substring(mark));
            // CloseStray does not close the rank screen, so its own Close button does.
            Click("RankPanel/PublicUI/TopLeft/Close");
            CloseStray();
        }

        [Fact]
        public void AcceptRecruitInvite()
        {
            CloseStray();
            // A recruit message for a hero without a guild lights the GuildRecruited icon on the
            // main screen. The wait needs it active in the hierarchy, its parents included.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            m_game.Server.Broadcast(new GS2U_Recruit { m_guildInfo = new GuildInfo { m_guildID = 8, m_guildName = "Owls" }, m_roleID = 77, m_roleName = "Bea" });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MainPanel/Bottom/BottomNode/GuildRecruited").activeInHierarchy, 5), GuildTestHelpers.Errors(m_game));
            // The icon opens a confirm box naming the recruiting guild. OK sends the consent with
            // m_agree=1.
            Click("MainPanel/Bottom/BottomNode/GuildRecruited");
            Shows("Owls");
            Sends("U2GS_AgreeRecruit", () => Click("ConfirmPanel/BtnOk"));
            Assert.Contains("m_agree=1", m_game.ServerLog);
        }

        /// <summary>The guild's president touches a player beside them; the player menu's recruit button asks the server.</summary>
        [Fact]
        public void RecruitAPlayer()
        {
            // Title 9 makes the hero the guild's president, the role this menu is tried for.
            InGuild(1, 9);
            CloseStray();
            // The remote player is placed one unit to the hero's right. The server command takes
            // the message's fields as text, with the position's x and y written into it.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d + new UnityEngine.Vector2(1, 0);
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2051 m_roleID=2051 m_name=Cid m_career=101 m_race=1 m_sex=1 m_level=20 m_servername=Local m_x=" + at.x + " m_y=" + at.y);
            // A remote player's object lives under the active scene's [Entities] root, named
            // RemotePlayer_ followed by its m_code, 2051 here.
            string cid = "[Scene]" + WorldState.activeScene.name + "/[Entities]/RemotePlayer_2051";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(cid) != null, 5), GuildTestHelpers.Errors(m_game));
            // Clicking the player selects it, and its head and name appear at the main screen's
            // top left. Clicking that head opens the look-info screen.
            Assert.True(m_game.Host.Click(cid));
            Shows("OtherHeadOffset/Name \"Cid\"");
            Click("MainPanel/TopLeft/OtherHeadOffset/Head");
            Shows("Offset/lab \"Cid\"");
            // Invitelegion sends U2GS_Recruit with the selected player's code as m_targetCode.
            Sends("U2GS_Recruit", () => Click("RoleLookInfo/Offset/BtnInfo/Invitelegion"));
            Assert.Contains("m_targetCode=2051", m_game.ServerLog);
        }

        [Fact]
        public void EditNotice()
        {
            InGuild();
            // Clicking the description opens the notice editor. The typed text goes out as
            // m_guildNotice. The guild screen shows it once the server's form carries it back.
            Click("MyGuildPanel/Top/LblDesc");
            m_game.Host.Type("ChangeGuildNoticePanel/LblDesc", "Welcome");
            Assert.Equal("OK", m_game.Label("ChangeGuildNoticePanel/BtnOk/Label"));
            Sends("U2GS_ChangeNotice", () => Click("ChangeGuildNoticePanel/BtnOk"));
            Assert.Contains("m_guildNotice=Welcome", m_game.ServerLog);
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 1, m_guildTitle = 9, m_notice = "Welcome" });
            Shows("Top/LblDesc \"Welcome\"");
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void UpgradeGuild()
        {
            // In a guild, System, Guild asks for the guild's form; the answer opens the guild screen.
            CloseStray();
            // Unlike NoGuildAndList, both the GuildID property and the join state name guild 7
            // here, so System, Guild asks for the guild's form instead of the list.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.GuildID, m_value = 7 });
            m_game.Server.Broadcast(sync);
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 7, m_guildName = "Knights" });
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            Sends("U2GS_OpenGuildForm", () => Click("MainMenuPanel/Anchor/Grid/Guild"));
            // At level 3 the upgrade button has no next level's cost to show and gives the
            // highest-level tip instead.
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 3, m_guildTitle = 9 });
            Shows("Top/LblLV \"3\"");
            // The guild screen's buttons say what they open.
            Assert.Equal("Upgrade", m_game.Label("MyGuildPanel/BtnJTSJ/Label"));
            Assert.Equal("Guild shop", m_game.Label("MyGuildPanel/BtnSC/Label"));
            Assert.Equal("Wishes", m_game.Label("MyGuildPanel/BtnQY/Label"));
            // At the highest level (no row for level 4): the game's tip.
            Click("MyGuildPanel/BtnJTSJ");
            // InGuild(1) then reopens the guild screen at level 1, so the same button shows the
            // level 2 cost instead.
            Shows("The guild is at its highest level.");
            InGuild(1);
            Click("MyGuildPanel/BtnJTSJ");
            // The message box's button sends U2GS_Upgrade. A GuildOpResult with default fields
            // makes the client ask for the form again, and the level 2 form changes LblLV.
            Shows("Spend 100 liveness and 1000 guild funds to raise the guild to level 2?");
            Sends("U2GS_Upgrade", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Sends("U2GS_OpenGuildForm", () => m_game.Server.Broadcast(new GS2U_GuildOpResult()));
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 2, m_guildTitle = 9 });
            Shows("Top/LblLV \"2\"");
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void EnterTerritory()
        {
            InGuild();
            // From the start map (a field map) the player goes at once.
            Sends("U2GS_Guild_FairgroundEnter_Request", () => Click("MyGuildPanel/BtnEnter"));
            // m_guildID=7 comes from the form InGuild sent. The tests that change map return to
            // map 1 at their end, so this test starts on the start map.
            Assert.Contains("m_guildID=7", m_game.ServerLog);
            Click("MyGuildPanel/Static/ButtonClose");
        }

        /// <summary>The names of the rows of this list whose select mark is lit.</summary>
        private string Lit(string grid)
        {
            // Inactive rows, such as spare pooled ones, are skipped. Each active row must have
            // select and name children, or Transform.Find returns null and the call throws. When
            // no row is lit the result is an empty string.
            List<string> lit = new List<string>();
            foreach (UnityEngine.Transform row in m_game.Host.Find(grid).transform)
                if (row.gameObject.activeSelf && row.Find("select").gameObject.activeSelf) lit.Add(row.Find("name").GetComponent<UILabel>().text);
            return string.Join(",", lit);
        }

        [Fact]
        public void GuildShopBuy()
        {
            InGuild();
            // The shop-buy acknowledgement carries the hero's contribution. 10 is set before the
            // shop opens, so the first Buy falls short.
            m_game.Server.Broadcast(new GS2U_Guild_ShopBuy_Ack { m_id = 0, m_contribute = 10 });
            Click("MyGuildPanel/BtnSC");
            Shows("shopPanel/desc/name \"Small Health Potion\"");
            // Of the two items the potion, shown, is alone lit.
            Assert.Equal("Small Health Potion", Lit("GuildShopPanel/shopPanel/List/List/grid"));
            // The row template is cloned for the rows and stays inactive itself.
            Assert.False(m_game.Host.Find("GuildShopPanel/shopPanel/List/Item").activeInHierarchy); // the row template stays hidden
            Assert.Equal("Buy", m_game.Label("GuildShopPanel/shopPanel/btn/Label"));
            Assert.Equal("Skills", m_game.Label("GuildShopPanel/switchBtns/skillBtn/Label"));
            // 10 contribution, 50 a potion: the game's tip.
            Click("GuildShopPanel/shopPanel/btn");
            // With 10 contribution and a potion at 50, Buy shows this tip and sends nothing.
            Shows("Not enough guild contribution.");
            // Contribution is raised to 300 while the shop is open, so the count checks below use
            // 300.
            m_game.Server.Broadcast(new GS2U_Guild_ShopBuy_Ack { m_id = 0, m_contribute = 300 });
            Assert.Equal("+", m_game.Label("GuildShopPanel/shopPanel/desc/addBtn/Label"));
            Assert.Equal("-", m_game.Label("GuildShopPanel/shopPanel/desc/reduceBtn/Label"));
            // The count takes digits alone: a typed letter is refused, so + and Buy read a number.
            m_game.Host.Type("GuildShopPanel/shopPanel/desc/count/bg", "a1");
            // The count field takes digits only: typing "a1" leaves 1. Then + makes 2, and the
            // cost reads 2 × 50 = 100.
            Assert.Equal("1", m_game.Host.Find("GuildShopPanel/shopPanel/desc/count/bg").GetComponent<UIInput>().value);
            Click("GuildShopPanel/shopPanel/desc/addBtn");
            Shows("shopPanel/desc/cost \"100\"");
            // 300 affords 6 potions: a typed 9 reads 6, and Buy asks for 6.
            m_game.Host.Type("GuildShopPanel/shopPanel/desc/count/bg", "9");
            // The count is capped by what the contribution buys: 300 / 50 = 6. So typing 9 leaves
            // 6, and Buy's request carries m_count=6.
            Assert.Equal("6", m_game.Host.Find("GuildShopPanel/shopPanel/desc/count/bg").GetComponent<UIInput>().value);
            // Any error the typing logged must show up here, before the purchase.
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            Sends("U2GS_Guild_ShopBuy_Request", () => Click("GuildShopPanel/shopPanel/btn"));
            Assert.Contains("m_count=6", m_game.ServerLog);
            // The acknowledgement's m_contribute replaces the shown contribution with 200, and the
            // cost falls back to one potion's 50.
            m_game.Server.Broadcast(new GS2U_Guild_ShopBuy_Ack { m_id = 1, m_contribute = 200 });
            Shows("contribution/value \"200\"");
            Shows("shopPanel/desc/cost \"50\"");
            Click("GuildShopPanel/Static/ButtonClose");
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact]
        public void GuildSkill()
        {
            InGuild();
            Click("MyGuildPanel/BtnSC");
            // The skill switch shows the skill page in the shop page's place. Skill rows are named
            // by ID, so the second skill is row 2.
            Click("GuildShopPanel/switchBtns/skillBtn");
            Shows("skillPanel/desc/name \"Toughness\"");
            // The skill page takes the shop page's place.
            Assert.False(m_game.Host.Find("GuildShopPanel/shopPanel").activeInHierarchy);
            Shows("skillPanel/List/List/grid/2/name \"Might\"");
            // Of the two skills Toughness, shown, is alone lit.
            Assert.Equal("Toughness", Lit("GuildShopPanel/skillPanel/List/List/grid"));
            Assert.False(m_game.Host.Find("GuildShopPanel/skillPanel/List/Item").activeInHierarchy); // the row template stays hidden
            // nextDesc shows the next level's effect; the expected text keeps the label's trailing
            // space.
            Shows("skillPanel/desc/nextDesc \"Health +50 \"");
            Assert.Equal("Learn", m_game.Label("GuildShopPanel/skillPanel/btn/Label"));
            // Learn sends the shown skill's ID and the level to learn, here m_id=1 m_level=1.
            Sends("U2GS_Guild_Exchange_Request", () => Click("GuildShopPanel/skillPanel/btn"));
            Assert.Contains("m_id=1 m_level=1", m_game.ServerLog);
            // With learned and valid level 1 in the acknowledgement, the level label turns to 1/2.
            m_game.Server.Broadcast(new GS2U_Guild_Exchange_Ack { m_id = 1, m_learnLevel = 1, m_validLevel = 1 });
            Shows("skillPanel/desc/lv/label \"1/2\"");
            // After two frames the shop page must be active again and the skill page inactive.
            Click("GuildShopPanel/switchBtns/shopBtn");
            m_game.Host.Frames(2);
            Assert.True(m_game.Host.Find("GuildShopPanel/shopPanel").activeInHierarchy);
            Assert.False(m_game.Host.Find("GuildShopPanel/skillPanel").activeInHierarchy);
            Click("GuildShopPanel/Static/ButtonClose");
            Click("MyGuildPanel/Static/ButtonClose");
        }

        [Fact, NoGameErrors]
        public void GuildBoss()
        {
            InGuild();
            // The hero is put at level 1 before the join level is raised to 2, so Enter must stay
            // off below.
            GuildTestHelpers.SetLevel(m_game, 1);
            // The join level is a private field of the shared daily config object. The change
            // holds for the whole process until the reset to 1 further down.
            System.Reflection.FieldInfo joinLevel = typeof(Database.CfgDailyInterface).GetField("m_level", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            joinLevel.SetValue(Database.CfgDailyInterface.Get((int)Daily.DailyType.GuildBoss), 2); // the guild boss asks a level above the hero's
            // BtnFB only asks for the boss info. The screen fills from the messages broadcast
            // next.
            Sends("U2GS_RequestGuildBossInfo", () => Click("MyGuildPanel/BtnFB"));
            // The guild beat the level 1 boss; the level 2 boss's damage rank has two players, the hero third.
            m_game.Server.Broadcast(new GS2U_MyGuildBossRank { m_rank = 3, m_myhurt = 200 });
            // The hero's own rank is sent before the info. The screen then opens on the boss of
            // m_hurtBosslevel, 2, with its damage list.
            GS2U_RequestGuildBossInfo_Sync info = new GS2U_RequestGuildBossInfo_Sync { m_guildBosslevel = 1, m_hurtBosslevel = 2 };
            info.m_listHurtList.Add(new GuildHurtList { m_name = "Ann", m_hurt = 900 });
            info.m_listHurtList.Add(new GuildHurtList { m_name = "Bea", m_hurt = 500 });
            m_game.Server.Broadcast(info);
            Shows("Des/Name/Index \"Level 2 boss\"");
            Shows("Des/des \"The goblin king himself.\"");
            Shows("Name \"Bea\"");
            // 900 is the first entry's damage, the top of the list.
            Shows("Value \"900\"");
            Shows("MyPlayerRank/Rank \"No. 3\"");
            Assert.False(m_game.Host.Find("GuildBossPanel/PanelOffset/Lefttop/ListPanel/item").activeInHierarchy); // the row and card templates stay hidden
            Assert.False(m_game.Host.Find("GuildBossPanel/PanelOffset/Righttop/Art/item").activeInHierarchy);
            // A swipe left moves to level 3: the cards then read 2, 3 and 4, and a swipe right brings back 1, 2 and 3.
            UnityEngine.GameObject art = m_game.Host.Find("GuildBossPanel/PanelOffset/Righttop/Art");
            // Reads the cards left to right: the children of Art/List are sorted by x and their
            // number labels joined with spaces.
            Func<string> cards = () =>
            {
                List<UnityEngine.Transform> l = new List<UnityEngine.Transform>();
                foreach (UnityEngine.Transform c in art.transform.Find("List")) l.Add(c);
                l.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
                return string.Join(" ", l.ConvertAll(c => c.Find("GameObject").GetComponent<UILabel>().text));
            };
            // A drag-over and then a drag of -10 in x move one level up; +10 moves one level back.
            // The three cards stay centred on the shown level, so level 3 reads 2 3 4.
            UICamera.Notify(art, "OnDragOver", null);
            UICamera.Notify(art, "OnDrag", new UnityEngine.Vector2(-10, 0));
            Shows("Des/Name/Index \"Level 3 boss\"");
            Assert.Equal("2 3 4", cards());
            UICamera.Notify(art, "OnDragOver", null);
            UICamera.Notify(art, "OnDrag", new UnityEngine.Vector2(10, 0));
            Shows("Des/Name/Index \"Level 2 boss\"");
            Assert.Equal("1 2 3", cards());
            // Two levels reached: the level 3 tab shows that boss with Enter off, the level 2 tab brings Enter back.
            const string tabs = "GuildBossPanel/PanelOffset/LeftBottom/ChangeBtn/list/item(Clone)#";
            // The tab paths end in an index: the checks after each click show that 2 is the level
            // 3 tab and 1 the level 2 tab.
            UnityEngine.BoxCollider enter = m_game.Host.Find("GuildBossPanel/PanelOffset/RightBottom/EnterBtn").GetComponent<UnityEngine.BoxCollider>();
            // With the join level at 2 and the hero at 1, Enter is off even for the reached level
            // 2.
            Assert.False(enter.enabled); // the hero is below the join level: Enter stays off on a level reached too
            // The join level is set back to 1, the hero's level. Then the level 3 tab, not yet
            // reached, leaves Enter off, and the level 2 tab turns it on.
            joinLevel.SetValue(Database.CfgDailyInterface.Get((int)Daily.DailyType.GuildBoss), 1);
            Click(tabs + "2");
            Shows("Des/Name/Index \"Level 3 boss\"");
            Assert.False(enter.enabled);
            Click(tabs + "1");
            Shows("Des/Name/Index \"Level 2 boss\"");
            Assert.True(enter.enabled);
            Assert.False(m_game.Host.Find(tabs + "2").GetComponent<UIToggle>().value);
            Assert.False(m_game.Host.Find(tabs + "2/selected").activeInHierarchy); // its lit label only while picked
            Assert.Equal("Enter", m_game.Label("GuildBossPanel/PanelOffset/RightBottom/EnterBtn/Label"));
            Assert.Equal("Guild boss", m_game.Label("GuildBossPanel/PublicUI/TopLeft/PageName"));
            Assert.False(m_game.Host.Find("GuildBossPanel/PublicUI/MainToggle").activeSelf);
            // Enter asks for confirmation naming the level. The box's button sends the enter
            // request, and CloseStray then closes the boss screen and the box before the map
            // change.
            Click("GuildBossPanel/PanelOffset/RightBottom/EnterBtn");
            Shows("Challenge the Level 2 boss?");
            Sends("U2GS_RequestEnterGuildBoss", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            CloseStray();
            // In the lair, the server sends the guild's result: the result screen reads its rank and damage.
            m_game.Server.Command("Any_ChangeMap m_mapId=2301 m_x=20 m_y=20 m_lineID=1");
            // The server's map change moves the hero into map 2301. The wait needs the world, that
            // map ID and a local player, for up to 15 seconds.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 2301 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
            // The result message opens the result screen with the rank and damage sent; Boss reads
            // 2, the level entered.
            m_game.Server.Broadcast(new GS2U_GuildBossResoult { m_rank = 2, m_hurt = 700 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildBossResultPanel>() != null, 5), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            Shows("[GuildBossResultPanel]\n  Rank \"2\"\n  Hurt \"700\"\n  Boss \"2\""); // the level 2 boss
            Click("GuildBossResultPanel/BtnClose");
            // Back on map 1 before going on, since later tests start from the start map.
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_x=20 m_y=20 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));

            // Back to login and in again: the server has sent no damage rank this time, so the boss
            // screen shows none (the last role's "No. 3" was kept before).
            StartTests.BackToRoleScreen(m_game);
            // After the role screen is reached, its Enter button brings the same role back into
            // the world, which may take up to 60 seconds.
            Assert.True(m_game.Host.Click("SelectPlayerPanel/BottomRight/EnterButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null, 60), m_game.Host.DescribeScreens());
            // The same info is sent again, but no MyGuildBossRank this time. The hero's rank row
            // must not read the earlier No. 3 or damage 200.
            InGuild();
            Sends("U2GS_RequestGuildBossInfo", () => Click("MyGuildPanel/BtnFB"));
            m_game.Server.Broadcast(info);
            Shows("Des/Name/Index \"Level 2 boss\"");
            Shows("Name \"Bea\"");
            Assert.DoesNotContain("No. 3", m_game.Label("GuildBossPanel/PanelOffset/Lefttop/ListPanel/MyPlayerRank/Rank"));
            Assert.DoesNotContain("200", m_game.Label("GuildBossPanel/PanelOffset/Lefttop/ListPanel/MyPlayerRank/Value"));
            CloseStray();
        }

        [Fact]
        public void GuildBossBuff()
        {
            // InGuild gives title 9, so the hero is the president who may buy the buff.
            InGuild();
            CloseStray();
            // The server moves the hero to the guild boss map and sends the damage rank: the rank screen opens.
            m_game.Server.Command("Any_ChangeMap m_mapId=2301 m_x=20 m_y=20 m_lineID=1");
            // Map 2301 again, waited on as in GuildBoss.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 2301 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
            // The guild's planes (subtype 4): the main screen's countdown, then its battle tip.
            const string tips = "MainPanel/Center/PlanesTips/";
            // The planes tips show battleTips and not tips. The countdown started under 30
            // minutes, so it reads 29: while the test runs within the first minute.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(tips + "battleTips").activeSelf, 8), m_game.Host.DescribeScreens());
            Assert.False(m_game.Host.Find(tips + "tips").activeSelf);
            Assert.StartsWith("29:", m_game.Label("MainPanel/TopRight/ActivityOffset/countDown/value")); // the lair's 30 minutes run
            // A rank with buff level 0 fills the rank screen's list. For the president it also
            // opens the buff screen once, offering level 1, one above the level sent.
            GS2U_GuildBossRank rank = new GS2U_GuildBossRank { m_buffLevel = 0 };
            rank.m_listHurtList.Add(new GuildHurtList { m_name = "Ann", m_hurt = 900 });
            rank.m_listHurtList.Add(new GuildHurtList { m_name = "Bea", m_hurt = 500 });
            m_game.Server.Broadcast(rank);
            Shows("Name \"Bea\"");
            Assert.False(m_game.Host.Find("GuildBossRankPanel/Offset/Left/tmp").activeInHierarchy); // the row template stays hidden
            // The president may buy: on entering, the buff screen opens by itself once.
            Shows("buyBtn/label \"Buy level 1\"");
            // Only the buff screen is closed, through the UI manager. CloseStray would also close
            // the rank screen, whose rows are checked next.
            Common.UIManager.Instance.CloseScene(m_game.Host.Screen<GuildBossBuyBuffPanel>());
            m_game.Host.Frames(2);
            // A shorter rank hides the second row; the longer one after it shows that row again.
            GS2U_GuildBossRank one = new GS2U_GuildBossRank { m_buffLevel = 0 };
            // The rank rows are pooled under list. A one-entry rank must hide the second row, and
            // the two-entry rank after it must show that row again with the second name.
            one.m_listHurtList.Add(new GuildHurtList { m_name = "Cy", m_hurt = 800 });
            m_game.Server.Broadcast(one);
            UnityEngine.Transform rankRows = m_game.Host.Find("GuildBossRankPanel/Offset/Left/list").transform;
            Assert.True(m_game.Host.RunUntil(() => !rankRows.GetChild(1).gameObject.activeSelf, 5), GuildTestHelpers.Errors(m_game));
            m_game.Server.Broadcast(rank);
            Assert.True(m_game.Host.RunUntil(() => rankRows.GetChild(1).gameObject.activeSelf, 5), GuildTestHelpers.Errors(m_game));
            Assert.Equal("Bea", rankRows.GetChild(1).Find("Name").GetComponent<UILabel>().text);
            // The buff screen asks for the rank again; the answer shows the next level's price.
            Sends("U2GS_RequestGuildRank", () => Click("GuildBossRankPanel/Offset/Right/sprite"));
            // The right-hand sprite asked for the rank. This answer opens the buff screen with
            // level 1 priced at 20 diamonds.
            m_game.Server.Broadcast(rank);
            Shows("buyBtn/label \"Buy level 1\"");
            Shows("buyBtn/diamond \"20\"");
            // Buy sends m_buffID=1. The answer at buff level 1 shows level 1 reached and the next
            // price 40; at level 2 it offers level 3 at 60. Each level costs 20 more than the one
            // before.
            Sends("U2GS_GuildBossBuyBuff", () => Click("GuildBossBuyBuffPanel/buyBtn"));
            Assert.Contains("m_buffID=1", m_game.ServerLog);
            rank.m_buffLevel = 1;
            m_game.Server.Broadcast(rank);
            Shows("Index/value \"1\"");
            Shows("Des/value \"Damage against the guild boss raised by 5%\"");
            Shows("buyBtn/diamond \"40\"");
            // The second buy: the answer at level 2 shows level 3's price.
            Sends("U2GS_GuildBossBuyBuff", () => Click("GuildBossBuyBuffPanel/buyBtn"));
            // The buff level in the answer, not the click, moves the screen on, so each buy is
            // followed by a rank with the new level.
            rank.m_buffLevel = 2;
            m_game.Server.Broadcast(rank);
            Shows("Index/value \"2\"");
            Shows("buyBtn/label \"Buy level 3\"");
            Shows("buyBtn/diamond \"60\"");
            CloseStray();
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_x=20 m_y=20 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void GuildBattleSignUp()
        {
            InGuild();
            // The bit variant update is broadcast before BtnZC is clicked, so the client already
            // holds it when the button is used.
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673652, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            // BtnZC sends the sign-up list request and does not open the screen itself. The empty
            // answer opens it with no rows and the sign-up cost.
            Sends("U2GS_GuildBattleApply_Request", () => Click("MyGuildPanel/BtnZC"));
            GS2U_GuildBattleApply apply = new GS2U_GuildBattleApply();
            m_game.Server.Broadcast(apply);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildBattlePanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            Shows("signUp/signUpBtn/tips \"guild funds 500\""); // the sign-up's cost
            Assert.False(m_game.Host.Find("GuildBattlePanel/List/List/Item").activeInHierarchy); // no guild signed up: the row template stays hidden
            Assert.Equal("Sign up", m_game.Label("GuildBattlePanel/signUp/signUpBtn/Label"));
            // The sign-up button sends U2GS_EnterGuildBattle.
            Sends("U2GS_EnterGuildBattle", () => Click("GuildBattlePanel/signUp/signUpBtn"));
            // The answer lists the two guilds signed up, this one with its rival: the open screen shows them.
            apply = new GS2U_GuildBattleApply { m_selfGuildID = 7, m_targetGuildID = 8 };
            // With this guild (7) and a rival (8) set, the open screen lists both, rows named by
            // guild ID, and names the rival as the enemy.
            apply.m_list.Add(new GuildBattleInfo { m_guildID = 7, m_guildName = "Knights", m_leaderName = "Ann", m_fightForce = 900, m_guildLevel = 1 });
            apply.m_list.Add(new GuildBattleInfo { m_guildID = 8, m_guildName = "Owls", m_leaderName = "Bea", m_fightForce = 700, m_guildLevel = 2 });
            m_game.Server.Broadcast(apply);
            Shows("List/List/8/Lbl1 \"Owls\"");
            Shows("battle/enemy/name \"Owls\"");
            // Closed and asked again: the screen waits for the answer, which has no rival: Owls shows nowhere.
            Click("GuildBattlePanel/Static/ButtonClose");
            // After closing, BtnZC again opens nothing until the answer: two frames later there is
            // no battle screen. That answer has no rival, and the earlier rival must appear
            // nowhere on the screens.
            Sends("U2GS_GuildBattleApply_Request", () => Click("MyGuildPanel/BtnZC"));
            m_game.Host.Frames(2);
            Assert.Null(m_game.Host.Screen<GuildBattlePanel>());
            apply = new GS2U_GuildBattleApply { m_selfGuildID = 7 };
            apply.m_list.Add(new GuildBattleInfo { m_guildID = 7, m_guildName = "Knights", m_leaderName = "Ann", m_fightForce = 900, m_guildLevel = 1 });
            apply.m_list.Add(new GuildBattleInfo { m_guildID = 9, m_guildName = "Foxes", m_leaderName = "Cid", m_fightForce = 800, m_guildLevel = 3 });
            m_game.Server.Broadcast(apply);
            Shows("List/List/9/Lbl1 \"Foxes\"");
            Assert.DoesNotContain("Owls", m_game.Host.DescribeScreens());
            // Out of the guild and into one again: Guild battle waits for the new sign-up list.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            // After leaving the guild (ID 0) and joining again, the request goes out and the
            // screen still waits for the new list.
            InGuild();
            Sends("U2GS_GuildBattleApply_Request", () => Click("MyGuildPanel/BtnZC"));
            m_game.Host.Frames(2);
            Assert.Null(m_game.Host.Screen<GuildBattlePanel>());
            CloseStray();
        }

        [Fact]
        public void AcceptGuildTask()
        {
            // Level 30 is set before the guild screen opens, and level 1 is restored at the end.
            // BtnGH opens a confirm box whose button sends the accept request.
            GuildTestHelpers.SetLevel(m_game, 30);
            InGuild();
            Click("MyGuildPanel/BtnGH");
            Sends("U2GS_RequestAcceptLoopTask", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // The server gives the guild task: the task list beside the main screen shows it.
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 101, m_curNumber = 1, m_maxNumber = 5 } });
            // The accepted task is added to the task tips beside the main screen, under its ID,
            // 101, and is named Guild Supplies.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TaskTipsPanel/Anchor/TaskRoot/101") != null, 5), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            Shows("Guild Supplies");
            CloseStray();
            // Task 101 is deleted through the server and the level is put back, so no later test
            // starts with task 101 tracked or the hero at 30.
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=101");
            GuildTestHelpers.SetLevel(m_game, 1);
        }

        [Fact]
        public void AskForLoopTaskItem()
        {
            GuildTestHelpers.SetLevel(m_game, 30);
            InGuild();
            // The hero has no request open with the guild.
            m_game.Server.Broadcast(new GS2U_GuildLoopTask_MyGet_Sync { m_info = new GuildLoopTask_Get() });
            // An empty request record (ID 0) was just synced: the hero has asked the guild for
            // nothing yet. Accepting goes through the same confirm box as in AcceptGuildTask.
            Click("MyGuildPanel/BtnGH");
            Sends("U2GS_RequestAcceptLoopTask", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // A task list with two tasks is sent before the accepted task 101.
            GS2U_TaskList tasks = new GS2U_TaskList();
            tasks.m_list.Add(new taskInfo { m_taskID = 1, m_curNumber = 0, m_maxNumber = 1 });
            tasks.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 1, m_maxNumber = 3 });
            m_game.Server.Broadcast(tasks);
            m_game.Server.Broadcast(new GS2U_AcceptTask { m_info = new taskInfo { m_taskID = 101, m_curNumber = 1, m_maxNumber = 5 } });
            // Tracked with no wood in the bag: at the elder a box offers to ask the guild for it.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("TaskTipsPanel/Anchor/TaskRoot/101"), 5), GuildTestHelpers.Errors(m_game));
            // The click on the tip is retried until it succeeds. Tracking then leads to the elder,
            // which may take up to 30 seconds before the donate box opens.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("GuildDonateMsgPanel"), 30), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            // The box reports the bag's count, 0, against the 5 wanted.
            Shows("Timber[-]: you have 0, 5 wanted");
            Shows("panel/ButtonOne/Label \"Ask the guild\"");
            Shows("panel/ButtonTwo/Label \"Where to get\"");
            // Ask the guild sends the want request. Where to get then closes the box and opens the
            // mall, which asks for its goods.
            Sends("U2GS_GuildLoopTask_WantGet_Request", () => Click("GuildDonateMsgPanel/panel/ButtonOne"));
            // Where to get: Timber is sold in the mall, which opens and asks for its goods.
            Sends("U2GS_MallInfo", () => Click("GuildDonateMsgPanel/panel/ButtonTwo"));
            Assert.False(m_game.IsOpen("GuildDonateMsgPanel"));
            // Two mall items both have main menu 2. The Materials tab (Option/2) then lists the
            // first, Timber, as row 0.
            GS2U_MallInfoList mall = new GS2U_MallInfoList { m_seed = 5 };
            mall.m_mallinfolist.Add(new MallInfo { m_db_id = 61, m_itemid = 10041, m_gold = 5, m_rebate = 100, m_mainmenu = 2, m_sortNumber = 1 });
            mall.m_mallinfolist.Add(new MallInfo { m_db_id = 62, m_itemid = 10003, m_gold = 50, m_rebate = 100, m_mainmenu = 2, m_sortNumber = 2 });
            m_game.Server.Broadcast(mall);
            Shows("Option/2/Label \"Materials\"");
            Click("NewShopPanel/PanelOffset/ShopPanel/Option/2");
            Shows("List/0/Name \"Timber\"");
            Click("NewShopPanel/PublicUI/TopLeft/Close");
            // The loop-task state sync (state 2; task 101 in state 0, 102 in state 1) opens the
            // task screen on its guild page, showing task 101 with 1 of 5 handed in.
            GS2U_SyncStateLoopTask sync = new GS2U_SyncStateLoopTask { m_state = 2 };
            sync.m_list.Add(new LoopTaskStateInfo { m_state = 0, m_task = new taskInfo { m_taskID = 101, m_curNumber = 1, m_maxNumber = 5 } });
            sync.m_list.Add(new LoopTaskStateInfo { m_state = 1, m_task = new taskInfo { m_taskID = 102, m_curNumber = 3, m_maxNumber = 3 } });
            // The accepted task opens on the guild task page, offering to ask the guild for its items.
            m_game.Server.Broadcast(sync);
            Shows("TaskContent/honor \"Guild Supplies\"");
            Shows("TaskContent/Target \"Wood handed in(1/5)\"");
            Shows("donateTips/count \"Left today: 3\"");
            Shows("donateTips/getBtn/Label \"Ask the guild\"");
            // getBtn sends the want request carrying the task's ID, 101.
            Sends("U2GS_GuildLoopTask_WantGet_Request", () => Click("TaskPanel/PanelOffset/Switch/Guild/RightBottom/TaskContent/donateTips/getBtn"));
            Assert.Contains("m_taskID=101", m_game.ServerLog);
            // The server confirms the ask: the strip goes, so it can't be asked twice.
            m_game.Server.Broadcast(new GS2U_GuildLoopTask_MyGet_Sync { m_info = new GuildLoopTask_Get { m_id = 4, m_roleID = LPersistentData.lpRoleId, m_roleName = "Hero", m_itemID = 10001, m_itemN = 5 } });
            // The server's record, with an ID (4) and the hero's role ID, marks a request open.
            // The strip with the ask button hides, and the progress stays 1/5.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("TaskPanel/PanelOffset/Switch/Guild/RightBottom/TaskContent/donateTips").activeInHierarchy, 5), GuildTestHelpers.Errors(m_game));
            Shows("TaskContent/Target \"Wood handed in(1/5)\"");
            // No logged error since Begin may name TaskPanel.
            Assert.DoesNotContain("TaskPanel", GuildTestHelpers.Errors(m_game));
            Click("TaskPanel/PanelOffset/Bg/Close");
            CloseStray();
            m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=101");
            GuildTestHelpers.SetLevel(m_game, 1);
        }

        [Fact]
        public void GoddessBlessing()
        {
            InGuild();
            // BtnNSZF opens the blessing screen, and Bless sends the request.
            Click("MyGuildPanel/BtnNSZF");
            Shows("BtnBless/Label \"Bless\"");
            Sends("U2GS_Guild_GodBless_Request", () => Click("GuildGodPanel/BtnBless"));
            // The acknowledgement is sent as a server command with its field as text. Blessing 3
            // shows its name and effect in Result and Desc.
            m_game.Server.Command("GS2U_Guild_GodBless_Ack m_blessID=3");
            Shows("Result \"Goddess's Grace\"");
            Shows("Desc \"Experience from monsters raised by 10%\"");
            CloseStray();
        }

        [Fact]
        public void MemberList()
        {
            InGuild();
            // The request carries the guild ID from InGuild's form, 7.
            Sends("U2GS_RequestLookMemberList", () => Click("MyGuildPanel/BtnRYGL"));
            Assert.Contains("m_guildID=7", m_game.ServerLog);
            GS2U_RequestLookMemberList list = new GS2U_RequestLookMemberList();
            // Titles as the guild screens read them: 9 the president, 3 a vice chairman.
            list.m_memberList.Add(new GuildMemberInfo { m_roleID = 501, m_roleName = "Ann", m_level = 12, m_guildTitle = 9 });
            // Member rows are named by their index in the list sent, 0 then 1. Each shows name,
            // level and the title's text.
            list.m_memberList.Add(new GuildMemberInfo { m_roleID = 502, m_roleName = "Bea", m_level = 14, m_guildTitle = 3 });
            m_game.Server.Broadcast(list);
            Shows("MemberPage/0/name \"Ann\"");
            Shows("MemberPage/0/title \"President\"");
            Shows("MemberPage/1/name \"Bea\"");
            Shows("MemberPage/1/lv \"14\"");
            Shows("MemberPage/1/title \"Vice Chairman\"");
            Shows("Tabs/Member/Label \"Members\"");
            // The Wish tab sends the open request, and the donate screen exists right after with
            // no answer broadcast, so the screen opens on the click itself.
            Sends("U2GS_GuildLoopTask_OpenUI_Request", () => Click("MyGuildMemberPanel/Anchor/Tabs/Wish"));
            Assert.NotNull(m_game.Host.Screen<GuildDonatePanel>());
            // The guild copy opens: its invitation offers to enter.
            m_game.Server.Broadcast(new GS2U_Guild_SnowmanBegin_Sync());
            // The snowman start sync opens the invitation with its Enter button.
            Shows("Offest/okBtn/Label \"Enter\"");
            // The hero is put out of the guild: its member and donate pages and the invitation close.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 0 });
            // Leaving the guild (ID 0) must close the member screen, the donate screen and the
            // invitation, all within 5 seconds, and log no error.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<MyGuildMemberPanel>() == null && m_game.Host.Screen<GuildDonatePanel>() == null && m_game.Host.Screen<GuildActivityEnterPanel>() == null, 5), GuildTestHelpers.Errors(m_game) + m_game.Host.DescribeScreens());
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            CloseStray();
        }

        /// <summary>The guild screen's wish button opens the members' wishes; the server answers with two,
        /// and with the hero's own wish, or her record empty (id 0) when she has none.</summary>
        private void Wishes(bool ownWish = true)
        {
            InGuild();
            Sends("U2GS_GuildLoopTask_OpenUI_Request", () => Click("MyGuildPanel/BtnQY"));
            // With ownWish false the hero's own record is empty, ID 0. Otherwise it is a wish with
            // the hero's role ID.
            GS2U_GuildLoopTask_OpenUI_Ack ack = new GS2U_GuildLoopTask_OpenUI_Ack();
            // Rows are named by index. Progress reads given over wanted, m_itemM/m_itemN: the
            // hero's 2 of 4 is 2/4, the first member's 1 of 5 is 1/5.
            ack.m_myInfo = ownWish ? new GuildLoopTask_Get { m_id = 3, m_roleID = LPersistentData.lpRoleId, m_roleName = "Hero", m_level = 30, m_itemID = 10002, m_itemM = 2, m_itemN = 4 } : new GuildLoopTask_Get();
            ack.m_list.Add(new GuildLoopTask_Get { m_id = 1, m_roleID = 501, m_roleName = "Ann", m_level = 12, m_itemID = 10001, m_itemM = 1, m_itemN = 5 });
            ack.m_list.Add(new GuildLoopTask_Get { m_id = 2, m_roleID = 502, m_roleName = "Bea", m_level = 14, m_itemID = 10003, m_itemM = 0, m_itemN = 2 });
            m_game.Server.Broadcast(ack);
            Shows("grid/1/name \"Bea\"");
            // With her own wish the myself section shows its progress. Without it that section
            // must be inactive while the others' rows still show.
            if (ownWish)
            {
                Shows("myself/process/num \"2/4\"");
                return;
            }
            Shows("grid/0/name \"Ann\"");
            Assert.False(m_game.Host.Find("GuildDonatePanel/myself").activeInHierarchy);
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void SnowmanDonate()
        {
            InGuild();
            CloseStray();
            // In the snowman square the hero holds 3 snowballs of stage 1 and walks up to the first snowman.
            m_game.Server.Broadcast(new GS2U_Guild_SnowmanPlayer_Sync { m_process = 1, m_resources = new List<uint> { 3, 0 } });
            // The snowball count was synced before the map change: stage 1 (m_process), 3 of the
            // first kind. Map 2201 is the snowman square.
            m_game.Server.Command("Any_ChangeMap m_mapId=2201 m_x=20 m_y=20 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 2201 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
            // The snowman is a trigger object under the scene objects root, clicked by its path.
            Assert.True(m_game.Host.Click("[ProgramRoot]/[SceneRoot]/[SceneObjects]/[Trigger]/Snowman_1"), "no snowman in the square");
            // The reward scales with the count: 3 snowballs give 300 gold and 150 bound gold, and
            // 1 gives 100 and 50, so 100 and 50 a snowball.
            Shows("submitPanel/desc \"Give the snowman your 3 snowballs? You get gold300，bound gold150！\"");
            Assert.Equal("Donate", m_game.Label("GuildActivityPanel/submitPanel/submitBtn/Label"));
            Sends("U2GS_Guild_SnowmanDonate_Request", () => Click("GuildActivityPanel/submitPanel/submitBtn"));
            // The donation request carries the stage and the snowman's index, 1 and 1.
            Assert.Contains("m_process=1 m_index=1", m_game.ServerLog);
            // The server's new count shows; a second gift leaves none: the no-snowball view.
            m_game.Server.Broadcast(new GS2U_Guild_SnowmanPlayer_Sync { m_process = 1, m_resources = new List<uint> { 1, 0 } });
            Shows("submitPanel/desc \"Give the snowman your 1 snowballs? You get gold100，bound gold50！\"");
            Sends("U2GS_Guild_SnowmanDonate_Request", () => Click("GuildActivityPanel/submitPanel/submitBtn"));
            // With 0 left, the submit view gives way to the no-snowball view.
            m_game.Server.Broadcast(new GS2U_Guild_SnowmanPlayer_Sync { m_process = 1, m_resources = new List<uint> { 0, 0 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("GuildActivityPanel/noMaterialPanel").activeInHierarchy && !m_game.Host.Find("GuildActivityPanel/submitPanel").activeInHierarchy, 5), GuildTestHelpers.Errors(m_game));
            Shows("noMaterialPanel/desc \"You have no snowballs to give this snowman.\"");
            CloseStray();
            // Back on map 1 for the tests that follow.
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_x=20 m_y=20 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void EnterGuildCopy()
        {
            CloseStray();
            m_game.Server.Broadcast(new GS2U_Guild_SnowmanBegin_Sync());
            // The snowman start sync alone opens the invitation, with no click.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildActivityEnterPanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            // The notice stays snowman_notice (30) seconds.
            m_game.Host.Seconds(1);
            // One second later the invitation is still open, well inside its time.
            Assert.Equal("Enter", m_game.Label("GuildActivityEnterPanel/Anchor/Offest/okBtn/Label"));
            Shows("Offest/desc \"The guild snowman has begun: enter the Snowman Square and build it with your guild.\"");
            // Enter asks to enter copy map 2201, the same snowman square SnowmanDonate moves to.
            Sends("U2GS_EnterCopyMap", () => Click("GuildActivityEnterPanel/Anchor/Offest/okBtn"));
            Assert.Contains("m_copyMapID=2201", m_game.ServerLog);
            CloseStray();
        }

        [Fact]
        public void SetUpFacility()
        {
            CloseStray();
            // The hero holds a swing set and talks to the fairground keeper.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 7302, m_itemID = 10901, m_number = 1, m_containerType = 1, m_index = 8 } });
            // The bag item with UID 7302, added just before, is the one the facility request
            // names.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d + new UnityEngine.Vector2(1, 0);
            // One NPC with ID 7301 and code 73010 is placed one unit to the hero's right. Its
            // object is Npc_ followed by its code under the scene's entities, and clicking it
            // opens the facility screen.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new List<LookInfoNpc> { new LookInfoNpc { m_code = 73010, m_id = 7301, m_x = at.x, m_y = at.y } } });
            string keeper = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_73010";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(keeper) != null, 5), GuildTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Click(keeper));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildFacilitiesPanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            // The choices and buttons say what they are.
            foreach (string caption in new[] { "InformationText/title \"Who may ride this facility?\"", "all/Label \"Everyone\"", "other/Label \"Others\"", "self/Label \"Only me\"", "ButtonOne/Label \"OK\"", "ButtonTwo/Label \"Cancel\"" })
                Shows(caption);
            // Everyone is the choice at open, the one lit; the hero picks Others: only that choice is lit, and it is sent (2).
            foreach (string who in new[] { "all", "other", "self" })
                Assert.Equal(who == "all", m_game.Host.Find("GuildFacilitiesPanel/InformationText/" + who + "/select").activeSelf);
            // Clicking the Others choice's background makes it the only lit one; at open, Everyone
            // was.
            Click("GuildFacilitiesPanel/InformationText/other/bg");
            foreach (string who in new[] { "all", "other", "self" })
                Assert.Equal(who == "other", m_game.Host.Find("GuildFacilitiesPanel/InformationText/" + who + "/select").activeSelf);
            Sends("U2GS_Guild_FairgroundRide_Request", () => Click("GuildFacilitiesPanel/ButtonOne"));
            // The request carries the bag item's UID and the choice, Others being 2. The screen
            // then closes by itself.
            Assert.Contains("m_itemUID=7302 m_change=2", m_game.ServerLog);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildFacilitiesPanel>() == null, 5));
        }

        [Fact]
        public void LeaveFacility()
        {
            InGuild();
            // The server seats the hero on a facility: the ride screen opens.
            m_game.Server.Broadcast(new GS2U_Guild_FairgroundRide_Sync { m_info = new RidePlayerInfo { m_roleID = LPersistentData.lpRoleId, m_itemUID = 7301 }, m_usedTimes = 1 });
            // A ride sync for the hero's role ID opens the ride screen, with a Leave button.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildFacilitiesPlayPanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            Shows("right/leave/Label \"Leave\"");
            Sends("U2GS_Guild_FairgroundRideDown_Request", () => Click("GuildFacilitiesPlayPanel/right/leave"));
            // Leave only sends the request; the sync with m_isDown closes the screen.
            m_game.Server.Broadcast(new GS2U_Guild_FairgroundRide_Sync { m_info = new RidePlayerInfo { m_roleID = LPersistentData.lpRoleId, m_itemUID = 7301 }, m_isDown = true });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildFacilitiesPlayPanel>() == null, 5), GuildTestHelpers.Errors(m_game));
            CloseStray();
        }

        [Fact]
        public void GiveMemberItems()
        {
            // Six of item 10001, the item the first wish asks for, go into the bag before the
            // wishes open.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 7401, m_itemID = 10001, m_number = 6, m_containerType = 1, m_index = 7 } });
            Wishes();
            // The first wish reads 1/5: 1 given of 5 wanted, so 4 are still wanted.
            Shows("grid/0/process/num \"1/5\"");
            Assert.False(m_game.Host.Find("GuildDonatePanel/tmp").activeInHierarchy); // the row template stays hidden
            // The record panel stays inactive until its button is used.
            Assert.False(m_game.Host.Find("GuildDonatePanel/recordPanel").activeSelf); // the record waits for its button
            Shows("grid/0/contributeBtn/Label \"Give\"");
            // Give on the first row opens the confirm screen, and + raises its count to 2.
            Click("GuildDonatePanel/contributePanel/grid/0/contributeBtn");
            // Ann still wants 4: + gives 2; Max then + past the 4 gets the game's tip.
            Click("DonateConfirmPanel/info/AddButton");
            Shows("info/Input/Label \"2\"");
            // The mark is taken after the count is set, so the check below sees only this gift's
            // request: member 501, the item's ID 10001 as m_id, count 2.
            int mark = m_game.Mark();
            Shows("ButtonOne/Label \"Give\"");
            Sends("U2GS_GuildLoopTask_Give_Request", () => Click("DonateConfirmPanel/ButtonOne"));
            Assert.Contains("m_roleID=501 m_id=10001 m_count=2", m_game.ServerLog.Substring(mark));
            // The confirm screen stays open after sending. Max sets 4, what the wish still lacks,
            // which is below the 6 held; + past it shows the tip.
            Click("DonateConfirmPanel/info/MaxButton");
            Shows("info/Input/Label \"4\"");
            Click("DonateConfirmPanel/info/AddButton");
            Shows("You cannot add more.");
            // The gift went through: the wishes are asked for again.
            Sends("U2GS_GuildLoopTask_OpenUI_Request", () => m_game.Server.Broadcast(new GS2U_GuildLoopTask_Give_Ack()));
            // The gift acknowledgement closed the confirm screen and made the client ask for the
            // wishes again.
            Assert.Null(m_game.Host.Screen<DonateConfirmPanel>());
            // The hero's own wish is over: the server syncs her record empty (id 0), and her row goes.
            m_game.Server.Broadcast(new GS2U_GuildLoopTask_MyGet_Sync { m_info = new GuildLoopTask_Get() });
            // An empty record for the hero hides her own section, while the first member's wish
            // stays at row 0.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("GuildDonatePanel/myself").activeInHierarchy, 5), GuildTestHelpers.Errors(m_game));
            Shows("grid/0/name \"Ann\"");
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            CloseStray();
        }

        [Fact]
        public void DonationRecord()
        {
            Wishes();
            Shows("recordBtn/Label \"Record\"");
            Assert.False(m_game.Host.Find("GuildDonatePanel/recordPanel").activeSelf); // the record waits for its button
            // The record button sends the history request. The panel opens only when the answer
            // arrives.
            Sends("U2GS_GuildLoopTask_History_Request", () => Click("GuildDonatePanel/recordBtn"));
            GS2U_GuildLoopTask_History_Ack ack = new GS2U_GuildLoopTask_History_Ack();
            // One entry has the hero receiving from member 501, the other has her giving to 502.
            // Each row names the other member, so both names show, and the first reads Received.
            ack.m_list.Add(new GuildLoopTaskGiveHistory2 { m_level = 12, m_history = new GuildLoopTaskGiveHistory { m_roleID = 501, m_roleName = "Ann", m_tarRoleID = LPersistentData.lpRoleId, m_tarRoleName = "Hero", m_itemID = 10001, m_itemNum = 2 } });
            ack.m_list.Add(new GuildLoopTaskGiveHistory2 { m_level = 14, m_history = new GuildLoopTaskGiveHistory { m_roleID = LPersistentData.lpRoleId, m_roleName = "Hero", m_tarRoleID = 502, m_tarRoleName = "Bea", m_itemID = 10003, m_itemNum = 1 } });
            m_game.Server.Broadcast(ack);
            Shows("name \"Ann\"");
            Shows("name \"Bea\"");
            Shows("opType \"Received\"");
            Assert.True(m_game.Host.Find("GuildDonatePanel/recordPanel").activeSelf);
            Assert.False(m_game.Host.Find("GuildDonatePanel/recordPanel/tmp").activeInHierarchy); // the record's row template stays hidden
            CloseStray();
        }

        [Fact]
        public void WishForFragments()
        {
            // The hero has no wish of her own yet.
            Wishes(false);
            // With no wish of her own, the member screen's Wish page offers the Wish button.
            Shows("Tabs/Wish/Label \"Wishes\"");
            Shows("WishPage/BtnWish/Label \"Wish\"");
            // The button opens the pet choice, whose second row reads 0/50.
            Click("MyGuildMemberPanel/Anchor/WishPage/BtnWish");
            Shows("Choose the pet whose fragments you wish for.");
            Shows("grid/1/text \"0/50\"");
            Assert.False(m_game.Host.Find("GuildWishItemPanel/tmp").activeInHierarchy); // the row template stays hidden
            // Row 0 opens a confirm box naming the fragment count and the pet. Its button sends
            // the request.
            Click("GuildWishItemPanel/panel/grid/0");
            Shows("Wish for 10 fragments of White Horse from the guild?");
            Sends("U2GS_Guild_Supplicate_Request", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            // The acknowledgement makes the client ask for the wishes again, and the wish screen
            // closes.
            Sends("U2GS_GuildLoopTask_OpenUI_Request", () => m_game.Server.Broadcast(new GS2U_Guild_Supplicate_Ack()));
            Assert.Null(m_game.Host.Screen<GuildWishItemPanel>());
            // The server's day turns at 4:00: the day's wishes are gone from the list, which says so.
            ulong now = GameTime.GetCurTime, turn = now - now % 86400 + 4 * 3600 + 5;
            // turn is the day's start (now minus now modulo 86400, Unix seconds) plus 4 hours and
            // 5 seconds. With now at 1,000,000, the day starts at 950,400, so turn is 964,805;
            // that is not after now, so a day is added, giving 1,051,205, just past the next 4:00.
            if (turn <= now) turn += 86400;
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)turn });
            // With the server time past 4:00, the day's wishes go: row 0 hides and the tip shows
            // within 8 seconds.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("GuildDonatePanel/contributePanel/grid/0").activeSelf && m_game.Host.Find("GuildDonatePanel/tips").activeSelf, 8), GuildTestHelpers.Errors(m_game));
            Assert.Equal("No wishes yet.", m_game.Label("GuildDonatePanel/tips"));
            // The clock is synced back to the real time.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            // The wait until game time is within a second of the real time makes sure later tests
            // don't run a day ahead.
            Assert.True(m_game.Host.RunUntil(() => GameTime.GetCurTime <= (ulong)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1, 3));
            CloseStray();
        }
    }
}
