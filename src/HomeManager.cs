/*
 * Client-side state for player homes. Initialize binds server messages to the OnNetMessage
 * overloads. Each overload updates cached data (own and visited home info, plants, farmed pets,
 * visit lists, visit records) and refreshes whichever panels and red points are open. The query
 * methods (current home, area level, plant stage, spare farming time, level-up check) read only
 * that cache. GS2U_EnterHome sets currMapBelong, which decides whether GetCurrMapHomeInfo returns
 * the own or the other cached home. ClearData resets most of the cache.
 */
using System.Collections.Generic;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using Goods;
using Daily;
using UnityEngine;
using Furniture;

public class HomeManager : Singleton<HomeManager>
{
    /// <summary>
    /// Prefix for the PlayerPrefs key. The role id is appended so each role stores its own
    /// last-viewed visit-record time.
    /// </summary>
    private const string m_prefs = "HomeVisitStr";

    public delegate void DelegateFriends();
    /// <summary>
    /// Invoked after every GS2U_HomeVisitList message, for neighbor and friend pages alike.
    /// </summary>
    public DelegateFriends updateFriends;

    private GS2U_HomeInfo myHomeInfo;
    /// <summary>
    /// Replaced whole by the farming sync. Appended to and removed from by the put-in and put-out
    /// results.
    /// </summary>
    public List<FarmingPet> listBreedPet = new List<FarmingPet>();
    public HomeIdInfo myHomeIdInfo;

    /// <summary>
    /// Holds only the most recent home info whose owner is not the local role.
    /// </summary>
    public GS2U_HomeInfo otherHomeInfo;
    public HomeIdInfo otherHomeIdInfo;

    /// <summary>
    /// Owner id of the home map last entered. It is set by GS2U_EnterHome and compared with each
    /// cached home's owner.
    /// </summary>
    public ulong currMapBelong;
    public bool isMyHomeMap;
    public List<Plant> listPlant;   //家园内的作物

    public List<HomeVisit> listNeighborVisit;   //邻居访问列表
    /// <summary>
    /// Friend visit lists keyed by the page number the server returned. Page 0 goes to
    /// listNeighborVisit instead.
    /// </summary>
    public Dictionary<int, List<HomeVisit>> friendsDic = new Dictionary<int, List<HomeVisit>>();
    /// <summary>
    /// Only moves to a returned page when that page's visit list is non-null.
    /// </summary>
    public byte currFriendVisitReqPage = 1;                                //当前好友页面请求位置
    public int allFriendVisitCount = 0;

    public List<VisitRecord> listVisitRecord; //访问记录列表
    /// <summary>
    /// Set from PlayerPrefs just before the current time is saved, so it holds the time stored at
    /// the previous record view.
    /// </summary>
    public ulong m_Recordshistorytime;

    public int friendLimit;

    private NetMessageReg m_msgReg;


    public delegate void HomeUpLevelHandle(int lv);
    /// <summary>
    /// Called with the new level when a GS2U_FreshHomeInfo changes the cached level of either home.
    /// </summary>
    public HomeUpLevelHandle homeUpLevelHandle;
    public override void Initialize()   
    {
        // Each bound type is routed to the OnNetMessage overload with the matching parameter. The
        // registration lives in m_msgReg until Uninitialize disposes it.
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_HomeInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_FreshHomeInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_FreshHomeAreaInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_EnterHome>(OnNetMessage),
            NetMessageReg.Bind<GS2U_HomePlant_Sync>(OnNetMessage),
            NetMessageReg.Bind<GS2U_HomePlantOperate_Ack>(OnNetMessage),
            NetMessageReg.Bind<GS2U_HomeFarming_Sync>(OnNetMessage),
            NetMessageReg.Bind<GS2U_PutPetInFarmingResults_Sync>(OnNetMessage),
            NetMessageReg.Bind<GS2U_PutOutPetFarmingResults_Sync>(OnNetMessage),
            NetMessageReg.Bind<GS2U_GetPetFoodResults_Sync>(OnNetMessage),
            NetMessageReg.Bind<GS2U_HomeVisitList>(OnNetMessage),
            NetMessageReg.Bind<GS2U_VisitRecord>(OnNetMessage),
            NetMessageReg.Bind<GS2U_GivingFurniTrueForPartnerResult>(OnNetMessage)
        );
        friendLimit = Database.Cfgglobalsetup.GetInt("interview_likability");
    }

    public override void Uninitialize()
    {
        // The null check and reset make a second Uninitialize call do nothing.
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    /// <summary>
    /// myHomeIdInfo, otherHomeIdInfo, currMapBelong, isMyHomeMap and allFriendVisitCount are not
    /// reset here. listBreedPet and friendsDic are emptied rather than nulled, so code that loops
    /// over listBreedPet without a null check keeps working.
    /// </summary>
    public void ClearData()
    {
        myHomeInfo = null;
        otherHomeInfo = null;
        listBreedPet.Clear();
        listPlant = null;
        listNeighborVisit = null;
        friendsDic.Clear();
        currFriendVisitReqPage = 1;
        listVisitRecord = null;
    }

    public int breedMaxNum { get { return 1; } }  //允许同时饲养的宠物数量

    public GS2U_HomeInfo GetMyHomeInfo()
    {
        return myHomeInfo;
    }

    public bool HaveHome
    {
        get
        {
            // A zero m_homeID counts as having no home. The home-info handler treats the same case
            // as needing home creation.
            return myHomeInfo != null && myHomeInfo.m_homeID != 0;
        }
    }

    public GS2U_HomeInfo GetCurrMapHomeInfo()
    {
        // The own home is checked first. The result is null when neither cached home belongs to
        // currMapBelong, for example before any home has been entered.
        if (myHomeInfo != null && myHomeInfo.m_ownerID == currMapBelong)
        {
            return myHomeInfo;
        }
        if (otherHomeInfo != null && otherHomeInfo.m_ownerID == currMapBelong)
        {
            return otherHomeInfo;
        }
        return null;
    }

    public int GetAreaLevel(int id)
    {
        GS2U_HomeInfo curHomeInfo = GetCurrMapHomeInfo();
        if (curHomeInfo == null)
            return -1;

        // Returns -1 both when there is no current home and when the area id is not in its list.
        for (int i = 0; i < curHomeInfo.m_areas.Count; i++)
        {
            if (curHomeInfo.m_areas[i].m_areaID == id)
            {
                return curHomeInfo.m_areas[i].m_areaLvl;
            }
        }
        return -1;
    }

    //当前是否在房屋
    public bool IsInHome
    {
        get
        {
            // Compares the subtype of the active scene's map setting with the house tile type.
            Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            return mapSetting.subtype == (int)TileType.Type_House;
        }
    }

    public bool IsBreedPet(int petId)
    {
        for (int i = 0; i < listBreedPet.Count; i++)
        {
            if (listBreedPet[i].m_petID == petId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Removes only the first entry with that pet id.
    /// </summary>
    void RemoveBreedPet(int id)
    {
        for (int i = 0; i < listBreedPet.Count; i++)
        {
            if (listBreedPet[i].m_petID == id)
            {
                listBreedPet.RemoveAt(i);
                break;
            }
        }
    }

    public FarmingPet GetBreedPet(int id)
    {
        for (int i = 0; i < listBreedPet.Count; i++)
        {
            if (listBreedPet[i].m_petID == id)
            {
                return listBreedPet[i];
            }
        }
        return null;
    }

    // 得到剩余的饲养宠物时间
    public int GetBreedPetSpareTime(int id, int FurId)
    {
        // maxmin comes from the config row for FurId, and the daily add-time counter extends it.
        // For example, with maxmin 120, an extra 30, 3000 s elapsed (50 min) and m_deltaTime 10,
        // minutePast is 60 and the result is 90. Elapsed time above the cap returns 0. An unknown
        // pet id returns -1.
        int sparseTime = Database.Cfghome_zoo.Get(FurId).maxmin;
        for (int i = 0; i < listBreedPet.Count; i++)
        {
            if (listBreedPet[i].m_petID == id)
            {
                DailyManager.Instance.GetDailyCounter(TDailyCounter.DailyType_Home_PutPetFarmingTime, id);
                int AdvanceTime = DailyManager.Instance.GetDailyCounter(TDailyCounter.DailyType_Homefarming_addTime, id);
                long passedTime = (long)(GameTime.GetCurServeTime - listBreedPet[i].m_time);
                // A start time later than the server clock is treated as no time passed.
                passedTime = passedTime < 0 ? 0 : passedTime;

                ulong minutePast = ((ulong)passedTime / 60) + listBreedPet[i].m_deltaTime;
                minutePast = System.Math.Min((ulong)(sparseTime + AdvanceTime), minutePast);
                int spare = sparseTime + AdvanceTime - (int)minutePast;
                return spare;
            }
        }
        return -1;
    }

    /// <summary>
    /// 返回0-3之间的值   0代表刚刚栽下    1代表成长中    2代表成熟可摘取   3代表枯萎了（枯萎了不要显示百分比）
    /// </summary>
    public int GetPlantStage(Plant plant, out bool isPestis)
    {
        // Returns 0 for a null plant or a missing config, and isPestis is then false or the
        // plant's flag.
        isPestis = false;

        if (plant != null)
        {
            isPestis = plant.m_isPestis;

            Database.Cfghome_plants cfgPlant = Database.Cfghome_plants.Get(plant.m_id);
            if (cfgPlant != null)
            {
                long passedTime = (long)GameTime.GetCurTime - plant.m_time;
                int curStage;   //当前阶段
                // Each growtime entry is multiplied by 60 and subtracted from the elapsed time
                // until the remainder goes negative or an entry is -1. For example, growtime
                // 10,20,30 with 1500 s elapsed: 1500-600=900, then 900-1200<0, so the stage is 1.
                // Elapsed time at or past all three entries leaves curStage at 3.
                for (curStage = 0; curStage < 3; curStage++)
                {
                    if (cfgPlant.growtime[curStage] == -1)
                    {
                        break;
                    }
                    passedTime -= cfgPlant.growtime[curStage] * 60;
                    if (passedTime < 0)
                    {
                        break;
                    }
                }

                // Health at or below zero forces the withered stage whatever the elapsed time.
                if (plant.m_health <= 0)
                    curStage = 3;
                return curStage;
            }
        }
        return 0;
    }

    //通过家具的唯一id，直接拿到家具上的作物数据
    public Plant GetPlant(ulong furnitureUid)
    {
        // Only plants in plant areas match. The same item uid in another area type is ignored.
        if (listPlant == null)
            return null;

        for (int i = 0; i < listPlant.Count; i++)
        {
            if (listPlant[i].m_areaType == (int)HomeAreaType.Area_Plant && listPlant[i].m_itemUid == furnitureUid)
                return listPlant[i];
        }

        return null;
    }

    public bool CheckPlantPick()
    {
        // True as soon as one plant in the own home (home id equal to myHomeIdInfo.homeId) is at
        // stage 2.
        if (listPlant == null || myHomeIdInfo == null)
            return false;
        for (int i = 0; i < listPlant.Count; i++)
        {
            Database.Cfghome_plants cfgPlant = Database.Cfghome_plants.Get(listPlant[i].m_id);
            bool isPestis;
            if (cfgPlant != null && GetPlantStage(listPlant[i], out isPestis) == 2 && myHomeIdInfo.homeId == listPlant[i].m_homeID)
                return true;
        }
        return false;
    }

    public bool CheckPlantInsert()
    {
        // Only counts while on the own home map, and true on the first pest-infested plant that
        // belongs to the own home.
        if (listPlant == null || !isMyHomeMap)
            return false;
        for (int i = 0; i < listPlant.Count; i++)
        {
            Database.Cfghome_plants cfgPlant = Database.Cfghome_plants.Get(listPlant[i].m_id);
            if (listPlant[i].m_isPestis && myHomeIdInfo.homeId == listPlant[i].m_homeID)
                return true;
        }
        return false;
    }

    public string GetPlantHealthStr(int health)
    {
        // Health 71 and above reads well, 31 to 70 sick, 30 and below withered. For example,
        // exactly 70 shows sick.
        if (health > 70)
            return TextManager.GetText_S(TextDef.home_plants_well);
        else if (health > 30)
            return TextManager.GetText_S(TextDef.home_plants_sick);
        else
            return TextManager.GetText_S(TextDef.home_plants_withered);
    }

    public HomeVisit GetFriendVisit(ulong roleId)
    {
        return null;
    }


    public HomeVisit GetNeighborVisit(ulong roleId)
    {
        // Linear search by role id. Null when the neighbor list was never received or has been
        // cleared.
        if (listNeighborVisit == null) return null;

        int count = listNeighborVisit.Count;

        for (int i = 0; i < count; i++)
        {
            if (listNeighborVisit[i].m_roleID == roleId)
                return listNeighborVisit[i];
        }
        return null;
    }

    public bool CanLevelUp()
    {
        // Both the next-level row (so a max level returns false) and the current-level row must
        // exist. The costs come from the current level's row.
        if (myHomeInfo == null)
            return false;
        Database.Cfghome_level nextLevelCfg = Database.Cfghome_level.Get((int)myHomeInfo.m_homeLvl + 1);
        if (nextLevelCfg == null)
            return false;
        Database.Cfghome_level levelCfg = Database.Cfghome_level.Get((int)myHomeInfo.m_homeLvl);
        if (levelCfg == null)
            return false;
        RolePropertyComponent roleProp = LPersistentData.props;
        if (roleProp == null)
            return false;
        int Diamond = roleProp.GetBaseProp<int>(RolebaseAttribute.Diamond);
        int BindDiamond = roleProp.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
        int Golds = roleProp.GetBaseProp<int>(RolebaseAttribute.Gold);
        // Each cost_coin row is [type, amount]. Type 1 checks gold, type 2 diamonds plus bound
        // diamonds, and type 3 unbound diamonds only. Any shortfall fails.
        for (int i = 0; i < levelCfg.cost_coin.Length; i++)
        {
            if (levelCfg.cost_coin[i][0] == 1 && Golds < levelCfg.cost_coin[i][1])
                return false;
            if (levelCfg.cost_coin[i][0] == 2 && Diamond + BindDiamond < levelCfg.cost_coin[i][1])
                return false;
            if (levelCfg.cost_coin[i][0] == 3 && Diamond < levelCfg.cost_coin[i][1])
                return false;
        }
        // Each cost_item1 row uses index 1 as the item id and index 2 as the count. Having enough
        // of any one row returns true, and an empty list returns false.
        for (int j = 0; j < levelCfg.cost_item1.Length; j++)
        {
            int itemCount = BackpackInfoManager.GetItemNum(0, levelCfg.cost_item1[j][1]);
            if (itemCount >= levelCfg.cost_item1[j][2])
                return true;
        }
        return false;
    }

    //--------------------Network----------------------

    public void RequestHomeInfo(ulong roleID,bool showErrorCode=true)
    {
        // The reply comes back as GS2U_HomeInfo and is handled by the first OnNetMessage overload
        // below.
        U2GS_RequestHomeInfo pMsg = new U2GS_RequestHomeInfo();
        pMsg.m_roleID = roleID;
		pMsg.m_isShowErrCode = showErrorCode;
        Network.Networker.Instance.SendMessage(pMsg);
    }

    void GetRecHistoryList(string str, out List<string> recordList)
    {
        // An empty or null string yields a null list rather than an empty one. Otherwise the list
        // holds the parts split on '/'.
        recordList = new List<string>();
        if (string.IsNullOrEmpty(str))
        {
            recordList = null;
            return;
        }


        string[] strs = str.Split('/');
        if (strs != null && strs.Length > 0)
        {
            recordList.AddRange(strs);
        }
    }

    public void SaveRecHistoryList()
    {
        RolePropertyComponent roleProp = LPersistentData.props;
        // Stores the current time under the per-role key. The visit-record handler reads it back
        // on the next view.
        string prefsKey = m_prefs + roleProp.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        string time = GameTime.GetCurTime.ToString();
        UnityEngine.PlayerPrefs.SetString(prefsKey, time);
    }

    public void LoadHomestead()
    {
        HomesteadPanel.Open();
        FurnitureInteractionPanel.Open();
        // MyRoomPanel opens only on the own home, so isMyHomeMap must be set before this call.
        if (isMyHomeMap)
        {
            MyRoomPanel.Open();
        }
    }
    /// <summary>
    /// 请求邻居访问
    /// </summary>
    /// <param name="page">第几页</param>
    public void RequestHomeVist(byte page)
    {
        // Per the list handler, page 0 returns the neighbor list and any other page a page of
        // friends.
        U2GS_HomeVisit pMsg = new U2GS_HomeVisit();
        pMsg.m_paga = page;
        Network.Networker.Instance.SendMessage(pMsg);
    }

    public string GetFurnitureDesByFunction(int function)
    {
        string funcDesc = "";
        // Ornament and Wallpaper share one description. Any unlisted function gives an empty
        // string.
        switch (function)
        {
            case (int)FurnitureFunctionType.Ornament:
            case (int)FurnitureFunctionType.Wallpaper:
                funcDesc = TextManager.GetText_S(TextDef.furniture_function_desc3);
                break;
            case (int)FurnitureFunctionType.Digital:
                funcDesc = TextManager.GetText_S(TextDef.furniture_function_desc2);
                break;
            case (int)FurnitureFunctionType.Utilities:
                funcDesc = TextManager.GetText_S(TextDef.furniture_function_desc1);
                break;
            default:
                break;
        }
        return funcDesc;
    }



    protected void OnNetMessage(GS2U_HomeInfo msg)
    {
        // Routed by owner. A message for another role replaces the single otherHomeInfo slot.
        if (msg.m_ownerID == LPersistentData.lpRoleId)
        {
            myHomeInfo = msg;
        }
        else
        {
            otherHomeInfo = msg;
        }

        // The id is unpacked only for a nonzero home id, so a zero id leaves the previous
        // HomeIdInfo in place.
        if (msg.m_homeID != 0)
        {
            if (msg.m_ownerID == LPersistentData.lpRoleId)
            {
                if (myHomeIdInfo == null)
                    myHomeIdInfo = new HomeIdInfo();
                myHomeIdInfo.Init(msg.m_homeID);
            }
            else
            {
                if (otherHomeIdInfo == null)
                    otherHomeIdInfo = new HomeIdInfo();
                otherHomeIdInfo.Init(msg.m_homeID);
            }
        }

        HomeInfoPanel homeInfoPanel = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
        // The own home with id 0 opens the creation panel, but only if the info panel is open. It
        // then returns before the other panels, the room switch and the red point are updated.
        if (msg.m_homeID == 0 && msg.m_ownerID == LPersistentData.lpRoleId)
        {
            if (homeInfoPanel != null)
                CreateHomePanel.Open();
            return;
        }
        else if (homeInfoPanel != null)
            homeInfoPanel.UpdateUI();

        HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
        if (homesteadPanel != null)
            homesteadPanel.UpdateUI();

        // isMyHomeMap is from the last GS2U_EnterHome. When that was another home, the own room
        // and loading panels are closed and the other-room panel is opened or refreshed.
        if (!isMyHomeMap && otherHomeInfo != null)
        {
            MyRoomPanel.Close(false);
            HomeLoadingPanel.Close();
            OtherRoomPanel otherPanel = Common.UIManager.Instance.FindUISceneByType<OtherRoomPanel>(false);
            if (otherPanel == null)
            {
                OtherRoomPanel.Open(otherHomeInfo);
            }
            else
                otherPanel.UpdatePanel(otherHomeInfo);
        }


        RedPointManager.Instance.MarkRedPointChange(RedPointType.HomeLevelUp);
    }

    void OnNetMessage(GS2U_FreshHomeInfo msg)
    {
        bool isLvlUp = false;
        GS2U_HomeInfo homeInfo = null;
        // The target home is found by home id, with the own home checked first. An id matching
        // neither is ignored entirely.
        if (myHomeInfo != null && myHomeInfo.m_homeID == msg.m_homeID)
        {
            homeInfo = myHomeInfo;
        }
        else if (otherHomeInfo != null && otherHomeInfo.m_homeID == msg.m_homeID)
        {
            homeInfo = otherHomeInfo;
        }

        if (homeInfo != null)
        {
            // The rename prompt and the level comparison must run before the fields are
            // overwritten, because both compare against the old values.
            if (!homeInfo.m_homeName.Equals(msg.m_homeName))
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.home_rename), null, null, 0, MsgPriority.Low, true, true);
            }
            if (homeInfo.m_homeLvl != msg.m_homeLvl)
                isLvlUp = true;
            homeInfo.m_homeName = msg.m_homeName;
            homeInfo.m_stylish = msg.m_stylish;
            homeInfo.m_comfort = msg.m_comfort;
            homeInfo.m_homeLvl = msg.m_homeLvl;
            homeInfo.m_popularity = msg.m_popularity;
            HomeInfoPanel homeInfoPanel = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
            if (homeInfoPanel != null)
            {
                homeInfoPanel.UpdateUI();
            }
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {
                homesteadPanel.UpdateUI();
            }
            MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (mainPanel != null)
                mainPanel.activityPanel.SetMapName(-1);

            RedPointManager.Instance.MarkRedPointChange(RedPointType.HomeLevelUp);
            // Called on every refresh of either home, with the level from the message.
            FurnitureDataManager.Instance.UpgradeHomeSize((int)msg.m_homeLvl);
        }

        if (isLvlUp && homeUpLevelHandle != null)
        {
            // Raised after every field and panel is updated; skipped if nothing is subscribed.
            homeUpLevelHandle((int)msg.m_homeLvl);
        }
    }

    void OnNetMessage(GS2U_FreshHomeAreaInfo msg)
    {
        GS2U_HomeInfo homeInfo = null;
        // The whole area list is replaced, and GetAreaLevel reads the new one.
        if (myHomeInfo != null && myHomeInfo.m_homeID == msg.m_homeID)
        {
            homeInfo = myHomeInfo;
        }
        else if (otherHomeInfo != null && otherHomeInfo.m_homeID == msg.m_homeID)
        {
            homeInfo = otherHomeInfo;
        }

        if (homeInfo != null)
        {
            homeInfo.m_areas = msg.m_areas;
            HomeInfoPanel homeInfopanel = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
            if (homeInfopanel != null)
            {
                homeInfopanel.UpdateUI();
            }
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {
                homesteadPanel.UpdateUI();
            }
        }
    }

    void OnNetMessage(GS2U_EnterHome msg)
    {
        // currMapBelong must be set before isMyHomeMap is derived and before LoadHomestead reads
        // it. isMyHomeMap is false if the own home info has not arrived yet.
        currMapBelong = msg.m_ownerID;
        isMyHomeMap = myHomeInfo != null && myHomeInfo.m_ownerID == currMapBelong;
        LoadHomestead();
	}

    void OnNetMessage(GS2U_HomePlant_Sync msg)
    {
        // The list is replaced whole. Both red points are marked because CheckPlantPick and
        // CheckPlantInsert read it.
        listPlant = msg.m_listPlant;
        HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
        if (homesteadPanel != null)
        {
            homesteadPanel.UpdateUI();
        }

        RedPointManager.Instance.MarkRedPointChange(RedPointType.Home_Insert);
        RedPointManager.Instance.MarkRedPointChange(RedPointType.Home_Pick);
    }

    void OnNetMessage(GS2U_HomePlantOperate_Ack msg)
    {
        // A reason of 0 means success, and any other reason is ignored.
        if (msg.m_reason == 0)
        {
            if (listPlant == null)
                listPlant =new List<Plant>();
            bool isExist = false;
            int listPlantIndex;
            // The operated plant is upserted, keyed on area type plus item uid. It replaces the
            // match or is appended.
            for (listPlantIndex = 0; listPlantIndex < listPlant.Count; listPlantIndex++)
            {
                if (listPlant[listPlantIndex].m_areaType == msg.m_plant.m_areaType && listPlant[listPlantIndex].m_itemUid == msg.m_plant.m_itemUid)
                {
                    listPlant[listPlantIndex] = msg.m_plant;
                    isExist = true;
                    break;
                }
            }
            if (!isExist)
            {
                listPlant.Add(msg.m_plant);
            }

            string msgStr = "";
            // Only watering and pest removal show a prompt. Other operations update silently.
            switch (msg.m_operateType)
            {
                case (int)PlantType.PlantType_Water:
                    msgStr = TextManager.GetText_S(TextDef.plant_water_success);
                    break;
                case (int)PlantType.PlantType_PestisKill:
                    msgStr = TextManager.GetText_S(TextDef.plant_pestis_clear);
                    break;
            }
            if (!string.IsNullOrEmpty(msgStr))
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, msgStr, null, null, 0, MsgPriority.Low, true, true);
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {
                homesteadPanel.UpdatePlantation(msg.m_plant);
            }
            RedPointManager.Instance.MarkRedPointChange(RedPointType.Home_Insert);
            RedPointManager.Instance.MarkRedPointChange(RedPointType.Home_Pick);           
        }
    }

    void OnNetMessage(GS2U_HomeFarming_Sync msg)
    {
        // A null list clears the existing one instead of storing null, so listBreedPet stays
        // non-null.
        if (msg.m_petList != null)
            listBreedPet = msg.m_petList;
        else
            listBreedPet.Clear();


        HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
        if (homesteadPanel != null)
        {
            homesteadPanel.UpdateUI();
        }
    }

    void OnNetMessage(GS2U_PutPetInFarmingResults_Sync msg)
    {
        // Result 1 appends the pet without checking for duplicates. Any other result shows the
        // max-count prompt whatever the cause.
        if (msg.m_result == 1)
        {
            listBreedPet.Add(msg.m_petFarming);
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {
                homesteadPanel.UpdateUI();
            }

            BreedPanel breedPanel = Common.UIManager.Instance.FindUISceneByType<BreedPanel>(false);
            if (breedPanel != null)
            {
                breedPanel.UpdatePetData(msg.m_petFarming.m_itemUid, msg.m_petFarming.m_petID);
            }
        }
        else
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.home_breed_maxcount), null, null, 0, MsgPriority.Low, true, true);
    }

    void OnNetMessage(GS2U_PutOutPetFarmingResults_Sync msg)
    {
        // Only result 1 removes the pet and refreshes panels. Other results change nothing.
        if (msg.m_result == 1)
        {
            RemoveBreedPet((int)msg.m_petID);
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {
                homesteadPanel.UpdateUI();
            }
            BreedPanel breedPanel = Common.UIManager.Instance.FindUISceneByType<BreedPanel>(false);
            if (breedPanel != null)
            {
                breedPanel.UpdatePetData(msg.m_itemUid, msg.m_petID);
            }
        }
    }

    void OnNetMessage(GS2U_GetPetFoodResults_Sync msg)
    {
        if (msg.m_result == 1)
        {
            HomesteadPanel homesteadPanel = Common.UIManager.Instance.FindUISceneByType<HomesteadPanel>(false);
            if (homesteadPanel != null)
            {

            }
            BreedPanel breedPanel = Common.UIManager.Instance.FindUISceneByType<BreedPanel>(false);
            if (breedPanel != null)
            {
                breedPanel.UpdatePetData(msg.m_itemUid, msg.m_petID);
                // The panel's food count is decremented with a floor of 0, and the prompt shows
                // the remaining count. Nothing happens when the breed panel is closed.
                breedPanel.m_foodCount--;
                if (breedPanel.m_foodCount < 0) breedPanel.m_foodCount = 0;
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.feed_lefttime), breedPanel.m_foodCount), null, null, 0, MsgPriority.Low, true, true);
            }
        }
    }

    void OnNetMessage(GS2U_HomeVisitList msg)
    {
        
        // Page 0 replaces the neighbor list. Any other page is stored in friendsDic under that
        // page number, overwriting an earlier copy of the same page.
        if (msg.m_paga == 0)    //邻居列 
        {
            listNeighborVisit = msg.m_visits;
        }
        else //好友列表
        {
            // A null visit list leaves the current page unchanged, but the total count and the
            // dictionary entry are still updated.
            currFriendVisitReqPage = msg.m_visits == null ? currFriendVisitReqPage : msg.m_paga;
            allFriendVisitCount = msg.m_allnumber;
            if (friendsDic.ContainsKey(msg.m_paga))
                friendsDic[msg.m_paga] = msg.m_visits;
            else friendsDic.Add(msg.m_paga, msg.m_visits);
        }
        if (updateFriends != null)updateFriends();
        

        HomeInfoPanel homeInfopanel = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
        if (homeInfopanel != null)
        {
            homeInfopanel.UpdateVisitList();
        }
    }

    void OnNetMessage(GS2U_VisitRecord msg)
    {
        listVisitRecord = msg.m_lists;
        if(listVisitRecord != null)
            listVisitRecord.Sort((_a,_b) => { return _b.m_timestamp.CompareTo(_a.m_timestamp); });//排序。
        HomeInfoPanel homeInfopanel = Common.UIManager.Instance.FindUISceneByType<HomeInfoPanel>(false);
        
        if (homeInfopanel != null)
        {
            RolePropertyComponent roleProp = LPersistentData.props;
            string prefsKey = m_prefs + roleProp.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            // The previous view time must be read before SaveRecHistoryList overwrites it. A
            // missing key counts as 0. The stored time is only read and updated while the info
            // panel is open.
            string time = UnityEngine.PlayerPrefs.GetString(prefsKey);
            m_Recordshistorytime = System.Convert.ToUInt64(string.IsNullOrEmpty(time) ? "0" : time);
            homeInfopanel.UpdateRecordPanel();
            homeInfopanel.ShowNearMsg();
            SaveRecHistoryList();
        }
    }

    // 赠送家具有效结果
    protected void OnNetMessage(GS2U_GivingFurniTrueForPartnerResult msg)
    {
        // Shows the prompt and updates the panel only when the gift succeeded and the present
        // panel is open.
        if (msg == null) return;
        PresentFurniPanel panel = Common.UIManager.Instance.FindUISceneByType<PresentFurniPanel>(false);
        if (panel != null && msg.m_isSucc)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.giveGift_strings_2), null, null, 0, MsgPriority.Low, true, true);
            panel.UpdatePanel(msg);
        }
    }
}
