/*
 * Shows the pending team invitations held by NewTeamManager and sends the player's answers. Open
 * reuses a panel that is already open and only reloads its rows. UpdateInvite builds the rows
 * after OnUIResLoaded has found the grid and the template. Answer and AnswerAll send the reply,
 * remove the answered entries from the manager's list and rebuild, so the rows, the empty note and
 * the main screen's bubble follow that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The team invitations screen (UI/Panel/Team/NewTeamInvitationPanel): one row per pending
/// invitation (NewTeamManager.invites, newest first) with accept and refuse buttons, which
/// answer the inviter and drop the row. The list is reloaded when a new invitation arrives, and
/// the main screen's invitation bubble then shows the count left.
/// </summary>
public class NewTeamInvitationPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Team/NewTeamInvitationPanel";

    private Transform m_grid;
    private GameObject m_template;

    public static NewTeamInvitationPanel Open()
    {
        NewTeamInvitationPanel panel = UIManager.Instance.FindUISceneByType<NewTeamInvitationPanel>(false);
        if (panel != null)
        {
            panel.UpdateInvite();
            return panel;
        }
        // If no panel is open, one is opened, and its rows are built once its resources load, in
        // OnUIResLoaded.
        return UIManager.Instance.OpenScene<NewTeamInvitationPanel>(ViewPath, true, false);
    }

    public static void Close()
    {
        NewTeamInvitationPanel panel = UIManager.Instance.FindUISceneByType<NewTeamInvitationPanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnRefuseAll").gameObject).onClick = go => AnswerAll(0);
        m_grid = rootTransform.Find("Anchor/Grid");
        m_template = rootTransform.Find("Anchor/Item").gameObject;
        m_template.SetActive(false);
        UpdateInvite();
    }

    /// <summary>Reloads the invitation rows.</summary>
    public void UpdateInvite()
    {
        // Before the resources load there is no grid yet; OnUIResLoaded calls this method again
        // once the grid is found.
        if (m_grid == null)
            return;
        for (int i = m_grid.childCount - 1; i >= 0; i--)
        {
            GameObject old = m_grid.GetChild(i).gameObject;
            // Destroy only takes effect at the end of the frame, so the row is detached first to
            // keep Reposition below from laying it out.
            old.transform.parent = null;
            Destroy(old);
        }
        NewTeamManager mgr = Singleton<NewTeamManager>.Instance;
        for (int i = 0; i < mgr.invites.Count; i++)
        {
            // This is a fresh local on each pass, so each row's buttons answer their own inviter.
            ulong inviter = mgr.invites[i].info.m_inviterPlayerID;
            GameObject row = NGUITools.AddChild(m_grid.gameObject, m_template);
            row.SetActive(true);
            row.name = inviter.ToString();
            row.transform.Find("Name").GetComponent<UILabel>().text = mgr.invites[i].info.m_inviterName;
            UIEventListener.Get(row.transform.Find("BtnAccept").gameObject).onClick = go => Answer(inviter, 1);
            UIEventListener.Get(row.transform.Find("BtnRefuse").gameObject).onClick = go => Answer(inviter, 0);
        }
        UIGrid grid = m_grid.GetComponent<UIGrid>();
        if (grid != null)
            grid.Reposition();
        rootTransform.Find("Anchor/Empty").gameObject.SetActive(mgr.invites.Count == 0);
        // The main screen's invitation bubble counts the invitations still unanswered.
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (mainPanel)
            mainPanel.ShowTeamInvite(mgr.invites.Count > 0, mgr.invites.Count);
    }

    private void Answer(ulong inviter, byte agree)
    {
        NewTeamManager mgr = Singleton<NewTeamManager>.Instance;
        // agree is 1 to accept and 0 to refuse; every invitation from that inviter is removed,
        // duplicates included.
        mgr.ReqeustAccetpInvite(agree, inviter);
        mgr.invites.RemoveAll(invite => invite.info.m_inviterPlayerID == inviter);
        if (agree == 1)
        {
            // Joining a team answers the others with a refusal.
            AnswerAll(0);
            Close();
            return;
        }
        // After a refusal the panel stays open with the remaining rows.
        UpdateInvite();
    }

    private void AnswerAll(byte agree)
    {
        NewTeamManager mgr = Singleton<NewTeamManager>.Instance;
        for (int i = 0; i < mgr.invites.Count; i++)
        {
            mgr.ReqeustAccetpInvite(agree, mgr.invites[i].info.m_inviterPlayerID);
        }
        // The list is cleared only after every reply is sent; UpdateInvite then shows the empty
        // note and passes a count of 0 to the main screen's bubble.
        mgr.invites.Clear();
        UpdateInvite();
    }
}
