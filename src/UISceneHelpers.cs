using System;
using UnityEngine;

/// <summary>
/// Helpers the screens share for textures they load at run time and for lists they fill from
/// data.
/// </summary>
public partial class UIScene
{
    /// <summary>
    /// Lays out a list again after its items changed: repositions its UIGrid and puts its
    /// UIScrollView back at the start, whichever of the two the list has.
    /// </summary>
    protected void ResetGridOrScrollView(Transform list)
    {
        if (list == null)
        {
            return;
        }
        UIGrid grid = list.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }
        UIScrollView scrollView = list.GetComponent<UIScrollView>();
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Records a texture the screen loaded for itself, so closing the screen unloads it (see
    /// m_dynaUsedTextures). A texture already recorded, or null, is not added again.
    /// </summary>
    public void AddDynaUsedTextures(Texture texture)
    {
        Texture2D texture2D = texture as Texture2D;
        if (texture2D != null)
        {
            if (!m_dynaUsedTextures.Contains(texture2D))
            {
                m_dynaUsedTextures.Add(texture2D);
            }
        }
        else if (texture != null && !m_otherDynaUsedTextures.Contains(texture))
        {
            m_otherDynaUsedTextures.Add(texture);
        }
    }

    /// <summary>
    /// Makes the first <paramref name="count"/> children of <paramref name="parent"/> the rows of a
    /// list: rows already there are reused, missing ones are cloned from the first child (the
    /// template), and each row is shown and handed to <paramref name="onItem"/> with its index;
    /// children past count are hidden. The parent's UIGrid is repositioned on its next
    /// update, or at once when <paramref name="repositionNow"/> is set (nested lists, whose size
    /// the outer list needs right away).
    /// </summary>
    public static void CloneItemsForList(Transform parent, int count, Action<Transform, int> onItem, bool repositionNow = false)
    {
        if (parent == null || parent.childCount == 0)
        {
            return;
        }
        GameObject template = parent.GetChild(0).gameObject;
        while (parent.childCount < count)
        {
            GameObject row = NGUITools.AddChild(parent.gameObject, template);
            row.name = template.name + parent.childCount;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            bool used = i < count;
            child.gameObject.SetActive(used);
            if (used && onItem != null)
            {
                onItem(child, i);
            }
        }
        UIGrid grid = parent.GetComponent<UIGrid>();
        if (grid != null)
        {
            if (repositionNow) grid.Reposition(); else grid.repositionNow = true;
        }
    }
}
