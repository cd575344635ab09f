/*
 * Runs a UI scene with two views: a world map with one clickable component per playable scene, and
 * a current-map panel that shows a minimap texture with markers for NPCs, triggers, monsters,
 * objects, players and the local player's path. OnStart builds the scene list and loads the world
 * map texture asynchronously. Its callback opens the panel for the active map through
 * FillCurrentMapInfo, which reads map sizes into static fields before DrawCurrentMap loads the
 * minimap. WorldPosToMapPos reads those statics, so they must be set before any marker is made.
 * OnUpdate moves live markers and refreshes the teleport cooldown.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Common;
using Common.CommonHelper;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using TaskSys;
using UniScene;
using Game;
using Newbie;
using Guild;
using MapElement;
using PlayerBT = PelnoTra.PlayerBT;

/// <summary>
/// A UIScene whose lifecycle hooks drive it: OnUIResLoaded, then OnStart, then OnUpdate every
/// frame, and OnPreDestroy on close. Static fields outlive the instance and are shared by every
/// open of the map, so values written on one open are still present on the next.
/// </summary>
public class WorldMap : UIScene
{
    //mapObj resPath	
    public const string ms_worldAtlasCommonPath = "Textures/map/";
    //SceneInfo soucePath
    public static readonly string msr_worldMapName = "WorldMap";
    /// <summary>
    /// Compared in AddPlayerModeInfo with a team member's m_mapInstanceID. When they differ, a line
    /// tag is appended to that member's marker name. The shown code only reads this value.
    /// </summary>
    public static uint m_worldLine = 0;
    /// <summary>
    /// Map shown in the current-map panel. This can differ from the active scene's map after the
    /// user clicks another scene on the world map, and SameCurrentMap compares the two. m_baseMapID
    /// is filled from the config's Belongto entry when that entry exists.
    /// </summary>
    public int m_currentMapID = 0;
    public int m_baseMapID = 0;
    //sceneInfo respath
    public const string ms_main_city = "main_city";
    public const string ms_back_city_level = "back_city_level";
    public const string ms_autoPath_Line = "World_Line";
    //手绘
    public const string ms_monsterResName = "Sign_Mster";
    public const string ms_elite_monsterResName = "Sign_Mster_E";
    public const string ms_boss_monsterResName = "Sign_Boss";
    public const string ms_panel_monsterResName = "Sign_Mster_P";
    public const string ms_playerResName = "Sign_Player";
    public const string ms_teamMemberResName = "Sign_TeamMember";
    public const string ms_teleportResName = "Sign_Transmit";
    //手绘
    public const string ms_instanceResName = "";
    public const string ms_sceneResName = "";
    /// <summary>
    /// FillSceneInfo gives the world map component of the active scene the first background sprite
    /// and every other scene the second.
    /// </summary>
    public const string ms_mainCityResName = "Map_Bg_1";
    public const string ms_otherCityResName = "Map_Bg_0";

    public const string ms_npcResName_normal = "Sign_NPC";
    public const string ms_npcResName_po = "Sign_NPC";
    public const string ms_npcResName_eq = "Sign_NPC";
    public const string ms_npcResName_gd = "Sign_NPC";
    public const string ms_npcResName_par = "Sign_NPC_Active";
    public const string ms_npcResName_bank = "Sign_NPC";
    public const string ms_npcResName_fish = "Sign_NPC_Fish";
    //手绘
    public const string ms_npcResName_null = "";
    public const string ms_sceneSpecailMark = "map_tp";      //给予玩家特殊标识的地图标识符
    public const string ms_mapChangeMark = "c_enter";
    const string ms_epicMarkSpecails = "";

    public static readonly string msr_allMapInWorldMapInfoPath = "MiniMapInWorldMap.json";

    //---------map_Info-------------------
    private static string teleportStr;
    //获取 配置项地图数据
    public static float map_x_size = 0;
    /// <summary>
    /// World extents of the shown map, read from config by GetConfigMapSize. Together with the
    /// texture size below they give the pixels-per-world-unit ratio used by both conversion
    /// methods. For example, a 100-unit-wide map drawn 894 px wide gives 8.94 px per unit. While
    /// either value is 0, the conversions return zero vectors.
    /// </summary>
    public static float map_z_size = 0;
    /// <summary>
    /// World-space origin and yaw of the coordinate conversion. The centre comes from config, and
    /// the yaw is reset to 0 whenever the config read succeeds, so in the shown code both
    /// conversions rotate by zero.
    /// </summary>
    static Vector3 camera_domain_center = Vector3.zero;
    static float camera_domain_curYaw = 0;
    //获取当前地图资源图片尺寸
    public static float curMap_x_size = 0;
    /// <summary>
    /// Pixel size of the minimap texture after SetMapSzie has enlarged it. Set in
    /// DrawCurrentMap_SyncComponent before any marker is positioned. If the texture fails to load,
    /// the sizes from the previous map remain.
    /// </summary>
    public static float curMap_y_size = 0;
    /// <summary>
    /// Interval of ms_autoPathInfoDeadTimer. Path arrows are removed only after this many seconds
    /// have passed with no active move path.
    /// </summary>
    const float ms_commonClockIntervalTime = 3.0f;
    UnityEngine.Transform tempTran;
    //获取当前的UI 设定比例
    static float m_uiScale = 1.0f;
    //获取配置地图尺寸
    static int ms_worldmap_setting_x = 1366;
    /// <summary>
    /// World map bounds and scale, overwritten by GetConfigMapSize. SetSceneInfo runs from OnStart
    /// before FillCurrentMapInfo calls GetConfigMapSize, so on a given open it filters scenes with
    /// the values left by the previous open, or with these defaults on the first open.
    /// </summary>
    static int ms_worldmap_setting_y = 768;
    static float ms_worldmap_scale = 1.0f;
    /// <summary>
    /// Name label colours chosen in PlayerListForEachFunc_SetPlayerModeInfoMark. RemotePlayer
    /// entities, and members whose entity can't be found, get the first colour; the local player
    /// gets green.
    /// </summary>
    static Color ms_otherPlayerNameColor = new Color(0f, 0.75686276f, 1f);
    static Color ms_myNameColor = new Color(0f, 1f, 0f);

    //常量
    const int m_commonModLevel = 3;
    /// <summary>
    /// Drawing levels passed to DrawSpriteExpert. Monsters and path arrows use the lower level,
    /// most markers the common level, and NPCs with a non-default icon the higher level, so those
    /// NPCs sit above ordinary ones.
    /// </summary>
    const int m_commonModLowerLevel = 2;
    const int m_commonModHigherLevel = 4;
    /// <summary>
    /// Values match Cfgnpc.ncp_miniicon. FillMod_NPC skips NPC_Null entirely, so no marker is made
    /// for it.
    /// </summary>
    public enum NPCType
    {
        NPC_Normal = 0,
        NPC_Potion = 1,
        NPC_Equipment = 2,
        NPC_Event = 3,
        NPC_Bank = 4,
        NPC_Group = 5,
        NPC_Guild = 6,
        NPC_Fish = 7,
        NPC_Null = 100,
    }
    /// <summary>
    /// Icon type to sprite name. FillMod_NPC falls back to the normal NPC sprite for any icon type
    /// that is missing from this table.
    /// </summary>
    static Dictionary<int, string> ms_npcType_picName = new Dictionary<int, string>()
        {
           {(int)NPCType.NPC_Normal,ms_npcResName_normal},
           {(int)NPCType.NPC_Potion,ms_npcResName_normal},
           {(int)NPCType.NPC_Equipment,ms_npcResName_normal},
           {(int)NPCType.NPC_Event,ms_npcResName_par},
           {(int)NPCType.NPC_Bank,ms_npcResName_normal},
           {(int)NPCType.NPC_Group,ms_npcResName_normal},
           {(int)NPCType.NPC_Guild,ms_npcResName_null},
           {(int)NPCType.NPC_Fish,ms_npcResName_fish},
           {(int)NPCType.NPC_Null,ms_npcResName_null}
        };
    /// <summary>
    /// Values match Cfgmonster.MonsterType and are sparse. The FillMod and InitMobInMap paths look
    /// up ms_monsterType_picName with the indexer, so a config type outside these keys throws
    /// KeyNotFoundException. NPC_Null is skipped before that lookup.
    /// </summary>
    public enum MonsterType
    {
        Monster_Normal = 0,
        Monster_Boss = 1,
        Monster_Elite = 7,
        Monster_Panel = 8,
        NPC_Null = 100,
    }
    public static Dictionary<int, string> ms_monsterType_picName = new Dictionary<int, string>()
        {
           {(int)MonsterType.Monster_Normal,ms_monsterResName},
           {(int)MonsterType.Monster_Boss,ms_boss_monsterResName},
           {(int)MonsterType.Monster_Elite,ms_elite_monsterResName},
           {(int)MonsterType.Monster_Panel,ms_panel_monsterResName},
           {(int)MonsterType.NPC_Null,""}
        };
    /// <summary>
    /// Cast from CfgmapConvey.Opencondition. Only LEVEL and QUEST produce a permission entry;
    /// OTHER, or any other value, leaves the map out of ms_canTeleportMapIDs.
    /// </summary>
    public enum MapTeleportOpencondition
    {
        OTHER = -1,
        LEVEL = 0,
        QUEST = 1,
    }
    /// <summary>
    /// Cast from CfgmapConvey.IsConvey. Only ALLOW registers the map as a teleport target.
    /// </summary>
    public enum MapTeleportIsConvey
    {
        FORBID = 0,
        ALLOW = 1,
    }

    /// <summary>
    /// One marker on the current map. id is an entity code for live entities or a config id for
    /// stub data; uID is the role id that keys m_playerInfoList; pos is already in minimap pixel
    /// space. rootObj is the marker object, and UnLoad destroys it.
    /// </summary>
    class ModInfo
    {
        public ulong uID;
        public ulong id;
        public string name;
        public Vector2 pos;
        public float direction;
        public string resName;
        public string appendMsg;
        public GameObject rootObj;
        public void UnLoad()
        {
            if (rootObj != null)
            {
                GameObject.Destroy(rootObj);
            }

        }
    }
    /// <summary>
    /// One scene on the world map. lightSize is read at [0] and [1] as the highlight width and
    /// height, so the config array needs at least two entries.
    /// </summary>
    class SceneComponentInfo
    {
        public Database.Cfgmapsetting mapSetting;
        public string name;
        public int level;
        public string resName;
        public string currentMapName;
        public string worldMapName;
        public int refID;
        public bool specialMark;
        public Vector2 pos;
        public int[] lightSize;
        public GameObject rootObj;
    }
    /// <summary>
    /// Attached to each world map scene component through UICustomDataHolder, so the shared click
    /// handler can recover which map was clicked.
    /// </summary>
    class PassData
    {
        public object systemObj;
        public UnityEngine.Object unityObj;
        public Database.Cfgmapsetting mapSetting;
        public string strData = string.Empty;
    }
    /// <summary>
    /// The teleport button and its widgets. OnStart adds the sprite first and the label second;
    /// InitPanelObjFonts and SetTeleportCoolDownUIRepresentation read them at indices 0 and 1.
    /// </summary>
    class PassData_UIData
    {
        public GameObject owner;
        public List<UIWidget> uiWidgets = new List<UIWidget>();
        public void AddUIWidget(UIWidget _uiWidgets)
        {
            uiWidgets.Add(_uiWidgets);
        }
        /// <summary>
        /// The button is shown only when the caller asks for it and a server-provided boolean
        /// setting, read by a fixed key, is also on.
        /// </summary>
        public void SetOwnerActive(bool active)
        {
            if (owner != null)
            {
                bool serverToggle = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673611u);
                owner.SetActive(active && serverToggle);
            }
        }
    }
    /// <summary>
    /// Built per map by MapConveySettingKeysFunc. data holds the required level or task id,
    /// depending on conditionType. toggle is a snapshot taken at build time, and FillSceneInfo
    /// copies it into specialMark.
    /// </summary>
    class PassData_TeleportPermission
    {
        public bool toggle;
        public MapTeleportIsConvey conveyType;
        public int data;
        public MapTeleportOpencondition conditionType = MapTeleportOpencondition.OTHER;
    }
    /// <summary>
    /// One path arrow between two waypoints. miniMapShowObj is owned by this entry and destroyed by
    /// UnLoad.
    /// </summary>
    class WayPointInfo
    {
        public Vector2 miniMapPos;
        public GameObject miniMapShowObj;
        public void UnLoad()
        {
            if (miniMapShowObj != null)
            {
                GameObject.Destroy(miniMapShowObj);
            }
        }
    }
    //template
    GameObject m_mapPanel;
    GameObject m_closeBtn;
    GameObject m_informationBtn;
    GameObject m_teleportBtn;

    GameObject m_worldMap;
    GameObject m_worldMapComponent;
    //玩家方向组件
    GameObject m_playerDriction;
    GameObject m_playerDrictionFather;
    Transform m_playerDriTransform;
    UnityEngine.Transform m_mapOffset;
    //清空模块内容
    GameObject m_currentMapTrans;
    GameObject m_currentMapPanel;
    GameObject m_currentMapCloseBtn;
    GameObject m_currentMap;
    UnityEngine.Transform m_currentMapOffset;
    GameObject m_currentMapMod;
    //Pop
    GameObject m_popUpBtn;
    UIGrid m_popUpBtnGrid;
    Transform m_NoLineWarning;
    GameObject m_currentMask;
    TweenScale m_panelTweenScale;
    UITexture m_curMapTexture;
    UITexture m_worldMapTexture;
    UILabel m_pkModeLabel;
    UILabel m_currentPanelTitleLabel;

    //ms_local
    bool m_isWorldMap = false;
    /// <summary>
    /// Set from the map type in FillCurrentMapInfo. When either flag is true, FillModInfo and
    /// UpdateModPosInMap take monster markers from live scene entities instead of stub data, and
    /// only then is m_monsterTracetimer created.
    /// </summary>
    bool m_isInPhase = false;
    bool m_isInInstance = false;
    static bool ms_buttonCanUse = true;
    /// <summary>
    /// World map grid cell size, and the minimum current-map size that SetMapSzie enlarges the
    /// minimap texture to reach.
    /// </summary>
    public readonly int mr_maxMapWindowWidth = 1366;
    public readonly int mr_maxMapWindowHeight = 768;
    public readonly int mr_maxCurrentMapWindowWidth = 894;
    public readonly int mr_maxCurrentMapWindowHeight = 568;
    float m_touchScale = 1.0f;
    float m_lastBaseLength;
    float m_currentBaseLength;
    string m_currentMapSrcName = string.Empty;

    //trPlayer
    Dictionary<string, GameObject> m_instanceList = new Dictionary<string, GameObject>();
    //SceneInfo
    Dictionary<int, GameObject> m_sceneList = new Dictionary<int, GameObject>();
    /// <summary>
    /// m_allSceneUIDs and m_allSceneAtWorldMapPos are parallel lists that SetSceneInfo always
    /// appends to together. FillSceneInfo reads the position at the same index as the id.
    /// </summary>
    List<string> m_allWorldMapNames = new List<string>();
    List<int> m_allSceneUIDs = new List<int>();
    List<Vector2> m_allSceneAtWorldMapPos = new List<Vector2>();
    List<SceneComponentInfo> m_sceneInfo = new List<SceneComponentInfo>();
    //autoPath
    List<WayPointInfo> m_autoPathWayPointsInMiniMap = new List<WayPointInfo>();
    /// <summary>
    /// Static clock, rearmed each time arrows are drawn. CheckAutoPathWayPointShow clears the
    /// arrows once it has run out and no move path is found.
    /// </summary>
    static Common.CommonHelper.Clocks ms_autoPathInfoDeadTimer = null;
    //功能模块信息列表
    List<ModInfo> m_monsterInfoList = new List<ModInfo>();
    List<ModInfo> m_npcInfoList = new List<ModInfo>();
    List<ModInfo> m_triggerInfoList = new List<ModInfo>();
    List<ModInfo> m_collectionInfoList = new List<ModInfo>();
    List<ModInfo> m_useObjInfoList = new List<ModInfo>();
    /// <summary>
    /// Keyed by role id (ModInfo.uID), not by entity code. RepositionCurrentMapForMe therefore has
    /// to scan the values to find the local player by code.
    /// </summary>
    ContainerUtils.DictionaryOptimised_NormalType<ulong, ModInfo> m_playerInfoList = new ContainerUtils.DictionaryOptimised_NormalType<ulong, ModInfo>();
    //传送相关
    public static Common.CommonHelper.Clocks ms_teleportCDShowTimer;
    /// <summary>
    /// Cooldown in seconds. Any VIP level above 0 gives 0. Otherwise the map_convey global setup
    /// value is read once and cached in ms_map_convey. If the lookup yields no value the cache
    /// stays empty, so it is asked again on the next read, and 0 is returned. For example, 300
    /// shows in TeleportFunc as 5.0 minutes.
    /// </summary>
    float teleportCD
    {
        get
        {
            var viplv = Singleton<Common.VipManager>.Instance.VipLevel;
            if(viplv > 0)
            {
                return 0;
            }

            if(!ms_map_convey.HasValue)
            {
                ms_map_convey = Database.Cfgglobalsetup.GetFloat("map_convey");
            }
            var res = ms_map_convey;

            if (!res.HasValue)
            {
                return 0;
            }
            return (float)res.GetValueOrDefault();
        }
    }


    /// <summary>
    /// Map id to teleport permission. Although it has an ms_ prefix, this is an instance field,
    /// filled in InitPlayerTeleportInfo each time the UI resources load.
    /// </summary>
    Dictionary<int, PassData_TeleportPermission> ms_canTeleportMapIDs = new Dictionary<int, PassData_TeleportPermission>();
    float? ms_map_convey = null;
    /// <summary>
    /// Static flag set when the user confirms a teleport. AutoCheckTeleportRequesting consumes it
    /// once to record the teleport time. A cancel, an active scene cooldown, or quitting to login
    /// clears it.
    /// </summary>
    static bool m_teleportRequestingMark = false;
    /// <summary>
    /// Reset to 10 in DrawSceneComponent and increased by one per scene, so each later component
    /// gets a higher widget depth than the one before.
    /// </summary>
    int _sceneComponentDepth = 10;
    int playerLv = 1;
    PassData_UIData m_teleportBtnUIs;
    /// <summary>
    /// Static guard, so the quit-to-login handler is added once per process however many times the
    /// map opens. Its lambda touches only a static field.
    /// </summary>
    private static bool ms_delegated = false;

    /// <summary>
    /// 0.1-second clock, created only for instance or phase maps. UpdateModPosInMap resyncs live
    /// monster markers each time it fires.
    /// </summary>
    Common.CommonHelper.Clocks m_monsterTracetimer;
    /// <summary>
    /// Entity code to marker object for live monsters. Created in FillModInfo only when the panel
    /// shows the active map and that map is an instance or phase.
    /// </summary>
    ContainerUtils.DictionaryOptimised<ulong, GameObject> m_monsterMovableList;

    MapInfoData.MapBody m_mapObjs;
    GameObject m_cacheLabel;
    GameObject m_cacheSceneComponent;
    GameObject m_otherSceneComponent;
    /// <summary>
    /// Scroll target for the current-map panel when it shows a map other than the active one.
    /// Written by the marker drawing loops, where the last matching entry wins.
    /// </summary>
    public Vector2 m_epicMissPos;
    bool m_mapInited = false;
    /// <summary>
    /// When on, FillModInfo merges static markers that share an id and lie within
    /// ms_monsterGroupDis pixels of each other. See GroupMod.
    /// </summary>
    public static bool ms_useMonsterGroup = true;
    public static float ms_monsterGroupDis = 150.0f;
    /// <summary>
    /// Set true by GetPlayerInfo. OnClick_Currentmap only turns a tap into a move order while this
    /// is set.
    /// </summary>
    bool m_autoPath;

    /// <summary>
    /// Height in pixels of each path arrow sprite. Its width comes from the segment length in
    /// DrawArrowBetweenTwoPoint.
    /// </summary>
    static float ms_baseArrowSize = 15;


    /// <summary>
    /// True while the panel shows a map other than the active scene, as set in
    /// TeleportFunc_ShowTargetMap. OnUpdate then skips marker and path updates.
    /// </summary>
    private bool m_forceUnShowPlayer = false;

    /// <summary>
    /// Per-instance guard so the map tap handler and the waypoint and team-change subscriptions are
    /// added only the first time a current map finishes drawing. UnInitDelegate removes the two
    /// subscriptions.
    /// </summary>
    private bool m_currentMapBtn_delegated = false;

    //ForEach 临时数据
    static Scene tempMainScene = null;
    /// <summary>
    /// Scratch fields for ForEach callbacks, which receive only a key and a value. Callers set them
    /// just before ForEach and reset tempMainScene and monsters just after.
    /// </summary>
    ulong myCode;
    GameObject myObj;
    List<Monster> monsters;
    Monster curMonster;
    List<ulong> mIDs = new List<ulong>();

    /// <summary>
    /// Delegate caches, filled lazily by the action_ properties near the end of the class. The
    /// per-frame ForEach calls then reuse one delegate instead of converting a method group on
    /// every call.
    /// </summary>
    Action<ulong, GameObject> _action_MonsterMovableListForEachFunc_DeleteMobInMap;
    Action<ulong, ModInfo> _action_PlayerListForEachFunc_ResetObjReference;
    Action<ulong, ModInfo> _action_PlayerListForEachFunc_UpdateModPosInMap;
    Action<ulong, GameObject> _action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists;
    Action<Monster> _action_MonsterListForEachFunc_InitMobInMap;
    Action<ulong, ModInfo> _action_PlayerListForEachFunc_SetPlayerModeInfoMark;
    Action<ulong, ModInfo> _action_PlayerListForEachFunc_ClearPlayerList;
    Action<ulong, ModInfo> _action_PlayerListForEachFunc_MarkModAtMap;
    Action<ulong, GameObject> _action_MonsterMovableListForEachFunc_DestroyMobInMap;

    public static bool teleportRequestingMark
    {
        set { m_teleportRequestingMark = value; }
    }

    /// <summary>
    /// Returns true only when an active scene exists and its map config names a non-empty
    /// useminimap. In every other case it shows the no-minimap prompt and returns false.
    /// </summary>
    static public bool OpenCheck()
    {
        bool canOpen = true;
        Scene scene = WorldState.activeScene;
        if (scene == null)
        {
            canOpen = false;
        }
        Database.Cfgmapsetting destMap = scene != null ? Database.Cfgmapsetting.Get(scene.mapId) : null;
        if (destMap == null)
        { 
            canOpen = false; 
        }
        canOpen = destMap != null && !string.IsNullOrEmpty(destMap.useminimap);
        if (!canOpen)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_NoMinimap), null, null, 0, MsgPriority.Low, true, true);
        }

        return canOpen;
    }

    /// <summary>
    /// Creates and arms the shared one-second display clock if it doesn't exist yet. Only while
    /// that clock has not run out does it mark a teleport as requested and call
    /// AutoCheckTeleportRequesting, which stores the current server time as the last teleport time.
    /// </summary>
    static public void UpdateTepeleteTime()
    {
        if(ms_teleportCDShowTimer == null)
        {
            ms_teleportCDShowTimer = new Common.CommonHelper.Clocks(1, false);
            ms_teleportCDShowTimer.SetAlarm();
        }

        if(ms_teleportCDShowTimer != null && !ms_teleportCDShowTimer.OverTime())
        {
            teleportRequestingMark = true;
            AutoCheckTeleportRequesting();
        }
    }

    #region UI_Event
    /// <summary>
    /// Caches rootTransform in tempTran. OnStart and FindChildGameObject read it, so this hook must
    /// run before them. It also builds teleport permissions and makes sure the cooldown display
    /// clock exists.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        tempTran = rootTransform;
        tempTran.localPosition = Vector3.zero;
        InitPlayerTeleportInfo();
        if(ms_teleportCDShowTimer == null)
        {
            ms_teleportCDShowTimer = new Common.CommonHelper.Clocks(1, false);
            ms_teleportCDShowTimer.SetAlarm();
        }
    }
    /// <summary>
    /// Finds the panel widgets by path, wires the buttons, then calls InitPanel, FillSceneInfo and
    /// InitDelegate in that order. The teleport button widgets are registered before InitPanel
    /// because InitPanelObjFonts writes the label at index 1. The team position request made here
    /// is turned off again in OnPreDestroy.
    /// </summary>
    protected override void OnStart()
    {
        tempTran.localPosition = Vector3.zero;
        m_mapInited = false;
        m_mapPanel = FindChildGameObject("CenterAnchor/Maps_Ossfet/Map_Panel");
        m_closeBtn = FindChildGameObject("CenterAnchor/Close_Btn");
        m_mapOffset = FindChildGameObject("CenterAnchor/Maps_Ossfet").transform;

        m_worldMap = FindChildGameObject("CenterAnchor/Maps_Ossfet/Map_Panel/WorldMap");
        m_worldMapComponent = UIHelps.GetGameObject(m_worldMap.transform, "MapComponent");

        m_popUpBtn = UIHelps.GetGameObject(tempTran, "CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/PopUpBtn");
        m_popUpBtn.gameObject.SetActive(false);

        m_popUpBtnGrid = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/PopUpList_ChangeLine").GetComponent<UIGrid>();

        m_pkModeLabel = UIHelps.GetComponentInChild<UILabel>(tempTran, "CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet/Panel/MapPKFlag_Label");
        m_NoLineWarning = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Label").transform;


        m_currentMapTrans = FindChildGameObject("CenterAnchor/CurrentMapPanel");
        m_panelTweenScale = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect").GetComponent<TweenScale>();
        m_currentMask = FindChildGameObject("CenterAnchor/CurrentMapPanel/Mask");
        m_currentMask.gameObject.SetActive(false);
        // The mask is shown only after the open (forward) tween finishes and hidden after the
        // reverse tween, so it covers the screen only while the current-map panel is fully open.
        EventDelegate.Add(m_panelTweenScale.onFinished, () =>
                {
                    if (m_panelTweenScale.direction == AnimationOrTween.Direction.Forward)
                    {
                        m_currentMask.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_currentMask.gameObject.SetActive(false);
                    }
                });

        m_currentMapOffset = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet").transform;
        m_currentMapPanel = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet/Map_Panel");
        m_currentMapCloseBtn = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/Close_Btn").gameObject;
        m_currentMap = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet/Map_Panel/CurrentMap");
        m_currentMapMod = UIHelps.GetGameObject(tempTran, "CenterAnchor/CurrentMapPanel/Offect/Maps_Ossfet/Map_Panel/CurrentMap/CurrentMap_Mod");



        m_informationBtn = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Information_Btn");
        m_teleportBtn = FindChildGameObject("CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Teleport_Btn");

        if (m_teleportBtn != null)
        {
            UIHelps.SetUIEventVoidDelegate(m_teleportBtn, OnClick_Teleport);
            if (m_teleportBtnUIs == null)
            {
                m_teleportBtnUIs = new PassData_UIData();
            }
            m_teleportBtnUIs.owner = m_teleportBtn;
            m_teleportBtnUIs.AddUIWidget(UIHelps.GetComponentInChild<UISprite>(tempTran, "CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Teleport_Btn"));
            m_teleportBtnUIs.AddUIWidget(UIHelps.GetComponentInChild<UILabel>(tempTran, "CenterAnchor/CurrentMapPanel/Offect/PopList_Offset/Teleport_Btn/BaseLabel"));
        }

        // This close button only plays the panel tween in reverse and leaves the scene open.
        // m_closeBtn is the one that closes the whole scene.
        UIEventListener.Get(m_currentMapCloseBtn).onClick = (p_sender) =>
            {
                m_panelTweenScale.PlayReverse();
            };

        m_currentPanelTitleLabel = UIHelps.GetComponentInChild<UILabel>(tempTran, "CenterAnchor/CurrentMapPanel/Offect/Sign");
        UIHelps.SetUIEventVoidDelegate(m_closeBtn, OnClick_Close_Btn);
        UIHelps.SetUIEventVoidDelegate(m_informationBtn, OnClick_Information_Btn);

        InitPanel();
        FillSceneInfo();
        InitDelegate();

        if(Singleton<TeamManager>.Instance.isInTeam())
        {
            Singleton<TeamManager>.Instance.RequireForTeamMemberPos(true);
        }
	}

    /// <summary>
    /// Markers and path arrows move only after the first current-map draw has finished, and only
    /// while the active map is shown. The cooldown label refreshes once per second because the
    /// clock is rearmed after each refresh.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_mapInited && !m_forceUnShowPlayer)
        {
            UpdateModPosInMap();
            CheckAutoPathWayPointShow();
        }

        if (ms_teleportCDShowTimer != null && ms_teleportCDShowTimer.OverTime())
        {
            SetTeleportCoolDownUIRepresentation();
            ms_teleportCDShowTimer.SetAlarm();
        }
    }

    /// <summary>
    /// Undoes OnStart: removes signal handlers, releases both map textures, and stops the team
    /// member position requests. The TeamManager null check lets this run during shutdown.
    /// </summary>
    protected override void OnPreDestroy()
    {
        UnInitDelegate();
        UnloadTexture(ref m_worldMapTexture);
        UnloadTexture(ref m_curMapTexture);
        if (Singleton<TeamManager>.Instance != null)
        {
            Singleton<TeamManager>.Instance.RequireForTeamMemberPos(false);
        }
    }

    public void OpenGuildMap()
    {
    }

    #endregion

    #region Init
    /// <summary>
    /// Reads the UI scale, adds a mask collider to the background and caches the label and scene
    /// component templates. It then creates a fresh empty CurrentMap_Mod container before the text
    /// is set.
    /// </summary>
    void InitPanel()
    {
        m_uiScale = UIHelps.activeScale;
        UIHelps.CreateMaskCollider(UIHelps.GetGameObject(tempTran, "CenterAnchor/Background"));
        m_cacheLabel = UIHelps.GetGameObject(rootTransform, "CenterAnchor/TemplatePrefab/Label_sample");
        m_cacheSceneComponent = UIHelps.GetGameObject(rootTransform, "CenterAnchor/TemplatePrefab/SceneComponent");
        m_otherSceneComponent = UIHelps.GetGameObject(rootTransform, "CenterAnchor/TemplatePrefab/OhterSceneComponent");

        ClearCurrentMapNode();
        InitPanelObjFonts();
    }

    /// <summary>
    /// teleportStr is static, and SetTeleportCoolDownUIRepresentation reuses it as the base text of
    /// the countdown label. The title uses the active scene's map name, because GetMapNameByID with
    /// no argument reads it.
    /// </summary>
    void InitPanelObjFonts()
    {
        teleportStr = TextManager.GetText_S(TextDef.map_transTo);
        SetTitleMapName(GetMapNameByID());
        UIHelps.WriteLabel(base.GetChildComponent<UILabel>("CenterAnchor/PopList_Offset/PopUpList_ChangeLine/PopUpBtn/msg_label"),
            TextManager.GetText_S(TextDef.map_showGSLine));

        if (m_teleportBtnUIs != null && m_teleportBtnUIs.uiWidgets.Count >= 2)
        {
            var lableu = m_teleportBtnUIs.uiWidgets[1] as UILabel;
            if (lableu != null)
            {
                UIHelps.WriteLabel(lableu, teleportStr);
            }
        }


    }

    //填充下拉菜单
    void FillCurrentMapInfo(int mapID)
    {
        // Sets m_currentMapID first because the title, PK label and all later config lookups read
        // that field. The map type then picks the marker mode, GetConfigMapSize fills the static
        // sizes, and DrawCurrentMap starts the asynchronous texture load that finishes the
        // drawing.
        m_currentMapID = mapID;

        SetTitleMapName(GetMapNameByID(m_currentMapID));
        ShwoPKMode_CurrentMap();

        Database.Cfgmapsetting currentMapSetting = Database.Cfgmapsetting.Get(mapID);
        //null setting ahndle
        if (currentMapSetting == null)
        {
            // Without a config for the map nothing can be drawn, so the whole scene closes.
            OnClick_Close_Btn(base.rootGameObject);
            return;
        }

        Database.TMapType mapType = currentMapSetting.GetMapType();
        m_isInPhase = false;
        m_isInInstance = false;
        // Any map type other than the three listed leaves both flags false and uses the stub-data
        // marker path.
        switch (mapType)
        {
            case Database.TMapType.Planes:
                m_isInPhase = true;
                m_isInInstance = false;
                break;
            case Database.TMapType.Copy:
                m_isInPhase = false;
                m_isInInstance = true;
                break;
            case Database.TMapType.PlayMap:
                m_isInPhase = false;
                m_isInInstance = false;
                break;
        }

        Database.Cfgmapsetting baseMapSetting = Database.Cfgmapsetting.Get(currentMapSetting.Belongto);
        if (baseMapSetting != null)
        {
            m_baseMapID = baseMapSetting.id;
        }

        // A new 0.1-second clock replaces any earlier one each time an instance or phase map is
        // shown. Other map types keep whatever clock was there.
        if (m_isInInstance || m_isInPhase)
        {
            m_monsterTracetimer = new Clocks(0.1f);
        }

        CheckPopShow();

        string mapResName = GetMapResName(m_currentMapID);
        // Writes the static map sizes, camera centre and world map bounds through out parameters.
        // These must be set before DrawCurrentMap, because every marker position is computed from
        // them. If the reads fail, defaults are left in place: 100 by 100 units centred at (50, 0,
        // 50).
        if (GetConfigMapSize(mapResName, out map_x_size, out map_z_size, out camera_domain_center, out ms_worldmap_setting_x, out ms_worldmap_setting_y, out ms_worldmap_scale))
        {
            //人物朝向重置
            camera_domain_curYaw = 0;
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_readMapInfoFailed), null, null, 0, MsgPriority.Low, true, true);
            ULogFile.sharedInstance.LogError(TextManager.GetText_S(TextDef.map_readMapInfoFailed) + "Please Check MiniMapInWorldMapInfo.json");
        }

        m_allWorldMapNames.Add(msr_worldMapName);

        // Asynchronous. DrawCurrentMap_SyncReadTexture continues the work once the texture is
        // loaded.
        DrawCurrentMap();
    }

    /// <summary>
    /// Adds only the local player's marker data. AddPlayerModeInfo takes its local-player branch
    /// because standByData is null.
    /// </summary>
    void GetMyInfo()
    {
        LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
        if (localPlayer != null)
        {
            AddPlayerModeInfo(localPlayer, null);
        }
    }

    /// <summary>
    /// Rebuilds player markers from scratch. When another map is shown, the list is left empty, so
    /// no player markers appear. With team data every member is added and marked; otherwise only
    /// the local player is added, and DrawModsInCurrentMap draws it later.
    /// </summary>
    void GetPlayerInfo()
    {
        m_autoPath = true;
        ClearPlayerList();
        if (m_playerInfoList == null)
        {
            m_playerInfoList = new ContainerUtils.DictionaryOptimised_NormalType<ulong, ModInfo>();
        }

        if (!SameCurrentMap())
        {
            return;
        }

        List<TeamMemberInfo> newTeamInfoList = null;
        if (null != Singleton<NewTeamManager>.Instance && null != (Singleton<NewTeamManager>.Instance.myTeamInfo))
        {
            newTeamInfoList = Singleton<NewTeamManager>.Instance.myTeamInfo.m_infos;
        }

        if (newTeamInfoList != null && newTeamInfoList.Count > 0)
        {
            for (int index = 0; index < newTeamInfoList.Count; index++)
            {
                InitTeamMember(newTeamInfoList[index]);
            }
            SetPlayerModeInfoMark();
        }
        else
        {
            GetMyInfo();
        }
    }

    /// <summary>
    /// Reads the player's level once and records a permission for every teleport config row. toggle
    /// is a snapshot of this moment; CheckTeleportConveryEnable reads the live level and task state
    /// again before any teleport.
    /// </summary>
    void InitPlayerTeleportInfo()
    {
        if (ms_canTeleportMapIDs == null)
        {
            ms_canTeleportMapIDs = new Dictionary<int, PassData_TeleportPermission>();
        }
        playerLv = 1;
        LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
        if (player != null)
        {
            if (player.props != null)
            {
                playerLv = player.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
        }
        Database.CfgmapConvey[] mapTeles = Database.CfgmapConvey.GetAll();
        if (mapTeles != null)
        {
            for (int i = 0; i < mapTeles.Length; i++)
            {
                var t = mapTeles[i];
                MapConveySettingKeysFunc(t);

            }
        }
    }

    /// <summary>
    /// Example: IsConvey 1 (ALLOW), Opencondition 0 (LEVEL), Sparameter 30, and a level 25 player.
    /// The entry gets toggle false and data 30. With Opencondition 1 (QUEST), Sparameter is a task
    /// id and toggle is true only when that task is Completed.
    /// </summary>
    void MapConveySettingKeysFunc(Database.CfgmapConvey convey)
    {
        if (convey == null)
        {
            return;
        }

        MapTeleportIsConvey conveyType = (MapTeleportIsConvey)convey.IsConvey;
        if (conveyType != MapTeleportIsConvey.ALLOW)
        {
            return;
        }

        MapTeleportOpencondition condition = (MapTeleportOpencondition)convey.Opencondition;
        if (condition == MapTeleportOpencondition.LEVEL)
        {
            PassData_TeleportPermission permission = new PassData_TeleportPermission();
            int needLevel = convey.Sparameter;
            permission.toggle = playerLv >= needLevel;
            permission.conveyType = MapTeleportIsConvey.ALLOW;
            permission.conditionType = MapTeleportOpencondition.LEVEL;
            permission.data = needLevel;
            ContainerUtils.DictionaryAdd<int, PassData_TeleportPermission>(ms_canTeleportMapIDs, convey.MapId, permission);
        }
        else if (condition == MapTeleportOpencondition.QUEST)
        {
            PassData_TeleportPermission permission = new PassData_TeleportPermission();
            int needTask = convey.Sparameter;
            permission.toggle = TaskManager.GetInstance().QueryTaskState(convey.Sparameter) == TaskSys.eTaskState.Completed;
            permission.conveyType = MapTeleportIsConvey.ALLOW;
            permission.conditionType = MapTeleportOpencondition.QUEST;
            permission.data = needTask;
            ContainerUtils.DictionaryAdd<int, PassData_TeleportPermission>(ms_canTeleportMapIDs, convey.MapId, permission);
        }
    }

    /// <summary>
    /// On an instance or phase that is the active map, markers come from live monsters, plus NPC
    /// stubs for instances, and the method returns early. Otherwise any live monster markers are
    /// destroyed. An instance or phase viewed from elsewhere gets no markers. Any other map loads
    /// stub data into the five lists and then groups them.
    /// </summary>
    void FillModInfo()
    {
        if (SameCurrentMap())
        {
            if (m_isInPhase || m_isInInstance)
            {
                m_monsterMovableList = new ContainerUtils.DictionaryOptimised<ulong, GameObject>();
                List<Monster> monsterList = GetMainScene().entities.listMonster;
                if (monsterList != null)
                {
                    for (int monsterIndex = 0, monsterCount = monsterList.Count; monsterIndex < monsterCount; ++monsterIndex)
                    {
                        // Reuses the class-level curMonster scratch field. InitMobInMap and the
                        // update callbacks also write it, so it holds no meaning between calls.
                        curMonster = monsterList[monsterIndex];
                        if (curMonster != null)
                        {
                            Database.Cfgmonster sig = Database.Cfgmonster.GetFromDict(curMonster.id);
                            if(sig == null || sig.MonsterType == (int)MonsterType.NPC_Null)
                            {
                                continue;
                            }
                            string name = sig == null ? string.Empty : sig.ShowName;
                            // Live monsters are keyed by entity code and drawn at the lower level,
                            // so UpdateModPosInMap can find and move them later.
                            GameObject monsterObj = MarkModAtMap(m_currentMapMod, 
                                CreateModInfo(curMonster.code, name, curMonster.position, ms_monsterType_picName[sig.MonsterType]), 
                                null, false, false, m_commonModLowerLevel
                            );

                            if (monsterObj != null)
                            {
                                m_monsterMovableList.Add(curMonster.code, monsterObj);
                            }
                        }
                    }
                }

                if (m_isInInstance)
                {
                    m_mapObjs = LoadSceneMsg(m_currentMapID);
                    if (m_mapObjs != null)
                    {
                        FillMod_NPC();
                    }
                }
                return;
            }
        }

        if (m_monsterMovableList != null)
        {
            m_monsterMovableList.ForEach(action_MonsterMovableListForEachFunc_DestroyMobInMap);
            m_monsterMovableList.Clear();
        }

        if (m_isInInstance || m_isInPhase)
        {
            return;
        }

        m_mapObjs = LoadSceneMsg(m_currentMapID);
        if (m_mapObjs != null)
        {
            FillMod_Trigger();
            FillMod_NPC();
            FillMod_Monster();
            FillMod_Collection();
            FillMod_UseableObjs();
        }

        // GroupMod needs its input sorted by id, so SortModPos runs first. Both return null for an
        // empty list, so these fields may become null; later readers null-check them, and
        // RestTempData recreates them.
        if (ms_useMonsterGroup)
        {
            m_monsterInfoList = GroupMod(SortModPos(m_monsterInfoList));
            m_collectionInfoList = GroupMod(SortModPos(m_collectionInfoList));
            m_useObjInfoList = GroupMod(SortModPos(m_useObjInfoList));
        }
    }

    /// <summary>
    /// NPC stub positions come from the map data, and names fall back to refname when name is
    /// empty. The config title is stored as appendMsg, but it is drawn only for the two guild NPCs,
    /// which pass drawAppend true.
    /// </summary>
    void FillMod_NPC()
    {
        List<NpcStubData> npcInfoList = m_mapObjs.mapNpcStubs;
        if (npcInfoList != null)
        {
            for (int i = 0; i < npcInfoList.Count; ++i)
            {
                NpcStubData npcInfo = npcInfoList[i];
                Database.Cfgnpc npcSetting = Database.Cfgnpc.Get(npcInfo.m_id);
                if (npcSetting != null)
                {
                    string npcModResPath = ms_npcResName_normal;
                    // A failed TryGetValue sets the out value to null, so the fallback has to
                    // assign the normal sprite again.
                    if (ms_npcType_picName.TryGetValue(npcSetting.ncp_miniicon, out npcModResPath) == false)
                    {
                        npcModResPath = WorldMap.ms_npcResName_normal;
                    }

                    if (npcSetting.ncp_miniicon != (int)NPCType.NPC_Null)
                    {
                        m_npcInfoList.Add(CreateModInfo(
                            (ulong)npcSetting.id,
                            (!string.IsNullOrEmpty(npcSetting.name)) ? npcSetting.name : npcSetting.refname,
                            npcInfo.m_pos,
                            npcModResPath, npcSetting.title));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Trigger markers use the teleport sprite and carry the trigger name both as the label and as
    /// appendMsg. DrawModsInCurrentMap resizes them to 50 px wide.
    /// </summary>
    void FillMod_Trigger()
    {
        List<TriggerData> triggerList = m_mapObjs.mapTriggers;
        if (triggerList != null)
        {
            for (int i = 0; i < triggerList.Count; ++i)
            {
                TriggerData trigger = triggerList[i];
                if (trigger != null)
                {
                    m_triggerInfoList.Add(CreateModInfo(
                        (ulong)trigger.m_id,
                        trigger.m_name,
                        trigger.m_pos,
                        WorldMap.ms_teleportResName,
                        trigger.m_name));
                }
            }
        }
    }

    /// <summary>
    /// The id stored is the monster config ID, not a spawn id, so every spawn of one monster type
    /// shares an id. GroupMod depends on this to merge nearby spawns into one marker.
    /// </summary>
    void FillMod_Monster()
    {
        List<MonsterStubData> monsterList = m_mapObjs.mapMonsterStubs;
        if (monsterList != null)
        {
            for (int i = 0; i < monsterList.Count; ++i)
            {
                MonsterStubData monster = monsterList[i];
                Database.Cfgmonster monsterSettign = Database.Cfgmonster.GetFromDict(monster.m_id);

                if (monsterSettign != null)
                {
                    if(monsterSettign.MonsterType == (int)MonsterType.NPC_Null)
                    {
                        continue;
                    }
                    m_monsterInfoList.Add(CreateModInfo(
                        (ulong)monsterSettign.ID,
                        monsterSettign.ShowName,
                        monster.m_pos,
                        ms_monsterType_picName[monsterSettign.MonsterType]));
                }
            }
        }
    }

    /// <summary>
    /// Collection markers get an empty sprite name. Only their grouping and position carry meaning
    /// here.
    /// </summary>
    void FillMod_Collection()
    {
        List<CollectionData> collectionList = m_mapObjs.mapCollections;
        if (collectionList != null)
        {
            for (int i = 0; i < collectionList.Count; ++i)
            {
                CollectionData collection = collectionList[i];
                Database.Cfgobject collectionSettign = Database.Cfgobject.Get(collection.m_id);

                if (collectionSettign != null)
                {
                    m_collectionInfoList.Add(CreateModInfo(
                        (ulong)collectionSettign.id,
                        collectionSettign.name,
                        collection.m_pos,
                        string.Empty));
                }
            }
        }
    }

    void FillMod_UseableObjs()
    {
        List<UseableObjData> useableObjList = m_mapObjs.mapUseableObjs;
        if (useableObjList != null)
        {
            for (int i = 0; i < useableObjList.Count; ++i)
            {
                UseableObjData collection = useableObjList[i];
                Database.Cfgobject collectionSettign = Database.Cfgobject.Get(collection.m_id);

                if (collectionSettign != null)
                {
                    m_useObjInfoList.Add(CreateModInfo(
                        (ulong)collectionSettign.id,
                        collectionSettign.name,
                        collection.m_pos,
                        string.Empty));
                }
            }
        }
    }

    /// <summary>
    /// Takes the field by ref so a null list can be replaced with a new one before it is emptied.
    /// </summary>
    void RestTempData(ref List<ModInfo> tempInfo)
    {
        if (tempInfo == null)
        {
            tempInfo = new List<ModInfo>();
        }
        tempInfo.Clear();
    }

    /// <summary>
    /// Empties all five marker lists as a side effect, so every call discards markers filled
    /// earlier. The map data comes from res2 of the map in m_currentMapID; the caller's mapID
    /// argument is not used for the lookup.
    /// </summary>
    private MapInfoData.MapBody LoadSceneMsg(int mapID)
    {
        RestTempData(ref m_triggerInfoList);
        RestTempData(ref m_monsterInfoList);
        RestTempData(ref m_collectionInfoList);
        RestTempData(ref m_useObjInfoList);
        RestTempData(ref m_npcInfoList);
        Database.Cfgmapsetting setting = Database.Cfgmapsetting.Get(m_currentMapID);
        string resName = setting != null ? setting.res2 : string.Empty;
        return MapInfoData.LoadSceneMsg_ForWorldMap(resName);
    }

    /// <summary>
    /// Builds one SceneComponentInfo per scene kept by SetSceneInfo, then starts the world map
    /// draw. specialMark copies the teleport permission toggle when one exists for that map and
    /// stays false otherwise.
    /// </summary>
    void FillSceneInfo()
    {
        SetSceneInfo();

        if (m_allSceneUIDs != null && m_allSceneUIDs.Count > 0)
        {
            int NowMapID = WorldState.activeScene.mapId;
            for (int i = 0; i < m_allSceneUIDs.Count; i++)
            {
                int sceneID = m_allSceneUIDs[i];
                Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(sceneID);
                if (mapSetting != null)
                {
                    string sceneName = mapSetting.show_name;

                    SceneComponentInfo info = new SceneComponentInfo();
                    info.mapSetting = mapSetting;
                    info.name = string.Format("Scene_{0}", sceneName);
                    info.level = mapSetting.playerEnter_MinLevel;
                    // The active scene gets the first background sprite and every other scene gets
                    // the second.
                    info.resName = mapSetting.id == NowMapID ? ms_mainCityResName : ms_otherCityResName;
                    info.pos = m_allSceneAtWorldMapPos[i];
                    info.worldMapName = msr_worldMapName;
                    info.currentMapName = sceneName;
                    info.lightSize = mapSetting.worldMapHighlight;
                    info.refID = sceneID;

                    PassData_TeleportPermission teleportData = null;
                    if (ms_canTeleportMapIDs.TryGetValue(mapSetting.id, out teleportData))
                    {
                        if (teleportData != null)
                        {
                            info.specialMark = teleportData.toggle;
                        }
                    }
                    m_sceneInfo.Add(info);
                }
            }
        }

        DrawWorldMaps();
    }

    /// <summary>
    /// Keeps only PlayMap scenes with subtype 0 whose raw world map coordinates fit within the
    /// current world map bounds. Positions are scaled only after that check passes. For example,
    /// WorldMapx 600 with scale 1.5 gives x 900.
    /// </summary>
    void SetSceneInfo()
    {
        //得到所有的可以在世界地图上显示的场景
        Database.Cfgmapsetting[] sceneList = Database.Cfgmapsetting.GetAll();
        m_allSceneUIDs = new List<int>();
        m_allSceneAtWorldMapPos = new List<Vector2>();
        for (int i = 0; i < sceneList.Length; i++)
        {
            Database.Cfgmapsetting mapMetadata = sceneList[i];
            if (mapMetadata != null
             && (mapMetadata.WorldMapx <= ms_worldmap_setting_x)
             && (mapMetadata.WorldMapy <= ms_worldmap_setting_y))
            
            {
                Vector2 pos = new Vector2(mapMetadata.WorldMapx * ms_worldmap_scale, mapMetadata.WorldMapy * ms_worldmap_scale);
                if (mapMetadata.GetMapType() == Database.TMapType.PlayMap && mapMetadata.subtype == 0) //isActive
                {
                        m_allSceneUIDs.Add(mapMetadata.id);
                        m_allSceneAtWorldMapPos.Add(pos);
                }
            }
        }
    }

    void SetTitleMapName(string mapName)
    {

        if (m_currentPanelTitleLabel != null)
        {
            m_currentPanelTitleLabel.text = mapName;
        }
    }
    #endregion

    #region DrawMap
    /// <summary>
    /// module内容填充
    /// </summary>
    /// <param name="go"></param>
    /// <param name="modInfo"></param>
    /// <param name="resizeX"></param>
    /// <param name="drawPixelOffset"> 将obj根据尺寸进行偏移,用来在地图中显示blabla_res的方向 </param>
    /// <returns></returns>
    GameObject MarkModAtMap(GameObject go, ModInfo modInfo, float? resizeX = null, bool drawAppend = false, bool drawPixelOffset = false, int drawingLevel = m_commonModLevel)
    {
        // Adds a child under go and draws the sprite at the given level. The sprite is optionally
        // resized to resizeX, placed at modInfo.pos, and can get a name or info label. If modInfo
        // belongs to the local player, the direction arrow is attached. Returns the new object, or
        // null when go is null.
        if (go != null)
        {
            GameObject m_Obj = NGUITools.AddChild(go);
            int m_ObjHeightOffset = 0;
            if (m_Obj != null)
            {
                Transform tran = m_Obj.transform;
                m_Obj.name = string.Format("Component_{0}", modInfo.name);

                Vector2 modObjSize = UIHelps.DrawSpriteExpert(m_Obj, modInfo.resName, null, drawingLevel);
                if (resizeX != null)
                {
                    // Keeps the sprite's aspect ratio. For example, resizeX 50 on a 100 by 80
                    // sprite gives 50 by 40.
                    Vector2 resisedSize = new Vector2((float)resizeX, ((float)resizeX * (modObjSize.y)) / (modObjSize.x));
                    UIHelps.DrawSpriteExpertResize(m_Obj, modInfo.resName, resisedSize, null, drawingLevel);
                    modObjSize = resisedSize;

                    // Markers with no sprite name are hidden only in this resize branch. Without
                    // resizeX they stay active.
                    if (string.IsNullOrEmpty(modInfo.resName))
                    {
                        m_Obj.gameObject.SetActive(false);
                    }
                }
                // Half the sprite height sets where the labels go: the name label at -1.5h-10 and
                // the info label at +h. For a 40 px high sprite, h is 20, so the name sits at y
                // -40 and the info at y 20.
                m_ObjHeightOffset = (int)modObjSize.y / 2;

                tran.localPosition = new Vector3(modInfo.pos.x, modInfo.pos.y, 0);
                // The raw quaternion (0, 0, direction, 1) is used as given. Every shown caller
                // passes direction 0, which yields the identity rotation.
                tran.rotation = new Quaternion(0, 0, modInfo.direction, 1.0f);

                //应对world地图的描述信息有增加需求的情况
                if (drawAppend)
                {
                    if (!string.IsNullOrEmpty(modInfo.name))
                    {
                        DrawLabel(m_Obj, modInfo.name + "_Name", new Vector3(0, -m_ObjHeightOffset * 1.5f - 10, 0), modInfo.name, 41);
                    }

                    if (!string.IsNullOrEmpty(modInfo.appendMsg))
                    {
                        DrawLabel(m_Obj, modInfo.name + "_Info", new Vector3(0, m_ObjHeightOffset, 0), modInfo.appendMsg, 41);
                    }
                }

                // Does nothing unless this marker belongs to the local player and no direction
                // arrow exists yet.
                DrawPlayerDriection(m_Obj, modInfo, null, drawingLevel);

                // Raises the marker by a quarter of its height, which is half of the half-height,
                // when its child sprite is found.
                if (drawPixelOffset)
                {
                    UISprite PicAsHandle = tran.GetComponentInChildren<UISprite>();
                    if (PicAsHandle != null)
                    {
                        tran.localPosition += new Vector3(0, m_ObjHeightOffset * 0.5f, 0);
                    }
                    else
                    {
                        PicAsHandle.width = 2;
                        PicAsHandle.height = 2;
                    }
                }
                return m_Obj;
            }
        }
        return null;
    }

    /// <summary>
    /// The arrow is a pair of objects. The outer object, m_playerDriTransform, is rotated every
    /// frame, while the inner sprite is fixed 20 px out and turned 90 degrees. Clearing the current
    /// map container destroys both, and Unity then compares them equal to null, so the next local
    /// player marker recreates the arrow.
    /// </summary>
    void DrawPlayerDriection(GameObject m_Obj, ModInfo modInfo, UIAtlas uiAtlas = null, int depth = 0)
    {
        LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
        if (player != null && m_playerDriction == null && modInfo.uID == player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
        {
            m_playerDriction = NGUITools.AddChild(m_Obj);
            m_playerDriction.name = "Driction";
            m_playerDriTransform = m_playerDriction.transform;
            m_playerDrictionFather = NGUITools.AddChild(m_playerDriction);
            m_playerDrictionFather.name = "m_Driction";
            m_playerDrictionFather.transform.localPosition = new Vector3(20, 0, 0);
            m_playerDrictionFather.transform.eulerAngles = new Vector3(0, 0, 90);
            m_playerDrictionFather.AddComponent<UISprite>();
            UIHelps.DrawSpriteExpert(m_playerDrictionFather, "Sign_MapDirection", null, depth);
            m_playerDrictionFather.SetActive(true);
        }
    }

    /// <summary>
    /// 生成当前地图
    /// </summary>
    void DrawCurrentMap()
    {
        // Loads Textures/map/ plus the map's useminimap name. Drawing continues in
        // DrawCurrentMap_SyncReadTexture.
        if (m_currentMap != null)
        {
            UIHelps.DrawTexture_Async(m_currentMap, ms_worldAtlasCommonPath + GetMapResName(m_currentMapID), 1, DrawCurrentMap_SyncReadTexture, true);
        }
    }

    /// <summary>
    /// If the panel object is gone before the texture arrives, the texture is unloaded at once
    /// instead of being kept.
    /// </summary>
    void DrawCurrentMap_SyncReadTexture(UnityEngine.Object _texture)
    {
        if (m_currentMap == null)
        {
            Texture2D tempTex = _texture as Texture2D;
            TextureLoader.UnloadTexture(ref tempTex);
            return;
        }
        m_curMapTexture = _texture as UITexture;
        DrawCurrentMap_SyncComponent();
    }

    /// <summary>
    /// Only enlarges, never shrinks. It scales both sides by the larger of the two ratios, so each
    /// side reaches at least its maximum and the aspect ratio is kept. For example, 600 by 400 into
    /// 894 by 568 gives ratios 1.49 and 1.42, so the texture becomes 894 by 596.
    /// </summary>
    public static void SetMapSzie(UITexture map, int maxWidth, int maxHeight)
    {
        if (map != null)
        {
            if (map.width < maxWidth || map.height < maxHeight)
            {
                float px = maxWidth * 1.0f / map.width;
                float pY = maxHeight * 1.0f / map.height;
                float p0 = px > pY ? px : pY;
                map.width = (int)(map.width * p0);
                map.height = (int)(map.height * p0);
            }
        }
    }

    /// <summary>
    /// Sizes the texture and records curMap_x_size and curMap_y_size before GetPlayerInfo and
    /// FillModInfo. Both of those convert positions through WorldPosToMapPos, which reads these
    /// sizes. The box collider is sized to the map so taps anywhere on it reach OnClick_Currentmap.
    /// </summary>
    void DrawCurrentMap_SyncComponent()
    {
        if (m_currentMap != null)
        {
            if (m_curMapTexture != null)
            {
                SetMapSzie(m_curMapTexture, mr_maxCurrentMapWindowWidth, mr_maxCurrentMapWindowHeight);

                curMap_x_size = m_curMapTexture.width;
                curMap_y_size = m_curMapTexture.height;
            }
            GameObject go = m_currentMap;
            BoxCollider cmBC = Common.UnityUtils.RequireComponent<BoxCollider>(go);
            if (cmBC != null)
            {
                cmBC.center = Vector3.zero;
                cmBC.size = new Vector3(curMap_x_size, curMap_y_size, 0);
            }

            GetPlayerInfo();
            FillModInfo();

            DrawModsInCurrentMap();
            // On the active map the panel centres on the player and draws any path already
            // running. On another map it scrolls to m_epicMissPos, or resets the scroll view to
            // its centre when m_forceUnShowPlayer is set.
            if (SameCurrentMap())
            {
                OnClick_Currentmap_Show(base.rootGameObject);
                PreInitAutoPathWayPoint();
            }
            else
            {
                if (m_currentMapPanel != null)
                {
                    if (!m_forceUnShowPlayer)
                    {
                        SetMapPosition(m_epicMissPos);
                    }
                    else
                    {
                        var m_scollView = m_currentMapPanel.GetComponent<UIScrollView>();
                        if (m_scollView != null)
                        {
                            m_scollView.movement = UIScrollView.Movement.Unrestricted;
                            m_scollView.relativePositionOnReset = new Vector2(0.5f, 0.5f);
                            m_scollView.MoveRelative(-m_currentMapPanel.transform.localPosition);
                            m_scollView.SetDragAmount(0, 0, false);
                        }
                    }

                }
            }
            if (!m_currentMapBtn_delegated)
            {
                UIHelps.SetUIEventVoidDelegate(m_currentMap, OnClick_Currentmap);
                Game.Sig.Map.slot_PlayerMoveToWayPointInfo += InitAutoPathWayPoint;
                Singleton<NewTeamManager>.Instance.OnTeamInfoChanged += OnTeamMemberChanged;
                m_currentMapBtn_delegated = true;
            }
            // Lets OnUpdate start moving markers. It is set only after every marker has been
            // created.
            m_mapInited = true;

        }
    }

    /// <summary>
    /// Draws in this order: monsters with name labels at the lower level, then usable objects, then
    /// NPCs, then triggers resized to 50 px wide, and last the player markers that don't have an
    /// object yet.
    /// </summary>
    void DrawModsInCurrentMap()
    {
        if (m_currentMapMod == null)
        {
            m_currentMapMod = UIHelps.GetGameObject(m_currentMap.transform, "CurrentMap_Mod");
        }

        if (m_currentMapMod != null)
        {
            DoDrawMods(m_monsterInfoList, null, true, false, m_commonModLowerLevel);
            DoDrawMods(m_useObjInfoList);
            if (m_npcInfoList != null)
            {
                for (int i = 0; i < m_npcInfoList.Count; i++)
                {
                    ModInfo nji = m_npcInfoList[i];
                    int npcdrTypeLevel = m_commonModLevel;
                    if (nji.resName != WorldMap.ms_npcResName_normal)
                    {
                        npcdrTypeLevel = m_commonModHigherLevel;
                    }
                    if (string.IsNullOrEmpty(nji.resName) || nji.resName.Contains(ms_epicMarkSpecails))
                    {
                        m_epicMissPos = nji.pos;
                    }

                    //帮会特殊处理
                    if (nji.id == 30027 || nji.id == 30028)
                    {
                        // The two guild NPC ids get a guild sign instead of the normal icon. The
                        // sign at index 0 is used for the NPC matching the owner base id, and
                        // index 1 for the other, so signList must have at least two entries. Each
                        // gets a name label from config and a fixed 70 by 70 icon.
                        var signList = Singleton<GuildManager>.Instance.GetT_Oguildsignid();
                        var MBaseId = Singleton<GuildManager>.Instance.GetOwnerBaseNpc;
                        string sighid;
                        if (nji.id != MBaseId)
                        {
                            sighid = signList[1].ToString();
                        }
                        else
                        {
                            sighid = signList[0].ToString();
                        }
                        string strSignId = sighid;
                        nji.name = (nji.id == MBaseId) ? Database.Cfgnpc.Get(30027).refname : Database.Cfgnpc.Get(30028).refname;
                        GameObject signMark = MarkModAtMap(m_currentMapMod, nji, null, true, true, npcdrTypeLevel);
                        UIResourPath.SetAllIcon(ResourceType.Guild, signMark.transform.GetComponent<UISprite>(), "ArmySign_" + strSignId);
                        signMark.transform.GetComponent<UISprite>().width = 70;
                        signMark.transform.GetComponent<UISprite>().height = 70;
                        continue;
                    }
                    MarkModAtMap(m_currentMapMod, nji, null, false, true, npcdrTypeLevel);
                }
            }
            if (m_triggerInfoList != null)
            {
                for (int i = 0; i < m_triggerInfoList.Count; i++)
                {
                    MarkModAtMap(m_currentMapMod, m_triggerInfoList[i], 50, false, false, m_commonModLevel);
                }
            }
            if (m_playerInfoList != null)
            {
                m_playerInfoList.ForEach(action_PlayerListForEachFunc_MarkModAtMap);
            }
        }
    }

    void DoDrawMods(List<ModInfo> tagModList, float? resizeX = null, bool drawAppend = false, bool drawPixelOffset = false, int drawingLevel = m_commonModLevel)
    {
        if (tagModList != null)
        {
            for (int i = 0; i < tagModList.Count; i++)
            {
                // Entries with id 11003 are skipped. On map 7002, ids 11000 to 11002 are forced to
                // draw with labels, and GuildManager text replaces the text of the marker's first
                // child label.
                ModInfo itemInfo = tagModList[i];
                if (itemInfo.resName.Contains(ms_epicMarkSpecails))
                {
                    m_epicMissPos = itemInfo.pos;
                }
                //帮会签到
                if (tagModList[i].id == 11003) continue;
                if(tagModList[i].id >= 11000 && tagModList[i].id <= 11002 && WorldState.activeScene.mapId == 7002)
                {
                    var tagMark = MarkModAtMap(m_currentMapMod, itemInfo, resizeX, true, drawPixelOffset, drawingLevel);
                    GuildManager gmanager = Singleton<GuildManager>.Instance;
                    if(gmanager!= null)
                        tagMark.transform.GetChild(0).GetComponent<UILabel>().text = gmanager.GetMapStringById((uint) tagModList[i].id);
                }
                else
                {
                    MarkModAtMap(m_currentMapMod, itemInfo, resizeX, drawAppend, drawPixelOffset, drawingLevel);
                }
            }
        }
    }

    /// <summary>
    /// One grid row whose cells are the size of the map window. In NGUI, maxPerLine 0 means the
    /// grid never wraps. The world texture loads asynchronously, and its callback finishes the draw
    /// only if the world map object still exists.
    /// </summary>
    void DrawWorldMaps()
    {
        if (m_allWorldMapNames != null && m_worldMap != null)
        {
            UIGrid grid = Common.UnityUtils.RequireComponent<UIGrid>(m_worldMap);
            if (grid != null)
            {
                grid.maxPerLine = 0;
                grid.cellWidth = mr_maxMapWindowWidth;
                grid.cellHeight = mr_maxMapWindowHeight;

                if (m_worldMapComponent != null)
                {
                    GameObject mapObj = UIHelps.GetGameObject(m_worldMapComponent.transform, "MapSprite");
                    if (mapObj != null)
                    {
                        UIHelps.DrawTexture_Async(mapObj, ms_worldAtlasCommonPath + msr_worldMapName, 1, _texture =>
                        {
                            if (m_worldMap != null)
                            {
                                m_worldMapTexture = _texture as UITexture;
                                DrawWorldMaps_SyncComponent(msr_worldMapName);
                            }
                        }, true);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Sizes the map widget and its texture to the world map bounds times the scale, then adds the
    /// container for the scene components. For example, 1366 by 768 at scale 1.5 gives 2049 by
    /// 1152.
    /// </summary>
    void DrawWorldMaps_SyncComponent(string worldMapNameStr)
    {
        if (m_worldMap != null && m_worldMapComponent != null)
        {
            if (m_worldMapTexture != null)
            {
                UIWidget widget = Common.UnityUtils.RequireComponent<UIWidget>(m_worldMapComponent);
                if (widget != null)
                {
                    int resSizeX = (int)(ms_worldmap_setting_x * ms_worldmap_scale);
                    int resSizeY = (int)(ms_worldmap_setting_y * ms_worldmap_scale);

                    widget.autoResizeBoxCollider = true;
                    widget.width = resSizeX;
                    widget.height = resSizeY;
                    m_worldMapTexture.width = resSizeX;
                    m_worldMapTexture.height = resSizeY;

                    UIHelps.AdjustColliderToMatch(m_worldMapComponent);
                }
            }

            GameObject sceneComponent = NGUITools.AddChild(m_worldMapComponent);
            if (sceneComponent != null)
            {
                sceneComponent.name = "SceneComponent";
                DrawSceneComponent(worldMapNameStr, sceneComponent);
            }
        }
    }

    /// <summary>
    /// Clones the current-scene template for the active map and the other template for every other
    /// scene. Each clone gets a rising depth, its PassData, its name and level labels, and the
    /// scroll view. Only the active scene loads a highlight texture. After the loop, the
    /// current-map panel opens for the active map, and the cooldown display refreshes in every
    /// case.
    /// </summary>
    void DrawSceneComponent(string mapName, GameObject targetMap)
    {
        if (null != m_sceneInfo)
        {
            List<SceneComponentInfo> sceneList = m_sceneInfo;
            if (sceneList != null && sceneList.Count > 0 && m_cacheSceneComponent != null && m_otherSceneComponent != null)
            {
                _sceneComponentDepth = 10;
                for (int i = 0; i < sceneList.Count; i++)
                {
                    SceneComponentInfo info = sceneList[i];
                    if (info != null)
                    {
                        bool isAtCurrentMap = info.mapSetting.id == WorldState.activeScene.mapId;
    
                        GameObject newComponentObj = NGUITools.AddChild(targetMap, isAtCurrentMap ? m_cacheSceneComponent : m_otherSceneComponent);
                        if (newComponentObj != null)
                        {
                            UIWidget widget = newComponentObj.GetComponent<UIWidget>();
                            if (widget != null)
                            {
                                widget.depth = _sceneComponentDepth++;
                            }
                            newComponentObj.name = string.Format("Scene_{0}", info.mapSetting.id);
                            newComponentObj.transform.localPosition = new Vector3(info.pos.x, info.pos.y, 0);


                            PassData userdata = new PassData();
                            userdata.strData = info.currentMapName;
                            userdata.unityObj = newComponentObj;
                            userdata.mapSetting = info.mapSetting;
                            UICustomDataHolder.Get(newComponentObj).data = userdata;

                            UIHelps.SetUIEventVoidDelegate(newComponentObj, OnClick_SceneComponent_ShowTagMap, false);

                            UIResourPath.SetAllSprite(ResourceType.Public, UIHelps.GetComponentInChild<UISprite>(newComponentObj, "Bg"),
    info.resName);

                            // The templates must contain SceneName/NameInfo, SceneLevel/LevelInfo
                            // and Light children. The name shown is the config show_name looked up
                            // by refID.
                            UILabel npcMap = newComponentObj.transform.FindChild("SceneName/NameInfo").GetComponent<UILabel>();
                            npcMap.text = GetMapNameByID(info.refID);

                            UILabel npcLevel = newComponentObj.transform.FindChild("SceneLevel/LevelInfo").GetComponent<UILabel>();
                            npcLevel.text = info.level.ToString();

                            UITexture tex = newComponentObj.transform.FindChild("Light").GetComponent<UITexture>();

                            tex.width = info.lightSize[0];
                            tex.height = info.lightSize[1];
                            if (isAtCurrentMap)
                            {
                                DrawLightMiniMap("Textures/UI/Highlight_" + info.mapSetting.name, tex);
                            }

                            UIDragScrollView dscollView = Common.UnityUtils.RequireComponent<UIDragScrollView>(newComponentObj);
                            if (dscollView != null && m_mapPanel != null)
                            {
                                dscollView.scrollView = m_mapPanel.GetComponent<UIScrollView>();
                            }

                            if (info.mapSetting != null && m_sceneList != null)
                            {
                                m_sceneList.Add(info.mapSetting.id, newComponentObj);
                            }

                            info.rootObj = newComponentObj;
                        }
                    }
                }


                SceneComponent_ShowTagMap(WorldState.activeScene.mapId);
            }
        }

        SetTeleportCoolDownUIRepresentation();
    }

    /// <summary>
    /// A loaded highlight texture is added to m_dynaUsedTextures so it is released with the scene.
    /// If the scene has gone in the meantime, the texture is unloaded right away.
    /// </summary>
    void DrawLightMiniMap(string path, UITexture texObj)
    {

        TextureLoader.AsyncLoadTexture(path, (_tex) =>
        {
            Texture2D tempTex = _tex as Texture2D;
            if (tempTex != null)
            {
                if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(tempTex);
                    if (texObj != null)
                    {
                        texObj.mainTexture = tempTex;
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tempTex);
                }
            }

        });
    }
    #endregion

    #region DynaEvent
    /// <summary>
    /// Player markers follow their entities every frame. Monster markers resync only when the
    /// 0.1-second clock fires. Markers already matched are moved and removed from mIDs and
    /// monsters, markers whose monster is gone are destroyed, and whatever remains in monsters gets
    /// a new marker. For example, markers {A, B} against live [B, C] move B, destroy A's object and
    /// create C.
    /// </summary>
    void UpdateModPosInMap()
    {
        float tempTime = Time.deltaTime;
        if (m_playerInfoList != null)
        {
            tempMainScene = GetMainScene();
            m_playerInfoList.ForEach(action_PlayerListForEachFunc_UpdateModPosInMap);
            tempMainScene = null;
        }
        if (m_isInInstance || m_isInPhase)
        {
            if (m_monsterTracetimer != null && m_monsterTracetimer.TimesUp(tempTime))
            {
                Scene mainScene = GetMainScene();
                if (mainScene != null)
                {
                    monsters = mainScene.FindAll<Monster>();
                    if (monsters != null && monsters.Count > 0)
                    {
                        mIDs.Clear();
                        for (int i = 0; i < monsters.Count; ++i)
                        {
                            mIDs.Add(monsters[i].code);
                        }
                        m_monsterMovableList.ForEach(action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists);
                        m_monsterMovableList.Trim();
                        monsters.ForEach(action_MonsterListForEachFunc_InitMobInMap);
                        monsters = null;
                    }
                    else
                    {
                        if (m_monsterMovableList != null)
                        {
                            m_monsterMovableList.ForEach(action_MonsterMovableListForEachFunc_DeleteMobInMap);
                            m_monsterMovableList.Clear();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the seconds elapsed since the last recorded teleport, not the seconds left. It
    /// returns 0 when the server clock reads earlier than that record.
    /// </summary>
    uint GetTeleportCoolDownSecond()
    {
        uint th = Singleton<GameSettingData>.Instance.GetLastTeleportTime();
        uint t = Singleton<GameSettingData>.Instance.GetCurrentServerTime();

        if(t >= th)
        {
            return t - th;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Remaining time is teleportCD minus the elapsed seconds, never below 0. For example, with a
    /// 300-second cooldown and 120 seconds elapsed, 180 remain: the sprite turns gray, its collider
    /// is disabled and the label reads teleportStr(180s). At 0 the button is white, clickable and
    /// shows plain text.
    /// </summary>
    void SetTeleportCoolDownUIRepresentation()
    {
        if (m_teleportBtnUIs != null)
        {
            if (m_teleportBtnUIs.uiWidgets != null)
            {
                int uiWidgetCount = m_teleportBtnUIs.uiWidgets.Count;
                if (uiWidgetCount >= 1)
                {
                    uint seconed = GetTeleportCoolDownSecond();
                    uint needDelay = (uint)teleportCD;
                    uint delay = 0;
                    if(needDelay > seconed)
                    {
                        delay = needDelay - seconed;
                    }
                    var teleportSprite = m_teleportBtnUIs.uiWidgets[0] as UISprite;
                    if (teleportSprite != null)
                    {
                        teleportSprite.fillAmount = 1;
                        teleportSprite.color = delay > 0 ? Color.gray : Color.white;
                        if (m_teleportBtn != null)
                        {
                            var bc = m_teleportBtn.GetComponent<BoxCollider>();
                            if (bc != null)
                            {
                                bc.enabled = delay != 0 ? false : true;
                            }
                        }
                    }

                    if (uiWidgetCount >= 2)
                    {
                        var teleportLabel = m_teleportBtnUIs.uiWidgets[1] as UILabel;
                        if (teleportLabel != null)
                        {
                            teleportLabel.text = delay > 0 ? teleportStr + "(" + delay.ToString() + "s)" : teleportStr;
                        }
                    }
                }
            }
        }
    }



    void OnClick_Close_Btn(GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }

    void OnClick_Information_Btn(GameObject go)
    {

    }

    /// <summary>
    /// Centres the panel on the local player's marker. If the active scene has moved to a different
    /// map than the one shown, it rebuilds the panel for that map; otherwise it only refreshes the
    /// title and PK label. Teleport button visibility is then updated for the map shown.
    /// </summary>
    void OnClick_Currentmap_Show(GameObject go)
    {
        if (ms_buttonCanUse && m_isWorldMap)
        {
            m_isWorldMap = false;
            m_currentMap.transform.position = Vector3.zero;
        }

        if (!m_isWorldMap)
        {
            CheckPopShow();
        }

        RepositionCurrentMapForMe();

        if (m_currentMap != null)
        {
            m_currentMap.transform.localPosition = Vector3.zero;
        }

        Scene sceneMark = GetMainScene();
        if (sceneMark != null && sceneMark.mapId != m_currentMapID)
        {
            m_isWorldMap = false;
            ClearCurrentMapNode();
            m_forceUnShowPlayer = false;
            FillCurrentMapInfo(sceneMark.mapId);
        }
        else
        {
            SetTitleMapName(GetMapNameByID(m_currentMapID));
            ShwoPKMode_CurrentMap();
        }

        CheckTeleportBtnShow(m_currentMapID);
    }

    /// <summary>
    /// Turns a tap into a move order. The panel centre's screen position is (panel + offset local
    /// position) / uiScale plus half the screen size. The tap's offset from it, times uiScale, is
    /// in map pixels. For example, on a 1280 by 720 screen with scale 1, offset (100, 0) and a tap
    /// at (840, 360), the result is map point (100, 0). That point is converted to world space and
    /// given terrain height.
    /// </summary>
    void OnClick_Currentmap(GameObject go)
    {
        m_uiScale = UIHelps.activeScale;
        Vector2 touchPos = new Vector2(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);

        if (m_autoPath && m_currentMapPanel != null)
        {
            Vector2 dragScrollviewScreenPos = new Vector2(
                (m_currentMapPanel.transform.localPosition.x + m_currentMapOffset.localPosition.x) / m_uiScale + ScreenTool.width / 2,
                (m_currentMapPanel.transform.localPosition.y + m_currentMapOffset.localPosition.y) / m_uiScale + ScreenTool.height / 2);


            Vector2 clickedScreenPos = (touchPos - dragScrollviewScreenPos) * m_uiScale;

            Vector3 posOnMap;
            posOnMap = MapPosToWorldPos(clickedScreenPos);

            if (SameCurrentMap() && BaseScene.GetHeightOnTerrain(posOnMap.x, posOnMap.z, out posOnMap.y))
            {
                LocalPlayer mBase = WorldState.activeScene.GetLocalPlayer();

                if (mBase != null)
                {
                    float disApart = Vector2.Distance(new Vector2(mBase.transform.localPosition.x, mBase.transform.localPosition.z), new Vector2(posOnMap.x, posOnMap.z));
                    // Requests the equipped mount only when the target is farther than the mount
                    // table's minimum distance.
                    if (disApart > MountDatas.datas.GetMinDistanceForMountUp())
                    {
                        mBase.RequsetMountUpEquiped();
                    }

                    PlayerController mController = mBase.actionCmdController as PlayerController;
                    if (mController != null)
                    {
                        PlayerBT.Blackboard bb = mController.blackboard;

                        if (bb != null)
                        {
                            // Erasing the blackboard first drops any earlier orders before the new
                            // MoveTo is written. Task running data is cleared as well.
                            bb.EraseAll();
                            bb.Write_MoveTo(posOnMap);
                            bb.TerminateLockedPos(false);

                            TaskManager.GetInstance().ClearTaskRunningData();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Recovers the map from the PassData that DrawSceneComponent attached. It then shows that map,
    /// updates teleport button visibility and requests its line list.
    /// </summary>
    void OnClick_SceneComponent_ShowTagMap(GameObject sender)
    {

        PassData userdata = UICustomDataHolder.Get(sender).data as PassData;
        if (userdata != null)
        {
            if (userdata.mapSetting != null)
            {
                TeleportFunc_ShowTargetMap(userdata.mapSetting.id);
                CheckTeleportBtnShow(userdata.mapSetting.id);
                RequestCurrentMapLine(userdata.mapSetting.id);
            }
        }
    }

    void SceneComponent_ShowTagMap(int mapId)
    {
        TeleportFunc_ShowTargetMap(mapId);
        CheckTeleportBtnShow(mapId);
        RequestCurrentMapLine(mapId);
    }

    /// <summary>
    /// The map id is sent as a ushort, so ids above 65535 would wrap. ShowCurrentMapLine takes a
    /// message of the matching list type.
    /// </summary>
    public static void RequestCurrentMapLine(int mapId)
    {
        U2GS_RequestMapLineList ublMsg = new U2GS_RequestMapLineList();
        ublMsg.m_mapID = (ushort)mapId;
        Networker.Instance.SendMessage(ublMsg);
    }

    /// <summary>
    /// PriProp_ChangeLineCD is compared with the current game time as a timestamp. For waits of 60
    /// seconds or more, minutes are shown. The division is done in Int64 before rounding, so 119
    /// seconds shows 1 minute. Players in combat get a prompt, dead players get nothing, and
    /// otherwise the request is sent and the auto-fight state is kept for after the change.
    /// </summary>
    void RequestChangeLine(int mapId, uint lineId)
    {
        Int64 Cd = LPersistentData.localPlayer.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ChangeLineCD);
        Int64 remindCd = Cd - (Int64)GameTime.GetCurTime;
        Scene mScene = GetMainScene();
        if (remindCd > 0)
        {
            if (remindCd >= 60)
            {
                int CdTime = Mathf.RoundToInt(remindCd / 60);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.changeChannel_strings_4), CdTime.ToString()), null, null, 0, MsgPriority.Low, true, true);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(TextManager.GetText_S(TextDef.changeChannel_strings_5), remindCd.ToString()), null, null, 0, MsgPriority.Low, true, true);
            }
            return;
        }
        if (mScene != null)
        {
            LocalPlayer mLocalPlayer = WorldState.activeScene.GetLocalPlayer();
            if (mLocalPlayer != null)
            {
                if (mLocalPlayer.props != null && mLocalPlayer.props.IsInCombatState())
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.changeChannel_strings_1), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
                if (mLocalPlayer.IsDead())
                {
                    return;
                }
                U2GS_RequestEnterMapLine ulmsg = new U2GS_RequestEnterMapLine();
                ulmsg.m_lineID = lineId;
                ulmsg.m_mapID = (ushort)mapId;

                Networker.Instance.SendMessage(ulmsg);
                LPersistentData.m_isNeedAutoFightWhenChangeLine = mLocalPlayer.IsAutoFightOn();
            }
        }
    }

    /// <summary>
    /// Handles only a list for the active scene's map. Lines are sorted by id, existing grid
    /// buttons are reused by index, and the template is cloned when more are needed. With maxnum
    /// 100, the crowd threshold is ceil(80): 79 players shows fluent, 80 to 99 crowded, and 100 or
    /// more full. Spare buttons are hidden. Any other message hides every button and shows the
    /// warning.
    /// </summary>
    public void ShowCurrentMapLine(GS2U_MapLineList msg)
    {
        if (msg.m_lineList != null && msg.m_mapID == WorldState.activeScene.mapId)
        {
            msg.m_lineList.Sort((MapLineInfo _a, MapLineInfo _b) => { return _a.m_lineID > _b.m_lineID ? 1 : -1; });
            for (int i = 0; i < msg.m_lineList.Count; i++)
            {
                MapLineInfo lineInfo = msg.m_lineList[i];
                if (lineInfo != null)
                {
                    GameObject nPopBtn;
                    if (i + 1 > m_popUpBtnGrid.transform.childCount)
                    {
                        nPopBtn = NGUITools.AddChild(m_popUpBtnGrid.gameObject, m_popUpBtn);
                    }
                    else
                    {
                        nPopBtn = m_popUpBtnGrid.transform.GetChild(i).gameObject;
                    }
                    nPopBtn.SetActive(true);
                    Database.Cfgmapsetting mSetting = Database.Cfgmapsetting.Get(m_currentMapID);
                    UISprite mSprite = nPopBtn.transform.FindChild("Chatstate").GetComponent<UISprite>();
                    GameObject mCurrent = nPopBtn.transform.FindChild("Select").gameObject;
                    UILabel mLabel = nPopBtn.transform.FindChild("Chatlabel").GetComponent<UILabel>();
                    int playerNumber = lineInfo.m_number;
                    int crowdFull = playerNumber - (int)System.Math.Ceiling(mSetting.maxnum * 0.8f);
                    int fullLine = playerNumber - mSetting.maxnum;
                    if (crowdFull < 0)
                    {
                        UIResourPath.SetAllSprite(ResourceType.Public, mSprite, "Server_Fluent");
                    }
                    else if (crowdFull >= 0 && fullLine < 0)
                    {
                        UIResourPath.SetAllSprite(ResourceType.Public, mSprite, "Server_Crow");
                    }
                    else
                    {
                        UIResourPath.SetAllSprite(ResourceType.Public, mSprite, "Server_Full");
                    }
                    mCurrent.SetActive(lineInfo.m_inStates == 1);
                    mLabel.text = string.Format(TextManager.GetText_S(TextDef.map_changeChannel), lineInfo.m_lineID.ToString());
                    // lineInfo is declared inside the loop, so each button's lambda captures its
                    // own line and requests that line.
                    UIEventListener.Get(nPopBtn).onClick = (p_sender) =>
                    {
                        RequestChangeLine(m_currentMapID, lineInfo.m_lineID);
                    };
                }
            }
            if (m_popUpBtnGrid.transform.childCount > msg.m_lineList.Count)
            {
                for (int i = msg.m_lineList.Count; i < m_popUpBtnGrid.transform.childCount; i++)
                {
                    m_popUpBtnGrid.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            m_popUpBtnGrid.Reposition();

            m_NoLineWarning.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < m_popUpBtnGrid.transform.childCount; i++)
            {
                m_popUpBtnGrid.transform.GetChild(i).gameObject.SetActive(false);
            }
            m_NoLineWarning.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Needs a map config whose scene asset file is present, and acts only when the panel shows a
    /// map other than the active one. After the permission check passes, a confirm box appears. OK
    /// sets the requesting flag, then drops it and stops if the scene is still on teleport
    /// cooldown, or else sends the transfer. Cancel clears the flag.
    /// </summary>
    void TeleportFunc(int tagMapID)
    {
        Database.Cfgmapsetting destMap = Database.Cfgmapsetting.Get(tagMapID);
        if (destMap != null && ResourcePatch.CheckSceneAssetFile(destMap.id, destMap.GetLevelName()))
        {
            if (!SameCurrentMap())
            {
                if (CheckTeleportConveryEnable(destMap.id))
                {
                    ButtonInformation par1 = new ButtonInformation();
                    ButtonInformation par2 = new ButtonInformation();
                    string par1_text = TextManager.GetText_S(TextDef.C_4);
                    UIHelps.ShowConfirmMessageBox(ref par1, par1_text, p_sender =>
                    {
                        m_teleportRequestingMark = true;
                        Scene scen = GetMainScene();
                        if (scen != null && scen.isTeleportCDing)
                        {
                            m_teleportRequestingMark = false;
                            return;
                        }

                        TeleportToMap(Database.Cfgmapsetting.Get(destMap.id)); 
                    }, ref par2, TextManager.GetText_S(TextDef.D_4), p_sender =>
                    {
                        m_teleportRequestingMark = false;
                    });

                    var lv = Singleton<Common.VipManager>.Instance.VipLevel;
                    if (lv < 1)
                    {
                        // Players below VIP level 1 see the cooldown in minutes with one decimal.
                        // For example, a teleportCD of 90 seconds shows as 1.5.
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, string.Format(TextManager.GetText_S(TextDef.map_teleport_interval), float.Parse((teleportCD / 60.0f).ToString("#0.0"))), par1, par2, 0, MsgPriority.Low, true, true);
                    }
                    else
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.map_teleport_teleConfirm), par1, par2, 0, MsgPriority.Low, true, true);
                    }
                }
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_teleport_tip1), null, null, 0, MsgPriority.Low, true, true);
            }
        }
    }

    /// <summary>
    /// Clears the old markers, sets m_forceUnShowPlayer when the map is not the active one, plays
    /// the open tween and rebuilds the panel for the map. The scroll view is reset only for a
    /// non-active map.
    /// </summary>
    public void TeleportFunc_ShowTargetMap(int tagMapID)
    {
        Scene currentScene = GetMainScene();
        if (currentScene != null)
        {

            m_isWorldMap = false;
            ClearCurrentMapNode();
            m_forceUnShowPlayer = (tagMapID == currentScene.mapId) ? false : true;
            m_panelTweenScale.PlayForward();
            FillCurrentMapInfo(tagMapID);

            if (!SameCurrentMap())
            {
                m_currentMapPanel.GetComponent<UIScrollView>().ResetPosition();
            }
        }
    }

    /// <summary>
    /// Refused on maps that DailyManager reports as bike race, guild battle or guild snowman maps.
    /// Otherwise it clears task running data and tries to teleport to the map the panel shows.
    /// </summary>
    void OnClick_Teleport(GameObject go)
    {
        if (WorldState.activeScene != null)
        {
            Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (mapSetting != null)
            {
                Daily.DailyManager dailyManager = Singleton<Daily.DailyManager>.Instance;
                if (dailyManager.IsBikeRaceMap(mapSetting) || dailyManager.IsGuildBattle(mapSetting) || dailyManager.IsGuildSnowmanMap(mapSetting))
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.needforspeedtext13), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
        }
        TaskManager.GetInstance().ClearTaskRunningData();
        TeleportFunc(m_currentMapID);
    }
    #endregion

    #region Others
    #region Delegate
    /// <summary>
    /// Entering a scene or a plane instance closes the panel. The quit-to-login handler is
    /// registered only once per process because of ms_delegated, and UnInitDelegate never removes
    /// it.
    /// </summary>
    void InitDelegate()
    {
        Game.Sig.scene.slot_EnterScene += Auto_ClosePanel;
        Game.Sig.mission.slot_EnterPlanesInstance += Auto_ClosePanel;

        if (!ms_delegated)
        {
            ms_delegated = true;
            Game.Sig.scene.slot_QuitToLogin += () => { m_teleportRequestingMark = false; };
        }
    }

    void UnInitDelegate()
    {
        Game.Sig.scene.slot_EnterScene -= Auto_ClosePanel;
        Game.Sig.mission.slot_EnterPlanesInstance -= Auto_ClosePanel;
        if (null != Singleton<NewTeamManager>.Instance)
            Singleton<NewTeamManager>.Instance.OnTeamInfoChanged -= OnTeamMemberChanged;
        Game.Sig.Map.slot_PlayerMoveToWayPointInfo -= InitAutoPathWayPoint;
    }



    /// <summary>
    /// Adapts the int-carrying EnterScene signal to the parameterless close.
    /// </summary>
    void Auto_ClosePanel(int mapid)
    {
        Auto_ClosePanel();
    }

    /// <summary>
    /// Closes any open message box, such as the teleport confirm, before closing this panel.
    /// </summary>
    void Auto_ClosePanel()
    {
        Singleton<MessageBoxManager>.Instance.CloseMessageBox(false);
        UIHelps.CloseOpenedUIPanel<WorldMap>();
    }
    #endregion



    /// <summary>
    /// Shown only for maps that have a permission entry and are not the active scene.
    /// SetOwnerActive additionally needs the server setting to be on.
    /// </summary>
    public void CheckTeleportBtnShow(int tagMapID)
    {
        bool toggle = false;
        if (m_teleportBtnUIs != null)
        {
            if (ms_canTeleportMapIDs != null && ms_canTeleportMapIDs.ContainsKey(tagMapID))
            {
                Scene currentScene = GetMainScene();
                toggle = (currentScene != null && currentScene.mapId != tagMapID) ? true : false;
            }

            m_teleportBtnUIs.SetOwnerActive(toggle);
        }

    }

    private bool CheckPopShow()
    {
        bool showSign = false;
        return showSign;
    }

    #endregion

    #region Tools
    /// <summary>
    /// All widget lookups start from tempTran, so they work only after OnUIResLoaded has run.
    /// </summary>
    private GameObject FindChildGameObject(string path)
    {
        return Common.CommonHelper.UIHelps.GetGameObject(tempTran, path);
    }


    /// <summary>
    /// Besides returning the scene, it shows a prompt and closes the whole map when there is no
    /// active scene. A caller can therefore see the panel closing partway through its own work.
    /// </summary>
    Scene GetMainScene()
    {
        Scene scene = WorldState.activeScene;
        if (scene == null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_AccessMainSceneFailed), null, null, 0, MsgPriority.Low, true, true);
            OnClick_Close_Btn(base.rootGameObject);
        }

        return scene;
    }

    /// <summary>
    /// Map id 0 or a missing config gives an empty name.
    /// </summary>
    public static string GetMapResName(int mapID)
    {
        if (mapID != 0)
        {
            Database.Cfgmapsetting setting = Database.Cfgmapsetting.Get(mapID);
            if (setting != null)
            {
                return setting.useminimap;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Converts the world position to map pixels at creation time using the current static sizes.
    /// Markers made before those statics are set get positions that are never corrected.
    /// </summary>
    ModInfo CreateModInfo(ulong id, string name, Vector3 worldPos, string resName, string appendMsg = null, float dir = 0)
    {
        ModInfo info = new ModInfo();
        info.id = id;
        info.name = name;
        info.pos = WorldPosToMapPos(worldPos);
        info.resName = resName;
        info.appendMsg = appendMsg;
        info.direction = dir;
        return info;
    }
    /// <summary>
    /// Sorts the given list in place by id and returns the same list object, or null when the list
    /// is null or empty.
    /// </summary>
    List<ModInfo> SortModPos(List<ModInfo> monsterList)
    {
        if (monsterList == null || monsterList.Count == 0)
        {
            return null;
        }
        List<ModInfo> newMonsterInfo = new List<ModInfo>();
        if (monsterList != null && monsterList.Count > 0)
        {
            newMonsterInfo = monsterList;
            newMonsterInfo.Sort((ModInfo x, ModInfo y) => { return x.id > y.id ? 1 : (x.id == y.id) ? 0 : -1; });
        }
        return newMonsterInfo;
    }

    /// <summary>
    /// Needs input sorted by id, and it consumes that list. Each run of equal ids becomes one
    /// marker at the average position of members within ms_monsterGroupDis of the group leader's
    /// running midpoint. Members that are too far stay behind and are grouped again by recursion.
    /// For example, id 5 at x 0, 100 and 400 gives markers at 50 and 400.
    /// </summary>
    List<ModInfo> GroupMod(List<ModInfo> monsterList)
    {
        if (monsterList == null || monsterList.Count == 0)
        {
            return null;
        }

        List<ModInfo> newMonsterInfo = new List<ModInfo>();
        List<ModInfo> sortedMonsters = monsterList;
        ulong id = 0;
        int index = 0;
        int count = 0;
        Vector2 posContainer = Vector2.zero;
        for (int monsterIndex = 0; monsterIndex < sortedMonsters.Count; monsterIndex++)
        {
            if (sortedMonsters[monsterIndex].id > id)
            {
                if (count > 0)
                {
                    Vector2 mosterInfo = posContainer / count;
                    sortedMonsters[index].pos = mosterInfo;
                    newMonsterInfo.Add(sortedMonsters[index]);
                    sortedMonsters.RemoveAt(index);
                    // Removing the leader at an earlier index shifts the current element down by
                    // one, so the index steps back to keep pointing at it.
                    monsterIndex--;
                }
                id = sortedMonsters[monsterIndex].id;
                index = monsterIndex;
                count = 1;
                posContainer = sortedMonsters[monsterIndex].pos;
            }
            else
            {
                float dis = Vector2.Distance(sortedMonsters[index].pos, sortedMonsters[monsterIndex].pos);
                if (dis <= ms_monsterGroupDis && index < sortedMonsters.Count)
                {
                    posContainer = posContainer + sortedMonsters[monsterIndex].pos;
                    count++;
                    // The leader's position moves to the midpoint of itself and each new member,
                    // and later distance checks measure from there. The final position is still
                    // overwritten with the averaged sum when the group closes.
                    sortedMonsters[index].pos = (sortedMonsters[index].pos + sortedMonsters[monsterIndex].pos) / 2;
                    sortedMonsters.RemoveAt(monsterIndex);
                    monsterIndex--;
                }
            }
        }
        if (count > 0)
        {
            Vector2 mosterInfo = posContainer / count;
            sortedMonsters[index].pos = mosterInfo;
            newMonsterInfo.Add(sortedMonsters[index]);
            sortedMonsters.RemoveAt(index);
        }
        // Leftovers are only same-id members that were too far from their leader, so each
        // recursion round pulls out at least one group.
        if (sortedMonsters.Count > 0)
        {
            newMonsterInfo.AddRange(GroupMod(sortedMonsters));
        }
        return newMonsterInfo;
    }

    #region WorldPos <-> MapPos
    /// <summary>
    /// Uses the static camera yaw and centre of the map currently shown.
    /// </summary>
    static Vector2 WorldPosToMapPos(Vector3 worldPos)
    {
        return WorldPosToMapPos(camera_domain_curYaw, camera_domain_center, worldPos);
    }


    /// <summary>
    /// Moves the point so the camera centre becomes the origin, rotates it by minus the yaw around
    /// Y, then scales x and z by texture pixels per world unit; world z becomes map y. For example,
    /// with yaw 0, centre (50, 0, 50), a 100 by 100 map and an 894 by 596 texture, world (75, y,
    /// 50) maps to (223.5, 0). While the sizes are unset, the result is zero.
    /// </summary>
    public static Vector2 WorldPosToMapPos(float cameraDomainCurYaw, Vector3 cameraDomainCenter, Vector3 worldPos)
    {
        Vector2 resPos = Vector2.zero;
        if (map_x_size > 0 && map_z_size > 0)
        {
            Quaternion curQ = Quaternion.AngleAxis(-cameraDomainCurYaw, Vector3.up);
            Matrix4x4 currentMatrix = Matrix4x4.TRS(Vector3.zero, curQ, Vector3.one);

            Vector3 movedClickPosition = new Vector3(worldPos.x - cameraDomainCenter.x, 0, worldPos.z - cameraDomainCenter.z);
            Vector3 finalPos = currentMatrix.MultiplyPoint(movedClickPosition);
            float mapX = curMap_x_size / map_x_size;
            float mapY = curMap_y_size / map_z_size;
            resPos.x = finalPos.x * mapX;
            resPos.y = finalPos.z * mapY;
        }

        return resPos;
    }

    /// <summary>
    /// The inverse of WorldPosToMapPos: divide by pixels per unit, rotate by plus the yaw, then add
    /// the centre. For example, 223.5 becomes 25 and then 75. Height stays 0, and
    /// OnClick_Currentmap fills it from the terrain.
    /// </summary>
    Vector3 MapPosToWorldPos(Vector2 clickPos)
    {
        Vector3 res = Vector3.zero;
        if (map_x_size > 0 && map_z_size > 0)
        {
            Quaternion curQ = Quaternion.AngleAxis(camera_domain_curYaw, Vector3.up);
            Matrix4x4 currentMatrix = Matrix4x4.TRS(Vector3.zero, curQ, Vector3.one);

            float k = curMap_x_size / map_x_size;
            float kk = curMap_y_size / map_z_size;
            res.x = clickPos.x / k;
            res.z = clickPos.y / kk;

            res = currentMatrix.MultiplyPoint(res);
            res += camera_domain_center;
        }

        return res;
    }
    #endregion

    /// <summary>
    /// Resets the scroll view to the centre, then finds the marker whose entity code equals the
    /// local player's. The list is keyed by role id, so this scans it through ForEach and the
    /// myCode and myObj fields. It then scrolls to that marker.
    /// </summary>
    void RepositionCurrentMapForMe()
    {
        if (m_currentMapPanel != null && m_playerInfoList != null)
        {
            UIScrollView scollView = m_currentMapPanel.GetComponent<UIScrollView>();
            if (scollView != null)
            {
                scollView.movement = UIScrollView.Movement.Unrestricted;
                scollView.relativePositionOnReset = new Vector2(0.5f, 0.5f);
                scollView.MoveRelative(-m_currentMapPanel.transform.localPosition);
                UniScene.Entity player = WorldState.activeScene.GetLocalPlayer();
                if (player != null)
                {
                    myCode = player.code;
                    myObj = null;
                    m_playerInfoList.ForEach(action_PlayerListForEachFunc_ResetObjReference);
                    if (myObj != null)
                    {
                        SetMapPosition(myObj.transform.localPosition);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts a map offset measured from the texture centre into NGUI drag amounts from 0 to 1. Y
    /// is inverted because a drag amount of 0 is the top. For example, (0, 0) gives (0.5, 0.5), and
    /// (447, 298) on an 894 by 596 map gives (1, 0).
    /// </summary>
    void SetMapPosition(Vector2 mapPosOffset)
    {
        UIScrollView scollView = m_currentMapPanel.GetComponent<UIScrollView>();
        float dragPosX = (mapPosOffset.x + curMap_x_size * 0.5f) / curMap_x_size;
        float dragPosY = 1 - (mapPosOffset.y + curMap_y_size * 0.5f) / curMap_y_size;
        scollView.SetDragAmount(dragPosX, dragPosY, false);
    }
    #endregion

    #region MapInfo

    /// <summary>
    /// The reader keeps only the most recent read in its fields, so the minimap values are copied
    /// out before the world map read replaces them. result is then reassigned, so the return value
    /// reflects only the world map read. A failed minimap read shows its own prompt but still
    /// returns true when the world map read succeeds.
    /// </summary>
    public static bool GetConfigMapSize(string mapName, out float sizeX, out float sizeZ, out Vector3 cameraCenter, out int worldmap_setting_x, out int worldmap_setting_y, out float worldmap_scale)
    {
        bool result = true;
        sizeX = 100; sizeZ = 100; cameraCenter = new Vector3(50, 0, 50);
        worldmap_setting_x = 1366; worldmap_setting_y = 768; worldmap_scale = 1;
        result = Singleton<WorldMapInfoReader>.Instance.ReadMapData(mapName, WorldMapInfoReader.MapCategory.MiniMap);
        if (result)
        {
            sizeX = Singleton<WorldMapInfoReader>.Instance.size_x;
            sizeZ = Singleton<WorldMapInfoReader>.Instance.size_z;
            cameraCenter = new Vector3(Singleton<WorldMapInfoReader>.Instance.camera_position_x, 0, Singleton<WorldMapInfoReader>.Instance.camera_position_z);
        }

        if (result == false)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.map_readMapInfoFailed) + " : [" + mapName + "]", null, null, 0, MsgPriority.Low, true, true);
        }

        result = Singleton<WorldMapInfoReader>.Instance.ReadMapData(msr_worldMapName, WorldMapInfoReader.MapCategory.WorldMap);
        if (result)
        {
            worldmap_setting_x = (int)Singleton<WorldMapInfoReader>.Instance.size_x;
            worldmap_setting_y = (int)Singleton<WorldMapInfoReader>.Instance.size_z;
            worldmap_scale = Singleton<WorldMapInfoReader>.Instance.worldMap_scale;
        }
        if (result == false)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.map_readMapInfoFailed) + " : [" + msr_worldMapName + "]", null, null, 0, MsgPriority.Low, true, true);
        }
        return result;

    }

    #endregion

    #region StandbyFunc
    /// <summary>
    /// Clones the label template under go and resets its scale and rotation, so the label isn't
    /// affected by the marker's transform. Depth is applied only when it is 0 or more.
    /// </summary>
    void DrawLabel(GameObject go, string ObjName, Vector3 labelPos, string labelText, int setDepth = -1)
    {
        if (m_cacheLabel != null && go != null)
        {
            var tempObj = NGUITools.AddChild(go, m_cacheLabel);
            if (tempObj != null)
            {
                Transform tran = tempObj.transform;
                tempObj.name = ObjName;
                tran.localPosition = labelPos;
                tran.localScale = Vector3.one;
                tran.rotation = new Quaternion(0, 0, 0, 1.0f);
                UILabel tempLabel = tran.GetComponentInChildren<UILabel>();
                if (tempLabel != null)
                {
                    tempLabel.text = labelText;
                    if (setDepth >= 0)
                    {
                        tempLabel.depth = setDepth;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the config's internal name field. GetMapNameByID returns show_name and treats id 0
    /// as the active scene.
    /// </summary>
    public static string GetMapNameByID_MapName(int id = 0)
    {
        string name = string.Empty;
        Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(id);
        if (mapSetting != null)
        {
            name = mapSetting.name;
        }
        return name;
    }

    /// <summary>
    /// Id 0 stands for the active scene's map, which is why callers can omit the argument to title
    /// the active map.
    /// </summary>
    public static string GetMapNameByID(int id = 0)
    {
        string name = string.Empty;
        if(0 == id)
        {
            var scene = WorldState.activeScene;
            if (scene != null)
            {
                id = scene.mapId;
            }
        }

        Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(id);

        if (mapSetting != null)
        {
            name = mapSetting.show_name;
        }
        return name;
    }

    /// <summary>
    /// Players in combat get a prompt, and dead players get no response. Otherwise the local player
    /// is frozen for 0.1 seconds and a transfer to the map's StartPoint1 waypoint is sent.
    /// </summary>
    public void TeleportToMap(Database.Cfgmapsetting mapsetting, string wayPointName = null)
    {
        if (mapsetting != null)
        {
            Scene currentScene = GetMainScene();
            if (currentScene != null)
            {
                LocalPlayer mBase = WorldState.activeScene.GetLocalPlayer();
                if (mBase != null)
                {
                    if (mBase.props != null && mBase.props.IsInCombatState())
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.map_checkChangeMap), null, null, 0, MsgPriority.Low, true, true);
                        return;
                    }
                    if (mBase.IsDead())
                    {
                        return;
                    }
                }
                currentScene.FreezeLocalPlayer(0.1f);
            }
            U2GS_TransferMap xmsg = new U2GS_TransferMap();
            xmsg.m_mapId = (uint)mapsetting.id;
            xmsg.m_waypointName = "StartPoint1";
            Networker.Instance.SendMessage(xmsg);
        }
    }



    int GetIntFromGlobalSetup(string tableName, int column = 0)
    {
        return Database.Cfgglobalsetup.GetInt(tableName);
    }
    #endregion

    #region Team_Mod
    /// <summary>
    /// Team changes rebuild every player marker. An empty or null team leaves only the local
    /// player's data, and any non-empty team gets markers placed at once.
    /// </summary>
    public void OnTeamMemberChanged(List<TeamMemberInfo> teamInfos)
    {
        ClearPlayerList();

        if (teamInfos == null || teamInfos.Count == 0)
        {
            //没数据
            GetMyInfo();
            return;
        }

        for (int i = 0; i < teamInfos.Count; i++)
        {
            InitTeamMember(teamInfos[i]);
        }
        SetPlayerModeInfoMark();
    }

    /// <summary>
    /// The local player is stored under its role id with props name and the player sprite. Any
    /// other entity uses the team data: keyed by m_playerID, named with a line tag when its
    /// instance differs from m_worldLine, and placed from m_x as world x and m_y as world z.
    /// Returns null when neither case applies. An existing entry is reused.
    /// </summary>
    ModInfo AddPlayerModeInfo(Player tagEntity, TeamMemberInfo standByData = null)
    {
        ModInfo _mInfo = null;

        if (tagEntity != null && tagEntity.props != null && tagEntity.IsLocalPlayer())
        {
            ulong rID = tagEntity.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            m_playerInfoList.TryGetValue(rID, out _mInfo);
            if (_mInfo == null)
            {
                _mInfo = new ModInfo();
            }
            _mInfo.id = tagEntity.code;
            _mInfo.uID = rID;
            _mInfo.name = tagEntity.props.GetBaseProp<string>(RolebaseAttribute.Name);
            _mInfo.resName = WorldMap.ms_playerResName;
            _mInfo.direction = 0;
            _mInfo.pos = WorldPosToMapPos(tagEntity.position);

            m_playerInfoList.Add(rID, _mInfo);
        }
        else if(standByData != null)
        {
            m_playerInfoList.TryGetValue(standByData.m_playerID, out _mInfo);
            if (_mInfo == null)
            {
                _mInfo = new ModInfo();
            }
            _mInfo.id = standByData.m_code;
            _mInfo.uID = standByData.m_playerID;
            string lineInfo = "";
            if (m_worldLine != standByData.m_mapInstanceID)
            {
                lineInfo = "[" + string.Format(TextManager.GetText_S(TextDef.map_changeChannel), standByData.m_mapInstanceID) + "]";
            }
            _mInfo.name = standByData.m_playerName + lineInfo;
            _mInfo.resName = WorldMap.ms_teamMemberResName;
            _mInfo.direction = 0;
            _mInfo.pos = WorldPosToMapPos(new Vector3(standByData.m_x, 0, standByData.m_y));

            m_playerInfoList.Add(standByData.m_playerID, _mInfo);
        }
        return _mInfo;
    }

    /// <summary>
    /// Sets tempMainScene for the callback and clears it afterwards. See
    /// PlayerListForEachFunc_SetPlayerModeInfoMark.
    /// </summary>
    void SetPlayerModeInfoMark()
    {
        if (m_playerInfoList == null)
        {
            return;
        }
        tempMainScene = GetMainScene();
        m_playerInfoList.ForEach(action_PlayerListForEachFunc_SetPlayerModeInfoMark);
        tempMainScene = null;
    }

    /// <summary>
    /// Destroys each marker object before the entries are removed, so no marker outlives its entry.
    /// </summary>
    void ClearPlayerList()
    {
        if (m_playerInfoList != null)
        {
            m_playerInfoList.ForEach(action_PlayerListForEachFunc_ClearPlayerList);
            m_playerInfoList.Clear();
        }
    }

    /// <summary>
    /// Members on the map the panel shows, with a non-zero entity code, get or refresh a marker;
    /// the local player is among them and takes the local branch. Every other member's existing
    /// entry is unloaded and removed.
    /// </summary>
    void InitTeamMember(TeamMemberInfo newMember)
    {
        if (newMember != null)
        {

            bool markModAsMember = false;
            if (newMember.m_mapID == m_currentMapID && newMember.m_code != 0)
            {
                markModAsMember = true;

                PelnoTra.Player teamPlayer = GameUtil.GetEntityFromWorldState<PelnoTra.Player>(newMember.m_code);
                AddPlayerModeInfo(teamPlayer, newMember);
            }
            else
            {
                markModAsMember = false;
            }

            if (!markModAsMember)
            {
                ModInfo outValue = null;
                if (m_playerInfoList.TryGetValue(newMember.m_playerID, out outValue) == true)
                {
                    if (outValue != null)
                    {
                        outValue.UnLoad();
                    }
                    m_playerInfoList.Remove(newMember.m_playerID);
                }
            }
        }
    }
    #endregion

    #region BlueLine
    /// <summary>
    /// Draws arrows for a move that was already running when the panel opened. When the path helper
    /// reports that the list came from its pool, the list goes back to the pool in finally, even if
    /// drawing throws.
    /// </summary>
    void PreInitAutoPathWayPoint()
    {
        ClearAutoPathWayPointInfo();

        if (SameCurrentMap())
        {
            PelnoTra.LocalPlayer localPlayer = GameUtil.GetLocalPlayer();
            if (localPlayer != null)
            {
                PelnoTra.PlayerController pController = localPlayer.actionCmdController as PelnoTra.PlayerController;
                if (pController != null && pController.imp != null)
                {
                    UniScene.ActionCmdInstance p_cmdInstance = pController.imp.GetCurrent();
                    if (p_cmdInstance != null)
                    {
                        bool c_usingCacheList = false;
                        List<Vector2> ptlist = null;
                        try
                        {
                            ptlist = NetCmd.GetPathFromMoveToAction(p_cmdInstance.m_cmd, out c_usingCacheList);
                            DrawLinkedPos(ChangePosFromWorldToMiniMap(ptlist));
                        }
                        finally
                        {
                            if (ptlist != null && c_usingCacheList)
                            {
                                UniScene.Path2dPool.sharedInstance.Free(ref ptlist);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles waypoint signals only for the local player on the active map. Old arrows are cleared
    /// first. The list belongs to the sender and isn't freed here.
    /// </summary>
    void InitAutoPathWayPoint(ulong code, List<Vector2> ptlist)
    {
        if (SameCurrentMap() == false)
        {
            return;
        }

        PelnoTra.LocalPlayer localPlayer = GameUtil.GetLocalPlayer();
        if (localPlayer != null && localPlayer.code == code)
        {
            ClearAutoPathWayPointInfo();

            DrawLinkedPos(ChangePosFromWorldToMiniMap(ptlist));
        }
    }

    /// <summary>
    /// Path points store world z in y. Fewer than two points give null, because no segment can be
    /// drawn.
    /// </summary>
    List<Vector2> ChangePosFromWorldToMiniMap(List<Vector2> worldPos)
    {
        if (worldPos != null && worldPos.Count > 1)
        {
            List<Vector2> revMiniMapPos = new List<Vector2>();
            worldPos.ForEach(_pos => { revMiniMapPos.Add(WorldPosToMapPos(new Vector3(_pos.x, 0, _pos.y))); });

            return revMiniMapPos;
        }

        return null;
    }

    /// <summary>
    /// Rearms the three-second clock, then draws one arrow per consecutive pair, so n points give n
    /// - 1 arrows.
    /// </summary>
    void DrawLinkedPos(List<Vector2> miniMapWayPoints)
    {
        if (miniMapWayPoints != null && miniMapWayPoints.Count > 1)
        {
            SetAutoPathInfoDeadTimer();
            int wayPointCount = miniMapWayPoints.Count;
            for (int m_wayPointIndex = 0; m_wayPointIndex < wayPointCount; m_wayPointIndex++)
            {
                if (m_wayPointIndex < wayPointCount - 1)
                {
                    Vector2 startPoint = miniMapWayPoints[m_wayPointIndex];
                    Vector2 endPoint = miniMapWayPoints[m_wayPointIndex + 1];
                    DrawArrowBetweenTwoPoint(startPoint, endPoint);
                }
            }
        }
    }

    /// <summary>
    /// Finds the segment direction with acos, mirrored for downward segments, to cover the full
    /// circle, and converts it to degrees. The tiled sprite's width is rounded down to a multiple
    /// of 23 px. For example, (0, 0) to (0, -100) gives 270 degrees and a width of 92; segments
    /// shorter than 23 px get width 0.
    /// </summary>
    void DrawArrowBetweenTwoPoint(Vector2 startPoint, Vector2 endPoint)
    {
        Vector2 centerPoint = Vector2.Lerp(startPoint, endPoint, 0.5f);
        Vector2 disVector = endPoint - startPoint;
        const float _200TimesMathPI = Mathf.PI * 2;
        const float _180TimesMathPIDivider = 57.29578f;
        float angle;
        float dis = disVector.magnitude;
        if (disVector.y >= 0) angle = Mathf.Acos(disVector.x / dis);
        else angle = _200TimesMathPI - Mathf.Acos(disVector.x / dis);

        float staticAngle = _180TimesMathPIDivider * angle;
        if (m_currentMapMod != null)
        {
            GameObject tempObj = NGUITools.AddChild(m_currentMapMod);
            if (tempObj != null)
            {
                tempObj.name = "Component_wp";

                int baseLineCount = (int)(dis / 23f);

                Vector2 arrowSize = new Vector2(baseLineCount * 23, ms_baseArrowSize);
                UISprite lineObj = UIHelps.DrawSpriteExpertResize(tempObj, WorldMap.ms_autoPath_Line, arrowSize, null, m_commonModLowerLevel);
                if (lineObj != null)
                {
                    lineObj.type = UIBasicSprite.Type.Tiled;
                }
                tempObj.transform.localPosition = centerPoint;
                tempObj.transform.Rotate(Vector3.forward * staticAngle);
                WayPointInfo m_wpInfo = new WayPointInfo();
                m_wpInfo.miniMapPos = centerPoint;
                m_wpInfo.miniMapShowObj = tempObj;
                m_autoPathWayPointsInMiniMap.Add(m_wpInfo);
            }
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt doesn't shift entries not yet visited.
    /// </summary>
    void ClearAutoPathWayPointInfo()
    {
        if (m_autoPathWayPointsInMiniMap != null)
        {
            for (int i = m_autoPathWayPointsInMiniMap.Count - 1; i >= 0; i--)
            {
                WayPointInfo info = m_autoPathWayPointsInMiniMap[i];
                if (info != null)
                {
                    info.UnLoad();
                }
                m_autoPathWayPointsInMiniMap.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Clears arrows only when no move path is active and three seconds have passed since the last
    /// drawing, so brief gaps between commands don't blank the path.
    /// </summary>
    void CheckAutoPathWayPointShow()
    {

        if (UpdateAutoPathWayPoint() == false && IsAutoPathInfoDeadTimerOverTime())
        {
            ClearAutoPathWayPointInfo();
        }
    }

    /// <summary>
    /// True when the local player's current command yields a move path. A pooled list is returned
    /// to the pool in finally.
    /// </summary>
    bool UpdateAutoPathWayPoint()
    {
        bool bResult = false;
        PelnoTra.LocalPlayer localplayer = GameUtil.GetLocalPlayer();
        if(localplayer != null)
        {
            PelnoTra.PlayerController pController = localplayer.actionCmdController as PelnoTra.PlayerController;
            if (pController != null && pController.imp != null)
            {
                UniScene.ActionCmdInstance p_cmdInstance = pController.imp.GetCurrent();
                if (p_cmdInstance != null)
                {
                    bool c_usingCacheList = false;
                    List<Vector2> ptlist = null;
                    try
                    {
                        ptlist = NetCmd.GetPathFromMoveToAction(p_cmdInstance.m_cmd, out c_usingCacheList);
                        if(ptlist != null)
                        {
                            bResult = true;
                        }
                    }
                    finally
                    {
                        if (ptlist != null && c_usingCacheList)
                        {
                            UniScene.Path2dPool.sharedInstance.Free(ref ptlist);
                        }
                    }
                }
            }
        }
        return bResult;
    }

    void SetAutoPathInfoDeadTimer()
    {
        if (ms_autoPathInfoDeadTimer == null)
        {
            ms_autoPathInfoDeadTimer = new Clocks(ms_commonClockIntervalTime, true);
        }
        if(ms_autoPathInfoDeadTimer != null)
        {
            ms_autoPathInfoDeadTimer.SetAlarm();
        }
    }

    /// <summary>
    /// Reports false until the clock has been created by a first drawing.
    /// </summary>
    bool IsAutoPathInfoDeadTimerOverTime()
    {
        if(ms_autoPathInfoDeadTimer != null)
        {
            return ms_autoPathInfoDeadTimer.OverTime();
        }

        return false;
    }
    #endregion

    #region PKMode
    /// <summary>
    /// AttackAll and AttackEnemy count as PK maps, and every other flag shows the peace text.
    /// </summary>
    void ShwoPKMode_CurrentMap()
    {
        if (m_pkModeLabel != null)
        {
            Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(m_currentMapID);
            if (mapSetting != null)
            {
                int PKSetting = mapSetting.pkflag;
                if (PKSetting == (int) PelnoTra.PKFlag.AttackAll ||  PKSetting == (int) PelnoTra.PKFlag.AttackEnemy)
                {
                    m_pkModeLabel.text = TextManager.GetText_S(TextDef.map_PKMap);
                }
                else
                {
                    m_pkModeLabel.text = TextManager.GetText_S(TextDef.map_peaceMap);
                }
            }
        }

        if (m_isWorldMap)
        {
            m_pkModeLabel.enabled = false;
        }
        else
        {
            m_pkModeLabel.enabled = true;
        }
    }

    void ShwoPKMode_CurrentScene()
    {
        if (m_pkModeLabel != null)
        {
            Scene currentScene = GetMainScene();
            if (currentScene != null)
            {
                Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(currentScene.mapId);

                if (mapSetting != null)
                {
                    PelnoTra.PKFlag pkFlag = (PelnoTra.PKFlag)mapSetting.pkflag;
                    if (pkFlag == PelnoTra.PKFlag.Safe)
                    {
                        m_pkModeLabel.text = TextManager.GetText_S(TextDef.map_peaceMap);
                    }
                    else
                    {
                        m_pkModeLabel.text = TextManager.GetText_S(TextDef.map_PKMap);
                    }
                }
            }
        }

        if (m_isWorldMap)
        {
            m_pkModeLabel.enabled = false;
        }
        else
        {
            m_pkModeLabel.enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// Calls GetMainScene, so a missing active scene also closes the panel and returns false.
    /// </summary>
    bool SameCurrentMap()
    {
        Scene currentScene = GetMainScene();
        if (currentScene == null || currentScene.mapId != m_currentMapID)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Releases the minimap texture and removes the old container, with every marker, path arrow
    /// and direction arrow under it, within this call. A new empty container with the same name is
    /// then added.
    /// </summary>
    private void ClearCurrentMapNode()
    {
        UnloadTexture(ref m_curMapTexture);

        if (m_currentMapMod != null)
        {
            UnityEngine.Object.DestroyImmediate(m_currentMapMod);
        }

        m_currentMapMod = NGUITools.AddChild(m_currentMap);

        if (m_currentMapMod != null)
        {
            m_currentMapMod.name = "CurrentMap_Mod";
        }
    }

    private void UnloadTexture(ref UITexture tagTexture)
    {
        UIHelps.UnloadTexture(ref tagTexture);
    }

    /// <summary>
    /// Runs at most once per request because the flag is cleared first. It stores the current
    /// server time as the last teleport time, which GetTeleportCoolDownSecond measures from.
    /// </summary>
    public static void AutoCheckTeleportRequesting()
    {
        if (m_teleportRequestingMark == false)
        {
            return;
        }
        m_teleportRequestingMark = false;
        Singleton<GameSettingData>.Instance.SaveLastTeleportTime(Singleton<GameSettingData>.Instance.GetCurrentServerTime());
        PelnoTra.Scene scen = WorldState.activeScene;
        if (scen != null)
        {
            scen.GetLocalPlayerController();
        }
    }

    /// <summary>
    /// 返回true表示可以进行传送
    /// </summary>
    bool CheckTeleportConveryEnable(int mapID)
    {
        // Maps without a permission entry return false with no message. LEVEL reads the live level
        // and QUEST queries the live task state. Each of them shows a prompt naming the missing
        // level or task when it fails.
        bool result = false;
        PassData_TeleportPermission permissionData = null;
        if (ms_canTeleportMapIDs != null && ms_canTeleportMapIDs.TryGetValue(mapID, out permissionData) && permissionData != null)
        {
            if (permissionData.conveyType == MapTeleportIsConvey.ALLOW)
            {
                switch (permissionData.conditionType)
                {
                    case MapTeleportOpencondition.LEVEL:
                        PelnoTra.LocalPlayer player = GameUtil.GetLocalPlayer();
                        if (player != null && player.props != null)
                        {
                            int level = player.props.GetBaseProp<int>(RolebaseAttribute.Level);
                            result = (level >= permissionData.data);
                            if (result == false)
                            {
                                string informLevelNotEnough = string.Format(TextManager.GetText_S(TextDef.map_teleportFailed_level), permissionData.data);
                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, informLevelNotEnough, null, null, 0, MsgPriority.Low, true, true);

                            }
                        }
                        break;
                    case MapTeleportOpencondition.QUEST:
                        result = (TaskManager.GetInstance().QueryTaskState(permissionData.data) == TaskSys.eTaskState.Completed);
                        if (result == false)
                        {
                            Database.Cfgtask_new taskSetting = Database.Cfgtask_new.Get(permissionData.data);
                            if (taskSetting != null)
                            {
                                string informTaskNotComplite = string.Format(TextManager.GetText_S(TextDef.map_teleportFailed_quest), taskSetting.task_name);

                                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, informTaskNotComplite, null, null, 0, MsgPriority.Low, true, true);
                            }
                        }

                        break;
                }

            }
        }
        return result;
    }

    #region ForEachFunc
    /// <summary>
    /// Each action_ property creates its delegate on first use and returns the cached one
    /// afterwards.
    /// </summary>
    Action<ulong, GameObject> action_MonsterMovableListForEachFunc_DeleteMobInMap
    {
        get
        {
            if (_action_MonsterMovableListForEachFunc_DeleteMobInMap == null)
            {
                _action_MonsterMovableListForEachFunc_DeleteMobInMap = MonsterMovableListForEachFunc_DeleteMobInMap;
            }
            return _action_MonsterMovableListForEachFunc_DeleteMobInMap;
        }
    }

    Action<ulong, ModInfo> action_PlayerListForEachFunc_ResetObjReference
    {
        get
        {
            if (_action_PlayerListForEachFunc_ResetObjReference == null)
            {
                _action_PlayerListForEachFunc_ResetObjReference = PlayerListForEachFunc_ResetObjReference;
            }
            return _action_PlayerListForEachFunc_ResetObjReference;
        }
    }

    Action<ulong, ModInfo> action_PlayerListForEachFunc_UpdateModPosInMap
    {
        get
        {
            if (_action_PlayerListForEachFunc_UpdateModPosInMap == null)
            {
                _action_PlayerListForEachFunc_UpdateModPosInMap = PlayerListForEachFunc_UpdateModPosInMap;
            }
            return _action_PlayerListForEachFunc_UpdateModPosInMap;
        }
    }

    Action<ulong, GameObject> action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists
    {
        get
        {
            if (_action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists == null)
            {
                _action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists = MonsterMovableListForEachFunc_UpdatePosDeleteNonExists;
            }
            return _action_MonsterMovableListForEachFunc_UpdatePosDeleteNonExists;
        }
    }

    Action<Monster> action_MonsterListForEachFunc_InitMobInMap
    {
        get
        {
            if (_action_MonsterListForEachFunc_InitMobInMap == null)
            {
                _action_MonsterListForEachFunc_InitMobInMap = MonsterListForEachFunc_InitMobInMap;
            }
            return _action_MonsterListForEachFunc_InitMobInMap;
        }
    }

    Action<ulong, ModInfo> action_PlayerListForEachFunc_SetPlayerModeInfoMark
    {
        get
        {
            if (_action_PlayerListForEachFunc_SetPlayerModeInfoMark == null)
            {
                _action_PlayerListForEachFunc_SetPlayerModeInfoMark = PlayerListForEachFunc_SetPlayerModeInfoMark;
            }
            return _action_PlayerListForEachFunc_SetPlayerModeInfoMark;
        }
    }

    Action<ulong, ModInfo> action_PlayerListForEachFunc_ClearPlayerList
    {
        get
        {
            if (_action_PlayerListForEachFunc_ClearPlayerList == null)
            {
                _action_PlayerListForEachFunc_ClearPlayerList = PlayerListForEachFunc_ClearPlayerList;
            }
            return _action_PlayerListForEachFunc_ClearPlayerList;
        }
    }

    Action<ulong, ModInfo> action_PlayerListForEachFunc_MarkModAtMap
    {
        get
        {
            if (_action_PlayerListForEachFunc_MarkModAtMap == null)
            {
                _action_PlayerListForEachFunc_MarkModAtMap = PlayerListForEachFunc_MarkModAtMap;
            }
            return _action_PlayerListForEachFunc_MarkModAtMap;
        }
    }

    Action<ulong, GameObject> action_MonsterMovableListForEachFunc_DestroyMobInMap
    {
        get
        {
            if (_action_MonsterMovableListForEachFunc_DestroyMobInMap == null)
            {
                _action_MonsterMovableListForEachFunc_DestroyMobInMap = MonsterMovableListForEachFunc_DestroyMobInMap;
            }
            return _action_MonsterMovableListForEachFunc_DestroyMobInMap;
        }
    }

    /// <summary>
    /// Creates a marker only for entries that don't have one yet, so running it again doesn't
    /// duplicate markers.
    /// </summary>
    void PlayerListForEachFunc_MarkModAtMap(ulong _roleID, ModInfo _playerInfo)
    {
        if (_playerInfo.rootObj == null)
        {
            _playerInfo.rootObj = MarkModAtMap(m_currentMapMod, _playerInfo, null, true, false, m_commonModLevel);
        }
    }

    /// <summary>
    /// Moves the marker to the entity's converted position and lifts it by 30% of the sprite
    /// height. The arrow angle is 90 minus the sum of the entity's yaw and the camera yaw rotation.
    /// For example, yaw 0 gives 90 degrees and yaw 90 gives 0. Entries whose entity can't be found
    /// keep their last position.
    /// </summary>
    void PlayerListForEachFunc_UpdateModPosInMap(ulong _uID, ModInfo _playerInfo)
    {
        if (_playerInfo != null && _playerInfo.rootObj != null && tempMainScene != null)
        {
            UniScene.Entity entity = tempMainScene.Find<UniScene.Entity>(_playerInfo.id);
            if (entity != null)
            {
                _playerInfo.pos = WorldPosToMapPos(entity.position);
                if (_playerInfo.rootObj != null)
                {
                    Transform rootTran = _playerInfo.rootObj.transform;
                    rootTran.localPosition = new Vector3(_playerInfo.pos.x, _playerInfo.pos.y, 0);
                    UISprite sprite = rootTran.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        rootTran.localPosition += new Vector3(0, sprite.height * 0.3f, 0);
                        if (m_playerDriTransform != null)
                        {
                            Quaternion yawRotation = Quaternion.AngleAxis(-camera_domain_curYaw, Vector3.up);
                            m_playerDriTransform.eulerAngles = new Vector3(0, 0, 90 - (entity.transform.eulerAngles.y + yawRotation.eulerAngles.y));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs mIDs and monsters to be parallel. A matched monster's marker is moved, and the monster
    /// is removed from both lists, so afterwards the lists hold only monsters without markers. An
    /// unmatched id means its monster has gone, and the marker object is destroyed.
    /// </summary>
    void MonsterMovableListForEachFunc_UpdatePosDeleteNonExists(ulong _id, GameObject _obj)
    {
        int index = mIDs == null ? -1 : mIDs.IndexOf(_id);
        if (index > -1)
        {
            curMonster = monsters[index];
            if (curMonster != null && _obj != null)
            {
                _obj.transform.localPosition = WorldPosToMapPos(curMonster.position);
            }
            mIDs.RemoveAt(index);
            monsters.RemoveAt(index);
            curMonster = null;
            return;
        }

        GameObject mobObj = null;
        if (m_monsterMovableList.TryGetValue(_id, out mobObj) && mobObj != null)
        {
            GameObject.Destroy(mobObj);
        }
    }

    /// <summary>
    /// Destroys one marker object. The caller clears the dictionary afterwards.
    /// </summary>
    void MonsterMovableListForEachFunc_DeleteMobInMap(ulong _id, GameObject _obj)
    {
        if (_obj != null)
        {
            GameObject.Destroy(_obj);
        }
    }

    /// <summary>
    /// Creates a marker for a monster that has none yet, drawn at the lower level and keyed by
    /// entity code. Monsters with no config, or of type NPC_Null, are skipped.
    /// </summary>
    void MonsterListForEachFunc_InitMobInMap(Monster _curMonster)
    {
        if (_curMonster != null)
        {
            Database.Cfgmonster sig = Database.Cfgmonster.GetFromDict(_curMonster.id);
            if (sig == null || sig.MonsterType == (int)MonsterType.NPC_Null)
            {
                return;
            }
            string name = sig != null ? sig.ShowName : string.Empty;
            GameObject monsterObj = MarkModAtMap(m_currentMapMod,
                CreateModInfo(_curMonster.code, name, _curMonster.position, ms_monsterType_picName[sig.MonsterType]),
                null, false, false, m_commonModLowerLevel
            );

            if (monsterObj != null)
            {
                m_monsterMovableList.Add(_curMonster.code, monsterObj);
            }
        }
    }

    /// <summary>
    /// Matches by entity code because the list is keyed by role id.
    /// </summary>
    void PlayerListForEachFunc_ResetObjReference(ulong _uID, ModInfo _playerInfo)
    {
        if (_playerInfo != null && _playerInfo.id == myCode)
        {
            myObj = _playerInfo.rootObj;
        }
    }

    /// <summary>
    /// Creates a missing marker, then places it from the live entity when one is found and colours
    /// the name: RemotePlayer entities get the other-player colour and any other entity green.
    /// Without a live entity, the marker stays at its stored position with the other-player colour.
    /// </summary>
    void PlayerListForEachFunc_SetPlayerModeInfoMark(ulong _roleID, ModInfo _playerInfo)
    {
        if (_playerInfo != null && tempMainScene != null)
        {
            if (_playerInfo.rootObj == null)
            {
                _playerInfo.rootObj = MarkModAtMap(m_currentMapMod, _playerInfo, null, true, false, m_commonModLevel);
            }

            UniScene.Entity entity = tempMainScene.Find<UniScene.Entity>(_playerInfo.id);
            if (entity != null)
            {
                _playerInfo.pos = WorldPosToMapPos(entity.position);
                if (_playerInfo.rootObj != null)
                {
                    Transform rootTran = _playerInfo.rootObj.transform;
                    rootTran.localPosition = new Vector3(_playerInfo.pos.x, _playerInfo.pos.y, 0);
                    UISprite sprite = rootTran.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        rootTran.localPosition += new Vector3(0, sprite.height * 0.3f, 0);
                        UILabel nameLabel = rootTran.GetComponentInChildren<UILabel>();
                        if (nameLabel != null)
                        {
                            nameLabel.color = (entity is PelnoTra.RemotePlayer) ? ms_otherPlayerNameColor : ms_myNameColor;
                        }
                    }
                }
            }
            else if (_playerInfo.rootObj != null)
            {
                Transform rootTran = _playerInfo.rootObj.transform;
                rootTran.localPosition = new Vector3(_playerInfo.pos.x, _playerInfo.pos.y, 0);
                UISprite sprite = rootTran.GetComponent<UISprite>();
                if (sprite != null)
                {
                    rootTran.localPosition += new Vector3(0, sprite.height * 0.3f, 0);
                    UILabel nameLabel = rootTran.GetComponentInChildren<UILabel>();
                    if (nameLabel != null)
                    {
                        nameLabel.color = ms_otherPlayerNameColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys the marker object only; ClearPlayerList then empties the list.
    /// </summary>
    void PlayerListForEachFunc_ClearPlayerList(ulong _roleID, ModInfo _playerInfo)
    {
        if (_playerInfo != null)
        {
            _playerInfo.UnLoad();
        }
    }

    /// <summary>
    /// Destroys one live monster marker while FillModInfo discards live markers. The caller clears
    /// the dictionary afterwards.
    /// </summary>
    void MonsterMovableListForEachFunc_DestroyMobInMap(ulong _id, GameObject _Obj)
    {
        if (_Obj != null)
        {
            GameObject.Destroy(_Obj);
        }
    }
    #endregion
}
