using System;
using UnityEngine;
using Network.Messages;

/// <summary>The ladder arena's battle record page: a line per recorded battle, newest first.</summary>
public class ArenaBattleRecordSubPanel : MonoBehaviour
{
    public void SetBattleNotes(GS2U_BattleNotes info)
    {
        Transform grid = transform.Find("Grid");
        Transform itemTemplate = transform.Find("Item");
        if (grid == null || itemTemplate == null || info == null || info.m_notes == null)
        {
            return;
        }
        itemTemplate.gameObject.SetActive(false);
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            Destroy(grid.GetChild(i).gameObject);
        }
        for (int i = info.m_notes.Count - 1; i >= 0; --i)
        {
            GameObject go = NGUITools.AddChild(grid.gameObject, itemTemplate.gameObject);
            go.SetActive(true);
            UILabel label = go.GetComponent<UILabel>();
            if (label != null) label.text = Database.Cfgserverstrings.ParseNotice(info.m_notes[i]);
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
        UIButton close = transform.Find("BtnClose") == null ? null : transform.Find("BtnClose").GetComponent<UIButton>();
        if (close != null) UIEventListener.Get(close.gameObject).onClick = delegate { gameObject.SetActive(false); };
    }
}
