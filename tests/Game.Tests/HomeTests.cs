/*
 * Runs the game's home features end to end: each test clicks through the client's screens, feeds
 * it server messages with `m_game.Server.Broadcast` or `Command`, and checks both the labels shown
 * and the requests the client sent. To check a request, a test reads the server log after a mark
 * taken just before the action. The private helpers come in a fixed order. `OpenHome` announces
 * the home and opens the home screen. `EnterMyHome` or a direct click then enters the home, and
 * `InHome` waits for the home map. `LeaveHome` or `Back` checks the return trip. One shared
 * fixture carries state from test to test, so the constructor first puts the client back on the
 * main screen with the hero standing still.
 */
using System.Collections.Generic;
using Network.Messages;
using PelnoTra;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home and furniture jobs, from the main screen's system menu.</summary>
    [Collection("game")]
    public class HomeTests
    {
        /// <summary>
        /// The shared fixture of the "game" collection. xUnit gives every test class in that
        /// collection the same instance, so the client, the server and the logs all persist from
        /// one test to the next.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for each fact, so this cleanup runs before every test. It
        /// enters the world, closes the screens an earlier test left open, and waits up to 10
        /// seconds for the hero to be Idle. Each test then starts from the main screen and from a
        /// settled position.
        /// </summary>
        public HomeTests(GameFixture game)
        {
            m_game = game;
            // Every fact relies on being in the world with a local player, because the first lines
            // of each test read the player's position.
            m_game.EnterWorld();
            // Only the main screen's own panels survive this call. `IsOpen` checks and menu clicks
            // therefore start from a known set of screens, even after a test that failed midway.
            HomeTestHelpers.CloseAll(game);
            // The tests read the spot the player left; a walk an earlier test started ends first.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().IsXState(UniScene.EntityState.Idle), 10), HomeTestHelpers.Errors(m_game));
        }

        /// <summary>The server's home info of the local player (home id 0: no home yet), with two areas.</summary>
        private GS2U_HomeInfo MyHome(ulong homeId, string name, uint level = 1)
        {
            // The owner is the local role, so the client treats this home as the player's own.
            // Popularity 12 is repeated in every later `GS2U_FreshHomeInfo` these tests send.
            GS2U_HomeInfo info = new GS2U_HomeInfo { m_ownerID = LPersistentData.lpRoleId, m_ownerName = "Hero", m_homeID = homeId, m_homeLvl = level, m_homeName = name, m_popularity = 12 };
            // Area 1 is open at level 1 and area 2 is still at level 0. `CreateAHome` then expects
            // "Garden" as the open area on the home screen.
            info.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            info.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 0 });
            return info;
        }

        /// <summary>Has the server tell the home state (the stand-in keeps it as the role's home, with no
        /// furniture), then opens the home screen from the system menu.</summary>
        private void OpenHome(ulong homeId, uint level = 1)
        {
            // A home id of 0 goes with an empty name, which is the no-home case that makes
            // `CreateAHome` find the create screen. Any other id is named "Nest", and the name
            // checks in later tests expect that.
            m_game.Server.Broadcast(MyHome(homeId, homeId == 0 ? "" : "Nest", level));
            // This clears the layout the server will send when the home is entered. Callers that
            // want furniture must set it after `OpenHome` returns, as `EnterMyHome` and the wall
            // test do; setting it before would be overwritten here.
            m_game.Server.FindRole(LPersistentData.lpRoleId).Furniture = new List<HomeLayoutInfo>();
            // Gives the client a few frames to take in the broadcast home info before the menu is
            // opened.
            m_game.Host.Frames(5);
            OpenHomeScreen();
        }

        private void OpenHomeScreen()
        {
            // Opening Home from the system menu must send `U2GS_RequestHomeInfo`. `Sends` takes
            // its own log mark, so only a request made by this click counts.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestHomeInfo", () => HomeTestHelpers.Menu(m_game, "Home"));
            // The home screen is checked separately from the request: the request can go out
            // before the panel finishes opening.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeInfoPanel"), 3), HomeTestHelpers.Errors(m_game));
        }

        /// <summary>On the stand-in's answers: the home it says there is none of
        /// is created, kept after going back to login, entered (its empty layout comes), decorated and left.</summary>
        [Fact]
        public void CreateAHome()
        {
            // The spot the hero stands on before entering. `Back` later requires the hero to
            // return within 1 unit of it.
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            OpenHome(0);
            // With home id 0 the create panel comes up on its own, over the home screen.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CreateHomePanel"), 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Maple Valley", m_game.Label("CreateHomePanel/PopupList/Text"));
            Assert.Equal("Create", m_game.Label("CreateHomePanel/BtnCreate/Label"));
            // The mark is taken before typing, so the `Substring` below holds only the create
            // request and what follows it.
            int mark = m_game.Mark();
            m_game.Host.Type("CreateHomePanel/LblName", "Nest");
            HomeTestHelpers.Click(m_game, "CreateHomePanel/BtnCreate");
            Assert.True(m_game.WaitForClientMessage("U2GS_CreateHome", mark), HomeTestHelpers.Errors(m_game));
            // The server log prints each message's fields as name=value, so the typed name shows
            // up as `m_homeName=Nest`.
            Assert.Contains("m_homeName=Nest", m_game.ServerLog.Substring(mark));
            // The name label updates only after the server answers the create request, so the test
            // polls for it instead of reading it once.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/grid/HomeName/value") == "Nest", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Garden", m_game.Label("HomeInfoPanel/info/buildInfo/grid/openArea/value"));
            // Back to login and in again: the server still has the home.
            StartTests.BackToRoleScreen(m_game);
            // After `BackToRoleScreen` the role-select screen is up. Its Enter button logs the
            // same role back in, with up to 60 seconds allowed to reach the world.
            Assert.True(m_game.Host.Click("SelectPlayerPanel/BottomRight/EnterButton"));
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null, 60), m_game.Host.DescribeScreens());
            // Logging in again can place the hero anywhere, so the return point is read again for
            // the `LeaveHome` check at the end.
            at = GameUtil.GetLocalPlayer().position2d;
            OpenHomeScreen();
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/grid/HomeName/value") == "Nest", 3), HomeTestHelpers.Errors(m_game));
            // The server kept the home, so this time the info shows "Nest" and no create panel
            // opens.
            Assert.False(m_game.IsOpen("CreateHomePanel"));
            Assert.Equal("Enter", m_game.Label("HomeInfoPanel/info/BtnEnter/Label"));
            HomeTestHelpers.Sends(m_game, "U2GS_EnterHome", () => HomeTestHelpers.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            // The owner is the local role, so `InHome` only waits for the home map and sends no
            // owner message.
            InHome(LPersistentData.lpRoleId);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/Name") == "Nest", 3), HomeTestHelpers.Errors(m_game));
            // Two labels joined by a space: the fixed caption and the style points value, which is
            // 0 of 100 for an empty layout.
            Assert.Equal("Style points 0/100", m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/StylishName") + " " + m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/stylish")); // the home's style points, named
            Assert.Equal("Decorate Leave", m_game.Label("MyRoomPanel/Anchor/TopRight/DecorationBtn/Label") + " " + m_game.Label("MyRoomPanel/Anchor/TopRight/ReturnBtn/Label"));
            HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopRight/DecorationBtn");
            // The Decorate button first shows a message box. Only its confirm button sends
            // `U2GS_ChangedecorateModel` and opens the builder.
            HomeTestHelpers.Sends(m_game, "U2GS_ChangedecorateModel", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Nest", m_game.Label("BuildRoomPanel/Anchor/TopLeft/RoomInfo/Name"));
            Assert.Equal("Style points 0/100", m_game.Label("BuildRoomPanel/Anchor/TopLeft/RoomInfo/StylishName") + " " + m_game.Label("BuildRoomPanel/Anchor/TopLeft/RoomInfo/stylish"));
            Assert.Equal("Save Leave", m_game.Label("BuildRoomPanel/Anchor/TopRight/SaveBtn/Label") + " " + m_game.Label("BuildRoomPanel/Anchor/TopRight/ReturnBtn/Label"));
            // Leaving the builder asks whether to save. The answers sit under `Center/2`, while
            // the Save button's own dialog at the end of the decorate test sits under `Center/1`.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/TopRight/ReturnBtn");
            Assert.Equal("Save Don't save", m_game.Label("BuildRoomPanel/Anchor/Center/2/LevelLine/SureBtn/Label") + " " + m_game.Label("BuildRoomPanel/Anchor/Center/2/LevelLine/ReplyBtn/Label"));
            // "Don't save" closes the builder without any save request. The test then leaves the
            // home through the room's return button.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/Center/2/LevelLine/ReplyBtn");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            LeaveHome(at);
        }

        [Fact]
        public void VisitAFriendsHomeAndSeeTheRecords()
        {
            // 0x10007 is 65543 in decimal; that is the `m_homeID` value the plant and invite
            // requests are checked against later.
            OpenHome(0x10007);
            GS2U_VisitRecord records = new GS2U_VisitRecord();
            // Ann has operation type 1 (a visit) and timestamp 100. Bob has type 2 with
            // `m_opParam3` 26002, which the records page shows as "Bob picked your Rose.".
            records.m_lists.Add(new VisitRecord { m_opType = 1, m_roleID = 11, m_roleName = "Ann", m_timestamp = 100 });
            records.m_lists.Add(new VisitRecord { m_opType = 2, m_roleID = 12, m_roleName = "Bob", m_timestamp = 200, m_opParam3 = 26002 });
            m_game.Server.Broadcast(records);
            Assert.Equal("Visits Records", m_game.Label("HomeInfoPanel/switchBtns/visit/Label") + " " + m_game.Label("HomeInfoPanel/switchBtns/record/Label"));
            // Only the Visits page is active at first. Clicking the Records switch turns the visit
            // page off, as the next lines check.
            Assert.False(m_game.Host.Find("HomeInfoPanel/record").activeSelf); // one page at a time, the visits first
            HomeTestHelpers.Click(m_game, "HomeInfoPanel/switchBtns/record");
            Assert.False(m_game.Host.Find("HomeInfoPanel/visit").activeSelf);
            // Bob (timestamp 200) is expected in row 0 and Ann (100) in row 1, so the records list
            // shows the newer entry first. The `?? ""` keeps the `Contains` call working while the
            // row's label is not there yet.
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label("HomeInfoPanel/record/Page1/List/0/LblCost") ?? "").Contains("Bob picked your Rose."), 3), HomeTestHelpers.Errors(m_game));
            Assert.Contains("Ann visited", m_game.Label("HomeInfoPanel/record/Page1/List/1/LblCost"));
            // The ternary turns a hidden Visit button into "(hidden)". A failing assert then
            // reports that, instead of the label of an inactive button.
            Assert.Equal("Visit", m_game.Host.Find("HomeInfoPanel/record/Page1/List/1/Btn").activeInHierarchy ? m_game.Label("HomeInfoPanel/record/Page1/List/1/Btn/Label") : "(hidden)"); // a visitor's home, a tap away
            // The search covers every label under the records page. `Single` fails if Ann's record
            // was drawn twice, for example once per page build.
            Assert.Single(System.Array.FindAll(m_game.Host.Find("HomeInfoPanel/record").GetComponentsInChildren<UILabel>(), l => l.text.Contains("Ann visited"))); // each record shown once
            // The home info page's recent-messages grid shows the same newest record.
            Assert.Contains("Bob picked your Rose.", m_game.Label("HomeInfoPanel/info/NearMsg/panel/Grid/0/Value"));
            HomeTestHelpers.Click(m_game, "HomeInfoPanel/switchBtns/visit");
            GS2U_Friend2SimpleList_Ack mine = new GS2U_Friend2SimpleList_Ack();
            mine.m_listInfo.Add(new Friend2InfoSimple { m_id = 81, m_name = "Eva", m_career = 101, m_race = 1, m_sex = 2, m_level = 20 });
            mine.m_listInfo.Add(new Friend2InfoSimple { m_id = 82, m_name = "Leo", m_career = 101, m_race = 1, m_sex = 1, m_level = 20 });
            // The friend list is what makes the visit page ask the server for friends' homes. The
            // action passed to `Sends` is therefore a broadcast, not a click.
            HomeTestHelpers.Sends(m_game, "U2GS_HomeVisit", () => m_game.Server.Broadcast(mine));
            // Page 1 of a total of 2 homes. The total is what the "Visits（2）" title shows; the
            // brackets are full-width characters, as the label text has them.
            GS2U_HomeVisitList friends = new GS2U_HomeVisitList { m_paga = 1, m_allnumber = 2 };
            friends.m_visits.Add(new HomeVisit { m_roleID = 81, m_roleName = "Eva", m_closeness = 30, m_race = 1, m_sex = 2, m_career = 101 });
            friends.m_visits.Add(new HomeVisit { m_roleID = 82, m_roleName = "Leo", m_closeness = 5, m_race = 1, m_sex = 1, m_career = 101, m_isdecorate = true });
            m_game.Server.Broadcast(friends);
            List<GameObject> rows = null;
            // The list also holds title rows such as `SpTitle2`, so only rows with an `LblName`
            // child are counted. `rows` is assigned inside the lambda, so after the wait it holds
            // the last list seen, with both friends.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "HomeInfoPanel/visit/Page1/List").FindAll(r => r.transform.Find("LblName") != null)).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Visits（2）", m_game.Label("HomeInfoPanel/visit/Page1/List/SpTitle2/Label"));
            Assert.Equal("Eva", rows[0].transform.Find("LblName").GetComponent<UILabel>().text);
            Assert.Equal("30", rows[0].transform.Find("LblCost").GetComponent<UILabel>().text);
            // Eva's row, with closeness 30, shows the `Ship_Friend` sprite.
            Assert.Equal("Ship_Friend", rows[0].transform.Find("FriendShip").GetComponent<UISprite>().spriteName);
            // Leo's entry has `m_isdecorate` set, so his button reads "Decorating" instead of a
            // visit label.
            Assert.Equal("Decorating", rows[1].transform.Find("Btn/Label").GetComponent<UILabel>().text);
            // A first page of 10 of 15 homes: dragging a row up past the list's end asks for page 2.
            GS2U_HomeVisitList full = new GS2U_HomeVisitList { m_paga = 1, m_allnumber = 15 };
            // The page starts with Eva and Leo. The loop then adds `Pal0` to `Pal7`, with role ids
            // 90 to 97, until the page holds 10. With a total of 15, there is a second page to
            // fetch.
            full.m_visits.AddRange(friends.m_visits);
            for (int i = 0; full.m_visits.Count < 10; i++)
                full.m_visits.Add(new HomeVisit { m_roleID = 90 + (ulong)i, m_roleName = "Pal" + i, m_closeness = 1, m_race = 1, m_sex = 1, m_career = 101 });
            m_game.Server.Broadcast(full);
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "HomeInfoPanel/visit/Page1/List").FindAll(r => r.transform.Find("LblName") != null)).Count == 10, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Visits（15）", m_game.Label("HomeInfoPanel/visit/Page1/List/SpTitle2/Label"));
            // Newly built rows only attach to their scroll view during their first frame. A drag
            // sent sooner would not scroll the list.
            m_game.Host.Frames(2); // the new rows find their scroll view on their first frame
            // This mark lets the `m_paga` check below read everything logged since the drag began.
            // `Sends` keeps a mark of its own for the message check.
            int dragMark = m_game.Mark();
            HomeTestHelpers.Sends(m_game, "U2GS_HomeVisit", () =>
            {
                // A press, an upward drag of 600 and a release on the last row. Together they pull
                // the list past its end, which must request page 2.
                UICamera.Notify(rows[9], "OnPress", true);
                UICamera.Notify(rows[9], "OnDrag", new Vector2(0, 600));
                UICamera.Notify(rows[9], "OnPress", false);
            });
            Assert.Contains("m_paga=2", m_game.ServerLog.Substring(dragMark));
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            int mark = m_game.Mark();
            // Each friend row's button enters that friend's home. The request must carry Eva's
            // role id, 81.
            HomeTestHelpers.ClickObject(m_game, rows[0].transform.Find("Btn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_EnterHome", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_roleID=81", m_game.ServerLog.Substring(mark));
            // The server does not report the owner of a friend's home, so `InHome` sends
            // `GS2U_EnterHome` with owner 81 itself.
            InHome(81);
            // 0x20005 is 131077, the home id the water request below must carry.
            GS2U_HomeInfo home = new GS2U_HomeInfo { m_ownerID = 81, m_ownerName = "Eva", m_homeID = 0x20005, m_homeLvl = 2, m_homeName = "Fern Hall", m_stylish = 40 };
            home.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            home.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 1 });
            // The visited home's info makes the room ask for the friends' homes list. The
            // broadcast right after answers that request.
            HomeTestHelpers.Sends(m_game, "U2GS_HomeVisit", () => m_game.Server.Broadcast(home)); // the room's list of friends' homes
            m_game.Server.Broadcast(friends);
            // The name field in the visited room shows the owner's name "Eva", not the home's name
            // "Fern Hall".
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("OtherRoomPanel/Anchor/TopLeft/RoomInfo/Name") == "Eva", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("2", m_game.Label("OtherRoomPanel/Anchor/TopLeft/RoomInfo/Level"));
            Assert.Equal("Style points 40", m_game.Label("OtherRoomPanel/Anchor/TopLeft/RoomInfo/StylishName") + " " + m_game.Label("OtherRoomPanel/Anchor/TopLeft/RoomInfo/stylish")); // Eva's home's style points, named
            m_game.Host.Frames(5);
            List<GameObject> others = HomeTestHelpers.Rows(m_game, "OtherRoomPanel/Anchor/TopLeft/RoomInfo/Toggle/FriendsPanel/Panel");
            // Eva and Leo are both in the friends data, but the visited room lists only Leo,
            // leaving out the owner of the home being visited.
            Assert.Equal("Leo", Assert.Single(others).transform.Find("LblName").GetComponent<UILabel>().text);
            // As a visitor: Eva's planter holds a rose; touching it opens the plant's menu and Water tends Eva's home.
            GS2U_HomePlant_Sync plants = new GS2U_HomePlant_Sync();
            // Area type 4 holds the plants. The plant's `m_itemUid` 601 is the `m_uid` of the
            // planter (item 24003) in the layout broadcast next, which ties the rose to that
            // planter.
            plants.m_listPlant.Add(new Plant { m_areaType = 4, m_homeID = 0x20005, m_itemUid = 601, m_id = 26002, m_health = 80, m_time = (uint)GameTime.GetCurTime });
            m_game.Server.Broadcast(plants);
            GS2U_SendAllFurniInfo_Sync layout = new GS2U_SendAllFurniInfo_Sync { m_betweenExampleData = new List<HomeLayoutInfo>() };
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 601, m_roleID = 81, m_itemID = 24003, m_gridID = 25, m_type = 1 });
            m_game.Server.Broadcast(layout);
            // Touching the planter's model opens the plant menu. The wait below reads its plant
            // line.
            Touch(24003);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("PlantOpMenuPanel/PlantInfo") == "Planted: Rose", 3), HomeTestHelpers.Errors(m_game));
            mark = m_game.Mark();
            HomeTestHelpers.Sends(m_game, "U2GS_HomePlantOperate_Request", () => HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/Btn1"));
            // Watering is operate type 2 and uses no item (`m_itemID` 0). The request carries
            // Eva's home id in decimal, 131077, and the planter's uid, 601.
            Assert.Contains("m_homeID=131077 m_itemID=0 m_itemUid=601 m_operateType=2", m_game.ServerLog.Substring(mark));
            // The return button opens the leave box: leave the visit, go to the player's own home, or stay.
            GameObject box = m_game.Host.Find("OtherRoomPanel/Anchor/leavePanel");
            Assert.False(box.activeSelf);
            // The mask panel stays off: the owner is not decorating, so no leave countdown runs.
            Assert.False(m_game.Host.Find("OtherRoomPanel/Anchor/maskPanel").activeSelf); // the leave countdown waits for the owner's decorating
            HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/TopRight/ReturnBtn");
            Assert.Equal("Leave", m_game.Label("OtherRoomPanel/Anchor/leavePanel/back/Label"));
            Assert.Equal("Home", m_game.Label("OtherRoomPanel/Anchor/leavePanel/backToMyHome/Label"));
            Assert.Equal("Cancel", m_game.Label("OtherRoomPanel/Anchor/leavePanel/close/Label"));
            // Cancel only hides the leave box. The next click reopens it, and "Leave" then sends
            // `U2GS_LeaveCopyMap`.
            HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/leavePanel/close");
            Assert.False(box.activeSelf);
            HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/TopRight/ReturnBtn");
            HomeTestHelpers.Sends(m_game, "U2GS_LeaveCopyMap", () => HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/leavePanel/back"));
            // `Back` is called directly here, because `LeaveHome` uses the return button of the
            // player's own room.
            Back(at);
        }

        [Fact]
        public void RenameTheHome()
        {
            // Renamed from the home screen, outside the home (whose rooms the game has not laid out).
            OpenHome(0x10007, 2);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/buildInfo/grid/nextOpenArea/value") == "Top level reached", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("", m_game.Label("HomeInfoPanel/info/buildInfo/grid/nextCost/gorgeousLevel/value")); // 158: no next cost at the top level
            HomeTestHelpers.Click(m_game, "HomeInfoPanel/info/grid/HomeName/edit");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeEditNamePanel"), 3), HomeTestHelpers.Errors(m_game));
            // The rename costs 100, shown before anything is typed.
            Assert.Equal("100", m_game.Label("HomeEditNamePanel/cost/value"));
            Assert.Equal("OK Cancel", m_game.Label("HomeEditNamePanel/okBtn/Label") + " " + m_game.Label("HomeEditNamePanel/cancelBtn/Label"));
            m_game.Host.Type("HomeEditNamePanel/InputName", "Burrow");
            HomeTestHelpers.Sends(m_game, "U2GS_ChangeHomeName", () => HomeTestHelpers.Click(m_game, "HomeEditNamePanel/okBtn"));
            // The server's refresh carries the new name. The label check and the "new name" prompt
            // below both wait for it.
            m_game.Server.Broadcast(new GS2U_FreshHomeInfo { m_homeID = 0x10007, m_homeLvl = 2, m_homeName = "Burrow", m_popularity = 12 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/grid/HomeName/value") == "Burrow", 3), HomeTestHelpers.Errors(m_game));
            Assert.True(HomeTestHelpers.Prompted(m_game, "Your home has a new name."), HomeTestHelpers.Errors(m_game));
        }
    
        [Fact]
        public void EnterUpgradeAndLeaveMyHome()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // Bag type 1 with 50 of item 10041. The plan row below shows this as "(50/50)", owned
            // against needed.
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 30 }; // the timber plan 1 asks for
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10041, m_itemUID = 9501, m_number = 50 });
            m_game.Server.Broadcast(bag);
            OpenHome(0x10007);
            HomeTestHelpers.Sends(m_game, "U2GS_EnterHome", () => HomeTestHelpers.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            InHome(LPersistentData.lpRoleId);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/Name") == "Nest", 3), HomeTestHelpers.Errors(m_game));
            // Level progress reads current level over the highest, 1 of 2, and after the upgrade 2
            // of 2.
            Assert.Equal("1/2", m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/LevelProgress/Label"));
            HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopLeft/RoomInfo/LevelBtn");
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, "LevelHomePanel/Anchor/LevelLine").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            // `Rows` returns only active children, so index 0 is the first shown plan, whose label
            // is "Upgrade plan 1".
            GameObject plan = HomeTestHelpers.Rows(m_game, "LevelHomePanel/Anchor/LevelLine")[0];
            Assert.Equal("Upgrade plan 1", plan.transform.Find("Label").GetComponent<UILabel>().text);
            Assert.Equal("Upgrade", plan.transform.Find("Btn/Label").GetComponent<UILabel>().text);
            // The count is wrapped in NGUI colour markup: `[54cf60]` sets the colour and `[-]`
            // ends it.
            Assert.Equal("Timber [54cf60](50/50)[-]", plan.transform.Find("material").GetComponent<UILabel>().text + " " + plan.transform.Find("Num").GetComponent<UILabel>().text);
            // Plan buttons are rows built at runtime, so they are clicked with `ClickObject`
            // rather than by path.
            HomeTestHelpers.Sends(m_game, "U2GS_UpgradeHome", () => HomeTestHelpers.ClickObject(m_game, plan.transform.Find("Btn").gameObject));
            // The level only changes when the server refreshes the home info, so the check of
            // level 2 waits for this broadcast.
            m_game.Server.Broadcast(new GS2U_FreshHomeInfo { m_homeID = 0x10007, m_homeLvl = 2, m_homeName = "Nest", m_popularity = 12 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/Level") == "2", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("2/2", m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/LevelProgress/Label"));
            m_game.Server.Broadcast(new GS2U_FreshHomeInfo { m_homeID = 0x10007, m_homeLvl = 2, m_homeName = "Nest", m_popularity = 12, m_stylish = 40 }); // furniture placed
            // Only the `40/` prefix is checked: the maximum after the slash is not set by this
            // test. The failure message shows the label as it stands.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/stylish").StartsWith("40/"), 3), m_game.Label("MyRoomPanel/Anchor/TopLeft/RoomInfo/stylish"));
            LeaveHome(at);
        }
        [Fact]
        public void GiveFurnitureToMyPartner()
        {
            // The marriage sync makes role 77, "Mia", the player's partner. The gift request later
            // names her with `m_partherRoleID=77`.
            m_game.Server.Broadcast(new GS2U_MarriageBaseInfo_Sync { m_id = 77, m_name = "Mia", m_closeness = 10 });
            // Bag type 11 holds furniture: two of item 24001, the bed, and one of item 24002, the
            // vase.
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 11, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 24001, m_itemUID = 9201, m_number = 2 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 1, m_itemID = 24002, m_itemUID = 9202, m_number = 1 });
            m_game.Server.Broadcast(bag);
            // The owner message comes before the home info, so the client knows whose home the
            // info describes when it opens the room.
            m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = 77 });
            GS2U_HomeInfo partner = new GS2U_HomeInfo { m_ownerID = 77, m_ownerName = "Mia", m_homeID = 0x20001, m_homeLvl = 1, m_homeName = "Rose Court", m_popularity = 5 };
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 0 });
            m_game.Server.Broadcast(partner);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("OtherRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            // In a partner's home the room has a Give button beside Leave.
            Assert.Equal("Give Leave", m_game.Label("OtherRoomPanel/Anchor/TopRight/PresentBtn/Label") + " " + m_game.Label("OtherRoomPanel/Anchor/TopRight/ReturnBtn/Label"));
            HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/TopRight/PresentBtn");
            const string Items = "PresentFurniPanel/Anchor/RightPanel/itemPanel/grid/";
            // Grid cells are named by item id, and each cell's `num` label shows the count held.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Items + "24002/num") == "1", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("2", m_game.Label(Items + "24001/num"));
            Assert.Equal("Oak Bed", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Name"));
            // The bed, shown, is alone lit; after tapping the vase, the vase alone.
            Assert.True(m_game.Host.Find(Items + "24001/select").activeSelf);
            Assert.False(m_game.Host.Find(Items + "24002/select").activeSelf);
            Assert.Equal("Needs a level 1 home.", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/Desc"));
            Assert.Equal("Style points 20", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/StylishName") + " " + m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/stylish")); // the bed's style points, named
            HomeTestHelpers.Click(m_game, Items + "24002");
            Assert.Equal("Decorates the home.", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/Info"));
            // Level shows the home level the vase's recipe needs, 1.
            Assert.Equal("1", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Level")); // the level its recipe needs
            Assert.False(m_game.Host.Find(Items + "24001/select").activeSelf);
            Assert.True(m_game.Host.Find(Items + "24002/select").activeSelf);
            int mark = m_game.Mark();
            Assert.Equal("Give", m_game.Label("PresentFurniPanel/Anchor/RightPanel/sureBtn/Label"));
            // Give sends the picked piece, the vase, to the partner.
            HomeTestHelpers.Click(m_game, "PresentFurniPanel/Anchor/RightPanel/sureBtn");
            Assert.True(m_game.WaitForClientMessage("U2GS_GivingFurniTrueForPartner", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_itemID=24002", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_partherRoleID=77", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_GivingFurniTrueForPartnerResult { m_isSucc = true, m_itemID = 24002, m_num = 1 });
            // The vase's count was 1, so after a successful gift its cell is removed from the
            // grid.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Items + "24002") == null, 3), HomeTestHelpers.Errors(m_game));
            Assert.True(HomeTestHelpers.Prompted(m_game, "The gift was given."), HomeTestHelpers.Errors(m_game));
        }
        /// <summary>A gift's reply that comes after the player picked another piece takes the
        /// gifted piece off the list, not the picked one.</summary>
        [Fact]
        public void GiveFurnitureThenPickAnotherBeforeTheReply()
        {
            // Same setup as the gift test: partner 77 and a bag of two beds and one vase.
            m_game.Server.Broadcast(new GS2U_MarriageBaseInfo_Sync { m_id = 77, m_name = "Mia", m_closeness = 10 });
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 11, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 24001, m_itemUID = 9201, m_number = 2 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 1, m_itemID = 24002, m_itemUID = 9202, m_number = 1 });
            m_game.Server.Broadcast(bag);
            m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = 77 });
            GS2U_HomeInfo partner = new GS2U_HomeInfo { m_ownerID = 77, m_ownerName = "Mia", m_homeID = 0x20001, m_homeLvl = 1, m_homeName = "Rose Court", m_popularity = 5 };
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 0 });
            m_game.Server.Broadcast(partner);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("OtherRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "OtherRoomPanel/Anchor/TopRight/PresentBtn");
            const string Items = "PresentFurniPanel/Anchor/RightPanel/itemPanel/grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Items + "24002/num") == "1", 3), HomeTestHelpers.Errors(m_game));
            // The vase is given; the bed is tapped before the server answers.
            HomeTestHelpers.Click(m_game, Items + "24002");
            HomeTestHelpers.Sends(m_game, "U2GS_GivingFurniTrueForPartner", () => HomeTestHelpers.Click(m_game, "PresentFurniPanel/Anchor/RightPanel/sureBtn"));
            // The bed is picked after the gift was sent but before the server answers. This is the
            // order the test exists to check.
            HomeTestHelpers.Click(m_game, Items + "24001");
            m_game.Server.Broadcast(new GS2U_GivingFurniTrueForPartnerResult { m_isSucc = true, m_itemID = 24002, m_num = 1 });
            // The result names item 24002, so the vase's cell goes, even though the bed is now the
            // picked piece.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Items + "24002") == null, 3), HomeTestHelpers.Errors(m_game));
            // The bed keeps its count of 2, its selection and its name in the info panel.
            Assert.Equal("2", m_game.Label(Items + "24001/num"));
            Assert.True(m_game.Host.Find(Items + "24001/select").activeSelf);
            Assert.Equal("Oak Bed", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Name"));
        }
        /// <summary>Enters my home from the home screen; the server sends its layout: two beds, a planter
        /// and a pet pen.</summary>
        private GS2U_SendAllFurniInfo_Sync EnterMyHome(params HomeLayoutInfo[] more)
        {
            // `OpenHome` clears the role's furniture, so the layout below must be set after it and
            // before the Enter click.
            OpenHome(0x10007);
            GS2U_SendAllFurniInfo_Sync layout = new GS2U_SendAllFurniInfo_Sync { m_betweenExampleData = new System.Collections.Generic.List<HomeLayoutInfo>() };
            // Four pieces with uids 501 to 504: beds on cells 1 and 50, the planter on cell 25 and
            // the pet pen on cell 116. Tests check these uids in the requests the client sends.
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 501, m_roleID = LPersistentData.lpRoleId, m_itemID = 24001, m_gridID = 1, m_type = 1 });
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 502, m_roleID = LPersistentData.lpRoleId, m_itemID = 24001, m_gridID = 50, m_type = 1 });
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 503, m_roleID = LPersistentData.lpRoleId, m_itemID = 24003, m_gridID = 25, m_type = 1 });
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 504, m_roleID = LPersistentData.lpRoleId, m_itemID = 24004, m_gridID = 116, m_type = 1 });
            // Extra pieces passed by the caller, such as the second planter at cell 119, are
            // appended after the four.
            layout.m_betweenExampleData.AddRange(more);
            // The same list object is handed to the server, which sends it on entering. The caller
            // gets it back to echo in save results.
            m_game.Server.FindRole(LPersistentData.lpRoleId).Furniture = layout.m_betweenExampleData; // the server sends it on entering
            HomeTestHelpers.Sends(m_game, "U2GS_EnterHome", () => HomeTestHelpers.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            InHome(LPersistentData.lpRoleId);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MyRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            return layout;
        }

        [Fact]
        public void DecorateMyHomeAndTheHudComesBack()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 11, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 24001, m_itemUID = 9301, m_number = 1 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 1, m_itemID = 24002, m_itemUID = 9302, m_number = 1 });
            m_game.Server.Broadcast(bag);
            // The extra planter, uid 506, is the one the builder's cursor starts on and the one
            // removed below.
            GS2U_SendAllFurniInfo_Sync layout = EnterMyHome(new HomeLayoutInfo { m_uid = 506, m_roleID = LPersistentData.lpRoleId, m_itemID = 24003, m_gridID = 119, m_type = 1 });
            // The room's list box opens on a tap and shows one list: the bag's furniture or the friends' homes.
            const string Lists = "MyRoomPanel/Anchor/TopLeft/RoomInfo/Toggle/";
            // The list box under the room info is hidden until one of its buttons is tapped.
            Assert.False(m_game.Host.Find(Lists + "Trans").activeSelf);
            GS2U_HomeVisitList friends = new GS2U_HomeVisitList { m_paga = 1, m_allnumber = 2 };
            friends.m_visits.Add(new HomeVisit { m_roleID = 81, m_roleName = "Eva", m_closeness = 30, m_race = 1, m_sex = 2, m_career = 101 });
            friends.m_visits.Add(new HomeVisit { m_roleID = 82, m_roleName = "Leo", m_closeness = 5, m_race = 1, m_sex = 1, m_career = 101 });
            m_game.Server.Broadcast(friends);
            HomeTestHelpers.Click(m_game, Lists + "FurnitureBtn");
            // Two rows, one per furniture item in the bag. Only the furniture panel is active; the
            // friends panel stays hidden.
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, Lists + "Trans/FurniturePanel/Grid").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Find(Lists + "Trans/FurniturePanel/Grid").activeInHierarchy);
            Assert.False(m_game.Host.Find(Lists + "Trans/FriendsPanel").activeInHierarchy);
            HomeTestHelpers.Click(m_game, Lists + "FriendsBtn");
            // Friends are listed in the order the visit list gave them.
            Assert.Equal("Eva Leo", string.Join(" ", HomeTestHelpers.Rows(m_game, Lists + "Trans/FriendsPanel/Panel").ConvertAll(r => r.transform.Find("LblName").GetComponent<UILabel>().text)));
            Assert.True(m_game.Host.Find(Lists + "Trans/FriendsPanel/Panel").activeInHierarchy);
            Assert.False(m_game.Host.Find(Lists + "Trans/FurniturePanel").activeInHierarchy);
            HomeTestHelpers.Click(m_game, Lists + "Trans/CloseBtn");
            Assert.False(m_game.Host.Find(Lists + "Trans").activeSelf);
            HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopRight/DecorationBtn");
            HomeTestHelpers.Sends(m_game, "U2GS_ChangedecorateModel", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("HUDPanel"), 3), HomeTestHelpers.Errors(m_game));
            // The class button starts on the "All" filter.
            Assert.Equal("All", m_game.Label("BuildRoomPanel/Anchor/BottomRight/FurnPanel/BuildClass/ClassBtn/Label")); // the filter it starts on
            // The builder's cursor starts on the middle cell, where a second planter stands: take it away.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/4");
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/2");
            Assert.True(m_game.WaitForClientMessage("U2GS_DelSenceTheFurniTrue", mark), HomeTestHelpers.Errors(m_game));
            // The delete request names uid 506, not the planter 503 on cell 25.
            Assert.Contains("m_uid=506", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_DelSenceTheFurniTrueResult { m_isSucc = true, m_uid = 506 });
            // Once the server confirms, one planter model is left. The "saved" prompt follows the
            // confirmation.
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, "[FurnitureManager]/[Furniture]").FindAll(r => r.name == "Furniture_24003").Count == 1, 3), HomeTestHelpers.Errors(m_game));
            Assert.True(HomeTestHelpers.Prompted(m_game, "The new layout is saved."), HomeTestHelpers.Errors(m_game));
            const string Fur = "BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/FurnPanel/";
            // The bag holds one bed. The builder shows it under its item id as a count of 1.
            Assert.Equal("1", m_game.Label(Fur + "24001/Count"));
            // An ornament from the bag is placed.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/2");
            Assert.False(m_game.Host.Find("BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/1").GetComponent<UIToggle>().value); // only the class chosen stays lit
            Assert.True(m_game.Host.Find("BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/2").GetComponent<UIToggle>().value);
            Assert.False(m_game.Host.Find("BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassClone").activeSelf); // no blank tab beside the classes
            HomeTestHelpers.Click(m_game, Fur + "24002");
            Assert.Equal("Rose Vase", m_game.Label("BuildRoomPanel/Anchor/BottomRight/InfoPanel/Name"));
            Assert.Equal("Decorates the home.", m_game.Label("BuildRoomPanel/Anchor/BottomRight/InfoPanel/Info/Info"));
            Assert.Equal("Style points +10", m_game.Label("BuildRoomPanel/Anchor/BottomRight/InfoPanel/Info/StylishName") + " " + m_game.Label("BuildRoomPanel/Anchor/BottomRight/InfoPanel/Info/stylish")); // the vase's style points, named
            Assert.True(m_game.Host.Find("BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/2/Clone").activeInHierarchy); // the chosen class alone shows its lit name
            Assert.False(m_game.Host.Find("BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/1/Clone").activeInHierarchy);
            // Button 1 puts the vase down. The bag's one vase is used up, so its count becomes 0.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/1");
            Assert.Equal("0", m_game.Label(Fur + "24002/Count"));
            // None left: a second vase is not put down; its tips offer its recipe and the market.
            HomeTestHelpers.Click(m_game, Fur + "24002");
            // RBtn moves the cursor one cell to the right, beside the vase just placed.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomLeft/ControlPanel/RBtn"); // beside the first
            // With no vase left, this put-down opens the furniture tips instead of placing
            // anything.
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/1");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("FurnitureTips"), 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Rose Vase", m_game.Label("FurnitureTips/Name"));
            Assert.True(m_game.Host.Find("FurnitureTips/Btn1").activeSelf, "no Make it button");
            Assert.Equal("Make it Buy at the market", m_game.Label("FurnitureTips/Btn1/Label") + " " + m_game.Label("FurnitureTips/Btn2/Label"));
            // Make it asks to make the vase by its recipe (502): the making skill the server sent on entering (level 1)
            // is enough, and the server gives the hero spirit for it.
            GS2U_PropSync spirit = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            spirit.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_SpiritValue, m_value = 20 });
            m_game.Server.Broadcast(spirit);
            Assert.True(m_game.Host.RunUntil(() => LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue) == 20, 3), HomeTestHelpers.Errors(m_game));
            int make = m_game.Mark();
            HomeTestHelpers.Click(m_game, "FurnitureTips/Btn1");
            Assert.True(m_game.WaitForClientMessage("U2GS_UseLifeSkill", make), HomeTestHelpers.Errors(m_game));
            // The request names recipe 502. The count right after stays 0: this click only sends
            // the request.
            Assert.Contains("m_param=502", m_game.ServerLog.Substring(make));
            Assert.Equal("0", m_game.Label(Fur + "24002/Count"));
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/TopRight/SaveBtn");
            const string Ask = "BuildRoomPanel/Anchor/Center/1/LevelLine/";
            // Save asks with three answers under `Center/1`: save, discard, or keep editing.
            Assert.Equal("Save Discard Keep editing", m_game.Label(Ask + "SureBtn/Label") + " " + m_game.Label(Ask + "ReplyBtn/Label") + " " + m_game.Label(Ask + "ConsiderBtn/Label"));
            HomeTestHelpers.Sends(m_game, "U2GS_SaveFurniTrueScheme", () => HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/Center/1/LevelLine/SureBtn"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            // The save result echoes the layout returned by `EnterMyHome`. The HUD comes back only
            // after this result.
            m_game.Server.Broadcast(new GS2U_SaveFurniTrueResult_Sync { m_isSucc = true, m_change_furnitrueData = layout.m_betweenExampleData });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HUDPanel"), 3), HomeTestHelpers.Errors(m_game));
            // A second decoration and save: the builder shows one cursor (its skin, its cell's marker) and takes it away.
            HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopRight/DecorationBtn");
            HomeTestHelpers.Sends(m_game, "U2GS_ChangedecorateModel", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
            // A cursor is drawn as two `Furniture_1000` objects, its skin and its cell's marker.
            // The count is 2 while the builder is open and 0 once it closes.
            System.Func<int> cursors = () => HomeTestHelpers.Rows(m_game, "[FurnitureManager]/[Furniture]").FindAll(r => r.name == "Furniture_1000").Count;
            Assert.True(m_game.Host.RunUntil(() => cursors() == 2, 3), cursors() + " cursor skins");
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/4"); // the vase is taken up
            // Moved a cell, the vase takes the cursor with it: its skin and its cell's marker stand on the vase.
            Transform vase = Furniture.FurnitureManager.Instance.m_curContrlFurniture.m_skin.Root;
            Vector3 from = vase.localPosition;
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomLeft/ControlPanel/RBtn");
            Assert.NotEqual(from, vase.localPosition);
            // Every cursor object must stand on the moved vase's new local position, proving the
            // cursor followed the vase.
            foreach (GameObject marker in HomeTestHelpers.Rows(m_game, "[FurnitureManager]/[Furniture]").FindAll(r => r.name == "Furniture_1000"))
                Assert.Equal(vase.localPosition, marker.transform.localPosition);
            // Button 3 turns the vase, then button 1 puts it down again.
            foreach (string button in new[] { "3", "1" }) // it is turned and put down
                HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/" + button);
            HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/TopRight/SaveBtn");
            HomeTestHelpers.Sends(m_game, "U2GS_SaveFurniTrueScheme", () => HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/Center/1/LevelLine/SureBtn"));
            m_game.Server.Broadcast(new GS2U_SaveFurniTrueResult_Sync { m_isSucc = true, m_change_furnitrueData = layout.m_betweenExampleData });
            // After this save both cursor objects must be gone. The failure message reports how
            // many are left.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HUDPanel") && cursors() == 0, 3), cursors() + " cursor skins left; " + HomeTestHelpers.Errors(m_game));
            LeaveHome(at);
        }
        /// <summary>Touches a furniture piece of the home (its model takes the touch).</summary>
        private void Touch(int itemId)
        {
            // Furniture models are named `Furniture_` plus their item id under the manager's
            // container. With the two beds, both share the name `Furniture_24001`.
            string piece = "[FurnitureManager]/[Furniture]/Furniture_" + itemId;
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(piece) != null, 3), HomeTestHelpers.Errors(m_game));
            // After the model first shows up, a few frames pass before the click, and a few more
            // after it, so the menu it opens can appear.
            m_game.Host.Frames(3);
            Assert.True(m_game.Host.Click(piece), HomeTestHelpers.Errors(m_game));
            m_game.Host.Frames(3);
        }

        /// <summary>Waits until the server has moved the hero onto the home's map; the stand-in says whose
        /// home it is for a home it keeps (the hero's), the test for a friend's.</summary>
        private void InHome(ulong owner)
        {
            // Entering counts as done once the player is back in the world on the home map. 15
            // seconds are allowed for the map change.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null && WorldState.activeScene.mapId == GameServer.Server.HomeMap, 15), HomeTestHelpers.Errors(m_game));
            // For a friend's home, the test has to tell the client who owns it. For the player's
            // own home, nothing is sent.
            if (owner != LPersistentData.lpRoleId) m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = owner });
        }

        /// <summary>Leaves my home by its return button.</summary>
        private void LeaveHome(Vector2 at)
        {
            // The room's return button must send `U2GS_LeaveCopyMap`; `Back` then waits for the
            // move off the home map.
            HomeTestHelpers.Sends(m_game, "U2GS_LeaveCopyMap", () => HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopRight/ReturnBtn"));
            Back(at);
        }

        /// <summary>The server takes the hero back to where it entered the home: the home's screens close and its furniture goes.</summary>
        private void Back(Vector2 at)
        {
            // Leaving counts as done when the map is no longer the home map and the hero is within
            // 1 unit of the spot read before entering.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null && WorldState.activeScene.mapId != GameServer.Server.HomeMap && (GameUtil.GetLocalPlayer().position2d - at).magnitude < 1, 15), HomeTestHelpers.Errors(m_game));
            // None of the home's screens may outlive the move back to the world map.
            foreach (string screen in new[] { "HomeInfoPanel", "HomesteadPanel", "FurnitureInteractionPanel", "MyRoomPanel", "OtherRoomPanel" })
                Assert.False(m_game.IsOpen(screen), screen + " stays open");
            // The planter from the layouts must be gone once the hero is back in the world.
            Assert.Null(m_game.Host.Find("[FurnitureManager]/[Furniture]/Furniture_24003"));
        }

        [Fact]
        public void PlantWaterFertilizeAndPick()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // Indexes 22 and 23 put three daisy seeds before the one rose seed, so the seed list
            // shows the daisy row first.
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 30 }; // three daisy seeds and a rose seed
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 22, m_itemID = 26001, m_itemUID = 9411, m_number = 3 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 23, m_itemID = 26002, m_itemUID = 9412, m_number = 1 });
            m_game.Server.Broadcast(bag);
            EnterMyHome();
            Touch(24003);
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, "SeedPanel/List").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            GameObject daisy = HomeTestHelpers.Rows(m_game, "SeedPanel/List")[0], rose = HomeTestHelpers.Rows(m_game, "SeedPanel/List")[1];
            Assert.Equal("3", daisy.transform.Find("LblCount").GetComponent<UILabel>().text);
            Assert.Equal("Rose Seed", rose.transform.Find("LblName").GetComponent<UILabel>().text);
            Assert.Equal("1", rose.transform.Find("LblCount").GetComponent<UILabel>().text);
            // The rose seed's row shows a cost of 20 gold and a Plant button.
            Assert.Equal("20gold", rose.transform.Find("LblCost").GetComponent<UILabel>().text);
            Assert.Equal("Plant", rose.transform.Find("Btn/Label").GetComponent<UILabel>().text);
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, rose.transform.Find("Btn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_HomePlantOperate_Request", mark), HomeTestHelpers.Errors(m_game));
            // Planting is operate type 1. It carries the seed's item id, 26002, but the planter's
            // layout uid, 503, not the seed's own uid.
            Assert.Contains("m_areaType=4 m_homeID=65543 m_itemID=26002 m_itemUid=503 m_operateType=1", m_game.ServerLog.Substring(mark));
            // The answers carry the request's own area and operate type.
            GS2U_HomePlantOperate_Ack planted = new GS2U_HomePlantOperate_Ack { m_operateType = 1 };
            planted.m_plant = new Plant { m_areaType = 4, m_homeID = 0x10007, m_itemUid = 503, m_id = 26002, m_health = 80, m_time = (uint)GameTime.GetCurTime };
            m_game.Server.Broadcast(planted);
            m_game.Host.Frames(5);
            Touch(24003);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("PlantOpMenuPanel/PlantInfo") == "Planted: Rose", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Planter", m_game.Label("PlantOpMenuPanel/FurnInfo"));
            // No watering prompt may show before the watering is answered.
            Assert.DoesNotContain("The plant is watered.", m_game.Host.DescribeScreens());
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/Btn1");
            Assert.True(m_game.WaitForClientMessage("U2GS_HomePlantOperate_Request", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_areaType=4 m_homeID=65543 m_itemID=0 m_itemUid=503 m_operateType=2", m_game.ServerLog.Substring(mark));
            // Only the ack of type 2 brings up the "watered" prompt, so that prompt proves the
            // answer was handled.
            planted.m_operateType = 2;
            m_game.Server.Broadcast(planted);
            Assert.True(HomeTestHelpers.Prompted(m_game, "The plant is watered."), HomeTestHelpers.Errors(m_game));
            Assert.DoesNotContain("The pests are gone.", m_game.Host.DescribeScreens());
            Touch(24003);
            HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/Btn2");
            Assert.Equal("Plant Food", m_game.Label("PlantOpMenuPanel/Fertilization/SpItem2/LblName"));
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/Fertilization/SpItem2");
            Assert.True(m_game.WaitForClientMessage("U2GS_HomePlantOperate_Request", mark), HomeTestHelpers.Errors(m_game));
            // Fertilizing is type 3 and names the chosen food, 26102, from the second slot.
            Assert.Contains("m_itemID=26102 m_itemUid=503 m_operateType=3", m_game.ServerLog.Substring(mark));
            planted.m_operateType = 3;
            planted.m_plant.m_health = 100;
            planted.m_plant.m_time -= 3600;
            m_game.Server.Broadcast(planted);
            m_game.Host.Frames(5);
            Touch(24003);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("PlantOpMenuPanel/LblStatus") == "100", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Ripe in 60 min", m_game.Label("PlantOpMenuPanel/StageInfo"));
            HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/SpBg");
            // An hour on the rose is ripe: its model changes and the ripe glow comes on.
            planted.m_plant.m_time -= 3600;
            GS2U_HomePlant_Sync ripe = new GS2U_HomePlant_Sync();
            ripe.m_listPlant.Add(planted.m_plant);
            m_game.Server.Broadcast(ripe);
            // The ripe glow is found by its effect name among all active effects. The same check
            // later proves the glow is gone.
            System.Func<bool> glow = () => System.Array.Exists(Object.FindObjectsOfType<VFXffect>(), v => v.name.Contains("vfx_26_124") && v.gameObject.activeInHierarchy);
            Assert.True(m_game.Host.RunUntil(glow, 8), HomeTestHelpers.Errors(m_game));
            Touch(24003);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("PlantOpMenuPanel/StageInfo") == "Rose is ripe.", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Planted: Rose", m_game.Label("PlantOpMenuPanel/PlantInfo")); // the plant's line, at every stage
            // Only errors logged after this point count in the spawn check below.
            int errors = m_game.GameErrors.Length;
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "PlantOpMenuPanel/Btn5");
            Assert.True(m_game.WaitForClientMessage("U2GS_HomePlantOperate_Request", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_itemUid=503 m_operateType=4", m_game.ServerLog.Substring(mark));
            planted.m_operateType = 4;
            // An id of 0 in the answer to the pick marks the planter as empty, which must switch
            // the glow off.
            planted.m_plant.m_id = 0; // picked: the planter is empty
            m_game.Server.Broadcast(planted);
            Assert.True(m_game.Host.RunUntil(() => !glow(), 3), HomeTestHelpers.Errors(m_game));
            m_game.Host.Frames(5);
            // Removing the glow must not log a "has not been spawned" error.
            Assert.DoesNotContain("has not been spawned", m_game.GameErrors.Substring(errors));
            LeaveHome(at);
        }

        [Fact]
        public void FeedThePetInMyPen()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 30 };
            // Three of food 26201 and one of 26202. The feed list shows them as two rows, with Pet
            // Kibble first.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 20, m_itemID = 26201, m_itemUID = 9401, m_number = 3 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 21, m_itemID = 26202, m_itemUID = 9402, m_number = 1 });
            m_game.Server.Broadcast(bag);
            EnterMyHome();
            GS2U_HomeFarming_Sync pets = new GS2U_HomeFarming_Sync { m_petList = new System.Collections.Generic.List<FarmingPet>() };
            // Pet 1's uid 504 is the pet pen's layout uid, so touching the pen shows that pet. Pet
            // 2 is on uid 505, which no piece in the layout has.
            pets.m_petList.Add(new FarmingPet { m_itemUid = 504, m_petID = 1, m_time = GameTime.GetCurTime });
            pets.m_petList.Add(new FarmingPet { m_itemUid = 505, m_petID = 2, m_time = GameTime.GetCurTime });
            m_game.Server.Broadcast(pets);
            m_game.Host.Frames(5);
            Touch(24004);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("BreedPanel/Pet") == "White Horse", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Feedings left: 4", m_game.Label("BreedPanel/Food"));
            HomeTestHelpers.Click(m_game, "BreedPanel/BtnFeed");
            System.Collections.Generic.List<GameObject> foods = null;
            Assert.True(m_game.Host.RunUntil(() => (foods = HomeTestHelpers.Rows(m_game, "BuyFoodPanel/List")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Pet Kibble", foods[0].transform.Find("LblName").GetComponent<UILabel>().text);
            Assert.Equal("3", foods[0].transform.Find("LblNum").GetComponent<UILabel>().text);
            Assert.Equal("Feed", foods[0].transform.Find("Btn/Label").GetComponent<UILabel>().text);
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, foods[0].transform.Find("Btn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_GetPetFood", mark), HomeTestHelpers.Errors(m_game));
            // The feed request names pet 1 and the food picked from the first row.
            Assert.Contains("m_petID=1 m_itemID=26201", m_game.ServerLog.Substring(mark));
            // The feed result is sent as a command line, in the same field=value form the server
            // log prints.
            m_game.Server.Command("GS2U_GetPetFoodResults_Sync m_itemUid=504 m_result=1 m_petID=1 m_addTime=30");
            Assert.True(HomeTestHelpers.Prompted(m_game, "Feedings left: 3"), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Feedings left: 3", m_game.Label("BreedPanel/Food"));
            Assert.Equal("White Horse", m_game.Label("BreedPanel/Pet"));
            HomeTestHelpers.Click(m_game, "BreedPanel/BtnClose");
            LeaveHome(at);
        }

        [Fact]
        public void LieOnABedAtHomeAndInviteSomeone()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            EnterMyHome();
            // Before any furniture is used, the interaction panel shows no closeness bar and none
            // of its three buttons.
            foreach (string idle in new[] { "Bar", "GeneralBtn", "EndBtn", "InviteBtn" }) // nothing used yet: no bar, no buttons
                Assert.False(m_game.Host.Find("FurnitureInteractionPanel/Anchor/" + idle).activeSelf, idle);
            int errors = m_game.GameErrors.Length;
            // Touching a bed model shows the Use button and the bed's selection marker.
            Touch(24001);
            // The touched bed shows the selection marker until it is left.
            System.Func<bool> marker = () => System.Array.Exists(Object.FindObjectsOfType<VFXffect>(), v => v.name.Contains("vfx_26_144") && v.gameObject.activeInHierarchy);
            Assert.True(marker(), HomeTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("FurnitureInteractionPanel/Anchor/GeneralBtn").activeInHierarchy, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Use", m_game.Label("FurnitureInteractionPanel/Anchor/GeneralBtn/Label"));
            HomeTestHelpers.Sends(m_game, "U2GS_UseFurnitrue", () => HomeTestHelpers.Click(m_game, "FurnitureInteractionPanel/Anchor/GeneralBtn"));
            // The server seats the player on seat 1 of bed 501. Only then does the panel switch to
            // Stop and Invite.
            m_game.Server.Broadcast(new GS2U_UseFurnitrueResult { m_isUp = true, m_roleID = LPersistentData.lpRoleId, m_itemUID = 501, m_seatID = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("FurnitureInteractionPanel/Anchor/EndBtn").activeInHierarchy, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Stop Invite", m_game.Label("FurnitureInteractionPanel/Anchor/EndBtn/Label") + " " + m_game.Label("FurnitureInteractionPanel/Anchor/InviteBtn/Label"));
            Vector2 here = GameUtil.GetLocalPlayer().position2d;
            // Mia and Leo are spawned one unit from the seated player. The wait after confirms
            // both entities exist before the invite list is opened.
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2101 m_roleID=2101 m_name=Mia m_career=101 m_race=1 m_sex=2 m_level=20 m_servername=Local m_x=" + (here.x + 1) + " m_y=" + here.y);
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2102 m_roleID=2102 m_name=Leo m_career=101 m_race=1 m_sex=1 m_level=20 m_servername=Local m_x=" + here.x + " m_y=" + (here.y + 1));
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.WorldState.activeScene.entities.FindByID(2101) != null && PelnoTra.WorldState.activeScene.entities.FindByID(2102) != null, 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "FurnitureInteractionPanel/Anchor/InviteBtn");
            System.Func<string, GameObject> row = name => HomeTestHelpers.Rows(m_game, "NewTeamRecommendPanel/panel/grid").Find(r => r.transform.Find("Name").GetComponent<UILabel>().text == name);
            Assert.True(m_game.Host.RunUntil(() => row("Mia") != null && row("Leo") != null, 3), HomeTestHelpers.Errors(m_game));
            GameObject mia = row("Mia");
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, mia.transform.Find("invitationBtn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_Invitefriendstobed", mark), HomeTestHelpers.Errors(m_game));
            // The invitation names Mia (2101), the home in decimal (65543), area type 1 and bed
            // 501, the bed the player lies on.
            Assert.Contains("m_roleID=2101 m_homeID=65543 m_areaType=1 m_itemUID=501", m_game.ServerLog.Substring(mark));
            // Mia lies down beside me: the closeness bar counts from the day's sleep, 2 a minute up to 120.
            GS2U_SendPlayerDailyCountList slept = new GS2U_SendPlayerDailyCountList();
            // The home sleep counter for the day is 50. With Mia beside the player the bar reads
            // 100 of 120.
            slept.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailyType_HomeSleep_AllTime, m_dailyValue = 50 });
            slept.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailyType_SpiritValue, m_dailyValue = 1 });
            m_game.Server.Broadcast(slept);
            // `m_isdoubleSleep` on Mia's seat 2 is what brings up the closeness bar.
            m_game.Server.Broadcast(new GS2U_UseFurnitrueResult { m_isUp = true, m_roleID = 2101, m_itemUID = 501, m_seatID = 2, m_isdoubleSleep = true });
            const string bar = "FurnitureInteractionPanel/Anchor/Bar";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(bar).activeInHierarchy, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Closeness 100/120", m_game.Label(bar + "/Label"));
            // 5.2 seconds of game time raise the bar from 100 to 110. Within 6 more seconds it
            // reaches its cap and shows the full-today text.
            m_game.Host.Seconds(5.2f);
            Assert.Equal("Closeness 110/120", m_game.Label(bar + "/Label"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(bar + "/Label") == "Closeness from sleeping is full today.", 6), m_game.Label(bar + "/Label"));
            // When Mia gets up, the bar hides, while the player still lies on the bed.
            m_game.Server.Broadcast(new GS2U_UseFurnitrueResult { m_isUp = false, m_roleID = 2101, m_itemUID = 501, m_seatID = 2 });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(bar).activeInHierarchy, 3), HomeTestHelpers.Errors(m_game)); // she got up: no bar
            GS2U_BroadcastDisapear gone = new GS2U_BroadcastDisapear();
            gone.m_code.Add(2101);
            gone.m_code.Add(2102);
            m_game.Server.Broadcast(gone);
            // The marker must stay while the player is still on the bed, even after the other two
            // players have disappeared.
            Assert.True(marker(), "the bed's selection marker went before the bed was left");
            HomeTestHelpers.Sends(m_game, "U2GS_UseFurnitrue", () => HomeTestHelpers.Click(m_game, "FurnitureInteractionPanel/Anchor/EndBtn"));
            m_game.Server.Broadcast(new GS2U_UseFurnitrueResult { m_isUp = false, m_roleID = LPersistentData.lpRoleId, m_itemUID = 501, m_seatID = 1 });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("FurnitureInteractionPanel/Anchor/EndBtn").activeInHierarchy, 3), HomeTestHelpers.Errors(m_game));
            // The marker goes when the player leaves the bed. The spawn-error check after it
            // proves it was removed only once.
            Assert.True(m_game.Host.RunUntil(() => !marker(), 3), HomeTestHelpers.Errors(m_game)); // left: the marker goes, despawned once
            m_game.Host.Frames(5);
            Assert.DoesNotContain("has not been spawned", m_game.GameErrors.Substring(errors));
            LeaveHome(at);
        }

        /// <summary>A saved piece whose item has no furniture config is passed over and the rest of the
        /// layout stands; a brick wall saved, going back to the plain wall asks the server to save it.</summary>
        [Fact]
        public void LoadALayoutWithAnUnknownPieceAndSaveThePlainWallBack()
        {
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 11, m_maxNum = 30, m_openNum = 30 };
            // One brick wall, item 24101, is in the furniture bag, so the builder can apply it.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 24101, m_itemUID = 9311, m_number = 1 });
            m_game.Server.Broadcast(bag);
            OpenHome(0x10007);
            // Item 24999 has no furniture config. The layout must still load, and the wait below
            // proves that the bed after it is built.
            m_game.Server.FindRole(LPersistentData.lpRoleId).Furniture = new List<HomeLayoutInfo> {
                new HomeLayoutInfo { m_uid = 509, m_roleID = LPersistentData.lpRoleId, m_itemID = 24999, m_gridID = 3, m_type = 1 },
                new HomeLayoutInfo { m_uid = 501, m_roleID = LPersistentData.lpRoleId, m_itemID = 24001, m_gridID = 1, m_type = 1 } };
            HomeTestHelpers.Sends(m_game, "U2GS_EnterHome", () => HomeTestHelpers.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            InHome(LPersistentData.lpRoleId);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("[FurnitureManager]/[Furniture]/Furniture_24001") != null, 3), HomeTestHelpers.Errors(m_game));
            // The first pass saves the brick wall. The second goes back to the plain wall, item 1,
            // which the save request sends as wall id 0.
            foreach (int wall in new[] { 24101, 1 })
            {
                HomeTestHelpers.Click(m_game, "MyRoomPanel/Anchor/TopRight/DecorationBtn");
                HomeTestHelpers.Sends(m_game, "U2GS_ChangedecorateModel", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BuildRoomPanel"), 3), HomeTestHelpers.Errors(m_game));
                // Walls are in class tab 2; their cells are named by item id.
                HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/ClassPanel/2");
                HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/FurnPanel/" + wall);
                // Leaving the builder brings up the save question, and SureBtn under `Center/2`
                // saves.
                HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/TopRight/ReturnBtn");
                int mark = m_game.Mark();
                HomeTestHelpers.Click(m_game, "BuildRoomPanel/Anchor/Center/2/LevelLine/SureBtn");
                Assert.True(m_game.WaitForClientMessage("U2GS_SaveFurniTrueScheme", mark, 5f), "no save asked for wall " + wall + "; " + HomeTestHelpers.Errors(m_game));
                // 24101 is sent as it is, and the plain wall as 0. The same values are echoed in
                // the result below, cast to the `ushort` field.
                Assert.Contains("m_change_wallID=" + (wall == 1 ? 0 : wall), m_game.ServerLog.Substring(mark));
                m_game.Server.Broadcast(new GS2U_SaveFurniTrueResult_Sync { m_isSucc = true, m_change_wallID = (ushort)(wall == 1 ? 0 : wall) });
                // Each pass must end with the builder closed and the HUD back before the next
                // decoration starts.
                Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("BuildRoomPanel") && m_game.IsOpen("HUDPanel"), 3), HomeTestHelpers.Errors(m_game));
            }
            LeaveHome(at);
        }
    }
}
