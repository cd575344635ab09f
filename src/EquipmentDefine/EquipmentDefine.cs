using PelnoTra;

// Kinds and slots of equipment and fashion, and the checks of whether the local player may use
// an item or a piece of equipment.
namespace EquipmentDefine
{
    /// <summary>
    /// Equipment slot. The value is the Type column of the equipment table (Cfgequipment.Type)
    /// and the index of a slot in the worn-equipment container; Count is the number of slots
    /// (and, in the star and refine screens, the key of the whole-set bonus); the wing is no slot.
    /// </summary>
    public enum EquipmentType
    {
        Weapon = 0,
        Helmet = 1,
        Earrings = 2,
        Breastplate = 3,
        Necklace = 4,
        Trousers = 5,
        Ring = 6,
        Boot = 7,
        Count = 8,
        Wing = 9,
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

    /// <summary>The item checks under the name the equipment code uses (see global ItemCheck).</summary>
    public class ItemCheck : global::ItemCheck
    {
    }
}
