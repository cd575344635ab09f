using Database;
using Goods;
using UnityEngine;

/// <summary>
/// What the item tips show: the item's table row, the held stack (null for an item shown from
/// its table only), the count and binding, the time left and the object the tips point at.
/// </summary>
public class ItemTipsModel
{
    public Cfgitem item;
    public ItemInfo itemInfo;
    public int itemNum;
    public bool isBind;
    public string timeDesc = string.Empty;
    public GameObject clickObj;
}
