/// <summary>
/// Keys of the values the server keeps for the role (GameSettingData.TryGetServerDataFromDict).
/// </summary>
public enum ServerData : ushort
{
    cash_total = 10,
    recharge_reseAD = 11,
}
