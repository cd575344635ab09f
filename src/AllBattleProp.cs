/// <summary>
/// The battle properties of a character, as the property table (CfgbattlePropInfo.propertyId)
/// and the server's property lists number them. The primary properties come first, then the
/// final ones worked out from them, then the career energies and the elemental damage.
/// </summary>
public enum AllBattleProp
{
    UNDEFINE = 0,
    PriProp_HP = 1,
    PriProp_PhysicalAttack = 2,
    PriProp_MagicAttack = 3,
    PriProp_PhysicalDefence = 4,
    PriProp_MagicDefence = 5,
    PriProp_HitLevel = 6,
    PriProp_CriticalLevel = 7,
    PriProp_HPRecover = 8,
    PriProp_MoveSpeed = 9,
    PriProp_RunSpeed = 10,
    FinalProp_HitMin = 11,
    FinalProp_HitMax = 12,
    FinalProp_HPRecover = 13,
    Hppersec = 14,
    Attackspeed = 15,
    EnergySave = 16,
    Mana = 17,
    Maxmagicpower = 18,
    Maxragepower = 19,
    Maxholypower = 20,
    Maxshadowpower = 21,
    MaxMechanicPower = 22,
    Holydamage = 23,
    Shadowdamage = 24,
    Elementdamage = 25,
    Count = 26,
}
