using PelnoTra;

// Kinds and slots of equipment and fashion, and the checks of whether the local player may use
// an item or a piece of equipment.
namespace EquipmentDefine
{
    /// <summary>
    /// Equipment slot. The value is the Type column of the equipment table (Cfgequipment.Type)
    /// and the index of a slot in the worn-equipment container; Count is the number of slots
    /// (and, in the star tables, the row of the whole-set bonus).
    /// </summary>
    public enum EquipmentType
    {
        Weapon = 0,
        Helmet = 1,
        Breastplate = 2,
        Trousers = 3,
        Boot = 4,
        Necklace = 5,
        Ring = 6,
        Earrings = 7,
        Wing = 8,
        Count = 9,
    }

    /// <summary>
    /// Fashion slot, the SubType column of the fashion table; the same numbering as eFashionType.
    /// </summary>
    public enum FashionEquipType
    {
        Weapon = 0,
        Head = 1,
        Expression = 2,
        Body = 3,
        Wing = 4,
        Spirit = 5,
        Count = 6,
    }

    /// <summary>
    /// Fashion slot as the wardrobe names it (Cfgfashion.SubType).
    /// </summary>
    public enum eFashionType
    {
        Hand = 0,
        Helmat = 1,
        Emoticon = 2,
        Breastplate = 3,
        Back = 4,
        Spirit = 5,
    }

    /// <summary>
    /// Kind of an equipment property line (the m_propType of a Goods.Info): the base stats, the
    /// added (random) stats, the stats that recasting cannot change, the recast ones, and a skill
    /// (its id in m_propKey).
    /// </summary>
    public enum EquipAttribute
    {
        BaseAttribute = 1,
        AddAttribute = 2,
        NoRecastAttribute = 3,
        RecastAttribute = 4,
        EquipSkill = 10,
    }

    /// <summary>
    /// Whether the local player may use an item or wear a piece of equipment. The level and career
    /// are read once from the player's properties and kept until UnInitialize (called when the
    /// level or the career changes).
    /// </summary>
    public static class ItemCheck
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
}
