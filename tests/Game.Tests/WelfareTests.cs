/*
 * Tests the welfare pages of a running game client against a scripted server, one fact per page or
 * case. Each test sets the client's state by broadcasting server messages (property syncs, sign-in
 * lists, daily counters, reward lists) and opens a page from the top-right activity menu. It then
 * clicks widgets by hierarchy path and polls label text or the screen dump. Replies go out as
 * server commands, and client messages are checked in the server log after a taken mark. All tests
 * share one fixture through the "game" collection, so a test that changes counters, props or
 * server time often sets them back before it ends, and most tests close the welfare panel so the
 * next one opens it afresh.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Welfare jobs, from the top-right activity menu's Welfare.</summary>
    [Collection("game")]
    public class WelfareTests
    {
        /// <summary>
        /// Path prefix of the activity menu's entries: the tests open the welfare panel through
        /// MenuOne/2, the seven-day aims through MenuOne/6 and the thirty-day gifts through
        /// MenuTwo/7.
        /// </summary>
        private const string Menu = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/";
        /// <summary>
        /// Shared fixture of the collection: game, server and log state carry over from one test to
        /// the next.
        /// </summary>
        private readonly GameFixture m_game;

        public WelfareTests(GameFixture game)
        {
            // xUnit builds a new instance for each test, so this constructor runs before every
            // fact.
            m_game = game;
            m_game.EnterWorld();
        }

        private void Click(string path)
        {
            // Gives the object up to 3 of RunUntil's timeout to exist and be active. The result is
            // ignored, so a timeout falls through to the Click assert below, whose message carries
            // the screens and the logged exceptions. The && keeps activeInHierarchy from being
            // read on a null Find.
            m_game.Host.RunUntil(() => m_game.Host.Find(path) != null && m_game.Host.Find(path).activeInHierarchy, 3);
            Assert.True(m_game.Host.Click(path), "no active " + path + "; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        private void Sends(string message, string path)
        {
            // The mark is taken before the click, so only a message logged after it counts; an
            // identical message sent earlier cannot satisfy the wait.
            int mark = m_game.Mark();
            Click(path);
            Assert.True(m_game.WaitForClientMessage(message, mark, 5f), message + " not sent; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        private void See(string path, string text)
        {
            // Polls because a label can change some frames after the message that drives it. The
            // failure text reads the label again to show what it held at the end.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(path) == text, 5),
                path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        /// <summary>Welfare from the top-right menu, then the tab of a page.</summary>
        private void OpenPage(string tab)
        {
            // The second entry of MenuOne opens the welfare panel; the tab is clicked only once
            // the panel reports open, since its tabs do not exist before that.
            Click(Menu + "MenuOne/2");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewWelfarePanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Click("NewWelfarePanel/Anchor/Tabs/" + tab);
        }

        private void SetProp(RolebaseAttribute prop, int value)
        {
            // The sync is addressed to the local player's code, so the client applies it to its
            // own properties.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            // Waits until the client's persistent data holds the value, so later steps read the
            // new prop. If the value is already equal, the wait passes at once and only the
            // broadcast itself has any effect.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        private void Shows(string text)
        {
            // Searches the whole screen dump, which renders widgets as path "text". This lets a
            // test match clones such as Item(Clone) without knowing their full path.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5), "no \"" + text + "\"; screens:\n" + m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
        }

        [Fact]
        public void DailySignIn()
        {
            // Today's sign-in is open (bits 12-17 the first open day, today; none signed yet).
            SetProp(RolebaseAttribute.PriProp_DailySignIn, GameTime.GetCurDateTime.Day << 12);
            // The server's sign-in list: one every-day entry in the Check state with two reward
            // items. The page's tab depends on it.
            GS2U_SignIn sign = new GS2U_SignIn();
            SignInInfo every = new SignInInfo { m_signType = (byte)CheckType.EveryDay, m_signState = (byte)CheckState.Check };
            every.m_itemList.Add(new SignItem { m_itemID = 40101, m_itemNumber = 1 }); // a piece
            every.m_itemList.Add(new SignItem { m_itemID = 10002, m_itemNumber = 3 });
            sign.m_info_list.Add(every);
            m_game.Server.Broadcast(sign);
            OpenPage("EveryDay");
            // With only the day in bits 12-17 and zero days counted, the page reads no days signed
            // and none to make up.
            See("NewEveryDayPanel/TittleInfo/SignInfo", "Signed in 0 days this month, 0 days to make up.");
            // The 3 is the count of item 10002, the second reward.
            Shows("SignReward/Goods/Item(Clone)/Num \"3\"");
            Shows("SignOtherReward/Reward(Clone)/Get/Label \"Claim\""); // the streak rows' words
            // The sign button sends U2GS_SignIn; the reward popup that follows is checked on the
            // next line.
            Sends("U2GS_SignIn", "NewEveryDayPanel/SignButton");
            // The piece's cell in the reward popup holds an equipment box.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ItemShowPanel/Grid/Item40101/Item(Clone)") != null, 5), m_game.Host.DescribeScreens());
            // The server's EveryDaySignIn reply makes the client show the "Signed in." tip.
            m_game.Server.Command("EveryDaySignIn");
            Shows("Signed in.");
            // Adds 1 in the field from bit 6 and sets the low bit. On day 15 this is 61440 | 64 |
            // 1 = 61505, which the page reads as one day signed this month.
            SetProp(RolebaseAttribute.PriProp_DailySignIn, (GameTime.GetCurDateTime.Day << 12) | (1 << 6) | 1);
            See("NewEveryDayPanel/TittleInfo/SignInfo", "Signed in 1 days this month, 0 days to make up.");
            // Find returns null if SignEd does not exist, and then the test fails with a null
            // reference rather than an assert.
            Assert.True(m_game.Host.Find("NewEveryDayPanel/SignEd").activeInHierarchy);
            See("NewEveryDayPanel/SignEd", "Signed in");
            // Closing the panel lets the next test's OpenPage start from the top-right menu.
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void ClaimedStreakRowsGoLast()
        {
            // Two days signed this month, the two-day streak reward already claimed.
            SetProp(RolebaseAttribute.PriProp_DailySignIn, (GameTime.GetCurDateTime.Day << 12) | (2 << 6) | 1);
            // The reward mask sets bit (days - 1) per claimed streak, so the two-day reward is 1
            // << 1 = 2.
            SetProp(RolebaseAttribute.PriProp_DailySignInReward, 1 << 1); // bit (days - 1)
            // Today's sign-in as DailySignIn has it, so the page's tab shows.
            GS2U_SignIn sign = new GS2U_SignIn();
            SignInInfo every = new SignInInfo { m_signType = (byte)CheckType.EveryDay, m_signState = (byte)CheckState.Check };
            every.m_itemList.Add(new SignItem { m_itemID = 40101, m_itemNumber = 1 });
            every.m_itemList.Add(new SignItem { m_itemID = 10002, m_itemNumber = 3 });
            sign.m_info_list.Add(every);
            m_game.Server.Broadcast(sign);
            // The finally block clears the reward mask even when an assert fails, so later tests
            // see no streak claimed.
            try
            {
                OpenPage("EveryDay");
                // Waiting for the five-day row means the streak rows are built before they are
                // walked.
                Shows("SignOtherReward/Reward(Clone)/Amount \"5 days\"");
                UnityEngine.Transform two = null, five = null;
                foreach (UnityEngine.Transform row in m_game.Host.Find("NewEveryDayPanel/SignOtherReward").transform)
                {
                    UnityEngine.Transform amount = row.Find("Amount");
                    // Skips the row template named Reward (its copies are named Reward(Clone)) and
                    // any child with no Amount label.
                    if (row.name == "Reward" || amount == null) continue;
                    if (amount.GetComponent<UILabel>().text == "2 days") two = row;
                    if (amount.GetComponent<UILabel>().text == "5 days") five = row;
                }
                Assert.True(two != null && five != null, m_game.Host.DescribeScreens());
                // Geted is the claimed mark of the row; activeSelf checks the mark itself, not
                // whether its parents are shown.
                Assert.True(two.Find("Geted").gameObject.activeSelf);
                // The claimed row is listed below the one still to claim.
                Assert.True(two.localPosition.y < five.localPosition.y, "2 days at " + two.localPosition.y + ", 5 days at " + five.localPosition.y);
                Click("NewWelfarePanel/Anchor/BtnClose");
            }
            finally
            {
                SetProp(RolebaseAttribute.PriProp_DailySignInReward, 0);
            }
        }

        [Fact]
        public void OnlineReward()
        {
            // A zero mask means no row is claimed, so row 1 shows its Claim button.
            SetProp(RolebaseAttribute.PriProp_OnLineReward, 0); // nothing claimed yet
            OpenPage("OnlineReward");
            Shows("Rewards/List/2/LeftInfo/Text \"Online for 30 minutes\"");
            Shows("Rewards/List/1/LeftInfo/NotGet/Label \"Claim\""); // the button's words
            // Clicking row 1's NotGet button sends GetPlayerOnlineReward.
            Sends("GetPlayerOnlineReward", "OnlineRewardPanel/Rewards/List/1/LeftInfo/NotGet");
            // The server's claimed mask (bit 0: row 1) comes in a property sync; the row reads
            // Claimed at once, not at the next online-time refresh.
            SetProp(RolebaseAttribute.PriProp_OnLineReward, 1);
            // No wait here: SetProp already waited for the prop, and the row must have changed by
            // then.
            Assert.True(m_game.Host.Find("OnlineRewardPanel/Rewards/List/1/LeftInfo/Geted").activeInHierarchy, m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Assert.Equal("Claimed", m_game.Label("OnlineRewardPanel/Rewards/List/1/LeftInfo/Geted/Label"));
            Assert.False(m_game.Host.Find("OnlineRewardPanel/Rewards/List/1/LeftInfo/NotGet").activeInHierarchy);
            // Bit 1 is clear in the mask of 1, so row 2 still shows its NotGet button.
            Assert.True(m_game.Host.Find("OnlineRewardPanel/Rewards/List/2/LeftInfo/NotGet").activeInHierarchy); // row 2 not claimed
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact, NoGameErrors]
        public void MoneyTree()
        {
            // Level 5 is what makes the title read Coins +5%.
            SetProp(RolebaseAttribute.Level, 5); // a level between the sample's rows 1-2 and 10-30
            // With no diamonds, the second, paid shake is refused further down.
            SetProp(RolebaseAttribute.Diamond, 0);
            // Starts today's shake counter at zero, so the first shake is free.
            Shakes(0);
            OpenPage("MoneyTree");
            Shows("title \"Coins +5% at your level. Shaken 0/20 times today.\"");
            See("MoneyTreePanel/Buttons/ButtonThree/gold/Label", "Free shake"); // the first shake's caption
            // The test waits 1.5 s of game time before each shake click.
            m_game.Host.Seconds(1.5f);
            Sends("U2GS_MoneyTree", "MoneyTreePanel/Buttons/ButtonThree");
            // The server counts the shake, so the button now reads the price of the second shake.
            Shakes(1);
            // The reply carries 500 coins at rate 2 and a 50 box; the rewards popup shows both
            // amounts.
            m_game.Server.Command("GS2U_MoneyTreeAck m_totalMoney=500 m_rate=2 m_boxMoney=50");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ItemShowPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Shows("[ItemShowPanel]\n  Title \"Rewards\"");
            Shows("\"500\"");
            Shows("\"50\"");
            // Each cell reads its describe under it: the critical on the coins, the box on the box's.
            Shows("Describe \"Critical x2!\"");
            Shows("Describe \"Treasure box\"");
            // A plain shake redraws the popup: its one cell reads no describe.
            m_game.Server.Command("GS2U_MoneyTreeAck m_totalMoney=400 m_rate=1 m_boxMoney=0");
            Shows("\"400\"");
            // Checks the whole screen dump, so no widget anywhere may still read a describe left
            // from the first shake.
            Assert.DoesNotContain("Describe", m_game.Host.DescribeScreens());
            // The second shake costs 10 diamonds (price row 2); with none it gets the tip, not a shake.
            See("MoneyTreePanel/Buttons/ButtonThree/diamond/Num", "10");
            m_game.Host.Seconds(1.5f);
            // Mark returns an offset into ServerLog, so Substring(mark) is what was logged after
            // it.
            int mark = m_game.Mark();
            Click("MoneyTreePanel/Buttons/ButtonThree");
            Shows("Not enough diamonds: 10 are needed.");
            // The shake request must not go out when the player lacks diamonds.
            Assert.DoesNotContain("U2GS_MoneyTree", m_game.ServerLog.Substring(mark));
            // Resets today's shakes for tests that run later.
            Shakes(0);
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        private void Shakes(int count)
        {
            // Sends two LuckyDrawItemNum counters: id 1 holds the count and id 2 is left at its
            // default value.
            GS2U_SendPlayerDailyCountList counts = new GS2U_SendPlayerDailyCountList();
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.LuckyDrawItemNum, m_dailyID = 1, m_dailyValue = count });
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.LuckyDrawItemNum, m_dailyID = 2 });
            m_game.Server.Broadcast(counts);
            // Three frames let the client apply the counters before the caller reads the page.
            m_game.Host.Frames(3);
        }

        private void MealCounts(uint noon)
        {
            // Sets the noon meal counter to the given value and the night one to zero, in one
            // message.
            GS2U_SendPlayerDailyCountList counts = new GS2U_SendPlayerDailyCountList();
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailyType_EveryDay_Get_PowerNoon, m_dailyValue = noon });
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)Daily.TDailyCounter.DailyType_EveryDay_Get_PowerNight, m_dailyValue = 0 });
            m_game.Server.Broadcast(counts);
            m_game.Host.Frames(3);
        }

        private bool Enabled(string path)
        {
            // The collider's enabled state is what the test reads as the button's clickability. A
            // missing path throws on Find's null.
            return m_game.Host.Find(path).GetComponent<UnityEngine.BoxCollider>().enabled;
        }

        [Fact]
        public void PhoneBinding()
        {
            // A mobile-bind entry in the UnCheck state with two reward items; item 10002's count 3
            // is checked once the page opens.
            GS2U_SignIn sign = new GS2U_SignIn();
            SignInInfo bind = new SignInInfo { m_signType = (byte)CheckType.MobileBind, m_signState = (byte)CheckState.UnCheck };
            bind.m_itemList.Add(new SignItem { m_itemID = 10001, m_itemNumber = 2 });
            bind.m_itemList.Add(new SignItem { m_itemID = 10002, m_itemNumber = 3 });
            sign.m_info_list.Add(bind);
            m_game.Server.Broadcast(sign);
            // The SDK's code service (the stand-in's HTTP folder, as assets/server holds it) answers with a verify id.
            System.IO.Directory.CreateDirectory(m_game.Server.Settings.WwwFolder);
            // The true argument overwrites a send file left by an earlier run.
            System.IO.File.Copy(System.IO.Path.Combine(m_game.Root, "assets", "server", "send"), System.IO.Path.Combine(m_game.Server.Settings.WwwFolder, "send"), true);
            OpenPage("MobileBind");
            Shows("Goods/10002/Num \"3\"");
            // A five-digit number is refused with a tip before any code is requested.
            m_game.Host.Type("MobileBind/InputMobileNum", "12345");
            Click("MobileBind/InputMobileNum/Button");
            Shows("Enter a valid mobile number.");
            m_game.Host.Type("MobileBind/InputMobileNum", "13800138000");
            Click("MobileBind/InputMobileNum/Button");
            // The verify button turns on once the code request has been answered; the failure text
            // carries the server log.
            Assert.True(m_game.Host.RunUntil(() => Enabled("MobileBind/InputVerify/Button"), 5), m_game.ServerLog + WelfareTestHelpers.Errors(m_game));
            m_game.Host.Type("MobileBind/InputVerify", "4321");
            // This outer mark lets the phone number be checked in the log after Sends, which takes
            // its own mark inside.
            int mark = m_game.Mark();
            Sends("U2GS_BindPhone", "MobileBind/InputVerify/Button");
            Assert.Contains("m_phoneNum=13800138000", m_game.ServerLog.Substring(mark));
            // The bind result from the server turns on the receive button; claiming the award and
            // the server's reply turn it off again.
            m_game.Server.Command("GS2U_BindPhoneResult");
            Assert.True(m_game.Host.RunUntil(() => Enabled("MobileBind/ReceiveButton"), 5));
            Sends("BindPhoneAwardGet", "MobileBind/ReceiveButton");
            m_game.Server.Command("BindPhoneAwardGet");
            Assert.True(m_game.Host.RunUntil(() => !Enabled("MobileBind/ReceiveButton"), 5));
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void Meal()
        {
            // Today at 12:30, inside the noon window (12:00-14:00), nothing claimed yet.
            System.DateTime now = System.DateTime.UtcNow;
            // 12:30 UTC today in Unix seconds, inside the noon window of 12:00-14:00.
            long noon = new System.DateTimeOffset(now.Year, now.Month, now.Day, 12, 30, 0, System.TimeSpan.Zero).ToUnixTimeSeconds();
            // The server time is sent as a uint, which is large enough for today's Unix seconds.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)noon });
            MealCounts(0);
            OpenPage("FoodsGet");
            See("FoodsGetPanel/noon/des", "Noon meal: stamina");
            See("FoodsGetPanel/noon/count", "\u00d750");
            See("FoodsGetPanel/night/des", "Night meal: stamina");
            See("FoodsGetPanel/noon/submit/label", "Claim");
            int mark = m_game.Mark();
            Sends("U2GS_EveryDayGetPower", "FoodsGetPanel/noon/submit");
            // m_getPowerNoonOrNight=1 is the value the noon button sends.
            Assert.Contains("U2GS_EveryDayGetPower m_getPowerNoonOrNight=1", m_game.ServerLog.Substring(mark));
            // The server counts the claim, then answers it: the open page reads claimed, its button off (a tap misses it), and nothing is sent.
            MealCounts(1);
            m_game.Server.Command("GS2U_EveryDayGetPower_Sync m_isGetSuc=true");
            See("FoodsGetPanel/noon/submit/label", "Claimed");
            mark = m_game.Mark();
            // With the collider off, Host.Click reports that nothing was hit, and it returns
            // false.
            Assert.False(m_game.Host.Click("FoodsGetPanel/noon/submit"));
            m_game.Host.Seconds(0.5f);
            Assert.DoesNotContain("U2GS_EveryDayGetPower", m_game.ServerLog.Substring(mark));
            // Restores a zero noon count and the real server time, so later tests do not see 12:30
            // or a claimed meal.
            MealCounts(0);
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void LevelRewards()
        {
            const string rows = "LevelRewardPanel/List/Grid/";
            // At level 1, row 1 is reached and row 10 is not, so only row 1 shows its Get button.
            SetProp(RolebaseAttribute.Level, 1);
            // The server's list of the levels whose rewards were claimed (none of the two shown).
            PlayerLevelReward claimed = new PlayerLevelReward();
            // Levels 30 and 40 are listed as claimed; the rows for 1 and 10 are not among them.
            claimed.m_receiveRewardLevel.AddRange(new byte[] { 30, 40 });
            m_game.Server.Broadcast(claimed);
            OpenPage("LevelReward");
            See(rows + "1/Name", "Reach level 1");
            See(rows + "10/Name", "Reach level 10");
            Assert.False(m_game.Host.Find(rows + "10/Get").activeInHierarchy);
            See(rows + "1/Get/Label", "Claim"); // the buttons' words
            Sends("PlayerLevelReward", rows + "1/Get");
            // The server's result for level 1 turns row 1 from Get to Geted.
            m_game.Server.Command("GS2U_ReceivePlayerLevelRewardResult m_level=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(rows + "1/Geted").activeInHierarchy, 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Assert.False(m_game.Host.Find(rows + "1/Get").activeInHierarchy);
            See(rows + "1/Geted/Label", "Claimed");
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact, NoGameErrors]
        public void RefindResources()
        {
            // 100 diamonds cover the 30-diamond refind below.
            SetProp(RolebaseAttribute.Diamond, 100);
            // Opening the page sends RefindResList itself, so the mark is taken before OpenPage.
            int asked = m_game.Mark();
            OpenPage("GoddessRefindRes");
            Assert.True(m_game.WaitForClientMessage("RefindResList", asked, 5f));
            RefindResList list = new RefindResList();
            // Row 1 shows the second entry here: id 2 with one missed time.
            list.m_resList.Add(new RefindResInfo { m_id = 1, m_number = 2 });
            list.m_resList.Add(new RefindResInfo { m_id = 2, m_number = 1 });
            m_game.Server.Broadcast(list);
            See("GoddessRefindRespanel/ListRefindRes/0/Name", "Daily Quests");
            See("GoddessRefindRespanel/ListRefindRes/1/Count", "Times missed: 1");
            See("GoddessRefindRespanel/ListRefindRes/1/Cost", "30");
            See("GoddessRefindRespanel/MoneyRefindSwitch/Label", "Refind with diamonds"); // the switch's words
            See("GoddessRefindRespanel/ListRefindRes/1/ButtonDiamond/Label", "Refind");
            // Diamonds (the switch's first side): the game asks first.
            Click("GoddessRefindRespanel/ListRefindRes/1/ButtonDiamond");
            Shows("Spend 30 diamonds to refind it?");
            int mark = m_game.Mark();
            // The message box's button confirms, and only then the request goes out.
            Sends("U2GS_RefindResOne", "MessageBoxPanel/Anchor/Offset/Button");
            // m_type=1 is the diamond side of the switch, sent with the id of the row clicked.
            Assert.Contains("U2GS_RefindResOne m_id=2 m_type=1", m_game.ServerLog.Substring(mark));
            // The refind's reward: two swords (a piece), three potions and two force runes, each cell with its count.
            GS2U_ShowGainGoodsOrCoinsInfo gain = new GS2U_ShowGainGoodsOrCoinsInfo();
            gain.m_listGoods.Add(new GainGoodsInfo { m_itemID = 40101, m_itemNum = 2 });
            gain.m_listGoods.Add(new GainGoodsInfo { m_itemID = 10002, m_itemNum = 3 });
            gain.m_listGoods.Add(new GainGoodsInfo { m_itemID = 100001, m_itemNum = 2 });
            m_game.Server.Broadcast(gain);
            Shows("Item40101/Item(Clone)/Num \"2\"");
            Shows("Item10002/Item(Clone)/Num \"3\"");
            Shows("Item100001/Item(Clone)/Num \"2\"");
            // Tapping the popup's background closes it; diamonds are then reset for later tests.
            Click("ItemShowPanel/Bg");
            SetProp(RolebaseAttribute.Diamond, 0);
            Click("NewWelfarePanel/Anchor/BtnClose");
        }

        [Fact]
        public void ResourceUpdateReward()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673610u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            GS2U_GetRewardUpdateResource info = new GS2U_GetRewardUpdateResource();
            // Update one is not yet claimed, and update two has its flag set, so it is claimed.
            RewardUpdateResource first = new RewardUpdateResource { m_count = 1 };
            first.m_rewardList.Add(new UpdateResourceReward { m_itemid = 10001, m_number = 2 });
            RewardUpdateResource second = new RewardUpdateResource { m_count = 2, m_flag = true };
            second.m_rewardList.Add(new UpdateResourceReward { m_itemid = 10003, m_number = 1 });
            info.m_resultList.Add(first);
            info.m_resultList.Add(second);
            m_game.Server.Broadcast(info);
            OpenPage("ResUpdate");
            const string grid = "WelfarePanel/Anchor/ResUpdate/List/Grid/";
            // The Cur label reads done once both updates are in the list.
            See("WelfarePanel/Anchor/ResUpdate/Cur", "All resource updates done.");
            // Item0 is update one, the unclaimed entry.
            See(grid + "Item0/Name", "Update One reward");
            Shows("Update Two reward");
            See(grid + "Item0/Get/Label", "Claim");
            int mark = m_game.Mark();
            Sends("U2GS_GetUpdateReward", grid + "Item0/Get");
            // The claim request names the update by its m_count.
            Assert.Contains("U2GS_GetUpdateReward m_count=1", m_game.ServerLog.Substring(mark));
            // After update one's flag is set, the list is broadcast again, and Item0 must turn to
            // Geted.
            first.m_flag = true;
            m_game.Server.Broadcast(info);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(grid + "Item0/Geted").activeInHierarchy, 5), m_game.Host.DescribeScreens());
            See(grid + "Item0/Geted/Label", "Claimed");
            Click("NewWelfarePanel/Anchor/BtnClose");
        }
        [Fact]
        public void ResourceUpdateRewardListsTheUnclaimedFirst()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673610u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            // The first update's reward is claimed, the second's is not: the one to claim comes first.
            GS2U_GetRewardUpdateResource info = new GS2U_GetRewardUpdateResource();
            // This is the reverse of the test above: update one is claimed and update two is not,
            // so Item0 must be update two.
            RewardUpdateResource first = new RewardUpdateResource { m_count = 1, m_flag = true };
            first.m_rewardList.Add(new UpdateResourceReward { m_itemid = 10001, m_number = 2 });
            RewardUpdateResource second = new RewardUpdateResource { m_count = 2 };
            second.m_rewardList.Add(new UpdateResourceReward { m_itemid = 10003, m_number = 1 });
            info.m_resultList.Add(first);
            info.m_resultList.Add(second);
            m_game.Server.Broadcast(info);
            OpenPage("ResUpdate");
            const string grid = "WelfarePanel/Anchor/ResUpdate/List/Grid/";
            See(grid + "Item0/Name", "Update Two reward");
            See(grid + "Item0/Get/Label", "Claim");
            // activeSelf checks the Geted mark itself, which must be off on the row still to
            // claim.
            Assert.False(m_game.Host.Find(grid + "Item0/Geted").activeSelf);
            Click("NewWelfarePanel/Anchor/BtnClose");
        }
        [Fact]
        public void SevenDayAims()
        {
            const string rows = "SevenDayTagertPanel/Anchor/Offset/Content/SevendayTarget/Rewards/List/";
            // The aims end in an hour and 5 s (day 2 is open); the player has 4 kills (condition 5).
            GS2U_SevenDayAimState_Sync state = new GS2U_SevenDayAimState_Sync { m_timeBegin = (uint)GameTime.GetCurTime + 3605 - 604800 };
            state.m_alreadyReward.Add(99);
            SevenDayAimUpdate kills = new SevenDayAimUpdate { m_type = 5 };
            kills.m_args.Add(4);
            SevenDayAimUpdate other = new SevenDayAimUpdate { m_type = 6 };
            other.m_args.Add(1);
            // The other condition is listed before the kills, so the kill count is looked up by
            // type, not by position.
            state.m_conditions.Add(other);
            state.m_conditions.Add(kills);
            m_game.Server.Broadcast(state);
            // Sends the player's current level as a prop sync; the value is unchanged, so the wait
            // inside SetProp passes at once.
            SetProp(RolebaseAttribute.Level, PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level));
            Click(Menu + "MenuOne/6");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SevenDayTagertPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            const string left = "SevenDayTagertPanel/Anchor/Offset/Content/SevendayTarget/Residualtime";
            // Once under 3600 s remain, the label reads 00:59. It may take up to 10 of RunUntil's
            // timeout to pass the 5 s over the hour.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(left) == "Ends in 0 days 00:59", 10), m_game.Label(left)); // past the hour
            m_game.Host.Seconds(2);
            // The minutes are cut, not rounded: two seconds later, well above 3540 s left, the
            // label must still read 59.
            See(left, "Ends in 0 days 00:59"); // still 59 min, not 58
            See("SevenDayTagertPanel/Anchor/Offset/ChangeButton/1/Label", "Day 1");
            // Only the day shown is lit, its highlight on: the other day tabs are off.
            System.Action<int> lit = shown =>
            {
                for (int day = 1; day <= 7; day++)
                {
                    UnityEngine.GameObject tab = m_game.Host.Find("SevenDayTagertPanel/Anchor/Offset/ChangeButton/" + day);
                    Assert.True(tab.GetComponent<UIToggle>().value == (day == shown), "day " + day + " lit");
                    Assert.True(tab.transform.Find("HighSprite").GetComponent<UISprite>().alpha == (day == shown ? 1 : 0), "day " + day + " highlight");
                }
            };
            lit(1);
            m_game.Host.Frames(2); // the tabs' first frame
            Click("SevenDayTagertPanel/Anchor/Offset/ChangeButton/2");
            lit(2);
            // Row 5 of day 2 needs 20 kills.
            See(rows + "5/tagert/tagetTitle", "Defeat 20 monsters");
            Click("SevenDayTagertPanel/Anchor/Offset/ChangeButton/1");
            lit(1);
            See(rows + "1/tagert/tagetTitle", "Defeat 3 monsters");
            See(rows + "2/tagert/tagetTitle", "Defeat 9 monsters");
            See("SevenDayTagertPanel/Anchor/Offset/ChangeTabBtn/2/Label", "Hunting");
            // Row 2 needs 9 kills and the player has 4, so it reads Not reached. Row 1 needs 3, so
            // it offers Claim.
            Assert.True(m_game.Host.Find(rows + "2/LeftInfo/NotGet").activeInHierarchy);
            See(rows + "2/LeftInfo/NotGet/Label", "Not reached");
            See(rows + "1/LeftInfo/CanGet/Label", "Claim");
            int mark = m_game.Mark();
            Sends("U2GS_SevenDayAimReward_Request", rows + "1/LeftInfo/CanGet");
            // The request names the aim by its row id, 1.
            Assert.Contains("U2GS_SevenDayAimReward_Request m_id=1", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_SevenDayAimReward_Ack m_id=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(rows + "1/LeftInfo/Geted").activeInHierarchy, 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            See(rows + "1/LeftInfo/Geted/Label", "Claimed");
            // Closes every open screen, not only the seven-day panel.
            m_game.CloseScreens();
        }
        [Fact]
        public void SevenDayAimsAfterAPreviewAndAfterTheEnd()
        {
            const string rows = "SevenDayTagertPanel/Anchor/Offset/Content/SevendayTarget/Rewards/List/";
            const string left = "SevenDayTagertPanel/Anchor/Offset/Content/SevendayTarget/Residualtime";
            // Day 1 of the aims (day 2 is still a preview); the player has 4 kills (condition 5).
            GS2U_SevenDayAimState_Sync state = new GS2U_SevenDayAimState_Sync { m_timeBegin = (uint)GameTime.GetCurTime - 60 };
            state.m_alreadyReward.Add(99);
            SevenDayAimUpdate kills = new SevenDayAimUpdate { m_type = 5 };
            kills.m_args.Add(4);
            state.m_conditions.Add(kills);
            m_game.Server.Broadcast(state);
            SetProp(RolebaseAttribute.Level, PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level));
            Click(Menu + "MenuOne/6");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SevenDayTagertPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            m_game.Host.Frames(2); // the tabs' first frame
            Click("SevenDayTagertPanel/Anchor/Offset/ChangeButton/2");
            // Clicking the day 2 tab opens the rewards preview; a tap on its background closes it.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("AwardsShowPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            Click("AwardsShowPanel/Bg");
            Sends("U2GS_SevenDayAimReward_Request", rows + "1/LeftInfo/CanGet");
            m_game.Server.Command("GS2U_SevenDayAimReward_Ack m_id=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(rows + "1/LeftInfo/Geted").activeInHierarchy, 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            m_game.CloseScreens();
            // The aims end two seconds on, while the menu still offers them.
            state.m_timeBegin = (uint)GameTime.GetCurTime + 2 - 604800;
            m_game.Server.Broadcast(state);
            SetProp(RolebaseAttribute.Level, PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level));
            // The menu entry is awaited for up to 3 of RunUntil's timeout, and the 2.5 s that
            // follow run past the end.
            m_game.Host.RunUntil(() => m_game.Host.Find(Menu + "MenuOne/6").activeInHierarchy, 3);
            m_game.Host.Seconds(2.5f);
            Click(Menu + "MenuOne/6");
            See(left, "The seven-day aims are over.");
            // After the end the page builds no aim rows at all.
            Assert.Null(m_game.Host.Find(rows + "1"));
            m_game.CloseScreens();
        }
        [Fact]
        public void ThirtyDayLogin()
        {
            const string rows = "ThirtyDaysLandingPanel/PanelOffset/Anchor/Offset/ChangeButton/";
            // Nothing claimed yet (the server's 99): the button shows after the menu's refresh.
            m_game.Server.Command("GS2U_ThirtyDayLoginGiftState_Sync m_alreadyReward=99 m_timeBegin=0");
            // Sends the current level again, and the menu refreshes after the wait of 1.6 s.
            SetProp(RolebaseAttribute.Level, PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level));
            m_game.Host.Seconds(1.6f);
            // MenuTwo can be folded; the Show button unfolds it before its seventh entry is
            // clicked.
            if (!m_game.Host.Find(Menu + "MenuTwo").activeInHierarchy) Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            Click(Menu + "MenuTwo/7");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ThirtyDaysLandingPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            // NGUI color markup: the number is wrapped in its own color and [-] closes it.
            See(rows + "100/Label_1", "[805A40]Reach level [FF6A00]1[-]");
            See(rows + "101/Label_1", "[805A40]Log in on [FF6A00]2[-] days");
            // Row 101 needs two login days; none are counted yet, so it reads Not reached.
            Assert.True(m_game.Host.Find(rows + "101/RewardButton/noGet").activeInHierarchy);
            See(rows + "101/RewardButton/noGet/Label", "Not reached");
            See(rows + "100/RewardButton/Get/Label", "Claim");
            // The clone template stays hidden while the rows are shown.
            Assert.False(m_game.Host.Find("ThirtyDaysLandingPanel/PanelOffset/Anchor/Offset/clone").activeInHierarchy);
            See("ThirtyDaysLandingPanel/PublicUI/TopLeft/PageName", "Gifts");
            int mark = m_game.Mark();
            Sends("U2GS_ThirtyDayLoginGift_Request", rows + "100/RewardButton/Get");
            Assert.Contains("U2GS_ThirtyDayLoginGift_Request m_id=100", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_ThirtyDayLoginGift_Ack m_id=100");
            // Once claimed, the number loses its own color markup.
            See(rows + "100/Label_1", "[805A40]Reach level 1");
            Assert.True(m_game.Host.Find(rows + "100/RewardButton/Geted").activeInHierarchy);
            See(rows + "100/RewardButton/Geted/Label", "Claimed");
            // The reward show can come up as either popup; the next line reads the special show's
            // button.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("SpicalShowPanel") || m_game.IsOpen("ItemShowPanel"), 5), m_game.Host.DescribeScreens() + WelfareTestHelpers.Errors(m_game));
            See("SpicalShowPanel/Anchor/BtnNext/Label", "OK"); // the reward show's button
            // Two login days (server value 25021): reopened, the day gift is claimed.
            m_game.Server.Broadcast(new Any_UpdateVariant { m_updateVariantList = { new VariantInfo { m_index = 25021, m_value = 2 } } });
            m_game.CloseScreens();
            m_game.Host.Seconds(1.6f);
            if (!m_game.Host.Find(Menu + "MenuTwo").activeInHierarchy) Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            Click(Menu + "MenuTwo/7");
            mark = m_game.Mark();
            // With two login days counted, row 101 can now be claimed.
            Sends("U2GS_ThirtyDayLoginGift_Request", rows + "101/RewardButton/Get");
            Assert.Contains("U2GS_ThirtyDayLoginGift_Request m_id=101", m_game.ServerLog.Substring(mark));
            m_game.Host.Frames(3); // the model's placing (two fixed frames) before the close
            // Sets the login days back to zero and resends the state with nothing claimed, so a
            // later run starts from the same point.
            m_game.Server.Broadcast(new Any_UpdateVariant { m_updateVariantList = { new VariantInfo { m_index = 25021, m_value = 0 } } });
            m_game.Server.Command("GS2U_ThirtyDayLoginGiftState_Sync m_alreadyReward=99 m_timeBegin=0");
            m_game.CloseScreens();
            m_game.Host.Seconds(1.6f);
            // The test ends with a click on the menu's Show button.
            Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
        }
    }
}
