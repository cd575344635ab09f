/*
 * Checks the wire framing and message decoding, plus loading of the config tables. An encoded
 * message is read back through Framing.ReadFrame and DecodeAny, and must keep its fields and then
 * report a clean end. Malformed or truncated frames must throw, and server messages must decode by
 * id through MessageFactory. ConfigTests loads assets/config.bt from the shared fixture's root and
 * checks that a broken byte buffer is refused.
 */
using System.IO;
using Database;
using Network;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    /// <summary>The framing and message encoding that every job's messages rest on.</summary>
    [Collection("game")]
    public class ProtocolTests
    {
        [Fact]
        public void FrameCarriesIdAndBodyBothWays()
        {
            U2GS_RequestCreatePlayer sent = new U2GS_RequestCreatePlayer();
            sent.m_name = "Hero";
            sent.m_career = 2;
            // The stream holds exactly one frame, so the second ReadFrame below meets the end of
            // input.
            MemoryStream stream = new MemoryStream(Framing.Encode(sent));

            MessageType id;
            byte[] body;
            Assert.True(Framing.ReadFrame(stream, out id, out body));
            U2GS_RequestCreatePlayer got = (U2GS_RequestCreatePlayer)Framing.DecodeAny(id, body);
            Assert.Equal("Hero", got.m_name);
            Assert.Equal(sent.m_career, got.m_career);
            // At the end of the stream, with no partial frame, ReadFrame returns false rather than
            // throwing.
            Assert.False(Framing.ReadFrame(stream, out id, out body));
        }

        [Fact]
        public void BadOrCutFramesAreRefused()
        {
            // ReadFrame rejects this six-byte buffer with InvalidDataException. The cut frame
            // below ends one byte short and gives EndOfStreamException instead.
            byte[] tooShort = { 1, 0, 0, 0, 5, 0 };
            Assert.Throws<InvalidDataException>(() => Framing.ReadFrame(new MemoryStream(tooShort), out _, out _));
            byte[] frame = Framing.Encode(new U2GS_RequestCreatePlayer { m_name = "Hero" });
            byte[] cut = new byte[frame.Length - 1];
            System.Array.Copy(frame, cut, cut.Length);
            Assert.Throws<EndOfStreamException>(() => Framing.ReadFrame(new MemoryStream(cut), out _, out _));
        }

        [Fact]
        public void ServerMessagesDecodeThroughTheClientsFactory()
        {
            // The factory is initialized before DecodeFromServer turns the id and bytes back into
            // a GS2U_CreatePlayerResult.
            MessageFactory.Initialize();
            GS2U_CreatePlayerResult sent = new GS2U_CreatePlayerResult();
            sent.m_roleID = 1001;
            BaseMessage got = Framing.DecodeFromServer(sent.GetId(), sent.ToBytes());
            Assert.Equal(1001UL, ((GS2U_CreatePlayerResult)got).m_roleID);
        }
    }

    /// <summary>The config tables that the screens read, loaded from assets/config.bt.</summary>
    [Collection("game")]
    public class ConfigTests
    {
        private readonly GameFixture m_game;

        public ConfigTests(GameFixture game)
        {
            m_game = game;
        }

        [Fact]
        public void ConfigFileFillsTheTablesAndABrokenOneIsRefused()
        {
            string file = Path.Combine(m_game.Root, "assets", "config.bt");
            Assert.True(ConfigManager.GetInstance().Initialize(file));
            Assert.Equal("Experience", Cfgitem.Get(1).name);
            Assert.False(ConfigManager.GetInstance().Initialize(new byte[] { 9, 0, 0, 0 }));
            // The real file is loaded again after the refused buffer, so later tests in the shared
            // "game" collection read filled tables.
            Assert.True(ConfigManager.GetInstance().Initialize(file));
        }
    }
}
