namespace Daily
{
    /// <summary>
    /// The daily activities, by their id in the daily tables (CfgDailyInterface,
    /// Cfgdailyinterface_index, Cfgactivity). Undefine is no activity. The activities that
    /// DailyEnterPanel shows take the ids its pages are made for (4, 30 the experience copy,
    /// 31 the material copy, 105 the endless abyss).
    /// </summary>
    public enum DailyType
    {
        Undefine = 0,
        Daily_1 = 1,
        DailyType_Copy1 = 2,
        DailyType_Copy2 = 3,
        DailyType_Copy4 = 4,
        DailyType_Copyastrict = 5,
        DailyType_Activity = 6,
        DailyType_Arena = 7,
        DailyType_GodCopy = 8,
        DailyType_Defence = 9,
        DailyType_Date = 10,
        Daily_ExpTeam = 11,
        ExpMap = 12,
        CopyExperience = 30,
        KingCity = 14,
        KingWar = 15,
        UgCopy = 16,
        Momoguardian = 17,
        AiluoYuanxian = 4,
        qiankundog = 30,
        BraveTrials = 20,
        BraveTrialsOld = 21,
        NewBraveTrials = 105,
        WildBoss = 23,
        PvpArena = 24,
        GCDarkLand = 25,
        MaxTeamCopy = 26,
        Qinchuan = 31,
        GuildSnowman = 28,
        GuildBoss = 29,
        BattleRoyale = 38,
        ChatLabaSendCount = 40,
        GuildBattle = 32,
        BikeRace = 33,
        GoldCopy = 34,
        DisorderedWorld = 35,
        PetTerritory = 36,
        WeaponMaterial = 37,
        GuildFacilities = 41,
        SquareDance = 103,
    }

    /// <summary>Activities whose state (phase) the server announces with GS2U_ActivityState.</summary>
    public enum ActivityType
    {
        None = 0,
        NewGuildBattle = 5,
        SquareDance = 22,
    }
}
