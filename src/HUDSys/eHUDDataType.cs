namespace HUDSys
{
    /// <summary>Kinds of HUD hosts and relations (flags: a HUD can be Player | Friend ...).</summary>
    [System.Flags]
    public enum eHUDDataType
    {
        Undefine = 0,
        Self = 1 << 0,
        Player = 1 << 1,
        NPC = 1 << 2,
        Pet = 1 << 3,
        MonsterName = 1 << 4,
        BossName = 1 << 5,
        Friend = 1 << 6,
        Enemy = 1 << 7,
        Stranger = 1 << 8,
        Lover = 1 << 9,
        Killer = 1 << 10,
        Hatelist = 1 << 11,
    }
}
