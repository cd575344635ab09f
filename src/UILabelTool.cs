using UnityEngine;

/// <summary>
/// Writes material and price costs into labels. SetMaterial shows how many of an item the
/// player has against the number needed ("have/need", red when short) or a currency price (red
/// when the player cannot pay) and returns true when the player has too few.
/// </summary>
public static class UILabelTool
{
    public const string ShortColor = "ff0000";

    /// <summary>
    /// Cost in item itemId (a negative id is the currency -itemId; 0 means no cost and clears
    /// the label). extraOwned is added to what the bags hold (materials that convert into this
    /// one). label may be null to only check.
    /// </summary>
    public static bool SetMaterial(UILabel label, int itemId, long need, int extraOwned = 0)
    {
        if (itemId == 0 || need <= 0)
        {
            if (label != null)
            {
                label.text = string.Empty;
            }
            return false;
        }
        if (itemId < 0)
        {
            return SetMaterial(label, (WealthType)(-itemId), need, extraOwned);
        }
        long owned = Goods.BackpackInfoManager.GetItemNum(0, itemId) + (long)extraOwned;
        bool isShort = owned < need;
        if (label != null)
        {
            string have = isShort ? GameUtil.ColourStringForNGUI(ShortColor, owned.ToString()) : owned.ToString();
            label.text = have + "/" + need;
        }
        return isShort;
    }

    /// <summary>
    /// Price in a currency: the label shows the price, red when the player holds less.
    /// </summary>
    public static bool SetMaterial(UILabel label, WealthType wealth, long need, int extraOwned = 0)
    {
        long owned = Goods.BackpackInfoManager.GetItemNum(1, (int)wealth) + (long)extraOwned;
        bool isShort = need > 0 && owned < need;
        if (label != null)
        {
            label.text = isShort ? GameUtil.ColourStringForNGUI(ShortColor, need.ToString()) : need.ToString();
        }
        return isShort;
    }
}
