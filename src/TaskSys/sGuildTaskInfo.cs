namespace TaskSys
{
    /// <summary>
    /// Guild loop-task counters the task manager keeps for the task panel: loop progress, the
    /// daily loop/refresh/star counters (from GS2U_SendPlayerDailyCountList) and the one-key
    /// five-star flag (from GS2U_SyncStateLoopTask). A struct (the s of its name): all zero until
    /// the server counts.
    /// </summary>
    public struct sGuildTaskInfo
    {
        // The daily counters are long: they take the server's uint counters and mix with int
        // config values in the task panel's index arithmetic.
        /// <summary>Tasks done in the current loop of 10.</summary>
        public int mSingleLoopProcessCount;
        /// <summary>Loops done today (daily counter 0).</summary>
        public long mLoopCount;
        /// <summary>Free refreshes used today (daily counter 2).</summary>
        public long mFreeRefrashCount;
        /// <summary>Paid refreshes used today (daily counter 3).</summary>
        public long mPayRefrashCount;
        /// <summary>Star upgrades used today (daily counter 4).</summary>
        public long mStartCount;
        /// <summary>1 when the one-key five-star upgrade was already used.</summary>
        public int mOneKeyFiveStartCount;
    }
}
