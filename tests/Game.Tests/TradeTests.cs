/*
 * Drives the trading market panel end to end through the shared game fixture. Each test opens the
 * panel from the menu, clicks its widgets by hierarchy path, and plays the server's part by
 * broadcasting GS2U_ messages into the client. It then checks both the labels the client draws and
 * the U2GS_ requests it writes to the server log. Requests are checked by taking a Mark of the log
 * before an action and searching only the text after it. Labels that depend on an answer are
 * polled with RunUntil, while fixed runs of frames or seconds give the client time to apply pushed
 * state.
 */
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Trading market jobs, from the main screen's system menu.</summary>
    [Collection("game")]
    public class TradeTests
    {
        /// <summary>
        /// Path prefix of the Buy page inside the panel; the Goods, Search, SubList and Buy widgets
        /// are all addressed by appending to it.
        /// </summary>
        private const string Buy = "BussyPanel/PanelOffset/Buy/";
        /// <summary>
        /// The fixture is shared by every test in the "game" collection, so the client and its
        /// state carry over from one test to the next.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a fresh instance for every test, so this runs before each one: the world is
        /// entered and open panels are closed, so each test starts from the main screen.
        /// </summary>
        public TradeTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            HomeTestHelpers.CloseAll(game);
        }

        /// <summary>
        /// Opens on the player's own listings, picks the Potions category, receives two listings,
        /// sorts by total and buys the second row; the purchase must carry that row's order ID.
        /// </summary>
        [Fact, NoGameErrors]
        public void BrowseAndBuyListings()
        {
            HomeTestHelpers.Menu(m_game, "Bussy");
            // RunUntil keeps the host running until the panel reports open or the limit of 3 runs
            // out; a false result fails the test with the game's collected errors as its message.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BussyPanel"), 3), HomeTestHelpers.Errors(m_game));
            // The tabs are named, and the page opened on (the player's own listings) is titled.
            Assert.Equal("Mine", m_game.Label("BussyPanel/PublicUI/TopLeft/PageName"));
            Assert.Equal("Sell", m_game.Label("BussyPanel/PublicUI/TogglesOffset/Toggles/Sell/Name"));
            Assert.Equal("History", m_game.Label("BussyPanel/PublicUI/TogglesOffset/Toggles/History/Name"));
            Assert.False(m_game.Host.Find(Buy + "Goods/List/Item0").activeSelf || m_game.Host.Find(Buy + "Goods/List/Clone").activeSelf); // no empty row before the answer
            // The tip's label is read only while it is shown, so a hidden tip compares as
            // "(hidden)" and the failure says so instead of reporting stale text.
            Assert.Equal("No goods found.", m_game.Host.Find(Buy + "Goods/Tip").activeInHierarchy ? m_game.Label(Buy + "Goods/Tip") : "(hidden)"); // but the tip
            Assert.False(m_game.Host.Find(Buy + "Search/Career/PopupList/Option").activeSelf); // nor an empty search choice
            const string Tabs = "BussyPanel/PublicUI/TogglesOffset/Toggles/Buy/SubList/";
            // Self and Materials are sibling tabs under Buy's sub list; the click below must move
            // the lit Check from one to the other and leave only one lit.
            Assert.True(m_game.Host.Find(Tabs + "Self/Check").activeInHierarchy); // only the picked tab is lit
            Assert.False(m_game.Host.Find(Tabs + "Materials/Check").activeInHierarchy);
            HomeTestHelpers.Click(m_game, "BussyPanel/PublicUI/TogglesOffset/Toggles/Buy/SubList/Materials");
            Assert.True(m_game.Host.Find(Tabs + "Materials/Check").activeInHierarchy);
            Assert.False(m_game.Host.Find(Tabs + "Self/Check").activeInHierarchy);
            // Category rows are numbered children of the SubList, 1 for Potions and 2 for Scrolls.
            Assert.Equal("Potions", m_game.Label(Buy + "SubList/List/1/Name"));
            Assert.Equal("Scrolls", m_game.Label(Buy + "SubList/List/2/Name"));
            // Choosing a category is what sends the query; the broadcasts below answer it, first
            // with the count of matching listings, then with page 1 of the listings themselves.
            HomeTestHelpers.Sends(m_game, "U2GS_QueryTrade", () => HomeTestHelpers.Click(m_game, Buy + "SubList/List/1"));
            m_game.Server.Broadcast(new GS2U_QueryTradeInfo { m_opCode = 1, m_allNumber = 2 });
            // opCode 1 marks a market search answer, which the Buy page fills its goods list from;
            // the Sell test sends the same code and checks that the shelf ignores it.
            GS2U_QueryTrade listings = new GS2U_QueryTrade { m_opCode = 1, m_pageNumber = 1 };
            listings.m_queryTradeList.Add(new QueryTradeList { m_orderID = 71, m_itemID = 10001, m_pileCount = 5, m_diamond = 50, m_sellType = 1, m_quality = 0 });
            listings.m_queryTradeList.Add(new QueryTradeList { m_orderID = 72, m_itemID = 10002, m_pileCount = 2, m_diamond = 30, m_sellType = 1, m_quality = 0 });
            m_game.Server.Broadcast(listings);
            // Price shows the diamonds per unit and Total the whole listing. Order 72 is 30 for 2,
            // so 15 each, and order 71 is 50 for 5, so 10 each, which puts order 71 in row 0 and
            // order 72 in row 1.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Buy + "Goods/List/1/Total") == "30", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("15", m_game.Label(Buy + "Goods/List/1/Price"));
            Assert.Equal("10", m_game.Label(Buy + "Goods/List/0/Price"));
            Assert.False(m_game.Host.Find(Buy + "Goods/Tip").activeInHierarchy);
            const string Sort = Buy + "Goods/Titles/Total/Sort";
            // The first tap on the Total column's sort arrow must send a sort request; the second
            // must send another with m_sortIndex=5 and m_sortType=1 and leave Up on and Down off.
            HomeTestHelpers.Sends(m_game, "U2GS_ResultSort", () => HomeTestHelpers.Click(m_game, Sort));
            // The mark is taken after the first request, so the wait below cannot be satisfied by
            // that one.
            int sorted = m_game.Mark();
            HomeTestHelpers.Click(m_game, Sort);
            Assert.True(m_game.WaitForClientMessage("U2GS_ResultSort", sorted), HomeTestHelpers.Errors(m_game));
            // Substring from the mark limits the search to log text written since, so field text
            // from an earlier request cannot match.
            Assert.Contains("m_sortIndex=5 m_sortType=1", m_game.ServerLog.Substring(sorted));
            Assert.True(m_game.Host.Find(Sort + "/Up").GetComponent<UIToggle>().value && !m_game.Host.Find(Sort + "/Down").GetComponent<UIToggle>().value);
            Assert.False(m_game.Host.Find(Buy + "Goods/List/0/BussyItem/Selected").activeInHierarchy || m_game.Host.Find(Buy + "Goods/List/1/BussyItem/Selected").activeInHierarchy); // no row lit before a tap
            HomeTestHelpers.Click(m_game, Buy + "Goods/List/1");
            Assert.True(m_game.Host.Find(Buy + "Goods/List/1/BussyItem/Selected").activeInHierarchy); // the tapped row alone
            Assert.False(m_game.Host.Find(Buy + "Goods/List/0/BussyItem/Selected").activeInHierarchy);
            Assert.Equal("Buy", m_game.Label(Buy + "Buy/BuyBtn/Label"));
            // Buy only asks for confirmation; the message box's button is what sends
            // U2GS_TradeBuy.
            HomeTestHelpers.Click(m_game, Buy + "Buy/BuyBtn");
            Assert.True(HomeTestHelpers.Prompted(m_game, "Confirm the purchase?"), HomeTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            Assert.True(m_game.WaitForClientMessage("U2GS_TradeBuy", mark), HomeTestHelpers.Errors(m_game));
            // Row 1 holds order 72, as the prices above show, so this proves that the tapped row
            // is bought and not the first one.
            Assert.Contains("m_orderID=72", m_game.ServerLog.Substring(mark));
        }
    
        /// <summary>
        /// Nine deals arrive for a list of six rows; the newest shows first, and dragging scrolls
        /// toward older deals until the oldest sits in the last row.
        /// </summary>
        [Fact]
        public void ViewTheTradeHistory()
        {
            HomeTestHelpers.Menu(m_game, "Bussy");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BussyPanel"), 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Sends(m_game, "U2GS_RequestDealRecord", () => HomeTestHelpers.Click(m_game, "BussyPanel/PublicUI/TogglesOffset/Toggles/History"));
            const string None = "BussyPanel/PanelOffset/History/Desc";
            Assert.Equal("No trades yet.", m_game.Host.Find(None).activeInHierarchy ? m_game.Label(None) : "(hidden)"); // before the answer
            GS2U_DealRecord records = new GS2U_DealRecord();
            // m_buyorsell 1 shows as Bought and 2 as Sold. Times count back from the current
            // server time, so the order is fixed: the 30-diamond sale now, and the 50-diamond buy
            // 60 earlier.
            records.m_dealRecord.Add(new DealRecord { m_buyorsell = 1, m_itemID = 10001, m_diamond = 50, m_tax = 0, m_dealTime = GameTime.GetCurServeTime - 60 });
            records.m_dealRecord.Add(new DealRecord { m_buyorsell = 2, m_itemID = 10002, m_diamond = 30, m_tax = 3, m_dealTime = GameTime.GetCurServeTime });
            // Deal i costs 100 + i and is 120 + 60 * i older than now, so 100 is the newest of
            // these and 106 the oldest; the cast lets the int offset be subtracted from the
            // unsigned server time.
            for (int i = 0; i < 7; i++) // older deals: more than the 6 rows
                records.m_dealRecord.Add(new DealRecord { m_buyorsell = 2, m_itemID = 10002, m_diamond = 100 + i, m_tax = 1, m_dealTime = GameTime.GetCurServeTime - (ulong) (120 + 60 * i) });
            m_game.Server.Broadcast(records);
            // Waiting for Item0 to read Sold confirms that the records have been drawn newest
            // first.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("BussyPanel/PanelOffset/History/List/Item0/Type") == "Sold", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Sold", m_game.Label("BussyPanel/PanelOffset/History/List/Item0/Type"));
            // A sale's money is wrapped in the green colour tags [00ff00] and [-] after a leading
            // space; Revenue shows the tax with the same leading space.
            Assert.True(" [00ff00]30[-]" == m_game.Label("BussyPanel/PanelOffset/History/List/Item0/Money"), HomeTestHelpers.Errors(m_game));
            Assert.Equal(" 3", m_game.Label("BussyPanel/PanelOffset/History/List/Item0/Revenue"));
            Assert.Equal("Bought", m_game.Label("BussyPanel/PanelOffset/History/List/Item1/Type"));
            Assert.False(m_game.Host.Find(None).activeInHierarchy);
            Assert.Equal("Small Mana Potion", m_game.Label("BussyPanel/PanelOffset/History/List/Item0/BussyItem/Name"));
            Assert.False(m_game.Host.Find("BussyPanel/PanelOffset/History/List/Item0/BussyItem/Selected").activeInHierarchy); // the name once, no pick highlight
            const string Last = "BussyPanel/PanelOffset/History/List/Item5/Money";
            // Newest first, the six rows hold 30, 50, 100, 101, 102 and 103, so Item5 shows 103
            // and three older deals are out of view.
            Assert.Equal(" [00ff00]103[-]", m_game.Label(Last));
            // Dragging up by a row's height shows the next older deal; far up stops at the oldest.
            UICamera.Notify(m_game.Host.Find("BussyPanel/PanelOffset/History/Drag"), "OnDrag", new Vector2(0, 100));
            // After a 100-pixel drag the window is one deal older: Item5 shows 104 and Item0 the
            // 50-diamond buy.
            Assert.True(" [00ff00]104[-]" == m_game.Label(Last), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Bought", m_game.Label("BussyPanel/PanelOffset/History/List/Item0/Type"));
            UICamera.Notify(m_game.Host.Find("BussyPanel/PanelOffset/History/Drag"), "OnDrag", new Vector2(0, 600));
            // 600 more would pass six rows, but only two older deals remain, so the window stops
            // with the oldest, 106, in Item5.
            Assert.True(" [00ff00]106[-]" == m_game.Label(Last), HomeTestHelpers.Errors(m_game));
        }
    
        /// <summary>
        /// With the Vip1 card held, a bag potion and a rune are listed, and an own listing is
        /// relisted and then taken off; once the card is cleared, the Sell tab is refused.
        /// </summary>
        [Fact]
        public void SellingNeedsTheVipCardThenListsAndWithdraws()
        {
            // Vip1 set to 86400 past the current server time counts as the card held; the test
            // ends by setting it to 0 to take the card away.
            Sync(RolebaseAttribute.PriProp_Vip1, (long)GameTime.GetCurServeTime + 86400);
            // A 30-slot bag holds one stack of 5 of item 10001 under UID 9401, and that UID must
            // come back in the listing request.
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 9401, m_number = 5 });
            m_game.Server.Broadcast(bag);
            GS2U_RuneInfoList runes = new GS2U_RuneInfoList(); // an unbound Force rune in the rune bag
            runes.m_runeList.Add(new RuneInfo { m_runeUID = 7101, m_runeID = 100001, m_level = 1 });
            m_game.Server.Broadcast(runes);
            HomeTestHelpers.Menu(m_game, "Bussy");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BussyPanel"), 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Sends(m_game, "U2GS_QuerySelfTrade", () => HomeTestHelpers.Click(m_game, "BussyPanel/PublicUI/TogglesOffset/Toggles/Sell"));
            Assert.False(m_game.Host.Find("BussyPanel/PanelOffset/Sell/OnShelf/Item0").activeSelf || m_game.Host.Find("BussyPanel/PanelOffset/Sell/OnShelf/Clone").activeSelf); // no rows before the answer
            GS2U_QueryTrade mine = new GS2U_QueryTrade { m_opCode = 3, m_pageNumber = 1 }; // the own-listings query's code
            mine.m_queryTradeList.Add(new QueryTradeList { m_orderID = 81, m_itemID = 10001, m_pileCount = 5, m_diamond = 40, m_sellType = 2, m_quality = 0, m_putTime = 10 });
            mine.m_queryTradeList.Add(new QueryTradeList { m_orderID = 82, m_itemID = 10002, m_pileCount = 2, m_diamond = 25, m_sellType = 2, m_quality = 0, m_putTime = 20 });
            m_game.Server.Broadcast(mine);
            const string Sell = "BussyPanel/PanelOffset/Sell/";
            // The shelf shows each listing's whole diamond price, not a unit price: order 81 at 40
            // in Clone and order 82 at 25 in Item0.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Sell + "OnShelf/Clone/Price") == "40", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("25", m_game.Label(Sell + "OnShelf/Item0/Price"));
            GS2U_QueryTrade search = new GS2U_QueryTrade { m_opCode = 1, m_pageNumber = 1 }; // a market search's answer is not the shelf's
            search.m_queryTradeList.Add(new QueryTradeList { m_orderID = 91, m_itemID = 10002, m_pileCount = 1, m_diamond = 99, m_sellType = 1, m_quality = 0, m_putTime = 30 });
            m_game.Server.Broadcast(search);
            // A fixed five frames are run because the shelf must stay the same, so there is no
            // change to wait for.
            m_game.Host.Frames(5);
            Assert.Equal("25 40", m_game.Label(Sell + "OnShelf/Item0/Price") + " " + m_game.Label(Sell + "OnShelf/Clone/Price"));
            // A bag item is listed: the market's prices for it, a price typed in, Sell.
            GameObject potionRow = HomeTestHelpers.Rows(m_game, Sell + "CanSell").Find(row => UIEventListener.Get(row).parameter is Goods.GoodsInfoBase g && g.m_id == 10001);
            Assert.True(potionRow != null, "no potion among the goods to sell" + HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Sends(m_game, "U2GS_ReferenceItem", () => HomeTestHelpers.ClickObject(m_game, potionRow));
            // m_referenceItem becomes the nearest deal at its unit price (30 for 3 gives 10),
            // while m_referenceItems fill the Other list, 12 in Item0 and 15 in Clone.
            GS2U_ReferenceItem prices = new GS2U_ReferenceItem { m_referenceItem = new ReferenceItem { m_itemID = 10001, m_diamond = 30, m_sellNumber = 3 } };
            prices.m_referenceItems.Add(new ReferenceItem { m_itemID = 10001, m_diamond = 12, m_sellNumber = 1 });
            prices.m_referenceItems.Add(new ReferenceItem { m_itemID = 10001, m_diamond = 15, m_sellNumber = 1 });
            m_game.Server.Broadcast(prices);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Sell + "Shelf/Other/Clone/Price") == "15", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("12", m_game.Label(Sell + "Shelf/Other/Item0/Price"));
            Assert.Equal("10", m_game.Label(Sell + "Shelf/NearestDeal/Price"));
            // The stack of 5 starts at 2; the slider's thumb dragged 40 pixels right raises the count.
            UICamera.Notify(m_game.Host.Find(Sell + "Shelf/Shelf/Num/ProgressBar/Thumb"), "OnDrag", new Vector2(40, 0));
            Assert.True("4" == m_game.Label(Sell + "Shelf/Shelf/Num/ProgressBar/Thumb/Num"), HomeTestHelpers.Errors(m_game));
            // The total is typed on the number pad: 5, then 0, then OK gives 50.
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Shelf/Total");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/List/5/BG");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/0/BG");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/OK/BG");
            Assert.Equal("50", m_game.Label(Sell + "Shelf/Shelf/Total/Value"));
            int mark = m_game.Mark();
            Assert.Equal("Sell Sell to a player", m_game.Label(Sell + "Shelf/Shelf/Sell/Label") + " " + m_game.Label(Sell + "Shelf/Shelf/SellSpecified/Label"));
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Shelf/Sell");
            Assert.True(m_game.WaitForClientMessage("U2GS_PutTrade", mark), HomeTestHelpers.Errors(m_game));
            // The request carries the typed total, the potion's ID and its bag UID; the trailing
            // space after the 4 below keeps a count such as 40 from matching.
            Assert.Contains("m_diamond=50 m_itemID=10001 m_itemUID=9401", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_sellNumber=4 ", m_game.ServerLog.Substring(mark));
            // Item0 is order 82; selecting it swaps the shelf to relist and take-off buttons for
            // that listing.
            HomeTestHelpers.Click(m_game, Sell + "OnShelf/Item0");
            Assert.Equal("Small Mana Potion", m_game.Label(Sell + "Shelf/Item/Name"));
            Assert.Equal("Re-list Take off", m_game.Label(Sell + "Shelf/Reshelf/ReShelf/Label") + " " + m_game.Label(Sell + "Shelf/Reshelf/UnShelf/Label"));
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Reshelf/ReShelf"); // a relist sends the listing's whole pile
            Assert.True(m_game.WaitForClientMessage("U2GS_PutTrade", mark), HomeTestHelpers.Errors(m_game));
            // Order 82's pile is 2, so the relist sends 2 and not the 4 set on the slider for the
            // potion.
            Assert.Contains("m_sellNumber=2 ", m_game.ServerLog.Substring(mark));
            HomeTestHelpers.Click(m_game, Sell + "OnShelf/Item0");
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Reshelf/UnShelf");
            Assert.True(HomeTestHelpers.Prompted(m_game, "Take this listing off the market?"), HomeTestHelpers.Errors(m_game));
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            Assert.True(m_game.WaitForClientMessage("U2GS_DownTrade", mark), HomeTestHelpers.Errors(m_game));
            // The confirmed take-off names order 82, the listing selected in Item0.
            Assert.Contains("m_orderID=82", m_game.ServerLog.Substring(mark));
            // The rune is listed too: its row among the sellable goods, the market's prices for it.
            GameObject runeRow = HomeTestHelpers.Rows(m_game, Sell + "CanSell").Find(row => UIEventListener.Get(row).parameter is Rune.RuneInfoX r && r.m_uid == 7101);
            Assert.True(runeRow != null, "no rune among the goods to sell" + HomeTestHelpers.Errors(m_game));
            m_game.Host.Seconds(5.5f); // the market's price lookups are 5 s apart
            mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, runeRow);
            Assert.True(m_game.WaitForClientMessage("U2GS_ReferenceItem", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_itemID=100001", m_game.ServerLog.Substring(mark));
            GS2U_ReferenceItem runePrices = new GS2U_ReferenceItem { m_referenceItem = new ReferenceItem { m_itemID = 100001, m_diamond = 80, m_sellNumber = 1 } };
            runePrices.m_referenceItems.Add(new ReferenceItem { m_itemID = 100001, m_diamond = 90, m_sellNumber = 1 });
            runePrices.m_referenceItems.Add(new ReferenceItem { m_itemID = 100001, m_diamond = 95, m_sellNumber = 1 });
            m_game.Server.Broadcast(runePrices);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Sell + "Shelf/Other/Clone/Price") == "95", 3), HomeTestHelpers.Errors(m_game));
            // The rune's name is drawn on both rows of the Other price list.
            Assert.Equal("Force rune", m_game.Label(Sell + "Shelf/Other/Item0/BussyItem/Name"));
            Assert.Equal("Force rune", m_game.Label(Sell + "Shelf/Other/Clone/BussyItem/Name"));
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Shelf/Sell"); // no price typed in: asked for one, nothing listed
            Assert.True(HomeTestHelpers.Prompted(m_game, "Enter a price."), HomeTestHelpers.Errors(m_game));
            Assert.DoesNotContain("U2GS_PutTrade", m_game.ServerLog.Substring(mark));
            // The number pad sets a total of 80, which the request below must carry with the
            // rune's ID and its UID.
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Shelf/Total");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/List/8/BG");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/0/BG");
            HomeTestHelpers.Click(m_game, Sell + "NumberInput/OK/BG");
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, Sell + "Shelf/Shelf/Sell");
            Assert.True(m_game.WaitForClientMessage("U2GS_PutTrade", mark), HomeTestHelpers.Errors(m_game));
            Assert.Contains("m_diamond=80 m_itemID=100001 m_itemUID=7101", m_game.ServerLog.Substring(mark));
            // The panel is closed before the card is cleared and then opened again, so the refusal
            // is checked on a fresh open.
            HomeTestHelpers.CloseAll(m_game);
            Sync(RolebaseAttribute.PriProp_Vip1, 0);
            HomeTestHelpers.Menu(m_game, "Bussy");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BussyPanel"), 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "BussyPanel/PublicUI/TogglesOffset/Toggles/Sell");
            // With Vip1 at 0, tapping the Sell tab raises the card prompt.
            Assert.True(HomeTestHelpers.Prompted(m_game, "Selling on the market needs the Bronze card."), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Get the card", m_game.Label("BussyPanel/PanelOffset/VipTips/Button/Label")); // the tip's button to the cards
        }

        /// <summary>
        /// Pushes one property change for the local player as the server would, then runs five
        /// frames so the client has applied it before the next step.
        /// </summary>
        private void Sync(RolebaseAttribute prop, long value)
        {
            // m_code is the local player's code, so the change lands on that player.
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            m_game.Host.Frames(5);
        }
    }
}
