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
            GuildTestHelpers.Begin(game);
        }

        private void Sends(string message, Action act)
        {
            GuildTestHelpers.Sends(m_game, message, act);
        }

        private void Click(string path)
        {
            GuildTestHelpers.Click(m_game, path);
        }

        /// <summary>The System menu's Copy button; the server answers the stamina the screen asks for
        /// (a new role's full 120), then tells it another.</summary>
        private void OpenCopies(int stamina)
        {
            foreach (UIScene scene in m_game.Host.OpenScreens())
                if (scene is CopyPanel || scene is DevilRankPanel || scene is MessageBoxPanel) Common.UIManager.Instance.CloseScene(scene);
            m_game.Host.Seconds(1.6f);
            Click("MainPanel/BottomLeft/System");
            Sends("U2GS_get_action_point_info", () => Click("MainMenuPanel/Anchor/Grid/Copy"));
            Assert.Contains("-> U2GS_get_copy_map_destory_time", m_game.ServerLog);
            Shows("PublicUI/TopRight/Vitality/Value \"120\"");
            m_game.Host.Frames(3); // the screen asks twice as it opens: both answers in
            m_game.Server.Broadcast(new GS2U_action_point_info { m_value = stamina });
            Shows("PublicUI/TopRight/Vitality/Value \"" + stamina + "\"");
            Shows("\"A quiet copy one adventurer clears alone.\"");
            m_game.Host.Seconds(0.5f); // the screen selects its first copy 0.2 s after opening
        }

        /// <summary>Clicks the row of the copy list that shows this text.</summary>
        private void ClickCopy(string text)
        {
            foreach (UILabel label in m_game.Host.Find("CopyPanel/PanelOffset/Copy/Copys/List/Grid").GetComponentsInChildren<UILabel>())
            {
                if (label.text != text || !label.gameObject.activeInHierarchy) continue;
                UICamera.Notify(label.transform.parent.parent.gameObject, "OnClick", null);
                m_game.Host.Frames(2);
                return;
            }
            Assert.Fail("no copy " + text + " listed");
        }

        private void Diamonds(int value)
        {
            GS2U_PropSync sync = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Diamond, m_value = value });
            sync.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.BindDiamond, m_value = 0 });
            m_game.Server.Broadcast(sync);
            Assert.True(m_game.Host.RunUntil(() => PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Diamond) == value
                && PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond) == 0, 5));
        }

        [Fact]
        public void PickAndEnterCopy()
        {
            m_game.Server.Broadcast(new GS2U_DevilCopyMapStarList { m_starList = new List<DevilCopyMapStarInfo> { new DevilCopyMapStarInfo { m_instanceGroup = 2, m_star = 0 } } });
            OpenCopies(50);
            Assert.False(m_game.Host.Find("CopyPanel/PanelOffset/Copy/Copys/CopyClone").activeInHierarchy); // the row template stays hidden
            // The devil copy's ranked difficulty (no star yet: its first map) asks for the best clear; the server's 100 s is graded rank 2 (dungeonschallenge: 60/120/180/300 s).
            ClickCopy("The devil tower, first floor.");
            Click("CopyPanel/PanelOffset/Difficultys/Grid/Diff4");
            m_game.Server.Broadcast(new GS2U_RequestTargetCopyMapScore { m_targetCopyMapID = 2104, m_highestScore = 100 });
            Shows("PrevBG/gradeSprite sprite rank_2");
            // Only the picked difficulty and the picked copy show their lit face (Sel).
            Assert.True(m_game.Host.Find("CopyPanel/PanelOffset/Difficultys/Grid/Diff4/Sel").activeInHierarchy);
            Assert.False(m_game.Host.Find("CopyPanel/PanelOffset/Difficultys/Grid/Diff1/Sel").activeInHierarchy);
            ClickCopy("A quiet copy one adventurer clears alone.");
            int lit = 0;
            foreach (UnityEngine.Transform row in m_game.Host.Find("CopyPanel/PanelOffset/Copy/Copys/List/Grid").transform)
                if (row.gameObject.activeSelf && row.Find("Sel").gameObject.activeSelf) lit++;
            Assert.Equal(1, lit);
            Assert.Equal("Normal", m_game.Label("CopyPanel/PanelOffset/Difficultys/Grid/Diff1/Sel/Text")); // its one difficulty, picked
            Click("CopyPanel/PanelOffset/Copy/Enter");
            Shows("Enter the copy[ Mossy Hollow ]?");
            Sends("U2GS_EnterCopyMap", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.Contains("m_copyMapID=2003", m_game.ServerLog);
            Click("CopyPanel/PublicUI/TopLeft/Close");
            // The server moves the hero into the copy; its world map (the map name) marks the hero.
            ChangeMap(2003);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("WorldMap") || (m_game.Host.Click("MainPanel/TopRight/MapName") && false), 10), GuildTestHelpers.Errors(m_game));
            Shows("CurrentMap_Mod/Component_Hero/Hero_Name \"Hero\"");
            Assert.DoesNotContain("Could not read the map", m_game.Host.DescribeScreens()); // its size is listed
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            Click("WorldMap/CenterAnchor/Close_Btn");
            ChangeMap(1);
        }

        [Fact]
        public void BuyStamina()
        {
            // Too little stamina for the copy (5): entering offers stamina first; with no diamonds, the game's tip.
            Diamonds(0);
            OpenCopies(2);
            Shows("PublicUI/TopRight/Vitality/Value \"2\"");
            ClickCopy("A quiet copy one adventurer clears alone.");
            Click("CopyPanel/PanelOffset/Copy/Enter");
            Shows("Not enough diamonds: 20 are needed.");
            Click("MessageBoxPanel/Anchor/Offset/Button2");
            Diamonds(100);
            Click("CopyPanel/PublicUI/TopRight/Vitality/Add");
            Shows("Spend 20 diamonds on 20 stamina?");
            Sends("U2GS_buy_action_point", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            m_game.Server.Broadcast(new GS2U_action_point_info { m_value = 22 });
            Shows("PublicUI/TopRight/Vitality/Value \"22\"");
            // An entry of the Exp Copy bought: the server's count redraws the open screen's entries.
            GS2U_PropSync gold = new GS2U_PropSync { m_code = GameUtil.GetLocalPlayer().code };
            gold.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.Gold, m_value = 100 });
            m_game.Server.Broadcast(gold);
            GS2U_SendPlayerDailyCountList counts = new GS2U_SendPlayerDailyCountList();
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = 1, m_dailyID = 2004, m_dailyValue = 0 });
            counts.m_playerDailyCountList.Add(new PlayerDailyCount { m_dailyType = 106, m_dailyID = 2004, m_dailyValue = 0 });
            m_game.Server.Broadcast(counts);
            m_game.Host.Frames(3);
            ClickCopy("Waves of monsters for experience.");
            Shows("ShowInfo/Count \"[FFFF00]2[-]/2\"");
            Click("CopyPanel/PanelOffset/Copy/PrevBG/ShowInfo/AddTimesButton");
            Sends("U2GS_buy_action_count", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.Contains("m_copyMapID=2004", m_game.ServerLog);
            counts.m_playerDailyCountList[0].m_dailyValue = 1;
            counts.m_playerDailyCountList[1].m_dailyValue = 1;
            m_game.Server.Broadcast(counts);
            Shows("ShowInfo/Count \"[FFFF00]2[-]/3\"");
            // The stamina value tapped: the server's stamina and the countdown to the next point, running.
            Sends("U2GS_get_action_point_info", () => Click("CopyPanel/PublicUI/TopRight/Vitality/Value"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("AddPointCountDownPanel/Point") == "120", 5), m_game.Host.DescribeScreens());
            string time = m_game.Label("AddPointCountDownPanel/Time");
            Assert.NotEqual("00:00", time);
            m_game.Host.Seconds(2);
            Assert.True(string.CompareOrdinal(m_game.Label("AddPointCountDownPanel/Time"), time) < 0, time + " then " + m_game.Label("AddPointCountDownPanel/Time"));
            Click("AddPointCountDownPanel/BtnClose");
            Click("CopyPanel/PublicUI/TopLeft/Close");
        }

        private static CopyMapRankInfo Rank(ushort star, params string[] members)
        {
            CopyRankTeamInfo team = new CopyRankTeamInfo { m_time = 1700000000, m_leader = new CopyRankTeamMemberInfo { m_roleName = members[0] }, m_membersList = new List<CopyRankTeamMemberInfo>() };
            foreach (string m in members) team.m_membersList.Add(new CopyRankTeamMemberInfo { m_roleName = m });
            return new CopyMapRankInfo { m_copyMapID = 2103u + star, m_star = star, m_teamList = new List<CopyRankTeamInfo> { team } };
        }

        [Fact]
        public void DevilRank()
        {
            // Two stars earned: the devil slot offers the third star's map, and the rewards list the stars to come first.
            DevilCopyMapStarInfo earned = new DevilCopyMapStarInfo { m_instanceGroup = 2, m_star = 2 };
            m_game.Server.Broadcast(new GS2U_DevilCopyMapStarList { m_starList = new List<DevilCopyMapStarInfo> { earned } });
            OpenCopies(50);
            ClickCopy("The devil tower, first floor.");
            Shows("Diff1/BG/Text \"Normal\"");
            Shows("Diff2/BG/Text \"Hard\"");
            Shows("Diff4/BG/Text \"Devil\"");
            Click("CopyPanel/PanelOffset/Difficultys/Grid/Diff4");
            Shows("Difficultys/Grid/Diff1 toggle off");
            Shows("DevilStar/Star \"3\"");
            Click("CopyPanel/PanelOffset/Copy/PrevBG/ShowInfo/DevilStar/Reward");
            Shows("Rewards/Item0/Text \"3-star reward\"");
            Shows("Rewards/Item0/List/Slot0/Item(Clone)/Num \"4\"");
            Shows("Rewards/Item02/Text \"4-star reward\"");
            Shows("Rewards/Item03/Text \"1-star reward\"");
            Shows("Rewards/Item04/Text \"2-star reward\"");
            Assert.False(m_game.Host.Find("DevilRewardPanel/Rewards/Item0/Get").activeSelf);
            Assert.True(m_game.Host.Find("DevilRewardPanel/Rewards/Item04/Get").activeSelf);
            Click("DevilRewardPanel/Close");
            Sends("U2GS_QueryDevilCopyMapRankList", () => Click("CopyPanel/PanelOffset/Copy/PrevBG/ShowInfo/DevilStar/Rank"));
            Assert.Contains("m_instanceGroup=2", m_game.ServerLog);
            GS2U_DevilCopyMapRankList list = new GS2U_DevilCopyMapRankList { m_instanceGroup = 2 };
            list.m_rankList = new List<CopyMapRankInfo> { Rank(4, "Ann", "Cid", "Dan", "Eve"), Rank(2, "Bea") };
            m_game.Server.Broadcast(list);
            Shows("Title/Text \"Ranking: The devil himself; each clear earns a star.\"");
            // Each row shows its own team: a full team's four names; the one-member team's row has no second name.
            Shows("Ranks/Item0/Members/M0 \"Ann\"");
            Shows("Ranks/Item0/Members/M1 \"Cid\"");
            Shows("Ranks/Item0/Members/M2 \"Dan\"");
            Shows("Ranks/Item0/Members/M3 \"Eve\"");
            Shows("Ranks/Item0/Star \"4\"");
            Shows("Ranks/Item0/TimeDay \"2023-11-14\"");
            Shows("Ranks/Item0(Clone)/Members/M0 \"Bea\"");
            Shows("Ranks/Item0(Clone)/Star \"2\"");
            Assert.DoesNotContain("Item0(Clone)/Members/M1", m_game.Host.DescribeScreens());
            Assert.NotEqual(m_game.Host.Find("DevilRankPanel/Ranks/Item0").transform.localPosition.y, m_game.Host.Find("DevilRankPanel/Ranks/Item0(Clone)").transform.localPosition.y); // the rows lie apart
            // Asked again while open: a shorter list hides the rows past its teams, an empty one hides them all.
            Sends("U2GS_QueryDevilCopyMapRankList", () => Click("CopyPanel/PanelOffset/Copy/PrevBG/ShowInfo/DevilStar/Rank"));
            list.m_rankList = new List<CopyMapRankInfo> { Rank(3, "Fay") };
            m_game.Server.Broadcast(list);
            Shows("Ranks/Item0/Members/M0 \"Fay\"");
            Assert.DoesNotContain("Bea", m_game.Host.DescribeScreens());
            m_game.Server.Broadcast(new GS2U_DevilCopyMapRankList { m_instanceGroup = 2 });
            Assert.True(m_game.Host.RunUntil(() => !m_game.Host.DescribeScreens().Contains("Fay"), 5), m_game.Host.DescribeScreens());
            foreach (UIScene scene in m_game.Host.OpenScreens())
                if (scene is CopyPanel || scene is DevilRankPanel) Common.UIManager.Instance.CloseScene(scene);
        }

        /// <summary>The server moves the hero to a map; returns once the hero is in it.</summary>
        private void ChangeMap(int mapId)
        {
            m_game.Server.Command("Any_ChangeMap m_mapId=" + mapId + " m_x=20 m_y=20 m_lineID=1");
            Assert.True(m_game.Host.RunUntil(() => m_game.InWorld && PelnoTra.WorldState.activeScene != null && PelnoTra.WorldState.activeScene.mapId == mapId && GameUtil.GetLocalPlayer() != null, 15), GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void CopyProgress()
        {
            // In a copy that shows its progress (checkpoint_information 1), the server's progress opens the progress screen.
            ChangeMap(2001);
            GS2U_CopyMapProcess process = new GS2U_CopyMapProcess { m_allSchedule = 2, m_curSchedule = 1 };
            process.m_scheduleList.Add(new CopyObj { m_targetType = 1, m_targetID = 1, m_allNumber = 5, m_curNumber = 2 });
            process.m_scheduleList.Add(new CopyObj { m_targetType = 1, m_targetID = 2, m_allNumber = 1, m_curNumber = 0 });
            Sends("U2GS_RequestGoddessCode", () => m_game.Server.Broadcast(process));
            Shows("Offset/Head \"Goblin Cave\"");
            Shows("Grid/0/Target \"Kill Green Slime\"");
            Shows("Grid/1/Process \"0/1\"");
            Shows("Offset/process \"1/2\"");
            // The progress tab and title carry their captions in a copy too (a planes map gives its own).
            Assert.Equal("Progress", m_game.Label("CopyProcessPanel/Anchor/ToggleGroup/process/Check/Label"));
            Assert.Equal("Copy progress", m_game.Label("CopyProcessPanel/Anchor/Offset/Label"));
            Assert.Equal("Team", m_game.Label("CopyProcessPanel/Anchor/ToggleGroup/Team/Check/Label"));
            Assert.Equal("Create team", m_game.Label("CopyProcessPanel/Anchor/team/noteam/creatTeam/Label"));
            Assert.Equal("Team hall", m_game.Label("CopyProcessPanel/Anchor/team/noteam/teamHall/Label"));
            // The progress tab is on; the team page waits behind its tab.
            Assert.False(m_game.Host.Find("CopyProcessPanel/Anchor/team").activeInHierarchy);
            Assert.Equal("Team", m_game.Label("CopyProcessPanel/Anchor/ToggleGroup/Team/Label")); // the tab not picked shows its plain name, not lit
            Assert.True(m_game.Host.Find("CopyProcessPanel/Anchor/ToggleGroup/process/Check").activeInHierarchy);
            Assert.False(m_game.Host.Find("CopyProcessPanel/Anchor/ToggleGroup/Team/Check").activeInHierarchy);
            // The stage's lines play one after another; then the client tells the server they are over.
            GS2U_CopyMapSchedulePlayCharacter lines = new GS2U_CopyMapSchedulePlayCharacter { m_schedule = 1, m_characterIDs = new List<uint> { 1, 2 } };
            m_game.Server.Broadcast(lines);
            Shows("countdownLabel \"The goblins wake up!\"");
            Shows("countdownLabel \"Defeat the goblin king.\"");
            Assert.True(m_game.WaitForClientMessage("U2GS_CopyMapSchedulePlayCharacterOver", m_game.Mark(), 5f), GuildTestHelpers.Errors(m_game));
            // A later stage's lines on the same screen play from their first line again.
            int again = m_game.Mark();
            m_game.Server.Broadcast(lines);
            Shows("countdownLabel \"The goblins wake up!\"");
            Assert.False(m_game.ServerLog.Substring(again).Contains("-> U2GS_CopyMapSchedulePlayCharacterOver"));
            Assert.True(m_game.WaitForClientMessage("U2GS_CopyMapSchedulePlayCharacterOver", again, 5f), GuildTestHelpers.Errors(m_game));
            // Auto-fight with no foe in sight walks the hero to the open step's point (Goblin Camp, 34,26).
            const string hangUp = "MainPanel/BottomRight/SkillOffset/OtherBtns/HangUp";
            Click(hangUp);
            try
            {
                Assert.True(m_game.Host.RunUntil(() => (GameUtil.GetLocalPlayer().position2d - new UnityEngine.Vector2(34, 26)).magnitude < 0.5f, 10),
                    "at " + GameUtil.GetLocalPlayer().position2d + GuildTestHelpers.Errors(m_game));
            }
            finally { Click(hangUp); }
            Assert.Equal("", GuildTestHelpers.Errors(m_game));
            // The main screen's Leave asks in the copy's own words; in a team it is the team's leave.
            Click("MainPanel/TopRight/ActivityOffset/LeaveCopyMap");
            Shows("\"Leave this copy?\"");
            Click("MessageBoxPanel/Anchor/Offset/Button2");
            GS2U_MyTeamInfo team = new GS2U_MyTeamInfo { m_base = new TeamBaseInfo { m_teamID = 5, m_leaderID = PelnoTra.LPersistentData.lpRoleId } };
            team.m_infos.Add(new TeamMemberInfo { m_playerID = PelnoTra.LPersistentData.lpRoleId, m_playerName = "Hero", m_level = 1, m_career = 101, m_race = 1, m_code = 1 });
            team.m_infos.Add(new TeamMemberInfo { m_playerID = 71, m_playerName = "Mate", m_level = 12, m_career = 101, m_race = 1, m_code = 2 });
            m_game.Server.Broadcast(team);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null, 5), GuildTestHelpers.Errors(m_game));
            // The Team tab shows the team in place of the progress; the progress tab brings it back.
            Click("CopyProcessPanel/Anchor/ToggleGroup/Team");
            Shows("team/Grid/Member1/Name \"[FFFFFFFF]Mate[-]\"");
            Assert.False(m_game.Host.Find("CopyProcessPanel/Anchor/Offset").activeInHierarchy);
            Assert.True(m_game.Host.Find("CopyProcessPanel/Anchor/ToggleGroup/Team/Check").activeInHierarchy);
            Assert.False(m_game.Host.Find("CopyProcessPanel/Anchor/ToggleGroup/process/Check").activeInHierarchy);
            Assert.Equal("Progress", m_game.Label("CopyProcessPanel/Anchor/ToggleGroup/process/Label"));
            Click("CopyProcessPanel/Anchor/ToggleGroup/process");
            Shows("Offset/process \"1/2\"");
            Assert.False(m_game.Host.Find("CopyProcessPanel/Anchor/team").activeInHierarchy);
            Click("MainPanel/TopRight/ActivityOffset/LeaveCopyMap");
            Shows("\"Leave the copy?\"");
            int mark = m_game.Mark();
            Sends("U2GS_LeaveCopyMap", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.Contains("U2GS_LeaveCopyMap m_type=1", m_game.ServerLog.Substring(mark));
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
            ChangeMap(1);
        }

        [Fact]
        public void MoneyCopyGiveUp()
        {
            // The server moves the hero into the money copy and sends its state: two kinds of goblins to kill.
            ChangeMap(2401);
            m_game.Server.Broadcast(new GS2U_MoneyDungeonInfo { m_leftSeconds = 300, m_maxChapter = 3, m_curChapter = 1, m_curLeftCount = 6,
                m_listMonsterID = new List<ushort> { 3, 4 }, m_listMonsterCountMax = new List<byte> { 5, 1 }, m_listMonsterCountKill = new List<byte> { 2, 0 } });
            Shows("Monsters/Row0/Name \"Goblin Scout\"");
            Shows("Monsters/Row1/Count \"0/1\"");
            Shows("Chapter \"1/3\"");
            // The main screen's leave button (set up 3 s after the map's main screen loads) gives the copy up.
            m_game.Host.Seconds(3);
            Click("MainPanel/TopRight/ActivityOffset/LeaveCopyMap");
            Shows("Leave this map?");
            Sends("U2GS_MoneyDungeonGiveup", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
            Assert.Null(m_game.Host.Screen<GoldCopy>());
            m_game.Server.Broadcast(new GS2U_MoneyDungeonCopyMapResult { m_money = 1200 });
            Shows("Money \"1200\"");
            Assert.Equal("Leave", m_game.Label("GoldCopyResult/BtnLeave/Label"));
            Sends("U2GS_LeaveCopyMap", () => Click("GoldCopyResult/BtnLeave"));
            Assert.Null(m_game.Host.Screen<GoldCopyResult>());
            ChangeMap(1);
            // Leaving the vault (a plane) reaches the town in place; the server's NPC list sent with the change brings its NPCs back.
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find("[Scene]map1/[Entities]/Npc_5001") != null, 5), GuildTestHelpers.Errors(m_game));
        }

        [Fact]
        public void ResultLeave()
        {
            GS2U_CopyMapResult result = new GS2U_CopyMapResult { m_copyMapID = 2001, m_expReward = 300, m_goldReward = 50, m_second = 95 };
            result.m_dropItems.Add(new CopyMapDropItem { m_itemID = 10001, m_itemUID = 8501, m_number = 2, m_quality = 0 });
            result.m_dropItems.Add(new CopyMapDropItem { m_itemID = 10003, m_itemUID = 8502, m_number = 1, m_quality = 1 });
            // The hero is in a team with Mate; the damage list follows the result, and a row shows for each.
            GS2U_MyTeamInfo team = new GS2U_MyTeamInfo { m_base = new TeamBaseInfo { m_teamID = 5, m_leaderID = PelnoTra.LPersistentData.lpRoleId } };
            team.m_infos.Add(new TeamMemberInfo { m_playerID = PelnoTra.LPersistentData.lpRoleId, m_playerName = "Hero", m_level = 1, m_career = 101, m_race = 1, m_code = 1 });
            team.m_infos.Add(new TeamMemberInfo { m_playerID = 71, m_playerName = "Mate", m_level = 12, m_career = 101, m_race = 1, m_code = 2 });
            m_game.Server.Broadcast(team);
            Assert.True(m_game.Host.RunUntil(() => NewTeamManager.Instance.myTeamInfo != null, 5), GuildTestHelpers.Errors(m_game));
            m_game.Server.Broadcast(result);
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<CopyResultPanel>() != null, 5), GuildTestHelpers.Errors(m_game));
            GS2U_CopyMapStatHurtList hurts = new GS2U_CopyMapStatHurtList();
            hurts.m_statList.Add(new CopyMapStatHurt { m_roleID = 71, m_playerHurt = 900 });
            hurts.m_statList.Add(new CopyMapStatHurt { m_roleID = PelnoTra.LPersistentData.lpRoleId, m_playerHurt = 1500, m_petHurt = 200 });
            m_game.Server.Broadcast(hurts);
            // The leave button shows once the result has played in, with the map's finish_time (30 s) counting down.
            Assert.True(m_game.Host.RunUntil(() => { UnityEngine.GameObject go = m_game.Host.Find("CopyResultPanel/Anchor/Offset/LeavePrompt"); return go != null && go.activeInHierarchy; }, 15), GuildTestHelpers.Errors(m_game));
            Shows("LeavePrompt \"Leave (2");
            Shows("List/Grid/0/playerName \"Hero\"");
            Shows("List/Grid/1/playerName \"Mate\"");
            Shows("List/Grid/1/Hurt/Value \"900\"");
            Shows("Past/Exp \"300\"");
            Shows("TimeRoot/Time \"1m35s\"");
            Shows("ScoreRoot/Score sprite rank_2"); // 95 s: the copy's second grade
            Shows("ScoreRoot/Score/BG sprite BaseFrame_RankGold");
            // Each drop shows its own count: 2 potions; the one book shows none (a count shows above 1).
            Shows("DropItem/Clone(Clone)/Item(Clone)/Num \"2\"");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(m_game.Host.DescribeScreens(), "DropItem/Clone\\(Clone\\)/Item\\(Clone\\)/Num "));
            Assert.False(m_game.Host.Find("CopyResultPanel/Anchor/Offset/Items/noAwardTips").activeSelf); // not an assist run: no "no award" tip
            Sends("U2GS_LeaveCopyMap", () => Click("CopyResultPanel/Anchor/Offset/LeavePrompt"));
            m_game.Server.Command("GS2U_TeamReset m_reason=0");
        }

        [Fact]
        public void TowerBuff()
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
                "no \"" + text + "\" shown; errors:\n" + GuildTestHelpers.Errors(m_game) + "screens:\n" + m_game.Host.DescribeScreens());
        }
    }
}
