namespace UICommon
{
    /// <summary>
    /// Actions offered by the buttons of a bag, storage or tips slot.
    /// </summary>
    public enum UIButtonType
    {
        None = 0,
        Use = 1,
        Dress = 2,
        Discharge = 3,
        Strengthen = 4,
        Compose = 5,
        PetCompose = 6,
        Recover = 7,
        Remove = 8,
        MoveIn = 9,
        MoveOut = 10,
        TakeBack = 11,
        Lock = 12,
    }
}
