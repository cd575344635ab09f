using System.Collections.Generic;
using Network.Messages;
using Rune;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rune jobs (JOBS.md rows 134-138).</summary>
    [Collection("game")]
    public class RuneTests
    {
        private readonly GameFixture m_game;

        public RuneTests(GameFixture game)
        {
            m_game = game;
            JobsD.EnterWorld(game);
        }

        private void Runes(ushort pos)
        {
            var list = new GS2U_RuneInfoList();
            list.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 1, m_pos = pos, m_level = 1 });
            m_game.Server.Broadcast(list);
            m_game.Host.RunUntil(() => RuneManager.Instance.GetRuneInfo(7001) != null && RuneManager.Instance.GetRuneInfo(7001).m_pos == pos, 5);
            JobsD.Open<RunePanel>(m_game, () => RunePanel.Open());
        }

        [Fact]
        public void EquipTheRecommendedRunes()
        {
            Runes(0);
            JobsD.Sends(m_game, "RuneEmbedOn", () => JobsD.Click(m_game, "RunePanel/BgBag/BtnTJXQ"));
            var on = new GS2U_RuneEmbedOnAck();
            on.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 1, m_pos = 1, m_level = 1 });
            m_game.Server.Broadcast(on);
            Assert.True(m_game.Host.RunUntil(() => RuneManager.Instance.GetRuneUIDs(1).Count == 1, 5), JobsD.Errors(m_game));
        }

        [Fact]
        public void RemoveAllRunes()
        {
            Runes(1);
            JobsD.Sends(m_game, "U2GS_RuneEmbedOff", () => JobsD.Click(m_game, "RunePanel/BgBag/BtnQBXX"));
            var off = new GS2U_RuneEmbedOffAck();
            off.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 1, m_pos = 0, m_level = 1 });
            m_game.Server.Broadcast(off);
            Assert.True(m_game.Host.RunUntil(() => RuneManager.Instance.GetRuneUIDs(1).Count == 0, 5), JobsD.Errors(m_game));
        }
    }
}
