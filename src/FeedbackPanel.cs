using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>The feedback screen of the notice board: a text to send, closed by its button.</summary>
public class FeedbackPanel : UIScene
{
    public const string ResPath = "UI/Panel/FeedbackPanel";

    public static FeedbackPanel Open()
    {
        return SysPanelUtil.Open<FeedbackPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<FeedbackPanel>();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
