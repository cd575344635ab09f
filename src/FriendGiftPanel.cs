/*
 * Open stores the friend's role id and fills the grid, and OnUIResLoaded fills it again, so
 * whichever of the two runs once the view exists draws the rows. Each fill destroys the earlier
 * rows and clones a hidden template once per usable setup row. Clicking a row builds a one-item
 * ItemInfo and hands it, with that row's price and money type, to PresentPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The gifts that can be bought for a friend: the setup list "friend_gift_list" of
/// [item id, price, money type] rows, one row per gift; choosing one opens the gift dialog
/// (PresentPanel) with that item, which buys it for the chosen friend.
/// </summary>
public class FriendGiftPanel : UIScene
{
    public const string ResPath = "UI/Panel/FriendGiftPanel";

    private ulong m_roleId;

    public static FriendGiftPanel Open(ulong roleId)
    {
        FriendGiftPanel panel = SysPanelUtil.Open<FriendGiftPanel>(ResPath);
        panel.m_roleId = roleId;
        panel.Fill();
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<FriendGiftPanel>();
    }

    private void Fill()
    {
        // Before the view has loaded there is no root, and Fill returns without drawing anything.
        Transform grid = rootTransform == null ? null : rootTransform.Find("Grid");
        Transform template = rootTransform == null ? null : rootTransform.Find("Item");
        if (grid == null || template == null)
        {
            return;
        }
        // The template stays hidden so only its clones show in the grid.
        template.gameObject.SetActive(false);
        // Removes the rows of an earlier fill, so filling a second time does not duplicate them.
        for (int i = grid.childCount - 1; i >= 0; --i)
        {
            GameObject.Destroy(grid.GetChild(i).gameObject);
        }
        int[][] gifts = Cfgglobalsetup.GetIntArray_2d("friend_gift_list");
        if (gifts == null)
        {
            return;
        }
        foreach (int[] gift in gifts)
        {
            // Rows with fewer than three values are skipped.
            if (gift == null || gift.Length < 3) continue;
            int itemId = gift[0];
            int price = gift[1];
            byte moneyType = (byte)gift[2];
            GameObject go = NGUITools.AddChild(grid.gameObject, template.gameObject);
            go.SetActive(true);
            Transform icon = go.transform.Find("Icon");
            if (icon != null) ItemSet.SetItem(icon.gameObject, itemId, 1u, false);
            UILabel priceLabel = go.transform.Find("Price") == null ? null : go.transform.Find("Price").GetComponent<UILabel>();
            if (priceLabel != null) priceLabel.text = price.ToString();
            // The handler captures itemId, price and moneyType, which are declared inside the
            // loop, so each row opens the dialog with its own gift.
            UIEventListener.Get(go).onClick = delegate
            {
                Goods.ItemInfo info = new Goods.ItemInfo();
                info.m_id = (uint)itemId;
                info.m_count = 1;
                PresentPanel.Open(info, price, moneyType);
            };
        }
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null) uiGrid.Reposition();
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        Fill();
    }
}
