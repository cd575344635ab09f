using PelnoTra;

/// <summary>
/// Whether the local player may use an item or wear a piece of equipment. The level and career
/// are read once from the player's properties and kept until UnInitialize (called when the
/// level or the career changes).
/// </summary>
public class ItemCheck
{
    static int s_level = -1;
    static int s_career = -1;

    public static int GetLevel
    {
        get
        {
            if (s_level < 0 && LPersistentData.props != null)
            {
                s_level = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            return s_level < 0 ? 0 : s_level;
        }
    }

    public static int GetCareer
    {
        get
        {
            if (s_career < 0 && LPersistentData.props != null)
            {
                s_career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
            }
            return s_career < 0 ? 0 : s_career;
        }
    }

    /// <summary>Forgets the cached level and career so the next check reads them again.</summary>
    public static void UnInitialize()
    {
        s_level = -1;
        s_career = -1;
    }

    public static bool CheckLevel(int needLevel)
    {
        return GetLevel >= needLevel;
    }

    /// <summary>
    /// An occupation of 0 means every career; otherwise it is a career id, compared with the
    /// player's career and with the base career it grew from.
    /// </summary>
    public static bool CheckEquipCareer(int occupation)
    {
        if (occupation == 0)
        {
            return true;
        }
        int career = GetCareer;
        return occupation == career || occupation == Database.Cfgplayer_desc.GetBaseCareer(career);
    }

    public static bool CheckItemCareer(int usePlayerClass)
    {
        return CheckEquipCareer(usePlayerClass);
    }

    public static bool CheckEquip(int equipLevel, int career)
    {
        return CheckLevel(equipLevel) && CheckEquipCareer(career);
    }

    public static bool CheckItem(int level, int usePlayerClass)
    {
        return CheckLevel(level) && CheckItemCareer(usePlayerClass);
    }
}
