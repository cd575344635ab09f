using Network.Messages;

/// <summary>A team invitation: the server time it arrived at (its order in the invite list) and the invite itself.</summary>
public class InviteInfo
{
    public ulong time;
    public GS2U_InviteUJoinTeam info;

    public InviteInfo(ulong time, GS2U_InviteUJoinTeam info)
    {
        this.time = time;
        this.info = info;
    }
}
