using Xunit;

namespace Game.Tests
{
    /// <summary>Chat jobs (JOBS.md 24-30): the chat screen, its horn box, voice and links.</summary>
    [Collection("game")]
    public class ChatTests
    {
        private const string Input = "ChatPanel/Anchor/Input-Panel/BtnNode/Input";
        private readonly GameFixture m_game;

        public ChatTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>The world, then the chat strip on the main screen opens the chat.</summary>
        private void OpenChat()
        {
            m_game.EnterWorld();
            Assert.True(m_game.Host.Click("MainPanel/Bottom/BottomNode/Chat"), m_game.Host.DescribeScreens());
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("ChatPanel"), 5), m_game.GameErrors);
        }

        /// <summary>The texts the chat's lines show now.</summary>
        private string Shown()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (UILabel l in m_game.Host.Find("ChatPanel/Anchor/Chat-Panel/Text").GetComponentsInChildren<UILabel>())
                sb.Append(l.text).Append('|');
            return sb.ToString();
        }

        [Fact]
        public void SendOnAChannelAndShowTheAnswer()
        {
            OpenChat();
            Assert.True(m_game.Host.Type(Input, "hello all"));
            int mark = m_game.Mark();
            Assert.True(m_game.Host.Click("ChatPanel/Anchor/Input-Panel/BtnNode/Button-Send"), m_game.Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_ChatInfo", mark), m_game.GameErrors);
            Assert.Contains("hello all", m_game.ServerLog.Substring(mark));

            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Ann m_senderID=77 m_senderLevel=12 m_content=hi");
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Bob m_senderID=78 m_senderLevel=13 m_content=yo");
            Assert.True(m_game.Host.RunUntil(() => Shown().Contains("Bob"), 5), Shown() + m_game.GameErrors);
            Assert.Matches(@"Ann\|[^|]*hi", Shown());
            Assert.Matches(@"Bob\|[^|]*yo", Shown());
            Assert.Matches(@"^\d{4}-\d\d-\d\d$", m_game.Label("ChatPanel/Anchor/Time/Day"));
            ChatPanel.Close();
        }
    }
}
