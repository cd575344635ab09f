namespace UniScene
{
    /// <summary>Kinds of actions an entity's controller executes (0: none yet).</summary>
    public enum ActionCmdId
    {
        UnDefine = 0,
        NoAction,
        Move,
        MoveTo,
        MoveNavTo,
        MoveStop,
        ChangeDirection,
        FaceTo,
        Dash,
        SimpleMove,
    }
}
