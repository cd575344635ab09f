/*
 * Drives the running game client through its lottery, box, red envelope, word collection, floating
 * stone and achievement screens. The test plays the server's part, either by broadcasting built
 * messages or by sending text commands, and then checks what the client shows and what it sends
 * back. Each test sets server state, clicks UI paths through the Click, Sends and Shows helpers,
 * and asserts on DescribeScreens text or on ServerLog read after a Mark. A Mark has to be taken
 * before the action whose messages are checked. The tests share one game, so most of them end by
 * undoing what they set: props go back to zero, bag items are deleted, screens are closed, and the
 * top-right menu returns to row one.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lottery, box and collection jobs, from the top-right activity menu.</summary>
    [Collection("game")]
    public class LotteryTests
    {
        /// <summary>
        /// Path prefix of the top-right activity menu. OpenRowTwo, RowOne and the tests build their
        /// button paths by appending to it.
        /// </summary>
        private const string Menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/";
        /// <summary>
        /// The injected fixture. It gives access to the client host, the scripted server, the
        /// server log and the collected game errors that every helper reads.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for each test. That makes this constructor, and its
        /// EnterWorld call, run before every Fact.
        /// </summary>
        public LotteryTests(GameFixture game)
        {
            m_game = game;
            // Makes sure a player is in the world before the test starts. The tests read
            // GameUtil.GetLocalPlayer().code at their first step, so that player must exist.
            m_game.EnterWorld();
        }

        /// <summary>
        /// Clicks the UI object at a full hierarchy path and fails the test if no active object is
        /// there.
        /// </summary>
        private void Click(string path)
        {
            // Waits for the object to exist and be active in the hierarchy, since screens and
            // tweens appear over several frames. The wait's result is not checked, so a timeout
            // surfaces as the Click assertion below failing.
            m_game.Host.RunUntil(() => m_game.Host.Find(path) != null && m_game.Host.Find(path).activeInHierarchy, 3);
            // The failure message carries the current screen dump and the game errors, so a
            // missing button can be traced to what was actually open.
            Assert.True(m_game.Host.Click(path), "no active " + path + "; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>
        /// Clicks a path and asserts that the client then sends the named message to the server.
        /// </summary>
        private void Sends(string message, string path)
        {
            // The mark is taken before the click, so a message sent earlier by another step cannot
            // satisfy the wait.
            int mark = m_game.Mark();
            Click(path);
            // Waits up to 5 for the message name to appear in traffic after the mark.
            Assert.True(m_game.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>
        /// Asserts that the screen dump comes to contain a substring, retrying for up to 5.
        /// Expected strings pair the tail of a path with the label's quoted text, for example
        /// Preview_0/free followed by "Free\n1/1". A short tail matches any object whose path ends
        /// that way.
        /// </summary>
        private void Shows(string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>The item ids of a prize list's boxes, in its order.</summary>
        private string[] Prizes(string grid)
        {
            // Child transform names serve as item ids here, so the list order follows the grid's
            // child order.
            var ids = new System.Collections.Generic.List<string>();
            // A grid path that does not resolve makes Find return null, and the transform access
            // then throws instead of producing an assertion message.
            foreach (UnityEngine.Transform t in m_game.Host.Find(grid).transform) ids.Add(t.name);
            return ids.ToArray();
        }

        /// <summary>
        /// Sets a currency prop of the local player through a server prop sync and waits until the
        /// client's stored value matches. Bound diamonds are the default. The Diamond attribute is
        /// passed for the paid machine's checks.
        /// </summary>
        private void BindDiamonds(int n, RolebaseAttribute prop = RolebaseAttribute.BindDiamond)
        {
            // The sync is addressed to the local player's code, so the client applies it to its
            // own props.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = n });
            m_game.Server.Broadcast(sync);
            // Waiting on the stored prop keeps the next step from running against the old balance.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == n, 5));
        }

        /// <summary>The second row of the top-right menu, then a function of it.</summary>
        private void OpenRowTwo(int function)
        {
            // Show swaps the two rows: click it only while row one is up.
            if (!m_game.Host.Find(Menu + "ActivityClip/MenuTwo").activeInHierarchy) Click(Menu + "ShowBtn/Show");
            // The function number is the child's name under MenuTwo. For example, 5 opens the
            // treasure house, 11 opens word collection and 1 opens achievements in these tests.
            Click(Menu + "ActivityClip/MenuTwo/" + function);
        }

        /// <summary>Puts the top-right menu back on its first row, as the other tests find it.</summary>
        private void RowOne()
        {
            // Screens are closed first, so nothing covers the Show button.
            m_game.CloseScreens();
            // Already on row one: nothing to undo, and the cooldown wait is skipped.
            if (m_game.Host.Find(Menu + "ActivityClip/MenuOne").activeInHierarchy) return;
            m_game.Host.Seconds(1.6f); // Show's click cooldown
            Click(Menu + "ShowBtn/Show");
            // Confirms that the swap happened before waiting out the tween. Otherwise a later test
            // could start with row two still showing.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Menu + "ActivityClip/MenuOne").activeInHierarchy, 5));
            m_game.Host.Seconds(1); // the row's tween ends
        }

        [Fact]
        public void TreasureHouseDraw()
        {
            const string Left = "TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_0/";
            // Starts with no bound diamonds, so the paid single draw later fails until
            // BindDiamonds(100).
            BindDiamonds(0);
            OpenRowTwo(5);
            // The panel's hasLoaded flag is waited on as well as its presence, because prize lists
            // are read right after.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<TreasurehousePanel>() != null && m_game.Host.Screen<TreasurehousePanel>().hasLoaded, 5));
            // Two more frames let the preview grids populate before their buttons are clicked.
            m_game.Host.Frames(2);
            // Each machine's prize list slides out with its items, the best first.
            Click(Left + "List1/Static/BG0");
            // The left machine's list holds three items. Order matters here: Assert.Equal on
            // arrays compares position by position.
            Assert.Equal(new[] { "10013", "10003", "10001" }, Prizes(Left + "List1/list/grid"));
            Click("TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_1/List2/Static/BG0");
            // The diamond machine's featured prize, dated across a year's end (25 Dec 2020 to 5 Jan 2099), shows today and leads its list.
            Assert.Equal(new[] { "10016", "10018", "10015", "10014" }, Prizes("TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_1/List2/list/grid"));
            // The featured item box of the diamond machine is active, which is the visible sign
            // that the dated featured prize counts as current.
            Assert.True(m_game.Host.Find("TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_1/Frame123/leftBox/ItemList/Item1").activeInHierarchy);
            // One free draw left and no cooldown: the left machine shows its free marker with
            // count 1/1.
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=1 m_goblin_lottery_free_cd=0");
            Shows("Preview_0/free \"Free\n1/1\"");
            // A cooldown past an hour counts on from 59:59; a short one runs out into the free draw, with nothing sent.
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=1 m_goblin_lottery_free_cd=3601");
            m_game.Host.Seconds(3.5f);
            // Only the prefix 59:5 is matched. About 3.5 of countdown has run by the check, so the
            // last digit has already moved off 9.
            Shows("Preview_0/txtCoundown \"Free in 59:5");
            // A mark is taken before the short cooldown. This lets the check below prove that the
            // expiry sent no draw request.
            int sent = m_game.Mark();
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=1 m_goblin_lottery_free_cd=3");
            m_game.Host.Seconds(4);
            Shows("Preview_0/free \"Free\n1/1\"");
            // The countdown running out only switches the display back to free. It must not start
            // a draw by itself.
            Assert.DoesNotContain("U2GS_lottery_start", m_game.ServerLog.Substring(sent));
            Shows("Card/2 \"VIP card: more free draws\"");
            Shows("Preview_0/btnOnceTime/Label \"Draw x1\""); // the draw buttons' words
            Shows("Preview_1/btnTen/Label \"Draw x10\"");
            // A free single draw is available, so the click sends the request directly, with no
            // confirmation box.
            Sends("U2GS_lottery_start", Left + "btnOnceTime/Bg");
            // The award message is built once and broadcast again at the second draw, to open the
            // reward panel again.
            GS2U_lottery_award_items awards = new GS2U_lottery_award_items();
            awards.m_award_item_list.Add(new LotteryAwardItem { m_itemID = 10001 });
            awards.m_award_item_list.Add(new LotteryAwardItem { m_itemID = 10003 });
            // The second list, m_award_item_list_sp, holds a further item next to the two regular
            // awards.
            awards.m_award_item_list_sp.Add(new LotteryAwardItem { m_itemID = 10002 });
            m_game.Server.Broadcast(awards);
            Shows("Anchor/Grid/Item(Clone)/Name \"Small Health Potion\"");
            Shows("Anchor/Grid/Item(Clone)/Name \"Experience Book\"");
            Shows("Anchor/BtnAgain/Label \"Again\"");
            // The book's name reads in its quality's colour (green).
            Assert.Equal(global::Goods.GoodsValue.GetColor(1), m_game.Host.Find("TreasurehouseRewardPanel/Anchor/Grid/Item(Clone)#1/Name").GetComponent<UILabel>().color);
            Click("TreasurehouseRewardPanel/Anchor/BtnClose");
            // The diamond house's ten draws name its two gifts.
            BindDiamonds(200, RolebaseAttribute.Diamond);
            Click("TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_1/btnTen/Bg");
            // Only the end of the confirmation text is matched, so the price stays out of the
            // check while both gifts and their counts are verified.
            Shows("on 10 draw(s)? You also get Small Mana Potion x10 and Experience Book x10.");
            Sends("U2GS_lottery_start", "MessageBoxPanel/Anchor/Offset/Button");
            // Diamonds go back to 0 right after the request, so the next ten-draw click hits the
            // tip.
            BindDiamonds(0, RolebaseAttribute.Diamond);
            // Rebroadcasting the same awards opens the reward panel again, and the close button
            // can then be clicked.
            m_game.Server.Broadcast(awards);
            Click("TreasurehouseRewardPanel/Anchor/BtnClose");
            // The diamond house's ten draws with no diamonds: the game's tip.
            Click("TreasurehousePanel/PanelOffset/Offset/InnerPanelBg/Preview_1/btnTen/Bg");
            Shows("Not enough diamonds.");
            // Waits up to 10 for the tip to fade. The next check can then only pass on a newly
            // shown tip, not on this one lingering.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.DescribeScreens().Contains("Not enough diamonds."), 10), m_game.Host.DescribeScreens());
            // No free draw left and no bound diamonds: the same tip.
            m_game.Server.Command("GS2U_lottery_sys_info m_goblin_lottery_last_free_times=0 m_goblin_lottery_free_cd=0");
            // With free draws at 0, the free marker hides. The single draw button then takes the
            // paid path.
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.Find(Left + "free").activeInHierarchy, 5));
            Click(Left + "btnOnceTime/Bg");
            Shows("Not enough diamonds.");
            // 100 bound diamonds cover the 10-diamond single draw, so this time a confirmation
            // appears.
            BindDiamonds(100);
            Click(Left + "btnOnceTime/Bg");
            Shows("Spend 10 diamonds on 1 draw(s)? You also get 1 Small Health Potion.");
            Sends("U2GS_lottery_start", "MessageBoxPanel/Anchor/Offset/Button");
            // Bound diamonds go back to 0 for the tests that follow.
            BindDiamonds(0);
            RowOne();
        }
        /// <summary>
        /// Puts a stack of an item into the bag under a given uid and waits until the bag count
        /// equals count. The slot index is the uid mod 100, so 21011 lands in slot 11 and 21012 in
        /// slot 12. The wait needs the bag's total for that item to be exactly count, so an
        /// existing stack of the same item would keep it from passing.
        /// </summary>
        private void Bag(ulong uid, int item, int count)
        {
            m_game.Server.Broadcast(new GS2U_AddNormalItemToBag { m_itemInfo = new NormalItemInfo { m_itemUID = uid, m_itemID = (uint)item, m_number = (uint)count, m_containerType = 1, m_index = (int)(uid % 100) } });
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(item) == count, 5));
        }

        [Fact]
        public void CollectWords()
        {
            // The server switches the word collection on; the menu shows it on its next refresh.
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            // The bit index is sent as it stands. Setting it true is what the test relies on to
            // make the word collection available.
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673702u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            GS2U_CollectionWords_Sync sync = new GS2U_CollectionWords_Sync();
            // m_info_1 is a format string with two slots for start and end. m_limit_time 48 sets
            // the end two days after the open date, as the title check below shows.
            sync.m_state = new collectionWords_State { m_image = "Textures/UI/CollectWords", m_info_1 = "From {0} to {1}", m_info_2 = "Collect the words.", m_limit_time = 48 };
            sync.m_state.m_open_y_m_d.AddRange(new[] { 2026, 5, 1 });
            // Reward 1 needs one each of two items and can be claimed twice a day, which the list
            // shows as Claimed today: 0/2.
            collectionWords_RewardCfg first = new collectionWords_RewardCfg { m_id = 1, m_collect_num = 2 };
            first.m_listNeed.Add(new itemIdAndCount { m_itemID = 10001, m_count = 1 });
            first.m_listNeed.Add(new itemIdAndCount { m_itemID = 10002, m_count = 1 });
            first.m_listReward.Add(new CollectWordsReward { m_itemID = 10003, m_count = 1 });
            collectionWords_RewardCfg second = new collectionWords_RewardCfg { m_id = 2, m_collect_num = 1 };
            // Reward 2 needs three of item 10001, but only two go into the bag. Its row therefore
            // shows a shortfall.
            second.m_listNeed.Add(new itemIdAndCount { m_itemID = 10001, m_count = 3 });
            second.m_listReward.Add(new CollectWordsReward { m_itemID = 10002, m_count = 5 });
            sync.m_listRewardCfg.Add(first);
            sync.m_listRewardCfg.Add(second);
            m_game.Server.Broadcast(sync);
            // Two of 10001 and one of 10002 satisfy reward 1 exactly, which enables its Claim
            // button.
            Bag(21011, 10001, 2);
            Bag(21012, 10002, 1);
            GS2U_PropSync level = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // The level is sent again unchanged. The player stays the same while the client still
            // receives a prop sync.
            level.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Level, m_value = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) });
            m_game.Server.Broadcast(level);
            // Waits out the Show button's click cooldown before OpenRowTwo may press it.
            m_game.Host.Seconds(1.6f);
            OpenRowTwo(11);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CollectFontPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Shows("Title/Text0 \"From 05/01 04:00 to 05/03 04:00\"");
            Shows("list/1/count \"Claimed today: 0/2\"");
            Shows("TopLeft/PageName \"Words\"");
            // A need that is met shows owned over needed as 1/1, written with colour tags.
            Shows("list/1/m_list/10002/count \"[4C4C4C]1/[-][00FF00]1[-]\"");
            // An unmet need marks the owned count 2 apart from the needed /3 with its own colour
            // tag.
            Shows("list/2/m_list/10001/count \"[FF0000]2[-][4C4C4C]/3[-]\"");
            Shows("list/1/GetBtn/Label \"Claim\""); // the button's words
            // The template row named item stays inactive, so only the two configured rewards are
            // shown.
            Assert.False(m_game.Host.Find("CollectFontPanel/PanelOffset/AwardPanel/item").activeSelf); // only the two real rows
            int mark = m_game.Mark();
            Sends("U2GS_RequestCollectionWordsAward", "CollectFontPanel/PanelOffset/AwardPanel/list/1/GetBtn");
            // The request names the row's reward id, 1. That ties the button to its config entry,
            // not to its position.
            Assert.Contains("m_requestAwardID=1", m_game.ServerLog.Substring(mark));
            // A successful ack for reward 1 makes the client show the obtained items in
            // ItemShowPanel.
            m_game.Server.Command("GS2U_RequestCollectionWordsAwardAck m_isSuccess=true m_requestAwardID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemShowPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // Deletes both stacks by uid, so later tests do not find these items in the bag.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21011");
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=21012");
            RowOne();
        }
        [Fact]
        public void ServantLottery()
        {
            // Path prefix of the draw panel's buttons.
            const string btns = "ForServantRewardPanel/Offset/Btns/";
            GS2U_SendPlayerDailyCountList counts = new GS2U_SendPlayerDailyCountList();
            // A gold free-draw daily count of 0 leaves the free gold draw available, which the
            // Free label below shows.
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailySubType_Lottery_GoldFreeNumber, m_dailyValue = 0 });
            m_game.Server.Broadcast(counts);
            GS2U_PropSync gold = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // Zero gold makes the ten-draw, which has no free use, fail with the tip.
            gold.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 0 });
            m_game.Server.Broadcast(gold);
            RowOne(); // another job's test may have left row two up
            // Child 3 of row one opens the servant draw screen.
            Click(Menu + "ActivityClip/MenuOne/3");
            Shows("BtnGold/Label \"Gold\"");
            int mark = m_game.Mark();
            Click("ForServantsPanel/BtnGold");
            // Opening the gold draw first asks the server for reset times. The reply at the next
            // step is what the panel waits for.
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestLotteryResetTime", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // Reset times of 0 for both kinds let the panel show its prices and the free label.
            m_game.Server.Command("GS2U_LotteryResetTime m_goldFreeRstTime=0 m_diamondFreeRstTime=0");
            Shows("Offset/title_labe \"Gold Draw\"");
            Shows("SkipAnimation/Label \"Skip the animation\""); // the skip box's words
            Shows("Btns/needMoney_1 \"Free\"");
            Shows("Btns/needMoney_0 \"90000\"");
            Shows("Btns/onceLetteryBtn/Label \"Draw x1\""); // the draw buttons' words
            Shows("Btns/tenLetteryBtn/Label \"Draw x10\"");
            // Ten draws cost gold the player lacks: the game's tip.
            Click(btns + "tenLetteryBtn/Bg");
            Shows("Not enough gold.");
            // Waits out the draw buttons' cooldown after the failed ten-draw click, so the next
            // click registers.
            m_game.Host.Seconds(1.1f); // the draw buttons' cooldown
            mark = m_game.Mark();
            Sends("U2GS_RequestLottery", btns + "onceLetteryBtn/Bg");
            // The request carries m_isFree=True because the free gold draw is unused. It is a
            // single gold draw.
            Assert.Contains("U2GS_RequestLottery m_isFree=True m_isGold=True m_number=1", m_game.ServerLog.Substring(mark));
            GS2U_LotteryResult result = new GS2U_LotteryResult();
            result.m_item.Add(new LotteryItem { m_itemId = 10003, m_itemNumber = 1 });
            result.m_item.Add(new LotteryItem { m_itemId = 10001, m_itemNumber = 2 });
            m_game.Server.Broadcast(result);
            // The first drawn item appears as a child named by its id under item_0. That shows the
            // result was laid out in draw order.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ForServantRewardPanel/Offset/Progressive/itemOneList/item_0/10003") != null, 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // A drawn material (id 30000 and up, no item row) is shown without an error.
            m_game.Host.Seconds(1.1f);
            // Counts the errors so far. ErrorsSince then reports only what this draw adds.
            int errors = m_game.GameErrors.Length;
            // Another cooldown has passed, so this second single draw is accepted as well.
            Sends("U2GS_RequestLottery", btns + "onceLetteryBtn/Bg");
            GS2U_LotteryResult material = new GS2U_LotteryResult();
            material.m_item.Add(new LotteryItem { m_itemId = 30001, m_itemNumber = 1 });
            m_game.Server.Broadcast(material);
            // Gives the result display time to run before errors are read.
            m_game.Host.Seconds(1.5f);
            // An empty string means no game error was logged while a material outside the item
            // table was shown.
            Assert.Equal("", m_game.ErrorsSince(errors));
            Click(btns + "CloseBtn");
            Click("ForServantsPanel/BtnClose");
        }
        [Fact]
        public void GrabRedEnvelopes()
        {
            // Path prefix of the envelope detail page.
            const string detail = "RedEnvelopeDetailHistoryPanel/DetailPage/";
            // A world envelope is out: the main screen shows its button.
            GS2U_PropSync world = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // A world envelope prop of 1 makes the main screen show its envelope button.
            world.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_WorldRedEnvelope, m_value = 1 });
            m_game.Server.Broadcast(world);
            int mark = m_game.Mark();
            // Clicking More asks the server for the open envelopes.
            Click("MainPanel/RedEnvelope/More");
            Assert.True(m_game.WaitForClientMessage("U2GS_RedEnvelopeQuery", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // A friend's envelope waits for the player; the world one is grabbed at once.
            GS2U_RedEnvelopeQuery query = new GS2U_RedEnvelopeQuery();
            // Target type 5 is the envelope that waits for the player to grab it.
            query.m_redEnvelopeList.Add(new redEnvelopeBaseInfo { m_redUID = 71, m_targetType = 5, m_creatorName = "Ann" });
            // Target type 1 is the envelope the client grabs by itself as soon as the list
            // arrives.
            query.m_redEnvelopeList.Add(new redEnvelopeBaseInfo { m_redUID = 72, m_targetType = 1, m_creatorName = "Bob" });
            // The mark is taken before the list is broadcast, because the grab request answers
            // that broadcast, not a click.
            mark = m_game.Mark();
            m_game.Server.Broadcast(query);
            Assert.True(m_game.WaitForClientMessage("U2GS_RobRedEnvelope", mark, 5f), WelfareTestHelpers.Errors(m_game));
            // Only envelope 72 is grabbed automatically. Envelope 71 waits for the Single button.
            Assert.Contains("U2GS_RobRedEnvelope m_redUID=72", m_game.ServerLog.Substring(mark));
            // The ack fills the detail page: 30 taken of 100, 2 takers of 5, and a wish message.
            // The taker list follows.
            GS2U_RobRedEnvelopeAck got = new GS2U_RobRedEnvelopeAck { m_red = new redEnvelopeInfo { m_baseInfo = new redEnvelopeBaseInfo { m_redUID = 72, m_targetType = 1, m_creatorName = "Bob", m_creatorLevel = 12, m_takenMoney = 30, m_allMoney = 100, m_takenNumber = 2, m_allNumber = 5, m_luckContent = "Good luck!" } } };
            got.m_red.m_takenList.Add(new takeHistory { m_takeName = "Hero", m_takeMoney = 20 });
            got.m_red.m_takenList.Add(new takeHistory { m_takeName = "Cat", m_takeMoney = 10 });
            m_game.Server.Broadcast(got);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RedEnvelopeDetailHistoryPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // A click on the front page reveals the detail page behind it.
            Click("RedEnvelopeDetailHistoryPanel/ForePage/Background");
            Shows("DetailPage/Head/Name \"Bob\"");
            Shows("More/Info/Money \"30/100\"");
            Shows("More/Info/Number \"Taken: 2/5\"");
            Shows("More/LuckContent \"Good luck!\"");
            Shows("More/List/Item0/Name \"Hero\"");
            // Only the name is matched, which confirms that the second taker is listed too.
            Shows("Name \"Cat\"");
            Shows("DetailPage/OKButton/Label \"OK\"");
            Click(detail + "OKButton");
            // The friend's envelope is grabbed from the main screen.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("MainPanel/RedEnvelope/Single").activeInHierarchy, 5));
            Sends("U2GS_RobRedEnvelope", "MainPanel/RedEnvelope/Single");
            // The mark is still the one from the list broadcast. This log slice holds both grab
            // requests, and the check needs the one for 71.
            Assert.Contains("m_redUID=71", m_game.ServerLog.Substring(mark));
            // The Single button hides as soon as its envelope is grabbed, before the server
            // answers.
            Assert.False(m_game.Host.Find("MainPanel/RedEnvelope/Single").activeInHierarchy);
            got = new GS2U_RobRedEnvelopeAck { m_red = new redEnvelopeInfo { m_baseInfo = new redEnvelopeBaseInfo { m_redUID = 71, m_targetType = 5, m_creatorName = "Ann", m_takenMoney = 8, m_allMoney = 8, m_takenNumber = 1, m_allNumber = 1 } } };
            m_game.Server.Broadcast(got);
            Click("RedEnvelopeDetailHistoryPanel/ForePage/Background");
            // Closes the second envelope's detail the same way as the first.
            Click(detail + "OKButton");
            // The red envelope screen lists the envelopes opened, and the record the server keeps.
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            Click("MainMenuPanel/Anchor/Grid/RedEnvelope");
            // The List tab asks the server again. The rows below show both grabbed envelopes, 72
            // first and then 71.
            Sends("U2GS_RedEnvelopeQuery", "RedEnvelopePanel/Anchor/Tabs/List");
            Shows("ListPage/0/Name \"Bob\"");
            Shows("ListPage/0/Money \"30/100\"");
            Shows("ListPage/1/Name \"Ann\"");
            // The History tab sends its own request. The rows come only from the history ack that
            // follows.
            Sends("U2GS_RedEnvelopeHistory", "RedEnvelopePanel/Anchor/Tabs/History");
            GS2U_RedEnvelopeHistoryAck history = new GS2U_RedEnvelopeHistoryAck();
            history.m_historyList.Add(new redEnvelopeHistory { m_creatorName = "Bob", m_takeMoney = 20 });
            history.m_historyList.Add(new redEnvelopeHistory { m_creatorName = "Ann", m_takeMoney = 8 });
            m_game.Server.Broadcast(history);
            Shows("HistoryPage/0/Name \"Bob\"");
            Shows("HistoryPage/0/Money \"20\"");
            Shows("HistoryPage/1/Name \"Ann\"");
            // A listed envelope shows its detail as the server tells it now (one more taker).
            Click("RedEnvelopePanel/Anchor/Tabs/List");
            mark = m_game.Mark();
            // Row 0 is envelope 72. Clicking it asks the server for that envelope's current state.
            Sends("U2GS_RedEnvelopeInfo", "RedEnvelopePanel/Anchor/ListPage/0");
            Assert.Contains("m_redUID=72", m_game.ServerLog.Substring(mark));
            // The reply differs from the earlier ack (45 of 100, 3 of 5), which shows that the
            // detail is drawn from the new info, not from the cached envelope.
            GS2U_RedEnvelopeInfoAck info = new GS2U_RedEnvelopeInfoAck { m_red = new redEnvelopeInfo { m_baseInfo = new redEnvelopeBaseInfo { m_redUID = 72, m_targetType = 1, m_creatorName = "Bob", m_takenMoney = 45, m_allMoney = 100, m_takenNumber = 3, m_allNumber = 5 } } };
            info.m_red.m_takenList.Add(new takeHistory { m_takeName = "Hero", m_takeMoney = 20 });
            info.m_red.m_takenList.Add(new takeHistory { m_takeName = "Dan", m_takeMoney = 15 });
            m_game.Server.Broadcast(info);
            Shows("DetailPage/Head/Name \"Bob\"");
            Shows("More/Info/Money \"45/100\"");
            Shows("More/Info/Number \"Taken: 3/5\"");
            // The same prop message is reused with value 0 to take the world envelope button off
            // again.
            world.m_props[0].m_value = 0;
            m_game.Server.Broadcast(world);
            m_game.CloseScreens();
        }
        [Fact]
        public void StarMoonBox()
        {
            // Path prefix of the box screen.
            const string box = "SecretboxPanel/";
            // Path prefix of the bag's item cells, named by slot.
            const string cells = "PlayerInfoPanel/PanelOffset/Right/Package/ItemPackage/Panel/Sprite/";
            // The bag is initialised with 25 slots open out of 30. Slot 0 holds 3 boxes (uid
            // 20101) and slot 1 holds 2 keys (uid 20102).
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 25 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 23000, m_itemUID = 20101, m_number = 3 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 23001, m_itemUID = 20102, m_number = 2 });
            m_game.Server.Broadcast(bag);
            // Waits on the key count, because both items arrive in one message.
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(23001) == 2, 5));
            // The bag, the box's tips, Use: the box's screen opens.
            Click("MainPanel/Bottom/BottomNode/BeibaoButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), WelfareTestHelpers.Errors(m_game));
            // Frames are stepped between clicks so each tab's contents are built before the next
            // tab is clicked.
            m_game.Host.Frames(2);
            Click("PlayerInfoPanel/PublicUI/TogglesOffset/Toggles/Package");
            m_game.Host.Frames(2);
            Click("PlayerInfoPanel/PanelOffset/Right/Package/Toggles/Item");
            m_game.Host.Seconds(1);
            Click(cells + "0");
            // A second click on slot 0 is made only when the first did not open its tips.
            if (!m_game.IsOpen("ItemTips")) Click(cells + "0");
            Shows("Top/Name \"Star-Moon Box\"");
            Shows("Top/Type \"Item\""); // its kind
            // The tips' first button uses the box and opens the box screen.
            Click("ItemTips/Anchor/Offset/btns/ButtonOne");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SecretboxPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // The screen shows 3 boxes and 2 keys, matching the bag.
            Shows("rightTop/count/value \"3\"");
            Shows("rightTop/count_0/value \"2\"");
            Shows("rightTop/count/Name \"Star-Moon Box\""); // which count is the boxes', which the keys'
            Shows("rightTop/count_0/Name \"Star-Moon Key\"");
            Shows("members/0/bg/tips \"Rose Blade\"");
            Shows("members/1/bg/tips \"Frost Blade\"");
            Shows("btnGrid/openOnce/Label \"Open once\"");
            Shows("btnGrid/openTens/Label \"Open ten\"");
            Shows("btnGrid/showRewardBtn/Label \"Rewards\"");
            Click(box + "rightBottom/btnGrid/openTens");
            // Open ten is capped by what the player holds: with 3 boxes and 2 keys, the box offers
            // 2 opens.
            Shows("Open 2 Star-Moon Boxes with 2 keys?");
            int mark = m_game.Mark();
            Sends("U2GS_UseStarMoonBox", "MessageBoxPanel/Anchor/Offset/Button");
            // The request names the box's uid, 20101, and the capped count of 2.
            Assert.Contains("U2GS_UseStarMoonBox m_itemUID=20101 m_useNum=2", m_game.ServerLog.Substring(mark));
            // The server confirms the open: the counts go down, and with the last key used the screen tips instead of sending.
            m_game.Server.Broadcast(new GS2U_UseItemResult { m_itemID = 23000, m_itemNum = 2 });
            Shows("rightTop/count/value \"1\"");
            Shows("rightTop/count_0/value \"0\"");
            // Waits a second before the next click.
            m_game.Host.Seconds(1);
            mark = m_game.Mark();
            Click(box + "rightBottom/btnGrid/openOnce");
            Shows("You have no Star-Moon Key.");
            // No request may follow the tip. The negative wait lasts only 1, which is enough for a
            // message sent straight from the click.
            Assert.False(m_game.WaitForClientMessage("U2GS_UseStarMoonBox", mark, 1f));
            // The rewards a box may hold.
            Click(box + "rightBottom/btnGrid/showRewardBtn");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SecretboxShowRewardPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // The reward preview lists items by id under each RewardShow row.
            Assert.NotNull(m_game.Host.Find("SecretboxShowRewardPanel/rewardDragRoot/RewardShow_0/rewardShow/10003"));
            Assert.NotNull(m_game.Host.Find("SecretboxShowRewardPanel/rewardDragRoot/RewardShow_1/rewardShow/10001"));
            // Removes both test stacks by uid.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=20101");
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=20102");
            m_game.CloseScreens();
        }
        /// <summary>
        /// Sets two server bits in one message: the one the floating stone button follows, and the
        /// personality story bit.
        /// </summary>
        private void Bits(bool floating, bool story)
        {
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            // The bit index is passed as written. Its true value is what makes the main screen
            // show the stone's button.
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673670u, m_bitValue = floating });
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = (uint)EnumIndexedPropInfo.matrixPersonalityStory, m_bitValue = story });
            m_game.Server.Broadcast(bits);
        }

        [Fact]
        public void FloatingStone()
        {
            const string stone = "FloatingStonePanel/Stone/";
            const string button = "MainPanel/TopRight/FloatingStoneTips";
            // Starts with no screen open, so the stone's button on the main screen can be clicked.
            m_game.CloseScreens();
            // The server switches the floating stone on: the main screen shows its button.
            Bits(true, false);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(button).activeInHierarchy, 5), WelfareTestHelpers.Errors(m_game));
            Click(button);
            // With the story bit still off, the button only shows this tip.
            Shows("This function is not open yet.");
            GS2U_FloatingSchedule schedule = new GS2U_FloatingSchedule { m_lastcluesID = 1, m_isInit = true };
            // Clue 1 is complete and clue 2 is not, which the conditions show in two different
            // colours.
            schedule.m_condList.Add(new Conditions { m_cluesID = 1, m_condComplete = true });
            schedule.m_condList.Add(new Conditions { m_cluesID = 2, m_condComplete = false });
            m_game.Server.Broadcast(schedule);
            GS2U_FloatingAward awards = new GS2U_FloatingAward();
            // Piece 1 has an unclaimed reward and piece 2's reward has been claimed.
            awards.m_rewardList.Add(new FloatingAward { m_pieceID = 1, m_isGeted = false });
            awards.m_rewardList.Add(new FloatingAward { m_pieceID = 2, m_isGeted = true });
            m_game.Server.Broadcast(awards);
            Bits(true, true);
            // Waits until the client's settings hold the story bit. Without it, the next click
            // would show the tip again. The wait's result is not asserted.
            m_game.Host.RunUntil(() => Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((int)EnumIndexedPropInfo.matrixPersonalityStory), 5);
            Click(button);
            Shows("Stone/Left/Stone/Name \"Moonstone\"");
            // Condition ids show as 101 and 102 here. The completed one's text carries a different
            // colour tag from the open one.
            Shows("Condition/101 \"[312725]Help the elder of Riverside Town.[-]\"");
            Shows("Condition/102 \"[808080]Bring the merchant his goods.[-]\"");
            Assert.NotNull(m_game.Host.Find(stone + "Left/List/2"));
            // The Clone templates stay inactive, so only the filled clue entries show.
            Assert.False(m_game.Host.Find(stone + "Right/Clue/Clone").activeInHierarchy);
            Assert.False(m_game.Host.Find(stone + "Right/Clue/ClueList/1/Clone").activeInHierarchy);
            Shows("Rewards/GetReward/Label \"Claim\"");
            int mark = m_game.Mark();
            Sends("U2GS_RequestFloatingAward", stone + "Right/Rewards/GetReward");
            // The claim names piece 1, the piece whose reward was not yet claimed.
            Assert.Contains("U2GS_RequestFloatingAward m_pieceID=1", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_ReceiveFloatingAward { m_isSuccss = true, m_reward = new FloatingAward { m_pieceID = 1, m_isGeted = true } });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemShowPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // After a successful reward, the Claim button gives way to the Geted marker, labelled
            // Claimed.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(stone + "Right/Rewards/Geted").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            Shows("Rewards/Geted/Label \"Claimed\"");
            Click(stone + "Left/List/2/Bg"); // a piece past the clues: locked, the pick stays on piece 1 alone
            Shows("This piece is locked.");
            // The screen dump reports toggle states. This check shows the locked piece's toggle
            // was turned back off.
            Assert.Contains("Left/List/2/Bg toggle off", m_game.Host.DescribeScreens());
            // The next piece's clue comes: piece 1's combine box offers its reward.
            m_game.Server.Command("GS2U_FloatingSchedule m_lastcluesID=3 m_isInit=false m_condList[0].m_cluesID=3 m_condList[0].m_condComplete=false m_condList[1].m_cluesID=1 m_condList[1].m_condComplete=true");
            Shows("Anchor/BtnAward/Label \"Claim\"");
            Click("StoneCombinePanel/Anchor/BtnClose");
            // Both bits go off, which hides the stone's button for later tests.
            Bits(false, false);
            m_game.CloseScreens();
        }

        [Fact]
        public void SendRedEnvelope()
        {
            // Path prefix of the send page's inputs and button.
            const string page = "RedEnvelopePanel/Anchor/SendPage/";
            m_game.CloseScreens();
            // Waits out the main screen's click cooldown before opening the system menu.
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            Click("MainMenuPanel/Anchor/Grid/RedEnvelope");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RedEnvelopePanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Shows("Tabs/History/Label \"History\"");
            Shows("SendPage/Money/Label \"Amount\"");
            Shows("BtnSend/Label \"Send\"");
            // No envelopes entered: the game's tip.
            m_game.Host.Type(page + "Num", "0");
            m_game.Host.Type(page + "Money", "100");
            Click(page + "BtnSend");
            // The check turns down the send on the client: the tip shows and the envelope panel
            // stays open.
            Shows("Enter how many envelopes (at least 1) and an amount of at least 1 each.");
            m_game.Host.Type(page + "Num", "5");
            m_game.Host.Type(page + "Wish", "Good luck!");
            int mark = m_game.Mark();
            // With 5 envelopes and an amount of 100, the send goes through.
            Sends("U2GS_SendRedEnvelope", page + "BtnSend");
            // The request echoes the typed inputs and carries the fixed defaults shown: target
            // type 1, target uid 0 and type 0.
            Assert.Contains("U2GS_SendRedEnvelope m_allMoney=100 m_allNumber=5 m_luckContent=Good luck! m_targetType=1 m_targetUID=0 m_type=0", m_game.ServerLog.Substring(mark));
            // A sent envelope closes the panel.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("RedEnvelopePanel"), 5));
            m_game.CloseScreens();
        }

        [Fact]
        public void Achievements()
        {
            // Entered again after Back to login, before any progress is typed: the book lists the achievements at 0.
            StartTests.BackToRoleScreen(m_game);
            // The enter button is clicked directly, with no wait, because the role screen is
            // already up after BackToRoleScreen.
            Assert.True(m_game.Host.Click("SelectPlayerPanel/BottomRight/EnterButton"));
            // Entering the world gets up to 60, since it includes loading.
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && GameUtil.GetLocalPlayer() != null, 60), m_game.Host.DescribeScreens());
            m_game.Host.Seconds(1.6f);
            OpenRowTwo(1);
            // With no schedule from the server yet, achievement 1 shows 0 against its first target
            // of 10.
            Shows("List/Grid/1/Progress \"0/10\"");
            Click("AchievementPanel/BtnClose");
            GS2U_AchieveScheduleList list = new GS2U_AchieveScheduleList();
            // Achievement 1 has 12 done toward target 10 and no reward taken, so its Claim button
            // shows.
            list.m_scheduleList.Add(new AchieveSchedule { m_achieveID = 1, m_scheduleCompleteID = 1, m_scheduleCompleteNum = 12, m_scheduleRewardID = 0 });
            // Achievement 2 has 1 of 3 done, so it has no Claim button.
            list.m_scheduleList.Add(new AchieveSchedule { m_achieveID = 2, m_scheduleCompleteNum = 1, m_scheduleRewardID = 0 });
            m_game.Server.Broadcast(list);
            // Riverside Town's collection has two badges; the player owns one.
            GS2U_BadgeInfoList badges = new GS2U_BadgeInfoList();
            // The badge list gives map 1 one owned badge, 25001, of the two listed under it.
            badges.m_badgeInfoList.Add(new BadgeInfo { m_mapID = 1, m_itemList = { 25001 } });
            m_game.Server.Broadcast(badges);
            // Waits out the Show button's click cooldown before OpenRowTwo.
            m_game.Host.Seconds(1.6f);
            OpenRowTwo(1);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("AchievementPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Shows("List/Grid/1/Name \"Monster Hunter\"");
            Shows("List/Grid/1/Desc \"Defeat monsters.\"");
            Shows("List/Grid/1/Progress \"12/10\"");
            Shows("List/Grid/1/BtnGet/Label \"Claim\"");
            Shows("List/Grid/2/Progress \"1/3\"");
            Assert.False(m_game.Host.Find("AchievementPanel/List/Grid/2/BtnGet").activeInHierarchy);
            int mark = m_game.Mark();
            Sends("U2GS_ReceiveAchieveValue", "AchievementPanel/List/Grid/1/BtnGet");
            // The claim names achievement 1.
            Assert.Contains("U2GS_ReceiveAchieveValue m_achieveID=1", m_game.ServerLog.Substring(mark));
            // Reward step 1 taken: the target moves to the next step's 50, so 12 of 50 shows.
            m_game.Server.Command("GS2U_AchieveSchedule m_achieveID=1 m_scheduleCompleteID=1 m_scheduleCompleteNum=12 m_scheduleRewardID=1");
            Shows("List/Grid/1/Progress \"12/50\"");
            // The last step: claimed, the server answers with no further step (TargetNum -1).
            m_game.Server.Command("GS2U_AchieveSchedule m_achieveID=1 m_scheduleCompleteID=2 m_scheduleCompleteNum=60 m_scheduleRewardID=1");
            Shows("List/Grid/1/Progress \"60/50\"");
            Sends("U2GS_ReceiveAchieveValue", "AchievementPanel/List/Grid/1/BtnGet");
            m_game.Server.Command("GS2U_AchieveSchedule m_achieveID=1 m_scheduleCompleteID=2 m_scheduleCompleteNum=60 m_scheduleRewardID=2");
            // With reward step 2 taken and no further step, the progress reads Completed instead
            // of a count.
            Shows("List/Grid/1/Progress \"Completed\"");
            mark = m_game.Mark();
            // Host.Click returns false because no active Claim button remains. The log slice then
            // confirms that nothing was sent.
            Assert.False(m_game.Host.Click("AchievementPanel/List/Grid/1/BtnGet")); // no Claim to tap
            // Steps a few frames so that any message the attempt might have caused would reach the
            // log.
            m_game.Host.Frames(5);
            Assert.DoesNotContain("U2GS_ReceiveAchieveValue", m_game.ServerLog.Substring(mark));
            Click("AchievementPanel/Tabs/Badge");
            Shows("List/Grid/3/Name \"Riverside Collector\"");
            Shows("Badges/Grid/1/Name \"Riverside Town Badges\"");
            // The map's count shows owned over total: one owned badge against two in the
            // collection.
            Shows("Badges/Grid/1/Count \"1/2\"");
            Click("AchievementPanel/Badges/Grid/1");
            Shows("Labels/Proportion \"1/2\"");
            Shows("InnerList/item_25002/ItemName \"Bridge Badge\"");
            const string Items = "BadgeObjectPanel/Offset/InnerPanel/InnerList/";
            // The owned badge's name has full red. The missing one's red is lower, and the test
            // goes by that difference.
            Assert.Equal(1f, m_game.Host.Find(Items + "item_25001/ItemName").GetComponent<UILabel>().color.r);
            Assert.True(m_game.Host.Find(Items + "item_25002/ItemName").GetComponent<UILabel>().color.r < 1f);
            Click("BadgeObjectPanel/Offset/Btns/Close");
            Click("AchievementPanel/BtnClose");
            // The second badge comes at the badge level (10): its pop-up opens the badge tab.
            GuildTestHelpers.SetLevel(m_game, 10);
            try
            {
                // The new badge for map 1 completes the collection, which the pop-up shows as 100
                // %.
                m_game.Server.Broadcast(new GS2U_BadgeInfo { m_mapID = 1, m_itemID = 25002 });
                Shows("BadgeItem/Percent \"Collected 100 %\"");
                // Two frames let the pop-up finish building before it is clicked.
                m_game.Host.Frames(2);
                Click("NewBadgeItemPanel/Offset/BadgeItem");
                // Clicking the pop-up opens the badge tab, where map 1 now counts 2 of 2.
                Shows("Badges/Grid/1/Count \"2/2\"");
            }
            finally { GuildTestHelpers.SetLevel(m_game, 1); }
            // Leaves the top-right menu on row one, because OpenRowTwo switched it to row two.
            RowOne();
        }
    }
}
