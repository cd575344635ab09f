/*
 * Checks the main screen's System menu and the functions it reaches, against the test server
 * through the shared GameFixture. Begin puts the game in the world with only the main screens open
 * and with no team or guild, and each test calls it first. Menu opens the System menu and clicks a
 * function. The tests then cover team and guild screens, a sweep of every menu button, text and
 * picture notices across a reconnect, an activation code, reconnecting or going back to login,
 * renaming and role lists, and the world map's lines, teleports and chat position links. Tests
 * that leave the world call EnterWorld at the end, so the next test starts in it.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>The System menu of the main screen and its functions.</summary>
    [Collection("game")]
    public class MenuTests
    {
        /// <summary>
        /// The fixture shared by the "game" collection, so these tests run one at a time against
        /// one game and one server.
        /// </summary>
        private readonly GameFixture m_game;

        public MenuTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>Clicks System on the main screen, then a function button of the menu.</summary>
        private void Menu(string function)
        {
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"), "no System button");
            // The menu must be open before its buttons are clicked; otherwise the click below has
            // nothing to hit.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 5), "the System click opened no menu");
            // A guide step the menu's opening queues starts a frame later (closing the notice board).
            m_game.Host.Frames(3);
            Assert.True(m_game.Host.Click("MainMenuPanel/Anchor/Grid/" + function), "no menu button " + function);
        }

        /// <summary>Starts a test in the world with only the main screen open, as a player who is
        /// in no team and no guild (the server says so).</summary>
        private void Begin()
        {
            m_game.EnterWorld();
            if (m_game.IsOpen("MainMenuPanel")) m_game.Host.Click("MainMenuPanel/Anchor/BtnClose");
            foreach (UIScene s in m_game.Host.OpenScreens())
            {
                string n = s.GetType().Name;
                // Screens are matched by type name. Every open screen other than these five is
                // closed through the UIManager, so a screen left by an earlier test cannot cover
                // the buttons this one clicks.
                if (n != "MainPanel" && n != "HUDPanel" && n != "ForceChangePanel" && n != "TaskTipsPanel" && n != "TeamFasterPanel") Common.UIManager.Instance.CloseScene(s);
            }
            // A team reset, then a property sync setting GuildID to 0 for the local player's code.
            // Begin waits until the team manager holds no team, so the screens below act as for a
            // player in no team and no guild.
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            // The property sync needs the local player's code, so Begin waits up to 10 seconds for
            // the player to exist.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer() != null, 10));
            Network.Messages.GS2U_PropSync sync = new Network.Messages.GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new Network.Messages.PropSyncItem { m_type = (int)RolebaseAttribute.GuildID, m_value = 0 });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo == null, 5));
        }

        [Fact]
        public void SystemMenuOpensTheTeamHallAndTheGuildListForAPlayerWithoutThem()
        {
            Begin();
            int mark = m_game.Mark();
            Menu("Team");
            // The Team button opens the team hall and closes the menu. It also sends a friend list
            // request, whose message name is checked as the game spells it.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewTeamHallPanel"), 5), m_game.Host.DescribeScreens());
            Assert.False(m_game.IsOpen("MainMenuPanel"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2SimpleList_Requets", mark));
            Assert.True(m_game.Host.Click("NewTeamHallPanel/PublicUI/TopLeft/Close"));

            mark = m_game.Mark();
            Menu("Guild");
            // The Guild button first asks for the guild list. The other-guild screen opens only
            // once the server answers with a page, here two guilds on page 1 of 1.
            Assert.True(m_game.WaitForClientMessage("U2GS_GuildList", mark));
            Network.Messages.GS2U_GuildList list = new Network.Messages.GS2U_GuildList { m_pageNumber = 1, m_maxPageNumber = 1 };
            list.m_guildList.Add(new Network.Messages.GuildInfo { m_guildID = 7, m_guildName = "Knights", m_memberNumber = 3, m_maxMemberNumber = 20 });
            list.m_guildList.Add(new Network.Messages.GuildInfo { m_guildID = 8, m_guildName = "Owls", m_memberNumber = 5, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("OtherGuildPanel"), 5), m_game.Host.DescribeScreens());
            // With no guild, the name label at the top reads None.
            Assert.Equal("None", m_game.Label("OtherGuildPanel/Top/LblName"));
            Assert.True(m_game.Host.Click("OtherGuildPanel/Static/ButtonClose"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("OtherGuildPanel"), 2));
        }
        /// <summary>Every function of the System menu and of the top-right menu's rows opens its
        /// screen (or the game's own tip) without an exception.</summary>
        [Fact]
        public void EveryMenuButtonOpensItsScreen()
        {
            // (Team, Guild, Notice, Rank, Rune, Shop, Bussy, Closet, Copy, ResourceMake_Item, Fishing, Mail,
            // MonsterHandbook, CashGift have tests of their own.)
            string[] system = { "Skill PlayerInfoPanel", "Friend NewFriendsPanel", "Wing WingPanel", "WeaponImprove WeaponImprovePanel",
                "Achievement AchievementPanel", "Welfare NewWelfarePanel",
                "EquipSmelt ResolvePanel", "PetTerritoryExploit SystemPromptPanel", "RedEnvelope RedEnvelopePanel",
                "EquipRefining PlayerInfoPanel" };
            // Each entry is a button path and the screen type it must open, split at the space.
            // For the top-right menu the path is under ActivityClip.
            string[] topRight = { "MenuOne/4 NewDailyPanel", "MenuOne/2 NewWelfarePanel", "MenuOne/3 ForServantsPanel",
                "MenuTwo/1 AchievementPanel", "MenuTwo/5 TreasurehousePanel", "MenuTwo/14 NewShopPanel", "MenuTwo/12 NewShopPanel" };
            Begin();
            // Checked right after Begin, before any menu button is pressed.
            Assert.False(m_game.Host.Find("MainPanel/Bottom/BottomNode/ShowGrid/MuseIcon").activeInHierarchy); // no meditation icon for a new player
            // The server keeps the pet territory switched off.
            Network.Messages.Any_UpdateBitVariant bits = new Network.Messages.Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673616, m_bitValue = false });
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673612, m_bitValue = false });
            m_game.Server.Broadcast(bits);
            m_game.Host.Frames(5);
            // The error log's length is taken as a baseline. Only text written after it is
            // searched for exceptions once every button has been tried.
            int errors = m_game.GameErrors.Length;
            foreach (string entry in system)
            {
                string[] f = entry.Split(' ');
                Menu(f[0]);
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen(f[1]), 5), f[0] + ": " + m_game.Host.DescribeScreens());
                // PetTerritoryExploit opens the system tip instead of a screen, and the tip must
                // give this text.
                if (f[1] == "SystemPromptPanel") Assert.Contains("This function is not open yet.", m_game.Host.DescribeScreens());
                // Each screen runs ten frames before CloseScreens, giving its opening code time to
                // run.
                m_game.Host.Frames(10);
                m_game.CloseScreens();
            }
            string menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/";
            foreach (string entry in topRight)
            {
                string[] f = entry.Split(' ');
                string button = menu + "ActivityClip/" + f[0];
                // The top-right rows may be folded away. Up to four times, if the button is not
                // active within 2 seconds, Show is clicked to toggle the rows before trying again.
                for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(button) != null && m_game.Host.Find(button).activeInHierarchy, 2); i++)
                    m_game.Host.Click(menu + "ShowBtn/Show");
                Assert.True(m_game.Host.Click(button), f[0]);
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen(f[1]), 5), f[0] + ": " + m_game.Host.DescribeScreens());
                m_game.Host.Frames(10);
                m_game.CloseScreens();
            }
            // The failure message is the new error text itself.
            Assert.False(m_game.GameErrors.Substring(errors).Contains("[Exception]"), m_game.GameErrors.Substring(errors));
            // The top-right rows are left unfolded: Show is clicked until MenuOne is active, at
            // most four times.
            for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(menu + "ActivityClip/MenuOne").activeInHierarchy, 2); i++)
                m_game.Host.Click(menu + "ShowBtn/Show");
        }
        [Fact]
        public void AnnouncementsFromTheMenu()
        {
            Begin();
            int mark = m_game.Mark();
            Menu("Notice");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticePanel"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_XmlNoticeRequest", mark));
            // Two notice replies are sent, with types 1 and 2, each with a JSON content string.
            // The check waits on the type-2 text in the draggable label.
            m_game.Server.Broadcast(new Network.Messages.GS2U_XmlNoticeResponse { m_type = 1, m_sign = "a1",
                m_content = "[{\"active_name\":\"Double drops\",\"desc\":\"All weekend\",\"items\":[{\"item_id\":\"10001\",\"item_num\":\"2\"}]},"
                    + "{\"active_name\":\"Boss week\",\"desc\":\"Bosses return\",\"items\":[]}]" });
            m_game.Server.Broadcast(new Network.Messages.GS2U_XmlNoticeResponse { m_type = 2, m_sign = "b1",
                m_content = "{\"text\":\"Version 1.1: pets and homes\"}" });
            string label = "NoticePanel/Anchor/Offset/Contents/New_Substance/DragableLabel_Component/Label";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(label) == "Version 1.1: pets and homes", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // No picture notices have been sent yet, so the NoNotice mark is shown.
            Assert.True(m_game.Host.Find("NoticePanel/Anchor/Offset/Contents/Texture_Notice/Texture/NoNotice").activeSelf); // no picture notices
            Assert.True(m_game.Host.Click("NoticePanel/Anchor/Offset/Other_Btn/Close_Button"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NoticePanel"), 2));

            // Logged in again, the server sends two picture notices (served over its http) with the login's answer.
            System.IO.Directory.CreateDirectory(m_game.Server.Settings.WwwFolder);
            Network.Messages.GS2U_RequestPictureNoticeAck pictures = new Network.Messages.GS2U_RequestPictureNoticeAck();
            for (int i = 1; i <= 2; i++)
            {
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(m_game.Server.Settings.WwwFolder, "notice" + i + ".png"), new UnityEngine.Texture2D(4, 2).EncodeToPNG());
                pictures.m_data.Add(new Network.Messages.Picture_notice { m_site = i, m_ver = 1,
                    m_source = "http://127.0.0.1:" + m_game.Server.Settings.HttpPort + "/notice" + i + ".png" });
            }
            // A third whose address fails (no such file on the server) is not saved as a notice.
            pictures.m_data.Add(new Network.Messages.Picture_notice { m_site = 3, m_ver = 1,
                m_source = "http://127.0.0.1:" + m_game.Server.Settings.HttpPort + "/missing.png" });
            int start = m_game.GameErrors.Length;
            // The "drop" command cuts the connection. Btn1 of the reconnect box then leads back to
            // the server list, where the agreement toggle is set if it is off.
            m_game.Server.Command("drop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ReconnectTipsPanel"), 10), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("ReconnectTipsPanel/Btn1"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20), m_game.Host.DescribeScreens());
            if (!m_game.Host.Find("ServerListPanel/Bottom/Offset/Agree").GetComponent<UIToggle>().value) m_game.Host.Click("ServerListPanel/Bottom/Offset/Agree");
            mark = m_game.Mark();
            // Broadcast returns a count, taken here before EnterGame. The wait below re-sends the
            // pictures on every check until that count grows, so the new connection receives them
            // as soon as it opens.
            int connected = m_game.Server.Broadcast(pictures);
            Assert.True(m_game.Host.Click("ServerListPanel/Bottom/Offset/EnterGame"));
            // Sent as soon as the game's line is connected, ahead of the login's answer, while LoginLogic listens.
            Assert.True(m_game.Host.RunUntil(() => m_game.Server.Broadcast(pictures) > connected, 20), m_game.Host.DescribeScreens());
            // Begin runs again after the new login, because the login brings the game back into
            // the world.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestLogin", mark, 20), m_game.Host.DescribeScreens());
            Begin();
            // The game fetches the pictures in the background; the screen shows those already saved.
            Assert.True(m_game.Host.RunUntil(() => pictures.m_data.TrueForAll(p => p.m_site == 3 || System.IO.File.Exists(Singleton<LoginLogic>.Instance.GetFullPath(p))), 20), m_game.GameErrors);
            // The server log shows the 404 for the missing file. One more second passes before the
            // check that site 3 was never saved.
            Assert.True(m_game.Host.RunUntil(() => m_game.ServerLog.Contains("/missing.png 404"), 20));
            m_game.Host.Seconds(1);
            Assert.False(System.IO.File.Exists(Singleton<LoginLogic>.Instance.GetFullPath(pictures.m_data[2])));
            mark = m_game.Mark();
            Menu("Notice");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticePanel"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_XmlNoticeRequest", mark), m_game.GameErrors);
            UnityEngine.Transform page = m_game.Host.Find("NoticePanel/Anchor/Offset/Contents/Texture_Notice/Page").transform;
            Assert.True(page.gameObject.activeInHierarchy);
            // Two saved pictures give two page toggles, both shown. The first is selected and the
            // second is not, and NoNotice is hidden.
            Assert.Equal(2, page.childCount);
            Assert.True(page.GetChild(0).gameObject.activeSelf && page.GetChild(1).gameObject.activeSelf);
            Assert.True(page.GetChild(0).GetComponent<UIToggle>().value);
            Assert.False(page.GetChild(1).GetComponent<UIToggle>().value);
            Assert.False(m_game.Host.Find("NoticePanel/Anchor/Offset/Contents/Texture_Notice/Texture/NoNotice").activeSelf);
            // Nothing may have been logged as an error since the drop.
            Assert.Equal("", m_game.ErrorsSince(start));
            Assert.True(m_game.Host.Click("NoticePanel/Anchor/Offset/Other_Btn/Close_Button"));
        }
        [Fact]
        public void RedeemAnActivationCode()
        {
            Begin();
            Menu("Notice");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NoticePanel"), 5), m_game.Host.DescribeScreens());
            string entry = "NoticePanel/Anchor/Offset/Contents/AboutGame/DragPanel/ActivationCode_Btn";
            // The entry is hidden until the server switches it on.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(entry).activeInHierarchy, 5));
            // The switches first: the entry shows on the variant, and a click before the switch comes is refused.
            Network.Messages.Any_UpdateBitVariant bits = new Network.Messages.Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673602, m_bitValue = true });
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673601, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            Network.Messages.Any_UpdateVariant on = new Network.Messages.Any_UpdateVariant();
            on.m_updateVariantList.Add(new Network.Messages.VariantInfo { m_index = 25020, m_value = 1 });
            on.m_updateVariantList.Add(new Network.Messages.VariantInfo { m_index = 25001, m_value = 3 });
            m_game.Server.Broadcast(on);
            // The entry appears only after both the bit variants and the variants have been
            // applied.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(entry) != null && m_game.Host.Find(entry).activeInHierarchy, 5), m_game.GameErrors);
            Assert.Equal("Activation code", m_game.Label(entry + "/Label"));
            Assert.True(m_game.Host.Click(entry));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ActivationCodeInputPanel"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ActivationCodeInputPanel/Label") == "Enter your activation code.", 2));
            m_game.Host.Type("ActivationCodeInputPanel/Input/Input_Label", "GIFT-2026");
            int mark = m_game.Mark();
            // The game runs 3.1 seconds before the first commit, so that commit is sent. The
            // second click, right after it, is inside the wait and gets the tip instead.
            m_game.Host.Seconds(3.1f);
            Assert.True(m_game.Host.Click("ActivationCodeInputPanel/Commit_Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_ActiveCodeRequest", mark));
            Assert.Contains("U2GS_ActiveCodeRequest m_code=GIFT-2026", m_game.ServerLog.Substring(mark));
            // A second try at once gets the game's own "wait" tip and sends nothing.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ActivationCodeInputPanel/Commit_Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Please wait a moment before trying again."), 3), m_game.Host.DescribeScreens());
            // A timeout of 1 second. False means no new request reached the server log in that
            // time.
            Assert.False(m_game.WaitForClientMessage("U2GS_ActiveCodeRequest", mark, 1));
            // The server refuses the code (14001): the input box closes and the tip says why.
            int errors = m_game.GameErrors.Length;
            m_game.Server.Command("GS2U_Error m_errorCode=14001");
            // The refusal both closes the input panel and shows its tip, and no new errors may be
            // logged.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ActivationCodeInputPanel") && m_game.Host.DescribeScreens().Contains("This activation code cannot be used."), 10), m_game.Host.DescribeScreens());
            Assert.Equal("", m_game.ErrorsSince(errors));
            Assert.True(m_game.Host.Click("NoticePanel/Anchor/Offset/Other_Btn/Close_Button"));
        }
        [Fact]
        public void ReconnectAfterADropOrGoBackToLogin()
        {
            Begin();
            // The home info screen (System > Home) is open when the line drops; its close code runs on the way back.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestHomeInfo", () => HomeTestHelpers.Menu(m_game, "Home"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeInfoPanel"), 3), m_game.Host.DescribeScreens());
            int start = m_game.GameErrors.Length;
            m_game.Server.Command("drop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ReconnectTipsPanel"), 10), m_game.Host.DescribeScreens());
            Assert.Equal("Reconnect", m_game.Label("ReconnectTipsPanel/Btn2/Label"));
            // The box counts down to the reconnect it starts on its own.
            string counting = m_game.Label("ReconnectTipsPanel/Contents/Label");
            // The countdown text is matched by pattern. After two seconds it must still match but
            // differ, which shows that it counts.
            Assert.Matches(@"Reconnecting in \d+ s\.", counting);
            m_game.Host.Seconds(2);
            Assert.Matches(@"Reconnecting in \d+ s\.", m_game.Label("ReconnectTipsPanel/Contents/Label"));
            Assert.NotEqual(counting, m_game.Label("ReconnectTipsPanel/Contents/Label"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ReconnectTipsPanel/Btn2"));
            // The saved server is logged in to again and the role enters the world once more.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestLogin", mark, 20), m_game.Host.DescribeScreens());
            // A reconnect logs in again and then enters the world with the saved role, in that
            // order of requests.
            Assert.True(m_game.WaitForClientMessage("U2GS_SelPlayerEnterGame", mark, 20), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && !m_game.IsOpen("ReconnectTipsPanel"), 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The home info screen open before the drop is gone once the game is back in the
            // world.
            Assert.False(m_game.IsOpen("HomeInfoPanel"));
            Assert.Equal("", m_game.ErrorsSince(start));

            // Back to login with the home info screen open again: its close code runs on the way out.
            m_game.Host.Seconds(1.6f);
            HomeTestHelpers.Sends(m_game, "U2GS_RequestHomeInfo", () => HomeTestHelpers.Menu(m_game, "Home"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeInfoPanel"), 3), m_game.Host.DescribeScreens());
            m_game.Server.Command("drop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ReconnectTipsPanel"), 10), m_game.Host.DescribeScreens());
            // A reconnect to a game port that refuses: its attempt shows in the one reconnect box open.
            int port = m_game.Server.Settings.GamePort;
            // Port 1 makes the connect fail. The port is put back once "(attempt 1)" shows, and
            // only one reconnect box may be open.
            m_game.Server.Settings.GamePort = 1;
            Assert.True(m_game.Host.Click("ReconnectTipsPanel/Btn2"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("(attempt 1)"), 30), m_game.Host.DescribeScreens());
            m_game.Server.Settings.GamePort = port;
            Assert.Single(m_game.Host.OpenScreens(), s => s is ReconnectTipsPanel);
            Assert.Contains("(attempt 1)", m_game.Label("ReconnectTipsPanel/Contents/Label"));
            // Back to login a while after the attempt, once its connect has failed.
            m_game.Host.Seconds(2);
            // Two seconds after the failed attempt, Btn1 reads "Back to login". Clicking it must
            // reach the server list with the main screen closed and no new errors.
            Assert.Equal("Back to login", m_game.Label("ReconnectTipsPanel/Btn1/Label"));
            int errors = m_game.GameErrors.Length;
            Assert.True(m_game.Host.Click("ReconnectTipsPanel/Btn1"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ServerListPanel/Bottom/Offset/EnterGame") != null, 20), m_game.Host.DescribeScreens());
            m_game.Host.Frames(10);
            Assert.False(m_game.IsOpen("MainPanel"));
            Assert.Equal("", m_game.ErrorsSince(errors));
            // The test ends on the server list, so it enters the world again for the tests after
            // it.
            m_game.EnterWorld();
        }

        [Fact]
        public void RenameARole()
        {
            Begin();
            StartTests.BackToRoleScreen(m_game);
            // The first row is the hero, whose Name label is watched for the new name.
            UnityEngine.Transform hero = m_game.Host.Find("SelectPlayerPanel/Left/PlayerList").transform.GetChild(0);
            Assert.True(m_game.Host.Click("SelectPlayerPanel/Bottom/RenameButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ReNamePanel"), 5), m_game.Host.DescribeScreens());
            Assert.Equal("OK", m_game.Label("ReNamePanel/Anchor/BtnOk/Label"));
            Assert.Equal("Cancel", m_game.Label("ReNamePanel/Anchor/BtnCancel/Label"));
            // No name: the game's own tip, nothing sent.
            m_game.Host.Type("ReNamePanel/Anchor/Input", "");
            Assert.True(m_game.Host.Click("ReNamePanel/Anchor/BtnOk"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Enter a name."), 3), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            // Too long for the create screen's check: its tip, nothing sent.
            int mark = m_game.Mark();
            // Fifteen characters, one over the limit of 14 that the tip states. The log from the
            // mark must hold no U2GS_ChangeName.
            m_game.Host.Type("ReNamePanel/Anchor/Input", "HeroHeroHeroHer");
            Assert.True(m_game.Host.Click("ReNamePanel/Anchor/BtnOk"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("The name may have at most 14 characters."), 3), m_game.Host.DescribeScreens());
            Assert.DoesNotContain("U2GS_ChangeName", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Host.Type("ReNamePanel/Anchor/Input", "Hero2");
            Assert.True(m_game.Host.Click("ReNamePanel/Anchor/BtnOk"));
            Assert.True(m_game.WaitForClientMessage("U2GS_ChangeName", mark));
            // The request carries the new name and the role id 1000.
            Assert.Contains("U2GS_ChangeName m_name=Hero2 m_roleID=1000", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_ChangeNameResult m_errorCode=0 m_name=Hero2 m_roleID=1000");
            // After the server's result with error code 0, the row shows the new name and the
            // Rename button goes inactive.
            Assert.True(m_game.Host.RunUntil(() => hero.Find("Name").GetComponent<UILabel>().text == "Hero2", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.False(m_game.Host.Find("SelectPlayerPanel/Bottom/RenameButton").activeInHierarchy);
            m_game.EnterWorld();
        }

        [Fact]
        public void ARoleListFromTheServerShowsOnTheRoleScreen()
        {
            Begin();
            StartTests.BackToRoleScreen(m_game);
            Network.Messages.UserPlayerData hero = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_info[0];
            Network.Messages.GS2U_UserPlayerList list = new Network.Messages.GS2U_UserPlayerList();
            // The list replaces the screen's rows: Alpha keeps the hero's role id at level 3, and
            // Beta takes the next id at level 7. Both copy the hero's look and map.
            list.m_info.Add(new Network.Messages.UserPlayerData { m_roleID = hero.m_roleID, m_name = "Alpha", m_career = hero.m_career, m_sex = hero.m_sex, m_race = hero.m_race, m_head = hero.m_head, m_level = 3, m_mapID = hero.m_mapID });
            list.m_info.Add(new Network.Messages.UserPlayerData { m_roleID = hero.m_roleID + 1, m_name = "Beta", m_career = hero.m_career, m_sex = hero.m_sex, m_race = hero.m_race, m_head = hero.m_head, m_level = 7, m_mapID = hero.m_mapID });
            m_game.Server.Broadcast(list);
            UnityEngine.Transform rows = m_game.Host.Find("SelectPlayerPanel/Left/PlayerList").transform;
            // Rows 1 and 2 are Beta and an empty slot with its Add mark. Beta's level label must
            // read 7.
            Assert.True(m_game.Host.RunUntil(() => rows.GetChild(1).Find("Icon").gameObject.activeSelf && rows.GetChild(2).Find("Add").gameObject.activeSelf
                && rows.GetChild(1).Find("Level").GetComponent<UILabel>().text == "7", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            UICamera.Notify(rows.GetChild(0).Find("Icon").gameObject, "OnClick", null); // the rows share one name: clicked by place
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Alpha", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            UICamera.Notify(rows.GetChild(1).Find("Icon").gameObject, "OnClick", null);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("SelectPlayerPanel/Anchor/Name") == "Beta", 5), m_game.Host.DescribeScreens());
            // Alpha, which holds the hero's role id, is selected again before entering the world.
            UICamera.Notify(rows.GetChild(0).Find("Icon").gameObject, "OnClick", null);
            m_game.EnterWorld();
        }
        /// <summary>A role list from the server in which the selected role may not rename hides
        /// Rename at once, with no click on a row.</summary>
        [Fact]
        public void ARoleListThatForbidsARenameHidesRename()
        {
            Begin();
            StartTests.BackToRoleScreen(m_game);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("SelectPlayerPanel/Bottom/RenameButton").activeInHierarchy, 5), m_game.Host.DescribeScreens()); // Hero may rename
            Network.Messages.UserPlayerData hero = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_info[0];
            Network.Messages.GS2U_UserPlayerList list = new Network.Messages.GS2U_UserPlayerList();
            // The same hero with m_canRename set to false. Once this arrives, the Rename button
            // must go inactive without any row being clicked.
            list.m_info.Add(new Network.Messages.UserPlayerData { m_roleID = hero.m_roleID, m_name = hero.m_name, m_career = hero.m_career, m_sex = hero.m_sex, m_race = hero.m_race, m_head = hero.m_head, m_level = hero.m_level, m_mapID = hero.m_mapID, m_canRename = false });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("SelectPlayerPanel/Bottom/RenameButton").activeInHierarchy, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            m_game.EnterWorld();
        }
        /// <summary>Clicks the map name on the main screen until the world map opens (the top-right part binds it a moment after the world starts).</summary>
        private void OpenWorldMap()
        {
            // The "&& false" keeps the right side false whatever Click returns. RunUntil therefore
            // clicks the map name on every check until the world map is open, or gives up after 10
            // seconds.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("WorldMap") || (m_game.Host.Click("MainPanel/TopRight/MapName") && false), 10), m_game.Host.DescribeScreens());
        }

        [Fact]
        public void ChangeTheLineOnTheWorldMap()
        {
            Begin();
            // The main screen asks for the map's lines as it opens: the hero is on line 1.
            string channel = "MainPanel/TopRight/MapName/BackPanel/Channel";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(channel) == "[Line 1]", 5), m_game.Label(channel) + m_game.GameErrors);
            int mark = m_game.Mark();
            OpenWorldMap();
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestMapLineList", mark), m_game.Host.DescribeScreens() + m_game.ServerLog.Substring(mark) + m_game.GameErrors);
            // Opening the map asks for the lines of map 1.
            Assert.Contains("U2GS_RequestMapLineList m_mapID=1", m_game.ServerLog.Substring(mark));
            // The server answers with the town's two lines, the hero's marked.
            UnityEngine.Transform grid = null;
            // grid is assigned inside the lambda so that it is set when the wait ends. The list is
            // ready once it has two rows.
            Assert.True(m_game.Host.RunUntil(() => (grid = m_game.Host.Find("WorldMap/CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/PopUpList_ChangeLine").transform).childCount == 2, 5), m_game.GameErrors);
            Assert.Equal("Line 1", grid.GetChild(0).Find("Chatlabel").GetComponent<UILabel>().text);
            Assert.True(grid.GetChild(0).Find("Select").gameObject.activeSelf);
            Assert.Equal("Line 2", grid.GetChild(1).Find("Chatlabel").GetComponent<UILabel>().text);
            Assert.False(grid.GetChild(1).Find("Select").gameObject.activeSelf);
            mark = m_game.Mark();
            UICamera.Notify(grid.GetChild(1).gameObject, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestEnterMapLine", mark));
            Assert.Contains("U2GS_RequestEnterMapLine m_lineID=2 m_mapID=1", m_game.ServerLog.Substring(mark));
            // The server moves the hero onto line 2 of the town, which the main screen shows; then back.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && m_game.Label(channel) == "[Line 2]", 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_lineID=1 m_x=20 m_y=20");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && m_game.Label(channel) == "[Line 1]", 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The server sets the change-line cooldown ten minutes (and half a minute) ahead: a tap on line 2 sends
            // nothing and the tip counts the wait in whole minutes.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer() != null, 10));
            Network.Messages.GS2U_PropSync cd = new Network.Messages.GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // The cooldown ends 630 seconds from now, which is 10.5 minutes, and the tip expects
            // "10 min".
            cd.m_props.Add(new Network.Messages.PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_ChangeLineCD, m_value = (int)GameTime.GetCurTime + 630 });
            m_game.Server.Broadcast(cd);
            if (m_game.IsOpen("WorldMap")) m_game.Host.Click("WorldMap/CenterAnchor/Close_Btn");
            // The map is closed and the wait also covers the loading screen, then the map is
            // opened again so the line list is rebuilt.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("WorldMap") && !m_game.IsOpen("SameResLoadingPanel"), 10), m_game.Host.DescribeScreens());
            OpenWorldMap();
            Assert.True(m_game.Host.RunUntil(() => (grid = m_game.Host.Find("WorldMap/CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/PopUpList_ChangeLine").transform).childCount == 2, 5), m_game.GameErrors);
            mark = m_game.Mark();
            UICamera.Notify(grid.GetChild(1).gameObject, "OnClick", null);
            string tip = null;
            Assert.True(m_game.Host.RunUntil(() => (tip = m_game.Label("SystemPromptPanel/Anchor/Label")) != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("You can change the line again in 10 min.", tip);
            // No request to enter a line may appear within 2 seconds of the tap.
            Assert.False(m_game.WaitForClientMessage("U2GS_RequestEnterMapLine", mark, 2), m_game.ServerLog.Substring(mark));
            // The cooldown is set back to 0 before the test ends.
            cd.m_props[0].m_value = 0;
            m_game.Server.Broadcast(cd);
            if (m_game.IsOpen("WorldMap")) m_game.Host.Click("WorldMap/CenterAnchor/Close_Btn");
        }

        [Fact]
        public void TeleportFromTheWorldMap()
        {
            Begin();
            // The server's switch of world map teleports.
            Network.Messages.Any_UpdateBitVariant bits = new Network.Messages.Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673611, m_bitValue = true });
            bits.m_updateVariantList.Add(new Network.Messages.BitVariantInfo { m_bitIndex = 1673612, m_bitValue = false });
            m_game.Server.Broadcast(bits);
            m_game.Host.Frames(5);
            OpenWorldMap();
            // The town's map marks its NPCs (from the map file its res2 names), the meadow's its monsters.
            const string map = "WorldMap/CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet/Map_Panel/CurrentMap", marks = map + "/CurrentMap_Mod/";
            // The town's NPC marks are named Component_ plus the NPC's name. The wait on Elder
            // Rowan's mark shows that the marks are built.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(marks + "Component_Elder Rowan") != null, 5), m_game.Host.DescribeScreens());
            // A click on the town's map where it marks the Quiet Pond walks the hero there (40, 10 in the map file).
            UnityEngine.Vector3 at = m_game.Host.Find(map).transform.parent.localPosition + m_game.Host.Find(marks + "Component_Quiet Pond").transform.localPosition;
            Assert.True(m_game.Host.Click(map, new UnityEngine.Vector2(at.x + UnityEngine.Screen.width / 2, at.y + UnityEngine.Screen.height / 2)));
            // The hero must come within half a unit of (40, 10) within 20 seconds.
            Assert.True(m_game.Host.RunUntil(() => UnityEngine.Vector2.Distance(GameUtil.GetLocalPlayer().position2d, new UnityEngine.Vector2(40, 10)) < 0.5f, 20), GameUtil.GetLocalPlayer().position2d + m_game.GameErrors);
            string meadow = "WorldMap/CenterAnchor/Maps_Ossfet/Map_Panel/WorldMap/MapComponent/SceneComponent/Scene_2";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(meadow + "/SceneName/NameInfo") == "Green Meadow", 5), m_game.Host.DescribeScreens());
            Assert.Equal("Old Forest", m_game.Label("WorldMap/CenterAnchor/Maps_Ossfet/Map_Panel/WorldMap/MapComponent/SceneComponent/Scene_3/SceneName/NameInfo"));
            // Old Forest's level label reads 10.
            Assert.Equal("10", m_game.Label("WorldMap/CenterAnchor/Maps_Ossfet/Map_Panel/WorldMap/MapComponent/SceneComponent/Scene_3/SceneLevel/LevelInfo")); // the level its teleport asks
            Assert.False(m_game.Host.Find("WorldMap/CenterAnchor/TemplatePrefab/SceneComponent").activeInHierarchy); // no blank place from the templates
            Assert.True(m_game.Host.Click(meadow));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("WorldMap/CenterAnchor/CurrentMapPanel/Offect/Sign") == "Green Meadow", 5), m_game.Host.DescribeScreens());
            // Clicking the meadow's place switches the map panel to Green Meadow, whose mark for
            // the Green Slime carries a name label.
            Assert.Equal("Green Slime", m_game.Label(marks + "Component_Green Slime/Green Slime_Name"));
            // The server refuses the first teleport (8) and the tip says so; the second goes through.
            int mark = 0;
            // Both rounds click Teleport, confirm the cost box and expect a transfer request to
            // map 2. The first is answered with error 8 and its tip, and the second ends the loop
            // right after its request.
            for (int i = 0; i < 2; i++)
            {
                int errors = m_game.GameErrors.Length;
                mark = m_game.Mark();
                Assert.True(m_game.Host.Click("WorldMap/CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Teleport_Btn"), m_game.Host.DescribeScreens());
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), m_game.Host.DescribeScreens());
                Assert.Equal("After a teleport, the next one waits 0.1 minutes. Teleport now?", m_game.Label("MessageBoxPanel/Anchor/Offset/Label"));
                m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), m_game.Host.DescribeScreens() + m_game.GameErrors);
                Assert.Contains("U2GS_TransferMap m_mapId=2", m_game.ServerLog.Substring(mark));
                if (i > 0) break;
                m_game.Server.Command("GS2U_Error m_errorCode=8");
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("You cannot teleport there right now."), 10), m_game.Host.DescribeScreens());
                Assert.Equal("", m_game.ErrorsSince(errors));
            }
            // The server moves the hero to the meadow; later the hero goes back to town the same way.
            string mapName = "MainPanel/TopRight/MapName/BackPanel/Name";
            // Two change-map commands: the hero goes to map 2, then back to map 1. Each is awaited
            // until the map name label shows the new place.
            m_game.Server.Command("Any_ChangeMap m_mapId=2 m_lineID=1 m_x=20 m_y=20");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && m_game.Label(mapName) == "Green Meadow", 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_lineID=1 m_x=20 m_y=20");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && m_game.Label(mapName) == "Riverside Town", 30), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // A chat line's position links: the first flies the hero to the meadow and walks it up, the second back to town.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=<t=7>,2,[40,30]</t><t=7>,1,[40,30]</t>");
            foreach (int id in new[] { 2, 1 })
            {
                if (!m_game.IsOpen("ChatPanel")) Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat"), m_game.Host.DescribeScreens());
                string place = id == 2 ? "[Green Meadow]" : "[Riverside Town]";
                UILabel link = null;
                // link is assigned inside the lambda, found among the chat text's labels by its
                // bracketed place name.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChatPanel") && (link = System.Array.Find(m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").GetComponentsInChildren<UILabel>(), l => l.text == place)) != null, 5), m_game.Host.DescribeScreens());
                UICamera.Notify(link.gameObject, "OnClick", null);
                // The confirm text is the place name with its brackets removed, for example "Go
                // to: Green Meadow?".
                Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Go to: " + place.Trim('[', ']') + "?", 5), m_game.Host.DescribeScreens());
                mark = m_game.Mark();
                m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                Assert.True(m_game.WaitForClientMessage("U2GS_DigTransferMap", mark), m_game.ServerLog.Substring(mark) + m_game.GameErrors);
                Assert.Contains("U2GS_DigTransferMap m_mapId=" + id, m_game.ServerLog.Substring(mark));
                m_game.Server.Command("Any_ChangeMap m_mapId=" + id + " m_lineID=1 m_x=20 m_y=20");
                // After each change-map, the active map's id must match and the hero must come
                // within 5.5 units of (40, 30).
                Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == id && (GameUtil.GetLocalPlayer().position2d - new UnityEngine.Vector2(40, 30)).magnitude <= 5.5f, 30), m_game.GameErrors);
            }
            // The chat panel opened for the links is closed before the test ends.
            if (m_game.IsOpen("ChatPanel")) ChatPanel.Close();
        }
    }
}
