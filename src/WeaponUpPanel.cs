using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The level-up page of a god weapon (UI/Panel/WeaponUpPanel): the selected weapon's name and
/// level and its experience still needed. WeaponImprovePanel passes the selected weapon with
/// Update whenever it changes; an open page redraws at once.
/// </summary>
public class WeaponUpPanel : UIScene
{
    public const string ViewPath = "UI/Panel/WeaponUpPanel";

    private static WeaponImproveManager.WeaponInfo s_info;
    private static Cfgshenqi s_cfg;

    /// <summary>The weapon shown (the one selected in the god weapon screen).</summary>
    public static WeaponImproveManager.WeaponInfo CurrentWeapon { get { return s_info; } }

    public static void Update(WeaponImproveManager.WeaponInfo info, Cfgshenqi cfg)
    {
        s_info = info;
        s_cfg = cfg;
        WeaponUpPanel panel = UIManager.Instance.FindUISceneByType<WeaponUpPanel>(false);
        if (panel != null)
            panel.Show();
    }

    public static WeaponUpPanel Open()
    {
        WeaponUpPanel panel = UIManager.Instance.FindUISceneByType<WeaponUpPanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<WeaponUpPanel>(ViewPath, true, false);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        Show();
    }

    private void Show()
    {
        if (s_cfg == null || s_info == null)
            return;
        rootTransform.Find("Anchor/Name").GetComponent<UILabel>().text = s_cfg.name;
        rootTransform.Find("Anchor/Level").GetComponent<UILabel>().text = "LV." + s_info.weaponLv;
        rootTransform.Find("Anchor/ExpLeft").GetComponent<UILabel>().text = s_info.expLeft.ToString();
    }
}
