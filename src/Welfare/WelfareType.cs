/*
 * Numbers the welfare screen's pages, with each member one above the previous.
 */
namespace Welfare
{
    /// <summary>
    /// A welfare screen page (WelfareInfo.type).
    /// </summary>
    public enum WelfareType
    {
        /// <summary>
        /// An unset WelfareType field or default(WelfareType) holds Undefine, value 0.
        /// </summary>
        Undefine = 0,
        MoneyTree,
        GloryPraise,
        MonthCard,
        ResUpdate,
        OnlineReward,
        RechargeDay,
        SevenDay,
        LeavedExp,
        GoddessRefindRes,
        OperatorActivity,
        EveryDay,
        MobileBind,
        FoodsGet,
        FriedsLottery,
        GrowGift,
        VIPCard,
        SevendayTarget,
        /// <summary>
        /// Counting from MoneyTree at 1, LevelReward is 18; inserting a member earlier shifts the
        /// number of every member after it.
        /// </summary>
        LevelReward,
    }
}
