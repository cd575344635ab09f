using System;
using UnityEngine;

/// <summary>
/// Helpers the screens share for textures they load at run time and for lists they fill from
/// data.
/// </summary>
public partial class UIScene
{
    /// <summary>
    /// Records a texture the screen loaded for itself, so closing the screen unloads it (see
    /// m_dynaUsedTextures). A texture already recorded, or null, is not added again.
    /// </summary>
    public void AddDynaUsedTextures(Texture texture)
    {
        if (texture != null && !m_dynaUsedTextures.Contains(texture))
        {
            m_dynaUsedTextures.Add(texture);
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
