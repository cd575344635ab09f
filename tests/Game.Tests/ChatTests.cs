using Xunit;

namespace Game.Tests
{
    /// <summary>Chat jobs (JOBS.md 24-30): the chat screen, its horn box and links.</summary>
    [Collection("game")]
    public class ChatTests
    {
        private const string Input = "ChatPanel/Anchor/Input-Panel/BtnNode/Input";
        private readonly GameFixture m_game;

        public ChatTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
        }

        private ChatPanel OpenChat(bool laba = false)
        {
            ChatPanel.Open(laba);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<ChatPanel>() != null, 5), m_game.GameErrors);
            return m_game.Host.Screen<ChatPanel>();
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

            int before = ChatManager.Instance.chatMsgCount;
            m_game.Server.Command("GS2U_Chatinfo m_channel=1 m_senderName=Other m_senderID=77 m_content=hi");
            Assert.True(m_game.Host.RunUntil(() => ChatManager.Instance.chatMsgCount == before + 1, 5));
        }
    }
}
