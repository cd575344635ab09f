using System;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// One title cell of the title screen: the title's name, whether the player owns it (enable;
/// a title not owned is greyed) and whether it is the selected one.
/// </summary>
public class Title : MonoBehaviour
{
    public Cfgtitlesystem title;
    /// <summary>True when the player owns the title.</summary>
    public bool enable;

    public void Setup(Cfgtitlesystem cfg, bool owned)
    {
        title = cfg;
        enable = owned;
        Transform name = transform.Find("Name");
        if (name != null && cfg != null)
        {
            UILabel label = name.GetComponent<UILabel>();
            label.text = cfg.title;
            label.color = owned ? Color.white : Color.gray;
        }
        SetSelected(false);
    }

    /// <summary>Marks this cell when it is the selected one.</summary>
    public void Select(Title selected)
    {
        SetSelected(selected == this);
    }

    private void SetSelected(bool selected)
    {
        Transform mark = transform.Find("Selected");
        if (mark != null)
            mark.gameObject.SetActive(selected);
    }
}
