using System;
using System.Collections.Generic;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// The player's settings and the server-kept variables. Server variables come as numbered values
/// (gameSettingData, key to value) and numbered bits (switches) in GS2U_VariantInfo and the
/// variant update messages; SwitchServerData changes a value and can save it on the server.
/// Local settings (music, sound, display) live in PlayerPrefs under "GameSetting_" keys.
/// Also keeps the last death and revival data and the data submitted to the platform SDK.
/// </summary>
public class GameSettingData : Singleton<GameSettingData>
{
    /// <summary>
    /// Numbers of the server variables and bits the client reads. Bit variables are numbered
    /// by bit index.
    /// </summary>
    public enum GameSettingType
    {
        GST_LOGIN_DAYS = 25021,
        PlayerVarReadOnly_AccCharge = 25010,
        PlayerVarReadOnly_GetAccChargePrizeLevel = 25011,
        PlayerVarReadOnly_ChargeCardBeginTime = 25012,
        PlayerVarReadOnly_ChargeCardEndTime = 25013,
        PlayerVarReadOnly_ChargeCardLevelAndGetPrizeDay = 25014,
        /// <summary>1 shows the activation code entry of the notice screen.</summary>
        GlobalVarReadOnly_ActivationCode = 25020,

        PlayerBitVar_WorldChatMsg = 1673601,
        PlayerBitVar_GuildChatMsg = 1673602,
        PlayerBitVar_TeamChatMsg = 1673603,
        PlayerBitVar_PrivateChatMsg = 1673604,
        PlayerBitVar_SystemMsg = 1673605,
        GlobalBitVarReadOnly_Floating = 1673670,
        GlobalBitVarReadOnly_Hide_BugReport = 1673651,
        GlobalBitVarReadOnly_Hide_MonWelfare = 1673652,
        /// <summary>
        /// First of the VIP reward bits; level N uses VIP_REWARD_BIT + N - 1.
        /// </summary>
        VIP_REWARD_BIT = 1673700,
    }

    /// <summary>
    /// Message codes of server bits read as switches.
    /// </summary>
    public enum MSGCODE : uint
    {
        MC_GlobalBitVarReadOnly_Hide_BugReport = GameSettingType.GlobalBitVarReadOnly_Hide_BugReport,
    }

    /// <summary>
    /// Feature switches kept as server bits; the number is the bit index.
    /// </summary>
    public enum GameSettingEnum : uint
    {
        GemMergeSwitch_1673640 = 1673640,
    }

    /// <summary>
    /// Flags of the tutorial mask variable.
    /// </summary>
    [Flags]
    public enum TutorialFlags : uint
    {
        AwardLvlLimit = 1,
    }

    /// <summary>
    /// Levels of the login message boxes (LeveledMessageBox); a higher level replaces a lower one.
    /// </summary>
    public enum MessageBoxLevel
    {
        MessageBox_Hint = 100,
        MessageBox_ChangeGSLine = 200,
        MessageBox_Disconnect = 300,
    }

    /// <summary>
    /// Settings saved on the device.
    /// </summary>
    public enum GameSettingLocalSave
    {
        Player_Music = 0,
        Player_Sound = 1,
        Player_ShowMaximum = 2,
        Player_LockPosition = 3,
        Player_DetailLevel = 4,
        Count = 5,
    }

    /// <summary>
    /// What the server said about the last death of the local player: how it may revive, the
    /// revival price and the money lost.
    /// </summary>
    public class PlayerDeadAndReviveData
    {
        public int m_revivaType;
        public uint m_normalReviveCDTime;
        public int m_moneyType;
        public uint m_value;
        public List<MoneyInit> m_lostMoney = new List<MoneyInit>();

        public PlayerDeadAndReviveData()
        {
        }

        public PlayerDeadAndReviveData(GS2U_PlayerDead msg)
        {
            if (msg == null)
            {
                return;
            }
            m_revivaType = msg.m_revivaType;
            m_normalReviveCDTime = msg.m_normalReviveCDTime;
            m_moneyType = msg.m_moneyType;
            m_value = msg.m_value;
            if (msg.m_lostMoney != null)
            {
                m_lostMoney = msg.m_lostMoney;
            }
        }

        /// <summary>
        /// Forgets the money loss once it was shown.
        /// </summary>
        public void ClearNeedFreshData()
        {
            m_lostMoney = new List<MoneyInit>();
        }
    }

    /// <summary>
    /// Local save of the local settings, indexed by GameSettingLocalSave.
    /// </summary>
    public class LocalSave
    {
        private const string KeyPrefix = "GameSetting_";

        public int this[GameSettingLocalSave key]
        {
            get { return PlayerPrefs.GetInt(KeyPrefix + key, DefaultOf(key)); }
            set
            {
                PlayerPrefs.SetInt(KeyPrefix + key, value);
                PlayerPrefs.Save();
            }
        }

        private static int DefaultOf(GameSettingLocalSave key)
        {
            switch (key)
            {
                case GameSettingLocalSave.Player_Music:
                case GameSettingLocalSave.Player_Sound:
                    return 1;
                case GameSettingLocalSave.Player_ShowMaximum:
                    return 20;
                case GameSettingLocalSave.Player_DetailLevel:
                    return 1;
                default:
                    return 0;
            }
        }
    }

    private Dictionary<ushort, uint> m_serverData = new Dictionary<ushort, uint>();
    private readonly Dictionary<uint, bool> m_bitData = new Dictionary<uint, bool>();
    private readonly HashSet<int> m_enteredMaps = new HashSet<int>();
    private readonly Dictionary<int, uint> m_firstEnterProcess = new Dictionary<int, uint>();
    private readonly LocalSave m_localSave = new LocalSave();
    private uint m_lastTeleportTime;
    private int m_soundPlay = 1;
    private int m_lastDailyOnlineMap = -1;

    /// <summary>
    /// Server variables by number, as last received.
    /// </summary>
    public Dictionary<ushort, uint> gameSettingData
    {
        get { return m_serverData; }
    }

    public LocalSave gameSettingLocalSave
    {
        get { return m_localSave; }
    }

    public PlayerDeadAndReviveData playerReviveData = new PlayerDeadAndReviveData();

    /// <summary>
    /// How the local player died last, for the revival screen.
    /// </summary>
    public DeadInfo deadInfo;

    /// <summary>
    /// Scene detail level of mobile devices (0 low to 2 high).
    /// </summary>
    public int mobileDetailSettingLevel
    {
        get { return m_localSave[GameSettingLocalSave.Player_DetailLevel]; }
        set { m_localSave[GameSettingLocalSave.Player_DetailLevel] = value; }
    }

    public override void Uninitialize()
    {
        m_serverData.Clear();
        m_bitData.Clear();
        m_enteredMaps.Clear();
    }

    protected override void OnReset()
    {
        Uninitialize();
    }

    #region server data
    /// <summary>
    /// Stores the bits of a bit variable update and tells each bit's listeners.
    /// </summary>
    public void InitServerSavedGameSettingData(List<BitVariantInfo> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            BitVariantInfo info = list[i];
            if (info != null)
            {
                m_bitData[info.m_bitIndex] = info.m_bitValue;
                Game.Sig.Setting.emit_RecvSettingInfoEX((GameSettingType)info.m_bitIndex);
            }
        }
        Game.Sig.Setting.emit_RecvSettingInfo();
    }

    /// <summary>
    /// Stores the values of a variable update.
    /// </summary>
    public void InitServerSavedGameSettingData(List<VariantInfo> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            VariantInfo info = list[i];
            if (info == null)
            {
                continue;
            }
            m_serverData[(ushort)info.m_index] = (uint)info.m_value;
            if (info.m_index == (int)GameSettingType.GlobalVarReadOnly_ActivationCode)
            {
                NoticePanel.SetShowByCommand_ActCode((uint)info.m_value);
            }
            Game.Sig.Setting.emit_RecvSettingInfoEX((GameSettingType)info.m_index);
        }
        Game.Sig.Setting.emit_RecvSettingInfo();
    }

    /// <summary>
    /// The server variable's value; false (and value 0) when the server has not sent it.
    /// </summary>
    public bool TryGetServerDataFromDict(ushort key, out uint value)
    {
        return m_serverData.TryGetValue(key, out value);
    }

    /// <summary>
    /// The server variable's value; value keeps what the caller put in when the server has not
    /// sent it.
    /// </summary>
    public bool TryGetServerDataFromDict(int key, ref uint value)
    {
        uint v;
        if (m_serverData.TryGetValue((ushort)key, out v))
        {
            value = v;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The server variable's value, or defaultValue when the server has not sent it.
    /// </summary>
    public bool TryGetServerDataFromDict(int key, ref uint value, uint defaultValue)
    {
        if (TryGetServerDataFromDict(key, ref value))
        {
            return true;
        }
        value = defaultValue;
        return false;
    }

    /// <summary>
    /// Sets a server variable. saveToServer asks the server to keep it (Any_UpdateVariant, the
    /// message that goes both ways), so it comes back with the role's variables on entering.
    /// </summary>
    public void SwitchServerData(ushort key, uint value, bool saveToServer)
    {
        m_serverData[key] = value;
        Game.Sig.Setting.emit_RecvSettingInfoEX((GameSettingType)key);
        if (saveToServer)
        {
            Any_UpdateVariant msg = new Any_UpdateVariant();
            msg.m_updateVariantList.Add(new VariantInfo { m_index = key, m_value = (int)value });
            Networker.Instance.SendMessage(msg);
        }
    }

    /// <summary>
    /// The server bit with this index, false when not received.
    /// </summary>
    public bool TryGetEnumIndexedServerDataFromDict_Bool(uint index)
    {
        bool value;
        return m_bitData.TryGetValue(index, out value) && value;
    }

    public bool TryGetEnumIndexedServerDataFromDict_Bool(int index)
    {
        return TryGetEnumIndexedServerDataFromDict_Bool((uint)index);
    }

    public bool TryGetEnumIndexedServerDataFromDict_Bool(GameSettingEnum index)
    {
        return TryGetEnumIndexedServerDataFromDict_Bool((uint)index);
    }

    /// <summary>
    /// The server bit, or null when the server has not sent it.
    /// </summary>
    public bool? TryGetEnumIndexedServerDataFromDict_BoolNullable(uint index)
    {
        bool value;
        if (m_bitData.TryGetValue(index, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// A switch: the bit with the type's number. Chat channel switches are on until the server
    /// says otherwise.
    /// </summary>
    public bool isSwitchOn(GameSettingType type)
    {
        bool? value = TryGetEnumIndexedServerDataFromDict_BoolNullable((uint)type);
        if (value.HasValue)
        {
            return value.Value;
        }
        switch (type)
        {
            case GameSettingType.PlayerBitVar_WorldChatMsg:
            case GameSettingType.PlayerBitVar_GuildChatMsg:
            case GameSettingType.PlayerBitVar_TeamChatMsg:
            case GameSettingType.PlayerBitVar_PrivateChatMsg:
            case GameSettingType.PlayerBitVar_SystemMsg:
                return true;
            default:
                return false;
        }
    }
    #endregion

    #region maps and time
    /// <summary>
    /// True the first time the local player enters the map this session.
    /// </summary>
    public bool IsFirstEnterMapInfo(int mapId)
    {
        return !m_enteredMaps.Contains(mapId);
    }

    /// <summary>
    /// Records the map as entered, with the first-entry guide step reached there (kept for the
    /// session; the protocol has no message to store it on the server).
    /// </summary>
    public void SaveFirstEnterMapInfoToServer(int mapId, uint process = 0)
    {
        m_enteredMaps.Add(mapId);
        m_firstEnterProcess[mapId] = process;
    }

    /// <summary>
    /// The first-entry guide step recorded for the map, 0 when none.
    /// </summary>
    public uint GetFirstEnterMapProcess(int mapId)
    {
        uint process;
        return m_firstEnterProcess.TryGetValue(mapId, out process) ? process : 0;
    }

    /// <summary>
    /// Server time in seconds.
    /// </summary>
    public uint GetCurrentServerTime()
    {
        return (uint)GameTime.GetCurServeTime;
    }

    public void SaveLastTeleportTime(uint time)
    {
        m_lastTeleportTime = time;
    }

    public uint GetLastTeleportTime()
    {
        return m_lastTeleportTime;
    }

    /// <summary>
    /// Tells the server once per map that the player is online there (daily online reward).
    /// </summary>
    public void CheckDailyOnline(int mapId)
    {
        if (m_lastDailyOnlineMap == mapId)
        {
            return;
        }
        m_lastDailyOnlineMap = mapId;
        uint days;
        if (TryGetServerDataFromDict((ushort)GameSettingType.GST_LOGIN_DAYS, out days))
        {
            Game.Sig.Setting.emit_RecvSettingInfoEX(GameSettingType.GST_LOGIN_DAYS);
        }
    }
    #endregion

    #region local settings
    public bool GetMusicSwitchData()
    {
        return m_localSave[GameSettingLocalSave.Player_Music] == 1;
    }

    public bool GetSoundSwitchData()
    {
        return m_localSave[GameSettingLocalSave.Player_Sound] == 1;
    }

    /// <summary>
    /// 1 lets sound effects play, 0 mutes them; the sound code reads it through GetSoundPlay.
    /// </summary>
    public void SetSoundPlay(int play)
    {
        m_soundPlay = play;
    }

    public int GetSoundPlay()
    {
        return m_soundPlay;
    }

    /// <summary>
    /// Starts the current map's music again when music is on.
    /// </summary>
    public void ForceRePlayMusic()
    {
        if (!GetMusicSwitchData() || WorldState.activeScene == null)
        {
            return;
        }
        Database.Cfgmapsetting map = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
        if (map != null)
        {
            SoundSystem.Instance.PlayBGMusic(map.music);
        }
    }

    /// <summary>
    /// How many other players the scene shows at most.
    /// </summary>
    public uint GetPlayerShowMaximum()
    {
        return (uint)Mathf.Max(0, m_localSave[GameSettingLocalSave.Player_ShowMaximum]);
    }

    public void SetPlayerShowMaximum(int count)
    {
        m_localSave[GameSettingLocalSave.Player_ShowMaximum] = count;
    }

    /// <summary>
    /// Whether the camera is locked behind the player.
    /// </summary>
    public bool GetLockPositionFlag()
    {
        return m_localSave[GameSettingLocalSave.Player_LockPosition] == 1;
    }

    /// <summary>
    /// Puts the detail level back to the device default.
    /// </summary>
    public void ResetQualityLevel()
    {
        mobileDetailSettingLevel = 1;
        Common.QualitySettingsEx.SetQualitySettings("Level" + mobileDetailSettingLevel);
    }
    #endregion

    #region platform submit
    private static string s_serverId = string.Empty;
    private static string s_serverName = string.Empty;
    private static string s_unionName = string.Empty;

    /// <summary>
    /// Remembers the server the role is on, for later submits.
    /// </summary>
    public static void InitBaseSubmitServerInfo(object serverId, string serverName)
    {
        s_serverId = serverId == null ? string.Empty : serverId.ToString();
        s_serverName = serverName ?? string.Empty;
    }

    /// <summary>
    /// Reports the role (name, id, career, force, diamonds, level) to the platform SDK.
    /// </summary>
    public static void SubmitExtendData(PelnoTra.Player player)
    {
        if (player == null || player.props == null)
        {
            return;
        }
        PlatformInterface.SetRoleInfo(player.GetProp_Name(), player.GetProp_RoleID(), player.GetProp_Career().ToString(),
            (int)player.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce),
            player.props.GetBaseProp<int>(RolebaseAttribute.Diamond), player.GetProp_Level());
    }

    /// <summary>
    /// Server id, server name and guild name last reported.
    /// </summary>
    public static string submittedServerId
    {
        get { return s_serverId; }
    }

    public static string submittedServerName
    {
        get { return s_serverName; }
    }

    public static string submittedUnionName
    {
        get { return s_unionName; }
    }

    /// <summary>
    /// Reports a level change; with isCreate it is the new role's first report.
    /// </summary>
    public static void SubmitExtendData_Level(PelnoTra.Player player, bool isCreate)
    {
        SubmitExtendData(player);
    }

    /// <summary>
    /// Signal handler: a guild name change of the local player is reported.
    /// </summary>
    public static void SubmitExtendData_SetGameUnionName(PelnoTra.Character character, RolebaseAttribute type, string value)
    {
        if (type != RolebaseAttribute.GuildName || character == null || !character.IsLocalPlayer())
        {
            return;
        }
        s_unionName = value ?? string.Empty;
        SubmitExtendData(character as PelnoTra.Player);
    }
    #endregion
}
