using System.Collections.Generic;
using Network.Messages;
using Rune;
using UnityEngine;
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

        /// <summary>The rune screen opened afresh, with a bag of eight cells.</summary>
        private void OpenPanel()
        {
            m_game.Server.Broadcast(new GS2U_RuneGrid { m_playerGridCurr = 8, m_playerGridMax = 8, m_petGridCurr = 8, m_petGridMax = 8 });
            m_game.Host.RunUntil(() => RuneManager.Instance.playerGridMax == 8, 5);
            RunePanel old = m_game.Host.Screen<RunePanel>();
            if (old != null) Common.UIManager.Instance.CloseScene(old);
            m_game.Host.Frames(3);
            JobsD.Open<RunePanel>(m_game, () => RunePanel.Open());
            m_game.Host.Frames(5);
        }

        private void Runes(ushort pos)
        {
            var list = new GS2U_RuneInfoList();
            list.m_runeList.Add(new RuneInfo { m_runeUID = 7001, m_runeID = 1, m_pos = pos, m_level = 1 });
            m_game.Server.Broadcast(list);
            m_game.Host.RunUntil(() => RuneManager.Instance.GetRuneInfo(7001) != null && RuneManager.Instance.GetRuneInfo(7001).m_pos == pos, 5);
            OpenPanel();
        }

        /// <summary>Two bag runes of one kind (for a forge the first with a random property); the given tab shown.</summary>
        private void TwoBagRunes(string tab)
        {
            var list = new GS2U_RuneInfoList();
            var first = new RuneInfo { m_runeUID = 7001, m_runeID = 1, m_level = 1 };
            if (tab == "Cast") first.m_randProps.Add(new RandProp { m_indexNumber = 3, m_prop = new PropInfo() });
            list.m_runeList.Add(first);
            var second = new RuneInfo { m_runeUID = 7002, m_runeID = 1, m_level = 1 };
            if (tab == "Cast") second.m_randProps.Add(new RandProp { m_indexNumber = 4, m_prop = new PropInfo() });
            list.m_runeList.Add(second);
            m_game.Server.Broadcast(list);
            m_game.Host.RunUntil(() => RuneManager.Instance.GetRuneInfo(7002) != null, 5);
            OpenPanel();
            JobsD.Click(m_game, "RunePanel/Tab/" + tab);
        }

        private void ClickBagRune(int index)
        {
            m_game.Host.Frames(2);
            Transform grid = m_game.Host.Find("RunePanel/BgBag/Grid").transform;
            Assert.True(grid.GetChild(index).GetComponent<RuneBagItem>().runeUID != 0, "empty bag cell " + index);
            UICamera.Notify(grid.GetChild(index).gameObject, "OnClick", null);
            m_game.Host.Frames(2);
        }

        [Fact]
        public void ForgeARune()
        {
            TwoBagRunes("Cast");
            ClickBagRune(0);
            JobsD.Click(m_game, "RunePanel/Pages/Cast/LeftRuneItem2");
            ClickBagRune(1);
            JobsD.Sends(m_game, "U2GS_RuneCast", () => JobsD.Click(m_game, "RunePanel/Pages/Cast/BtnDo"));
        }

        [Fact]
        public void SmeltRunes()
        {
            TwoBagRunes("Melt");
            ClickBagRune(0);
            ClickBagRune(1);
            JobsD.Sends(m_game, "U2GS_RuneMelt", () => JobsD.Click(m_game, "RunePanel/Pages/Melt/BtnDo"));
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
