/// <summary>
/// The battle properties of a character, as the property table (CfgbattlePropInfo.propertyId)
/// and the server's property lists number them, from 135. The primary properties come first, then
/// the final ones worked out from them, then the career energies and the elemental damage.
/// </summary>
public enum AllBattleProp
{
    UNDEFINE = 0,
    PriProp_HP = 135,
    PriProp_PhysicalAttack = 136,
    PriProp_MagicAttack = 137,
    PriProp_PhysicalDefence = 138,
    PriProp_MagicDefence = 139,
    PriProp_HitLevel = 140,
    PriProp_CriticalLevel = 141,
    PriProp_HPRecover = 142,
    PriProp_MoveSpeed = 143,
    PriProp_RunSpeed = 144,
    FinalProp_HitMin = 145,
    FinalProp_HitMax = 146,
    FinalProp_HPRecover = 147,
    Hppersec = 148,
    Attackspeed = 149,
    EnergySave = 150,
    Mana = 151,
    Maxmagicpower = 152,
    Maxragepower = 153,
    Maxholypower = 154,
    Maxshadowpower = 155,
    MaxMechanicPower = 156,
    Holydamage = 157,
    Shadowdamage = 158,
    Elementdamage = 159,
    Count = 160,
}
