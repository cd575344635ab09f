/// <summary>
/// What the selected target is: a player career (the value is the career id; SoulReaper is career 4, Mechanic 5, the advanced careers follow their base career by tens), or a pet, NPC, monster, boss or interactive object.
/// </summary>
public enum TargetDefine
{
    Undefine = 0,
    Warrior = 1,
    Magician = 2,
    Bravo = 3,
    SoulReaper = 4,
    Mechanic = 5,
    Guardian = 11,
    Fighter,
    Footman,
    Swordsmen,
    Mercenary,
    GodSworn = 21,
    Wizard,
    Priest,
    Warlock,
    Monk,
    Traveler = 31,
    Rogue,
    Archer,
    Thief,
    Scout,
    Pet = 100,
    Npc,
    Monster,
    Boss,
    Atcion,
}
