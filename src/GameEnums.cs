/// <summary>
/// A furniture move direction.
/// </summary>
public enum MoveDir
{
    None = 0,
    Up,
    Down,
    Left,
    Right,
}

/// <summary>
/// A camera view mode (PlayerPrefs "ViewType" keeps the chosen one).
/// </summary>
public enum ViewType
{
    VIEW_2D = 0,
    VIEW_3D,
    VIEW_3D_PLUS,
    VIEW_BOSS_MODE,
    VIEW_FURNITURE,
    VIEW_FURNITURE_BUILDING,
    VIEW_DATE_POOL,
    VIEW_DATE_BOX,
}

/// <summary>
/// A role's sex: 0 female, 1 male (NewFriendsPanel: 0 female, 1 male).
/// </summary>
public enum Sex
{
    Female = 0,
    Male = 1,
    MALE = 1,
}

/// <summary>
/// A role's race (role heads are named Head_<Race>_<Career>).
/// </summary>
public enum Race
{
    None = 0,
    Human,
    Elf,
    Orc,
    Dwarf,
}

/// <summary>
/// A skill's kind (SkillProtoShow.m_skillType); 0 is passive.
/// </summary>
public enum SkillType
{
    None = 0,
    Passive = 0,
    Channel,
    Spell,
    Combo,
    MainhandHplost,
    PetSkill,
    ST_Channel = 1,
    ST_Spell = 2,
}

/// <summary>
/// A skill slot kind of the control pad.
/// </summary>
public enum SkillTypeMark
{
    SkillTypeMark_Initiative = 0,
    SkillTypeMark_Passive,
}

/// <summary>
/// A mall list kind asked with QueryMallData (MallInfo.m_mainmenu). Show and Growth are the
/// main menus 6 and 7 that ShopManager.BuyRequest buys with U2GS_ItemBuyRequest2.
/// </summary>
public enum TMallType : byte
{
    /// <summary>The mystery shop's goods (the main menu after the mall's tabs 1-4, ShopPanel.SubType).</summary>
    Mysterious = 5,
    Show = 6,
    Growth,
    Push,
}

/// <summary>
/// A VIP card grade.
/// </summary>
public enum VIPType
{
    Bronze = 1,
    Silver,
    Gold,
}

/// <summary>
/// A VIP function kind (WelfareManager.CheckVipOpen).
/// </summary>
public enum VipType
{
    VipCard = 1,
}

/// <summary>
/// An effect of the VIP card (WelfareManager.GetVipCardEffect).
/// </summary>
public enum VipCardEffectType
{
    RaidsCopyExtraCount = 1,
}

/// <summary>
/// Map kinds and sub kinds (Cfgmapsetting type and subtype).
/// </summary>
public enum MapType
{
    EctypeMap = 1,
    Instance = 1,
    DATE_UNDERGROUND = (int)Database.MapUtil.PlayMapKind.ForDate,
    DATE_UNDERGROUND_VIP = 23, // the kin take numbers no other map kind uses (18 is the arena)
    DATE_UNDERGROUND_NIGHT,
    DATE_UNDERGROUND_VIP_NIGHT,
}

/// <summary>
/// A map sub kind (Cfgmapsetting.subtype).
/// </summary>
public enum MapSubType
{
    Elements = 25,
}

/// <summary>
/// A home map tile kind (Cfgmapsetting.subtype of home maps).
/// </summary>
public enum TileType
{
    Type_House = 31,
}

/// <summary>
/// A step of the recharge flow that RechargeData reports.
/// </summary>
public enum TRechargeEvent
{
    TryPay,
    SDKPayCallback,
    U2GS_ReqRecharge,
    GS2U_RespRechargeAck,
    GS2U_RequestRechargeHasGiftIDListAck,
}

/// <summary>
/// A recharge statistics kind sent with the recharge suggestion request.
/// </summary>
public enum RechargeType
{
    SUM = 0,
    ACTIVITY,
}

/// <summary>
/// An XML notice kind of XmlNoticeRequest.
/// </summary>
public enum XmlConfigType
{
    XMLCONFIGTYPE_NOTICE = 0,
    XMLCONFIGTYPE_ACTIVITY,
    XMLCONFIGTYPE_NEWSUBSTANCE,
}

/// <summary>
/// How a server notice plays: once now, once at its time, or repeatedly.
/// </summary>
public enum NoticeInfoType : sbyte
{
    NOTICEINFO_NORMAL = 0,
    NOTICEINFO_REPEAT_PLAY,
    NOTICEINFO_REPEAT,
}

/// <summary>
/// An NPC kind (Cfgnpc.type).
/// </summary>
public enum NpcType
{
    NTYPE_FILTER = 3,
    NTYPE_HELP,
    NTYPE_GUARD,
}

/// <summary>
/// NPC object kinds (Cfgnpc.type).
/// </summary>
public enum NpcObjType
{
    NPCTYPE_KINGSEEKER = 20,
}

/// <summary>
/// A guild member's title, as the guild screens read it: 9 the president, 3 a vice chairman.
/// </summary>
public enum TGuildTitle
{
    tgNormal = 0,
    tgViceChairman = 3,
    tgPresident = 9,
}

/// <summary>
/// A monster kind (Cfgmonster type): normal, elite, boss, or a controllable object.
/// </summary>
public enum MonsterType
{
    Normal = 0,
    Elite = 1,
    Boss = 2,
    CONTROL = 5,
}

/// <summary>
/// Names of the system sound effects EventSound plays.
/// </summary>
public static class MusicId
{
    public const string SYS_CONFIRM = "sys_confirm";
    public const string SYS_ERROR = "sys_error";
}

/// <summary>
/// A home plant care action, numbered as the request's operate type (Network.PlantOperate) that the
/// answer carries back.
/// </summary>
public enum PlantType
{
    PlantType_Water = Network.PlantOperate.Water,
    PlantType_PestisKill = Network.PlantOperate.KillAgain,
}

/// <summary>
/// A kind of bought entry times (DailyManager.GetBuyMapEnterTimesCount).
/// </summary>
public enum TimesBuyType
{
    TBT_GuardGodess = 106,
}

/// <summary>
/// A trade market currency.
/// </summary>
public enum TradeType
{
    TradeTypeDiamond = 0,
    TradeTypeGold,
}

/// <summary>
/// A weapon kind a skill or fashion needs.
/// </summary>
public enum WeaponType
{
    WeaponNone = 0,
}

/// <summary>
/// How a message box lays out its buttons (the align argument of SinglePanelMgr.MessagePanel).
/// </summary>
public static class MsgAlignType
{
    public const int DefaultButtonCT = 0;
}

/// <summary>
/// Item operation flags (Cfgitem.operate bits).
/// </summary>
public enum OperateType
{
    Item_OpType_Trade = 2,
}

/// <summary>
/// Operation cool-down slots of OperateCD for functions.
/// </summary>
public enum OpFuncType
{
    MailOp = 40,
}

/// <summary>
/// An item quality.
/// </summary>
public enum QualityType
{
    White = 0,
}

/// <summary>
/// Server result codes (ErrorCode text ids).
/// </summary>
public enum ResultCode
{
    RESULT_ACTION_WAIT_TIME = 47,
    Completed,
}

/// <summary>
/// Role achievement ids the client checks.
/// </summary>
public enum RoleAchievementDic
{
    CopyChat = 4,
}

/// <summary>
/// Bool settings kept on the server (GameSettingData).
/// </summary>
public enum SaveSettingKeyServer
{
    CanOthersCheck = 1,
}

/// <summary>
/// System settings kept on the server (GameSettingData).
/// </summary>
public enum SystemSettingType : ushort
{
    SST_HpUse = 1,
}

/// <summary>
/// Mall settings kept on the server (GameSettingData).
/// </summary>
public enum TMElementType : uint
{
    Recommend = 20,
}

/// <summary>
/// User settings kept on the server (GameSettingData).
/// </summary>
public static class UserDataType
{
    public const uint OpenIDCardPanel = 30;
}
