/*
 * Opens and closes the bike race sign-up screen by its resource path through SysPanelUtil.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The bike race sign-up screen opened from its NPC.</summary>
public class BikeRaceEnterPanel : UIScene
{
    public const string ResPath = "UI/Panel/BikeRaceEnterPanel";

    public static BikeRaceEnterPanel Open()
    {
        return SysPanelUtil.Open<BikeRaceEnterPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<BikeRaceEnterPanel>();
    }

    protected override void OnUIResLoaded()
    {
        // Once the view has loaded, its BtnClose child closes the screen through the static Close.
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
