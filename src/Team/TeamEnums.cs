/// <summary>
/// A team target copy kind (team hall and team screens group daily copies by it). A section's
/// title is NewTeamManager.CopyTypeStr of its kind, read as a DailyType: God is DailyType_GodCopy,
/// ElementalDefense DailyType_Defence, SlimeSecret DailyType_Copy2, DateStage (the hall's) and
/// UndergroundDate (the team screen's) DailyType_Date.
/// </summary>
public enum TeamCopyType
{
    NormalDaily = 1,
    AthleticDaily,
    God = 8,
    ElementalDefense = 9,
    SlimeSecret = 3,
    DateStage = 10,
    ChallengeCopy = 7,
    UndergroundDate = 10,
}

/// <summary>
/// A team operation the client asks for (NewTeamManager.RequestTeamOp).
/// </summary>
public enum TEAM_OP_C2S : byte
{
    CREATE_TEAM_C2S = TEAM_OP.TEAM_OP_CREATE,
    INVITE_TO_TEAM_C2S = TEAM_OP.TEAM_OP_INVITE,
    INVITE_TEAM_WITH_MAP_C2S = TEAM_OP.TEAM_OP_INVITE_WITH_MAP,
    PLAYER_STATE_READY_C2S = TEAM_OP.TEAM_OP_PLAYER_STATE_READY,
}

/// <summary>
/// Team operation codes of the team notice exchange.
/// </summary>
public enum TeamOp : byte
{
    TEAMOP_SET_CANNOT_BE_SEARCHED = TEAM_OP.TEAM_OP_SET_CANNOT_BE_SEARCHED,
    TEAMOP_ACCEPT_ACCEPT_INVITE = TEAM_OP.TEAM_OP_ACCEPT_INVITE,
}

/// <summary>
/// Team hall operation codes (NewTeamManager.RequestTeamOp).
/// </summary>
public enum TeamOpCodes : uint
{
    Teamop_Create = TEAM_OP.TEAM_OP_CREATE,
    Teamop_CancelQuickTeam = TEAM_OP.TEAM_OP_CANCEL_QUICK_TEAM,
    Teamop_GetCopyMatchState = TEAM_OP.TEAM_OP_GET_COPY_MATCH_STATE,
    Teamop_TransferToTarget = TEAM_OP.TEAM_OP_TRANSFER_TO_TARGET,
}

/// <summary>
/// Whether a team member can be found by team search (m_canBeSearched).
/// </summary>
public enum TmemberCanbeSearched : byte
{
    TEAM_MEMBER_CAN_BE_CANNOT = 0,
    TEAM_MEMBER_CAN_BE_SEARCHED,
}

/// <summary>
/// Operation cool-down slots of OperateCD for packets.
/// </summary>
public enum PacketCD
{
    TEAM_QUICK_ENTER = 100,
}

/// <summary>
/// The one numbering of U2GS_TeamOp's m_operateType; the other team op enums take their codes from
/// it. 1-5, 8, 15 and 16 are the codes the team screens send as numbers (create, invite, join by a
/// chat link, kick, change leader, leave, invite with no team, leave the team for a copy); they also
/// send 6 (the team's copy), 7 (start the copy), 9 (can be found by search), 14 (recruit) and
/// 17 (helper), so no name here takes those.
/// </summary>
public enum TEAM_OP : byte
{
    TEAM_OP_CREATE = 1,
    TEAM_OP_INVITE = 2,
    TEAM_OP_APPLY = 3,
    TEAM_OP_KICK = 4,
    TEAM_OP_CHANGE_LEADER = 5,
    TEAM_OP_QUIT = 8,
    TEAM_OP_CANCEL_QUICK_TEAM = 10,
    TEAM_OP_GET_COPY_MATCH_STATE = 11,
    TEAM_OP_TRANSFER_TO_TARGET = 12,
    TEAM_OP_INVITE_WITH_MAP = 13,
    TEAM_OP_INVITE_STRANGER = 15,
    TEAM_OP_LEAVE_TEAM_TO_COPY = 16,
    TEAM_OP_PLAYER_STATE_READY = 18,
    TEAM_OP_SET_CANNOT_BE_SEARCHED = 20,
    TEAM_OP_ACCEPT_INVITE = 21,
    TEAM_OP_QUERY_NEARBY_PLAYER = 30,
    TEAM_OP_QUERY_NEARBY_TEAM = 31,
    TEAM_OP_QUERY_TEAMMATE_FORCE = 32,
    TEAM_OP_SET_ALLOW_INVITE = 33,
    TEAM_OP_QUERY_MEMBER_POS = 34,
}

/// <summary>
/// The team requests that the player menu sends (RoleLookInfo): create a team with the target,
/// or invite the target into the player's team; the values are TEAM_OP_C2S codes.
/// </summary>
public enum TeamOpType
{
    CreateRequest = TEAM_OP_C2S.CREATE_TEAM_C2S,
    InviteRequest = TEAM_OP_C2S.INVITE_TO_TEAM_C2S,
}
