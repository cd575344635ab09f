using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using Network;
using Network.Messages;

/// <summary>
/// The one-touch wing rise confirmation (UI/Panel/Wing/WingOneTouch): it shows the feather item
/// used and how many the player has; confirming raises the wing as far as the items go
/// (U2GS_WingRiseOneTouch; GS2U_WingRise answers).
/// </summary>
public class WingOneTouch : UIScene
{
    public const string ViewPath = "UI/Panel/Wing/WingOneTouch";

    private static int s_itemID;

    public static WingOneTouch Open(int itemID)
    {
        s_itemID = itemID;
        WingOneTouch panel = UIManager.Instance.FindUISceneByType<WingOneTouch>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<WingOneTouch>(ViewPath, true, true);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Cfgitem cfg = Cfgitem.Get(s_itemID);
        rootTransform.Find("Anchor/ItemName").GetComponent<UILabel>().text = cfg == null ? string.Empty : cfg.name;
        UIEventListener.Get(rootTransform.Find("Anchor/BtnCancel").gameObject).onClick = go => CloseSelf();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnOk").gameObject).onClick = go =>
        {
            Networker.Instance.SendMessage(new U2GS_WingRiseOneTouch());
            CloseSelf();
        };
    }
}
