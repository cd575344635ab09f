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
            Assert.NotNull(MaterialCopyManager.Instance); // TEMP until the managers start with the world (p15)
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
            GS2U_CopyMapResult result = new GS2U_CopyMapResult { m_copyMapID = 2001, m_expReward = 300, m_goldReward = 50, m_second = 95 };
            result.m_dropItems.Add(new CopyMapDropItem { m_itemID = 10001, m_itemUID = 8501, m_number = 2, m_quality = 1 });
            result.m_dropItems.Add(new CopyMapDropItem { m_itemID = 10003, m_itemUID = 8502, m_number = 1, m_quality = 2 });
            m_game.Server.Broadcast(result);
            // The leave button shows once the result has played in, with the map's finish_time (30 s) counting down.
            Assert.True(m_game.Host.RunUntil(() => { UnityEngine.GameObject go = m_game.Host.Find("CopyResultPanel/Anchor/Offset/LeavePrompt"); return go != null && go.activeInHierarchy; }, 15), JobsB.Errors(m_game));
            Shows("LeavePrompt \"Leave (2");
            Shows("Past/Exp \"300\"");
            Shows("TimeRoot/Time \"1m35s\"");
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
            GS2U_MaterialInfo info = new GS2U_MaterialInfo { m_mapID = 2001, m_chapter = new chapterInfo { m_curChapter = 1, m_maxChapter = 3, m_materialVal = 500, m_headCount = 10, m_curChapterMonsterMax = 20, m_curChapterMonsterKilled = 4 } };
            info.m_towerList = new List<towerInfo> { new towerInfo { m_dataID = 1, m_type = 1, m_level = 1 }, new towerInfo { m_dataID = 2, m_type = 2, m_level = 2 }, new towerInfo { m_dataID = 3, m_type = 3, m_level = 1 } };
            m_game.Server.Broadcast(info);
            Shows("Title/Name \"Wave 1\"");
            Shows("Tower/Cure/Level \"lv.2\"");
            Shows("Monster/Number \"4/20\"");
            Click("MateriaCopyPanel/Anchor/MateriaAnchor/Tower/Hurt");
            Shows("Raise this tower for 100 gold?");
            Sends("U2GS_UpTower", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.Contains("m_dataID=1", m_game.ServerLog);
            m_game.Server.Broadcast(new GS2U_TowerInfo { m_info = new towerInfo { m_dataID = 1, m_type = 1, m_level = 2 } });
            Shows("Tower/Hurt/Level \"lv.2\"");
            Common.UIManager.Instance.CloseScene(m_game.Host.Screen<MateriaCopyPanel>());
        }

        /// <summary>Runs until the open screens show this text (a label or a tip).</summary>
        private void Shows(string text)
        {
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains(text), 5),
                "no \"" + text + "\" shown; errors:\n" + JobsB.Errors(m_game) + "screens:\n" + m_game.Host.DescribeScreens());
        }
    }
}
