/*
 * Drives the life skill, ranking, improve-force, crafting and monster handbook screens against a
 * scripted server through a few helpers: Click waits for a widget to be active before tapping it,
 * Sends taps and waits for a named request, Shows polls the text dump of all open screens for a
 * fragment, and Menu opens a function from the System menu grid. The fixture is shared across the
 * collection, so several tests end by undoing what they set: deleting items they added, moving the
 * player back, zeroing use counts, resetting the level and closing screens. Tests that reach a
 * branch chosen by counts, spirit or level set those values through server messages first.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Life skills, monster handbook, improve force and rank, from the main screen.</summary>
    [Collection("game")]
    public class SkillRankTests
    {
        /// <summary>
        /// The main screen's System button; Menu taps it to open the grid of functions under Grid.
        /// </summary>
        private const string System = "MainPanel/BottomLeft/System";
        private const string Grid = "MainMenuPanel/Anchor/Grid/";
        /// <summary>
        /// Shared through the "game" collection: bag, level, purse and map carry over from one test
        /// to the next, which is why tests clean up after themselves.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit makes an instance per test, so this runs before each one; no screens are closed
        /// here, so tests close their own.
        /// </summary>
        public SkillRankTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        /// <summary>
        /// Taps a widget as a player would: two frames pass first, then up to 3 of waiting for the
        /// path to exist and be active; that wait's result is not checked, so a failed tap fails on
        /// the Click itself with the screen dump and game errors in its message.
        /// </summary>
        private void Click(string path)
        {
            m_game.Host.Frames(2); // a player's next click comes frames later
            m_game.Host.RunUntil(() => m_game.Host.Find(path) != null && m_game.Host.Find(path).activeInHierarchy, 3);
            Assert.True(m_game.Host.Click(path), "no active " + path + "; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>
        /// The mark is taken before the tap so only messages sent after it count; then waits up to
        /// 5f for the named request.
        /// </summary>
        private void Sends(string message, string path)
        {
            int mark = m_game.Mark();
            Click(path);
            Assert.True(m_game.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>
        /// DescribeScreens is a text dump of the open screens whose entries read as a path then a
        /// quoted label, a sprite name or a toggle state, so a fragment like Offset/Title "Fishing"
        /// matches the tail of any screen's path.
        /// </summary>
        private void Shows(string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>A function of the System menu.</summary>
        private void Menu(string name)
        {
            m_game.Host.Seconds(1.6f);
            Click(System);
            Click(Grid + name);
        }

        /// <summary>
        /// Ranking: a refresh notice clears the kept list so opening the panel asks the server
        /// again; the list shows in rank order, and the client asks for players' look data as the
        /// list lands and as a row is picked.
        /// </summary>
        [Fact]
        public void Rank()
        {
            // The server says the ranking changed: the game drops the list it keeps.
            m_game.Server.Command("GS2U_RefreshRank m_type=1");
            int mark = m_game.Mark();
            Menu("Rank");
            // With the kept list dropped, opening the panel has to send U2GS_RequestRank.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestRank", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            GS2U_SendRank rank = new GS2U_SendRank { m_type = 1 };
            // Sent out of order: the row with m_rankSort 2 first; the panel must still show both
            // names and the top value of 40.
            rank.m_datas.Add(new RankInfo { m_rankSort = 2, m_name = "Bob", m_roleID = 902, m_rankValue1 = 30, m_career = 101, m_race = 1, m_sex = 1 });
            rank.m_datas.Add(new RankInfo { m_rankSort = 1, m_name = "Ann", m_roleID = 901, m_rankValue1 = 40, m_career = 101, m_race = 1, m_sex = 0 });
            mark = m_game.Mark();
            m_game.Server.Broadcast(rank);
            // The list's arrival alone makes the client ask for a player's properties, before any
            // row is tapped.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestPropList", mark, 5f), WelfareTestHelpers.Errors(m_game));
            Shows("Name \"Ann\"");
            Shows("Name \"Bob\"");
            Shows("Value \"40\"");
            // Answers that request for role 901 with its look data.
            m_game.Server.Broadcast(new GS2U_SendPropList { m_roleID = 901, m_playerCode = 77, m_career = 101, m_race = 1, m_sex = 0 });
            // The second ranked player's model is asked for when the player picks that row.
            mark = m_game.Mark();
            Click("RankPanel/PanelOffset/Rank/List/Grid/RankItem(Clone)/Bg");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestPropList", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // The errors collected so far must not name the rank panel.
            Assert.DoesNotContain("RankPanel", WelfareTestHelpers.Errors(m_game));
            Click("RankPanel/PublicUI/TopLeft/Close");
            // Another refresh after closing, so a later test that opens the ranking starts with no
            // kept list; three frames let the notice be handled.
            m_game.Server.Command("GS2U_RefreshRank m_type=1");
            m_game.Host.Frames(3);
        }

        /// <summary>
        /// Improve-force panel: the strengthen page's goals, then the materials and experience
        /// pages, whose rows' buttons open other systems.
        /// </summary>
        [Fact]
        public void ImproveForce()
        {
            const string content = "ImproveForcePanel/PanelOffset/ImprovForcePanel/Anchor/Offset/Content/";
            GuildTestHelpers.SetLevel(m_game, 1); // the level 10 goal reads "1/10"
            Click("MainPanel/TopLeft/PowerUp");
            // The goal's prompt, its progress bar and its name, as the server-free tables give
            // them for level 1.
            Shows("BeStrong/List/Grid/Clone(Clone)/Prompt \"Reach level 10 in the copies.\"");
            Shows("Clone(Clone)/Bar/Label \"1/10\"");
            Shows("Clone(Clone)/Name \"Goddess\"");
            Shows("BeStrong/List/Grid/Clone(Clone)/Btn/Label \"Go\"");
            Shows("Toggles/GetMaterial/Name \"Materials\"");
            // The Materials tab lists where materials come from.
            Click("ImproveForcePanel/PublicUI/TogglesOffset/Toggles/GetMaterial");
            Shows("GetMaterial/List/Grid/Clone(Clone)/Prompt \"Potions heal in fights.\"");
            Shows("Clone(Clone)/GetWay \"From the copies\"");
            // A row's button opens its system.
            Click(content + "GetMaterial/List/Grid/Clone(Clone)/Btn");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CopyPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // The copy screen selects its first copy (Goblin Cave, from level 10) at its lowest difficulty.
            Shows("Difficultys/Grid/Diff1 toggle on");
            Shows("ShowInfo/Level \"10\"");
            // Closes the copy screen before the panel is opened again from the main screen.
            m_game.CloseScreens();
            // The Experience page lists the ways to get experience; a row's button opens its system.
            Click("MainPanel/TopLeft/PowerUp");
            Click("ImproveForcePanel/PublicUI/TogglesOffset/Toggles/GetExp");
            // Rows on the experience page are named by index, 0 and 1.
            Shows("GetExp/List/Grid/0/name \"Copies\"");
            Shows("GetExp/List/Grid/1/name \"Daily events\"");
            Shows("GetExp/List/Grid/1/Btn/Label \"Go\"");
            Click(content + "GetExp/List/Grid/1/Btn");
            // Row 1's Go leads to the daily events panel.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewDailyPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            m_game.CloseScreens();
        }

        /// <summary>
        /// Crafting from the System menu: making items from bag materials, a typed count, the
        /// equipment page's suit cards, and the jump to sources when a recipe's material is
        /// missing.
        /// </summary>
        [Fact]
        public void ComposeItemsAndItemJump()
        {
            const string items = "ResourceMakePanel/PanelOffset/Content/Items/";
            // Two of material 10004 into bag slot 9; the wait on BackpackInfoManager makes sure
            // the page counts them.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 21001, m_itemID = 10004, m_number = 2, m_containerType = 1, m_index = 9 } });
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) == 2, 5));
            Menu("ResourceMake_Item");
            // Taps header p_1, under which recipes 1 and 2 are listed.
            Click(items + "ItemList/Panel/List/p_1");
            Shows("List/1/Background/Name \"Experience Book\"");
            Shows("List/2/Background/Name \"Small Mana Potion\"");
            Shows("Detail/Input/Label \"1\""); // the count to make
            Shows("Detail/MakeButton/Label \"Make\""); // the buttons' words
            Shows("Detail/Maxbutton/Label \"Max\"");
            Shows("Detail/DailyCount \"Makes left today\""); // the count of makes says what it counts
            Assert.False(m_game.Host.Find(items + "ItemList/Parent").activeSelf); // the header template stays hidden, its copies head the list
            int mark = m_game.Mark();
            // Make at the default count of 1 sends the combine request; the ack then brings the
            // made message.
            Sends("U2GS_EqupmentCombin", items + "Detail/MakeButton");
            m_game.Server.Broadcast(new GS2U_EqupmentCombinAck { m_combinID = 1, m_success = true });
            Shows("Made 1 Experience Book.");
            // A count typed in range (4 books in the bag make 2) is the count made.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 21002, m_itemID = 10004, m_number = 2, m_containerType = 1, m_index = 11 } });
            // Waits for 4 of 10004 in the bag before the count is typed, so the typed 2 is checked
            // against the new total.
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) == 4, 5));
            m_game.Host.Frames(2);
            Assert.True(m_game.Host.Type(items + "Detail/Input", "2"));
            mark = m_game.Mark();
            Sends("U2GS_EqupmentCombin", items + "Detail/MakeButton");
            // The typed count is sent as it stands: m_combinNum=2.
            Assert.Contains("U2GS_EqupmentCombin m_combinID=1 m_combinNum=2", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_EqupmentCombinAck { m_combinID = 1, m_success = true });
            Shows("Made 2 Experience Book.");
            // Removes the second stack, leaving the first two of 10004 in the bag.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21002");
            // The Equipment page lists the suit of pieces; a card's Make crafts its piece.
            const string equips = "ResourceMakePanel/PanelOffset/Content/Equips/";
            // One of 10021 in bag slot 10, the material behind the card's 1/1 below.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 21005, m_itemID = 10021, m_number = 1, m_containerType = 1, m_index = 10 } });
            Click("ResourceMakePanel/PublicUI/TogglesOffset/Toggles/Equips");
            // The Equipment page's headers and suit rows, with the suit's piece cards as ItemClone
            // copies.
            Shows("ItemList/Panel/List/p_3/Name \"Accessories\"");
            Shows("ItemList/Panel/List/5/Background/Name \"Copper set\"");
            Shows("ItemClone(Clone)/Name \"Copper Ring\"");
            Shows("ItemClone(Clone)/Name \"Copper Earrings\"");
            Assert.False(m_game.Host.Find(equips + "ItemList/Item").activeSelf); // the suit template stays hidden, its copies are the rows
            Click(equips + "ItemList/Panel/List/5"); // the suit's cards recount the bag
            Assert.True(m_game.Host.Find(equips + "ItemList/Panel/List/5").GetComponent<UIToggle>().value); // a tap on the lit suit keeps it lit
            Assert.True(m_game.Host.Find(equips + "ItemList/Panel/List/5/Checkmark").activeInHierarchy);
            // The card counts one held of the one needed: 1/1, from the 10021 just added.
            Shows("ItemClone(Clone)/Item/0/Label \"1/1\"");
            Shows("ItemClone(Clone)/Make/Label \"Make\"");
            mark = m_game.Mark();
            Sends("U2GS_EqupmentCombin", equips + "Detail/Panel/List/ItemClone(Clone)/Make");
            // The card's Make sends the piece's recipe, id 5.
            Assert.Contains("U2GS_EqupmentCombin m_combinID=5", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_EqupmentCombinAck { m_combinID = 5, m_success = true });
            // The result mask names the made piece.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(equips + "MaskPanel/Item/name") == "Copper Ring", 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // Takes the 10021 out again and goes back to the Items page for the next check.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21005");
            Click("ResourceMakePanel/PublicUI/TogglesOffset/Toggles/Items");
            // 217: a recipe whose material is missing sends the player to where it is got.
            Click(items + "ItemList/Panel/List/2");
            // The pick moves: the recipe tapped is alone lit.
            Assert.False(m_game.Host.Find(items + "ItemList/Panel/List/1").GetComponent<UIToggle>().value, m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Find(items + "ItemList/Panel/List/2").GetComponent<UIToggle>().value);
            Assert.True(m_game.Host.Find(items + "ItemList/Panel/List/2/Checkmark").activeInHierarchy); // its lit name alone shows
            Assert.False(m_game.Host.Find(items + "ItemList/Panel/List/1/Checkmark").activeInHierarchy);
            Click(items + "Detail/MakeButton");
            // Make on recipe 2 without its material gives the notice and opens the sources panel
            // for the missing Horn.
            Shows("Not enough materials.");
            Shows("Anchor/Offset/ItemName \"Horn\"");
            Shows("Tips/Clone(Clone)/Label \"Copy\"");
            Shows("Offset/Title \"Sources\"");
            Shows("Toggles/Items/Name \"Items\"");
            Click("ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)");
            // Tapping the first source opens the shop panel.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // Removes the first stack, leaving the bag as the test found it.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21001");
            m_game.CloseScreens();
        }

        /// <summary>
        /// Life skills at a spot: the button that shows near a fishing or mining NPC, the buy-more
        /// box when no uses are left, a cast and its catch, stopping, walking to the pond from the
        /// skill page, and a map change while by a spot.
        /// </summary>
        [Fact]
        public void Fishing()
        {
            const string get = "LifeSkillGetPanel/Anchor/Offset/";
            GS2U_InitLifeSkillList skills = new GS2U_InitLifeSkillList();
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Fishing, m_level = 1, m_exp = 10 });
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Cooking, m_level = 1, m_exp = 20 });
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Mining, m_level = 1 });
            m_game.Server.Broadcast(skills);
            // No fishing uses left today (used 5 of 5), no mining uses (used 0 of 0).
            GS2U_LifeSkillCanUseCount count = new GS2U_LifeSkillCanUseCount();
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 1, m_count = 5 });
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 3, m_count = 5 });
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 7, m_count = 0 });
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 9, m_count = 0 });
            m_game.Server.Broadcast(count);
            // 20 spirit, set and waited for before the spot is tapped.
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 20);
            // A fishing spot by the player: touched, the life skill button shows.
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // The pond one unit off on each axis, the mine nine; later moves of the player away
            // and back hide and show the button.
            m_game.Server.Broadcast(new GS2U_NpcList { m_npc_list = new System.Collections.Generic.List<LookInfoNpc> {
                new LookInfoNpc { m_code = 20801, m_id = 4, m_x = at.x + 1, m_y = at.y + 1 },
                new LookInfoNpc { m_code = 20802, m_id = 5, m_x = at.x + 9, m_y = at.y + 9 } } });
            string pond = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_20801";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(pond) != null, 5), WelfareTestHelpers.Errors(m_game));
            // Tapping the pond makes the skill button show once the player is at it; up to 10 for
            // that.
            Assert.True(m_game.Host.Click(pond));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy, 10), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Click("MainPanel/Bottom/BottomNode/LifeSkill");
            Shows("Anchor/Offset/Label \"No fishing uses left today. Buy more?\"");
            // Button2 closes the box; no purchase is made, and the count is raised by the server's
            // message instead.
            Click("MessageBoxPanel/Anchor/Offset/Button2");
            // The first entry back to 0, after which GetCount(Fishing) reads 5.
            count.m_listNew[0].m_count = 0;
            m_game.Server.Broadcast(count);
            Assert.True(m_game.Host.RunUntil(() => LifeSkillManager.Instance.GetCount(LifeSkillType.Fishing) == 5, 5)); // the uses reach the game before the tap
            int mark = m_game.Mark();
            Sends("U2GS_UseLifeSkill", "MainPanel/Bottom/BottomNode/LifeSkill");
            // The cast names the pond's code 20801 and one cast.
            Assert.Contains("U2GS_UseLifeSkill m_npcCode=20801 m_param=0 m_times=1 m_type=1", m_game.ServerLog.Substring(mark));
            // The get panel's count reads :5, the uses left.
            Shows("Offset/Num \":5\"");
            Shows("Offset/Title \"Fishing\"");
            // A catch after each cast: the game asks for it, the server gives two fish.
            Assert.True(m_game.WaitForClientMessage("U2GS_GiveReward", mark, 10f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_GiveReward m_npcCode=20801 m_param=0 m_type=1", m_game.ServerLog.Substring(mark));
            GS2U_GiveRewardAck ack = new GS2U_GiveRewardAck { m_type = (int)LifeSkillType.Fishing };
            ack.m_infos.Add(new itemInfo { m_itemID = 10001, m_itemNum = 1 });
            ack.m_infos.Add(new itemInfo { m_itemID = 10002, m_itemNum = 2 });
            m_game.Server.Broadcast(ack);
            // The line shown names the caught good and the experience gained.
            Shows("You caught Small Mana Potion. Fishing experience +10.");
            Shows("List/Item0/Num \"1\"");
            Shows("List/Item02/Num \"2\"");
            // Stop fishing: the server breaks the skill off, the catch screen goes.
            mark = m_game.Mark();
            // The same button, while fishing, sends the finish request instead of a cast.
            Sends("U2GS_FinishLifeSkill", "MainPanel/Bottom/BottomNode/LifeSkill");
            Assert.Contains("U2GS_FinishLifeSkill m_type=1", m_game.ServerLog.Substring(mark));
            // Only the server's break closes the get panel; the result panel then lists the catch
            // by item.
            m_game.Server.Command("GS2U_BreakLifeSkill m_type=1");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("LifeSkillGetPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Shows("[LifeSkillResultPanel]\n  Type \"Fishing\"");
            Assert.NotNull(m_game.Host.Find("LifeSkillResultPanel/Grid/Item10001"));
            // The player leaves the spot (the button goes), the spots are taken away.
            ulong player = GameUtil.GetLocalPlayer().code;
            // Moves the player 8 units back on each axis, out of the pond's reach, which hides the
            // button.
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = at.x - 8, m_y = at.y - 8 } });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy, 5), WelfareTestHelpers.Errors(m_game));
            // 207: with uses left, the fishing page's Go walks the player to the map's pond (map 1's Npc_4).
            Menu("Fishing");
            Click("LifeSkillPanel/PanelOffset/Pages/Fishing/Go");
            // The walk must end within 1.5 of (40,10), with up to 15 for it; the skill page is
            // closed once the walk is under way.
            Assert.True(m_game.Host.RunUntil(() => (GameUtil.GetLocalPlayer().position2d - new UnityEngine.Vector2(40, 10)).magnitude < 1.5f, 15), "at " + GameUtil.GetLocalPlayer().position2d + WelfareTestHelpers.Errors(m_game));
            Assert.False(m_game.IsOpen("LifeSkillPanel"));
            // Back to the point away from both spots before the mining check.
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = at.x - 8, m_y = at.y - 8 } });
            // 207, 209: the mining spot touched from afar: the player walks up to it (stopping at the
            // talk distance) and the button shows; no uses left gets the buy-more box; with uses, mining starts.
            Assert.True(m_game.Host.Click("[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_20802"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy, 10), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Click("MainPanel/Bottom/BottomNode/LifeSkill");
            Shows("Anchor/Offset/Label \"No mining uses left today. Buy more?\"");
            Click("MessageBoxPanel/Anchor/Offset/Button2");
            // The last entry set to 5, after which GetCount(Mining) reads 5.
            count.m_listNew[3].m_count = 5;
            m_game.Server.Broadcast(count);
            Assert.True(m_game.Host.RunUntil(() => LifeSkillManager.Instance.GetCount(LifeSkillType.Mining) == 5, 5));
            mark = m_game.Mark();
            Sends("U2GS_UseLifeSkill", "MainPanel/Bottom/BottomNode/LifeSkill");
            // The mining cast names the mine's code 20802.
            Assert.Contains("U2GS_UseLifeSkill m_npcCode=20802 m_param=0 m_times=1 m_type=3", m_game.ServerLog.Substring(mark));
            Shows("Offset/Title \"Mining\"");
            Sends("U2GS_FinishLifeSkill", "MainPanel/Bottom/BottomNode/LifeSkill");
            m_game.Server.Command("GS2U_BreakLifeSkill m_type=3");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("LifeSkillGetPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // Moves away to hide the button, then taps the pond again so the button is up when the
            // map changes.
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = at.x - 8, m_y = at.y - 8 } });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy, 5), WelfareTestHelpers.Errors(m_game));
            Assert.True(m_game.Host.Click(pond));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy, 10), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // The server moves the player off the map by the pond: the new map runs without errors, the button gone.
            int errors = m_game.GameErrors.Length;
            m_game.Server.Command("Any_ChangeMap m_mapId=2 m_x=10 m_y=10 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == 2 && GameUtil.GetLocalPlayer() != null, 15), WelfareTestHelpers.Errors(m_game));
            // Thirty frames on the new map for any late error to be raised.
            m_game.Host.Frames(30);
            Assert.Equal("", m_game.ErrorsSince(errors));
            Assert.False(m_game.Host.Find("MainPanel/Bottom/BottomNode/LifeSkill").activeInHierarchy);
            // Returns to map 1 at the start point, removes both spots and zeroes the counts this
            // test raised, for the tests that follow.
            m_game.Server.Command("Any_ChangeMap m_mapId=1 m_x=" + at.x + " m_y=" + at.y + " m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene.mapId == 1 && GameUtil.GetLocalPlayer() != null, 15), WelfareTestHelpers.Errors(m_game));
            GS2U_BroadcastDisapear gone = new GS2U_BroadcastDisapear();
            gone.m_code.AddRange(new ulong[] { 20801, 20802 });
            m_game.Server.Broadcast(gone);
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = at.x, m_y = at.y } });
            count.m_listNew[1].m_count = 0;
            count.m_listNew[3].m_count = 0;
            m_game.Server.Broadcast(count);
            m_game.CloseScreens();
        }

        /// <summary>
        /// Syncs one base property of the local player and waits until LPersistentData holds the
        /// value, so the next step sees it.
        /// </summary>
        private void SetProp(RolebaseAttribute prop, int value)
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        /// <summary>
        /// Cooking from the skill panel: the daily exp help that closes and reopens, the recipe's
        /// material count from the bag, the making box, its result and the exp update.
        /// </summary>
        [Fact]
        public void CookAMeal()
        {
            const string panel = "LifeSkillPanel/PanelOffset/";
            GS2U_InitLifeSkillList skills = new GS2U_InitLifeSkillList();
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Fishing, m_level = 1, m_exp = 10 });
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Cooking, m_level = 1, m_exp = 20 });
            m_game.Server.Broadcast(skills);
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 20);
            // Two of 10004, the recipe's material, into bag slot 19; the wait accepts more, since
            // earlier tests may leave some.
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 21002, m_itemID = 10004, m_number = 2, m_containerType = 1, m_index = 19 } });
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) >= 2, 5));
            Menu("Fishing");
            // The daily exp's words close on a tap and its "?" opens them again.
            Shows("Normal/DailyExp/HelpText \"Life skills give experience up to a daily limit.\"");
            Click(panel + "Normal/DailyExp/HelpText/BG");
            Assert.False(m_game.Host.Find(panel + "Normal/DailyExp/HelpText").activeSelf);
            Click(panel + "Normal/DailyExp/Help");
            Assert.True(m_game.Host.Find(panel + "Normal/DailyExp/HelpText").activeInHierarchy);
            Assert.Equal("Life skills give experience up to a daily limit.", m_game.Label(panel + "Normal/DailyExp/HelpText"));
            Click("LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Hunting");
            Shows("Pages/Hunting/Switch/Label \"Auto hunt\""); // the auto-hunt box has words
            Click("LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Cooking");
            Shows("SubList/List/SubItem(Clone)/Name \"Small Mana Potion\"");
            Shows("Pages/Cooking/Make/Label \"Make\"");
            // The expected text is built from the bag count, so whatever earlier tests left, the
            // row must read held/1.
            Shows("Pages/Cooking/List/Item0/Num \"" + Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) + "/1\"");
            Click(panel + "Pages/Cooking/Make");
            Shows("SubPage_Making/Desc \"Make [Soup]\"");
            Shows("SubPage_Making/OK/Label \"Make\""); // the making box's words
            int mark = m_game.Mark();
            Click(panel + "SubPage_Making/OK");
            Assert.True(m_game.WaitForClientMessage("U2GS_UseLifeSkill", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // Cooking needs no spot: m_npcCode 0, the recipe as m_param 401.
            Assert.Contains("U2GS_UseLifeSkill m_npcCode=0 m_param=401 m_times=1 m_type=4", m_game.ServerLog.Substring(mark));
            GS2U_GiveRewardAck ack = new GS2U_GiveRewardAck { m_type = (int)LifeSkillType.Cooking };
            ack.m_infos.Add(new itemInfo { m_itemID = 10003, m_itemNum = 1 });
            ack.m_infos.Add(new itemInfo { m_itemID = 10001, m_itemNum = 2 });
            m_game.Server.Broadcast(ack);
            Shows("SubPage_MakingResult/Name \"Experience Book\"");
            Shows("SubPage_MakingResult/Title \"Cooking\"");
            Shows("SubPage_MakingResult/OK/Label \"OK\"");
            // A skill update to 30 exp must show as 30/100 on the page.
            m_game.Server.Broadcast(new GS2U_UpdateLifeSkill { m_info = new LifeSkillInfo { m_type = (int)LifeSkillType.Cooking, m_level = 1, m_exp = 30 } });
            Shows("Normal/Exp/Value \"30/100\"");
            // Removes the material added and closes the panel for the next test.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21002");
            m_game.CloseScreens();
        }

        /// <summary>
        /// The skill page's numbers and buy flows: the top level shown as MAX, spirit against the
        /// level's most, buying uses, buying spirit until no buys are left, the crafting list's
        /// order and pick, and a make.
        /// </summary>
        [Fact]
        public void LifeSkills()
        {
            const string page = "LifeSkillPanel/PanelOffset/Pages/Fishing/";
            GS2U_InitLifeSkillList skills = new GS2U_InitLifeSkillList();
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Fishing, m_level = 2 }); // the top level
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Cooking, m_level = 1, m_exp = 20 });
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Mining, m_level = 1, m_exp = 30 });
            skills.m_infos.Add(new LifeSkillInfo { m_type = (int)LifeSkillType.Making, m_level = 1, m_exp = 40 });
            m_game.Server.Broadcast(skills);
            // 3 spirit, too little to fish, which leads to the spirit box further down.
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 3);
            SetProp(RolebaseAttribute.Gold, 50);
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = 21003, m_itemID = 10004, m_number = 2, m_containerType = 1, m_index = 18 } });
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) >= 2, 5));
            // Level 12; the spirit most shown below depends on it.
            GuildTestHelpers.SetLevel(m_game, 12);
            // No fishing uses today (none bought, none used).
            GS2U_LifeSkillCanUseCount count = new GS2U_LifeSkillCanUseCount();
            // All use counts at 0, so the page starts with no uses.
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 1, m_count = 0 });
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 2, m_count = 0 });
            count.m_listNew.Add(new lifeSkillCanUseCount { m_type = 3, m_count = 0 });
            m_game.Server.Broadcast(count);
            Menu("Fishing");
            Shows("Normal/Exp/Value \"MAX\"");
            Shows("SubList/List/SubItem(Clone)/Name \"Fresh Fish\"");
            // The catch's tips name its kind: pet food is an item, not furniture.
            Assert.Equal("Fresh Fish", m_game.Label("LifeSkillPanel/PanelOffset/Normal/Info/Name"));
            Click("LifeSkillPanel/PanelOffset/Normal/Info/Icon");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemTips") && m_game.Label("ItemTips/Anchor/Offset/Top/Name") == "Fresh Fish", 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Assert.Equal("Item", m_game.Label("ItemTips/Anchor/Offset/Top/Type"));
            Click("ItemTips/Anchor/Offset/ButtonClose");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("ItemTips"), 5), WelfareTestHelpers.Errors(m_game));
            Shows("TopRight/Spirit/Value \"3/210\""); // the most spirit at level 12
            Click("LifeSkillPanel/PublicUI/TopRight/Spirit/Add");
            Shows("Anchor/Offset/StaticText \"Buy spirit up to 420.\"");
            Shows("Anchor/Offset/OK/Label \"OK\""); // the spirit box's words
            Click("LifeSkillBuySpiritPanel/Anchor/Offset/Cancel");
            // No uses: the page's count reads :0.
            Shows("Pages/Fishing/Num \":0\"");
            Shows("TopLeft/PageName \"Fishing\"");
            Shows("Pages/Fishing/Buy/Label \"Buy uses\""); // the page's buttons have words
            Shows("Pages/Fishing/Go/Label \"Go\"");
            Assert.False(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/MainItem").activeSelf);
            // 209: buy uses of the skill.
            Click(page + "Buy");
            Shows("Offset/List/Item02/Num \"x10\"");
            Shows("Offset/List/Item02/Buy/Label \"Buy\"");
            Assert.NotEqual(m_game.Host.Find("LifeSkillBuyPanel/Offset/List/Item0").transform.localPosition.y, m_game.Host.Find("LifeSkillBuyPanel/Offset/List/Item02").transform.localPosition.y); // the rows lie apart
            // The first row's Buy sends the buy request; the server's answer follows as new
            // counts.
            Sends("U2GS_LifeSkillBuyCount", "LifeSkillBuyPanel/Offset/List/Item0/Buy");
            count.m_listNew[1].m_count = 1;
            count.m_listNew[2].m_count = 5;
            m_game.Server.Broadcast(count);
            // With the second and third entries at 1 and 5 the page reads :5.
            Shows("Pages/Fishing/Num \":5\"");
            // 209: too little spirit to fish: buy spirit while buys are left, then no more.
            Click(page + "Go");
            Shows("Anchor/Offset/StaticText \"Not enough spirit. Buy some?\"");
            // With 3 spirit, Go asks to buy spirit and shows the 5 buys of the day.
            Shows("Anchor/Offset/ResidueText \"5 buys left today.\"");
            m_game.Host.Frames(2);
            Sends("U2GS_BuySpirit", "LifeSkillBuySpiritPanel/Anchor/Offset/OK");
            GS2U_SendPlayerDailyCountList counts = new GS2U_SendPlayerDailyCountList();
            // The day's spirit buy counter at 5: from 5 buys left, 5 used leaves 0, as the box
            // must read next time.
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailyType_SpiritValue, m_dailyValue = 5 });
            m_game.Server.Broadcast(counts);
            // Five frames for the counter to be handled before Go is tapped again.
            m_game.Host.Frames(5);
            Click(page + "Go");
            Shows("Anchor/Offset/ResidueText \"0 buys left today.\"");
            m_game.Host.Frames(2);
            int mark = m_game.Mark();
            Click("LifeSkillBuySpiritPanel/Anchor/Offset/OK");
            Shows("No buys of spirit left today.");
            // With none left, OK only shows the notice and sends nothing.
            Assert.DoesNotContain("U2GS_BuySpirit", m_game.ServerLog.Substring(mark));
            // 207: the Mining and Making tabs open with their levels.
            Click("LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Mining");
            Shows("Normal/Exp/Value \"30/100\"");
            Click("LifeSkillPanel/PublicUI/TogglesOffset/Toggles/Making");
            Shows("Normal/Exp/Value \"40/100\"");
            Shows("SubList/List/1/Name \"Crafting level 1\""); // the list reads as the tab does
            // Of the two levels the hero's, level 1, is alone lit.
            Assert.True(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/1/Select").activeSelf);
            Assert.False(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/2/Select").activeSelf);
            // The list reads top down: level 1, its two recipes, then level 2.
            float Y(string row) { return m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/" + row).transform.localPosition.y; }
            Assert.True(Y("1") > Y("SubItem(Clone)#0") && Y("SubItem(Clone)#0") > Y("SubItem(Clone)#1") && Y("SubItem(Clone)#1") > Y("2"));
            // Tapping the vase, then the bed, leaves the bed alone lit.
            Click("LifeSkillPanel/PanelOffset/SubList/List/SubItem(Clone)#1");
            Click("LifeSkillPanel/PanelOffset/SubList/List/SubItem(Clone)#0");
            Assert.False(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/SubItem(Clone)#1").GetComponent<UIToggle>().value, m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/SubItem(Clone)#0/Select").activeInHierarchy); // its lit name alone shows
            Assert.False(m_game.Host.Find("LifeSkillPanel/PanelOffset/SubList/List/SubItem(Clone)#1/Select").activeInHierarchy);
            // 207: make a bed of the materials in the bag.
            SetProp(RolebaseAttribute.PriProp_SpiritValue, 20);
            Shows("Pages/Making/List/Item0/Num \"" + Goods.BackpackInfoManager.Instance.GetItemCountInBag(10004) + "/1\"");
            Click("LifeSkillPanel/PanelOffset/Pages/Making/Make");
            Shows("SubPage_Making/Desc \"Make [Oak bed]\"");
            mark = m_game.Mark();
            Click("LifeSkillPanel/PanelOffset/SubPage_Making/OK");
            Assert.True(m_game.WaitForClientMessage("U2GS_UseLifeSkill", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // Crafting, like cooking, sends npc code 0 and the recipe as m_param, here 501.
            Assert.Contains("U2GS_UseLifeSkill m_npcCode=0 m_param=501 m_times=1 m_type=5", m_game.ServerLog.Substring(mark));
            GS2U_GiveRewardAck ack = new GS2U_GiveRewardAck { m_type = (int)LifeSkillType.Making };
            ack.m_infos.Add(new itemInfo { m_itemID = 24001, m_itemNum = 1 });
            ack.m_infos.Add(new itemInfo { m_itemID = 10001, m_itemNum = 2 });
            m_game.Server.Broadcast(ack);
            Shows("SubPage_MakingResult/Name \"Oak Bed\"");
            Shows("SubPage_MakingResult/Title \"Crafting\"");
            // Undoes the test's changes: the material, the spirit buys, the use counts and the
            // level, back to 1.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21003");
            counts.m_playerDailyCountList[0].m_dailyValue = 0;
            m_game.Server.Broadcast(counts);
            count.m_listNew[1].m_count = 0;
            count.m_listNew[2].m_count = 0;
            m_game.Server.Broadcast(count);
            GuildTestHelpers.SetLevel(m_game, 1);
            m_game.CloseScreens();
        }

        /// <summary>
        /// Handbook from the server's book: the map header with its count, the picked monster's
        /// info and rewards, unlocking an entry, and the map's milestones.
        /// </summary>
        [Fact]
        public void MonsterHandbook()
        {
            int mark = m_game.Mark();
            Menu("MonsterHandbook");
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBook_Request", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            GS2U_MonsterBook_Ack book = new GS2U_MonsterBook_Ack();
            book.m_listMapID.Add(1);
            // Map 1 with two monsters: id 1 with 3 kills and not unlocked, id 2 snapped and
            // unlocked.
            book.m_listMonster.Add(new MonsterBook { m_id = 1, m_kill = 3 });
            book.m_listMonster.Add(new MonsterBook { m_id = 2, m_isSnap = true, m_isUnlock = true });
            m_game.Server.Broadcast(book);
            Shows("NodeHead/Label \"Riverside Town(0/2)\"");
            Shows("Right/AllMonsterBook/Node(Clone)/NodeBody/item(Clone)/icon sprite m_wolf");
            Shows("LeftUpward/head/Label \"Green Slime\"");
            Shows("lockinfo/detail/Label \"A soft green blob.\"");
            Shows("lockinfo/reward/Exp/Exp/Label \"+100\"");
            // The slime, shown, is alone lit of the two.
            Assert.True(m_game.Host.Find("MHBPanel/Right/AllMonsterBook/Node(Clone)/NodeBody/item(Clone)#0/select").activeSelf);
            Assert.False(m_game.Host.Find("MHBPanel/Right/AllMonsterBook/Node(Clone)/NodeBody/item(Clone)#1/select").activeSelf);
            // None of the side panels is open when the handbook first shows.
            foreach (string popup in new[] { "AttNode", "Process", "RewordProcess", "UnlockTips" })
                Assert.False(m_game.Host.Find("MHBPanel/" + popup).activeSelf, popup);
            // 212: the slime is killed often enough: unlock its entry.
            Sends("U2GS_MonsterBookUnlock_Request", "MHBPanel/Right/AllMonsterBook/Node(Clone)/NodeBody/item(Clone)/add");
            Shows("UnlockTips/reward/Exp/Label \"+100\"");
            // The server's ack for id 1 turns its info to the unlocked view with the kill
            // progress.
            m_game.Server.Command("GS2U_MonsterBookUnlock_Ack m_id=1");
            Shows("unlockinfo/num \"Defeat Slime (3/10) for an extra reward.\""); // 3 kills of the 10 the extra reward needs
            // The map's milestones: the head's button lists them.
            Shows("NodeHead/btn/Label \"Milestones\"");
            // The head's button opens the milestone list, closed again below before the handbook.
            Click("MHBPanel/Right/AllMonsterBook/Node(Clone)/NodeHead/btn");
            Shows("0/2 Not reached Physical attack+20 Not reached"); // none of the two milestones reached
            Assert.False(m_game.Host.Find("MHBPanel/RewordProcess/Node/Grid/item").activeSelf); // no blank row above them
            Click("MHBPanel/RewordProcess/Close");
            Click("MHBPanel/Back/Close");
        }
        /// <summary>
        /// An unlocked monster past its kill target: the info shows the reward reached; a need sync
        /// from the server makes the client claim the reward without a tap and shows the tip panel.
        /// </summary>
        [Fact]
        public void HandbookReward()
        {
            int mark = m_game.Mark();
            Menu("MonsterHandbook");
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBook_Request", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            GS2U_MonsterBook_Ack book = new GS2U_MonsterBook_Ack();
            book.m_listMapID.Add(1);
            // 12 kills against a target of 10.
            book.m_listMonster.Add(new MonsterBook { m_id = 1, m_kill = 12, m_isUnlock = true });
            book.m_listMonster.Add(new MonsterBook { m_id = 2, m_isSnap = true, m_isUnlock = true });
            m_game.Server.Broadcast(book);
            Shows("lockinfo/reward/unlockinfo/Reward/Label \"Health+20\"");
            Shows("unlockinfo/num \"Defeated Slime (10/10): extra reward reached.\""); // 12 kills, the target shown on both sides
            Shows("LeftBotton/btn/Label \"Monster properties\""); // the button showing the unlocked monster's properties
            Click("MHBPanel/LeftBotton/btn");
            Assert.True(m_game.Host.Find("MHBPanel/AttNode").activeSelf, WelfareTestHelpers.Errors(m_game));
            // The server says the slime's extra reward waits: the game claims it.
            GS2U_MonsterBookNeed_Sync need = new GS2U_MonsterBookNeed_Sync();
            need.m_listRewardID.Add(1);
            need.m_listUnlockID.Add(2);
            mark = m_game.Mark();
            m_game.Server.Broadcast(need);
            // The claim is sent without a tap: the sync's reward id 1 is asked for.
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBookReward_Request", mark, 5f), WelfareTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_MonsterBookReward_Request m_id=1", m_game.ServerLog.Substring(mark));
            // The server's ack opens MHBTipPanel with the reward; OK closes it.
            m_game.Server.Command("GS2U_MonsterBookReward_Ack m_id=1");
            Shows("InformationText/Decribe \"Defeat Slime (10/10) for an extra reward.\"");
            Shows("InformationText/Reward \"Health+20\"");
            Shows("ButtonOne/Text \"OK\"");
            Click("MHBTipPanel/Anchor/Offset/ButtonOne");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("MHBTipPanel"), 5));
            Click("MHBPanel/Back/Close");
        }
        /// <summary>
        /// The red point on the System button: lit by the new-map sync, cleared once the handbook
        /// has been shown, lit again by the next sync.
        /// </summary>
        [Fact]
        public void NewMapHint()
        {
            const string badge = "MainPanel/BottomLeft/System/redPoint";
            // Closes screens first; the badge is read on the main screen.
            m_game.CloseScreens();
            // No handbook entry waits to be unlocked; the player reaches a map with new monsters.
            m_game.Server.Command("GS2U_MonsterBookUnlock_Ack m_id=2");
            m_game.Server.Command("GS2U_MonsterBookEnterNewMap_Sync");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(badge).activeSelf, 5), WelfareTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            Menu("MonsterHandbook");
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBook_Request", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            GS2U_MonsterBook_Ack book = new GS2U_MonsterBook_Ack();
            book.m_listMapID.Add(1);
            // Two maps in the book this time.
            book.m_listMapID.Add(2);
            book.m_listMonster.Add(new MonsterBook { m_id = 1, m_kill = 3 });
            book.m_listMonster.Add(new MonsterBook { m_id = 2, m_isSnap = true, m_isUnlock = true });
            m_game.Server.Broadcast(book);
            Shows("NodeHead/Label \"Riverside Town(0/2)\"");
            // The handbook has shown the new map: the badge goes, and comes with the next new map.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(badge).activeSelf, 5), WelfareTestHelpers.Errors(m_game));
            Click("MHBPanel/Back/Close");
            m_game.Server.Command("GS2U_MonsterBookEnterNewMap_Sync");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(badge).activeSelf, 5), WelfareTestHelpers.Errors(m_game));
        }
        /// <summary>
        /// Photographing: with two monsters placed by the player, the camera's shot sends a snap
        /// request for each monster's id, and the ack for one names it.
        /// </summary>
        [Fact]
        public void PhotographMonsters()
        {
            // The server puts the player at map 1's pond (40,10), far from the map's origin; a monster
            // stands beside the player and one ahead: the camera that follows the player sees both.
            // The player stands first: a walk or a portal's flight that an earlier test started would go on after the server moves it.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().IsXState(UniScene.EntityState.Idle), 10), WelfareTestHelpers.Errors(m_game));
            ulong player = GameUtil.GetLocalPlayer().code;
            UnityEngine.Vector2 at = GameUtil.GetLocalPlayer().position2d;
            // Moves the player to (39,10) and waits until it is within 0.5 of it before the
            // monsters come.
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = 39, m_y = 10 } });
            Assert.True(m_game.Host.RunUntil(() => (GameUtil.GetLocalPlayer().position2d - new UnityEngine.Vector2(39, 10)).magnitude < 0.5f, 5), WelfareTestHelpers.Errors(m_game));
            GS2U_MonsterList monsters = new GS2U_MonsterList();
            // One 3 units ahead on x, one 4 units up on y; their m_id values 1 and 2 are the ids
            // the snap requests carry.
            monsters.m_monster_list.Add(new LookInfoMonster { m_code = 21301, m_id = 1, m_x = 42, m_y = 10 });
            monsters.m_monster_list.Add(new LookInfoMonster { m_code = 21302, m_id = 2, m_x = 39, m_y = 14 });
            m_game.Server.Broadcast(monsters);
            int mark = m_game.Mark();
            Menu("MonsterHandbook");
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBook_Request", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            GS2U_MonsterBook_Ack book = new GS2U_MonsterBook_Ack();
            book.m_listMapID.Add(1);
            book.m_listMonster.Add(new MonsterBook { m_id = 1, m_kill = 3 });
            // Book entries 1 and 3; the snap ids below follow the monsters on the map, not this
            // list.
            book.m_listMonster.Add(new MonsterBook { m_id = 3, m_kill = 1 });
            m_game.Server.Broadcast(book);
            Shows("LeftUpward/head/Label \"Green Slime\"");
            Click("MHBPanel/LeftBotton/camera");
            mark = m_game.Mark();
            Click("CameraPanel/BtnShot");
            Assert.True(m_game.WaitForClientMessage("U2GS_MonsterBookSnap_Request", mark, 5f), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // Three frames for both snap requests to reach the log before the checks.
            m_game.Host.Frames(3);
            Assert.Contains("U2GS_MonsterBookSnap_Request m_id=1", m_game.ServerLog.Substring(mark));
            Assert.Contains("U2GS_MonsterBookSnap_Request m_id=2", m_game.ServerLog.Substring(mark));
            // The ack for id 2 gives the notice for that monster.
            m_game.Server.Command("GS2U_MonsterBookSnap_Ack m_id=2");
            Shows("Wolf is in the handbook now.");
            // Removes both monsters, moves the player back to where it began and closes the
            // screens for the tests that follow.
            GS2U_BroadcastDisapear gone = new GS2U_BroadcastDisapear();
            gone.m_code.AddRange(new ulong[] { 21301, 21302 });
            m_game.Server.Broadcast(gone);
            m_game.Server.Broadcast(new GS2U_TransferNewPos { m_code = player, m_pos = new TransferPosInfo { m_x = at.x, m_y = at.y } });
            m_game.CloseScreens();
        }
    }
}
