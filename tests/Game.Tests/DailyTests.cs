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
