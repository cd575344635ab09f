// Small enumerations of the game systems (chat, careers, life skills, welfare, friends,
// furniture, ...) that the screens and managers name. Values sent to or read from the server or
// the config tables keep the numbering those use; the others only have to be distinct.

/// <summary>Chat channels; the order is that of the chat screen's tabs.</summary>
public enum ChatChannel
{
    ALL = 0,
    WORLD = 1,
    PRIVATE = 2,
    TEAM = 3,
    CLIQUE = 4,
    GUILD = CLIQUE,
    LABA = 5,
    SYSTEM = 6,
    CHANNAL_COUNT = 7,
    CHAT = ALL,
    SYSTEMNOTICE = 8,
    AREALABA = 9,
    END = 10,
}

/// <summary>
/// Careers: the five base careers (Cfgplayer_desc.GetBaseCareer answers one of them) and the
/// careers they grow into.
/// </summary>
public enum Career
{
    None = 0,
    Warrior = 101,
    Magician = 201,
    Bravo = 301,
    SoulReaper = 401,
    Mechanic = 501,
    enc_Ace = 601,
    Mercenary = 11,
    Fighter = 12,
    Guardian = 13,
    Infantry = 14,
    Swordsman = 15,
    Warlock = 21,
    Wizard = 22,
    Minister = 23,
    GodSworn = 24,
    Monk = 25,
    Archer = 31,
    Rogue = 32,
    Traveler = 41,
    Thief = 42,
    Scout = 51,
}

/// <summary>Life skills, indexed as LifeSkillManager keeps them.</summary>
public enum LifeSkillType
{
    None = 0,
    Fishing = 1,
    Hunting = 2,
    Mining = 3,
    Cooking = 4,
    Making = 5,
}

/// <summary>State of a welfare check-in or claim row.</summary>
public enum CheckState
{
    UnCheck = 0,
    Check = 1,
    Checked = 2,
    Unbind = 3,
}

/// <summary>Kinds of welfare check-in (the sign type of the server's sign-in list, the slot of
/// WelfareManager.m_checkInInfo: the daily one, the seven days, the phone binding).</summary>
public enum CheckType
{
    EveryDay = 0,
    Day1 = 1,
    Day7 = 7,
    MobileBind = 8,
}

/// <summary>Direction of the last change of the friend list's sort.</summary>
public enum FriendUpdateType
{
    None = 0,
    Up = 1,
    Down = 2,
}

/// <summary>Friend stamina operations: give stamina to a friend or take what one gave.</summary>
public enum FriendAPOT
{
    EFAPOT_Give = 0,
    EFAPOT_Gain = 1,
}

/// <summary>Friend relation operations.</summary>
public enum FriendFOT
{
    EFFOT_Add = 0,
    EFFOT_Del = 1,
    EFFOT_Black = 2,
    EFFOT_UnBlack = 3,
}

/// <summary>The friend lists, as FriendsManager.RequestAllListByType numbers them.</summary>
public static class FriendsCategory
{
    public const byte Friend = 0;
    public const byte Temp = 1;
    public const byte Black = 2;
    public const byte Cross = 3;
}

/// <summary>The friend lists, as FriendsManager.RequestAllListByType numbers them.</summary>
public enum Friend2Type
{
    FriendType = 0,
    TempType = 1,
    BlackType = 2,
    CrossType = 3,
}

/// <summary>What a furniture piece does when used (Cfgfurniture function type). A piece is placed
/// through FurnitureFactory, which makes General to Plant; the kinds the decorating screens describe
/// (HomeManager.GetFurnitureDesByFunction) name those same numbers, except Wallpaper, the floor and
/// wall skins that cover the whole room and are not placed as pieces.</summary>
public enum FurnitureFunctionType
{
    General = 0,
    SingleInteraction = 1,
    MultiplayerInteraction = 2,
    Feed = 3,
    Plant = 4,
    Ornament = General,
    Digital = SingleInteraction,
    Utilities = MultiplayerInteraction,
    Wallpaper = 5,
}

/// <summary>Where a furniture piece is put (Cfgfurniture type); values from FurnitureConst.FURNITURE_TYPE_HOME on are whole rooms.</summary>
public enum FurniturePutType
{
    Floor = 0,
    Wall = 1,
    FurnitureOnFloor = 2,
    FurnitureOnWall = 3,
}

/// <summary>Furniture parts that rotate in place instead of being turned around.</summary>
public enum FurnitureRotatePart
{
    None = 0,
    Cupboard = 1,
}

/// <summary>Home areas (plant field, pet farm), as the requests' m_areaType numbers them: the room's
/// furniture 1, the pet farm 3 (BuyFoodPanel), the planters 4 (FurniturePlant, Homestead_plantation).</summary>
public enum HomeAreaType
{
    Area_House = 1,
    Area_Pet = 3,
    Area_Plant = 4,
}

/// <summary>The player lists of the team invite screen, as the server's QueryRoleList numbers them.</summary>
public enum DirectionType
{
    none = 0,
    Friend = 1,
    Near = 2,
    Guild = 3,
    Recommend = 4,
}

/// <summary>The flag of a duel countdown message.</summary>
public enum DuelCountDownState
{
    Undefine = 0,
    DuelStart = 1,
    DuelEnd = 2,
}

/// <summary>Fashion kinds as the inspect screen groups them (Cfgfashion.SubType).</summary>
public enum FashionType
{
    WeaponType = 0,
    HeadType = 1,
    ExpressionType = 2,
    ClothesType = 3,
    WingType = 4,
    SpiritType = 5,
}

/// <summary>useParam4 of a fashion item: worn by one sex or by both.</summary>
public enum FashionMaleAndFemale
{
    Male = 0,
    Female = 1,
    Male_Female = 2,
}

/// <summary>State of the all-server quiz.</summary>
public enum AnswerState
{
    Close = 0,
    OpenWait = 1,
    Opening = 2,
}

/// <summary>What the 30-day login gift shows as its model.</summary>
public enum DisplayType
{
    EQUIP = 1,
    PET = 2,
    NPC = 3,
    FASHION = 4,
}

/// <summary>Kinds of a floating-stone reward.</summary>
public enum ERewardType
{
    E_ERT_ITEM = 1,
    E_ERT_MONEY = 2,
    E_ERT_PROP = 3,
}

/// <summary>How a rune property is computed (its m_calcType): 0 as points, 1 in basis points, a
/// rate shown as a percentage (as RuneTips and BaseTips read 1).</summary>
public enum E_PropType
{
    point = 0,
    basePoint = 1,
}

/// <summary>Item Type values of equipment-like items (wings, one-hand weapons).</summary>
public enum ECF_Type
{
    ECF_Weapon_1H_Start = 1,
    ECF_Wing = 9,
}

/// <summary>Pet attribute keys (AllBattleProp) shown with their own text.</summary>
public enum EA
{
    Life = AllBattleProp.PriProp_HP,
}

/// <summary>Pet attribute keys (AllBattleProp) the pet's attribute page lists.</summary>
public enum FormulaKey
{
    petlife = AllBattleProp.PriProp_HP,
    petphysicattack = AllBattleProp.PriProp_PhysicalAttack,
    petphysicdefense = AllBattleProp.PriProp_PhysicalDefence,
    petmagicattack = AllBattleProp.PriProp_MagicAttack,
    PetMagicDef = AllBattleProp.PriProp_MagicDefence,
    petspeed = AllBattleProp.PriProp_RunSpeed,
}

/// <summary>Team operations named by the player menu.</summary>
public enum ETeamOpType
{
    InviteMember = TEAM_OP.TEAM_OP_INVITE,
    NotExist_InviteStrangers = TEAM_OP.TEAM_OP_INVITE_STRANGER,
}

/// <summary>Achievement kinds, as AchievementManager.GetOrdedSchedulesByType numbers them.</summary>
public static class AchievementType
{
    public const int Achievement = 1;
    public const int Badge = 2;
}

/// <summary>Load priority of an asynchronously loaded asset.</summary>
public enum AssetLoadPriority
{
    Low = 0,
    Middle = 1,
    High = 2,
}

/// <summary>Load priority of a resource, highest first.</summary>
public enum LoadResPriority
{
    RES_HIGHEST = 0,
    RES_HIGH = 1,
    RES_NORMAL = 2,
    RES_LOW = 3,
}

/// <summary>Flag marking which screen asked for an asynchronous load.</summary>
public enum AsyncLoadResFlag
{
    None = 0,
    Panel_Common_Bg = 1,
}

/// <summary>Whether a downloaded texture is cached.</summary>
public enum CachedTextureOption
{
    Cache = 0,
    NotCache = 1,
}

/// <summary>Map ids given to special entries counted by DailyManager.</summary>
public enum AssignMap
{
    TeamPetPowerEnter = 1,
}

/// <summary>Counter kinds of a daily purchase: the daily one is the counter type 106 the copy screens read too.</summary>
public enum DailyBuyCounter
{
    DailyCounter = 106,
    WeeklyCounter = 1,
}


/// <summary>Quality (colour) of an item frame.</summary>
public static class GoodsMagic
{
    public const int Whiteness = 0;
    public const int Green = 1;
    public const int Blue = 2;
    public const int Purple = 3;
    public const int Orange = 4;
    public const int Red = 5;
}

/// <summary>The two meals of the daily stamina claim.</summary>
public enum EveryDayType
{
    Day_Info_Noon = 1,
    Day_Info_Night = 2,
}

/// <summary>Answers to a cross-server arena team invitation.</summary>
public static class ArenaTeamAddConstants
{
    public enum ResultType
    {
        Reject = 0,
        Agree = 1,
    }
}

/// <summary>Action states a system puts the local player's state machine in.</summary>
public enum ActionState : uint
{
    DoNothing = 0,
}

/// <summary>Ways of leaving a copy map.</summary>
public static class CommonDefineManager
{
    public enum ExitCopyType : byte
    {
        Exit_Normal = 0,
        Exit_Discond = 1,
    }
}
