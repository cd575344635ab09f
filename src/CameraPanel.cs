using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The photo screen shown while riding a facility or dancing, and from the monster
/// handbook: a button takes the shot (the monsters in view go into the handbook), another closes.</summary>
public class CameraPanel : UIScene
{
    public const string ResPath = "UI/Panel/CameraPanel";

    public static CameraPanel Open()
    {
        return SysPanelUtil.Open<CameraPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<CameraPanel>();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        SysPanelUtil.OnClick(this, "BtnShot", MonsterHandbook.Model.MonsterHandbookMgr.GetInterface().Photograph);
    }
}
