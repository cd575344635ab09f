/// <summary>
/// Kind of message SinglePanelMgr.MessagePanel shows: a floating prompt line (SystemPrompt), a
/// message box with buttons (SystemMsg, SystemMsgNew), or an invitation box (TeamInvite,
/// MountInvite, PK).
/// </summary>
public enum MsgType
{
    SystemPrompt = 0,
    SystemMsg = 1,
    SystemMsgNew = 2,
    TeamInvite = 3,
    MountInvite = 4,
    PK = 5,
}

/// <summary>
/// Order of queued message boxes: a higher priority box is shown before lower ones and replaces a
/// lower one on screen.
/// </summary>
public enum MsgPriority
{
    Low = 0,
    Middle = 1,
    High = 2,
    Highest = 3,
}
