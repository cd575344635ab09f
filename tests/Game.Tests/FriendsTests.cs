/*
 * Drives the game client's social screens through a shared GameFixture. Each fact enters the world
 * and clicks UI paths, then feeds the client server messages by Broadcast or by a text Command. It
 * checks what the client sent by waiting for request names in the server log after a mark. The
 * helpers build on one another: OpenFriends opens the panel, FriendRow loads Pal and Buddy,
 * OpenCard opens a row's card, and Search fills the add page. Rows, Row and Path read the live
 * hierarchy so rows can be addressed by shown name. The fixture and static fields such as
 * NewFriendsPanel.currentChatID carry over between facts, so each fact ends by closing its
 * screens.
 */
using System;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Friends and social jobs, from the social button on the main screen.</summary>
    [Collection("game")]
    public class FriendsTests
    {
        /// <summary>
        /// Root of the friend panel's content under NewFriendsPanel; every panel path below is
        /// built by appending to this prefix.
        /// </summary>
        private const string Panel = "NewFriendsPanel/PanelOffset/Anchor/";
        /// <summary>
        /// Parent of the list containers (Friend, TimeFriend, BlackList, ServerFriend); each list's
        /// rows sit under Lists + name + "/panel", which Rows, Row and DragsToPage2 rely on.
        /// </summary>
        private const string Lists = Panel + "friendPanel/LeftList/";
        /// <summary>
        /// The game host and fake server shared by every class in the "game" collection; xUnit
        /// hands the same instance to each fact's constructor, so whatever one fact leaves open or
        /// set is seen by the next.
        /// </summary>
        private readonly GameFixture m_game;

        public FriendsTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>The world, no stray message box, then the social button; returns the mark before it.</summary>
        private int OpenFriends()
        {
            // Entering the world first makes sure the main screen, and with it the social button,
            // exists.
            m_game.EnterWorld();
            // Closing any friend panel left over makes IsOpen below reflect this click rather than
            // an earlier fact's panel.
            NewFriendsPanel.Close();
            // Dismisses up to five stacked message boxes that could cover the social button. Each
            // pass clicks Button2 when it exists and otherwise Button, then runs three frames so
            // the box can go before Find looks again. After five passes it gives up and lets the
            // click assertion report the screens.
            for (int i = 0; i < 5 && m_game.Host.Find("MessageBoxPanel") != null; i++)
            {
                if (!m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button2")) m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button");
                m_game.Host.Frames(3);
            }
            m_game.Host.Frames(2);
            // The mark is taken before the social click, so callers can wait with it for any
            // request sent from that click onward.
            int mark = m_game.Mark();
            // On failure the message is the screen dump, which shows what covered or replaced the
            // button.
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat/Social"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewFriendsPanel"), 5), m_game.GameErrors);
            // Two more frames let the panel lay out its children before callers look them up by
            // path.
            m_game.Host.Frames(2);
            return mark;
        }

        private bool Shows(string text, float seconds = 5)
        {
            // Polls the text dump of all screens until it contains text, for up to seconds (5 by
            // default). Callers pass fragments in the dump's own form, for example a path followed
            // by a quoted label such as "detail/name \"Walker\"".
            return m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), seconds);
        }

        private static Friend2InfoFormal Friend(ulong id, string name)
        {
            // Builds a formal friend with both nested parts set; the id and name sit in the
            // innermost m_simple. Level 30 and family name Knights are what DeleteAFriend later
            // reads as "Lv.30" and "Guild:Knights". Lists that take the base type are fed
            // f.m_base.
            Friend2InfoFormal f = new Friend2InfoFormal();
            f.m_base = new Friend2InfoBase();
            f.m_base.m_simple = new Friend2InfoSimple { m_id = id, m_name = name, m_level = 30, m_career = 1 };
            f.m_base.m_familyName = "Knights";
            return f;
        }

        /// <summary>The names the rows of a list (Friend, TimeFriend, BlackList) show.</summary>
        private string Rows(string list)
        {
            // Walks every UILabel under the list's panel and counts only labels named "name" whose
            // parent is "detail", which skips a row's other labels. Each name is followed by "|",
            // so two rows give "Pal|Buddy|" and an empty list gives "". Order is the hierarchy
            // order GetComponentsInChildren returns, so comparing against an exact string checks
            // order and extra rows at once.
            string names = "";
            foreach (UILabel l in m_game.Host.Find(Lists + list + "/panel").GetComponentsInChildren<UILabel>())
                if (l.name == "name" && l.transform.parent.name == "detail") names += l.text + "|";
            return names;
        }

        /// <summary>A page of 50 friends of 60 in a list: a row dragged up past the list's end asks for page 2.</summary>
        private void DragsToPage2(string list, string request)
        {
            UnityEngine.GameObject row = null;
            // Row 1049 is the last of the 50 ids 1000 to 1049 that callers send with m_count 60,
            // so it exists only once the whole first page is drawn. RunUntil keeps reassigning row
            // until Find returns it, and on failure the message lists the rows shown.
            Assert.True(m_game.Host.RunUntil(() => (row = m_game.Host.Find(Lists + list + "/panel/1049/Background")) != null, 5), Rows(list) + m_game.GameErrors);
            // The mark is taken after the rows are drawn, so the wait below matches only the
            // request the drag causes and not the one that loaded the list.
            int mark = m_game.Mark();
            // Press, a large upward drag and release are sent straight to the row through
            // UICamera.Notify, as a finger would. The 6000 vertical units carry the scroll far
            // past the end, with 10 of the 60 friends still unsent.
            UICamera.Notify(row, "OnPress", true);
            UICamera.Notify(row, "OnDrag", new UnityEngine.Vector2(0, 6000));
            UICamera.Notify(row, "OnPress", false);
            Assert.True(m_game.WaitForClientMessage(request, mark), m_game.GameErrors);
            // The request must carry m_page=1, the page after the first.
            Assert.Contains("m_page=1", m_game.ServerLog.Substring(mark));
        }

        [Fact]
        public void BrowseTheFriendTempAndBlackLists()
        {
            NewFriendsPanel.currentChatID = 0; // no chat player kept from an earlier test: the first friend is picked
            // The returned mark covers the Friend tab's request below.
            int mark = OpenFriends();
            // The pages and the lists' tabs say what they hold; the side list's templates stay hidden.
            Assert.Equal("Friends", m_game.Label("NewFriendsPanel/PublicUI/TopLeft/PageName"));
            Assert.Equal("Mail", m_game.Label("NewFriendsPanel/PublicUI/TogglesOffset/Toggles/D_Eamil/Name"));
            Assert.Equal("Blacklist", m_game.Label(Panel + "friendPanel/Tittle/BlackList/Label"));
            Assert.Equal("Add friend", m_game.Label(Panel + "friendPanel/addBtn/Label"));
            Assert.False(m_game.Host.Find("NewFriendsPanel/PublicUI/MainToggle").activeSelf);
            // Clicking the Friend tab must send U2GS_Friend2Formal_Request.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/Friend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            // No friends yet: the list's hint, and no blacklist card in the chat pane.
            m_game.Server.Broadcast(new GS2U_Friend2FormalReset_Sync { m_count = 0 });
            Assert.True(Shows("You have no friends yet."), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.DoesNotContain("This player is on your blacklist.", m_game.Host.DescribeScreens());
            // A reset sync with count 2 replaces the empty list with Pal (96) and Buddy (97).
            // Comparing Rows with "Pal|Buddy|" checks their order and that no other row is drawn.
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 };
            friends.m_listInfo.Add(Friend(96, "Pal"));
            friends.m_listInfo.Add(Friend(97, "Buddy"));
            m_game.Server.Broadcast(friends);
            Assert.True(m_game.Host.RunUntil(() => Rows("Friend") == "Pal|Buddy|", 5), Rows("Friend") + m_game.GameErrors);
            // Pal, the first, is the friend picked: his row alone is lit.
            Assert.True(m_game.Host.Find(Lists + "Friend/panel/96/select").activeSelf);
            Assert.False(m_game.Host.Find(Lists + "Friend/panel/97/select").activeSelf);
            // Fifty friends with ids 1000 to 1049 against a count of 60 give a full first page
            // with ten more left, the case DragsToPage2 expects to ask for page 2.
            friends = new GS2U_Friend2FormalReset_Sync { m_count = 60 };
            for (ulong i = 1000; i < 1050; i++) friends.m_listInfo.Add(Friend(i, "F" + i));
            m_game.Server.Broadcast(friends);
            DragsToPage2("Friend", "U2GS_Friend2Formal_Request");

            // Each tab switch takes a fresh mark, so the wait finds this tab's request and not one
            // sent before.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/TimeFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Temp_Request", mark), m_game.GameErrors);
            GS2U_Friend2TempReset_Sync temps = new GS2U_Friend2TempReset_Sync { m_count = 2 };
            // The recent list carries only the base part of a friend record, so .m_base is taken
            // from Friend.
            temps.m_listInfo.Add(Friend(98, "Passer").m_base);
            temps.m_listInfo.Add(Friend(99, "Stranger").m_base);
            m_game.Server.Broadcast(temps);
            Assert.True(m_game.Host.RunUntil(() => Rows("TimeFriend") == "Passer|Stranger|", 5), Rows("TimeFriend") + m_game.GameErrors);
            // The same 50-of-60 paging as the friend list, with names T1000 to T1049.
            temps = new GS2U_Friend2TempReset_Sync { m_count = 60 };
            for (ulong i = 1000; i < 1050; i++) temps.m_listInfo.Add(Friend(i, "T" + i).m_base);
            m_game.Server.Broadcast(temps);
            DragsToPage2("TimeFriend", "U2GS_Friend2Temp_Request");

            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/BlackList"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Black_Request", mark), m_game.GameErrors);
            // Troll (90) is sent before Spammer (89), and the expected text is "Troll|Spammer|",
            // so rows must keep the order sent rather than ascending id.
            GS2U_Friend2BlackReset_Sync black = new GS2U_Friend2BlackReset_Sync { m_count = 2 };
            black.m_listInfo.Add(Friend(90, "Troll").m_base);
            black.m_listInfo.Add(Friend(89, "Spammer").m_base);
            m_game.Server.Broadcast(black);
            Assert.True(m_game.Host.RunUntil(() => Rows("BlackList") == "Troll|Spammer|", 5), Rows("BlackList") + m_game.GameErrors);
            // The same 50-of-60 paging again, for the blacklist.
            black = new GS2U_Friend2BlackReset_Sync { m_count = 60 };
            for (ulong i = 1000; i < 1050; i++) black.m_listInfo.Add(Friend(i, "B" + i).m_base);
            m_game.Server.Broadcast(black);
            DragsToPage2("BlackList", "U2GS_Friend2Black_Request");

            mark = m_game.Mark();
            // The cross-server list has its own message type: flat Friend2InfoCross records that
            // carry a server name, and no count.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/ServerFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2CrossAll_Request", mark), m_game.GameErrors);
            GS2U_Friend2CrossAll_Sync cross = new GS2U_Friend2CrossAll_Sync();
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 80, m_name = "Far", m_level = 20, m_server = "S2" });
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 81, m_name = "Away", m_level = 21, m_server = "S3" });
            m_game.Server.Broadcast(cross);
            // Only containment is checked here, so the order of the cross-server rows is not
            // pinned.
            Assert.True(m_game.Host.RunUntil(() => Rows("ServerFriend").Contains("Far|") && Rows("ServerFriend").Contains("Away|"), 5), Rows("ServerFriend") + m_game.GameErrors);
            // Only the tab shown is lit, also after going back to the friend list.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/Friend"));
            // Each tab's UIToggle must be on exactly when the tab is Friend; the failure message
            // names the tab and dumps the screens.
            foreach (string tab in new[] { "BlackList", "Friend", "ServerFriend", "TimeFriend" })
                Assert.True(m_game.Host.Find(Panel + "friendPanel/Tittle/" + tab).GetComponent<UIToggle>().value == (tab == "Friend"), tab + "\n" + m_game.Host.DescribeScreens());
            NewFriendsPanel.Close();
        }

        /// <summary>The add page: type a name, search; the answer lists two players.</summary>
        private UnityEngine.Transform Search()
        {
            // OpenFriends' mark is not kept here; each request below is awaited with its own mark.
            OpenFriends();
            Assert.False(m_game.Host.Find(Panel + "addPanel").activeSelf); // the add page waits for its button
            // The add button opens the add page, whose change button reads Change while no
            // cooldown is running.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/addBtn"));
            Assert.Equal("Change", m_game.Label(Panel + "addPanel/down/changeBtn/Label"));
            // Types a partial name; the search request must carry m_name=Oth, the text as typed.
            Assert.True(m_game.Host.Type(Panel + "addPanel/up/Input", "Oth"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/up/Button"), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Search_Request", mark), m_game.GameErrors);
            Assert.Contains("m_name=Oth", m_game.ServerLog.Substring(mark));
            // The answer lists base records for Other (95) and Otho (94). The grid gets one child
            // per player, so a childCount of 2 means both rows are drawn. The grid Transform is
            // returned so callers can reach rows by id, as in grid.Find("95/addBtn").
            GS2U_Friend2Search_Ack found = new GS2U_Friend2Search_Ack();
            found.m_listInfo.Add(Friend(95, "Other").m_base);
            found.m_listInfo.Add(Friend(94, "Otho").m_base);
            m_game.Server.Broadcast(found);
            UnityEngine.Transform grid = m_game.Host.Find(Panel + "addPanel/down/panel/grid").transform;
            Assert.True(m_game.Host.RunUntil(() => grid.childCount == 2, 5), m_game.GameErrors);
            return grid;
        }

        [Fact]
        public void SearchForAPlayerByName()
        {
            // The sex filter starts off: a first tap on Female asks for women, a second for everyone again.
            int mark = OpenFriends();
            // Opening the add page sends a recommend request, awaited with the mark from
            // OpenFriends.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/addBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Recommend_Request", mark), m_game.GameErrors);
            // Each tap on Female is checked against a fresh mark, so each m_sex value is read from
            // its own request.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/up/female"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Recommend_Request", mark), m_game.GameErrors);
            Assert.Contains("m_sex=0", m_game.ServerLog.Substring(mark));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/up/female"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Recommend_Request", mark), m_game.GameErrors);
            Assert.Contains("m_sex=2", m_game.ServerLog.Substring(mark));
            // Closing lets Search open the panel again through OpenFriends, starting from the
            // friend list with the add page hidden.
            NewFriendsPanel.Close();
            UnityEngine.Transform grid = Search();
            // Rows follow the answer's order: Other first, then Otho.
            Assert.Equal("Other", grid.GetChild(0).Find("detail/name").GetComponent<UILabel>().text);
            Assert.Equal("Otho", grid.GetChild(1).Find("detail/name").GetComponent<UILabel>().text);
            NewFriendsPanel.Close();
        }

        [Fact]
        public void AddAFriend()
        {
            UnityEngine.Transform grid = Search();
            int mark = m_game.Mark();
            // The add button is reached through the row's id and notified directly with OnClick
            // rather than clicked by path.
            UICamera.Notify(grid.Find("95/addBtn").gameObject, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=95", m_game.ServerLog.Substring(mark));
            // Once the player agrees, the server makes them friends: the row leaves the search list.
            m_game.Server.Command("GS2U_Friend2MakeFormal_Sync m_id=95");
            Assert.True(m_game.Host.RunUntil(() => grid.Find("95") == null && grid.childCount == 1, 5), m_game.GameErrors);
            NewFriendsPanel.Close();
        }

        [Fact]
        public void AnswerFriendRequests()
        {
            m_game.EnterWorld();
            // No panel is opened first; the applicant reset alone must put the request bubble on
            // the main screen.
            GS2U_Friend2ApplicantReset_Sync applicants = new GS2U_Friend2ApplicantReset_Sync();
            applicants.m_listInfo.Add(Friend(70, "Asker").m_base);
            applicants.m_listInfo.Add(Friend(71, "Seeker").m_base);
            m_game.Server.Broadcast(applicants);
            // The request bubble on the main screen opens the requests.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MainPanel/Bottom/BottomNode/ShowGrid/NewApply"), 5), m_game.Host.DescribeScreens());
            // Request rows are named by applicant id (70, 71); waiting for Seeker's name means the
            // list is drawn.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ApplyFriendPanel/List/Grid/71/Name") == "Seeker", 5), m_game.GameErrors);
            Assert.Equal("Asker", m_game.Label("ApplyFriendPanel/List/Grid/70/Name"));
            // The four button captions are joined with spaces into one string, so a single Equal
            // checks all of them.
            Assert.Equal("Agree Refuse Agree all Refuse all", m_game.Label("ApplyFriendPanel/List/Grid/71/BtnAgree/Label") + " " + m_game.Label("ApplyFriendPanel/List/Grid/70/BtnRefuse/Label") + " " + m_game.Label("ApplyFriendPanel/BtnAgreeAll/Label") + " " + m_game.Label("ApplyFriendPanel/BtnRefuseAll/Label"));
            int mark = m_game.Mark();
            // Agree on Asker's row must send ApplicantUse with m_id=70, and the row must then
            // leave the grid.
            Assert.True(m_game.Host.Click("ApplyFriendPanel/List/Grid/70/BtnAgree"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2ApplicantUse_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=70", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ApplyFriendPanel/List/Grid/70") == null, 5));
            mark = m_game.Mark();
            // Refuse all sends the one-key request; what happens to Seeker's row afterwards is not
            // checked.
            Assert.True(m_game.Host.Click("ApplyFriendPanel/BtnRefuseAll"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2ApplicantUseOneKey_Request", mark), m_game.GameErrors);
            ApplyFriendPanel.Close();
        }

        /// <summary>The friend list with Pal (96) and Buddy (97); returns the row showing the name.</summary>
        private UnityEngine.Transform FriendRow(string name)
        {
            // Runs the whole friend list setup on each call: opens the panel, clicks the Friend
            // tab, feeds Pal (96) and Buddy (97) and waits until both rows are drawn.
            int mark = OpenFriends();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/Friend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 };
            friends.m_listInfo.Add(Friend(96, "Pal"));
            friends.m_listInfo.Add(Friend(97, "Buddy"));
            m_game.Server.Broadcast(friends);
            Assert.True(m_game.Host.RunUntil(() => Rows("Friend") == "Pal|Buddy|", 5), Rows("Friend") + m_game.GameErrors);
            // A name label's parent is detail and detail's parent is the row, so parent.parent is
            // the row; the method returns null when no row shows the name.
            foreach (UILabel l in m_game.Host.Find(Lists + "Friend/panel").GetComponentsInChildren<UILabel>())
                if (l.name == "name" && l.text == name) return l.transform.parent.parent;
            return null;
        }

        /// <summary>A friend's card, from the head of their row.</summary>
        private void OpenCard(string name)
        {
            UnityEngine.Transform row = FriendRow(name);
            // Host.Click takes a path from the screen root, so "NewFriendsPanel/" is put in front
            // of Path(row). The card counts as open once its Name label shows the friend's name.
            Assert.True(m_game.Host.Click("NewFriendsPanel/" + Path(row) + "/headBg"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewFriendInfoPanel/Anchor/Info/Name") == name, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        private string Path(UnityEngine.Transform t)
        {
            // Builds a slash path from t upward, stopping before the first ancestor that carries a
            // NewFriendsPanel component and before the root; neither of those is added. For a row
            // at NewFriendsPanel/PanelOffset/Anchor/friendPanel/LeftList/Friend/panel/96, with the
            // component on NewFriendsPanel, the result is
            // "PanelOffset/Anchor/friendPanel/LeftList/Friend/panel/96". A t without a parent
            // gives only its own name.
            string p = t.name;
            for (t = t.parent; t != null && t.GetComponent<NewFriendsPanel>() == null && t.parent != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }

        [Fact]
        public void DeleteAFriend()
        {
            OpenCard("Pal");
            // Level and guild come from the values Friend fills in: level 30 and family name
            // Knights.
            Assert.Equal("Lv.30", m_game.Label("NewFriendInfoPanel/Anchor/Info/Level"));
            Assert.Equal("Guild:Knights", m_game.Label("NewFriendInfoPanel/Anchor/Info/Guild"));
            Assert.Equal("Remove friend", m_game.Label("NewFriendInfoPanel/Anchor/Button/btns/7Del/Label"));
            Assert.False(m_game.Host.Find("NewFriendInfoPanel/Anchor/Button/btns/leave").activeSelf); // team buttons only from the team screen
            // Remove friend first asks for confirmation. The box's Button confirms, and only then
            // must Friend2Del go out with Pal's id 96.
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Button/btns/7Del"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Del_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=96", m_game.ServerLog.Substring(mark));
            // The server's new list swaps Pal for Mate (93); waiting for "Buddy|Mate|" shows that
            // the list redrew from the reset.
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 };
            friends.m_listInfo.Add(Friend(97, "Buddy"));
            friends.m_listInfo.Add(Friend(93, "Mate"));
            m_game.Server.Broadcast(friends);
            Assert.True(m_game.Host.RunUntil(() => Rows("Friend") == "Buddy|Mate|", 5), Rows("Friend") + m_game.GameErrors);
            NewFriendInfoPanel.Close();
            // A stranger's card (the recent list) offers no Remove friend; a cross-server friend's does, and it asks the server.
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/TimeFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Temp_Request", mark), m_game.GameErrors);
            GS2U_Friend2TempReset_Sync temps = new GS2U_Friend2TempReset_Sync { m_count = 2 };
            temps.m_listInfo.Add(Friend(98, "Passer").m_base);
            temps.m_listInfo.Add(Friend(99, "Stranger").m_base);
            m_game.Server.Broadcast(temps);
            Assert.True(m_game.Host.RunUntil(() => Rows("TimeFriend") == "Passer|Stranger|", 5), Rows("TimeFriend") + m_game.GameErrors);
            // Stranger's row is found with Row, because FriendRow only loads the friend list.
            // Stranger's card uses the notFriend layout, with 8Add shown and Del hidden.
            Assert.True(m_game.Host.Click("NewFriendsPanel/" + Path(Row("TimeFriend", "Stranger")) + "/headBg"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewFriendInfoPanel/Anchor/Info/Name") == "Stranger", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.Find("NewFriendInfoPanel/Anchor/notFriend/btns/8Add").activeInHierarchy);
            Assert.False(m_game.Host.Find("NewFriendInfoPanel/Anchor/notFriend/btns/Del").activeInHierarchy);
            // The card is closed through its own title Close button, so the friend panel stays
            // open for the next tab.
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Title/Close"));
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/ServerFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2CrossAll_Request", mark), m_game.GameErrors);
            GS2U_Friend2CrossAll_Sync cross = new GS2U_Friend2CrossAll_Sync();
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 80, m_name = "Far", m_level = 20, m_server = "S2" });
            cross.m_listAll.Add(new Friend2InfoCross { m_id = 81, m_name = "Away", m_level = 21, m_server = "S3" });
            m_game.Server.Broadcast(cross);
            Assert.True(m_game.Host.RunUntil(() => Row("ServerFriend", "Far") != null && Row("ServerFriend", "Away") != null, 5), Rows("ServerFriend") + m_game.GameErrors);
            // Far's card uses the same notFriend layout, but with Del shown and captioned Remove
            // friend.
            Assert.True(m_game.Host.Click("NewFriendsPanel/" + Path(Row("ServerFriend", "Far")) + "/headBg"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewFriendInfoPanel/Anchor/Info/Name") == "Far", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Remove friend", m_game.Label("NewFriendInfoPanel/Anchor/notFriend/btns/Del/Label"));
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/notFriend/btns/Del"), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            // The mark is taken before the confirmation; RunUntil retries the click until the box
            // appears, and the cross-server delete must carry Far's id 80.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2CrossDel_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=80", m_game.ServerLog.Substring(mark));
            NewFriendsPanel.Close();
        }

        /// <summary>The row of a list showing the name, or null.</summary>
        private UnityEngine.Transform Row(string list, string name)
        {
            // The same search as FriendRow's loop, on any list and without loading it, so the
            // caller must have drawn the list first. It returns the row two levels above the first
            // matching name label, or null.
            foreach (UILabel l in m_game.Host.Find(Lists + list + "/panel").GetComponentsInChildren<UILabel>())
                if (l.name == "name" && l.text == name) return l.transform.parent.parent;
            return null;
        }

        [Fact]
        public void BlacklistAndForgiveAPlayer()
        {
            OpenCard("Buddy");
            Assert.Equal("Blacklist", m_game.Label("NewFriendInfoPanel/Anchor/Button/btns/8Black/Label"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Button/btns/8Black"), m_game.Host.DescribeScreens());
            // Blacklisting from Buddy's card must send the ban request with his id 97.
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Ban_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=97", m_game.ServerLog.Substring(mark));
            // A friend: the server asks to confirm dropping the friendship.
            m_game.Server.Command("GS2U_Friend2BanFromFormal_Ask m_id=97 m_name=Buddy");
            // The prompt text carries the name given in the ask, Buddy.
            Assert.True(Shows("Buddy is your friend. Blacklisting removes them from your friends. Go on?"), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            // Confirming with Button makes the client answer with BanWithDel_Reply.
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2BanWithDel_Reply", mark), m_game.GameErrors);
            NewFriendInfoPanel.Close();

            // No request is awaited after this tab click; the blacklist reset is broadcast
            // straight after it.
            Assert.True(m_game.Host.Click(Panel + "friendPanel/Tittle/BlackList"));
            GS2U_Friend2BlackReset_Sync black = new GS2U_Friend2BlackReset_Sync { m_count = 2 };
            black.m_listInfo.Add(Friend(97, "Buddy").m_base);
            black.m_listInfo.Add(Friend(90, "Troll").m_base);
            m_game.Server.Broadcast(black);
            Assert.True(m_game.Host.RunUntil(() => Rows("BlackList") == "Buddy|Troll|", 5), Rows("BlackList") + m_game.GameErrors);
            UnityEngine.Transform troll = null;
            // Finds Troll's row as Row does, except that the last match is kept.
            foreach (UILabel l in m_game.Host.Find(Lists + "BlackList/panel").GetComponentsInChildren<UILabel>())
                if (l.name == "name" && l.text == "Troll") troll = l.transform.parent.parent;
            Assert.True(m_game.Host.Click("NewFriendsPanel/" + Path(troll) + "/deleteBtn"));
            Assert.True(Shows("Take this player off the blacklist. Make them your friend again too?"), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            // Answering the unban prompt with Button2 must still send Unban with Troll's id 90.
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button2"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Unban_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=90", m_game.ServerLog.Substring(mark));
            NewFriendsPanel.Close();
        }

        [Fact]
        public void ChatPrivatelyWithAFriend()
        {
            // A friend's row opens the chat with them.
            UnityEngine.Transform row = FriendRow("Pal");
            // Clicking the row's Background picks the chat partner, and the chat header's name
            // label switches to Pal.
            Assert.True(m_game.Host.Click("NewFriendsPanel/" + Path(row) + "/Background"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Panel + "friendPanel/chat/currentChat/name") == "Pal", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The typed text goes out with Send, and the request must contain it verbatim.
            Assert.True(m_game.Host.Type(Panel + "friendPanel/chat/Input/Input", "see you"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/chat/Input/Button-Send"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2FormalChat_Request", mark), m_game.GameErrors);
            Assert.Contains("see you", m_game.ServerLog.Substring(mark));
            // The player's own role id makes the first ack the player's line to Pal and the second
            // Pal's answer. Both contents are wrapped the same way, and only the inner words are
            // looked for on screen.
            ulong me = PelnoTra.LPersistentData.lpRoleId;
            m_game.Server.Broadcast(new GS2U_Friend2FormalChat_Ack { m_senderID = me, m_receiverID = 96, m_content = "<t=0>,,see you</t>", m_time = 100 });
            m_game.Server.Broadcast(new GS2U_Friend2FormalChat_Ack { m_senderID = 96, m_receiverID = me, m_content = "<t=0>,,bye</t>", m_time = 101 });
            Assert.True(Shows("bye"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(Shows("see you"));
            Assert.False(m_game.Host.Find(Panel + "friendPanel/chat/meTmp").activeInHierarchy); // no blank line from the template
            NewFriendsPanel.Close();
        }

        [Fact]
        public void LikeAFriendAndTakeTheirStamina()
        {
            OpenCard("Pal");
            int mark = m_game.Mark();
            // The like button in the card's title must send FormalOP for Pal with m_opType=0.
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Title/likeBtn"), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2FormalOP_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=96 m_opType=0", m_game.ServerLog.Substring(mark));
            // The like count comes back as a text command, and the button's label must show 5.
            m_game.Server.Command("GS2u_Friend2Like_Ack m_id=96 m_like=5");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewFriendInfoPanel/Anchor/Title/likeBtn/bg/Label") == "5", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            NewFriendInfoPanel.Close();

            // A friend who gave stamina: the row's take button takes it.
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 2 };
            friends.m_listInfo.Add(Friend(96, "Pal"));
            // Only Buddy has m_isBeGiveAP set, so only row 97 is expected to offer getPowerBtn.
            // RunUntil retries the click until that button exists.
            Friend2InfoFormal giver = Friend(97, "Buddy");
            giver.m_isBeGiveAP = true;
            friends.m_listInfo.Add(giver);
            m_game.Server.Broadcast(friends);
            mark = m_game.Mark();
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click(Lists + "Friend/panel/97/getPowerBtn"), 5), m_game.Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2FormalOP_Request", mark), m_game.GameErrors);
            // The op type is not pinned here; the request only has to name Buddy's id 97.
            Assert.Contains("m_id=97 m_opType=", m_game.ServerLog.Substring(mark));
            NewFriendsPanel.Close();
        }

        [Fact]
        public void AddAllRecommendedFriends()
        {
            m_game.EnterWorld();
            // m_isPush marks the list as pushed, which is what must raise the PushFriend bubble on
            // the main screen.
            GS2U_Friend2Recommend_Ack push = new GS2U_Friend2Recommend_Ack { m_isPush = true };
            push.m_listInfo.Add(Friend(87, "Newbie").m_base);
            push.m_listInfo.Add(Friend(86, "Rookie").m_base);
            m_game.Server.Broadcast(push);
            // The bubble on the main screen opens the recommended players.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MainPanel/Bottom/BottomNode/ShowGrid/PushFriend"), 5), m_game.Host.DescribeScreens());
            Assert.True(Shows("Rookie"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(Shows("Newbie"));
            // Add all says so; no row shows Added before its player is asked.
            Assert.Equal("Add all", m_game.Label("PushFriendPanel/Anchor/Common/oneKeyAgreeCommonBtn/Label"));
            // Iterates only the direct children of Commonpanel; each row must have an Added child
            // that is inactive.
            foreach (UnityEngine.Transform row in m_game.Host.Find("PushFriendPanel/Anchor/Common/Commonpanel").transform)
                Assert.False(row.Find("Added").gameObject.activeSelf, row.name);
            int mark = m_game.Mark();
            // A single click on Add all must send Add requests naming both 87 and 86, found
            // anywhere in the log after the mark.
            Assert.True(m_game.Host.Click("PushFriendPanel/Anchor/Common/oneKeyAgreeCommonBtn"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=87", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_id=86", m_game.ServerLog.Substring(mark));
            PushFriendPanel.Close();
            // The add page's recommend list marks both as applied to, and shows their add buttons
            // again on the list it gets once the cooldown (friend2_add_cd, 5 s) is over.
            OpenFriends();
            Assert.True(m_game.Host.Click(Panel + "friendPanel/addBtn"));
            // grid is looked up once and kept, so both refreshes below are read from the same
            // Transform.
            UnityEngine.Transform grid = m_game.Host.Find(Panel + "addPanel/down/panel/grid").transform;
            // The same two-player list answers both change clicks below, so any difference in the
            // rows comes from the client's own state.
            GS2U_Friend2Recommend_Ack list = new GS2U_Friend2Recommend_Ack();
            list.m_listInfo.Add(Friend(87, "Newbie").m_base);
            list.m_listInfo.Add(Friend(86, "Rookie").m_base);
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/down/changeBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Recommend_Request", mark), m_game.GameErrors);
            m_game.Server.Broadcast(list);
            // Rows are found by id; the null check keeps the predicate false in the frames before
            // the new rows exist.
            Assert.True(m_game.Host.RunUntil(() => grid.Find("86/applyed") != null && grid.Find("86/applyed").gameObject.activeSelf, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(grid.Find("87/applyed").gameObject.activeSelf);
            Assert.False(grid.Find("87/addBtn").gameObject.activeSelf);
            // The Change caption returns once the cooldown runs out, and the 8-second wait leaves
            // room beyond it. After that, the same list must show both add buttons with applyed
            // hidden.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Panel + "addPanel/down/changeBtn/Label") == "Change", 8), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Panel + "addPanel/down/changeBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Recommend_Request", mark), m_game.GameErrors);
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => grid.Find("86/addBtn") != null && grid.Find("86/addBtn").gameObject.activeSelf && grid.Find("87/addBtn").gameObject.activeSelf, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.False(grid.Find("86/applyed").gameObject.activeSelf);
            NewFriendsPanel.Close();
        }

        [Fact]
        public void PlayerMenuFromTheRank()
        {
            m_game.EnterWorld();
            m_game.Host.Seconds(1.6f);
            Assert.True(m_game.Host.Click("MainPanel/BottomLeft/System"));
            // RunUntil retries the Rank click until the main menu shows the button.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click("MainMenuPanel/Anchor/Grid/Rank"), 3), m_game.Host.DescribeScreens());
            // The rank screen asks for a list only once (RankPanel.GetDatas keeps it); the server's list refreshes it.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RankPanel"), 5), m_game.GameErrors);
            // Two rank rows of type 1: Ann (931) first and Bob (932) second.
            GS2U_SendRank rank = new GS2U_SendRank { m_type = 1 };
            rank.m_datas.Add(new RankInfo { m_rankSort = 1, m_name = "Ann", m_roleID = 931, m_rankValue1 = 40, m_career = 101, m_race = 1 });
            rank.m_datas.Add(new RankInfo { m_rankSort = 2, m_name = "Bob", m_roleID = 932, m_rankValue1 = 30, m_career = 101, m_race = 1 });
            m_game.Server.Broadcast(rank);
            Assert.True(Shows("Name \"Bob\""), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // A second click on the picked row opens the player menu.
            string row = "RankPanel/PanelOffset/Rank/List/Grid/RankItem(Clone)/Bg";
            Assert.True(m_game.Host.Click(row));
            m_game.Host.Frames(2);
            Assert.True(m_game.Host.Click(row));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MutualPanel"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The path does not say which row opened, so the name on the menu decides the id
            // expected in the add request: Ann gives 931, Bob 932.
            string name = m_game.Label("MutualPanel/Anchor/Name");
            Assert.True(Shows("Option/AddFriend \"Add friend\""), m_game.Host.DescribeScreens());
            Assert.Equal("Chat", m_game.Label("MutualPanel/Anchor/Option/Chat"));
            Assert.Equal("Invite to team", m_game.Label("MutualPanel/Anchor/Option/AddTeam"));
            Assert.Equal("Send flowers", m_game.Label("MutualPanel/Anchor/Option/SendFlower"));
            Assert.False(m_game.Host.Find("MutualPanel/Anchor/ItemTem").activeSelf); // no blank option from the template
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MutualPanel/Anchor/Option/AddFriend"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            Assert.Contains("m_id=" + (name == "Ann" ? 931 : 932), m_game.ServerLog.Substring(mark));
            // Adding a friend from the menu must close it.
            Assert.False(m_game.IsOpen("MutualPanel"));
            m_game.CloseScreens();
        }

        /// <summary>
        /// Prefix of the ID card tab's content inside PlayerInfoPanel.
        /// </summary>
        private const string Card = "PlayerInfoPanel/PanelOffset/Center/IDCard/";

        /// <summary>The bag button, then the ID card tab (the server switches it on); the card arrives with two tags.</summary>
        private void OpenIDCard()
        {
            m_game.EnterWorld();
            // The ID card tab depends on a server bit; the client must report
            // UserDataType.OpenIDCardPanel as set before the bag is opened.
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = UserDataType.OpenIDCardPanel, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            Assert.True(m_game.Host.RunUntil(() => GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(UserDataType.OpenIDCardPanel), 5));
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/BeibaoButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), m_game.GameErrors);
            m_game.Host.Frames(2);
            // The mark is taken before the tab click, so the optional wait below finds the card
            // request if one is sent.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/IDCard"));
            // The card is asked for once; later the one kept is shown.
            if (m_game.WaitForClientMessage("U2GS_Identity_Request", mark, 1))
            {
                // The player's own card: like count 12, age 20, sign Hello, zodiac 5 and tags 1
                // and 2. When no request arrives within the short wait, a card kept from an
                // earlier fact is shown, which also reads 12.
                GS2U_Identity_Ack ack = new GS2U_Identity_Ack { m_id = PelnoTra.LPersistentData.lpRoleId, m_career = 101, m_like = 12, m_idi_age = 20, m_idi_sign = "Hello", m_idi_zodiac = 5 };
                ack.m_idi_listTag.Add(1);
                ack.m_idi_listTag.Add(2);
                m_game.Server.Broadcast(ack);
            }
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Card + "detail/like/count") == "12", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        [Fact]
        public void EditTheIDCard()
        {
            OpenIDCard();
            // Values shown from OpenIDCard's ack: tag ids 1 and 2 appear as Angler and Night owl,
            // and zodiac 5 as Leo.
            Assert.Equal("12", m_game.Label(Card + "detail/like/count"));
            Assert.Equal("20", m_game.Label(Card + "info/age/value"));
            Assert.Equal("Angler", m_game.Label(Card + "right/tab/grid/1/value"));
            Assert.Equal("Night owl", m_game.Label(Card + "right/tab/grid/2/value"));
            Assert.False(m_game.Host.Find(Card + "right/tab/tmp").activeInHierarchy); // no blank tag from the template
            Assert.Equal("Leo", m_game.Label(Card + "info/constellation/value"));
            // The home town: a province, then its second city.
            Assert.True(m_game.Host.Click(Card + "info/hometown/Button"));
            const string Pick = "CardSelectPanel/Anchor/two/";
            // Both lists start closed; a tap on an arrow opens its list.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CardSelectPanel"), 5), m_game.Host.DescribeScreens());
            m_game.Host.Frames(2);
            Assert.False(m_game.Host.Find(Pick + "left/detailPanel/detail").activeInHierarchy);
            Assert.False(m_game.Host.Find(Pick + "right/detailPanel/detail").activeInHierarchy);
            // OK is offered only once something is picked.
            Assert.False(m_game.Host.Find("CardSelectPanel/Anchor/buttons/sure").activeInHierarchy);
            // The left arrow opens the province list. RunUntil retries a click on its entry "2"
            // until it shows, and picking an entry must close the list again.
            Assert.True(m_game.Host.Click(Pick + "left/arrow"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Click(Pick + "left/detailPanel/detail/panel/grid/2/bg"), 5), m_game.Host.DescribeScreens());
            Assert.False(m_game.Host.Find(Pick + "left/detailPanel/detail").activeInHierarchy);
            Assert.True(m_game.Host.Click(Pick + "right/arrow"));
            Assert.True(m_game.Host.Click(Pick + "right/detailPanel/detail/panel/grid/2/bg"));
            // The mark is named picked because it is taken after both picks and before OK.
            int picked = m_game.Mark();
            Assert.True(m_game.Host.Click("CardSelectPanel/Anchor/buttons/sure"));
            // The expected text is the whole message with both fields, 2 and 2, one from each
            // pick. The server echoes the same edit, and the label then shows the two place names
            // joined by a space.
            Assert.True(m_game.WaitForClientMessage("U2GS2U_IdentityEditHometown m_idi_hometown1=2 m_idi_hometown2=2", picked), m_game.GameErrors);
            m_game.Server.Command("U2GS2U_IdentityEditHometown m_idi_hometown1=2 m_idi_hometown2=2");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Card + "info/hometown/value") == "Eastreach Stonegate", 5), m_game.GameErrors);
            int mark = m_game.Mark();
            // Typing into the sign input is enough to send the edit, with no separate send button.
            // The server's echo carries a different sign, Back_soon, and the label must show the
            // server's value.
            Assert.True(m_game.Host.Type(Card + "sign/Input", "Out fishing"));
            Assert.True(m_game.WaitForClientMessage("U2GS2U_IdentityEditSign", mark), m_game.GameErrors);
            m_game.Server.Command("U2GS2U_IdentityEditSign m_idi_sign=Back_soon");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Card + "sign/Input/Label") == "Back_soon", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The tag picker's OK says so and adds the tag picked.
            Assert.True(m_game.Host.Click(Card + "edit"));
            // Edit opens the tag picker; its OK caption is waited for before picking.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("TabSelectPanel/Anchor/BtnOk/Label") == "OK", 5), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("TabSelectPanel/Anchor/Grid/2"));
            // Picking entry 2 and then OK must send a tag add request.
            Assert.True(m_game.Host.Click("TabSelectPanel/Anchor/BtnOk"));
            Assert.True(m_game.WaitForClientMessage("U2GS_IdentityEditTagAdd_Request", mark), m_game.GameErrors);
            m_game.CloseScreens();
        }

        [Fact]
        public void UploadAPortraitPhoto()
        {
            OpenIDCard();
            // The picker gives the file the `photo` setting names; its upload begins.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click(Card + "head/add"));
            // The add button must start an upload whose begin request names m_size=73.
            Assert.True(m_game.WaitForClientMessage("U2GS_IdentityPicUploadBegin_Request", mark), m_game.GameErrors);
            Assert.Contains("m_size=73", m_game.ServerLog.Substring(mark));
            // One ack object is broadcast twice. With m_isComplete false it must draw a data
            // request; set to true, it must draw the face edit.
            GS2U_IdentityPicUpload_Ack ack = new GS2U_IdentityPicUpload_Ack { m_isComplete = false };
            ack.m_md5.Add(7);
            ack.m_md5.Add(9);
            mark = m_game.Mark();
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.WaitForClientMessage("U2GS_IdentityPicUploadData_Request", mark), m_game.GameErrors);
            ack.m_isComplete = true;
            mark = m_game.Mark();
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.WaitForClientMessage("U2GS2U_IdentityEditFace", mark), m_game.GameErrors);
            m_game.CloseScreens();
        }

        [Fact]
        public void SendAFriendAGift()
        {
            // Gifts are given from level 20 (giveGiftLevel).
            m_game.EnterWorld();
            // Level 20 unlocks the gift button. The finally block resets the level to 1 even when
            // GiveGift fails, so later facts in the collection start from level 1.
            GuildTestHelpers.SetLevel(m_game, 20);
            try { GiveGift(); } finally { GuildTestHelpers.SetLevel(m_game, 1); }
        }

        private void GiveGift()
        {
            OpenCard("Pal");
            // The gift button on Pal's card opens a list of gifts whose prices, 20 and 10, must
            // both show.
            Assert.True(m_game.Host.Click("NewFriendInfoPanel/Anchor/Button/btns/3gift"), m_game.Host.DescribeScreens());
            Assert.True(Shows("Grid/Item(Clone)/Price \"20\""), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(Shows("Grid/Item(Clone)/Price \"10\""));
            int mark = m_game.Mark();
            // Clicking the first Item(Clone) opens PresentPanel for Small Health Potion and asks
            // the server for the friend list.
            Assert.True(m_game.Host.Click("FriendGiftPanel/Grid/Item(Clone)"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("Small Health Potion", m_game.Label("PresentPanel/Anchor/Offset/Head/Name"));
            Assert.Equal("Give", m_game.Label("PresentPanel/Anchor/Offset/Buy/ButtonBuy/Label"));
            // A page of 20 friends of 60; all but Pal and Buddy are equally close.
            GS2U_Friend2FormalReset_Sync friends = new GS2U_Friend2FormalReset_Sync { m_count = 60 };
            // Twenty of 60 friends on this page: Pal, Buddy, then F1000 to F1017. Pal's closeness
            // is set to 2 and Buddy's to 1.
            friends.m_listInfo.Add(Friend(96, "Pal"));
            friends.m_listInfo.Add(Friend(97, "Buddy"));
            friends.m_listInfo[0].m_closeness = 2;
            friends.m_listInfo[1].m_closeness = 1;
            for (ulong i = 1000; i < 1018; i++) friends.m_listInfo.Add(Friend(i, "F" + i));
            m_game.Server.Broadcast(friends);
            const string list = "PresentPanel/Anchor/Offset/friendList/panel/grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(list + "1/detail/name") != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            string second = m_game.Label(list + "1/detail/name");
            // If row 1 shows Pal, row 0 must show Buddy; otherwise row 0 must show Pal. second
            // keeps row 1's name for the choice and the checks further down.
            Assert.Equal(second == "Pal" ? "Buddy" : "Pal", m_game.Label(list + "0/detail/name"));
            Assert.False(m_game.Host.Find("PresentPanel/Anchor/Offset/friendList/friendTmp").activeInHierarchy); // no blank row
            // Row 19 is the last of the page's 20 rows and must hold an F name.
            Assert.StartsWith("F10", m_game.Label(list + "19/detail/name"));
            // Dragging a row up past the list's end asks for page 2.
            UnityEngine.GameObject row = m_game.Host.Find(list + "19/Background");
            mark = m_game.Mark();
            UICamera.Notify(row, "OnPress", true);
            // The same press, drag and release as DragsToPage2, with a 3000-unit upward drag on
            // row 19.
            UICamera.Notify(row, "OnDrag", new UnityEngine.Vector2(0, 3000));
            UICamera.Notify(row, "OnPress", false);
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Formal_Request", mark), m_game.GameErrors);
            Assert.Contains("m_page=1", m_game.ServerLog.Substring(mark));
            // Page 2: 20 equally close friends, appended below the first page's rows.
            GS2U_Friend2FormalReset_Sync more = new GS2U_Friend2FormalReset_Sync { m_count = 60, m_page = 1 };
            for (ulong i = 2000; i < 2020; i++) more.m_listInfo.Add(Friend(i, "G" + i));
            m_game.Server.Broadcast(more);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(list + "39/detail/name") != null, 5), m_game.GameErrors);
            Assert.StartsWith("G20", m_game.Label(list + "20/detail/name"));
            // Clicking row 1 picks second. Give then asks to confirm with that name and a count of
            // 1.
            Assert.True(m_game.Host.Click(list + "1/Background"));
            Assert.True(m_game.Host.Click("PresentPanel/Anchor/Offset/Buy/ButtonBuy"));
            Assert.True(Shows("Give " + second + " 1 Small Health Potion?"), m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"));
            // The buy request must carry the target's role id (96 when second is Pal, otherwise
            // 97) and item id 10001.
            Assert.True(m_game.WaitForClientMessage("U2GS_ItemBuyRequest", mark), m_game.GameErrors);
            Assert.Contains("m_tarRoleID=" + (second == "Pal" ? 96 : 97), m_game.ServerLog.Substring(mark));
            Assert.Contains("m_itemid=10001", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PresentPanel"), 5));
            // The server records the gift and one received (the history it synced on entering was empty).
            foreach (ulong to in new[] { second == "Pal" ? 96UL : 97UL, PelnoTra.LPersistentData.lpRoleId })
                m_game.Server.Broadcast(new GS2U_Gift_Ack { m_history = new GiftHistory { m_itemCount = 1, m_itemID = 10001, m_tarRoleID = to, m_time = 5 }, m_nameTables = { new NameTable(), new NameTable() } });
            // The manager's history must then hold two entries. The ?. chain keeps the predicate
            // false, rather than throwing, while the history or its list is still null.
            Assert.True(m_game.Host.RunUntil(() => Singleton<FriendsManager>.Instance.m_gifthistory?.m_listHistory?.Count == 2, 5), m_game.GameErrors);
            m_game.CloseScreens();
        }

        [Fact]
        public void FindNearbyPlayers()
        {
            m_game.EnterWorld();
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            // The F_LBS tab depends on a server bit with this index; the client must report it set
            // before the panel opens.
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673663u, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            Assert.True(m_game.Host.RunUntil(() => GameSettingData.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673663u), 5));
            OpenFriends();
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("NewFriendsPanel/PublicUI/TogglesOffset/Toggles/F_LBS"));
            Assert.True(m_game.WaitForClientMessage("U2GS_LBS_BesideRole_Request", mark), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The ack's range is set to LBSFriendsPanel.m_ShowDis, the client's own value. It
            // lists two players, at distances 40 and 90.
            GS2U_LBS_BesideRole_Ack near = new GS2U_LBS_BesideRole_Ack { m_dist = LBSFriendsPanel.m_ShowDis };
            near.m_listRole.Add(new LBSRole { m_id = 75, m_name = "Walker", m_level = 12, m_career = 101, m_race = 1, m_sex = 0, m_dist = 40, m_server = "S1" });
            near.m_listRole.Add(new LBSRole { m_id = 76, m_name = "Runner", m_level = 13, m_career = 201, m_race = 1, m_sex = 1, m_dist = 90, m_server = "S1" });
            m_game.Server.Broadcast(near);
            Assert.True(Shows("detail/name \"Walker\""), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(Shows("detail/name \"Runner\""), m_game.GameErrors);
            // Runner's distance label must read 90.
            Assert.True(Shows("detail/DistanceLabel \"90\""));
            mark = m_game.Mark();
            // tmp(Clone) matches whichever nearby row Find reaches first, so only that an add
            // request goes out is checked, not which id it names.
            Assert.True(m_game.Host.Click(Panel + "LBS/Offect/Panel/tmp(Clone)/AddBtn"));
            Assert.True(m_game.WaitForClientMessage("U2GS_Friend2Add_Request", mark), m_game.GameErrors);
            NewFriendsPanel.Close();
        }
    }
}
