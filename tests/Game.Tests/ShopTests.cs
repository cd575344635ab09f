/*
 * Drives the game's shop screens end to end against a scripted server: each test fakes server
 * messages with m_game.Server.Broadcast or Command, taps widgets by their hierarchy paths, then
 * checks labels, colours and the requests the client sends. Most tests first set the purse with a
 * GS2U_PropSync for the local player, since the coin labels and the can-afford branches read it.
 * Requests are checked by taking m_game.Mark() before a tap and searching ServerLog from that
 * offset, so earlier traffic never satisfies an assertion. The tests cover the mall's two tabs,
 * pushed offers, NPC stores, the secret shop and the resource exchange.
 */
using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shop jobs, from the main screen's system menu.</summary>
    [Collection("game")]
    public class ShopTests
    {
        /// <summary>
        /// Path prefix of the mall page inside NewShopPanel: the tab buttons sit under Option/, the
        /// first tab's rows under List2/ and the second tab's rows under List/.
        /// </summary>
        private const string Shop = "NewShopPanel/PanelOffset/ShopPanel/";
        /// <summary>
        /// The fixture comes through the "game" collection, so every test class in it shares one
        /// instance and its world, bag and purse carry over from test to test; xUnit also runs that
        /// collection's tests one at a time.
        /// </summary>
        private readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new ShopTests for every test, so these steps run before each one; because
        /// the fixture is shared, entering the world and closing screens is done here for every
        /// test rather than once.
        /// </summary>
        public ShopTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            HomeTestHelpers.CloseAll(game);
        }

        /// <summary>
        /// One long sequence whose steps depend on the state the previous ones leave: the daily and
        /// materials tabs, the buy box, a purchase that lowers a limited good's count, the sold-out
        /// branch and the branch for a purse too small.
        /// </summary>
        [Fact, NoGameErrors]
        public void BuyInTheMall()
        {
            // 500 diamonds, more than any good listed below costs; the same message object is
            // edited and sent again near the end to drop the purse to 5.
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = 500 });
            m_game.Server.Broadcast(money);
            // Opening the shop from the menu must itself send U2GS_MallInfo; the list is only
            // broadcast after that request, as a server would answer it.
            HomeTestHelpers.Sends(m_game, "U2GS_MallInfo", () => HomeTestHelpers.Menu(m_game, "Shop"));
            GS2U_MallInfoList list = new GS2U_MallInfoList { m_seed = 3 };
            // Goods 1 and 2 are on main menu 1 with limit type 1 and 5 of 5 left, and show under
            // List2; good 3, below, is on main menu 2 at an 80 rebate with no limit fields, and
            // shows under List/.
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 1, m_itemid = 10001, m_gold = 10, m_rebate = 100, m_mainmenu = 1, m_limitType = 1, m_leftcount = 5, m_leftcountMax = 5, m_sortNumber = 1 });
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 2, m_itemid = 10002, m_gold = 20, m_rebate = 100, m_mainmenu = 1, m_limitType = 1, m_leftcount = 5, m_leftcountMax = 5, m_sortNumber = 2 });
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 3, m_itemid = 10003, m_gold = 50, m_rebate = 80, m_mainmenu = 2, m_sortNumber = 3 });
            m_game.Server.Broadcast(list);
            // List2/1 is the second daily row; it reads the mana potion, item 10002, only once the
            // list is built in m_sortNumber order, with the health potion at List2/0.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Shop + "List2/1/Name") == "Small Mana Potion", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Shop Daily offers Materials", m_game.Label("NewShopPanel/PublicUI/TopLeft/PageName") + " " // the title and the tabs' words
                + m_game.Label(Shop + "Option/1/Label") + " " + m_game.Label(Shop + "Option/2/Label"));
            // The second tab holds the single main-menu-2 good, the book, at List/0.
            HomeTestHelpers.Click(m_game, Shop + "Option/2");
            Assert.Equal("Experience Book", m_game.Label(Shop + "List/0/Name"));
            // The rebate is shown as a share of the price: m_rebate 80 on good 3 reads "80% of the
            // price".
            Assert.Equal("80% of the price", m_game.Label(Shop + "List/0/Type/Value"));
            // The buy box names the good in its quality's colour, as the mall's row does: the book green.
            HomeTestHelpers.Click(m_game, Shop + "List/0");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ShopDetailPanel/Anchor/Name") == "Experience Book", 3), HomeTestHelpers.Errors(m_game));
            // global:: reaches the Goods namespace from the root; the colour for quality 1 is the
            // one the book's name must carry.
            Assert.Equal(global::Goods.GoodsValue.GetColor(1), m_game.Host.Find("ShopDetailPanel/Anchor/Name").GetComponent<UILabel>().color);
            Assert.Equal(m_game.Host.Find(Shop + "List/0/Name").GetComponent<UILabel>().color, m_game.Host.Find("ShopDetailPanel/Anchor/Name").GetComponent<UILabel>().color);
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnAdd"); // a good of no limit: more than one
            // The count starts at 1 in the buy box, so one tap on BtnAdd gives 2.
            Assert.Equal("2", m_game.Label("ShopDetailPanel/Anchor/Count"));
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnClose");
            // Closing the buy box leaves the second tab selected: the first tab's toggle stays off
            // until it is tapped.
            Assert.False(m_game.Host.Find(Shop + "Option/1").GetComponent<UIToggle>().value);
            HomeTestHelpers.Click(m_game, Shop + "Option/1");
            Assert.Equal("Small Health Potion", m_game.Label(Shop + "List2/0/Name"));
            // The daily tab carries its own tip line under Static2, read here once the tab is
            // selected.
            Assert.Equal("VIP card: daily goods bonus 100%", m_game.Label(Shop + "Static2/Tips"));
            HomeTestHelpers.Click(m_game, Shop + "List2/1");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ShopDetailPanel/Anchor/Name") == "Small Mana Potion", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal(Color.white, m_game.Host.Find("ShopDetailPanel/Anchor/Name").GetComponent<UILabel>().color); // a plain good, white
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnAdd");
            // Starting at 1, one tap on BtnAdd makes 2; at 20 diamonds each for good 2 the total
            // reads 40.
            Assert.Equal("40", m_game.Label("ShopDetailPanel/Anchor/Total"));
            Assert.Equal("Buy", m_game.Label("ShopDetailPanel/Anchor/BtnBuy/Label"));
            // Mark is an offset into ServerLog; Substring(mark) below reads only what the client
            // sent after this point.
            int mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnBuy");
            Assert.True(m_game.WaitForClientMessage("U2GS_ItemBuyRequest", mark), HomeTestHelpers.Errors(m_game));
            // The request carries the row's db id 2, item 10002 and the count of 2 chosen in the
            // box.
            Assert.Contains("m_db_id=2 m_itemid=10002 m_itemnum=2 m_moneytype=3", m_game.ServerLog.Substring(mark));
            // The server confirms 2 bought; what is left of good 2 drops from 5 to 3, shown
            // against its maximum as 3/5.
            m_game.Server.Broadcast(new GS2U_MallBuyResult { m_db_id = 2, m_buyCount = 2 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Shop + "List2/1/limitCount") == "3/5", 3), HomeTestHelpers.Errors(m_game));
            // The last three bought elsewhere: the good sold out gets the tip and no request.
            m_game.Server.Broadcast(new GS2U_MallBuyResult { m_db_id = 2, m_buyCount = 3 });
            // Each result subtracts its m_buyCount from what is left: after 5 − 2 = 3, this one
            // gives 3 − 3 = 0, read as 0/5.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Shop + "List2/1/limitCount") == "0/5", 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, Shop + "List2/1");
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnBuy");
            Assert.True(HomeTestHelpers.Prompted(m_game, "Sold out."), m_game.Host.DescribeScreens() + HomeTestHelpers.Errors(m_game));
            // The short wait of 1f must pass with no buy request logged: the sold-out case is
            // stopped on the client before anything is sent.
            Assert.False(m_game.WaitForClientMessage("U2GS_ItemBuyRequest", mark, 1f));
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnClose");
            // A good dearer than the purse sends the player to the ways of getting diamonds: the recharge screen.
            money.m_props[0].m_value = 5;
            // The same message object, its diamond value now 5, is sent again.
            m_game.Server.Broadcast(money);
            // Waits until LPersistentData holds 5 diamonds, so the tap below meets the small purse
            // and not the old 500.
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) == 5, 3));
            // Row 0 is the health potion at 10 diamonds, more than the 5 held, so the tap leads to
            // the ItemJumpPanel for diamonds.
            HomeTestHelpers.Click(m_game, Shop + "List2/0");
            // Path of the first source row the jump panel clones into its Tips list.
            const string Way = "ItemJumpPanel/Anchor/Offset/Tips/Clone(Clone)";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Way + "/Label") == "Recharge Events", 3), m_game.Host.DescribeScreens() + HomeTestHelpers.Errors(m_game));
            Assert.Equal("Diamond", m_game.Label("ItemJumpPanel/Anchor/Offset/ItemName"));
            // Tapping that source must ask the server for the activity config list; the recharge
            // panel then opens and the jump panel is closed.
            HomeTestHelpers.Sends(m_game, "U2GS_RequestOPActivityConfList", () => HomeTestHelpers.Click(m_game, Way));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("RechargeActivityPanel"), 3), HomeTestHelpers.Errors(m_game));
            Assert.False(m_game.IsOpen("ItemJumpPanel"));
        }
        /// <summary>
        /// Pushed offers: the server's list of forever-limited ids makes the client ask for the
        /// second mall list, whose goods show in PreferentialPushPanel with their own Buy buttons.
        /// </summary>
        [Fact]
        public void BuyAPushedOffer()
        {
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = 500 });
            // Bound diamonds are synced as 0 next to the 500 diamonds, so both purse values are
            // known before the offer is bought.
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindDiamond, m_value = 0 });
            m_game.Server.Broadcast(money);
            GS2U_RequestForeverLimitIDAck bought = new GS2U_RequestForeverLimitIDAck { m_type = (byte)TRechargeType.props };
            bought.m_iDList.Add(7);
            bought.m_iDList.Add(8);
            // Broadcasting the forever-limit id list (ids 7 and 8, of the props recharge type) is
            // what makes the client send U2GS_MallInfo2; the helper fails if it does not.
            HomeTestHelpers.Sends(m_game, "U2GS_MallInfo2", () => m_game.Server.Broadcast(bought));
            GS2U_MallInfoList2 list = new GS2U_MallInfoList2 { m_seed = 4 };
            // Both goods are on main menu 6 at a 50 rebate, with default buy counts of 2 and 1.
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 31, m_itemid = 10001, m_gold = 10, m_rebate = 50, m_mainmenu = 6, m_buyNumDefalut = 2, m_sortNumber = 1 });
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 32, m_itemid = 10002, m_gold = 30, m_rebate = 50, m_mainmenu = 6, m_buyNumDefalut = 1, m_sortNumber = 2 });
            m_game.Server.Broadcast(list);
            // Filled by the poll below; the lambda assigns it on each try, so after the wait it
            // holds the last read of the grid.
            System.Collections.Generic.List<GameObject> rows = null;
            // Polls until the push panel's grid holds exactly the two goods.
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, "PreferentialPushPanel/Anchor/List/Grid")).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            // The figures shown match price × rebate% × default count: 10 × 50% × 2 = 10 here and
            // 30 × 50% × 1 = 15 on the next row.
            Assert.Equal("10", rows[0].transform.Find("Gold/Tex").GetComponent<UILabel>().text);
            Assert.Equal("15", rows[1].transform.Find("Gold/Tex").GetComponent<UILabel>().text);
            Assert.Equal("Buy", rows[1].transform.Find("Buy/Label").GetComponent<UILabel>().text);
            Assert.Equal("Don't show again today", m_game.Label("PreferentialPushPanel/Anchor/Choose/Label"));
            // The "don't show again" box is read before any tap, so its tick must start hidden.
            Assert.False(m_game.Host.Find("PreferentialPushPanel/Anchor/Choose/Select").activeSelf); // not ticked before a tap
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, rows[1].transform.Find("Buy").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_ItemBuyRequest2", mark), HomeTestHelpers.Errors(m_game));
            // Buying from the push sends U2GS_ItemBuyRequest2 for good 32 with its default count
            // of 1; no buy box comes between.
            Assert.Contains("m_db_id=32 m_itemid=10002 m_itemnum=1 m_moneytype=3", m_game.ServerLog.Substring(mark));
            HomeTestHelpers.Click(m_game, "PreferentialPushPanel/Anchor/Close");
            Assert.False(m_game.IsOpen("PreferentialPushPanel"), HomeTestHelpers.Errors(m_game));
        }
        /// <summary>
        /// NPC stores price in gold: 500 gold and 0 bound gold are synced, and the store's coin
        /// label must read the 500.
        /// </summary>
        [Fact, NoGameErrors]
        public void BuyFromAnNpcStore()
        {
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 500 });
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindGold, m_value = 0 });
            m_game.Server.Broadcast(money);
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            GS2U_NpcList npcs = new GS2U_NpcList();
            // Both NPCs stand 16 units ahead of the player, the second 24 units further along x;
            // their codes name the scene objects Npc_5301 and Npc_5302.
            npcs.m_npc_list.Add(new LookInfoNpc { m_code = 5301, m_id = 1, m_x = at.x, m_y = at.y + 16 });
            npcs.m_npc_list.Add(new LookInfoNpc { m_code = 5302, m_id = 2, m_x = at.x + 24, m_y = at.y + 16 });
            m_game.Server.Broadcast(npcs);
            // Scene path prefix of the entity objects; an NPC's object is this prefix plus its
            // code.
            string npc = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_";
            // Both NPCs come in the one message; the wait is on the second.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(npc + "5302") != null, 5), HomeTestHelpers.Errors(m_game));
            // Tapped from 16 units away, the hero walks to the talk distance and the shop stays open there.
            int mark = m_game.Mark();
            m_game.Host.Click(npc + "5301");
            // The talk request is sent once the hero reaches the NPC; the store list below is the
            // server's answer to it.
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc m_code=5301", mark), HomeTestHelpers.Errors(m_game));
            const string Rows = "NPCShopPanel/Anchor/Offset/Package/Panel/Sprite/";
            // Store sends the two goods the panel lists: 10001 at 20 in row 1 and 10002 at 30 in
            // row 2.
            Store(10001, 10002);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "1/Name") == "Small Health Potion" && m_game.Label(Rows + "2/Price") == "30", 3), HomeTestHelpers.Errors(m_game));
            // Three seconds pass before the next checks, time for any walk still going to end
            // while the panel must stay up.
            m_game.Host.Seconds(3);
            Assert.Equal("Small Mana Potion", m_game.Label(Rows + "2/Name"));
            Assert.Equal("500", m_game.Label("NPCShopPanel/Anchor/Offset/Money/Coin"));
            HomeTestHelpers.Click(m_game, Rows + "2");
            Assert.Equal("Restores 50 mana.", m_game.Label("NPCShopPanel/Anchor/Offset/ShowMessage/Describe"));
            Assert.True(m_game.Host.Find("NPCShopPanel/Anchor/Offset/ShowMessage").activeInHierarchy); // the picked goods' info is shown
            Assert.Equal("Max", m_game.Label("NPCShopPanel/Anchor/Offset/BuyInfo/MaxButton/Label")); // the count box's Max caption
            HomeTestHelpers.Click(m_game, "NPCShopPanel/Anchor/Offset/BuyInfo/BuyButton");
            // With the count left at 1, the confirm names 1 x the good at its listed 30 gold.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("MessageBoxPanel/Anchor/Offset/Label") == "Buy 1 x Small Mana Potion for 30 gold?", 3), HomeTestHelpers.Errors(m_game));
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button");
            Assert.True(m_game.WaitForClientMessage("U2GS_BuyItemAtNpcStoreRequest", mark), HomeTestHelpers.Errors(m_game));
            // The buy names the good and, next, the NPC whose store it is, 5301, the one talked
            // to.
            Assert.Contains("m_itemid=10002", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_npccode=5301", m_game.ServerLog.Substring(mark));
            // Walking off to Mira, the town's merchant, closes the shop with its frame; she opens hers.
            mark = m_game.Mark();
            m_game.Host.Click(npc + "5302");
            // Tapping another NPC closes both the store panel and its container panel while the
            // hero walks off.
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("NPCShopPanel") && !m_game.IsOpen("NPCShopContainerPanel"), 5), HomeTestHelpers.Errors(m_game));
            // Nothing has been said to the new NPC when the panels are gone: the talk is only sent
            // on arrival, which the next line waits for.
            Assert.DoesNotContain("U2GS_TalkToNpc", m_game.ServerLog.Substring(mark));
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc m_code=5302", mark), HomeTestHelpers.Errors(m_game));
            // The new store's list: 10003 in row 1, 10001 in row 2.
            Store(10003, 10001);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "1/Name") == "Experience Book" && m_game.Label(Rows + "2/Name") == "Small Health Potion", 3), HomeTestHelpers.Errors(m_game));
        }
        /// <summary>
        /// A store priced in diamonds: the coin label and the need line count the 20 diamonds held,
        /// not the 500 gold.
        /// </summary>
        [Fact, NoGameErrors]
        public void AnNpcStoreSellingForDiamondsCountsDiamonds()
        {
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 500 });
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = 20 });
            m_game.Server.Broadcast(money);
            Vector2 at = GameUtil.GetLocalPlayer().position2d;
            GS2U_NpcList npcs = new GS2U_NpcList();
            npcs.m_npc_list.Add(new LookInfoNpc { m_code = 5311, m_id = 1, m_x = at.x, m_y = at.y + 16 });
            m_game.Server.Broadcast(npcs);
            string npc = "[Scene]" + PelnoTra.WorldState.activeScene.name + "/[Entities]/Npc_";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(npc + "5311") != null, 5), HomeTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            m_game.Host.Click(npc + "5311");
            Assert.True(m_game.WaitForClientMessage("U2GS_TalkToNpc m_code=5311", mark), HomeTestHelpers.Errors(m_game));
            GS2U_LookInfoItemListAtNpcStore store = new GS2U_LookInfoItemListAtNpcStore { m_storeType = 0 };
            // One good priced 30, more than the 20 diamonds held.
            store.m_item_list.Add(new LookInfoItem { m_itemid = 10001, m_sortid = 1, m_type = 103, m_value = 30, m_useLevel = 1 });
            m_game.Server.Broadcast(store);
            const string Rows = "NPCShopPanel/Anchor/Offset/Package/Panel/Sprite/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Rows + "1/Name") == "Small Health Potion", 3), HomeTestHelpers.Errors(m_game));
            // The coin label shows the 20 diamonds, not the 500 gold synced next to them.
            Assert.Equal("20", m_game.Label("NPCShopPanel/Anchor/Offset/Money/Coin"));
            HomeTestHelpers.Click(m_game, Rows + "1");
            // 20 diamonds held do not pay for 30: the diamonds are shown, in red.
            Assert.Equal("20/[ff0000]30[-]", m_game.Label("NPCShopPanel/Anchor/Offset/BuyInfo/NeedMoney"));
        }
        /// <summary>The store list the server answers a talk with: two goods for 20 and 30 gold.</summary>
        private void Store(int first, int second)
        {
            // m_sortid 1 and 2 set the rows' order, so first lands in row 1 and second in row 2,
            // as both callers' row checks expect.
            GS2U_LookInfoItemListAtNpcStore store = new GS2U_LookInfoItemListAtNpcStore { m_storeType = 0 };
            store.m_item_list.Add(new LookInfoItem { m_itemid = first, m_sortid = 1, m_type = 100, m_value = 20, m_useLevel = 1 });
            store.m_item_list.Add(new LookInfoItem { m_itemid = second, m_sortid = 2, m_type = 100, m_value = 30, m_useLevel = 1 });
            m_game.Server.Broadcast(store);
        }
        /// <summary>
        /// Secret shop: its tab inside NewShopPanel asks for the shop and for the mall info, the
        /// goods are listed by item id, and a buy goes out with the default count.
        /// </summary>
        [Fact, NoGameErrors]
        public void BuyInTheSecretShop()
        {
            GS2U_PropSync money = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            money.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = 500 });
            m_game.Server.Broadcast(money);
            HomeTestHelpers.Menu(m_game, "Shop");
            // The shop panel must be open before its tabs are read.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 3), HomeTestHelpers.Errors(m_game));
            int mark = m_game.Mark();
            Assert.Equal("Mall", m_game.Label("NewShopPanel/PublicUI/TogglesOffset/Toggles/ShopPanel/Name"));
            Assert.Equal("Exchange", m_game.Label("NewShopPanel/PublicUI/TogglesOffset/Toggles/ResExchangePanel/Name"));
            HomeTestHelpers.Click(m_game, "NewShopPanel/PublicUI/TogglesOffset/Toggles/SecretShop");
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestMysteriousShop", mark), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Secret Shop", m_game.Label("NewShopPanel/PublicUI/TopLeft/PageName")); // the tab's name titles the page
            // Both requests follow the one tap on the tab, the secret shop's and then the mall
            // info, each looked for from the same mark.
            Assert.True(m_game.WaitForClientMessage("U2GS_MallInfo", mark), HomeTestHelpers.Errors(m_game));
            // 3600 left on the refresh timer; the Time label reading "59:" once time has run fits
            // a minutes:seconds countdown from 60:00.
            m_game.Server.Command("GS2U_MysteriousShop m_residueTime=3600");
            GS2U_MallInfoList list = new GS2U_MallInfoList { m_seed = 4 };
            // Main menu 5 with one of each left; the potion is 8 at full price, the book 12 at a
            // 50 rebate.
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 51, m_itemid = 10001, m_gold = 8, m_rebate = 100, m_mainmenu = 5, m_leftcount = 1, m_leftcountMax = 1, m_sortNumber = 1 });
            list.m_mallinfolist.Add(new MallInfo { m_db_id = 52, m_itemid = 10003, m_gold = 12, m_rebate = 50, m_mainmenu = 5, m_leftcount = 1, m_leftcountMax = 1, m_sortNumber = 2 });
            m_game.Server.Broadcast(list);
            // The grid's rows are named by item id, so a good's row is this prefix plus its id.
            const string Goods = "NewShopPanel/PanelOffset/SecretShop/Grid/";
            // The shown price is after the rebate: 12 × 50% = 6.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Goods + "10003/Price") == "6", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal("Small Health Potion", m_game.Label(Goods + "10001/Name"));
            // Names take their quality's colour: the potion white, the book green.
            Assert.Equal(Color.white, m_game.Host.Find(Goods + "10001/Name").GetComponent<UILabel>().color);
            // global:: is needed because the local constant Goods hides the Goods namespace inside
            // this method.
            Color green = global::Goods.GoodsValue.GetColor(1);
            // Guards the colour checks: were green equal to white, the potion's and the book's
            // checks could not tell the qualities apart.
            Assert.NotEqual(Color.white, green);
            Assert.Equal("Experience Book", m_game.Label(Goods + "10003/Name"));
            Assert.Equal(green, m_game.Host.Find(Goods + "10003/Name").GetComponent<UILabel>().color);
            // The failure message is the Time label itself, so a wrong countdown shows its text.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("NewShopPanel/PanelOffset/SecretShop/Time").StartsWith("59:"), 3), m_game.Label("NewShopPanel/PanelOffset/SecretShop/Time"));
            Assert.Equal("New goods in", m_game.Label("NewShopPanel/PanelOffset/SecretShop/TimeName")); // the countdown's words
            HomeTestHelpers.Click(m_game, Goods + "10003");
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ShopDetailPanel/Anchor/Name") == "Experience Book", 3), HomeTestHelpers.Errors(m_game));
            Assert.Equal(green, m_game.Host.Find("ShopDetailPanel/Anchor/Name").GetComponent<UILabel>().color);
            mark = m_game.Mark();
            HomeTestHelpers.Click(m_game, "ShopDetailPanel/Anchor/BtnBuy");
            Assert.True(m_game.WaitForClientMessage("U2GS_ItemBuyRequest", mark), HomeTestHelpers.Errors(m_game));
            // One unit bought, since no count was changed in the buy box.
            Assert.Contains("m_db_id=52 m_itemid=10003 m_itemnum=1", m_game.ServerLog.Substring(mark));
        }
        /// <summary>The exchange offers as the server lists them, with what is left of each.</summary>
        private static GS2U_ResourceExchangeList Offers(int leftOfSecond)
        {
            // Offer 61 keeps 5 left in every list; offer 62's limit is the argument, so a test can
            // send 3 and then 2 as the server's answer to an exchange.
            GS2U_ResourceExchangeList list = new GS2U_ResourceExchangeList();
            list.m_list.Add(new ExchangeResource { m_id = 61, m_itemID = 10001, m_limit = 5, m_playerLevel = 1 });
            list.m_list.Add(new ExchangeResource { m_id = 62, m_itemID = 10002, m_limit = leftOfSecond, m_playerLevel = 1 });
            // Each offer costs one pay item, m_item -2, in amounts of 20 and 30, which the rows
            // show as their prices.
            list.m_list[0].m_payItem.Add(new PayItemOfExchange { m_item = -2, m_number = 20 });
            list.m_list[1].m_payItem.Add(new PayItemOfExchange { m_item = -2, m_number = 30 });
            return list;
        }

        /// <summary>
        /// Exchange page: the server's list builds one row per offer, an Exchange tap sends
        /// U2GS_ResourceExchange, and the rest count follows the next list.
        /// </summary>
        [Fact]
        public void ExchangeResourcesForItems()
        {
            HomeTestHelpers.Menu(m_game, "Shop");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("NewShopPanel"), 3), HomeTestHelpers.Errors(m_game));
            HomeTestHelpers.Click(m_game, "NewShopPanel/PublicUI/TogglesOffset/Toggles/ResExchangePanel");
            // The list is sent right after the tab tap; the page builds its rows from it.
            m_game.Server.Broadcast(Offers(3));
            const string Rows = "NewShopPanel/PanelOffset/ResExchangePanel/ScrollView/Grid";
            List<GameObject> rows = null;
            Assert.True(m_game.Host.RunUntil(() => (rows = HomeTestHelpers.Rows(m_game, Rows)).Count == 2, 3), HomeTestHelpers.Errors(m_game));
            // The description is the item name in the NGUI colour tag [76EE00], closed by [-],
            // followed by the item's text.
            Assert.Equal("[76EE00]Small Mana Potion:[-]Restores 50 mana.", rows[1].transform.Find("Desc").GetComponent<UILabel>().text);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.Host.DescribeScreens(), "Small Mana Potion")); // the row template stays hidden
            Assert.Equal("20", rows[0].transform.Find("Gold/Price").GetComponent<UILabel>().text);
            Assert.Equal("30", rows[1].transform.Find("Gold/Price").GetComponent<UILabel>().text);
            Assert.Equal("Price", rows[1].transform.Find("Gold/Name").GetComponent<UILabel>().text);
            // Rest shows m_limit as the server sent it, 3.
            Assert.Equal("3", rows[1].transform.Find("Rest/Value").GetComponent<UILabel>().text);
            Assert.Equal("Exchange", rows[1].transform.Find("1/Label").GetComponent<UILabel>().text);
            int mark = m_game.Mark();
            HomeTestHelpers.ClickObject(m_game, rows[1].transform.Find("1").gameObject);
            Assert.True(m_game.WaitForClientMessage("U2GS_ResourceExchange", mark), HomeTestHelpers.Errors(m_game));
            // One tap exchanges one of offer 62.
            Assert.Contains("m_id=62 m_itemCount=1", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(Offers(2));
            // The count only drops when the server sends the list with 2; the row object captured
            // before is read again here.
            Assert.True(m_game.Host.RunUntil(() => rows[1].transform.Find("Rest/Value").GetComponent<UILabel>().text == "2", 3), HomeTestHelpers.Errors(m_game));
        }
    }
}
