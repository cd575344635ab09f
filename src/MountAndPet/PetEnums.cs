/// <summary>
/// A pet's attack stance; the value is also the child index of the stance buttons under RolePetHead's "List".
/// </summary>
public enum PetState
{
    Active = 0,
    Passive,
    Follow,
    NONE,
    PetAttackMonster,
}

/// <summary>
/// Whom a pet talent property applies to (CfgtalentProp Target); All takes every target.
/// </summary>
public enum TTalentTarget
{
    All = 0,
    Player,
    Pet,
}
