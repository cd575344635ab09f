namespace Cmd
{
    /// <summary>Player state ids (as PFSM numbers them) that other systems test.</summary>
    public static class TStatus
    {
        /// <summary>The player is transformed (the goddess form).</summary>
        public const uint TSTATUS_ROLE_JOINMETAMORPHOSIS = 9u;
    }
}
