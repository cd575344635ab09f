using System;
using UnityEngine;
using Common;
using PelnoTra;

/// <summary>
/// The colour of the player's chat text: a button per colour ("Colors/&lt;rrggbb&gt;"); the
/// choice becomes ChatManager.curColor and is kept per role.
/// </summary>
public class ChatColorSelectPanel : UIScene
{
    public const string ResPath = "UI/Panel/ChatColorSelectPanel";

    public static ChatColorSelectPanel Open()
    {
        return SysPanelUtil.Open<ChatColorSelectPanel>(ResPath);
    }

    public static void Close()
    {
        SysPanelUtil.Close<ChatColorSelectPanel>();
    }

    private static void Select(string color)
    {
        ChatManager.Instance.curColor = color;
        PlayerPrefs.SetString(LPersistentData.lpRoleId.ToString(), color);
        Close();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "Bg", Close);
        Transform colors = rootTransform.Find("Colors");
        if (colors == null)
        {
            return;
        }
        for (int i = 0; i < colors.childCount; ++i)
        {
            string color = colors.GetChild(i).name;
            UIEventListener.Get(colors.GetChild(i).gameObject).onClick = delegate { Select(color); };
        }
    }
}
