/*
 * Asks the player to confirm before the game server is asked to delete a role. Open reuses a panel
 * UIManager already has, reactivating it, or opens a new one, then stores the role. Refresh fills
 * in the name and level only after the UI has loaded. OnUIResLoaded wires the buttons and calls
 * Refresh, so a role set before loading is still shown.
 */
using Common;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Asks to confirm deleting a role (its name and level are shown). Confirm sends the delete
/// request to the game server; the role select screen handles the answer.
/// </summary>
public class DeletePlayerPanel : UIScene
{
    public const string ResPath = "UI/Panel/DeletePlayerPanel";

    private UserPlayerData m_player;

    public UserPlayerData player
    {
        get { return m_player; }
    }

    public static DeletePlayerPanel Open(UserPlayerData player)
    {
        DeletePlayerPanel panel = UIManager.Instance.FindUISceneByType<DeletePlayerPanel>(true);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<DeletePlayerPanel>(ResPath, true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel != null)
        {
            panel.m_player = player;
            panel.Refresh();
        }
        return panel;
    }

    public static void Close()
    {
        DeletePlayerPanel panel = UIManager.Instance.FindUISceneByType<DeletePlayerPanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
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
        Refresh();
    }

    private void Refresh()
    {
        // Skipped until loading finishes or while no role is set; OnUIResLoaded makes the call
        // again.
        if (!hasLoaded || m_player == null)
        {
            return;
        }
        UILabel name = GetChildComponent<UILabel>("Anchor/Name");
        if (name != null)
        {
            name.text = m_player.m_name;
        }
        UILabel level = GetChildComponent<UILabel>("Anchor/Level");
        if (level != null)
        {
            level.text = m_player.m_level.ToString();
        }
    }

    private void OnClick_Ok(GameObject go)
    {
        // The request carries only the role id; with no role set nothing is sent.
        if (m_player != null)
        {
            U2GS_RequestDeletePlayer msg = new U2GS_RequestDeletePlayer();
            msg.m_roleID = m_player.m_roleID;
            Networker.Instance.SendMessage(msg);
        }
        // Closes whether or not a request went out, so the panel does not wait for the server's
        // answer.
        Close();
    }
}
