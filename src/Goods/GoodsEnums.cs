// Kinds used by the item system: the containers an item can sit in, the kinds of property
// lines, the ways an item is used and the answers of an equipment star upgrade.
namespace Goods
{
    /// <summary>
    /// A container of the player's goods, as the server numbers it in item messages. The bags
    /// (normal, equipment, material, pet, furniture) grow slot by slot; the storages are the bank
    /// counterparts; Dress is the worn equipment (its index is the EquipmentDefine.EquipmentType
    /// slot). Package stands for every bag together when counting an item.
    /// </summary>
    public enum ContainerType
    {
        Item_Location_Package = 0,
        Item_Location_Bag = 1,
        Item_Location_Storage = 2,
        Item_Location_Equip_Bag = 3,
        Item_Location_Equip_Storage = 4,
        Item_Location_Recycle = 5,
        Item_Location_Dress = 6,
        Item_Location_Pet_Storage = 7,
        Item_Location_Pet_Bag = 8,
        Item_Location_Material_Storage = 9,
        Item_Location_Material_Bag = 10,
        Item_Location_Furniture_Bag = 11,
        /// <summary>The furniture bag, as the gift, insert, market and tips code names it.</summary>
        Item_Location_Furniture = Item_Location_Furniture_Bag,
        Item_Location_ForceSign_Position = 13,

        /// <summary>The worn equipment, as scene messages name it.</summary>
        item_equip = Item_Location_Dress,
        /// <summary>The furniture bag, as the home screens name it.</summary>
        enFurBag = Item_Location_Furniture_Bag,
    }

    /// <summary>What a property line of an Info describes.</summary>
    public enum InfoType
    {
        Prop = 0,
        Skill = 1,
    }

    /// <summary>The useType column of the item table for items used in a special way.</summary>
    public enum EUseType
    {
        None = 0,
        PetPotion = 25,
    }

    /// <summary>How an equipment star upgrade is asked for: one try, or all at once.</summary>
    public enum EquipUpStarType
    {
        UPSTARTYPE_NORMAL = 0,
        UPSTARTYPE_ONEKEY = 1,
    }

    /// <summary>The answer to an equipment star upgrade.</summary>
    public enum EquipUpStarResult
    {
        UPSTAR_RES_SUCCESS_PROG = 0,
        UPSTAR_RES_SUCCESS_LEVEL = 1,
        UPSTAR_RES_FAILED = 2,
        UPSTAR_RES_NOTENOUGH_MONEY = 3,
        UPSTAR_RES_NOTENOUGH_ITEM = 4,
    }
}
