/// <summary>
/// Plain data holder for account and role IDs, a key and a protocol version.
/// </summary>
public class ReConnectGameServerData
{
    public ulong accountID;
    public ulong roleID;
    public string key;
    public int protocolVer;
}
