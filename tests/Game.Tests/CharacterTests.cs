/*
 * These xunit tests drive the game client through its character, bag, equipment, wing, god weapon
 * and career screens, all sharing one GameFixture of the "game" collection. Each test enters the
 * world and plays server messages through m_game.Server.Broadcast or Command. It then presses UI
 * paths through CharacterTestHelpers and reads labels, toggles, sprites and the server log.
 * Private helpers build message contents (Sword, Recast, WearTwo, FillBag, WingLevel, Worn) or
 * repeat navigation (OpenInfo, OpenTips, Rows, Gems, AsCareer). The fixture's game lives on
 * between tests, so several tests sync power, gold, career, wing level or tasks back in a finally
 * block or last step. Checks of sent messages take a log mark first, so only text logged after the
 * action counts.
 */
using System.Collections.Generic;
using System.Linq;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Character and equipment jobs, from MainPanel's buttons.</summary>
    [Collection("game")]
    public class CharacterTests
    {
        /// <summary>
        /// Prefix of the character screen's content under PlayerInfoPanel; most paths in this class
        /// append to it. LevelUpTheGodWeapon declares a local const of the same name that hides it
        /// inside that method.
        /// </summary>
        private const string Info = "PlayerInfoPanel/PanelOffset/";
        /// <summary>
        /// The fixture xunit passes in for the "game" collection: Host runs frames, clicks and
        /// finds objects, Server plays messages and keeps ServerLog, and GameErrors collects the
        /// game's logged exceptions.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xunit makes a new instance for every test, so the fixture reference is the only state
        /// this class holds; anything a test changes lives in the shared game.
        /// </summary>
        public CharacterTests(GameFixture game)
        {
            m_game = game;
        }


        /// <summary>The bag button on MainPanel, then the character screen's tab.</summary>
        private void OpenInfo(string tab)
        {
            // Click waits two frames and asserts the bag button is active, so a missing or hidden
            // MainPanel fails here with the screen list rather than later on a missing label.
            CharacterTestHelpers.Click(m_game, "MainPanel/Bottom/BottomNode/BeibaoButton");
            // The tab is clicked only once PlayerInfoPanel reports open, since its toggles do not
            // exist before the screen is built; the limit is 5.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // tab is the toggle's object name, such as "Package" or "Intensify", not its shown
            // label.
            CharacterTestHelpers.Click(m_game, "PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/" + tab);
        }

        /// <summary>The names of an attribute list's shown rows, in order.</summary>
        private string Rows(string list)
        {
            // Collects the shown rows' names in child order, which is the order the list lays them
            // out.
            var rows = new List<string>();
            // Iterating a Transform walks only its direct children, so nested objects under a row
            // are not counted as rows.
            foreach (UnityEngine.Transform row in m_game.Host.Find(list).transform)
                if (row.gameObject.activeSelf) rows.Add(row.Find("Name").GetComponent<UILabel>().text);
            // Joined with ", " so one Assert.Equal checks names, order and count at once; a
            // duplicate or missing row changes the string.
            return string.Join(", ", rows);
        }

        [Fact]
        public void ViewAttributes()
        {
            // EnterWorld with no arguments leaves the role in the world as earlier tests left it;
            // the next steps only add to its state.
            m_game.EnterWorld();
            // A battle property list for the local player's own code, so the client applies it to
            // its own role.
            var props = new GS2U_BattlePropList { m_code = GameUtil.GetLocalPlayer().code };
            // Index 140 with 250 and index 141 with 34 are read back below from the list rows
            // named 140 and 141, as "Hit 250" and "Critical 34".
            props.m_battleProp.Add(new BattleProp { m_index = 140, m_value = 250 });
            props.m_battleProp.Add(new BattleProp { m_index = 141, m_value = 34 });
            // Half a second of game time lets the broadcast be handled before the page that shows
            // it is opened.
            m_game.Server.Broadcast(props);
            m_game.Host.Seconds(0.5f);
            CharacterTestHelpers.Click(m_game, "MainPanel/TopLeft/MyHeadOffset/Head"); // the role's head opens its attribute page
            // The page is asserted open before any label is read; reading earlier would find no
            // objects.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // Three frames let the opened page fill its labels and lay out its lists.
            m_game.Host.Frames(3);
            // The fixture's role is named Hero.
            Assert.Equal("Hero", m_game.Label(Info + "Left/RoleBaseInfo/Name")); // the role's name and power beside its model
            // Compared with GetForce() rather than a fixed number, so the check holds whatever
            // power earlier tests left on the role.
            Assert.Equal(GameUtil.GetLocalPlayer().GetForce().ToString(), m_game.Label(Info + "Left/RoleBaseInfo/Force"));
            // A level 77 player coming into view leaves the role's own level on the page.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d + new UnityEngine.Vector2(1, 0);
            // The remote player is placed one unit to the right of the role, so it comes into view
            // at once; its level 77 is the value that must not reach the role's own page.
            m_game.Server.Command("GS2U_LookInfoPlayer m_code=2051 m_roleID=2051 m_name=Cid m_career=101 m_race=1 m_sex=1 m_level=77 m_servername=Local m_x=" + at.x + " m_y=" + at.y);
            // The remote player's object under the active scene's [Entities] proves the look
            // message was handled before the level is checked.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/RemotePlayer_2051") != null, 5), CharacterTestHelpers.Errors(m_game));
            // Still "1", the role's own level, after a level 77 player was shown.
            Assert.Equal("1", m_game.Label(Info + "Left/RoleBaseInfo/Level"));
            // Seven names, each once: a duplicated row would add an eighth entry to the joined
            // string.
            const string Listed = "Health, Physical attack, Magic attack, Physical defence, Magic defence, Hit, Critical"; // each once
            const string Own = Info + "Right/AttributeInfo/List";
            // Rows reads only active rows, so hidden template rows do not appear in the
            // comparison.
            Assert.Equal(Listed, Rows(Own));
            // Name and Value are joined with a space so one assertion checks both labels of the
            // row named 140.
            Assert.Equal("Hit 250", m_game.Label(Own + "/140/Name") + " " + m_game.Label(Own + "/140/Value"));
            // The row named 141 holds Critical with the 34 synced above.
            Assert.Equal("Critical 34", m_game.Label(Own + "/141/Name") + " " + m_game.Label(Own + "/141/Value"));
            Assert.False(m_game.Host.Find(Info + "Right/AttributeInfo/KillDesc").activeSelf); // the kill tip shows only while its value is held
            // A looked-at player's page lists the same properties, valued in order from its answer.
            m_game.Server.Broadcast(new GS2U_LookRPInfo_Result { m_roleID = 2001, m_roleName = "Rival", m_career = 101, m_race = 1, m_sex = 1, m_level = 30, m_head = 1, m_propValues = new List<float> { 500, 60, 50, 40, 30, 20, 10 } });
            // The seven m_propValues map to the seven rows in Listed order: the first, 500, goes
            // to Health (row 135) and the last, 10, to Critical (row 141).
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CheckOtherAttributePanel"), 5), CharacterTestHelpers.Errors(m_game));
            // Three frames for the looked-at player's panel to fill its rows.
            m_game.Host.Frames(3);
            const string Other = "CheckOtherAttributePanel/Attribute_Content/AttributeInfo/List";
            // The other player's page shows the same names in the same order as the role's own
            // page.
            Assert.Equal(Listed, Rows(Other));
            Assert.Equal("Health 500", m_game.Label(Other + "/135/Name") + " " + m_game.Label(Other + "/135/Value"));
            Assert.Equal("Critical 10", m_game.Label(Other + "/141/Name") + " " + m_game.Label(Other + "/141/Value"));
            // Closes every screen so the power panel below is not covered or replaced by the
            // attribute pages.
            m_game.CloseScreens();
            // After GS2U_PlayerInitEnd (the server's last entering message) a power the
            // server raises shows on ForceChangePanel: the new total with the rise, then it goes.
            Assert.Contains("game <- GS2U_PlayerInitEnd", m_game.ServerLog);
            // The power panel's total object is found once and held, since it is read repeatedly
            // while it shows and hides.
            UnityEngine.GameObject total = m_game.Host.Find("ForceChangePanel/New/RoleNew/OriginalForce");
            // first is the current power plus 1000; with a power of 300, the syncs below send 1300
            // and then 1550.
            long first = (long)GameUtil.GetLocalPlayer().GetForce() + 1000;
            // Two raises in a row: the check after the second shows which rise the panel keeps.
            foreach (long force in new[] { first, first + 250 })
            {
                // Each sync carries only PriProp_PlayerForce for the local player's code.
                var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
                // The enum value is cast to int because the sync item carries the property type as
                // a plain number.
                sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_PlayerForce, m_value = force });
                // The power sync is broadcast to the client like any server message.
                m_game.Server.Broadcast(sync);
                // Waits until the panel is active and its texture text equals the new total, so
                // the second pass sees the second total, not the first still on screen.
                Assert.True(m_game.Host.RunUntil(() => total.activeSelf && total.GetComponent<UIArrayTexture>().text == force.ToString(), 5), CharacterTestHelpers.Errors(m_game));
            }
            var shown = new List<string>(); // the rise labels in place (the others wait out of sight)
            // Children of Value are the rise labels; only those at the local origin are the ones
            // on view.
            foreach (UnityEngine.Transform rise in total.transform.Find("Value"))
                if (rise.localPosition == UnityEngine.Vector3.zero) shown.Add(rise.GetComponent<UILabel>().text);
            // Only "250", the rise of the second sync over the first (1550 − 1300), not 1250 over
            // the starting power.
            Assert.Equal("250", string.Join(", ", shown));
            // The arrow sprite marks a rise.
            Assert.Equal("Arrow_LevelUp", total.transform.Find("arrow").GetComponent<UISprite>().spriteName);
            Assert.True(m_game.Host.RunUntil(() => !total.activeSelf, 6), CharacterTestHelpers.Errors(m_game)); // it fades and goes
            // Syncing first − 1000 gives back the power the test started with, so later tests
            // compare against the same value.
            var back = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code }; // the role's power as it was, for the other tests
            back.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_PlayerForce, m_value = first - 1000 });
            m_game.Server.Broadcast(back);
            // Waits for the client to hold the old power again before the test ends.
            Assert.True(m_game.Host.RunUntil(() => (long)GameUtil.GetLocalPlayer().GetForce() == first - 1000, 5), CharacterTestHelpers.Errors(m_game));
        }

        /// <summary>The System menu's Skill opens the skill page with the career's skills
        /// (the Warrior's two), on a second open too.</summary>
        [Fact]
        public void TheSkillPageListsTheCareersSkills()
        {
            // The role enters the world as earlier tests left it.
            m_game.EnterWorld();
            // Closes screens so the System button on MainPanel can be reached.
            m_game.CloseScreens();
            // Two passes: the second checks that the skill page lists the same skills when it is
            // opened again.
            for (int open = 0; open < 2; open++)
            {
                // Waits 1.6 seconds of game time before each open.
                m_game.Host.Seconds(1.6f);
                CharacterTestHelpers.Click(m_game, "MainPanel/BottomLeft/System");
                // The menu must be open before its Skill entry can be clicked.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MainMenuPanel"), 5), CharacterTestHelpers.Errors(m_game));
                CharacterTestHelpers.Click(m_game, "MainMenuPanel/Anchor/Grid/Skill");
                // Skill opens PlayerInfoPanel, the same screen as the bag, on its skill page.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), CharacterTestHelpers.Errors(m_game));
                // Three frames for the skill grid to fill.
                m_game.Host.Frames(3);
                // The Warrior's two skills, in grid order, with no extra shown rows.
                Assert.Equal("Slash, Shield Bash", Rows(Info + "Center/Skill/Grid"));
                // The skill row named 10102 shows level 1.
                Assert.Equal("LV.1", m_game.Label(Info + "Center/Skill/Grid/10102/Level"));
                // Closes every screen so the second pass starts from MainPanel again.
                m_game.CloseScreens();
            }
        }

        /// <summary>The server fills the item bag: 30 cells, 25 open, two potions.</summary>
        private void FillBag()
        {
            // Item bag (type 1) of 30 cells with 25 open; the cells from index 25 on stay locked.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // Five of item 10001 at index 0; the bag tests read this as the Num label "5" of cell
            // 0.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9001, m_number = 5 });
            // Three of item 10002 at index 1, read back as "3" on cell 1.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10002, m_itemUID = 9002, m_number = 3 });
            // The bag message replaces what the client shows for these cells.
            m_game.Server.Broadcast(bag);
            // Half a second for the bag to be applied before a page reads it.
            m_game.Host.Seconds(0.5f);
        }

        [Fact]
        public void SortTheBagAndUnlockACell()
        {
            // An empty action is passed where LevelUpTheGodWeapon passes a broadcast to run while
            // the map loads.
            m_game.EnterWorld(() => { }); // entered afresh: the bag is the one the server sends on entering
            // Two items come to the bag: the bag button's hint and the head's dot show until the bag is opened and closed.
            UISprite hint = m_game.Host.Find("MainPanel/Bottom/BottomNode/BeibaoButton/NewMsg").GetComponent<UISprite>();
            // The red dot on the head portrait, read as a GameObject since it is shown by being
            // active.
            UnityEngine.GameObject head = m_game.Host.Find("MainPanel/TopLeft/MyHeadOffset/redPoint");
            // Item 10004 (two of it) goes to index 2, after FillBag's two cells, so existing cells
            // are untouched.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 9011, m_itemID = 10004, m_number = 2, m_containerType = 1, m_index = 2 } });
            // A second new item at index 3.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 9012, m_itemID = 10021, m_number = 1, m_containerType = 1, m_index = 3 } });
            // The bag hint is fully opaque (alpha 1) and the dot active once new items arrive; the
            // message prints both values when the wait fails.
            Assert.True(m_game.Host.RunUntil(() => hint.alpha == 1 && head.activeSelf, 5), hint.alpha + " " + head.activeSelf + CharacterTestHelpers.Errors(m_game));
            // Opening the bag page on its Package tab is what clears the hints.
            OpenInfo("Package");
            // Closes the character screen with its own close button.
            CharacterTestHelpers.Click(m_game, "PlayerInfoPanel/PublicUI/TopLeft/Close");
            // After opening and closing, the hint's alpha is 0 and the dot inactive; both
            // conditions and the closed screen are waited on together.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("PlayerInfoPanel") && hint.alpha == 0 && !head.activeSelf, 5), hint.alpha + " " + head.activeSelf + CharacterTestHelpers.Errors(m_game));
            // The bag page again, now without new-item hints.
            OpenInfo("Package");
            // Object names are singular (Item, Material, Pet) while the shown labels are plural;
            // the list maps one to the other in order.
            Assert.Equal(new[] { "Equipment", "Items", "Materials", "Pets" }, new[] { "Equipment", "Item", "Material", "Pet" }.Select(t => m_game.Label(Info + "Right/Package/Toggles/" + t + "/Name"))); // the bag's tabs
            Assert.False(m_game.Host.Find(Info + "Right/Package/Toggles/Material/Check").activeInHierarchy); // no second Materials label under the tab
            // The Item tab shows the item bag's cells.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Item");
            // A second for the tab to build its cells.
            m_game.Host.Seconds(1);
            // Cells ends with a slash so a cell's index can be appended; TrimEnd drops it when the
            // grid itself is found.
            const string Cells = Info + "Right/Package/ItemPackage/Panel/Sprite/";
            // A cell is open when its LockBg sprite is disabled; 25 open cells match the bag the
            // server sent on entering.
            Assert.Equal(25, m_game.Host.Find(Cells.TrimEnd('/')).transform.Cast<UnityEngine.Transform>().Count(c => !c.Find("LockBg").GetComponent<UISprite>().enabled)); // the open cells
            // FillBag puts the two potions in cells 0 and 1.
            FillBag();
            m_game.Host.Seconds(1);
            // The cell's item appears as an Item(Clone) child with a Num label.
            Assert.Equal("5", m_game.Label(Cells + "0/Item(Clone)/Num"));
            Assert.Equal("3", m_game.Label(Cells + "1/Item(Clone)/Num"));
            // Waits until the game clock passes 6 seconds, beyond the 5-second limit between
            // sorts, with a limit of 10 on the wait.
            m_game.Host.RunUntil(() => UnityEngine.Time.time > 6f, 10); // a bag sorts at most once in 5 s
            // The sort button's label reads Sort.
            Assert.Equal("Sort", m_game.Label(Info + "Right/Package/Sort/Label"));
            // Sends takes a log mark, clicks Sort, and asserts U2GS_SortItem reaches the server
            // within 5.
            CharacterTestHelpers.Sends(m_game, "U2GS_SortItem", () => CharacterTestHelpers.Click(m_game, Info + "Right/Package/Sort"));
            // Cell 26 is locked (cells 0 to 24 are open); clicking it asks to unlock the cells up
            // to it.
            CharacterTestHelpers.Click(m_game, Cells + "26");
            // The message box is up once its OK button exists.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), CharacterTestHelpers.Errors(m_game));
            // Two cells, 25 and 26, are offered together for 20 diamonds.
            Assert.Equal("Unlock 2 bag cell(s) for 20 diamonds?", m_game.Label("MessageBoxPanel/Anchor/Offset/Label"));
            // A mark taken before the confirm, so the m_openNum check below reads only what was
            // sent after it.
            int mark = m_game.Mark();
            // The confirm sends OpenNewBagSlot.
            CharacterTestHelpers.Sends(m_game, "OpenNewBagSlot", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            // m_openNum=2 carries the two cells offered.
            Assert.Contains("m_openNum=2", m_game.ServerLog.Substring(mark));
            // The server's answer opens the two cells on the client.
            m_game.Server.Command("OpenNewBagSlot m_bagType=1 m_openNum=2");
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(Cells + "26/LockBg").activeSelf, 5), CharacterTestHelpers.Errors(m_game)); // the two cells bought are open
            // Cell 27 stays locked, since only two cells were bought.
            Assert.True(m_game.Host.Find(Cells + "27/LockBg").activeSelf);
            // Clicking 27 now offers a single cell, the next one after 26.
            CharacterTestHelpers.Click(m_game, Cells + "27"); // the next cell is still for sale
            // The offer's text changes to one cell for 20 diamonds; the screen list is printed if
            // it does not.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Unlock 1 bag cell(s) for 20 diamonds?", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Button2 is the box's second button, which closes it without buying.
            CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button2");
            // A worn sword of power 2 (health 10); in the equipment bag one of power 9 is marked better, one of power 1 worse.
            var worn = new GS2U_InitEquip();
            // A sword worn (container 6) in slot 0 with health 10 and no hit roll; at health 0.2
            // per point it has power 2.
            worn.m_equipList.Add(Sword(9501, 6, 0, 10, 0));
            // Sent before the bag so the bag's swords are compared against it.
            m_game.Server.Broadcast(worn);
            // Bag type 3 is the equipment bag, 30 cells with 25 open.
            var bag = new GS2U_InitItem { m_bagType = 3, m_maxNum = 30, m_openNum = 25 };
            // Health 10 and hit 7: 10 × 0.2 + 7 × 1 = 9, above the worn 2, so cell 0 is marked
            // better.
            bag.m_equipList.Add(Sword(9502, 3, 0, 10, 7));
            // Health 5 and no hit: 5 × 0.2 = 1, below 2, so cell 1 is marked worse.
            bag.m_equipList.Add(Sword(9503, 3, 1, 5, 0));
            // The equipment bag replaces what the client shows for that bag.
            m_game.Server.Broadcast(bag);
            m_game.Host.Seconds(0.5f);
            // The Equipment tab shows the equipment bag's cells.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Equipment");
            m_game.Host.Frames(3);
            // Each pair is a cell index and the arrow sprite its ForceSign must show.
            foreach (var (cell, arrow) in new[] { (0, "Arrow_LevelUp"), (1, "Arrow_RankDown") })
            {
                // The sign is a sprite on the cell's item, enabled only when a comparison applies.
                UISprite sign = m_game.Host.Find(Info + "Right/Package/EquipPackage/Panel/Sprite/" + cell + "/Item(Clone)/ForceSign").GetComponent<UISprite>();
                // Both enabled and the arrow name are checked; the message prints the cell, its
                // state and the errors.
                Assert.True(sign.enabled && sign.spriteName == arrow, cell + ": " + sign.enabled + " " + sign.spriteName + CharacterTestHelpers.Errors(m_game));
            }
        }

        /// <summary>A training sword with a base health and a random hit roll (0 none).</summary>
        private static EquipItemInfo Sword(ulong uid, byte container, byte index, float health, float hit)
        {
            // Item 40101 of quality 0 in the given container and index; the uid tells the pieces
            // apart in messages.
            var sword = new EquipItemInfo { m_itemUID = uid, m_itemID = 40101, m_containerType = container, m_index = index, m_quality = 0 };
            // Prop type 1 with key 135 is the base health, shown in the pages as Health.
            sword.m_equipProps.Add(new EquipProp { m_propType = 1, m_propKey = 135, m_propValue = health });
            // Prop type 3 with key 140 is the random hit roll; a hit of 0 or less adds no roll.
            if (hit > 0) sword.m_equipProps.Add(new EquipProp { m_propType = 3, m_propKey = 140, m_propValue = hit });
            // The caller may add more props before sending it.
            return sword;
        }
    

        [Fact]
        public void ABillionCoinsShowAsOneBillion()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The gold held before the test, kept to sync it back at the end.
            int gold = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold);
            // A sync of gold only, for the local player's code.
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // One billion coins, 1000000000.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 1000000000 });
            m_game.Server.Broadcast(sync);
            // Waits until the client's own property store holds the billion, so the bag page reads
            // the new value.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold) == 1000000000, 5));
            // The bag page shows gold in its top bar.
            OpenInfo("Package");
            Assert.Equal("1B", m_game.Label("PlayerInfoPanel/PublicUI/TopRight/Gold/Value")); // the bag's top bar: not 1000M
            // Closes screens before restoring gold.
            m_game.CloseScreens();
            sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // Syncs back the gold held before the test.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = gold });
            m_game.Server.Broadcast(sync);
            // Waits for the old gold so the next test starts from it.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Gold) == gold, 5));
        }

        [Fact]
        public void UseAnItemFromItsTips()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // Two potions: cell 0 holds five of item 10001.
            FillBag();
            OpenInfo("Package");
            // The Item tab, where cell 0's potion is.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Item");
            // A second for the cells to be built.
            m_game.Host.Seconds(1);
            // Cell 0 of the item bag.
            const string Cell = Info + "Right/Package/ItemPackage/Panel/Sprite/0";
            CharacterTestHelpers.Click(m_game, Cell);
            // A first click may only select the cell; a second is sent only if the tips did not
            // open.
            if (!m_game.IsOpen("ItemTips")) CharacterTestHelpers.Click(m_game, Cell);
            // The tips must be open before their labels are read.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips"), 5), CharacterTestHelpers.Errors(m_game));
            // Item 10001 is the Small Health Potion.
            Assert.Equal("Small Health Potion", m_game.Label("ItemTips/Anchor/Offset/Top/Name"));
            Assert.Equal("Restores 100 health.", m_game.Label("ItemTips/Anchor/Offset/BaseAttribute/Text"));
            // ButtonOne uses the item; Sends asserts U2GS_UseItem goes out.
            CharacterTestHelpers.Sends(m_game, "U2GS_UseItem", () => CharacterTestHelpers.Click(m_game, "ItemTips/Anchor/Offset/btns/ButtonOne"));
            // The server's answer is played by hand: the potion's count goes from 5 to 4.
            m_game.Server.Broadcast(new GS2U_UpdateNormalItem { m_itemInfo = new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9001, m_number = 4 } });
            // The cell's Num label follows the update.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Cell + "/Item(Clone)/Num") == "4", 5), CharacterTestHelpers.Errors(m_game));
            // Two pet fragments come to the bag; a fragment's tips (its value read from
            // the sourceshop table) show Use, which sends the use, and the server's count shows.
            var add = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // The bag message lists cell 0 again at its latest count of 4 along with the new
            // cells.
            add.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9001, m_number = 4 });
            // Thirty of item 20001 at index 2.
            add.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 2, m_itemID = 20001, m_itemUID = 9003, m_number = 30 });
            // Fifty of item 20002 at index 3, the Fire Fox Fragment.
            add.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 3, m_itemID = 20002, m_itemUID = 9004, m_number = 50 });
            // The new bag is sent while the Item tab is still shown.
            m_game.Server.Broadcast(add);
            const string Fox = Info + "Right/Package/ItemPackage/Panel/Sprite/3";
            // The fragment's cell reads 50 once the bag is applied.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Fox + "/Item(Clone)/Num") == "50", 5), CharacterTestHelpers.Errors(m_game));
            // The same click-then-retry as for the potion.
            CharacterTestHelpers.Click(m_game, Fox);
            if (!m_game.IsOpen("ItemTips")) CharacterTestHelpers.Click(m_game, Fox);
            // Waits for the tips to show the fragment's name, since tips still open for the potion
            // would also pass IsOpen.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips") && m_game.Label("ItemTips/Anchor/Offset/Top/Name") == "Fire Fox Fragment", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Line breaks are replaced by spaces, since the label wraps to the tips width.
            Assert.Equal("Fifty summon a Fire Fox.", m_game.Label("ItemTips/Anchor/Offset/BaseAttribute/Text").Replace("\n", " ")); // wrapped to the tips width
            // A fragment's first button reads Use.
            Assert.Equal("Use", m_game.Label("ItemTips/Anchor/Offset/btns/ButtonOne/Text"));
            // A mark so the uid check reads only what this use sends.
            int mark = m_game.Mark();
            CharacterTestHelpers.Sends(m_game, "U2GS_UseItem", () => CharacterTestHelpers.Click(m_game, "ItemTips/Anchor/Offset/btns/ButtonOne"));
            // m_itemUID=9004 is the fragment's uid, not the potion's 9001.
            Assert.Contains("m_itemUID=9004", m_game.ServerLog.Substring(mark));
            // The server's answer: 49 fragments left.
            m_game.Server.Broadcast(new GS2U_UpdateNormalItem { m_itemInfo = new NormalItemInfo { m_containerType = 1, m_index = 3, m_itemID = 20002, m_itemUID = 9004, m_number = 49 } });
            // The fragment cell reads 49.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Fox + "/Item(Clone)/Num") == "49", 5), CharacterTestHelpers.Errors(m_game));
            // The other fragment in cell 2 keeps 30.
            Assert.Equal("30", m_game.Label(Info + "Right/Package/ItemPackage/Panel/Sprite/2/Item(Clone)/Num"));
            // The pet bag holds 30 fragments and kibble; the fragment's tips (its pet found by item_id) open from the Pets tab.
            var pets = new GS2U_InitItem { m_bagType = 8, m_maxNum = 30, m_openNum = 25 };
            // Bag type 8, the pet bag: 30 of item 20001 in cell 0.
            pets.m_itemList.Add(new NormalItemInfo { m_containerType = 8, m_index = 0, m_itemID = 20001, m_itemUID = 9005, m_number = 30 });
            // Seven of item 26201 in cell 1.
            pets.m_itemList.Add(new NormalItemInfo { m_containerType = 8, m_index = 1, m_itemID = 26201, m_itemUID = 9006, m_number = 7 });
            // The pet bag is sent before its tab is opened.
            m_game.Server.Broadcast(pets);
            // The Pets tab shows bag type 8.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Pet");
            // The pet bag's cells.
            const string Pets = Info + "Right/Package/PetPackage/Panel/Sprite/";
            // Waits for cell 1 to read 7, with a limit of 10.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Pets + "1/Item(Clone)/Num") == "7", 10), CharacterTestHelpers.Errors(m_game));
            // Cell 0, the 30 fragments.
            CharacterTestHelpers.Click(m_game, Pets + "0");
            // A second click only when the first did not open the tips.
            if (!m_game.IsOpen("ItemTips")) CharacterTestHelpers.Click(m_game, Pets + "0");
            // Waits for the tips to name the White Horse Fragment, so tips still showing the Fire
            // Fox do not pass.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips") && m_game.Label("ItemTips/Anchor/Offset/Top/Name") == "White Horse Fragment", 10), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Enough to hatch the White Horse (pet 1, 30 fragments): the second button hatches it as the pet screen's Hatch does.
            Assert.Equal("Hatch", m_game.Label("ItemTips/Anchor/Offset/btns/ButtonTwo/Text"));
            // Length of the error log now, so ErrorsSince below reads only errors logged after it.
            int errors = m_game.GameErrors.Length;
            // A mark before the hatch.
            mark = m_game.Mark();
            // ButtonTwo hatches; Sends asserts U2GS_RawPet goes out.
            CharacterTestHelpers.Sends(m_game, "U2GS_RawPet", () => CharacterTestHelpers.Click(m_game, "ItemTips/Anchor/Offset/btns/ButtonTwo"));
            // NewLine after m_petID=1 makes the match exact: "m_petID=12" followed by a line end
            // would not match.
            Assert.Contains("-> U2GS_RawPet m_petID=1" + System.Environment.NewLine, m_game.ServerLog.Substring(mark));
            // No error was logged by the hatch.
            Assert.Equal("", m_game.ErrorsSince(errors));
        }
    

        [Fact]
        public void BuyFromThePortableStore()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // Talked to the elder first, who keeps no store: the portable store's list opens no NPC store.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // Places the NPC with code 5311 and id 1 two units right and two up from the role.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new List<LookInfoNpc> { new LookInfoNpc { m_code = 5311, m_id = 1, m_x = at.x + 2, m_y = at.y + 2 } } });
            // The NPC's object name built from the active scene and its code.
            string elder = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_5311";
            // Waits until the NPC's object exists before clicking it.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(elder) != null, 5), CharacterTestHelpers.Errors(m_game));
            // Host.Click is called directly rather than through the helper; Sends asserts the talk
            // message with the NPC's code.
            CharacterTestHelpers.Sends(m_game, "U2GS_TalkToNpc m_code=5311", () => m_game.Host.Click(elder));
            // The bag page, where the portable store button sits under the Item tab.
            OpenInfo("Package");
            // The Item tab holds the carryStore button.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Item");
            // The button reads Store.
            Assert.Equal("Store", m_game.Label(Info + "Right/Package/ItemPackage/carryStore/Label"));
            // Clicking it asks the server for a shop's item list.
            CharacterTestHelpers.Sends(m_game, "U2GS_LookInfoItemListAtShopID", () => CharacterTestHelpers.Click(m_game, Info + "Right/Package/ItemPackage/carryStore"));
            // Shop 31 is searched in the whole server log, not from a mark.
            Assert.Contains("m_shopID=31", m_game.ServerLog);
            // The store's answer, two goods.
            var list = new GS2U_LookInfoItemListAtNpcStore();
            // Item 10001 sorted first at value 5.
            list.m_item_list.Add(new LookInfoItem { m_itemid = 10001, m_sortid = 1, m_type = 1, m_value = 5, m_quality = 0 });
            // Item 10002 sorted second at value 6.
            list.m_item_list.Add(new LookInfoItem { m_itemid = 10002, m_sortid = 2, m_type = 1, m_value = 6, m_quality = 0 });
            // Sent as the server's answer to the list request.
            m_game.Server.Broadcast(list);
            // Waits for the first row's name, printing the screens if the store panel never fills.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("CarryStorePanel/CommodityList/Item0/Name") == "Small Health Potion", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // The second row is read by child index, since its object name is the clone of the
            // first.
            Assert.Equal("Small Mana Potion", m_game.Host.Find("CarryStorePanel/CommodityList").transform.GetChild(1).Find("Name").GetComponent<UILabel>().text);
            // The earlier talk to the elder did not open an NPC store.
            Assert.False(m_game.IsOpen("NPCShopContainerPanel"), m_game.Host.DescribeScreens());
            // Tapping the second good, then the first, leaves the last tapped alone lit.
            CharacterTestHelpers.Click(m_game, "CarryStorePanel/CommodityList/Item0(Clone)");
            // Then the first good's row, named Item0.
            CharacterTestHelpers.Click(m_game, "CarryStorePanel/CommodityList/Item0");
            // The last row tapped is on.
            Assert.True(m_game.Host.Find("CarryStorePanel/CommodityList/Item0").GetComponent<UIToggle>().value);
            // The row tapped before it is off again.
            Assert.False(m_game.Host.Find("CarryStorePanel/CommodityList/Item0(Clone)").GetComponent<UIToggle>().value);
            // The buy area shows the good last tapped.
            Assert.Equal("Small Health Potion", m_game.Label("CarryStorePanel/BuyInfo/Commodity/Name"));
            // The buy button reads Buy.
            Assert.Equal("Buy", m_game.Label("CarryStorePanel/BuyInfo/Buy/Label"));
            // The max button reads Max.
            Assert.Equal("Max", m_game.Label("CarryStorePanel/BuyInfo/Max/Label"));
            // Buy asks for confirmation first.
            CharacterTestHelpers.Click(m_game, "CarryStorePanel/BuyInfo/Buy");
            // The box is up once its OK button exists.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), CharacterTestHelpers.Errors(m_game));
            // Confirming sends the buy request.
            CharacterTestHelpers.Sends(m_game, "U2GS_BuyItemAtShopIDRequest", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
        }
    

        [Fact]
        public void WearASwordFromItsTipsAndTakeItOff()
        {
            m_game.EnterWorld();
            // Nothing worn, the item bag empty; the equipment bag holds a sword and a mage's wand, which the warrior's bag marks.
            m_game.Server.Broadcast(new GS2U_InitEquip());
            // An empty item bag, 30 cells with 25 open.
            m_game.Server.Broadcast(new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 });
            var bag = new GS2U_InitItem { m_bagType = 3, m_maxNum = 30, m_openNum = 25 };
            // Health 10 and hit 7 from Sword; attack 3 is added next.
            var sword = Sword(9401, 3, 0, 10, 7); // health 10, hit 7 and attack 3 rolled
            // Prop type 3 key 136 is a rolled attack of 3.
            sword.m_equipProps.Add(new EquipProp { m_propType = 3, m_propKey = 136, m_propValue = 3 });
            // The sword goes to equipment bag cell 0.
            bag.m_equipList.Add(sword);
            // Item 50101, the mage's wand, in cell 1.
            bag.m_equipList.Add(new EquipItemInfo { m_itemUID = 9402, m_itemID = 50101, m_containerType = 3, m_index = 1, m_quality = 0 });
            // Item 40501, shown below as a Helmet, in cell 2.
            bag.m_equipList.Add(new EquipItemInfo { m_itemUID = 19901, m_itemID = 40501, m_containerType = 3, m_index = 2, m_quality = 0 });
            // Item 40801, shown below as Boots, in cell 3.
            bag.m_equipList.Add(new EquipItemInfo { m_itemUID = 20201, m_itemID = 40801, m_containerType = 3, m_index = 3, m_quality = 0 });
            // The equipment bag with all four pieces.
            m_game.Server.Broadcast(bag);
            // Half a second for the bags to be applied.
            m_game.Host.Seconds(0.5f);
            OpenInfo("Package");
            // The Equipment tab lists the equipment bag.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Equipment");
            // BagCell is the sword's bag cell; WornCell is worn slot 0 on the left of the page.
            const string BagCell = Info + "Right/Package/EquipPackage/Panel/Sprite/0", WornCell = Info + "Left/RoleBaseInfo/Equipment/List/0";
            // The sword's cell carries no CanUse marker.
            Assert.False(m_game.Host.Find(BagCell + "/Item(Clone)/CanUse").activeSelf);
            // The wand's cell 1 does carry it.
            Assert.True(m_game.Host.Find(Info + "Right/Package/EquipPackage/Panel/Sprite/1/Item(Clone)/CanUse").activeSelf);
            // The tips' right-hand buttons.
            const string Buttons = "EquipTips/Anchor/Offset/btnRight/";
            // OpenTips clicks until EquipTips opens on the sword.
            OpenTips(BagCell);
            // Its power, weighted for the warrior (fightForce: health 0.2, hit 1 a point), and the random roll's range.
            Assert.Equal("15", m_game.Host.Find("EquipTips/Anchor/Offset/EquipForce/Force").GetComponent<UIArrayTexture>().text);
            // The hit roll's 7 is shown with its range 2～8.
            Assert.Contains("Info(Clone)/Value \"7  [2～8]\"", m_game.Host.DescribeScreens());
            Assert.DoesNotContain("Random property", m_game.Host.DescribeScreens()); // both rolls listed, none shown as still to come
            Assert.False(m_game.Host.Find("EquipTips/Anchor/Offset/Panel/Attribute").transform.Cast<UnityEngine.Transform>().First(r => r.gameObject.activeSelf && r.name == "PageName(Clone)" && r.GetComponent<UILabel>().text == "Base properties").Find("Line").gameObject.activeSelf); // the base header has no line
            // A bag piece's first button reads Wear.
            Assert.Equal("Wear", m_game.Label(Buttons + "ButtonOne/Text"));
            // Its second reads Refine.
            Assert.Equal("Refine", m_game.Label(Buttons + "ButtonTwo/Text"));
            // Wear sends MoveGoods.
            CharacterTestHelpers.Sends(m_game, "MoveGoods", () => CharacterTestHelpers.Click(m_game, Buttons + "ButtonOne"));
            // From source 3, the equipment bag, to target 6, the worn slots.
            Assert.Contains("MoveGoods m_itemUID=9401 m_source=3 m_target=6", m_game.ServerLog);
            // The server's answer moves uid 9401 to container 6, slot 0.
            m_game.Server.Broadcast(new GS2U_UpdateEquipItem { m_equipInfo = new EquipItemInfo { m_itemUID = 9401, m_itemID = 40101, m_containerType = 6, m_index = 0, m_quality = 0 } });
            // Worn slot 0 now has an item and bag cell 0 has none.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(WornCell + "/Item(Clone)") != null && m_game.Host.Find(BagCell + "/Item(Clone)") == null, 5), m_game.Host.DescribeScreens());
            // The world model draws the sword in the main hand, the warrior's default off-hand gone.
            var skin = GameUtil.GetLocalPlayer().skin;
            // The right hand takes the sword's model.
            Assert.Equal("Prefab/role/sword_01", skin.GetPath(UniScene.SkinComponentsType.RightHand));
            // The left hand has no model.
            Assert.Null(skin.GetPath(UniScene.SkinComponentsType.LeftHand));

            // Tips of the worn sword.
            OpenTips(WornCell);
            // A worn piece's first button reads Take off.
            Assert.Equal("Take off", m_game.Label(Buttons + "ButtonOne/Text"));
            // Take off sends MoveGoods again.
            CharacterTestHelpers.Sends(m_game, "MoveGoods", () => CharacterTestHelpers.Click(m_game, Buttons + "ButtonOne"));
            // This time from 6 to 3.
            Assert.Contains("MoveGoods m_itemUID=9401 m_source=6 m_target=3", m_game.ServerLog);
            // The server's answer puts the sword back in bag cell 0.
            m_game.Server.Broadcast(new GS2U_UpdateEquipItem { m_equipInfo = new EquipItemInfo { m_itemUID = 9401, m_itemID = 40101, m_containerType = 3, m_index = 0, m_quality = 0 } });
            // Bag cell 0 has the sword again and worn slot 0 is empty.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(BagCell + "/Item(Clone)") != null && m_game.Host.Find(WornCell + "/Item(Clone)") == null, 5), m_game.Host.DescribeScreens());
            // The default off-hand model returns.
            Assert.Equal("Prefab/role/weapon_1_off", skin.GetPath(UniScene.SkinComponentsType.LeftHand)); // the default hands again

            // The boots' tips name their slot; the cap worn from its tips goes to the helmet slot.
            OpenTips(Info + "Right/Package/EquipPackage/Panel/Sprite/3");
            // The Boots type name of item 40801.
            Assert.Equal("Boots", m_game.Label("EquipTips/Anchor/Offset/Top/Type"));
            // The cap's tips replace the boots' tips.
            OpenTips(Info + "Right/Package/EquipPackage/Panel/Sprite/2");
            // Item 40501's type name is Helmet.
            Assert.Equal("Helmet", m_game.Label("EquipTips/Anchor/Offset/Top/Type"));
            // A mark so the count below sees only what this Wear sends.
            int wearCap = m_game.Mark();
            // Wear on the cap's tips sends MoveGoods.
            CharacterTestHelpers.Sends(m_game, "MoveGoods", () => CharacterTestHelpers.Click(m_game, Buttons + "ButtonOne"));
            // The cap's uid 19901 goes from the bag to worn.
            Assert.Contains("MoveGoods m_itemUID=19901 m_source=3 m_target=6", m_game.ServerLog);
            // Five frames for any further message to be sent.
            m_game.Host.Frames(5);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.ServerLog.Substring(wearCap), "MoveGoods")); // not the boots too, shown before in the same tips
            // The cap, an armour, then earrings, a ring and boots beside it: each in its own cell, the body still the armour.
            var worn = new (uint id, byte slot)[] { (40501, 1), (40201, 3), (40301, 2), (40401, 6), (40801, 7) };
            // Each piece is worn with uid 9400 + id, so the cap is 49901, in slots 1, 3, 2, 6 and
            // 7.
            foreach (var (id, slot) in worn)
                m_game.Server.Broadcast(new GS2U_UpdateEquipItem { m_equipInfo = new EquipItemInfo { m_itemUID = 9400 + id, m_itemID = id, m_containerType = 6, m_index = slot, m_quality = 0 } });
            // The worn slot cells, by slot number.
            const string Worn = Info + "Left/RoleBaseInfo/Equipment/List/";
            // Waits for slot 7, the last one sent, printing screens and errors if it never fills.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Worn + "7/Item(Clone)") != null, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // The role's properties, where each worn item id is kept.
            var props = GameUtil.GetLocalPlayer().props;
            foreach (var (id, slot) in worn)
            {
                // Each slot's cell holds an item.
                Assert.NotNull(m_game.Host.Find(Worn + slot + "/Item(Clone)"));
                // __EquipmentIDBegin + slot holds the id worn there, e.g. slot 3 holds 40201.
                Assert.Equal((int)id, props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin + slot));
            }
            // Breastplate holds the armour 40201, not the earrings or ring sent after it.
            Assert.Equal(40201, props.GetBaseProp<int>(RolebaseAttribute.Breastplate));
            // With the recast state of all eight slots, the worn cap's tips list its special properties.
            var init = new GS2U_EquipRecastInfoInit();
            // Recast state for slots 1 to 8, each with health 20 and the default mastery hit 12.
            for (int pos = 1; pos <= 8; pos++) init.m_recastInfoList.Add(Recast(pos, 20));
            // Sent once for all eight slots.
            m_game.Server.Broadcast(init);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // Tips of the cap worn in slot 1.
            OpenTips(Worn + "1");
            // The special properties header is listed.
            Assert.Contains("PageName(Clone) \"Special properties\"", m_game.Host.DescribeScreens());
            // "+12" is Recast's default mastery hit for the slot.
            Assert.Contains("Info(Clone)/Value \"+12\"", m_game.Host.DescribeScreens());
        }

        /// <summary>Clicks a bag cell until its piece's tips open (the first click may only select it).</summary>
        private void OpenTips(string cell)
        {
            // A first click on a cell not yet selected only selects it; the next opens its tips.
            bool open = m_game.IsOpen("EquipTips");
            // Whether tips were open is captured before the click, since the click may change it.
            CharacterTestHelpers.Click(m_game, cell);
            // When tips were already open, their being open afterwards does not show that this
            // cell's tips opened, so it clicks again; it also clicks again when the first click
            // only selected the cell.
            if (open || !m_game.IsOpen("EquipTips")) CharacterTestHelpers.Click(m_game, cell);
            // Waits for EquipTips, printing screens and errors if they never open.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("EquipTips"), 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
        }

        /// <summary>The server's worn equipment: a sword and an armour (a wand and a robe); the bag with the refining materials.</summary>
        private void WearTwo(uint weapon = 40101, uint body = 40201)
        {
            // Worn equipment is replaced by exactly these two pieces.
            var worn = new GS2U_InitEquip();
            // The weapon in worn slot 0, uid 9301; 40101 by default.
            worn.m_equipList.Add(new EquipItemInfo { m_itemUID = 9301, m_itemID = weapon, m_containerType = 6, m_index = 0, m_quality = 0 });
            // The body piece in worn slot 3, uid 9302; 40201 by default.
            worn.m_equipList.Add(new EquipItemInfo { m_itemUID = 9302, m_itemID = body, m_containerType = 6, m_index = 3, m_quality = 0 });
            // Sent before the bag.
            m_game.Server.Broadcast(worn);
            // An item bag of 30 cells with 25 open.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // Five of item 10003 in cell 0.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10003, m_itemUID = 9303, m_number = 5 });
            // Four of item 10002 in cell 1.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10002, m_itemUID = 9304, m_number = 4 });
            // Sent as the item bag.
            m_game.Server.Broadcast(bag);
            // Gold for the costs of the equipment pages.
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // 5000 gold.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 5000 });
            // And 5000 bind gold.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindGold, m_value = 5000 });
            // Both in one sync.
            m_game.Server.Broadcast(sync);
        }

        /// <summary>The sprites of a row of star gems, in order.</summary>
        private string Gems(string row) => string.Join(",", m_game.Host.Find(row).transform.Cast<UnityEngine.Transform>().Select(t => t.GetComponent<UISprite>().spriteName));

        [Fact]
        public void UpgradeAWeaponsStars()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The sword and the armour worn, with 5000 of both golds.
            WearTwo();
            // Replaces WearTwo's item bag with an empty one.
            m_game.Server.Broadcast(new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 }); // no books: a star below a breakthrough costs gold only
            // The star levels of the worn pieces.
            var stars = new GS2U_EquipUpStarInfoList();
            // Slot 0, the sword, at no stars.
            stars.m_equipUpStars.Add(new EquipUpStarInfo { m_pos = 0, m_level = 0 });
            // Slot 3, the armour, at no stars.
            stars.m_equipUpStars.Add(new EquipUpStarInfo { m_pos = 3, m_level = 0 });
            // Sent before the page opens.
            m_game.Server.Broadcast(stars);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // The equipment page.
            OpenInfo("Intensify");
            // The stars tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Toggles/UpStar");
            // Half a second for the tab to build.
            m_game.Host.Seconds(0.5f);
            // Worn slot 0, the sword.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Equipment/List/0");
            // The single upgrade button.
            Assert.Equal("Upgrade", m_game.Label(Info + "Center/Intensify/UpStar/UpStarOne/Label"));
            // The upgrade-all button.
            Assert.Equal("Upgrade all", m_game.Label(Info + "Center/Intensify/UpStar/UpStarAll/Label"));
            // Upgrade sends U2GS_EquipUpStar.
            CharacterTestHelpers.Sends(m_game, "U2GS_EquipUpStar", () => CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/UpStar/UpStarOne"));
            // The part's property rows.
            const string Props = Info + "Center/Intensify/UpStar/Part/AttributeList/List/";
            // Still +0: Sends checks only the request, and the server's answer comes next.
            Assert.Equal("+0", m_game.Label(Props + "Item0/CurValue"));
            // The part's title names the weapon.
            Assert.Equal("Weapon stars", m_game.Label(Info + "Center/Intensify/UpStar/Part/Title"));
            // The bonus of all parts at the next step.
            Assert.Equal("+5", m_game.Label(Info + "Center/Intensify/UpStar/All/AttributeList/Item0/NextValue")); // the all-parts bonus at the next step
            // The server's answer: success (m_res 0) and slot 0 at one star.
            m_game.Server.Broadcast(new GS2U_EquipUpStarRes { m_res = 0, m_type = 0, m_equipUpStarInfo = new EquipUpStarInfo { m_pos = 0, m_level = 1 } });
            // The first row reads +10 once the answer is applied.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Props + "Item0/CurValue") == "+10", 5), CharacterTestHelpers.Errors(m_game));
            // The second row reads +2.
            Assert.Equal("+2", m_game.Label(Props + "Item0(Clone)/CurValue"));
            // The star rows of the part and of the set of all parts.
            const string Up = Info + "Center/Intensify/UpStar/"; // the gems of one star, of two, and the set's none and one
            // The part now at one star: the first gem lit.
            Assert.Equal("Gem_0_1,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg", Gems(Up + "Part/CurLevel"));
            // The piece's own star row agrees.
            Assert.Equal("Gem_0_1,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg", Gems(Up + "Part/EquipItem/Level"));
            // The next level lights two gems.
            Assert.Equal("Gem_0_1,Gem_0_1,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg", Gems(Up + "Part/NextLevel"));
            // The set's row has no gem lit yet.
            Assert.Equal("Gem_0_Bg,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg", Gems(Up + "All/CurLevel"));
            // The set's next level lights one.
            Assert.Equal("Gem_0_1,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg,Gem_0_Bg", Gems(Up + "All/NextLevel"));
            // This local Rows hides the Rows method inside this test.
            const string Rows = Info + "Center/Intensify/UpStar/Part/AttributeList/"; // the rows of the part's base and random properties
            // The label text joins the part's name and "Base properties".
            Assert.Equal("WeaponBase properties", m_game.Label(Rows + "Base/Name"));
            // The random properties row is shown.
            Assert.True(m_game.Host.Find(Rows + "Random").activeInHierarchy);
            // The random row's label.
            Assert.Equal("WeaponRandom properties", m_game.Label(Rows + "Random/Name"));
            // One star gives +5.0%.
            Assert.Equal("+5.0%", m_game.Label(Rows + "Base/CurValue")); // one star raises them by 5%
            // The next star gives +10.0%, 5% more per star.
            Assert.Equal("+10.0%", m_game.Label(Rows + "Random/NextValue"));
            // Too little gold for the next star: the sources of gold show, not a star message.
            var broke = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // Gold to 0.
            broke.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 0 });
            // Bind gold to 0 too.
            broke.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindGold, m_value = 0 });
            // The sync applied before the next upgrade.
            m_game.Server.Broadcast(broke);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // A mark so the check below reads only what this click sends.
            int mark = m_game.Mark();
            // The upgrade with no gold.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/UpStar/UpStarOne");
            // The where-to-get screen opens for Gold.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Gold", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Its first source row reads Copy.
            Assert.Equal("Copy", m_game.Label("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)/Label"));
            // No star request was sent after the mark.
            Assert.DoesNotContain("U2GS_EquipUpStar", m_game.ServerLog.Substring(mark));
            // Closes the where-to-get screen.
            CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
        }

        [Fact]
        public void RefineAWeapon()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The sword and the armour worn, with gold.
            WearTwo();
            // Refining levels of the worn parts.
            var levels = new GS2U_EquipRefineLevel();
            // Type 0, the weapon, at 0.
            levels.m_equipRefines.Add(new EquipRefineLevel { m_type = 0, m_level = 0 });
            // Type 3, the body, at 0.
            levels.m_equipRefines.Add(new EquipRefineLevel { m_type = 3, m_level = 0 });
            // Sent before the page opens.
            m_game.Server.Broadcast(levels);
            // The sword at one star and the armour at none.
            var stars = new GS2U_EquipUpStarInfoList(); // the sword has a star
            stars.m_equipUpStars.Add(new EquipUpStarInfo { m_pos = 0, m_level = 1 });
            stars.m_equipUpStars.Add(new EquipUpStarInfo { m_pos = 3, m_level = 0 });
            // Sent before the tips are opened.
            m_game.Server.Broadcast(stars);
            // Half a second for both to be applied.
            m_game.Host.Seconds(0.5f);
            // Refine in the worn sword's tips (which list its star properties) opens the refining page on the sword.
            OpenInfo("Package");
            // Tips of the worn sword.
            OpenTips(Info + "Left/RoleBaseInfo/Equipment/List/0");
            // The type row names the warrior's weapon kind.
            Assert.Equal("Light sword", m_game.Label("EquipTips/Anchor/Offset/Top/Type")); // the warrior's weapon kind
            // Each shown clone row of the tips, as its label text and its Value label when it has
            // one.
            var lines = new List<string>();
            foreach (UnityEngine.Transform row in m_game.Host.Find("EquipTips/Anchor/Offset/Panel/Attribute").transform)
                if (row.gameObject.activeSelf && row.name.EndsWith("(Clone)"))
                    lines.Add(row.GetComponent<UILabel>().text + (row.Find("Value") == null ? "" : " " + row.Find("Value").GetComponent<UILabel>().text));
            // The index of the star properties header.
            int star = lines.IndexOf("Star properties");
            // The message lists every row if the header is missing.
            Assert.True(star >= 0, string.Join("; ", lines));
            // Only the rows after the header are searched, so the same text elsewhere in the tips
            // does not count.
            Assert.Contains("[6fbf00]Health[-] [6fbf00]+10[-]", lines.GetRange(star + 1, lines.Count - star - 1)); // the sword's one-star property
            // The one star adds 5% to the base.
            Assert.Contains("[6fbf00]WeaponBase properties[-] [6fbf00]+5.0%[-]", lines.GetRange(star + 1, lines.Count - star - 1)); // one star raises the base by 5%
            // ButtonTwo is Refine.
            CharacterTestHelpers.Click(m_game, "EquipTips/Anchor/Offset/btnRight/ButtonTwo");
            // Half a second for the page to switch.
            m_game.Host.Seconds(0.5f);
            // The refining page is shown.
            Assert.True(m_game.Host.Find(Info + "Center/Intensify/Refining").activeInHierarchy, m_game.Host.DescribeScreens());
            // It is on the weapon.
            Assert.Equal("Weapon refining", m_game.Label(Info + "Center/Intensify/Refining/Part/Title"));
            // Object names are mapped in order to the tabs' shown names.
            Assert.Equal(new[] { "Refine", "Stars", "Gems", "Recast", "Smelt" }, new[] { "Refining", "UpStar", "InlayGem", "Recast", "Smelt" }.Select(t => m_game.Label(Info + "Center/Intensify/Toggles/" + t + "/Name"))); // the equipment page's tabs
            // The weapon's refining level is +0.
            Assert.Equal("+0", m_game.Label(Info + "Center/Intensify/Refining/Part/CurLevel"));
            // This local Rows hides the Rows method inside this test.
            const string Rows = Info + "Center/Intensify/Refining/Part/AttributeList/";
            // The first row is Health.
            Assert.Equal("Health", m_game.Label(Rows + "Item0/Name"));
            // Its value at the next level is +20.
            Assert.Equal("+20", m_game.Label(Rows + "Item0/NextValue"));
            // The second row is Physical attack.
            Assert.Equal("Physical attack", m_game.Label(Rows + "Item0(Clone)/Name"));
            // The single refine button.
            Assert.Equal("Refine", m_game.Label(Info + "Center/Intensify/Refining/RefiningOne/Label"));
            // The refine-all button.
            Assert.Equal("Refine all", m_game.Label(Info + "Center/Intensify/Refining/RefiningAll/Label"));
            // Refine sends U2GS_EquipRefine.
            CharacterTestHelpers.Sends(m_game, "U2GS_EquipRefine", () => CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Refining/RefiningOne"));
            // The server's answer: type 0 at level 1.
            m_game.Server.Broadcast(new GS2U_EquipRefineResult { m_code = GameUtil.GetLocalPlayer().code, m_type = 0, m_level = 1 });
            // Waits for the level to read +1, printing what it shows instead.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Info + "Center/Intensify/Refining/Part/CurLevel") == "+1", 5),
                m_game.Label(Info + "Center/Intensify/Refining/Part/CurLevel") + CharacterTestHelpers.Errors(m_game));
            // Health's current value is now +20.
            Assert.Equal("+20", m_game.Label(Rows + "Item0/CurValue"));
            // Physical attack's is +5.
            Assert.Equal("+5", m_game.Label(Rows + "Item0(Clone)/CurValue"));
            // Refine in the worn armour's tips, with no refining material left: the where-to-get screen opens.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // Replaces the item bag with item 10001 (five) and item 10004 (four), without
            // WearTwo's 10003 and 10002.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9305, m_number = 5 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10004, m_itemUID = 9306, m_number = 4 });
            // The new item bag is sent.
            m_game.Server.Broadcast(bag);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // Back to the Package tab, where the worn slots are.
            CharacterTestHelpers.Click(m_game, "PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/Package");
            // Tips of the armour in worn slot 3.
            OpenTips(Info + "Left/RoleBaseInfo/Equipment/List/3");
            // ButtonTwo is Refine.
            CharacterTestHelpers.Click(m_game, "EquipTips/Anchor/Offset/btnRight/ButtonTwo");
            // Half a second for the page to switch.
            m_game.Host.Seconds(0.5f);
            // The refining page is on the armour.
            Assert.Equal("Armour refining", m_game.Label(Info + "Center/Intensify/Refining/Part/Title"));
            // Refine with no material in the bag.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Refining/RefiningOne");
            // The where-to-get screen opens for the Experience Book.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Experience Book", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Its first source row reads Copy.
            Assert.Equal("Copy", m_game.Label("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)/Label"));
            // Runs under career 201 and brings back the warrior after.
            AsCareer(201, () => // Refine in a mage's worn wand's tips opens the refining page on the wand
            {
                // The wand 50101 and robe 50201 worn in place of the sword and armour.
                WearTwo(50101, 50201);
                // Recast state of all eight slots.
                var init = new GS2U_EquipRecastInfoInit();
                for (int pos = 1; pos <= 8; pos++) init.m_recastInfoList.Add(Recast(pos, 20));
                // Sent before the tips are opened.
                m_game.Server.Broadcast(init);
                // Half a second for it to be applied.
                m_game.Host.Seconds(0.5f);
                // AsCareer closed every screen, so the bag page is opened again.
                OpenInfo("Package");
                // Tips of the worn wand.
                OpenTips(Info + "Left/RoleBaseInfo/Equipment/List/0");
                var kind = m_game.Host.Find("EquipTips/Anchor/Offset/Top/Type").GetComponent<UILabel>(); // a mage's own: not red
                // The kind reads Wand.
                Assert.Equal("Wand", kind.text);
                // Not red, since the wand is a mage's own weapon.
                Assert.NotEqual(UnityEngine.Color.red, kind.color);
                // ButtonTwo is Refine.
                CharacterTestHelpers.Click(m_game, "EquipTips/Anchor/Offset/btnRight/ButtonTwo");
                // Half a second for the page to switch.
                m_game.Host.Seconds(0.5f);
                // The refining page is on the weapon.
                Assert.Equal("Weapon refining", m_game.Label(Info + "Center/Intensify/Refining/Part/Title"));
                // The level 1 refined earlier still shows as Physical attack +5.
                Assert.Equal("Physical attack +5", m_game.Label(Rows + "Item0(Clone)/Name") + " " + m_game.Label(Rows + "Item0(Clone)/CurValue"));
            });
        }

        /// <summary>Runs act on fresh screens while the server syncs another class (201 a mage, 301 a ranger); the warrior again after.</summary>
        private void AsCareer(int career, System.Action act)
        {
            // Closes screens, syncs the career and waits 0.3 seconds so screens opened next read
            // the new career.
            void Sync(int c)
            {
                m_game.CloseScreens();
                var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
                sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Career, m_value = c });
                m_game.Server.Broadcast(sync);
                m_game.Host.Seconds(0.3f);
            }
            // The asked career first.
            Sync(career);
            // finally syncs 101 even when an assertion in act throws, so later tests keep the
            // warrior.
            try { act(); }
            finally { Sync(101); }
        }

        [Fact]
        public void UpgradeAnInlaidGem()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The sword and the armour worn, with gold.
            WearTwo();
            // Length of the error log now, so the check below reads only what is logged after it.
            int warnings = m_game.GameErrors.Length;
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 }; // one ruby more in the bag, and a fine ruby
            // One ruby (10021), uid 9305, in cell 0.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10021, m_itemUID = 9305, m_number = 1 });
            // One fine ruby (10022), uid 9304, in cell 1.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10022, m_itemUID = 9304, m_number = 1 });
            // The item bag with both.
            m_game.Server.Broadcast(bag);
            var gems = new GS2U_EquipGemInfos(); // rubies set in the sword's four open holes and the armour's
            // Slots 0 and 3, the sword and the armour.
            foreach (int part in new[] { 0, 3 })
            {
                // The gems of one worn piece.
                var piece = new EquipGemInfo { m_equipPos = part };
                // Rubies in holes 1 to 4.
                for (byte hole = 1; hole <= 4; hole++) piece.m_gemList.Add(new GemEmbedInfo { m_slot = hole, m_gemID = 10021 });
                // Added to the list of all pieces.
                gems.m_equipGemInfos.Add(piece);
            }
            // Sent before the page opens.
            m_game.Server.Broadcast(gems);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // The equipment page.
            OpenInfo("Intensify");
            // The gem tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Toggles/InlayGem");
            // The fine ruby is better than the rubies in the holes: the gem page's badge shows, and its check logged nothing.
            Assert.True(m_game.Host.Find(Info + "Center/Intensify/Toggles/InlayGem/Prompt").activeInHierarchy, CharacterTestHelpers.Errors(m_game));
            // The check logged no failure since the mark.
            Assert.DoesNotContain("check of EquipInlay failed", m_game.GameErrors.Substring(warnings));
            // Worn slot 0, the sword.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Equipment/List/0");
            // Hole0 is hole 1.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/InlayGem/Holes/Hole0");
            // The gem upgrade panel opens.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("InlayGemUpPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // The gem in the hole is a Ruby.
            Assert.Equal("Ruby", m_game.Label("InlayGemUpPanel/PreGem/Name"));
            // Green 2 of 2: the ruby in the hole and the one in the bag.
            Assert.Equal("[00ff00]2[-]/2", m_game.Label("InlayGemUpPanel/PreGem/Num"));
            // The gem it becomes is a Fine Ruby.
            Assert.Equal("Fine Ruby", m_game.Label("InlayGemUpPanel/NextGem/Name"));
            // Its value is +120.
            Assert.Equal("+120", m_game.Label("InlayGemUpPanel/NextGem/Desc"));
            // The button reads Upgrade.
            Assert.Equal("Upgrade", m_game.Label("InlayGemUpPanel/UpButton/Label"));
            // Upgrade sends U2GS_GemOperate.
            CharacterTestHelpers.Sends(m_game, "U2GS_GemOperate", () => CharacterTestHelpers.Click(m_game, "InlayGemUpPanel/UpButton"));
            // Hole0 is sent as m_gemPos=1.
            Assert.Contains("m_gemPos=1", m_game.ServerLog);
            // The server's answer for the sword's slot 0.
            var up = new GS2U_EquipGemInfoUpdate { m_equipGemInfo = new EquipGemInfo { m_equipPos = 0 } };
            // Hole 1 now holds a fine ruby.
            up.m_equipGemInfo.m_gemList.Add(new GemEmbedInfo { m_slot = 1, m_gemID = 10022 });
            // Hole 2 keeps its ruby.
            up.m_equipGemInfo.m_gemList.Add(new GemEmbedInfo { m_slot = 2, m_gemID = 10021 });
            // The update is sent.
            m_game.Server.Broadcast(up);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // Hole 1 again.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/InlayGem/Holes/Hole0");
            // The panel now shows the Fine Ruby.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("InlayGemUpPanel/PreGem/Name") == "Fine Ruby", 5), CharacterTestHelpers.Errors(m_game));
            // The bag's ruby spent: the ruby left in hole 2 is one short, and Up opens the ruby's sources.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9305");
            // The bag's ruby 9305 is deleted just before.
            m_game.Host.Seconds(0.3f);
            // Hole1 is hole 2, which keeps a ruby.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/InlayGem/Holes/Hole1");
            // Red 1 of 2: only the ruby in the hole is left.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("InlayGemUpPanel/PreGem/Num") == "[ff0000]1[-]/2", 5), CharacterTestHelpers.Errors(m_game));
            // The same hole picked again on the open panel: still one short, so Up still opens the sources.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/InlayGem/Holes/Hole1");
            // The same hole clicked again on the open panel.
            m_game.Host.Seconds(0.3f);
            // Still red 1 of 2.
            Assert.Equal("[ff0000]1[-]/2", m_game.Label("InlayGemUpPanel/PreGem/Num"));
            // Upgrade still sends U2GS_GemOperate.
            CharacterTestHelpers.Sends(m_game, "U2GS_GemOperate", () => CharacterTestHelpers.Click(m_game, "InlayGemUpPanel/UpButton"));
            // And the sources of a ruby open.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Ruby", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Each source row's label, in order.
            var sources = new List<string>();
            foreach (UnityEngine.Transform row in m_game.Host.Find("ItemJumpPanel/Anchor/Offset/Tips").transform)
                sources.Add(row.Find("Label").GetComponent<UILabel>().text);
            // Two sources.
            Assert.Equal("Daily List, Mining", string.Join(", ", sources));
            // Closes the where-to-get screen.
            CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
        }

        /// <summary>The recast state of a slot: its health and attack properties, and two special (mastery) ones.</summary>
        private static RecastPosInfo Recast(int pos, int health, int hit = 12)
        {
            // A recast value of 60, below the 80 at which the third mastery property unlocks.
            var info = new RecastPosInfo { m_equipPos = pos, m_recastVal = 60 };
            // Health (key 135) at health out of 100.
            info.m_recastInfo.Add(new RecastPropInfo { m_pos = 1, m_propIndex = 135, m_propValue = health, m_propValMax = 100 });
            // Attack (key 136) at 5 out of 50.
            info.m_recastInfo.Add(new RecastPropInfo { m_pos = 2, m_propIndex = 136, m_propValue = 5, m_propValMax = 50 });
            // Mastery hit (key 140) at hit out of 100; 12 by default.
            info.m_recastInfo_ext.Add(new RecastPropInfo { m_pos = 1, m_propIndex = 140, m_propValue = hit, m_propValMax = 100 });
            // Mastery critical (key 141) at 5 out of 50.
            info.m_recastInfo_ext.Add(new RecastPropInfo { m_pos = 2, m_propIndex = 141, m_propValue = 5, m_propValMax = 50 });
            // The caller adds it to a list or sends it alone.
            return info;
        }

        [Fact]
        public void RecastAWeapon()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The sword and the armour worn, with gold.
            WearTwo();
            // Recast state for all slots.
            var init = new GS2U_EquipRecastInfoInit();
            // Slots 1 to 8, each with health 20.
            for (int pos = 1; pos <= 8; pos++) init.m_recastInfoList.Add(Recast(pos, 20)); // the server sends all eight slots
            // Sent before the page opens.
            m_game.Server.Broadcast(init);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // The equipment page.
            OpenInfo("Intensify");
            // The recast tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Toggles/Recast");
            // Worn slot 0, the sword.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Equipment/List/0");
            // The recast property rows.
            const string Props = Info + "Center/Intensify/Recast/Property/Down/";
            // The title names the weapon.
            Assert.Equal("Weapon bonus", m_game.Label(Info + "Center/Intensify/Recast/Property/Up/Title"));
            // The first row is Health.
            Assert.Equal("Health", m_game.Label(Props + "Progress0"));
            // Health 20 of 100.
            Assert.Equal("20/100", m_game.Label(Props + "Progress0/ProgressLabel"));
            // Attack 5 of 50.
            Assert.Equal("5/50", m_game.Label(Props + "Progress1/ProgressLabel"));
            // The button reads Recast.
            Assert.Equal("Recast", m_game.Label(Info + "Center/Intensify/Recast/Property/Enchanting/Label"));
            // The second tab reads Mastery.
            Assert.Equal("Mastery", m_game.Label(Info + "Center/Intensify/Recast/Toggles/Mastery/Name"));
            Assert.True(m_game.Host.Find(Info + "Center/Intensify/Recast/Toggles/Property").GetComponent<UIToggle>().value); // the page open is the tab lit
            // Recast sends U2GS_EquipRecast.
            CharacterTestHelpers.Sends(m_game, "U2GS_EquipRecast", () => CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Recast/Property/Enchanting"));
            // Worn slot 0 is sent as m_equipPos=1.
            Assert.Contains("m_equipPos=1", m_game.ServerLog);
            // The server's answer: health 35 for slot 1.
            m_game.Server.Broadcast(new GS2U_EquipRecastInfo { m_recastInfo = Recast(1, 35), m_recastType = 1, m_score = 1 });
            // Waits for 35/100.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Props + "Progress0/ProgressLabel") == "35/100", 5), CharacterTestHelpers.Errors(m_game));
            // The change shown is +15, 35 − 20.
            Assert.Equal("+15", m_game.Label(Props + "Progress0/AddVal"));
            const string Mastery = Info + "Center/Intensify/Recast/Mastery/";
            // The Mastery tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Recast/Toggles/Mastery");
            // Only one tab is on.
            Assert.False(m_game.Host.Find(Info + "Center/Intensify/Recast/Toggles/Property").GetComponent<UIToggle>().value); // one tab lit
            // The first mastery property is Hit.
            Assert.Equal("Hit", m_game.Label(Mastery + "Property0/Property/Title"));
            // At 12.
            Assert.Equal("12", m_game.Label(Mastery + "Property0/Property/Val"));
            // The second is Critical.
            Assert.Equal("Critical", m_game.Label(Mastery + "Property1/Property/Title"));
            // The third is locked: the recast value 60 is below 80.
            Assert.Equal("Unlocks at recast value 80", m_game.Label(Mastery + "Property2/LockLabel"));
            // The mastery recast sends U2GS_EquipRecastAdvance.
            CharacterTestHelpers.Sends(m_game, "U2GS_EquipRecastAdvance", () => CharacterTestHelpers.Click(m_game, Mastery + "Enchanting"));
            // The server's answer: mastery hit 20.
            m_game.Server.Broadcast(new GS2U_EquipRecastInfo { m_recastInfo = Recast(1, 35, 20), m_recastType = 2, m_score = 1 });
            // Waits for 20.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Mastery + "Property0/Property/Val") == "20", 5), CharacterTestHelpers.Errors(m_game));
            // The change shown is +8, 20 − 12.
            Assert.Equal("+8", m_game.Label(Mastery + "Property0/Property/Change"));
            // Back to the property tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Recast/Toggles/Property");
            // Runs under career 301 and brings back the warrior after.
            AsCareer(301, () => // a ranger's recast page lists the slot's properties too, and recasts
            {
                // AsCareer closed every screen, so the page is opened again.
                OpenInfo("Intensify");
                // The recast tab.
                CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Toggles/Recast");
                // Worn slot 0.
                CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Equipment/List/0");
                // The earlier answer's health 35 of 100.
                Assert.Equal("Health 35/100", m_game.Label(Props + "Progress0") + " " + m_game.Label(Props + "Progress0/ProgressLabel"));
                // Recast still sends its request.
                CharacterTestHelpers.Sends(m_game, "U2GS_EquipRecast", () => CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Recast/Property/Enchanting"));
            });
        }

        /// <summary>The role's wing level as the server syncs it (the wing screen reads PriProp_ClosetLevel).</summary>
        private void WingLevel(int level)
        {
            // A sync for the local player's code.
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // PriProp_ClosetLevel is the wing level the wing screen reads.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_ClosetLevel, m_value = level });
            // And 5000 bind gold in the same sync.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindGold, m_value = 5000 });
            // Sent to the client.
            m_game.Server.Broadcast(sync);
            // 0.3 seconds for it to be applied.
            m_game.Host.Seconds(0.3f);
        }

        /// <summary>The server's word of the wing look worn (0 none).</summary>
        private void Worn(int level)
        {
            // A sync for the local player's code.
            var sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // WingLevel is the look worn; 0 is none.
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.WingLevel, m_value = level });
            // Sent without a wait; callers wait on what they check.
            m_game.Server.Broadcast(sync);
        }

        [Fact]
        public void FeedTheWing()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // An item bag of 30 cells with 25 open.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // Five of item 10014, the Wing Feather fed below.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10014, m_itemUID = 9401, m_number = 5 });
            // Two of item 10002.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10002, m_itemUID = 9402, m_number = 2 });
            // Sent before the wing page opens.
            m_game.Server.Broadcast(bag);
            // Wing level 1 and bind gold.
            WingLevel(1);
            // finally syncs back no look worn and wing level 0.
            try
            {
                // Menu opens the wing page from the System menu and waits for WingPanel.
                CharacterTestHelpers.Menu<WingPanel>(m_game, "Wing");
                // The page's right half.
                const string Right = "WingPanel/Anchor/Offset/Right/";
                // The first feather row.
                Assert.Equal("Wing Feather", m_game.Label(Right + "ItemAdd/ListPoint1/0/Label"));
                // The second feather row.
                Assert.Equal("Golden Feather", m_game.Label(Right + "ItemAdd/ListPoint1/1/Label"));
                // The first property is Health.
                Assert.Equal("Health", m_game.Label(Right + "PropList/Panel/0/Desc"));
                // +100 at level 1.
                Assert.Equal("+100", m_game.Label(Right + "PropList/Panel/0/Value"));
                // 150 at the next level.
                Assert.Equal("150", m_game.Label(Right + "PropList/Panel/0/Next/Value"));
                // The second property is +10.
                Assert.Equal("+10", m_game.Label(Right + "PropList/Panel/1/Value"));
                // A look's row and the Up arrow pick the look shown: its row lights.
                const string Looks = "WingPanel/Anchor/Offset/ShowList/";
                // Row 0.
                CharacterTestHelpers.Click(m_game, Looks + "List/0");
                // The Up arrow.
                CharacterTestHelpers.Click(m_game, Looks + "Up");
                // Row 0 again.
                CharacterTestHelpers.Click(m_game, Looks + "List/0");
                // Two frames for the toggles to update.
                m_game.Host.Frames(2);
                // Row 0 is on.
                Assert.True(m_game.Host.Find(Looks + "List/0").GetComponent<UIToggle>().value, CharacterTestHelpers.Errors(m_game));
                // Its selection sprite is fully shown.
                Assert.Equal(1f, m_game.Host.Find(Looks + "List/0/Select").GetComponent<UISprite>().alpha);
                Assert.True(m_game.Host.Find("WingPanel/Anchor/Offset/Dress/Up").activeInHierarchy); // look 1: Wear
                // The look shows its wing's model (wing row 1's) beside the ring.
                var left = m_game.Host.Find("WingPanel/Anchor/Offset/Left").transform;
                // shown is lazy, so each RunUntil check reads the children anew.
                var shown = Enumerable.Range(0, left.childCount).Select(i => left.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.name);
                // Waits for a model from wing row 1, listing the shown children if it never comes.
                Assert.True(m_game.Host.RunUntil(() => shown.Any(n => n.StartsWith("Prefab/role/wing/wing_1_")), 5), string.Join(", ", shown) + CharacterTestHelpers.Errors(m_game));
                CharacterTestHelpers.Click(m_game, Right + "ItemAdd/ListPoint1/1"); // a feather not held: feeding it opens its sources
                // Feed with the Golden Feather chosen.
                CharacterTestHelpers.Click(m_game, Right + "ExpAdd/1");
                // The where-to-get screen opens for it.
                Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Golden Feather", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
                // Each source row's label, in order.
                var sources = new List<string>();
                foreach (UnityEngine.Transform row in m_game.Host.Find("ItemJumpPanel/Anchor/Offset/Tips").transform)
                    sources.Add(row.Find("Label").GetComponent<UILabel>().text);
                // One source.
                Assert.Equal("Daily List", string.Join(", ", sources));
                // Closes the where-to-get screen.
                CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
                // Closes screens before opening the page again.
                m_game.CloseScreens(); // the page again, its feathers listed
                // The wing page again.
                CharacterTestHelpers.Menu<WingPanel>(m_game, "Wing");
                // Row 0, the Wing Feather.
                CharacterTestHelpers.Click(m_game, Right + "ItemAdd/ListPoint1/0"); // the feed item
                // The feed button reads Feed.
                Assert.Equal("Feed", m_game.Label(Right + "ExpAdd/1/Label"));
                // Stop is hidden while no auto feed runs.
                Assert.False(m_game.Host.Find(Right + "ExpAdd/Auto/Stop").activeSelf); // not feeding: Auto feed only
                // Feed sends U2GS_WingRise.
                CharacterTestHelpers.Sends(m_game, "U2GS_WingRise", () => CharacterTestHelpers.Click(m_game, Right + "ExpAdd/1"));
                // With the Wing Feather's id 10014.
                Assert.Contains("m_itemID=10014", m_game.ServerLog);
                // The server's answer: level 1 with 5 experience.
                m_game.Server.Command("GS2U_WingRise m_level=1 m_exp=5");
                // 5 of 10.
                Assert.True(m_game.Host.RunUntil(() => m_game.Label("WingPanel/Anchor/Offset/Left/Exp/ExpDislay/ExpDesc") == "5/10", 5), CharacterTestHelpers.Errors(m_game));
                // Level 2 with 0 experience.
                m_game.Server.Command("GS2U_WingRise m_level=2 m_exp=0"); // the next level: its slot on the ring lights up
                // 0 of 20.
                Assert.True(m_game.Host.RunUntil(() => m_game.Label("WingPanel/Anchor/Offset/Left/Exp/ExpDislay/ExpDesc") == "0/20", 5), CharacterTestHelpers.Errors(m_game));
                // Health is now +150, the next value shown at level 1.
                Assert.Equal("+150", m_game.Label(Right + "PropList/Panel/0/Value"));
                // Wear the first look: the server's answer turns Wear into Take off, which takes it off.
                CharacterTestHelpers.Sends(m_game, "U2GS_ChangeWingLevel m_level=1", () => CharacterTestHelpers.Click(m_game, "WingPanel/Anchor/Offset/Dress"));
                // The server's word that look 1 is worn.
                Worn(1);
                // Waits for Take off.
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("WingPanel/Anchor/Offset/Dress/Down").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
                // Wear is hidden.
                Assert.False(m_game.Host.Find("WingPanel/Anchor/Offset/Dress/Up").activeSelf);
                // Take off asks for look 0.
                CharacterTestHelpers.Sends(m_game, "U2GS_ChangeWingLevel m_level=0", () => CharacterTestHelpers.Click(m_game, "WingPanel/Anchor/Offset/Dress"));
            }
            finally
            {
                // No look worn.
                Worn(0);
                // Wing level 0.
                WingLevel(0);
            }
        }

        [Fact]
        public void LevelUpTheGodWeapon()
        {
            // God weapon state for the role.
            var init = new GS2U_InitGodWeapon();
            // Weapon 1 at level 1 with its skill at level 1.
            init.m_infos.Add(new GodWeaponInfo { m_weaponID = 1, m_weaponLevel = 1, m_skillLevel = 1 });
            // Weapon 2 at level 0, not yet awakened.
            init.m_infos.Add(new GodWeaponInfo { m_weaponID = 2, m_weaponLevel = 0, m_skillLevel = 0 });
            // The state is broadcast while the role's first map loads.
            m_game.EnterWorld(() => m_game.Server.Broadcast(init)); // sent while the role's first map loads
            // WearTwo is called for its 5000 gold.
            WearTwo(); // gold for the cost
            // An item bag of 30 cells with 25 open.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            // One shard (10015).
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10015, m_itemUID = 9501, m_number = 1 });
            // One of item 10002.
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10002, m_itemUID = 9502, m_number = 1 });
            // Sent before the page opens.
            m_game.Server.Broadcast(bag);
            // The god weapon page from the System menu.
            CharacterTestHelpers.Menu<WeaponImprovePanel>(m_game, "WeaponImprove");
            // This local Info hides the class's Info inside this test.
            const string Info = "WeaponImprovePanel/Anchor/Offset/Content/BaseInfo/";
            // One shard of two: Level up opens where a shard is got.
            CharacterTestHelpers.Click(m_game, Info + "LvUp/Buttons/WeaponImpro");
            // The where-to-get screen opens for the Divine Shard.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName") == "Divine Shard", 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Its first source row reads Copy.
            Assert.Equal("Copy", m_game.Label("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)/Label"));
            // The whole log holds no level-up request.
            Assert.DoesNotContain("U2GS_LevelUpGodWeapon", m_game.ServerLog);
            // Closes the where-to-get screen.
            CharacterTestHelpers.Click(m_game, "ItemJumpPanel/Anchor/Offset/CloseBtn");
            // The same message with two shards in cell 0.
            bag.m_itemList[0].m_number = 2;
            // Sent again.
            m_game.Server.Broadcast(bag);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // Clone1 is weapon 1.
            CharacterTestHelpers.Click(m_game, "WeaponImprovePanel/Anchor/Offset/ChangeButton/Clone1");
            // Weapon 1 is the Sun Blade.
            Assert.Equal("Sun Blade", m_game.Label(Info + "Skill/Title"));
            // Its skill is Solar Flare.
            Assert.Equal("Solar Flare", m_game.Label(Info + "Skill/SkillName"));
            // Two spaces in "Level  1", as the label shows it.
            Assert.Equal("Level  1", m_game.Label(Info + "Level"));
            // The next level.
            Assert.Equal("Level  2", m_game.Label(Info + "NextLevel"));
            // 2 of 2 shards.
            Assert.Equal("2/2", m_game.Label(Info + "LvUp/Cost2"));
            // The button reads Level up.
            Assert.Equal("Level up", m_game.Label(Info + "LvUp/Buttons/WeaponImpro/Label"));
            // The first stat is Health.
            Assert.Equal("Health", m_game.Label(Info + "Props/0/Name")); // the warrior's stats, now and at the next level
            // 100 now.
            Assert.Equal("100", m_game.Label(Info + "Props/0/Value1"));
            // 200 at the next level.
            Assert.Equal("200", m_game.Label(Info + "Props/0/Value2"));
            // The second stat is Physical attack.
            Assert.Equal("Physical attack", m_game.Label(Info + "Props/1/Name"));
            // 40 at the next level.
            Assert.Equal("40", m_game.Label(Info + "Props/1/Value2"));
            // Level up sends U2GS_LevelUpGodWeapon.
            CharacterTestHelpers.Sends(m_game, "U2GS_LevelUpGodWeapon", () => CharacterTestHelpers.Click(m_game, Info + "LvUp/Buttons/WeaponImpro"));
            // For weapon 1.
            Assert.Contains("m_weaponID=1", m_game.ServerLog);
            // The server's answer: weapon 1 at level 2.
            m_game.Server.Command("GS2U_LevelUpGodWeaponResult m_weaponID=1 m_weaponLevel=2");
            // Level 2 shows as the maximum.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Info + "Level") == "Level  2[00ff00](Max level)[-]", 5), m_game.Label(Info + "Level") + CharacterTestHelpers.Errors(m_game));
            // Skill 40001 is in the role's skills.
            Assert.True(PelnoTra.LPersistentData.skillStatus.Contains(40001u)); // the Sun Blade's skill is the role's
            // Clone2 is weapon 2.
            CharacterTestHelpers.Click(m_game, "WeaponImprovePanel/Anchor/Offset/ChangeButton/Clone2");
            // Weapon 2 is the Moon Staff.
            Assert.Equal("Moon Staff", m_game.Label(Info + "Skill/Title"));
            // Its button reads Awaken.
            Assert.Equal("Awaken", m_game.Label("WeaponImprovePanel/Anchor/Offset/Content/BaseDesc/ActiveBtn/Label"));
            // Awaken asks for confirmation.
            CharacterTestHelpers.Click(m_game, "WeaponImprovePanel/Anchor/Offset/Content/BaseDesc/ActiveBtn"); // not yet awakened
            // The box is up once its OK button exists.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), CharacterTestHelpers.Errors(m_game));
            // The text starts with the count of 3 shards.
            Assert.StartsWith("Use 3 [", m_game.Label("MessageBoxPanel/Anchor/Offset/Label"));
            // And ends with the shard's name.
            Assert.EndsWith("]Divine Shard[-] to awaken this god weapon?", m_game.Label("MessageBoxPanel/Anchor/Offset/Label"));
            // Confirming sends U2GS_LevelUpGodWeapon.
            CharacterTestHelpers.Sends(m_game, "U2GS_LevelUpGodWeapon", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            // For weapon 2.
            Assert.Contains("m_weaponID=2", m_game.ServerLog);
            // The awakening page: the warrior's god weapon model, its skill's name and words.
            const string Wake = "WeaponImprovePanel/Anchor/Offset/Content2/";
            // The awakening page.
            CharacterTestHelpers.Click(m_game, Wake + "Top/WeaponBtn");
            // The skill is Titan Form.
            Assert.Equal("Titan Form", m_game.Label(Wake + "BaseInfo/Skill/Name"));
            // Its words.
            Assert.StartsWith("Takes the god weapon's shape", m_game.Label(Wake + "BaseInfo/Skill/Desc"));
            // Unlocks at level 1.
            Assert.Equal("Unlocks at level 1", m_game.Label(Wake + "Name"));
            // The model holder.
            UnityEngine.Transform model = m_game.Host.Find(Wake + "Model/Model").transform;
            // One child, the god weapon model.
            Assert.True(model.childCount == 1 && model.GetChild(0).name.StartsWith("Prefab/role/weapon/godweapon_1"), "no god weapon model");
            // Closes the god weapon page.
            CharacterTestHelpers.Click(m_game, "WeaponImprovePanel/Anchor/Offset/CloseButton");
        }

        [Fact]
        public void SetTheAutoResolveFilter()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The equipment page's Smelt tab lists the worn sword's rolled properties, each with the range it can roll.
            var worn = new GS2U_InitEquip();
            // The sword worn in slot 0.
            var sword = new EquipItemInfo { m_itemUID = 9301, m_itemID = 40101, m_containerType = 6, m_index = 0 };
            // Type 1, base health 10.
            sword.m_equipProps.Add(new EquipProp { m_propType = 1, m_propKey = 135, m_propValue = 10 });
            // Type 2, rolled health 30.
            sword.m_equipProps.Add(new EquipProp { m_propType = 2, m_propKey = 135, m_propValue = 30 });
            // Type 2, rolled attack 5.
            sword.m_equipProps.Add(new EquipProp { m_propType = 2, m_propKey = 136, m_propValue = 5 });
            // The sword is the only piece worn.
            worn.m_equipList.Add(sword);
            // Sent before the page opens.
            m_game.Server.Broadcast(worn);
            // Half a second for it to be applied.
            m_game.Host.Seconds(0.5f);
            // The equipment page.
            OpenInfo("Intensify");
            // The Smelt tab.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Toggles/Smelt");
            // Worn slot 0.
            CharacterTestHelpers.Click(m_game, Info + "Center/Intensify/Equipment/List/0");
            // The rolled property lines.
            const string Lines = Info + "Center/Intensify/Smelt/Lines/";
            // Health 30 with its range 10 to 50, and the line shown.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Lines + "Line0") == "Health 30 (10-50)" && m_game.Host.Find(Lines + "Line0").activeInHierarchy, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
            // Attack 5 with its range 2 to 8.
            Assert.Equal("Physical attack 5 (2-8)", m_game.Label(Lines + "Line1"));
            // A third line is hidden: only the two type 2 rolls are listed.
            Assert.False(m_game.Host.Find(Lines + "Line2").activeSelf);
            // No piece worn.
            m_game.Server.Broadcast(new GS2U_InitEquip());
            // The bag page.
            OpenInfo("Package");
            // The Equipment tab.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/Toggles/Equipment");
            // The button reads Smelt.
            Assert.Equal("Smelt", m_game.Label(Info + "Right/Package/EquipPackage/decompose/Label"));
            // Smelt opens the smelt screen.
            CharacterTestHelpers.Click(m_game, Info + "Right/Package/EquipPackage/decompose");
            // ResolvePanel opens.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ResolvePanel"), 5), CharacterTestHelpers.Errors(m_game));
            // Its button reads Settings.
            Assert.Equal("Settings", m_game.Label("ResolvePanel/Anchor/Setting/Label"));
            // Settings opens the filter.
            CharacterTestHelpers.Click(m_game, "ResolvePanel/Anchor/Setting");
            // ResolveSettingPanel opens.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ResolveSettingPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // The quality row objects, white to orange.
            string[] rows = { "Item", "1", "2", "3", "4" }; // the rows, white to orange
            // Their labels, in order.
            Assert.Equal(new[] { "White", "Green", "Blue", "Purple", "Yellow" }, rows.Select(r => m_game.Label("ResolveSettingPanel/QualityList/" + r + "/Text")));
            // The button reads OK.
            Assert.Equal("OK", m_game.Label("ResolveSettingPanel/OK/Label"));
            // The row for gear stronger than worn.
            Assert.Equal("Include gear stronger than worn", m_game.Label("ResolveSettingPanel/HightPower/Label"));
            // The Blue and Purple rows.
            string[] two = { "ResolveSettingPanel/QualityList/2", "ResolveSettingPanel/QualityList/3" };
            // Their values now.
            bool[] was = two.Select(r => m_game.Host.Find(r).GetComponent<UIToggle>().value).ToArray();
            // Clicking each flips it.
            foreach (string r in two) CharacterTestHelpers.Click(m_game, r);
            // OK closes the filter.
            CharacterTestHelpers.Click(m_game, "ResolveSettingPanel/OK");
            // Waits for it to close.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ResolveSettingPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // The filter again.
            CharacterTestHelpers.Click(m_game, "ResolvePanel/Anchor/Setting"); // the filter is kept
            // Waits for it to open.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ResolveSettingPanel"), 5), CharacterTestHelpers.Errors(m_game));
            // Both values are flipped from what they were.
            Assert.Equal(was.Select(w => !w), two.Select(r => m_game.Host.Find(r).GetComponent<UIToggle>().value));
            // Flips them back so the filter is as found.
            foreach (string r in two) CharacterTestHelpers.Click(m_game, r);
            // OK.
            CharacterTestHelpers.Click(m_game, "ResolveSettingPanel/OK");
            // Closes the smelt screen.
            CharacterTestHelpers.Click(m_game, "ResolvePanel/Anchor/BtnClose");
            // Three frames for it to close.
            m_game.Host.Frames(3);
            // The filter closed with it.
            Assert.False(m_game.IsOpen("ResolveSettingPanel"));
        }

        /// <summary>The trial's end opens the career screen; its skill page names each skill's
        /// kind in the Type row (skill.tsv SkillInfo_sp), and the change is sent and taken.</summary>
        [Fact]
        public void ChangeCareerAtTheEndOfTheTrial()
        {
            // The role enters as earlier tests left it.
            m_game.EnterWorld();
            // The role's tasks.
            var tasks = new GS2U_TaskList(); // the main thread is at the trial of arms: go and see the elder
            // Task 9 at 0 of 1.
            tasks.m_list.Add(new taskInfo { m_taskID = 9, m_curNumber = 0, m_maxNumber = 1 });
            // Task 2 at 1 of 3.
            tasks.m_list.Add(new taskInfo { m_taskID = 2, m_curNumber = 1, m_maxNumber = 3 });
            // Sent before the task book opens.
            m_game.Server.Broadcast(tasks);
            // The role's position, for placing the NPCs.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // NPCs 5001 and 5002 near the role.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new System.Collections.Generic.List<LookInfoNpc> {
                new LookInfoNpc { m_code = 5001, m_id = 1, m_x = at.x + 4, m_y = at.y + 3 },
                new LookInfoNpc { m_code = 5002, m_id = 2, m_x = at.x + 3, m_y = at.y + 8 } } });
            // finally puts back the warrior, task 9 and the NPCs.
            try
            {
                // Half a second for the task and NPCs to be applied.
                m_game.Host.Seconds(0.5f);
                // The task book.
                CharacterTestHelpers.Click(m_game, "TaskTipsPanel/Anchor/TaskBtn"); // the task book, on the main thread
                // Waits for the main task's title.
                Assert.True(m_game.Host.RunUntil(() => m_game.Label("TaskPanel/PanelOffset/Switch/Main/TaskTitle") == "The Trial of Arms", 5), CharacterTestHelpers.Errors(m_game));
                // Go.
                CharacterTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Switch/Main/GetBtn");
                // Waits for the career screen, with a limit of 10.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("TransferPanel"), 10), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
                // The career description.
                const string Desc = "TransferPanel/Trans/CareerDesc/";
                // Knight.
                Assert.Equal("Knight", m_game.Label(Desc + "Bottom/CareerName"));
                // The transfer button's text.
                Assert.Equal("Become a Knight", m_game.Label(Desc + "Right/Transfer/Text"));
                // The Knight's weapon.
                Assert.Equal("Sword and shield", m_game.Label(Desc + "Right/Title/Text"));
                // The Berserker's row, 103.
                Assert.NotNull(m_game.Host.Find("TransferPanel/Trans/CareerTurntable/offset/CareerList/103")); // the other path
                // Each entry is an id and a name.
                foreach (string career in new[] { "103 Berserker", "102 Knight" }) // a tap on a path turns the wheel to it
                {
                    // Split(' ')[0] is the id.
                    CharacterTestHelpers.Click(m_game, "TransferPanel/Trans/CareerTurntable/offset/CareerList/" + career.Split(' ')[0]);
                    // Split(' ')[1] is the name.
                    Assert.True(m_game.Host.RunUntil(() => m_game.Label(Desc + "Bottom/CareerName") == career.Split(' ')[1], 3), m_game.Label(Desc + "Bottom/CareerName") + CharacterTestHelpers.Errors(m_game));
                }
                // The Knight's skills.
                CharacterTestHelpers.Click(m_game, Desc + "Right/ShowSkill"); // the Knight's own skills
                // The skill page.
                const string Skill = "TransferPanel/Trans/ShowSkill/";
                // The first skill.
                Assert.Equal("Guard Strike", m_game.Label(Skill + "SkillDesc/SkillName"));
                // Its kind.
                Assert.Equal("Normal attack", m_game.Label(Skill + "SkillDesc/Type/Value"));
                // The second skill.
                CharacterTestHelpers.Click(m_game, Skill + "SkillTurntable/SkillList/0(Clone)"); // the second skill
                // Shield Wall.
                Assert.Equal("Shield Wall", m_game.Label(Skill + "SkillDesc/SkillName"));
                // Its kind.
                Assert.Equal("Active skill", m_game.Label(Skill + "SkillDesc/Type/Value"));
                // The first skill is off.
                Assert.False(m_game.Host.Find(Skill + "SkillTurntable/SkillList/0").GetComponent<UIToggle>().value); // one skill selected at a time
                // The Berserker's three skills, then the Knight's two: a tap on the third slot leaves the Knight's skill shown.
                foreach (string career in new[] { "103 Cleave", "102 Guard Strike" })
                {
                    // The id is the first three characters.
                    CharacterTestHelpers.Click(m_game, "TransferPanel/Trans/CareerTurntable/offset/CareerList/" + career.Split(' ')[0]);
                    // Substring(4) drops "103 ", so "Guard Strike" stays whole where Split(' ')[1]
                    // would give "Guard".
                    Assert.True(m_game.Host.RunUntil(() => m_game.Label(Skill + "SkillDesc/SkillName") == career.Substring(4), 3), m_game.Label(Skill + "SkillDesc/SkillName") + CharacterTestHelpers.Errors(m_game));
                }
                // Length of the error log now.
                int shown = m_game.GameErrors.Length;
                // The third skill slot.
                CharacterTestHelpers.Click(m_game, Skill + "SkillTurntable/SkillList/0(Clone)#1");
                // The Knight's first skill stays shown.
                Assert.Equal("Guard Strike", m_game.Label(Skill + "SkillDesc/SkillName"));
                // No error was logged.
                Assert.Equal("", m_game.ErrorsSince(shown));
                // Back to the career description.
                CharacterTestHelpers.Click(m_game, "TransferPanel/Trans/TopLeft/Back");
                // Become a Knight.
                CharacterTestHelpers.Click(m_game, Desc + "Right/Transfer");
                // The box is up once its OK button exists.
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5), CharacterTestHelpers.Errors(m_game));
                // Its question.
                Assert.Equal("Become a Knight? This cannot be undone.", m_game.Label("MessageBoxPanel/Anchor/Offset/Label"));
                // Confirming sends U2GS_ChangeCarrer.
                CharacterTestHelpers.Sends(m_game, "U2GS_ChangeCarrer", () => CharacterTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
                // For 102.
                Assert.Contains("m_newCareer=102", m_game.ServerLog);
                // The server's answer: changed to 102.
                m_game.Server.Command("GS2U_ChangeCarrer m_result=1 m_newCareer=102");
                // The success effect shows.
                Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("TransferPanel/Succeed").activeInHierarchy, 5), CharacterTestHelpers.Errors(m_game));
                // The role's career is 102.
                Assert.Equal(102, PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
                // Waits for the effect to end, half a second more than its length.
                m_game.Host.Seconds(TransferSucceedPanel.ShowSeconds + 0.5f); // the effect over, the screen closes: the world's camera again
                // The screen closes and the world's camera is active again.
                Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("TransferPanel") && CameraControl.Instance.gameObject.activeSelf, 5), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
                // At the top stage the trial's Go gets the game's tip, and the career screen stays shut.
                int errors = m_game.GameErrors.Length;
                // Go again.
                CharacterTestHelpers.Click(m_game, "TaskPanel/PanelOffset/Switch/Main/GetBtn");
                // The game's tip shows, with a limit of 10.
                Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SystemPromptPanel"), 10), m_game.Host.DescribeScreens() + CharacterTestHelpers.Errors(m_game));
                // Ten frames for any screen to open.
                m_game.Host.Frames(10);
                // The career screen stays shut.
                Assert.False(m_game.IsOpen("TransferPanel"));
                // No error was logged.
                Assert.Equal("", m_game.ErrorsSince(errors));
            }
            finally
            {
                // Back to 101.
                m_game.Server.Command("GS2U_ChangeCarrer m_result=1 m_newCareer=101"); // back to the first path for the other tests
                // Removes task 9.
                m_game.Server.Command("GS2U_DeleteAcceptTask m_taskID=9");
                // The NPCs' removal.
                var gone = new GS2U_BroadcastDisapear();
                // Codes 5001 and 5002.
                gone.m_code.AddRange(new ulong[] { 5001, 5002 });
                // Sent so later tests do not find them.
                m_game.Server.Broadcast(gone);
            }
        }
    }
}
