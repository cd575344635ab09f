using System;
using Common;
using PelnoTra;
using LauncherHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>World, combat and interaction jobs (JOBS.md rows 10-23).</summary>
    [Collection("game")]
    public class WorldTests
    {
        private readonly GameFixture m_game;

        public WorldTests(GameFixture game)
        {
            m_game = game;
            game.EnterWorld();
        }

        private GameHost Host { get { return m_game.Host; } }

        /// <summary>Clicks the first button of the message box the program shows (its "yes").</summary>
        private bool ConfirmMessageBox()
        {
            Host.RunUntil(() => Host.Find("MessageBoxPanel/Anchor/Offset/Button") != null, 5);
            return Host.Click("MessageBoxPanel/Anchor/Offset/Button");
        }

        [Fact]
        public void Job10_TeleportFromTheWorldMap()
        {
            WorldMap map = Singleton<SinglePanelMgr>.Instance.worldMapPanel;
            Host.Frames(3);
            map.TeleportFunc_ShowTargetMap(2);
            Host.Frames(3);
            int mark = m_game.Mark();
            Assert.True(Host.Click("WorldMap/CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Teleport_Btn"), Host.DescribeScreens());
            ConfirmMessageBox();
            Assert.True(m_game.WaitForClientMessage("U2GS_TransferMap", mark), Host.DescribeScreens() + m_game.GameErrors);
        }

        private PelnoTra.LocalPlayer Player { get { return PelnoTra.WorldState.activeScene.GetLocalPlayer(); } }

        /// <summary>The map's objects, as the scene shows them (from assets/MapInfo/map1_MapInfo.xml).</summary>
        private const string SceneObjects = "[ProgramRoot]/[SceneRoot]/[SceneObjects]/";

        [Fact]
        public void Job11_WalkThroughAPortal()
        {
            int mark = m_game.Mark();
            Assert.True(Host.Click(SceneObjects + "[TransferTrigger]/Portal_1"), "no portal in the scene");
            Assert.True(m_game.WaitForClientMessage("U2GS_StopMove", mark), m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_Telesport", mark), m_game.GameErrors);
            // The flight lands beyond the arrival point; the server then places the player.
            Assert.True(Host.RunUntil(() => Player.fsm.GetCurrentState() is PelnoTra.Idle && Player.position2d.x > 60, 10), "the flight did not land");
            m_game.Server.Broadcast(new Network.Messages.GS2U_TransferNewPos { m_code = Player.code, m_pos = new Network.Messages.TransferPosInfo { m_x = 58, m_y = 59 } });
            Assert.True(Host.RunUntil(() => Player.position2d == new UnityEngine.Vector2(58, 59), 5), "at " + Player.position2d);
        }

        [Fact]
        public void Job13_Dismount()
        {
            m_game.Server.Command("GS2U_OnMountPetAck m_ownerCode=1000 m_guestCode=0 m_petCode=0 m_petId=1");
            Assert.True(Host.RunUntil(() => PelnoTra.WorldState.activeScene.GetLocalPlayer().mounted, 5), m_game.GameErrors);
            int mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopLeft/PetHeadOffset/Mount"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_OffMountPet", mark), m_game.GameErrors);
            m_game.Server.Command("GS2U_OffMountPetAck m_code=1000 m_x=20 m_y=20");
            Assert.True(Host.RunUntil(() => !PelnoTra.WorldState.activeScene.GetLocalPlayer().mounted, 5), m_game.GameErrors);
        }

        [Fact]
        public void Job14_ReviveAfterDeath()
        {
            Assert.NotNull(RevivalPanel.Open(false));
            Host.Frames(3);
            int mark = m_game.Mark();
            Assert.True(Host.Click("RevivalPanel/Anchor/BtnRevive"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_RequestRevive", mark), m_game.GameErrors);
        }

        [Fact]
        public void Job15_ChangePkMode()
        {
            int mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/playermode_button"), Host.DescribeScreens());
            Host.Frames(3);
            Assert.True(Host.Click("MainPanel/TopLeft/MyHeadOffset/SwitchNode/ModeChange/mode_button_2"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_ChangePKMode_Request", mark), m_game.GameErrors);
            m_game.Server.Command("GS2U_ResponseChangePKMode m_code=1000 m_mode=" + (int)PKFlag.TeamMode + " m_pkMode=" + (int)PKFlag.TeamMode);
            Assert.True(Host.RunUntil(() => Singleton<CharacterAttributePLogic>.Instance.pkMode == (int)PKFlag.TeamMode, 5), m_game.GameErrors);
        }

        [Fact]
        public void Job16_InspectAnotherPlayer()
        {
            int mark = m_game.Mark();
            Singleton<CheckOtherManager>.Instance.RequestOther(1000, CheckOtherType.RoleAttribute);
            Assert.True(m_game.WaitForClientMessage("U2GS_LookRPInfo_Request", mark), m_game.GameErrors);
        }

        [Fact]
        public void Job17_AcceptADuel()
        {
            int mark = m_game.Mark();
            m_game.Server.Command("GS2U_BattleLearnRequest m_code=77 m_name=1");
            Assert.True(ConfirmMessageBox(), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_BattleLearnAck", mark), m_game.GameErrors);
            Assert.Contains("m_code=77", m_game.ServerLog.Substring(mark));
        }

        [Fact]
        public void Job18_AcceptADoubleMount()
        {
            int mark = m_game.Mark();
            m_game.Server.Command("GS2U_DoublePetMountInvite m_srcRoleID=1001 m_srcName=1 m_petID=" + FirstPetId());
            Assert.True(ConfirmMessageBox(), Host.DescribeScreens() + m_game.GameErrors);
            Assert.True(m_game.WaitForClientMessage("U2GS_DoublePetMountInviteAck", mark), m_game.GameErrors);
        }

        [Fact]
        public void Job22_FlyToTheTreasureMap()
        {
            int mark = m_game.Mark();
            m_game.Server.Command("GS2U_returnFriendPos m_mapID=2 m_x=30 m_y=30");
            Assert.True(m_game.WaitForClientMessage("U2GS_DigTransferMap", mark), m_game.ServerLog.Substring(mark) + m_game.GameErrors);
        }

        [Fact]
        public void Job23_QuickUseANewItem()
        {
            var item = new Network.Messages.NormalItemInfo { m_itemUID = 9001, m_itemID = 10001, m_number = 3, m_containerType = 1, m_index = 0 };
            m_game.Server.Broadcast(new Network.Messages.GS2U_AddNormalItemToBag { m_itemInfo = item });
            Assert.True(Host.RunUntil(() => Host.DescribeScreens().Contains("TopRight/itemQuickUse/name \"Small Health Potion\""), 5), Host.DescribeScreens());
            int mark = m_game.Mark();
            Assert.True(Host.Click("MainPanel/TopRight/itemQuickUse/useBtn"), Host.DescribeScreens());
            Assert.True(m_game.WaitForClientMessage("U2GS_UseItem", mark), m_game.GameErrors);
            Assert.Contains("m_itemUID=9001", m_game.ServerLog.Substring(mark));
        }

        private static int FirstPetId()
        {
            foreach (var pet in Database.Cfgpet.GetAll()) return pet.id;
            return 0;
        }
    }
}
