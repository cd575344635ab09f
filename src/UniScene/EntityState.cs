namespace UniScene
{
    /// <summary>
    /// The states of an entity's state machine (EntityFSM). Idle is the first state (_Begin).
    /// Some ids also name parallel states (pfsm): Riding, Cast, Attack, Skill. Invalid is the
    /// machine's own id and never a state.
    /// </summary>
    public enum EntityState
    {
        _Begin = 0,
        Idle = _Begin,
        Move,
        MoveStop,
        SimpleMove,
        Dash,
        Jump,
        FlyTo,
        /// <summary>A portal's flight is the FlyTo state.</summary>
        Transfer = FlyTo,
        Prepare = FlyTo + 2,
        UseSkill,
        Spell,
        DirectSkill,
        ComboCheck,
        Attack,
        Skill,
        Cast,
        BeAttacked,
        SimpleBeAttacked,
        Stagger,
        Trap,
        OutControl,
        Death,
        Dead,
        SimpleDead,
        Rest,
        Sit,
        Dance,
        AnimPlay,
        Interact,
        UseItem,
        UseableObj,
        UseFurniture,
        UseLifeSkill,
        LifeSkill,
        DigTreasure,
        MountAsPassenger,
        Riding,
        TransBuff,
        Undefined,
        Invalid = 0xFFFF,
    }
}
