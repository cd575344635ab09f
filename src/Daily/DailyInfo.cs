namespace Daily
{
    /// <summary>
    /// One daily activity as the daily screens show it: which it is (and whether it is PvP), whether the player may take
    /// part (isValid: level reached), whether it runs only at set times (isLimitActivity, a row of
    /// the activity table), and its state: 0 closed, 1 open now.
    /// </summary>
    public class DailyInfo
    {
        public DailyType type;
        public int state;
        public bool isValid;
        public bool isLimitActivity;
        /// <summary>0 for a player-versus-monster activity, 1 for a player-versus-player one.</summary>
        public int btnType;

        public DailyInfo(DailyType type)
        {
            this.type = type;
        }
    }
}
