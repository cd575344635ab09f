using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using PelnoTra;

/// <summary>
/// The VIP screen (UI/Panel/Vip/VipPanel): the player's VIP level and the recharge needed for
/// the next one; its recharge button opens the recharge screen.
/// </summary>
public class VipPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Vip/VipPanel";

    public static VipPanel Open()
    {
        VipPanel panel = UIManager.Instance.FindUISceneByType<VipPanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<VipPanel>(ViewPath, true, false);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnRecharge").gameObject).onClick = go =>
        {
            CloseSelf();
            RechargePanel.Open(TRechargeType.cash);
        };
        int vip = LPersistentData.props == null ? 0 : LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Vip);
        rootTransform.Find("Anchor/Level").GetComponent<UILabel>().text = "VIP" + vip;
    }
}
