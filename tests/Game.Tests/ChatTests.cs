/*
 * These xUnit tests drive the game's chat screen through a shared game fixture: they click, type
 * and send raw press and drag events to named screen objects. They push server messages with
 * Command or Broadcast, and they check what the client sent by reading the server log from a mark
 * onward. They cover channel sending and its cooldown, the horn box and buying horns, voice clips,
 * and the guild, copy and team links. Every test in the "game" collection shares one fixture, so
 * tests put level, diamonds, horns, input text, the selected tab and the open chat screen back
 * before they end.
 */
using Xunit;

namespace Game.Tests
{
    /// <summary>Chat jobs: the chat screen, its horn box, voice and links.</summary>
    [Collection("game")]
    public class ChatTests
    {
        /// <summary>
        /// Path of the chat's text input, which several tests type into and one reads back.
        /// </summary>
        private const string Input = "ChatPanel/Anchor/Input-Panel/BtnNode/Input";
        /// <summary>
        /// One fixture instance, shared by all tests in the "game" collection, so game state set
        /// here outlives each test.
        /// </summary>
        private readonly GameFixture m_game;

        public ChatTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>The world, then the chat strip on the main screen opens the chat.</summary>
        private void OpenChat()
        {
            // Enters the world first because the chat strip lives on the main screen.
            m_game.EnterWorld();
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChatPanel"), 5), m_game.GameErrors);
            // Gives the newly opened panel two frames before the tests read its labels.
            m_game.Host.Frames(2);
        }

        /// <summary>The texts the chat's lines show now.</summary>
        private string Shown()
        {
            // Joins every label text under the line list with a '|' after each one. A pattern such
            // as Ann\|[^|]*hi then means the label right after "Ann" contains "hi": "Ann|hi|"
            // matches, but "Ann|x|hi|" does not.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (UILabel l in m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").GetComponentsInChildren<UILabel>())
                sb.Append(l.text).Append('|');
            return sb.ToString();
        }

        [Fact]
        public void SendOnAChannelAndShowTheAnswer()
        {
            OpenChat();
            // The channel tabs and the send button say what they are.
            Assert.Equal("World", m_game.Label("ChatPanel/Anchor/Channel-Grid/B_WORLD/Label"));
            Assert.Equal("System", m_game.Label("ChatPanel/Anchor/Channel-Grid/F_SYSTEM/Label"));
            Assert.Equal("Send", m_game.Label("ChatPanel/Anchor/Input-Panel/BtnNode/Button-Send/Label"));
            Assert.True(m_game.Host.Type(Input, "hello all"));
            // The mark is an offset into ServerLog, so Substring(mark) sees only what was logged
            // after this point.
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Input-Panel/BtnNode/Button-Send"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            Assert.Contains("hello all", m_game.ServerLog.Substring(mark));
            // A second line at once waits out the cooldown, with the game's tip.
            Assert.True(m_game.Host.Type(Input, "again"));
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Input-Panel/BtnNode/Button-Send"));
            Assert.True(Shows("Too soon: wait a few seconds and try again."), m_game.Host.DescribeScreens());

            // Two lines are pushed on the same channel, and the wait below is for the later one,
            // Bob, so both should be listed before the patterns are checked.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=hi");
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Bob m_senderID=78 m_senderLevel=13 m_content=yo");
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("Bob"), 5), Shown() + m_game.GameErrors);
            Assert.Matches(@"Ann\|[^|]*hi", Shown());
            Assert.Matches(@"Bob\|[^|]*yo", Shown());
            Assert.False(m_game.Host.Find("ChatPanel/Anchor/ItemClone").activeInHierarchy); // no blank line from the line template
            // Requires the day label to have the form four digits, dash, two digits, dash, two
            // digits.
            Assert.Matches(@"^\d{4}-\d\d-\d\d$", m_game.Label("ChatPanel/Anchor/Time/Day"));
            // The server's refusal shows on the System page.
            m_game.Server.Command("GS2U_ChatErrorResult m_reason=-7");
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/F_SYSTEM"));
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("The player is not online."), 5), Shown() + m_game.GameErrors);
            Assert.Equal("You cannot speak in System chat yet.", m_game.Label("ChatPanel/Anchor/Input-Panel/Notice"));
            Assert.False(m_game.Host.Find("ChatPanel/Anchor/Channel-Grid/B_WORLD").GetComponent<UIToggle>().value); // one page lit
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/A_ALL"));
            Assert.Equal("You cannot speak in All chat yet.", m_game.Label("ChatPanel/Anchor/Input-Panel/Notice"));
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("Bob"), 5), Shown()); // every channel's lines
            // More World lines than the 20 shown: dragging the lines brings back older ones.
            for (int i = 0; i < 30; i++)
                m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Cy m_senderID=79 m_senderLevel=14 m_content=line" + i);
            // The condition is never true, so this just runs the game for one second and ignores
            // the result.
            m_game.Host.RunUntil(() => false, 1); // the lines come in
            // The click is not asserted, because the World tab may already be selected.
            m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/B_WORLD");
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("line29"), 5), Shown() + m_game.GameErrors);
            // The pattern matches only a one-digit line number followed by '[', so no match means
            // line0 to line9 are not listed.
            Assert.DoesNotMatch(@"line\d\[", Shown()); // the newest 20, line10 to line29
            UnityEngine.GameObject drag = m_game.Host.Find("ChatPanel/Anchor/Bg/Boder");
            UICamera.Notify(drag, "OnPress", true);
            UICamera.Notify(drag, "OnDrag", new UnityEngine.Vector2(0, -600));
            UICamera.Notify(drag, "OnPress", false);
            Assert.True(m_game.Host.RunUntil(() => System.Text.RegularExpressions.Regex.IsMatch(Shown(), @"line\d\["), 5), Shown() + m_game.GameErrors);
            // Closes the screen so the next test starts with chat closed.
            ChatPanel.Close();
        }

        /// <summary>The server sets the player's level.</summary>
        private void Level(int level)
        {
            // Builds the server command from the local player's code and the wanted level, with
            // the experience reset to 0 of 1000.
            m_game.Server.Command("GS2U_PlayerLevelUp m_code=" + GameUtil.GetLocalPlayer().code + " m_level=" + level + " m_curExp=0 m_maxExp=1000");
            // Waits until the client's own level property shows the new value, for at most five
            // seconds.
            Assert.True(m_game.Host.RunUntil(() => GameUtil.GetLocalPlayer().GetProp_Level() == level, 5));
        }

        /// <summary>The server raises the player to level 30 (horns open at 10) and gives two horns.</summary>
        private void LevelAndHorns()
        {
            Level(30);
            // Puts two horns (item 10005) in the bag under UID 9105, which the tests later remove
            // with GS2U_DeleteGoods.
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = new Network.Messages.NormalItemInfo
                { m_itemUID = 9105, m_itemID = 10005, m_number = 2, m_containerType = 1, m_index = 5 } });
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10005) == 2, 5), m_game.GameErrors);
        }

        [Fact]
        public void SendAHornMessage()
        {
            // Enters the world before LevelAndHorns, which needs the local player.
            m_game.EnterWorld();
            LevelAndHorns();
            OpenChat();
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Input-Panel/BtnNode/Button-LaBa"));
            // The horn box shows the two horns that LevelAndHorns gave.
            Assert.Equal("X2", m_game.Label("ChatPanel/Center/LABA/LABACount"));
            Assert.Equal("Send horn", m_game.Label("ChatPanel/Center/LABA/Send/Label"));
            Assert.True(m_game.Host.Type("ChatPanel/Center/LABA/InputLab", "sale today"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ChatPanel/Center/LABA/Send"));
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            // The trailing space stops a longer channel number that starts with 9 from matching.
            Assert.Contains("m_channel=9 ", m_game.ServerLog.Substring(mark));
            Assert.Contains("sale today", m_game.ServerLog.Substring(mark));

            m_game.Server.Command("GS2U_Chatinfo m_channel=5 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=first");
            m_game.Server.Command("GS2U_Chatinfo m_channel=5 m_senderName=Bob m_senderID=78 m_senderLevel=13 m_content=second");
            // The first channel-5 line should open the horn tip panel showing its text.
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("LabaTipsPanel"), 5), m_game.GameErrors);
            Assert.Contains("first", m_game.Label("LabaTipsPanel/Anchor/Offset/Panel/Describe(Clone)"));
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/G_LABA"));
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("second"), 5), Shown() + m_game.GameErrors);
            Assert.Matches(@"Ann\|[^|]*first", Shown());
            // Restores the World tab, the closed screen, an empty bag and level 1 for later tests
            // that share the fixture.
            m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/B_WORLD");
            ChatPanel.Close();
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9105");
            Level(1);
        }

        /// <summary>Runs until a screen shows this text (a tip); false after 5 s.</summary>
        private bool Shows(string text)
        {
            return m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5);
        }

        [Fact]
        public void BuyAHornFromTheChat()
        {
            m_game.EnterWorld();
            LevelAndHorns();
            // With no diamonds and no horns (next two steps), a horn send must offer to buy one,
            // and the buy must fail.
            Diamonds(0);
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9105");
            Assert.True(m_game.Host.RunUntil(() => Goods.BackpackInfoManager.Instance.GetItemCountInBag(10005) == 0, 5));
            OpenChat();
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/G_LABA"));
            // The cooldown after another send lets the next one through after 10 s.
            Assert.True(m_game.Host.Type(Input, "who sells"));
            // Clicks Send each frame and checks for the tip, for up to 12 seconds. This covers the
            // 10-second cooldown left by a send in another test.
            Assert.True(m_game.Host.RunUntil(() => { m_game.Host.Click("ChatPanel/Anchor/Input-Panel/BtnNode/Button-Send"); return Shows("You have no horn. Buy one?"); }, 12), m_game.Host.DescribeScreens());
            // The message box button opens the shop detail for the horn.
            Assert.True(m_game.Host.Click("MessageBoxPanel/Anchor/Offset/Button"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ShopDetailPanel"), 5), m_game.GameErrors);
            Assert.Equal("Horn", m_game.Label("ShopDetailPanel/Anchor/Name"));
            // The total starts at 10 for one horn.
            Assert.Equal("10", m_game.Label("ShopDetailPanel/Anchor/Total"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ShopDetailPanel/Anchor/BtnBuy"));
            Assert.True(Shows("Not enough diamonds."), m_game.Host.DescribeScreens());
            // A 0.5-second wait that must find no buy message, since the purchase was refused
            // locally.
            Assert.False(m_game.WaitForClientMessage("U2GS_ConvenientBuyItem", mark, 0.5f));

            // With 100 diamonds the buy can go through. One add raises the total from 10 to 20,
            // which matches m_buynumber=2.
            Diamonds(100);
            Assert.True(m_game.Host.Click("ShopDetailPanel/Anchor/BtnAdd"));
            Assert.Equal("20", m_game.Label("ShopDetailPanel/Anchor/Total"));
            Assert.True(m_game.Host.Click("ShopDetailPanel/Anchor/BtnBuy"));
            Assert.True(m_game.WaitForClientMessage("U2GS_ConvenientBuyItem", mark), m_game.GameErrors);
            Assert.Contains("m_buynumber=2 m_itemid=10005", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = new Network.Messages.NormalItemInfo
                { m_itemUID = 9105, m_itemID = 10005, m_number = 2, m_containerType = 1, m_index = 5 } });
            // Horns arriving in the bag should update the count on the horn button to 2.
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("ChatPanel/Anchor/Input-Panel/BtnNode/Button-LaBa/Count") == "2", 5));
            m_game.Host.Click("ChatPanel/Anchor/Channel-Grid/B_WORLD");
            ChatPanel.Close();
            // Restores an empty bag, no diamonds and level 1 for later tests.
            m_game.Server.Command("GS2U_DeleteGoods m_itemUID=9105");
            Diamonds(0);
            Level(1);
        }

        [Fact]
        public void SendAndPlayAVoiceMessage()
        {
            OpenChat();
            UnityEngine.GameObject voice = m_game.Host.Find("ChatPanel/Anchor/Input-Panel/BtnNode/Voice");
            // A short press gets the game's tip and sends nothing.
            int mark = m_game.Mark();
            UICamera.Notify(voice, "OnPress", true);
            // A 1.5-second hold is under the 2 seconds the tip asks for.
            m_game.Host.Seconds(1.5f);
            UICamera.Notify(voice, "OnPress", false);
            Assert.True(Shows("The recording is too short: it must last more than 2 s."), m_game.Host.DescribeScreens() + m_game.GameErrors);
            // A hold of three seconds sends the clip and announces it on the channel.
            UICamera.Notify(voice, "OnPress", true);
            // A 3.6-second hold clears the 2-second minimum.
            m_game.Host.Seconds(3.6f);
            UICamera.Notify(voice, "OnPress", false);
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatVoice", mark), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            // About three seconds of 16 kHz samples: ten or more blocks of 10 KB (more on a loaded machine).
            Assert.Matches(@"U2GS_ChatVoice m_channel=1 m_count=1[0-9] m_index=1 ", m_game.ServerLog.Substring(mark));

            // Another player's voice line: its speaker fetches the clip (two blocks, a second) and plays it.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=<t=8>77,4,5</t>");
            UnityEngine.Transform text = m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").transform;
            UnityEngine.GameObject speaker = null;
            // The lambda stores the found object in speaker while polling for an active "Audio"
            // node in the line list.
            Assert.True(m_game.Host.RunUntil(() => (speaker = FindChild(text, "Audio")) != null, 5), Shown() + m_game.GameErrors);
            mark = m_game.Mark();
            UICamera.Notify(speaker, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_ReqChatVoice", mark), m_game.GameErrors);
            // The fetch request must carry key 5 and player 77.
            Assert.Contains("m_key=5 m_playerID=77", m_game.ServerLog.Substring(mark));
            for (int i = 1; i <= 2; i++)
                m_game.Server.Broadcast(new Network.Messages.GS2U_RespChatVoice { m_playerID = 77, m_key = 5, m_count = 2, m_index = i, m_data = new System.Collections.Generic.List<byte>(new byte[16000]) });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("AudioPlayPanel"), 5), m_game.GameErrors);
            ChatPanel.Close();
        }

        [Fact]
        public void VoiceWaitsOutItsCooldown()
        {
            OpenChat();
            UnityEngine.GameObject voice = m_game.Host.Find("ChatPanel/Anchor/Input-Panel/BtnNode/Voice");
            // Waits 11 seconds, so any 10-second voice wait left by an earlier test is over.
            m_game.Host.Seconds(11f); // an earlier clip's wait is over
            int mark = m_game.Mark();
            UICamera.Notify(voice, "OnPress", true);
            m_game.Host.Seconds(3.6f);
            UICamera.Notify(voice, "OnPress", false);
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatVoice", mark), m_game.GameErrors);
            m_game.Host.Seconds(2f); // its blocks go out
            // A second clip at once: the game asks the player to wait and sends nothing.
            mark = m_game.Mark();
            UICamera.Notify(voice, "OnPress", true);
            // The wait tip shows while the button is still pressed, before any recording ends.
            Assert.True(Shows("You can send voice again in 10s"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            m_game.Host.Seconds(3.6f);
            UICamera.Notify(voice, "OnPress", false);
            m_game.Host.Seconds(1f);
            // After the release and one more second, the log since the mark must hold no voice
            // message.
            Assert.DoesNotContain("U2GS_ChatVoice", m_game.ServerLog.Substring(mark));
            // Counting from the first clip's send, 2 + 3.6 + 1 + 6 = 12.6 seconds pass, which is
            // more than the 10-second wait.
            m_game.Host.Seconds(6f); // the wait ends for the next test
            ChatPanel.Close();
        }

        [Fact]
        public void ActOnChatLinks()
        {
            m_game.EnterWorld();
            // A player in no guild (the server says so).
            m_game.Server.Command("GS2U_JoinGuild_Sync m_guildID=0");
            // Waits until the client's guild manager holds guild 0.
            Assert.True(m_game.Host.RunUntil(() => Guild.GuildManager.Instance.guildID == 0, 5));
            OpenChat();
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=<t=11>,Dragons,42</t>");
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("[Dragons]"), 5), Shown() + m_game.GameErrors);
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Dee m_senderID=79 m_senderLevel=13 m_content=welcome");
            UnityEngine.Transform text = m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").transform;
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("welcome"), 5), Shown() + m_game.GameErrors);
            // The guild link asks to join that guild.
            UILabel link = System.Array.Find(text.GetComponentsInChildren<UILabel>(), l => l.text.Contains("[Dragons]"));
            Assert.NotNull(link);
            int mark = m_game.Mark();
            // Clicked as the launcher's player does, by its path (whose rich-text node is "New Game Object").
            string path = "";
            // Walks up from the label to the ChatPanel object and puts each name in front. A label
            // at A/B under ChatPanel gives "/A/B", and the command becomes "click ChatPanel/A/B".
            for (UnityEngine.Transform t = link.transform; t.gameObject != m_game.Host.Find("ChatPanel"); t = t.parent) path = "/" + t.name + path;
            m_game.Host.Command("click ChatPanel" + path);
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestJoinGuild", mark), m_game.GameErrors);
            Assert.Contains("m_guildID=42", m_game.ServerLog.Substring(mark));
            // A line's channel icon copies the line into the input (and reports it while the copy-chat achievement is open).
            m_game.Server.Command("GS2U_AchieveSchedule m_achieveID=4 m_scheduleCompleteID=0 m_scheduleCompleteNum=0 m_scheduleRewardID=0");
            Assert.True(m_game.Host.RunUntil(() => !Singleton<AchievementManager>.Instance.AchieveIsComplete(4), 5));
            // FindLast picks the newest "Dee" name label. Its parent's "Sprite" child is the
            // channel icon that gets the click.
            UILabel name = System.Array.FindLast(text.GetComponentsInChildren<UILabel>(), l => l.text == "Dee");
            mark = m_game.Mark();
            UICamera.Notify(name.transform.parent.Find("Sprite").gameObject, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_CopyChat", mark), m_game.GameErrors);
            // The copy puts the line's text into the chat input.
            Assert.Equal("welcome", m_game.Host.Find(Input).GetComponent<UIInput>().value);
            // A team link asks to join that leader's team.
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Cid m_senderID=70 m_senderLevel=20 m_content=<t=9>2001,70,</t>");
            UILabel team = null;
            // Polls for a label containing "[Join the team]" and stores it in team for the click
            // below.
            Assert.True(m_game.Host.RunUntil(() => (team = System.Array.Find(text.GetComponentsInChildren<UILabel>(), l => l.text.Contains("[Join the team]"))) != null, 5), Shown());
            mark = m_game.Mark();
            UICamera.Notify(team.gameObject, "OnClick", null);
            Assert.True(m_game.WaitForClientMessage("U2GS_TeamOp", mark), m_game.GameErrors);
            // The team request must carry operate type 3 and the sender's id, 70.
            Assert.Contains("m_operateType=3 m_operatedID=70", m_game.ServerLog.Substring(mark));
            // Clears the copied text so the input starts empty in later tests.
            m_game.Host.Type(Input, "");
            ChatPanel.Close();
        }

        /// <summary>
        /// Returns the first object named name, in the order GetComponentsInChildren gives, that is
        /// active in the hierarchy. The search includes t itself. It returns null if there is none,
        /// which lets RunUntil poll it.
        /// </summary>
        private static UnityEngine.GameObject FindChild(UnityEngine.Transform t, string name)
        {
            foreach (UnityEngine.Transform c in t.GetComponentsInChildren<UnityEngine.Transform>())
                if (c.name == name && c.gameObject.activeInHierarchy) return c.gameObject;
            return null;
        }

        /// <summary>The server sets the player's diamonds.</summary>
        private void Diamonds(int n)
        {
            // Builds one money change for the local player that sets diamonds to n, puts it in a
            // GS2U_MoneyChanges and broadcasts it. It then waits until the persistent Diamond
            // property reads n.
            Network.Messages.MoneyChanges money = new Network.Messages.MoneyChanges { m_code = GameUtil.GetLocalPlayer().code };
            money.m_moneys.Add(new Network.Messages.MoneyInit { m_moneyType = (int)WealthType.Diamond, m_value = n });
            Network.Messages.GS2U_MoneyChanges changes = new Network.Messages.GS2U_MoneyChanges();
            changes.m_changes.Add(money);
            m_game.Server.Broadcast(changes);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) == n, 5));
        }
    }
}
