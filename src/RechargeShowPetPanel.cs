using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// Shows the pet a pet item gives (UI/Panel/Recharge/RechargeShowPetPanel): items of use type
/// 14 open it instead of a tip; the pet is the item's useParam1.
/// </summary>
public class RechargeShowPetPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Recharge/RechargeShowPetPanel";

    private static Cfgitem s_item;

    public static RechargeShowPetPanel Open(Cfgitem item)
    {
        s_item = item;
        RechargeShowPetPanel panel = UIManager.Instance.FindUISceneByType<RechargeShowPetPanel>(false);
        if (panel != null)
        {
            panel.Show();
            return panel;
        }
        return UIManager.Instance.OpenScene<RechargeShowPetPanel>(ViewPath, true, true);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        Show();
    }

    private void Show()
    {
        Cfgpet pet = s_item == null ? null : Cfgpet.Get(s_item.useParam1);
        rootTransform.Find("Anchor/PetName").GetComponent<UILabel>().text = pet == null ? string.Empty : pet.PetName;
        MountAndPet.MAndPInfoPanel.SetStartUpInfo(0, rootTransform.Find("Anchor/Star"));
    }
}
