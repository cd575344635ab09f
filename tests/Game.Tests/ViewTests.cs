/*
 * Checks features that depend on how the game's views are built: page toggles, hidden panels and
 * item links in chat. Each test broadcasts server messages to a live client, clicks through the
 * panels and checks what is drawn and what the client sends back. Every click goes through the
 * private Click helper, which waits two frames first. A failed click reports the visible screens
 * and the game's errors. Chat and sorting have cooldowns, so the tests wait on game time before
 * sending again.
 */
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs that rest on what the views carry: page switching, fields, objects saved inactive.</summary>
    [Collection("game")]
    public class ViewTests
    {
        /// <summary>
        /// Both bag pages, their toggles and the sort button sit under this prefix.
        /// </summary>
        private const string Bag = "PlayerInfoPanel/PanelOffset/Right/Package/";
        private readonly GameFixture m_game;

        public ViewTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        private void Click(string path)
        {
            // Two frames let a panel opened or toggled by the step before finish building before
            // the next path is looked up.
            m_game.Host.Frames(2);
            // The failure text names the path and dumps the screens and game errors, so a missing
            // control can be traced without a rerun.
            Assert.True(m_game.Host.Click(path), "no active " + path + "\n" + m_game.Host.DescribeScreens() + m_game.GameErrors);
        }

        /// <summary>The bag the server sent shows on the item page alone, and sorting it asks the server.</summary>
        [Fact]
        public void TheBagShowsItsItemsOnTheItemPage()
        {
            // An item bag (type 1) with 10 open slots, holding 3 of item 10001 in slot 0 and 2 of
            // item 10004 in slot 1.
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 10, m_openNum = 10 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 501, m_number = 3 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10004, m_itemUID = 502, m_number = 2 });
            m_game.Server.Broadcast(bag);
            m_game.Host.Seconds(0.5f);
            Click("MainPanel/Bottom/BottomNode/BeibaoButton");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("PlayerInfoPanel"), 5), m_game.GameErrors);
            Click(Bag + "Toggles/Item");
            m_game.Host.Seconds(0.5f);
            // After switching to the item toggle the equipment page is inactive in the hierarchy,
            // not just hidden behind it.
            Assert.False(m_game.Host.Find(Bag + "EquipPackage").activeInHierarchy);
            Assert.Equal("3", m_game.Label(Bag + "ItemPackage/Panel/Sprite/0/Item(Clone)/Num"));
            Assert.Equal("2", m_game.Label(Bag + "ItemPackage/Panel/Sprite/1/Item(Clone)/Num"));
            // Slot 2 was not sent, so no item clone is made for it.
            Assert.Null(m_game.Host.Find(Bag + "ItemPackage/Panel/Sprite/2/Item(Clone)"));
            m_game.Host.RunUntil(() => UnityEngine.Time.time > 6f, 10); // a bag sorts at most once in 5 s
            int mark = m_game.Mark();
            Click(Bag + "Sort");
            // Waits for the sort request logged after the mark; 184 checks it names bag type 1.
            Assert.True(m_game.WaitForClientMessage("U2GS_SortItem", mark, 5));
            Assert.Contains("U2GS_SortItem m_type=1", m_game.ServerLog.Substring(mark));
            Click("PlayerInfoPanel/PublicUI/TopLeft/Close");
        }

        /// <summary>From the chat screen the insert panel's item page lists the bag; a picked item goes
        /// into the input as a link and is sent with the line; a piece of furniture from the Furniture tab comes back in a
        /// line by its name, after a face from the Faces page drawn; a rune's link opens the tips of the rune the server answers with.</summary>
        [Fact]
        public void AttachAnItemLinkInTheChat()
        {
            const string Chat = "ChatPanel/Anchor/Input-Panel/BtnNode/";
            const string Items = "InsertPanel/Anchor/RightItems/ItemsPanel/Mask/Child/";
            // Three bags are sent: items (type 1), equipment (type 3, one piece with uid 9401) and
            // furniture (type 11, items 24001 and 24002).
            var bag = new GS2U_InitItem { m_bagType = 1, m_maxNum = 10, m_openNum = 10 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 0, m_itemID = 10001, m_itemUID = 501, m_number = 3 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 1, m_index = 1, m_itemID = 10004, m_itemUID = 502, m_number = 2 });
            m_game.Server.Broadcast(bag);
            var equips = new GS2U_InitItem { m_bagType = 3, m_maxNum = 30, m_openNum = 25 };
            equips.m_equipList.Add(new EquipItemInfo { m_itemUID = 9401, m_itemID = 40101, m_containerType = 3, m_index = 0 });
            m_game.Server.Broadcast(equips);
            var furniture = new GS2U_InitItem { m_bagType = 11, m_maxNum = 10, m_openNum = 10 };
            furniture.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 24001, m_itemUID = 503, m_number = 1 });
            furniture.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 1, m_itemID = 24002, m_itemUID = 504, m_number = 2 });
            m_game.Server.Broadcast(furniture);
            Click("MainPanel/Bottom/BottomNode/Chat");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChatPanel"), 5), m_game.GameErrors);
            m_game.Host.Seconds(10.5f); // one line in 10 s
            Assert.True(m_game.Host.Type(Chat + "Input", "selling "));
            Click(Chat + "Button-Insert");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("InsertPanel"), 5), m_game.GameErrors);
            Assert.Equal("Phrases", m_game.Label("InsertPanel/Anchor/TypeGrid/Useful/Label"));
            Assert.Equal("Runes", m_game.Label("InsertPanel/Anchor/RightItems/RightItemsGrid/Rune/Label"));
            Click("InsertPanel/Anchor/TypeGrid/Items");
            // The item page names each entry by item id, so finding 10004 shows the bag has been
            // listed.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Items + "10004") != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.NotNull(m_game.Host.Find(Items + "10001"));
            Click(Items + "10004/BG");
            // The input shows the link as the item's bracketed name; the sent line carries its id
            // instead (230).
            Assert.Equal("selling [Town Scroll]", m_game.Host.Find(Chat + "Input").GetComponent<UIInput>().value);
            // Three links at most: a fourth gets the tip and stays out.
            Click(Items + "10001/BG");
            Click(Items + "10004/BG");
            Click(Items + "10001/BG");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("A message may hold at most 3 item links."), 5), m_game.Host.DescribeScreens());
            Assert.Equal("selling [Town Scroll][Small Health Potion][Town Scroll]", m_game.Host.Find(Chat + "Input").GetComponent<UIInput>().value);
            Click("InsertPanel/Anchor/Close");
            int mark = m_game.Mark();
            Click(Chat + "Button-Send");
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            // The sent line holds the three item ids in the order they were picked.
            Assert.Matches(@"selling .*10004.*10001.*10004", m_game.ServerLog.Substring(mark));
            // The Equipment tab shows the bag's equipment; the Useful page puts a quick phrase into the input.
            Click(Chat + "Button-Insert");
            Click("InsertPanel/Anchor/TypeGrid/Items");
            Click("InsertPanel/Anchor/RightItems/RightItemsGrid/Equipment");
            // The equipment page lists the piece by its uid, 9401, while the item list becomes
            // inactive.
            Assert.True(m_game.Host.Find("InsertPanel/Anchor/RightItems/EquipmentPanel/Mask/Child/9401").activeInHierarchy);
            Assert.False(m_game.Host.Find(Items + "10004").activeInHierarchy);
            Click("InsertPanel/Anchor/TypeGrid/Useful");
            Click("InsertPanel/Anchor/CommonPanel/Mask/Child/000");
            // The input holds exactly the picked phrase after the send on 228.
            Assert.Equal("Looking for a team!", m_game.Host.Find(Chat + "Input").GetComponent<UIInput>().value);
            // The Faces page lists the atlas's faces (a still one and an animated one); a picked face goes into the line.
            Click("InsertPanel/Anchor/TypeGrid/Face");
            Assert.NotNull(m_game.Host.Find("InsertPanel/Anchor/FacePanel/Mask/Child/&01"));
            Click("InsertPanel/Anchor/FacePanel/Mask/Child/#01#0");
            // The Furniture tab links a piece of furniture; the line comes back with the face and the piece's name.
            Click("InsertPanel/Anchor/TypeGrid/Items");
            Click("InsertPanel/Anchor/RightItems/RightItemsGrid/Furniture");
            const string Furniture = "InsertPanel/Anchor/RightItems/FurniturePanel/Mask/Child/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Furniture + "24002") != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Click(Furniture + "24001/BG");
            // The face's code and then the furniture's name follow the phrase in the input.
            Assert.Equal("Looking for a team!#01[Oak Bed]", m_game.Host.Find(Chat + "Input").GetComponent<UIInput>().value);
            Click("InsertPanel/Anchor/Close");
            // A second line needs the 10 s chat cooldown to pass again.
            m_game.Host.Seconds(10.5f);
            mark = m_game.Mark();
            Click(Chat + "Button-Send");
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            // Takes the m_content value lazily, up to m_receiverID, so the exact text the client
            // sent can be echoed back.
            string sent = System.Text.RegularExpressions.Regex.Match(m_game.ServerLog.Substring(mark), @"U2GS_ChatInfo m_channel=\d+ m_content=(.*?) m_receiverID=").Groups[1].Value;
            Assert.Matches("#01.*24001", sent);
            // Echoing the sent content as another player's line checks that the client can draw
            // its own links.
            m_game.Server.Broadcast(new GS2U_Chatinfo { m_channel = 1, m_senderName = "Ann", m_senderID = 77, m_senderLevel = 12, m_content = sent });
            UnityEngine.Transform text = m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").transform;
            Assert.True(m_game.Host.RunUntil(() => System.Array.Exists(text.GetComponentsInChildren<UILabel>(), l => l.name == "Item" && l.text == "[Oak Bed]"), 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // The face is drawn as a sprite and never left as plain text.
            Assert.Contains(text.GetComponentsInChildren<UISprite>(), s => s.spriteName == "#01"); // the face, not its code as text
            Assert.DoesNotContain(text.GetComponentsInChildren<UILabel>(), l => l.text.Contains("#01"));
            // A line whose furniture link carries its quality (as the server's line does) opens the piece's tips on a tap.
            m_game.Server.Broadcast(new GS2U_Chatinfo { m_channel = 1, m_senderName = "Bob", m_senderID = 78, m_senderLevel = 12, m_content = "<t=4>1,24002,24002</t>" });
            UILabel vase = null;
            // The assignment inside the condition keeps the label found, so its transform can be
            // used after the wait.
            Assert.True(m_game.Host.RunUntil(() => (vase = System.Array.Find(text.GetComponentsInChildren<UILabel>(), l => l.name == "Item" && l.text == "[Rose Vase]")) != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            string path = "";
            // Builds the label's path by walking parents up to ChatPanel, because the generated
            // line objects have no fixed path to write in advance.
            for (UnityEngine.Transform t = vase.transform; t.gameObject != m_game.Host.Find("ChatPanel"); t = t.parent) path = "/" + t.name + path;
            m_game.Host.Command("click ChatPanel" + path);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ItemTips/Anchor/Offset/Top/Name") == "Rose Vase", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.Host.Click("ItemTips/Anchor/Offset/ButtonClose"));
            // A rune's link asks the server for the rune by its uid; the answer opens the rune's tips.
            m_game.Server.Broadcast(new GS2U_Chatinfo { m_channel = 1, m_senderName = "Cid", m_senderID = 79, m_senderLevel = 12, m_content = "<t=6>,7001,100001</t>" });
            UILabel rune = null;
            Assert.True(m_game.Host.RunUntil(() => (rune = System.Array.Find(text.GetComponentsInChildren<UILabel>(), l => l.text == "[Force rune]")) != null, 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            path = "";
            for (UnityEngine.Transform t = rune.transform; t.gameObject != m_game.Host.Find("ChatPanel"); t = t.parent) path = "/" + t.name + path;
            mark = m_game.Mark();
            m_game.Host.Command("click ChatPanel" + path);
            Assert.True(m_game.WaitForClientMessage("U2GS_QueryRuneTips", mark), m_game.GameErrors);
            Assert.Contains("m_runeUID=7001", m_game.ServerLog.Substring(mark));
            // The answer names the same rune at level 3 with two base props; one of them must show
            // as Physical defence (288).
            var ack = new GS2U_QueryRuneTipsAck { m_runeInfo = new RuneInfo { m_runeUID = 7001, m_runeID = 100001, m_level = 3 } };
            ack.m_runeInfo.m_baseProps.Add(new BaseProp { m_prop = 136, m_value = 12 });
            ack.m_runeInfo.m_baseProps.Add(new BaseProp { m_prop = 138, m_value = 8 });
            m_game.Server.Broadcast(ack);
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("RuneTips/Top/Name") == "Force rune", 5), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.Equal("3", m_game.Label("RuneTips/Top/Level"));
            Assert.Contains(m_game.Host.Find("RuneTips/Attribute").GetComponentsInChildren<UILabel>(), l => l.text == "Physical defence");
            Assert.True(m_game.Host.Click("RuneTips/ButtonClose"));
            // Closes the chat through the panel's static method, not by a click.
            ChatPanel.Close();
        }

        /// <summary>The guild notice takes at most 100 characters; at the limit the game's tip shows.</summary>
        [Fact]
        public void TheGuildNoticeKeepsToItsLimit()
        {
            // Joining the guild and then opening its form shows MyGuildPanel.
            m_game.Server.Broadcast(new GS2U_JoinGuild_Sync { m_guildID = 7, m_guildName = "Knights" });
            m_game.Server.Broadcast(new GS2U_OpenGuildForm { m_guildID = 7, m_guildName = "Knights", m_guildLevel = 1, m_guildTitle = 9, m_memberNumber = 2, m_maxMemberNumber = 20 });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MyGuildPanel"), 5), m_game.GameErrors);
            Click("MyGuildPanel/Top/LblDesc");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChangeGuildNoticePanel"), 5), m_game.GameErrors);
            // Types 120 characters, 20 over the limit, so the tip must appear.
            Assert.True(m_game.Host.Type("ChangeGuildNoticePanel/LblDesc", new string('a', 120)));
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("The notice is at its length limit."), 5), m_game.Host.DescribeScreens());
            int mark = m_game.Mark();
            Click("ChangeGuildNoticePanel/BtnOk");
            Assert.True(m_game.WaitForClientMessage("U2GS_ChangeNotice", mark), m_game.GameErrors);
            // Exactly 100 characters are sent; the lookahead fails if a 101st follows.
            Assert.Matches("m_guildNotice=a{100}(?!a)", m_game.ServerLog.Substring(mark));
            // Closes the guild panel.
            Click("MyGuildPanel/Static/ButtonClose");
        }
    }
}
