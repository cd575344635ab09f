using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The hint of a newly opened game function: its name, shown until closed.</summary>
public class HintFunctionPanel : UIScene
{
    public const string ResPath = "UI/Panel/HintFunctionPanel";

    public static HintFunctionPanel Open()
    {
        return SysPanelUtil.Open<HintFunctionPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<HintFunctionPanel>();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
