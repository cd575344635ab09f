/*
 * Fills the ranking page from a list of ranks. It hides the row template, clears the rows under
 * Grid, then adds one copy of the template per entry and sets its rank, name, server and arena
 * value. The Self marker shows only on the local role's row, and the grid is repositioned at the
 * end. A missing Grid or Item leaves the page as it was, and a null list leaves it empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Messages;

/// <summary>The cross-server arena ranking page: a row per ranked player, the player's own row marked.</summary>
public class CurArenaRank : MonoBehaviour
{
    public void ComponentStart(List<CrosArenaBattleHighRank> ranks)
    {
        Transform grid = transform.Find("Grid");
        Transform itemTemplate = transform.Find("Item");
        if (grid == null || itemTemplate == null)
        {
            return;
        }
        itemTemplate.gameObject.SetActive(false);
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        if (ranks == null)
        {
            return;
        }
        ulong self = PelnoTra.LPersistentData.lpRoleId;
        for (int i = 0; i < ranks.Count; ++i)
        {
            CrosArenaBattleHighRank r = ranks[i];
            GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
            go.SetActive(true);
            // The shown rank is the list position plus one, so entry 0 shows "1".
            SetLabel(go.transform, "Rank", (i + 1).ToString());
            SetLabel(go.transform, "Name", r.m_name);
            SetLabel(go.transform, "Server", Database.Cfgserverstrings.ParseNotice(r.m_servername));
            SetLabel(go.transform, "Value", r.m_arenaVal.ToString());
            Transform mine = go.transform.Find("Self");
            if (mine != null) mine.gameObject.SetActive(r.m_roleID == self);
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    /// <summary>
    /// Skips quietly when the row has no child at path or that child has no UILabel.
    /// </summary>
    private static void SetLabel(Transform row, string path, string text)
    {
        Transform labelTrans = row.Find(path);
        UILabel label = labelTrans == null ? null : labelTrans.GetComponent<UILabel>();
        if (label != null) label.text = text;
    }
}
