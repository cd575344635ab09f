namespace MonsterHandbook.UI
{
    /// <summary>
    /// The areas of the monster handbook screen. Each area registers itself under its type in
    /// MHBUIBase's table; None leaves an area unregistered.
    /// </summary>
    public enum eMHBUIType
    {
        None = 0,
        LeftUpward,
        LeftBotton,
        Right,
        Att,
        Process,
        RewardProcess,
        UnlockTips,
    }
}
