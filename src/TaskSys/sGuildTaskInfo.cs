namespace TaskSys
{
    /// <summary>
    /// Guild loop-task counters the task manager keeps for the task panel: loop progress, the
    /// daily loop/refresh/star counters (from GS2U_SendPlayerDailyCountList) and the one-key
    /// five-star flag (from GS2U_SyncStateLoopTask).
    /// </summary>
    public class sGuildTaskInfo
    {
        /// <summary>Tasks done in the current loop of 10.</summary>
        public int mSingleLoopProcessCount;
        /// <summary>Loops done today (daily counter 0).</summary>
        public uint mLoopCount;
        /// <summary>Free refreshes used today (daily counter 2).</summary>
        public uint mFreeRefrashCount;
        /// <summary>Paid refreshes used today (daily counter 3).</summary>
        public uint mPayRefrashCount;
        /// <summary>Star upgrades used today (daily counter 4).</summary>
        public uint mStartCount;
        /// <summary>1 when the one-key five-star upgrade was already used.</summary>
        public int mOneKeyFiveStartCount;
    }
}
