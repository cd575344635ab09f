/*
 * Builds a popup list from ChatManager's history, one row per stored message; a clicked row passes
 * that message's nodes to OnClickHistory and then closes the panel. Open, SetPanel and
 * OnUIResLoaded each rebuild the rows, so the list appears whether the callback is set before or
 * after the view loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The player's last chat messages (ChatManager.historyList): a row per message; clicking one
/// hands it back to the chat screen to send again.
/// </summary>
public class HistoryPanel : UIScene
{
    public const string ResPath = "UI/Panel/HistoryPanel";

    public Action<List<ChatNode>> OnClickHistory;

    public static HistoryPanel Open()
    {
        HistoryPanel panel = SysPanelUtil.Open<HistoryPanel>(ResPath);
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<HistoryPanel>();
    }

    /// <summary>The callback a picked message goes to, and the button the list opens beside.</summary>
    public void SetPanel(Action<List<ChatNode>> onClick, GameObject anchor)
    {
        OnClickHistory = onClick;
        if (anchor != null && rootTransform != null)
        {
            rootTransform.position = anchor.transform.position;
        }
        Fill();
    }

    private void Fill()
    {
        // Before the view has loaded rootTransform is null, so Fill does nothing and OnUIResLoaded
        // fills later.
        Transform grid = rootTransform == null ? null : rootTransform.Find("Grid");
        Transform tmp = rootTransform == null ? null : rootTransform.Find("Item");
        if (grid == null || tmp == null)
        {
            return;
        }
        // The row template sits outside Grid and stays hidden; only its copies in Grid are shown.
        tmp.gameObject.SetActive(false);
        // Old rows go first so repeated fills don't pile up duplicates.
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        List<List<ChatNode>> history = ChatManager.Instance.historyList;
        if (history == null)
        {
            return;
        }
        foreach (List<ChatNode> msg in history)
        {
            // A fresh local per pass gives each click handler its own message, whatever the scope
            // of the foreach variable.
            List<ChatNode> m = msg;
            GameObject go = NGUITools.AddChild(grid.gameObject, tmp.gameObject);
            go.SetActive(true);
            UILabel label = go.transform.Find("Label") == null ? null : go.transform.Find("Label").GetComponent<UILabel>();
            if (label != null)
            {
                string text = string.Empty;
                // A row shows its nodes' display texts joined in order: nodes reading "hi " and
                // "all" show "hi all".
                foreach (ChatNode node in m) text += node.GetDisplayText();
                label.text = text;
            }
            UIEventListener.Get(go).onClick = delegate
            {
                if (OnClickHistory != null) OnClickHistory(m);
                // The callback runs before Close, while the panel is still open.
                Close();
            };
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    protected override void OnUIResLoaded()
    {
        // Clicking the background closes the list without calling OnClickHistory.
        SysPanelUtil.OnClick(this, "Bg", Close);
        Fill();
    }
}
