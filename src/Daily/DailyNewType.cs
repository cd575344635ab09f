namespace Daily
{
    /// <summary>Tabs of the daily screen (NewDailyPanel.Open's openIndex).</summary>
    public static class DailyNewType
    {
        public const int Daily = 0;
        public const int Limit = 1;
        public const int Active = 2;
        /// <summary>The month card's rewards are on the activity (liveness) tab.</summary>
        public const int MonthCard = Active;
    }
}
