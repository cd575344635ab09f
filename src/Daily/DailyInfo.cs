namespace Daily
{
    /// <summary>
    /// One daily activity as the daily screens show it: which it is, whether the player may take
    /// part (isValid: level reached), whether it runs only at set times (isLimitActivity, a row of
    /// the activity table), and its state: 0 closed, 1 open now.
    /// </summary>
    public class DailyInfo
    {
        public DailyType type;
        public int state;
        public bool isValid;
        public bool isLimitActivity;

        public DailyInfo(DailyType type)
        {
            this.type = type;
        }
    }
}
