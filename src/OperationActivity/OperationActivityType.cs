namespace OperationActivity
{
    /// <summary>
    /// An operation (business) activity kind: GS2U_BusinessPlayerInfo.m_activityType and the business data lists are keyed by it.
    /// </summary>
    public enum OperationActivityType
    {
        Undefine = 0,
        FirstRecharge,
        GrowthFundActive,
        GrowthFundGet,
        CumulativeRecharge,
        RechargeRebate,
        DialDiamond,
        DialBindDiamond,
        DailyGift,
        GloryPraise,
        CashGiftBag,
        GroupBuy,
        OnlinePromotion,
        RechargeMoney,
        VipCard,
    }
}
