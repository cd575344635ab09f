/*
 * Opens and closes the friends' homes screen through SysPanelUtil by its resource path, and wires
 * the close button once the view's resources have loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The list of friends whose homes can be visited.</summary>
public class HomeFriendsPanel : UIScene
{
    public const string ResPath = "UI/Panel/HomeFriendsPanel";

    public static HomeFriendsPanel Open()
    {
        return SysPanelUtil.Open<HomeFriendsPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<HomeFriendsPanel>();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
