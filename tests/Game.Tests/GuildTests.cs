using System;
using System.Collections.Generic;
using Guild;
using Network.Messages;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class GuildTests
    {
        private readonly GameFixture m_game;

        public GuildTests(GameFixture game)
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

        private void GuildList()
        {
            GS2U_GuildList list = new GS2U_GuildList { m_pageNumber = 1, m_maxPageNumber = 1 };
            list.m_guildList.Add(new GuildInfo { m_guildID = 7, m_guildName = "Knights", m_leaderName = "Ann", m_guildLevel = 2, m_memberNumber = 3, m_maxMemberNumber = 20 });
            m_game.Server.Broadcast(list);
            Assert.True(m_game.Host.RunUntil(() => GuildManager.Instance.listGuildInfo.Count == 1, 5));
        }

        [Fact]
        public void Job58_BrowseGuildsAndApply()
        {
            Sends("U2GS_GuildList", () => { MyGuildPanel.Open(); Click("MyGuildPanel/BtnQTSL"); });
            GuildList();
            Sends("U2GS_RequestGuildInfo_Request", () => OtherGuildPanel.Open().UpdateUI());
            Sends("U2GS_RequestJoinGuild", () => Click("OtherGuildPanel/List/List/7/apply"));
        }

        [Fact]
        public void Job59_QuickJoin()
        {
            Sends("U2GS_Guild_FastJoin_Request", () => { OtherGuildPanel.Open(); Click("OtherGuildPanel/BtnJoin"); });
        }

        [Fact]
        public void Job60_CreateGuild()
        {
            CreateGuildPanel.Open();
            m_game.Host.Frames(2);
            m_game.Host.Type("CreateGuildPanel/Top/LblName", "Lions");
            Sends("U2GS_CreateGuild", () => Click("CreateGuildPanel/BtnCreate"));
            Assert.Contains("m_guildName=Lions", m_game.ServerLog);
        }

        [Fact]
        public void Job62_AcceptRecruitInvite()
        {
            m_game.Server.Broadcast(new GS2U_Recruit { m_guildInfo = new GuildInfo { m_guildID = 8, m_guildName = "Owls" }, m_roleID = 77, m_roleName = "Bea" });
            Assert.True(m_game.Host.RunUntil(() => GuildManager.Instance.recruitRoleID == 77, 5), JobsB.Errors(m_game));
            Click("MainPanel/Bottom/BottomNode/GuildRecruited");
            Sends("U2GS_AgreeRecruit", () => Click("ConfirmPanel/BtnOk"));
            Assert.Contains("m_agree=1", m_game.ServerLog);
        }

        [Fact]
        public void Job63_EditNotice()
        {
            ChangeGuildNoticePanel.Open();
            m_game.Host.Frames(2);
            m_game.Host.Type("ChangeGuildNoticePanel/LblDesc", "Welcome");
            Sends("U2GS_ChangeNotice", () => Click("ChangeGuildNoticePanel/BtnOk"));
        }

        [Fact]
        public void Job64_UpgradeGuild()
        {
            GuildManager.Instance.guildLevel = 1;
            MyGuildPanel.Open();
            Click("MyGuildPanel/BtnJTSJ");
            Sends("U2GS_Upgrade", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }

        [Fact]
        public void Job65_EnterTerritory()
        {
            MyGuildPanel.Open();
            // From the start map (a field map) the player goes at once.
            Sends("U2GS_Guild_FairgroundEnter_Request", () => Click("MyGuildPanel/BtnEnter"));
        }

        [Fact]
        public void Job68_GuildBoss()
        {
            MyGuildPanel.Open();
            Sends("U2GS_RequestGuildBossInfo", () => Click("MyGuildPanel/BtnFB"));
        }

        [Fact]
        public void Job69_BuyBossBuff()
        {
            GuildBossBuyBuffPanel.Open();
            Sends("U2GS_GuildBossBuyBuff", () => Click("GuildBossBuyBuffPanel/buyBtn"));
        }

        [Fact]
        public void Job70_GuildBattleSignUp()
        {
            GuildManager.Instance.guildTitle = 9;
            Any_UpdateBitVariant bits = new Any_UpdateBitVariant();
            bits.m_updateVariantList.Add(new BitVariantInfo { m_bitIndex = 1673652, m_bitValue = true });
            m_game.Server.Broadcast(bits);
            m_game.Host.Frames(5);
            Sends("U2GS_GuildBattleApply_Request", () => { MyGuildPanel.Open(); Click("MyGuildPanel/BtnZC"); });
            m_game.Server.Broadcast(new GS2U_GuildBattleApply());
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Screen<GuildBattlePanel>() != null, 5), JobsB.Errors(m_game));
            Sends("U2GS_EnterGuildBattle", () => Click("GuildBattlePanel/signUp/signUpBtn"));
        }

        [Fact]
        public void Job72_EnterGuildCopy()
        {
            // The notice closes itself after snowman_notice seconds: the player clicks at once.
            Sends("U2GS_EnterCopyMap", () => { GuildActivityEnterPanel.Open(); Assert.True(m_game.Host.Click("GuildActivityEnterPanel/Anchor/Offest/okBtn")); });
        }

        [Fact]
        public void Job73_LeaveFacility()
        {
            GuildFacilitiesPlayPanel.Open(new RidePlayerInfo());
            Sends("U2GS_Guild_FairgroundRideDown_Request", () => Click("GuildFacilitiesPlayPanel/right/leave"));
        }

        [Fact]
        public void Job74_GiveMemberItems()
        {
            DonateConfirmPanel.Open(new DonateConfirmPanel.DonateInfo(5, "Ann", 2, 9));
            Sends("U2GS_GuildLoopTask_Give_Request", () => Click("DonateConfirmPanel/ButtonOne"));
        }

        [Fact]
        public void Job78_AcceptGuildTask()
        {
            JobsB.SetLevel(m_game, 30);
            MyGuildPanel.Open();
            Click("MyGuildPanel/BtnGH");
            Sends("U2GS_RequestAcceptLoopTask", () => Click("MessageBoxPanel/Anchor/Offset/Button"));
        }

        [Fact]
        public void Job79_GoddessBlessing()
        {
            MyGuildPanel.Open();
            Click("MyGuildPanel/BtnNSZF");
            Sends("U2GS_Guild_GodBless_Request", () => Click("GuildGodPanel/BtnBless"));
            m_game.Server.Command("GS2U_Guild_GodBless_Ack m_blessID=3");
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.DescribeScreens().Contains("Result \"3\""), 5), m_game.Host.DescribeScreens());
        }
    }
}
