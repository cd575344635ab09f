/*
 * Drives the game client end to end through its mount, pet and pet territory screens. Each test
 * plays the server's part: it sends typed messages with Broadcast or text commands with Command,
 * clicks widgets by their hierarchy paths, and then polls labels and active flags until the screen
 * shows the reply. All tests are in the "game" xUnit collection, so they share one GameFixture and
 * run one at a time, and pet status, bag items and open screens carry over from one test to the
 * next. The private helpers build the common openings: pets and the pet screen, bag items and the
 * detail screen, the territory screen, and gold with today's search count. Outgoing traffic is
 * checked in the fixture's server log, usually only the part after a Mark taken just before the
 * click.
 */
using MountAndPet;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mount and pet jobs.</summary>
    [Collection("game")]
    public class PetTests
    {
        /// <summary>
        /// Prefix of the territory screen's widget paths; a test appends the rest, such as
        /// "main/petCount/value", to reach one widget.
        /// </summary>
        private const string Territory = "PetTerritoryPanel/PanelOffset/PetTerritoryPanel/Anchor/Offset/";
        /// <summary>
        /// Prefix of the info page inside the pet screen, which holds the selected pet's name and
        /// buttons and the pet list rows.
        /// </summary>
        private const string Info = "RidePetPanel/PanelOffset/RidePetPanel/Pages/RidePet/InfoPanel/";
        /// <summary>
        /// Shared by every test in the collection, so whatever a test leaves on the client is where
        /// the next test starts.
        /// </summary>
        private readonly GameFixture m_game;

        public PetTests(GameFixture game)
        {
            m_game = game;
            // xUnit builds a new instance for each test, so this runs before every test and each
            // one begins inside the world.
            m_game.EnterWorld();
        }

        /// <summary>The server's pet list (two pets, the first out to battle), then the pet head on MainPanel.</summary>
        private void OpenPets(bool both = true, PetBaseInfo horse = null)
        {
            // The text-command form used elsewhere names a message and sets its fields as
            // name=value pairs; here the message is built as an object because it holds a list.
            var pets = new GS2U_PetInfoList();
            // Unless the caller passes its own horse, pet 1 arrives in BattleIn state; callers
            // that pass one set its stars, skills or properties, and must set BattleIn themselves.
            pets.m_petInfoList.Add(horse ?? new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_status = (byte)TState.BattleIn });
            // With both false only pet 1 is sent, so a test can start with no second pet.
            if (both) pets.m_petInfoList.Add(new PetBaseInfo { m_petID = 2, m_petName = "Blaze", m_petLevel = 5 });
            m_game.Server.Broadcast(pets);
            // Half a second gives the client time to take in the list before the pet head is
            // clicked.
            m_game.Host.Seconds(0.5f);
            // Records how much error text exists now, so the check after opening only sees errors
            // raised while this screen opened, not those from earlier tests.
            int errors = m_game.GameErrors.Length;
            CharacterTestHelpers.Click(m_game, "MainPanel/TopLeft/PetHeadOffset/Head");
            // Waits up to 5 for the pet screen to open and prints the collected errors if it never
            // does.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RidePetPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // A few frames let the screen's pages finish setting up before the exception check.
            m_game.Host.Frames(5);
            Assert.DoesNotContain("[Exception]", m_game.GameErrors.Substring(errors)); // the screen shows its pet before its tabs start
        }

        [Fact]
        public void SummonAndRestAPet()
        {
            OpenPets();
            Assert.Equal("Snowy", m_game.Label(Info + "Info/PetName"));
            Assert.Equal("Pets", m_game.Label("RidePetPanel/PublicUI/TogglesOffset/Toggles/RidePet/Name"));
            Assert.Equal("Rest", m_game.Label(Info + "Info/BtnRest/Label"));
            // A pet sent without m_petStar still lights one star, so both rows give 1 and the
            // string reads "1 1".
            Assert.Equal("1 1", Lit(Info + "List/0/Star") + " " + Lit(Info + "List/1/Star")); // each pet's row shows its star
            Assert.False(m_game.Host.Find(Info + "List/SpSelect/Star").activeInHierarchy || m_game.Host.Find(Info + "List/back/Star").activeInHierarchy); // the selection mark has no star row of its own
            // Rest on the battle pet sends U2GS_HideMountPet; the buttons only swap after the
            // server's status update on the next line.
            CharacterTestHelpers.Sends(m_game, "U2GS_HideMountPet", () => CharacterTestHelpers.Click(m_game, Info + "Info/BtnRest"));
            // BattleOut from the server makes the Fight button appear in place of Rest, which the
            // next line waits for.
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=1 m_status=" + (int)TState.BattleOut);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Info + "Info/BtnFight").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Fight on a resting pet sends U2GS_ShowMountPet.
            CharacterTestHelpers.Sends(m_game, "U2GS_ShowMountPet", () => CharacterTestHelpers.Click(m_game, Info + "Info/BtnFight"));
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=1 m_status=" + (int)TState.BattleIn);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Info + "Info/BtnRest").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, Info + "List/1"); // another pet to battle in its place
            // With pet 2 selected while pet 1 is in battle, Fight sends PetSwitch instead of
            // U2GS_ShowMountPet.
            CharacterTestHelpers.Sends(m_game, "PetSwitch", () => CharacterTestHelpers.Click(m_game, Info + "Info/BtnFight"));
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=1 m_status=" + (int)TState.Rest);
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=2 m_status=" + (int)TState.BattleIn);
            // Both must hold at once: the main screen's pet head names the new battle pet, and the
            // info page shows Rest for the selected pet.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MainPanel/TopLeft/PetHeadOffset/Name") == "Blaze" && m_game.Host.Find(Info + "Info/BtnRest").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=2 m_status=" + (int)TState.Rest); // the first pet back in battle for the other tests
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=1 m_status=" + (int)TState.BattleIn);
            // Lets the client apply the two status updates before the next test starts.
            m_game.Host.Seconds(0.3f);
        }

        [Fact]
        public void HatchAPetFromFragments()
        {
            // A bag of 30 slots with 25 open, holding two stacks; the stack with uid 9101 is the
            // one the server later deletes as spent fragments.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 20002, m_itemUID = 9101, m_number = 50 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10001, m_itemUID = 9102, m_number = 1 });
            m_game.Server.Broadcast(bag);
            m_game.Server.Command("GS2U_DeletePet m_petID=2"); // the fox is not owned yet
            // Only pet 1 is sent, so the second pet stays unowned.
            OpenPets(false);
            CharacterTestHelpers.Click(m_game, Info + "List/0"); // the pet whose fragments are in the bag comes first
            Assert.Equal("Fire Fox", m_game.Label(Info + "Info/PetName"));
            Assert.Equal("Hatch", m_game.Label(Info + "Info/BtnBuy/Label"));
            // Hatching sends U2GS_RawPet, the same message the rebirth button sends in
            // RebirthAPet.
            CharacterTestHelpers.Sends(m_game, "U2GS_RawPet", () => CharacterTestHelpers.Click(m_game, Info + "Info/BtnBuy"));
            // The server removes the spent stack by its uid, 9101.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9101"); // the fragments are spent
            // The hatched pet arrives as one GS2U_PetBaseInfo with ID 2, the ID deleted at the
            // start.
            m_game.Server.Broadcast(new GS2U_PetBaseInfo { m_info = new PetBaseInfo { m_petID = 2, m_petName = "Fire Fox", m_petLevel = 1 } });
            // The Fight button appears once the pet is owned, which also shows the page took in
            // the new pet.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Info + "Info/BtnFight").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.False(m_game.Host.Find(Info + "Info/BtnBuy").activeSelf); // the fox is owned now
            Assert.Equal("Fire Fox", m_game.Label(Info + "Info/PetName"));
        }

        [Fact]
        public void SetAssistPets()
        {
            // Pet 1 is passed with m_petStar 2, which lights 3 stars.
            OpenPets(true, new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_petStar = 2, m_status = (byte)TState.BattleIn }); // a three-star horse
            // The title and both tab names are joined with spaces into one string so a single
            // assert checks all three.
            Assert.Equal("Pets Pets Assist", m_game.Label("RidePetPanel/PublicUI/TopLeft/PageName") + " " // the page's title and its tabs
                + m_game.Label("RidePetPanel/PublicUI/TogglesOffset/Toggles/RidePet/Name") + " " + m_game.Label("RidePetPanel/PublicUI/TogglesOffset/Toggles/Assist/Name"));
            // Switches to the Assist tab.
            CharacterTestHelpers.Click(m_game, "RidePetPanel/PublicUI/TogglesOffset/Toggles/Assist");
            // The assist page is a cloned prefab, hence "(Clone)" in the path. Its widgets only
            // exist after the tab is opened, so the next line waits until the button can be found
            // instead of reading it at once.
            const string Slots = "RidePetPanel/PanelOffset/RidePetPanel/Pages/Assist/RidePetAssistPanel(Clone)/Offset/Assist/AssistPetList/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Slots + "OneKeyButton") != null, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.True("3" == m_game.Label(Slots + "AssistPet/Assist_0/lv"), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game)); // the battle pet
            Assert.Equal("Fill all", m_game.Label(Slots + "OneKeyButton/Label"));
            // The fill button sends U2GS_PetAssistBattle; the slots change only when the server
            // answers.
            CharacterTestHelpers.Sends(m_game, "U2GS_PetAssistBattle", () => CharacterTestHelpers.Click(m_game, Slots + "OneKeyButton"));
            // The server puts pet 2 into slot 1; the label turning to 5, the level OpenPets gave
            // that pet, shows the slot took it.
            m_game.Server.Command("GS2U_PetAssistUpdateSlot m_slot=1 m_petID=2");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Slots + "AssistPet/Assist_1/lv") == "5", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Lit stars are one more than m_petStar: the horse with 2 lights 3, the fox sent
            // without stars lights 1, and empty slot 2 lights 0.
            Assert.Equal("3 1 0", Lit(Slots + "AssistPet/Assist_0/Star") + " " + Lit(Slots + "AssistPet/Assist_1/Star") + " " + Lit(Slots + "AssistPet/Assist_2/Star")); // an empty slot shows none
        }

        [Fact]
        public void AnAssistPetIsNotMarkedAsTheBattlePet()
        {
            OpenPets();
            CharacterTestHelpers.Click(m_game, "RidePetPanel/PublicUI/TogglesOffset/Toggles/Assist");
            const string Slots = "RidePetPanel/PanelOffset/RidePetPanel/Pages/Assist/RidePetAssistPanel(Clone)/Offset/Assist/AssistPetList/AssistPet/";
            // Slot 0 holds the battle pet from the start; level 3 is the horse's level.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Slots + "Assist_0/lv") == "3", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            m_game.Server.Command("GS2U_PetAssistUpdateSlot m_slot=1 m_petID=2"); // the resting fox helps
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Slots + "Assist_1/lv") == "5", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Only the slot of the pet in battle shows the Battle mark; the helping pet in slot 1
            // must not.
            Assert.True(m_game.Host.Find(Slots + "Assist_0/Battle").activeSelf); // the horse in battle
            Assert.False(m_game.Host.Find(Slots + "Assist_1/Battle").activeSelf);
        }

        /// <summary>System, Pet territory, then the server's territory answer that opens the screen (the first territory exploited).</summary>
        private void OpenTerritory()
        {
            var on = new Any_UpdateBitVariant(); // the server switches the pet territory on
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673616, m_bitValue = true });
            m_game.Server.Broadcast(on);
            // Clicks System up to three times, waiting up to 2 after each, and stops as soon as
            // the main menu is open. The loop asserts nothing, so a menu that never opens only
            // shows up at the menu click below.
            for (int i = 0; i < 3 && !m_game.IsOpen("MainMenuPanel"); i++)
            {
                m_game.Host.Click("MainPanel/BottomLeft/System");
                m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 2);
            }
            // The territory entry in the main menu asks the server for territory info before
            // anything opens.
            CharacterTestHelpers.Sends(m_game, "U2GS_QueryTerritoryInfo_Request", () => CharacterTestHelpers.Click(m_game, "MainMenuPanel/Anchor/Grid/PetTerritoryExploit"));
            // m_isOpenPanel is set so this answer both fills the screen and opens it.
            var info = new GS2U_QueryTerritoryInfo_Ack { m_isOpenPanel = true };
            // Territory 1 ends 600 past the current game time, far longer than any wait in these
            // tests, so it stays busy the whole time.
            info.m_listTerritory.Add(new TerritoryInfo { m_territoryID = 1, m_rewardCount1 = 7, m_rewardCount2 = 2, m_timeEnd = (uint)GameTime.GetCurTime + 600 });
            // Pet 1 works territory 1 with a force of 100, so it is not at home.
            info.m_listPet.Add(new PetTerritoryInfo { m_territoryID = 1, m_petID = 1, m_petForce = 100 });
            info.m_listPet.Add(new PetTerritoryInfo { m_territoryID = 0, m_petID = 2, m_petForce = 80 }); // the fox is at home
            m_game.Server.Broadcast(info);
            // Waits up to 5 for the territory screen to open, then a few frames for its widgets to
            // fill.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PetTerritoryPanel"), 5), CharacterTestHelpers.Errors(m_game));
            m_game.Host.Frames(5);
        }

        [Fact]
        public void OpenAndExploitThePetTerritory()
        {
            var pets = new GS2U_PetInfoList(); // a three-star horse and a one-star fox
            pets.m_petInfoList.Add(new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_petStar = 2, m_status = (byte)TState.BattleIn });
            pets.m_petInfoList.Add(new PetBaseInfo { m_petID = 2, m_petName = "Blaze", m_petLevel = 5 });
            // The pet list with stars goes out before the screen opens; the star checks further
            // down depend on it.
            m_game.Server.Broadcast(pets);
            OpenTerritory();
            const string Cards = Territory + "main/territoryPanel/";
            Assert.Equal("Pet territory", m_game.Label("PetTerritoryPanel/PublicUI/TopLeft/PageName"));
            Assert.Equal("Territory 1", m_game.Label(Cards + "0/txt"));
            // The card's counts come straight from territory 1's m_rewardCount1 and
            // m_rewardCount2: 7 and 2.
            Assert.Equal("7", m_game.Label(Cards + "0/items/grid/0/Num"));
            Assert.Equal("2", m_game.Label(Cards + "0/items/grid/1/Num"));
            Assert.Equal("1/2", m_game.Label(Territory + "main/petCount/value")); // one pet at home
            Assert.Equal("Records Plunder", m_game.Label(Territory + "main/btns/recordBtn/Label") + " " + m_game.Label(Territory + "main/btns/robBtn/Label"));
            // The right-arrow button, named rigthBtn, moves the card row on; card 1 is then
            // territory 2, which the server did not list, so it still offers Exploit.
            CharacterTestHelpers.Click(m_game, Territory + "main/btns/rigthBtn");
            Assert.Equal("Territory 2", m_game.Label(Cards + "1/txt"));
            Assert.Equal("Exploit", m_game.Label(Cards + "1/exploitBtn/Label"));
            // Exploit opens the select view, where pets are chosen before the request is sent.
            CharacterTestHelpers.Click(m_game, Cards + "1/exploitBtn");
            Assert.Equal("Pets Exploit", m_game.Label(Territory + "exploitSelect/BtnEdit/Label") + " " + m_game.Label(Territory + "exploitSelect/BtnExploit/Label"));
            CharacterTestHelpers.Click(m_game, Territory + "exploitSelect/BtnEdit"); // choose the pets to send
            const string Edit = Territory + "editePet/";
            // Reads 1/2 because only the fox, on territory 0, is free; the horse on territory 1 is
            // not offered.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Edit + "petCount/value") == "1/2", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Add all Save", m_game.Label(Edit + "oneKeyBtn/Label") + " " + m_game.Label(Edit + "saveBtn/Label"));
            // The two rows are the horse, with m_petStar 2 and so 3 stars lit, and the fox, with 1
            // lit.
            Assert.Equal("3 1", Lit(Edit + "info/panel/grid/0/stars") + " " + Lit(Edit + "info/panel/grid/1/stars"));
            Assert.False(m_game.Host.Find(Edit + "pets/1/stars").activeSelf || m_game.Host.Find(Edit + "pets/3/stars").activeSelf); // empty slots show no stars
            CharacterTestHelpers.Click(m_game, Edit + "oneKeyBtn");
            // 80 is the fox's m_petForce alone; the busy horse's 100 is not added.
            Assert.Equal("80", m_game.Label(Edit + "fight/value")); // the fox, the one at home
            Assert.True(m_game.Host.Find(Edit + "pets/1/stars").activeSelf && !m_game.Host.Find(Edit + "pets/2/stars").activeSelf); // the fox's slot shows its star, the next slot still none
            // The fox's slot lights exactly one star, the same count as its list row.
            Assert.Equal(1, Lit(Edit + "pets/1/stars"));
            CharacterTestHelpers.Click(m_game, Edit + "saveBtn");
            // After saving, no pet is left at home: 0 of 2.
            Assert.Equal("0/2", m_game.Label(Territory + "exploitSelect/petCount/value"));
            // Marks the log so the territory ID check below reads only the exploit request.
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_TerritoryExploit_Request", () => CharacterTestHelpers.Click(m_game, Territory + "exploitSelect/BtnExploit"));
            // The request names the territory on the card that was clicked, 2.
            Assert.Contains("m_territoryID=2", m_game.ServerLog.Substring(mark));
            // The answer starts territory 2's exploit with an end only 3 past now, so it comes due
            // during the 6 wait below. Both pets are now listed on a territory.
            var ack = new GS2U_TerritoryExploit_Ack { m_info = new TerritoryInfo { m_territoryID = 2, m_rewardCount1 = 3, m_rewardCount2 = 1, m_timeEnd = (uint)GameTime.GetCurTime + 3 } };
            ack.m_listInfo.Add(new PetTerritoryInfo { m_territoryID = 1, m_petID = 1, m_petForce = 100 });
            ack.m_listInfo.Add(new PetTerritoryInfo { m_territoryID = 2, m_petID = 2, m_petForce = 80 });
            m_game.Server.Broadcast(ack);
            // Card 1 now shows territory 2's counts, 3 and 1, taken from the answer.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Cards + "1/items/grid/0/Num") == "3", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("1", m_game.Label(Cards + "1/items/grid/1/Num"));
            // Both pets are out, so the main count drops to 0/2.
            Assert.Equal("0/2", m_game.Label(Territory + "main/petCount/value"));
            // A card whose territory is being exploited hides its Exploit button.
            Assert.False(m_game.Host.Find(Cards + "1/exploitBtn").activeSelf);
            const string Land = "MainPanel/Bottom/BottomNode/ShowGrid/PetLand";
            // The main screen's territory indicator is off while the exploit is still running.
            Assert.False(m_game.Host.Find(Land).activeSelf);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Land).activeSelf, 6), CharacterTestHelpers.Errors(m_game)); // the exploit's time over: the main screen tells
            uint now = (uint)GameTime.GetCurTime;
            var end = new GS2U_QueryTerritoryInfo_Ack(); // asked again, the server tells the exploit is over
            // m_timeEnd equal to now marks territory 2 as finished; its counts 3 and 1 are what
            // the result panel shows as x3 and x1.
            end.m_listTerritory.Add(new TerritoryInfo { m_territoryID = 2, m_cfgReward = 1, m_rewardCount1 = 3, m_rewardCount2 = 1, m_timeEnd = now, m_timeFresh = now });
            // Pets listed without a territory ID are back home.
            end.m_listPet.Add(new PetTerritoryInfo { m_petID = 1, m_petForce = 100 });
            end.m_listPet.Add(new PetTerritoryInfo { m_petID = 2, m_petForce = 80 });
            m_game.Server.Broadcast(end);
            // The result panel's text names the finished territory, 2.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Territory + "resultPanel/desc") == "Territory 2 is exploited; your pets bring back:", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("x3 x1", m_game.Label(Territory + "resultPanel/grid/0/Num") + " " + m_game.Label(Territory + "resultPanel/grid/1/Num"));
            // Closing the result frees the card again.
            CharacterTestHelpers.Click(m_game, Territory + "resultPanel/btn");
            Assert.True(m_game.Host.Find(Cards + "1/exploitBtn").activeSelf); // free to exploit again
        }

        [Fact]
        public void TerritoryVigorAndRecord()
        {
            OpenTerritory(); // the screen asks for the player's vigor as it opens
            // The message carries only the 3; the 10 in "3/10" comes from the client.
            m_game.Server.Command("GS2U_TerritoryVigor_Ack m_vigor=3");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Territory + "main/energyCount/value") == "3/10", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.False(m_game.Host.Find(Territory + "main/Desc").activeSelf); // the vigor's help, on a tap of its bar
            // Tapping the vigor bar's background opens its help.
            CharacterTestHelpers.Click(m_game, Territory + "main/energyCount/bg");
            // The ternary turns a hidden help into the text "(hidden)", so the failure shows the
            // panel was not visible instead of reading a hidden title.
            Assert.Equal("Vigor", m_game.Host.Find(Territory + "main/Desc").activeInHierarchy ? m_game.Label(Territory + "main/Desc/Title") : "(hidden)");
            // Tapping the help again hides it.
            CharacterTestHelpers.Click(m_game, Territory + "main/Desc");
            Assert.False(m_game.Host.Find(Territory + "main/Desc").activeSelf);
            // Marks the log so the flag check reads only the history request made by this click.
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_QueryTerritoryHistory_Request", () => CharacterTestHelpers.Click(m_game, Territory + "main/btns/recordBtn"));
            Assert.Contains("m_attackOrDefense=False", m_game.ServerLog.Substring(mark)); // the player's own plunders first
            uint now = (uint)GameTime.GetCurTime;
            var history = new GS2U_QueryTerritoryHistory_Ack();
            // A won plunder with rewards 6 and 2, and a lost one with no counts.
            history.m_listHistory.Add(new TerritoryHistoryInfo { m_name = "Raider", m_isWin = true, m_cfgReward = 1, m_rewardCount1 = 6, m_rewardCount2 = 2, m_time = now });
            history.m_listHistory.Add(new TerritoryHistoryInfo { m_name = "Guard", m_isWin = false, m_cfgReward = 1, m_time = now });
            m_game.Server.Broadcast(history);
            const string Rows = "PetTerritoryRecordPanel/Anchor/Grid/";
            // Waits on the second row, so both rows are known to be filled before they are read.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "1/Name") == "Guard", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Raider", m_game.Label(Rows + "0/Name"));
            // The won row shows Win and the lost row shows Lose.
            Assert.True(m_game.Host.Find(Rows + "0/Win").activeSelf && m_game.Host.Find(Rows + "1/Lose").activeSelf);
            Assert.Equal("x6 x2", m_game.Label(Rows + "0/Items/0/Num") + " " + m_game.Label(Rows + "0/Items/1/Num"));
            // With rows present, the empty note stays hidden.
            Assert.False(m_game.Host.Find("PetTerritoryRecordPanel/Anchor/Empty").activeSelf);
            mark = m_game.Mark();
            // The Defense tab asks again, this time with the flag set to True.
            CharacterTestHelpers.Sends(m_game, "U2GS_QueryTerritoryHistory_Request", () => CharacterTestHelpers.Click(m_game, "PetTerritoryRecordPanel/Anchor/Tabs/Defense"));
            Assert.Contains("m_attackOrDefense=True", m_game.ServerLog.Substring(mark)); // the plunders of the player's territories
            // The answer carries m_attackOrDefense true, matching the tab that asked.
            var defences = new GS2U_QueryTerritoryHistory_Ack { m_attackOrDefense = true };
            defences.m_listHistory.Add(new TerritoryHistoryInfo { m_name = "Thief", m_isWin = true, m_cfgReward = 1, m_time = now });
            defences.m_listHistory.Add(new TerritoryHistoryInfo { m_name = "Robber", m_isWin = true, m_cfgReward = 1, m_time = now });
            m_game.Server.Broadcast(defences);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "1/Name") == "Robber", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // The Defense tab is still selected once its answer has been shown.
            Assert.True(m_game.Host.Find("PetTerritoryRecordPanel/Anchor/Tabs/Defense").GetComponent<UIToggle>().value);
            // Going back to Attack sends a new request; the answer on the next line is empty.
            CharacterTestHelpers.Sends(m_game, "U2GS_QueryTerritoryHistory_Request", () => CharacterTestHelpers.Click(m_game, "PetTerritoryRecordPanel/Anchor/Tabs/Attack"));
            m_game.Server.Broadcast(new GS2U_QueryTerritoryHistory_Ack()); // no raids: the record is empty
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("PetTerritoryRecordPanel/Anchor/Empty").activeSelf, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Rows left from the earlier answers are hidden, not just emptied.
            Assert.False(m_game.Host.Find(Rows + "0").activeSelf || m_game.Host.Find(Rows + "1").activeSelf);
            Assert.True(m_game.Host.Find("PetTerritoryRecordPanel/Anchor/Tabs/Attack").GetComponent<UIToggle>().value);
            // Closes the record so no panel stays open for the next test.
            CharacterTestHelpers.Click(m_game, "PetTerritoryRecordPanel/Anchor/BtnClose");
        }

        /// <summary>The server's money (gold) and today's territory searches.</summary>
        private void Money(int gold, int searches)
        {
            // The update is addressed to the local player's code, so it sets that player's gold.
            var money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = gold });
            m_game.Server.Broadcast(money);
            var counts = new GS2U_SendPlayerDailyCountList();
            // searches is how many territory searches were made today; 0 and 1 give the two prices
            // the tests check, 100 and 200 gold.
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.PetTerritoryRobCount, m_dailyValue = searches });
            m_game.Server.Broadcast(counts);
            // Lets the client take in both updates before any price is shown.
            m_game.Host.Seconds(0.3f);
        }

        /// <summary>Runs until the open screens show this text (a label or a tip).</summary>
        private void Shows(string text)
        {
            // Checks every open screen's text, so a tip or message box counts as well as a label;
            // on failure it prints all screens with the errors.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
        }

        [Fact]
        public void SearchAndPlunderATerritory()
        {
            OpenTerritory();
            Money(500, 0); // the first search of the day costs 100 gold
            // The plunder button first asks to confirm the search price.
            CharacterTestHelpers.Click(m_game, Territory + "main/btns/robBtn");
            Shows("Search for a territory to plunder for 100gold?");
            // Confirming the box sends the search request.
            CharacterTestHelpers.Sends(m_game, "U2GS_FindTerritory_Request", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            const string Found = Territory + "searchPanel/found/";
            // Before any answer the searching view is up.
            Assert.True(m_game.Host.Find(Territory + "searchPanel/searchingPanel").activeInHierarchy);
            // The found territory belongs to role 2002 and is territory 3, with rewards 6 and 2.
            m_game.Server.Broadcast(new GS2U_FindTerritory_Ack { m_roleID = 2002, m_name = "Raider", m_info = new TerritoryInfo { m_territoryID = 3, m_cfgReward = 1, m_rewardCount1 = 6, m_rewardCount2 = 2 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Found + "name") == "Raider", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.Equal("Territory 3", m_game.Label(Found + "territory"));
            Assert.Equal("x6 x2", m_game.Label(Found + "items/grid/0/Num") + " " + m_game.Label(Found + "items/grid/1/Num"));
            // Plunder on the found view opens the plunder view for the same player.
            CharacterTestHelpers.Click(m_game, Found + "BtnRob");
            Assert.Equal("Raider", m_game.Label(Territory + "robPanel/name"));
            CharacterTestHelpers.Click(m_game, Territory + "robPanel/BtnEdit"); // a plunder may take the pet that is exploiting too
            const string Edit = Territory + "editePet/";
            // 2/2: both pets are offered for a plunder, including the horse exploiting territory
            // 1, unlike the exploit's 1/2.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Edit + "petCount/value") == "2/2", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, Edit + "oneKeyBtn");
            // 180 is the horse's 100 plus the fox's 80.
            Assert.Equal("180", m_game.Label(Edit + "fight/value")); // both pets
            CharacterTestHelpers.Click(m_game, Edit + "saveBtn");
            // After saving, both pets are chosen, so none are left to pick: 0/2.
            Assert.Equal("0/2", m_game.Label(Territory + "robPanel/petCount/value"));
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_TerritoryPlunder_Request", () => CharacterTestHelpers.Click(m_game, Territory + "robPanel/BtnPlunder"));
            // The request names the found player's role, 2002, and territory, 3.
            Assert.Contains("m_roleID=2002 m_territoryID=3", m_game.ServerLog.Substring(mark));
            // The server takes the player to the battle; its ticks show the fight, then its result.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // The coordinates are cut to whole numbers for the command text.
            string spot = " m_x=" + (int)at.x + " m_y=" + (int)at.y + " m_lineID=1"; // the battle is a plane: the player keeps its spot
            m_game.Server.Command("Any_ChangeMap m_mapId=2601" + spot);
            // Waits up to 15 for the map change: the client must be in the world, on the new map,
            // with a local player found again.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 2601 && GameUtil.GetLocalPlayer() != null, 15), CharacterTestHelpers.Errors(m_game));
            m_game.Server.Command("GS2U_TerritoryBattle_Tick_Sync m_state=3 m_time=60");
            // The tick's m_time of 60 shows as 00:01:00 on the battle countdown.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("PetTerritoryBattlePanel/leave/fightCountDown") == "00:01:00", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Leaving asks for confirmation before anything is sent.
            CharacterTestHelpers.Click(m_game, "PetTerritoryBattlePanel/leave/LeaveCopyMap");
            Shows("Leave the battle?");
            // Confirming the box sends U2GS_LeaveCopyMap.
            CharacterTestHelpers.Sends(m_game, "U2GS_LeaveCopyMap", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            // The result comes after the leave request and carries a win with rewards 6 and 2.
            m_game.Server.Broadcast(new GS2U_TerritoryPlunder_Ack { m_isWin = true, m_cfgReward = 1, m_rewardCount1 = 6, m_rewardCount2 = 2 });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PetTerritoryResultPanel"), 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Find("PetTerritoryResultPanel/Anchor/Win").activeSelf);
            Assert.Equal("x6 x2", m_game.Label("PetTerritoryResultPanel/Anchor/Items/0/Num") + " " + m_game.Label("PetTerritoryResultPanel/Anchor/Items/1/Num"));
            // Once the result is up, the battle panel is no longer open.
            Assert.False(m_game.IsOpen("PetTerritoryBattlePanel"));
            CharacterTestHelpers.Click(m_game, "PetTerritoryResultPanel/Anchor/BtnClose");
            // Back to map 1 at the same rounded spot, so the position check below can compare with
            // the spot saved before the battle.
            m_game.Server.Command("Any_ChangeMap m_mapId=1" + spot);
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15), CharacterTestHelpers.Errors(m_game));
            Assert.True((GameUtil.GetLocalPlayer().position2d - at).magnitude < 1, "at " + GameUtil.GetLocalPlayer().position2d); // the battle's freeze left the player standing
        }

        [Fact]
        public void TerritorySearchCostAndNoneFound()
        {
            OpenTerritory();
            // With 50 gold against 200, the search cannot be paid.
            Money(50, 1); // the second search costs 200 gold
            int mark = m_game.Mark();
            CharacterTestHelpers.Click(m_game, Territory + "main/btns/robBtn");
            // One search already made today raises the price from 100 to 200.
            Shows("Search for a territory to plunder for 200gold?");
            CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            // Confirming with too little gold only shows the shortage tip.
            Shows("Not enough gold.");
            // Nothing was sent since the mark: the gold check happens on the client.
            Assert.DoesNotContain("U2GS_FindTerritory_Request", m_game.ServerLog.Substring(mark));
            // The searching view never opens.
            Assert.False(m_game.Host.Find(Territory + "searchPanel").activeSelf);
            // With 500 gold, the same second search at 200 goes through.
            Money(500, 1);
            CharacterTestHelpers.Click(m_game, Territory + "main/btns/robBtn");
            CharacterTestHelpers.Sends(m_game, "U2GS_FindTerritory_Request", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Server.Command("GS2U_FindTerritoryFailed_Ack m_errorCode=1501"); // no territory to plunder: back to the territories
            Shows("No territory to plunder was found; try again later.");
            // After the failure the main view returns and the search view is hidden.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Territory + "main").activeSelf && !m_game.Host.Find(Territory + "searchPanel").activeSelf, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
        }

        [Fact]
        public void RenameAPet()
        {
            OpenPets();
            // Rename sits on the info page as ButtonName1.
            Assert.Equal("Rename", m_game.Label(Info + "Info/ButtonName1/Label"));
            CharacterTestHelpers.Click(m_game, Info + "Info/ButtonName1");
            // Finds the rename screen by its type.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<MAndPReNamePanel>() != null, 5), CharacterTestHelpers.Errors(m_game));
            // The result of Type is asserted, so a missing input field fails here.
            Assert.True(m_game.Host.Type("MAndPReNamePanel/Anchor/Offset/InputName", "Tiger"));
            Assert.Equal("OK", m_game.Label("MAndPReNamePanel/Anchor/Offset/ButtonConfirm/Label"));
            CharacterTestHelpers.Sends(m_game, "U2GS_PetReName", () => CharacterTestHelpers.Click(m_game, "MAndPReNamePanel/Anchor/Offset/ButtonConfirm"));
            // Checks the whole log, not a marked part, for the new name in the outgoing request.
            Assert.Contains("Tiger", m_game.ServerLog);
            // The name on screen changes only after the server's PetReName reply.
            m_game.Server.Command("PetReName m_petID=1 m_name=Tiger");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Info + "Info/PetName") == "Tiger", 5), m_game.Label(Info + "Info/PetName") + CharacterTestHelpers.Errors(m_game));
        }

        /// <summary>How many stars of a star row are lit.</summary>
        private int Lit(string stars)
        {
            // Counts the direct children of the found row that are active themselves; activeSelf
            // ignores whether a parent is hidden. A pet with m_petStar 2 gives 3.
            int lit = 0;
            foreach (UnityEngine.Transform star in m_game.Host.Find(stars).transform)
                if (star.gameObject.activeSelf) lit++;
            return lit;
        }

        /// <summary>Star stones and rebirth pills in the bag, the pets, then the first pet's detail screen.</summary>
        private string OpenPetDetail(PetBaseInfo horse = null)
        {
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // Two stacks go into the bag, 5 and 3; the detail screen shows them against their
            // costs as 5/1 and 3/1.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10012, m_itemUID = 9111, m_number = 5 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10013, m_itemUID = 9112, m_number = 3 });
            m_game.Server.Broadcast(bag);
            // A horse passed in takes the place of the default battle pet.
            OpenPets(true, horse);
            // BtnInfo on the info page opens the selected pet's detail screen.
            CharacterTestHelpers.Click(m_game, Info + "Info/BtnInfo");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RidePetInfoPanel"), 5), CharacterTestHelpers.Errors(m_game));
            m_game.Host.Seconds(1.5f); // the pet operations share a 1.5 s cooldown
            // The prefix of the detail screen's upgrade area; skill tests turn it into the skill
            // area's prefix with Replace.
            return "RidePetInfoPanel/Anchor/InfoPanel/Attribute/Up/";
        }

        [Fact]
        public void UpgradeAPetsStars()
        {
            string up = OpenPetDetail();
            // 5 stones held, 1 needed for the first star.
            Assert.Equal("5/1", m_game.Label(up + "Stuff/Value"));
            Assert.Equal("Raise stars", m_game.Label(up + "ButtonUpdate/Name"));
            // The sixth attribute row reads "Speed 10"; the label and value are joined into one
            // string.
            Assert.Equal("Speed 10", m_game.Label("RidePetInfoPanel/Anchor/InfoPanel/Attribute/List/5/Label") + " " + m_game.Label("RidePetInfoPanel/Anchor/InfoPanel/Attribute/List/5/Value"));
            // At zero stars this star of the detail row is still off.
            Assert.False(m_game.Host.Find(up + "Star/2").activeSelf);
            // Raising stars sends U2GS_UpStartPet; nothing changes until the server answers.
            CharacterTestHelpers.Sends(m_game, "U2GS_UpStartPet", () => CharacterTestHelpers.Click(m_game, up + "ButtonUpdate"));
            m_game.Server.Command("GS2U_UpStartPetResult m_petID=1 m_curStar=1");
            // The star result and the bag update are separate messages; after both, the cost reads
            // 4/2: one stone spent, two needed for the next star.
            m_game.Server.Broadcast(new GS2U_UpdateNormalItem { m_itemInfo = new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10012, m_itemUID = 9111, m_number = 4 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(up + "Stuff/Value") == "4/2", 5), m_game.Label(up + "Stuff/Value") + CharacterTestHelpers.Errors(m_game));
            // The star turns on once the server reports star 1.
            Assert.True(m_game.Host.Find(up + "Star/2").activeSelf);
            // At m_petStar 1 the horse's two rows light 2; the fox, without stars, lights 1.
            Assert.Equal("2 2 1", Lit(Info + "Info/Star") + " " + Lit(Info + "List/0/Star") + " " + Lit(Info + "List/1/Star")); // the pet screen's star, Snowy's row and Blaze's
            // The server sends the whole pet again with m_petStar 7.
            m_game.Server.Broadcast(new GS2U_PetBaseInfo { m_info = new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_petStar = 7, m_status = (byte)TState.BattleIn } });
            Assert.True(m_game.Host.RunUntil(() => Lit(up + "Star") == 8, 5), Lit(up + "Star") + CharacterTestHelpers.Errors(m_game)); // an eight-star pet shows eight
            // The detail screen, the info page and the list row all show the same 8 stars.
            Assert.Equal("8 8 8", Lit("RidePetInfoPanel/Anchor/InfoPanel/Info/Star") + " " + Lit(Info + "Info/Star") + " " + Lit(Info + "List/0/Star"));
        }

        [Fact]
        public void TrainAPetsProperties()
        {
            // Two properties with values 40 and 10 go into the pet's m_petProps.
            var horse = new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_status = (byte)TState.BattleIn };
            horse.m_petProps.Add(new AddProp { m_prop = 135, m_value = 40 }); // health and physical attack trained before
            horse.m_petProps.Add(new AddProp { m_prop = 136, m_value = 10 });
            m_game.Server.Command("GS2U_DeletePet m_petID=1"); // released, then owned again: its training rows start anew
            // The horse with its two properties is sent again after the delete.
            string up = OpenPetDetail(horse);
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10016, m_itemUID = 9121, m_number = 5 });
            // A bag with 5 of item 10016, shown by the training cost as 5/1.
            m_game.Server.Broadcast(bag); // five training pills
            // ButtonChange opens the training screen.
            CharacterTestHelpers.Click(m_game, up + "ButtonChange");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PetUpProps"), 5), CharacterTestHelpers.Errors(m_game));
            const string Train = "PetUpProps/Anchor/Offset/Up/";
            // A few frames let the training rows fill before they are read.
            m_game.Host.Frames(3);
            Assert.Equal("5/1", m_game.Label(Train + "Stuff/Value"));
            Assert.Equal("Train", m_game.Label(Train + "ButtonUpOne/Label"));
            Assert.Equal("Health", m_game.Label(Train + "List/0/Label"));
            // 40 trained out of a cap of 200 on the first row.
            Assert.Equal("40/200", m_game.Label(Train + "List/0/Slider/Value"));
            Assert.Equal("Physical attack", m_game.Label(Train + "List/1/Label"));
            // No third row exists; the pet was sent with two properties.
            Assert.Null(m_game.Host.Find(Train + "List/2"));
            CharacterTestHelpers.Sends(m_game, "U2GS_PetAddAtta", () => CharacterTestHelpers.Click(m_game, Train + "ButtonUpOne"));
            // One training sends m_num=1.
            Assert.Contains("m_num=1", m_game.ServerLog);
            var res = new GS2U_PetAddAttaRes { m_petID = 1 };
            res.m_propList.Add(new AddProp { m_prop = 135, m_value = 15 });
            res.m_propList.Add(new AddProp { m_prop = 136, m_value = 5 });
            // Marks the log before the result arrives, so the wait below only sees a save caused
            // by it.
            int mark = m_game.Mark();
            m_game.Server.Broadcast(res);
            Assert.True(m_game.WaitForClientMessage("U2GS_PetAttaSave", mark, 5f), CharacterTestHelpers.Errors(m_game)); // the gain is kept
            // The gains show as +15 and +5 before the saved totals come in.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Train + "List/0/Value") == "+15" && m_game.Label(Train + "List/1/Value") == "+5", 5), m_game.Label(Train + "List/0/Value") + CharacterTestHelpers.Errors(m_game));
            var saved = new GS2U_PetAttaSaveRes { m_petID = 1 };
            saved.m_propList.Add(new AddProp { m_prop = 135, m_value = 55 });
            // The saved totals are the old values plus the gains: 40 + 15 = 55 and 10 + 5 = 15.
            saved.m_propList.Add(new AddProp { m_prop = 136, m_value = 15 });
            m_game.Server.Broadcast(saved);
            // The second row's cap is 50, so it reads 15/50.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Train + "List/0/Slider/Value") == "55/200" && m_game.Label(Train + "List/1/Slider/Value") == "15/50", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
        }

        [Fact]
        public void RebirthAPet()
        {
            var horse = new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_status = (byte)TState.BattleIn };
            horse.m_petProps.Add(new AddProp { m_prop = 135, m_value = 0 }); // untrained
            horse.m_petProps.Add(new AddProp { m_prop = 136, m_value = 0 });
            string up = OpenPetDetail(horse);
            // 3 pills held against 1 needed for the first rebirth.
            Assert.Equal("3/1", m_game.Label(up + "Stuff_0/Value"));
            Assert.Equal("Rebirth", m_game.Label(up + "ButtonReborn/Name"));
            // The horse is sent to rest (its equipment adds nothing then): its level-3 properties still show.
            m_game.Server.Command("GS2U_UpdatePetStatus m_petID=1 m_status=" + (int)TState.Rest);
            // With the horse resting, the first attribute row still reads 600.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RidePetInfoPanel/Anchor/InfoPanel/Attribute/List/0/Value") == "600", 5), m_game.Label("RidePetInfoPanel/Anchor/InfoPanel/Attribute/List/0/Value") + CharacterTestHelpers.Errors(m_game));
            // The rebirth button sends U2GS_RawPet.
            CharacterTestHelpers.Sends(m_game, "U2GS_RawPet", () => CharacterTestHelpers.Click(m_game, up + "ButtonReborn"));
            m_game.Server.Command("GS2U_RawPetResult m_petID=1 m_curRaw=1");
            // The rebirth panel opens on the result and shows the count from m_curRaw.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MAndPRebornPanel/Anchor/Offset/rebornCount") == "(Rebirth 1)", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            Assert.EndsWith("Snowy[-] is reborn!", m_game.Label("MAndPRebornPanel/Anchor/Offset/tips/label"));
            const string Rows = "MAndPRebornPanel/Anchor/Offset/List/";
            Assert.Equal("10.0 20.0", m_game.Label(Rows + "0/From") + " " + m_game.Label(Rows + "0/To")); // growth
            // Health goes from 600 to 650, a rise of 50; the four labels are joined into one
            // string.
            Assert.Equal("Health 600 650 +50", m_game.Label(Rows + "1/Label") + " " + m_game.Label(Rows + "1/From") + " " + m_game.Label(Rows + "1/To") + " " + m_game.Label(Rows + "1/Add"));
            // Waits out the shared cooldown again before the second rebirth press.
            m_game.Host.Seconds(1.5f);
            CharacterTestHelpers.Sends(m_game, "U2GS_RawPet", () => CharacterTestHelpers.Click(m_game, "MAndPRebornPanel/Anchor/Offset/buttons/ButtonUp")); // a second rebirth
            m_game.Server.Command("GS2U_RawPetResult m_petID=1 m_curRaw=2");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MAndPRebornPanel/Anchor/Offset/rebornCount") == "(Rebirth 2)", 5), CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, "MAndPRebornPanel/Anchor/Offset/ButtonClose"); // back to the pet's detail, which shows the rebirths
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("MAndPRebornPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // Both the detail header and the upgrade area show the count of 2.
            Assert.Equal("(Rebirth 2)", m_game.Label("RidePetInfoPanel/Anchor/InfoPanel/Info/born"));
            Assert.Equal("Rebirth 2", m_game.Label(up + "reborn"));
            // A bag update drops the pill stack to 1.
            m_game.Server.Broadcast(new GS2U_UpdateNormalItem { m_itemInfo = new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10013, m_itemUID = 9112, m_number = 1 } });
            // With 1 pill held against 2 needed for the next rebirth, the held count is wrapped in
            // [ff0000]...[-] markup.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(up + "Stuff_0/Value") == "[ff0000]1[-]/2", 5), m_game.Label(up + "Stuff_0/Value") + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, up + "ButtonReborn"); // a pill short: the pill's sources
            // The item jump panel names the item that is short.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Rebirth Pill", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Lists where the pill can be had; the row is a clone of a template, hence
            // "Clone(Clone)" in the path.
            Assert.Equal("Daily List", m_game.Label("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)/Label"));
            CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
            CharacterTestHelpers.Click(m_game, "RidePetInfoPanel/Anchor/BtnClose"); // the pet screen shows its pet's part again
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("RidePetInfoPanel"), 5), CharacterTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Find(Info + "Info/ButtonName1").activeInHierarchy, m_game.Host.DescribeScreens());
            // The info page shows the same rebirth count as the detail screen.
            Assert.Equal("(Rebirth 2)", m_game.Label(Info + "Info/born"));
            // Leaves no screen open for the next test.
            m_game.CloseScreens();
        }

        [Fact]
        public void StrengthenPetEquipment()
        {
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // 5000 gold, which the cost line shows as 5K.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 5000 });
            m_game.Server.Broadcast(sync);
            var equips = new GS2U_PetEquipInfoList(); // a saddle and a bridle, not yet strengthened
            equips.m_petEquipInfoList.Add(new PetEquipInfo { m_equipID = 1, m_equipLv = 0 });
            equips.m_petEquipInfoList.Add(new PetEquipInfo { m_equipID = 2, m_equipLv = 0 });
            m_game.Server.Broadcast(equips);
            OpenPets();
            const string Equip = "RidePetPanel/PanelOffset/RidePetPanel/Pages/Equip/RidePetEquipPanel/Anchor/Offset/EquipPanel/";
            // Row 1 of the equipment list is the bridle.
            Assert.Equal("Bridle", m_game.Label(Equip + "Equip/1/Right/Name/Label"));
            // Selecting row 0 shows the saddle's details.
            CharacterTestHelpers.Click(m_game, Equip + "Equip/0");
            Assert.Equal("Saddle", m_game.Label(Equip + "Content/Attribute/Title/Label"));
            // The first upgrade costs 100 against 5000 held.
            Assert.Equal("100/5K", m_game.Label(Equip + "Content/Attribute/Stuff/Value"));
            Assert.Equal("Upgrade", m_game.Label(Equip + "Content/Attribute/ButtonUpdate/Name"));
            CharacterTestHelpers.Sends(m_game, "U2GS_PetStr", () => CharacterTestHelpers.Click(m_game, Equip + "Content/Attribute/ButtonUpdate"));
            // The request names the selected equipment, ID 1.
            Assert.Contains("m_equipID=1", m_game.ServerLog);
            // The server answers with the saddle at level 1.
            m_game.Server.Broadcast(new GS2U_PetStrAck { m_petEquipInfo = new PetEquipInfo { m_equipID = 1, m_equipLv = 1 } });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Equip + "Equip/0/Level/Label") == "1", 5), CharacterTestHelpers.Errors(m_game));
            // At level 1 the next step costs 200.
            Assert.Equal("200/5K", m_game.Label(Equip + "Content/Attribute/Stuff/Value"));
        }

        [Fact]
        public void OneKeyStrengthenAsksAgainAfterACancel()
        {
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 5000 });
            m_game.Server.Broadcast(sync);
            var equips = new GS2U_PetEquipInfoList();
            equips.m_petEquipInfoList.Add(new PetEquipInfo { m_equipID = 1, m_equipLv = 0 });
            equips.m_petEquipInfoList.Add(new PetEquipInfo { m_equipID = 2, m_equipLv = 0 });
            m_game.Server.Broadcast(equips);
            OpenPets();
            const string Equip = "RidePetPanel/PanelOffset/RidePetPanel/Pages/Equip/RidePetEquipPanel/Anchor/Offset/EquipPanel/";
            // The question the one-key button asks before spending gold.
            const string Ask = "Strengthen all pet equipment as far as your gold goes?";
            CharacterTestHelpers.Click(m_game, Equip + "Equip/0");
            // One-key strengthening asks first and sends nothing yet.
            CharacterTestHelpers.Click(m_game, Equip + "Content/Attribute/ButtonUpdateAKey");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == Ask, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button2"); // the player declines the cost
            // Waits until the box is closed before pressing again.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("MessageBoxPanel"), 5), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(1);
            // Pressed again, the cost is asked again and nothing is strengthened unasked.
            int mark = m_game.Mark();
            CharacterTestHelpers.Click(m_game, Equip + "Content/Attribute/ButtonUpdateAKey");
            // The second press asks the same question instead of acting on the earlier one.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == Ask, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // One second gives any unasked strengthen time to reach the log before the check.
            m_game.Host.Seconds(1);
            Assert.DoesNotContain("U2GS_PetStr", m_game.ServerLog.Substring(mark));
            // Declines again so the box does not stay open into the next test.
            CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button2");
        }

        [Fact]
        public void MountAndDismount()
        {
            OpenPets();
            // Closes the pet screen so the main screen's mount button can be clicked.
            CharacterTestHelpers.Click(m_game, "RidePetPanel/PanelOffset/RidePetPanel/ButtonClose");
            var me = GameUtil.GetLocalPlayer();
            var near = new GS2U_PetList(); // the server shows my pet beside me, and another player's
            // The pet's m_y takes the player's z, so it is placed on the same x and z ground spot
            // as the player.
            near.m_pet_list.Add(new LookInfoPet { m_code = 50001, m_host = me.code, m_id = 1, m_name = "Snowy", m_x = me.position.x, m_y = me.position.z });
            // Host 777 is another player, and this pet stands 3 to the side.
            near.m_pet_list.Add(new LookInfoPet { m_code = 50002, m_host = 777, m_id = 2, m_name = "Blaze", m_x = me.position.x + 3, m_y = me.position.z });
            m_game.Server.Broadcast(near);
            m_game.Host.Seconds(0.5f);
            const string Mount = "MainPanel/TopLeft/PetHeadOffset/Mount";
            // The mount button sends U2GS_OnMountPet.
            CharacterTestHelpers.Sends(m_game, "U2GS_OnMountPet", () => CharacterTestHelpers.Click(m_game, Mount));
            // The answer names the player's code and the pet code 50001 from the list.
            m_game.Server.Broadcast(new GS2U_OnMountPetAck { m_ownerCode = me.code, m_petCode = 50001, m_petId = 1 });
            // Once mounted, the button's sprite turns to Pet_Down.
            Assert.True(m_game.Host.RunUntil(() => me.mounted && m_game.Host.Find(Mount).GetComponent<UISprite>().spriteName == "Pet_Down", 5), CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Sends(m_game, "U2GS_OffMountPet", () => CharacterTestHelpers.Click(m_game, Mount));
            // The dismount answer puts the player back at its current x and z.
            m_game.Server.Broadcast(new GS2U_OffMountPetAck { m_code = me.code, m_x = me.position.x, m_y = me.position.z });
            // Dismounted, the sprite turns back to Pet_Up.
            Assert.True(m_game.Host.RunUntil(() => !me.mounted && m_game.Host.Find(Mount).GetComponent<UISprite>().spriteName == "Pet_Up", 5), CharacterTestHelpers.Errors(m_game));
        }

        [Fact]
        public void ViewPetSpirits()
        {
            OpenPets();
            const string Spirit = "RidePetPanel/PanelOffset/RidePetPanel/Pages/Spirit/";
            Assert.Equal("Spirits", m_game.Label(Spirit + "Option/Spirite/Label"));
            // The Spirits option asks the server for spirit info.
            CharacterTestHelpers.Sends(m_game, "U2GS_QueryPetFairyInfo", () => CharacterTestHelpers.Click(m_game, Spirit + "Option/Spirite"));
            m_game.Server.Command("GS2U_PetFairyInfo m_level=1 m_point=30");
            // Level 1 with 30 points reads "Spirit points 30/120"; the 120 does not come from the
            // message.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Spirit + "Page/Preview/Slider/Value") == "Spirit points 30/120", 5), CharacterTestHelpers.Errors(m_game));
            Assert.Equal("1", m_game.Label(Spirit + "Page/Preview/Slider/Level/value"));
            Assert.Equal("Health", m_game.Label(Spirit + "Page/Property/Proper/List/0/Label"));
            Assert.Equal("Physical attack", m_game.Label(Spirit + "Page/Property/Proper/List/1/Label"));
            // The second property row's value is 20 at level 1.
            Assert.Equal("20", m_game.Label(Spirit + "Page/Property/Proper/List/1/Value"));
            Assert.False(m_game.Host.Find(Spirit + "Page/Property/Skill/List/0/Hide").activeSelf); // its skills: one owned, one locked
            Assert.True(m_game.Host.Find(Spirit + "Page/Property/Skill/List/1/Hide").activeSelf);
        }

        [Fact]
        public void ALockedSkillIsUnlockedOnlyByItsButton()
        {
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 5000 });
            m_game.Server.Broadcast(sync);
            var horse = new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_status = (byte)TState.BattleIn };
            horse.m_skillList.Add(new PetSkillBaseInfo { m_petSkillId = 5001, m_petSkillLv = 1, m_petSkillIsUnlock = 1 });
            // Skill 5002 has no level or unlock flag, so it is locked.
            horse.m_skillList.Add(new PetSkillBaseInfo { m_petSkillId = 5002, m_petSkillIndex = 1 }); // locked, its stone and gold at hand
            // Replace turns the upgrade area's prefix into the skill area's prefix.
            string skill = OpenPetDetail(horse).Replace("Attribute/Up/", "Skill/");
            int mark = m_game.Mark();
            CharacterTestHelpers.Click(m_game, skill + "skillBtns/1"); // only a look at the locked skill
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(skill + "infos/name") == "Swift Gallop", 5), CharacterTestHelpers.Errors(m_game));
            // Half a second for any message to reach the log before checking that none went out.
            m_game.Host.Seconds(0.5f);
            Assert.DoesNotContain("U2GS_PetSkillOperate", m_game.ServerLog.Substring(mark));
            // Only the unlock button sends the skill request.
            CharacterTestHelpers.Sends(m_game, "U2GS_PetSkillOperate", () => CharacterTestHelpers.Click(m_game, skill + "unlockBtn"));
            // Unlocking sends operation type 1 with the pet ID and skill ID.
            Assert.Contains("m_operationType=1 m_petID=1 m_petSkillId=5002", m_game.ServerLog.Substring(mark));
        }

        [Fact]
        public void UpgradeAPetSkill()
        {
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 5000 });
            m_game.Server.Broadcast(sync);
            var horse = new PetBaseInfo { m_petID = 1, m_petName = "Snowy", m_petLevel = 3, m_status = (byte)TState.BattleIn };
            horse.m_skillList.Add(new PetSkillBaseInfo { m_petSkillId = 5001, m_petSkillLv = 1, m_petSkillIsUnlock = 1 });
            // Both skills are unlocked at level 1; the second is at index 1.
            horse.m_skillList.Add(new PetSkillBaseInfo { m_petSkillId = 5002, m_petSkillLv = 1, m_petSkillIsUnlock = 1, m_petSkillIndex = 1 });
            string up = OpenPetDetail(horse); // the horse knows two skills
            string skill = up.Replace("Attribute/Up/", "Skill/");
            // The first skill is selected when the detail screen opens.
            Assert.Equal("Hoof Stomp", m_game.Label(skill + "infos/name"));
            Assert.Equal("Deals 180 damage.", m_game.Label(skill + "infos/next/nextDesc"));
            Assert.Equal("5/2", m_game.Label(skill + "cost/item/count")); // five star stones held, two needed
            Assert.Equal("Upgrade", m_game.Label(skill + "upgradeBtn/Label"));
            // The upgrade button sends U2GS_PetSkillOperate for the selected skill.
            CharacterTestHelpers.Sends(m_game, "U2GS_PetSkillOperate", () => CharacterTestHelpers.Click(m_game, skill + "upgradeBtn"));
            // The request names skill 5001; this reads the whole log, not a marked part.
            Assert.Contains("m_petSkillId=5001", m_game.ServerLog);
            m_game.Server.Broadcast(new GS2U_UpdatePetSkill { m_petID = 1, m_skillInfo = new PetSkillBaseInfo { m_petSkillId = 5001, m_petSkillLv = 2, m_petSkillIsUnlock = 1 } });
            // At level 2 the current description reads what the next one read before.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(skill + "infos/currentDesc") == "Deals 180 damage.", 5), CharacterTestHelpers.Errors(m_game));
            CharacterTestHelpers.Click(m_game, skill + "Update"); // the level-up screen: Upgrade on the second row
            // Rows on the level-up screen are named by skill ID.
            const string Row = "RideablePetSkillUpPanel/Anchor/Grid/5002/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Row + "Level") == "LV.1", 5), CharacterTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_PetSkillOperate", () => CharacterTestHelpers.Click(m_game, Row + "BtnUp"));
            // Upgrading from the row sends operation type 2 with the pet ID and skill ID.
            Assert.Contains("m_operationType=2 m_petID=1 m_petSkillId=5002", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_UpdatePetSkill { m_petID = 1, m_skillInfo = new PetSkillBaseInfo { m_petSkillId = 5002, m_petSkillLv = 2, m_petSkillIsUnlock = 1, m_petSkillIndex = 1 } });
            // The row's level label follows the server's update to level 2.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Row + "Level") == "LV.2", 5), m_game.Label(Row + "Level") + CharacterTestHelpers.Errors(m_game));
        }
    }
}
