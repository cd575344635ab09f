using Network.Messages;
using PelnoTra;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home and furniture jobs (JOBS.md rows 154-164), from the main screen's system menu.</summary>
    [Collection("game")]
    public class HomeTests
    {
        private readonly GameFixture m_game;

        public HomeTests(GameFixture game)
        {
            m_game = game;
            m_game.EnterWorld();
            JobsE.CloseAll(game);
        }

        /// <summary>The server's home info of the local player (home id 0: no home yet), with two areas.</summary>
        private GS2U_HomeInfo MyHome(ulong homeId, string name)
        {
            GS2U_HomeInfo info = new GS2U_HomeInfo { m_ownerID = LPersistentData.lpRoleId, m_ownerName = "Hero", m_homeID = homeId, m_homeLvl = 1, m_homeName = name, m_popularity = 12 };
            info.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            info.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 0 });
            return info;
        }

        /// <summary>Has the server tell the home state, then opens the home screen from the system menu.</summary>
        private void OpenHome(ulong homeId)
        {
            m_game.Server.Broadcast(MyHome(homeId, homeId == 0 ? "" : "Nest"));
            m_game.Host.Frames(5);
            JobsE.Sends(m_game, "U2GS_RequestHomeInfo", () => JobsE.Menu(m_game, "Home"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeInfoPanel"), 3), JobsE.Errors(m_game));
        }

        [Fact]
        public void CreateAHome()
        {
            OpenHome(0);
            m_game.Server.Broadcast(MyHome(0, ""));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("CreateHomePanel"), 3), JobsE.Errors(m_game));
            Assert.Equal("Maple Valley", m_game.Label("CreateHomePanel/PopupList/Text"));
            int mark = m_game.Mark();
            m_game.Host.Type("CreateHomePanel/LblName", "Nest");
            JobsE.Click(m_game, "CreateHomePanel/BtnCreate");
            Assert.True(m_game.WaitForClientMessage("U2GS_CreateHome", mark), JobsE.Errors(m_game));
            Assert.Contains("m_homeName=Nest", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(MyHome(0x10007, "Nest"));
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/grid/HomeName/value") == "Nest", 3), JobsE.Errors(m_game));
            Assert.Equal("Garden", m_game.Label("HomeInfoPanel/info/buildInfo/grid/openArea/value"));
        }

        [Fact]
        public void ViewVisitRecords()
        {
            OpenHome(0x10007);
            GS2U_VisitRecord records = new GS2U_VisitRecord();
            records.m_lists.Add(new VisitRecord { m_opType = 1, m_roleID = 11, m_roleName = "Ann", m_timestamp = 100 });
            records.m_lists.Add(new VisitRecord { m_opType = 1, m_roleID = 12, m_roleName = "Bob", m_timestamp = 200 });
            m_game.Server.Broadcast(records);
            JobsE.Click(m_game, "HomeInfoPanel/switchBtns/record");
            Assert.True(m_game.Host.RunUntil(() => (m_game.Label("HomeInfoPanel/record/Page1/List/0/LblCost") ?? "").Contains("Bob visited"), 3), JobsE.Errors(m_game));
            Assert.Contains("Ann visited", m_game.Label("HomeInfoPanel/record/Page1/List/1/LblCost"));
            Assert.Contains("Bob visited", m_game.Label("HomeInfoPanel/info/NearMsg/panel/Grid/0/Value"));
        }

        [Fact]
        public void RenameTheHome()
        {
            OpenHome(0x10007);
            JobsE.Click(m_game, "HomeInfoPanel/info/grid/HomeName/edit");
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HomeEditNamePanel"), 3), JobsE.Errors(m_game));
            Assert.Equal("100", m_game.Label("HomeEditNamePanel/cost/value"));
            m_game.Host.Type("HomeEditNamePanel/InputName", "Burrow");
            JobsE.Sends(m_game, "U2GS_ChangeHomeName", () => JobsE.Click(m_game, "HomeEditNamePanel/okBtn"));
            m_game.Server.Broadcast(new GS2U_FreshHomeInfo { m_homeID = 0x10007, m_homeLvl = 1, m_homeName = "Burrow" });
            Assert.True(m_game.Host.RunUntil(() => m_game.Label("HomeInfoPanel/info/grid/HomeName/value") == "Burrow", 3), JobsE.Errors(m_game));
            Assert.True(JobsE.Prompted(m_game, "Your home has a new name."), JobsE.Errors(m_game));
        }
    
        [Fact]
        public void EnterUpgradeAndLeaveMyHome()
        {
            OpenHome(0x10007);
            JobsE.Sends(m_game, "U2GS_EnterHome", () => JobsE.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = LPersistentData.lpRoleId });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MyRoomPanel"), 3), JobsE.Errors(m_game));
            JobsE.Click(m_game, "MyRoomPanel/Anchor/TopLeft/RoomInfo/LevelBtn");
            Assert.True(m_game.Host.RunUntil(() => JobsE.Rows(m_game, "LevelHomePanel/Anchor/LevelLine").Count == 2, 3), JobsE.Errors(m_game));
            GameObject plan = JobsE.Rows(m_game, "LevelHomePanel/Anchor/LevelLine")[0];
            Assert.Equal("Upgrade plan 1", plan.transform.Find("Label").GetComponent<UILabel>().text);
            Assert.Equal("[ff4f4f](0/50)[-]", plan.transform.Find("Num").GetComponent<UILabel>().text);
            JobsE.Sends(m_game, "U2GS_UpgradeHome", () => JobsE.ClickObject(m_game, plan.transform.Find("Btn").gameObject));
            JobsE.Sends(m_game, "U2GS_LeaveCopyMap", () => JobsE.Click(m_game, "MyRoomPanel/Anchor/TopRight/ReturnBtn"));
        }
        [Fact]
        public void GiveFurnitureToMyPartner()
        {
            m_game.Server.Broadcast(new GS2U_MarriageBaseInfo_Sync { m_id = 77, m_name = "Mia", m_closeness = 10 });
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 12, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 12, m_index = 0, m_itemID = 40001, m_itemUID = 9201, m_number = 2 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 12, m_index = 1, m_itemID = 40002, m_itemUID = 9202, m_number = 1 });
            m_game.Server.Broadcast(bag);
            m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = 77 });
            GS2U_HomeInfo partner = new GS2U_HomeInfo { m_ownerID = 77, m_ownerName = "Mia", m_homeID = 0x20001, m_homeLvl = 1, m_homeName = "Rose Court", m_popularity = 5 };
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 1, m_areaLvl = 1 });
            partner.m_areas.Add(new HomeAreaInfo { m_areaID = 2, m_areaLvl = 0 });
            m_game.Server.Broadcast(partner);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("OtherRoomPanel"), 3), JobsE.Errors(m_game));
            JobsE.Click(m_game, "OtherRoomPanel/Anchor/TopRight/PresentBtn");
            const string Items = "PresentFurniPanel/Anchor/RightPanel/itemPanel/grid/";
            Assert.True(m_game.Host.RunUntil(() => m_game.Label(Items + "40002/num") == "1", 3), JobsE.Errors(m_game));
            Assert.Equal("2", m_game.Label(Items + "40001/num"));
            Assert.Equal("Oak Bed", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Name"));
            Assert.Equal("Needs a level 1 home.", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/Desc"));
            JobsE.Click(m_game, Items + "40002");
            Assert.Equal("Decorates the home.", m_game.Label("PresentFurniPanel/Anchor/InfoPanel/Info/Info"));
            int mark = m_game.Mark();
            JobsE.Click(m_game, "PresentFurniPanel/Anchor/RightPanel/sureBtn");
            Assert.True(m_game.WaitForClientMessage("U2GS_GivingFurniTrueForPartner", mark), JobsE.Errors(m_game));
            Assert.Contains("m_itemID=40002", m_game.ServerLog.Substring(mark));
            Assert.Contains("m_partherRoleID=77", m_game.ServerLog.Substring(mark));
            m_game.Server.Broadcast(new GS2U_GivingFurniTrueForPartnerResult { m_isSucc = true, m_itemID = 40002, m_num = 1 });
            Assert.True(m_game.Host.RunUntil(() => m_game.Host.Find(Items + "40002") == null, 3), JobsE.Errors(m_game));
            Assert.True(JobsE.Prompted(m_game, "The gift was given."), JobsE.Errors(m_game));
        }
        [Fact]
        public void DecorateMyHomeAndTheHudComesBack()
        {
            GS2U_InitItem bag = new GS2U_InitItem { m_bagType = 11, m_maxNum = 30, m_openNum = 30 };
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 0, m_itemID = 40001, m_itemUID = 9301, m_number = 1 });
            bag.m_itemList.Add(new NormalItemInfo { m_containerType = 11, m_index = 1, m_itemID = 40002, m_itemUID = 9302, m_number = 2 });
            m_game.Server.Broadcast(bag);
            OpenHome(0x10007);
            JobsE.Sends(m_game, "U2GS_EnterHome", () => JobsE.Click(m_game, "HomeInfoPanel/info/BtnEnter"));
            m_game.Server.Broadcast(new GS2U_EnterHome { m_ownerID = LPersistentData.lpRoleId });
            GS2U_SendAllFurniInfo_Sync layout = new GS2U_SendAllFurniInfo_Sync { m_betweenExampleData = new System.Collections.Generic.List<HomeLayoutInfo>() };
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 501, m_roleID = LPersistentData.lpRoleId, m_itemID = 40001, m_gridID = 1, m_type = 1 });
            layout.m_betweenExampleData.Add(new HomeLayoutInfo { m_uid = 502, m_roleID = LPersistentData.lpRoleId, m_itemID = 40001, m_gridID = 50, m_type = 1 });
            m_game.Server.Broadcast(layout);
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("MyRoomPanel"), 3), JobsE.Errors(m_game));
            JobsE.Click(m_game, "MyRoomPanel/Anchor/TopRight/DecorationBtn");
            JobsE.Sends(m_game, "U2GS_ChangedecorateModel", () => JobsE.Click(m_game, "MessageBoxPanel/Anchor/Offset/Button"));
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("BuildRoomPanel"), 3), JobsE.Errors(m_game));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("HUDPanel"), 3), JobsE.Errors(m_game));
            const string Fur = "BuildRoomPanel/Anchor/BottomRight/FurnPanel/Class/FurnPanel/";
            Assert.Equal("1", m_game.Label(Fur + "40001/Count"));
            JobsE.Click(m_game, Fur + "40001");
            Assert.Equal("Oak Bed", m_game.Label("BuildRoomPanel/Anchor/BottomRight/InfoPanel/Name"));
            JobsE.Click(m_game, "BuildRoomPanel/Anchor/BottomRight/EditorPanel/1");
            JobsE.Click(m_game, "BuildRoomPanel/Anchor/TopRight/SaveBtn");
            JobsE.Sends(m_game, "U2GS_SaveFurniTrueScheme", () => JobsE.Click(m_game, "BuildRoomPanel/Anchor/Center/1/LevelLine/SureBtn"));
            Assert.True(m_game.Host.RunUntil(() => !m_game.IsOpen("BuildRoomPanel"), 3), JobsE.Errors(m_game));
            m_game.Server.Broadcast(new GS2U_SaveFurniTrueResult_Sync { m_isSucc = true, m_change_furnitrueData = layout.m_betweenExampleData });
            Assert.True(m_game.Host.RunUntil(() => m_game.IsOpen("HUDPanel"), 3), JobsE.Errors(m_game));
            JobsE.Sends(m_game, "U2GS_LeaveCopyMap", () => JobsE.Click(m_game, "MyRoomPanel/Anchor/TopRight/ReturnBtn"));
        }
    }
}
