using UnityEngine;

/// <summary>
/// Base of the item grids (bag, storage, worn equipment), with the lookups of an item cell's
/// parts. A cell holds the item box ("Item": icon, quality frame, count, new, bind, usable,
/// force mark, piece and both-sexes marks) and its own selection frame ("Select") and cooldown
/// cover ("CD"); an equipment slot background ("ItemBG") holds the lock, dress, level, refine
/// and gem parts. A part a cell lacks answers null. clickObj is the cell selected last in any
/// grid.
/// </summary>
public class ItemManagement : MonoBehaviour
{
    public static GameObject clickObj;

    private static Transform Part(Transform trs, string path)
    {
        return trs == null ? null : trs.Find(path);
    }

    private static GameObject PartObj(Transform trs, string path)
    {
        Transform t = Part(trs, path);
        return t == null ? null : t.gameObject;
    }

    private static T PartComp<T>(Transform trs, string path) where T : Component
    {
        Transform t = Part(trs, path);
        return t == null ? null : t.GetComponent<T>();
    }

    /// <summary>The item box in a cell (a clone of the box template, "Item(Clone)", as
    /// CollectFontPanel reads it), or the template's own box; null when the cell is empty.</summary>
    public static Transform GetItemTrs(Transform cell)
    {
        return Part(cell, "Item") ?? Part(cell, "Item(Clone)");
    }

    public static GameObject GetItem(Transform cell)
    {
        Transform t = GetItemTrs(cell);
        return t == null ? null : t.gameObject;
    }

    public static GameObject GetSelectObj(Transform cell)
    {
        return PartObj(cell, "Select");
    }

    public static GameObject GetItemCDObj(Transform cell)
    {
        return PartObj(cell, "CD");
    }

    /// <summary>The "new" mark of the item box in a cell (or of a box itself).</summary>
    public static GameObject GetNewObj(Transform trs)
    {
        return PartObj(trs, "New") ?? PartObj(GetItemTrs(trs), "New");
    }

    public static UILabel GetItemNum(Transform box)
    {
        return PartComp<UILabel>(box, "Num");
    }

    public static GameObject GetBindObj(Transform box)
    {
        return PartObj(box, "Bind");
    }

    public static GameObject GetUseObj(Transform box)
    {
        return PartObj(box, "CanUse");
    }

    public static UISprite GetIconUisprite(Transform box)
    {
        return PartComp<UISprite>(box, "Icon");
    }

    public static UISprite GetQualityBgUisprite(Transform box)
    {
        return PartComp<UISprite>(box, "QualityBg");
    }

    /// <summary>The force up/down mark of a box (or of the box in a cell).</summary>
    public static UISprite GetForceSignSpr(Transform trs)
    {
        return PartComp<UISprite>(trs, "ForceSign") ?? PartComp<UISprite>(GetItemTrs(trs), "ForceSign");
    }

    public static GameObject GetIsPiece(Transform box)
    {
        return PartObj(box, "Piece");
    }

    public static GameObject GetMaleAndFemale(Transform box)
    {
        return PartObj(box, "MaleFemale");
    }

    public static UISprite GetLockBg(Transform bg)
    {
        return PartComp<UISprite>(bg, "LockBg");
    }

    public static UISprite GetDressBg(Transform bg)
    {
        return PartComp<UISprite>(bg, "DressBg");
    }

    public static UILabel GetDressLv(Transform bg)
    {
        return PartComp<UILabel>(bg, "DressLv");
    }

    public static UILabel GetImproLv(Transform bg)
    {
        return PartComp<UILabel>(bg, "ImproLv");
    }

    public static Transform GetGemTrans(Transform bg)
    {
        return Part(bg, "Gems");
    }
}
