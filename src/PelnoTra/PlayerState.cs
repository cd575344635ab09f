namespace PelnoTra
{
    /// <summary>
    /// Parallel (pfsm) player state ids: the avatar (transformed) state is the server's
    /// metamorphosis status; Cast (casting, cannot move) and Fix (rooted while transforming)
    /// are client states numbered from 200, clear of the server status ids.
    /// </summary>
    public static class PlayerState
    {
        public const uint StateOfAvata = Cmd.TStatus.TSTATUS_ROLE_JOINMETAMORPHOSIS;
        public const uint Cast = 200;
        public const uint Fix = 201;
    }
}
