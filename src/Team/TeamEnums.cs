/// <summary>
/// A team target copy kind (team hall and team screens group daily copies by it).
/// </summary>
public enum TeamCopyType
{
    NormalDaily = 1,
    AthleticDaily,
    God,
    ElementalDefense,
    SlimeSecret,
    DateStage,
    ChallengeCopy,
    UndergroundDate,
}

/// <summary>
/// A team operation the client asks for (NewTeamManager.RequestTeamOp).
/// </summary>
public enum TEAM_OP_C2S : byte
{
    CREATE_TEAM_C2S = 1,
    INVITE_TO_TEAM_C2S,
    INVITE_TEAM_WITH_MAP_C2S,
    PLAYER_STATE_READY_C2S,
}

/// <summary>
/// Team operation codes of the team notice exchange.
/// </summary>
public enum TeamOp : byte
{
    TEAMOP_SET_CANNOT_BE_SEARCHED = 20,
    TEAMOP_ACCEPT_ACCEPT_INVITE,
}

/// <summary>
/// Team hall operation codes (NewTeamManager.RequestTeamOp).
/// </summary>
public enum TeamOpCodes : uint
{
    Teamop_Create = 1,
    Teamop_CancelQuickTeam,
    Teamop_GetCopyMatchState,
    Teamop_TransferToTarget,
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
/// Team operation codes of U2GS_TeamOp (m_operateType) that the old team screens and the team
/// managers send: invite, apply, kick, change leader, quit, and the nearby and position queries.
/// </summary>
public enum TEAM_OP : byte
{
    TEAM_OP_CREATE = 1,
    TEAM_OP_INVITE = 2,
    TEAM_OP_APPLY = 3,
    TEAM_OP_KICK = 4,
    TEAM_OP_CHANGE_LEADER = 5,
    TEAM_OP_QUIT = 10,
    TEAM_OP_LEAVE_TEAM_TO_COPY = 11,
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
