namespace PelnoTra
{
    /// <summary>
    /// Kinds of pets: the system pet follows the player and can be ridden (also called System,
    /// OwnerPet); skill pets are summoned by skills; atomic pets are the mount forms.
    /// </summary>
    public enum PetType
    {
        SystemPet = 0,
        System = SystemPet,
        OwnerPet = SystemPet,
        SkillPet = 1,
        PetType_Atomic = 2,
    }
}
