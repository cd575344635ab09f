/*
 * Names the server's per-day counters by number; a member without an explicit number takes the
 * previous member's number plus one, so member order sets those values.
 */
namespace Daily
{
    /// <summary>
    /// A daily counter the server keeps for the role (DailyManager.GetDailyCounter): entries, purchases and claims counted per day.
    /// </summary>
    public enum TDailyCounter
    {
        /// <summary>
        /// Takes 0, as the first member with no number.
        /// </summary>
        DailyType_EveryDay_Get_CollectWordsAward,
        EnterCopyMap_Vip = 107,
        /// <summary>
        /// Unnumbered members count on from 107, so this is 108 and PetTerritoryRobCount is 121.
        /// </summary>
        ExpmapEffectTime,
        DailyType_Date_PoolParty,
        DailyType_Date_PushBox,
        DailyType_EveryDay_Get_PowerNoon,
        DailyType_EveryDay_Get_PowerNight,
        PushFriendCount,
        Friend_Action_Point_Gain,
        DailyType_HomeSleep_AllTime,
        DailyType_Home_PutPetFarmingTime,
        DailyType_Homefarming_addTime,
        DailyType_SpiritValue,
        ResourceExchange,
        EnterCopyMapGroup,
        PetTerritoryRobCount,
        /// <summary>
        /// Numbering restarts at 1 here, so LoopTaskNum is 2 and the gold lottery counter is 8;
        /// inserting a member above any unnumbered one shifts its value and every later one.
        /// </summary>
        DailySuperGiftAwardCount = 1,
        LoopTaskNum,
        TSD_EXPslot,
        LuckyDrawItemNum,
        DailyType_WildBossEveryDayMust,
        DailyType_WildBossEveryDay,
        DailySubType_Lottery_DiamondFreeNumber,
        DailySubType_Lottery_GoldFreeNumber,
    }
}
