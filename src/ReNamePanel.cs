using Common;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Renames a role on the role select screen: the name typed is checked as the create screen checks
/// it (CreatePlayerPanel.CheckPlayerName: length, letters and digits only, no word of
/// offstringingame, each refused with its own tip) and sent to the game server; input is blocked
/// until the server answers (the role select screen handles the answer and lifts the block).
/// </summary>
public class ReNamePanel : UIScene
{
    public const string ResPath = "UI/Panel/ReNamePanel";

    private ulong m_roleID;
    private UIInput m_input;

    public ulong roleID
    {
        get { return m_roleID; }
    }

    public static ReNamePanel Open(ulong roleID)
    {
        ReNamePanel panel = UIManager.Instance.FindUISceneByType<ReNamePanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ReNamePanel>(ResPath, true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel != null)
        {
            panel.m_roleID = roleID;
        }
        return panel;
    }

    public static void Close()
    {
        ReNamePanel panel = UIManager.Instance.FindUISceneByType<ReNamePanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        m_input = GetChildComponent<UIInput>("Anchor/Input");
        Transform ok = rootTransform.Find("Anchor/BtnOk");
        if (ok != null)
        {
            UIEventListener.Get(ok.gameObject).onClick = OnClick_Ok;
        }
        Transform cancel = rootTransform.Find("Anchor/BtnCancel");
        if (cancel != null)
        {
            UIEventListener.Get(cancel.gameObject).onClick = delegate (GameObject go) { Close(); };
        }
    }

    private void OnClick_Ok(GameObject go)
    {
        string name;
        if (!CreatePlayerPanel.CheckPlayerName(m_input != null ? m_input.value : string.Empty, out name))
        {
            return;
        }
        U2GS_ChangeName msg = new U2GS_ChangeName();
        msg.m_roleID = m_roleID;
        msg.m_name = name;
        Networker.Instance.SendMessage(msg);
        PanelTool.Mask_Panel(20f, true);
        Close();
    }
}
