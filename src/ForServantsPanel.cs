using System;
using UnityEngine;
using Common;
using Daily;

/// <summary>
/// The servant lottery's entry screen: a gold draw and a diamond draw, each opening the draw
/// screen (ForServantRewardPanel). Today's free draws used are daily counters.
/// </summary>
public class ForServantsPanel : UIScene
{
    public static int DailySubType_Lottery_DiamondFreeNumber
    {
        get { return Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailySubType_Lottery_DiamondFreeNumber); }
    }

    public static int DailySubType_Lottery_GoldFreeNumber
    {
        get { return Singleton<DailyManager>.Instance.GetDailyCounter(TDailyCounter.DailySubType_Lottery_GoldFreeNumber); }
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", delegate { UIManager.Instance.CloseScene(this); });
        SysPanelUtil.OnClick(this, "BtnGold", delegate { ForServantRewardPanel.Open(false); });
        SysPanelUtil.OnClick(this, "BtnDiamond", delegate { ForServantRewardPanel.Open(true); });
    }
}
