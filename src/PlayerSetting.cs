using UnityEngine;

/// <summary>
/// Names of the login and game settings saved on the device.
/// </summary>
public enum GamePlayerSettings
{
    NickName,
    Occupation,
    ResurrectTime,
    UseIpAddress,
    UsePort,
    ServerID,
    ServerName,
    LastEnteredServerID,
    GPS_DefaultServerID,
    GPS_ServerIP,
    /// <summary>The server last logged in to (its id and address), which the server list saves.</summary>
    LASTLOGINEDLS = GPS_DefaultServerID,
    IP = GPS_ServerIP,
    GPS_ServerPort,
    GameServer,
    GameServer_CN,
    OPT_LINE,
    OPT_WORLD,
}

/// <summary>
/// Reads and writes the settings of GamePlayerSettings in PlayerPrefs (key "PlayerSetting_" +
/// name). SavePlayerSettings_CN saves a value for the signed-in account only (the key also holds
/// the account), so another account on the device does not see it.
/// </summary>
public static class PlayerSetting
{
    private const string KeyPrefix = "PlayerSetting_";

    private static string Key(GamePlayerSettings setting)
    {
        return KeyPrefix + setting;
    }

    private static string AccountKey(GamePlayerSettings setting)
    {
        string account = string.Empty;
        LoginLogic logic = Singleton<LoginLogic>.Instance;
        if (logic != null && logic.platformUserInfo != null && logic.platformUserInfo.m_userID != null)
        {
            account = logic.platformUserInfo.m_userID;
        }
        return Key(setting) + "_" + account;
    }

    public static void SavePlayerSettings(GamePlayerSettings setting, string value)
    {
        PlayerPrefs.SetString(Key(setting), value ?? string.Empty);
        PlayerPrefs.Save();
    }

    public static void SavePlayerSettings(GamePlayerSettings setting, int value)
    {
        SavePlayerSettings(setting, value.ToString());
    }

    public static void SavePlayerSettings(GamePlayerSettings setting, float value)
    {
        SavePlayerSettings(setting, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The saved text, empty when never saved.
    /// </summary>
    public static string GetPlayerSettings_str(GamePlayerSettings setting)
    {
        return PlayerPrefs.GetString(Key(setting), string.Empty);
    }

    public static void SavePlayerSettings_CN(GamePlayerSettings setting, string value)
    {
        PlayerPrefs.SetString(AccountKey(setting), value ?? string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The value SavePlayerSettings_CN saved for the signed-in account, empty when none.
    /// </summary>
    public static string GetPlayerSettings_CN(GamePlayerSettings setting)
    {
        return PlayerPrefs.GetString(AccountKey(setting), string.Empty);
    }
}
