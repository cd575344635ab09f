using System;
using System.Collections.Generic;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class DailyTests
    {
        private readonly GameFixture m_game;

        public DailyTests(GameFixture game)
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

        /// <summary>Closes what an earlier test left open, so the test starts on the main screen.</summary>
        private void Home()
        {
            foreach (UIScene scene in m_game.Host.OpenScreens())
            {
                if (scene.GetType().Name != "MainPanel" && scene.GetType().Name != "HUDPanel") Common.UIManager.Instance.CloseScene(scene, true);
            }
            m_game.Host.Frames(2);
        }

        private void See(string path, string text)
        {
            bool seen = m_game.Host.RunUntil(() => m_game.Label(path) == text, 5);
            if (!seen) JobsB.Dump(m_game, path);
            Assert.True(seen, path + " shows \"" + m_game.Label(path) + "\", not \"" + text + "\"; errors:\n" + JobsB.Errors(m_game) + "\nscreens:\n" + m_game.Host.DescribeScreens());
        }

        private void Counts(params int[] typeIdValue)
        {
            GS2U_SendPlayerDailyCountList list = new GS2U_SendPlayerDailyCountList();
            for (int i = 0; i < typeIdValue.Length; i += 3)
                list.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = (uint)typeIdValue[i], m_dailyID = typeIdValue[i + 1], m_dailyValue = typeIdValue[i + 2] });
            m_game.Server.Broadcast(list);
            m_game.Host.Frames(5);
        }

        private void OpenDaily()
        {
            m_game.Host.Find("MainPanel/TopRight/PlayMethod").SetActive(true); // TEMP until the menus land
            Click("MainPanel/TopRight/PlayMethod");
        }

        private const string DailyList = "NewDailyPanel/PanelOffset/daily/DailyList(Clone)/";

        [Fact]
        public void Job88_DailyListJoin()
        {
            Home();
            Counts(1, 2003, 1, 0, 2003, 1); // one entry of the exp map used, one bought
            OpenDaily();
            See(DailyList + "dailys/grid/0/name", "Exp Map");
            See(DailyList + "dailys/grid/0/times/playCount/value", "3/4");
            See(DailyList + "dailys/grid/1/name", "Exp Copy");
            Sends("U2GS_EnterCopyMap", () => Click(DailyList + "dailys/grid/0/btn"));
            Home();
        }

        /// <summary>The path of the daily list's row that shows this activity.</summary>
        private string Row(string name)
        {
            string row = null;
            m_game.Host.RunUntil(() =>
            {
                for (int i = 0; i < 20 && row == null; i++)
                {
                    if (m_game.Label(DailyList + "dailys/grid/" + i + "/name") == name) row = DailyList + "dailys/grid/" + i + "/";
                    if (m_game.Label(DailyList + "athletics/grid/" + i + "/name") == name) row = DailyList + "athletics/grid/" + i + "/";
                }
                return row != null;
            }, 5);
            if (row != null) return row;
            Assert.Fail("no row " + name + "; screens:\n" + m_game.Host.DescribeScreens() + JobsB.Errors(m_game));
            return null;
        }

        private void SetProp(RolebaseAttribute prop, int value)
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)prop, m_value = value });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(prop) == value, 5));
        }

        [Fact]
        public void Job89_DailyCopyEnterAndBuy()
        {
            Home();
            SetProp(RolebaseAttribute.Gold, 100);
            OpenDaily();
            Click(Row("Exp Copy") + "btn");
            See("DailyEnterPanel/PublicUI/TopLeft/PageName", "Exp Copy");
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/Label", "2/2");
            See("DailyEnterPanel/PanelOffset/Bottom1/Count/BuyCount", "2");
            Click("DailyEnterPanel/PanelOffset/Bottom1/Count/AddBtn");
            See("MessageBoxPanel/Anchor/Offset/Label", "Buy one more entry for 10 gold? 2 purchases left today.");
            Sends("U2GS_buy_action_count", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Sends("U2GS_EnterCopyMap", () => Click("DailyEnterPanel/PanelOffset/Bottom1/Single"));
            Home();
        }

        [Fact]
        public void Job91_BraveTrialsInit()
        {
            Sends("U2GS_WarriorTrialInit", () => BraveTrialsPanel.Open());
        }

        [Fact]
        public void Job92_FirstKillReward()
        {
            BraveTrialsPanel.Open();
            Sends("U2GS_WarriorFirstKillReward_Request", () => Click("BraveTrialsPanel/PanelOffset/Offset/MAPInfoBasePanel/FirstAward/Get"));
        }

        [Fact]
        public void Job99_SquareDanceQuit()
        {
            Sends("U2GS_DanceArea", () => { TSDPanel.Open(new List<uint> { 1 }); Click("TSDPanel/Anchor/QuitBtn"); });
        }

        [Fact]
        public void Job100_KingWarRank()
        {
            Sends("U2GS_RequestActivityMapRank", () => KingWarWorldRankPanel.Open(new GS2U_ActivityMapRankData()));
        }

        [Fact]
        public void Job101_BattlefieldKillRank()
        {
            GlobalUI.sharedInstance.Get<Daily.BattlePanel>(GlobalUI.GroupId.Default);
            Sends("U2GS_KillRank", () => Click("BattlePanel/Anchor/Bg"));
        }

        [Fact]
        public void Job103_AcceptLoopMission()
        {
            JobsB.SetLevel(m_game, 30);
            CycleMissionPanel.Open();
            m_game.Host.Seconds(0.6f); // the buttons wait half a second after opening
            Sends("U2GS_RequestAcceptLoopTask", () => Click("CycleMissionPanel/tfBottom/btnAccept"));
        }

        [Fact]
        public void Job104_ExpItemMallInfo()
        {
            Sends("U2GS_MallInfo", () => Common.UIManager.Instance.OpenScene<UseExpPanel>("UI/Panel/UseExpPanel/UseExpPanel", true, true));
        }

        [Fact]
        public void Job107_KingWorship()
        {
            ArenaPanel.Open();
            Sends("U2GS_RequestKingList", () => Click("ArenaPanel/PanelOffset/ContentsFrame/PlayerArenaInteraction/KingWorship_Btn"));
        }

        [Fact]
        public void Job105_ChallengeOpponent()
        {
            ArenaPanel.Open();
            GS2U_LadderTargetList list = new GS2U_LadderTargetList { m_selfInfo = new SelfBattleInfo() };
            list.m_targetList.Add(new LadderTargetInfo { m_roleID = 5000000, m_name = "Rival", m_ranksort = 3, m_career = 1, m_race = 1, m_sex = 1 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("ArenaPanel/PanelOffset/PlayerCardsShow/List/5000000/Button") != null, 5), JobsB.Errors(m_game));
            Click("ArenaPanel/PanelOffset/PlayerCardsShow/List/5000000/Button");
            Sends("U2GS_ChallengeByRoleID", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }

        [Fact]
        public void Job106_ArenaRefreshAndRecord()
        {
            // Opening the screen asks for the opponents (once per refresh cool-down).
            ArenaPanel.Open();
            Assert.True(m_game.Host.RunUntil(() => m_game.ServerLog.Contains("-> U2GS_RequestLadderTargetList"), 5));
            Sends("U2GS_RequestRecord", () => Click("ArenaPanel/PanelOffset/ContentsFrame/PlayerArenaInteraction/BattleRecord_Btn"));
        }

        [Fact]
        public void Job109_CrossArenaRank()
        {
            Sends("U2GS_RequestCrosArenaRanks", () => ArenaRankPanel.OpenCrossArenaRankPanel());
        }
    }
}
