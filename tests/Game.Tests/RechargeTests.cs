/*
 * Drives the client's recharge, VIP and welfare screens through the shared GameFixture. Each test
 * sets server state by broadcasting messages such as bit variants, variants, prop syncs and
 * business lists, clicks UI paths, polls with Host.RunUntil, and then asserts labels, row counts
 * and the client messages recorded in the server log. Helpers open the recharge activities panel
 * or a welfare tab by expanding the top-right menu until the entry is active, and they build
 * first-week, month-card and operator-activity state. Payment attempts are judged by a
 * U2GS_RecClientEvent followed by "billing not available" in the log, with no U2GS_RequestRecharge
 * sent.
 */
using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Recharge and VIP jobs. The billing stand-in lists the offers of
    /// assets/paylist.json and refuses every payment.</summary>
    [Collection("game")]
    public class RechargeTests
    {
        /// <summary>
        /// Shared fixture holding the host, the server, the server log and label lookups; its state
        /// carries over between tests in the collection.
        /// </summary>
        private readonly GameFixture m_game;

        public RechargeTests(GameFixture game)
        {
            m_game = game;
            // xUnit builds a new instance for each fact, so this runs before every test: it enters
            // the world, then closes all screens so each test starts from the main panel.
            m_game.EnterWorld();
            HomeTestHelpers.CloseAll(game);
        }

        /// <summary>
        /// Builds a RechargeMoney business entry with one claim and a 10-coin reward, valid from
        /// now for 86400 seconds. The platform item id is what later shows in the server log when
        /// its buy button is tapped; for example, "pay/diamond300" is matched by "diamond300".
        /// </summary>
        private static Business Offer(byte id, string name, string platformId)
        {
            return new Business { m_activityType = (byte)OperationActivity.OperationActivityType.RechargeMoney, m_id = id, m_name = name, m_des = name, m_platformItemID = platformId, m_pic = "Pay_0", m_claimNum = 1, m_rewardCoinNum = 10, m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400 };
        }

        [Fact, NoGameErrors]
        public void TopUpShowsTheOffersAndPayingIsRefused()
        {
            // Two server bit flags are set to true before the shop is opened; the test relies on
            // this state being in place first.
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673665u, m_bitValue = true });
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673656u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            HomeTestHelpers.Menu(m_game, "Shop");
            // RunUntil polls for up to 3 seconds; Errors supplies the failure message when the
            // shop never opens.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Top up", m_game.Label("NewShopPanel/PanelOffset/ShopPanel/RechargeBtn/Label"));
            // The same offer list is broadcast twice below, once after each opening of the
            // recharge screen, since each opening requests the offers again.
            GS2U_BusinessInfo offers = new GS2U_BusinessInfo();
            offers.m_lists.Add(Offer(1, "A pouch of diamonds", "pay/diamond60"));
            offers.m_lists.Add(Offer(2, "A chest of diamonds", "pay/diamond300"));
            // The diamond "+" at the top opens the same screen; closing it returns to the shop.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo", () => HomeTestHelpers.Click(m_game, "NewShopPanel/PublicUI/TopRight/Diamond/Add"));
            // The offers and the player's RechargeMoney info are sent only after the request is
            // seen, as the server would send them, and the grid then fills to two rows.
            m_game.Server.Broadcast(offers);
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeMoney });
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, "RechargePanel/PanelOffset/List/Grid").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "RechargePanel/PublicUI/TopLeft/Close");
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("RechargePanel") && m_game.IsOpen("NewShopPanel"), 3), HomeTestHelpers.Errors(m_game));
            // The shop's own Top up button is the second way in and sends the same request, so the
            // offers must be sent again.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo", () => HomeTestHelpers.Click(m_game, "NewShopPanel/PanelOffset/ShopPanel/RechargeBtn"));
            m_game.Server.Broadcast(offers);
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeMoney });
            List<GameObject> rows = null;
            // rows is assigned inside the predicate so the assertions after the wait use the last
            // list polled. Waiting for the second title as well means the rows are filled and not
            // only created.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "RechargePanel/PanelOffset/List/Grid")).Count == 2
                && rows[1].transform.Find("Title").GetComponent<UILabel>().text == "A chest of diamonds", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("A pouch of diamonds", rows[0].transform.Find("Title").GetComponent<UILabel>().text);
            Assert.Equal("Recharge", m_game.Label("RechargePanel/PublicUI/TopLeft/PageName")); // the screen's title
            // Offer sets no diamond count; the test expects 300 for the entry whose platform id is
            // pay/diamond300.
            Assert.Equal("300", rows[1].transform.Find("Diammond").GetComponent<UILabel>().text);
            Assert.Equal("Diamonds", rows[1].transform.Find("DiammondName").GetComponent<UILabel>().text); // the offer's numbers say what they are
            // The bonus is read from two labels joined by a space; 10 matches the m_rewardCoinNum
            // that Offer sets.
            Assert.Equal("Bonus 10", rows[1].transform.Find("Give/Name").GetComponent<UILabel>().text + " " + rows[1].transform.Find("Give/Give").GetComponent<UILabel>().text);
            // Mark records the current end of the server log, so Substring(mark) reads only what
            // the buy click causes.
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, rows[1].transform.Find("BuyBtn").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), HomeTestHelpers.Errors(m_game));
            // One second of host time lets the server write its refusal before the log is
            // searched.
            m_game.Host.Seconds(1);
            Assert.Contains("diamond300", m_game.ServerLog.Substring(mark));
            Assert.Contains("billing not available", m_game.ServerLog.Substring(mark));
            // The trailing space makes the check match this message name exactly, not a longer
            // name that begins with it.
            Assert.DoesNotContain("U2GS_RequestRecharge ", m_game.ServerLog.Substring(mark));
        }
        [Fact, NoGameErrors]
        public void TopUpOffersShowTheirEffects()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673665u, m_bitValue = true });
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673656u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            HomeTestHelpers.Menu(m_game, "Shop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 3), HomeTestHelpers.Errors(m_game));
            GS2U_BusinessInfo offers = new GS2U_BusinessInfo();
            offers.m_lists.Add(Offer(1, "A pouch of diamonds", "pay/diamond60"));
            offers.m_lists.Add(Offer(2, "A chest of diamonds", "pay/diamond300"));
            // The diamond "+" route is used here, so the recharge screen opens above the shop.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestBusinessInfo", () => HomeTestHelpers.Click(m_game, "NewShopPanel/PublicUI/TopRight/Diamond/Add"));
            m_game.Server.Broadcast(offers);
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeMoney });
            // Each offer shows its own glow effect under its vfx node.
            List<GameObject> rows = null;
            // Each row's vfx node must hold exactly one child. DescribeScreens is added to the
            // failure text to show what was open.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "RechargePanel/PanelOffset/List/Grid")).Count == 2
                && rows[0].transform.Find("vfx").childCount == 1 && rows[1].transform.Find("vfx").childCount == 1, 3), m_game.Host.DescribeScreens() + HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "RechargePanel/PublicUI/TopLeft/Close");
        }
        /// <summary>
        /// Path prefix of the top-right menu's second row; its child named "15" is the entry that
        /// OpenRechargeActivities clicks.
        /// </summary>
        private const string Two = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/MenuTwo/";
        private const string Pages = "RechargeActivityPanel/Anchor/Pages/";

        /// <summary>Opens the recharge activities from the top-right menu's second row (Recharge Return).</summary>
        private void OpenRechargeActivities()
        {
            // Up to four tries. Each try first waits 2 seconds for the entry to be active, and
            // clicks Show only when it is not, so an already expanded menu is not toggled shut. If
            // the entry never shows, the Sends below fails.
            for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(Two + "15") != null && m_game.Host.Find(Two + "15").activeInHierarchy, 2); i++)
                m_game.Host.Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            // Opening the panel sends U2GS_QueryAngelInvestment, which Sends asserts for the
            // click.
            HomeTestHelpers.Sends(m_game, "U2GS_QueryAngelInvestment", () => HomeTestHelpers.Click(m_game, Two + "15"));
        }

        [Fact]
        public void ClaimACumulativeRechargeReward()
        {
            // 300 recharged with prize level 0: the first tier asks for 100, so it can be claimed
            // and nothing has been claimed yet.
            Any_UpdateVariant recharged = new Any_UpdateVariant();
            recharged.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSetting_PlayerVarReadOnly.Player_AccCharge, m_value = 300 });
            recharged.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSetting_PlayerVarReadOnly.Player_AccChargePrizeLevel, m_value = 0 });
            m_game.Server.Broadcast(recharged);
            OpenRechargeActivities();
            const string Rows = Pages + "CumulativeCharge/Rewards/List/Grid/";
            // Two rows are checked. The one named Item0(Clone) reads "Not reached", while Item0
            // must be active; the Claim label on Item0 is asserted below.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "Item0(Clone)/Get/Text") == "Not reached"
                && m_game.Host.Find(Rows + "Item0/Get").activeInHierarchy, 3), HomeTestHelpers.Errors(m_game)); // the list shows once all its tiers are made
            Assert.Equal("Cumulative recharge", m_game.Label("RechargeActivityPanel/Anchor/Activities/List/Grid/0/Val"));
            Assert.Equal("Recharge [ffff00]100[-] diamonds in total", m_game.Label(Rows + "Item0/Text"));
            Assert.Equal("Claim", m_game.Label(Rows + "Item0/Get/Text"));
            // The total comes from Player_AccCharge (300), wrapped in green color markup.
            Assert.Equal("[00ff00]300[-]", m_game.Label(Pages + "CumulativeCharge/panel/Total"));
            Assert.Equal("Recharged in total", m_game.Label(Pages + "CumulativeCharge/panel/TotalName")); // the sum says what it counts
            Assert.Equal("Top up", m_game.Label(Pages + "CumulativeCharge/Recharge/Label"));
            // The tier's knight cell opens its knight reward: the title, the perks' words and two items.
            HomeTestHelpers.Click(m_game, Rows + "Item0/List/Grid/knight");
            // The knight panel is ready once its name reads "Knight"; both the perk grid and the
            // reward grid then hold two rows.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("KnightRewardPanel/Anchor/Name") == "Knight", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("1.Monster gold +5%", m_game.Label("KnightRewardPanel/Anchor/Power/List/Grid/Item/Desc"));
            Assert.Equal(2, HomeTestHelpers.Rows(m_game, "KnightRewardPanel/Anchor/Power/List/Grid").Count);
            Assert.Equal(2, HomeTestHelpers.Rows(m_game, "KnightRewardPanel/Anchor/Reward/List/Grid").Count);
            HomeTestHelpers.Click(m_game, "KnightRewardPanel/Anchor/Close");
            // The last tier lists its own two items and knight, whose reward is its own.
            GameObject last = HomeTestHelpers.Rows(m_game, Pages + "CumulativeCharge/Rewards/List/Grid").Find(t => Text(t, "Text") == "Recharge [ffff00]2000[-] diamonds in total");
            List<string> cells = new List<string>();
            Transform grid = last.transform.Find("List/Grid");
            // Only children that are active themselves are counted, so hidden cells in the grid do
            // not appear in the joined names.
            for (int i = 0; i < grid.childCount; i++)
                if (grid.GetChild(i).gameObject.activeSelf) cells.Add(grid.GetChild(i).name);
            Assert.Equal("10003 10006 knight", string.Join(" ", cells));
            HomeTestHelpers.ClickObject(m_game, last.transform.Find("List/Grid/knight").gameObject);
            // The last tier's knight cell opens a different reward, named "Count".
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("KnightRewardPanel/Anchor/Name") == "Count", 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "KnightRewardPanel/Anchor/Close");
            int mark = m_game.Mark();
            // Claiming sends U2GS_GetVipReward. The log also shows U2GS_RechargeGettingEvent with
            // grade 1 and type 0, while the seven-day page below claims with type 1.
            HomeTestHelpers.Click(m_game, Rows + "Item0/Get");
            Assert.True(m_game.WaitForClientMessage("U2GS_GetVipReward", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_RechargeGettingEvent m_grade=1 m_type=0", m_game.ServerLog.Substring(mark));
            // Server answer to the claim: prize level 1 marks the first tier claimed, and the
            // total stays 300.
            Any_UpdateVariant claimed = new Any_UpdateVariant();
            claimed.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSetting_PlayerVarReadOnly.Player_AccChargePrizeLevel, m_value = 1 });
            claimed.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSetting_PlayerVarReadOnly.Player_AccCharge, m_value = 300 });
            m_game.Server.Broadcast(claimed);
            // The claimed tier swaps its Get button for the Geted label.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Rows + "Item0/Geted").activeSelf && !m_game.Host.Find(Rows + "Item0/Get").activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Claimed", m_game.Label(Rows + "Item0/Geted"));
        }

        private const string Tabs = "RechargeActivityPanel/Anchor/Activities/List/Grid";

        /// <summary>The recharge screen's tab with these words, or null.</summary>
        private GameObject Tab(string name)
        {
            // Looks through the tab rows by their Val label. It returns null when no tab has those
            // words, which tests use to check that a tab is gone.
            return HomeTestHelpers.Rows(m_game, Tabs).Find(t => t.transform.Find("Val").GetComponent<UILabel>().text == name);
        }

        private void ClickTab(string name)
        {
            // Waits up to 3 seconds for the tab, then looks it up again and clicks its Bg child,
            // the part that takes the click.
            Assert.True(m_game.Host.RunUntil(() => Tab(name) != null, 3), name + "; " + HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.ClickObject(m_game, Tab(name).transform.Find("Bg").gameObject);
        }

        private static string Text(GameObject row, string path)
        {
            Transform t = row.transform.Find(path);
            // Returns null when either the node or its UILabel is missing, so a missing part fails
            // an equality assert instead of throwing.
            return t == null || t.GetComponent<UILabel>() == null ? null : t.GetComponent<UILabel>().text;
        }

        /// <summary>The server's recharge in the role's first week (25008) and the seven-day tier claimed (25009's high half).</summary>
        private void FirstWeekState(int total, int claimed)
        {
            Any_UpdateVariant state = new Any_UpdateVariant();
            state.m_updateVariantList.Add(new VariantInfo { m_index = 25008, m_value = total });
            // claimed << 16 puts the claimed tier in the high 16 bits and leaves the low half
            // zero; for example, claimed 1 is sent as 65536.
            state.m_updateVariantList.Add(new VariantInfo { m_index = 25009, m_value = claimed << 16 });
            m_game.Server.Broadcast(state);
        }

        /// <summary>A new role (made less than a day ago, as the server says) sees the first-week pages.</summary>
        [Fact]
        public void FirstWeekRechargePagesShowAndClaim()
        {
            // 60 recharged in the first week and no seven-day tier claimed yet.
            FirstWeekState(60, 0);
            OpenRechargeActivities();
            ClickTab("Recharge suggestions");
            const string Suggest = Pages + "Suggest/";
            // Reward2 is ready once its grid holds two rows; the other Suggest labels are read
            // only after that.
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, Suggest + "Reward2/List/Grid").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Recharge [ffff00]300[-] diamonds for the first time to get:", m_game.Label(Suggest + "Reward1/Text"));
            Assert.Equal("Recharge [ffff00]1700[-] more diamonds within seven days to get:", m_game.Label(Suggest + "Reward2/Text"));
            List<GameObject> firsts = HomeTestHelpers.Rows(m_game, Suggest + "Reward1/List/Grid");
            Assert.Equal(3, firsts.Count);
            Assert.Equal("Diamond Pouch", Text(firsts[0], "Desc"));
            Assert.Equal("Small Health Potion", Text(firsts[1], "Desc"));
            // The third first-recharge reward is identified by the name of its icon's first child,
            // an item id.
            Assert.Equal("10003", firsts[2].transform.Find("Icon").GetChild(0).name);
            Assert.Equal("10006", HomeTestHelpers.Rows(m_game, Suggest + "Reward2/List/Grid")[1].name);
            // The Time label may still be null while the page builds, so ?? "" keeps StartsWith
            // from throwing. The label itself is the failure message.
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label(Suggest + "Time") ?? "").StartsWith("[ff0000]6[-] days"), 3), m_game.Label(Suggest + "Time"));

            ClickTab("Seven-day recharge");
            const string Seven = Pages + "FirstCharge/";
            List<GameObject> tiers = null;
            // Three seven-day tiers; the wait also needs the third row's Get to be active, so its
            // state has been applied.
            Assert.True(m_game.Host.RunUntil(() => (tiers = HomeTestHelpers.Rows(m_game, Seven + "Rewards/List/Grid")).Count == 3
                && tiers[2].transform.Find("Get").gameObject.activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Recharge 1700 more diamonds within seven days for an extra reward.", m_game.Label(Seven + "Desc"));
            Assert.Equal("[00ff00]60[-]", m_game.Label(Seven + "Recharged"));
            Assert.Equal("Recharged within seven days", m_game.Label(Seven + "RechargedName"));
            // 60 recharged covers the first tier's 6 diamonds, which reads Claim, but not the
            // third tier, which reads "Not enough recharged".
            Assert.Equal("Recharge [ffff00]6[-] diamonds", Text(tiers[0], "Text"));
            Assert.Equal("Claim", Text(tiers[0], "Get/Text"));
            Assert.Equal("Not enough recharged", Text(tiers[2], "Get/Text"));
            Assert.Equal(2, HomeTestHelpers.Rows(m_game, Seven + "Rewards/List/Grid/Item0/List/Grid").Count);
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, tiers[0].transform.Find("Get").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_RechargeGettingEvent", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("U2GS_RechargeGettingEvent m_grade=1 m_type=1", m_game.ServerLog.Substring(mark));
            // Server answer to the claim: the first seven-day tier is now claimed.
            FirstWeekState(60, 1);
            // The rows fetched before the claim are reused, so the page must update those same
            // objects in place.
            Assert.True(m_game.Host.RunUntil(() => tiers[0].transform.Find("Geted").gameObject.activeSelf && !tiers[0].transform.Find("Get").gameObject.activeSelf, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Claim", Text(tiers[1], "Get/Text"));

            ClickTab("First recharge gift"); // its tier (the first) is claimed: the gift reads Claimed
            const string Gift = Pages + "RechargeFirstPanel/";
            Assert.True(m_game.Host.RunUntil(() => HomeTestHelpers.Rows(m_game, Gift + "Reward/List/Grid").Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("10001", HomeTestHelpers.Rows(m_game, Gift + "Reward/List/Grid")[1].name);
            Assert.Equal("Recharge any amount to get the first-recharge gift.", m_game.Label(Gift + "txtDescription"));
            // The gift shows Geted under Buy, and the GetAll button is hidden.
            Assert.True(m_game.Host.Find(Gift + "Buy/Geted").activeSelf && !m_game.Host.Find(Gift + "GetAll").activeSelf);

            ClickTab("Daily recharge");
            List<GameObject> days = null;
            // The daily page shows one row for the current day, and none of its 60 is recharged
            // yet.
            Assert.True(m_game.Host.RunUntil(() => (days = HomeTestHelpers.Rows(m_game, Pages + "RechargeDay/Rewards/List/Grid")).Count == 1, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("0/60", Text(days[0], "LeftInfo/Text"));
            Assert.Equal("Recharge 60 diamonds in total", Text(days[0], "Prompt"));
            Assert.Equal("Not reached", Text(days[0], "LeftInfo/NotGet/Label"));
            Assert.Equal(2, days[0].transform.Find("List").childCount);
            // The server's day turns at 4:00 (to a weekday other than today's): the page shows that day's tier.
            ulong now = GameTime.GetCurTime, turn = now - now % 86400 + 4 * 3600 + 5;
            while (turn <= now || GameTime.beginAt.AddSeconds(turn).DayOfWeek == GameTime.GetCurDateTime.AddHours(-4).DayOfWeek
                || GameTime.beginAt.AddSeconds(turn).DayOfWeek == System.DayOfWeek.Wednesday) turn += 86400;
            System.DayOfWeek day = GameTime.beginAt.AddSeconds(turn).DayOfWeek;
            // Moving the server clock to just after the 4:00 turn makes the page switch to that
            // day's tier.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)turn });
            Assert.True(m_game.Host.RunUntil(() => (days = HomeTestHelpers.Rows(m_game, Pages + "RechargeDay/Rewards/List/Grid")).Count == 1
                && days[0].name == (day == System.DayOfWeek.Sunday ? 7 : (int)day).ToString(), 8), day + " " + days[0].name + HomeTestHelpers.Errors(m_game));
            Assert.Equal("0/60", Text(days[0], "LeftInfo/Text"));
            // The server clock goes back to the real UTC time, and the wait below holds until
            // GameTime is within one second of it, so later tests see the current time.
            m_game.Server.Broadcast(new GS2U_SyncServerTime { m_time = (uint)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
            Assert.True(m_game.Host.RunUntil(() => GameTime.GetCurTime <= (ulong)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1, 3));

            // Past the role's first week the three first-week tabs are gone.
            HomeTestHelpers.CloseAll(m_game);
            // A creation time 8 days back puts the role past its first week.
            PropSyncItem created = new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_RoleCreateTime, m_value = (long)GameTime.GetCurTime - 8 * 86400 };
            GS2U_PropSync old = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            old.m_props.Add(created);
            m_game.Server.Broadcast(old);
            OpenRechargeActivities();
            Assert.True(m_game.Host.RunUntil(() => Tab("Daily recharge") != null, 3), HomeTestHelpers.Errors(m_game));
            Assert.Null(Tab("Recharge suggestions"));
            Assert.Null(Tab("Seven-day recharge"));
            Assert.Null(Tab("First recharge gift"));
            // The same sync message is sent again with a creation time of now, so later tests in
            // the collection see a new role.
            created.m_value = (long)GameTime.GetCurTime;
            m_game.Server.Broadcast(old);
            HomeTestHelpers.CloseAll(m_game);
        }

        /// <summary>The server's operator activity of this type, running until `end`.</summary>
        private static GS2U_RequestChargeOrUseListAck Operator(int type, string name, ulong end)
        {
            // The activity began 60 seconds ago and ends at end. Its name is used as both name and
            // description, and the tab shows it.
            return new GS2U_RequestChargeOrUseListAck { m_type = type, m_activityName = name, m_activityDesc = name, m_beginTime = (uint)GameTime.GetCurTime - 60, m_endTime = (uint)end };
        }

        /// <summary>The operator activities the screen asks for get tabs of their own beside the pages
        /// of the same numbers.</summary>
        [Fact]
        public void OperatorActivitiesGetTabs()
        {
            OpenRechargeActivities();
            // Both activities end 3 seconds from now; the wait further down gives 8 seconds for
            // their tabs to disappear.
            m_game.Server.Broadcast(Operator(1, "Spring recharge", GameTime.GetCurTime + 3));
            m_game.Server.Broadcast(Operator(4, "Daily spending", GameTime.GetCurTime + 3));
            Assert.True(m_game.Host.RunUntil(() => Tab("Spring recharge") != null && Tab("Daily spending") != null, 2), HomeTestHelpers.Errors(m_game));
            // The tabs for fixed pages stay alongside the operator tabs.
            Assert.NotNull(Tab("Cumulative recharge"));
            Assert.NotNull(Tab("Recharge suggestions"));
            // Both end: their tabs go.
            Assert.True(m_game.Host.RunUntil(() => Tab("Spring recharge") == null && Tab("Daily spending") == null, 8), HomeTestHelpers.Errors(m_game));
        }

        /// <summary>The operator activity on show ends: its page goes and the cumulative page shows.</summary>
        [Fact]
        public void AnOperatorActivityOnShowEnds()
        {
            OpenRechargeActivities();
            m_game.Server.Broadcast(Operator(4, "Daily spending", GameTime.GetCurTime + 3));
            ClickTab("Daily spending");
            // GetComponentInChildren finds only active components, so the check below turns null
            // once the operator page is removed or hidden.
            Transform pages = m_game.Host.Find("RechargeActivityPanel/Anchor/Pages").transform;
            RechargeOpteratorActivity page = null;
            Assert.True(m_game.Host.RunUntil(() => (page = pages.GetComponentInChildren<RechargeOpteratorActivity>()) != null, 3), HomeTestHelpers.Errors(m_game));
            // The page shown carries type 4, the type sent with Operator.
            Assert.Equal(4, page.type);
            // While the operator page shows, the cumulative page is hidden; it returns once the
            // activity ends.
            Assert.False(m_game.Host.Find(Pages + "CumulativeCharge").activeSelf);
            Assert.True(m_game.Host.RunUntil(() => pages.GetComponentInChildren<RechargeOpteratorActivity>() == null
                && m_game.Host.Find(Pages + "CumulativeCharge").activeSelf, 8), HomeTestHelpers.Errors(m_game));
            Assert.Null(Tab("Daily spending"));
        }

        [Fact]
        public void BuyAnAngelInvestment()
        {
            OpenRechargeActivities();
            GS2U_AngelInvestmentList list = new GS2U_AngelInvestmentList();
            // Two investments are sent, neither claimable: id 2 with 4 returns left and id 3 with
            // 1 left.
            list.m_lists.Add(new AngelInvestmentData { m_id = 2, m_isCanGet = false, m_leftNumber = 4 });
            list.m_lists.Add(new AngelInvestmentData { m_id = 3, m_isCanGet = false, m_leftNumber = 1 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RechargeActivityPanel/Anchor/Activities/List/Grid/1/Val") == "Angel investment", 3), HomeTestHelpers.Errors(m_game));
            // Clicking the tab queries again, so the list is broadcast a second time for the page
            // to fill.
            HomeTestHelpers.Sends(m_game, "U2GS_QueryAngelInvestment", () => HomeTestHelpers.Click(m_game, "RechargeActivityPanel/Anchor/Activities/List/Grid/1/Bg"));
            m_game.Server.Broadcast(list);
            const string Rows = Pages + "AngelInvestment/Grid/";
            // "4 returns left" is the m_leftNumber sent for id 2, shown on the row named
            // Item0(Clone).
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "Item0(Clone)/LblGeted") == "4 returns left", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Small Health Potion", m_game.Label(Rows + "Item0/LblName"));
            Assert.Equal("100", m_game.Label(Rows + "Item0/LblCost"));
            Assert.Equal("Buy", m_game.Label(Rows + "Item0/BtnBuy/Lbl"));
            HomeTestHelpers.Click(m_game, Rows + "Item0/BtnBuy");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Buy 5 x Small Health Potion?", 3), HomeTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            Assert.True(m_game.WaitForClientMessage("U2GS_AngelInvestment", mark), HomeTestHelpers.Errors(m_game));
            // Buying the single Item0 row sends m_id=1, while buy-all below sends m_id=0.
            Assert.Contains("m_id=1", m_game.ServerLog.Substring(mark));
            HomeTestHelpers.Click(m_game, Pages + "AngelInvestment/BtnBuyAll"); // buying every investment asks in the shop's words
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Confirm the purchase?", 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Sends(m_game, "U2GS_AngelInvestment m_id=0", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
        }
        /// <summary>Opens Welfare from the top-right menu's first row, then one of its tabs.</summary>
        private void OpenWelfareTab(string tab)
        {
            // Path of Welfare, the entry named "2" on the menu's first row. The same
            // expand-and-retry loop as OpenRechargeActivities makes it active.
            const string Welfare = "MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ActivityClip/MenuOne/2";
            for (int i = 0; i < 4 && !m_game.Host.RunUntil(() => m_game.Host.Find(Welfare) != null && m_game.Host.Find(Welfare).activeInHierarchy, 2); i++)
                m_game.Host.Click("MainPanel/TopRight/ActivityOffset/TopRightFUNCUI/ShowBtn/Show");
            HomeTestHelpers.Click(m_game, Welfare);
            // The panel builds its tabs after opening, so the tab is waited for before it is
            // clicked.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("NewWelfarePanel/Anchor/Tabs/" + tab) != null, 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "NewWelfarePanel/Anchor/Tabs/" + tab);
        }

        /// <summary>The server's month card state: begin and end times, level and claimed days.</summary>
        private void MonthCardState(int begin, int end, int level)
        {
            Any_UpdateVariant card = new Any_UpdateVariant();
            card.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardBeginTime, m_value = begin });
            card.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardEndTime, m_value = end });
            // The level goes in the high 16 bits of the combined level and prize-day variant,
            // which leaves the claimed days (low half) at zero.
            card.m_updateVariantList.Add(new VariantInfo { m_index = (int)GameSettingData.GameSettingType.PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay, m_value = level << 16 });
            m_game.Server.Broadcast(card);
        }

        [Fact]
        public void BuyAMonthCardAndClaimItsDailyReward()
        {
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            // 500 diamonds and no bound diamonds, enough for the 300-diamond card.
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = 500 });
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindDiamond, m_value = 0 });
            m_game.Server.Broadcast(money);
            // Zeros mean no card, so progress reads 0/30 and the daily Get button is hidden.
            MonthCardState(0, 0, 0);
            OpenWelfareTab("MonthCard");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RechargeMonthCard/Level/Progress/Val") == "0/30", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("A month card gives rewards every day for 30 days.", m_game.Label("RechargeMonthCard/Scroll/Desc"));
            Assert.Equal("300 diamonds", m_game.Label("RechargeMonthCard/Info/FirstDay/Desc"));
            Assert.Equal("3200 diamonds in all", m_game.Label("RechargeMonthCard/Info/Total/Desc"));
            Assert.False(m_game.Host.Find("RechargeMonthCard/Rewards/Get").activeSelf);
            Assert.Equal("Buy", m_game.Label("RechargeMonthCard/Buy/Text")); // the button's words
            HomeTestHelpers.Click(m_game, "RechargeMonthCard/Buy");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Buy a month card for 300 diamonds?", 3), HomeTestHelpers.Errors(m_game));
            // Confirming sends U2GS_Buy4System with cost id 1 and number 1.
            HomeTestHelpers.Sends(m_game, "U2GS_Buy4System m_costID=1 m_number=1", () => HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            // The card began 100 seconds more than a day ago and lasts 30 days, leaving 2592000 -
            // 86500 = 2505500 seconds, or 28.999 days, which the label shows as "28 days left".
            int begin = (int)GameTime.GetCurTime - 86500;
            MonthCardState(begin, begin + 30 * 86400, 1);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RechargeMonthCard/Time") == "28 days left", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("1 level", m_game.Label("RechargeMonthCard/Level/LVFrom"));
            Assert.Equal("Claim", m_game.Label("RechargeMonthCard/Rewards/Get/Text"));
            // Claiming the daily reward sends U2GS_MonthCardGettingEvent with type 3.
            HomeTestHelpers.Sends(m_game, "U2GS_MonthCardGettingEvent m_type=3", () => HomeTestHelpers.Click(m_game, "RechargeMonthCard/Rewards/Get"));
        }

        [Fact]
        public void VipCardsShowAndBuyingIsRefused()
        {
            // Two server bit flags are set to true, and a sign-in message follows, before Welfare
            // is opened; the VIP card tab relies on this state.
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673669u, m_bitValue = true });
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673617u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            m_game.Server.Broadcast(new GS2U_SignIn());
            GS2U_BusinessInfo cards = new GS2U_BusinessInfo();
            // Two VIP card offers: 50001 pays through pay/vip30 and 50002 through pay/vip68.
            for (uint id = 50001; id <= 50002; id++)
                cards.m_lists.Add(new Business { m_activityType = (byte)OperationActivity.OperationActivityType.VipCard, m_id = id, m_name = "VIP card", m_des = "VIP card", m_platformItemID = id == 50002 ? "pay/vip68" : "pay/vip30", m_claimNum = 1, m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400 });
            m_game.Server.Broadcast(cards);
            OpenWelfareTab("VIPCard");
            // The Vip2 node shows the 50002 card, priced 68; the wait holds until its worth label
            // is filled.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("VipCard/Vip2/Tips") == "Worth 680 diamonds", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("[A6A6A6]Silver card[-][A6A6A6] (30 days)[-]", m_game.Label("VipCard/Vip2/Name"));
            Assert.Equal("Worth 300 diamonds", m_game.Label("VipCard/Vip1/Tips"));
            Assert.Equal("Extra copy sweeps: 2", m_game.Label("VipCard/Vip2/Info/lab0"));
            Assert.Equal("Buy for 68", m_game.Label("VipCard/Vip2/Buy/label"));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "VipCard/Vip2/Buy");
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), HomeTestHelpers.Errors(m_game));
            m_game.Host.Seconds(1);
            // The buy reaches payment with the vip68 item and is refused, and no recharge request
            // follows.
            Assert.Contains("vip68", m_game.ServerLog.Substring(mark));
            Assert.Contains("billing not available", m_game.ServerLog.Substring(mark));
            Assert.DoesNotContain("U2GS_RequestRecharge ", m_game.ServerLog.Substring(mark));
            mark = m_game.Mark(); // the bronze card goes to payment too
            HomeTestHelpers.Click(m_game, "VipCard/Vip1/Buy");
            Assert.True(m_game.WaitForClientMessage("U2GS_RecClientEvent", mark), HomeTestHelpers.Errors(m_game));
            m_game.Host.Seconds(1);
            Assert.Contains("vip30", m_game.ServerLog.Substring(mark));
            HomeTestHelpers.Click(m_game, "VipCard/Vip2/Detail");
            List<GameObject> effects = null;
            // The detail panel lists two effects for the card, and the second is checked by text.
            Assert.True(m_game.Host.RunUntil(() => (effects = HomeTestHelpers.Rows(m_game, "VipDetailPanel/Anchor/Offset/List")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Sell on the market", effects[1].GetComponent<UILabel>().text);
        }
        [Fact]
        public void ClaimAGloryPraiseReward()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673674u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            GS2U_BusinessInfo rewards = new GS2U_BusinessInfo();
            // Two GloryPraise entries need 100 and 500 claim gold. m_des has {0} and {1}, which
            // the rows fill with the amount and the progress.
            for (byte id = 1; id <= 2; id++)
                rewards.m_lists.Add(new Business { m_activityType = (byte)OperationActivity.OperationActivityType.GloryPraise, m_id = id, m_des = "Recharge {0} diamonds {1}", m_claimGold = id == 1 ? 100 : 500, m_claimNum = 1, m_item1 = 10001, m_num1 = 2, m_pic = "Title_1|Title_0", m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400 });
            m_game.Server.Broadcast(rewards);
            m_game.Server.Broadcast(new GS2U_SignIn());
            int mark = m_game.Mark();
            OpenWelfareTab("GloryPraise");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestBusinessInfo", mark), HomeTestHelpers.Errors(m_game));
            // The player's 150 claim gold reaches the 100 entry but not the 500 one, as the
            // "(150/100)" and "(150/500)" texts show.
            m_game.Server.Broadcast(new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.GloryPraise, m_claimGold = 150 });
            List<GameObject> rows = null;
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "WelfarePanel/Anchor/GloryPraise/Rewards/List")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Recharge 100 diamonds (150/100)", rows[0].transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text);
            Assert.Equal("Recharge 500 diamonds (150/500)", rows[1].transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text);
            // On these rows the node named NotGet holds the Claim button: it is hidden on the
            // unreached row, and clicking it on the reached row asks for gift 1.
            Assert.False(rows[1].transform.Find("LeftInfo/NotGet").gameObject.activeSelf);
            Assert.Equal("Claim", rows[0].transform.Find("LeftInfo/NotGet/Label").GetComponent<UILabel>().text); // the rows' words
            Assert.Equal("Not reached", rows[1].transform.Find("LeftInfo/CanGet/Label").GetComponent<UILabel>().text);
            HomeTestHelpers.Sends(m_game, "U2GS_RequestGetGift m_id=1", () => HomeTestHelpers.ClickObject(m_game, rows[0].transform.Find("LeftInfo/NotGet").gameObject));
        }

        [Fact]
        public void GloryPraiseShowsSpendRewardsByTheSpending()
        {
            Any_UpdateBitVariant on = new Any_UpdateBitVariant();
            on.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673674u, m_bitValue = true });
            m_game.Server.Broadcast(on);
            GS2U_BusinessInfo rewards = new GS2U_BusinessInfo();
            // The same layout with spend entries: 100 and 500 of coin type 2 consumed.
            for (byte id = 1; id <= 2; id++)
                rewards.m_lists.Add(new Business { m_activityType = (byte)OperationActivity.OperationActivityType.RechargeRebate, m_id = id, m_des = "Spend {0} diamonds {1}", m_claimConsume = id == 1 ? 100u : 500u, m_claimConsumeType = 2, m_claimNum = 1, m_item1 = 10001, m_num1 = 2, m_pic = "Title_1|Title_0", m_startTime = GameTime.GetCurTime, m_endTime = GameTime.GetCurTime + 86400 });
            m_game.Server.Broadcast(rewards);
            m_game.Server.Broadcast(new GS2U_SignIn());
            int mark = m_game.Mark();
            OpenWelfareTab("GloryPraise");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestBusinessInfo", mark), HomeTestHelpers.Errors(m_game));
            // The spend-type answer comes first: 150 spent in coin 2 reaches the first entry only.
            GS2U_BusinessPlayerInfo mine = new GS2U_BusinessPlayerInfo { m_activityType = (int)OperationActivity.OperationActivityType.RechargeRebate };
            // The coin type must match m_claimConsumeType 2 for the 150 to count toward the
            // entries.
            mine.m_claimConsume.Add(new CoinConsume { m_coinType = 2, m_value = 150 });
            m_game.Server.Broadcast(mine);
            List<GameObject> rows = null;
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "WelfarePanel/Anchor/GloryPraise/Rewards/List")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            Assert.True(rows[0].transform.Find("LeftInfo/NotGet").gameObject.activeSelf, "the reached entry offers no claim");
            Assert.False(rows[1].transform.Find("LeftInfo/NotGet").gameObject.activeSelf);
            HomeTestHelpers.Sends(m_game, "U2GS_RequestGetGift m_id=1", () => HomeTestHelpers.ClickObject(m_game, rows[0].transform.Find("LeftInfo/NotGet").gameObject));
        }

        [Fact]
        public void ExchangeItemsInAnExchangeActivity()
        {
            // Two exchanges of one activity, ids 1 and 2, each allowed 3 times per role. Each
            // needs 2 * id of item 10001 and one of item 10002.
            for (byte id = 1; id <= 2; id++)
            {
                GS2U_OperateAct_Exchange exchange = new GS2U_OperateAct_Exchange { m_exchangeID = id, m_exchangeType = 1, m_exchangeArg = 10002, m_exchangeNum = id, m_title = "Potion exchange", m_name = "Trade potions", m_content = "potions for potions", m_roleMaxExchangeNum = 3, m_startTime = (uint)GameTime.GetCurTime - 60, m_endTime = (uint)GameTime.GetCurTime + 86400 };
                exchange.m_requireList.Add(new ExchangeRequireInfo { m_itemID = 10001, m_itemNum = 2 * id });
                exchange.m_requireList.Add(new ExchangeRequireInfo { m_itemID = 10002, m_itemNum = 1 });
                m_game.Server.Broadcast(exchange);
            }
            OpenWelfareTab("OperatorActivity");
            const string Page = "WelfarePanel/Anchor/1/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "List/Grid/Item0(Clone)/Cur") == "0/3", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Potion exchange", m_game.Label("NewWelfarePanel/Anchor/Tabs/OperatorActivity/Label"));
            Assert.Equal("Trade potions", m_game.Label(Page + "Title"));
            Assert.Equal("Exchange: potions for potions", m_game.Label(Page + "Desc"));
            // 4 is 2 * 2, so the row named Item0(Clone) shows exchange id 2, and its button sends
            // m_exchangeID=2.
            Assert.Equal("4", m_game.Label(Page + "List/Grid/Item0(Clone)/List/Grid/10001/Num"));
            Assert.Equal("Exchange", m_game.Label(Page + "List/Grid/Item0(Clone)/Exchange/Cur")); // the button's words
            HomeTestHelpers.Sends(m_game, "U2GS_OperateExchange m_exchangeID=2", () => HomeTestHelpers.Click(m_game, Page + "List/Grid/Item0(Clone)/Exchange"));
            // The server's ack for id 2 raises that row's count from 0/3 to 1/3.
            m_game.Server.Broadcast(new GS2U_OperateExchangeAck { m_exchangeID = 2 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Page + "List/Grid/Item0(Clone)/Cur") == "1/3", 3), HomeTestHelpers.Errors(m_game));
        }
    }
}
