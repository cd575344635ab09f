using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Which chat channels the chat screen shows: one toggle per channel, kept in ChatManager's
/// settings.
/// </summary>
public class ChatSettingPanel : UIScene
{
    public const string ResPath = "UI/Panel/ChatSettingPanel";

    public static ChatSettingPanel Open()
    {
        return SysPanelUtil.Open<ChatSettingPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<ChatSettingPanel>();
    }

    public static bool IsOpen()
    {
        return SysPanelUtil.Find<ChatSettingPanel>() != null;
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
    }
}
