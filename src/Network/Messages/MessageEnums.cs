namespace Network.Messages
{
    /// <summary>
    /// Result codes the server puts in its acknowledgements.
    /// </summary>
    public enum SERVER_ACK_CODE
    {
    }

    /// <summary>
    /// Kinds of the per-day counters of GS2U_SendPlayerDailyCountList (m_dailyType).
    /// </summary>
    public enum PlayerDailyCountType : uint
    {
        PlayerDailyCountType_LoopTask = 1,
    }
}
