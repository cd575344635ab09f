/*
 * Opens and closes a life-skill spirit screen that holds no data of its own. Its close button is
 * wired once the view loads and calls the static Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>How long the life-skill spirit lasts and how it comes back.</summary>
public class LifeSkillSpiritTimePanel : UIScene
{
    public const string ResPath = "UI/Panel/LifeSkillSpiritTimePanel";

    public static LifeSkillSpiritTimePanel Open()
    {
        return SysPanelUtil.Open<LifeSkillSpiritTimePanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<LifeSkillSpiritTimePanel>();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
