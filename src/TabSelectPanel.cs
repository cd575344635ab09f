/*
 * Builds the tag picker from the Cfgidentity_tag table by cloning one hidden template per tag into
 * the grid. Each clone toggles its tag id in m_selected, and no more than MaxSelect ids can be
 * chosen. OK hands a copy of the chosen ids to FriendsManager.AddTab and leaves the screen open,
 * or closes it when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The ID card tag picker (UI/Panel/Friends/TabSelectPanel): every tag (Cfgidentity_tag) as a
/// toggle; confirming adds the chosen tags to the card (FriendsManager.AddTab). The card closes
/// the picker when the server answers.
/// </summary>
public class TabSelectPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Friends/TabSelectPanel";
    /// <summary>Most tags picked at once.</summary>
    public const int MaxSelect = 5;

    private readonly List<byte> m_selected = new List<byte>();

    public static TabSelectPanel Open()
    {
        // An open picker is returned as it is, so its current choices are kept.
        TabSelectPanel panel = UIManager.Instance.FindUISceneByType<TabSelectPanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<TabSelectPanel>(ViewPath, true, false);
    }

    public static void Close()
    {
        TabSelectPanel panel = UIManager.Instance.FindUISceneByType<TabSelectPanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => Close();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnOk").gameObject).onClick = OnClickOk;
        Transform grid = rootTransform.Find("Anchor/Grid");
        GameObject template = rootTransform.Find("Anchor/Tag").gameObject;
        // The template is hidden so that only the clones show in the grid.
        template.SetActive(false);
        Cfgidentity_tag[] tags = Cfgidentity_tag.GetAll();
        for (int i = 0; tags != null && i < tags.Length; i++)
        {
            if (tags[i] == null)
                continue;
            // The tag id is cast to a byte, the type that m_selected and AddTab carry.
            byte id = (byte)tags[i].id;
            GameObject item = NGUITools.AddChild(grid.gameObject, template);
            item.SetActive(true);
            item.name = id.ToString();
            item.transform.Find("value").GetComponent<UILabel>().text = "" + tags[i].tag;
            GameObject mark = item.transform.Find("Selected").gameObject;
            mark.SetActive(false);
            // id and mark are declared inside the loop, so each click handler works on its own
            // tag.
            UIEventListener.Get(item).onClick = go =>
            {
                // Remove returns true when the tag was already chosen, which unpicks it; once five
                // tags are chosen, a click on a new tag does nothing.
                if (m_selected.Remove(id))
                    mark.SetActive(false);
                else if (m_selected.Count < MaxSelect)
                {
                    m_selected.Add(id);
                    mark.SetActive(true);
                }
            };
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null)
            uiGrid.Reposition();
    }

    private void OnClickOk(GameObject go)
    {
        // With no tags chosen, OK just closes the picker and sends no request.
        if (m_selected.Count == 0)
        {
            Close();
            return;
        }
        // A copy of the list is sent, so later toggles do not change what was handed to AddTab.
        Singleton<FriendsManager>.Instance.AddTab(new List<byte>(m_selected));
    }
}
