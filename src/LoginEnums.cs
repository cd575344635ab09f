/// <summary>
/// State of a login server in the server list (the numbers the list launcher writes: open 0,
/// debug 3, hide 4 for white-listed accounts, close 5).
/// </summary>
public enum TServerState
{
    open = 0,
    test = 1,
    debug = 3,
    hide = 4,
    close = 5,
}

/// <summary>
/// Labels of a login server in the server list.
/// </summary>
public enum TServerLabel
{
    general = 0,
    hot = 1,
    full = 2,
    New = 6,
    recommend = 7,
}

/// <summary>
/// Keys of a server entry in the server list JSON.
/// </summary>
public enum ServerAttributes
{
    serverid,
    name,
    version,
    status,
    label,
    ip,
    port,
    white_key,
    open_time,
}

/// <summary>
/// Results of the login server's account check.
/// </summary>
public enum Login_LS_Result
{
    LoginResultSucc = 0,
    LoginResultSearchFail = 1,
    LoginResultAccountDenied = 2,
    LoginResultDeviceDenied = 3,
    LoginResultServerMaintain = 4,
    LoginResultDbErr = 5,
}

/// <summary>
/// What a game server line change is for.
/// </summary>
public enum ChangeLineType
{
    CHANGELINENULL = 0,
    CHANGELOGIN = 1,
    CHANGEWORLD = 2,
}

/// <summary>
/// Requests of a line change.
/// </summary>
public enum ChangeLineRequest
{
    CHANGELINE = 0,
}

/// <summary>
/// Why the client logs out (sent with the logout).
/// </summary>
public enum LogoutReason
{
    Logout_Normal = 0,
    Logout_Platform = 1,
}

/// <summary>
/// Steps of the login flow reported to the platform's analytics.
/// </summary>
public enum QuickLogType
{
    LOGINTIEM_STEP_CONNECTLS = 10,
    LOGINTIEM_STEP_CONNECTGS = 11,
}

/// <summary>
/// Marks of the role selection flow reported to the platform's analytics.
/// </summary>
public enum LOG_MARK
{
    LM_CLICK_OK_ON_SELECT_PLAYER_PANEL = 20,
}

/// <summary>
/// Why the server kicked the client out.
/// </summary>
public enum KickOutType
{
    Normal = 0,
    LoginFighting = 1,
    TimeOut = 2,
    ServerClosed = 3,
    TimeOutLoadChara = 4,
}

/// <summary>
/// How an error message is shown (flags of the error config's prompt type).
/// </summary>
[System.Flags]
public enum PromptMode
{
    Chat = 1,
    FloatBlueTips = 2,
    FullConfirmBox = 4,
    Pipei = 8,
}

/// <summary>
/// Reasons the server gives with a diamond change.
/// </summary>
public enum DiamondReason : ushort
{
    DIAMOND_Unknown = 0,
    DIAMOND_MailFetch = 1,
}
