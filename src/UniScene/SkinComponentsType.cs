namespace UniScene
{
    /// <summary>
    /// The parts of an entity skin. Parts before LeftFoot stay under the skin root; the others
    /// are attached to a slot (bone) of the mount or body (see EntitySkin.GetSlot).
    /// </summary>
    public enum SkinComponentsType
    {
        Body,
        Mount,
        Face,
        LeftFoot,
        RightFoot,
        Head,
        LeftHand,
        RightHand,
        Wing,
        VFXBody,
        VFXLeftHand,
        VFXRightHand,
        GoddessShape,
        Hit,
        TransferTriggerCarrier,
        VFXPetRebornHit,
        Count,
    }
}
