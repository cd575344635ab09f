using System;
using System.Collections.Generic;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class CopyTests
    {
        private readonly GameFixture m_game;

        public CopyTests(GameFixture game)
        {
            m_game = game;
            JobsB.Begin(game);
        }

        private void Sends(string message, Action act)
        {
            JobsB.Sends(m_game, message, act);
        }

        private void Click(string path)
        {
            JobsB.Click(m_game, path);
        }

        [Fact]
        public void Job80_PickCopyStamina()
        {
            Sends("U2GS_get_copy_map_destory_time", () => JobsB.Call("CopyPanel", "Open", 2001));
            m_game.Server.Broadcast(new GS2U_action_point_info { m_value = 50 });
            Assert.True(m_game.Host.RunUntil(() => Database.Copy.actionPoint == 50, 5), JobsB.Errors(m_game));
        }

        [Fact]
        public void Job81_BuyStamina()
        {
            object panel = JobsB.Call("CopyPanel", "Open", 2001);
            panel.GetType().GetMethod("AddActionPoint").Invoke(panel, new object[] { null });
            Sends("U2GS_buy_action_point", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }

        [Fact]
        public void Job83_DevilRank()
        {
            JobsB.Call("CopyPanel", "Open", 2002);
            Sends("U2GS_QueryDevilCopyMapRankList", () => Click("CopyPanel/PanelOffset/Copy/PrevBG/ShowInfo/DevilStar/Rank"));
            m_game.Server.Broadcast(new GS2U_DevilCopyMapRankList { m_instanceGroup = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<DevilRankPanel>() != null, 5), JobsB.Errors(m_game));
        }

        [Fact]
        public void Job85_ResultLeave()
        {
            m_game.Server.Broadcast(new GS2U_CopyMapResult());
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<CopyResultPanel>() != null, 5), JobsB.Errors(m_game));
            // The leave button shows last, once the result has played in.
            m_game.Host.RunUntil(() => { UnityEngine.GameObject go = m_game.Host.Find("CopyResultPanel/Anchor/Offset/LeavePrompt"); return go != null && go.activeInHierarchy; }, 15);
            Sends("U2GS_LeaveCopyMap", () => Click("CopyResultPanel/Anchor/Offset/LeavePrompt"));
        }

        [Fact]
        public void Job86_GiveUpMoneyCopy()
        {
            MaterialCopyManager.Instance.ShowOutTip();
            Sends("U2GS_MoneyDungeonGiveup", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }

        [Fact]
        public void Job87_TowerBuff()
        {
            GS2U_MaterialInfo info = new GS2U_MaterialInfo { m_mapID = 2001, m_chapter = new chapterInfo { m_curChapter = 1, m_maxChapter = 3 } };
            info.m_towerList = new List<towerInfo> { new towerInfo { m_dataID = 1, m_type = 1, m_level = 1 } };
            m_game.Server.Broadcast(info);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<MateriaCopyPanel>() != null, 5), JobsB.Errors(m_game));
            Click("MateriaCopyPanel/Anchor/MateriaAnchor/Tower/Hurt");
            Sends("U2GS_UpTower", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }
    }
}
